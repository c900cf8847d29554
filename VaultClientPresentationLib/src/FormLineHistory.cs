/*
 * Shows which versions last changed a chosen range of lines in one version of a repository file.
 * The constructor builds the controls and hooks Load to the Show handler, so the list is filled
 * when the window loads and again each time Show is pressed. MakeRows asks the server's
 * BlameRegion for the line nodes and groups their line ranges by originating version. It then
 * looks up each version's date and comment in one history query of the file and returns one row
 * per version, newest first. Each row's tag is that history row, which both enables Diff and
 * supplies the version that is diffed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The line history window (View > Line History, or Line History in the blame window): for a
	/// range of lines of a repository file's current version, the versions that last changed
	/// them (the server's BlameRegion) with their user, date, lines and comment (from the file's
	/// history). The selected version is diffed as the history explorer diffs it.
	/// </summary>
	public class FormLineHistory : FormDialogBase_Sizeable
	{
		private GUIClientInstance _gci;
		private VaultClientFile _file;

		private Label labelPath;
		private Label labelTo;
		private NumericUpDown numericFirst;
		private NumericUpDown numericLast;
		private Button buttonShow;
		private ListView listViewVersions;
		private Button buttonDiff;
		private Button buttonHelp;
		private Button buttonClose;

		/// <summary>
		/// The line history window of the lines nFirstLine..nLastLine (0-based) of file, which has
		/// nLineCount lines.
		/// </summary>
		public FormLineHistory(GUIClientInstance gci, VaultClientFile file, int nFirstLine, int nLastLine, int nLineCount)
		{
			_gci = gci;
			_file = file;
			// Keeps the spinners' maximum at 1 or more, so a file with no lines still gets a valid
			// 1..1 range.
			int nMax = Math.Max(1, nLineCount);

			labelPath = new Label();
			labelPath.Text = String.Format("Lines of {0}, version {1}:", file.FullPath, file.Version);
			labelPath.SetBounds(12, 12, 330, 18);
			labelPath.Anchor = AnchorStyles.Top | AnchorStyles.Left;

			numericFirst = NewLineNumber(348, nMax, nFirstLine + 1);
			labelTo = new Label();
			labelTo.Text = "to";
			labelTo.SetBounds(422, 12, 20, 18);
			numericLast = NewLineNumber(444, nMax, nLastLine + 1);
			buttonShow = new Button();
			buttonShow.Text = "&Show";
			buttonShow.SetBounds(520, 8, 75, 23);
			buttonShow.Click += new EventHandler(buttonShow_Click);

			listViewVersions = new ListView();
			listViewVersions.View = View.Details;
			listViewVersions.FullRowSelect = true;
			listViewVersions.MultiSelect = false;
			listViewVersions.HideSelection = false;
			listViewVersions.SetBounds(12, 38, 620, 282);
			listViewVersions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewVersions.Columns.Add("Version", 55, HorizontalAlignment.Right);
			listViewVersions.Columns.Add("User", 80, HorizontalAlignment.Left);
			listViewVersions.Columns.Add("Date", 120, HorizontalAlignment.Left);
			listViewVersions.Columns.Add("Lines", 100, HorizontalAlignment.Left);
			listViewVersions.Columns.Add("Comment", 240, HorizontalAlignment.Left);
			listViewVersions.SelectedIndexChanged += new EventHandler(listViewVersions_SelectedIndexChanged);
			listViewVersions.DoubleClick += new EventHandler(buttonDiff_Click);

			buttonDiff = NewButton("&Diff...", 12, new EventHandler(buttonDiff_Click));
			buttonHelp = NewButton("Help", 476, new EventHandler(buttonHelp_Click));
			buttonHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// Close has no click handler, because its DialogResult of Cancel already closes the
			// dialog.
			buttonClose = NewButton("Close", 557, null);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.DialogResult = DialogResult.Cancel;

			Text = "Line History";
			ClientSize = new Size(644, 365);
			MinimumSize = new Size(620, 250);
			AcceptButton = buttonShow;
			CancelButton = buttonClose;
			Controls.AddRange(new Control[] { labelPath, numericFirst, labelTo, numericLast, buttonShow, listViewVersions, buttonDiff, buttonHelp, buttonClose });
			// Load runs the same handler as the Show button, so the first query is made while the
			// window loads.
			Load += new EventHandler(buttonShow_Click);
		}

		private static NumericUpDown NewLineNumber(int x, int nMax, int nValue)
		{
			NumericUpDown numeric = new NumericUpDown();
			numeric.Minimum = 1;
			numeric.Maximum = nMax;
			// Clamps the start value into Minimum..Maximum, because a NumericUpDown throws on an
			// out-of-range Value. For example, 12 with nMax 10 shows 10.
			numeric.Value = Math.Max(1, Math.Min(nMax, nValue));
			numeric.SetBounds(x, 9, 70, 20);
			return numeric;
		}

		private Button NewButton(string strText, int x, EventHandler click)
		{
			Button button = new Button();
			button.Text = strText;
			button.SetBounds(x, 330, 75, 23);
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			if (click != null)
			{
				button.Click += click;
			}
			return button;
		}

		/// <summary>
		/// The versions that last changed the lines nFirstLine..nLastLine (0-based) of file at its
		/// version, newest first: each a row of version, user, date, the (1-based) lines and the
		/// comment, tagged with the file's history row of that version (null when the history
		/// has none).
		/// </summary>
		public static ListViewItem[] MakeRows(GUIClientInstance gci, VaultClientFile file, int nFirstLine, int nLastLine)
		{
			ClientInstance ci = gci.ClientInstance;
			VaultBlameNode[] nodes = ci.BlameRegion(file.FullPath, file.Version, nFirstLine, nLastLine);

			// the lines of each version, in line order
			SortedList slLines = new SortedList();
			Hashtable htUsers = new Hashtable();
			foreach (VaultBlameNode node in nodes)
			{
				// Groups the nodes by version in a SortedList, ascending by version. The user name
				// kept for a version is the one on its first node.
				StringBuilder sb = (StringBuilder)slLines[node.OriginatingVersion];
				if (sb == null)
				{
					slLines[node.OriginatingVersion] = sb = new StringBuilder();
					htUsers[node.OriginatingVersion] = node.UserName;
				}
				// Appends 1-based line ranges. A node with FirstLine 4 and CountLines 3 adds
				// "5-7", and one with CountLines 1 adds just "5".
				sb.Append((sb.Length > 0) ? ", " : string.Empty).Append(node.FirstLine + 1);
				if (node.CountLines > 1)
				{
					sb.Append('-').Append(node.FirstLine + node.CountLines);
				}
			}

			Hashtable htHistory = new Hashtable();
			// The history query runs only when the blame returned nodes. With none, an empty array
			// is returned.
			if (slLines.Count > 0)
			{
				VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
				hqr.RepID = ci.ActiveRepositoryID;
				hqr.TopID = file.ID;
				hqr.TopName = file.FullPath;
				hqr.IsFolder = false;
				foreach (VaultHistoryItem hi in gci.RunHistoryQuery(hqr))
				{
					// Keeps only the first history row seen for each version and ignores later
					// rows with the same version.
					if (!htHistory.ContainsKey(hi.Version))
					{
						htHistory[hi.Version] = hi;
					}
				}
			}

			ListViewItem[] rows = new ListViewItem[slLines.Count];
			for (int i = 0; i < slLines.Count; i++)
			{
				long nVersion = (long)slLines.GetKey(i);
				VaultHistoryItem hi = (VaultHistoryItem)htHistory[nVersion];
				ListViewItem row = new ListViewItem(new string[] {
					nVersion.ToString(),
					(string)htUsers[nVersion],
					(hi != null && hi.TxDate != null) ? hi.TxDate.ToString() : string.Empty,
					slLines.GetByIndex(i).ToString(),
					(hi != null && hi.Comment != null) ? hi.Comment : string.Empty });
				row.Tag = hi;
				// Fills the array from the end, reversing the SortedList's ascending order so the
				// newest version comes first.
				rows[slLines.Count - 1 - i] = row;
			}
			return rows;
		}

		private void buttonShow_Click(object sender, EventArgs e)
		{
			int nFirst = (int)Math.Min(numericFirst.Value, numericLast.Value) - 1;
			int nLast = (int)Math.Max(numericFirst.Value, numericLast.Value) - 1;
			Cursor = Cursors.WaitCursor;
			listViewVersions.BeginUpdate();
			try
			{
				// The list is cleared before MakeRows runs, so a failed query leaves it empty
				// while the error is shown.
				listViewVersions.Items.Clear();
				listViewVersions.Items.AddRange(MakeRows(_gci, _file, nFirst, nLast));
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				listViewVersions.EndUpdate();
				Cursor = Cursors.Default;
			}
			// Updates the Diff button after the rebuild, because the earlier selection no longer
			// exists.
			listViewVersions_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private VaultHistoryItem SelectedVersion
		{
			// Null when there is no single selected row, or when that row's version had no history
			// row. In both cases Diff stays disabled.
			get { return (listViewVersions.SelectedItems.Count == 1) ? (VaultHistoryItem)listViewVersions.SelectedItems[0].Tag : null; }
		}

		private void listViewVersions_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonDiff.Enabled = (SelectedVersion != null);
		}

		/// <summary>The selected version of the file diffed as the options or the diff dialog say.</summary>
		private void buttonDiff_Click(object sender, EventArgs e)
		{
			// A double-click on the list also lands here, so the handler must return quietly when
			// nothing is selected.
			VaultHistoryItem row = SelectedVersion;
			if (row == null)
			{
				return;
			}
			VaultHistoryItemBase item = new VaultHistoryItemBase();
			// The item takes this window's file ID and path instead of the history row's, and is
			// always typed as a file.
			item.ID = _file.ID;
			item.Version = row.Version;
			item.ObjVerID = row.ObjVerID;
			item.TxDate = row.TxDate;
			item.Type = (ushort)VaultItemType.File;
			item.Name = _file.FullPath;
			_gci.DiffHistorical_SingleItem(false, new VaultHistoryDiffCommand(new VaultHistoryItemBase[] { item }, this));
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.ShowLineHistory);
		}
	}
}
