using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Adds a local folder, with its files and subfolders, to the repository at RepositoryPath.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_AddFolder : ChangeSetItem
	{
		protected string _diskFolder;
		protected string _repositoryPath;

		public ChangeSetItem_AddFolder( VaultDateTime time, string comment, string properties, string diskFolder, string repositoryPath ) : base( time, comment, properties )
		{
			_diskFolder = diskFolder;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.AddFolder; }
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

		/// <summary>The local folder to add with all it holds.</summary>
		public string DiskFolder
		{
			get { return _diskFolder; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _diskFolder );
			bw.Write( _repositoryPath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_diskFolder = br.ReadString();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_AddFolder( _time, _comment, _properties, _diskFolder, _repositoryPath );
		}
	}
}
