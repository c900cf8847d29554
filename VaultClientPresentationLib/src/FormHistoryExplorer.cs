using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The history explorer: the rows of a history query (what the query asked, in prose, above
	/// them), with the commands on the selected row: diff, view, get or check out that version, and
	/// changing the filter or running the query again.
	/// </summary>
	public class FormHistoryExplorer : Form
	{
		private static ResourceManager _resStrings = new ResourceManager("VaultClientPresentationLib.Resources.HistoryExplorerStrings", Assembly.GetExecutingAssembly());

		private GUIClientInstance _gci;
		private VaultHistoryQueryRequest _hqr;

		private Label labelQuery;
		private ListView listViewHistory;
		private FlowLayoutPanel panelButtons;
		private Button buttonDiff;
		private Button buttonView;
		private Button buttonGet;
		private Button buttonCheckOut;
		private Button buttonFilter;
		private Button buttonRefresh;
		private Button buttonClose;

		/// <summary>
		/// The window of the rows items that the query hqr gave, for the client gci.
		/// </summary>
		public FormHistoryExplorer(GUIClientInstance gci, VaultHistoryQueryRequest hqr, VaultHistoryItem[] items)
		{
			_gci = gci;

			labelQuery = new Label();
			labelQuery.Dock = DockStyle.Top;
			labelQuery.Height = 40;
			labelQuery.Padding = new Padding(6);

			listViewHistory = new ListView();
			listViewHistory.Dock = DockStyle.Fill;
			listViewHistory.View = View.Details;
			listViewHistory.FullRowSelect = true;
			listViewHistory.MultiSelect = false;
			listViewHistory.HideSelection = false;
			listViewHistory.Columns.Add(_resStrings.GetString("SortName"), 220, HorizontalAlignment.Left);
			listViewHistory.Columns.Add(_resStrings.GetString("SortVersion"), 60, HorizontalAlignment.Right);
			listViewHistory.Columns.Add(_resStrings.GetString("SortDate"), 130, HorizontalAlignment.Left);
			listViewHistory.Columns.Add(_resStrings.GetString("SortUser"), 90, HorizontalAlignment.Left);
			listViewHistory.Columns.Add(_resStrings.GetString("SortAction"), 200, HorizontalAlignment.Left);
			listViewHistory.Columns.Add(_resStrings.GetString("SortComment"), 240, HorizontalAlignment.Left);
			listViewHistory.SelectedIndexChanged += new EventHandler(listViewHistory_SelectedIndexChanged);

			buttonDiff = MakeButton("&Diff...", new EventHandler(buttonDiff_Click));
			buttonView = MakeButton("&View", new EventHandler(buttonView_Click));
			buttonGet = MakeButton("&Get...", new EventHandler(buttonGet_Click));
			buttonCheckOut = MakeButton("Check &Out...", new EventHandler(buttonCheckOut_Click));
			buttonFilter = MakeButton("&Filter...", new EventHandler(buttonFilter_Click));
			buttonRefresh = MakeButton("&Refresh", new EventHandler(buttonRefresh_Click));
			buttonClose = MakeButton("Close", new EventHandler(buttonClose_Click));

			panelButtons = new FlowLayoutPanel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 36;
			panelButtons.Padding = new Padding(4);
			panelButtons.Controls.AddRange(new Control[] { buttonDiff, buttonView, buttonGet, buttonCheckOut, buttonFilter, buttonRefresh, buttonClose });

			SuspendLayout();
			Controls.Add(listViewHistory);
			Controls.Add(labelQuery);
			Controls.Add(panelButtons);
			ClientSize = new Size(960, 480);
			MinimumSize = new Size(480, 240);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.WindowsDefaultLocation;
			CancelButton = buttonClose;
			ResumeLayout(false);

			SetResults(hqr, items);
		}

		private Button MakeButton(string strText, EventHandler handler)
		{
			Button button = new Button();
			button.Text = strText;
			button.Width = 90;
			button.Click += handler;
			return button;
		}

		/// <summary>
		/// Shows the rows items of the query hqr: the query's prose, one row per history item
		/// (the item's history row kept as its tag).
		/// </summary>
		private void SetResults(VaultHistoryQueryRequest hqr, VaultHistoryItem[] items)
		{
			_hqr = hqr;
			Text = String.Format("History Explorer - {0} ({1} items)", hqr.TopName, items.Length);
			labelQuery.Text = HistoryQueryProseBuilder.MakeProse(hqr, false);
			listViewHistory.BeginUpdate();
			listViewHistory.Items.Clear();
			foreach (VaultHistoryItem row in items)
			{
				ListViewItem lvi = new ListViewItem(new string[] {
					row.Name,
					row.Version.ToString(),
					(row.TxDate != null) ? row.TxDate.ToString() : string.Empty,
					row.UserLogin,
					GetActionText(row),
					row.Comment });
				lvi.Tag = row;
				listViewHistory.Items.Add(lvi);
			}
			listViewHistory.EndUpdate();
			UpdateButtons();
		}

		/// <summary>
		/// The action of a history row: its kind and the names and versions the row's MiscInfo
		/// fields hold for it (a rename is "from" the old name MiscInfo2 "to" the new MiscInfo1).
		/// An unknown kind shows its code.
		/// </summary>
		private static string GetActionText(VaultHistoryItem row)
		{
			string m1 = row.MiscInfo1;
			string m2 = row.MiscInfo2;
			switch (row.HistItemType)
			{
				case 10: return Join(_resStrings.GetString("Add"), m1);
				case 20: return Join(_resStrings.GetString("Branch"), m2, "from", m1);
				case 30: return Join(_resStrings.GetString("Branch"), "from", m1);
				case 40: return Join(_resStrings.GetString("Branch"), m1, "from", _resStrings.GetString("Share"));
				case 50: return Join(_resStrings.GetString("Branch"), "from", _resStrings.GetString("Share"));
				case 60: return _resStrings.GetString("CheckIn");
				case 70: return "Created";
				case 80: return Join(_resStrings.GetString("Delete"), m1);
				case 90: return Join(_resStrings.GetString("Label"), m1);
				case 120: return Join(_resStrings.GetString("Move"), m1, "from", m2);
				case 130: return Join(_resStrings.GetString("Move"), m1, "to", m2);
				case 140: return Join(_resStrings.GetString("Obliterate"), m1);
				case 150: return Join("Pin", m1, "at version", m2);
				case 160: return _resStrings.GetString("PropertyChanged");
				case 170:
				case 180: return Join(_resStrings.GetString("Rename"), "from", m2, "to", m1);
				case 190: return Join(_resStrings.GetString("Share"), m1, "as", m2);
				case 200:
				case 201:
				case 202: return Join("Snapshot", m1);
				case 210: return Join(_resStrings.GetString("Undelete"), m1);
				case 220: return Join("Unpin", m1, "from version", m2);
				case 230: return _resStrings.GetString("Rollback");
				default: return String.Format("({0})", row.HistItemType);
			}
		}

		private static string Join(params string[] arParts)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string strPart in arParts)
			{
				if (strPart != null && strPart.Length > 0)
				{
					sb.Append((sb.Length > 0) ? " " : string.Empty).Append(strPart);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The selected row as the commands take it: its object, version and time, named by the
		/// item's current repository path (found by its ID in the tree; for a file's own history the
		/// queried path, the place the window was opened on, while it holds that file, so that a
		/// shared file is named at that place; else the row's name). Null when no row is selected.
		/// </summary>
		private VaultHistoryItemBase GetSelectedItem()
		{
			if (listViewHistory.SelectedItems.Count == 0)
			{
				return null;
			}
			VaultHistoryItem row = (VaultHistoryItem)listViewHistory.SelectedItems[0].Tag;
			VaultHistoryItemBase item = new VaultHistoryItemBase();
			item.ID = row.ID;
			item.Version = row.Version;
			item.ObjVerID = row.ObjVerID;
			item.TxDate = row.TxDate;
			item.Type = row.Type;
			item.Name = row.Name;
			VaultClientTreeObject obj = null;
			if (_gci.ClientInstance.TreeCache != null)
			{
				VaultClientFolder root = _gci.ClientInstance.TreeCache.Repository.Root;
				obj = (row.Type == (ushort)VaultItemType.Folder) ? (VaultClientTreeObject)root.FindFolderRecursive(row.ID) : root.FindFileRecursive(row.ID);
				VaultClientFile fileAtTop = _hqr.IsFolder ? null : root.FindFileRecursive(_hqr.TopName);
				if (fileAtTop != null && fileAtTop.ID == row.ID)
				{
					obj = fileAtTop;
				}
			}
			if (obj != null)
			{
				item.Name = obj.FullPath;
			}
			else if (!_hqr.IsFolder)
			{
				item.Name = _hqr.TopName;
			}
			return item;
		}

		private void UpdateButtons()
		{
			buttonDiff.Enabled = buttonView.Enabled = buttonGet.Enabled = buttonCheckOut.Enabled = (listViewHistory.SelectedItems.Count > 0);
		}

		private void listViewHistory_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void buttonDiff_Click(object sender, EventArgs e)
		{
			VaultHistoryItemBase item = GetSelectedItem();
			if (item != null)
			{
				_gci.DiffHistorical_SingleItem(false, new VaultHistoryDiffCommand(new VaultHistoryItemBase[] { item }, this));
			}
		}

		private void buttonView_Click(object sender, EventArgs e)
		{
			VaultHistoryItemBase item = GetSelectedItem();
			if (item != null)
			{
				_gci.ViewHistorical(new VaultHistoryGetCheckoutCommand(item, this));
			}
		}

		private void buttonGet_Click(object sender, EventArgs e)
		{
			VaultHistoryItemBase item = GetSelectedItem();
			if (item != null)
			{
				_gci.GetHistoricalVersion(false, new VaultHistoryGetCheckoutCommand(item, this));
			}
		}

		private void buttonCheckOut_Click(object sender, EventArgs e)
		{
			VaultHistoryItemBase item = GetSelectedItem();
			if (item != null)
			{
				_gci.CheckOutHistorical(false, new VaultHistoryGetCheckoutCommand(item, this));
			}
		}

		/// <summary>
		/// The history filter dialog for the window's query; OK runs the changed query here.
		/// </summary>
		private void buttonFilter_Click(object sender, EventArgs e)
		{
			VaultHistoryQueryRequest hqr = _gci.ShowHistoryFilter(_hqr, this);
			if (hqr != null)
			{
				RunQuery(hqr);
			}
		}

		private void buttonRefresh_Click(object sender, EventArgs e)
		{
			RunQuery(_hqr);
		}

		private void RunQuery(VaultHistoryQueryRequest hqr)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				SetResults(hqr, _gci.RunHistoryQuery(hqr));
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
