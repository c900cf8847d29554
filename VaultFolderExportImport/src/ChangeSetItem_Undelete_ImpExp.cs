/*
 * Wraps an undelete change set item with export and import data: the object's version and version
 * ID, a pinned-from version ID, the parent folder's ID, version and version ID, the .VDTX slot and
 * a workspace path. The base class receives the object ID and repository path, and this class
 * keeps the other values. WriteMemberData appends them after the base data, and ReadMemberData
 * reads them back in the same order. Deserialize and Clone create new instances from a stream or
 * from an existing item.
 */
using System;
using System.IO;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for undeleting an item in a folder
	/// </summary>
	[Serializable]
	class ChangeSetItem_Undelete_ImpExp : ChangeSetItem_Undelete, IChangeSet_ImpExp
	{
		private long _nObjVersion;
		private long _nObjVerID;
		private long _nPinnedFromObjVerID;
		private long _nParentObjID;
		private long _nParentObjVersion;
		private long _nParentObjVerID;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;

		/// <summary>
		/// The base constructor gets objID, repositoryPath and a literal 0. The version, version
		/// IDs and parent values are kept only in this class.
		/// </summary>
		public ChangeSetItem_Undelete_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment,
			string properties, string repositoryPath, string strObjPath, long objectVersion, long objVerID, long pinnedFromObjVerID,
			long parentObjectID, long parentVersion, long parentObjVerID)
			: base(time, comment, properties, objID, repositoryPath, 0)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_nObjVersion = objectVersion;
			_nObjVerID = objVerID;
			_nPinnedFromObjVerID = pinnedFromObjVerID;
			_nParentObjID = parentObjectID;
			_nParentObjVersion = parentVersion;
			_nParentObjVerID = parentObjVerID;
		}

		public string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		/// <summary>
		/// ObjID maps to the base field _id, while ObjVerID below uses this class's own field.
		/// </summary>
		public long ObjID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// No constructor parameter of this class feeds this value, so it is set through this
		/// property or by the base class.
		/// </summary>
		public long DeletionID
		{
			get { return _deletionid; }
			set { _deletionid = value; }
		}

		public long Version
		{
			get { return _nObjVersion; }
			set { _nObjVersion = value; }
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

		public long ParentID
		{
			get { return _nParentObjID; }
			set { _nParentObjID = value; }
		}

		public long ParentVersion
		{
			get { return _nParentObjVersion; }
			set { _nParentObjVersion = value; }
		}

		public long ParentObjVerID
		{
			get { return _nParentObjVerID; }
			set { _nParentObjVerID = value; }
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
		/// An object that may be set or retrieved
		/// </summary>
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}


		#endregion //IChangeSet_ImpExp Members
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			// Layout after the base data: six 8-byte longs in the order version, version ID,
			// pinned-from version ID, parent ID, parent version, parent version ID, then a 4-byte
			// int and a length-prefixed string. ReadMemberData reads exactly this sequence.
			bw.Write(_nObjVersion);
			bw.Write(_nObjVerID);
			bw.Write(_nPinnedFromObjVerID);
			bw.Write(_nParentObjID);
			bw.Write(_nParentObjVersion);
			bw.Write(_nParentObjVerID);
			bw.Write(_nTxItem);
			bw.Write(_strObjPath);

		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjVersion = br.ReadInt64();
			_nObjVerID = br.ReadInt64();
			_nPinnedFromObjVerID = br.ReadInt64();
			_nParentObjID = br.ReadInt64();
			_nParentObjVersion = br.ReadInt64();
			_nParentObjVerID = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		public static ChangeSetItem_Undelete_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			// Thirteen arguments of zero or empty string, then ReadVersion2 is called on br.
			ChangeSetItem_Undelete_ImpExp item =
				new ChangeSetItem_Undelete_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, 0, 0, 0, 0);
			item.ReadVersion2(br);
			return item;
		}

		public override ChangeSetItem Clone()
		{
			// Passes _id as objID and the six local longs in constructor order. Tag is not copied
			// to the new item.
			return new ChangeSetItem_Undelete_ImpExp(_nTxItem, _time, _id, _comment, _properties, _repositoryPath, _strObjPath,
				_nObjVersion, _nObjVerID, _nPinnedFromObjVerID, _nParentObjID, _nParentObjVersion, _nParentObjVerID);
		}
	}
}
