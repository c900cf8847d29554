/*
 * Feeds frmImport hand-built export file fronts through ReadExportFileInfo and checks which are
 * accepted and which are refused. It also drives the form's private open and result-processing
 * steps on a real temp file, to see a transaction that cannot be read stop the import.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VaultFolderExportImport;
using VaultLib;
using Xunit;

namespace VaultFolderExportImport.Tests
{
	public class ExportHeaderTests
	{
		/// <summary>The front of an export file as the export writes it, with header version nH3.</summary>
		private static MemoryStream ExportFileFront(string strH1, int nH3)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(strH1);
			// The two header strings and the header version come first, then the fields below, in
			// the order the reader takes them; the accepted-file test depends on each field's
			// position and type.
			bw.Write(VaultFolderExportImportDefines.EXPORTFILEHEADER_2);
			bw.Write(nH3);
			bw.Write(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).Ticks);
			bw.Write("rsa");
			bw.Write("REPID");
			bw.Write(1); bw.Write(7); bw.Write("admin");
			// The "$/a" written here is read back as ExportedFolderPath.
			bw.Write(1); bw.Write("$/a"); bw.Write("1/5"); bw.Write(5L); bw.Write(false); bw.Write(true); bw.Write("comment");
			bw.Write(0);
			// The 3 and 2 written here are read back as TransactionCount and LabelCount.
			bw.Write(3L); bw.Write(2L); bw.Write(true); bw.Write(false); bw.Write(false);
			ms.Position = 0;
			return ms;
		}

		[Fact]
		public void FileWrittenByTheExportIsRead()
		{
			frmImport f = new frmImport(null, null);
			f.ReadExportFileInfo(new BinaryReader(ExportFileFront(VaultFolderExportImportDefines.EXPORTFILEHEADER_1, VaultFolderExportImportDefines.EXPORTFILEHEADER_3)));
			Assert.Equal("$/a", f.ExportedFolderPath);
			Assert.Equal(3, f.TransactionCount);
			Assert.Equal(2, f.LabelCount);
		}

		[Theory]
		[InlineData("ZALVOFEN-LLC-FOLDEREXPORT", 2)]
		[InlineData("zalvofen-llc-folderexport", 1)]
		[InlineData("", 1)]
		public void FileWithAnotherHeaderIsRefused(string strH1, int nH3)
		{
			frmImport f = new frmImport(null, null);
			Assert.Throws<VaultFolderExportImportException>(() => f.ReadExportFileInfo(new BinaryReader(ExportFileFront(strH1, nH3))));
		}

		[Fact]
		public void TruncatedFileIsRefused()
		{
			MemoryStream ms = new MemoryStream();
			// Only the first header string is written, so the reader runs out of data; any
			// exception passes, because it need not be the import's own.
			new BinaryWriter(ms).Write(VaultFolderExportImportDefines.EXPORTFILEHEADER_1);
			ms.Position = 0;
			frmImport f = new frmImport(null, null);
			Assert.ThrowsAny<Exception>(() => f.ReadExportFileInfo(new BinaryReader(ms)));
		}

		[Fact]
		public void TransactionThatCannotBeReadStopsTheImport()
		{
			// the file's front counts 3 transactions, none follows: the first one read after Initialize fails
			string strFile = Path.GetTempFileName();
			File.WriteAllBytes(strFile, ExportFileFront(VaultFolderExportImportDefines.EXPORTFILEHEADER_1, VaultFolderExportImportDefines.EXPORTFILEHEADER_3).ToArray());
			using (frmImport f = new frmImport(null, strFile))
			{
				// OpenExportFile is private, so reflection opens the file in the form before the
				// Initialize result is passed to ProcessResults.
				typeof(frmImport).GetMethod("OpenExportFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);
				Timer tm = new Timer();
				tm.Interval = 100;
				// A Windows Forms Timer ticks on the UI thread, so these ticks run while a modal
				// dialog shown during ProcessResults pumps messages, and closing that dialog lets
				// the call return.
				tm.Tick += delegate
				{
					foreach (Form o in Application.OpenForms.Cast<Form>().Where(o => o != f && o.Modal).ToArray())
					{
						o.Close();
					}
				};
				tm.Start();
				ImportCommand ic = new ImportCommand(ImportFolderCommandType.Initialize);
				ic.Result = new ImportCommandResult(FolderCommandResult.ResultOk);
				typeof(frmImport).GetMethod("ProcessResults", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { ic });
				tm.Stop();
				Assert.Contains(f.Controls.OfType<TextBox>(), t => t.Text == "The import stopped.");
			}
			// The file is deleted only after the form has been disposed.
			File.Delete(strFile);
		}
	}
}
