using System;
using System.IO;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for releasing a pin from an old version of a file
	/// </summary>
	[Serializable]
	class ChangeSetItem_Unpin_ImpExp : ChangeSetItem_Unpin, IChangeSet_ImpExp
	{
		private long _nObjID;
		private long _nObjVersion;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;

		/// <summary>
		/// objVerID goes to the base class, while objID and objVersion are kept here, so they are
		/// written by this class and not by the base.
		/// </summary>
		public ChangeSetItem_Unpin_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties, 
			long objVersion, long objVerID, string repositoryPath, string strObjPath)
			: base(time, comment, properties, objVerID, repositoryPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_nObjID = objID;
			_nObjVersion = objVersion;
		}

		public string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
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

		public long ObjVerID
		{
			get { return _objVerID; }
			set { _objVerID = value; }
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
		/// <summary>
		/// Writes the object ID and version as Int64 values, then TxItem as an Int32, then ObjPath.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nObjID);
			bw.Write(_nObjVersion);
			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
		}

		/// <summary>
		/// Same order and widths as WriteMemberData; changing one without the other breaks reading
		/// of existing streams.
		/// </summary>
		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjID = br.ReadInt64();
			_nObjVersion = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		/// <summary>
		/// The placeholder arguments are overwritten by ReadVersion2.
		/// </summary>
		public static ChangeSetItem_Unpin_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_Unpin_ImpExp item =
				new ChangeSetItem_Unpin_ImpExp(0, dt, 0, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// Tag is not copied into the clone.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Unpin_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _nObjVersion, _objVerID,
				_repositoryPath, _strObjPath);
		}
	}
}
