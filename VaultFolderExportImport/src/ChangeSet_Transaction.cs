/*
 * A collection of change-set items together with a transaction's ID, user ID, begin and end times
 * and comment. WriteImportExport writes a version number, the header fields, a comment-present
 * flag and the item count, and can then write each item preceded by its type code.
 * ReadImportExport reads the same sequence and hands each item to the Deserialize method for its
 * type. The static Deserialize creates an empty instance through the private constructor and then
 * fills it with ReadImportExport.
 */
using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{	
	[Serializable]
	internal class ChangeSet_Transaction : ChangeSetItemColl
	{
		private long _nTxID;
		private int _nTxUserID;
		private VaultDateTime _dtBeginTx = VaultLib.VaultDate.EmptyDate();
		private VaultDateTime _dtEndTx = VaultLib.VaultDate.EmptyDate();
		private string _strComment;

		private void InitData (long nTxID, int nTxUserID, VaultDateTime dtBeginTx, VaultDateTime dtEndTx, string strComment)
		{
			_nTxID = nTxID;
			_nTxUserID = nTxUserID;
			_dtBeginTx = dtBeginTx;
			_dtEndTx = dtEndTx;
			_strComment = strComment;
		}

		/// <summary>
		/// nCnt is passed straight to the base collection constructor. The other constructor uses
		/// the base default.
		/// </summary>
		public ChangeSet_Transaction (long nTxID, int nTxUserID, VaultDateTime dtBeginTx, VaultDateTime dtEndTx, string strComment, int nCnt) :
			base (nCnt)
		{
			InitData (nTxID, nTxUserID, dtBeginTx, dtEndTx, strComment);
		}

		public ChangeSet_Transaction (long nTxID, int nTxUserID, VaultDateTime dtBeginTx, VaultDateTime dtEndTx, string strComment)
		{
			InitData (nTxID, nTxUserID, dtBeginTx, dtEndTx, strComment);
		}

		/// <summary>
		/// Only Deserialize uses this constructor. The fields keep their defaults until
		/// ReadImportExport overwrites them.
		/// </summary>
		private ChangeSet_Transaction ()
		{
		}

		public static ChangeSet_Transaction Deserialize (BinaryReader br, bool bFromExportFile)
		{
			ChangeSet_Transaction tx = new ChangeSet_Transaction ();
			tx.ReadImportExport (br, bFromExportFile);
			return tx;
		}

		/// <summary>
		/// Defaults bFromExportFile to false, so AddFile and Modified items are read with the plain
		/// version-2 layout and not the inline-delta export layout.
		/// </summary>
		public static ChangeSet_Transaction Deserialize (BinaryReader br)
		{
			return Deserialize (br, false);
		}

		public long TxID
		{
			get
			{
				return _nTxID;
			}
		}

		public int TxUserID
		{
			get
			{
				return _nTxUserID;
			}
		}

		public VaultDateTime BeginTx
		{
			get
			{
				return _dtBeginTx;
			}

			set
			{
				_dtBeginTx = value;
			}
		}

		public VaultDateTime EndTx
		{
			get
			{
				return _dtEndTx;
			}
		}

		public string Comment
		{
			get
			{
				return _strComment;
			}
		}

		public void WriteImportExport (BinaryWriter bw, bool bWriteChangeSetItems)
		{
			int nWriteVersion = 2;
			bw.Write (nWriteVersion);	//Version

			bw.Write (_nTxID);
			bw.Write (_nTxUserID);
			//Write the tick version of UTC for BeginTx and EndTx
			bw.Write (_dtBeginTx.ToUniversalTime().Ticks);
			// The times are stored as UTC ticks, and ReadImportExport converts them back to local
			// time. The round trip keeps the instant even when the reading machine is in a
			// different time zone.
			bw.Write (_dtEndTx.ToUniversalTime().Ticks);

			// A null comment is written only as a false flag, and the reader then leaves
			// _strComment null. An empty string is written with the flag set to true.
			bool bCommentExists = _strComment != null;
			bw.Write (bCommentExists);
			if (bCommentExists)
				 bw.Write (_strComment);

			// The count is written even when the items are skipped. Whatever follows in the stream
			// must supply that many type-prefixed items for ReadImportExport to stay in step.
			bw.Write (this.Count);

			if (bWriteChangeSetItems && this.Count > 0)
			{
				foreach (ChangeSetItem csi in this)
				{
					// The type code comes before each item's data because the reader must choose
					// the matching class before it can parse the item.
					bw.Write ((int)(csi.Type));
					csi.WriteVersion2 (bw);
				}
			}
		}

		public void ReadImportExport (BinaryReader br, bool bFromExportFile)
		{
			// The version value is read to move past it. Nothing below branches on it.
			int nReadVersion = br.ReadInt32();	//read version

			_nTxID = br.ReadInt64();
			_nTxUserID = br.ReadInt32();
			//BeginTx and EndTx are written as tick version of UTC time.
			_dtBeginTx = new VaultDateTime(br.ReadInt64()).ToLocalTime();
			_dtEndTx = new VaultDateTime(br.ReadInt64()).ToLocalTime();

			bool bCommentExists = br.ReadBoolean();
			if (bCommentExists)
				_strComment = br.ReadString();

			int nCs = br.ReadInt32();

			if (nCs > 0)
			{
				// One UtcNow timestamp is taken per call and passed to every item read in this
				// loop.
				VaultDateTime dt = VaultDateTime.UtcNow;

				for (int i=0; i < nCs; ++i)
				{               
					ChangeSetItem item;
					ChangeSetItemType cst = (ChangeSetItemType) br.ReadInt32();
					switch (cst)
					{
						case ChangeSetItemType.AddFile:  // Try to deserialize typed now.
							item = ChangeSetItem_AddFile_ImpExp.Deserialize(br, dt, bFromExportFile);
							break;
						case ChangeSetItemType.CopyBranch:
							item = ChangeSetItem_CopyBranch_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.ShareBranch:
							item = ChangeSetItem_ShareBranch_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.ChangeExtProperties:
							item = ChangeSetItem_ChangeExtProperties_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.ChangeProperties:
							item = ChangeSetItem_ChangeFileProperties_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.CreateFolder:
							item =  ChangeSetItem_CreateFolder_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.DeleteBranch:
							// The branch delete and file delete share one class and are told apart
							// only by the last argument.
							item =   ChangeSetItem_Delete_ImpExp.Deserialize(br, dt, 2);
							break;
						case ChangeSetItemType.DeleteFile:
							item = ChangeSetItem_Delete_ImpExp.Deserialize(br, dt, 1);
							break;
						case ChangeSetItemType.Modified:
							item = ChangeSetItem_Modified_ImpExp.Deserialize(br, dt, bFromExportFile);
							break;
						case ChangeSetItemType.Move:
							item = ChangeSetItem_Move_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Pin:
							item = ChangeSetItem_Pin_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Rename:
							item = ChangeSetItem_Rename_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Rollback:
							item = ChangeSetItem_Rollback_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Share:
							item = ChangeSetItem_Share_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Snapshot:
							item = ChangeSetItem_Snapshot_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Undelete:
							item = ChangeSetItem_Undelete_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Unmodified:
							item =  ChangeSetItem_Unmodified_ImpExp.Deserialize(br, dt);
							break;
						case ChangeSetItemType.Unpin:
							item = ChangeSetItem_Unpin_ImpExp.Deserialize(br, dt);
							break;
						// A type code not listed here produces no item, so nothing is added for
						// it.
						default:
							item = null;
							break;
					}

					if (item != null)
						this.Add (item);
				}
			}
		}
	}
}
