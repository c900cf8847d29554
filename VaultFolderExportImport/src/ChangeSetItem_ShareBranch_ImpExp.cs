using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for branching a shared item in place (share branch).
	/// </summary>
	[Serializable]
	class ChangeSetItem_ShareBranch_ImpExp : ChangeSetItem_ShareBranch, IChangeSet_ImpExp
	{
		private long _nObjID;
		private long _nObjVersion;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;
		private string _strBranchObjPath = string.Empty;

		/// <summary>
		/// Starts as an empty collection rather than null, so writing an item that never had paths
		/// added still succeeds.
		/// </summary>
		private VaultNameValueCollection _nvcPathsAndObjIDs = new VaultNameValueCollection();

		public ChangeSetItem_ShareBranch_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			string repositoryPath, string strObjPath, string branchPath, string strBranchObjPath, long objVersion, long objVerID,
			bool bBranchWithOrigModTime)
			: base(time, comment, properties, repositoryPath, branchPath, objVerID, bBranchWithOrigModTime)
		{
			_nTxItem = nTxItem;
			_nObjID = objID;
			_nObjVersion = objVersion;
			_strObjPath = strObjPath;
			_strBranchObjPath = strBranchObjPath;
		}

		public new string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		public new string BranchPath
		{
			get { return _branchPath; }
			set { _branchPath = value; }
		}

		public new long objVerID
		{
			get { return _objVerID; }
			set { _objVerID = value; }
		}

		public long ObjID
		{
			get { return _nObjID; }
			set { _nObjID = value; }
		}

		public long Version
		{
			get { return _nObjVersion; }
			set { _nObjVersion = value; }
		}

		#region IChangeSet_ImpExp Members

		/// <summary>
		/// The offset of the item for this transaction/item number in the .VDTX stream
		/// </summary>
		public int TxItem
		{
			get { return _nTxItem; }
		}

		/// <summary>
		/// The workspace path used by .VDTX when applicable
		/// </summary>
		public string ObjPath
		{
			get { return _strObjPath; }
		}

		/// <summary>
		/// The object path of the branch
		/// </summary>
		public string BranchObjPath
		{
			get { return _strBranchObjPath; }
		}

		/// <summary>
		/// An object that may be set or retrieved
		/// </summary>
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		#endregion //IChangeSet_ImpExp Members

		public VaultNameValueCollection PathsAndObjIDs
		{
			get { return _nvcPathsAndObjIDs; }
			set { _nvcPathsAndObjIDs = value; }
		}

		/// <summary>
		/// After the base data: object ID and version, TxItem, the two object paths, then the path
		/// and ID collection.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nObjID);
			bw.Write(_nObjVersion);
			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
			bw.Write(_strBranchObjPath);
			_nvcPathsAndObjIDs.WriteVersion2(bw);
		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjID = br.ReadInt64();
			_nObjVersion = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
			_strBranchObjPath = br.ReadString();
			_nvcPathsAndObjIDs.ReadVersion2(br);
		}

		/// <summary>
		/// Builds an empty item that ReadVersion2 fills from the stream.
		/// </summary>
		public static ChangeSetItem_ShareBranch_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_ShareBranch_ImpExp item =
				new ChangeSetItem_ShareBranch_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
				string.Empty, 0, 0, false);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// The clone gets its own copy of the path collection; Tag is not copied.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			ChangeSetItem_ShareBranch_ImpExp item
				= new ChangeSetItem_ShareBranch_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _repositoryPath, _strObjPath,
				_branchPath, _strBranchObjPath, _nObjVersion, _objVerID, _bBranchWithOrigModTime);
			item.PathsAndObjIDs = new VaultNameValueCollection(_nvcPathsAndObjIDs);
			return item;
		}
	}
}
