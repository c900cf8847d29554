using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for deleting a file or a folder as the export records it. The kind says
	/// which (FOLDER or FILE); Clone gives the matching ChangeSetItem_DeleteFile_ImpExp or
	/// ChangeSetItem_DeleteFolder_ImpExp, which the import commits.
	/// </summary>
	[Serializable]
	class ChangeSetItem_Delete_ImpExp : ChangeSetItem, IChangeSet_ImpExp
	{
		/// <summary>The kind value for a folder.</summary>
		public const ushort FOLDER = 1;
		/// <summary>The kind value for a file.</summary>
		public const ushort FILE = 2;

		private int _nTxItem;
		private ushort _nKind;
		private bool _bObliterateAfterDelete;
		private object _tag;
		private long _nObjID;
		private string _strRepositoryPath = string.Empty;
		private string _strObjPath = string.Empty;
		private long _nVersion;
		private long _nObjVerID;
		private long _nPinnedFromObjVerID;
		private long _nParentID;
		private long _nParentVersion;
		private long _nParentObjVerID;

		public ChangeSetItem_Delete_ImpExp(int nTxItem, ushort nKind, VaultDateTime time, long objID, string comment, string properties,
			string repositoryPath, string strObjPath, long version, long objVerID, long pinnedFromObjVerID,
			long parentID, long parentVersion, long parentObjVerID)
			: this(nTxItem, nKind, false, time, objID, comment, properties, repositoryPath, strObjPath, version, objVerID,
			pinnedFromObjVerID, parentID, parentVersion, parentObjVerID)
		{
		}

		/// <summary>
		/// bObliterateAfterDelete: the item is to be obliterated once the import has deleted it
		/// (it exists only to make room for a re-add in the same transaction).
		/// </summary>
		public ChangeSetItem_Delete_ImpExp(int nTxItem, ushort nKind, bool bObliterateAfterDelete, VaultDateTime time, long objID,
			string comment, string properties, string repositoryPath, string strObjPath, long version, long objVerID,
			long pinnedFromObjVerID, long parentID, long parentVersion, long parentObjVerID)
			: base(time, comment, properties)
		{
			_nTxItem = nTxItem;
			_nKind = nKind;
			_bObliterateAfterDelete = bObliterateAfterDelete;
			_nObjID = objID;
			_strRepositoryPath = repositoryPath;
			_strObjPath = strObjPath;
			_nVersion = version;
			_nObjVerID = objVerID;
			_nPinnedFromObjVerID = pinnedFromObjVerID;
			_nParentID = parentID;
			_nParentVersion = parentVersion;
			_nParentObjVerID = parentObjVerID;
		}

		public override ChangeSetItemType Type
		{
			get { return (_nKind == FILE) ? ChangeSetItemType.DeleteFile : ChangeSetItemType.DeleteFolder; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _strRepositoryPath; }
		}

		public string RepositoryPath
		{
			get { return _strRepositoryPath; }
			set { _strRepositoryPath = value; }
		}

		public bool ObliterateAfterDelete
		{
			get { return _bObliterateAfterDelete; }
		}

		public long Version
		{
			get { return _nVersion; }
		}

		public long ObjVerID
		{
			get { return _nObjVerID; }
		}

		public long PinnedFromObjVerID
		{
			get { return _nPinnedFromObjVerID; }
		}

		public long ParentID
		{
			get { return _nParentID; }
		}

		public long ParentVersion
		{
			get { return _nParentVersion; }
		}

		public long ParentObjVerID
		{
			get { return _nParentObjVerID; }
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
			get { return _nObjID; }
			set { _nObjID = value; }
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

		/// <summary>
		/// After the base data: the kind, the obliterate flag, the object and its parent, TxItem
		/// and the two paths. The kind is in the stream, so the reader learns it from there.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nKind);
			bw.Write(_bObliterateAfterDelete);
			bw.Write(_nObjID);
			bw.Write(_nVersion);
			bw.Write(_nObjVerID);
			bw.Write(_nPinnedFromObjVerID);
			bw.Write(_nParentID);
			bw.Write(_nParentVersion);
			bw.Write(_nParentObjVerID);
			bw.Write(_nTxItem);
			bw.Write(_strRepositoryPath);
			bw.Write(_strObjPath);
		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nKind = br.ReadUInt16();
			_bObliterateAfterDelete = br.ReadBoolean();
			_nObjID = br.ReadInt64();
			_nVersion = br.ReadInt64();
			_nObjVerID = br.ReadInt64();
			_nPinnedFromObjVerID = br.ReadInt64();
			_nParentID = br.ReadInt64();
			_nParentVersion = br.ReadInt64();
			_nParentObjVerID = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strRepositoryPath = br.ReadString();
			_strObjPath = br.ReadString();
		}

		/// <summary>
		/// Builds an item of the given kind that ReadVersion2 fills from the stream (the kind read
		/// from the stream replaces nKind).
		/// </summary>
		public static ChangeSetItem_Delete_ImpExp Deserialize(BinaryReader br, VaultDateTime dt, ushort nKind)
		{
			ChangeSetItem_Delete_ImpExp item = new ChangeSetItem_Delete_ImpExp(0, nKind, dt, 0, string.Empty, string.Empty,
				string.Empty, string.Empty, 0, 0, 0, 0, 0, 0);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// The commit-ready copy: a file delete or a folder delete by kind; Tag is not copied.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			if (_nKind == FILE)
			{
				return new ChangeSetItem_DeleteFile_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _strRepositoryPath, _strObjPath,
					_nVersion, _nObjVerID, _nPinnedFromObjVerID);
			}
			return new ChangeSetItem_DeleteFolder_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _strRepositoryPath, _strObjPath,
				_nVersion, _nObjVerID, _nPinnedFromObjVerID);
		}
	}
}
