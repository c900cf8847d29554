/*
 * Builds a temporary folder holding a subfolder, a vault folder and three files, then drives
 * FileExplorer and AutoCompleteTextBox on shown forms and reads back what their list, tree and
 * selection show. Each test instance gets its own folder from the constructor, and Dispose deletes
 * it with everything in it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VaultClientUILib;
using Xunit;

namespace VaultClientUILib.Tests
{
	public class FileExplorerTests : IDisposable
	{
		private readonly string _strDir;

		public FileExplorerTests()
		{
			// A new GUID per instance keeps repeated or parallel runs from sharing a folder.
			_strDir = Path.Combine(Path.GetTempPath(), "uilib_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(_strDir, "sub"));
			Directory.CreateDirectory(Path.Combine(_strDir, "_sgvault"));
			File.WriteAllText(Path.Combine(_strDir, "a.txt"), "abc");
			// 3000 bytes must show as "3 KB", so the size column rounds 3000 / 1024 ≈ 2.93 instead
			// of truncating it to 2.
			File.WriteAllBytes(Path.Combine(_strDir, "big.bin"), new byte[3000]);
			File.WriteAllText(Path.Combine(_strDir, "skip.me"), "x");
		}

		public void Dispose()
		{
			Directory.Delete(_strDir, true);
		}

		/// <summary>
		/// FindFolder splits on backslashes; the root ("C:\" or "/") is the first part.
		/// </summary>
		private string ExplorerPath(string strPath)
		{
			string strRoot = Path.GetPathRoot(strPath);
			return strRoot.TrimEnd('\\') + "\\" + strPath.Substring(strRoot.Length).Replace(Path.DirectorySeparatorChar, '\\');
		}

		[Fact]
		public void FindFolder_ListsTheFolderFiles_AndItsSubfoldersWithoutVaultFolders()
		{
			using (Form form = new Form())
			using (FileExplorer fe = new FileExplorer())
			{
				// Only "skip.me" is filtered out, so the list must hold exactly a.txt and big.bin,
				// and the tree must keep "sub" but not "_sgvault".
				fe.FileFilterList = new ArrayList { "skip.me" };
				form.Controls.Add(fe);
				form.Show();
				fe.FindFolder(ExplorerPath(_strDir));

				ListView lv = fe.Controls.OfType<ListView>().Single();
				string[] arrRows = lv.Items.Cast<ListViewItem>().OrderBy(i => i.Text).Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
				Assert.Equal(new[] { "a.txt|3 bytes", "big.bin|3 KB" }, arrRows);

				TreeView tv = fe.Controls.OfType<TreeView>().Single();
				Assert.Equal(Path.GetFileName(_strDir), tv.SelectedNode.Text);
				Assert.Equal(new[] { "sub" }, tv.SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
				FileExplorerSelectedItem[] arrSel = fe.SelectedItems;
				Assert.Equal(_strDir, arrSel.Single().Path);
			}
		}

		[Fact]
		public void AutoCompleteTextBox_WithoutTheShellAutoComplete_StillEditsText()
		{
			using (Form form = new Form())
			using (AutoCompleteTextBox tb = new AutoCompleteTextBox())
			{
				// The option is set before the form creates the handle; the asserts then check
				// that the handle exists and that setting and appending text still give the plain
				// joined text.
				tb.AutoCompleteFileSystemDirectories = true;
				form.Controls.Add(tb);
				form.Show();
				Assert.True(tb.IsHandleCreated);
				tb.Text = "C:\\Wo";
				tb.AppendText("rk");
				Assert.Equal("C:\\Work", tb.Text);
			}
		}
	}
}
