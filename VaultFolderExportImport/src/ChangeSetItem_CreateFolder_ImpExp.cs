using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for creating a folder, with the transaction item index and the object path
	/// the export records for it.
	/// </summary>
	[Serializable]
	class ChangeSetItem_CreateFolder_ImpExp : ChangeSetItem_CreateFolder, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private long _nObjID;
		private object _tag;
		private string _strObjPath = string.Empty;

		public ChangeSetItem_CreateFolder_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			string repositoryPath, string strObjPath)
			: base(time, comment, properties, repositoryPath)
		{
			_nTxItem = nTxItem;
			_nObjID = objID;
			_strObjPath = strObjPath;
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
		/// The object ID of the folder in the exported repository
		/// </summary>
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
		/// After the base data: the object ID, TxItem and the object path.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nObjID);
			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
		}

		/// <summary>
		/// Mirrors WriteMemberData field for field.
		/// </summary>
		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjID = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		/// <summary>
		/// Builds an empty item that ReadVersion2 fills from the stream.
		/// </summary>
		public static ChangeSetItem_CreateFolder_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_CreateFolder_ImpExp item =
				new ChangeSetItem_CreateFolder_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// The copy carries no Tag.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_CreateFolder_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _repositoryPath, _strObjPath);
		}
	}
}
