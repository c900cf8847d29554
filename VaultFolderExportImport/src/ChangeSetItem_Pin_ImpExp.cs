/*
 * Wraps a pin change set item with the extra data an export or import needs: the item's object ID
 * and version, the transaction it came from, its slot in the .VDTX stream and its workspace path.
 * The object version ID and repository path are held by the base class, and everything else is
 * held in this class's fields. WriteMemberData appends these fields after the base data, and
 * ReadMemberData reads them back in the same order. Deserialize and Clone both build new instances
 * around that same set of values.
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
	/// Change set item for pinning a file to a specific version
	/// </summary>
	[Serializable]
	class ChangeSetItem_Pin_ImpExp : ChangeSetItem_Pin, IChangeSet_ImpExp
	{
		private long _nOrigTxID;
		private long _nObjID;
		private long _nObjVersion;
		private int _nTxItem;
		private object _tag;
		private string _strObjPath = string.Empty;

		/// <summary>
		/// Only objVerID and repositoryPath reach the base constructor. objID, origTxID and
		/// objVersion stay in this class, so ObjID below reads this class's field, not a base one.
		/// </summary>
		public ChangeSetItem_Pin_ImpExp(int nTxItem, VaultDateTime time, long objID, string comment, string properties,
			long origTxID, long objVersion, long objVerID, string repositoryPath, string strObjPath)
			: base(time, comment, properties, objVerID, repositoryPath)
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

			// Must mirror ReadMemberData exactly: three 8-byte longs, one 4-byte int, then a
			// length-prefixed string, all after the base data.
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

		public static ChangeSetItem_Pin_ImpExp Deserialize(BinaryReader br, VaultDateTime dt)
		{
			// Starts from zeros and empty strings, then hands br to ReadVersion2; the fields this
			// type adds come from ReadMemberData below.
			ChangeSetItem_Pin_ImpExp item =
				new ChangeSetItem_Pin_ImpExp(0, dt, 0, "", "", 0, 0, 0, string.Empty, string.Empty);
			item.ReadVersion2(br);
			return item;
		}

		public override ChangeSetItem Clone()
		{
			// Arguments follow the constructor's order, with origTxID before objVersion and
			// objVerID. Tag is not carried into the new instance.
			return new ChangeSetItem_Pin_ImpExp(_nTxItem, _time, _nObjID, _comment, _properties, _nOrigTxID, _nObjVersion, _objVerID,
				_repositoryPath, _strObjPath);
		}
	}
}
