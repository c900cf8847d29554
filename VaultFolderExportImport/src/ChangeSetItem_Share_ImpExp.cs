using System;
using System.IO;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for sharing an item in a share
	/// </summary>
	[Serializable]
	class ChangeSetItem_Share_ImpExp : ChangeSetItem_Share, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;
		private string _strNewShareObjPath = string.Empty;

		public ChangeSetItem_Share_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment,
			string properties, string repositoryPath, string strObjPath, string newSharePath, string strNewShareObjPath)
			: base(time, comment, properties, objID, repositoryPath, newSharePath)
		{
			_strObjPath = strObjPath;
			_strNewShareObjPath = strNewShareObjPath;
			_nTxItem = nTxItem;
		}

		public string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		public string NewSharePath
		{
			get { return _newSharePath; }
			set { _newSharePath = value; }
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
		/// The workspace path used by .VDTX when applicable
		/// </summary>
		public string NewShareObjPath
		{
			get { return _strNewShareObjPath; }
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
		/// After the base data it writes TxItem, then the source ObjPath, then the share target's
		/// NewShareObjPath; the two strings are told apart only by their position.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
			bw.Write(_strNewShareObjPath);
		}

		/// <summary>
		/// Reads in the same order as WriteMemberData, so the first string is ObjPath and the
		/// second NewShareObjPath.
		/// </summary>
		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
			_strNewShareObjPath = br.ReadString();
		}

		/// <summary>
		/// The placeholder arguments only let the object be built before ReadVersion2 fills it.
		/// </summary>
		public static ChangeSetItem_Share_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_Share_ImpExp item =
				new ChangeSetItem_Share_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// Tag is not copied into the clone.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Share_ImpExp(_nTxItem, _time, _objectID, _comment, _properties, _repositoryPath, _strObjPath,
				_newSharePath, _strNewShareObjPath);
		}
	}
}
