using System;
using System.IO;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for moving an item to a new owning folder.
	/// </summary>
	[Serializable]
	class ChangeSetItem_Move_ImpExp : ChangeSetItem_Move, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;
		private string _strNewOwnerObjPath = string.Empty;

		public ChangeSetItem_Move_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment,
			string properties, string oldRepositoryPath, string strObjPath, string newOwnerPath, string strNewOwnerObjPath)
			: base(time, comment, properties, objID, oldRepositoryPath, newOwnerPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_strNewOwnerObjPath = strNewOwnerObjPath;
		}

		public string OldRepositoryPath
		{
			get { return _oldRepositoryPath; }
			set { _oldRepositoryPath = value; }
		}

		public long ObjID
		{
			get { return _objectID; }
			set { _objectID = value; }
		}

		public string NewOwnerPath
		{
			get { return _newOwnerPath; }
			set { _newOwnerPath = value; }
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
		/// The workspace path used by .VDTX when applicable
		/// </summary>
		public string NewOwnerObjPath
		{
			get { return _strNewOwnerObjPath; }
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
		/// Appends this item's fields after the base class data; ReadMemberData must read them back
		/// in exactly this order and with the same types, or every later field in the stream is
		/// misread.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
			bw.Write(_strNewOwnerObjPath);
		}

		/// <summary>
		/// Mirrors WriteMemberData field for field: an Int32 for the transaction item, then the two
		/// strings.
		/// </summary>
		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
			_strNewOwnerObjPath = br.ReadString();
		}

		/// <summary>
		/// Builds an empty item with placeholder arguments only so ReadVersion2 can overwrite its
		/// fields from the stream; the time passed in is kept unless the base read replaces it.
		/// </summary>
		public static ChangeSetItem_Move_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_Move_ImpExp item =
				new ChangeSetItem_Move_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// The copy carries no Tag, so any object attached through Tag is not passed on to the
		/// clone.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Move_ImpExp(_nTxItem, _time, _objectID, _comment, _properties, _oldRepositoryPath, _strObjPath,
				_newOwnerPath, _strNewOwnerObjPath);
		}
	}
}
