/*
 * Provides a dockable pane that hosts a work-item browser control beneath a toolbar whose buttons
 * and Enter key pass straight through to that control (save, save all, refresh query, new query,
 * add item, go to item or keyword). Toolbar enabling goes through EnableVaultProControls, which
 * starts the toolbar disabled and forces it off whenever the control reports no projects. When
 * built with a client instance, the pane listens for connection state changes until disposal:
 * connected or logged-in states reload the tree and pass a network check result to the control,
 * and other states disable the toolbar. A user close hides the pane while HideOnClose is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;

namespace VaultGUIClient {
    internal class DockContentBrowseFortressItems : VaultDockPane {
        #region Class Level Members

        /// <summary>
        /// Lets Dispose remove the connection listener once, even if Dispose(true) runs again.
        /// </summary>
        private bool _bIsDisposed;

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton tsBtnSave;
        private ToolStripButton tsBtnSaveAll;
        private ToolStripButton tsBtnRefresh;
        private ToolStripButton tsBtnAdd;
        private ToolStripLabel tsLblGoto;
        private ToolStripTextBox tsTxtGoto;
        private ToolStripButton tsBtnHelp;
        private ToolStripButton tsBtnQry;
        private BrowseForFotressItems browseForFortressItems;
        private ToolStripButton toolStripButtonGoto;

        #endregion Class Level Members

        #region Class Constructors

        public DockContentBrowseFortressItems() {
            InitializeComponent();
            EnableVaultProControls(false);
        }

        /// <summary>
        /// With a null gci the control gets no client, no dialog owner and no listener, so only the
        /// control's own notifications can enable the toolbar.
        /// </summary>
        public DockContentBrowseFortressItems(GUIClientInstance gci) {
            InitializeComponent();
            BrandingHelpers.BrandForm(this);

            // Configure the Browse For Vault Professional Work Items control
            browseForFortressItems.GCI = gci;
            browseForFortressItems.FromCheckinDialog = false;

            //First see if GCI is NULL
            if (gci != null) {
                browseForFortressItems.DialogOwner = gci.DialogOwner;
                // This registration is paired with removeListener in Dispose; both need the same
                // event type.
                gci.EventEngine.addListener(this, typeof (ConnectionStateChangedEvent));
            }
            EnableVaultProControls(false);
        }

        #endregion Class Constructors

        #region ClassMethods

        /// <summary>
        /// Layout stays suspended for the whole user resize so the docked control is not laid out
        /// at each intermediate size; OnResizeEnd must resume it.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e) {
            this.SuspendLayout();
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e) {
            base.OnResizeEnd(e);
            this.ResumeLayout();
        }

        /// <summary>
        /// Any exception from GetProjectCount is swallowed and counts as zero projects, so a
        /// request to enable turns into disabling; for example bEnabled true with 0 projects leaves
        /// every item below disabled. The Help button and the Goto search button are never touched
        /// here.
        /// </summary>
        private void EnableVaultProControls(bool bEnabled) {
            int intNumProjects = 0;
            try {
                intNumProjects = browseForFortressItems.GetProjectCount();
            }
            catch {
            }

            if (bEnabled && intNumProjects == 0) {
                bEnabled = false;
            }

            tsBtnAdd.Enabled = bEnabled;
            tsBtnQry.Enabled = bEnabled;
            tsBtnRefresh.Enabled = bEnabled;

            tsBtnSave.Enabled = bEnabled;
            tsBtnSaveAll.Enabled = bEnabled;

            tsLblGoto.Enabled = bEnabled;
            tsTxtGoto.Enabled = bEnabled;
        }

        #endregion Class Methods

        #region Events

        /// <summary>
        /// Only user-initiated closes become a hide; other close reasons go ahead and close the
        /// pane.
        /// </summary>
        protected void DockContentBrowseFortressItems_FormClosing(object sender, FormClosingEventArgs e) {
            if (HideOnClose && e.CloseReason == CloseReason.UserClosing) {
                // Hide the dock content
                e.Cancel = true;
                Hide();
            }
        }

        //Listen for event for failed login/connection and disable controls if needed
        private void HandleEvent(ConnectionStateChangedEvent e) {
            // Every state other than Connected and LoggedIn disables the toolbar.
            if (e.NewState != ConnectionStateType.Connected && e.NewState != ConnectionStateType.LoggedIn) {
                EnableVaultProControls(false);
                return;
            }

            //Connection is valid, enable VaultProControls (will check if projects exist to disable or not)
            if (e.NewState == ConnectionStateType.Connected || e.NewState == ConnectionStateType.LoggedIn) {
                // The tree is reloaded first, then the network check result (false when the
                // control has no client) is passed on as 1 or 0; the toolbar itself is not enabled
                // here but by the notification handlers below.
                bool bValidNetworkConnection = false;
                if (browseForFortressItems != null) {
                    browseForFortressItems.LoadFortressTree();
                    if (browseForFortressItems.GCI != null) {
                        bValidNetworkConnection = browseForFortressItems.GCI.CheckDragnetConnection(
                            browseForFortressItems.GCI.DialogOwner, true);
                    }
                    browseForFortressItems.ConnectionStateHasChanged(bValidNetworkConnection ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Enables only when the control has a client and CheckDragnetConnection, owned by Parent,
        /// succeeds; a project count of zero still disables.
        /// </summary>
        private void browseForFortressItems_NotifyProjectTreeCreated() {
            EnableVaultProControls(browseForFortressItems.GCI != null &&
                                   browseForFortressItems.GCI.CheckDragnetConnection(Parent, true));
        }

        private void browseForFortressItems_NotifyEnableDisableMenuItems(bool bEnable) {
            EnableVaultProControls(bEnable);
        }

        private void tsBtnSave_Click(object sender, EventArgs e) {
            browseForFortressItems.Save();
        }

        private void tsBtnSaveAll_Click(object sender, EventArgs e) {
            browseForFortressItems.SaveAll();
        }

        private void tsBtnRefresh_Click(object sender, EventArgs e) {
            browseForFortressItems.RefreshQuery();
        }

        private void tsBtnQry_Click(object sender, EventArgs e) {
            browseForFortressItems.ShowQuery();
        }

        private void tsBtnAdd_Click(object sender, EventArgs e) {
            browseForFortressItems.AddItem();
        }

        /// <summary>
        /// Enter runs the same search as the Goto button and is marked handled; every other key
        /// passes through unchanged.
        /// </summary>
        private void tsTxtGoto_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                this.browseForFortressItems.ShowGotoItemOrKeywordResults(this.tsTxtGoto.Text);
                e.Handled = true;
                return;
            }
        }

        private void toolStripButtonGoto_Click(object sender, EventArgs e) {
            this.browseForFortressItems.ShowGotoItemOrKeywordResults(this.tsTxtGoto.Text);
            return;
        }

        #endregion Events

        #region IDisposable Members

        /// <summary>
        /// components is disposed on each disposing call, but the listener is removed only on the
        /// first one and only if the control and its client still exist.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }

                if (!_bIsDisposed) {
                    _bIsDisposed = true;
                    if (browseForFortressItems != null && browseForFortressItems.GCI != null) {
                        //Remove Listener
                        browseForFortressItems.GCI.EventEngine.removeListener(this, typeof (ConnectionStateChangedEvent));
                    }
                }
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable Members

        #region Code Generated By Windows Form Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DockContentBrowseFortressItems));
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.tsBtnSave = new System.Windows.Forms.ToolStripButton();
            this.tsBtnSaveAll = new System.Windows.Forms.ToolStripButton();
            this.tsBtnRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsBtnQry = new System.Windows.Forms.ToolStripButton();
            this.tsBtnAdd = new System.Windows.Forms.ToolStripButton();
            this.tsLblGoto = new System.Windows.Forms.ToolStripLabel();
            this.tsTxtGoto = new System.Windows.Forms.ToolStripTextBox();
            this.tsBtnHelp = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonGoto = new System.Windows.Forms.ToolStripButton();
            this.browseForFortressItems = new VaultClientPresentationLib.BrowseForFotressItems();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnSave,
            this.tsBtnSaveAll,
            this.tsBtnRefresh,
            this.tsBtnQry,
            this.tsBtnAdd,
            this.tsLblGoto,
            this.tsTxtGoto,
            this.tsBtnHelp,
            this.toolStripButtonGoto});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(825, 25);
            this.tsMain.TabIndex = 0;
            // 
            // tsBtnSave
            // 
            this.tsBtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnSave.Image")));
            this.tsBtnSave.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtnSave.Name = "tsBtnSave";
            this.tsBtnSave.Size = new System.Drawing.Size(23, 22);
            this.tsBtnSave.Text = "Save";
            this.tsBtnSave.ToolTipText = "Save Changes";
            this.tsBtnSave.Click += new System.EventHandler(this.tsBtnSave_Click);
            // 
            // tsBtnSaveAll
            // 
            this.tsBtnSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnSaveAll.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnSaveAll.Image")));
            this.tsBtnSaveAll.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtnSaveAll.Name = "tsBtnSaveAll";
            this.tsBtnSaveAll.Size = new System.Drawing.Size(23, 22);
            this.tsBtnSaveAll.Text = "Save All";
            this.tsBtnSaveAll.ToolTipText = "Save all changes";
            this.tsBtnSaveAll.Click += new System.EventHandler(this.tsBtnSaveAll_Click);
            // 
            // tsBtnRefresh
            // 
            this.tsBtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnRefresh.Image")));
            this.tsBtnRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtnRefresh.Name = "tsBtnRefresh";
            this.tsBtnRefresh.Size = new System.Drawing.Size(23, 22);
            this.tsBtnRefresh.Text = "Refresh";
            this.tsBtnRefresh.Click += new System.EventHandler(this.tsBtnRefresh_Click);
            // 
            // tsBtnQry
            // 
            this.tsBtnQry.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnQry.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnQry.Image")));
            this.tsBtnQry.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtnQry.Name = "tsBtnQry";
            this.tsBtnQry.Size = new System.Drawing.Size(23, 22);
            this.tsBtnQry.Text = "Create Query";
            this.tsBtnQry.ToolTipText = "Create a new Query";
            this.tsBtnQry.Click += new System.EventHandler(this.tsBtnQry_Click);
            // 
            // tsBtnAdd
            // 
            this.tsBtnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnAdd.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnAdd.Image")));
            this.tsBtnAdd.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtnAdd.Name = "tsBtnAdd";
            this.tsBtnAdd.Size = new System.Drawing.Size(23, 22);
            this.tsBtnAdd.Text = "Add Item";
            this.tsBtnAdd.ToolTipText = "Add a new Work Item";
            this.tsBtnAdd.Click += new System.EventHandler(this.tsBtnAdd_Click);
            // 
            // tsLblGoto
            // 
            this.tsLblGoto.Name = "tsLblGoto";
            this.tsLblGoto.Size = new System.Drawing.Size(110, 22);
            this.tsLblGoto.Text = "Item Id or Keyword:";
            // 
            // tsTxtGoto
            // 
            this.tsTxtGoto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsTxtGoto.Name = "tsTxtGoto";
            this.tsTxtGoto.Size = new System.Drawing.Size(250, 25);
            // Mono lays a hosted text box out 0 wide unless the box itself has a minimum width
            this.tsTxtGoto.Control.MinimumSize = new System.Drawing.Size(250, 0);
            this.tsTxtGoto.ToolTipText = "Enter a work item id or keyword";
            this.tsTxtGoto.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tsTxtGoto_KeyDown);
            // 
            // tsBtnHelp
            // 
            this.tsBtnHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsBtnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnHelp.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnHelp.Image")));
            this.tsBtnHelp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtnHelp.Name = "tsBtnHelp";
            this.tsBtnHelp.Size = new System.Drawing.Size(23, 22);
            this.tsBtnHelp.Text = "Help";
            // 
            // toolStripButtonGoto
            // 
            this.toolStripButtonGoto.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonGoto.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonGoto.Image")));
            this.toolStripButtonGoto.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonGoto.Name = "toolStripButtonGoto";
            this.toolStripButtonGoto.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonGoto.ToolTipText = "Search for Item ID or Keyword";
            this.toolStripButtonGoto.Click += new System.EventHandler(this.toolStripButtonGoto_Click);
            // 
            // browseForFortressItems
            // 
            this.browseForFortressItems.Cursor = System.Windows.Forms.Cursors.Default;
            this.browseForFortressItems.DialogOwner = null;
            this.browseForFortressItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browseForFortressItems.ExpandedNodes = "";
            this.browseForFortressItems.GCI = null;
            this.browseForFortressItems.Location = new System.Drawing.Point(0, 25);
            this.browseForFortressItems.Name = "browseForFortressItems";
            this.browseForFortressItems.SelectedTreeNodePath = null;
            this.browseForFortressItems.Size = new System.Drawing.Size(825, 370);
            this.browseForFortressItems.SplitterDistance = 222;
            this.browseForFortressItems.TabIndex = 1;
            this.browseForFortressItems.NotifyProjectTreeCreated += new VaultClientPresentationLib.ProjectTreeCreated(this.browseForFortressItems_NotifyProjectTreeCreated);
            this.browseForFortressItems.NotifyEnableDisableMenuItems += new VaultClientPresentationLib.EnableDisableMenuItems(this.browseForFortressItems_NotifyEnableDisableMenuItems);
            // 
            // DockContentBrowseFortressItems
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(825, 395);
            this.Controls.Add(this.browseForFortressItems);
            this.Controls.Add(this.tsMain);
            this.Name = "DockContentBrowseFortressItems";
            this.Text = "Vault Professional Work Items";
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

            this.FormClosing += new FormClosingEventHandler(this.DockContentBrowseFortressItems_FormClosing);
        }

        #endregion Code Generated By Windows Form Designer
    }
}
