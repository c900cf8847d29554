/*
 * Records a pending snapshot of the folder at RepositoryPath, taken at version ObjVerID and placed
 * at SnapshotPath. On commit it becomes a server snapshot request carrying the source path, the
 * snapshot path and the version. Its saved form is the base item's data followed by its four
 * fields, and Clone copies every field into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Makes a snapshot (a read-only branch) of a folder at a version.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Snapshot : ChangeSetItem
	{
		protected string _repositoryPath;
		protected string _snapshotPath;
		protected long _objVerID;
		protected bool _bBranchWithOrigModTime;

		public ChangeSetItem_Snapshot( VaultDateTime time, string comment, string properties, string repositoryPath, string snapshotPath, long objVerID, bool bBranchWithOrigModTime ) : base( time, comment, properties )
		{
			_repositoryPath = repositoryPath;
			_snapshotPath = snapshotPath;
			_objVerID = objVerID;
			_bBranchWithOrigModTime = bBranchWithOrigModTime;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Snapshot; }
		}

		/// <summary>
		/// Lists show the snapshot path, not the source, and after a commit the work item change
		/// set looks this path up in the tree.
		/// </summary>
		public override string DisplayRepositoryPath
		{
			get { return _snapshotPath; }
		}

		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>Where the snapshot goes.</summary>
		public string SnapshotPath
		{
			get { return _snapshotPath; }
		}
		/// <summary>The version the snapshot is taken of.</summary>
		public long ObjVerID
		{
			get { return _objVerID; }
		}
		/// <summary>True when the files keep their modification times.</summary>
		public bool BranchWithOrigModTime
		{
			get { return _bBranchWithOrigModTime; }
		}
		/// <summary>
		/// These fields follow the base data in this order, and ReadMemberData must read them back
		/// in the same order and types or every later field is misread.
		/// </summary>
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _repositoryPath );
			bw.Write( _snapshotPath );
			bw.Write( _objVerID );
			bw.Write( _bBranchWithOrigModTime );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_repositoryPath = br.ReadString();
			_snapshotPath = br.ReadString();
			_objVerID = br.ReadInt64();
			_bBranchWithOrigModTime = br.ReadBoolean();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Snapshot( _time, _comment, _properties, _repositoryPath, _snapshotPath, _objVerID, _bBranchWithOrigModTime );
		}
	}
}
