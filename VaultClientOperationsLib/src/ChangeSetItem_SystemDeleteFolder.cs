using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Deletes a folder the client made for its own work (an import staging folder), not shown in the history as a user deletion.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_SystemDeleteFolder : ChangeSetItem
	{
		protected long _folderID;
		protected string _repositoryPath;

		public ChangeSetItem_SystemDeleteFolder( VaultDateTime time, string comment, string properties, long folderID, string repositoryPath ) : base( time, comment, properties )
		{
			_folderID = folderID;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.SystemDeleteFolder; }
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

		/// <summary>The folder to delete.</summary>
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

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_folderID = br.ReadInt64();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_SystemDeleteFolder( _time, _comment, _properties, _folderID, _repositoryPath );
		}
	}
}
