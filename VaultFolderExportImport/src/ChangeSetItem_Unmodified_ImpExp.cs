using System;
using System.IO;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for an unchanged file
	/// </summary>
	[Serializable]
	class ChangeSetItem_Unmodified_ImpExp : ChangeSetItem_Unmodified, IChangeSet_ImpExp
	{
		private long _nObjVersion;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;

		/// <summary>
		/// objID and fileObjVerID go to the base class; only fileObjVersion is stored here as
		/// Version.
		/// </summary>
		public ChangeSetItem_Unmodified_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			long fileObjVersion, long fileObjVerID, string diskFile, string repositoryPath, string strObjPath)
			: base(time, comment, properties, objID, fileObjVerID, diskFile, repositoryPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_nObjVersion = fileObjVersion;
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

		#region IChangeSet_ImpExp File Addendum Members
		/// <summary>
		/// ObjID
		/// </summary>
		public long ObjID
		{
			get { return _fileID; }
			set { _fileID = value; }
		}

		/// <summary>
		/// Version number
		/// </summary>
		public long Version
		{
			get { return _nObjVersion; }
			set { _nObjVersion = value; }
		}
		#endregion //IChangeSet_ImpExp File Addendum Members

		/// <summary>
		/// Writes the object version, then TxItem, then ObjPath after the base data; the order must
		/// match ReadMemberData.
		/// </summary>
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			bw.Write(_nObjVersion);
			bw.Write(_nTxItem);
			bw.Write(_strObjPath);

		}

		/// <summary>
		/// An Int64 read, then an Int32 read, then a string, mirroring WriteMemberData.
		/// </summary>
		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjVersion = br.ReadInt64();
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		/// <summary>
		/// The placeholder arguments exist only until ReadVersion2 fills the item.
		/// </summary>
		public static ChangeSetItem_Unmodified_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			ChangeSetItem_Unmodified_ImpExp item =
				new ChangeSetItem_Unmodified_ImpExp(0, dt, 0, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		/// <summary>
		/// Tag is not copied into the clone.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Unmodified_ImpExp(_nTxItem, _time, _fileID, _comment, _properties, _nObjVersion,
				_fileObjVerID, _diskFile, _repositoryPath, _strObjPath);
		}
	}
}
