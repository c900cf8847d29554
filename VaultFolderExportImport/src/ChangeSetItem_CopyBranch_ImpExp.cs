using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for branching an item (copy branch), with the base object it was branched
	/// from and the transaction that base version came from.
	/// </summary>
	[Serializable]
	class ChangeSetItem_CopyBranch_ImpExp : ChangeSetItem_CopyBranch, IChangeSet_ImpExp
	{
		private long _nOrigTxID;
		private long _nObjID;
		private long _nObjVersion;
		private long _nBaseObjID;
		private long _nBaseObjVersion;
		private long _nBaseObjVerID;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;
		private string _strBranchObjPath = string.Empty;

		/// <summary>
		/// Starts as an empty collection rather than null, so writing an item that never had paths
		/// added still succeeds.
		/// </summary>
		private VaultNameValueCollection _nvcPathsAndObjIDs = new VaultNameValueCollection();

		public ChangeSetItem_CopyBranch_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			string repositoryPath, string strObjPath, string branchPath, string strBranchObjPath, long origTxID, long objVersion, long objVerID,
			long baseObjID, long baseObjVersion, long baseObjVerID, bool bBranchWithOrigModTime)
			: base(time, comment, properties, repositoryPath, branchPath, objVerID, bBranchWithOrigModTime)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_strBranchObjPath = strBranchObjPath;
			_nOrigTxID = origTxID;
			_nObjID = objID;
			_nObjVersion = objVersion;
			_nBaseObjID = baseObjID;
			_nBaseObjVersion = baseObjVersion;
			_nBaseObjVerID = baseObjVerID;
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

		public long OrigTxID
		{
			get { return _nOrigTxID; }
			set { _nOrigTxID = value; }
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

		public long BaseObjID
		{
			get { return _nBaseObjID; }
			set { _nBaseObjID = value; }
		}

		public long BaseVersion
		{
			get { return _nBaseObjVersion; }
			set { _nBaseObjVersion = value; }
		}

		public long BaseObjVerID
		{
			get { return _nBaseObjVerID; }
			set { _nBaseObjVerID = value; }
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
		/// The object path of the new branch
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
		/// Field order after the base data: the original transaction ID, object ID and version, the
		/// base object ID, version and version ID, TxItem, the two object paths, then the path and
		/// ID collection. ReadMemberData must match it exactly.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nOrigTxID);
			bw.Write(_nObjID);
			bw.Write(_nObjVersion);
			bw.Write(_nBaseObjID);
			bw.Write(_nBaseObjVersion);
			bw.Write(_nBaseObjVerID);
			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
			bw.Write(_strBranchObjPath);
			_nvcPathsAndObjIDs.WriteVersion2(bw);
		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nOrigTxID = br.ReadInt64();
			_nObjID = br.ReadInt64();
			_nObjVersion = br.ReadInt64();
			_nBaseObjID = br.ReadInt64();
			_nBaseObjVersion = br.ReadInt64();
			_nBaseObjVerID = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
			_strBranchObjPath = br.ReadString();
			_nvcPathsAndObjIDs.ReadVersion2(br);
		}

		/// <summary>
		/// Builds an empty item that ReadVersion2 fills from the stream.
		/// </summary>
		public static ChangeSetItem_CopyBranch_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_CopyBranch_ImpExp item =
				new ChangeSetItem_CopyBranch_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
				string.Empty, 0, 0, 0, 0, 0, 0, false);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// The clone gets its own copy of the path collection; Tag is not copied.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			ChangeSetItem_CopyBranch_ImpExp item
				= new ChangeSetItem_CopyBranch_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _repositoryPath, _strObjPath,
				_branchPath, _strBranchObjPath, _nOrigTxID, _nObjVersion, _objVerID, _nBaseObjID, _nBaseObjVersion, _nBaseObjVerID, _bBranchWithOrigModTime);
			item.PathsAndObjIDs = new VaultNameValueCollection(_nvcPathsAndObjIDs);
			return item;
		}
	}
}
