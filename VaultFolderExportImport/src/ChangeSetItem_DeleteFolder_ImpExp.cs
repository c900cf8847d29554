using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// The import's form of a folder delete (made by ChangeSetItem_Delete_ImpExp.Clone): the paths
	/// and IDs are rewritten to the target repository before the commit.
	/// </summary>
	[Serializable]
	class ChangeSetItem_DeleteFolder_ImpExp : ChangeSetItem_DeleteFolder, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;
		private long _nVersion;
		private long _nObjVerID;
		private long _nPinnedFromObjVerID;

		public ChangeSetItem_DeleteFolder_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			string repositoryPath, string strObjPath, long version, long objVerID, long pinnedFromObjVerID)
			: base(time, comment, properties, objID, repositoryPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_nVersion = version;
			_nObjVerID = objVerID;
			_nPinnedFromObjVerID = pinnedFromObjVerID;
		}

		public new string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		public long Version
		{
			get { return _nVersion; }
			set { _nVersion = value; }
		}

		public long ObjVerID
		{
			get { return _nObjVerID; }
			set { _nObjVerID = value; }
		}

		public long PinnedFromObjVerID
		{
			get { return _nPinnedFromObjVerID; }
			set { _nPinnedFromObjVerID = value; }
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

		public long ObjID
		{
			get { return _folderID; }
			set { _folderID = value; }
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

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_DeleteFolder_ImpExp(_nTxItem, _time, _folderID, _comment, _properties, _repositoryPath, _strObjPath,
				_nVersion, _nObjVerID, _nPinnedFromObjVerID);
		}
	}
}
