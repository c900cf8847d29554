using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A checked out (or edited) file to check in; Modified when its working copy changed, Unmodified when not.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Modified : ChangeSetItem
	{
		protected long _fileID;
		protected long _fileObjVerID;
		protected string _diskFile;
		protected string _repositoryPath;

		public ChangeSetItem_Modified( VaultDateTime time, string comment, string properties, long fileID, long fileObjVerID, string diskFile, string repositoryPath ) : base( time, comment, properties )
		{
			_fileID = fileID;
			_fileObjVerID = fileObjVerID;
			_diskFile = diskFile;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Modified; }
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

		/// <summary>The working copy of the file.</summary>
		public string DiskFile
		{
			get { return _diskFile; }
		}

		/// <summary>The object ID of the file.</summary>
		public long FileID
		{
			get { return _fileID; }
		}

		/// <summary>The version the working copy is based on.</summary>
		public long FileObjVerID
		{
			get { return _fileObjVerID; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _fileID );
			bw.Write( _fileObjVerID );
			bw.Write( _diskFile );
			bw.Write( _repositoryPath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_fileID = br.ReadInt64();
			_fileObjVerID = br.ReadInt64();
			_diskFile = br.ReadString();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Modified( _time, _comment, _properties, _fileID, _fileObjVerID, _diskFile, _repositoryPath );
		}
	}
}
