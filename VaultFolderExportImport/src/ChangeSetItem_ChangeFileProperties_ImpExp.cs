/*
 * Holds one file-properties change of an export/import change set: the merge type and end-of-line
 * values together with the object IDs, repository and object paths, and the item's offset in the
 * transaction stream. WriteMemberData and ReadMemberData put these fields after the base class's
 * data in one fixed binary order, and Deserialize builds an item from that stream. Clone rebuilds
 * the item through the full constructor.
 */
using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Change set item for a change of a file's properties (merge type and end of line).
	/// </summary>
	[Serializable]
	class ChangeSetItem_ChangeFileProperties_ImpExp : ChangeSetItem, IChangeSet_ImpExp
	{
		private int _nTxItem;
		/// <summary>
		/// Not written by WriteMemberData and not passed on by Clone, so a clone or a read-back
		/// item starts with Tag null.
		/// </summary>
		private object _tag;
		private long _nObjID;
		private long _nObjVerID;
		private string _strRepositoryPath = string.Empty;
		private string _strObjPath = string.Empty;
		private int _nMergeable;
		private int _nEOL;

		public ChangeSetItem_ChangeFileProperties_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			long objVerID, string repositoryPath, string strObjPath, int nMergeable, int nEOL)
			: base(time, comment, properties)
		{
			_nTxItem = nTxItem;
			_nObjID = objID;
			_nObjVerID = objVerID;
			_strRepositoryPath = repositoryPath;
			_strObjPath = strObjPath;
			_nMergeable = nMergeable;
			_nEOL = nEOL;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.ChangeFileProperties; }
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

		public long ObjVerID
		{
			get { return _nObjVerID; }
			set { _nObjVerID = value; }
		}

		/// <summary>The file's merge type (VaultClientFile.Mergable).</summary>
		public int Mergeable
		{
			get { return _nMergeable; }
		}

		/// <summary>The file's end-of-line setting.</summary>
		public int EOL
		{
			get { return _nEOL; }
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

			// This order must match ReadMemberData exactly: two Int64 IDs, the two Int32 settings,
			// the Int32 item offset, then the two length-prefixed strings. Changing one side alone
			// shifts every later field, so all of them are misread.
			bw.Write(_nObjID);
			bw.Write(_nObjVerID);
			bw.Write(_nMergeable);
			bw.Write(_nEOL);
			bw.Write(_nTxItem);
			bw.Write(_strRepositoryPath);
			bw.Write(_strObjPath);
		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nObjID = br.ReadInt64();
			_nObjVerID = br.ReadInt64();
			_nMergeable = br.ReadInt32();
			_nEOL = br.ReadInt32();
			_nTxItem = br.ReadInt32();
			_strRepositoryPath = br.ReadString();
			_strObjPath = br.ReadString();
		}

		public static ChangeSetItem_ChangeFileProperties_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			// Builds the item with zero IDs and empty strings and dt as its time, then reads its
			// data through the base class's ReadVersion2.
			ChangeSetItem_ChangeFileProperties_ImpExp item = new ChangeSetItem_ChangeFileProperties_ImpExp(0, dt, 0, string.Empty,
				string.Empty, 0, string.Empty, string.Empty, 0, 0);
			item.ReadVersion2(br);
			return item;
		}

		public override ChangeSetItem Clone()
		{
			// Passes every field through the constructor; Tag is not a constructor argument and is
			// therefore not copied.
			return new ChangeSetItem_ChangeFileProperties_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _nObjVerID,
				_strRepositoryPath, _strObjPath, _nMergeable, _nEOL);
		}
	}
}
