/*
 * Checks the helpers behind the web folder page and the diff view against fixed inputs: path
 * checks for copy and move, the mapping of engine status to page results, typed-path character
 * checks, the selection cookie's round trip, zip writing from a table of entry names to files,
 * diff line bookkeeping, the handoff preview label and milestone date parsing. Each fact builds
 * its own inputs. The zip and diff facts write temporary files and delete them in finally blocks.
 * The handoff fact sets a page's private controls and its static session table by reflection, then
 * runs a load handler outside a server.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Web;
using VaultLib;
using VaultService.VaultWeb;
using Xunit;

namespace VaultService.Tests
{
	/// <summary>VaultWeb's folder page: path checks, selection cookie, zip writer; the diff view's lines.</summary>
	public class VaultWebTests
	{
		[Fact]
		public void CopyOrMoveRefusesRootAndTargetsInsideTheItem()
		{
			// CheckPaths refuses the root as the item, any target inside the item (compared
			// without case, and also with a trailing slash) and a target holding ':'. "$/a/bc"
			// passes because only a whole path segment counts as inside "$/a/b".
			Assert.Equal(VaultServerResult.Success, VaultServerUtils.CheckPaths("$/a/b", VaultServerUtils.TargetFolder("")));
			Assert.Equal(VaultServerResult.Success, VaultServerUtils.CheckPaths("$/a/b", "$/a/bc"));
			Assert.Equal(VaultServerResult.Error, VaultServerUtils.CheckPaths("$", "$/a"));
			Assert.Equal(VaultServerResult.Error, VaultServerUtils.CheckPaths("$/a/b", "$/A/B/c"));
			Assert.Equal(VaultServerResult.Error, VaultServerUtils.CheckPaths("$/a/b", "$/a/b/"));
			Assert.Equal(VaultServerResult.Error, VaultServerUtils.CheckPaths("$/a/b", "$/x:y"));
		}

		[Fact]
		public void EngineStatusBecomesPageResult()
		{
			// Only these codes are pinned: 0 gives Success, 1261 gives Conflict, and 1206 falls
			// through to Error.
			Assert.Equal(VaultServerResult.Success, VaultServerResult.FromStatus(0));
			Assert.Equal(VaultServerResult.Conflict, VaultServerResult.FromStatus(1261));
			Assert.Equal(VaultServerResult.Error, VaultServerResult.FromStatus(1206));
		}

		[Fact]
		public void TypedPathsRefuseNameCharacters()
		{
			Assert.True(VaultUI.PathFormValidator.CheckPathForValidCharacters("$/a b/c.txt"));
			Assert.False(VaultUI.PathFormValidator.CheckPathForValidCharacters("$/a|b"));
			Assert.False(VaultUI.PathFormValidator.CheckPathForValidCharacters("$/a\tb"));
		}

		[Fact]
		public void SelectionCookieRoundTripsAndRejectsUnknownState()
		{
			VaultUI.SelectionCookie sel = new VaultUI.SelectionCookie();
			sel.User = "joe";
			sel.SelectedPath = "$/a";
			sel.RepositoryID = 3;
			sel.Selection = VaultUI.SelectionState.Cut;
			VaultUI.SelectionCookie back = new VaultUI.SelectionCookie();
			back.Read(sel.ToCookie());
			Assert.Equal("joe", back.User);
			Assert.Equal("$/a", back.SelectedPath);
			Assert.Equal(3, back.RepositoryID);
			Assert.Equal(VaultUI.SelectionState.Cut, back.Selection);

			HttpCookie bad = sel.ToCookie();
			// A State value outside SelectionState makes Read drop the whole cookie, not just the
			// state: the selection is None and the user is empty.
			bad.Values["State"] = "7";
			VaultUI.SelectionCookie none = new VaultUI.SelectionCookie();
			none.Read(bad);
			Assert.Equal(VaultUI.SelectionState.None, none.Selection);
			Assert.Equal(String.Empty, none.User);
		}

		[Fact]
		public void ZipHoldsEachFileUnderItsEntryName()
		{
			string strA = Path.GetTempFileName(), strB = Path.GetTempFileName();
			try
			{
				File.WriteAllText(strA, "alpha");
				File.WriteAllText(strB, "beta");
				Hashtable ht = new Hashtable();
				// The keys go in out of order, and the archive is expected to list its entries
				// sorted by name, so entry 1 is b.txt holding "beta".
				ht["src/b.txt"] = strB;
				ht["src/a.txt"] = strA;
				MemoryStream ms = new MemoryStream();
				ZipUtils.WriteZip(ms, ht);
				ms.Position = 0;
				using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Read))
				{
					Assert.Equal(new[] { "src/a.txt", "src/b.txt" }, new[] { zip.Entries[0].FullName, zip.Entries[1].FullName });
					using (StreamReader sr = new StreamReader(zip.Entries[1].Open()))
						Assert.Equal("beta", sr.ReadToEnd());
				}
			}
			finally
			{
				File.Delete(strA);
				File.Delete(strB);
			}
			// A trailing slash is skipped, so the last named segment is returned; the bare root
			// has no file part and gives an empty string.
			Assert.Equal("b", ZipUtils.GetFilepartOfPath("$/a/b/"));
			Assert.Equal(String.Empty, ZipUtils.GetFilepartOfPath("$"));
		}

		[Fact]
		public void DiffListKeepsLineTextsForTheDiffView()
		{
			string strLeft = Path.GetTempFileName(), strRight = Path.GetTempFileName();
			try
			{
				File.WriteAllLines(strLeft, new[] { "a", "b", "c" });
				File.WriteAllLines(strRight, new[] { "a", "x", "c" });
				DiffList dl = new DiffList(strLeft, strRight);
				Assert.Equal("b", dl.m_left_file.m_lines[1].m_text);
				DiffNode node = (DiffNode)Assert.Single(dl);
				Assert.Equal(1, node.m_left_firstLine);
				Assert.Equal(1, node.m_right_countLines);
			}
			finally
			{
				File.Delete(strLeft);
				File.Delete(strRight);
			}
		}

		[Fact]
		public void HandoffPreviewShowsTheSelectedPathsAsText()
		{
			Admin.Handoff page = new Admin.Handoff();
			System.Web.UI.WebControls.Label label = new System.Web.UI.WebControls.Label();
			System.Web.UI.WebControls.DropDownList list = new System.Web.UI.WebControls.DropDownList();
			list.Items.Add("R&D");
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			typeof(Admin.Handoff).GetField("LabelImportPreview", flags).SetValue(page, label);
			typeof(Admin.Handoff).GetField("DropDownList1", flags).SetValue(page, list);
			// Both selected paths contain '&', so the label must show them HTML-encoded as
			// "&amp;", as the assertions below expect.
			Admin.Handoff.SessionHash["WebRepository2_SelectedPath"] = "$/R&D";
			Admin.Handoff.SessionHash["WebRepository1_SelectedPath"] = "$/R&D 2";
			// the step's later lines read the request, which a page outside a server has not
			Record.Exception(() => typeof(Admin.Handoff).GetMethod("WorkingLoaded", flags).Invoke(page, new object[] { null, EventArgs.Empty }));
			Assert.Contains("Selected VSS path: $/R&amp;D<br>Selected Repository: R&amp;D<br>", label.Text);
			Assert.EndsWith("path: $/R&amp;D 2<br>", label.Text);
		}

		[Fact]
		public void MilestoneDateReadsPageFormAndRefusesText()
		{
			DateTime dt;
			// Parses the day-month-name-year form that the page writes. Plain text fails, and the
			// out value is then left as an empty date.
			Assert.True(MantisLib.MantisLibUtils.ParseDate("05-Mar-2026", out dt));
			Assert.Equal(new DateTime(2026, 3, 5), dt);
			Assert.False(MantisLib.MantisLibUtils.ParseDate("soon", out dt));
			Assert.True(MantisLib.MantisDate.IsEmptyDate(dt));
		}
	}
}
