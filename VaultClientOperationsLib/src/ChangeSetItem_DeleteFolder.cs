/*
 * Records deleting a folder by its object ID and repository path. It reports the DeleteFolder
 * kind, shows the path as its display path and exposes both values read-only. It writes them after
 * the base class's data in the order its reader expects, and Clone copies them into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Deletes a folder from the repository.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_DeleteFolder : ChangeSetItem
	{
		protected long _folderID;
		protected string _repositoryPath;

		public ChangeSetItem_DeleteFolder( VaultDateTime time, string comment, string properties, long folderID, string repositoryPath ) : base( time, comment, properties )
		{
			_folderID = folderID;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.DeleteFolder; }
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

		/// <summary>The object ID of the folder to delete.</summary>
		public long FolderID
		{
			get { return _folderID; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _folderID );
			bw.Write( _repositoryPath );
		}

		/// <summary>
		/// Reads the Int64 folder ID and then the path string, the same order WriteMemberData
		/// writes them after the base data.
		/// </summary>
		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_folderID = br.ReadInt64();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_DeleteFolder( _time, _comment, _properties, _folderID, _repositoryPath );
		}
	}
}
