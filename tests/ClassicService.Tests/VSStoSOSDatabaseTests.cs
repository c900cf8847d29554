/*
 * Builds a small version-control database in a fresh temp folder for each test through the COM
 * interface, then reads it back through the IVSStoSOSDatabase wrapper to check tree walks, share
 * links, version history, labels and pin detection. The constructor writes the ini file, creates
 * $/a and $/b, checks f.txt in three times with a label between, adds and deletes g.txt, and
 * shares version 2 of f.txt into $/b. Each test opens its own wrapper in a using block, and
 * Dispose deletes the whole folder.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using ClassicService;
using SourceSafe2005TypeLib;
using Xunit;

namespace ClassicService.Tests
{
	/// <summary>
	/// The bridge over a stand-in SourceSafe database built in a temp folder:
	/// $/a (f.txt: 1 "one", 2 "two", 3 label L1, 4 "three"; g.txt deleted; sub), $/b (f.txt shared, pinned at 2).
	/// </summary>
	public class VSStoSOSDatabaseTests : IDisposable
	{
		private readonly string _strDir;
		private readonly string _strIni;

		public VSStoSOSDatabaseTests()
		{
			// A GUID in the folder name keeps tests that run in parallel from sharing one
			// database.
			_strDir = Path.Combine(Path.GetTempPath(), "vsstest" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_strDir);
			_strIni = Path.Combine(_strDir, "srcsafe.ini");
			// The ini names only the data folder, relative to the ini itself, so the database
			// lives entirely under _strDir.
			File.WriteAllText(_strIni, "Data_Path = data\n");

			IVSSDatabase db = new SourceSafe.VSSDatabaseClass();
			db.Open(_strIni, "Admin", "");
			VSSItem root = db.get_VSSItem("$/");
			VSSItem a = root.NewSubproject("a");
			VSSItem b = root.NewSubproject("b");
			a.NewSubproject("sub");
			VSSItem f = a.Add(Local("f.txt", "one"));
			CheckIn(f, "two", "second");
			f.Label("L1", "release one");
			CheckIn(f, "three", "third");
			// g.txt is marked deleted right after it is added, so it appears only when deleted
			// items are requested.
			a.Add(Local("g.txt", "gone")).Deleted = true;
			// Sharing version 2 rather than the item itself pins the copy in $/b at that version.
			b.Share(f.get_Version(2));
			db.Close();
		}

		private string Local(string strName, string strText)
		{
			// All working copies go through one work folder, and each check-in overwrites the file
			// under the item's name before checking it in.
			string strPath = Path.Combine(Path.Combine(_strDir, "work"), strName);
			Directory.CreateDirectory(Path.GetDirectoryName(strPath));
			File.WriteAllText(strPath, strText);
			return strPath;
		}

		private void CheckIn(VSSItem file, string strText, string strComment)
		{
			file.Checkout();
			file.Checkin(strComment, Local(file.Name, strText));
		}

		private IVSStoSOSDatabase OpenAsAdmin()
		{
			IVSStoSOSDatabase db = new VSS2005Database();
			db.Open(_strIni, "Admin", "");
			return db;
		}

		private static string Specs(IEnumerable items)
		{
			ArrayList al = new ArrayList();
			foreach (IVSStoSOSItem item in items)
			{
				al.Add(item.Spec + (item.Deleted ? "(deleted)" : ""));
			}
			// The specs are joined in enumeration order with deleted items marked, so one string
			// comparison checks order, membership and deleted state.
			return string.Join(",", (string[])al.ToArray(typeof(string)));
		}

		public void Dispose()
		{
			Directory.Delete(_strDir, true);
		}

		[Fact]
		public void TreeWalkListsChildrenByTypeAndSharesAsLinks()
		{
			using (IVSStoSOSDatabase db = OpenAsAdmin())
			{
				IVSStoSOSItem a = db.GetVSSItem("$/a", false);
				// ANY lists the subproject before the file, and asking for files with deleted
				// items adds g.txt but leaves out sub.
				Assert.Equal("$/a/sub,$/a/f.txt", Specs(a.GetItems(false, VSStoSOSItemType.VSSITEMTYPE_ANY)));
				Assert.Equal("$/a/f.txt,$/a/g.txt(deleted)", Specs(a.GetItems(true, VSStoSOSItemType.VSSITEMTYPE_FILE)));

				IVSStoSOSItem shared = db.GetVSSItem("$/b/f.txt", false);
				Assert.Equal("$/a/f.txt,$/b/f.txt", Specs(shared.GetLinks()));
				Assert.Equal("$/b", shared.GetParent().Spec);
			}
		}

		[Fact]
		public void HistoryIsNewestFirstAndPinsFollowTheProjectHistory()
		{
			using (IVSStoSOSDatabase db = OpenAsAdmin())
			{
				// Pinned at 2 in $/b, but the current item is the newest version.
				IVSStoSOSItem current = db.GetCurrentVSSItem("$/b/f.txt");
				Assert.Equal(4, current.VersionNumber);
				ArrayList al = new ArrayList();
				foreach (IVSStoSOSVersion v in current.GetVersions(0))
				{
					al.Add(v.VersionNumber + ":" + v.Label + ":" + v.LabelComment + ":" + v.VersionSpec);
				}
				Assert.Equal(new object[] { "4:::$/b/f.txt", "3:L1:release one:$/b/f.txt", "2:::$/b/f.txt", "1:::$/b/f.txt" }, al.ToArray());

				string strOut = Path.Combine(_strDir, "out.txt");
				// Label L1 was set after the second check-in, so it resolves to the version whose
				// text is "two", not the newest text.
				current.GetVSSItemByVersion("L1").Get(strOut, VSStoSOSFlags.VSSFLAG_USERRONO | VSStoSOSFlags.VSSFLAG_REPREPLACE);
				Assert.Equal("two", File.ReadAllText(strOut));

				IVSStoSOSItem b = db.GetVSSItem("$/b", false);
				// PreProcess4GetFileList is called on the project before its pinned history is
				// read, in the same order both times below.
				b.PreProcess4GetFileList();
				HybridDictionary history = b.GetPinnedHistory();
				IVSStoSOSItem pinned = db.GetVSSItem("$/b/f.txt", false);
				Assert.True(pinned.IsPinned(history));
				Assert.Equal(2, pinned.VersionNumber);
				Assert.False(db.GetVSSItem("$/a/f.txt", false).IsPinned(db.GetVSSItem("$/a", false).GetPinnedHistory()));
			}

			// Unpinning (sharing the live file again) is the newer action, so the file reads unpinned.
			IVSSDatabase vss = new SourceSafe.VSSDatabaseClass();
			vss.Open(_strIni, "Admin", "");
			vss.get_VSSItem("$/b").Share(vss.get_VSSItem("$/a/f.txt"));
			vss.Close();
			using (IVSStoSOSDatabase db = OpenAsAdmin())
			{
				IVSStoSOSItem b = db.GetVSSItem("$/b", false);
				b.PreProcess4GetFileList();
				Assert.False(db.GetVSSItem("$/b/f.txt", false).IsPinned(b.GetPinnedHistory()));
			}
		}
	}
}
