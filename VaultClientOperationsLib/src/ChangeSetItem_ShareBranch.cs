using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Branches the item at RepositoryPath (at version objVerID) to BranchPath, turning a share into a branch.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_ShareBranch : ChangeSetItem
	{
		protected string _repositoryPath;
		protected string _branchPath;
		protected long _objVerID;
		protected bool _bBranchWithOrigModTime;

		public ChangeSetItem_ShareBranch( VaultDateTime time, string comment, string properties, string repositoryPath, string branchPath, long objVerID, bool bBranchWithOrigModTime ) : base( time, comment, properties )
		{
			_repositoryPath = repositoryPath;
			_branchPath = branchPath;
			_objVerID = objVerID;
			_bBranchWithOrigModTime = bBranchWithOrigModTime;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.ShareBranch; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _branchPath; }
		}

		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>Where the branch goes.</summary>
		public string BranchPath
		{
			get { return _branchPath; }
		}
		/// <summary>The version that is branched.</summary>
		public long objVerID
		{
			get { return _objVerID; }
		}
		/// <summary>True when the branched files keep their modification times.</summary>
		public bool BranchWithOrigModTime
		{
			get { return _bBranchWithOrigModTime; }
		}
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _repositoryPath );
			bw.Write( _branchPath );
			bw.Write( _objVerID );
			bw.Write( _bBranchWithOrigModTime );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_repositoryPath = br.ReadString();
			_branchPath = br.ReadString();
			_objVerID = br.ReadInt64();
			_bBranchWithOrigModTime = br.ReadBoolean();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_ShareBranch( _time, _comment, _properties, _repositoryPath, _branchPath, _objVerID, _bBranchWithOrigModTime );
		}
	}
}
