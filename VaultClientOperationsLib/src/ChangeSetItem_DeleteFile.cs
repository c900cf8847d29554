/*
 * Records deleting a file, holding the file's object ID and its repository path. It reports the
 * DeleteFile kind, shows the path as its display path and exposes both values read-only. Both
 * fields are serialized after the base class's data, and Clone copies them into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Deletes a file from the repository.
	/// </summary>
	[Serializable]
	public partial class ChangeSetItem_DeleteFile : ChangeSetItem
	{
		protected long _fileID;
		protected string _repositoryPath;

		public ChangeSetItem_DeleteFile( VaultDateTime time, string comment, string properties, long fileID, string repositoryPath ) : base( time, comment, properties )
		{
			_fileID = fileID;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.DeleteFile; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryPath; }
		}
		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The object ID of the file to delete.</summary>
		public long FileID
		{
			get { return _fileID; }
		}

		/// <summary>
		/// The ID goes out as an Int64 and the path as a string. ReadMemberData must keep this
		/// order, or it would read the path's bytes as the ID.
		/// </summary>
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _fileID );
			bw.Write( _repositoryPath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_fileID = br.ReadInt64();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_DeleteFile( _time, _comment, _properties, _fileID, _repositoryPath );
		}
	}
}
