/*
 * Shows the client's pending change set in a list and runs the commands on it. Beside it, on two
 * more panels, it shows the tracker work items from browseForFortressItems and the defects from
 * the OnTime component, and ShowContext switches between the three panels, which share one docked
 * area. The client's event engine calls the HandleEvent overloads, which marshal to RefreshItems;
 * that method rebuilds the list from the client's change set, and then UpdateButtons sets every
 * button from the list's state. CommitSelectedItems folds the checked work item IDs into the
 * comment, commits through the GUI client and then reports the commit to the tracker. The OnTime
 * panel fills its project tree and then filters the defects by the selected project and assignee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MantisLib;

using VaultClientOperationsLib;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The pending change set view: lists the pending change set items of the client (their
	/// names, kinds, paths and comments), lets the user commit them with the change set comment
	/// and the checked work items, undo them, diff them, shelve and unshelve, and keeps itself up
	/// to date with the client's events. Beside it (a context tool bar on the left) it shows the
	/// work items of the Vault Pro tracker and, when the OnTime integration is on, its items.
	/// </summary>
	public partial class ChangeSetViewWithWorkItems : UserControl, IViewControl
	{
		/// <summary>What an OnTime tool bar button or menu item does (its Tag).</summary>
		public enum AxosoftToolbarTags
		{
			/// <summary>Add an item.</summary>
			Add,
			/// <summary>Add an item with defaults.</summary>
			QuickAdd,
			/// <summary>View the item.</summary>
			View,
			/// <summary>Edit the item.</summary>
			Edit,
			/// <summary>Delete the item.</summary>
			Delete,
			/// <summary>Rename the item.</summary>
			Rename,
			/// <summary>Copy the selected items to the clipboard.</summary>
			ClipboardCopy,
			/// <summary>Read the items again.</summary>
			Refresh,
			/// <summary>Show the item's workflow step.</summary>
			WorkflowStep,
			/// <summary>Expand the whole tree.</summary>
			ExpandAll,
			/// <summary>Collapse the whole tree.</summary>
			CollapseAll,
			/// <summary>Include the items of the sub items of the selected tree node.</summary>
			ToggleRecursive
		}

		#region Controls (InitializeComponent assigns them)

		/// <summary>
		/// Owned by the designer code; Dispose disposes it together with the control.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListChangeItems;
		private System.Windows.Forms.ContextMenu contextMenuChangeSet;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.ImageList imageListContext;
		private System.Windows.Forms.ImageList imageListOnTimeSmall;
		private System.Windows.Forms.ImageList imageListOnTime;
		private System.Windows.Forms.ToolBar toolBarContext;
		private System.Windows.Forms.ToolBarButton tbBtnViewChangeSet;
		private System.Windows.Forms.ToolBarButton tbBtnViewVaultProWorkItems;
		private System.Windows.Forms.ToolBarButton tbBtnViewOnTime;
		private System.Windows.Forms.Panel panelChangeSet;
		/// <summary>
		/// Each row's Tag is the ChangeSetItem it shows. SelectedItems and the commands read the
		/// items back from there rather than from the client.
		/// </summary>
		private VaultClientUILib.SortedListViewEx listviewChangeSetItems;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Panel panelToolBar;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton toolBarButtonCommit;
		private System.Windows.Forms.ToolBarButton toolBarButtonComment;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSelectAll;
		private System.Windows.Forms.ToolBarButton toolBarButtonInverse;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButtonUndo;
		private System.Windows.Forms.ToolBarButton toolBarButtonDiff;
		private System.Windows.Forms.ToolBarButton toolBarButtonShowMerge;
		private System.Windows.Forms.ToolBarButton toolBarButtonRescan;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton toolBarButtonShelve;
		private System.Windows.Forms.ToolBarButton toolBarButtonUnshelve;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButtonShowTree;
		private System.Windows.Forms.ToolBarButton toolBarButtonShowList;
		private System.Windows.Forms.Panel panelStatusLabel;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Panel panelOnTime;
		private System.Windows.Forms.Panel panelOnTimeDefectList;
		/// <summary>
		/// Each row's Tag holds its defect, which DoOnTimeCommand casts back to read the details.
		/// </summary>
		private VaultClientUILib.SortedListView listViewOnTimeDefects;
		private System.Windows.Forms.ColumnHeader chOnTimeDefectID;
		private System.Windows.Forms.ColumnHeader chOnTimeName;
		private System.Windows.Forms.ColumnHeader chOnTimeAssignedTo;
		private System.Windows.Forms.ColumnHeader chOnTimePriority;
		private System.Windows.Forms.ColumnHeader chOnTimeWorkflowStep;
		private System.Windows.Forms.ColumnHeader chOnTimeDateFound;
		private System.Windows.Forms.ContextMenuStrip ctxMenuStripOnTimeDefects;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeDefectNew;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeDefectView;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeDefectEdit;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeDefectDelete;
		private System.Windows.Forms.ToolStripSeparator ctxMenuItemOnTimeDefect_Sep1;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeDefectCopy;
		private System.Windows.Forms.ToolStripSeparator ctxMenuItemOnTimeDefect_Sep2;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeDefectRefresh;
		private System.Windows.Forms.ToolBar toolBarOnTimeDefectsView;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectAdd;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectView;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectEdit;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectDelete;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectSep1;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectWorkflow;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeDefectSep2;
		private System.Windows.Forms.ToolBarButton toolBarButtonOnTimeDefectRefresh;
		private System.Windows.Forms.Splitter splitterOnTimeView;
		private System.Windows.Forms.TabControl tabCtrlOnTimeView;
		private System.Windows.Forms.TabPage tabPageProjectView;
		private System.Windows.Forms.Panel panelOnTimeProjectTree;
		/// <summary>
		/// Each node's Tag holds the project it stands for, which ListedProjectIDs casts back to
		/// collect IDs.
		/// </summary>
		private System.Windows.Forms.TreeView treeViewOnTimeProjects;
		private System.Windows.Forms.ContextMenuStrip ctxMenuStripOnTimeProjects;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeProjectsAdd;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeProjectsEdit;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeProjectsDelete;
		private System.Windows.Forms.ToolStripSeparator ctxMenuItemOnTimeProjects_Sep1;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeProjectsRename;
		private System.Windows.Forms.ToolStripSeparator ctxMenuItemOnTimeProjects_Sep2;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeProjectsRefresh;
		private System.Windows.Forms.ToolBar toolBarOnTimeProjectView;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectAdd;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectQuickAdd;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectEdit;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectDelete;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectSep_1;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectRefresh;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectSep_2;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectExpand;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectCollapse;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectSep_3;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeProjectRecurse;
		private System.Windows.Forms.GroupBox groupBoxOnTime1;
		private System.Windows.Forms.Button btnOnTimeProjectSearch;
		private System.Windows.Forms.TextBox txtOnTimeProjectSearch;
		private System.Windows.Forms.Label lblOnTime1;
		private System.Windows.Forms.TabPage tabPageReleaseView;
		private System.Windows.Forms.Panel panelOnTimeReleasesTree;
		private System.Windows.Forms.TreeView treeViewOnTimeReleases;
		private System.Windows.Forms.ContextMenuStrip ctxMenuStripOnTimeReleases;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeReleasesNew;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeReleasesEdit;
		private System.Windows.Forms.ToolStripSeparator ctxMenuItemOnTimeReleasesSep1;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemOnTimeReleasesRefresh;
		private System.Windows.Forms.ToolBar toolBarOnTimeReleaseView;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseAdd;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseEdit;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseDelete;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseRefresh;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseSep_1;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseExpand;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseCollapse;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseSep_2;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeReleaseRecurse;
		private System.Windows.Forms.GroupBox groupBoxOnTime2;
		private System.Windows.Forms.Button btnOnTimeReleaseSearch;
		private System.Windows.Forms.TextBox txtOnTimeReleaseSearch;
		private System.Windows.Forms.Label lblOnTime2;
		private System.Windows.Forms.TabPage tabPageCustomerView;
		private System.Windows.Forms.Panel panelOnTimeCustomersTree;
		private System.Windows.Forms.TreeView treeViewOnTimeCustomers;
		private System.Windows.Forms.ToolBar toolBarOnTimeCustomerView;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerAddCustomer;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerAddContact;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerEdit;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerDelete;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerSep1;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerRefresh;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerSep_2;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerExpand;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCustomerCollapse;
		private System.Windows.Forms.GroupBox groupBoxOnTime3;
		private System.Windows.Forms.Button btnOnTimeCustomerSearch;
		private System.Windows.Forms.TextBox txtOnTimeCustomerSearch;
		private System.Windows.Forms.Label lblOnTime3;
		private System.Windows.Forms.TabPage tabPageUserView;
		private System.Windows.Forms.Panel panelOnTimeUsersTree;
		/// <summary>
		/// Node texts are assignee names, and selecting a node makes that name the defect filter.
		/// </summary>
		private System.Windows.Forms.TreeView treeViewOnTimeUsers;
		private System.Windows.Forms.ToolStrip toolStripOnTimeUsersView;
		private System.Windows.Forms.ToolStripButton tsbOnTimeUsersAdd;
		private System.Windows.Forms.ToolStripButton tsbOnTimeUsersEdit;
		private System.Windows.Forms.ToolStripSeparator tsbOnTimeUsersSep1;
		private System.Windows.Forms.ToolStripButton tsbOnTimeUsersRefresh;
		private System.Windows.Forms.ToolStripSeparator tsbOnTimeUsersSep2;
		private System.Windows.Forms.ToolStripDropDownButton tsDropBtnOnTimeUsersFilter;
		private System.Windows.Forms.ToolStripMenuItem tsmiOnTimeUsersFilterCreatedBy;
		private System.Windows.Forms.ToolStripMenuItem tsmiOnTimeUsersFilterReportedBy;
		private System.Windows.Forms.ToolStripMenuItem tsmiOnTimeUsersFilterAssignedTo;
		private System.Windows.Forms.ToolStripMenuItem tsmiOnTimeUsersFilterLastUpdatedBy;
		private System.Windows.Forms.ToolStripSeparator tsbOnTimeUsersSep3;
		private System.Windows.Forms.ToolStripButton tsbOnTimeUsersShowInactive;
		private System.Windows.Forms.GroupBox groupBoxOnTime4;
		private System.Windows.Forms.Button btnOnTimeUserSearch;
		private System.Windows.Forms.TextBox txtOnTimeUserSearch;
		private System.Windows.Forms.Label lblOnTime4;
		private System.Windows.Forms.Panel panelTopOnTime;
		private System.Windows.Forms.Panel panelToolbarOnTime;
		private System.Windows.Forms.ToolBar toolBarOnTime;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeCommit;
		private System.Windows.Forms.ToolBarButton tbBtnOnTimeComment;
		private System.Windows.Forms.Panel panelStatusLabelOnTime;
		private System.Windows.Forms.Label labelStatusOnTime;
		private System.Windows.Forms.Panel panelVaultProWorkItems;
		/// <summary>
		/// Holds the tracker work items and the checked IDs that the commit reads with
		/// GetItemsToUpdateIDs.
		/// </summary>
		private VaultClientPresentationLib.BrowseForFotressItems browseForFortressItems;
		private System.Windows.Forms.ToolStrip tsVaultProWorkItems;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemCommit;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemComment;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemClearAll;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemAddItem;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemCreateQuery;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemRefresh;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemSave;
		private System.Windows.Forms.ToolStripButton tsBtnVaultProWorkItemSaveAll;
		private System.Windows.Forms.ToolStripLabel tsLblVaultProWorkItemSearch;
		private System.Windows.Forms.ToolStripTextBox tsTxtVaultProWorkItemSearch;

		#endregion

		#region Fields

		/// <summary>Images of imageListChangeItems by kind of change.</summary>
		private const int IMAGE_MODIFIED = 0;
		/// <summary>
		/// These values are positions in that image list, so the images there must stay in this
		/// order. IMAGE_OTHER covers any kind that ImageOf doesn't name.
		/// </summary>
		private const int IMAGE_UNMODIFIED = 1;
		private const int IMAGE_ADD = 2;
		private const int IMAGE_DELETE = 3;
		private const int IMAGE_NAMESPACE = 4;
		private const int IMAGE_MISSING = 5;
		private const int IMAGE_OTHER = 6;

		/// <summary>
		/// Gives access to the client instance, its options and event engine, and the GUI's dialogs
		/// and busy state. Every command goes through it.
		/// </summary>
		private GUIClientInstance _gci;
		/// <summary>
		/// True groups the list by folder with ListViewGroups; false shows a flat list. The Show
		/// Tree and Show List buttons set it, and SetSettingString restores it.
		/// </summary>
		private bool _bShowTree = false;
		/// <summary>
		/// When true, the defects of the selected project's sub projects are listed as well.
		/// </summary>
		private bool _bOnTimeRecursive = false;
		/// <summary>
		/// Null lists every assignee; otherwise only defects whose assignee matches this value,
		/// ignoring case, are listed.
		/// </summary>
		private string _strOnTimeUserFilter = null;
		/// <summary>
		/// When false, an assignee reaches the user tree only through a defect whose status isn't
		/// "Closed".
		/// </summary>
		private bool _bOnTimeShowInactive = false;
		/// <summary>
		/// Holds the item count from the previous RefreshItems; NewChangeSetItem fires only when
		/// the new count is larger.
		/// </summary>
		private int _nLastItemCount = 0;

		/// <summary>Raised when an item joins the pending change set.</summary>
		public event EventHandler NewChangeSetItem;

		#endregion

		/// <summary>A view of the pending change set of gci's client.</summary>
		public ChangeSetViewWithWorkItems(GUIClientInstance gci)
		{
			// Must run first, because it creates every control the lines below touch.
			InitializeComponent();
			_gci = gci;
			browseForFortressItems.GCI = gci;
			browseForFortressItems.DialogOwner = this;

			// The columns are added in the order RefreshItems fills each row's cells: name, kind,
			// folder, comment.
			listviewChangeSetItems.Columns.Add("Name", 180, HorizontalAlignment.Left);
			listviewChangeSetItems.Columns.Add("Change", 100, HorizontalAlignment.Left);
			listviewChangeSetItems.Columns.Add("Folder", 260, HorizontalAlignment.Left);
			listviewChangeSetItems.Columns.Add("Details", 200, HorizontalAlignment.Left);

			// The OnTime connection reads its tracker (projects and defects); the other views and
			// the editing commands have no source there.
			tabCtrlOnTimeView.TabPages.Remove(tabPageReleaseView);
			tabCtrlOnTimeView.TabPages.Remove(tabPageCustomerView);
			tabCtrlOnTimeView.TabPages.Remove(tabPageUserView);
			// Nothing later in this class enables these buttons again.
			foreach (ToolBarButton b in new ToolBarButton[] { tbBtnOnTimeDefectAdd, tbBtnOnTimeDefectEdit, tbBtnOnTimeDefectDelete, tbBtnOnTimeProjectAdd,
				tbBtnOnTimeProjectQuickAdd, tbBtnOnTimeProjectEdit, tbBtnOnTimeProjectDelete })
			{
				b.Enabled = false;
			}
			// The button shows only if the component exists when the view is built; nothing else
			// in this class changes its visibility.
			tbBtnViewOnTime.Visible = (OnTime != null);
			// Sets the work item button and the context tool bar from the user option before a
			// panel is chosen.
			ApplyWorkItemOption();

			// Registered only after the controls exist, because every one of these events leads to
			// RefreshItems, which uses them. Dispose removes the same three types.
			_gci.EventEngine.addListener(this, typeof(ChangeSetItemsChangedEvent));
			_gci.EventEngine.addListener(this, typeof(ActiveRepositoryChangedEvent));
			_gci.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
			// Starts on the change set panel, then fills the list; RefreshItems also sets the
			// buttons.
			ShowSourceControlContext();
			RefreshItems();
		}

		/// <summary>Which view this is.</summary>
		public ViewControlType GetControlType()
		{
			return ViewControlType.ChangeSetViewWithWorkItems;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unregisters each type added in the constructor, so the event engine stops
				// calling a disposed control.
				_gci.EventEngine.removeListener(this, typeof(ChangeSetItemsChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(ActiveRepositoryChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(ConnectionStateChangedEvent));
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Client events

		/// <summary>The change set changed: lists it again (on the view's thread).</summary>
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
			// A disposed control has nothing to show, so an event raised after disposal stops
			// here.
			if (IsDisposed)
			{
				return;
			}
			// Off the UI thread the refresh is queued with BeginInvoke rather than run, since
			// RefreshItems changes controls, and that must happen on the thread that owns them.
			if (InvokeRequired)
			{
				// BeginInvoke needs a window handle. Without one the event is dropped, and the
				// next refresh rebuilds the list from scratch anyway.
				if (IsHandleCreated)
				{
					BeginInvoke(new MethodInvoker(RefreshItems));
				}
				return;
			}
			RefreshItems();
		}

		#endregion

		#region Change set list

		/// <summary>
		/// The items a commit takes: the selected ones, or all when none is selected; a checked
		/// out file missing from disk is never committed.
		/// </summary>
		public static ChangeSetItemColl ItemsToCommit(ChangeSetItemColl all, IList<ChangeSetItem> selected)
		{
			// Example: four pending items, one of them CheckedOutMissing, with nothing selected:
			// all four are taken and three come back. With only the missing file selected, the
			// result is empty, which CommitSelectedItems reports as nothing to commit.
			ChangeSetItemColl ret = new ChangeSetItemColl();
			// An empty selection list and a null one both mean all items; the cast lets the two
			// branches of the conditional share one type.
			IEnumerable<ChangeSetItem> from = (selected != null && selected.Count > 0) ? selected : (IEnumerable<ChangeSetItem>)ToList(all);
			foreach (ChangeSetItem item in from)
			{
				if (item.Type != ChangeSetItemType.CheckedOutMissing)
				{
					ret.Add(item);
				}
			}
			return ret;
		}

		/// <summary>
		/// Copies the collection into a typed list so it can stand beside the selected items as an
		/// IEnumerable&lt;ChangeSetItem&gt;.
		/// </summary>
		private static List<ChangeSetItem> ToList(ChangeSetItemColl coll)
		{
			List<ChangeSetItem> ret = new List<ChangeSetItem>();
			foreach (ChangeSetItem item in coll)
			{
				ret.Add(item);
			}
			return ret;
		}

		private static int ImageOf(ChangeSetItem item)
		{
			// Maps each change kind to an IMAGE_ index. Additions, folder creation and undeletes
			// share the add image; rename, move and share share the namespace image; and any kind
			// not named gets IMAGE_OTHER.
			switch (item.Type)
			{
				case ChangeSetItemType.Modified:
					return IMAGE_MODIFIED;
				case ChangeSetItemType.Unmodified:
					return IMAGE_UNMODIFIED;
				case ChangeSetItemType.AddFile:
				case ChangeSetItemType.AddFolder:
				case ChangeSetItemType.AddPartialFolder:
				case ChangeSetItemType.CreateFolder:
				case ChangeSetItemType.Undelete:
					return IMAGE_ADD;
				case ChangeSetItemType.DeleteFile:
				case ChangeSetItemType.DeleteFolder:
					return IMAGE_DELETE;
				case ChangeSetItemType.Rename:
				case ChangeSetItemType.Move:
				case ChangeSetItemType.Share:
					return IMAGE_NAMESPACE;
				case ChangeSetItemType.CheckedOutMissing:
					return IMAGE_MISSING;
				default:
					return IMAGE_OTHER;
			}
		}

		/// <summary>Lists the pending change set again, keeping the selection.</summary>
		private void RefreshItems()
		{
			ClientInstance ci = _gci.ClientInstance;
			// The selection is saved before the list is cleared, keyed by display path and kind,
			// because the rows are rebuilt from new objects and can't be matched by reference.
			// Example: a modified $/src/a.cs is saved as "$/src/a.cs|Modified" and is selected
			// again if the new list holds that same pair.
			List<string> selected = new List<string>();
			foreach (ListViewItem lvi in listviewChangeSetItems.SelectedItems)
			{
				selected.Add(((ChangeSetItem)lvi.Tag).DisplayRepositoryPath + "|" + ((ChangeSetItem)lvi.Tag).Type);
			}
			// Without a client or an active repository, for example after a disconnect, the list
			// is shown empty rather than stale.
			ChangeSetItemColl items = (ci != null && ci.HasActiveRepository) ? ci.InternalChangeSet_GetItems(false) : new ChangeSetItemColl();

			// BeginUpdate holds back painting until EndUpdate, so the whole rebuild draws once.
			listviewChangeSetItems.BeginUpdate();
			listviewChangeSetItems.Items.Clear();
			listviewChangeSetItems.Groups.Clear();
			listviewChangeSetItems.ShowGroups = _bShowTree;
			// Groups are keyed by folder ignoring case, so $/Src and $/src share one group.
			Dictionary<string, ListViewGroup> groups = new Dictionary<string, ListViewGroup>(StringComparer.OrdinalIgnoreCase);
			foreach (ChangeSetItem item in items)
			{
				// Example: display path $/src/lib/a.cs becomes a row with its name, its kind,
				// folder $/src/lib and its comment, which is empty when null.
				string strFolder = RepositoryPath.GetFolder(item.DisplayRepositoryPath);
				ListViewItem lvi = new ListViewItem(new string[] { item.DisplayName, item.TypeString, strFolder, item.Comment ?? string.Empty });
				lvi.Tag = item;
				lvi.ImageIndex = ImageOf(item);
				// Only the tree mode assigns groups; in list mode ShowGroups is off and rows get
				// no group.
				if (_bShowTree)
				{
					ListViewGroup group;
					if (!groups.TryGetValue(strFolder, out group))
					{
						group = new ListViewGroup(strFolder, strFolder);
						groups[strFolder] = group;
						listviewChangeSetItems.Groups.Add(group);
					}
					lvi.Group = group;
				}
				// Two items with the same path and kind are both selected again if either of them
				// was.
				lvi.Selected = selected.Contains(item.DisplayRepositoryPath + "|" + item.Type);
				listviewChangeSetItems.Items.Add(lvi);
			}
			listviewChangeSetItems.EndUpdate();

			// Fires on growth only: going from 3 items to 5 raises the event once, while going
			// from 5 to 4 doesn't. The count is stored either way, so the next comparison starts
			// from 4.
			if (items.Count > _nLastItemCount && NewChangeSetItem != null)
			{
				NewChangeSetItem(this, EventArgs.Empty);
			}
			_nLastItemCount = items.Count;
			UpdateButtons();
		}

		private List<ChangeSetItem> SelectedItems()
		{
			List<ChangeSetItem> ret = new List<ChangeSetItem>();
			foreach (ListViewItem lvi in listviewChangeSetItems.SelectedItems)
			{
				ret.Add((ChangeSetItem)lvi.Tag);
			}
			return ret;
		}

		private void UpdateButtons()
		{
			// Every button's state is derived here from the list and the connection, so callers
			// run it after any change to the items or the selection.
			int nItems = listviewChangeSetItems.Items.Count;
			int nSelected = listviewChangeSetItems.SelectedItems.Count;
			bool bConnected = _gci.ClientInstance != null && _gci.ClientInstance.HasActiveRepository;
			toolBarButtonCommit.Enabled = bConnected && nItems > 0;
			tbBtnOnTimeCommit.Enabled = toolBarButtonCommit.Enabled;
			tsBtnVaultProWorkItemCommit.Enabled = toolBarButtonCommit.Enabled;
			toolBarButtonComment.Enabled = bConnected;
			tbBtnOnTimeComment.Enabled = bConnected;
			tsBtnVaultProWorkItemComment.Enabled = bConnected;
			toolBarButtonSelectAll.Enabled = nItems > 0;
			toolBarButtonInverse.Enabled = nItems > 0;
			toolBarButtonUndo.Enabled = nSelected > 0;
			// Diff and merge need exactly one selected item that FileOf resolves to a repository
			// file. The count is checked first, so SelectedItems()[0] is never read on an empty
			// selection.
			toolBarButtonDiff.Enabled = nSelected == 1 && FileOf(SelectedItems()[0]) != null;
			toolBarButtonShowMerge.Enabled = nSelected == 1 && FileOf(SelectedItems()[0]) != null;
			toolBarButtonRescan.Enabled = bConnected;
			toolBarButtonShelve.Enabled = bConnected && nItems > 0;
			toolBarButtonUnshelve.Enabled = bConnected;
			// The two view buttons act as a pair: exactly one of them is pushed.
			toolBarButtonShowTree.Pushed = _bShowTree;
			toolBarButtonShowList.Pushed = !_bShowTree;
			// Example: 12 items with 3 selected shows "12 items, 3 selected", and the OnTime
			// panel's status shows the same text.
			labelStatus.Text = string.Format("{0} items, {1} selected", nItems, nSelected);
			labelStatusOnTime.Text = labelStatus.Text;
		}

		/// <summary>The repository file a checked out file's item stands for, or null.</summary>
		private VaultClientFile FileOf(ChangeSetItem item)
		{
			// A Modified or Unmodified item counts only with a nonzero FileID, while a
			// CheckedOutMissing item always tries the lookup. The lookup itself goes by the item's
			// display path, and any other kind, such as adds, deletes or renames, gives null.
			long nFileID = 0;
			if (item is ChangeSetItem_Modified)
				nFileID = ((ChangeSetItem_Modified)item).FileID;
			else if (item is ChangeSetItem_Unmodified)
				nFileID = ((ChangeSetItem_Unmodified)item).FileID;
			else if (item is ChangeSetItem_CheckedOutMissing)
				return _gci.ClientInstance.Repository.Root.FindFileRecursive(item.DisplayRepositoryPath);
			return (nFileID != 0) ? _gci.ClientInstance.Repository.Root.FindFileRecursive(item.DisplayRepositoryPath) : null;
		}

		#endregion

		#region Commands (the GUI client calls them)

		/// <summary>Commits the selected items (all when none is selected) with the change set comment and the checked work items, as Tools - Options' Check In page says (GUIClientInstance.CommitAsTheOptionsSay).</summary>
		public void CommitSelectedItems()
		{
			// Returns quietly when there is no client or repository, since there is then no change
			// set to commit.
			ClientInstance ci = _gci.ClientInstance;
			if (ci == null || !ci.HasActiveRepository)
			{
				return;
			}
			// When the user has selected rows, those rows' items are committed and the freshly
			// read collection is ignored; with no selection, that collection supplies every item.
			ChangeSetItemColl items = ItemsToCommit(ci.InternalChangeSet_GetItems(true), SelectedItems());
			if (items.Count == 0)
			{
				_gci.ShowMessageBox(FindForm(), "There is nothing to commit.", Brander.CompanyWithProductName);
				return;
			}
			// A null comment becomes empty so the work item text below can be appended to it.
			string strComment = ci.TreeCache.ChangeSetComment ?? string.Empty;
			int[] arWorkItems = browseForFortressItems.GetItemsToUpdateIDs();
			// Example: the comment "Fix crash" with work items 12 and 40 becomes "Fix crash", a
			// line break, then "Work items: 12, 40"; with an empty comment only the second line
			// remains. This same text goes to the commit and to the tracker.
			if (arWorkItems != null && arWorkItems.Length > 0)
			{
				string[] arIDs = Array.ConvertAll<int, string>(arWorkItems, delegate(int n) { return n.ToString(); });
				strComment = (strComment.Length > 0 ? strComment + Environment.NewLine : string.Empty) + "Work items: " + string.Join(", ", arIDs);
			}
			// SetBusy is paired with SetUnBusy in finally, so a commit that throws still clears
			// the busy state.
			_gci.SetBusy();
			try
			{
				// CommitAsTheOptionsSay fills nRevision, which is passed on to the tracker update
				// together with the committed items.
				long nRevision = 0;
				if (_gci.CommitAsTheOptionsSay(items, strComment, ref nRevision))
				{
					// The tracker is updated only after a successful commit, with one MantisItem
					// per checked ID that carries just that ID.
					if (arWorkItems != null && arWorkItems.Length > 0)
					{
						// the checked work items get the commit comment with its change set
						ci.UpdateBugTracking(new UpdateBugURLCommand(items, new List<MantisItem>(Array.ConvertAll<int, MantisItem>(arWorkItems,
							delegate(int n) { MantisItem mi = new MantisItem(); mi.ID = n; return mi; })), strComment, nRevision));
					}
					// The comment and the checked work item list are cleared only on success;
					// after a failure both stay for a retry.
					ci.InternalChangeSet_ResetComment();
					browseForFortressItems.ClearItemsToUpdateList();
				}
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, FindForm());
			}
			finally
			{
				_gci.SetUnBusy();
			}
			// Runs whether the commit succeeded, failed or threw, so the list shows what is still
			// pending.
			RefreshItems();
		}

		/// <summary>Selects every item.</summary>
		public void SelectAll()
		{
			// BeginUpdate only holds back painting; the closing UpdateButtons call sets the
			// buttons and the status for the new selection.
			listviewChangeSetItems.BeginUpdate();
			foreach (ListViewItem lvi in listviewChangeSetItems.Items)
			{
				lvi.Selected = true;
			}
			listviewChangeSetItems.EndUpdate();
			UpdateButtons();
		}

		private void InvertSelection()
		{
			// Example: with rows A and C of A, B and C selected, B ends up the only selected row.
			listviewChangeSetItems.BeginUpdate();
			foreach (ListViewItem lvi in listviewChangeSetItems.Items)
			{
				lvi.Selected = !lvi.Selected;
			}
			listviewChangeSetItems.EndUpdate();
			UpdateButtons();
		}

		/// <summary>Runs the diff program on the selected checked out file: its baseline against its working copy.</summary>
		public void DiffSelectedItem()
		{
			// Does nothing unless exactly one row is selected. FileOf may still give null, which
			// DiffWithBaseline ignores.
			List<ChangeSetItem> selected = SelectedItems();
			if (selected.Count == 1)
			{
				DiffWithBaseline(_gci, selected[0], FileOf(selected[0]), FindForm());
			}
		}

		/// <summary>
		/// Runs the diff program on the baseline of file (the checked out file that item stands
		/// for; nothing happens when it is null or has no working folder) against its working copy.
		/// </summary>
		internal static void DiffWithBaseline(GUIClientInstance gci, ChangeSetItem item, VaultClientFile file, Form owner)
		{
			if (file == null)
			{
				return;
			}
			ClientInstance ci = gci.ClientInstance;
			// Without a working folder there is no working copy or baseline to compare, so nothing
			// runs; GetDiffApp returning false stops it as well.
			WorkingFolder wf = ci.GetWorkingFolder(file);
			string appName, appArgs;
			if (wf == null || !gci.GetDiffApp(file.Name, out appName, out appArgs, owner))
			{
				return;
			}
			// The baseline is the version the Modified item records; for any other kind, the
			// repository file's current ObjVerID is used.
			long nObjVerID = (item is ChangeSetItem_Modified) ? ((ChangeSetItem_Modified)item).FileObjVerID : file.ObjVerID;
			string strBaseline = wf.GetBaselineFilename(file.ID, nObjVerID);
			string strWorking = wf.GetWorkingFilename(file);
			// Fills the argument template with the baseline and working file names and their
			// captions.
			appArgs = ci.ReplaceDiffArgs(appArgs, strBaseline, "Baseline: " + file.FullPath, strWorking, "Working: " + strWorking);
			// A program that can't be started is reported through the GUI instead of escaping to
			// the caller.
			try
			{
				System.Diagnostics.Process.Start(appName, appArgs);
			}
			catch (Exception ex)
			{
				gci.ShowCommandException(ex, owner);
			}
		}

		private void UndoSelectedItems()
		{
			List<ChangeSetItem> selected = SelectedItems();
			// Nothing happens with an empty selection or unless the user answers Yes; the question
			// shows the count, e.g. "Undo 3 selected change(s)?".
			if (selected.Count == 0 || MessageBox.Show(FindForm(), string.Format("Undo {0} selected change(s)?", selected.Count),
				Brander.CompanyWithProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			ClientInstance ci = _gci.ClientInstance;
			List<VaultClientFile> files = new List<VaultClientFile>();
			try
			{
				// Items backed by a repository file are gathered for one UndoCheckOut call that
				// replaces the local copies, while every other item is undone in the change set as
				// it comes. An exception stops the loop: items undone before it stay undone, and
				// the gathered files are not processed.
				foreach (ChangeSetItem item in selected)
				{
					VaultClientFile file = FileOf(item);
					if (file != null)
						files.Add(file);
					else
						ci.InternalChangeSet_Undo(item);
				}
				if (files.Count > 0)
				{
					ci.UndoCheckOut(files.ToArray(), LocalCopyType.Replace);
					// The local rescan runs only when checked out files were undone.
					ci.LocalRefresh();
				}
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, FindForm());
			}
			// The list is rebuilt even after a failure, since some items may already be gone.
			RefreshItems();
		}

		/// <summary>Edits the change set comment.</summary>
		private void EditComment()
		{
			ClientInstance ci = _gci.ClientInstance;
			if (ci == null || !ci.HasActiveRepository)
			{
				return;
			}
			// The dialog is built in code, and the using block disposes it with its text box and
			// button once it closes.
			using (Form form = new Form())
			{
				TextBox text = new TextBox();
				text.Multiline = true;
				text.AcceptsReturn = true;
				text.ScrollBars = ScrollBars.Vertical;
				text.Dock = DockStyle.Fill;
				text.Text = ci.TreeCache.ChangeSetComment ?? string.Empty;
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.Dock = DockStyle.Bottom;
				form.Text = "Change Set Comment";
				form.Size = new Size(420, 260);
				form.StartPosition = FormStartPosition.CenterParent;
				form.Controls.Add(text);
				form.Controls.Add(ok);
				// With no accept button, Enter adds a new line in the multi-line box instead of
				// closing the dialog; only the OK button, through its DialogResult, closes it with
				// OK.
				form.AcceptButton = null;
				// The comment is saved only on OK; closing the window any other way keeps the old
				// one.
				if (_gci.ShowModalDialog(form, FindForm()) == DialogResult.OK)
				{
					ci.InternalChangeSet_SetComment(text.Text);
				}
			}
		}

		private void BeginThreadCommand(GUIClientThreadCommandType type, object objArgument)
		{
			// Without a controlling thread the command silently doesn't run; otherwise it is
			// handed to that thread with a fresh ID from MakeNewCommandID, and this method returns
			// at once.
			if (_gci.HasControllingThread)
			{
				GUIClientThread thread = _gci.ControllingThread;
				thread.BeginCommand(new GUIClientThreadCommand(thread.MakeNewCommandID(), type, false, objArgument));
			}
		}

		/// <summary>Shows the change set (the source control context).</summary>
		public void ShowSourceControlContext()
		{
			ShowContext(panelChangeSet, tbBtnViewChangeSet);
		}

		/// <summary>Shows the Vault Pro work items (when Tools - Options enables them).</summary>
		public void ShowVaultProWorkItemContext()
		{
			// When the work item option hides the button, this panel can't be opened.
			if (!tbBtnViewVaultProWorkItems.Visible)
			{
				return;
			}
			ShowContext(panelVaultProWorkItems, tbBtnViewVaultProWorkItems);
			// The tree is loaded only the first time the panel is shown with a working connection;
			// once it has projects, later visits leave it as it is.
			if (_gci.CheckDragnetConnection(FindForm(), false) && browseForFortressItems.GetProjectCount() == 0)
			{
				browseForFortressItems.LoadFortressTree();
			}
		}

		/// <summary>
		/// Shows the context tool bar with the Vault Pro work items' button as Tools - Options' work
		/// item integration (VaultProWorkItemEnabled) says; off, the work items shown give way to the
		/// change set.
		/// </summary>
		public void ApplyWorkItemOption()
		{
			// Reads the option on each call, so it can be called again after the options change.
			// The context tool bar is shown only together with the work item button.
			tbBtnViewVaultProWorkItems.Visible = _gci.ClientInstance.UserOptions.GetBool("VaultProWorkItemEnabled");
			toolBarContext.Visible = tbBtnViewVaultProWorkItems.Visible;
			// If the work item panel was showing when the option turned off, the view falls back
			// to the change set panel so it isn't left on a hidden context.
			if (!tbBtnViewVaultProWorkItems.Visible && tbBtnViewVaultProWorkItems.Pushed)
			{
				ShowSourceControlContext();
			}
		}

		/// <summary>Shows the OnTime items (when the OnTime integration is on).</summary>
		public void ShowOnTimeContext()
		{
			// There is nothing to show without the component, so the current panel stays as it is.
			if (OnTime == null)
			{
				return;
			}
			ShowContext(panelOnTime, tbBtnViewOnTime);
			// Projects are read only while the tree is still empty; the Refresh command reloads
			// them.
			if (treeViewOnTimeProjects.Nodes.Count == 0)
			{
				FillOnTimeProjects();
			}
		}

		private void ShowContext(Panel panel, ToolBarButton button)
		{
			// All three panels share the same fill docking and only the chosen one is visible;
			// BringToFront also puts it on top. The buttons follow the same rule, so exactly one
			// of them is pushed.
			foreach (Panel p in new Panel[] { panelChangeSet, panelVaultProWorkItems, panelOnTime })
			{
				p.Dock = DockStyle.Fill;
				p.Visible = (p == panel);
			}
			foreach (ToolBarButton b in new ToolBarButton[] { tbBtnViewChangeSet, tbBtnViewVaultProWorkItems, tbBtnViewOnTime })
			{
				b.Pushed = (b == button);
			}
			panel.BringToFront();
		}

		/// <summary>The view's settings (list or tree, OnTime recursion) as one string.</summary>
		public string GetSettingString()
		{
			// Context is 1 when the work item panel shows, 2 for the OnTime panel and 0 otherwise.
			// Example: tree mode with the OnTime panel gives
			// "ShowTree=True;OnTimeRecursive=False;Context=2".
			return string.Format("ShowTree={0};OnTimeRecursive={1};Context={2}", _bShowTree, _bOnTimeRecursive,
				panelVaultProWorkItems.Visible ? 1 : (panelOnTime.Visible ? 2 : 0));
		}

		/// <summary>Restores settings GetSettingString gave; unknown or empty parts keep their defaults.</summary>
		public void SetSettingString(string strSettings)
		{
			if (string.IsNullOrEmpty(strSettings))
			{
				return;
			}
			// Each part must be exactly key=value: "ShowTree=True" sets tree mode, while
			// "ShowTree" or "a=b=c" are skipped, as are values bool.TryParse rejects. Of the
			// Context values, only 2 switches panels.
			foreach (string strPart in strSettings.Split(';'))
			{
				string[] kv = strPart.Split('=');
				if (kv.Length != 2)
					continue;
				bool b;
				if (kv[0] == "ShowTree" && bool.TryParse(kv[1], out b))
					_bShowTree = b;
				else if (kv[0] == "OnTimeRecursive" && bool.TryParse(kv[1], out b))
					_bOnTimeRecursive = b;
				else if (kv[0] == "Context" && kv[1] == "2")
					ShowOnTimeContext();
			}
			// The recursion button is brought in line with the restored value, and RefreshItems
			// applies the restored tree mode.
			tbBtnOnTimeProjectRecurse.Pushed = _bOnTimeRecursive;
			RefreshItems();
		}

		#endregion

		#region Change set handlers

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons are told apart by reference, so a click on a button not named here, such as
			// a separator, does nothing.
			ToolBarButton b = e.Button;
			if (b == toolBarButtonCommit)
				CommitSelectedItems();
			else if (b == toolBarButtonComment)
				EditComment();
			else if (b == toolBarButtonSelectAll)
				SelectAll();
			else if (b == toolBarButtonInverse)
				InvertSelection();
			else if (b == toolBarButtonUndo)
				UndoSelectedItems();
			else if (b == toolBarButtonDiff)
				DiffSelectedItem();
			else if (b == toolBarButtonShowMerge)
				ShowMergeForSelectedItem();
			else if (b == toolBarButtonRescan)
				_gci.ClientInstance.LocalRefresh();
			else if (b == toolBarButtonShelve)
				BeginThreadCommand(GUIClientThreadCommandType.ShelveAll, null);
			else if (b == toolBarButtonUnshelve)
				BeginThreadCommand(GUIClientThreadCommandType.Unshelve, null);
			else if (b == toolBarButtonShowTree || b == toolBarButtonShowList)
			{
				// Both view buttons land here: the clicked one decides the mode, and the list is
				// rebuilt with or without groups.
				_bShowTree = (b == toolBarButtonShowTree);
				RefreshItems();
			}
		}

		private void ShowMergeForSelectedItem()
		{
			List<ChangeSetItem> selected = SelectedItems();
			// Merge is offered only for a single selected item that FileOf resolves, and the file
			// itself is handed to the thread command.
			VaultClientFile file = (selected.Count == 1) ? FileOf(selected[0]) : null;
			if (file != null)
			{
				BeginThreadCommand(GUIClientThreadCommandType.MergeFromCSV, file);
			}
		}

		private void toolBarContext_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == tbBtnViewChangeSet)
				ShowSourceControlContext();
			else if (e.Button == tbBtnViewVaultProWorkItems)
				ShowVaultProWorkItemContext();
			else if (e.Button == tbBtnViewOnTime)
				ShowOnTimeContext();
		}

		private void contextMenuChangeSet_Popup(object sender, EventArgs e)
		{
			// The menu is rebuilt on every popup and takes its enabled states from the tool bar
			// buttons, which UpdateButtons keeps current. Undo and the two selection commands
			// check the list directly instead.
			contextMenuChangeSet.MenuItems.Clear();
			int nSelected = listviewChangeSetItems.SelectedItems.Count;
			AddMenuItem("&Commit", toolBarButtonCommit.Enabled, delegate { CommitSelectedItems(); });
			AddMenuItem("&Undo", nSelected > 0, delegate { UndoSelectedItems(); });
			AddMenuItem("&Diff", toolBarButtonDiff.Enabled, delegate { DiffSelectedItem(); });
			AddMenuItem("Show &Merge", toolBarButtonShowMerge.Enabled, delegate { ShowMergeForSelectedItem(); });
			// A MenuItem whose text is "-" is drawn as a separator.
			contextMenuChangeSet.MenuItems.Add("-");
			AddMenuItem("Select &All", listviewChangeSetItems.Items.Count > 0, delegate { SelectAll(); });
			AddMenuItem("&Invert Selection", listviewChangeSetItems.Items.Count > 0, delegate { InvertSelection(); });
			AddMenuItem("Edit C&omment", toolBarButtonComment.Enabled, delegate { EditComment(); });
		}

		private void AddMenuItem(string strText, bool bEnabled, EventHandler onClick)
		{
			MenuItem mi = new MenuItem(strText, onClick);
			mi.Enabled = bEnabled;
			contextMenuChangeSet.MenuItems.Add(mi);
		}

		/// <summary>
		/// Activating a row, by double click or Enter, shows its diff.
		/// </summary>
		private void listviewChangeSetItems_ItemActivate(object sender, EventArgs e)
		{
			DiffSelectedItem();
		}

		private void listviewChangeSetItems_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			UpdateButtons();
		}

		private void listviewChangeSetItems_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+A selects all, and Delete undoes the selection after the same Yes/No question
			// as the Undo button. Handled keeps the list from also acting on the keys.
			if (e.Control && e.KeyCode == Keys.A)
			{
				SelectAll();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete)
			{
				UndoSelectedItems();
				e.Handled = true;
			}
		}

		private void listviewChangeSetItems_KeyUp(object sender, KeyEventArgs e)
		{
			// F5 on key release runs the same rescan as the Rescan button.
			if (e.KeyCode == Keys.F5)
			{
				_gci.ClientInstance.LocalRefresh();
				e.Handled = true;
			}
		}

		#endregion

		#region Vault Pro work item handlers

		private void browseForFortressItems_NotifyProjectTreeCreated()
		{
			// Enables the tools that need the work item tree once browseForFortressItems reports
			// the tree created.
			tsBtnVaultProWorkItemRefresh.Enabled = true;
			tsLblVaultProWorkItemSearch.Enabled = true;
			tsTxtVaultProWorkItemSearch.Enabled = true;
			tsBtnVaultProWorkItemAddItem.Enabled = true;
			tsBtnVaultProWorkItemCreateQuery.Enabled = true;
		}

		private void browseForFortressItems_NotifyEnableDisableMenuItems(bool bEnable)
		{
			tsBtnVaultProWorkItemSave.Enabled = bEnable;
			tsBtnVaultProWorkItemSaveAll.Enabled = bEnable;
			// Clear All follows the checked work item list: it is enabled while
			// GetItemsToUpdateIDs returns any IDs.
			tsBtnVaultProWorkItemClearAll.Enabled = browseForFortressItems.GetItemsToUpdateIDs().Length > 0;
		}

		private void tsBtnVaultProWorkItemCommit_Click(object sender, EventArgs e)
		{
			// The commit runs only when CheckForUnsavedItems returns true; otherwise nothing is
			// committed.
			if (browseForFortressItems.CheckForUnsavedItems())
			{
				CommitSelectedItems();
			}
		}

		private void tsBtnVaultProWorkItemComment_Click(object sender, EventArgs e)
		{
			EditComment();
		}

		private void tsBtnVaultProWorkItemClearAll_Click(object sender, EventArgs e)
		{
			browseForFortressItems.ClearItemsToUpdateList();
			// Disabled at once, since the list is now empty.
			tsBtnVaultProWorkItemClearAll.Enabled = false;
		}

		private void tsBtnVaultProWorkItemAddItem_Click(object sender, EventArgs e)
		{
			browseForFortressItems.AddItem();
		}

		private void tsBtnVaultProWorkItemCreateQuery_Click(object sender, EventArgs e)
		{
			browseForFortressItems.ShowQuery();
		}

		private void tsBtnVaultProWorkItemRefresh_Click(object sender, EventArgs e)
		{
			browseForFortressItems.RefreshQuery();
		}

		private void tsBtnVaultProWorkItemSave_Click(object sender, EventArgs e)
		{
			browseForFortressItems.Save();
		}

		private void tsBtnVaultProWorkItemSaveAll_Click(object sender, EventArgs e)
		{
			browseForFortressItems.SaveAll();
		}

		private void tsTxtVaultProWorkItemSearch_KeyUp(object sender, KeyEventArgs e)
		{
			// Only Enter with non-empty text searches. Text that parses as an int goes straight to
			// that item, so " 42 " trims to 42 and calls GotoItem(42); anything else, such as
			// "login crash", runs a keyword search.
			string strText = tsTxtVaultProWorkItemSearch.Text.Trim();
			if (e.KeyCode != Keys.Enter || strText.Length == 0)
			{
				return;
			}
			int nID;
			if (int.TryParse(strText, out nID))
				browseForFortressItems.GotoItem(nID);
			else
				browseForFortressItems.ShowGotoItemOrKeywordResults(strText);
		}

		#endregion

		#region OnTime

		/// <summary>The OnTime connection, or null while the integration is off.</summary>
		private OnTimeIntegrationComponent OnTime
		{
			get
			{
				ClientInstance ci = _gci.ClientInstance;
				// Null when there is no client or when the integration component is missing or of
				// another type, since as gives null instead of throwing. Every caller checks for
				// null before using it.
				return (ci == null) ? null : ci.GetOnTimeIntegrationComponent(ClientInstance.INTEGRATION_TYPE_ONTIME) as OnTimeIntegrationComponent;
			}
		}

		private void FillOnTimeProjects()
		{
			OnTimeIntegrationComponent oti = OnTime;
			// The tree is cleared before the read, so a failure leaves it empty or partly filled;
			// EndUpdate in finally always resumes painting.
			treeViewOnTimeProjects.BeginUpdate();
			treeViewOnTimeProjects.Nodes.Clear();
			try
			{
				if (oti != null && oti.Projects != null)
				{
					foreach (AxosoftOnTimeProject p in oti.Projects.Children.Values)
					{
						treeViewOnTimeProjects.Nodes.Add(MakeProjectNode(p));
					}
				}
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, FindForm());
			}
			finally
			{
				treeViewOnTimeProjects.EndUpdate();
			}
			// After a rebuild no node is selected, so the defect list that follows shows the
			// defects of every project.
			FillOnTimeDefects();
		}

		private static TreeNode MakeProjectNode(AxosoftOnTimeProject p)
		{
			// Uses image 1 normally and image 2 when selected. Children are built recursively, so
			// the tree mirrors the project hierarchy at any depth.
			TreeNode node = new TreeNode(p.Name, 1, 2);
			node.Tag = p;
			foreach (AxosoftOnTimeProject child in p.Children.Values)
			{
				node.Nodes.Add(MakeProjectNode(child));
			}
			return node;
		}

		/// <summary>The project IDs whose defects are listed: the selected project (with the option, and its sub projects).</summary>
		private List<int> ListedProjectIDs()
		{
			// With no node selected the list stays empty, which FillOnTimeDefects reads as no
			// project filter.
			List<int> ret = new List<int>();
			TreeNode node = treeViewOnTimeProjects.SelectedNode;
			if (node != null)
			{
				AddProjectIDs((AxosoftOnTimeProject)node.Tag, _bOnTimeRecursive, ret);
			}
			return ret;
		}

		private static void AddProjectIDs(AxosoftOnTimeProject p, bool bRecursive, List<int> ids)
		{
			// Example: project 5 with children 7 and 9, where 9 has child 11, gives 5, 7, 9, 11 in
			// depth-first order when recursive, and just 5 otherwise.
			ids.Add(p.ProjectId);
			if (bRecursive)
			{
				foreach (AxosoftOnTimeProject child in p.Children.Values)
				{
					AddProjectIDs(child, true, ids);
				}
			}
		}

		private void FillOnTimeDefects()
		{
			OnTimeIntegrationComponent oti = OnTime;
			// Read before the list is cleared; an empty list of project IDs lets every project
			// through.
			List<int> projects = ListedProjectIDs();
			listViewOnTimeDefects.BeginUpdate();
			listViewOnTimeDefects.Items.Clear();
			try
			{
				if (oti != null && oti.Defects != null)
				{
					foreach (KeyValuePair<int, IntegratedWorkItem> kvp in oti.Defects)
					{
						AxosoftOnTimeDefect d = kvp.Value as AxosoftOnTimeDefect;
						// A value that isn't an AxosoftOnTimeDefect is skipped, as is a defect
						// outside the listed projects.
						if (d == null || (projects.Count > 0 && !projects.Contains(d.ProjectId)))
							continue;
						// With a user filter, only defects whose assignee matches it ignoring case
						// stay; the filter "ADMIN" keeps the assignee "admin".
						if (_strOnTimeUserFilter != null && string.Compare(d.Assignee, _strOnTimeUserFilter, StringComparison.OrdinalIgnoreCase) != 0)
							continue;
						// Cells go in the order ID, name, assignee, status, workflow step and date
						// found, which is also the order ClipboardCopy copies them in.
						ListViewItem lvi = new ListViewItem(new string[] { d.ID, d.Name, d.Assignee, d.Status, d.WorkflowStep, d.DateFound.ToShortDateString() });
						lvi.Tag = d;
						listViewOnTimeDefects.Items.Add(lvi);
					}
				}
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, FindForm());
			}
			finally
			{
				listViewOnTimeDefects.EndUpdate();
			}
			// The selection is gone after the clear, so the buttons that need one selected defect
			// are disabled again.
			UpdateOnTimeDefectButtons();
		}

		private void UpdateOnTimeDefectButtons()
		{
			// View and workflow need exactly one defect, while copy works with any number above
			// zero.
			bool bOne = listViewOnTimeDefects.SelectedItems.Count == 1;
			tbBtnOnTimeDefectView.Enabled = bOne;
			tbBtnOnTimeDefectWorkflow.Enabled = bOne;
			ctxMenuItemOnTimeDefectView.Enabled = bOne;
			ctxMenuItemOnTimeDefectCopy.Enabled = listViewOnTimeDefects.SelectedItems.Count > 0;
		}

		private void RefreshOnTime()
		{
			OnTimeIntegrationComponent oti = OnTime;
			if (oti != null)
			{
				// The component reloads its data first, and then the tree and the defect list are
				// rebuilt from it.
				oti.Refresh();
				FillOnTimeProjects();
			}
		}

		/// <summary>Does what an OnTime button or menu item (by its tag) asks of the tree or the defect list.</summary>
		private void DoOnTimeCommand(object objTag, TreeView tree)
		{
			// Anything that isn't an AxosoftToolbarTags value, such as a null Tag, is ignored.
			if (!(objTag is AxosoftToolbarTags))
			{
				return;
			}
			// The defect is taken only when exactly one row is selected. View and WorkflowStep
			// need it, so with no row or several rows they do nothing.
			AxosoftOnTimeDefect d = (listViewOnTimeDefects.SelectedItems.Count == 1) ? (AxosoftOnTimeDefect)listViewOnTimeDefects.SelectedItems[0].Tag : null;
			switch ((AxosoftToolbarTags)objTag)
			{
				case AxosoftToolbarTags.Refresh:
					RefreshOnTime();
					break;
				case AxosoftToolbarTags.ExpandAll:
					// tree is null for calls from the defect list, so expand and collapse do
					// nothing there.
					if (tree != null) tree.ExpandAll();
					break;
				case AxosoftToolbarTags.CollapseAll:
					if (tree != null) tree.CollapseAll();
					break;
				case AxosoftToolbarTags.ToggleRecursive:
					// Flipping recursion refills the defects at once with the new set of project
					// IDs; the tree itself doesn't change.
					_bOnTimeRecursive = !_bOnTimeRecursive;
					tbBtnOnTimeProjectRecurse.Pushed = _bOnTimeRecursive;
					FillOnTimeDefects();
					break;
				case AxosoftToolbarTags.View:
				case AxosoftToolbarTags.WorkflowStep:
					if (d != null)
					{
						_gci.ShowMessageBox(FindForm(), string.Format("Defect {0}: {1}\r\nStatus: {2}\r\nWorkflow step: {3}\r\nAssigned to: {4}\r\nFound: {5}",
							d.ID, d.Name, d.Status, d.WorkflowStep, d.Assignee, d.DateFound.ToShortDateString()), "OnTime");
					}
					break;
				case AxosoftToolbarTags.ClipboardCopy:
					// Each selected row becomes one line with its cells joined by tabs, in column
					// order.
					StringBuilder sb = new StringBuilder();
					foreach (ListViewItem lvi in listViewOnTimeDefects.SelectedItems)
					{
						for (int i = 0; i < lvi.SubItems.Count; i++)
						{
							sb.Append(i == 0 ? string.Empty : "\t").Append(lvi.SubItems[i].Text);
						}
						sb.AppendLine();
					}
					// Clipboard.SetText throws on an empty string, so nothing is copied when no
					// row is selected.
					if (sb.Length > 0)
					{
						Clipboard.SetText(sb.ToString());
					}
					break;
			}
		}

		/// <summary>Selects the first node below nodes whose text holds strText (after the selected one, wrapping).</summary>
		private static void SearchTree(TreeView tree, string strText)
		{
			if (string.IsNullOrEmpty(strText))
			{
				return;
			}
			List<TreeNode> all = new List<TreeNode>();
			CollectNodes(tree.Nodes, all);
			// The search starts just after the selected node and wraps around. Example: nodes A,
			// B, C and D in tree order with B selected are tested as C, D, A, B, so the selected
			// node comes last and is reselected only if it is the one match. With no selection, or
			// one that IndexOf doesn't find (-1 + 1), the search starts at A; with no nodes the
			// loop never runs, so the modulo never divides by zero.
			int nStart = (tree.SelectedNode != null) ? all.IndexOf(tree.SelectedNode) + 1 : 0;
			for (int i = 0; i < all.Count; i++)
			{
				TreeNode node = all[(nStart + i) % all.Count];
				// Matches by substring ignoring case, so "core" finds "Core Library".
				if (node.Text.IndexOf(strText, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					tree.SelectedNode = node;
					node.EnsureVisible();
					return;
				}
			}
		}

		private static void CollectNodes(TreeNodeCollection nodes, List<TreeNode> all)
		{
			// Adds each node before its children, which is the order the tree is drawn in when
			// fully expanded.
			foreach (TreeNode node in nodes)
			{
				all.Add(node);
				CollectNodes(node.Nodes, all);
			}
		}

		/// <summary>A right click selects the node under the pointer before the context menu opens.</summary>
		private static void SelectNodeUnderMouse(TreeView tree, MouseEventArgs e)
		{
			TreeNode node = tree.GetNodeAt(e.X, e.Y);
			// Only right clicks change the selection here; a left click is left to the tree's own
			// handling.
			if (node != null && e.Button == MouseButtons.Right)
			{
				tree.SelectedNode = node;
			}
		}

		private static void SearchOnEnter(TreeView tree, TextBox box, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Enter runs the search, and SuppressKeyPress keeps the key from reaching the text
				// box as a key press.
				SearchTree(tree, box.Text.Trim());
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
		}

		private void listViewOnTimeDefects_ItemActivate(object sender, EventArgs e)
		{
			// Activating a defect row shows its details, just as the View button does.
			DoOnTimeCommand(AxosoftToolbarTags.View, null);
		}

		private void listViewOnTimeDefects_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateOnTimeDefectButtons();
		}

		private void ctxMenuStripOnTimeDefects_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			DoOnTimeCommand(e.ClickedItem.Tag, null);
		}

		private void ctxMenuStripOnTimeDefects_Opening(object sender, CancelEventArgs e)
		{
			UpdateOnTimeDefectButtons();
			// The add, edit and delete items are disabled each time the menu opens, while view and
			// copy follow the selection.
			ctxMenuItemOnTimeDefectNew.Enabled = false;
			ctxMenuItemOnTimeDefectEdit.Enabled = false;
			ctxMenuItemOnTimeDefectDelete.Enabled = false;
		}

		private void toolBarOnTimeDefectsView_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			DoOnTimeCommand(e.Button.Tag, null);
		}

		private void tabCtrlOnTimeView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Switching tabs lists the defects again for the current project selection and user
			// filter.
			FillOnTimeDefects();
		}

		private void treeViewOnTimeProjects_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Projects are read from the tracker and cannot be renamed here.
			e.CancelEdit = true;
		}

		private void treeViewOnTimeProjects_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Selecting another project lists its defects, and with recursion on those of its sub
			// projects as well.
			FillOnTimeDefects();
		}

		private void treeViewOnTimeProjects_MouseDown(object sender, MouseEventArgs e)
		{
			SelectNodeUnderMouse(treeViewOnTimeProjects, e);
		}

		private void ctxMenuStripOnTimeProjects_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			DoOnTimeCommand(e.ClickedItem.Tag, treeViewOnTimeProjects);
		}

		private void ctxMenuStripOnTimeProjects_Opening(object sender, CancelEventArgs e)
		{
			ctxMenuItemOnTimeProjectsAdd.Enabled = false;
			ctxMenuItemOnTimeProjectsEdit.Enabled = false;
			ctxMenuItemOnTimeProjectsDelete.Enabled = false;
			ctxMenuItemOnTimeProjectsRename.Enabled = false;
		}

		private void toolBarOnTimeProjectView_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			DoOnTimeCommand(e.Button.Tag, treeViewOnTimeProjects);
		}

		private void btnOnTimeProjectSearch_Click(object sender, EventArgs e)
		{
			SearchTree(treeViewOnTimeProjects, txtOnTimeProjectSearch.Text.Trim());
		}

		private void txtOnTimeProjectSearch_KeyDown(object sender, KeyEventArgs e)
		{
			SearchOnEnter(treeViewOnTimeProjects, txtOnTimeProjectSearch, e);
		}

		private void treeViewOnTimeReleases_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Releases can't be renamed here either, so every label edit is undone.
			e.CancelEdit = true;
		}

		private void treeViewOnTimeReleases_AfterSelect(object sender, TreeViewEventArgs e)
		{
			FillOnTimeDefects();
		}

		private void treeViewOnTimeReleases_MouseDown(object sender, MouseEventArgs e)
		{
			SelectNodeUnderMouse(treeViewOnTimeReleases, e);
		}

		private void ctxMenuStripOnTimeReleases_Opening(object sender, CancelEventArgs e)
		{
			ctxMenuItemOnTimeReleasesNew.Enabled = false;
			ctxMenuItemOnTimeReleasesEdit.Enabled = false;
		}

		private void ctxMenuItemOnTimeReleasesNew_Click(object sender, EventArgs e)
		{
			DoOnTimeCommand(AxosoftToolbarTags.Add, treeViewOnTimeReleases);
		}

		private void ctxMenuItemOnTimeReleasesEdit_Click(object sender, EventArgs e)
		{
			DoOnTimeCommand(AxosoftToolbarTags.Edit, treeViewOnTimeReleases);
		}

		private void ctxMenuItemOnTimeReleasesRefresh_Click(object sender, EventArgs e)
		{
			DoOnTimeCommand(AxosoftToolbarTags.Refresh, treeViewOnTimeReleases);
		}

		private void toolBarOnTimeReleaseView_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			DoOnTimeCommand(e.Button.Tag, treeViewOnTimeReleases);
		}

		private void btnOnTimeReleaseSearch_Click(object sender, EventArgs e)
		{
			SearchTree(treeViewOnTimeReleases, txtOnTimeReleaseSearch.Text.Trim());
		}

		private void txtOnTimeReleaseSearch_KeyDown(object sender, KeyEventArgs e)
		{
			SearchOnEnter(treeViewOnTimeReleases, txtOnTimeReleaseSearch, e);
		}

		private void treeViewOnTimeCustomers_AfterSelect(object sender, TreeViewEventArgs e)
		{
			FillOnTimeDefects();
		}

		private void treeViewOnTimeCustomers_MouseDown(object sender, MouseEventArgs e)
		{
			SelectNodeUnderMouse(treeViewOnTimeCustomers, e);
		}

		private void toolBarOnTimeCustomerView_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			DoOnTimeCommand(e.Button.Tag, treeViewOnTimeCustomers);
		}

		private void btnOnTimeCustomerSearch_Click(object sender, EventArgs e)
		{
			SearchTree(treeViewOnTimeCustomers, txtOnTimeCustomerSearch.Text.Trim());
		}

		private void txtOnTimeCustomerSearch_KeyDown(object sender, KeyEventArgs e)
		{
			SearchOnEnter(treeViewOnTimeCustomers, txtOnTimeCustomerSearch, e);
		}

		private void treeViewOnTimeUsers_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The node's text is an assignee name from FillOnTimeUsers, and it stays the filter
			// until another user node is selected.
			_strOnTimeUserFilter = (e.Node != null) ? e.Node.Text : null;
			FillOnTimeDefects();
		}

		private void treeViewOnTimeUsers_MouseDown(object sender, MouseEventArgs e)
		{
			SelectNodeUnderMouse(treeViewOnTimeUsers, e);
		}

		/// <summary>Lists the users the defects are assigned to.</summary>
		private void FillOnTimeUsers()
		{
			OnTimeIntegrationComponent oti = OnTime;
			treeViewOnTimeUsers.BeginUpdate();
			treeViewOnTimeUsers.Nodes.Clear();
			// Each name is gathered once. List.Contains compares ordinally, so "Admin" and "admin"
			// are both kept, while the sort that follows ignores case.
			List<string> users = new List<string>();
			if (oti != null && oti.Defects != null)
			{
				foreach (KeyValuePair<int, IntegratedWorkItem> kvp in oti.Defects)
				{
					string strUser = kvp.Value.Assignee;
					// With show inactive off, a defect whose status is exactly "Closed" doesn't
					// add its assignee, but the same person still appears through any other
					// defect.
					if (!string.IsNullOrEmpty(strUser) && !users.Contains(strUser) && (_bOnTimeShowInactive || kvp.Value.Status != "Closed"))
					{
						users.Add(strUser);
					}
				}
			}
			users.Sort(StringComparer.OrdinalIgnoreCase);
			foreach (string strUser in users)
			{
				// Every user node uses image 26 both plain and selected.
				treeViewOnTimeUsers.Nodes.Add(new TreeNode(strUser, 26, 26));
			}
			treeViewOnTimeUsers.EndUpdate();
		}

		private void tsbOnTimeUsersAdd_Click(object sender, EventArgs e)
		{
			DoOnTimeCommand(AxosoftToolbarTags.Add, treeViewOnTimeUsers);
		}

		private void tsbOnTimeUsersEdit_Click(object sender, EventArgs e)
		{
			DoOnTimeCommand(AxosoftToolbarTags.Edit, treeViewOnTimeUsers);
		}

		private void tsbOnTimeUsersRefresh_Click(object sender, EventArgs e)
		{
			// Reloads the component and the project tree, then rebuilds the user list from the
			// reloaded defects.
			RefreshOnTime();
			FillOnTimeUsers();
		}

		private void tsDropBtnOnTimeUsersFilter_DropDownOpening(object sender, EventArgs e)
		{
			// Defects carry their assignee only, so the assignee is the one filter there is.
			tsmiOnTimeUsersFilterAssignedTo.Checked = true;
			tsmiOnTimeUsersFilterCreatedBy.Enabled = false;
			tsmiOnTimeUsersFilterReportedBy.Enabled = false;
			tsmiOnTimeUsersFilterLastUpdatedBy.Enabled = false;
		}

		private void tsmiOnTimeUsersFilterCreatedBy_Click(object sender, EventArgs e)
		{
			SetUserFilter(tsmiOnTimeUsersFilterCreatedBy);
		}

		private void tsmiOnTimeUsersFilterReportedBy_Click(object sender, EventArgs e)
		{
			SetUserFilter(tsmiOnTimeUsersFilterReportedBy);
		}

		private void tsmiOnTimeUsersFilterAssignedTo_Click(object sender, EventArgs e)
		{
			SetUserFilter(tsmiOnTimeUsersFilterAssignedTo);
		}

		private void tsmiOnTimeUsersFilterLastUpdatedBy_Click(object sender, EventArgs e)
		{
			SetUserFilter(tsmiOnTimeUsersFilterLastUpdatedBy);
		}

		private void SetUserFilter(ToolStripMenuItem item)
		{
			foreach (ToolStripMenuItem mi in new ToolStripMenuItem[] { tsmiOnTimeUsersFilterCreatedBy, tsmiOnTimeUsersFilterReportedBy, tsmiOnTimeUsersFilterAssignedTo, tsmiOnTimeUsersFilterLastUpdatedBy })
			{
				// Checks the chosen item and clears the others, so exactly one filter item is
				// checked, and then lists the defects again.
				mi.Checked = (mi == item);
			}
			FillOnTimeDefects();
		}

		private void tsbOnTimeUsersShowInactive_Click(object sender, EventArgs e)
		{
			// Toggles the option and its button's check together, then rebuilds the user list, the
			// only list this option affects.
			_bOnTimeShowInactive = !_bOnTimeShowInactive;
			tsbOnTimeUsersShowInactive.Checked = _bOnTimeShowInactive;
			FillOnTimeUsers();
		}

		private void btnOnTimeUserSearch_Click(object sender, EventArgs e)
		{
			SearchTree(treeViewOnTimeUsers, txtOnTimeUserSearch.Text.Trim());
		}

		private void txtOnTimeUserSearch_KeyDown(object sender, KeyEventArgs e)
		{
			SearchOnEnter(treeViewOnTimeUsers, txtOnTimeUserSearch, e);
		}

		private void toolBarOnTime_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// The OnTime panel's commit and comment buttons run the same commands as the change
			// set tool bar.
			if (e.Button == tbBtnOnTimeCommit)
				CommitSelectedItems();
			else if (e.Button == tbBtnOnTimeComment)
				EditComment();
		}

		#endregion
	}
}
