using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The pending change set as a list (name, kind of change, folder, details), with a context
	/// menu for its commands (ChangeSetViewCommand): commit, undo, diff, view, history, get
	/// latest and shelve. It follows the client's events; while it is disabled (its owner is
	/// busy) it only notes that a refresh is due (_refreshRequired). An IDE derives its own
	/// view from it, choosing the items it lists (GetApplicableChangeSetItemsForRefresh) and
	/// wrapping the commands (ExecuteCommand).
	/// </summary>
	public class ChangeSetView : UserControl
	{
		#region Fields

		/// <summary>The list; each row's Tag is its ChangeSetViewItem.</summary>
		protected VaultClientUILib.SortedListView sortedListView;
		/// <summary>The GUI client the view works through (null until Initialize).</summary>
		protected GUIClientInstance _gci;
		/// <summary>A refresh came due while the view was disabled.</summary>
		protected bool _refreshRequired = false;
		/// <summary>A rescan of the working folders came due while the view was disabled.</summary>
		protected bool _rescanAndRefreshRequired = false;

		private ContextMenuStrip contextMenuChangeSet;
		private ChangeSetItem _browsedItem = null;

		/// <summary>Raised when a row is double-clicked (or activated by Enter).</summary>
		public event EventHandler ChangeSetItemDoubleClicked;

		#endregion

		/// <summary>A view of gci's pending change set; gci may be null and given later to Initialize.</summary>
		public ChangeSetView(GUIClientInstance gci)
		{
			InitializeComponent();
			if (gci != null)
			{
				Initialize(gci);
			}
		}

		private void InitializeComponent()
		{
			this.sortedListView = new VaultClientUILib.SortedListView();
			this.contextMenuChangeSet = new ContextMenuStrip();
			this.SuspendLayout();
			// 
			// sortedListView
			// 
			this.sortedListView.Dock = DockStyle.Fill;
			this.sortedListView.View = View.Details;
			this.sortedListView.FullRowSelect = true;
			this.sortedListView.HideSelection = false;
			this.sortedListView.Name = "sortedListView";
			this.sortedListView.Columns.Add("Name", 180, HorizontalAlignment.Left);
			this.sortedListView.Columns.Add("Change", 100, HorizontalAlignment.Left);
			this.sortedListView.Columns.Add("Folder", 260, HorizontalAlignment.Left);
			this.sortedListView.Columns.Add("Details", 200, HorizontalAlignment.Left);
			this.sortedListView.ContextMenuStrip = this.contextMenuChangeSet;
			this.sortedListView.ItemActivate += new EventHandler(sortedListView_ItemActivate);
			this.sortedListView.KeyDown += new KeyEventHandler(sortedListView_KeyDown);
			// 
			// contextMenuChangeSet
			// 
			this.contextMenuChangeSet.Opening += new System.ComponentModel.CancelEventHandler(contextMenuChangeSet_Opening);
			// 
			// ChangeSetView
			// 
			this.Controls.Add(this.sortedListView);
			this.Name = "ChangeSetView";
			this.Size = new System.Drawing.Size(600, 300);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Attaches the view to gci (listening to its change set, repository and connection
		/// events); attaching again to the same client does nothing.
		/// </summary>
		public void Initialize(GUIClientInstance gci)
		{
			if (gci == _gci)
			{
				return;
			}
			RemoveListeners();
			_gci = gci;
			if (_gci != null && _gci.EventEngine != null)
			{
				_gci.EventEngine.addListener(this, typeof(ChangeSetItemsChangedEvent));
				_gci.EventEngine.addListener(this, typeof(ActiveRepositoryChangedEvent));
				_gci.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
			}
		}

		private void RemoveListeners()
		{
			if (_gci != null && _gci.EventEngine != null)
			{
				_gci.EventEngine.removeListener(this, typeof(ChangeSetItemsChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(ActiveRepositoryChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(ConnectionStateChangedEvent));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				RemoveListeners();
			}
			base.Dispose(disposing);
		}

		#region Client events

		/// <summary>The change set changed: lists it again.</summary>
		public void HandleEvent(ChangeSetItemsChangedEvent e)
		{
			RefreshOnViewThread();
		}

		/// <summary>Another repository: lists its change set.</summary>
		public void HandleEvent(ActiveRepositoryChangedEvent e)
		{
			RefreshOnViewThread();
		}

		/// <summary>Connected or disconnected: lists the change set (empty without a repository).</summary>
		public void HandleEvent(ConnectionStateChangedEvent e)
		{
			RefreshOnViewThread();
		}

		private void RefreshOnViewThread()
		{
			if (IsDisposed)
			{
				return;
			}
			if (InvokeRequired)
			{
				if (IsHandleCreated)
				{
					BeginInvoke(new MethodInvoker(RefreshOnViewThread));
				}
				return;
			}
			// A busy owner disables the view; it refreshes once it is enabled again.
			if (!Enabled)
			{
				_refreshRequired = true;
				return;
			}
			Refresh();
		}

		#endregion

		#region List

		/// <summary>Lists the change set again (GetApplicableChangeSetItemsForRefresh), keeping the selection.</summary>
		public override void Refresh()
		{
			ChangeSetItemColl items = (_gci != null) ? GetApplicableChangeSetItemsForRefresh() : new ChangeSetItemColl();
			List<string> selected = new List<string>();
			foreach (ListViewItem lvi in sortedListView.SelectedItems)
			{
				selected.Add(KeyOf(((ChangeSetViewItem)lvi.Tag).ChangeSetItem));
			}

			sortedListView.BeginUpdate();
			sortedListView.Items.Clear();
			foreach (ChangeSetItem item in items)
			{
				ChangeSetViewItem csvi = new ChangeSetViewItem(item);
				ListViewItem lvi = new ListViewItem(csvi.GetColumnTexts());
				lvi.Tag = csvi;
				sortedListView.Items.Add(lvi);
				lvi.Selected = selected.Contains(KeyOf(item));
			}
			sortedListView.EndUpdate();
			base.Refresh();
		}

		/// <summary>Rescans the working folders for changed files, then lists the change set again.</summary>
		public void RescanAndRefresh()
		{
			ClientInstance ci = (_gci != null) ? _gci.ClientInstance : null;
			if (ci != null && ci.HasActiveRepository)
			{
				ci.LocalRefresh();
			}
			Refresh();
		}

		/// <summary>The items the view lists: the client's pending change set (empty without a repository).</summary>
		protected virtual ChangeSetItemColl GetApplicableChangeSetItemsForRefresh()
		{
			ClientInstance ci = _gci.ClientInstance;
			return (ci != null && ci.HasActiveRepository) ? ci.InternalChangeSet_GetItems(false) : new ChangeSetItemColl();
		}

		/// <summary>The selected rows (an empty array when none is selected).</summary>
		public ChangeSetViewItem[] GetSelectedChangeSetItems()
		{
			ChangeSetViewItem[] ret = new ChangeSetViewItem[sortedListView.SelectedItems.Count];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = (ChangeSetViewItem)sortedListView.SelectedItems[i].Tag;
			}
			return ret;
		}

		/// <summary>The list's layout (column widths and order, sorting) as one string.</summary>
		public string GetSettingString()
		{
			return sortedListView.GetSettingString();
		}

		/// <summary>Restores a layout GetSettingString gave; an empty one keeps the current layout.</summary>
		public void SetSettingString(string strSettings)
		{
			if (!string.IsNullOrEmpty(strSettings))
			{
				sortedListView.SetSettingString(strSettings);
			}
		}

		private static string KeyOf(ChangeSetItem item)
		{
			return item.DisplayRepositoryPath + "|" + item.Type;
		}

		private List<ChangeSetItem> ListedItems(bool bSelectedOnly)
		{
			List<ChangeSetItem> ret = new List<ChangeSetItem>();
			foreach (ListViewItem lvi in (bSelectedOnly ? (System.Collections.IEnumerable)sortedListView.SelectedItems : sortedListView.Items))
			{
				ret.Add(((ChangeSetViewItem)lvi.Tag).ChangeSetItem);
			}
			return ret;
		}

		/// <summary>The checked out file an item stands for (edited, unedited or missing), or null.</summary>
		private VaultClientFile CheckedOutFileOf(ChangeSetItem item)
		{
			VaultClientFolder root = RootFolder();
			if (root == null)
				return null;
			if (item is ChangeSetItem_Modified)
				return root.FindFileRecursive(((ChangeSetItem_Modified)item).FileID);
			if (item is ChangeSetItem_Unmodified)
				return root.FindFileRecursive(((ChangeSetItem_Unmodified)item).FileID);
			if (item is ChangeSetItem_CheckedOutMissing)
				return root.FindFileRecursive(item.DisplayRepositoryPath);
			return null;
		}

		/// <summary>The repository file at an item's path (for get and history), or null.</summary>
		private VaultClientFile RepositoryFileOf(ChangeSetItem item)
		{
			VaultClientFile file = CheckedOutFileOf(item);
			VaultClientFolder root = RootFolder();
			return (file != null || root == null) ? file : root.FindFileRecursive(item.DisplayRepositoryPath);
		}

		private VaultClientFolder RootFolder()
		{
			ClientInstance ci = (_gci != null) ? _gci.ClientInstance : null;
			return (ci != null && ci.HasActiveRepository && ci.Repository != null) ? ci.Repository.Root : null;
		}

		/// <summary>The file on disk an item changes, or null.</summary>
		private string DiskFileOf(ChangeSetItem item)
		{
			if (item is ChangeSetItem_AddFile)
				return ((ChangeSetItem_AddFile)item).DiskFile;
			if (item is ChangeSetItem_Modified)
				return ((ChangeSetItem_Modified)item).DiskFile;
			if (item is ChangeSetItem_Unmodified)
				return ((ChangeSetItem_Unmodified)item).DiskFile;
			VaultClientFile file = RepositoryFileOf(item);
			WorkingFolder wf = (file != null) ? _gci.ClientInstance.GetWorkingFolder(file) : null;
			return (wf != null) ? wf.GetWorkingFilename(file) : null;
		}

		private VaultClientFile[] RepositoryFilesOf(List<ChangeSetItem> items)
		{
			List<VaultClientFile> files = new List<VaultClientFile>();
			foreach (ChangeSetItem item in items)
			{
				VaultClientFile file = RepositoryFileOf(item);
				if (file != null && !files.Exists(delegate(VaultClientFile f) { return f.ID == file.ID; }))
				{
					files.Add(file);
				}
			}
			return files.ToArray();
		}

		#endregion

		#region Commands

		/// <summary>Carries out a command on the listed or selected items.</summary>
		protected virtual void ExecuteCommand(ChangeSetViewCommand c)
		{
			if (_gci == null || _gci.ClientInstance == null)
			{
				return;
			}
			switch (c)
			{
				case ChangeSetViewCommand.BrowseSelectedChangeSetItems:
					Browse(ListedItems(true), 1);
					break;
				case ChangeSetViewCommand.BrowseSelectedChangeSetItemsPrevious:
					Browse(ListedItems(true), -1);
					break;
				case ChangeSetViewCommand.BrowseVisibleChangeSetItems:
					Browse(ListedItems(false), 1);
					break;
				case ChangeSetViewCommand.ViewChangeSetItems:
					foreach (ChangeSetItem item in ListedItems(true))
					{
						string strDisk = DiskFileOf(item);
						if (strDisk != null && File.Exists(strDisk))
						{
							_gci.ViewLocalFile(strDisk);
						}
					}
					break;
				case ChangeSetViewCommand.CheckinCommit:
				case ChangeSetViewCommand.CheckinCommitAll:
					Commit(ListedItems(c == ChangeSetViewCommand.CheckinCommit));
					break;
				case ChangeSetViewCommand.CloseChangeSet:
					_browsedItem = null;
					sortedListView.Items.Clear();
					break;
				case ChangeSetViewCommand.GetAll:
				case ChangeSetViewCommand.UpdateSolution:
					GetLatest(ListedItems(false), false);
					break;
				case ChangeSetViewCommand.GetAllAskOptions:
					GetLatest(ListedItems(false), true);
					break;
				case ChangeSetViewCommand.GetSelectedAskOptions:
					GetLatest(ListedItems(true), true);
					break;
				case ChangeSetViewCommand.HistorySelectedChangeSetItems:
					{
						RepositoryExplorer.RepositoryExplorerSelection selection = new RepositoryExplorer.RepositoryExplorerSelection();
						selection.SelectedFiles = RepositoryFilesOf(ListedItems(true));
						if (selection.SelectedFiles.Length > 0)
						{
							_gci.History(selection);
						}
						break;
					}
				case ChangeSetViewCommand.Shelve:
				case ChangeSetViewCommand.ShelveSelected:
					Shelve(c == ChangeSetViewCommand.ShelveSelected);
					break;
				case ChangeSetViewCommand.UndoCheckInSelectedItems:
					Undo(ListedItems(true));
					break;
				default:
					throw new ArgumentOutOfRangeException("c");
			}
		}

		/// <summary>Diffs the item after (nStep 1) or before (-1) the one diffed last, among items.</summary>
		private void Browse(List<ChangeSetItem> items, int nStep)
		{
			if (items.Count == 0)
			{
				return;
			}
			int i = items.IndexOf(_browsedItem);
			i = (i < 0) ? ((nStep > 0) ? 0 : items.Count - 1) : (i + nStep + items.Count) % items.Count;
			_browsedItem = items[i];
			Diff(_browsedItem);
		}

		/// <summary>Runs the diff program on a checked out file's baseline against its working copy.</summary>
		private void Diff(ChangeSetItem item)
		{
			ChangeSetViewWithWorkItems.DiffWithBaseline(_gci, item, CheckedOutFileOf(item), FindForm());
		}

		/// <summary>Commits items (a missing checked out file is never committed) with the change set comment.</summary>
		private void Commit(List<ChangeSetItem> items)
		{
			ClientInstance ci = _gci.ClientInstance;
			if (items.Count == 0 || !ci.HasActiveRepository)
			{
				return;
			}
			ChangeSetItemColl commit = ChangeSetViewWithWorkItems.ItemsToCommit(new ChangeSetItemColl(), items);
			if (commit.Count == 0)
			{
				_gci.ShowMessageBox(FindForm(), "There is nothing to commit.", Brander.CompanyWithProductName);
				return;
			}
			_gci.SetBusy();
			try
			{
				if (ci.Commit(commit, ci.TreeCache.ChangeSetComment ?? string.Empty))
				{
					ci.InternalChangeSet_ResetComment();
				}
			}
			finally
			{
				_gci.SetUnBusy();
			}
			Refresh();
		}

		/// <summary>Gets the latest version of the files of items (bAskOptions: the get dialog always shows).</summary>
		private void GetLatest(List<ChangeSetItem> items, bool bAskOptions)
		{
			RepositoryExplorer.RepositoryExplorerSelection selection = new RepositoryExplorer.RepositoryExplorerSelection();
			selection.SelectedFiles = RepositoryFilesOf(items);
			if (selection.SelectedFiles.Length > 0)
			{
				_gci.GetLatestVersion(selection, bAskOptions);
				RescanAndRefresh();
			}
		}

		/// <summary>Shelves the listed (bSelectedOnly: the selected) rows, on the client's thread when it has one.</summary>
		private void Shelve(bool bSelectedOnly)
		{
			ChangeSetViewItem[] items;
			if (bSelectedOnly)
			{
				items = GetSelectedChangeSetItems();
			}
			else
			{
				items = new ChangeSetViewItem[sortedListView.Items.Count];
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = (ChangeSetViewItem)sortedListView.Items[i].Tag;
				}
			}
			if (items.Length == 0)
			{
				return;
			}
			if (_gci.HasControllingThread)
			{
				GUIClientThread thread = _gci.ControllingThread;
				thread.BeginCommand(new GUIClientThreadCommand(thread.MakeNewCommandID(), GUIClientThreadCommandType.Shelve, false, new ShelveCommand(items, new ShelvesetItemIDEInfo[0])));
			}
			else
			{
				_gci.ShelveChangeSetView(items, new ShelvesetItemIDEInfo[0]);
			}
		}

		/// <summary>
		/// Undoes items as GUIClientInstance.UndoChangeSetItems does (check outs undone, other
		/// changes after the user confirms them), then reads the change set again.
		/// </summary>
		private void Undo(List<ChangeSetItem> items)
		{
			if (items.Count == 0)
			{
				return;
			}
			_gci.UndoChangeSetItems(new ArrayList(items), false, true);
			RescanAndRefresh();
		}

		#endregion

		#region Handlers

		private void RunCommand(ChangeSetViewCommand c)
		{
			try
			{
				ExecuteCommand(c);
			}
			catch (Exception e)
			{
				if (_gci == null)
					throw;
				_gci.ShowCommandException(e, FindForm());
			}
		}

		private void sortedListView_ItemActivate(object sender, EventArgs e)
		{
			if (ChangeSetItemDoubleClicked != null)
				ChangeSetItemDoubleClicked(this, EventArgs.Empty);
			else
				RunCommand(ChangeSetViewCommand.BrowseSelectedChangeSetItems);
		}

		private void sortedListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.A)
			{
				sortedListView.SelectAll();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete)
			{
				RunCommand(ChangeSetViewCommand.UndoCheckInSelectedItems);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F5)
			{
				RescanAndRefresh();
				e.Handled = true;
			}
		}

		private void contextMenuChangeSet_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			contextMenuChangeSet.Items.Clear();
			bool bConnected = (RootFolder() != null);
			bool bAny = bConnected && sortedListView.Items.Count > 0;
			bool bSelected = bConnected && sortedListView.SelectedItems.Count > 0;
			AddMenuItem("&Commit", bSelected, ChangeSetViewCommand.CheckinCommit);
			AddMenuItem("Commit &All", bAny, ChangeSetViewCommand.CheckinCommitAll);
			AddMenuItem("&Undo", bSelected, ChangeSetViewCommand.UndoCheckInSelectedItems);
			contextMenuChangeSet.Items.Add(new ToolStripSeparator());
			AddMenuItem("&Diff", bSelected, ChangeSetViewCommand.BrowseSelectedChangeSetItems);
			AddMenuItem("Diff &Previous", bSelected, ChangeSetViewCommand.BrowseSelectedChangeSetItemsPrevious);
			AddMenuItem("Diff &Next Item", bAny, ChangeSetViewCommand.BrowseVisibleChangeSetItems);
			AddMenuItem("&View", bSelected, ChangeSetViewCommand.ViewChangeSetItems);
			AddMenuItem("&History", bSelected, ChangeSetViewCommand.HistorySelectedChangeSetItems);
			contextMenuChangeSet.Items.Add(new ToolStripSeparator());
			AddMenuItem("&Get Latest Version...", bSelected, ChangeSetViewCommand.GetSelectedAskOptions);
			AddMenuItem("Get Latest of All", bAny, ChangeSetViewCommand.GetAll);
			AddMenuItem("Get Latest of All...", bAny, ChangeSetViewCommand.GetAllAskOptions);
			contextMenuChangeSet.Items.Add(new ToolStripSeparator());
			AddMenuItem("&Shelve All...", bAny, ChangeSetViewCommand.Shelve);
			AddMenuItem("Shelve &Selected...", bSelected, ChangeSetViewCommand.ShelveSelected);
			contextMenuChangeSet.Items.Add(new ToolStripSeparator());
			ToolStripMenuItem refresh = new ToolStripMenuItem("&Refresh", null, delegate { RescanAndRefresh(); });
			refresh.Enabled = bConnected;
			contextMenuChangeSet.Items.Add(refresh);
			e.Cancel = false;
		}

		private void AddMenuItem(string strText, bool bEnabled, ChangeSetViewCommand c)
		{
			ToolStripMenuItem mi = new ToolStripMenuItem(strText, null, delegate { RunCommand(c); });
			mi.Enabled = bEnabled;
			contextMenuChangeSet.Items.Add(mi);
		}

		#endregion
	}
}
