namespace VaultClientPresentationLib
{
	partial class ChangeSetViewWithWorkItems
	{
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.Windows.Forms.ToolStripSeparator tsBtnVaultProWorkItemSep1;
			System.Windows.Forms.ToolStripSeparator tsBtnVaultProWorkItemSep2;
			System.Windows.Forms.ToolStripSeparator tsBtnVaultProWorkItemSep3;
			System.Windows.Forms.ToolStripSeparator tsBtnVaultProWorkItemSep4;
			System.Windows.Forms.ToolStripSeparator tsBtnVaultProWorkItemSep5;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeSetViewWithWorkItems));
			this.imageListChangeItems = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuChangeSet = new System.Windows.Forms.ContextMenu();
			this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
			this.imageListContext = new System.Windows.Forms.ImageList(this.components);
			this.imageListOnTimeSmall = new System.Windows.Forms.ImageList(this.components);
			this.imageListOnTime = new System.Windows.Forms.ImageList(this.components);
			this.toolBarContext = new System.Windows.Forms.ToolBar();
			this.tbBtnViewChangeSet = new System.Windows.Forms.ToolBarButton();
			this.tbBtnViewVaultProWorkItems = new System.Windows.Forms.ToolBarButton();
			this.tbBtnViewOnTime = new System.Windows.Forms.ToolBarButton();
			this.panelChangeSet = new System.Windows.Forms.Panel();
			this.listviewChangeSetItems = new VaultClientUILib.SortedListViewEx();
			this.panelTop = new System.Windows.Forms.Panel();
			this.panelToolBar = new System.Windows.Forms.Panel();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonCommit = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonComment = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSelectAll = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonInverse = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUndo = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDiff = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonShowMerge = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonRescan = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonShelve = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUnshelve = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonShowTree = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonShowList = new System.Windows.Forms.ToolBarButton();
			this.panelStatusLabel = new System.Windows.Forms.Panel();
			this.labelStatus = new System.Windows.Forms.Label();
			this.panelOnTime = new System.Windows.Forms.Panel();
			this.panelOnTimeDefectList = new System.Windows.Forms.Panel();
			this.listViewOnTimeDefects = new VaultClientUILib.SortedListView();
			this.chOnTimeDefectID = new System.Windows.Forms.ColumnHeader();
			this.chOnTimeName = new System.Windows.Forms.ColumnHeader();
			this.chOnTimeAssignedTo = new System.Windows.Forms.ColumnHeader();
			this.chOnTimePriority = new System.Windows.Forms.ColumnHeader();
			this.chOnTimeWorkflowStep = new System.Windows.Forms.ColumnHeader();
			this.chOnTimeDateFound = new System.Windows.Forms.ColumnHeader();
			this.ctxMenuStripOnTimeDefects = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxMenuItemOnTimeDefectNew = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeDefectView = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeDefectEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeDefectDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeDefect_Sep1 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuItemOnTimeDefectCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeDefect_Sep2 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuItemOnTimeDefectRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.toolBarOnTimeDefectsView = new System.Windows.Forms.ToolBar();
			this.tbBtnOnTimeDefectAdd = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeDefectView = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeDefectEdit = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeDefectDelete = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeDefectSep1 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeDefectWorkflow = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeDefectSep2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOnTimeDefectRefresh = new System.Windows.Forms.ToolBarButton();
			this.splitterOnTimeView = new System.Windows.Forms.Splitter();
			this.tabCtrlOnTimeView = new System.Windows.Forms.TabControl();
			this.tabPageProjectView = new System.Windows.Forms.TabPage();
			this.panelOnTimeProjectTree = new System.Windows.Forms.Panel();
			this.treeViewOnTimeProjects = new System.Windows.Forms.TreeView();
			this.ctxMenuStripOnTimeProjects = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxMenuItemOnTimeProjectsAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeProjectsEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeProjectsDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeProjects_Sep1 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuItemOnTimeProjectsRename = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeProjects_Sep2 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuItemOnTimeProjectsRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.toolBarOnTimeProjectView = new System.Windows.Forms.ToolBar();
			this.tbBtnOnTimeProjectAdd = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectQuickAdd = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectEdit = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectDelete = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectSep_1 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectRefresh = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectSep_2 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectExpand = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectCollapse = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectSep_3 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeProjectRecurse = new System.Windows.Forms.ToolBarButton();
			this.groupBoxOnTime1 = new System.Windows.Forms.GroupBox();
			this.btnOnTimeProjectSearch = new System.Windows.Forms.Button();
			this.txtOnTimeProjectSearch = new System.Windows.Forms.TextBox();
			this.lblOnTime1 = new System.Windows.Forms.Label();
			this.tabPageReleaseView = new System.Windows.Forms.TabPage();
			this.panelOnTimeReleasesTree = new System.Windows.Forms.Panel();
			this.treeViewOnTimeReleases = new System.Windows.Forms.TreeView();
			this.ctxMenuStripOnTimeReleases = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxMenuItemOnTimeReleasesNew = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeReleasesEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemOnTimeReleasesSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuItemOnTimeReleasesRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.toolBarOnTimeReleaseView = new System.Windows.Forms.ToolBar();
			this.tbBtnOnTimeReleaseAdd = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseEdit = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseDelete = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseRefresh = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseSep_1 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseExpand = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseCollapse = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseSep_2 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeReleaseRecurse = new System.Windows.Forms.ToolBarButton();
			this.groupBoxOnTime2 = new System.Windows.Forms.GroupBox();
			this.btnOnTimeReleaseSearch = new System.Windows.Forms.Button();
			this.txtOnTimeReleaseSearch = new System.Windows.Forms.TextBox();
			this.lblOnTime2 = new System.Windows.Forms.Label();
			this.tabPageCustomerView = new System.Windows.Forms.TabPage();
			this.panelOnTimeCustomersTree = new System.Windows.Forms.Panel();
			this.treeViewOnTimeCustomers = new System.Windows.Forms.TreeView();
			this.toolBarOnTimeCustomerView = new System.Windows.Forms.ToolBar();
			this.tbBtnOnTimeCustomerAddCustomer = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerAddContact = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerEdit = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerDelete = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerSep1 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerRefresh = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerSep_2 = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerExpand = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeCustomerCollapse = new System.Windows.Forms.ToolBarButton();
			this.groupBoxOnTime3 = new System.Windows.Forms.GroupBox();
			this.btnOnTimeCustomerSearch = new System.Windows.Forms.Button();
			this.txtOnTimeCustomerSearch = new System.Windows.Forms.TextBox();
			this.lblOnTime3 = new System.Windows.Forms.Label();
			this.tabPageUserView = new System.Windows.Forms.TabPage();
			this.panelOnTimeUsersTree = new System.Windows.Forms.Panel();
			this.treeViewOnTimeUsers = new System.Windows.Forms.TreeView();
			this.toolStripOnTimeUsersView = new System.Windows.Forms.ToolStrip();
			this.tsbOnTimeUsersAdd = new System.Windows.Forms.ToolStripButton();
			this.tsbOnTimeUsersEdit = new System.Windows.Forms.ToolStripButton();
			this.tsbOnTimeUsersSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbOnTimeUsersRefresh = new System.Windows.Forms.ToolStripButton();
			this.tsbOnTimeUsersSep2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsDropBtnOnTimeUsersFilter = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsmiOnTimeUsersFilterCreatedBy = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOnTimeUsersFilterReportedBy = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOnTimeUsersFilterAssignedTo = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOnTimeUsersFilterLastUpdatedBy = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbOnTimeUsersSep3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbOnTimeUsersShowInactive = new System.Windows.Forms.ToolStripButton();
			this.groupBoxOnTime4 = new System.Windows.Forms.GroupBox();
			this.btnOnTimeUserSearch = new System.Windows.Forms.Button();
			this.txtOnTimeUserSearch = new System.Windows.Forms.TextBox();
			this.lblOnTime4 = new System.Windows.Forms.Label();
			this.panelTopOnTime = new System.Windows.Forms.Panel();
			this.panelToolbarOnTime = new System.Windows.Forms.Panel();
			this.toolBarOnTime = new System.Windows.Forms.ToolBar();
			this.tbBtnOnTimeCommit = new System.Windows.Forms.ToolBarButton();
			this.tbBtnOnTimeComment = new System.Windows.Forms.ToolBarButton();
			this.panelStatusLabelOnTime = new System.Windows.Forms.Panel();
			this.labelStatusOnTime = new System.Windows.Forms.Label();
			this.panelVaultProWorkItems = new System.Windows.Forms.Panel();
			this.browseForFortressItems = new VaultClientPresentationLib.BrowseForFotressItems();
			this.tsVaultProWorkItems = new System.Windows.Forms.ToolStrip();
			this.tsBtnVaultProWorkItemCommit = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemComment = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemClearAll = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemAddItem = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemCreateQuery = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemRefresh = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemSave = new System.Windows.Forms.ToolStripButton();
			this.tsBtnVaultProWorkItemSaveAll = new System.Windows.Forms.ToolStripButton();
			this.tsLblVaultProWorkItemSearch = new System.Windows.Forms.ToolStripLabel();
			this.tsTxtVaultProWorkItemSearch = new System.Windows.Forms.ToolStripTextBox();
			tsBtnVaultProWorkItemSep1 = new System.Windows.Forms.ToolStripSeparator();
			tsBtnVaultProWorkItemSep2 = new System.Windows.Forms.ToolStripSeparator();
			tsBtnVaultProWorkItemSep3 = new System.Windows.Forms.ToolStripSeparator();
			tsBtnVaultProWorkItemSep4 = new System.Windows.Forms.ToolStripSeparator();
			tsBtnVaultProWorkItemSep5 = new System.Windows.Forms.ToolStripSeparator();
			this.panelChangeSet.SuspendLayout();
			this.panelTop.SuspendLayout();
			this.panelToolBar.SuspendLayout();
			this.panelStatusLabel.SuspendLayout();
			this.panelOnTime.SuspendLayout();
			this.panelOnTimeDefectList.SuspendLayout();
			this.ctxMenuStripOnTimeDefects.SuspendLayout();
			this.tabCtrlOnTimeView.SuspendLayout();
			this.tabPageProjectView.SuspendLayout();
			this.panelOnTimeProjectTree.SuspendLayout();
			this.ctxMenuStripOnTimeProjects.SuspendLayout();
			this.groupBoxOnTime1.SuspendLayout();
			this.tabPageReleaseView.SuspendLayout();
			this.panelOnTimeReleasesTree.SuspendLayout();
			this.ctxMenuStripOnTimeReleases.SuspendLayout();
			this.groupBoxOnTime2.SuspendLayout();
			this.tabPageCustomerView.SuspendLayout();
			this.panelOnTimeCustomersTree.SuspendLayout();
			this.groupBoxOnTime3.SuspendLayout();
			this.tabPageUserView.SuspendLayout();
			this.panelOnTimeUsersTree.SuspendLayout();
			this.toolStripOnTimeUsersView.SuspendLayout();
			this.groupBoxOnTime4.SuspendLayout();
			this.panelTopOnTime.SuspendLayout();
			this.panelToolbarOnTime.SuspendLayout();
			this.panelStatusLabelOnTime.SuspendLayout();
			this.panelVaultProWorkItems.SuspendLayout();
			this.tsVaultProWorkItems.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsBtnVaultProWorkItemSep1
			// 
			tsBtnVaultProWorkItemSep1.Name = "tsVaultProWorkItemSep1";
			tsBtnVaultProWorkItemSep1.Size = new System.Drawing.Size(6, 25);
			// 
			// tsBtnVaultProWorkItemSep2
			// 
			tsBtnVaultProWorkItemSep2.Name = "tsVaultProWorkItemSep2";
			tsBtnVaultProWorkItemSep2.Size = new System.Drawing.Size(6, 25);
			// 
			// tsBtnVaultProWorkItemSep3
			// 
			tsBtnVaultProWorkItemSep3.Name = "tsVaultProWorkItemSep3";
			tsBtnVaultProWorkItemSep3.Size = new System.Drawing.Size(6, 25);
			// 
			// tsBtnVaultProWorkItemSep4
			// 
			tsBtnVaultProWorkItemSep4.Name = "tsVaultProWorkItemSep4";
			tsBtnVaultProWorkItemSep4.Size = new System.Drawing.Size(6, 25);
			// 
			// tsBtnVaultProWorkItemSep5
			// 
			tsBtnVaultProWorkItemSep5.Name = "tsVaultProWorkItemSep5";
			tsBtnVaultProWorkItemSep5.Size = new System.Drawing.Size(6, 25);
			// 
			// imageListChangeItems
			// 
			this.imageListChangeItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListChangeItems.ImageStream")));
			this.imageListChangeItems.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListChangeItems.Images.SetKeyName(0, "");
			this.imageListChangeItems.Images.SetKeyName(1, "");
			this.imageListChangeItems.Images.SetKeyName(2, "");
			this.imageListChangeItems.Images.SetKeyName(3, "");
			this.imageListChangeItems.Images.SetKeyName(4, "");
			this.imageListChangeItems.Images.SetKeyName(5, "");
			this.imageListChangeItems.Images.SetKeyName(6, "");
			// 
			// contextMenuChangeSet
			// 
			this.contextMenuChangeSet.Popup += new System.EventHandler(this.contextMenuChangeSet_Popup);
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListToolbar.Images.SetKeyName(0, "");
			this.imageListToolbar.Images.SetKeyName(1, "");
			this.imageListToolbar.Images.SetKeyName(2, "");
			this.imageListToolbar.Images.SetKeyName(3, "");
			this.imageListToolbar.Images.SetKeyName(4, "");
			this.imageListToolbar.Images.SetKeyName(5, "");
			this.imageListToolbar.Images.SetKeyName(6, "");
			this.imageListToolbar.Images.SetKeyName(7, "");
			this.imageListToolbar.Images.SetKeyName(8, "");
			this.imageListToolbar.Images.SetKeyName(9, "");
			this.imageListToolbar.Images.SetKeyName(10, "");
			this.imageListToolbar.Images.SetKeyName(11, "");
			// 
			// imageListContext
			// 
			this.imageListContext.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListContext.ImageStream")));
			this.imageListContext.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListContext.Images.SetKeyName(0, "Context_VaultChangeSet.png");
			this.imageListContext.Images.SetKeyName(1, "Context_VaultProWorkItems.png");
			this.imageListContext.Images.SetKeyName(2, "Context_OnTimeChangeSet.png");
			// 
			// imageListOnTimeSmall
			// 
			this.imageListOnTimeSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListOnTimeSmall.ImageStream")));
			this.imageListOnTimeSmall.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListOnTimeSmall.Images.SetKeyName(0, "Blank.png");
			this.imageListOnTimeSmall.Images.SetKeyName(1, "Project-Unselected.png");
			this.imageListOnTimeSmall.Images.SetKeyName(2, "Project-Selected.png");
			this.imageListOnTimeSmall.Images.SetKeyName(3, "Binocular.png");
			this.imageListOnTimeSmall.Images.SetKeyName(4, "Project-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(5, "Project-QuickAdd.png");
			this.imageListOnTimeSmall.Images.SetKeyName(6, "Project-Edit.png");
			this.imageListOnTimeSmall.Images.SetKeyName(7, "Project-Delete.png");
			this.imageListOnTimeSmall.Images.SetKeyName(8, "Project-Refresh.png");
			this.imageListOnTimeSmall.Images.SetKeyName(9, "Defect-Workflow.png");
			this.imageListOnTimeSmall.Images.SetKeyName(10, "Defect-Filter.png");
			this.imageListOnTimeSmall.Images.SetKeyName(11, "Defect-Filter-Check.png");
			this.imageListOnTimeSmall.Images.SetKeyName(12, "Defect-Refresh.png");
			this.imageListOnTimeSmall.Images.SetKeyName(13, "Item-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(14, "Item-Edit.png");
			this.imageListOnTimeSmall.Images.SetKeyName(15, "Item-Delete.png");
			this.imageListOnTimeSmall.Images.SetKeyName(16, "Item-Refresh.png");
			this.imageListOnTimeSmall.Images.SetKeyName(17, "Item-Expand-All.png");
			this.imageListOnTimeSmall.Images.SetKeyName(18, "Item-Collapse-All.png");
			this.imageListOnTimeSmall.Images.SetKeyName(19, "Release-Refresh.png");
			this.imageListOnTimeSmall.Images.SetKeyName(20, "Release-Product.png");
			this.imageListOnTimeSmall.Images.SetKeyName(21, "Release-Version.png");
			this.imageListOnTimeSmall.Images.SetKeyName(22, "Release-Milestone.png");
			this.imageListOnTimeSmall.Images.SetKeyName(23, "Customer-Company.png");
			this.imageListOnTimeSmall.Images.SetKeyName(24, "Customer-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(25, "Customer-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(26, "OnTimeUser.png");
			this.imageListOnTimeSmall.Images.SetKeyName(27, "User-Edit.png");
			this.imageListOnTimeSmall.Images.SetKeyName(28, "Defect-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(29, "Defect-View.png");
			this.imageListOnTimeSmall.Images.SetKeyName(30, "Defect-Edit.png");
			this.imageListOnTimeSmall.Images.SetKeyName(31, "Defect-Delete.png");
			this.imageListOnTimeSmall.Images.SetKeyName(32, "Feature-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(33, "Feature-View.png");
			this.imageListOnTimeSmall.Images.SetKeyName(34, "Feature-Edit.png");
			this.imageListOnTimeSmall.Images.SetKeyName(35, "Feature-Delete.png");
			this.imageListOnTimeSmall.Images.SetKeyName(36, "Incident-Add.png");
			this.imageListOnTimeSmall.Images.SetKeyName(37, "Incident-View.png");
			this.imageListOnTimeSmall.Images.SetKeyName(38, "Incident-Edit.png");
			this.imageListOnTimeSmall.Images.SetKeyName(39, "Incident-Delete.png");
			this.imageListOnTimeSmall.Images.SetKeyName(40, "Project-IncludeSubProjects.png");
			this.imageListOnTimeSmall.Images.SetKeyName(41, "Release-Product-IncludeSubItems.png");
			// 
			// imageListOnTime
			// 
			this.imageListOnTime.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListOnTime.ImageStream")));
			this.imageListOnTime.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListOnTime.Images.SetKeyName(0, "");
			this.imageListOnTime.Images.SetKeyName(1, "");
			this.imageListOnTime.Images.SetKeyName(2, "");
			// 
			// toolBarContext
			// 
			this.toolBarContext.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnViewChangeSet,
            this.tbBtnViewVaultProWorkItems,
            this.tbBtnViewOnTime});
			this.toolBarContext.ButtonSize = new System.Drawing.Size(55, 55);
			this.toolBarContext.Divider = false;
			this.toolBarContext.Dock = System.Windows.Forms.DockStyle.Left;
			this.toolBarContext.DropDownArrows = true;
			this.toolBarContext.ImageList = this.imageListContext;
			this.toolBarContext.Location = new System.Drawing.Point(0, 0);
			this.toolBarContext.Margin = new System.Windows.Forms.Padding(1);
			this.toolBarContext.Name = "toolBarContext";
			this.toolBarContext.ShowToolTips = true;
			this.toolBarContext.Size = new System.Drawing.Size(55, 456);
			this.toolBarContext.TabIndex = 5;
			this.toolBarContext.Visible = false;
			this.toolBarContext.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarContext_ButtonClick);
			// 
			// tbBtnViewChangeSet
			// 
			this.tbBtnViewChangeSet.ImageIndex = 0;
			this.tbBtnViewChangeSet.Name = "tbBtnViewChangeSet";
			this.tbBtnViewChangeSet.Pushed = true;
			this.tbBtnViewChangeSet.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBtnViewChangeSet.ToolTipText = "View Change Set (Ctrl+H)";
			// 
			// tbBtnViewVaultProWorkItems
			// 
			this.tbBtnViewVaultProWorkItems.ImageIndex = 1;
			this.tbBtnViewVaultProWorkItems.Name = "tbBtnViewVaultProWorkItems";
			this.tbBtnViewVaultProWorkItems.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBtnViewVaultProWorkItems.ToolTipText = "View Vault Pro Work Items (Ctrl+W)";
			// 
			// tbBtnViewOnTime
			// 
			this.tbBtnViewOnTime.ImageIndex = 2;
			this.tbBtnViewOnTime.Name = "tbBtnViewOnTime";
			this.tbBtnViewOnTime.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBtnViewOnTime.ToolTipText = "View OnTime Items (Ctrl+1)";
			// 
			// panelChangeSet
			// 
			this.panelChangeSet.Controls.Add(this.listviewChangeSetItems);
			this.panelChangeSet.Controls.Add(this.panelTop);
			this.panelChangeSet.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelChangeSet.Location = new System.Drawing.Point(55, 0);
			this.panelChangeSet.Name = "panelChangeSet";
			this.panelChangeSet.Padding = new System.Windows.Forms.Padding(1, 1, 0, 0);
			this.panelChangeSet.Size = new System.Drawing.Size(721, 456);
			this.panelChangeSet.TabIndex = 6;
			// 
			// listviewChangeSetItems
			// 
			this.listviewChangeSetItems.AllowColumnReorder = true;
			this.listviewChangeSetItems.ContextMenu = this.contextMenuChangeSet;
			this.listviewChangeSetItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listviewChangeSetItems.DrawArrows = true;
			this.listviewChangeSetItems.EnableMultiSort = true;
			this.listviewChangeSetItems.FullRowSelect = true;
			this.listviewChangeSetItems.HideSelection = false;
			this.listviewChangeSetItems.Location = new System.Drawing.Point(1, 25);
			this.listviewChangeSetItems.MultiSelect = true;
			this.listviewChangeSetItems.Name = "listviewChangeSetItems";
			this.listviewChangeSetItems.Size = new System.Drawing.Size(720, 431);
			this.listviewChangeSetItems.SmallImageList = this.imageListChangeItems;
			this.listviewChangeSetItems.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listviewChangeSetItems.TabIndex = 7;
			this.listviewChangeSetItems.UseCompatibleStateImageBehavior = false;
			this.listviewChangeSetItems.View = System.Windows.Forms.View.Details;
			this.listviewChangeSetItems.ItemActivate += new System.EventHandler(this.listviewChangeSetItems_ItemActivate);
			this.listviewChangeSetItems.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listviewChangeSetItems_ItemSelectionChanged);
			this.listviewChangeSetItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listviewChangeSetItems_KeyDown);
			this.listviewChangeSetItems.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listviewChangeSetItems_KeyUp);
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.panelToolBar);
			this.panelTop.Controls.Add(this.panelStatusLabel);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(1, 1);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(720, 24);
			this.panelTop.TabIndex = 6;
			// 
			// panelToolBar
			// 
			this.panelToolBar.Controls.Add(this.toolBar);
			this.panelToolBar.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelToolBar.Location = new System.Drawing.Point(0, 0);
			this.panelToolBar.Name = "panelToolBar";
			this.panelToolBar.Size = new System.Drawing.Size(537, 24);
			this.panelToolBar.TabIndex = 7;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonCommit,
            this.toolBarButtonComment,
            this.toolBarButton1,
            this.toolBarButtonSelectAll,
            this.toolBarButtonInverse,
            this.toolBarButton3,
            this.toolBarButtonUndo,
            this.toolBarButtonDiff,
            this.toolBarButtonShowMerge,
            this.toolBarButtonRescan,
            this.toolBarButton4,
            this.toolBarButtonShelve,
            this.toolBarButtonUnshelve,
            this.toolBarButton2,
            this.toolBarButtonShowTree,
            this.toolBarButtonShowList});
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageListToolbar;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(537, 26);
			this.toolBar.TabIndex = 7;
			this.toolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButtonCommit
			// 
			this.toolBarButtonCommit.ImageIndex = 0;
			this.toolBarButtonCommit.Name = "toolBarButtonCommit";
			this.toolBarButtonCommit.Text = "Commit";
			this.toolBarButtonCommit.ToolTipText = "Commit selected change set items (Ctrl+I)";
			// 
			// toolBarButtonComment
			// 
			this.toolBarButtonComment.ImageIndex = 1;
			this.toolBarButtonComment.Name = "toolBarButtonComment";
			this.toolBarButtonComment.Text = "Comment";
			this.toolBarButtonComment.ToolTipText = "Edit change set comment";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Name = "toolBarButton1";
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonSelectAll
			// 
			this.toolBarButtonSelectAll.ImageIndex = 10;
			this.toolBarButtonSelectAll.Name = "toolBarButtonSelectAll";
			this.toolBarButtonSelectAll.ToolTipText = "Select All (Ctrl+A)";
			// 
			// toolBarButtonInverse
			// 
			this.toolBarButtonInverse.ImageIndex = 11;
			this.toolBarButtonInverse.Name = "toolBarButtonInverse";
			this.toolBarButtonInverse.ToolTipText = "Invert selection";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Name = "toolBarButton3";
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonUndo
			// 
			this.toolBarButtonUndo.ImageIndex = 2;
			this.toolBarButtonUndo.Name = "toolBarButtonUndo";
			this.toolBarButtonUndo.ToolTipText = "Undo selected operation";
			// 
			// toolBarButtonDiff
			// 
			this.toolBarButtonDiff.ImageIndex = 3;
			this.toolBarButtonDiff.Name = "toolBarButtonDiff";
			this.toolBarButtonDiff.ToolTipText = "Show Differences (Ctrl+F)";
			// 
			// toolBarButtonShowMerge
			// 
			this.toolBarButtonShowMerge.ImageIndex = 4;
			this.toolBarButtonShowMerge.Name = "toolBarButtonShowMerge";
			this.toolBarButtonShowMerge.ToolTipText = "Show Merge";
			// 
			// toolBarButtonRescan
			// 
			this.toolBarButtonRescan.Enabled = false;
			this.toolBarButtonRescan.ImageIndex = 5;
			this.toolBarButtonRescan.Name = "toolBarButtonRescan";
			this.toolBarButtonRescan.ToolTipText = "Rescan working folders";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Name = "toolBarButton4";
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonShelve
			// 
			this.toolBarButtonShelve.ImageIndex = 6;
			this.toolBarButtonShelve.Name = "toolBarButtonShelve";
			this.toolBarButtonShelve.Text = "Shelve All";
			this.toolBarButtonShelve.ToolTipText = "Shelve entire change set";
			// 
			// toolBarButtonUnshelve
			// 
			this.toolBarButtonUnshelve.ImageIndex = 7;
			this.toolBarButtonUnshelve.Name = "toolBarButtonUnshelve";
			this.toolBarButtonUnshelve.Text = "Unshelve";
			this.toolBarButtonUnshelve.ToolTipText = "Unshelve";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Name = "toolBarButton2";
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton2.Visible = false;
			// 
			// toolBarButtonShowTree
			// 
			this.toolBarButtonShowTree.ImageIndex = 8;
			this.toolBarButtonShowTree.Name = "toolBarButtonShowTree";
			this.toolBarButtonShowTree.ToolTipText = "Display Tree View";
			this.toolBarButtonShowTree.Visible = false;
			// 
			// toolBarButtonShowList
			// 
			this.toolBarButtonShowList.ImageIndex = 9;
			this.toolBarButtonShowList.Name = "toolBarButtonShowList";
			this.toolBarButtonShowList.ToolTipText = "Display List View";
			this.toolBarButtonShowList.Visible = false;
			// 
			// panelStatusLabel
			// 
			this.panelStatusLabel.Controls.Add(this.labelStatus);
			this.panelStatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelStatusLabel.Location = new System.Drawing.Point(0, 0);
			this.panelStatusLabel.Name = "panelStatusLabel";
			this.panelStatusLabel.Padding = new System.Windows.Forms.Padding(4);
			this.panelStatusLabel.Size = new System.Drawing.Size(720, 24);
			this.panelStatusLabel.TabIndex = 6;
			// 
			// labelStatus
			// 
			this.labelStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelStatus.Location = new System.Drawing.Point(4, 4);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(712, 16);
			this.labelStatus.TabIndex = 2;
			this.labelStatus.Text = "Status";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panelOnTime
			// 
			this.panelOnTime.Controls.Add(this.panelOnTimeDefectList);
			this.panelOnTime.Controls.Add(this.splitterOnTimeView);
			this.panelOnTime.Controls.Add(this.tabCtrlOnTimeView);
			this.panelOnTime.Controls.Add(this.panelTopOnTime);
			this.panelOnTime.Location = new System.Drawing.Point(75, 16);
			this.panelOnTime.Name = "panelOnTime";
			this.panelOnTime.Padding = new System.Windows.Forms.Padding(1, 1, 0, 0);
			this.panelOnTime.Size = new System.Drawing.Size(684, 392);
			this.panelOnTime.TabIndex = 7;
			this.panelOnTime.Visible = false;
			// 
			// panelOnTimeDefectList
			// 
			this.panelOnTimeDefectList.Controls.Add(this.listViewOnTimeDefects);
			this.panelOnTimeDefectList.Controls.Add(this.toolBarOnTimeDefectsView);
			this.panelOnTimeDefectList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelOnTimeDefectList.Location = new System.Drawing.Point(276, 25);
			this.panelOnTimeDefectList.Name = "panelOnTimeDefectList";
			this.panelOnTimeDefectList.Size = new System.Drawing.Size(408, 367);
			this.panelOnTimeDefectList.TabIndex = 12;
			// 
			// listViewOnTimeDefects
			// 
			this.listViewOnTimeDefects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chOnTimeDefectID,
            this.chOnTimeName,
            this.chOnTimeAssignedTo,
            this.chOnTimePriority,
            this.chOnTimeWorkflowStep,
            this.chOnTimeDateFound});
			this.listViewOnTimeDefects.ContextMenuStrip = this.ctxMenuStripOnTimeDefects;
			this.listViewOnTimeDefects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewOnTimeDefects.DrawArrows = true;
			this.listViewOnTimeDefects.FullRowSelect = true;
			this.listViewOnTimeDefects.GridLines = true;
			this.listViewOnTimeDefects.HideSelection = false;
			this.listViewOnTimeDefects.Location = new System.Drawing.Point(0, 29);
			this.listViewOnTimeDefects.MultiSelect = true;
			this.listViewOnTimeDefects.Name = "listViewOnTimeDefects";
			this.listViewOnTimeDefects.Size = new System.Drawing.Size(408, 338);
			this.listViewOnTimeDefects.SortColumn = 0;
			this.listViewOnTimeDefects.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewOnTimeDefects.TabIndex = 11;
			this.listViewOnTimeDefects.UseCompatibleStateImageBehavior = false;
			this.listViewOnTimeDefects.View = System.Windows.Forms.View.Details;
			this.listViewOnTimeDefects.ItemActivate += new System.EventHandler(this.listViewOnTimeDefects_ItemActivate);
			this.listViewOnTimeDefects.SelectedIndexChanged += new System.EventHandler(this.listViewOnTimeDefects_SelectedIndexChanged);
			// 
			// chOnTimeDefectID
			// 
			this.chOnTimeDefectID.Text = "Defect Id";
			this.chOnTimeDefectID.Width = 64;
			// 
			// chOnTimeName
			// 
			this.chOnTimeName.Text = "Name";
			this.chOnTimeName.Width = 270;
			// 
			// chOnTimeAssignedTo
			// 
			this.chOnTimeAssignedTo.Text = "Assigned To";
			this.chOnTimeAssignedTo.Width = 86;
			// 
			// chOnTimePriority
			// 
			this.chOnTimePriority.Text = "Priority";
			this.chOnTimePriority.Width = 88;
			// 
			// chOnTimeWorkflowStep
			// 
			this.chOnTimeWorkflowStep.Text = "Workflow Step";
			this.chOnTimeWorkflowStep.Width = 87;
			// 
			// chOnTimeDateFound
			// 
			this.chOnTimeDateFound.Text = "Date Found";
			this.chOnTimeDateFound.Width = 74;
			// 
			// ctxMenuStripOnTimeDefects
			// 
			this.ctxMenuStripOnTimeDefects.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemOnTimeDefectNew,
            this.ctxMenuItemOnTimeDefectView,
            this.ctxMenuItemOnTimeDefectEdit,
            this.ctxMenuItemOnTimeDefectDelete,
            this.ctxMenuItemOnTimeDefect_Sep1,
            this.ctxMenuItemOnTimeDefectCopy,
            this.ctxMenuItemOnTimeDefect_Sep2,
            this.ctxMenuItemOnTimeDefectRefresh});
			this.ctxMenuStripOnTimeDefects.Name = "ctxMenuStripOnTimeDefects";
			this.ctxMenuStripOnTimeDefects.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ctxMenuStripOnTimeDefects_ItemClicked);
			this.ctxMenuStripOnTimeDefects.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenuStripOnTimeDefects_Opening);
			this.ctxMenuStripOnTimeDefects.Size = new System.Drawing.Size(247, 148);
			// 
			// ctxMenuItemOnTimeDefectNew
			// 
			this.ctxMenuItemOnTimeDefectNew.Image = global::VaultClientPresentationLib.Properties.Resources.Defect_Add;
			this.ctxMenuItemOnTimeDefectNew.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeDefectNew.Name = "ctxMenuItemOnTimeDefectNew";
			this.ctxMenuItemOnTimeDefectNew.Size = new System.Drawing.Size(246, 22);
			this.ctxMenuItemOnTimeDefectNew.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Add;
			this.ctxMenuItemOnTimeDefectNew.Text = "&New Defect...";
			// 
			// ctxMenuItemOnTimeDefectView
			// 
			this.ctxMenuItemOnTimeDefectView.Image = global::VaultClientPresentationLib.Properties.Resources.Defect_View;
			this.ctxMenuItemOnTimeDefectView.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeDefectView.Name = "ctxMenuItemOnTimeDefectView";
			this.ctxMenuItemOnTimeDefectView.Size = new System.Drawing.Size(246, 22);
			this.ctxMenuItemOnTimeDefectView.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.View;
			this.ctxMenuItemOnTimeDefectView.Text = "&View Defect...";
			// 
			// ctxMenuItemOnTimeDefectEdit
			// 
			this.ctxMenuItemOnTimeDefectEdit.Image = global::VaultClientPresentationLib.Properties.Resources.Defect_Edit;
			this.ctxMenuItemOnTimeDefectEdit.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeDefectEdit.Name = "ctxMenuItemOnTimeDefectEdit";
			this.ctxMenuItemOnTimeDefectEdit.Size = new System.Drawing.Size(246, 22);
			this.ctxMenuItemOnTimeDefectEdit.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Edit;
			this.ctxMenuItemOnTimeDefectEdit.Text = "&Edit Defect...";
			this.ctxMenuItemOnTimeDefectEdit.Visible = false;
			// 
			// ctxMenuItemOnTimeDefectDelete
			// 
			this.ctxMenuItemOnTimeDefectDelete.Image = global::VaultClientPresentationLib.Properties.Resources.Defect_Delete;
			this.ctxMenuItemOnTimeDefectDelete.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeDefectDelete.Name = "ctxMenuItemOnTimeDefectDelete";
			this.ctxMenuItemOnTimeDefectDelete.Size = new System.Drawing.Size(246, 22);
			this.ctxMenuItemOnTimeDefectDelete.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Delete;
			this.ctxMenuItemOnTimeDefectDelete.Text = "&Delete Defect...";
			// 
			// ctxMenuItemOnTimeDefect_Sep1
			// 
			this.ctxMenuItemOnTimeDefect_Sep1.Name = "ctxMenuItemOnTimeDefect_Sep1";
			this.ctxMenuItemOnTimeDefect_Sep1.Size = new System.Drawing.Size(243, 6);
			// 
			// ctxMenuItemOnTimeDefectCopy
			// 
			this.ctxMenuItemOnTimeDefectCopy.Name = "ctxMenuItemOnTimeDefectCopy";
			this.ctxMenuItemOnTimeDefectCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.ctxMenuItemOnTimeDefectCopy.Size = new System.Drawing.Size(246, 22);
			this.ctxMenuItemOnTimeDefectCopy.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.ClipboardCopy;
			this.ctxMenuItemOnTimeDefectCopy.Text = "Copy item(s) to Clipboard";
			// 
			// ctxMenuItemOnTimeDefect_Sep2
			// 
			this.ctxMenuItemOnTimeDefect_Sep2.Name = "ctxMenuItemOnTimeDefect_Sep2";
			this.ctxMenuItemOnTimeDefect_Sep2.Size = new System.Drawing.Size(243, 6);
			// 
			// ctxMenuItemOnTimeDefectRefresh
			// 
			this.ctxMenuItemOnTimeDefectRefresh.Image = global::VaultClientPresentationLib.Properties.Resources.Defect_Refresh;
			this.ctxMenuItemOnTimeDefectRefresh.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeDefectRefresh.Name = "ctxMenuItemOnTimeDefectRefresh";
			this.ctxMenuItemOnTimeDefectRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.ctxMenuItemOnTimeDefectRefresh.Size = new System.Drawing.Size(246, 22);
			this.ctxMenuItemOnTimeDefectRefresh.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Refresh;
			this.ctxMenuItemOnTimeDefectRefresh.Text = "Refresh Defects";
			// 
			// toolBarOnTimeDefectsView
			// 
			this.toolBarOnTimeDefectsView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.toolBarOnTimeDefectsView.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnOnTimeDefectAdd,
            this.tbBtnOnTimeDefectView,
            this.tbBtnOnTimeDefectEdit,
            this.tbBtnOnTimeDefectDelete,
            this.tbBtnOnTimeDefectSep1,
            this.tbBtnOnTimeDefectWorkflow,
            this.tbBtnOnTimeDefectSep2,
            this.toolBarButtonOnTimeDefectRefresh});
			this.toolBarOnTimeDefectsView.ButtonSize = new System.Drawing.Size(17, 16);
			this.toolBarOnTimeDefectsView.DropDownArrows = true;
			this.toolBarOnTimeDefectsView.ImageList = this.imageListOnTimeSmall;
			this.toolBarOnTimeDefectsView.Location = new System.Drawing.Point(0, 0);
			this.toolBarOnTimeDefectsView.Name = "toolBarOnTimeDefectsView";
			this.toolBarOnTimeDefectsView.ShowToolTips = true;
			this.toolBarOnTimeDefectsView.Size = new System.Drawing.Size(408, 29);
			this.toolBarOnTimeDefectsView.TabIndex = 10;
			this.toolBarOnTimeDefectsView.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarOnTimeDefectsView_ButtonClick);
			// 
			// tbBtnOnTimeDefectAdd
			// 
			this.tbBtnOnTimeDefectAdd.ImageIndex = 28;
			this.tbBtnOnTimeDefectAdd.Name = "tbBtnOnTimeDefectAdd";
			this.tbBtnOnTimeDefectAdd.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Add;
			this.tbBtnOnTimeDefectAdd.ToolTipText = "Add a new defect";
			// 
			// tbBtnOnTimeDefectView
			// 
			this.tbBtnOnTimeDefectView.ImageIndex = 29;
			this.tbBtnOnTimeDefectView.Name = "tbBtnOnTimeDefectView";
			this.tbBtnOnTimeDefectView.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.View;
			this.tbBtnOnTimeDefectView.ToolTipText = "View the selected defect";
			// 
			// tbBtnOnTimeDefectEdit
			// 
			this.tbBtnOnTimeDefectEdit.Enabled = false;
			this.tbBtnOnTimeDefectEdit.ImageIndex = 30;
			this.tbBtnOnTimeDefectEdit.Name = "tbBtnOnTimeDefectEdit";
			this.tbBtnOnTimeDefectEdit.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Edit;
			this.tbBtnOnTimeDefectEdit.ToolTipText = "Edit the selected defect";
			this.tbBtnOnTimeDefectEdit.Visible = false;
			// 
			// tbBtnOnTimeDefectDelete
			// 
			this.tbBtnOnTimeDefectDelete.Enabled = false;
			this.tbBtnOnTimeDefectDelete.ImageIndex = 31;
			this.tbBtnOnTimeDefectDelete.Name = "tbBtnOnTimeDefectDelete";
			this.tbBtnOnTimeDefectDelete.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Delete;
			this.tbBtnOnTimeDefectDelete.ToolTipText = "Delete the selected defect(s)";
			// 
			// tbBtnOnTimeDefectSep1
			// 
			this.tbBtnOnTimeDefectSep1.Name = "tbBtnOnTimeDefectSep1";
			this.tbBtnOnTimeDefectSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeDefectWorkflow
			// 
			this.tbBtnOnTimeDefectWorkflow.ImageIndex = 9;
			this.tbBtnOnTimeDefectWorkflow.Name = "tbBtnOnTimeDefectWorkflow";
			this.tbBtnOnTimeDefectWorkflow.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbBtnOnTimeDefectWorkflow.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.WorkflowStep;
			this.tbBtnOnTimeDefectWorkflow.ToolTipText = "Put the selected item in workflow step";
			this.tbBtnOnTimeDefectWorkflow.Visible = false;
			// 
			// tbBtnOnTimeDefectSep2
			// 
			this.tbBtnOnTimeDefectSep2.Name = "tbBtnOnTimeDefectSep2";
			this.tbBtnOnTimeDefectSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.tbBtnOnTimeDefectSep2.Visible = false;
			// 
			// toolBarButtonOnTimeDefectRefresh
			// 
			this.toolBarButtonOnTimeDefectRefresh.ImageIndex = 19;
			this.toolBarButtonOnTimeDefectRefresh.Name = "toolBarButtonOnTimeDefectRefresh";
			this.toolBarButtonOnTimeDefectRefresh.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Refresh;
			this.toolBarButtonOnTimeDefectRefresh.ToolTipText = "Refresh the list of defects";
			// 
			// splitterOnTimeView
			// 
			this.splitterOnTimeView.Location = new System.Drawing.Point(273, 25);
			this.splitterOnTimeView.Name = "splitterOnTimeView";
			this.splitterOnTimeView.Size = new System.Drawing.Size(3, 367);
			this.splitterOnTimeView.TabIndex = 10;
			this.splitterOnTimeView.TabStop = false;
			// 
			// tabCtrlOnTimeView
			// 
			this.tabCtrlOnTimeView.Controls.Add(this.tabPageProjectView);
			this.tabCtrlOnTimeView.Controls.Add(this.tabPageReleaseView);
			this.tabCtrlOnTimeView.Controls.Add(this.tabPageCustomerView);
			this.tabCtrlOnTimeView.Controls.Add(this.tabPageUserView);
			this.tabCtrlOnTimeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.tabCtrlOnTimeView.Location = new System.Drawing.Point(1, 25);
			this.tabCtrlOnTimeView.Name = "tabCtrlOnTimeView";
			this.tabCtrlOnTimeView.SelectedIndex = 0;
			this.tabCtrlOnTimeView.Size = new System.Drawing.Size(272, 367);
			this.tabCtrlOnTimeView.TabIndex = 9;
			this.tabCtrlOnTimeView.SelectedIndexChanged += new System.EventHandler(this.tabCtrlOnTimeView_SelectedIndexChanged);
			// 
			// tabPageProjectView
			// 
			this.tabPageProjectView.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.tabPageProjectView.Controls.Add(this.panelOnTimeProjectTree);
			this.tabPageProjectView.Controls.Add(this.groupBoxOnTime1);
			this.tabPageProjectView.Location = new System.Drawing.Point(4, 22);
			this.tabPageProjectView.Name = "tabPageProjectView";
			this.tabPageProjectView.Size = new System.Drawing.Size(264, 341);
			this.tabPageProjectView.TabIndex = 0;
			this.tabPageProjectView.Text = "Projects";
			// 
			// panelOnTimeProjectTree
			// 
			this.panelOnTimeProjectTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelOnTimeProjectTree.Controls.Add(this.treeViewOnTimeProjects);
			this.panelOnTimeProjectTree.Controls.Add(this.toolBarOnTimeProjectView);
			this.panelOnTimeProjectTree.Location = new System.Drawing.Point(4, 64);
			this.panelOnTimeProjectTree.Name = "panelOnTimeProjectTree";
			this.panelOnTimeProjectTree.Size = new System.Drawing.Size(256, 275);
			this.panelOnTimeProjectTree.TabIndex = 1;
			// 
			// treeViewOnTimeProjects
			// 
			this.treeViewOnTimeProjects.ContextMenuStrip = this.ctxMenuStripOnTimeProjects;
			this.treeViewOnTimeProjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewOnTimeProjects.HideSelection = false;
			this.treeViewOnTimeProjects.ImageIndex = 0;
			this.treeViewOnTimeProjects.ImageList = this.imageListOnTimeSmall;
			this.treeViewOnTimeProjects.LabelEdit = true;
			this.treeViewOnTimeProjects.Location = new System.Drawing.Point(0, 26);
			this.treeViewOnTimeProjects.Name = "treeViewOnTimeProjects";
			this.treeViewOnTimeProjects.SelectedImageIndex = 1;
			this.treeViewOnTimeProjects.ShowLines = false;
			this.treeViewOnTimeProjects.ShowRootLines = false;
			this.treeViewOnTimeProjects.Size = new System.Drawing.Size(256, 249);
			this.treeViewOnTimeProjects.TabIndex = 1;
			this.treeViewOnTimeProjects.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewOnTimeProjects_AfterLabelEdit);
			this.treeViewOnTimeProjects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOnTimeProjects_AfterSelect);
			this.treeViewOnTimeProjects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewOnTimeProjects_MouseDown);
			// 
			// ctxMenuStripOnTimeProjects
			// 
			this.ctxMenuStripOnTimeProjects.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemOnTimeProjectsAdd,
            this.ctxMenuItemOnTimeProjectsEdit,
            this.ctxMenuItemOnTimeProjectsDelete,
            this.ctxMenuItemOnTimeProjects_Sep1,
            this.ctxMenuItemOnTimeProjectsRename,
            this.ctxMenuItemOnTimeProjects_Sep2,
            this.ctxMenuItemOnTimeProjectsRefresh});
			this.ctxMenuStripOnTimeProjects.Name = "ctxMenuStripOnTimeProjects";
			this.ctxMenuStripOnTimeProjects.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ctxMenuStripOnTimeProjects_ItemClicked);
			this.ctxMenuStripOnTimeProjects.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenuStripOnTimeProjects_Opening);
			this.ctxMenuStripOnTimeProjects.Size = new System.Drawing.Size(233, 126);
			// 
			// ctxMenuItemOnTimeProjectsAdd
			// 
			this.ctxMenuItemOnTimeProjectsAdd.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Add;
			this.ctxMenuItemOnTimeProjectsAdd.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ctxMenuItemOnTimeProjectsAdd.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeProjectsAdd.Name = "ctxMenuItemOnTimeProjectsAdd";
			this.ctxMenuItemOnTimeProjectsAdd.Size = new System.Drawing.Size(232, 22);
			this.ctxMenuItemOnTimeProjectsAdd.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Add;
			this.ctxMenuItemOnTimeProjectsAdd.Text = "New Project...";
			// 
			// ctxMenuItemOnTimeProjectsEdit
			// 
			this.ctxMenuItemOnTimeProjectsEdit.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Edit;
			this.ctxMenuItemOnTimeProjectsEdit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ctxMenuItemOnTimeProjectsEdit.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeProjectsEdit.Name = "ctxMenuItemOnTimeProjectsEdit";
			this.ctxMenuItemOnTimeProjectsEdit.Size = new System.Drawing.Size(232, 22);
			this.ctxMenuItemOnTimeProjectsEdit.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Edit;
			this.ctxMenuItemOnTimeProjectsEdit.Text = "&Edit Project...";
			// 
			// ctxMenuItemOnTimeProjectsDelete
			// 
			this.ctxMenuItemOnTimeProjectsDelete.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Delete;
			this.ctxMenuItemOnTimeProjectsDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ctxMenuItemOnTimeProjectsDelete.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeProjectsDelete.Name = "ctxMenuItemOnTimeProjectsDelete";
			this.ctxMenuItemOnTimeProjectsDelete.Size = new System.Drawing.Size(232, 22);
			this.ctxMenuItemOnTimeProjectsDelete.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Delete;
			this.ctxMenuItemOnTimeProjectsDelete.Text = "&Delete Project...";
			this.ctxMenuItemOnTimeProjectsDelete.Visible = false;
			// 
			// ctxMenuItemOnTimeProjects_Sep1
			// 
			this.ctxMenuItemOnTimeProjects_Sep1.Name = "ctxMenuItemOnTimeProjects_Sep1";
			this.ctxMenuItemOnTimeProjects_Sep1.Size = new System.Drawing.Size(229, 6);
			// 
			// ctxMenuItemOnTimeProjectsRename
			// 
			this.ctxMenuItemOnTimeProjectsRename.Name = "ctxMenuItemOnTimeProjectsRename";
			this.ctxMenuItemOnTimeProjectsRename.ShortcutKeys = System.Windows.Forms.Keys.F2;
			this.ctxMenuItemOnTimeProjectsRename.Size = new System.Drawing.Size(232, 22);
			this.ctxMenuItemOnTimeProjectsRename.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Rename;
			this.ctxMenuItemOnTimeProjectsRename.Text = "Rename";
			this.ctxMenuItemOnTimeProjectsRename.Visible = false;
			// 
			// ctxMenuItemOnTimeProjects_Sep2
			// 
			this.ctxMenuItemOnTimeProjects_Sep2.Name = "ctxMenuItemOnTimeProjects_Sep2";
			this.ctxMenuItemOnTimeProjects_Sep2.Size = new System.Drawing.Size(229, 6);
			this.ctxMenuItemOnTimeProjects_Sep2.Visible = false;
			// 
			// ctxMenuItemOnTimeProjectsRefresh
			// 
			this.ctxMenuItemOnTimeProjectsRefresh.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Refresh;
			this.ctxMenuItemOnTimeProjectsRefresh.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ctxMenuItemOnTimeProjectsRefresh.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.ctxMenuItemOnTimeProjectsRefresh.Name = "ctxMenuItemOnTimeProjectsRefresh";
			this.ctxMenuItemOnTimeProjectsRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.ctxMenuItemOnTimeProjectsRefresh.Size = new System.Drawing.Size(232, 22);
			this.ctxMenuItemOnTimeProjectsRefresh.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Refresh;
			this.ctxMenuItemOnTimeProjectsRefresh.Text = "&Refresh the list of projects";
			// 
			// toolBarOnTimeProjectView
			// 
			this.toolBarOnTimeProjectView.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnOnTimeProjectAdd,
            this.tbBtnOnTimeProjectQuickAdd,
            this.tbBtnOnTimeProjectEdit,
            this.tbBtnOnTimeProjectDelete,
            this.tbBtnOnTimeProjectSep_1,
            this.tbBtnOnTimeProjectRefresh,
            this.tbBtnOnTimeProjectSep_2,
            this.tbBtnOnTimeProjectExpand,
            this.tbBtnOnTimeProjectCollapse,
            this.tbBtnOnTimeProjectSep_3,
            this.tbBtnOnTimeProjectRecurse});
			this.toolBarOnTimeProjectView.ButtonSize = new System.Drawing.Size(17, 16);
			this.toolBarOnTimeProjectView.Divider = false;
			this.toolBarOnTimeProjectView.DropDownArrows = true;
			this.toolBarOnTimeProjectView.ImageList = this.imageListOnTimeSmall;
			this.toolBarOnTimeProjectView.Location = new System.Drawing.Point(0, 0);
			this.toolBarOnTimeProjectView.Name = "toolBarOnTimeProjectView";
			this.toolBarOnTimeProjectView.ShowToolTips = true;
			this.toolBarOnTimeProjectView.Size = new System.Drawing.Size(256, 26);
			this.toolBarOnTimeProjectView.TabIndex = 0;
			this.toolBarOnTimeProjectView.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarOnTimeProjectView_ButtonClick);
			// 
			// tbBtnOnTimeProjectAdd
			// 
			this.tbBtnOnTimeProjectAdd.ImageIndex = 4;
			this.tbBtnOnTimeProjectAdd.Name = "tbBtnOnTimeProjectAdd";
			this.tbBtnOnTimeProjectAdd.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Add;
			this.tbBtnOnTimeProjectAdd.ToolTipText = "Add a new project";
			// 
			// tbBtnOnTimeProjectQuickAdd
			// 
			this.tbBtnOnTimeProjectQuickAdd.ImageIndex = 5;
			this.tbBtnOnTimeProjectQuickAdd.Name = "tbBtnOnTimeProjectQuickAdd";
			this.tbBtnOnTimeProjectQuickAdd.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.QuickAdd;
			this.tbBtnOnTimeProjectQuickAdd.ToolTipText = "Quick Add Project";
			// 
			// tbBtnOnTimeProjectEdit
			// 
			this.tbBtnOnTimeProjectEdit.Enabled = false;
			this.tbBtnOnTimeProjectEdit.ImageIndex = 6;
			this.tbBtnOnTimeProjectEdit.Name = "tbBtnOnTimeProjectEdit";
			this.tbBtnOnTimeProjectEdit.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Edit;
			this.tbBtnOnTimeProjectEdit.ToolTipText = "Edit the currently selected project";
			// 
			// tbBtnOnTimeProjectDelete
			// 
			this.tbBtnOnTimeProjectDelete.Enabled = false;
			this.tbBtnOnTimeProjectDelete.ImageIndex = 7;
			this.tbBtnOnTimeProjectDelete.Name = "tbBtnOnTimeProjectDelete";
			this.tbBtnOnTimeProjectDelete.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Delete;
			this.tbBtnOnTimeProjectDelete.ToolTipText = "Delete Project";
			this.tbBtnOnTimeProjectDelete.Visible = false;
			// 
			// tbBtnOnTimeProjectSep_1
			// 
			this.tbBtnOnTimeProjectSep_1.Name = "tbBtnOnTimeProjectSep_1";
			this.tbBtnOnTimeProjectSep_1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeProjectRefresh
			// 
			this.tbBtnOnTimeProjectRefresh.ImageIndex = 8;
			this.tbBtnOnTimeProjectRefresh.Name = "tbBtnOnTimeProjectRefresh";
			this.tbBtnOnTimeProjectRefresh.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.Refresh;
			this.tbBtnOnTimeProjectRefresh.ToolTipText = "Refresh the list of projects";
			// 
			// tbBtnOnTimeProjectSep_2
			// 
			this.tbBtnOnTimeProjectSep_2.Name = "tbBtnOnTimeProjectSep_2";
			this.tbBtnOnTimeProjectSep_2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeProjectExpand
			// 
			this.tbBtnOnTimeProjectExpand.ImageIndex = 17;
			this.tbBtnOnTimeProjectExpand.Name = "tbBtnOnTimeProjectExpand";
			this.tbBtnOnTimeProjectExpand.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.ExpandAll;
			this.tbBtnOnTimeProjectExpand.ToolTipText = "Expand all nodes";
			// 
			// tbBtnOnTimeProjectCollapse
			// 
			this.tbBtnOnTimeProjectCollapse.ImageIndex = 18;
			this.tbBtnOnTimeProjectCollapse.Name = "tbBtnOnTimeProjectCollapse";
			this.tbBtnOnTimeProjectCollapse.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.CollapseAll;
			this.tbBtnOnTimeProjectCollapse.ToolTipText = "Collapse all nodes";
			// 
			// tbBtnOnTimeProjectSep_3
			// 
			this.tbBtnOnTimeProjectSep_3.Name = "tbBtnOnTimeProjectSep_3";
			this.tbBtnOnTimeProjectSep_3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeProjectRecurse
			// 
			this.tbBtnOnTimeProjectRecurse.ImageIndex = 40;
			this.tbBtnOnTimeProjectRecurse.Name = "tbBtnOnTimeProjectRecurse";
			this.tbBtnOnTimeProjectRecurse.Pushed = true;
			this.tbBtnOnTimeProjectRecurse.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBtnOnTimeProjectRecurse.Tag = VaultClientPresentationLib.ChangeSetViewWithWorkItems.AxosoftToolbarTags.ToggleRecursive;
			this.tbBtnOnTimeProjectRecurse.ToolTipText = "Show subproject items";
			// 
			// groupBoxOnTime1
			// 
			this.groupBoxOnTime1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxOnTime1.Controls.Add(this.btnOnTimeProjectSearch);
			this.groupBoxOnTime1.Controls.Add(this.txtOnTimeProjectSearch);
			this.groupBoxOnTime1.Controls.Add(this.lblOnTime1);
			this.groupBoxOnTime1.Location = new System.Drawing.Point(6, 6);
			this.groupBoxOnTime1.Name = "groupBoxOnTime1";
			this.groupBoxOnTime1.Size = new System.Drawing.Size(252, 52);
			this.groupBoxOnTime1.TabIndex = 0;
			this.groupBoxOnTime1.TabStop = false;
			this.groupBoxOnTime1.Text = "Project Search";
			// 
			// btnOnTimeProjectSearch
			// 
			this.btnOnTimeProjectSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOnTimeProjectSearch.ImageIndex = 3;
			this.btnOnTimeProjectSearch.ImageList = this.imageListOnTimeSmall;
			this.btnOnTimeProjectSearch.Location = new System.Drawing.Point(224, 19);
			this.btnOnTimeProjectSearch.Name = "btnOnTimeProjectSearch";
			this.btnOnTimeProjectSearch.Size = new System.Drawing.Size(24, 22);
			this.btnOnTimeProjectSearch.TabIndex = 2;
			this.btnOnTimeProjectSearch.Click += new System.EventHandler(this.btnOnTimeProjectSearch_Click);
			// 
			// txtOnTimeProjectSearch
			// 
			this.txtOnTimeProjectSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOnTimeProjectSearch.Location = new System.Drawing.Point(56, 20);
			this.txtOnTimeProjectSearch.Name = "txtOnTimeProjectSearch";
			this.txtOnTimeProjectSearch.Size = new System.Drawing.Size(166, 20);
			this.txtOnTimeProjectSearch.TabIndex = 1;
			this.txtOnTimeProjectSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtOnTimeProjectSearch_KeyDown);
			// 
			// lblOnTime1
			// 
			this.lblOnTime1.Location = new System.Drawing.Point(8, 24);
			this.lblOnTime1.Name = "lblOnTime1";
			this.lblOnTime1.Size = new System.Drawing.Size(44, 16);
			this.lblOnTime1.TabIndex = 0;
			this.lblOnTime1.Text = "Search:";
			// 
			// tabPageReleaseView
			// 
			this.tabPageReleaseView.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.tabPageReleaseView.Controls.Add(this.panelOnTimeReleasesTree);
			this.tabPageReleaseView.Controls.Add(this.groupBoxOnTime2);
			this.tabPageReleaseView.Location = new System.Drawing.Point(4, 22);
			this.tabPageReleaseView.Name = "tabPageReleaseView";
			this.tabPageReleaseView.Size = new System.Drawing.Size(264, 341);
			this.tabPageReleaseView.TabIndex = 1;
			this.tabPageReleaseView.Text = "Releases";
			this.tabPageReleaseView.Visible = false;
			// 
			// panelOnTimeReleasesTree
			// 
			this.panelOnTimeReleasesTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelOnTimeReleasesTree.Controls.Add(this.treeViewOnTimeReleases);
			this.panelOnTimeReleasesTree.Controls.Add(this.toolBarOnTimeReleaseView);
			this.panelOnTimeReleasesTree.Location = new System.Drawing.Point(4, 64);
			this.panelOnTimeReleasesTree.Name = "panelOnTimeReleasesTree";
			this.panelOnTimeReleasesTree.Size = new System.Drawing.Size(256, 275);
			this.panelOnTimeReleasesTree.TabIndex = 2;
			// 
			// treeViewOnTimeReleases
			// 
			this.treeViewOnTimeReleases.ContextMenuStrip = this.ctxMenuStripOnTimeReleases;
			this.treeViewOnTimeReleases.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewOnTimeReleases.HideSelection = false;
			this.treeViewOnTimeReleases.ImageIndex = 0;
			this.treeViewOnTimeReleases.ImageList = this.imageListOnTimeSmall;
			this.treeViewOnTimeReleases.LabelEdit = true;
			this.treeViewOnTimeReleases.Location = new System.Drawing.Point(0, 26);
			this.treeViewOnTimeReleases.Name = "treeViewOnTimeReleases";
			this.treeViewOnTimeReleases.SelectedImageIndex = 1;
			this.treeViewOnTimeReleases.ShowLines = false;
			this.treeViewOnTimeReleases.ShowRootLines = false;
			this.treeViewOnTimeReleases.Size = new System.Drawing.Size(256, 249);
			this.treeViewOnTimeReleases.TabIndex = 1;
			this.treeViewOnTimeReleases.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewOnTimeReleases_AfterLabelEdit);
			this.treeViewOnTimeReleases.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOnTimeReleases_AfterSelect);
			this.treeViewOnTimeReleases.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewOnTimeReleases_MouseDown);
			// 
			// ctxMenuStripOnTimeReleases
			// 
			this.ctxMenuStripOnTimeReleases.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemOnTimeReleasesNew,
            this.ctxMenuItemOnTimeReleasesEdit,
            this.ctxMenuItemOnTimeReleasesSep1,
            this.ctxMenuItemOnTimeReleasesRefresh});
			this.ctxMenuStripOnTimeReleases.Name = "ctxMenuStripOnTimeReleases";
			this.ctxMenuStripOnTimeReleases.Size = new System.Drawing.Size(215, 76);
			this.ctxMenuStripOnTimeReleases.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenuStripOnTimeReleases_Opening);
			// 
			// ctxMenuItemOnTimeReleasesNew
			// 
			this.ctxMenuItemOnTimeReleasesNew.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Add;
			this.ctxMenuItemOnTimeReleasesNew.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ctxMenuItemOnTimeReleasesNew.Name = "ctxMenuItemOnTimeReleasesNew";
			this.ctxMenuItemOnTimeReleasesNew.Size = new System.Drawing.Size(214, 22);
			this.ctxMenuItemOnTimeReleasesNew.Text = "&New Release...";
			this.ctxMenuItemOnTimeReleasesNew.Click += new System.EventHandler(this.ctxMenuItemOnTimeReleasesNew_Click);
			// 
			// ctxMenuItemOnTimeReleasesEdit
			// 
			this.ctxMenuItemOnTimeReleasesEdit.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Edit;
			this.ctxMenuItemOnTimeReleasesEdit.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ctxMenuItemOnTimeReleasesEdit.Name = "ctxMenuItemOnTimeReleasesEdit";
			this.ctxMenuItemOnTimeReleasesEdit.Size = new System.Drawing.Size(214, 22);
			this.ctxMenuItemOnTimeReleasesEdit.Text = "Edit Release...";
			this.ctxMenuItemOnTimeReleasesEdit.Click += new System.EventHandler(this.ctxMenuItemOnTimeReleasesEdit_Click);
			// 
			// ctxMenuItemOnTimeReleasesSep1
			// 
			this.ctxMenuItemOnTimeReleasesSep1.Name = "ctxMenuItemOnTimeReleasesSep1";
			this.ctxMenuItemOnTimeReleasesSep1.Size = new System.Drawing.Size(211, 6);
			// 
			// ctxMenuItemOnTimeReleasesRefresh
			// 
			this.ctxMenuItemOnTimeReleasesRefresh.Image = global::VaultClientPresentationLib.Properties.Resources.Project_Refresh;
			this.ctxMenuItemOnTimeReleasesRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ctxMenuItemOnTimeReleasesRefresh.Name = "ctxMenuItemOnTimeReleasesRefresh";
			this.ctxMenuItemOnTimeReleasesRefresh.Size = new System.Drawing.Size(214, 22);
			this.ctxMenuItemOnTimeReleasesRefresh.Text = "Refresh the list of releases";
			this.ctxMenuItemOnTimeReleasesRefresh.Click += new System.EventHandler(this.ctxMenuItemOnTimeReleasesRefresh_Click);
			// 
			// toolBarOnTimeReleaseView
			// 
			this.toolBarOnTimeReleaseView.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnOnTimeReleaseAdd,
            this.tbBtnOnTimeReleaseEdit,
            this.tbBtnOnTimeReleaseDelete,
            this.tbBtnOnTimeReleaseRefresh,
            this.tbBtnOnTimeReleaseSep_1,
            this.tbBtnOnTimeReleaseExpand,
            this.tbBtnOnTimeReleaseCollapse,
            this.tbBtnOnTimeReleaseSep_2,
            this.tbBtnOnTimeReleaseRecurse});
			this.toolBarOnTimeReleaseView.ButtonSize = new System.Drawing.Size(17, 16);
			this.toolBarOnTimeReleaseView.Divider = false;
			this.toolBarOnTimeReleaseView.DropDownArrows = true;
			this.toolBarOnTimeReleaseView.ImageList = this.imageListOnTimeSmall;
			this.toolBarOnTimeReleaseView.Location = new System.Drawing.Point(0, 0);
			this.toolBarOnTimeReleaseView.Name = "toolBarOnTimeReleaseView";
			this.toolBarOnTimeReleaseView.ShowToolTips = true;
			this.toolBarOnTimeReleaseView.Size = new System.Drawing.Size(256, 26);
			this.toolBarOnTimeReleaseView.TabIndex = 0;
			this.toolBarOnTimeReleaseView.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarOnTimeReleaseView_ButtonClick);
			// 
			// tbBtnOnTimeReleaseAdd
			// 
			this.tbBtnOnTimeReleaseAdd.ImageIndex = 13;
			this.tbBtnOnTimeReleaseAdd.Name = "tbBtnOnTimeReleaseAdd";
			this.tbBtnOnTimeReleaseAdd.ToolTipText = "Add a new release";
			// 
			// tbBtnOnTimeReleaseEdit
			// 
			this.tbBtnOnTimeReleaseEdit.ImageIndex = 14;
			this.tbBtnOnTimeReleaseEdit.Name = "tbBtnOnTimeReleaseEdit";
			this.tbBtnOnTimeReleaseEdit.ToolTipText = "Edit the selected release";
			// 
			// tbBtnOnTimeReleaseDelete
			// 
			this.tbBtnOnTimeReleaseDelete.ImageIndex = 15;
			this.tbBtnOnTimeReleaseDelete.Name = "tbBtnOnTimeReleaseDelete";
			this.tbBtnOnTimeReleaseDelete.ToolTipText = "Delete the selected release";
			this.tbBtnOnTimeReleaseDelete.Visible = false;
			// 
			// tbBtnOnTimeReleaseRefresh
			// 
			this.tbBtnOnTimeReleaseRefresh.ImageIndex = 19;
			this.tbBtnOnTimeReleaseRefresh.Name = "tbBtnOnTimeReleaseRefresh";
			this.tbBtnOnTimeReleaseRefresh.ToolTipText = "Refresh the releases list";
			// 
			// tbBtnOnTimeReleaseSep_1
			// 
			this.tbBtnOnTimeReleaseSep_1.Name = "tbBtnOnTimeReleaseSep_1";
			this.tbBtnOnTimeReleaseSep_1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeReleaseExpand
			// 
			this.tbBtnOnTimeReleaseExpand.ImageIndex = 17;
			this.tbBtnOnTimeReleaseExpand.Name = "tbBtnOnTimeReleaseExpand";
			this.tbBtnOnTimeReleaseExpand.ToolTipText = "Expand all nodes";
			// 
			// tbBtnOnTimeReleaseCollapse
			// 
			this.tbBtnOnTimeReleaseCollapse.ImageIndex = 18;
			this.tbBtnOnTimeReleaseCollapse.Name = "tbBtnOnTimeReleaseCollapse";
			this.tbBtnOnTimeReleaseCollapse.ToolTipText = "Collapse all nodes";
			// 
			// tbBtnOnTimeReleaseSep_2
			// 
			this.tbBtnOnTimeReleaseSep_2.Name = "tbBtnOnTimeReleaseSep_2";
			this.tbBtnOnTimeReleaseSep_2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeReleaseRecurse
			// 
			this.tbBtnOnTimeReleaseRecurse.ImageIndex = 41;
			this.tbBtnOnTimeReleaseRecurse.Name = "tbBtnOnTimeReleaseRecurse";
			this.tbBtnOnTimeReleaseRecurse.Pushed = true;
			this.tbBtnOnTimeReleaseRecurse.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBtnOnTimeReleaseRecurse.ToolTipText = "Show subrelease items";
			// 
			// groupBoxOnTime2
			// 
			this.groupBoxOnTime2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxOnTime2.Controls.Add(this.btnOnTimeReleaseSearch);
			this.groupBoxOnTime2.Controls.Add(this.txtOnTimeReleaseSearch);
			this.groupBoxOnTime2.Controls.Add(this.lblOnTime2);
			this.groupBoxOnTime2.Location = new System.Drawing.Point(6, 6);
			this.groupBoxOnTime2.Name = "groupBoxOnTime2";
			this.groupBoxOnTime2.Size = new System.Drawing.Size(252, 52);
			this.groupBoxOnTime2.TabIndex = 1;
			this.groupBoxOnTime2.TabStop = false;
			this.groupBoxOnTime2.Text = "Release Search";
			// 
			// btnOnTimeReleaseSearch
			// 
			this.btnOnTimeReleaseSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOnTimeReleaseSearch.ImageIndex = 3;
			this.btnOnTimeReleaseSearch.ImageList = this.imageListOnTimeSmall;
			this.btnOnTimeReleaseSearch.Location = new System.Drawing.Point(224, 19);
			this.btnOnTimeReleaseSearch.Name = "btnOnTimeReleaseSearch";
			this.btnOnTimeReleaseSearch.Size = new System.Drawing.Size(24, 22);
			this.btnOnTimeReleaseSearch.TabIndex = 2;
			this.btnOnTimeReleaseSearch.Click += new System.EventHandler(this.btnOnTimeReleaseSearch_Click);
			// 
			// txtOnTimeReleaseSearch
			// 
			this.txtOnTimeReleaseSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOnTimeReleaseSearch.Location = new System.Drawing.Point(56, 20);
			this.txtOnTimeReleaseSearch.Name = "txtOnTimeReleaseSearch";
			this.txtOnTimeReleaseSearch.Size = new System.Drawing.Size(166, 20);
			this.txtOnTimeReleaseSearch.TabIndex = 1;
			this.txtOnTimeReleaseSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtOnTimeReleaseSearch_KeyDown);
			// 
			// lblOnTime2
			// 
			this.lblOnTime2.Location = new System.Drawing.Point(8, 24);
			this.lblOnTime2.Name = "lblOnTime2";
			this.lblOnTime2.Size = new System.Drawing.Size(44, 16);
			this.lblOnTime2.TabIndex = 0;
			this.lblOnTime2.Text = "Search:";
			// 
			// tabPageCustomerView
			// 
			this.tabPageCustomerView.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.tabPageCustomerView.Controls.Add(this.panelOnTimeCustomersTree);
			this.tabPageCustomerView.Controls.Add(this.groupBoxOnTime3);
			this.tabPageCustomerView.Location = new System.Drawing.Point(4, 22);
			this.tabPageCustomerView.Name = "tabPageCustomerView";
			this.tabPageCustomerView.Size = new System.Drawing.Size(264, 341);
			this.tabPageCustomerView.TabIndex = 2;
			this.tabPageCustomerView.Text = "Customers";
			this.tabPageCustomerView.Visible = false;
			// 
			// panelOnTimeCustomersTree
			// 
			this.panelOnTimeCustomersTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelOnTimeCustomersTree.Controls.Add(this.treeViewOnTimeCustomers);
			this.panelOnTimeCustomersTree.Controls.Add(this.toolBarOnTimeCustomerView);
			this.panelOnTimeCustomersTree.Location = new System.Drawing.Point(4, 64);
			this.panelOnTimeCustomersTree.Name = "panelOnTimeCustomersTree";
			this.panelOnTimeCustomersTree.Size = new System.Drawing.Size(256, 275);
			this.panelOnTimeCustomersTree.TabIndex = 2;
			// 
			// treeViewOnTimeCustomers
			// 
			this.treeViewOnTimeCustomers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewOnTimeCustomers.HideSelection = false;
			this.treeViewOnTimeCustomers.ImageIndex = 0;
			this.treeViewOnTimeCustomers.ImageList = this.imageListOnTimeSmall;
			this.treeViewOnTimeCustomers.Location = new System.Drawing.Point(0, 26);
			this.treeViewOnTimeCustomers.Name = "treeViewOnTimeCustomers";
			this.treeViewOnTimeCustomers.SelectedImageIndex = 0;
			this.treeViewOnTimeCustomers.ShowLines = false;
			this.treeViewOnTimeCustomers.ShowNodeToolTips = true;
			this.treeViewOnTimeCustomers.ShowRootLines = false;
			this.treeViewOnTimeCustomers.Size = new System.Drawing.Size(256, 249);
			this.treeViewOnTimeCustomers.TabIndex = 1;
			this.treeViewOnTimeCustomers.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOnTimeCustomers_AfterSelect);
			this.treeViewOnTimeCustomers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewOnTimeCustomers_MouseDown);
			// 
			// toolBarOnTimeCustomerView
			// 
			this.toolBarOnTimeCustomerView.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnOnTimeCustomerAddCustomer,
            this.tbBtnOnTimeCustomerAddContact,
            this.tbBtnOnTimeCustomerEdit,
            this.tbBtnOnTimeCustomerDelete,
            this.tbBtnOnTimeCustomerSep1,
            this.tbBtnOnTimeCustomerRefresh,
            this.tbBtnOnTimeCustomerSep_2,
            this.tbBtnOnTimeCustomerExpand,
            this.tbBtnOnTimeCustomerCollapse});
			this.toolBarOnTimeCustomerView.ButtonSize = new System.Drawing.Size(17, 16);
			this.toolBarOnTimeCustomerView.Divider = false;
			this.toolBarOnTimeCustomerView.DropDownArrows = true;
			this.toolBarOnTimeCustomerView.ImageList = this.imageListOnTimeSmall;
			this.toolBarOnTimeCustomerView.Location = new System.Drawing.Point(0, 0);
			this.toolBarOnTimeCustomerView.Name = "toolBarOnTimeCustomerView";
			this.toolBarOnTimeCustomerView.ShowToolTips = true;
			this.toolBarOnTimeCustomerView.Size = new System.Drawing.Size(256, 26);
			this.toolBarOnTimeCustomerView.TabIndex = 0;
			this.toolBarOnTimeCustomerView.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarOnTimeCustomerView_ButtonClick);
			// 
			// tbBtnOnTimeCustomerAddCustomer
			// 
			this.tbBtnOnTimeCustomerAddCustomer.ImageIndex = 24;
			this.tbBtnOnTimeCustomerAddCustomer.Name = "tbBtnOnTimeCustomerAddCustomer";
			this.tbBtnOnTimeCustomerAddCustomer.ToolTipText = "Add a new customer";
			this.tbBtnOnTimeCustomerAddCustomer.Visible = false;
			// 
			// tbBtnOnTimeCustomerAddContact
			// 
			this.tbBtnOnTimeCustomerAddContact.ImageIndex = 25;
			this.tbBtnOnTimeCustomerAddContact.Name = "tbBtnOnTimeCustomerAddContact";
			this.tbBtnOnTimeCustomerAddContact.ToolTipText = "Add a new contact";
			this.tbBtnOnTimeCustomerAddContact.Visible = false;
			// 
			// tbBtnOnTimeCustomerEdit
			// 
			this.tbBtnOnTimeCustomerEdit.ImageIndex = 14;
			this.tbBtnOnTimeCustomerEdit.Name = "tbBtnOnTimeCustomerEdit";
			this.tbBtnOnTimeCustomerEdit.ToolTipText = "Edit the selected item";
			this.tbBtnOnTimeCustomerEdit.Visible = false;
			// 
			// tbBtnOnTimeCustomerDelete
			// 
			this.tbBtnOnTimeCustomerDelete.ImageIndex = 15;
			this.tbBtnOnTimeCustomerDelete.Name = "tbBtnOnTimeCustomerDelete";
			this.tbBtnOnTimeCustomerDelete.ToolTipText = "Delete the selected item";
			this.tbBtnOnTimeCustomerDelete.Visible = false;
			// 
			// tbBtnOnTimeCustomerSep1
			// 
			this.tbBtnOnTimeCustomerSep1.Name = "tbBtnOnTimeCustomerSep1";
			this.tbBtnOnTimeCustomerSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.tbBtnOnTimeCustomerSep1.Visible = false;
			// 
			// tbBtnOnTimeCustomerRefresh
			// 
			this.tbBtnOnTimeCustomerRefresh.ImageIndex = 16;
			this.tbBtnOnTimeCustomerRefresh.Name = "tbBtnOnTimeCustomerRefresh";
			this.tbBtnOnTimeCustomerRefresh.ToolTipText = "Refresh";
			// 
			// tbBtnOnTimeCustomerSep_2
			// 
			this.tbBtnOnTimeCustomerSep_2.Name = "tbBtnOnTimeCustomerSep_2";
			this.tbBtnOnTimeCustomerSep_2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbBtnOnTimeCustomerExpand
			// 
			this.tbBtnOnTimeCustomerExpand.ImageIndex = 17;
			this.tbBtnOnTimeCustomerExpand.Name = "tbBtnOnTimeCustomerExpand";
			this.tbBtnOnTimeCustomerExpand.ToolTipText = "Expand all nodes";
			// 
			// tbBtnOnTimeCustomerCollapse
			// 
			this.tbBtnOnTimeCustomerCollapse.ImageIndex = 18;
			this.tbBtnOnTimeCustomerCollapse.Name = "tbBtnOnTimeCustomerCollapse";
			this.tbBtnOnTimeCustomerCollapse.ToolTipText = "Collapse all nodes";
			// 
			// groupBoxOnTime3
			// 
			this.groupBoxOnTime3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxOnTime3.Controls.Add(this.btnOnTimeCustomerSearch);
			this.groupBoxOnTime3.Controls.Add(this.txtOnTimeCustomerSearch);
			this.groupBoxOnTime3.Controls.Add(this.lblOnTime3);
			this.groupBoxOnTime3.Location = new System.Drawing.Point(6, 6);
			this.groupBoxOnTime3.Name = "groupBoxOnTime3";
			this.groupBoxOnTime3.Size = new System.Drawing.Size(252, 52);
			this.groupBoxOnTime3.TabIndex = 1;
			this.groupBoxOnTime3.TabStop = false;
			this.groupBoxOnTime3.Text = "Customer Search";
			// 
			// btnOnTimeCustomerSearch
			// 
			this.btnOnTimeCustomerSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOnTimeCustomerSearch.ImageIndex = 3;
			this.btnOnTimeCustomerSearch.ImageList = this.imageListOnTimeSmall;
			this.btnOnTimeCustomerSearch.Location = new System.Drawing.Point(224, 19);
			this.btnOnTimeCustomerSearch.Name = "btnOnTimeCustomerSearch";
			this.btnOnTimeCustomerSearch.Size = new System.Drawing.Size(24, 22);
			this.btnOnTimeCustomerSearch.TabIndex = 2;
			this.btnOnTimeCustomerSearch.Click += new System.EventHandler(this.btnOnTimeCustomerSearch_Click);
			// 
			// txtOnTimeCustomerSearch
			// 
			this.txtOnTimeCustomerSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOnTimeCustomerSearch.Location = new System.Drawing.Point(56, 20);
			this.txtOnTimeCustomerSearch.Name = "txtOnTimeCustomerSearch";
			this.txtOnTimeCustomerSearch.Size = new System.Drawing.Size(166, 20);
			this.txtOnTimeCustomerSearch.TabIndex = 1;
			this.txtOnTimeCustomerSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtOnTimeCustomerSearch_KeyDown);
			// 
			// lblOnTime3
			// 
			this.lblOnTime3.Location = new System.Drawing.Point(8, 24);
			this.lblOnTime3.Name = "lblOnTime3";
			this.lblOnTime3.Size = new System.Drawing.Size(44, 16);
			this.lblOnTime3.TabIndex = 0;
			this.lblOnTime3.Text = "Search:";
			// 
			// tabPageUserView
			// 
			this.tabPageUserView.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.tabPageUserView.Controls.Add(this.panelOnTimeUsersTree);
			this.tabPageUserView.Controls.Add(this.groupBoxOnTime4);
			this.tabPageUserView.Location = new System.Drawing.Point(4, 22);
			this.tabPageUserView.Name = "tabPageUserView";
			this.tabPageUserView.Size = new System.Drawing.Size(264, 341);
			this.tabPageUserView.TabIndex = 3;
			this.tabPageUserView.Text = "Users";
			this.tabPageUserView.Visible = false;
			// 
			// panelOnTimeUsersTree
			// 
			this.panelOnTimeUsersTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelOnTimeUsersTree.Controls.Add(this.treeViewOnTimeUsers);
			this.panelOnTimeUsersTree.Controls.Add(this.toolStripOnTimeUsersView);
			this.panelOnTimeUsersTree.Location = new System.Drawing.Point(4, 63);
			this.panelOnTimeUsersTree.Name = "panelOnTimeUsersTree";
			this.panelOnTimeUsersTree.Size = new System.Drawing.Size(256, 275);
			this.panelOnTimeUsersTree.TabIndex = 2;
			// 
			// treeViewOnTimeUsers
			// 
			this.treeViewOnTimeUsers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewOnTimeUsers.HideSelection = false;
			this.treeViewOnTimeUsers.ImageIndex = 26;
			this.treeViewOnTimeUsers.ImageList = this.imageListOnTimeSmall;
			this.treeViewOnTimeUsers.Location = new System.Drawing.Point(0, 25);
			this.treeViewOnTimeUsers.Name = "treeViewOnTimeUsers";
			this.treeViewOnTimeUsers.SelectedImageIndex = 26;
			this.treeViewOnTimeUsers.ShowLines = false;
			this.treeViewOnTimeUsers.ShowNodeToolTips = true;
			this.treeViewOnTimeUsers.ShowPlusMinus = false;
			this.treeViewOnTimeUsers.ShowRootLines = false;
			this.treeViewOnTimeUsers.Size = new System.Drawing.Size(256, 250);
			this.treeViewOnTimeUsers.TabIndex = 1;
			this.treeViewOnTimeUsers.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOnTimeUsers_AfterSelect);
			this.treeViewOnTimeUsers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewOnTimeUsers_MouseDown);
			// 
			// toolStripOnTimeUsersView
			// 
			this.toolStripOnTimeUsersView.BackColor = System.Drawing.SystemColors.Control;
			this.toolStripOnTimeUsersView.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripOnTimeUsersView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOnTimeUsersAdd,
            this.tsbOnTimeUsersEdit,
            this.tsbOnTimeUsersSep1,
            this.tsbOnTimeUsersRefresh,
            this.tsbOnTimeUsersSep2,
            this.tsDropBtnOnTimeUsersFilter,
            this.tsbOnTimeUsersSep3,
            this.tsbOnTimeUsersShowInactive});
			this.toolStripOnTimeUsersView.Location = new System.Drawing.Point(0, 0);
			this.toolStripOnTimeUsersView.Name = "toolStripOnTimeUsersView";
			this.toolStripOnTimeUsersView.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStripOnTimeUsersView.Size = new System.Drawing.Size(256, 25);
			this.toolStripOnTimeUsersView.Stretch = true;
			this.toolStripOnTimeUsersView.TabIndex = 2;
			this.toolStripOnTimeUsersView.Text = "OnTime Users";
			// 
			// tsbOnTimeUsersAdd
			// 
			this.tsbOnTimeUsersAdd.Checked = true;
			this.tsbOnTimeUsersAdd.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbOnTimeUsersAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOnTimeUsersAdd.Image = ((System.Drawing.Image)(resources.GetObject("tsbOnTimeUsersAdd.Image")));
			this.tsbOnTimeUsersAdd.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsbOnTimeUsersAdd.Name = "tsbOnTimeUsersAdd";
			this.tsbOnTimeUsersAdd.Size = new System.Drawing.Size(23, 22);
			this.tsbOnTimeUsersAdd.Text = "Add";
			this.tsbOnTimeUsersAdd.ToolTipText = "Add a new user";
			this.tsbOnTimeUsersAdd.Visible = false;
			this.tsbOnTimeUsersAdd.Click += new System.EventHandler(this.tsbOnTimeUsersAdd_Click);
			// 
			// tsbOnTimeUsersEdit
			// 
			this.tsbOnTimeUsersEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOnTimeUsersEdit.Image = ((System.Drawing.Image)(resources.GetObject("tsbOnTimeUsersEdit.Image")));
			this.tsbOnTimeUsersEdit.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsbOnTimeUsersEdit.Name = "tsbOnTimeUsersEdit";
			this.tsbOnTimeUsersEdit.Size = new System.Drawing.Size(23, 22);
			this.tsbOnTimeUsersEdit.Text = "Edit";
			this.tsbOnTimeUsersEdit.ToolTipText = "Edit the selected user";
			this.tsbOnTimeUsersEdit.Visible = false;
			this.tsbOnTimeUsersEdit.Click += new System.EventHandler(this.tsbOnTimeUsersEdit_Click);
			// 
			// tsbOnTimeUsersSep1
			// 
			this.tsbOnTimeUsersSep1.Name = "tsbOnTimeUsersSep1";
			this.tsbOnTimeUsersSep1.Size = new System.Drawing.Size(6, 25);
			this.tsbOnTimeUsersSep1.Visible = false;
			// 
			// tsbOnTimeUsersRefresh
			// 
			this.tsbOnTimeUsersRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOnTimeUsersRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tsbOnTimeUsersRefresh.Image")));
			this.tsbOnTimeUsersRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsbOnTimeUsersRefresh.Name = "tsbOnTimeUsersRefresh";
			this.tsbOnTimeUsersRefresh.Size = new System.Drawing.Size(23, 22);
			this.tsbOnTimeUsersRefresh.Text = "Refresh";
			this.tsbOnTimeUsersRefresh.ToolTipText = "Refresh the list of users";
			this.tsbOnTimeUsersRefresh.Click += new System.EventHandler(this.tsbOnTimeUsersRefresh_Click);
			// 
			// tsbOnTimeUsersSep2
			// 
			this.tsbOnTimeUsersSep2.Name = "tsbOnTimeUsersSep2";
			this.tsbOnTimeUsersSep2.Size = new System.Drawing.Size(6, 25);
			// 
			// tsDropBtnOnTimeUsersFilter
			// 
			this.tsDropBtnOnTimeUsersFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOnTimeUsersFilterCreatedBy,
            this.tsmiOnTimeUsersFilterReportedBy,
            this.tsmiOnTimeUsersFilterAssignedTo,
            this.tsmiOnTimeUsersFilterLastUpdatedBy});
			this.tsDropBtnOnTimeUsersFilter.Image = ((System.Drawing.Image)(resources.GetObject("tsDropBtnOnTimeUsersFilter.Image")));
			this.tsDropBtnOnTimeUsersFilter.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsDropBtnOnTimeUsersFilter.Name = "tsDropBtnOnTimeUsersFilter";
			this.tsDropBtnOnTimeUsersFilter.Size = new System.Drawing.Size(62, 22);
			this.tsDropBtnOnTimeUsersFilter.Text = "Filter";
			this.tsDropBtnOnTimeUsersFilter.DropDownOpening += new System.EventHandler(this.tsDropBtnOnTimeUsersFilter_DropDownOpening);
			// 
			// tsmiOnTimeUsersFilterCreatedBy
			// 
			this.tsmiOnTimeUsersFilterCreatedBy.Name = "tsmiOnTimeUsersFilterCreatedBy";
			this.tsmiOnTimeUsersFilterCreatedBy.Size = new System.Drawing.Size(198, 22);
			this.tsmiOnTimeUsersFilterCreatedBy.Text = "Created By";
			this.tsmiOnTimeUsersFilterCreatedBy.Click += new System.EventHandler(this.tsmiOnTimeUsersFilterCreatedBy_Click);
			// 
			// tsmiOnTimeUsersFilterReportedBy
			// 
			this.tsmiOnTimeUsersFilterReportedBy.Name = "tsmiOnTimeUsersFilterReportedBy";
			this.tsmiOnTimeUsersFilterReportedBy.Size = new System.Drawing.Size(198, 22);
			this.tsmiOnTimeUsersFilterReportedBy.Text = "Requested/Reported By";
			this.tsmiOnTimeUsersFilterReportedBy.Click += new System.EventHandler(this.tsmiOnTimeUsersFilterReportedBy_Click);
			// 
			// tsmiOnTimeUsersFilterAssignedTo
			// 
			this.tsmiOnTimeUsersFilterAssignedTo.Name = "tsmiOnTimeUsersFilterAssignedTo";
			this.tsmiOnTimeUsersFilterAssignedTo.Size = new System.Drawing.Size(198, 22);
			this.tsmiOnTimeUsersFilterAssignedTo.Text = "Assigned To";
			this.tsmiOnTimeUsersFilterAssignedTo.Click += new System.EventHandler(this.tsmiOnTimeUsersFilterAssignedTo_Click);
			// 
			// tsmiOnTimeUsersFilterLastUpdatedBy
			// 
			this.tsmiOnTimeUsersFilterLastUpdatedBy.Name = "tsmiOnTimeUsersFilterLastUpdatedBy";
			this.tsmiOnTimeUsersFilterLastUpdatedBy.Size = new System.Drawing.Size(198, 22);
			this.tsmiOnTimeUsersFilterLastUpdatedBy.Text = "Last Updated By";
			this.tsmiOnTimeUsersFilterLastUpdatedBy.Click += new System.EventHandler(this.tsmiOnTimeUsersFilterLastUpdatedBy_Click);
			// 
			// tsbOnTimeUsersSep3
			// 
			this.tsbOnTimeUsersSep3.Name = "tsbOnTimeUsersSep3";
			this.tsbOnTimeUsersSep3.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbOnTimeUsersShowInactive
			// 
			this.tsbOnTimeUsersShowInactive.CheckOnClick = true;
			this.tsbOnTimeUsersShowInactive.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOnTimeUsersShowInactive.Image = ((System.Drawing.Image)(resources.GetObject("tsbOnTimeUsersShowInactive.Image")));
			this.tsbOnTimeUsersShowInactive.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsbOnTimeUsersShowInactive.Name = "tsbOnTimeUsersShowInactive";
			this.tsbOnTimeUsersShowInactive.Size = new System.Drawing.Size(23, 22);
			this.tsbOnTimeUsersShowInactive.ToolTipText = "Show inactive users";
			this.tsbOnTimeUsersShowInactive.Click += new System.EventHandler(this.tsbOnTimeUsersShowInactive_Click);
			// 
			// groupBoxOnTime4
			// 
			this.groupBoxOnTime4.Controls.Add(this.btnOnTimeUserSearch);
			this.groupBoxOnTime4.Controls.Add(this.txtOnTimeUserSearch);
			this.groupBoxOnTime4.Controls.Add(this.lblOnTime4);
			this.groupBoxOnTime4.Location = new System.Drawing.Point(6, 6);
			this.groupBoxOnTime4.Name = "groupBoxOnTime4";
			this.groupBoxOnTime4.Size = new System.Drawing.Size(252, 52);
			this.groupBoxOnTime4.TabIndex = 1;
			this.groupBoxOnTime4.TabStop = false;
			this.groupBoxOnTime4.Text = "User Search";
			// 
			// btnOnTimeUserSearch
			// 
			this.btnOnTimeUserSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOnTimeUserSearch.ImageIndex = 3;
			this.btnOnTimeUserSearch.ImageList = this.imageListOnTimeSmall;
			this.btnOnTimeUserSearch.Location = new System.Drawing.Point(224, 19);
			this.btnOnTimeUserSearch.Name = "btnOnTimeUserSearch";
			this.btnOnTimeUserSearch.Size = new System.Drawing.Size(24, 22);
			this.btnOnTimeUserSearch.TabIndex = 2;
			this.btnOnTimeUserSearch.Click += new System.EventHandler(this.btnOnTimeUserSearch_Click);
			// 
			// txtOnTimeUserSearch
			// 
			this.txtOnTimeUserSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOnTimeUserSearch.Location = new System.Drawing.Point(56, 20);
			this.txtOnTimeUserSearch.Name = "txtOnTimeUserSearch";
			this.txtOnTimeUserSearch.Size = new System.Drawing.Size(166, 20);
			this.txtOnTimeUserSearch.TabIndex = 1;
			this.txtOnTimeUserSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtOnTimeUserSearch_KeyDown);
			// 
			// lblOnTime4
			// 
			this.lblOnTime4.Location = new System.Drawing.Point(8, 24);
			this.lblOnTime4.Name = "lblOnTime4";
			this.lblOnTime4.Size = new System.Drawing.Size(44, 16);
			this.lblOnTime4.TabIndex = 0;
			this.lblOnTime4.Text = "Search:";
			// 
			// panelTopOnTime
			// 
			this.panelTopOnTime.Controls.Add(this.panelToolbarOnTime);
			this.panelTopOnTime.Controls.Add(this.panelStatusLabelOnTime);
			this.panelTopOnTime.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTopOnTime.Location = new System.Drawing.Point(1, 1);
			this.panelTopOnTime.Name = "panelTopOnTime";
			this.panelTopOnTime.Size = new System.Drawing.Size(683, 24);
			this.panelTopOnTime.TabIndex = 7;
			// 
			// panelToolbarOnTime
			// 
			this.panelToolbarOnTime.Controls.Add(this.toolBarOnTime);
			this.panelToolbarOnTime.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelToolbarOnTime.Location = new System.Drawing.Point(0, 0);
			this.panelToolbarOnTime.Name = "panelToolbarOnTime";
			this.panelToolbarOnTime.Size = new System.Drawing.Size(456, 24);
			this.panelToolbarOnTime.TabIndex = 7;
			// 
			// toolBarOnTime
			// 
			this.toolBarOnTime.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarOnTime.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnOnTimeCommit,
            this.tbBtnOnTimeComment});
			this.toolBarOnTime.Divider = false;
			this.toolBarOnTime.DropDownArrows = true;
			this.toolBarOnTime.ImageList = this.imageListToolbar;
			this.toolBarOnTime.Location = new System.Drawing.Point(0, 0);
			this.toolBarOnTime.Name = "toolBarOnTime";
			this.toolBarOnTime.ShowToolTips = true;
			this.toolBarOnTime.Size = new System.Drawing.Size(456, 26);
			this.toolBarOnTime.TabIndex = 6;
			this.toolBarOnTime.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBarOnTime.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarOnTime_ButtonClick);
			// 
			// tbBtnOnTimeCommit
			// 
			this.tbBtnOnTimeCommit.ImageIndex = 0;
			this.tbBtnOnTimeCommit.Name = "tbBtnOnTimeCommit";
			this.tbBtnOnTimeCommit.Text = "Commit";
			this.tbBtnOnTimeCommit.ToolTipText = "Commit selected change set items (Ctrl+I)";
			// 
			// tbBtnOnTimeComment
			// 
			this.tbBtnOnTimeComment.ImageIndex = 1;
			this.tbBtnOnTimeComment.Name = "tbBtnOnTimeComment";
			this.tbBtnOnTimeComment.Text = "Comment";
			this.tbBtnOnTimeComment.ToolTipText = "Edit change set comment";
			// 
			// panelStatusLabelOnTime
			// 
			this.panelStatusLabelOnTime.Controls.Add(this.labelStatusOnTime);
			this.panelStatusLabelOnTime.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelStatusLabelOnTime.Location = new System.Drawing.Point(0, 0);
			this.panelStatusLabelOnTime.Name = "panelStatusLabelOnTime";
			this.panelStatusLabelOnTime.Padding = new System.Windows.Forms.Padding(4);
			this.panelStatusLabelOnTime.Size = new System.Drawing.Size(683, 24);
			this.panelStatusLabelOnTime.TabIndex = 6;
			// 
			// labelStatusOnTime
			// 
			this.labelStatusOnTime.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelStatusOnTime.Location = new System.Drawing.Point(4, 4);
			this.labelStatusOnTime.Name = "labelStatusOnTime";
			this.labelStatusOnTime.Size = new System.Drawing.Size(675, 16);
			this.labelStatusOnTime.TabIndex = 2;
			this.labelStatusOnTime.Text = "Status";
			this.labelStatusOnTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panelVaultProWorkItems
			// 
			this.panelVaultProWorkItems.Controls.Add(this.browseForFortressItems);
			this.panelVaultProWorkItems.Controls.Add(this.tsVaultProWorkItems);
			this.panelVaultProWorkItems.Location = new System.Drawing.Point(75, 16);
			this.panelVaultProWorkItems.Name = "panelVaultProWorkItems";
			this.panelVaultProWorkItems.Padding = new System.Windows.Forms.Padding(1, 1, 0, 0);
			this.panelVaultProWorkItems.Size = new System.Drawing.Size(684, 392);
			this.panelVaultProWorkItems.TabIndex = 8;
			this.panelVaultProWorkItems.Visible = false;
			// 
			// browseForFortressItems
			// 
			this.browseForFortressItems.Cursor = System.Windows.Forms.Cursors.Default;
			this.browseForFortressItems.DialogOwner = null;
			this.browseForFortressItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browseForFortressItems.ExpandedNodes = "";
			this.browseForFortressItems.GCI = null;
			this.browseForFortressItems.Location = new System.Drawing.Point(1, 26);
			this.browseForFortressItems.Name = "browseForFortressItems";
			this.browseForFortressItems.SelectedTreeNodePath = null;
			this.browseForFortressItems.Size = new System.Drawing.Size(683, 366);
			this.browseForFortressItems.SplitterDistance = 184;
			this.browseForFortressItems.TabIndex = 2;
			this.browseForFortressItems.NotifyProjectTreeCreated += new ProjectTreeCreated(this.browseForFortressItems_NotifyProjectTreeCreated);
			this.browseForFortressItems.NotifyEnableDisableMenuItems += new EnableDisableMenuItems(this.browseForFortressItems_NotifyEnableDisableMenuItems);
			// 
			// tsVaultProWorkItems
			// 
			this.tsVaultProWorkItems.CanOverflow = false;
			this.tsVaultProWorkItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tsVaultProWorkItems.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsVaultProWorkItems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnVaultProWorkItemCommit,
            this.tsBtnVaultProWorkItemComment,
            tsBtnVaultProWorkItemSep1,
            this.tsBtnVaultProWorkItemClearAll,
            tsBtnVaultProWorkItemSep2,
            this.tsBtnVaultProWorkItemAddItem,
            this.tsBtnVaultProWorkItemCreateQuery,
            tsBtnVaultProWorkItemSep3,
            this.tsBtnVaultProWorkItemRefresh,
            tsBtnVaultProWorkItemSep4,
            this.tsBtnVaultProWorkItemSave,
            this.tsBtnVaultProWorkItemSaveAll,
            tsBtnVaultProWorkItemSep5,
            this.tsLblVaultProWorkItemSearch,
            this.tsTxtVaultProWorkItemSearch});
			this.tsVaultProWorkItems.Location = new System.Drawing.Point(1, 1);
			this.tsVaultProWorkItems.Name = "tsVaultProWorkItems";
			this.tsVaultProWorkItems.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.tsVaultProWorkItems.Size = new System.Drawing.Size(683, 25);
			this.tsVaultProWorkItems.Stretch = true;
			this.tsVaultProWorkItems.TabIndex = 0;
			this.tsVaultProWorkItems.Text = "Vault Pro Work Items";
			// 
			// tsBtnVaultProWorkItemCommit
			// 
			this.tsBtnVaultProWorkItemCommit.Enabled = false;
			this.tsBtnVaultProWorkItemCommit.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemCommit.Image")));
			this.tsBtnVaultProWorkItemCommit.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemCommit.Name = "tsBtnVaultProWorkItemCommit";
			this.tsBtnVaultProWorkItemCommit.Size = new System.Drawing.Size(61, 22);
			this.tsBtnVaultProWorkItemCommit.Text = "Commit";
			this.tsBtnVaultProWorkItemCommit.ToolTipText = "Commit selected change set items (Ctrl+I)";
			this.tsBtnVaultProWorkItemCommit.Click += new System.EventHandler(this.tsBtnVaultProWorkItemCommit_Click);
			// 
			// tsBtnVaultProWorkItemComment
			// 
			this.tsBtnVaultProWorkItemComment.Enabled = false;
			this.tsBtnVaultProWorkItemComment.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemComment.Image")));
			this.tsBtnVaultProWorkItemComment.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemComment.Name = "tsBtnVaultProWorkItemComment";
			this.tsBtnVaultProWorkItemComment.Size = new System.Drawing.Size(71, 22);
			this.tsBtnVaultProWorkItemComment.Text = "Comment";
			this.tsBtnVaultProWorkItemComment.ToolTipText = "Edit change set comment";
			this.tsBtnVaultProWorkItemComment.Click += new System.EventHandler(this.tsBtnVaultProWorkItemComment_Click);
			// 
			// tsBtnVaultProWorkItemClearAll
			// 
			this.tsBtnVaultProWorkItemClearAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBtnVaultProWorkItemClearAll.Enabled = false;
			this.tsBtnVaultProWorkItemClearAll.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemClearAll.Image")));
			this.tsBtnVaultProWorkItemClearAll.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemClearAll.Name = "tsBtnVaultProWorkItemClearAll";
			this.tsBtnVaultProWorkItemClearAll.Size = new System.Drawing.Size(23, 22);
			this.tsBtnVaultProWorkItemClearAll.Text = "Clear Checked Items";
			this.tsBtnVaultProWorkItemClearAll.ToolTipText = "Clear the Vault Pro list of checked items";
			this.tsBtnVaultProWorkItemClearAll.Click += new System.EventHandler(this.tsBtnVaultProWorkItemClearAll_Click);
			// 
			// tsBtnVaultProWorkItemAddItem
			// 
			this.tsBtnVaultProWorkItemAddItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBtnVaultProWorkItemAddItem.Enabled = false;
			this.tsBtnVaultProWorkItemAddItem.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemAddItem.Image")));
			this.tsBtnVaultProWorkItemAddItem.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemAddItem.Name = "tsBtnVaultProWorkItemAddItem";
			this.tsBtnVaultProWorkItemAddItem.Size = new System.Drawing.Size(23, 22);
			this.tsBtnVaultProWorkItemAddItem.Text = "Add Item";
			this.tsBtnVaultProWorkItemAddItem.ToolTipText = "Add a new Work Item";
			this.tsBtnVaultProWorkItemAddItem.Click += new System.EventHandler(this.tsBtnVaultProWorkItemAddItem_Click);
			// 
			// tsBtnVaultProWorkItemCreateQuery
			// 
			this.tsBtnVaultProWorkItemCreateQuery.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBtnVaultProWorkItemCreateQuery.Enabled = false;
			this.tsBtnVaultProWorkItemCreateQuery.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemCreateQuery.Image")));
			this.tsBtnVaultProWorkItemCreateQuery.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemCreateQuery.Name = "tsBtnVaultProWorkItemCreateQuery";
			this.tsBtnVaultProWorkItemCreateQuery.Size = new System.Drawing.Size(23, 22);
			this.tsBtnVaultProWorkItemCreateQuery.Text = "New Query";
			this.tsBtnVaultProWorkItemCreateQuery.ToolTipText = "Create a new query";
			this.tsBtnVaultProWorkItemCreateQuery.Click += new System.EventHandler(this.tsBtnVaultProWorkItemCreateQuery_Click);
			// 
			// tsBtnVaultProWorkItemRefresh
			// 
			this.tsBtnVaultProWorkItemRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBtnVaultProWorkItemRefresh.Enabled = false;
			this.tsBtnVaultProWorkItemRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemRefresh.Image")));
			this.tsBtnVaultProWorkItemRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemRefresh.Name = "tsBtnVaultProWorkItemRefresh";
			this.tsBtnVaultProWorkItemRefresh.Size = new System.Drawing.Size(23, 22);
			this.tsBtnVaultProWorkItemRefresh.Text = "Refresh";
			this.tsBtnVaultProWorkItemRefresh.Click += new System.EventHandler(this.tsBtnVaultProWorkItemRefresh_Click);
			// 
			// tsBtnVaultProWorkItemSave
			// 
			this.tsBtnVaultProWorkItemSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBtnVaultProWorkItemSave.Enabled = false;
			this.tsBtnVaultProWorkItemSave.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemSave.Image")));
			this.tsBtnVaultProWorkItemSave.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemSave.Name = "tsBtnVaultProWorkItemSave";
			this.tsBtnVaultProWorkItemSave.Size = new System.Drawing.Size(23, 22);
			this.tsBtnVaultProWorkItemSave.Text = "Save";
			this.tsBtnVaultProWorkItemSave.ToolTipText = "Save changes";
			this.tsBtnVaultProWorkItemSave.Click += new System.EventHandler(this.tsBtnVaultProWorkItemSave_Click);
			// 
			// tsBtnVaultProWorkItemSaveAll
			// 
			this.tsBtnVaultProWorkItemSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBtnVaultProWorkItemSaveAll.Enabled = false;
			this.tsBtnVaultProWorkItemSaveAll.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnVaultProWorkItemSaveAll.Image")));
			this.tsBtnVaultProWorkItemSaveAll.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.tsBtnVaultProWorkItemSaveAll.Name = "tsBtnVaultProWorkItemSaveAll";
			this.tsBtnVaultProWorkItemSaveAll.Size = new System.Drawing.Size(23, 22);
			this.tsBtnVaultProWorkItemSaveAll.Text = "Save All";
			this.tsBtnVaultProWorkItemSaveAll.ToolTipText = "Save all changes";
			this.tsBtnVaultProWorkItemSaveAll.Click += new System.EventHandler(this.tsBtnVaultProWorkItemSaveAll_Click);
			// 
			// tsLblVaultProWorkItemSearch
			// 
			this.tsLblVaultProWorkItemSearch.Enabled = false;
			this.tsLblVaultProWorkItemSearch.Name = "tsLblVaultProWorkItemSearch";
			this.tsLblVaultProWorkItemSearch.Size = new System.Drawing.Size(98, 22);
			this.tsLblVaultProWorkItemSearch.Text = "Item Id or Keyword:";
			// 
			// tsTxtVaultProWorkItemSearch
			// 
			this.tsTxtVaultProWorkItemSearch.Enabled = false;
			this.tsTxtVaultProWorkItemSearch.Margin = new System.Windows.Forms.Padding(1, 0, 2, 0);
			this.tsTxtVaultProWorkItemSearch.Name = "tsTxtVaultProWorkItemSearch";
			this.tsTxtVaultProWorkItemSearch.Size = new System.Drawing.Size(220, 25);
			// Mono lays a hosted text box out 0 wide unless the box itself has a minimum width
			this.tsTxtVaultProWorkItemSearch.Control.MinimumSize = new System.Drawing.Size(220, 0);
			this.tsTxtVaultProWorkItemSearch.ToolTipText = "Enter a work item id or keyword";
			this.tsTxtVaultProWorkItemSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tsTxtVaultProWorkItemSearch_KeyUp);
			// 
			// ChangeSetViewWithWorkItems
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelChangeSet);
			this.Controls.Add(this.toolBarContext);
			this.Controls.Add(this.panelVaultProWorkItems);
			this.Controls.Add(this.panelOnTime);
			this.Name = "ChangeSetViewWithWorkItems";
			this.Size = new System.Drawing.Size(776, 456);
			this.panelChangeSet.ResumeLayout(false);
			this.panelTop.ResumeLayout(false);
			this.panelToolBar.ResumeLayout(false);
			this.panelToolBar.PerformLayout();
			this.panelStatusLabel.ResumeLayout(false);
			this.panelOnTime.ResumeLayout(false);
			this.panelOnTimeDefectList.ResumeLayout(false);
			this.panelOnTimeDefectList.PerformLayout();
			this.ctxMenuStripOnTimeDefects.ResumeLayout(false);
			this.tabCtrlOnTimeView.ResumeLayout(false);
			this.tabPageProjectView.ResumeLayout(false);
			this.panelOnTimeProjectTree.ResumeLayout(false);
			this.panelOnTimeProjectTree.PerformLayout();
			this.ctxMenuStripOnTimeProjects.ResumeLayout(false);
			this.groupBoxOnTime1.ResumeLayout(false);
			this.groupBoxOnTime1.PerformLayout();
			this.tabPageReleaseView.ResumeLayout(false);
			this.panelOnTimeReleasesTree.ResumeLayout(false);
			this.panelOnTimeReleasesTree.PerformLayout();
			this.ctxMenuStripOnTimeReleases.ResumeLayout(false);
			this.groupBoxOnTime2.ResumeLayout(false);
			this.groupBoxOnTime2.PerformLayout();
			this.tabPageCustomerView.ResumeLayout(false);
			this.panelOnTimeCustomersTree.ResumeLayout(false);
			this.panelOnTimeCustomersTree.PerformLayout();
			this.groupBoxOnTime3.ResumeLayout(false);
			this.groupBoxOnTime3.PerformLayout();
			this.tabPageUserView.ResumeLayout(false);
			this.panelOnTimeUsersTree.ResumeLayout(false);
			this.panelOnTimeUsersTree.PerformLayout();
			this.toolStripOnTimeUsersView.ResumeLayout(false);
			this.toolStripOnTimeUsersView.PerformLayout();
			this.groupBoxOnTime4.ResumeLayout(false);
			this.groupBoxOnTime4.PerformLayout();
			this.panelTopOnTime.ResumeLayout(false);
			this.panelToolbarOnTime.ResumeLayout(false);
			this.panelToolbarOnTime.PerformLayout();
			this.panelStatusLabelOnTime.ResumeLayout(false);
			this.panelVaultProWorkItems.ResumeLayout(false);
			this.panelVaultProWorkItems.PerformLayout();
			this.tsVaultProWorkItems.ResumeLayout(false);
			this.tsVaultProWorkItems.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
