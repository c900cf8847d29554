/*
 * Runs the client's main window: it lays out the repository explorer over a tabbed panel of views,
 * builds the menus, toolbar, status bar and tray icon, and turns each command into work for a
 * background GUIClientThread. ExecuteCommand mostly posts GUIClientThreadCommand objects with
 * BeginCommand, while a few commands call its GUIClientInstance directly. Worker events reach the
 * HandleEvent overloads registered in SetThreadEvents, which update _busy and _connectionState and
 * recompute the toolbar. The order is fixed: the constructor builds controls, Load creates the
 * worker and views and restores layout, the first activation initializes the worker,
 * ThreadInitialized starts automatic login, and Closing saves layout and shuts the worker down.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using VaultLib;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;
using VaultClientPresentationLib;

namespace VaultGUIClient
{
	//===========================================================================
	public class FormMain : FormShiftQuery
	{
		#region constructor/destructor

		/// <summary>
		/// Only the value of frmSplash is kept, and the splash stays open until ThreadInitialized
		/// closes it. The call order matters: InitializeComponent creates notifyIcon1 and the
		/// toolbar buttons that the later lines configure. The menu items made here are only placed
		/// into the menus by BuildMenus during Load.
		/// </summary>
		public FormMain(ref FormSplash frmSplash)
		{
			_frmSplash = frmSplash;
			InitializeComponent();
			// The branded icon replaces the icon from the resources, for both the window and the
			// tray.
			notifyIcon1.Icon = this.Icon = (System.Drawing.Icon)(Brander.getInstance().getIcon());
			// This replaces the tooltip text loaded from resources in InitializeComponent.
			// FormMain_Resize later rewrites it with the repository name when the window goes to
			// the tray.
			notifyIcon1.Text = Brander.CompanyWithProductName;
			// Creates every VaultMenuItem with its command. BuildMenus and the explorer context
			// menu both need these objects to exist already.
			CreateLocalizedMenuItems();
			// Gives each toolbar button its command Tag. toolBarMain_ButtonClick casts that Tag to
			// the command, so a clickable button left without one cannot be dispatched.
			InitializeToolBar();
		}
		/// <summary>
		/// The view fields are set by PlaceManagedViewControls during Load, so this disposal path
		/// expects Load to have run. When disposing is false, only the base class cleanup runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Handlers are detached before the views are disposed. The StatusSearchView
				// handler added in FormMain_Load is not detached here.
				_changeSetView.NewChangeSetItem -= new EventHandler(ChangeSetView_NewChangeSetItem);
				_messagesView.NewMessage -= new EventHandler(this.MessagesView_NewMessage);
				_repositoryExplorer.SelectionStateChanged -= new EventHandler(this.RepositoryExplorerSelectionStateChangedHandler);
				_repositoryExplorer.FileDoubleClick -= new EventHandler(this.RepositoryExplorerFileDoubleClickHandler);

				// The four views come from the worker's GUIClientInstance rather than from
				// components, so each one is disposed here by name.
				_changeSetView.Dispose();
				_messagesView.Dispose();
				_repositoryExplorer.Dispose();
				_statusSearchView.Dispose();
				// components owns imageListToolbar and notifyIcon1, so disposing it also takes the
				// icon out of the tray.
				if (components != null)
					components.Dispose();
			}
			// The base call runs for both values of disposing, after the managed parts above.
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent

		/// <summary>
		/// Builds the designer controls. Almost every property comes from the FormMain resource
		/// set, so layout, text and visibility can differ per culture. Only menu indices, control
		/// names, the separator style, the image depth, SelectedIndex and OwnerDrawFixed on
		/// tabControl are set in code. OwnerDrawFixed means tabControl_DrawItem paints every tab
		/// label. The five tab pages are added in the order the TABPAGE_IDX constants assume. The
		/// menu texts and icon set here are overwritten later by BuildMenus and the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components		= new System.ComponentModel.Container();
			ResourceManager resources	= new ResourceManager(typeof(FormMain));
			this.mainMenu		= new MainMenu();
			this.menuFile		= new System.Windows.Forms.MenuItem();
			this.menuEdit		= new System.Windows.Forms.MenuItem();
			this.menuView		= new System.Windows.Forms.MenuItem();
			this.menuSource		= new System.Windows.Forms.MenuItem();
			this.menuTools		= new System.Windows.Forms.MenuItem();
			this.menuHelp		= new System.Windows.Forms.MenuItem();
			this.toolBarMain	= new System.Windows.Forms.ToolBar();
			this.toolBarButtonCreateFolder	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAddFiles	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonLabel		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDelete	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSep1		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonGetLatestVersion	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonCheckOut	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonCheckIn	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUndoCheckOut	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonShare		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonBranch	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSep2		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonView		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonEdit		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDiff		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonHistory	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSep3		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSetWorkingFolder	= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonRefresh		= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAbort			= new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonHelp			= new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar			= new System.Windows.Forms.ImageList(this.components);
			this.panelBottom	= new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPagePending = new System.Windows.Forms.TabPage();
			this.tabPageMessages = new System.Windows.Forms.TabPage();
			this.tabPageStatusSearch = new System.Windows.Forms.TabPage();
			this.tabPageNotifications = new System.Windows.Forms.TabPage();
			this.tabPageFindInFilesResults = new System.Windows.Forms.TabPage();
			this.splitterMain	= new System.Windows.Forms.Splitter();
			this.panelTop		= new System.Windows.Forms.Panel();
			this.menuSysTrayIcon = new System.Windows.Forms.ContextMenu();
			this.notifyIcon1 = new NotifyIcon(this.components);
			this.panelBottom.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				 this.menuFile,
				 this.menuEdit,
				 this.menuView,
				 this.menuSource,
				 this.menuTools,
				 this.menuHelp});
			this.mainMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("mainMenu.RightToLeft")));
			// 
			// menuFile
			// 
			this.menuFile.Enabled = ((bool)(resources.GetObject("menuFile.Enabled")));
			this.menuFile.Index = 0;
			this.menuFile.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuFile.Shortcut")));
			this.menuFile.ShowShortcut = ((bool)(resources.GetObject("menuFile.ShowShortcut")));
			this.menuFile.Text = resources.GetString("menuFile.Text");
			this.menuFile.Visible = ((bool)(resources.GetObject("menuFile.Visible")));
			this.menuFile.Popup += new System.EventHandler(this.menuFile_Popup);
			// 
			// menuEdit
			// 
			this.menuEdit.Enabled = ((bool)(resources.GetObject("menuEdit.Enabled")));
			this.menuEdit.Index = 1;
			this.menuEdit.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuEdit.Shortcut")));
			this.menuEdit.ShowShortcut = ((bool)(resources.GetObject("menuEdit.ShowShortcut")));
			this.menuEdit.Text = resources.GetString("menuEdit.Text");
			this.menuEdit.Visible = ((bool)(resources.GetObject("menuEdit.Visible")));
			this.menuEdit.Popup += new System.EventHandler(this.menuEdit_Popup);
			// 
			// menuView
			// 
			this.menuView.Enabled = ((bool)(resources.GetObject("menuView.Enabled")));
			this.menuView.Index = 2;
			this.menuView.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuView.Shortcut")));
			this.menuView.ShowShortcut = ((bool)(resources.GetObject("menuView.ShowShortcut")));
			this.menuView.Text = resources.GetString("menuView.Text");
			this.menuView.Visible = ((bool)(resources.GetObject("menuView.Visible")));
			this.menuView.Popup += new System.EventHandler(this.menuView_Popup);
			// 
			// menuSource
			// 
			this.menuSource.Enabled = ((bool)(resources.GetObject("menuSource.Enabled")));
			this.menuSource.Index = 3;
			this.menuSource.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuSource.Shortcut")));
			this.menuSource.ShowShortcut = ((bool)(resources.GetObject("menuSource.ShowShortcut")));
			this.menuSource.Text = resources.GetString("menuSource.Text");
			this.menuSource.Visible = ((bool)(resources.GetObject("menuSource.Visible")));
			this.menuSource.Popup += new System.EventHandler(this.menuSource_Popup);
			// 
			// menuTools
			// 
			this.menuTools.Enabled = ((bool)(resources.GetObject("menuTools.Enabled")));
			this.menuTools.Index = 4;
			this.menuTools.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuTools.Shortcut")));
			this.menuTools.ShowShortcut = ((bool)(resources.GetObject("menuTools.ShowShortcut")));
			this.menuTools.Text = resources.GetString("menuTools.Text");
			this.menuTools.Visible = ((bool)(resources.GetObject("menuTools.Visible")));
			this.menuTools.Popup += new System.EventHandler(this.menuTools_Popup);
			// 
			// menuHelp
			// 
			this.menuHelp.Enabled = ((bool)(resources.GetObject("menuHelp.Enabled")));
			this.menuHelp.Index = 5;
			this.menuHelp.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuHelp.Shortcut")));
			this.menuHelp.ShowShortcut = ((bool)(resources.GetObject("menuHelp.ShowShortcut")));
			this.menuHelp.Text = resources.GetString("menuHelp.Text");
			this.menuHelp.Visible = ((bool)(resources.GetObject("menuHelp.Visible")));
			this.menuHelp.Popup += new System.EventHandler(this.menuHelp_Popup);
			// 
			// toolBarMain
			// 
			this.toolBarMain.AccessibleDescription = resources.GetString("toolBarMain.AccessibleDescription");
			this.toolBarMain.AccessibleName = resources.GetString("toolBarMain.AccessibleName");
			this.toolBarMain.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("toolBarMain.Anchor")));
			this.toolBarMain.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("toolBarMain.Appearance")));
			this.toolBarMain.AutoSize = ((bool)(resources.GetObject("toolBarMain.AutoSize")));
			this.toolBarMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolBarMain.BackgroundImage")));
			this.toolBarMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
				 this.toolBarButtonCreateFolder,
				 this.toolBarButtonAddFiles,
				 this.toolBarButtonLabel,
				 this.toolBarButtonDelete,
				 this.toolBarButtonSep1,
				 this.toolBarButtonGetLatestVersion,
				 this.toolBarButtonCheckOut,
				 this.toolBarButtonCheckIn,
				 this.toolBarButtonUndoCheckOut,
				 this.toolBarButtonShare,
				 this.toolBarButtonBranch,
				 this.toolBarButtonSep2,
				 this.toolBarButtonView,
				 this.toolBarButtonEdit,
				 this.toolBarButtonDiff,
				 this.toolBarButtonHistory,
				 this.toolBarButtonSep3,
				 this.toolBarButtonSetWorkingFolder,
				 this.toolBarButtonRefresh,
				 this.toolBarButtonAbort,
				 this.toolBarButtonHelp});
			this.toolBarMain.ButtonSize = ((System.Drawing.Size)(resources.GetObject("toolBarMain.ButtonSize")));
			this.toolBarMain.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("toolBarMain.Dock")));
			this.toolBarMain.DropDownArrows = ((bool)(resources.GetObject("toolBarMain.DropDownArrows")));
			this.toolBarMain.Enabled = ((bool)(resources.GetObject("toolBarMain.Enabled")));
			this.toolBarMain.Font = ((System.Drawing.Font)(resources.GetObject("toolBarMain.Font")));
			this.toolBarMain.ImageList = this.imageListToolbar;
			this.toolBarMain.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("toolBarMain.ImeMode")));
			this.toolBarMain.Location = ((System.Drawing.Point)(resources.GetObject("toolBarMain.Location")));
			this.toolBarMain.Name = "toolBarMain";
			this.toolBarMain.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolBarMain.RightToLeft")));
			this.toolBarMain.ShowToolTips = ((bool)(resources.GetObject("toolBarMain.ShowToolTips")));
			this.toolBarMain.Size = ((System.Drawing.Size)(resources.GetObject("toolBarMain.Size")));
			this.toolBarMain.TabIndex = ((int)(resources.GetObject("toolBarMain.TabIndex")));
			this.toolBarMain.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("toolBarMain.TextAlign")));
			this.toolBarMain.Visible = ((bool)(resources.GetObject("toolBarMain.Visible")));
			this.toolBarMain.Wrappable = ((bool)(resources.GetObject("toolBarMain.Wrappable")));
			this.toolBarMain.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBarMain_ButtonClick);
			// 
			// toolBarButtonCreateFolder
			// 
			this.toolBarButtonCreateFolder.Enabled = ((bool)(resources.GetObject("toolBarButtonCreateFolder.Enabled")));
			this.toolBarButtonCreateFolder.ImageIndex = ((int)(resources.GetObject("toolBarButtonCreateFolder.ImageIndex")));
			this.toolBarButtonCreateFolder.Text = resources.GetString("toolBarButtonCreateFolder.Text");
			this.toolBarButtonCreateFolder.ToolTipText = resources.GetString("toolBarButtonCreateFolder.ToolTipText");
			this.toolBarButtonCreateFolder.Visible = ((bool)(resources.GetObject("toolBarButtonCreateFolder.Visible")));
			// 
			// toolBarButtonAddFiles
			// 
			this.toolBarButtonAddFiles.Enabled = ((bool)(resources.GetObject("toolBarButtonAddFiles.Enabled")));
			this.toolBarButtonAddFiles.ImageIndex = ((int)(resources.GetObject("toolBarButtonAddFiles.ImageIndex")));
			this.toolBarButtonAddFiles.Text = resources.GetString("toolBarButtonAddFiles.Text");
			this.toolBarButtonAddFiles.ToolTipText = resources.GetString("toolBarButtonAddFiles.ToolTipText");
			this.toolBarButtonAddFiles.Visible = ((bool)(resources.GetObject("toolBarButtonAddFiles.Visible")));
			// 
			// toolBarButtonLabel
			// 
			this.toolBarButtonLabel.Enabled = ((bool)(resources.GetObject("toolBarButtonLabel.Enabled")));
			this.toolBarButtonLabel.ImageIndex = ((int)(resources.GetObject("toolBarButtonLabel.ImageIndex")));
			this.toolBarButtonLabel.Text = resources.GetString("toolBarButtonLabel.Text");
			this.toolBarButtonLabel.ToolTipText = resources.GetString("toolBarButtonLabel.ToolTipText");
			this.toolBarButtonLabel.Visible = ((bool)(resources.GetObject("toolBarButtonLabel.Visible")));
			// 
			// toolBarButtonDelete
			// 
			this.toolBarButtonDelete.Enabled = ((bool)(resources.GetObject("toolBarButtonDelete.Enabled")));
			this.toolBarButtonDelete.ImageIndex = ((int)(resources.GetObject("toolBarButtonDelete.ImageIndex")));
			this.toolBarButtonDelete.Text = resources.GetString("toolBarButtonDelete.Text");
			this.toolBarButtonDelete.ToolTipText = resources.GetString("toolBarButtonDelete.ToolTipText");
			this.toolBarButtonDelete.Visible = ((bool)(resources.GetObject("toolBarButtonDelete.Visible")));
			// 
			// toolBarButtonSep1
			// 
			this.toolBarButtonSep1.Enabled = ((bool)(resources.GetObject("toolBarButtonSep1.Enabled")));
			this.toolBarButtonSep1.ImageIndex = ((int)(resources.GetObject("toolBarButtonSep1.ImageIndex")));
			this.toolBarButtonSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSep1.Text = resources.GetString("toolBarButtonSep1.Text");
			this.toolBarButtonSep1.ToolTipText = resources.GetString("toolBarButtonSep1.ToolTipText");
			this.toolBarButtonSep1.Visible = ((bool)(resources.GetObject("toolBarButtonSep1.Visible")));
			// 
			// toolBarButtonGetLatestVersion
			// 
			this.toolBarButtonGetLatestVersion.Enabled = ((bool)(resources.GetObject("toolBarButtonGetLatestVersion.Enabled")));
			this.toolBarButtonGetLatestVersion.ImageIndex = ((int)(resources.GetObject("toolBarButtonGetLatestVersion.ImageIndex")));
			this.toolBarButtonGetLatestVersion.Text = resources.GetString("toolBarButtonGetLatestVersion.Text");
			this.toolBarButtonGetLatestVersion.ToolTipText = resources.GetString("toolBarButtonGetLatestVersion.ToolTipText");
			this.toolBarButtonGetLatestVersion.Visible = ((bool)(resources.GetObject("toolBarButtonGetLatestVersion.Visible")));
			// 
			// toolBarButtonCheckOut
			// 
			this.toolBarButtonCheckOut.Enabled = ((bool)(resources.GetObject("toolBarButtonCheckOut.Enabled")));
			this.toolBarButtonCheckOut.ImageIndex = ((int)(resources.GetObject("toolBarButtonCheckOut.ImageIndex")));
			this.toolBarButtonCheckOut.Text = resources.GetString("toolBarButtonCheckOut.Text");
			this.toolBarButtonCheckOut.ToolTipText = resources.GetString("toolBarButtonCheckOut.ToolTipText");
			this.toolBarButtonCheckOut.Visible = ((bool)(resources.GetObject("toolBarButtonCheckOut.Visible")));
			// 
			// toolBarButtonCheckIn
			// 
			this.toolBarButtonCheckIn.Enabled = ((bool)(resources.GetObject("toolBarButtonCheckIn.Enabled")));
			this.toolBarButtonCheckIn.ImageIndex = ((int)(resources.GetObject("toolBarButtonCheckIn.ImageIndex")));
			this.toolBarButtonCheckIn.Text = resources.GetString("toolBarButtonCheckIn.Text");
			this.toolBarButtonCheckIn.ToolTipText = resources.GetString("toolBarButtonCheckIn.ToolTipText");
			this.toolBarButtonCheckIn.Visible = ((bool)(resources.GetObject("toolBarButtonCheckIn.Visible")));
			// 
			// toolBarButtonUndoCheckOut
			// 
			this.toolBarButtonUndoCheckOut.Enabled = ((bool)(resources.GetObject("toolBarButtonUndoCheckOut.Enabled")));
			this.toolBarButtonUndoCheckOut.ImageIndex = ((int)(resources.GetObject("toolBarButtonUndoCheckOut.ImageIndex")));
			this.toolBarButtonUndoCheckOut.Text = resources.GetString("toolBarButtonUndoCheckOut.Text");
			this.toolBarButtonUndoCheckOut.ToolTipText = resources.GetString("toolBarButtonUndoCheckOut.ToolTipText");
			this.toolBarButtonUndoCheckOut.Visible = ((bool)(resources.GetObject("toolBarButtonUndoCheckOut.Visible")));
			// 
			// toolBarButtonShare
			// 
			this.toolBarButtonShare.Enabled = ((bool)(resources.GetObject("toolBarButtonShare.Enabled")));
			this.toolBarButtonShare.ImageIndex = ((int)(resources.GetObject("toolBarButtonShare.ImageIndex")));
			this.toolBarButtonShare.Text = resources.GetString("toolBarButtonShare.Text");
			this.toolBarButtonShare.ToolTipText = resources.GetString("toolBarButtonShare.ToolTipText");
			this.toolBarButtonShare.Visible = ((bool)(resources.GetObject("toolBarButtonShare.Visible")));
			// 
			// toolBarButtonBranch
			// 
			this.toolBarButtonBranch.Enabled = ((bool)(resources.GetObject("toolBarButtonBranch.Enabled")));
			this.toolBarButtonBranch.ImageIndex = ((int)(resources.GetObject("toolBarButtonBranch.ImageIndex")));
			this.toolBarButtonBranch.Text = resources.GetString("toolBarButtonBranch.Text");
			this.toolBarButtonBranch.ToolTipText = resources.GetString("toolBarButtonBranch.ToolTipText");
			this.toolBarButtonBranch.Visible = ((bool)(resources.GetObject("toolBarButtonBranch.Visible")));
			// 
			// toolBarButtonSep2
			// 
			this.toolBarButtonSep2.Enabled = ((bool)(resources.GetObject("toolBarButtonSep2.Enabled")));
			this.toolBarButtonSep2.ImageIndex = ((int)(resources.GetObject("toolBarButtonSep2.ImageIndex")));
			this.toolBarButtonSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSep2.Text = resources.GetString("toolBarButtonSep2.Text");
			this.toolBarButtonSep2.ToolTipText = resources.GetString("toolBarButtonSep2.ToolTipText");
			this.toolBarButtonSep2.Visible = ((bool)(resources.GetObject("toolBarButtonSep2.Visible")));
			// 
			// toolBarButtonView
			// 
			this.toolBarButtonView.Enabled = ((bool)(resources.GetObject("toolBarButtonView.Enabled")));
			this.toolBarButtonView.ImageIndex = ((int)(resources.GetObject("toolBarButtonView.ImageIndex")));
			this.toolBarButtonView.Text = resources.GetString("toolBarButtonView.Text");
			this.toolBarButtonView.ToolTipText = resources.GetString("toolBarButtonView.ToolTipText");
			this.toolBarButtonView.Visible = ((bool)(resources.GetObject("toolBarButtonView.Visible")));
			// 
			// toolBarButtonEdit
			// 
			this.toolBarButtonEdit.Enabled = ((bool)(resources.GetObject("toolBarButtonEdit.Enabled")));
			this.toolBarButtonEdit.ImageIndex = ((int)(resources.GetObject("toolBarButtonEdit.ImageIndex")));
			this.toolBarButtonEdit.Text = resources.GetString("toolBarButtonEdit.Text");
			this.toolBarButtonEdit.ToolTipText = resources.GetString("toolBarButtonEdit.ToolTipText");
			this.toolBarButtonEdit.Visible = ((bool)(resources.GetObject("toolBarButtonEdit.Visible")));
			// 
			// toolBarButtonDiff
			// 
			this.toolBarButtonDiff.Enabled = ((bool)(resources.GetObject("toolBarButtonDiff.Enabled")));
			this.toolBarButtonDiff.ImageIndex = ((int)(resources.GetObject("toolBarButtonDiff.ImageIndex")));
			this.toolBarButtonDiff.Text = resources.GetString("toolBarButtonDiff.Text");
			this.toolBarButtonDiff.ToolTipText = resources.GetString("toolBarButtonDiff.ToolTipText");
			this.toolBarButtonDiff.Visible = ((bool)(resources.GetObject("toolBarButtonDiff.Visible")));
			// 
			// toolBarButtonHistory
			// 
			this.toolBarButtonHistory.Enabled = ((bool)(resources.GetObject("toolBarButtonHistory.Enabled")));
			this.toolBarButtonHistory.ImageIndex = ((int)(resources.GetObject("toolBarButtonHistory.ImageIndex")));
			this.toolBarButtonHistory.Text = resources.GetString("toolBarButtonHistory.Text");
			this.toolBarButtonHistory.ToolTipText = resources.GetString("toolBarButtonHistory.ToolTipText");
			this.toolBarButtonHistory.Visible = ((bool)(resources.GetObject("toolBarButtonHistory.Visible")));
			// 
			// toolBarButtonSep3
			// 
			this.toolBarButtonSep3.Enabled = ((bool)(resources.GetObject("toolBarButtonSep3.Enabled")));
			this.toolBarButtonSep3.ImageIndex = ((int)(resources.GetObject("toolBarButtonSep3.ImageIndex")));
			this.toolBarButtonSep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSep3.Text = resources.GetString("toolBarButtonSep3.Text");
			this.toolBarButtonSep3.ToolTipText = resources.GetString("toolBarButtonSep3.ToolTipText");
			this.toolBarButtonSep3.Visible = ((bool)(resources.GetObject("toolBarButtonSep3.Visible")));
			// 
			// toolBarButtonSetWorkingFolder
			// 
			this.toolBarButtonSetWorkingFolder.Enabled = ((bool)(resources.GetObject("toolBarButtonSetWorkingFolder.Enabled")));
			this.toolBarButtonSetWorkingFolder.ImageIndex = ((int)(resources.GetObject("toolBarButtonSetWorkingFolder.ImageIndex")));
			this.toolBarButtonSetWorkingFolder.Text = resources.GetString("toolBarButtonSetWorkingFolder.Text");
			this.toolBarButtonSetWorkingFolder.ToolTipText = resources.GetString("toolBarButtonSetWorkingFolder.ToolTipText");
			this.toolBarButtonSetWorkingFolder.Visible = ((bool)(resources.GetObject("toolBarButtonSetWorkingFolder.Visible")));
			// 
			// toolBarButtonRefresh
			// 
			this.toolBarButtonRefresh.Enabled = ((bool)(resources.GetObject("toolBarButtonRefresh.Enabled")));
			this.toolBarButtonRefresh.ImageIndex = ((int)(resources.GetObject("toolBarButtonRefresh.ImageIndex")));
			this.toolBarButtonRefresh.Text = resources.GetString("toolBarButtonRefresh.Text");
			this.toolBarButtonRefresh.ToolTipText = resources.GetString("toolBarButtonRefresh.ToolTipText");
			this.toolBarButtonRefresh.Visible = ((bool)(resources.GetObject("toolBarButtonRefresh.Visible")));
			// 
			// toolBarButtonAbort 
			// 
			this.toolBarButtonAbort.Enabled = ((bool)(resources.GetObject("toolBarButtonAbort.Enabled")));
			this.toolBarButtonAbort.ImageIndex = ((int)(resources.GetObject("toolBarButtonAbort.ImageIndex")));
			this.toolBarButtonAbort.Text = resources.GetString("toolBarButtonAbort.Text");
			this.toolBarButtonAbort.ToolTipText = resources.GetString("toolBarButtonAbort.ToolTipText");
			this.toolBarButtonAbort.Visible = ((bool)(resources.GetObject("toolBarButtonAbort.Visible")));
			// 
			// toolBarButtonHelp
			// 
			this.toolBarButtonHelp.Enabled = ((bool)(resources.GetObject("toolBarButtonHelp.Enabled")));
			this.toolBarButtonHelp.ImageIndex = ((int)(resources.GetObject("toolBarButtonHelp.ImageIndex")));
			this.toolBarButtonHelp.Text = resources.GetString("toolBarButtonHelp.Text");
			this.toolBarButtonHelp.ToolTipText = resources.GetString("toolBarButtonHelp.ToolTipText");
			this.toolBarButtonHelp.Visible = ((bool)(resources.GetObject("toolBarButtonHelp.Visible")));
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListToolbar.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageListToolbar.ImageSize")));
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelBottom
			// 
			this.panelBottom.AccessibleDescription = resources.GetString("panelBottom.AccessibleDescription");
			this.panelBottom.AccessibleName = resources.GetString("panelBottom.AccessibleName");
			this.panelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelBottom.Anchor")));
			this.panelBottom.AutoScroll = ((bool)(resources.GetObject("panelBottom.AutoScroll")));
			this.panelBottom.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelBottom.AutoScrollMargin")));
			this.panelBottom.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelBottom.AutoScrollMinSize")));
			this.panelBottom.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelBottom.BackgroundImage")));
			this.panelBottom.Controls.Add(this.tabControl);
			this.panelBottom.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelBottom.Dock")));
			this.panelBottom.Enabled = ((bool)(resources.GetObject("panelBottom.Enabled")));
			this.panelBottom.Font = ((System.Drawing.Font)(resources.GetObject("panelBottom.Font")));
			this.panelBottom.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelBottom.ImeMode")));
			this.panelBottom.Location = ((System.Drawing.Point)(resources.GetObject("panelBottom.Location")));
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelBottom.RightToLeft")));
			this.panelBottom.Size = ((System.Drawing.Size)(resources.GetObject("panelBottom.Size")));
			this.panelBottom.TabIndex = ((int)(resources.GetObject("panelBottom.TabIndex")));
			this.panelBottom.Text = resources.GetString("panelBottom.Text");
			this.panelBottom.Visible = ((bool)(resources.GetObject("panelBottom.Visible")));
			// 
			// tabControl
			// 
			this.tabControl.AccessibleDescription = resources.GetString("tabControl.AccessibleDescription");
			this.tabControl.AccessibleName = resources.GetString("tabControl.AccessibleName");
			this.tabControl.Alignment = ((System.Windows.Forms.TabAlignment)(resources.GetObject("tabControl.Alignment")));
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabControl.Anchor")));
			this.tabControl.Appearance = ((System.Windows.Forms.TabAppearance)(resources.GetObject("tabControl.Appearance")));
			this.tabControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabControl.BackgroundImage")));
			this.tabControl.Controls.Add(this.tabPagePending);
			this.tabControl.Controls.Add(this.tabPageMessages);
			this.tabControl.Controls.Add(this.tabPageStatusSearch);
			this.tabControl.Controls.Add(this.tabPageNotifications);
			this.tabControl.Controls.Add(this.tabPageFindInFilesResults);
			this.tabControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabControl.Dock")));
			this.tabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
			this.tabControl.Enabled = ((bool)(resources.GetObject("tabControl.Enabled")));
			this.tabControl.Font = ((System.Drawing.Font)(resources.GetObject("tabControl.Font")));
			this.tabControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabControl.ImeMode")));
			this.tabControl.ItemSize = ((System.Drawing.Size)(resources.GetObject("tabControl.ItemSize")));
			this.tabControl.Location = ((System.Drawing.Point)(resources.GetObject("tabControl.Location")));
			this.tabControl.Name = "tabControl";
			this.tabControl.Padding = ((System.Drawing.Point)(resources.GetObject("tabControl.Padding")));
			this.tabControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabControl.RightToLeft")));
			this.tabControl.SelectedIndex = 0;
			this.tabControl.ShowToolTips = ((bool)(resources.GetObject("tabControl.ShowToolTips")));
			this.tabControl.Size = ((System.Drawing.Size)(resources.GetObject("tabControl.Size")));
			this.tabControl.TabIndex = ((int)(resources.GetObject("tabControl.TabIndex")));
			this.tabControl.Text = resources.GetString("tabControl.Text");
			this.tabControl.Visible = ((bool)(resources.GetObject("tabControl.Visible")));
			this.tabControl.DrawItem += new DrawItemEventHandler(this.tabControl_DrawItem);
			this.tabControl.KeyDown += new KeyEventHandler(this.tabControl_KeyDown);
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPagePending
			// 
			this.tabPagePending.AccessibleDescription = resources.GetString("tabPagePending.AccessibleDescription");
			this.tabPagePending.AccessibleName = resources.GetString("tabPagePending.AccessibleName");
			this.tabPagePending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPagePending.Anchor")));
			this.tabPagePending.AutoScroll = ((bool)(resources.GetObject("tabPagePending.AutoScroll")));
			this.tabPagePending.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPagePending.AutoScrollMargin")));
			this.tabPagePending.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPagePending.AutoScrollMinSize")));
			this.tabPagePending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPagePending.BackgroundImage")));
			this.tabPagePending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPagePending.Dock")));
			this.tabPagePending.Enabled = ((bool)(resources.GetObject("tabPagePending.Enabled")));
			this.tabPagePending.Font = ((System.Drawing.Font)(resources.GetObject("tabPagePending.Font")));
			this.tabPagePending.ImageIndex = ((int)(resources.GetObject("tabPagePending.ImageIndex")));
			this.tabPagePending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPagePending.ImeMode")));
			this.tabPagePending.Location = ((System.Drawing.Point)(resources.GetObject("tabPagePending.Location")));
			this.tabPagePending.Name = "tabPagePending";
			this.tabPagePending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPagePending.RightToLeft")));
			this.tabPagePending.Size = ((System.Drawing.Size)(resources.GetObject("tabPagePending.Size")));
			this.tabPagePending.TabIndex = ((int)(resources.GetObject("tabPagePending.TabIndex")));
			this.tabPagePending.Text = resources.GetString("tabPagePending.Text");
			this.tabPagePending.ToolTipText = resources.GetString("tabPagePending.ToolTipText");
			this.tabPagePending.Visible = ((bool)(resources.GetObject("tabPagePending.Visible")));
			// 
			// tabPageMessages
			// 
			this.tabPageMessages.AccessibleDescription = resources.GetString("tabPageMessages.AccessibleDescription");
			this.tabPageMessages.AccessibleName = resources.GetString("tabPageMessages.AccessibleName");
			this.tabPageMessages.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageMessages.Anchor")));
			this.tabPageMessages.AutoScroll = ((bool)(resources.GetObject("tabPageMessages.AutoScroll")));
			this.tabPageMessages.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageMessages.AutoScrollMargin")));
			this.tabPageMessages.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageMessages.AutoScrollMinSize")));
			this.tabPageMessages.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageMessages.BackgroundImage")));
			this.tabPageMessages.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageMessages.Dock")));
			this.tabPageMessages.Enabled = ((bool)(resources.GetObject("tabPageMessages.Enabled")));
			this.tabPageMessages.Font = ((System.Drawing.Font)(resources.GetObject("tabPageMessages.Font")));
			this.tabPageMessages.ImageIndex = ((int)(resources.GetObject("tabPageMessages.ImageIndex")));
			this.tabPageMessages.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageMessages.ImeMode")));
			this.tabPageMessages.Location = ((System.Drawing.Point)(resources.GetObject("tabPageMessages.Location")));
			this.tabPageMessages.Name = "tabPageMessages";
			this.tabPageMessages.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageMessages.RightToLeft")));
			this.tabPageMessages.Size = ((System.Drawing.Size)(resources.GetObject("tabPageMessages.Size")));
			this.tabPageMessages.TabIndex = ((int)(resources.GetObject("tabPageMessages.TabIndex")));
			this.tabPageMessages.Text = resources.GetString("tabPageMessages.Text");
			this.tabPageMessages.ToolTipText = resources.GetString("tabPageMessages.ToolTipText");
			this.tabPageMessages.Visible = ((bool)(resources.GetObject("tabPageMessages.Visible")));
			// 
			// tabPageStatusSearch
			// 
			this.tabPageStatusSearch.AccessibleDescription = resources.GetString("tabPageStatusSearch.AccessibleDescription");
			this.tabPageStatusSearch.AccessibleName = resources.GetString("tabPageStatusSearch.AccessibleName");
			this.tabPageStatusSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageStatusSearch.Anchor")));
			this.tabPageStatusSearch.AutoScroll = ((bool)(resources.GetObject("tabPageStatusSearch.AutoScroll")));
			this.tabPageStatusSearch.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageStatusSearch.AutoScrollMargin")));
			this.tabPageStatusSearch.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageStatusSearch.AutoScrollMinSize")));
			this.tabPageStatusSearch.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageStatusSearch.BackgroundImage")));
			this.tabPageStatusSearch.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageStatusSearch.Dock")));
			this.tabPageStatusSearch.Enabled = ((bool)(resources.GetObject("tabPageStatusSearch.Enabled")));
			this.tabPageStatusSearch.Font = ((System.Drawing.Font)(resources.GetObject("tabPageStatusSearch.Font")));
			this.tabPageStatusSearch.ImageIndex = ((int)(resources.GetObject("tabPageStatusSearch.ImageIndex")));
			this.tabPageStatusSearch.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageStatusSearch.ImeMode")));
			this.tabPageStatusSearch.Location = ((System.Drawing.Point)(resources.GetObject("tabPageStatusSearch.Location")));
			this.tabPageStatusSearch.Name = "tabPageStatusSearch";
			this.tabPageStatusSearch.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageStatusSearch.RightToLeft")));
			this.tabPageStatusSearch.Size = ((System.Drawing.Size)(resources.GetObject("tabPageStatusSearch.Size")));
			this.tabPageStatusSearch.TabIndex = ((int)(resources.GetObject("tabPageStatusSearch.TabIndex")));
			this.tabPageStatusSearch.Text = resources.GetString("tabPageStatusSearch.Text");
			this.tabPageStatusSearch.ToolTipText = resources.GetString("tabPageStatusSearch.ToolTipText");
			this.tabPageStatusSearch.Visible = ((bool)(resources.GetObject("tabPageStatusSearch.Visible")));
			// 
			// tabPageNotifications
			// 
			this.tabPageNotifications.AccessibleDescription = resources.GetString("tabPageNotifications.AccessibleDescription");
			this.tabPageNotifications.AccessibleName = resources.GetString("tabPageNotifications.AccessibleName");
			this.tabPageNotifications.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageNotifications.Anchor")));
			this.tabPageNotifications.AutoScroll = ((bool)(resources.GetObject("tabPageNotifications.AutoScroll")));
			this.tabPageNotifications.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageNotifications.AutoScrollMargin")));
			this.tabPageNotifications.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageNotifications.AutoScrollMinSize")));
			this.tabPageNotifications.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageNotifications.BackgroundImage")));
			this.tabPageNotifications.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageNotifications.Dock")));
			this.tabPageNotifications.Enabled = ((bool)(resources.GetObject("tabPageNotifications.Enabled")));
			this.tabPageNotifications.Font = ((System.Drawing.Font)(resources.GetObject("tabPageNotifications.Font")));
			this.tabPageNotifications.ImageIndex = ((int)(resources.GetObject("tabPageNotifications.ImageIndex")));
			this.tabPageNotifications.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageNotifications.ImeMode")));
			this.tabPageNotifications.Location = ((System.Drawing.Point)(resources.GetObject("tabPageNotifications.Location")));
			this.tabPageNotifications.Name = "tabPageNotifications";
			this.tabPageNotifications.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageNotifications.RightToLeft")));
			this.tabPageNotifications.Size = ((System.Drawing.Size)(resources.GetObject("tabPageNotifications.Size")));
			this.tabPageNotifications.TabIndex = ((int)(resources.GetObject("tabPageNotifications.TabIndex")));
			this.tabPageNotifications.Text = resources.GetString("tabPageNotifications.Text");
			this.tabPageNotifications.ToolTipText = resources.GetString("tabPageNotifications.ToolTipText");
			this.tabPageNotifications.Visible = ((bool)(resources.GetObject("tabPageNotifications.Visible")));
			// 
			// tabPageFindInFilesResults
			// 
			this.tabPageFindInFilesResults.AccessibleDescription = resources.GetString("tabPageFindInFilesResults.AccessibleDescription");
			this.tabPageFindInFilesResults.AccessibleName = resources.GetString("tabPageFindInFilesResults.AccessibleName");
			this.tabPageFindInFilesResults.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageFindInFilesResults.Anchor")));
			this.tabPageFindInFilesResults.AutoScroll = ((bool)(resources.GetObject("tabPageFindInFilesResults.AutoScroll")));
			this.tabPageFindInFilesResults.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageFindInFilesResults.AutoScrollMargin")));
			this.tabPageFindInFilesResults.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageFindInFilesResults.AutoScrollMinSize")));
			this.tabPageFindInFilesResults.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageFindInFilesResults.BackgroundImage")));
			this.tabPageFindInFilesResults.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageFindInFilesResults.Dock")));
			this.tabPageFindInFilesResults.Enabled = ((bool)(resources.GetObject("tabPageFindInFilesResults.Enabled")));
			this.tabPageFindInFilesResults.Font = ((System.Drawing.Font)(resources.GetObject("tabPageFindInFilesResults.Font")));
			this.tabPageFindInFilesResults.ImageIndex = ((int)(resources.GetObject("tabPageFindInFilesResults.ImageIndex")));
			this.tabPageFindInFilesResults.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageFindInFilesResults.ImeMode")));
			this.tabPageFindInFilesResults.Location = ((System.Drawing.Point)(resources.GetObject("tabPageFindInFilesResults.Location")));
			this.tabPageFindInFilesResults.Name = "tabPageFindInFilesResults";
			this.tabPageFindInFilesResults.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageFindInFilesResults.RightToLeft")));
			this.tabPageFindInFilesResults.Size = ((System.Drawing.Size)(resources.GetObject("tabPageFindInFilesResults.Size")));
			this.tabPageFindInFilesResults.TabIndex = ((int)(resources.GetObject("tabPageFindInFilesResults.TabIndex")));
			this.tabPageFindInFilesResults.Text = resources.GetString("tabPageFindInFilesResults.Text");
			this.tabPageFindInFilesResults.ToolTipText = resources.GetString("tabPageFindInFilesResults.ToolTipText");
			this.tabPageFindInFilesResults.Visible = ((bool)(resources.GetObject("tabPageFindInFilesResults.Visible")));
			//
			// splitterMain
			// 
			this.splitterMain.AccessibleDescription = resources.GetString("splitterMain.AccessibleDescription");
			this.splitterMain.AccessibleName = resources.GetString("splitterMain.AccessibleName");
			this.splitterMain.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("splitterMain.Anchor")));
			this.splitterMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("splitterMain.BackgroundImage")));
			this.splitterMain.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("splitterMain.Dock")));
			this.splitterMain.Enabled = ((bool)(resources.GetObject("splitterMain.Enabled")));
			this.splitterMain.Font = ((System.Drawing.Font)(resources.GetObject("splitterMain.Font")));
			this.splitterMain.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("splitterMain.ImeMode")));
			this.splitterMain.Location = ((System.Drawing.Point)(resources.GetObject("splitterMain.Location")));
			this.splitterMain.MinExtra = ((int)(resources.GetObject("splitterMain.MinExtra")));
			this.splitterMain.MinSize = ((int)(resources.GetObject("splitterMain.MinSize")));
			this.splitterMain.Name = "splitterMain";
			this.splitterMain.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("splitterMain.RightToLeft")));
			this.splitterMain.Size = ((System.Drawing.Size)(resources.GetObject("splitterMain.Size")));
			this.splitterMain.TabIndex = ((int)(resources.GetObject("splitterMain.TabIndex")));
			this.splitterMain.TabStop = false;
			this.splitterMain.Visible = ((bool)(resources.GetObject("splitterMain.Visible")));
			// 
			// panelTop
			// 
			this.panelTop.AccessibleDescription = resources.GetString("panelTop.AccessibleDescription");
			this.panelTop.AccessibleName = resources.GetString("panelTop.AccessibleName");
			this.panelTop.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelTop.Anchor")));
			this.panelTop.AutoScroll = ((bool)(resources.GetObject("panelTop.AutoScroll")));
			this.panelTop.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelTop.AutoScrollMargin")));
			this.panelTop.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelTop.AutoScrollMinSize")));
			this.panelTop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelTop.BackgroundImage")));
			this.panelTop.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelTop.Dock")));
			this.panelTop.Enabled = ((bool)(resources.GetObject("panelTop.Enabled")));
			this.panelTop.Font = ((System.Drawing.Font)(resources.GetObject("panelTop.Font")));
			this.panelTop.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelTop.ImeMode")));
			this.panelTop.Location = ((System.Drawing.Point)(resources.GetObject("panelTop.Location")));
			this.panelTop.Name = "panelTop";
			this.panelTop.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelTop.RightToLeft")));
			this.panelTop.Size = ((System.Drawing.Size)(resources.GetObject("panelTop.Size")));
			this.panelTop.TabIndex = ((int)(resources.GetObject("panelTop.TabIndex")));
			this.panelTop.Text = resources.GetString("panelTop.Text");
			this.panelTop.Visible = ((bool)(resources.GetObject("panelTop.Visible")));
			// 
			// menuSysTrayIcon
			// 
			this.menuSysTrayIcon.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				 new MenuItem(resources.GetString("SysTrayMenu_Open"), new EventHandler(this.menuSysTrayIcon_Open))});
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.ContextMenu = this.menuSysTrayIcon;
			this.notifyIcon1.Text = resources.GetString("notifyIcon1.Text");
			this.notifyIcon1.Visible = ((bool)(resources.GetObject("notifyIcon1.Visible")));
			this.notifyIcon1.DoubleClick += new EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// FormMain
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.splitterMain);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.toolBarMain);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.Menu = this.mainMenu;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "FormMain";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Activated += new System.EventHandler(this.FormMain_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this.KeyDown += new KeyEventHandler(this.FormMain_KeyDown);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.Move += new System.EventHandler(this.FormMain_Move);
			this.Resize += new System.EventHandler(this.FormMain_Resize);
			panelBottom.ResumeLayout(false);
			tabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
		#region fields
		/// <summary>
		/// Key for the form's layout string in LocalSettings. It is also the section name for every
		/// value inside the SettingTable built by GetSettingTable.
		/// </summary>
		const string SETTINGTABLE_ENTRY = "FormMain";
		/// <summary>
		/// A separate LocalSettings key for the notifications view, so its setting is saved and
		/// restored apart from the main layout.
		/// </summary>
		const string SETTINGTABLE_NOTIFYVIEW = "FormMain_NotifyView";
		/// <summary>
		/// These indices must match the order in which pages are added to tabControl in
		/// InitializeComponent.
		/// </summary>
		const int TABPAGE_IDX_PENDING = 0;
		const int TABPAGE_IDX_MESSAGES = 1;
		const int TABPAGE_IDX_STATUSSEARCH = 2;
		const int TABPAGE_IDX_NOTIFICATIONS = 3;
		const int TABPAGE_IDX_FINDINFILES = 4;

		/// <summary>
		/// Container for the designer components that need disposal. It owns imageListToolbar and
		/// notifyIcon1.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu;
		private ToolBar toolBarMain;
		private Panel panelBottom;
		private Splitter splitterMain;
		private Panel panelTop;
		private TabControl tabControl;
		private TabPage tabPagePending;
		private TabPage tabPageMessages;
		private TabPage tabPageStatusSearch;
		private TabPage tabPageNotifications;
		private TabPage tabPageFindInFilesResults;
		private ContextMenu menuSysTrayIcon;
		private NotifyIcon notifyIcon1;
		private ImageList imageListToolbar;

		/// <summary>
		/// The _lastNormal fields hold the window bounds from the last time the window was in the
		/// Normal state. Load, FormMain_Move and FormMain_Resize write them, and GetSettingTable
		/// reads them.
		/// </summary>
		private int _lastNormalTop;
		private int _lastNormalLeft;
		private int _lastNormalWidth;
		private int _lastNormalHeight;
		/// <summary>
		/// The last window state that was not Minimized. OpenFormFromSysTrayIcon restores it.
		/// </summary>
		private FormWindowState _lastWindowState;

		/// <summary>
		/// The splash window shown during startup. It is set to null once ThreadInitialized closes
		/// it, so it is closed at most once.
		/// </summary>
		FormSplash _frmSplash = null;
		
		/// <summary>
		/// Both the worker thread and its controller are null before CreateWorkerThread succeeds
		/// and again after ShutdownWorkerThread. VerifyClientThread tests exactly this.
		/// </summary>
		Thread _clientThread;
		/// <summary>
		/// Controller of the worker. MakeNewCommandID and BeginCommand send it work, and
		/// GUIClientInstance gives access to the views, options and event engine.
		/// </summary>
		GUIClientThread _clientThreadClass;
		/// <summary>
		/// False until the first Activated event. In Activated it chooses between sending
		/// InitClientThread and FormActivate. Until it is set, Move and Resize leave the saved
		/// bounds alone.
		/// </summary>
		bool _bActivatedOnce = false;

		/// <summary>
		/// Status bar added by PlaceStatusBar. Its five panels keep a fixed order: text, user name,
		/// security, connection, progress.
		/// </summary>
		ProgressStatusBar		_statusBar					= new ProgressStatusBar();
		StatusBarPanel			_statusBarPanelText			= new StatusBarPanel();
		StatusBarPanel			_statusBarPanelUsername		= new StatusBarPanel();
		StatusBarPanel			_statusBarPanelSecurity		= new StatusBarPanel();
		StatusBarPanel			_statusBarPanelConnected	= new StatusBarPanel();
		/// <summary>
		/// The progress panel, last in the bar, updated from ProgressChangedEvent through the
		/// status bar's UpdateValue.
		/// </summary>
		ProgressPanel			_statusBarPanelProgress		= new ProgressPanel();

		/// <summary>
		/// Commit mode reported by CommitModeChangedEvent, starting at the instance default.
		/// </summary>
		CommitModeType			_transactionMode			= GUIClientInstance.DefaultCommitMode;
		/// <summary>
		/// True while the worker reports an operation in progress. It enables Abort and sets the
		/// wait cursor. It also makes Closing abort the operation before disconnecting.
		/// </summary>
		bool							_busy					= false;
		/// <summary>
		/// Connection state last reported by ConnectionStateChangedEvent. EnableDisableToolBar
		/// switches on it, and SetTitle shows a repository name only while it is Connected or
		/// LoggedIn.
		/// </summary>
		ConnectionStateType				_connectionState		= ConnectionStateType.Disconnected;

		/// <summary>
		/// The managed views are created by the worker in PlaceManagedViewControls and are null
		/// until Load has run.
		/// </summary>
		ChangeSetViewWithWorkItems				_changeSetView	= null;
		RepositoryExplorer				_repositoryExplorer		= null;
		MessagesView					_messagesView			= null;
		StatusSearchView				_statusSearchView		= null;

		/// <summary>
		/// The tab category selected last time, starting from the enum's zero value.
		/// tabControl_SelectedIndexChanged compares it with the new tab to detect entering or
		/// leaving the Search tab.
		/// </summary>
		private MainTabPages _storedTabPage = 0;
		private NotificationsView _notificationsView = null;
		private FindInFilesResultsView _findInFilesResultsView = null;

		MenuItem menuFile;
		MenuItem menuEdit;
		MenuItem menuView;
		MenuItem menuSource;
		MenuItem menuTools;
		MenuItem menuHelp;
		/// <summary>
		/// Template separator. It is never added itself: BuildMenus and the context menu add clones
		/// of it.
		/// </summary>
		MenuItem menuItemSep;

		/// <summary>
		/// Each VaultMenuItem is built with a command. MenuHandler casts the item's Tag back to
		/// VaultGUIClientCommand, so the item must carry its command there.
		/// </summary>
		VaultMenuItem menuItemConnectToServer;
		VaultMenuItem menuItemDisconnectFromServer;
		VaultMenuItem menuItemChooseRepository;
		VaultMenuItem menuItemCreateFolder;
		VaultMenuItem menuItemAddFiles;
		VaultMenuItem menuItemDetectFiles;
		VaultMenuItem menuItemDelete;
		VaultMenuItem menuItemRename;
		VaultMenuItem menuItemProperties;
		VaultMenuItem menuItemSetWorkingFolder;
		VaultMenuItem menuItemExploreWorkingFolder;
		VaultMenuItem menuItemLabel;
		VaultMenuItem menuItemMove;
		VaultMenuItem menuItemExit;

		VaultMenuItem menuItemView;
		VaultMenuItem menuItemEdit;
		VaultMenuItem menuItemSelectAll;
		VaultMenuItem menuItemSelectInvert;

		VaultMenuItem menuItemRefresh;
		VaultMenuItem menuItemShowLabels;
		VaultMenuItem menuItemShowBugs;
		VaultMenuItem menuItemViewShelvedChanges;

		VaultMenuItem menuItemGetLatestVersion;
		VaultMenuItem menuItemCheckOut;
		VaultMenuItem menuItemCheckIn;
		VaultMenuItem menuItemCommit;
		VaultMenuItem menuItemUndoCheckOut;
		VaultMenuItem menuItemMerge;
		VaultMenuItem menuItemResolveMergeStatus;
		VaultMenuItem menuItemShare;
		VaultMenuItem menuItemBranch;
		VaultMenuItem menuItemFindInFiles;
		VaultMenuItem menuItemMergeBranches;
		VaultMenuItem menuItemSnapshot;
		VaultMenuItem menuItemPin;
		VaultMenuItem menuItemUnPin;
		VaultMenuItem menuItemCloak;
		VaultMenuItem menuItemUnCloak;

		VaultMenuItem menuItemHistory;
		VaultMenuItem menuItemLineHistory;
		/// <summary>
		/// Parent of the History Favorites submenu. It has no click handler, and menuView_Popup
		/// rebuilds its children.
		/// </summary>
		VaultMenuItem menuItemHistoryFavorites;
		VaultMenuItem menuItemEditHistoryFavorites;
		VaultMenuItem menuItemDiff;
		VaultMenuItem menuItemBlame;

		VaultMenuItem menuItemOptions;
		VaultMenuItem menuItemChangePassword;
		VaultMenuItem menuItemAbort;

		VaultMenuItem menuItemHelpContents;
		VaultMenuItem menuItemHelpSearch;
		VaultMenuItem menuItemHelpVSS;
		VaultMenuItem menuItemHelpTechSupport;
		VaultMenuItem menuItemHelpAbout;
		
		/// <summary>
		/// Designer toolbar buttons. InitializeToolBar puts a command in the Tag of every button
		/// except the three separators.
		/// </summary>
		ToolBarButton toolBarButtonCreateFolder;
		ToolBarButton toolBarButtonAddFiles;
		ToolBarButton toolBarButtonLabel; 
		ToolBarButton toolBarButtonDelete;
		ToolBarButton toolBarButtonSep1;
		ToolBarButton toolBarButtonGetLatestVersion; 
		ToolBarButton toolBarButtonCheckOut; 
		ToolBarButton toolBarButtonCheckIn; 
		ToolBarButton toolBarButtonUndoCheckOut;
		ToolBarButton toolBarButtonShare;
		ToolBarButton toolBarButtonBranch;
		ToolBarButton toolBarButtonSep2;
		ToolBarButton toolBarButtonView;
		ToolBarButton toolBarButtonEdit;
		ToolBarButton toolBarButtonDiff;
		ToolBarButton toolBarButtonHistory;
		ToolBarButton toolBarButtonSep3;
		ToolBarButton toolBarButtonSetWorkingFolder;
		ToolBarButton toolBarButtonRefresh;
		ToolBarButton toolBarButtonAbort;
		ToolBarButton toolBarButtonHelp;
		#endregion
		#region FormMain_Load

		/// <summary>
		/// Runs once when the form loads, before the first activation.
		/// </summary>
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// The order matters here. The status bar panels must exist before
			// PlaceManagedViewControls replaces them by index. The worker must exist before any
			// view is created, because the views come from its GUIClientInstance.
			PlaceStatusBar();
			// BuildMenus fills the six top menus with the items made in CreateLocalizedMenuItems.
			BuildMenus();

			CreateWorkerThread();
			PlaceManagedViewControls();
			
			// This lets FormMain_KeyDown see key presses before the focused child control does.
			this.KeyPreview = true;
			
			// At this point _connectionState is still Disconnected and _busy is false. With a
			// worker, the toolbar therefore ends up with only Help enabled and Abort disabled.
			EnableDisableToolBar();
			// A null name gives the plain product title from Brander.
			SetTitle(null);

			try
			{
				// Missing or unreadable settings are ignored, and the designer layout stays in
				// place.
				SetSettingString(LocalSettings.GetString(SETTINGTABLE_ENTRY));
			}
			catch {}

			// The "last normal" bounds start from the restored layout. Move and Resize ignore
			// changes until the first activation, so these values are the baseline that is saved
			// if the user never moves the window.
			_lastNormalTop = this.Top;
			_lastNormalLeft = this.Left;
			_lastNormalWidth = this.Width;
			_lastNormalHeight = this.Height;
			_lastWindowState = this.WindowState;

			try
			{
				// This is guarded separately, so a bad notifications setting does not undo the
				// main layout restore.
				_notificationsView.SetSettingString(LocalSettings.GetString(SETTINGTABLE_NOTIFYVIEW));
			}
			catch {}

			// These handlers are attached only after the views have been created by
			// PlaceManagedViewControls.
			_changeSetView.NewChangeSetItem += new EventHandler(this.ChangeSetView_NewChangeSetItem);
			// Each of these events highlights its tab when another tab is selected.
			_messagesView.NewMessage += new EventHandler(this.MessagesView_NewMessage);
			_statusSearchView.NewStatusSearchItem += new EventHandler(this.StatusSearchView_NewStatusSearchItem);

			// The tab size is recomputed after the saved layout has been applied.
			CheckTabFontHeight();
			// Every page Tag is set to a bool here. After this, the highlight state is always an
			// explicit true or false.
			UnHighlightAllTabPages();

			// EnableContextMenuShortcuts is called last, after PlaceManagedViewControls has given
			// the explorer's context menus their Popup handlers.
			_repositoryExplorer.EnableContextMenuShortcuts();
		}

		private void CheckTabFontHeight()
		{
			// The tab height follows the tab font, and the width is fixed at 100. For a font 13
			// pixels high, the tabs become 100 x 19.
			tabControl.ItemSize = new System.Drawing.Size(100, tabControl.Font.Height + 6);
		}

		/// <summary>
		/// Raised when the pending change set view reports a new item. The highlight is cleared
		/// when the user selects the tab, in tabControl_SelectedIndexChanged.
		/// </summary>
		private void ChangeSetView_NewChangeSetItem(object sender, EventArgs e)
		{
			if (tabPagePending != tabControl.SelectedTab)
			{
				HighlightTabPage(tabPagePending);
			}
		}

		/// <summary>
		/// The Messages tab follows the same rule as the pending change set tab.
		/// </summary>
		private void MessagesView_NewMessage(object sender, EventArgs e)
		{
			if (tabPageMessages != tabControl.SelectedTab)
			{
				HighlightTabPage(tabPageMessages);
			}
		}

		private void StatusSearchView_NewStatusSearchItem(object sender, EventArgs e)
		{
			if (tabPageStatusSearch != tabControl.SelectedTab)
			{
				HighlightTabPage(tabPageStatusSearch);
			}
		}

		/// <summary>
		/// Marks a page as having unseen items by setting its Tag to true, and tabControl_DrawItem
		/// then draws that label in bold. The page must belong to tabControl. Otherwise
		/// GetTabPageIndex returns -1, and GetTabRect does not accept that index.
		/// </summary>
		private void HighlightTabPage(TabPage page)
		{
			// A null Tag counts as not highlighted. Only the changed tab's rectangle is repainted,
			// and only when the state actually changes.
			if (page.Tag == null || (bool)page.Tag == false)
			{
				page.Tag = true;
				// Invalidating only the tab's rectangle repaints just that one label.
				tabControl.Invalidate(tabControl.GetTabRect(GetTabPageIndex(page)));
			}
		}

		private void UnHighlightTabPage(TabPage page)
		{
			// A null Tag is set to false and repainted even though it already counted as not
			// highlighted.
			if (page.Tag == null ||(bool)page.Tag == true)
			{
				page.Tag = false;
				tabControl.Invalidate(tabControl.GetTabRect(GetTabPageIndex(page)));
			}
		}

		/// <summary>
		/// Called in Load, so every page starts with an explicit false Tag instead of null.
		/// </summary>
		private void UnHighlightAllTabPages()
		{
			foreach (TabPage page in tabControl.TabPages)
			{
				UnHighlightTabPage(page);
			}
		}

		private void FormMain_Move(object sender, EventArgs e)
		{
			// Move and Resize events raised while the form is built and restored are ignored until
			// the first activation.
			if (_bActivatedOnce)
			{
				// Only bounds in the Normal state are remembered, so the maximized size is never
				// saved as the restore size.
				if (WindowState == FormWindowState.Normal)
				{
					_lastNormalLeft = this.Left;
					_lastNormalTop = this.Top;
				}
			}
		}

		/// <summary>
		/// Updates the saved bounds and records the window state. It also sends the window to the
		/// tray when it is minimized and MinimizeToTray is on.
		/// </summary>
		private void FormMain_Resize(object sender, EventArgs e)
		{
			if (_bActivatedOnce)
			{
				if (WindowState == FormWindowState.Normal)
				{
					_lastNormalWidth = this.Width;
					_lastNormalHeight = this.Height;
				}

				// A minimized state is never recorded. Restoring from the tray therefore returns
				// to Normal or Maximized.
				if (WindowState != FormWindowState.Minimized)
				{
					_lastWindowState = WindowState;
				}
				else
				{
					UserOptions userOptions = null;

					// UserOptions may be unreachable before the worker is ready. In that case the
					// window simply minimizes as usual.
					try
					{
						// If the worker is missing, for example when _clientThreadClass is null,
						// the exception is swallowed and userOptions stays null.
						userOptions = _clientThreadClass.GUIClientInstance.ClientInstance.UserOptions;
					}
					catch { }

					// When the option is off or cannot be read, the minimized window stays on the
					// taskbar.
					if (userOptions != null && userOptions.GetBool("MinimizeToTray"))
					{
						VaultClientRepository repository = _clientThreadClass.GUIClientInstance.ClientInstance.Repository;
						// The tray tooltip shows the product name, then the active repository name
						// on a second line when a repository is open.
						this.notifyIcon1.Text = VaultLib.Brander.CompanyWithProductName +
							((repository != null) ? (String.Format("\n{0}",repository.RepName)) : String.Empty);
						// The window is hidden rather than left on the taskbar. It returns only
						// through the tray icon's double-click or its Open menu item.
						Hide();
					}
				}
			}
		}
		#endregion
		#region InitializeToolBar

		/// <summary>
		/// Called from the constructor. Each Tag maps a button to the same command enum the menus
		/// use, so a click goes through ExecuteCommand just like the matching menu item. For
		/// example, the Help button sends HelpContents. The three separators get no Tag.
		/// </summary>
		private void InitializeToolBar()
		{
			toolBarButtonCreateFolder.Tag		= VaultGUIClientCommand.CreateFolder;
			toolBarButtonAddFiles.Tag			= VaultGUIClientCommand.AddFiles;
			toolBarButtonLabel.Tag				= VaultGUIClientCommand.Label;
			toolBarButtonDelete.Tag				= VaultGUIClientCommand.Delete;
			toolBarButtonGetLatestVersion.Tag	= VaultGUIClientCommand.GetLatestVersion;
			toolBarButtonCheckOut.Tag			= VaultGUIClientCommand.CheckOut;
			toolBarButtonCheckIn.Tag			= VaultGUIClientCommand.CheckIn;
			toolBarButtonUndoCheckOut.Tag		= VaultGUIClientCommand.UndoCheckOut;
			toolBarButtonShare.Tag				= VaultGUIClientCommand.Share;
			toolBarButtonBranch.Tag				= VaultGUIClientCommand.Branch;
			toolBarButtonView.Tag				= VaultGUIClientCommand.View;
			toolBarButtonEdit.Tag				= VaultGUIClientCommand.Edit;
			toolBarButtonDiff.Tag				= VaultGUIClientCommand.Diff;
			toolBarButtonHistory.Tag			= VaultGUIClientCommand.History;
			toolBarButtonSetWorkingFolder.Tag	= VaultGUIClientCommand.SetWorkingFolder;
			toolBarButtonRefresh.Tag			= VaultGUIClientCommand.Refresh;
			toolBarButtonAbort.Tag				= VaultGUIClientCommand.Abort;
			toolBarButtonHelp.Tag				= VaultGUIClientCommand.HelpContents;
		}
		#endregion

		#region PlaceStatusBar

		/// <summary>
		/// Called first in Load. PlaceManagedViewControls relies on the panel order set here,
		/// because it replaces panels 1 to 3 by index.
		/// </summary>
		private void PlaceStatusBar()
		{	
			// Spring lets the text panel take whatever width the fixed panels leave.
			_statusBarPanelText.AutoSize		= StatusBarPanelAutoSize.Spring;
			_statusBarPanelText.BorderStyle		= StatusBarPanelBorderStyle.None;
			// The user name and connection panels get fixed widths of 150 and 100. The security
			// panel keeps its default size.
			_statusBarPanelUsername.Width		= 150;
			_statusBarPanelUsername.BorderStyle	= StatusBarPanelBorderStyle.Sunken;
			_statusBarPanelSecurity.BorderStyle	= StatusBarPanelBorderStyle.Sunken;
			_statusBarPanelConnected.Width		= 100;
			_statusBarPanelConnected.AutoSize	= StatusBarPanelAutoSize.None;

			_statusBar.Panels.Add(_statusBarPanelText);
			_statusBar.Panels.Add(_statusBarPanelUsername);
			_statusBar.Panels.Add(_statusBarPanelSecurity);
			_statusBar.Panels.Add(_statusBarPanelConnected);
			_statusBar.Panels.Add(_statusBarPanelProgress);
			
			// The status bar is added after the controls that InitializeComponent added.
			Controls.Add(_statusBar);
		}
		#endregion
		#region PlaceManagedViewControls	
		
		// create and place the ViewControls that do not get loaded.
		private void PlaceManagedViewControls()
		{
			// Each CreateManagedViewControl result is cast to the type its ViewControlType names.
			// A result of any other type throws InvalidCastException here.
			StatusBarPanel panel;

			// status bar stuff
			//
			panel = (StatusBarPanel)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.ClientUsernameStatusBarView);
			// The indices here must match the order of the Add calls in PlaceStatusBar. Index 0 is
			// the text panel and index 4 is the progress panel, and both are kept. Indices 1 to 3
			// become views managed by the worker.
			_statusBar.Panels[1] = panel;

			panel = (StatusBarPanel)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.ClientSecurityStatusBarView);
			_statusBar.Panels[2] = panel;

			panel = (StatusBarPanel)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.ClientConnectedStatusBarView);
			_statusBar.Panels[3] = panel;

			// change set view with work item table
			//
			ChangeSetViewWithWorkItems viewWithWITable = (ChangeSetViewWithWorkItems)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.ChangeSetViewWithWorkItems);
			// _changeSetView is the field that Load later hooks up and Dispose tears down.
			_changeSetView = viewWithWITable;
			viewWithWITable.Dock = DockStyle.Fill;
			// Fill docking makes the view take up the whole Pending tab page.
			tabPagePending.Controls.Add(viewWithWITable);

			// repository explorer

			RepositoryExplorer tempRepositoryExplorer = (RepositoryExplorer)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.RepositoryExplorer);
			_repositoryExplorer = tempRepositoryExplorer;
			// Only the AllowGhostedFolders setting is guarded against null here. The lines that
			// follow use the explorer directly.
			if (_repositoryExplorer != null)
			{
				_repositoryExplorer.AllowGhostedFolders = _clientThreadClass.GUIClientInstance.ClientInstance.UserOptions.GetBool("ShowGhostFolders");
			}
			// These two events drive EnableDisableToolBar and the double-click action.
			tempRepositoryExplorer.SelectionStateChanged += new EventHandler(this.RepositoryExplorerSelectionStateChangedHandler);
			tempRepositoryExplorer.FileDoubleClick += new EventHandler(this.RepositoryExplorerFileDoubleClickHandler);
			// The tree and the file list share one Popup handler, which tells them apart by which
			// ContextMenu raised the event.
			tempRepositoryExplorer.FolderTree.ContextMenu.Popup += new EventHandler(this.RepositoryExplorerContextMenuPopupHandler);
			tempRepositoryExplorer.FileList.ContextMenu.Popup += new EventHandler(this.RepositoryExplorerContextMenuPopupHandler);
			tempRepositoryExplorer.Dock = DockStyle.Fill;
			// The explorer fills panelTop.
			panelTop.Controls.Add(tempRepositoryExplorer);

			// messages view
			MessagesView tempMessagesView = (MessagesView)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.MessagesView);
			_messagesView = tempMessagesView;
			tempMessagesView.Dock = DockStyle.Fill;
			tabPageMessages.Controls.Add(tempMessagesView);

			// status search view
			StatusSearchView tempStatusSearchView = (StatusSearchView)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.StatusSearchView);
			_statusSearchView = tempStatusSearchView;
			tempStatusSearchView.Dock = DockStyle.Fill;
			tabPageStatusSearch.Controls.Add(tempStatusSearchView);

			// notifications view
			NotificationsView tempNotificationsView = (NotificationsView)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.NotificationsView);
			// This view's settings are restored separately in Load, under SETTINGTABLE_NOTIFYVIEW.
			_notificationsView = tempNotificationsView;
			tempNotificationsView.Dock = DockStyle.Fill;
			tabPageNotifications.Controls.Add(tempNotificationsView);

			// find in files results view
			FindInFilesResultsView tempFindInFilesResultsView = (FindInFilesResultsView)_clientThreadClass.GUIClientInstance.CreateManagedViewControl(ViewControlType.FindInFilesResultsView);
			// When a find-in-files job starts, ClientInstanceDataChangedEvent brings this view's
			// tab to the front.
			_findInFilesResultsView = tempFindInFilesResultsView;
			tempFindInFilesResultsView.Dock = DockStyle.Fill;
			tabPageFindInFilesResults.Controls.Add(tempFindInFilesResultsView);
		}
		#endregion

		#region RepositoryExplorerSelectionStateChangedHandler

		/// <summary>
		/// Every selection change in the explorer recomputes the toolbar.
		/// </summary>
		private void RepositoryExplorerSelectionStateChangedHandler(object sender, EventArgs e)
		{
			EnableDisableToolBar();
		}

		/// <summary>
		/// A double-click on a file runs the double-click action of Tools - Options (General):
		/// View, Edit or Diff.
		/// </summary>
		private void RepositoryExplorerFileDoubleClickHandler(object sender, EventArgs e)
		{
			// The array order gives the DoubleClickAction option its meaning: 0 is View, 1 is
			// Edit, 2 is Diff. A value of 2 therefore runs ExecuteCommand with Diff. A value
			// outside 0 to 2 throws IndexOutOfRangeException.
			VaultGUIClientCommand[] commands = new VaultGUIClientCommand[] { VaultGUIClientCommand.View, VaultGUIClientCommand.Edit, VaultGUIClientCommand.Diff };
			if (VerifyClientThread())
			{
				ExecuteCommand(commands[_clientThreadClass.GUIClientInstance.ClientInstance.UserOptions.GetInt("DoubleClickAction")]);
			}
		}

		/// <summary>
		/// A right-click on a folder of the tree (a folder selection) or on files of the list (a
		/// file selection): its menu holds the main menus' commands, shown and enabled as those
		/// menus show them for the selection; on a folder or files only in the working folder,
		/// Add This Folder / Add This File and Delete. With nothing selected there it stays empty.
		/// </summary>
		private void RepositoryExplorerContextMenuPopupHandler(object sender, EventArgs e)
		{
			// sender is the ContextMenu whose Popup fired, which is either the folder tree's menu
			// or the file list's menu.
			ContextMenu menu = (ContextMenu)sender;
			RepositoryExplorer.RepositoryExplorerSelection selection = _repositoryExplorer.GetRepositoryExplorerSelection();
			bool bFolder = (menu == _repositoryExplorer.FolderTree.ContextMenu);
			// The menu is emptied on every popup and rebuilt from the current selection.
			menu.MenuItems.Clear();
			// The selection state must match the control whose menu opened. For example, a Folder
			// selection state when the file list's menu opens leaves that menu empty.
			if (selection.SelectionState != (bFolder ? RepositoryExplorer.SelectionStateType.Folder : RepositoryExplorer.SelectionStateType.File))
			{
				return;
			}
			EventHandler handler = new EventHandler(this.MenuHandler);
			// Only the folder, or the first selected file, is checked for IsGhost. A ghost
			// selection gets just the two ghost commands.
			if (bFolder ? selection.SelectedFolder.IsGhost : selection.SelectedFiles[0].IsGhost)
			{
				menu.MenuItems.Add(new VaultMenuItem(Resources.MenuStrings.GetString(bFolder ? "AddThisFolder" : "AddThisFile"), handler, bFolder ? VaultGUIClientCommand.AddThisFolder : VaultGUIClientCommand.AddThisFile));
				// The Delete text is borrowed from menuItemDelete, but the command is the ghost
				// variant. ExecuteCommand sends it as DeleteGhostFolder or DeleteGhostFile.
				menu.MenuItems.Add(new VaultMenuItem(menuItemDelete.Text, handler, bFolder ? VaultGUIClientCommand.DeleteGhostFolder : VaultGUIClientCommand.DeleteGhostFile));
				return;
			}
			// menuItemSep appears several times in this list. Each pass clones it, so every
			// separator is a separate item.
			foreach (MenuItem item in new MenuItem[] { menuItemGetLatestVersion, menuItemCheckOut, menuItemCheckIn, menuItemUndoCheckOut, menuItemSep,
				menuItemView, menuItemEdit, menuItemDiff, menuItemBlame, menuItemHistory, menuItemLineHistory, menuItemShowLabels, menuItemSep,
				menuItemMerge, menuItemResolveMergeStatus, menuItemLabel, menuItemShare, menuItemBranch, menuItemSnapshot, menuItemPin, menuItemUnPin, menuItemCloak, menuItemUnCloak, menuItemSep,
				menuItemCreateFolder, menuItemAddFiles, menuItemDetectFiles, menuItemDelete, menuItemRename, menuItemMove, menuItemSep,
				menuItemSetWorkingFolder, menuItemExploreWorkingFolder, menuItemFindInFiles, menuItemSep, menuItemProperties })
			{
				// a copy runs MenuHandler with the item's shortcut; the command goes with it
				MenuItem copy = item.CloneMenu();
				copy.Tag = item.Tag;
				menu.MenuItems.Add(copy);
			}
			// Enabled states are computed on the copies for the same selection, so the originals
			// in the main menus are left unchanged.
			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menu.MenuItems, selection);
		}
		#endregion

		#region CreateLocalizedMenuItems

		/// <summary>
		/// Called from the constructor. Every item except History Favorites and the separator runs
		/// MenuHandler. Every text except the separator comes from Resources.MenuStrings.
		/// </summary>
		private void CreateLocalizedMenuItems()
		{
			EventHandler handler = new EventHandler(this.MenuHandler);
			// The "-" text makes this MenuItem a separator.
			menuItemSep				= new MenuItem("-");
			menuItemConnectToServer 		= new VaultMenuItem(Resources.MenuStrings.GetString("ConnectToServer"), handler, VaultGUIClientCommand.ConnectToServer);
			menuItemDisconnectFromServer	= new VaultMenuItem(Resources.MenuStrings.GetString("DisconnectFromServer"), handler, VaultGUIClientCommand.DisconnectFromServer);
			menuItemChooseRepository		= new VaultMenuItem(Resources.MenuStrings.GetString("ChooseRepository"), handler, VaultGUIClientCommand.ChooseRepository); 
			menuItemCreateFolder		= new VaultMenuItem(Resources.MenuStrings.GetString("CreateFolder"), handler, VaultGUIClientCommand.CreateFolder);
			menuItemAddFiles			= new VaultMenuItem(Resources.MenuStrings.GetString("AddFiles"), handler, VaultGUIClientCommand.AddFiles);
			menuItemDetectFiles			= new VaultMenuItem(Resources.MenuStrings.GetString("DetectFiles"), handler, VaultGUIClientCommand.DetectFiles);
			menuItemDelete				= new VaultMenuItem(Resources.MenuStrings.GetString("Delete"), handler, VaultGUIClientCommand.Delete);
			menuItemRename				= new VaultMenuItem(Resources.MenuStrings.GetString("Rename"), handler, VaultGUIClientCommand.Rename);
			menuItemProperties			= new VaultMenuItem(Resources.MenuStrings.GetString("Properties"), handler, VaultGUIClientCommand.Properties);
			menuItemSetWorkingFolder	= new VaultMenuItem(Resources.MenuStrings.GetString("SetWorkingFolder"), handler, VaultGUIClientCommand.SetWorkingFolder);
			menuItemExploreWorkingFolder	= new VaultMenuItem(Resources.MenuStrings.GetString("ExploreWorkingFolder"), handler, VaultGUIClientCommand.ExploreWorkingFolder);
			menuItemLabel				= new VaultMenuItem(Resources.MenuStrings.GetString("Label"), handler, VaultGUIClientCommand.Label);
			menuItemMove				= new VaultMenuItem(Resources.MenuStrings.GetString("Move"), handler, VaultGUIClientCommand.Move);
			menuItemExit				= new VaultMenuItem(Resources.MenuStrings.GetString("Exit"), handler, VaultGUIClientCommand.Exit);

			menuItemView				= new VaultMenuItem(Resources.MenuStrings.GetString("View"), handler, VaultGUIClientCommand.View);
			menuItemEdit				= new VaultMenuItem(Resources.MenuStrings.GetString("Edit"), handler, VaultGUIClientCommand.Edit);
			menuItemSelectAll			= new VaultMenuItem(Resources.MenuStrings.GetString("SelectAll"), handler, VaultGUIClientCommand.SelectAll);
			menuItemSelectInvert		= new VaultMenuItem(Resources.MenuStrings.GetString("SelectInvert"), handler, VaultGUIClientCommand.SelectInvert);
	
			menuItemRefresh				= new VaultMenuItem(Resources.MenuStrings.GetString("Refresh"), handler, VaultGUIClientCommand.Refresh); 
			menuItemShowLabels			= new VaultMenuItem(Resources.MenuStrings.GetString("ShowLabels"), handler, VaultGUIClientCommand.ShowLabels); 
			menuItemShowBugs			= new VaultMenuItem(Resources.MenuStrings.GetString("ShowBugs"), handler, VaultGUIClientCommand.ShowBugs); 
			menuItemViewShelvedChanges	= new VaultMenuItem(Resources.MenuStrings.GetString("ViewShelvedChanges"), handler, VaultGUIClientCommand.ViewShelvedChanges); 

			menuItemGetLatestVersion	= new VaultMenuItem(Resources.MenuStrings.GetString("GetLatestVersion"), handler, VaultGUIClientCommand.GetLatestVersion); 
			menuItemCheckOut			= new VaultMenuItem(Resources.MenuStrings.GetString("CheckOut"), handler, VaultGUIClientCommand.CheckOut); 
			menuItemCheckIn				= new VaultMenuItem(Resources.MenuStrings.GetString("CheckIn"), handler, VaultGUIClientCommand.CheckIn); 
			menuItemCommit				= new VaultMenuItem(Resources.MenuStrings.GetString("Commit"), handler, VaultGUIClientCommand.Commit);      
			menuItemUndoCheckOut		= new VaultMenuItem(Resources.MenuStrings.GetString("UndoCheckOut"), handler, VaultGUIClientCommand.UndoCheckOut);
			menuItemMerge				= new VaultMenuItem(Resources.MenuStrings.GetString("Merge"), handler, VaultGUIClientCommand.Merge);
			menuItemResolveMergeStatus	= new VaultMenuItem(Resources.MenuStrings.GetString("ResolveMergeStatus"), handler, VaultGUIClientCommand.ResolveMergeStatus);
			menuItemShare				= new VaultMenuItem(Resources.MenuStrings.GetString("Share"), handler, VaultGUIClientCommand.Share);
			menuItemFindInFiles			= new VaultMenuItem(Resources.MenuStrings.GetString("FindInFiles"), handler, VaultGUIClientCommand.FindInFiles);
			menuItemBranch				= new VaultMenuItem(Resources.MenuStrings.GetString("Branch"), handler, VaultGUIClientCommand.Branch);
			menuItemSnapshot			= new VaultMenuItem(Resources.MenuStrings.GetString("Snapshot"), handler, VaultGUIClientCommand.Snapshot);
			menuItemMergeBranches		= new VaultMenuItem(Resources.MenuStrings.GetString("MergeBranches"), handler, VaultGUIClientCommand.MergeBranches);
			menuItemPin					= new VaultMenuItem(Resources.MenuStrings.GetString("Pin"), handler, VaultGUIClientCommand.Pin);
			menuItemUnPin				= new VaultMenuItem(Resources.MenuStrings.GetString("Unpin"), handler, VaultGUIClientCommand.UnPin);
			menuItemCloak				= new VaultMenuItem(Resources.MenuStrings.GetString("Cloak"), handler, VaultGUIClientCommand.Cloak);
			menuItemUnCloak				= new VaultMenuItem(Resources.MenuStrings.GetString("UnCloak"), handler, VaultGUIClientCommand.UnCloak);
			
			// A null handler fits this item because it only serves as the parent of the favorites
			// submenu.
			menuItemHistoryFavorites	= new VaultMenuItem(Resources.MenuStrings.GetString("HistoryFavorites"), null, VaultGUIClientCommand.HistoryFavorites);

			menuItemEditHistoryFavorites= new VaultMenuItem(Resources.MenuStrings.GetString("EditHistoryFavorites"), handler, VaultGUIClientCommand.EditHistoryFavorites);
			menuItemHistory				= new VaultMenuItem(Resources.MenuStrings.GetString("History"), handler, VaultGUIClientCommand.History); 
			menuItemDiff				= new VaultMenuItem(Resources.MenuStrings.GetString("Diff"), handler, VaultGUIClientCommand.Diff); 
			menuItemBlame				= new VaultMenuItem(Resources.MenuStrings.GetString("Blame"), handler, VaultGUIClientCommand.Blame); 
			menuItemLineHistory			= new VaultMenuItem(Resources.MenuStrings.GetString("LineHistory"), handler, VaultGUIClientCommand.LineHistory);        

			menuItemOptions				= new VaultMenuItem(Resources.MenuStrings.GetString("Options"), handler, VaultGUIClientCommand.Options); 
			menuItemChangePassword		= new VaultMenuItem(Resources.MenuStrings.GetString("ChangePassword"), handler, VaultGUIClientCommand.ChangePassword);
			menuItemAbort				= new VaultMenuItem(Resources.MenuStrings.GetString("Abort"), handler, VaultGUIClientCommand.Abort);
			
			menuItemHelpContents		= new VaultMenuItem(Resources.MenuStrings.GetString("HelpContents"), handler, VaultGUIClientCommand.HelpContents); 
			menuItemHelpSearch			= new VaultMenuItem(Resources.MenuStrings.GetString("HelpSearch"), handler, VaultGUIClientCommand.HelpSearch); 
			menuItemHelpVSS				= new VaultMenuItem(Resources.MenuStrings.GetString("HelpVSS"), handler, VaultGUIClientCommand.HelpVSS);
			menuItemHelpTechSupport		= new VaultMenuItem(Resources.MenuStrings.GetString("HelpTechSupport"), handler, VaultGUIClientCommand.HelpTechSupport); 
			// The HelpAbout string is a format string, and its {0} is filled with
			// Brander.CompanyWithProductName.
			menuItemHelpAbout			= new VaultMenuItem(String.Format(Resources.MenuStrings.GetString("HelpAbout"), Brander.CompanyWithProductName), handler, VaultGUIClientCommand.HelpAbout);

			// Ins creates a folder and F2 renames. Ctrl+F is bound to Diff, and Find In Files gets
			// no shortcut here.
			menuItemChooseRepository.Shortcut = Shortcut.CtrlP;
			menuItemAddFiles.Shortcut = Shortcut.CtrlN;
			menuItemDetectFiles.Shortcut = Shortcut.CtrlT;
			menuItemCreateFolder.Shortcut = Shortcut.Ins;
			menuItemRename.Shortcut = Shortcut.F2;
			menuItemSetWorkingFolder.Shortcut = Shortcut.CtrlD;
			menuItemSelectAll.Shortcut = Shortcut.CtrlA;
			menuItemRefresh.Shortcut = Shortcut.F5;
			menuItemGetLatestVersion.Shortcut = Shortcut.CtrlG;
			menuItemCheckOut.Shortcut = Shortcut.CtrlO;
			menuItemCheckIn.Shortcut = Shortcut.CtrlI;
			// Check In and Commit share Ctrl+I.
			menuItemCommit.Shortcut = Shortcut.CtrlI;
			menuItemHistory.Shortcut = Shortcut.CtrlH;
			menuItemDiff.Shortcut = Shortcut.CtrlF;
		}
		#endregion
		#region BuildMenus
		
		/// <summary>
		/// Called from Load, after the constructor has run CreateLocalizedMenuItems. Each top menu
		/// is cleared before it is filled, so the method leaves no duplicates. Each header text is
		/// replaced with the MenuStrings text, overriding the resource text from
		/// InitializeComponent.
		/// </summary>
		private void BuildMenus()
		{
			menuFile.Text = Resources.MenuStrings.GetString("menuFile");
			menuEdit.Text = Resources.MenuStrings.GetString("menuEdit");
			menuView.Text = Resources.MenuStrings.GetString("menuView");
			menuSource.Text = Resources.MenuStrings.GetString("menuSource");
			menuTools.Text = Resources.MenuStrings.GetString("menuTools");
			menuHelp.Text = Resources.MenuStrings.GetString("menuHelp");

			// File menu
			//
			menuFile.MenuItems.Clear();

			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemConnectToServer);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemDisconnectFromServer);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemChooseRepository);
			// Each separator is a clone, because one MenuItem instance can belong to only one
			// parent menu.
			menuFile.MenuItems.Add(menuItemSep.CloneMenu());
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemCreateFolder);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemAddFiles);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemDetectFiles);
			menuFile.MenuItems.Add(menuItemSep.CloneMenu());
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemDelete);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemRename);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemMove);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemProperties);
			menuFile.MenuItems.Add(menuItemSep.CloneMenu());
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemSetWorkingFolder);
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemExploreWorkingFolder);
			menuFile.MenuItems.Add(menuItemSep.CloneMenu());
			menuFile.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemExit);

			// Edit menu
			//
			menuEdit.MenuItems.Clear();

			menuEdit.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemView);
			menuEdit.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemEdit);
			menuEdit.MenuItems.Add(menuItemSep.CloneMenu());
			menuEdit.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemSelectAll);
			menuEdit.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemSelectInvert);

			// View menu
			//
			menuView.MenuItems.Clear();

			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemRefresh);
			menuView.MenuItems.Add(menuItemSep.CloneMenu());
			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemDiff);
			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemBlame);
			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemShowLabels);
			menuView.MenuItems.Add(menuItemSep.CloneMenu());
			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemHistory);
			// Edit History Favorites is added here as the first child. menuView_Popup clears and
			// rebuilds this submenu each time the View menu opens.
			menuItemHistoryFavorites.MenuItems.Add(menuItemEditHistoryFavorites);
			menuView.MenuItems.Add(menuItemHistoryFavorites);
			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemLineHistory);
			menuView.MenuItems.Add(menuItemSep.CloneMenu());
			menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemViewShelvedChanges);
			// Show Bugs and its separator are added only in the Pro brand.
			if (VaultLib.Brander.IsVaultPro())
			{
				menuView.MenuItems.Add(menuItemSep.CloneMenu());
				menuView.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemShowBugs);
			}
			menuView.MenuItems.Add(menuItemSep.CloneMenu());
			// The View > Tabs submenu gets five items, one per tab page, all handled by
			// menuViewTabs_Click.
			MenuItem[] items = new MenuItem[]
			{
				new MenuItem(Resources.MenuStrings.GetString("ViewTabsPendingChangeSet"), new EventHandler(this.menuViewTabs_Click)),
				new MenuItem(Resources.MenuStrings.GetString("ViewTabsMessages"), new EventHandler(this.menuViewTabs_Click)),
				new MenuItem(Resources.MenuStrings.GetString("ViewTabsSearch"), new EventHandler(this.menuViewTabs_Click)),
				new MenuItem(Resources.MenuStrings.GetString("ViewTabsNotifications"), new EventHandler(this.menuViewTabs_Click)),
				new MenuItem(Resources.MenuStrings.GetString("ViewTabsFindInFiles"), new EventHandler(this.menuViewTabs_Click))
			};
			// The Tag ties each item to its page. menuViewTabs_OnPopup relies on this same item
			// order (0 to 4) when it checks the current item.
			items[0].Tag = tabPagePending;
			items[1].Tag = tabPageMessages;
			items[2].Tag = tabPageStatusSearch;
			items[3].Tag = tabPageNotifications;
			items[4].Tag = tabPageFindInFilesResults;
			MenuItem item = new MenuItem(Resources.MenuStrings.GetString("ViewTabs"), items);
			menuView.MenuItems.Add(item);
			// The Popup handler checks the item for whichever tab is selected when the submenu
			// opens.
			item.Popup += new EventHandler(menuViewTabs_OnPopup);

			// Source Menu
			//
			menuSource.MenuItems.Clear();

			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemGetLatestVersion);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemCheckOut);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemCheckIn);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemCommit);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemUndoCheckOut);
			menuSource.MenuItems.Add(menuItemSep.CloneMenu());
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemMerge);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemResolveMergeStatus);
			menuSource.MenuItems.Add(menuItemSep.CloneMenu());
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemLabel);
			menuSource.MenuItems.Add(menuItemSep.CloneMenu());
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemShare);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemBranch);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemSnapshot);
			menuSource.MenuItems.Add(menuItemSep.CloneMenu());
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemPin);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemUnPin);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemCloak);
			menuSource.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemUnCloak);

			// Tools Menu
			//
			menuTools.MenuItems.Clear();

			menuTools.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemFindInFiles);
			menuTools.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemMergeBranches);
			menuTools.MenuItems.Add(menuItemSep.CloneMenu());
			menuTools.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemOptions);
			menuTools.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemChangePassword);
			menuTools.MenuItems.Add(menuItemSep.CloneMenu());
			menuTools.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemAbort);

			// Help Menu
			//
			menuHelp.MenuItems.Clear();

			menuHelp.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemHelpContents);
			menuHelp.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemHelpSearch);
			menuHelp.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemHelpVSS);
			menuHelp.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemHelpTechSupport);
			menuHelp.MenuItems.Add(menuItemSep.CloneMenu());
			menuHelp.MenuItems.Add((System.Windows.Forms.MenuItem)menuItemHelpAbout);
		}
		#endregion

		#region EnableDisableToolBar
		
		/// <summary>
		/// Recomputes which toolbar buttons are enabled. It looks at whether a worker exists,
		/// _connectionState, _busy, the active repository and the explorer selection. It runs from
		/// Load, from the selection handler and from the busy, commit-mode and connection event
		/// handlers.
		/// </summary>
		private void EnableDisableToolBar()
		{
			// Button changes are collected in the mask and applied once by Commit in the finally
			// block, so every return path still updates the toolbar and resets the cursor.
			ToolBarEnableMask tb = new ToolBarEnableMask(toolBarMain);
			try
			{
				// The AppStarting cursor lasts only for this computation.
				this.Cursor = Cursors.AppStarting;

				// Without a worker, only Help stays usable.
				if (!VerifyClientThread())
				{
					tb.DisableAll();
					tb.EnableButton(toolBarButtonHelp);
					return;
				}

				// A state with no case here leaves the mask as it was constructed.
				switch (_connectionState)
				{
					case ConnectionStateType.Disconnected:
					{
						tb.DisableAll();
						tb.EnableButton(toolBarButtonHelp);

						// When disconnected, Abort is enabled only while an operation is running.
						if (_busy)
						{
							tb.EnableButton(toolBarButtonAbort);
						}
						else
						{
							tb.DisableButton(toolBarButtonAbort);
						}
					}
					break;

					// NotInitialized and Error are treated the same as Disconnected.
					case ConnectionStateType.NotInitialized:
					case ConnectionStateType.Error:
					{
						tb.DisableAll();
						tb.EnableButton(toolBarButtonHelp);

						if (_busy)
						{
							tb.EnableButton(toolBarButtonAbort);
						}
						else
						{
							tb.DisableButton(toolBarButtonAbort);
						}
					}
					break;

					case ConnectionStateType.Connected:
					case ConnectionStateType.LoggedIn:
					{
						// While busy, only Abort and Help can be used, whatever the selection.
						if (_busy)
						{
							tb.DisableAll();
							tb.EnableButton(toolBarButtonAbort);
							tb.EnableButton(toolBarButtonHelp);
						}
						else if (!_clientThreadClass.HasActiveRepository)
						{
							// Connected but with no active repository, only Help is usable.
							tb.DisableAll();
							tb.EnableButton(toolBarButtonHelp);
						}
						else
						{
							ResourceManager resources = new ResourceManager(typeof(FormMain));
							// toggle these specifically
							bool isFileCheckedOutByMeOnThisMachine = false;
							
							// The explorer selection is File, Folder or something else, and each
							// gets its own set of buttons below.
							RepositoryExplorer.SelectionStateType selectionState = _repositoryExplorer.SelectionState;

							if (selectionState == RepositoryExplorer.SelectionStateType.File)
							{
								// These five stay enabled for any file selection, unless the
								// zero-file check further down disables them.
								tb.EnableButton(toolBarButtonCreateFolder);
								tb.EnableButton(toolBarButtonAddFiles);
								tb.EnableButton(toolBarButtonLabel);
								tb.EnableButton(toolBarButtonDelete);
								tb.EnableButton(toolBarButtonGetLatestVersion);

								// The checked-out scan needs a selected folder. Without one, the
								// flag stays false.
								VaultClientFolder selectedFolder = _repositoryExplorer.GetSelectedFolder();
								if (selectedFolder != null)
								{
									ClientInstance clientInstance = _clientThreadClass.GUIClientInstance.ClientInstance;

									VaultClientFile currentSelectedFile = null;

									// An exception while scanning leaves the flag as it stood, so
									// Check Out is offered instead of Undo.
									try
									{
										// Copying SelectedFiles into an ArrayList gives the loop a
										// fixed list to walk.
										ArrayList alSelectedFiles = new ArrayList(_repositoryExplorer.SelectedFiles);

										// The scan stops at the first selected file checked out by
										// this user on this machine.
										for (int i = 0; i < alSelectedFiles.Count; ++i)
										{
											// Each list item's Tag holds its VaultClientFile.
											currentSelectedFile = (VaultClientFile)((ListViewItem)alSelectedFiles[i]).Tag;
											if (clientInstance.IsCheckedOutByMeOnThisMachine(currentSelectedFile))
											{
												isFileCheckedOutByMeOnThisMachine = true;
												break;
											}
										}
									}
									catch { }
								}

								//
								// Check in is enabled if the file is either currently checked out
								// or if it has been changed since the last version.
								//
								bool enableCheckIn = false;
								WorkingFolderFileStatus wffs;
								VaultClientFile selectedFile = null;
								WorkingFolder workingFolder = null;

								// Errors from the working folder lookups are swallowed, which
								// leaves Check In disabled unless an earlier file already enabled
								// it.
								try
								{
									ArrayList alSelectedFiles = new ArrayList(_repositoryExplorer.SelectedFiles);

									// Stops at the first file whose working-folder status is
									// checked out or modified. For selected files A (unchanged)
									// and B (modified), the loop stops at B with enableCheckIn
									// true.
									for (int i = 0; i < alSelectedFiles.Count; ++i)
									{
										selectedFile = (VaultClientFile)((ListViewItem)alSelectedFiles[i]).Tag;
										workingFolder = _clientThreadClass.GUIClientInstance.ClientInstance.GetWorkingFolder(selectedFile);
										wffs = workingFolder.GetStatus(selectedFile);
										if (wffs == WorkingFolderFileStatus.FileCheckedOut || wffs == WorkingFolderFileStatus.FileModified)
										{
											enableCheckIn = true;
											break;
										}
									}
								}
								catch { }

								// There are three states. If a file is checked out here, Check In
								// and Undo are enabled. If a file is modified or checked out
								// elsewhere, Check Out and Check In are enabled. Otherwise only
								// Check Out is enabled.
								if (isFileCheckedOutByMeOnThisMachine)
								{
									// Example: if one of three selected files is checked out here,
									// Check In and Undo are enabled and Check Out is disabled,
									// whatever the state of the other two.
									tb.DisableButton(toolBarButtonCheckOut);
									tb.EnableButton(toolBarButtonCheckIn);
									tb.EnableButton(toolBarButtonUndoCheckOut);
								}
								else if (!isFileCheckedOutByMeOnThisMachine && enableCheckIn != false)
								{
									tb.EnableButton(toolBarButtonCheckOut);
									tb.EnableButton(toolBarButtonCheckIn);
									tb.DisableButton(toolBarButtonUndoCheckOut);
								}
								else
								{
									tb.EnableButton(toolBarButtonCheckOut);
									tb.DisableButton(toolBarButtonCheckIn);
									tb.DisableButton(toolBarButtonUndoCheckOut);
								}
								
								// Share and Branch follow any file selection.
								tb.EnableButton(toolBarButtonShare);
								tb.EnableButton(toolBarButtonBranch);

								// Only enable launch with if a single file is selected
								if (this._repositoryExplorer != null
									&& this._repositoryExplorer.SelectedFiles != null
									&& this._repositoryExplorer.SelectedFiles.Count == 1)
								{
									// View, Diff and History need exactly one selected file. With
									// two files selected, all four buttons are disabled.
									tb.EnableButton(toolBarButtonView);
									// The selected ListViewItem's Tag is read as the file for the
									// PinFromObjVerID test.
									VaultClientFile selFile = (VaultClientFile)this._repositoryExplorer.SelectedFiles[0].Tag;
									// Edit stays disabled unless the selected file's
									// PinFromObjVerID is 0. View, Diff and History do not depend
									// on it.
									if (((VaultClientTreeObject)(selFile)).PinFromObjVerID == 0)
										tb.EnableButton(toolBarButtonEdit);
									tb.EnableButton(toolBarButtonDiff);
									tb.EnableButton(toolBarButtonHistory);
								}
								else
								{
									tb.DisableButton(toolBarButtonView);
									tb.DisableButton(toolBarButtonEdit);
									tb.DisableButton(toolBarButtonDiff);
									tb.DisableButton(toolBarButtonHistory);
								}

								// Set Working Folder stays enabled even when no file is selected.
								tb.EnableButton(toolBarButtonSetWorkingFolder);

								// Disallow commiting if nothing is selected in the repository explorer
								if (this._repositoryExplorer != null
									&& this._repositoryExplorer.SelectedFiles != null
									&& this._repositoryExplorer.SelectedFiles.Count == 0)
								{
									// In the File state with zero selected files, this leaves
									// Create Folder, Add Files, Set Working Folder and Refresh
									// enabled.
									tb.DisableButton(toolBarButtonCheckOut);
									tb.DisableButton(toolBarButtonCheckIn);
									tb.DisableButton(toolBarButtonUndoCheckOut);
									tb.DisableButton(toolBarButtonShare);
									tb.DisableButton(toolBarButtonBranch);
									tb.DisableButton(toolBarButtonLabel);
									tb.DisableButton(toolBarButtonDelete);
									tb.DisableButton(toolBarButtonGetLatestVersion);
								}
							}
							else if (selectionState == RepositoryExplorer.SelectionStateType.Folder)
							{
								// For a folder selection, the same five basic buttons are enabled.
								// Check In and Undo depend on a scan of the pending change set.
								tb.EnableButton(toolBarButtonCreateFolder);
								tb.EnableButton(toolBarButtonAddFiles);
								tb.EnableButton(toolBarButtonLabel);
								tb.EnableButton(toolBarButtonDelete);
								tb.EnableButton(toolBarButtonGetLatestVersion);

								VaultClientFolder selectedFolder = _repositoryExplorer.GetSelectedFolder();
								if (selectedFolder != null)
								{
									ClientInstance clientInstance = _clientThreadClass.GUIClientInstance.ClientInstance;
									bool hasCheckedOutFiles = false;
									bool hasCheckedOutByMeFiles = false;

									// The pending change set items, read through the client
									// instance.
									ChangeSetItemColl changes = clientInstance.InternalChangeSet_GetItems(false);

									// hasCheckedOutFiles becomes true on the first pending item
									// under the folder. The loop stops early only when such an
									// item is also checked out on this machine.
									foreach (ChangeSetItem item in changes)
									{
										// The comparison ignores case, and the trailing "/" keeps
										// "$/a" from matching items under "$/ab".
										if (item.DisplayRepositoryPath.ToLower().StartsWith(selectedFolder.FullPath.ToLower() + "/"))
										{
											hasCheckedOutFiles = true;
											// The pending path is looked up in the cached tree. A
											// null result skips the checked-out-by-me test.
											VaultClientFile file = ((VaultClientRepository)clientInstance.TreeCache.Repository).Root.FindFileRecursive(item.DisplayRepositoryPath);
											// The scan stops at the first pending item under the
											// folder that is checked out here. By then, at least
											// one checked-out item has been found.
											if (file != null && clientInstance.IsCheckedOutByMeOnThisMachine(file))
											{
												hasCheckedOutByMeFiles = true;
												break;
											}
										}
									}

									if (hasCheckedOutFiles)
									{
										tb.EnableButton(toolBarButtonCheckIn);
									}
									else
									{
										tb.DisableButton(toolBarButtonCheckIn);
									}

									if (hasCheckedOutByMeFiles)
									{
										tb.EnableButton(toolBarButtonUndoCheckOut);
									}
									else
									{
										tb.DisableButton(toolBarButtonUndoCheckOut);
									}
								}

								// For a folder, Check Out is always enabled, while Check In and
								// Undo depend on the scan above.
								tb.EnableButton(toolBarButtonCheckOut);
								tb.EnableButton(toolBarButtonShare);
								tb.EnableButton(toolBarButtonBranch);

								// For a folder, View and Edit are disabled, while Diff, History
								// and Set Working Folder are enabled.
								tb.DisableButton(toolBarButtonView);
								tb.DisableButton(toolBarButtonEdit);
								tb.EnableButton(toolBarButtonDiff);
								tb.EnableButton(toolBarButtonHistory);
                                tb.EnableButton(toolBarButtonSetWorkingFolder);								
							}
							else
							{
								// Any other selection state disables every selection button.
								// Refresh is still enabled after this branch.
								tb.DisableButton(toolBarButtonCreateFolder);
								tb.DisableButton(toolBarButtonAddFiles);
								tb.DisableButton(toolBarButtonLabel);
								tb.DisableButton(toolBarButtonDelete);
								tb.DisableButton(toolBarButtonGetLatestVersion);

								tb.DisableButton(toolBarButtonCheckOut);
								tb.DisableButton(toolBarButtonCheckIn);
								tb.DisableButton(toolBarButtonUndoCheckOut);
								tb.DisableButton(toolBarButtonShare);
								tb.DisableButton(toolBarButtonBranch);

								tb.DisableButton(toolBarButtonView);
								tb.DisableButton(toolBarButtonEdit);
								tb.DisableButton(toolBarButtonDiff);
								tb.DisableButton(toolBarButtonHistory);
                                tb.DisableButton(toolBarButtonSetWorkingFolder);
							}

							// In every connected, idle state with a repository, Refresh is enabled
							// and Abort is disabled.
							tb.EnableButton(toolBarButtonRefresh);
							tb.DisableButton(toolBarButtonAbort);
						}
					}
					break;
				}
			}
			finally
			{
				tb.Commit();
				this.Cursor = Cursors.Default;
			}
		}
		#endregion
		#region OpenFormFromSysTrayIcon
		
		/// <summary>
		/// Shared by notifyIcon1_DoubleClick and the tray menu's Open item.
		/// </summary>
		private void OpenFormFromSysTrayIcon()
		{
			// Show must come before the state is set, because the window was hidden when it went
			// to the tray.
			Show();
			this.WindowState = _lastWindowState;
		}
		#endregion

		#region menuFile_Popup
		
		/// <summary>
		/// Each top menu's Popup recomputes its items' Enabled state when the menu opens. It passes
		/// the current explorer selection to AreCommandsEnabled. The Edit, View, Source, Tools and
		/// Help handlers below do the same for their own items.
		/// </summary>
		private void menuFile_Popup(object sender, EventArgs e)
		{
			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menuFile.MenuItems, _repositoryExplorer.GetRepositoryExplorerSelection());
		}
		#endregion
		#region menuEdit_Popup
		
		private void menuEdit_Popup(object sender, EventArgs e)
		{
			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menuEdit.MenuItems, _repositoryExplorer.GetRepositoryExplorerSelection());
		}
		#endregion
		#region menuView_Popup
		
		private void menuView_Popup(object sender, EventArgs e)
		{
			// The submenu is rebuilt every time the View menu opens, so it always shows the
			// current favorites list. Edit must be re-added after Clear, because Clear also
			// removes it.
			menuItemHistoryFavorites.MenuItems.Clear();
			menuItemHistoryFavorites.MenuItems.Add(menuItemEditHistoryFavorites);
			// The separator is added only when at least one favorite follows it.
			if (_clientThreadClass.GUIClientInstance.ClientInstance.HistoryFavorites.Count > 0)
				menuItemHistoryFavorites.MenuItems.Add(menuItemSep.CloneMenu());
			int iMenuOverCounter = 0;
 			foreach (VaultHistoryFavorite hf in _clientThreadClass.GUIClientInstance.ClientInstance.HistoryFavorites)
			{
				EventHandler handler = new EventHandler(this.HistoryFavoritesMenuHandler);
				// The leading "&" makes the first character of the favorite's name its keyboard
				// mnemonic.
				VaultMenuItem item = new VaultMenuItem("&" + hf.Name, handler, hf);

				menuItemHistoryFavorites.MenuItems.Add(item);
				// This breaks the History Favorites submenu into columns. The counter runs from 0
				// to 25, so favorite number 26 (index 25) starts a new column. After that, each
				// column holds 26 favorites. The first column also holds the Edit item and the
				// separator above the favorites.
				if (iMenuOverCounter == 25)
				{
					// Example with 60 favorites: the first column holds favorites 1 to 25, plus
					// Edit and the separator. The second column starts at favorite 26 and holds 26
					// favorites. The third starts at favorite 52 and holds the last 9.
					item.BarBreak = true;
					// Setting the counter to -1 lets the increment below bring it back to 0 for
					// the next favorite.
					iMenuOverCounter = -1;
				}
				iMenuOverCounter++;
			}

			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menuView.MenuItems, _repositoryExplorer.GetRepositoryExplorerSelection());
		}
		#endregion
		#region menuSource_Popup
		
		private void menuSource_Popup(object sender, EventArgs e)
		{
			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menuSource.MenuItems, _repositoryExplorer.GetRepositoryExplorerSelection());
		}
		#endregion
		#region menuTools_Popup
		
		private void menuTools_Popup(object sender, EventArgs e)
		{
			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menuTools.MenuItems, _repositoryExplorer.GetRepositoryExplorerSelection());
		}
		#endregion
		#region menuHelp_Popup

		private void menuHelp_Popup(object sender, EventArgs e)
		{
			_clientThreadClass.GUIClientInstance.AreCommandsEnabled(menuHelp.MenuItems, _repositoryExplorer.GetRepositoryExplorerSelection());
		}
		#endregion
		#region MenuHandler

		/// <summary>
		/// Every VaultMenuItem created with a handler, and every clone in the explorer context
		/// menu, ends up here.
		/// </summary>
		private void MenuHandler(object sender, EventArgs e)
		{
			// The Tag holds the VaultGUIClientCommand given to the item. A context-menu clone gets
			// it through the Tag copy in RepositoryExplorerContextMenuPopupHandler.
			VaultGUIClientCommand command = (VaultGUIClientCommand)((MenuItem)sender).Tag;

			bool handled = false;
			// When the pending change set list has focus, Check In, Commit, Select All and Diff
			// act on its selection instead of the repository explorer.
			if (this.ActiveControl == _changeSetView)
			{
				// let the change set view handle these commands
				switch (command)
				{
					case VaultGUIClientCommand.CheckIn:
					case VaultGUIClientCommand.Commit:
						_changeSetView.CommitSelectedItems();
						handled = true;
						break;
					case VaultGUIClientCommand.SelectAll:
						_changeSetView.SelectAll();
						handled = true;
						break;
					case VaultGUIClientCommand.Diff:
						_changeSetView.DiffSelectedItem();
						handled = true;
						break;
				}
			}
			
			// ExecuteCommand receives the commands the change set view did not take, and all
			// commands when another control is active.
			if (!handled)
			{
				ExecuteCommand(command);
			}
		}

		/// <summary>
		/// Tag holds the favorite that menuView_Popup attached to the item. The query runs on the
		/// worker's instance with the current explorer selection.
		/// </summary>
		private void HistoryFavoritesMenuHandler(object sender, EventArgs e)
		{
			VaultHistoryFavorite hf = (VaultHistoryFavorite)(((MenuItem)sender).Tag);
			_clientThreadClass.GUIClientInstance.HistoryFavoriteQuery(_repositoryExplorer.GetRepositoryExplorerSelection(), hf);
		}
		#endregion
		#region toolBarMain_ButtonClick

		/// <summary>
		/// Toolbar buttons go straight to ExecuteCommand. Unlike menu items, they are never routed
		/// to the change set view, even when it has focus.
		/// </summary>
		private void toolBarMain_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			ExecuteCommand((VaultGUIClientCommand)(e.Button.Tag));
		}

		#endregion
		#region ExecuteCommand
		
		/// <summary>
		/// Maps a command to its action. Most cases check VerifyClientThread and then post a
		/// GUIClientThreadCommand. That command is built from a fresh ID, a command type, false
		/// (the flag that ShutdownWorkerThread and Closing set to true before waiting) and usually
		/// the explorer selection at that moment. Exit, Select All, Select Invert and the help
		/// pages run locally. Show Labels, History, Edit History Favorites, Abort and About call
		/// GUIClientInstance directly, without the thread check.
		/// </summary>
		private void ExecuteCommand(VaultGUIClientCommand c)
		{
			VaultGUIClientCommand command = c;

			switch (command)
			{
				case VaultGUIClientCommand.ConnectToServer:
					// Connect is sent even if the check fails, unlike the other commands.
					VerifyClientThread();
					_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Connect, false));
					break;
				
				case VaultGUIClientCommand.DisconnectFromServer:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Disconnect, false));
					}
					break;
				
				case VaultGUIClientCommand.ChooseRepository:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.ChangeRepository, false));
					}
					break;

				case VaultGUIClientCommand.AddFiles:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.AddFiles, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.DetectFiles:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.DetectFiles, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.CreateFolder:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.CreateFolder, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Delete:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Delete, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Rename:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Rename, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Properties:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Properties, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.SetWorkingFolder:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.SetWorkingFolder, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.ExploreWorkingFolder:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.ExploreWorkingFolder, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Label:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Label, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Move:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Move, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Exit:
					Close();
					break;

				case VaultGUIClientCommand.View:
					if (VerifyClientThread())
					{
						// View wraps the selection in a ViewCommand instead of passing it as it
						// is.
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.View, false, new ViewCommand(_repositoryExplorer.GetRepositoryExplorerSelection())));
					}
					break;

				case VaultGUIClientCommand.Edit:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Edit, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;
				
				case VaultGUIClientCommand.SelectAll:
					// Select All and Invert act on the explorer's file list. When the change set
					// view is active, MenuHandler has already sent Select All to that view.
					_repositoryExplorer.FileList.SelectAll();
					break;

				case VaultGUIClientCommand.SelectInvert:
					_repositoryExplorer.FileList.InvertSelection();
					break;

				case VaultGUIClientCommand.Refresh:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Refresh, false));
					}
					break;

				case VaultGUIClientCommand.ShowLabels:
					_clientThreadClass.GUIClientInstance.ShowLabels(_repositoryExplorer.GetRepositoryExplorerSelection());
					break;

				case VaultGUIClientCommand.ShowBugs:
                    if (VerifyClientThread())
                    {
                        // Show Bugs opens its window through the FortressBrowserCreator set in
                        // SetThreadEvents.
                        _clientThreadClass.GUIClientInstance.ShowFortressBrowser(this);
                    }
					break;

				case VaultGUIClientCommand.ViewShelvedChanges:
					if (VerifyClientThread())
					{
						// This command, like Commit, Options, Change Password and Tech Support,
						// passes null instead of a selection.
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.ViewShelvedChanges, false, null));
					}
					break;

				case VaultGUIClientCommand.GetLatestVersion:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.GetLatestVersion, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.CheckOut:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.CheckOut, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.CheckIn:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.CheckIn, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Commit:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Commit, false, null));
					}
					break;

				case VaultGUIClientCommand.UndoCheckOut:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.UndoCheckOut, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Merge:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Merge, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.ResolveMergeStatus:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.ResolveMergeStatus, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;
                        
				case VaultGUIClientCommand.Share:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Share, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Branch:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Branch, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Snapshot:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Snapshot, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.MergeBranches:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.MergeBranches, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Pin:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Pin, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.UnPin:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.UnPin, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Cloak:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Cloak, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.UnCloak:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.UnCloak, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.AddThisFolder:
				case VaultGUIClientCommand.AddThisFile:
					if (VerifyClientThread())
					{
						// One case serves both ghost adds. The command type sent follows the
						// command that came in.
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), (command == VaultGUIClientCommand.AddThisFolder) ? GUIClientThreadCommandType.AddThisFolder : GUIClientThreadCommandType.AddThisFile, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.DeleteGhostFolder:
				case VaultGUIClientCommand.DeleteGhostFile:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), (command == VaultGUIClientCommand.DeleteGhostFolder) ? GUIClientThreadCommandType.DeleteGhostFolder : GUIClientThreadCommandType.DeleteGhostFile, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.FindInFiles:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.FindInFiles, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.History:
					_clientThreadClass.GUIClientInstance.History(_repositoryExplorer.GetRepositoryExplorerSelection());
					break;

				case VaultGUIClientCommand.LineHistory:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.LineHistory, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.EditHistoryFavorites:
					_clientThreadClass.GUIClientInstance.EditHistoryFavorites();
					break;

				case VaultGUIClientCommand.Diff:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Diff, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;
				
				case VaultGUIClientCommand.Blame:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Blame, false, _repositoryExplorer.GetRepositoryExplorerSelection()));
					}
					break;

				case VaultGUIClientCommand.Options:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.Options, false, null));
					}
					break;

				case VaultGUIClientCommand.ChangePassword:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.ChangePassword, false, null));
					}
					break;

				case VaultGUIClientCommand.Abort:
					_clientThreadClass.GUIClientInstance.Abort();
					break;
				
				case VaultGUIClientCommand.HelpContents:
					HelpManager.VaultShowHelpContents(this);
					break;

				case VaultGUIClientCommand.HelpSearch:
					// An empty string opens the help search with no search term.
					HelpManager.VaultShowHelpSearch(this, "");
					break;

				case VaultGUIClientCommand.HelpVSS:
					HelpManager.VaultShowHelp(this, HelpButtonID.GettingStartedWithVault);
					break;

				case VaultGUIClientCommand.HelpTechSupport:
					if (VerifyClientThread())
					{
						_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.TechSupport, false, null));
					}
					break;

				case VaultGUIClientCommand.HelpAbout:
					_clientThreadClass.GUIClientInstance.About();
					break;
				// Any command not listed above falls through to a notice that the feature is
				// unavailable.
				default:
					ShowUnimplementedDialog(command.ToString());
					break;
			}
		}
		#endregion
		#region ShowUnimplementedDialog
		
		/// <summary>
		/// The message text and caption are fixed strings, not resources. str is the command's enum
		/// name, so a command named X shows "The X feature has not been implemented yet."
		/// </summary>
		private void ShowUnimplementedDialog(string str)
		{
			System.Windows.Forms.MessageBox.Show(this, String.Format("The {0} feature has not been implemented yet.", str),"DorlaRen Vault",
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.Information);
		}
		#endregion

		#region VerifyClientThread
		
		/// <summary>
		/// It tests only the two references, not whether the thread is still running.
		/// </summary>
		private bool VerifyClientThread()
		{
			// Both the thread and its controller must exist before a command can be sent.
			return (_clientThread != null && _clientThreadClass != null);
		}
		#endregion
		#region ShutdownWorkerThread

		/// <summary>
		/// Stops the worker and drops every link to it. It does nothing when there is no worker,
		/// which lets CreateWorkerThread call it first.
		/// </summary>
		private void ShutdownWorkerThread()
		{
			if (VerifyClientThread())
			{
				// The ID is kept so GetCommandResult can wait on this exact command.
				long cmd = _clientThreadClass.MakeNewCommandID();
				// The shutdown is synchronous. GetCommandResult with true waits for it to finish.
				// The join that follows is queued without waiting.
				_clientThreadClass.BeginCommand(new GUIClientThreadCommand(cmd, GUIClientThreadCommandType.Shutdown, true));
				_clientThreadClass.GetCommandResult(cmd, true);

				// The join is sent last, after the worker has finished its shutdown.
				_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.JoinThread, false));
				
				// The list removed here must mirror SetThreadEvents, or the engine keeps a
				// reference to this form.
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(BusyStateChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(CommitModeChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(StatusMessageEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(ChildVisibleChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(ConnectionStateChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(ProgressChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(ActiveRepositoryChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(ClientInstanceDataChangedEvent));
				_clientThreadClass.GUIClientInstance.EventEngine.removeListener(this, typeof(UserOptionsChangedEvent));

				// After these are cleared, VerifyClientThread returns false and every toolbar and
				// menu path treats the worker as gone.
				_clientThread = null;
				_clientThreadClass = null;
			}
		}
		#endregion
		#region CreateWorkerThread

		/// <summary>
		/// Called once from Load. CreateThreadInstance returns a thread and its controller through
		/// out parameters. They are stored, and the listeners set, only when it succeeds.
		/// </summary>
		private void CreateWorkerThread()
		{
			// Any previous worker is stopped and unhooked before a new one is made.
			ShutdownWorkerThread();

			Thread clientThread = null;
			GUIClientThread clientThreadClass = null;
			if (GUIClientThread.CreateThreadInstance(this, VaultClientNetLib.VaultConnection.AccessLevelType.All, out clientThread, out clientThreadClass))
			{
				_clientThread = clientThread;
				_clientThreadClass = clientThreadClass;
				// Listeners are registered before the thread starts, so no early event is missed.
				SetThreadEvents(clientThreadClass);
			}

			// This runs whether or not CreateThreadInstance succeeded.
			clientThread.Name = "GUIClientWorkerThread";
			clientThread.Start();
		}
		#endregion
		#region SetThreadEvents

		/// <summary>
		/// Registers the form for the nine event types its HandleEvent overloads take.
		/// ShutdownWorkerThread removes the same nine.
		/// </summary>
		private void SetThreadEvents(GUIClientThread threadClass)
		{
            threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(UserOptionsChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(BusyStateChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(CommitModeChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(StatusMessageEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(ChildVisibleChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(ProgressChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(ActiveRepositoryChangedEvent));
			threadClass.GUIClientInstance.EventEngine.addListener(this, typeof(ClientInstanceDataChangedEvent));
			// Show Bugs uses this factory. HideOnClose makes closing the browser window hide it
			// rather than dispose of it.
			threadClass.GUIClientInstance.FortressBrowserCreator = delegate(GUIClientInstance gci) { return new DockContentBrowseFortressItems(gci) { HideOnClose = true }; };
		}
		#endregion
		#region BeginAutomaticLogin

		/// <summary>
		/// Called only from ThreadInitialized, after the worker has reported that it is
		/// initialized, so it does not repeat the VerifyClientThread check.
		/// </summary>
		private void BeginAutomaticLogin()
		{
			_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.AutomaticConnect, false));
		}
		#endregion

		#region FormMain_Closing
		
		/// <summary>
		/// e.Cancel is never set, so closing always goes ahead.
		/// </summary>
		private void FormMain_Closing(object sender, CancelEventArgs e)
		{
			// Settings are saved first, while the views still exist and before the worker is torn
			// down.
			LocalSettings.SetString(SETTINGTABLE_ENTRY, GetSettingString());
			try
			{
				// Errors from the notifications view are swallowed, so they cannot stop the close.
				LocalSettings.SetString(SETTINGTABLE_NOTIFYVIEW, _notificationsView.GetSettingString());
			}
			catch {}

			_statusSearchView.SaveSettings();

			if (VerifyClientThread())
			{
				// Abort in-progress operations
				if (_busy)
				{
					// Abort goes straight to the instance, the same call the Abort command makes.
					_clientThreadClass.GUIClientInstance.Abort();
				}

				// Disconnect and wait for it to finish
				long cmd = _clientThreadClass.MakeNewCommandID();
				// The true flag and GetCommandResult(cmd, true) make closing wait until the
				// disconnect finishes; the worker hands its events to this thread meanwhile, so the
				// wait runs on another thread while this one goes on handling them.
				_clientThreadClass.BeginCommand(new GUIClientThreadCommand(cmd, GUIClientThreadCommandType.Disconnect, true));
				IAsyncResult ar = new Func<long, bool, bool>(_clientThreadClass.GetCommandResult).BeginInvoke(cmd, true, null, null);
				// Polls every 50 ms and pumps messages between polls. A disconnect that takes two
				// seconds runs about 40 rounds of DoEvents.
				while (!ar.AsyncWaitHandle.WaitOne(50))
					Application.DoEvents();
			}

			// Shutdown the thread
			ShutdownWorkerThread();
		}
		#endregion
		#region FormMain_Activated
		
		private void FormMain_Activated(object sender, EventArgs e)
		{
			// The first activation starts worker initialization. Every later activation only
			// notifies the worker with FormActivate.
			if (_bActivatedOnce)
			{
				if (_clientThreadClass != null)
				{
					_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.FormActivate, false, null));
				}
			}
			else
			{
				_bActivatedOnce = true;

				if (_clientThreadClass != null)
				{
					// The Initialized handler is attached before InitClientThread is sent, so an
					// initialization that finishes quickly is still seen.
					_clientThreadClass.Initialized += new EventHandler(this.ThreadInitializedHandler);
					_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.InitClientThread, false, null));
				}
			}
		}

		private void ThreadInitializedHandler(object sender, EventArgs e)
		{
			// The handler removes itself, so initialization is handled once. BeginInvoke then
			// moves the rest onto this form's UI thread.
			_clientThreadClass.Initialized -= new EventHandler(this.ThreadInitializedHandler);
			this.BeginInvoke(new EventHandler(ThreadInitialized), new object[]{sender, e});
		}

		/// <summary>
		/// Runs on the UI thread, through the BeginInvoke in ThreadInitializedHandler.
		/// </summary>
		public void ThreadInitialized(object sender, EventArgs e)
		{
			if (_frmSplash != null)
			{
				_frmSplash.Close();
				// Clearing the field makes any later call skip the splash.
				_frmSplash = null;
			}
			// The splash closes before the automatic login, so any login dialog appears in front
			// of it.
			BeginAutomaticLogin();
		}


		#endregion

		#region SetCursor

		/// <summary>
		/// Sets the wait cursor while busy and the default cursor otherwise. It is called from the
		/// busy-state handler.
		/// </summary>
		private void SetCursor()
		{
			if (_busy)
			{
				Cursor = Cursors.WaitCursor;
			}
			else
			{
				Cursor = Cursors.Default;
			}
		}
		#endregion
		#region SetTitle
		
		/// <summary>
		/// Example: with repository "Main" while LoggedIn, the title becomes "Main - ", then
		/// ExactServerString, then " - " and the product name. The same call while Disconnected
		/// returns and leaves the title as it was.
		/// </summary>
		private void SetTitle(string activeRepositoryName)
		{
			// A non-empty repository name changes the title only while connected. A null or empty
			// name resets the title to the product name.
			if ((activeRepositoryName != null) && (activeRepositoryName != String.Empty))
			{
				if (_connectionState != ConnectionStateType.Connected && _connectionState != ConnectionStateType.LoggedIn)
				{
					return;
				}
				else if (activeRepositoryName != null)
				{
					Text = activeRepositoryName + " - " + _clientThreadClass.GUIClientInstance.ExactServerString + " - " + Brander.CompanyWithProductName;
				}
			}
			else
			{
				Text = Brander.CompanyWithProductName;
			}
		}
		#endregion

		#region GetSettingString
		
		/// <summary>
		/// Serializes the current layout through GetSettingTable. FormMain_Closing stores the
		/// result in LocalSettings.
		/// </summary>
		public string GetSettingString()
		{
			return GetSettingTable().GetSettingString();
		}
		#endregion
		#region SetSettingString

		public void SetSettingString(string settingString)
		{
			// Any exception from parsing or applying the string reaches the caller. FormMain_Load
			// catches it and keeps the designer layout.
			SetSettingTable(new SettingTable(settingString));
		}
		#endregion
		#region GetSettingTable
		
		private SettingTable GetSettingTable()
		{
			SettingTable ret = new SettingTable();

			// These keys must match the names read in SetSettingTable. The saved bounds are the
			// last normal ones, not the current maximized size.
			ret.SetInt(SETTINGTABLE_ENTRY, "Top", _lastNormalTop);
			ret.SetInt(SETTINGTABLE_ENTRY, "Left", _lastNormalLeft);
			ret.SetInt(SETTINGTABLE_ENTRY, "Width", _lastNormalWidth);
			ret.SetInt(SETTINGTABLE_ENTRY, "Height", _lastNormalHeight);
			// Split stores splitterMain.SplitPosition.
			ret.SetInt(SETTINGTABLE_ENTRY, "Split", splitterMain.SplitPosition);
			// The two views serialize themselves, and their strings are nested inside this table.
			ret.SetString(SETTINGTABLE_ENTRY, "ChangeSetViewWithWorkItems", _changeSetView.GetSettingString());
			ret.SetString(SETTINGTABLE_ENTRY, "RepositoryExplorer", _repositoryExplorer.GetSettingString());
			ret.SetInt(SETTINGTABLE_ENTRY, "SelectedTabIndex", tabControl.SelectedIndex);
			// WindowState is stored as its integer value. A window sent to the tray is Minimized
			// when the form closes, and SetSettingTable turns that back into Normal.
			ret.SetInt(SETTINGTABLE_ENTRY, "WindowState", (int)WindowState);

			return ret;
		}
		#endregion
		#region SetSettingTable
		
		private void SetSettingTable(SettingTable table)
		{
			// The saved position is passed through EnsureOnDesktop with the saved size, so a
			// layout saved on a monitor that is now missing still opens on screen.
			this.DesktopLocation = SettingTable.EnsureOnDesktop(new Point(table.GetInt(SETTINGTABLE_ENTRY, "Left"), table.GetInt(SETTINGTABLE_ENTRY, "Top")), new Size(table.GetInt(SETTINGTABLE_ENTRY, "Width"), table.GetInt(SETTINGTABLE_ENTRY, "Height")));
			// The size is applied after the location, using the same stored width and height.
			this.Width = table.GetInt(SETTINGTABLE_ENTRY, "Width");
			this.Height = table.GetInt(SETTINGTABLE_ENTRY, "Height");
			splitterMain.SplitPosition = table.GetInt(SETTINGTABLE_ENTRY, "Split");
			// The nested view strings are handed back to the views that wrote them.
			_changeSetView.SetSettingString(table.GetString(SETTINGTABLE_ENTRY, "ChangeSetViewWithWorkItems"));
			_repositoryExplorer.SetSettingString(table.GetString(SETTINGTABLE_ENTRY, "RepositoryExplorer"));
			// The status search view takes no string from this table. Only SetColumns is called on
			// it.
			_statusSearchView.SetColumns();
			// This relies on the tab order at save time matching the current TabPages order.
			tabControl.SelectedIndex = table.GetInt(SETTINGTABLE_ENTRY, "SelectedTabIndex");
			FormWindowState desiredState = (FormWindowState)table.GetInt(SETTINGTABLE_ENTRY, "WindowState");
			// A saved minimized state is restored as Normal, so the window never starts hidden or
			// iconic.
			if (desiredState == FormWindowState.Minimized)
			{
				desiredState = FormWindowState.Normal;
			}
			// The window state is set last, after the location, size and views have been restored.
			this.WindowState = desiredState;
		}
		#endregion

		#region GetTabPage
		/// <summary>
		/// Returns -1 for null and for a page that is not in tabControl, since IndexOf returns -1
		/// for a missing page.
		/// </summary>
		private int GetTabPageIndex(TabPage tp)
		{
			int index = -1;
			if (tp != null)
			{
				index = this.tabControl.TabPages.IndexOf(tp);
			}
			return index;
		}
		#endregion

		#region Inbound Events

		#region BusyStateChangedEvent
		
		private void HandleEvent(BusyStateChangedEvent e)
		{
			// The busy flag drives both which toolbar buttons are enabled and the wait cursor.
			_busy = e.Busy;
			EnableDisableToolBar();
			// SetCursor must come after EnableDisableToolBar, whose finally block resets the
			// cursor to Default. In the other order, the wait cursor would be lost.
			SetCursor();
		}
		#endregion
		#region CommitModeChangedEvent
		
		/// <summary>
		/// Stores the new commit mode and recomputes the toolbar.
		/// </summary>
		private void HandleEvent(CommitModeChangedEvent e)
		{
			_transactionMode = e.NewMode;
			EnableDisableToolBar();
		}
		#endregion
		#region ConnectionChangedEvent
		
		/// <summary>
		/// The new state is stored before EnableDisableToolBar runs, because that method reads
		/// _connectionState. The title is not changed here; SetTitle runs on
		/// ActiveRepositoryChangedEvent.
		/// </summary>
		private void HandleEvent(ConnectionStateChangedEvent e)
		{
			_connectionState = e.NewState;
			EnableDisableToolBar();
		}
		#endregion
		#region ProgressChangedEvent
		
		private void HandleEvent(ProgressChangedEvent e)
		{
			// The percent goes to the progress panel, the fifth panel of the bar.
			_statusBar.UpdateValue(_statusBarPanelProgress, e.ProgressPercent);
		}
		#endregion
		#region StatusMessageEvent
		
		private void HandleEvent(StatusMessageEvent e)
		{
			// The message is shown in the first panel. FormMain_KeyDown also fires this event to
			// report the log file path.
			_statusBarPanelText.Text = e.Message;
		}
		#endregion
		#region ActiveRepositoryChangedEvent

		private void HandleEvent(ActiveRepositoryChangedEvent e)
		{
			// SetTitle leaves the title unchanged when a name arrives while not connected, and
			// resets it for a null or empty name.
			SetTitle(e.RepositoryName);
			if (VaultLib.Brander.IsVaultPro())
			{
				_clientThreadClass.GUIClientInstance.ClientInstance.InitIntegrationComponentFramework();
			}
		}
		#endregion
		#region ChildVisibleChangedEvent

		private void HandleEvent(ChildVisibleChangedEvent e)
		{
			switch (e.State)
			{
				case ChildVisibleType.Visible:
					// The main window stays disabled while a child window is visible, and any
					// other state enables it again.
					this.Enabled = false;
					break;
				default:
					this.Enabled = true;
					break;
			}
		}
		#endregion
		#region ClientInstanceDataChangedEvent

		private void HandleEvent(ClientInstanceDataChangedEvent e)
		{
			// Only FindInFilesJobStart is acted on. Every other data change type is ignored.
			switch (e.EventType)
			{
				// When a find-in-files job starts, its results tab is brought to the front, but
				// only if that tab is present and not already selected.
				case ClientInstanceDataChangedEvent.DataChangeEventType.FindInFilesJobStart:
					int filesTabIndex = GetTabPageIndex(this.tabPageFindInFilesResults);
					if (filesTabIndex >= 0)
					{
						if (tabControl.SelectedIndex != filesTabIndex)
						{
							tabControl.SelectedIndex = filesTabIndex;
						}
					}
					break;
			}
		}
		#endregion
		#region UserOptionsChangedEvent
		private void HandleEvent(UserOptionsChangedEvent e)
		{
			UserOptions userOptions = null;

			try
			{
				// A missing worker makes this line throw. The exception is swallowed, and every
				// option below falls back to off or to the default culture.
				userOptions = _clientThreadClass.GUIClientInstance.ClientInstance.UserOptions;
			}
			catch { }

			// The tray icon is shown only when the MinimizeToTray option can be read and is true.
			this.notifyIcon1.Visible = ((userOptions != null) && userOptions.GetBool("MinimizeToTray"));
			// Dates and numbers follow the General options' custom locale; null gives each thread back its default.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ((userOptions != null) && !userOptions.GetBool("UseDefaultLocale"))
				? new System.Globalization.CultureInfo(userOptions.GetString("CustomLocale")) : null;

			// the tree's ghost, cloaked and snapshot folders, the list's ghost files and the change set's work items as chosen
			_repositoryExplorer.AllowGhostedFolders = (userOptions != null) && userOptions.GetBool("ShowGhostFolders");
			// Populate reloads the explorer so the new ghost folder setting shows at once.
			_repositoryExplorer.Populate();
			_changeSetView.ApplyWorkItemOption();
		}
		#endregion
		
		#endregion

		/// <summary>
		/// Paints each tab label, because the tab control is OwnerDrawFixed. The text is centered
		/// in regular or bold weight, in the control text color.
		/// </summary>
		private void tabControl_DrawItem(object sender, DrawItemEventArgs e)
		{						
			System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
			System.Drawing.Color fontColor = System.Drawing.SystemColors.ControlText;

			Rectangle bounds = e.Bounds, rect;
			rect = new Rectangle(bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);

			// Trace after Load, when every Tag is a bool. The selected tab is drawn regular and 5
			// pixels lower. An unselected tab with Tag true is bold at the top. An unselected tab
			// with Tag false also takes this branch and is drawn regular at the top.
			if ((e.Index != tabControl.SelectedIndex) &&
				(tabControl.TabPages[e.Index].Tag != null))
			{
				if ((bool)tabControl.TabPages[e.Index].Tag == true)
				{
					fontStyle = System.Drawing.FontStyle.Bold;
				}
			}
			else
			{
				// The selected tab, and any tab with no highlight flag, has its text drawn 5
				// pixels lower. Only an unselected tab whose Tag is true keeps the top position
				// and is drawn in bold.
				rect.Y += 5;
			}

			StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            // NoClip lets a label longer than the tab's fixed width of 100 draw past its rectangle
            // instead of being cut off.
            sf.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            
            // The brush and font are created for each paint and disposed right after drawing.
            using (SolidBrush textBrush = new SolidBrush(fontColor))
			using (Font font = new Font(tabControl.Font, fontStyle))
			{
				// Leading and trailing spaces in the page text are trimmed before drawing.
				e.Graphics.DrawString(this.tabControl.TabPages[e.Index].Text.Trim(), font, textBrush, rect, sf);
			}
		}

		/// <summary>
		/// Attached to tabControl's own KeyDown, so these keys apply when the tab strip has focus.
		/// Each key that is handled sets e.Handled.
		/// </summary>
		private void tabControl_KeyDown(object sender, KeyEventArgs e)
		{
			// These Ctrl shortcuts apply only while the pending change set tab is selected. Ctrl+1
			// opens the context named OnTime.
			if ((e.Control == true) && (tabControl.SelectedTab == tabPagePending))
			{
				switch(e.KeyCode)
				{
					case Keys.I:
						_changeSetView.CommitSelectedItems();
						e.Handled = true;
						break;

					case Keys.S:
						_changeSetView.ShowSourceControlContext();
						e.Handled = true;
						break;

					case Keys.W:
						_changeSetView.ShowVaultProWorkItemContext();
						e.Handled = true;
						break;

					case Keys.D1:
						_changeSetView.ShowOnTimeContext();
						e.Handled = true;
						break;

					case Keys.A:
						_changeSetView.SelectAll();
						e.Handled = true;
						break;
				}
			}
		}

		/// <summary>
		/// Runs for user clicks and also for code that sets SelectedIndex, such as
		/// menuViewTabs_Click, SetSettingTable and the find-in-files event.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Selecting a tab clears its "new items" highlight.
			UnHighlightTabPage(tabControl.SelectedTab);

			MainTabPages eNewTab;
			if (this.tabControl.SelectedTab == tabPageStatusSearch)
			{
				eNewTab = MainTabPages.Search;
			}
			else if (this.tabControl.SelectedTab == tabPagePending)
			{
				eNewTab = MainTabPages.PendingChangeSet;
			}
			else if (this.tabControl.SelectedTab == tabPageMessages)
			{
				eNewTab = MainTabPages.Messages;
			}
			else
			{
				eNewTab = MainTabPages.Unknown;
			}

			// Tabs other than Search, Pending and Messages are reported to the search view as
			// Unknown.
			_statusSearchView.CurrentTabPage = eNewTab;

			// Without background updates, entering the Search tab sends the stored query. Leaving
			// it sends NOSEARCH, which clears the results. _storedTabPage makes each of these
			// happen only on the transition.
			if ((_storedTabPage != MainTabPages.Search) && (eNewTab == MainTabPages.Search) && (_statusSearchView.PerformBackgroundUpdates == false))
			{
				// They have just switched to the search tab page, which is unloaded, and they don't have auto-update turned on.
				// Create a command to sent that window the current query string it has.
				_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.StatusSearchQuery, false, _statusSearchView.Settings));
			}
			else if ((_storedTabPage == MainTabPages.Search) && (eNewTab != MainTabPages.Search) && (_statusSearchView.PerformBackgroundUpdates == false))
			{
				// They have just switched from the search tab page, which is unloaded, and they don't have auto-update turned on.
				// Create a command to clear the results so they aren't sitting around wasting space.
				_clientThreadClass.BeginCommand(new GUIClientThreadCommand(_clientThreadClass.MakeNewCommandID(), GUIClientThreadCommandType.StatusSearchQuery, false, StatusSearchView.NOSEARCH));
			}

			// Example with background updates off: going from Pending to Search sends the stored
			// query, from Search to Messages sends NOSEARCH, and from Messages to Pending sends
			// nothing.
			_storedTabPage = eNewTab;
		}

		/// <summary>
		/// Receives keys before the focused control does, because Load sets KeyPreview.
		/// </summary>
		private void FormMain_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Shift+Alt+F12 turns on logging for all classes and reports the log file path on
			// the status bar.
			if ((e.KeyCode == Keys.F12) && (e.Control) && (e.Shift) && (e.Alt))
			{
				// Emergency logging; starts the simple logger, enables everything
				VaultLib.SimpleLogger.Log.EnableClass("all");
				VaultLib.SimpleLogger.Log.Enabled = true;
				VaultLib.SimpleLogger.Log.WriteLine(null, "Emergency logging enabled in Windows Forms client");
				// The message goes out through the worker's event engine, the same path as status
				// messages from the worker.
				_clientThreadClass.GUIClientInstance.EventEngine.fireEvent(new StatusMessageEvent("Logging enabled for all classes in file " + VaultLib.SimpleLogger.Log.LogFilePath));
			}
		}



		/// <summary>
		/// The tray icon's double-click and its Open menu item both restore the window in the same
		/// way.
		/// </summary>
		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			OpenFormFromSysTrayIcon();
		}

		private void menuSysTrayIcon_Open(object sender, System.EventArgs e)
		{
			OpenFormFromSysTrayIcon();
		}

		private void menuViewTabs_OnPopup(object sender, EventArgs e)
		{
			TabPage page = tabControl.SelectedTab;
			if (page != null)
			{
				// These indices follow the order of the View > Tabs items, not the TabPages
				// collection. Keep them in step with BuildMenus. If the page is unknown, the index
				// stays -1 and every item is unchecked.
				int index = -1;
				if (page == tabPagePending)
				{
					index = 0;
				}
				else if (page == tabPageMessages)
				{
					index = 1;
				}
				else if (page == tabPageStatusSearch)
				{
					index = 2;
				}
				else if (page == tabPageFindInFilesResults)
				{
					index = 4;
				}
				else if (page == tabPageNotifications)
				{
					index = 3;
				}
				MenuItem item = (MenuItem)sender;
				// Only the item at index is checked. For example, with Notifications selected,
				// index 3 checks the fourth item and clears the rest.
				for (int i = 0; i < item.MenuItems.Count; ++i)
				{
					MenuItem menu = item.MenuItems[i];
					menu.Checked = (i == index);
				}
			}
		}

		/// <summary>
		/// Tag holds the page that BuildMenus attached. Setting SelectedIndex raises
		/// tabControl_SelectedIndexChanged, which clears the page's highlight and may send a status
		/// search query.
		/// </summary>
		private void menuViewTabs_Click(object sender, EventArgs e)
		{
			if (sender != null && sender is MenuItem)
			{
				MenuItem item = (MenuItem)sender;
				if (item.Tag != null && item.Tag is TabPage)
				{
					int index = GetTabPageIndex((TabPage)item.Tag);
					// Nothing happens if the page is missing from the control or is already
					// selected.
					if (index >= 0 && tabControl.SelectedIndex != index)
					{
						tabControl.SelectedIndex = index;
					}
				}
			}
		}
	}

}
