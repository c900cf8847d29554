using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for a change of an item's extended properties (carried in Properties).
	/// </summary>
	[Serializable]
	class ChangeSetItem_ChangeExtProperties_ImpExp : ChangeSetItem, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private object _tag;
		private long _nObjID;
		private string _strRepositoryItemPath = string.Empty;
		private string _strObjPath = string.Empty;

		public ChangeSetItem_ChangeExtProperties_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			string repositoryItemPath, string strObjPath)
			: base(time, comment, properties)
		{
			_nTxItem = nTxItem;
			_nObjID = objID;
			_strRepositoryItemPath = repositoryItemPath;
			_strObjPath = strObjPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.ChangeExtProperties; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _strRepositoryItemPath; }
		}

		/// <summary>The repository path of the item whose properties change.</summary>
		public string RepositoryItemPath
		{
			get { return _strRepositoryItemPath; }
			set { _strRepositoryItemPath = value; }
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

		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nObjID);
			bw.Write(_nTxItem);
			bw.Write(_strRepositoryItemPath);
			bw.Write(_strObjPath);
		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjID = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strRepositoryItemPath = br.ReadString();
			_strObjPath = br.ReadString();
		}

		public static ChangeSetItem_ChangeExtProperties_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_ChangeExtProperties_ImpExp item = new ChangeSetItem_ChangeExtProperties_ImpExp(0, dt, 0, string.Empty,
				string.Empty, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_ChangeExtProperties_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _strRepositoryItemPath,
				_strObjPath);
		}
	}
}
