using System;
using System.IO;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for renaming an item.
	/// </summary>
	[Serializable]
	class ChangeSetItem_Rename_ImpExp : ChangeSetItem_Rename, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;

		/// <summary>
		/// objID, the old path and the new name go to the base class; only TxItem and ObjPath are
		/// stored here.
		/// </summary>
		public ChangeSetItem_Rename_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment,
			string properties, string oldRepositoryPath, string strObjPath, string newName)
			: base(time, comment, properties, objID, oldRepositoryPath, newName)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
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

			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
		}

		/// <summary>
		/// Reads fields in the order WriteMemberData writes them; both methods must change
		/// together, or files written before the change can no longer be read.
		/// </summary>
		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		/// <summary>
		/// The placeholder arguments are replaced by ReadVersion2; only the time passed in is
		/// meaningful before the read.
		/// </summary>
		public static ChangeSetItem_Rename_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_Rename_ImpExp item =
				new ChangeSetItem_Rename_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// Tag is not copied into the clone.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Rename_ImpExp(_nTxItem, _time, _objectID, _comment, _properties, _oldRepositoryPath, _strObjPath,
				_newName);
		}
	}
}
