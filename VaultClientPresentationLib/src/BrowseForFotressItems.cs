/*
 * Lets a user browse a project tree and open queries, results and item editors as tabs. When
 * hosted by a check-in dialog, it also builds a sorted, duplicate-free set of item IDs for a
 * commit to update. On Load the client instance is pushed to the TabManager, and LoadFortressTree
 * queues a worker that fetches projects and marshals CreateProjectTree back onto the UI thread;
 * that build then restores the stored expanded paths and selection. Selecting a query or project
 * node asks the node to show its tab. The TabManager calls back through events to add or remove
 * item IDs, rebuild saved-query nodes, open linked items, run tag queries and toggle the busy
 * cursor. The item list and the read-only ID box are kept in step by AddItemsToUpdateList,
 * ClearItemsToUpdateList and RemoveItemID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using MantisLib;
using VaultClientUILib;
using System.Drawing;
using System.Threading;

namespace VaultClientPresentationLib 
{
	/// <summary>
	/// Project tree on the left, tabbed results and editors on the right. In check-in mode a bottom
	/// panel lists the IDs of the items the commit should update.
	/// </summary>
	public class BrowseForFotressItems : System.Windows.Forms.UserControl
	{
        #region controls

        #region private member..

        /// <summary> 
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components=null;
		/// <summary>
		/// Docked at the bottom under the split area; its visibility is set from the check-in flag
		/// by the parameterised constructor and by the FromCheckinDialog setter.
		/// </summary>
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripProject;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddItem;
		private System.Windows.Forms.ToolStripMenuItem menuItemQuery;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripChild;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem refreshToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.SplitContainer splitContainer1;
        /// <summary>
        /// Handlers below cast every node to FortressTreeNode and every node Tag to
        /// FortressNodeTag, so any node added to this tree must keep both types.
        /// </summary>
        private SGTreeView treeViewProjects;
        /// <summary>
        /// Handed to the TabManager in init, which adds and switches the tabs from then on.
        /// </summary>
        private VsTabStrip vsTabStrip1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripQeries;
		private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
		/// <summary>
		/// Defaults to true, so the parameterless constructor builds its TabManager in check-in
		/// mode; that constructor leaves panelBottom's visibility untouched until FromCheckinDialog
		/// is set.
		/// </summary>
		private bool _bFromCheckinDialog = true;
		/// <summary>
		/// An empty value means no stored selection, in which case CreateProjectTree selects the
		/// first root instead.
		/// </summary>
		private string _strSelectedPath = string.Empty;
		/// <summary>
		/// Starts empty and is replaced by the ExpandedNodes setter; it is applied after each tree
		/// build, not when set.
		/// </summary>
		private ArrayList _expandedPaths = new ArrayList();
		/// <summary>
		/// Read-only display of the IDs in _itemsToUpdate, written by AddItemsToUpdateList,
		/// ClearItemsToUpdateList and RemoveItemID.
		/// </summary>
		private TextBox txtBugIDs;
		private Label labelCurrentlySelected;

		/// <summary>
		/// Kept free of duplicate IDs and sorted by ID by AddItemsToUpdateList, which
		/// GetItemsToUpdateIDs relies on for its order.
		/// </summary>
		private List<MantisItemExpanded> _itemsToUpdate = new List<MantisItemExpanded>();


        /// <summary>
        /// Null until supplied by the parameterised constructor or the GCI property; most
        /// server-backed methods here test it and do nothing while it is null.
        /// </summary>
        private GUIClientInstance _gci;
        /// <summary>
        /// Passed to error messages and query controls as their owner window.
        /// </summary>
        private IWin32Window _hwndOwner;
        /// <summary>
        /// Created once in init and never replaced, so the event subscriptions made there last for
        /// the life of the control.
        /// </summary>
        private TabManager _tabManager;
		/// <summary>
		/// Mirrors the splitter position as last reported by SplitterMoved. The SplitterDistance
		/// getter returns this cached value, not the container's live value.
		/// </summary>
		private int _splitterDistance = 200;
		#endregion
		#endregion

		#region construct/destruct...

		/// <summary>
		/// Parameterless constructor with no GUIClientInstance, so every server action is skipped
		/// until GCI is set.
		/// </summary>
		public BrowseForFotressItems()
		{

			// Must run before init, because the TabManager is given vsTabStrip1, which is created
			// here.
			InitializeComponent();
            // Replaces the designer font with the system default; vsTabStrip1 keeps the Tahoma
            // font set explicitly in InitializeComponent.
            this.Font = System.Drawing.SystemFonts.DefaultFont;
            init();
        }


        private void init()
        {
            // The TabManager receives _gci, the check-in flag and the owner only here. The
            // parameterised constructor therefore assigns those fields before calling init().
            _tabManager = new TabManager(vsTabStrip1, _gci, this._bFromCheckinDialog, this._hwndOwner);
            // These subscriptions route TabManager notifications back here: saved-query changes
            // rebuild tree nodes, checkbox changes merge or remove IDs, and link clicks open items
            // or run tag queries.
            _tabManager.NotifySavedQueryRefreshNeeded += new TabManager.SavedQueryRefreshNeeded(RefreshSavedQueryNodes);
            _tabManager.NotifyItemIDRefreshNeeded += new ItemIDAddNeeded(_tabManager_NotifyItemIDRefreshNeeded);
            _tabManager.NotifyItemIDRemoved += new ItemIDRemoveNeeded(RemoveItemID);
            _tabManager.NotifyLinkNotationLinkClicked += new LinkNotationLinkClicked(GotoItem);
            _tabManager.NotifyTagLinkClicked += new TagLinkClicked(RunTagQuery);
            // The busy pair lets content inside the tabs switch the cursor of the whole control.
            _tabManager.NotifySetBusyState += new SetBusyState(SetBusy);
            _tabManager.NotifySetUnBusyState += new SetUnBusyState(SetUnBusy);
        }

        /// <summary>
        /// Passing true for bFromCheckin both puts the TabManager in check-in mode and shows the ID
        /// panel.
        /// </summary>
        public BrowseForFotressItems(IWin32Window owner, GUIClientInstance gci, bool bFromCheckin)
        {

            InitializeComponent();
            this.Font = System.Drawing.SystemFonts.DefaultFont;
            _gci = gci;
            _bFromCheckinDialog = bFromCheckin;
            _hwndOwner = owner;

            init();
            // The ID panel is shown only when the control is hosted by the check-in dialog.
            panelBottom.Visible = this._bFromCheckinDialog;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#endregion

        #region Component Designer generated code
        /// <summary>
        /// Designer layout: panel2 fills the area above the 35-pixel bottom panel and holds the
        /// split container, with the tree on the left at 200 pixels and the tab strip on the right.
        /// The context menus built here are attached to individual nodes later, in
        /// CreateProjectTree.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseForFotressItems));
            this.panelBottom = new System.Windows.Forms.Panel();
            this.txtBugIDs = new System.Windows.Forms.TextBox();
            this.labelCurrentlySelected = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStripProject = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemAddItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemQuery = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripChild = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewProjects = new VaultClientUILib.SGTreeView();
            this.vsTabStrip1 = new VaultClientUILib.VsTabStrip();
            this.contextMenuStripQeries = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelBottom.SuspendLayout();
            this.contextMenuStripProject.SuspendLayout();
            this.contextMenuStripChild.SuspendLayout();
            this.panel2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vsTabStrip1)).BeginInit();
            this.contextMenuStripQeries.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.txtBugIDs);
            this.panelBottom.Controls.Add(this.labelCurrentlySelected);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 565);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(742, 35);
            this.panelBottom.TabIndex = 1;
            // 
            // txtBugIDs
            // 
            this.txtBugIDs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBugIDs.Location = new System.Drawing.Point(133, 6);
            this.txtBugIDs.Name = "txtBugIDs";
            this.txtBugIDs.ReadOnly = true;
            this.txtBugIDs.Size = new System.Drawing.Size(606, 20);
            this.txtBugIDs.TabIndex = 4;
            // 
            // labelCurrentlySelected
            // 
            this.labelCurrentlySelected.AutoSize = true;
            this.labelCurrentlySelected.Location = new System.Drawing.Point(4, 10);
            this.labelCurrentlySelected.Name = "labelCurrentlySelected";
            this.labelCurrentlySelected.Size = new System.Drawing.Size(123, 13);
            this.labelCurrentlySelected.TabIndex = 3;
            this.labelCurrentlySelected.Text = "Currently Selected Bugs:";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            this.imageList1.Images.SetKeyName(0, "01folderclosed.gif");
            this.imageList1.Images.SetKeyName(1, "02folderopen.gif");
            this.imageList1.Images.SetKeyName(2, "table.gif");
            // 
            // contextMenuStripProject
            // 
            this.contextMenuStripProject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemAddItem,
            this.menuItemQuery});
            this.contextMenuStripProject.Name = "contextMenuStripProject";
            this.contextMenuStripProject.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStripProject.Size = new System.Drawing.Size(124, 48);
            this.contextMenuStripProject.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStripProject_ItemClicked);
            // 
            // menuItemAddItem
            // 
            this.menuItemAddItem.Image = ((System.Drawing.Image)(resources.GetObject("menuItemAddItem.Image")));
            this.menuItemAddItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.menuItemAddItem.Name = "menuItemAddItem";
            this.menuItemAddItem.Size = new System.Drawing.Size(123, 22);
            this.menuItemAddItem.Tag = "Add";
            this.menuItemAddItem.Text = "Add Item";
            this.menuItemAddItem.ToolTipText = "Add a Work Item";
            // 
            // menuItemQuery
            // 
            this.menuItemQuery.Image = ((System.Drawing.Image)(resources.GetObject("menuItemQuery.Image")));
            this.menuItemQuery.ImageTransparentColor = System.Drawing.Color.White;
            this.menuItemQuery.Name = "menuItemQuery";
            this.menuItemQuery.Size = new System.Drawing.Size(123, 22);
            this.menuItemQuery.Tag = "Query";
            this.menuItemQuery.Text = "Query";
            this.menuItemQuery.ToolTipText = "Query for items in this project";
            // 
            // contextMenuStripChild
            // 
            this.contextMenuStripChild.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.refreshToolStripMenuItem,
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStripChild.Name = "contextMenuStripChild";
            this.contextMenuStripChild.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStripChild.Size = new System.Drawing.Size(114, 92);
            this.contextMenuStripChild.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripChild_Opening);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripMenuItem.Image")));
            this.openToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("refreshToolStripMenuItem.Image")));
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Enabled = false;
            this.editToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("editToolStripMenuItem.Image")));
            this.editToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Enabled = false;
            this.deleteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("deleteToolStripMenuItem.Image")));
            this.deleteToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.splitContainer1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(742, 565);
            this.panel2.TabIndex = 3;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeViewProjects);
            this.splitContainer1.Panel1MinSize = 30;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.vsTabStrip1);
            this.splitContainer1.Panel2MinSize = 30;
            this.splitContainer1.Size = new System.Drawing.Size(742, 565);
            this.splitContainer1.SplitterDistance = 200;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // treeViewProjects
            // 
            this.treeViewProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewProjects.HideSelection = false;
            this.treeViewProjects.ImageIndex = 0;
            this.treeViewProjects.ImageList = this.imageList1;
            this.treeViewProjects.Location = new System.Drawing.Point(0, 0);
            this.treeViewProjects.Name = "treeViewProjects";
            this.treeViewProjects.SelectedImageIndex = 0;
            this.treeViewProjects.ShowLines = false;
            this.treeViewProjects.Size = new System.Drawing.Size(200, 565);
            this.treeViewProjects.Sorted = true;
            this.treeViewProjects.StateImageList = this.imageList1;
            this.treeViewProjects.TabIndex = 0;
            this.treeViewProjects.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProjects_AfterCollapse);
            this.treeViewProjects.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProjects_AfterExpand);
            this.treeViewProjects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProjects_AfterSelect);
            this.treeViewProjects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewProjects_MouseDown);
            // 
            // vsTabStrip1
            // 
            this.vsTabStrip1.AllowDrop = true;
            this.vsTabStrip1.AutoScroll = true;
            this.vsTabStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vsTabStrip1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.vsTabStrip1.Location = new System.Drawing.Point(0, 0);
            this.vsTabStrip1.Name = "vsTabStrip1";
            this.vsTabStrip1.Size = new System.Drawing.Size(538, 565);
            this.vsTabStrip1.TabIndex = 0;
            this.vsTabStrip1.Text = "vsTabStrip1";
            this.vsTabStrip1.TabStripItemSelectionChanged += new VaultClientUILib.TabStripItemChangedHandler(this.vsTabStrip1_TabStripItemSelectionChanged);
            // 
            // contextMenuStripQeries
            // 
            this.contextMenuStripQeries.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem});
            this.contextMenuStripQeries.Name = "contextMenuStripQeries";
            this.contextMenuStripQeries.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStripQeries.Size = new System.Drawing.Size(97, 26);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("addToolStripMenuItem.Image")));
            this.addToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(96, 22);
            this.addToolStripMenuItem.Text = "Add";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            // 
            // BrowseForFotressItems
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panelBottom);
            this.Name = "BrowseForFotressItems";
            this.Size = new System.Drawing.Size(742, 600);
            this.Load += new System.EventHandler(this.BrowseForFotressItems_Load);
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.contextMenuStripProject.ResumeLayout(false);
            this.contextMenuStripChild.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vsTabStrip1)).EndInit();
            this.contextMenuStripQeries.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		#region Combined Checkin/Browse functionality

		#region events/callbacks interfaces..
		/// <summary>
		/// Raised on the UI thread as the last step of CreateProjectTree.
		/// </summary>
		public event ProjectTreeCreated NotifyProjectTreeCreated;

		/// <summary>
		/// Raised on every tree selection, with true when a node is selected.
		/// </summary>
		public event EnableDisableMenuItems NotifyEnableDisableMenuItems;
        #endregion

        #region properties...
        /// <summary>
        /// The setter moves the live splitter; the cached value follows only once SplitterMoved
        /// fires for that move.
        /// </summary>
        public int SplitterDistance
        {
            get { return _splitterDistance; }
            set
            {
                this.splitContainer1.SplitterDistance = value;
            }
        }

        /// <summary>
        /// The setter updates only this field; the TabManager keeps the owner it was given in init.
        /// </summary>
        public IWin32Window DialogOwner
        {
            get { return _hwndOwner; }
            set { _hwndOwner = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that modify it skip the de-duplication,
        /// sorting and text refresh done by AddItemsToUpdateList.
        /// </summary>
        [Browsable(false)]
        public List<MantisItemExpanded> ItemsToUpdate
        {
            get { return _itemsToUpdate; }
        }
        #endregion

		#region public member...

       

		/// <summary>
		/// Merges items by ID, never adding an ID that is already present, then sorts ascending.
		/// For example, existing 5 and 12 plus incoming 12 and 3 gives 3, 5, 12 and the text "3, 5,
		/// 12". A null list only clears and/or refreshes the text.
		/// </summary>
		public void AddItemsToUpdateList(List<MantisItemExpanded> listItems, bool bClearList, bool bSetBugIDTextBox)
		{
			// Clearing goes through ClearItemsToUpdateList, so it also unchecks every tab's
			// checkboxes before the merge.
			if(bClearList)
			{
				ClearItemsToUpdateList();
			}

			if(listItems != null)
			{
				foreach(MantisItemExpanded ibase in listItems)
				{
					// On a duplicate ID, the instance already in the list is kept and the incoming
					// one is dropped.
					if(this._itemsToUpdate.Find(m=>m.ID == ibase.ID) == null)
					{
						this._itemsToUpdate.Add(ibase);
					}
				}

				// Sorting after every merge keeps ascending ID order no matter in which order
				// items arrive.
				this._itemsToUpdate.Sort((m1,m2)=>{return m1.ID.CompareTo(m2.ID);});
			}

			if(bSetBugIDTextBox)
			{
				StringBuilder sb = new StringBuilder();
				if(this._itemsToUpdate.Count > 0)
				{
					foreach(MantisItemExpanded ix in this._itemsToUpdate)
					{
						sb.AppendFormat("{0}, ",ix.ID);
					}

					// This runs only when at least one ID was appended, so the length never goes
					// negative.
					sb.Length -= 2; //remove last ", "
				}
				this.txtBugIDs.Text = sb.ToString();
			}
		}

		/// <summary>
		/// Unchecks result checkboxes in every tab as well, so the tabs agree with the emptied
		/// list.
		/// </summary>
		public void ClearItemsToUpdateList()
		{
			this._itemsToUpdate.Clear();
			this.txtBugIDs.Text = String.Empty;
			if (_tabManager != null)
			{
				_tabManager.ClearAllCheckBoxes();
			}
		}


		/// <summary>
		/// Returns an empty array, never null, when no items are selected.
		/// </summary>
		public int[] GetItemsToUpdateIDs()
		{
			// The array length equals the list count, so an empty list gives a zero-length array;
			// the IDs come out in the list's ascending order.
			int[] ids = new int[this._itemsToUpdate.Count];
			if(this._itemsToUpdate.Count > 0)
			{
				int i=0;
				foreach(MantisItemExpanded ix in this._itemsToUpdate)
				{
					ids[i++] = ix.ID;
				}
			}
			return ids;
		}

        /// <summary>
        /// The setter stores the instance here only; BrowseForFotressItems_Load is what copies it
        /// to the TabManager.
        /// </summary>
        public GUIClientInstance GCI
        {
            get { return _gci; }
            set { _gci = value; }
        }

        /// <summary>
        /// The setter also stores the path so it can be reapplied after the background load
        /// rebuilds the tree.
        /// </summary>
        public string SelectedTreeNodePath 
        { 
            // The getter reads the tree's current selection, not the stored _strSelectedPath.
            get { return treeViewProjects.GetSelectedNodePath(); }
            set 
            { 
                _strSelectedPath = value;
                // Applied at once as well, for the case where the tree already exists.
                treeViewProjects.SetSelectedNodeByPath(_strSelectedPath);
            }
        }

        /// <summary>
        /// Paths are joined with ';'. The setter trims stray outer separators and only stores the
        /// list, which takes effect at the next tree build. Null leaves the stored list unchanged.
        /// </summary>
        public string ExpandedNodes
        {
            get
            {
                string strRet = String.Empty;

                ArrayList arrNodes = new ArrayList();
                // Every collected entry is cast to string when converted below. For example, two
                // expanded paths P1 and P2 give "P1;P2", and no expanded nodes give an empty
                // string.
                treeViewProjects.GetExpandedNodePaths(arrNodes);

                if (arrNodes.Count > 0)
                    strRet = string.Join(";", (string[])arrNodes.ToArray(typeof(string)));

                return strRet;
            }

            set
            {
                if (value != null)
                {
                    // For example, ";A;B;" is trimmed to "A;B" and split into A and B. An empty
                    // string splits into a single empty entry.
                    string strTrimmed = value.Trim(new Char[] { ';' });
                    string[] arrPaths = strTrimmed.Split(';');
                    _expandedPaths = new ArrayList(arrPaths);
                }

            }
        }


		public void SelectAll()
		{
			// Delegates to the TabManager; this control's ID list changes only if the TabManager
			// then raises its item-ID events.
			if (_tabManager != null)
			{
				_tabManager.SelectAllResultItems();
			}
		}

		/// <summary>
		/// Write-only. It shows the bottom ID panel only in check-in mode.
		/// </summary>
		public bool FromCheckinDialog
		{
			set
			{
				this._bFromCheckinDialog = value; 
				panelBottom.Visible = this._bFromCheckinDialog;
			}
		}
		#endregion
		#endregion

        /// <summary>
        /// Equality by ID alone, the same rule AddItemsToUpdateList uses when merging.
        /// </summary>
        private static bool HasSameItemID(MantisItemExpanded item1, MantisItemExpanded item2)
        {
            return item1.ID == item2.ID;
        }

		/// <summary>
		/// The tree is built asynchronously. The wait cursor set here is reset by CreateProjectTree
		/// or, on failure, by SetUnBusy.
		/// </summary>
		public void LoadFortressTree()
		{
            // A null instance or a failed connection check starts no load and leaves the current
            // tree as it is.
            if (_gci != null && _gci.CheckDragnetConnection(this.Parent, true))
            {
                this.Cursor = Cursors.WaitCursor;
                // Projects are fetched off the UI thread; GetProjectTreeInBackground then has the
                // tree itself built back on the UI thread.
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(GetProjectTreeInBackground));
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
		}


        /// <summary>
        /// Counts top-level nodes, which are active projects only. It stays 0 until the background
        /// load has built the tree.
        /// </summary>
        public int GetProjectCount()
        {
            int nCount = 0;

            if(treeViewProjects != null && treeViewProjects.Nodes != null)
            {
                nCount = treeViewProjects.Nodes.Count;
            }

            return nCount;
        }

		private void BrowseForFotressItems_Load(object sender, System.EventArgs e)
		{
            // GCI may have been set through the property after construction, so it is pushed to
            // the TabManager again before the tree loads.
            _tabManager.GCI = this._gci;
            this.SuspendLayout();

            LoadFortressTree();
            // The background build is marshalled onto the UI thread, so it cannot run before this
            // handler finishes and the sorter is in place.
            this.treeViewProjects.TreeViewNodeSorter = new FortressTreeNodeSorter();

            this.ResumeLayout();
		}


        /// <summary>
        /// Opens a results tab for a clicked tag link and, when a node is selected, stores the
        /// query as that node tag's QueryFilter.
        /// </summary>
        private void RunTagQuery(MantisItemQueryFilter query, string strTag)
        {
            FortressNodeTag ft = null;
            if (treeViewProjects.SelectedNode != null)
                ft = (FortressNodeTag)treeViewProjects.SelectedNode.Tag;

            GUIClientQueryResults qr = new GUIClientQueryResults(
                this._gci, query, _tabManager, (FortressTreeNode)this.treeViewProjects.SelectedNode, QueryActionType.None);
            if (ft != null)
                ft.QueryFilter = query;
         
            // With no selected node, the tab is filed under an empty project name.
            _tabManager.ShowTab("Query Results", ft != null ? ft.ProjectName : String.Empty, qr,
                TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, strTag, FormMode.Results));
        }


        private void SetBusy()
        {
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Raised by the TabManager and also used by GetProjectTreeInBackground to restore the
        /// cursor when the project fetch fails.
        /// </summary>
        private void SetUnBusy()
        {
            this.Cursor = Cursors.Default;
        }


		/// <summary>
		/// Because IDs are unique in the list, removing the first match removes the item. The text
		/// is then rebuilt in list order, for example "3, 12". Result-tab checkboxes are not
		/// touched here.
		/// </summary>
		private void RemoveItemID(int id)
		{
			string sbugIds = string.Empty;
			MantisItemExpanded ibaseToRemove = null;
			foreach(MantisItemExpanded ibase in this._itemsToUpdate)
			{
				if(ibase.ID == id)
				{
					ibaseToRemove = ibase;
					break;
				}
			}

			if(ibaseToRemove != null)
			{
				this._itemsToUpdate.Remove(ibaseToRemove);
			}
			
			// The remaining list is already sorted, so rebuilding the text in list order keeps the
			// IDs ascending.
			foreach(MantisItemExpanded ib in this._itemsToUpdate)
			{
				if(sbugIds.Length > 0)
				{
					sbugIds += ", ";
				}
				sbugIds += ib.ID.ToString();
			}
		
			this.txtBugIDs.Text = sbugIds;
	
			
		}

		/// <summary>
		/// Merges without clearing and refreshes the text, so items checked in a tab join those
		/// already chosen.
		/// </summary>
		private void _tabManager_NotifyItemIDRefreshNeeded(List<MantisItemExpanded> bugs)
		{
			string sBugIds = String.Empty;
			AddItemsToUpdateList(bugs, false, true);
		}



        public bool CheckForUnsavedItems()
        {
            return _tabManager.CheckForUnsavedItems();

        }

        /// <summary>
        /// If the item belongs to a project other than the selected one (compared
        /// case-insensitively), that project is selected first so the tab is filed under it. The
        /// title reads like "Item 42 - &lt;type&gt;".
        /// </summary>
        public void GotoItem(int itemid)
        {
            this.Cursor = Cursors.WaitCursor;
            if (_gci != null)
            {
                MantisItemFullDetail item = null;
                // Leaves item null when the ID yields no details, which sends control to the error
                // message below.
                _gci.ListDragnetItemFullDetails(itemid, out item);
                if (item != null)
                {
                    AddEditItemControl2 addEdit = new AddEditItemControl2(
                        FormMode.Edit, item, item.ProjectID, _gci);

                    addEdit.Dock = DockStyle.Fill;
                    string strTitle = string.Format("Item {1} - {0}", item.Type, item.ID);
                    if (this.treeViewProjects.SelectedNode == null ||
                        ((FortressTreeNode)this.treeViewProjects.SelectedNode).ProjectName.ToLower() != item.Project.ToLower())
                    {
                        treeViewProjects.SetSelectedNodeByPath(item.Project);
                    }

                    // The document string is built from the node selected after any project switch
                    // above, so the tab is keyed to the item's own project.
                    _tabManager.ShowTab(strTitle, item.Project, addEdit,
                        TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, item.ID.ToString(), FormMode.Edit));
                }
                else
                {
                    _gci.ShowErrorMessage(string.Format("Item {0} either doesn't exist or you do not have permission to view it.", itemid), _hwndOwner);
                }
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Input that Int32.TryParse accepts, including surrounding spaces or a sign, is treated as
        /// an item ID. Anything else becomes a keyword search, limited to the selected project when
        /// its PID is nonzero.
        /// </summary>
        public void ShowGotoItemOrKeywordResults(string p)
        {
            this.Cursor = Cursors.WaitCursor;

            if (_gci != null)
            {
                FortressNodeTag n = null;
                GotoType gtype = GotoType.Keyword;
                int iItemID = -1;
                if (treeViewProjects.SelectedNode != null)
                    n = (FortressNodeTag)treeViewProjects.SelectedNode.Tag;
                
                // For example, " 42 " and "-7" parse and take the item-ID path, while "42a" or
                // "99999999999", which overflows Int32, fail and become keyword searches.
                bool bItemID = Int32.TryParse(p, out iItemID);

                if(bItemID)
                {
                  gtype = GotoType.ItemID;
                }
                else
                {
                    gtype = GotoType.Keyword;
                }

        
                GUIClientQueryResults qr = null;

                if(gtype == GotoType.ItemID)
                {
                    // The item-ID path hands the parsed number to the results control and stores
                    // no filter on the node tag.
                    qr = new GUIClientQueryResults(
             this._gci, iItemID, _tabManager, (FortressTreeNode)this.treeViewProjects.SelectedNode,
                      QueryActionType.ItemID);
                }
                else
                {
                    MantisItemQueryFilter query = new MantisItemQueryFilter();
                    query.KeywordAreas = 15;
                    query.Keywords = p;


                    // With no selection, or a tag whose PID is 0, ProjectLevelFilterID is left
                    // unset.
                    if (n != null && n.PID != 0)
                    {
                        query.ProjectLevelFilterID = n.PID;
                    }
		            // Results are sorted by Priority first, then by Item ID.
		            MantisItemQuerySort s1 = new MantisItemQuerySort( "Priority", false);
		            MantisItemQuerySort s2 = new MantisItemQuerySort( "Item ID", true);
		            query.Sorts = new MantisItemQuerySort[] {s1, s2};
                    qr = new GUIClientQueryResults(
                        this._gci, query, _tabManager, (FortressTreeNode)this.treeViewProjects.SelectedNode,
                        QueryActionType.None);

                    // Only keyword searches are stored on the node tag; item-ID lookups leave the
                    // tag's filter as it was.
                    if (n != null)
                        n.QueryFilter = query;

                }
         
                _tabManager.ShowTab("Query Results", n != null ? n.ProjectName : String.Empty, qr,
                    TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, p, FormMode.Results));
    
            }
            
            this.Cursor = Cursors.Default;
        }
        public void Save()
        {
            _tabManager.Save();
        }

        /// <summary>
        /// Requires a selected node whose Tag is a FortressNodeTag: its PID scopes the new query
        /// and its project name files the tab.
        /// </summary>
        public void ShowQuery()
        {
            if (_gci != null)
            {
                GuiClientQueryControl query = new GuiClientQueryControl(null,
                    ((FortressNodeTag)treeViewProjects.SelectedNode.Tag).PID, FormMode.Add, _tabManager, _gci,
                    (FortressTreeNode)this.treeViewProjects.SelectedNode, _hwndOwner);

                _tabManager.ShowTab("New Query", ((FortressNodeTag)treeViewProjects.SelectedNode.Tag).ProjectName, query,
                    TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, "query", FormMode.Add));

            }
        }

        /// <summary>
        /// Has the same precondition as ShowQuery; layout is suspended while the editor is created
        /// and its tab is added.
        /// </summary>
        public void AddItem()
        {
            if (_gci != null)
            {
                this.SuspendLayout();
                _tabManager.ShowTab("New Item", ((FortressNodeTag)treeViewProjects.SelectedNode.Tag).ProjectName,
                    new AddEditItemControl2(FormMode.Add, ((FortressNodeTag)treeViewProjects.SelectedNode.Tag).PID, _gci),
                    TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, "additem", FormMode.Add));
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Rebuilds the children of a "Queries" container from scratch. The Open and My Open nodes
        /// and their tags must stay in step with the layout built in CreateProjectTree.
        /// </summary>
        private void CreateQueryNodes(FortressTreeNode queryNode)
        {
            if (_gci != null)
            {
                FortressNodeTag p = (FortressNodeTag)queryNode.Tag;

                // Clearing first means repeated refreshes rebuild the list instead of appending
                // duplicates.
                queryNode.Nodes.Clear();

                List<FortressTreeNode> arr = new List<FortressTreeNode>();

                QueryTreeNode open = new QueryTreeNode(QueryActionType.Open, _gci, "Open", p.ProjectName);
                open.Tag = new FortressNodeTag(-1, p.PID, p.ProjectName);
                open.ContextMenuStrip = contextMenuStripChild;
                arr.Add(open);

                QueryTreeNode myopen = new QueryTreeNode(QueryActionType.MyOpen, _gci, "My Open", p.ProjectName);
                myopen.Tag = new FortressNodeTag(-1, p.PID, p.ProjectName);
                myopen.ContextMenuStrip = contextMenuStripChild;
                arr.Add(myopen);


                SavedQuery[] queries = null;
                // Saved queries are fetched by the container's PID; a null result leaves only the
                // Open and My Open nodes.
                _gci.ListSavedDragnetQueries(p.PID, ref queries);

                if (queries != null)
                {
                    foreach (SavedQuery q in queries)
                    {
                        QueryTreeNode qnode = new QueryTreeNode(QueryActionType.SavedQuery, _gci, q.Name, p.ProjectName);
                        qnode.Tag = new FortressNodeTag(q.QueryID, p.PID, p.ProjectName);
                        qnode.ContextMenuStrip = contextMenuStripChild;
                        arr.Add(qnode);
                    }
                }

                // All children are added in one AddRange call after the list is complete.
                queryNode.Nodes.AddRange(arr.ToArray());
            }
        }

        /// <summary>
        /// Finds the project whose tag has this PID, then its child named "Queries"
        /// (case-insensitive), and rebuilds that child's saved-query list.
        /// </summary>
        private void RefreshSavedQueryNodes(int pid)
        {
            // The BeginUpdate and EndUpdate pair suppresses repainting while the saved-query
            // children are rebuilt.
            this.treeViewProjects.BeginUpdate();
            FortressTreeNode node = null;

            for (int i = 0; i < treeViewProjects.Nodes.Count; i++)
            {
                // Every root is cast to ProjectTreeNode, which holds for trees built by
                // CreateProjectTree.
                ProjectTreeNode p = (ProjectTreeNode)treeViewProjects.Nodes[i];
                FortressNodeTag fp = (FortressNodeTag)p.Tag;

                if (fp.PID == pid)
                {
                    foreach (FortressTreeNode q in p.Nodes)
                    {
                        if (String.Compare(q.Text, "Queries", true) == 0)
                        {
                            node = q;
                            // This break leaves only the inner loop; the outer loop keeps scanning
                            // the remaining projects.
                            break;
                        }
                    }
                }
            }
            CreateQueryNodes(node);
            this.treeViewProjects.EndUpdate();
		}

		#region Test async load
		/// <summary>
		/// Parameterless delegate used to marshal CreateProjectTree and SetUnBusy onto the UI
		/// thread.
		/// </summary>
		private delegate void TimerCompleteCallBack();
		
		/// <summary>
		/// Runs on a thread-pool thread. Invoke is synchronous, so _mProjects is fully written
		/// before CreateProjectTree reads it on the UI thread, and the worker waits until the tree
		/// is built.
		/// </summary>
		private void GetProjectTreeInBackground(object o)
		{
            // The connection is checked again on the worker thread, this time passing this control
            // rather than its Parent.
            if (_gci != null && _gci.CheckDragnetConnection(this))
            {
                _mProjects = null;
                if (_gci.GetDragnetProjectsAndRefresh(_hwndOwner, out _mProjects))
                {     
                    // On the pool thread this is true once the handle exists; the direct call
                    // covers the case where it is not.
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new TimerCompleteCallBack(CreateProjectTree));
                    }
                    else
                    {
                        CreateProjectTree();
                    }
                }
                else
                {
                    if (this.InvokeRequired)
                    {
                        // When the project list cannot be fetched, this restores the cursor that
                        // LoadFortressTree set to waiting.
                        this.Invoke(new TimerCompleteCallBack(SetUnBusy));
                    }
                    else
                    {
                        SetUnBusy();
                    }
                }
	        }
        }

        /// <summary>
        /// Written by the worker thread and read by CreateProjectTree on the UI thread; the
        /// synchronous Invoke orders the write before the read.
        /// </summary>
        private MantisProject[] _mProjects;

		/// <summary>
		/// Builds one node per active project, with a "Queries" container (Open, My Open, then
		/// saved queries) and a "Recent" container (Additions, Updates, Comments). Built-in nodes
		/// carry a query ID of -1. Only saved queries carry their real QueryID, which is what
		/// enables Edit and Delete.
		/// </summary>
		private void CreateProjectTree()
		{
            if (_gci != null)
            {
                this.treeViewProjects.BeginUpdate();

                // Clearing drops every previous node, so expansion and selection are restored
                // below from the stored fields rather than kept.
                this.treeViewProjects.Nodes.Clear();

                // Inactive projects get no node, which is why GetProjectCount counts only active
                // ones.
                foreach (MantisProject p in _mProjects)
                {
                    if (p.Active)
                    {
                        List<FortressTreeNode> arr = new List<FortressTreeNode>();

                        QueryTreeNode open = new QueryTreeNode(
                            QueryActionType.Open, _gci, "Open", p.Name);
                        open.Tag = new FortressNodeTag(-1, p.ID, p.Name);
                        open.ContextMenuStrip = this.contextMenuStripChild;
                        arr.Add(open);

                        QueryTreeNode myopen = new QueryTreeNode(
                            QueryActionType.MyOpen, _gci, "My Open", p.Name);
                        myopen.Tag = new FortressNodeTag(-1, p.ID, p.Name);
                        myopen.ContextMenuStrip = this.contextMenuStripChild;
                        arr.Add(myopen);

                        SavedQuery[] queries = null;
                        // One saved-query request is made per active project, and because this
                        // method runs through Invoke, each request runs on the UI thread.
                        _gci.ListSavedDragnetQueries(p.ID, ref queries);

                        if (queries != null)
                        {
                            foreach (SavedQuery q in queries)
                            {
                                QueryTreeNode qnode = new QueryTreeNode(QueryActionType.SavedQuery, _gci, q.Name, p.Name);
                                qnode.Tag = new FortressNodeTag(q.QueryID, p.ID, p.Name);
                                qnode.ContextMenuStrip = this.contextMenuStripChild;
                                arr.Add(qnode);
                            }
                        }

                        ContainerNode queryNode = new ContainerNode(
                            "Queries", p.Name, arr.ToArray());
                        // Query containers get the "Add" menu for new queries. Project nodes get
                        // Add Item and Query. The Recent container gets no menu.
                        queryNode.ContextMenuStrip = this.contextMenuStripQeries;
                        queryNode.Tag = new FortressNodeTag(-1, p.ID, p.Name);

                        QueryTreeNode recentAddNode = new QueryTreeNode(
                            QueryActionType.RecentAdds, _gci, "Additions", p.Name);
                        recentAddNode.Tag = new FortressNodeTag(-1, p.ID, p.Name);
                        recentAddNode.ContextMenuStrip = this.contextMenuStripChild;

                        QueryTreeNode recentUpdateNode = new QueryTreeNode(
                            QueryActionType.RecentUpdates, _gci, "Updates", p.Name);
                        recentUpdateNode.Tag = new FortressNodeTag(-1, p.ID, p.Name);
                        recentUpdateNode.ContextMenuStrip = this.contextMenuStripChild;

                        QueryTreeNode recentCommentNode = new QueryTreeNode(
                            QueryActionType.RecentComments, _gci, "Comments", p.Name);
                        recentCommentNode.Tag = new FortressNodeTag(-1, p.ID, p.Name);
                        recentCommentNode.ContextMenuStrip = this.contextMenuStripChild;

                        ContainerNode recentNode = new ContainerNode(
                            "Recent", p.Name, new QueryTreeNode[] { recentAddNode, recentUpdateNode, recentCommentNode });
                        recentNode.Tag = new FortressNodeTag(-1, p.ID, p.Name);

                        // Each project node gets exactly two children, Queries then Recent;
                        // RefreshSavedQueryNodes later finds the first by its text.
                        ProjectTreeNode projNode = new ProjectTreeNode(p.Name, _gci, new ContainerNode[] { queryNode, recentNode });
                        projNode.Tag = new FortressNodeTag(-1, p.ID, p.Name);
                        projNode.ContextMenuStrip = this.contextMenuStripProject;
                        this.treeViewProjects.Nodes.Add(projNode);
                    }
                }
                this.Cursor = Cursors.Default;
                this.treeViewProjects.EndUpdate();

                // Expanded paths and the selected path are applied only after the nodes exist,
                // which is why the ExpandedNodes and SelectedTreeNodePath setters store them in
                // fields first.
                treeViewProjects.SetExpandedNodePaths(_expandedPaths);

                if (_strSelectedPath != null && _strSelectedPath != String.Empty)
                {
                    treeViewProjects.SetSelectedNodeByPath(_strSelectedPath);
                }
                else
                {
                    // With no stored path, the first root is selected. Because the tree is sorted,
                    // that is the first project in sort order, not the first project returned by
                    // the server.
                    if (this.treeViewProjects.Nodes != null &&
                        this.treeViewProjects.Nodes.Count > 0 &&
                        this.treeViewProjects.Nodes[0] != null)
                    {
                        this.treeViewProjects.SelectedNode = this.treeViewProjects.Nodes[0];
                    }
                }

                // A restored path may select a container node, in which case no tab is opened
                // here.
                if (this.treeViewProjects.SelectedNode is QueryTreeNode ||
                    this.treeViewProjects.SelectedNode is ProjectTreeNode)
                {
                    ((FortressTreeNode)this.treeViewProjects.SelectedNode).ShowTabPage(_tabManager);
                }

                // Raised only after the tree is built, expanded and selected, and after the
                // initial tab is shown.
                if (this.NotifyProjectTreeCreated != null)
                {
                    NotifyProjectTreeCreated();
                }

            }
            
		}



		#endregion

		#region fortress tree events

		private void close_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{

		}

		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Dispose();
		}


		private void vsTabStrip1_TabStripItemSelectionChanged(TabStripItemChangedEventArgs e)
		{
			if(e.Item != null)
			{
				if(e.ChangeType == VsTabStripItemChangeTypes.SelectionChanged)
				{
					VsTabStripItem item = e.Item;
				}
			}
		}

		private void splitContainer1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			_splitterDistance = splitContainer1.SplitterDistance;
		}

		/// <summary>
		/// Dispatches on the Tag strings set in InitializeComponent. An item with any other tag
		/// does nothing.
		/// </summary>
		private void contextMenuStripProject_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
            // The selected node is the right-clicked project, because treeViewProjects_MouseDown
            // selects it before the menu opens.
            if (_gci != null)
            {
                FortressNodeTag n = (FortressNodeTag)this.treeViewProjects.SelectedNode.Tag;

                // Both menu items carry string tags; an item with no Tag gives null here and
                // matches no case.
                string s = ((string)e.ClickedItem.Tag);

                switch (s)
                {
                    case "Add":
                        AddEditItemControl2 addedit = new AddEditItemControl2(
                            FormMode.Add, n.PID, _gci);
                        _tabManager.ShowTab("New Item", n.ProjectName, addedit,
                            TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, "additem", FormMode.Add));
                        break;
                    case "Query":
                        GuiClientQueryControl query = new GuiClientQueryControl(null,
                            n.PID, FormMode.Add, _tabManager, _gci,
                            (FortressTreeNode)this.treeViewProjects.SelectedNode, _hwndOwner);
                        _tabManager.ShowTab("Query", n.ProjectName, query,
                            TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, "query", FormMode.Add));
                        break;
                }

            }
        }

        /// <summary>
        /// The child menu is attached only to QueryTreeNode instances, so the selected node here is
        /// a query node whose tab is reopened.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            FortressTreeNode t = (FortressTreeNode)this.treeViewProjects.SelectedNode;
            t.ShowTabPage(_tabManager);
        }

        private void treeViewProjects_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// GetNodeAt gives null when the click is not on a node, and the cast of null succeeds,
			// so the check below handles it.
			FortressTreeNode n = (FortressTreeNode)treeViewProjects.GetNodeAt(e.X, e.Y);
			// a right click selects the node whose menu opens: the menus act on the selected node
			if (n != null && e.Button == MouseButtons.Right)
				treeViewProjects.SelectedNode = n;
		}


		/// <summary>
		/// Edit and Delete apply only to saved queries. Built-in query nodes carry a QID of -1, so
		/// both items are disabled for them.
		/// </summary>
		private void contextMenuStripChild_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Any QID above 0 counts as a saved query; -1 and 0 both disable Edit and Delete.
			FortressNodeTag n = (FortressNodeTag)this.treeViewProjects.SelectedNode.Tag;
			if (n.QID > 0)
			{
				editToolStripMenuItem.Enabled = true;
				deleteToolStripMenuItem.Enabled = true;
			}
			else 
			{
				editToolStripMenuItem.Enabled = false;
				deleteToolStripMenuItem.Enabled = false;
			}
		}



		/// <summary>
		/// A fetch failure is reported, and no tab opens when no query was loaded.
		/// </summary>
		private void editToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            if (_gci != null)
            {
                FortressNodeTag n = (FortressNodeTag)this.treeViewProjects.SelectedNode.Tag;
                SavedQuery query = null;
                try
                {
                    _gci.GetDragnetSavedQuery(n.QID, ref query);
                }
                catch (Exception ex)
                {
                    _gci.ShowIssueTrackingCommandException(ex, _hwndOwner);
                }

                GuiClientQueryControl queryControl = new GuiClientQueryControl(query,
                    n.PID, FormMode.Edit, _tabManager, _gci,
                    (FortressTreeNode)this.treeViewProjects.SelectedNode, _hwndOwner);
                if (query != null)
                {
                    // The tab is titled with the saved query's name and keyed by its QID in edit
                    // mode.
                    _tabManager.ShowTab(query.Name, n.ProjectName, queryControl,
                        TabDocumentString.GetDocumentString((FortressTreeNode)this.treeViewProjects.SelectedNode, n.QID.ToString(), FormMode.Edit));
                }
            }
        }
        private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (_gci != null)
            {
                FortressNodeTag n = (FortressNodeTag)this.treeViewProjects.SelectedNode.Tag;
                // The saved-query nodes are rebuilt only when the delete reports success.
                if (_gci.DeleteQuery(n.QID))
                {
                    RefreshSavedQueryNodes(n.PID);
                }
            }
		}

		/// <summary>
		/// Also the handler behind the child menu's Refresh item.
		/// </summary>
		public void RefreshQuery()
		{
			_tabManager.RefreshQuery();
		}

		public void SaveAll()
		{
			_tabManager.SaveAll();
		}

		/// <summary>
		/// Expand and collapse both call the same method, which picks the image from the node's
		/// current state.
		/// </summary>
		private void treeViewProjects_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			((FortressTreeNode)e.Node).SetExpandedImage();
		}

		/// <summary>
		/// Reuses ShowQuery, so the new query is scoped to the selected Queries container, whose
		/// tag carries its project's ID.
		/// </summary>
		private void addToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQuery();
		}

		private void treeViewProjects_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			((FortressTreeNode)e.Node).SetExpandedImage();
		}

		/// <summary>
		/// Tab navigation is delegated to the TabManager for hosts in the same assembly.
		/// </summary>
		internal void GotoNextTab()
		{
			_tabManager.GotoNextTab();
		}

		internal void GotoPrevTab()
		{
			_tabManager.GotoPrevTab();
		}

		/// <summary>
		/// Tabs open only for query and project nodes. Selecting a container node changes only the
		/// menu state.
		/// </summary>
		private void treeViewProjects_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Raised before the connection check, so menu state updates even when the server is
			// unreachable.
			if(this.NotifyEnableDisableMenuItems != null)
			{
				NotifyEnableDisableMenuItems(this.treeViewProjects.SelectedNode != null);
			}

            if (_gci != null && _gci.CheckDragnetConnection(this, false))
            {
                if (treeViewProjects.SelectedNode is QueryTreeNode
                    || treeViewProjects.SelectedNode is ProjectTreeNode)
                {
                    FortressTreeNode fNode = (FortressTreeNode)treeViewProjects.SelectedNode;
                    string strText = String.Empty;
                    // Every selection of a query or project node reopens its tab through the node
                    // itself.
                    fNode.ShowTabPage(_tabManager);
                }
            }
        }

		internal void CloseTab()
		{
			_tabManager.CloseTab();
		}

        /// <summary>
        /// -1 means recheck the connection, 1 means connected, and any other value means
        /// disconnected. Tabs are updated only when connected and only once the control's handle
        /// exists.
        /// </summary>
        public void ConnectionStateHasChanged(int nCheckDragnetConnection)
        {
            // For example, -1 with a reachable server gives true, 1 gives true, and 0 or 2 give
            // false.
            bool bEnable = false;
            if (nCheckDragnetConnection == -1)
                bEnable = _gci.CheckDragnetConnection(this.Parent, false);
            else if (nCheckDragnetConnection == 1)
                bEnable = true;

            if (this.Created)
            {
                // When not connected, every tab keeps its current IsValid value.
                if(bEnable)
                {
                    // The current connection's base URL is compared with the origin URL each tab
                    // recorded.
                    string strsURLTail = _gci.Connection.DragnetURLBase;
                    foreach(VsTabStripItem i in _tabManager.TabStrip.Items)
                    {
                        // A tab stays valid only if it came from the server now connected,
                        // compared case-insensitively.
                        i.IsValid = String.Compare(strsURLTail, i.ServerOriginURL, true) == 0;
                    }
                }
            }
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RefreshQuery();
        }

		#endregion
    }
}
