using System;
using System.Collections;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Adds a local folder with only some of what it holds: InclusionList maps each
	/// repository path below the folder (folders end with "/") to a PartialFolderItem saying
	/// whether it is added; FileCount, FolderCount and TotalSize count what is included.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_AddPartialFolder : ChangeSetItem
	{
		protected string _diskFolder;
		protected string _repositoryPath;
		protected SortedList _inclusionList = new SortedList( StringComparer.OrdinalIgnoreCase );
		public int FileCount = 0;
		public int FolderCount = 0;
		public long TotalSize = 0;

		public ChangeSetItem_AddPartialFolder( VaultDateTime time, string comment, string properties, string diskFolder, string repositoryPath ) : base( time, comment, properties )
		{
			_diskFolder = diskFolder;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.AddPartialFolder; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The repository path of the folder.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The local folder.</summary>
		public string DiskFolder
		{
			get { return _diskFolder; }
		}

		/// <summary>What is below the folder, by repository path, and whether it is added.</summary>
		public SortedList InclusionList
		{
			get { return _inclusionList; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _diskFolder );
			bw.Write( _repositoryPath );
			bw.Write( FileCount );
			bw.Write( FolderCount );
			bw.Write( TotalSize );
			bw.Write( _inclusionList.Count );
			for ( int i = 0; i < _inclusionList.Count; i++ )
			{
				PartialFolderItem pfi = (PartialFolderItem)_inclusionList.GetByIndex( i );
				bw.Write( (string)_inclusionList.GetKey( i ) );
				bw.Write( pfi.bInclude );
				bw.Write( pfi.bIsFolder );
				bw.Write( pfi.lFileSize );
				bw.Write( pfi.strDiskPath != null ? pfi.strDiskPath : string.Empty );
			}
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_diskFolder = br.ReadString();
			_repositoryPath = br.ReadString();
			FileCount = br.ReadInt32();
			FolderCount = br.ReadInt32();
			TotalSize = br.ReadInt64();
			_inclusionList = new SortedList( StringComparer.OrdinalIgnoreCase );
			int nCount = br.ReadInt32();
			for ( int i = 0; i < nCount; i++ )
			{
				string strKey = br.ReadString();
				_inclusionList.Add( strKey, new PartialFolderItem( br.ReadBoolean(), br.ReadBoolean(), br.ReadInt64(), br.ReadString() ) );
			}
		}

		public override ChangeSetItem Clone()
		{
			ChangeSetItem_AddPartialFolder c = new ChangeSetItem_AddPartialFolder( _time, _comment, _properties, _diskFolder, _repositoryPath );
			foreach ( DictionaryEntry de in _inclusionList )
			{
				PartialFolderItem pfi = (PartialFolderItem)de.Value;
				c._inclusionList.Add( de.Key, new PartialFolderItem( pfi.bInclude, pfi.bIsFolder, pfi.lFileSize, pfi.strDiskPath ) );
			}
			c.FileCount = FileCount;
			c.FolderCount = FolderCount;
			c.TotalSize = TotalSize;
			return c;
		}
	}
}
