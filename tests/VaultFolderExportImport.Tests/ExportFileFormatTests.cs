/*
 * Round-trip tests for the export file's binary format. Each test writes a transaction, a
 * change-set item or a label with its writer method, seeks back and reads it with the matching
 * Deserialize. It then checks that the fields survive and that the reader stops exactly where the
 * writer stopped. The modified-item test also rebuilds the export's length patch and trailing CRC.
 * The last test uses reflection to set up the export worker's pause state, then checks that a
 * paused command and a resume request do not block each other.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using VaultClientOperationsLib;
using VaultFolderExportImport;
using VaultLib;
using Xunit;

namespace VaultFolderExportImport.Tests
{
	public class ExportFileFormatTests : IDisposable
	{
		/// <summary>
		/// Path.GetTempFileName creates an empty file. xUnit makes a new instance for each test, so
		/// every test gets its own file, which Dispose deletes.
		/// </summary>
		private readonly string _strFile = Path.GetTempFileName();

		public void Dispose()
		{
			File.Delete(_strFile);
		}

		private static VaultDateTime Time()
		{
			// All timestamps come from one constant, so written and read values can be compared.
			return new VaultDateTime(new DateTime(2026, 3, 4, 5, 6, 7), VaultDateTime.LocalKind);
		}

		[Fact]
		public void TransactionWithItemsReadsBackAsWritten()
		{
			// The 42 and the comment are read back below as TxID and Comment.
			ChangeSet_Transaction tx = new ChangeSet_Transaction(42, 7, Time(), Time(), "move and branch");
			tx.Add(new ChangeSetItem_CreateFolder_ImpExp(1, Time(), 5, "c", null, "$/a", "1/5"));
			tx.Add(new ChangeSetItem_Delete_ImpExp(2, ChangeSetItem_Delete_ImpExp.FILE, Time(), 8, "c", null, "$/a/f.txt", "1/5/8", 3, 80, 0, 5, 2, 50));
			ChangeSetItem_CopyBranch_ImpExp branch = new ChangeSetItem_CopyBranch_ImpExp(3, Time(), 9, "c", null, "$/a", "1/5", "$/b", "1/6", -1000, 4, 90, 12, 2, 120, false);
			// This map entry has to survive the round trip; it is read back by its key
			// "$/b/f.txt".
			branch.PathsAndObjIDs.Add("$/b/f.txt", "8");
			tx.Add(branch);
			tx.Add(new ChangeSetItem_Move_ImpExp(4, Time(), 8, "c", null, "$/a/g.txt", "1/5/10", "$/b", "1/6"));

			using (FileStreamBinaryReaderWriter fs = new FileStreamBinaryReaderWriter(_strFile, FileMode.Create))
			{
				tx.WriteImportExport(fs.GetBinaryWriter(), true);
				// The writer may buffer, so it is flushed before seeking back, letting the reader
				// see every byte.
				fs.GetBinaryWriter().Flush();
				fs.Seek(0, SeekOrigin.Begin);
				ChangeSet_Transaction read = ChangeSet_Transaction.Deserialize(fs.GetBinaryReader());

				// If the reader skipped or added a field, Position would not land on Length.
				Assert.Equal(fs.Length, fs.Position);
				Assert.Equal(42, read.TxID);
				Assert.Equal("move and branch", read.Comment);
				Assert.Equal(4, read.Count);
				Assert.Equal("1/5", ((ChangeSetItem_CreateFolder_ImpExp)read[0]).ObjPath);
				// The file delete is read with the folder placeholder kind; the kind in the stream wins.
				Assert.Equal(ChangeSetItemType.DeleteFile, read[1].Type);
				Assert.Equal(80, ((ChangeSetItem_Delete_ImpExp)read[1]).ObjVerID);
				ChangeSetItem_CopyBranch_ImpExp readBranch = (ChangeSetItem_CopyBranch_ImpExp)read[2];
				// The arrays are compared element by element with object.Equals, so 12L and 2L
				// must be longs: a boxed int 12 is not equal to a boxed long 12.
				Assert.Equal(new object[] { 12L, 2L, "$/b", "1/6", "8" },
					new object[] { readBranch.BaseObjID, readBranch.BaseVersion, readBranch.BranchPath, readBranch.BranchObjPath, readBranch.PathsAndObjIDs["$/b/f.txt"] });
				Assert.Equal("1/6", ((ChangeSetItem_Move_ImpExp)read[3]).NewOwnerObjPath);
			}
		}

		[Theory]
		[InlineData(ChangeSetItem_Delete_ImpExp.FILE, typeof(ChangeSetItem_DeleteFile_ImpExp))]
		[InlineData(ChangeSetItem_Delete_ImpExp.FOLDER, typeof(ChangeSetItem_DeleteFolder_ImpExp))]
		public void DeleteClonesToTheCommitItemOfItsKind(ushort nKind, Type expected)
		{
			ChangeSetItem_Delete_ImpExp del = new ChangeSetItem_Delete_ImpExp(1, nKind, true, Time(), 8, "c", null, "$/a/x", "1/5/8", 3, 80, 0, 5, 2, 50);
			ChangeSetItem clone = del.Clone();
			Assert.IsType(expected, clone);
			Assert.Equal("1/5/8", ((IChangeSet_ImpExp)clone).ObjPath);
		}

		[Fact]
		public void ModifiedItemInExportFileSkipsItsContentToTheNextValue()
		{
			ChangeSetItem_Modified_ImpExp mod = new ChangeSetItem_Modified_ImpExp(1, 50, Time(), "c", null, 8, 3, 81, 2, 80, 100, 77,
				999, 0, 0, 0, null, "$/a/f.txt", "1/5/8", false, 0);
			byte[] content = { 1, 2, 3, 4, 5 };
			using (FileStreamBinaryReaderWriter fs = new FileStreamBinaryReaderWriter(_strFile, FileMode.Create))
			{
				BinaryWriter bw = fs.GetBinaryWriter();
				// This 4-byte int puts the item at a nonzero offset, which is why the read seeks
				// to 4.
				bw.Write(12345);
				// This call records DeltaLengthStreamPos, the offset of the length field that is
				// patched below.
				mod.WriteVersion2(bw);
				bw.Write(content);
				// The export patches the length once the download tells the real one, then adds the CRC.
				long nEnd = fs.Position;
				// The code jumps back, writes the real length (5 here) as a long, then returns to
				// the end of the content.
				fs.Seek(mod.DeltaLengthStreamPos, SeekOrigin.Begin);
				bw.Write((long)content.Length);
				fs.Seek(nEnd, SeekOrigin.Begin);
				// The uint after the content is read back as DeltaCRC.
				bw.Write(0xCAFEu);
				// This string marks the next value: Deserialize must leave the reader just after
				// the CRC, without reading the content.
				bw.Write("next");
				bw.Flush();

				fs.Seek(4, SeekOrigin.Begin);
				BinaryReader br = fs.GetBinaryReader();
				ChangeSetItem_Modified_ImpExp read = ChangeSetItem_Modified_ImpExp.Deserialize(br, Time(), true);
				// The content starts 5 bytes before nEnd, where the writing stopped.
				Assert.Equal(nEnd - content.Length, read.DeltaStreamPosition);
				Assert.Equal(content.Length, read.DeltaLength);
				Assert.Equal(0xCAFEu, read.DeltaCRC);
				Assert.Equal(80, read.BaseObjVerID);
				Assert.Equal("next", br.ReadString());
			}
		}

		[Fact]
		public void LabelWithPromotionsReadsBackAsWritten()
		{
			VaultLabelItemX x = new VaultLabelItemX();
			x.ID = 5; x.ObjVerID = 50; x.Label = "Release 1"; x.TxID = 42; x.LabelDate = Time(); x.TxDate = Time();
			x.LastChange = Time(); x.LabelCreationPath = "$/a"; x.UserID = 7; x.Comment = null;
			VaultLabelItemX_ImpExp label = new VaultLabelItemX_ImpExp(x);
			label.LabelPromotions = new VaultLabelPromotion[] { new VaultLabelPromotion(3, 7, "admin", Time(), "promote", null) };
			label.LabelPromotions[0].PromotionItems = new VaultLabelPromotionItem[] { new VaultLabelPromotionItem("f.txt", 8, 81, 2, 1, "$/a/f.txt") };

			MemoryStream ms = new MemoryStream();
			label.Write(new BinaryWriter(ms));
			ms.Position = 0;
			VaultLabelItemX_ImpExp read = VaultLabelItemX_ImpExp.Deserialize(new BinaryReader(ms));

			Assert.Equal(ms.Length, ms.Position);
			// CurrentPath was never set and Comment was null; both must come back as null rather
			// than an empty string.
			Assert.Equal(new object[] { 5L, 50L, "Release 1", 42L, "$/a", null, null, 7 },
				new object[] { read.ID, read.ObjVerID, read.Label, read.TxID, read.LabelCreationPath, read.CurrentPath, read.Comment, read.UserID });
			Assert.Equal("$/a/f.txt", read.LabelPromotions[0].PromotionItems[0].ItemPath);
			Assert.Null(read.LabelPromotions[0].MiscInfo);
		}

		[Fact]
		public void ResumeWhileTheWorkerWaitsOutAPauseInACommandGoesOn()
		{
			// A command runs with the queue locked and waits there while the export is paused.
			ExportWorkerThread w = new ExportWorkerThread(null, _strFile);
			BindingFlags bf = BindingFlags.Instance | BindingFlags.NonPublic;
			// The state is forced to Paused without starting the worker, so the test controls
			// which thread holds which lock.
			typeof(ExportWorkerThread).GetField("_wtsState", bf).SetValue(w, ThreadState.WorkerThreadState.Paused);
			// A command holds the queue's SyncRoot while it runs; the worker thread below takes
			// the same lock.
			object q = ((System.Collections.Queue)typeof(ExportWorkerThread).GetField("_q", bf).GetValue(w)).SyncRoot;
			ManualResetEvent inCommand = new ManualResetEvent(false);
			object state = null;
			// While holding the queue lock, the thread signals and then waits out the pause
			// through the private method, storing the state it returns.
			Thread worker = new Thread(() => { lock (q) { inCommand.Set(); state = typeof(ExportWorkerThread).GetMethod("GetCurrentThreadStateWithYieldForPause", bf).Invoke(w, null); } });
			Thread resume = new Thread(w.SignalRunningThreadProc);
			worker.IsBackground = resume.IsBackground = true;
			worker.Start();
			// Waiting here makes sure the lock is already held before resume starts, so the two
			// threads contend for it.
			inCommand.WaitOne();
			resume.Start();
			// Each Join is capped at 5 seconds; a thread that is still blocked after that fails
			// the test instead of hanging it.
			Assert.True(worker.Join(5000) && resume.Join(5000), "resume and the paused command wait on each other");
			// Once resumed, the waiting command sees Running.
			Assert.Equal(ThreadState.WorkerThreadState.Running, state);
		}
	}
}
