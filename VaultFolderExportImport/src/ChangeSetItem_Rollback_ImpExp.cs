/*
 * Wraps a rollback change set item with export and import data: the item's object ID and version,
 * its originating transaction, its slot in the .VDTX stream and its workspace path. The object
 * version ID and repository path go to the base class, and the rest is kept here. WriteMemberData
 * appends the extra fields after the base data and ReadMemberData reads them back in the same
 * order. Deserialize rebuilds an item from a stream, and Clone copies one through the constructor.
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
	/// Change set item for rolling back a file to an earlier version
	/// </summary>
	[Serializable]
	class ChangeSetItem_Rollback_ImpExp : ChangeSetItem_Rollback, IChangeSet_ImpExp
	{
		private long _nOrigTxID;
		private long _nObjID;
		private long _nObjVersion;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;

		/// <summary>
		/// Here repositoryPath and strObjPath come before the three IDs, and only ObjVerID and
		/// repositoryPath go to the base constructor. objID, origTxID and objVersion live only in
		/// this class.
		/// </summary>
		public ChangeSetItem_Rollback_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment,
			string properties, string repositoryPath, string strObjPath, long origTxID, long objVersion, long ObjVerID)
			: base(time, comment, properties, ObjVerID, repositoryPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
			_nOrigTxID = origTxID;
			_nObjID = objID;
			_nObjVersion = objVersion;
		}

		public string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		public long OrigTxID
		{
			get { return _nOrigTxID; }
			set { _nOrigTxID = value; }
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
		protected override void WriteMemberData(BinaryWriter bw, ushort version)
		{
			base.WriteMemberData(bw, version);

			// Byte layout after the base data: orig transaction ID, object ID and version as
			// 8-byte longs, the .VDTX item as a 4-byte int, then a length-prefixed path.
			// ReadMemberData depends on this exact order.
			bw.Write(_nOrigTxID);
			bw.Write(_nObjID);
			bw.Write(_nObjVersion);

			bw.Write(_nTxItem);
			bw.Write(_strObjPath);
		}

		protected override void ReadMemberData(BinaryReader br, ushort version)
		{
			base.ReadMemberData(br, version);

			_nOrigTxID = br.ReadInt64();
			_nObjID = br.ReadInt64();
			_nObjVersion = br.ReadInt64();

			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		public static ChangeSetItem_Rollback_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			// Builds the item with zeros and empty strings, then passes br to ReadVersion2.
			ChangeSetItem_Rollback_ImpExp item =
				new ChangeSetItem_Rollback_ImpExp(0, dt, 0, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, 0);
			item.ReadVersion2(br);
			return item;
		}

		public override ChangeSetItem Clone()
		{
			// Values are passed in constructor order (path, workspace path, then origTxID,
			// version, version ID); Tag is not copied.
			return new ChangeSetItem_Rollback_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _repositoryPath, _strObjPath,
				_nOrigTxID, _nObjVersion, _objVerID);
		}
	}
}
