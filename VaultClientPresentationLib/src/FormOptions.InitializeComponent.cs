using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;
using VaultClientUILib;
using Microsoft.Win32;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraTreeList.Columns;

namespace VaultClientPresentationLib
{
	public partial class FormOptions : FormDialogBase
	{
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOptions));
            this.treeViewOptions = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelGeneral = new System.Windows.Forms.Panel();
            this.chkCheckBoxSelection = new System.Windows.Forms.CheckBox();
            this.chkMinimizeToTray = new System.Windows.Forms.CheckBox();
            this.checkBoxShowGhostFolders = new System.Windows.Forms.CheckBox();
            this.checkBoxShowGhostFiles = new System.Windows.Forms.CheckBox();
            this.checkBoxVersionCheck = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplaySnapshots = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayCloaks = new System.Windows.Forms.CheckBox();
            this.chkBoxIDEDisconnect = new System.Windows.Forms.CheckBox();
            this.chkIDEDisplayGetLatest = new System.Windows.Forms.CheckBox();
            this.checkBoxSccProvider = new System.Windows.Forms.CheckBox();
            this.checkBoxExclusiveLocks = new System.Windows.Forms.CheckBox();
            this.numericUpDownRefreshInterval = new System.Windows.Forms.NumericUpDown();
            this.checkBoxShowTips = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxAutoRefresh = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxDoubleClick = new System.Windows.Forms.ComboBox();
            this.checkBoxActRecursively = new System.Windows.Forms.CheckBox();
            this.panelCheckIn = new System.Windows.Forms.Panel();
            this.groupBoxBranchOptions = new System.Windows.Forms.GroupBox();
            this.radioButtonUseSourceModTime = new System.Windows.Forms.RadioButton();
            this.radioButtonUseCurrentTime = new System.Windows.Forms.RadioButton();
            this.labelModTime = new System.Windows.Forms.Label();
            this.groupBoxCheckInOptions = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxUnchangedFiles = new System.Windows.Forms.ComboBox();
            this.checkBoxRequireCheckOut = new System.Windows.Forms.CheckBox();
            this.checkBoxUseChangeSets = new System.Windows.Forms.CheckBox();
            this.checkBoxRemoveLocal = new System.Windows.Forms.CheckBox();
            this.checkBoxKeepCheckedOut = new System.Windows.Forms.CheckBox();
            this.panelShelve = new System.Windows.Forms.Panel();
            this.checkBoxUnshelveAutoDelete = new System.Windows.Forms.CheckBox();
            this.checkBoxShelveUndoChanges = new System.Windows.Forms.CheckBox();
            this.panelLocalFiles = new System.Windows.Forms.Panel();
            this.checkBoxPerformDeletes = new System.Windows.Forms.CheckBox();
            this.comboBoxMaxCRCSizeUnits = new System.Windows.Forms.ComboBox();
            this.numericUpDownMaxCRCSize = new System.Windows.Forms.NumericUpDown();
            this.checkBoxMaxCRCSize = new System.Windows.Forms.CheckBox();
            this.checkBoxUseCRCs = new System.Windows.Forms.CheckBox();
            this.comboBoxOverrideNativeEOL = new System.Windows.Forms.ComboBox();
            this.labelOverrideNative = new System.Windows.Forms.Label();
            this.comboBoxUndoCheckOut = new System.Windows.Forms.ComboBox();
            this.labelUndoCheckOut = new System.Windows.Forms.Label();
            this.checkBoxSaveBackups = new System.Windows.Forms.CheckBox();
            this.checkBoxPromptForOverwrite = new System.Windows.Forms.CheckBox();
            this.comboBoxMerge = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxFileTime = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxMakeWritable = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxDeleteLocally = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panelCacheLocation = new System.Windows.Forms.Panel();
            this.label28 = new System.Windows.Forms.Label();
            this.groupCacheLocation = new System.Windows.Forms.GroupBox();
            this.buttonResetRepositoryCache = new System.Windows.Forms.Button();
            this.buttonOpenCacheFolder = new System.Windows.Forms.Button();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.numericUpDownBaselines = new System.Windows.Forms.NumericUpDown();
            this.lblPerFile = new System.Windows.Forms.Label();
            this.checkBoxLimitBaselines = new System.Windows.Forms.CheckBox();
            this.radioButtonInCacheFolder = new System.Windows.Forms.RadioButton();
            this.radioButtonInWF = new System.Windows.Forms.RadioButton();
            this.label27 = new System.Windows.Forms.Label();
            this.radioButtonLocalSettings = new System.Windows.Forms.RadioButton();
            this.buttonBrowseCacheLoc = new System.Windows.Forms.Button();
            this.textBoxCacheLocation = new System.Windows.Forms.TextBox();
            this.radioButtonCustomCacheLoc = new System.Windows.Forms.RadioButton();
            this.panelBackupLocation = new System.Windows.Forms.Panel();
            this.label29 = new System.Windows.Forms.Label();
            this.groupBoxBackupLocation = new System.Windows.Forms.GroupBox();
            this.numericUpDownBackups = new System.Windows.Forms.NumericUpDown();
            this.label30 = new System.Windows.Forms.Label();
            this.checkBoxLimitBackups = new System.Windows.Forms.CheckBox();
            this.buttonBrowseBackupLoc = new System.Windows.Forms.Button();
            this.textBoxBackupLocation = new System.Windows.Forms.TextBox();
            this.radioButtonCustomBackupLoc = new System.Windows.Forms.RadioButton();
            this.radioButtonBackupInWF = new System.Windows.Forms.RadioButton();
            this.checkBoxSaveBackupFromLocPanel = new System.Windows.Forms.CheckBox();
            this.panelDiffMerge = new System.Windows.Forms.Panel();
            this.comboBoxWorkingDiff = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.textBox_GuiMerge_Args = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.buttonBrowseGuiMergeExe = new System.Windows.Forms.Button();
            this.textBox_GuiMerge_Exe = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxDiffArguments = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.buttonDiffBrowse = new System.Windows.Forms.Button();
            this.textBoxDiffCustom = new System.Windows.Forms.TextBox();
            this.checkBoxFolderDiff = new System.Windows.Forms.CheckBox();
            this.panelHistoryLabels = new System.Windows.Forms.Panel();
            this.comboBoxLabelDiff = new System.Windows.Forms.ComboBox();
            this.label21 = new System.Windows.Forms.Label();
            this.checkBoxQueryRecursively = new System.Windows.Forms.CheckBox();
            this.numericUpDownQueryFetchRows = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownQueryMaxRows = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxHistoryDiff = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.panelNotificationOptions = new System.Windows.Forms.Panel();
            this.chkNotifySuppressSelfGeneratedItems = new System.Windows.Forms.CheckBox();
            this.chkNotifyEnableEmail = new System.Windows.Forms.CheckBox();
            this.gbNotifyEmailOptions = new System.Windows.Forms.GroupBox();
            this.lblNotifyEmailAddress = new System.Windows.Forms.Label();
            this.txtNotifyEmailAddress = new System.Windows.Forms.TextBox();
            this.chkNotifyEmailHtml = new System.Windows.Forms.CheckBox();
            this.chkNotifyEmailDigest = new System.Windows.Forms.CheckBox();
            this.chkNotifyEnableApp = new System.Windows.Forms.CheckBox();
            this.gbNotifyAppOptions = new System.Windows.Forms.GroupBox();
            this.lblNotifyAppRefresh = new System.Windows.Forms.Label();
            this.numNotifyAppRefresh = new System.Windows.Forms.NumericUpDown();
            this.lblNotifyAppRefreshMin = new System.Windows.Forms.Label();
            this.lblNotifyAppDetailsThreshold = new System.Windows.Forms.Label();
            this.numNotifyAppDetailsThreshold = new System.Windows.Forms.NumericUpDown();
            this.lblNotifyAppLimit = new System.Windows.Forms.Label();
            this.numNotifyAppLimit = new System.Windows.Forms.NumericUpDown();
            this.panelNotificationSourceControlEvents = new System.Windows.Forms.Panel();
            this.tabNotifySCCEvents = new System.Windows.Forms.TabControl();
            this.tpNotifySCCPaths = new System.Windows.Forms.TabPage();
            this.lvNotifySCCPaths = new VaultClientUILib.SmartListView();
            this.colNotifySCCPaths = new System.Windows.Forms.ColumnHeader();
            this.btnNotifySCCDeletePaths = new System.Windows.Forms.Button();
            this.btnNotifySCCAddPath = new System.Windows.Forms.Button();
            this.tpNotifySCCEvents = new System.Windows.Forms.TabPage();
            this.lblNotifySCCWarning = new System.Windows.Forms.Label();
            this.lblNotifySCCEvents = new System.Windows.Forms.Label();
            this.btnNotifySCCCheckAll = new System.Windows.Forms.Button();
            this.chkNotifySCCCheckoutUndo = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCSnapshot = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCPropertyChange = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCLoginLogout = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCPinUnpin = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCMove = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCDelete = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCBranch = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCObliterate = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCRename = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCAdd = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCShare = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCUndelete = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCRollback = new System.Windows.Forms.CheckBox();
            this.chkNotifySCCModifyCheckin = new System.Windows.Forms.CheckBox();
            this.panelNotificationsWorkItemEvents = new System.Windows.Forms.Panel();
            this.tabNotifyWITEvents = new System.Windows.Forms.TabControl();
            this.tpNotifyWITProjects = new System.Windows.Forms.TabPage();
            this.tlvNotifyWITProjects = new VaultClientUILib.SGXtraTreeList();
            this.tlcNotifyWITProjectName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcNotifyWITProjectAssignedToMe = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tpNotifyWITEvents = new System.Windows.Forms.TabPage();
            this.lblNotifyWITWarning = new System.Windows.Forms.Label();
            this.chkNotifyWITAddItem = new System.Windows.Forms.CheckBox();
            this.lblNotifyWITEvents = new System.Windows.Forms.Label();
            this.chkNotifyWITModifyItem = new System.Windows.Forms.CheckBox();
            this.btnNotifyWITCheckAll = new System.Windows.Forms.Button();
            this.chkNotifyWITModifyComment = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITDeleteAttachment = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITModifyAttachment = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITAddTimeLogEntry = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITDeleteTimeLogEntry = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITModifyTimeLogEntry = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITDeleteComment = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITAddComment = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITDeleteItem = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITAddAttachment = new System.Windows.Forms.CheckBox();
            this.chkNotifyWITLoginLogout = new System.Windows.Forms.CheckBox();
            this.panelIntegration = new System.Windows.Forms.Panel();
            this.label37 = new System.Windows.Forms.Label();
            this.panelIntegrationAxosoftOnTime = new System.Windows.Forms.Panel();
            this.chkOnTimeEnable = new System.Windows.Forms.CheckBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.lblOnTimeVaultURLExample = new System.Windows.Forms.Label();
            this.txtOnTimeVaultURL = new System.Windows.Forms.TextBox();
            this.rbOnTimeVaultURLVaultConnection = new System.Windows.Forms.RadioButton();
            this.lblOnTimeVaultURLInfo = new System.Windows.Forms.Label();
            this.rbOnTimeVaultURLSpecificURL = new System.Windows.Forms.RadioButton();
            this.label38 = new System.Windows.Forms.Label();
            this.txtOnTimeServerURL = new System.Windows.Forms.TextBox();
            this.label43 = new System.Windows.Forms.Label();
            this.txtOnTimeLoginId = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.txtOnTimePassword = new System.Windows.Forms.TextBox();
            this.label39 = new System.Windows.Forms.Label();
            this.txtOnTimeSecurityToken = new System.Windows.Forms.TextBox();
            this.btnOnTimeTestConnection = new System.Windows.Forms.Button();
            this.btnOnTimeAdvancedSettings = new System.Windows.Forms.Button();
            this.panelIntegrationDorlaRenWorkItems = new System.Windows.Forms.Panel();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.chkVaultProEnable = new System.Windows.Forms.CheckBox();
            this.lblVaultProMarkItemCompleted = new System.Windows.Forms.Label();
            this.cboVaultProMarkItemCompleted = new System.Windows.Forms.ComboBox();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.label33 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.panelExternalPrograms = new System.Windows.Forms.Panel();
            this.groupBoxViewer = new System.Windows.Forms.GroupBox();
            this.buttonViewBrowser = new System.Windows.Forms.Button();
            this.textBoxViewer = new System.Windows.Forms.TextBox();
            this.radioButtonViewerUseCustom = new System.Windows.Forms.RadioButton();
            this.radioButtonViewerDefault = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonEditorBrowse = new System.Windows.Forms.Button();
            this.textBoxEditorCustom = new System.Windows.Forms.TextBox();
            this.radioButtonEditorUseCustom = new System.Windows.Forms.RadioButton();
            this.radioButtonEditorUseDefault = new System.Windows.Forms.RadioButton();
            this.panelCustomExternalPrograms = new System.Windows.Forms.Panel();
            this.tvCustomExternalPrograms = new System.Windows.Forms.TreeView();
            this.btnCustomExternalProgramAdd = new System.Windows.Forms.Button();
            this.btnCustomExternalProgramEdit = new System.Windows.Forms.Button();
            this.btnCustomExternalProgramDelete = new System.Windows.Forms.Button();
            this.panelCommandDialogs = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBoxShowLabelDiffFile = new System.Windows.Forms.CheckBox();
            this.checkBoxShowDiffFile = new System.Windows.Forms.CheckBox();
            this.checkBoxShowEdit = new System.Windows.Forms.CheckBox();
            this.checkBoxShowCheckOutFile = new System.Windows.Forms.CheckBox();
            this.checkBoxShowGetLatestFile = new System.Windows.Forms.CheckBox();
            this.checkBoxShowUndoFile = new System.Windows.Forms.CheckBox();
            this.checkBoxShowView = new System.Windows.Forms.CheckBox();
            this.checkBoxShowHistoryFilterFile = new System.Windows.Forms.CheckBox();
            this.checkBoxShowHistoryDiffFile = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.checkBoxShowLabelDiffFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowHistoryDiffFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowHistoryFilterFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowDiffFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowUndoFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowCheckOutFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowGetLatestFolder = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.panelColumns = new System.Windows.Forms.Panel();
            this.checkBox_columnFileType = new System.Windows.Forms.CheckBox();
            this.checkBox_columnModifiedDate = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBox_columnCheckouts = new System.Windows.Forms.CheckBox();
            this.checkBox_columnStatus = new System.Windows.Forms.CheckBox();
            this.checkBox_columnCheckoutLocation = new System.Windows.Forms.CheckBox();
            this.checkBox_columnLocalSize = new System.Windows.Forms.CheckBox();
            this.checkBox_columnRemoteSize = new System.Windows.Forms.CheckBox();
            this.checkBox_columnRemoteDate = new System.Windows.Forms.CheckBox();
            this.checkBox_columnLocalVersion = new System.Windows.Forms.CheckBox();
            this.checkBox_columnRemoteVersion = new System.Windows.Forms.CheckBox();
            this.checkBox_columnLocalDate = new System.Windows.Forms.CheckBox();
            this.panelWarnings = new System.Windows.Forms.Panel();
            this.label26 = new System.Windows.Forms.Label();
            this.checkBoxWarnFileAdd = new System.Windows.Forms.CheckBox();
            this.checkBoxResolveMerge = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnEditBinaryFile = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnMergeOnGet = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnCheckOutFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnCheckInWrongSharePath = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnCommitFails = new System.Windows.Forms.CheckBox();
            this.panelConcurrentStyle = new System.Windows.Forms.Panel();
            this.label16 = new System.Windows.Forms.Label();
            this.comboBoxConcurrentMakeWritable = new System.Windows.Forms.ComboBox();
            this.checkBoxConcurrentExclusiveLocks = new System.Windows.Forms.CheckBox();
            this.checkBoxConcurrentRequireCheckOut = new System.Windows.Forms.CheckBox();
            this.checkBoxConcurrentUseChangeSets = new System.Windows.Forms.CheckBox();
            this.buttonCVS = new System.Windows.Forms.Button();
            this.buttonVSS = new System.Windows.Forms.Button();
            this.label15 = new System.Windows.Forms.Label();
            this.panelNetworkSettings = new System.Windows.Forms.Panel();
            this.checkBoxExpectContinue = new System.Windows.Forms.CheckBox();
            this.checkBoxRequestDBRepositoryDelta = new System.Windows.Forms.CheckBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.resetProxyUser = new System.Windows.Forms.Button();
            this.label25 = new System.Windows.Forms.Label();
            this.rbUseSystemProxy = new System.Windows.Forms.RadioButton();
            this.label24 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.proxyPort = new System.Windows.Forms.TextBox();
            this.proxyServer = new System.Windows.Forms.TextBox();
            this.rbUseNoProxy = new System.Windows.Forms.RadioButton();
            this.rbUseManualProxy = new System.Windows.Forms.RadioButton();
            this.checkBox_UseHTTP11 = new System.Windows.Forms.CheckBox();
            this.panelLocale = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBoxLocale = new System.Windows.Forms.ComboBox();
            this.radioButtonLocaleUseCustom = new System.Windows.Forms.RadioButton();
            this.radioButtonLocaleUseDefault = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.panelGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRefreshInterval)).BeginInit();
            this.panelCheckIn.SuspendLayout();
            this.groupBoxBranchOptions.SuspendLayout();
            this.groupBoxCheckInOptions.SuspendLayout();
            this.panelShelve.SuspendLayout();
            this.panelLocalFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxCRCSize)).BeginInit();
            this.panelCacheLocation.SuspendLayout();
            this.groupCacheLocation.SuspendLayout();
            this.groupBox8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBaselines)).BeginInit();
            this.panelBackupLocation.SuspendLayout();
            this.groupBoxBackupLocation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackups)).BeginInit();
            this.panelDiffMerge.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelHistoryLabels.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQueryFetchRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQueryMaxRows)).BeginInit();
            this.panelNotificationOptions.SuspendLayout();
            this.gbNotifyEmailOptions.SuspendLayout();
            this.gbNotifyAppOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNotifyAppRefresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNotifyAppDetailsThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNotifyAppLimit)).BeginInit();
            this.panelNotificationSourceControlEvents.SuspendLayout();
            this.tabNotifySCCEvents.SuspendLayout();
            this.tpNotifySCCPaths.SuspendLayout();
            this.tpNotifySCCEvents.SuspendLayout();
            this.panelNotificationsWorkItemEvents.SuspendLayout();
            this.tabNotifyWITEvents.SuspendLayout();
            this.tpNotifyWITProjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tlvNotifyWITProjects)).BeginInit();
            this.tpNotifyWITEvents.SuspendLayout();
            this.panelIntegration.SuspendLayout();
            this.panelIntegrationAxosoftOnTime.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.panelIntegrationDorlaRenWorkItems.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.panelExternalPrograms.SuspendLayout();
            this.groupBoxViewer.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panelCustomExternalPrograms.SuspendLayout();
            this.panelCommandDialogs.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.panelColumns.SuspendLayout();
            this.panelWarnings.SuspendLayout();
            this.panelConcurrentStyle.SuspendLayout();
            this.panelNetworkSettings.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.panelLocale.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewOptions
            // 
            this.treeViewOptions.HideSelection = false;
            resources.ApplyResources(this.treeViewOptions, "treeViewOptions");
            this.treeViewOptions.ImageList = this.imageList;
            this.treeViewOptions.Name = "treeViewOptions";
            this.treeViewOptions.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes1"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes2"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes3"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes4"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes5"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes6"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes7"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes8"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes9"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes10"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes11"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes12"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes13"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewOptions.Nodes14")))});
            this.treeViewOptions.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOptions_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panelGeneral);
            this.groupBox1.Controls.Add(this.panelCheckIn);
            this.groupBox1.Controls.Add(this.panelShelve);
            this.groupBox1.Controls.Add(this.panelLocalFiles);
            this.groupBox1.Controls.Add(this.panelCacheLocation);
            this.groupBox1.Controls.Add(this.panelBackupLocation);
            this.groupBox1.Controls.Add(this.panelDiffMerge);
            this.groupBox1.Controls.Add(this.panelHistoryLabels);
            this.groupBox1.Controls.Add(this.panelNotificationOptions);
            this.groupBox1.Controls.Add(this.panelNotificationSourceControlEvents);
            this.groupBox1.Controls.Add(this.panelNotificationsWorkItemEvents);
            this.groupBox1.Controls.Add(this.panelIntegration);
            this.groupBox1.Controls.Add(this.panelIntegrationAxosoftOnTime);
            this.groupBox1.Controls.Add(this.panelIntegrationDorlaRenWorkItems);
            this.groupBox1.Controls.Add(this.panelExternalPrograms);
            this.groupBox1.Controls.Add(this.panelCustomExternalPrograms);
            this.groupBox1.Controls.Add(this.panelCommandDialogs);
            this.groupBox1.Controls.Add(this.panelColumns);
            this.groupBox1.Controls.Add(this.panelWarnings);
            this.groupBox1.Controls.Add(this.panelConcurrentStyle);
            this.groupBox1.Controls.Add(this.panelNetworkSettings);
            this.groupBox1.Controls.Add(this.panelLocale);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panelGeneral
            // 
            this.panelGeneral.Controls.Add(this.checkBoxActRecursively);
            this.panelGeneral.Controls.Add(this.checkBoxExclusiveLocks);
            this.panelGeneral.Controls.Add(this.label1);
            this.panelGeneral.Controls.Add(this.comboBoxDoubleClick);
            this.panelGeneral.Controls.Add(this.checkBoxAutoRefresh);
            this.panelGeneral.Controls.Add(this.numericUpDownRefreshInterval);
            this.panelGeneral.Controls.Add(this.label2);
            this.panelGeneral.Controls.Add(this.checkBoxDisplaySnapshots);
            this.panelGeneral.Controls.Add(this.checkBoxDisplayCloaks);
            this.panelGeneral.Controls.Add(this.checkBoxShowGhostFiles);
            this.panelGeneral.Controls.Add(this.checkBoxShowGhostFolders);
            this.panelGeneral.Controls.Add(this.checkBoxVersionCheck);
            this.panelGeneral.Controls.Add(this.chkCheckBoxSelection);
            this.panelGeneral.Controls.Add(this.chkMinimizeToTray);
            this.panelGeneral.Controls.Add(this.checkBoxShowTips);
            this.panelGeneral.Controls.Add(this.checkBoxSccProvider);
            this.panelGeneral.Controls.Add(this.chkIDEDisplayGetLatest);
            this.panelGeneral.Controls.Add(this.chkBoxIDEDisconnect);
            resources.ApplyResources(this.panelGeneral, "panelGeneral");
            this.panelGeneral.Name = "panelGeneral";
            // 
            // chkCheckBoxSelection
            // 
            this.chkCheckBoxSelection.Checked = true;
            this.chkCheckBoxSelection.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkCheckBoxSelection, "chkCheckBoxSelection");
            this.chkCheckBoxSelection.Name = "chkCheckBoxSelection";
            // 
            // chkMinimizeToTray
            // 
            resources.ApplyResources(this.chkMinimizeToTray, "chkMinimizeToTray");
            this.chkMinimizeToTray.Name = "chkMinimizeToTray";
            // 
            // checkBoxShowGhostFolders
            // 
            resources.ApplyResources(this.checkBoxShowGhostFolders, "checkBoxShowGhostFolders");
            this.checkBoxShowGhostFolders.Name = "checkBoxShowGhostFolders";
            // 
            // checkBoxShowGhostFiles
            // 
            resources.ApplyResources(this.checkBoxShowGhostFiles, "checkBoxShowGhostFiles");
            this.checkBoxShowGhostFiles.Name = "checkBoxShowGhostFiles";
            // 
            // checkBoxVersionCheck
            // 
            this.checkBoxVersionCheck.Checked = true;
            this.checkBoxVersionCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxVersionCheck, "checkBoxVersionCheck");
            this.checkBoxVersionCheck.Name = "checkBoxVersionCheck";
            // 
            // checkBoxDisplaySnapshots
            // 
            this.checkBoxDisplaySnapshots.Checked = true;
            this.checkBoxDisplaySnapshots.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxDisplaySnapshots, "checkBoxDisplaySnapshots");
            this.checkBoxDisplaySnapshots.Name = "checkBoxDisplaySnapshots";
            // 
            // checkBoxDisplayCloaks
            // 
            this.checkBoxDisplayCloaks.Checked = true;
            this.checkBoxDisplayCloaks.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxDisplayCloaks, "checkBoxDisplayCloaks");
            this.checkBoxDisplayCloaks.Name = "checkBoxDisplayCloaks";
            // 
            // chkBoxIDEDisconnect
            // 
            resources.ApplyResources(this.chkBoxIDEDisconnect, "chkBoxIDEDisconnect");
            this.chkBoxIDEDisconnect.Name = "chkBoxIDEDisconnect";
            // 
            // chkIDEDisplayGetLatest
            // 
            resources.ApplyResources(this.chkIDEDisplayGetLatest, "chkIDEDisplayGetLatest");
            this.chkIDEDisplayGetLatest.Name = "chkIDEDisplayGetLatest";
            // 
            // checkBoxSccProvider
            // 
            resources.ApplyResources(this.checkBoxSccProvider, "checkBoxSccProvider");
            this.checkBoxSccProvider.Name = "checkBoxSccProvider";
            // 
            // checkBoxExclusiveLocks
            // 
            this.checkBoxExclusiveLocks.Checked = true;
            this.checkBoxExclusiveLocks.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxExclusiveLocks, "checkBoxExclusiveLocks");
            this.checkBoxExclusiveLocks.Name = "checkBoxExclusiveLocks";
            this.checkBoxExclusiveLocks.CheckedChanged += new System.EventHandler(this.checkBoxExclusiveLocks_CheckedChanged);
            // 
            // numericUpDownRefreshInterval
            // 
            resources.ApplyResources(this.numericUpDownRefreshInterval, "numericUpDownRefreshInterval");
            this.numericUpDownRefreshInterval.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.numericUpDownRefreshInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownRefreshInterval.Name = "numericUpDownRefreshInterval";
            this.numericUpDownRefreshInterval.Value = new decimal(new int[] {
            NODE_COMMAND_DIALOGS,
            0,
            0,
            0});
            this.numericUpDownRefreshInterval.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownRefreshInterval_Validating);
            // 
            // checkBoxShowTips
            // 
            this.checkBoxShowTips.Checked = true;
            this.checkBoxShowTips.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowTips, "checkBoxShowTips");
            this.checkBoxShowTips.Name = "checkBoxShowTips";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkBoxAutoRefresh
            // 
            this.checkBoxAutoRefresh.Checked = true;
            this.checkBoxAutoRefresh.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxAutoRefresh, "checkBoxAutoRefresh");
            this.checkBoxAutoRefresh.Name = "checkBoxAutoRefresh";
            this.checkBoxAutoRefresh.CheckedChanged += new System.EventHandler(this.checkBoxAutoRefresh_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxDoubleClick
            // 
            this.comboBoxDoubleClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxDoubleClick, "comboBoxDoubleClick");
            this.comboBoxDoubleClick.Items.AddRange(new object[] {
            resources.GetString("comboBoxDoubleClick.Items"),
            resources.GetString("comboBoxDoubleClick.Items1"),
            resources.GetString("comboBoxDoubleClick.Items2")});
            this.comboBoxDoubleClick.Name = "comboBoxDoubleClick";
            // 
            // checkBoxActRecursively
            // 
            this.checkBoxActRecursively.Checked = true;
            this.checkBoxActRecursively.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxActRecursively, "checkBoxActRecursively");
            this.checkBoxActRecursively.Name = "checkBoxActRecursively";
            // 
            // panelCheckIn
            // 
            this.panelCheckIn.Controls.Add(this.groupBoxCheckInOptions);
            this.panelCheckIn.Controls.Add(this.groupBoxBranchOptions);
            resources.ApplyResources(this.panelCheckIn, "panelCheckIn");
            this.panelCheckIn.Name = "panelCheckIn";
            // 
            // groupBoxBranchOptions
            // 
            this.groupBoxBranchOptions.Controls.Add(this.labelModTime);
            this.groupBoxBranchOptions.Controls.Add(this.radioButtonUseCurrentTime);
            this.groupBoxBranchOptions.Controls.Add(this.radioButtonUseSourceModTime);
            resources.ApplyResources(this.groupBoxBranchOptions, "groupBoxBranchOptions");
            this.groupBoxBranchOptions.Name = "groupBoxBranchOptions";
            this.groupBoxBranchOptions.TabStop = false;
            // 
            // radioButtonUseSourceModTime
            // 
            resources.ApplyResources(this.radioButtonUseSourceModTime, "radioButtonUseSourceModTime");
            this.radioButtonUseSourceModTime.Name = "radioButtonUseSourceModTime";
            // 
            // radioButtonUseCurrentTime
            // 
            resources.ApplyResources(this.radioButtonUseCurrentTime, "radioButtonUseCurrentTime");
            this.radioButtonUseCurrentTime.Name = "radioButtonUseCurrentTime";
            // 
            // labelModTime
            // 
            resources.ApplyResources(this.labelModTime, "labelModTime");
            this.labelModTime.Name = "labelModTime";
            // 
            // groupBoxCheckInOptions
            // 
            this.groupBoxCheckInOptions.Controls.Add(this.label4);
            this.groupBoxCheckInOptions.Controls.Add(this.comboBoxUnchangedFiles);
            this.groupBoxCheckInOptions.Controls.Add(this.checkBoxRequireCheckOut);
            this.groupBoxCheckInOptions.Controls.Add(this.checkBoxUseChangeSets);
            this.groupBoxCheckInOptions.Controls.Add(this.checkBoxRemoveLocal);
            this.groupBoxCheckInOptions.Controls.Add(this.checkBoxKeepCheckedOut);
            resources.ApplyResources(this.groupBoxCheckInOptions, "groupBoxCheckInOptions");
            this.groupBoxCheckInOptions.Name = "groupBoxCheckInOptions";
            this.groupBoxCheckInOptions.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxUnchangedFiles
            // 
            this.comboBoxUnchangedFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxUnchangedFiles, "comboBoxUnchangedFiles");
            this.comboBoxUnchangedFiles.Items.AddRange(new object[] {
            resources.GetString("comboBoxUnchangedFiles.Items"),
            resources.GetString("comboBoxUnchangedFiles.Items1")});
            this.comboBoxUnchangedFiles.Name = "comboBoxUnchangedFiles";
            // 
            // checkBoxRequireCheckOut
            // 
            this.checkBoxRequireCheckOut.Checked = true;
            this.checkBoxRequireCheckOut.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxRequireCheckOut, "checkBoxRequireCheckOut");
            this.checkBoxRequireCheckOut.Name = "checkBoxRequireCheckOut";
            this.checkBoxRequireCheckOut.CheckedChanged += new System.EventHandler(this.checkBoxRequireCheckOut_CheckedChanged);
            // 
            // checkBoxUseChangeSets
            // 
            this.checkBoxUseChangeSets.Checked = true;
            this.checkBoxUseChangeSets.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxUseChangeSets, "checkBoxUseChangeSets");
            this.checkBoxUseChangeSets.Name = "checkBoxUseChangeSets";
            this.checkBoxUseChangeSets.CheckedChanged += new System.EventHandler(this.checkBoxUseChangeSets_CheckedChanged);
            // 
            // checkBoxRemoveLocal
            // 
            resources.ApplyResources(this.checkBoxRemoveLocal, "checkBoxRemoveLocal");
            this.checkBoxRemoveLocal.Name = "checkBoxRemoveLocal";
            // 
            // checkBoxKeepCheckedOut
            // 
            resources.ApplyResources(this.checkBoxKeepCheckedOut, "checkBoxKeepCheckedOut");
            this.checkBoxKeepCheckedOut.Name = "checkBoxKeepCheckedOut";
            // 
            // panelShelve
            // 
            this.panelShelve.Controls.Add(this.checkBoxUnshelveAutoDelete);
            this.panelShelve.Controls.Add(this.checkBoxShelveUndoChanges);
            resources.ApplyResources(this.panelShelve, "panelShelve");
            this.panelShelve.Name = "panelShelve";
            // 
            // checkBoxUnshelveAutoDelete
            // 
            resources.ApplyResources(this.checkBoxUnshelveAutoDelete, "checkBoxUnshelveAutoDelete");
            this.checkBoxUnshelveAutoDelete.Name = "checkBoxUnshelveAutoDelete";
            // 
            // checkBoxShelveUndoChanges
            // 
            resources.ApplyResources(this.checkBoxShelveUndoChanges, "checkBoxShelveUndoChanges");
            this.checkBoxShelveUndoChanges.Name = "checkBoxShelveUndoChanges";
            // 
            // panelLocalFiles
            // 
            this.panelLocalFiles.Controls.Add(this.label5);
            this.panelLocalFiles.Controls.Add(this.comboBoxDeleteLocally);
            this.panelLocalFiles.Controls.Add(this.label6);
            this.panelLocalFiles.Controls.Add(this.comboBoxMakeWritable);
            this.panelLocalFiles.Controls.Add(this.label7);
            this.panelLocalFiles.Controls.Add(this.comboBoxFileTime);
            this.panelLocalFiles.Controls.Add(this.label8);
            this.panelLocalFiles.Controls.Add(this.comboBoxMerge);
            this.panelLocalFiles.Controls.Add(this.checkBoxPromptForOverwrite);
            this.panelLocalFiles.Controls.Add(this.checkBoxSaveBackups);
            this.panelLocalFiles.Controls.Add(this.labelUndoCheckOut);
            this.panelLocalFiles.Controls.Add(this.comboBoxUndoCheckOut);
            this.panelLocalFiles.Controls.Add(this.labelOverrideNative);
            this.panelLocalFiles.Controls.Add(this.comboBoxOverrideNativeEOL);
            this.panelLocalFiles.Controls.Add(this.checkBoxUseCRCs);
            this.panelLocalFiles.Controls.Add(this.checkBoxMaxCRCSize);
            this.panelLocalFiles.Controls.Add(this.numericUpDownMaxCRCSize);
            this.panelLocalFiles.Controls.Add(this.comboBoxMaxCRCSizeUnits);
            this.panelLocalFiles.Controls.Add(this.checkBoxPerformDeletes);
            resources.ApplyResources(this.panelLocalFiles, "panelLocalFiles");
            this.panelLocalFiles.Name = "panelLocalFiles";
            // 
            // checkBoxPerformDeletes
            // 
            resources.ApplyResources(this.checkBoxPerformDeletes, "checkBoxPerformDeletes");
            this.checkBoxPerformDeletes.Name = "checkBoxPerformDeletes";
            // 
            // comboBoxMaxCRCSizeUnits
            // 
            this.comboBoxMaxCRCSizeUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxMaxCRCSizeUnits, "comboBoxMaxCRCSizeUnits");
            this.comboBoxMaxCRCSizeUnits.Items.AddRange(new object[] {
            resources.GetString("comboBoxMaxCRCSizeUnits.Items"),
            resources.GetString("comboBoxMaxCRCSizeUnits.Items1"),
            resources.GetString("comboBoxMaxCRCSizeUnits.Items2")});
            this.comboBoxMaxCRCSizeUnits.Name = "comboBoxMaxCRCSizeUnits";
            // 
            // numericUpDownMaxCRCSize
            // 
            resources.ApplyResources(this.numericUpDownMaxCRCSize, "numericUpDownMaxCRCSize");
            this.numericUpDownMaxCRCSize.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.numericUpDownMaxCRCSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMaxCRCSize.Name = "numericUpDownMaxCRCSize";
            this.numericUpDownMaxCRCSize.Value = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            // 
            // checkBoxMaxCRCSize
            // 
            resources.ApplyResources(this.checkBoxMaxCRCSize, "checkBoxMaxCRCSize");
            this.checkBoxMaxCRCSize.Name = "checkBoxMaxCRCSize";
            this.checkBoxMaxCRCSize.CheckedChanged += new System.EventHandler(this.checkBoxMaxCRCSize_CheckedChanged);
            // 
            // checkBoxUseCRCs
            // 
            resources.ApplyResources(this.checkBoxUseCRCs, "checkBoxUseCRCs");
            this.checkBoxUseCRCs.Name = "checkBoxUseCRCs";
            this.checkBoxUseCRCs.CheckedChanged += new System.EventHandler(this.checkBoxUseCRCs_CheckedChanged);
            // 
            // comboBoxOverrideNativeEOL
            // 
            this.comboBoxOverrideNativeEOL.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxOverrideNativeEOL, "comboBoxOverrideNativeEOL");
            this.comboBoxOverrideNativeEOL.Items.AddRange(new object[] {
            resources.GetString("comboBoxOverrideNativeEOL.Items"),
            resources.GetString("comboBoxOverrideNativeEOL.Items1"),
            resources.GetString("comboBoxOverrideNativeEOL.Items2"),
            resources.GetString("comboBoxOverrideNativeEOL.Items3")});
            this.comboBoxOverrideNativeEOL.Name = "comboBoxOverrideNativeEOL";
            // 
            // labelOverrideNative
            // 
            resources.ApplyResources(this.labelOverrideNative, "labelOverrideNative");
            this.labelOverrideNative.Name = "labelOverrideNative";
            // 
            // comboBoxUndoCheckOut
            // 
            this.comboBoxUndoCheckOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxUndoCheckOut, "comboBoxUndoCheckOut");
            this.comboBoxUndoCheckOut.Items.AddRange(new object[] {
            new ComboBoxItem(DialogStrings.GetString("comboBoxLocalCopy_Replace"), VaultClientOperationsLib.LocalCopyType.Replace),
            new ComboBoxItem(DialogStrings.GetString("comboBoxLocalCopy_ReplaceAndTouch"), VaultClientOperationsLib.LocalCopyType.ReplaceAndTouch),
            new ComboBoxItem(DialogStrings.GetString("comboBoxLocalCopy_Leave"), VaultClientOperationsLib.LocalCopyType.Leave),
            new ComboBoxItem(DialogStrings.GetString("comboBoxLocalCopy_Delete"), VaultClientOperationsLib.LocalCopyType.Delete)});
            this.comboBoxUndoCheckOut.Name = "comboBoxUndoCheckOut";
            // 
            // labelUndoCheckOut
            // 
            resources.ApplyResources(this.labelUndoCheckOut, "labelUndoCheckOut");
            this.labelUndoCheckOut.Name = "labelUndoCheckOut";
            // 
            // checkBoxSaveBackups
            // 
            this.checkBoxSaveBackups.Checked = true;
            this.checkBoxSaveBackups.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxSaveBackups, "checkBoxSaveBackups");
            this.checkBoxSaveBackups.Name = "checkBoxSaveBackups";
            this.checkBoxSaveBackups.CheckedChanged += new System.EventHandler(this.checkBoxSaveBackups_CheckedChanged);
            // 
            // checkBoxPromptForOverwrite
            // 
            resources.ApplyResources(this.checkBoxPromptForOverwrite, "checkBoxPromptForOverwrite");
            this.checkBoxPromptForOverwrite.Name = "checkBoxPromptForOverwrite";
            // 
            // comboBoxMerge
            // 
            this.comboBoxMerge.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxMerge, "comboBoxMerge");
            this.comboBoxMerge.Items.AddRange(new object[] {
            resources.GetString("comboBoxMerge.Items"),
            resources.GetString("comboBoxMerge.Items1"),
            resources.GetString("comboBoxMerge.Items2")});
            this.comboBoxMerge.Name = "comboBoxMerge";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // comboBoxFileTime
            // 
            this.comboBoxFileTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxFileTime, "comboBoxFileTime");
            this.comboBoxFileTime.Items.AddRange(new object[] {
            resources.GetString("comboBoxFileTime.Items"),
            resources.GetString("comboBoxFileTime.Items1"),
            resources.GetString("comboBoxFileTime.Items2")});
            this.comboBoxFileTime.Name = "comboBoxFileTime";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboBoxMakeWritable
            // 
            this.comboBoxMakeWritable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxMakeWritable, "comboBoxMakeWritable");
            this.comboBoxMakeWritable.Items.AddRange(new object[] {
            resources.GetString("comboBoxMakeWritable.Items"),
            resources.GetString("comboBoxMakeWritable.Items1"),
            resources.GetString("comboBoxMakeWritable.Items2")});
            this.comboBoxMakeWritable.Name = "comboBoxMakeWritable";
            this.comboBoxMakeWritable.SelectedIndexChanged += new System.EventHandler(this.comboBoxMakeWritable_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxDeleteLocally
            // 
            this.comboBoxDeleteLocally.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxDeleteLocally, "comboBoxDeleteLocally");
            this.comboBoxDeleteLocally.Items.AddRange(new object[] {
            resources.GetString("comboBoxDeleteLocally.Items"),
            resources.GetString("comboBoxDeleteLocally.Items1"),
            resources.GetString("comboBoxDeleteLocally.Items2")});
            this.comboBoxDeleteLocally.Name = "comboBoxDeleteLocally";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panelCacheLocation
            // 
            this.panelCacheLocation.Controls.Add(this.label28);
            this.panelCacheLocation.Controls.Add(this.groupCacheLocation);
            resources.ApplyResources(this.panelCacheLocation, "panelCacheLocation");
            this.panelCacheLocation.Name = "panelCacheLocation";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // groupCacheLocation
            // 
            this.groupCacheLocation.Controls.Add(this.radioButtonLocalSettings);
            this.groupCacheLocation.Controls.Add(this.radioButtonCustomCacheLoc);
            this.groupCacheLocation.Controls.Add(this.textBoxCacheLocation);
            this.groupCacheLocation.Controls.Add(this.buttonBrowseCacheLoc);
            this.groupCacheLocation.Controls.Add(this.label27);
            this.groupCacheLocation.Controls.Add(this.groupBox8);
            this.groupCacheLocation.Controls.Add(this.buttonOpenCacheFolder);
            this.groupCacheLocation.Controls.Add(this.buttonResetRepositoryCache);
            resources.ApplyResources(this.groupCacheLocation, "groupCacheLocation");
            this.groupCacheLocation.Name = "groupCacheLocation";
            this.groupCacheLocation.TabStop = false;
            // 
            // buttonResetRepositoryCache
            // 
            resources.ApplyResources(this.buttonResetRepositoryCache, "buttonResetRepositoryCache");
            this.buttonResetRepositoryCache.Name = "buttonResetRepositoryCache";
            this.buttonResetRepositoryCache.Click += new System.EventHandler(this.buttonResetRepositoryCache_Click);
            // 
            // buttonOpenCacheFolder
            // 
            resources.ApplyResources(this.buttonOpenCacheFolder, "buttonOpenCacheFolder");
            this.buttonOpenCacheFolder.Name = "buttonOpenCacheFolder";
            this.buttonOpenCacheFolder.Click += new System.EventHandler(this.buttonOpenCacheFolder_Click);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.radioButtonInWF);
            this.groupBox8.Controls.Add(this.radioButtonInCacheFolder);
            this.groupBox8.Controls.Add(this.checkBoxLimitBaselines);
            this.groupBox8.Controls.Add(this.numericUpDownBaselines);
            this.groupBox8.Controls.Add(this.lblPerFile);
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // numericUpDownBaselines
            // 
            resources.ApplyResources(this.numericUpDownBaselines, "numericUpDownBaselines");
            this.numericUpDownBaselines.Name = "numericUpDownBaselines";
            this.numericUpDownBaselines.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownBaselines.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownBaselines_Validating);
            // 
            // lblPerFile
            // 
            resources.ApplyResources(this.lblPerFile, "lblPerFile");
            this.lblPerFile.Name = "lblPerFile";
            // 
            // checkBoxLimitBaselines
            // 
            resources.ApplyResources(this.checkBoxLimitBaselines, "checkBoxLimitBaselines");
            this.checkBoxLimitBaselines.Name = "checkBoxLimitBaselines";
            this.checkBoxLimitBaselines.CheckedChanged += new System.EventHandler(this.checkBoxLimitBaselines_CheckedChanged);
            // 
            // radioButtonInCacheFolder
            // 
            resources.ApplyResources(this.radioButtonInCacheFolder, "radioButtonInCacheFolder");
            this.radioButtonInCacheFolder.Name = "radioButtonInCacheFolder";
            // 
            // radioButtonInWF
            // 
            resources.ApplyResources(this.radioButtonInWF, "radioButtonInWF");
            this.radioButtonInWF.Name = "radioButtonInWF";
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // radioButtonLocalSettings
            // 
            resources.ApplyResources(this.radioButtonLocalSettings, "radioButtonLocalSettings");
            this.radioButtonLocalSettings.Name = "radioButtonLocalSettings";
            this.radioButtonLocalSettings.CheckedChanged += new System.EventHandler(this.radioButtonLocalSettings_CheckedChanged);
            // 
            // buttonBrowseCacheLoc
            // 
            resources.ApplyResources(this.buttonBrowseCacheLoc, "buttonBrowseCacheLoc");
            this.buttonBrowseCacheLoc.Name = "buttonBrowseCacheLoc";
            this.buttonBrowseCacheLoc.Click += new System.EventHandler(this.buttonBrowseCacheLoc_Click);
            // 
            // textBoxCacheLocation
            // 
            resources.ApplyResources(this.textBoxCacheLocation, "textBoxCacheLocation");
            this.textBoxCacheLocation.Name = "textBoxCacheLocation";
            // 
            // radioButtonCustomCacheLoc
            // 
            resources.ApplyResources(this.radioButtonCustomCacheLoc, "radioButtonCustomCacheLoc");
            this.radioButtonCustomCacheLoc.Name = "radioButtonCustomCacheLoc";
            this.radioButtonCustomCacheLoc.CheckedChanged += new System.EventHandler(this.radioButtonCustomCacheLoc_CheckedChanged);
            // 
            // panelBackupLocation
            // 
            this.panelBackupLocation.Controls.Add(this.label29);
            this.panelBackupLocation.Controls.Add(this.groupBoxBackupLocation);
            resources.ApplyResources(this.panelBackupLocation, "panelBackupLocation");
            this.panelBackupLocation.Name = "panelBackupLocation";
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // groupBoxBackupLocation
            // 
            this.groupBoxBackupLocation.Controls.Add(this.checkBoxSaveBackupFromLocPanel);
            this.groupBoxBackupLocation.Controls.Add(this.radioButtonBackupInWF);
            this.groupBoxBackupLocation.Controls.Add(this.radioButtonCustomBackupLoc);
            this.groupBoxBackupLocation.Controls.Add(this.textBoxBackupLocation);
            this.groupBoxBackupLocation.Controls.Add(this.buttonBrowseBackupLoc);
            this.groupBoxBackupLocation.Controls.Add(this.checkBoxLimitBackups);
            this.groupBoxBackupLocation.Controls.Add(this.numericUpDownBackups);
            this.groupBoxBackupLocation.Controls.Add(this.label30);
            resources.ApplyResources(this.groupBoxBackupLocation, "groupBoxBackupLocation");
            this.groupBoxBackupLocation.Name = "groupBoxBackupLocation";
            this.groupBoxBackupLocation.TabStop = false;
            // 
            // numericUpDownBackups
            // 
            resources.ApplyResources(this.numericUpDownBackups, "numericUpDownBackups");
            this.numericUpDownBackups.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownBackups.Name = "numericUpDownBackups";
            this.numericUpDownBackups.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownBackups.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownBackups_Validating);
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // checkBoxLimitBackups
            // 
            resources.ApplyResources(this.checkBoxLimitBackups, "checkBoxLimitBackups");
            this.checkBoxLimitBackups.Name = "checkBoxLimitBackups";
            this.checkBoxLimitBackups.CheckedChanged += new System.EventHandler(this.checkBoxLimitBackups_CheckedChanged);
            // 
            // buttonBrowseBackupLoc
            // 
            resources.ApplyResources(this.buttonBrowseBackupLoc, "buttonBrowseBackupLoc");
            this.buttonBrowseBackupLoc.Name = "buttonBrowseBackupLoc";
            this.buttonBrowseBackupLoc.Click += new System.EventHandler(this.buttonBrowseBackupLoc_Click);
            // 
            // textBoxBackupLocation
            // 
            this.textBoxBackupLocation.AcceptsReturn = true;
            resources.ApplyResources(this.textBoxBackupLocation, "textBoxBackupLocation");
            this.textBoxBackupLocation.Name = "textBoxBackupLocation";
            this.textBoxBackupLocation.Enter += new System.EventHandler(this.textBoxBackupLocation_Enter);
            this.textBoxBackupLocation.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxBackupLocation_KeyPress);
            this.textBoxBackupLocation.Leave += new System.EventHandler(this.textBoxBackupLocation_Leave);
            // 
            // radioButtonCustomBackupLoc
            // 
            resources.ApplyResources(this.radioButtonCustomBackupLoc, "radioButtonCustomBackupLoc");
            this.radioButtonCustomBackupLoc.Name = "radioButtonCustomBackupLoc";
            this.radioButtonCustomBackupLoc.CheckedChanged += new System.EventHandler(this.radioButtonCustomBackupLoc_CheckedChanged);
            // 
            // radioButtonBackupInWF
            // 
            this.radioButtonBackupInWF.Checked = true;
            resources.ApplyResources(this.radioButtonBackupInWF, "radioButtonBackupInWF");
            this.radioButtonBackupInWF.Name = "radioButtonBackupInWF";
            this.radioButtonBackupInWF.TabStop = true;
            // 
            // checkBoxSaveBackupFromLocPanel
            // 
            this.checkBoxSaveBackupFromLocPanel.Checked = true;
            this.checkBoxSaveBackupFromLocPanel.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxSaveBackupFromLocPanel, "checkBoxSaveBackupFromLocPanel");
            this.checkBoxSaveBackupFromLocPanel.Name = "checkBoxSaveBackupFromLocPanel";
            this.checkBoxSaveBackupFromLocPanel.CheckedChanged += new System.EventHandler(this.checkBoxSaveBackupFromLocPanel_CheckedChanged);
            // 
            // panelDiffMerge
            // 
            this.panelDiffMerge.Controls.Add(this.comboBoxWorkingDiff);
            this.panelDiffMerge.Controls.Add(this.label22);
            this.panelDiffMerge.Controls.Add(this.groupBox6);
            this.panelDiffMerge.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.panelDiffMerge, "panelDiffMerge");
            this.panelDiffMerge.Name = "panelDiffMerge";
            // 
            // comboBoxWorkingDiff
            // 
            this.comboBoxWorkingDiff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxWorkingDiff, "comboBoxWorkingDiff");
            this.comboBoxWorkingDiff.Name = "comboBoxWorkingDiff";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.textBox_GuiMerge_Args);
            this.groupBox6.Controls.Add(this.label19);
            this.groupBox6.Controls.Add(this.label20);
            this.groupBox6.Controls.Add(this.buttonBrowseGuiMergeExe);
            this.groupBox6.Controls.Add(this.textBox_GuiMerge_Exe);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // textBox_GuiMerge_Args
            // 
            resources.ApplyResources(this.textBox_GuiMerge_Args, "textBox_GuiMerge_Args");
            this.textBox_GuiMerge_Args.Name = "textBox_GuiMerge_Args";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // buttonBrowseGuiMergeExe
            // 
            resources.ApplyResources(this.buttonBrowseGuiMergeExe, "buttonBrowseGuiMergeExe");
            this.buttonBrowseGuiMergeExe.Name = "buttonBrowseGuiMergeExe";
            this.buttonBrowseGuiMergeExe.Click += new System.EventHandler(this.buttonBrowseGuiMergeExe_Click);
            // 
            // textBox_GuiMerge_Exe
            // 
            resources.ApplyResources(this.textBox_GuiMerge_Exe, "textBox_GuiMerge_Exe");
            this.textBox_GuiMerge_Exe.Name = "textBox_GuiMerge_Exe";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textBoxDiffArguments);
            this.groupBox3.Controls.Add(this.label18);
            this.groupBox3.Controls.Add(this.label17);
            this.groupBox3.Controls.Add(this.buttonDiffBrowse);
            this.groupBox3.Controls.Add(this.textBoxDiffCustom);
            this.groupBox3.Controls.Add(this.checkBoxFolderDiff);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // textBoxDiffArguments
            // 
            resources.ApplyResources(this.textBoxDiffArguments, "textBoxDiffArguments");
            this.textBoxDiffArguments.Name = "textBoxDiffArguments";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // buttonDiffBrowse
            // 
            resources.ApplyResources(this.buttonDiffBrowse, "buttonDiffBrowse");
            this.buttonDiffBrowse.Name = "buttonDiffBrowse";
            this.buttonDiffBrowse.Click += new System.EventHandler(this.buttonDiffBrowse_Click);
            // 
            // textBoxDiffCustom
            // 
            resources.ApplyResources(this.textBoxDiffCustom, "textBoxDiffCustom");
            this.textBoxDiffCustom.Name = "textBoxDiffCustom";
            // 
            // checkBoxFolderDiff
            // 
            this.checkBoxFolderDiff.Checked = true;
            this.checkBoxFolderDiff.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxFolderDiff, "checkBoxFolderDiff");
            this.checkBoxFolderDiff.Name = "checkBoxFolderDiff";
            // 
            // panelHistoryLabels
            // 
            this.panelHistoryLabels.Controls.Add(this.label9);
            this.panelHistoryLabels.Controls.Add(this.comboBoxHistoryDiff);
            this.panelHistoryLabels.Controls.Add(this.label21);
            this.panelHistoryLabels.Controls.Add(this.comboBoxLabelDiff);
            this.panelHistoryLabels.Controls.Add(this.label10);
            this.panelHistoryLabels.Controls.Add(this.checkBoxQueryRecursively);
            this.panelHistoryLabels.Controls.Add(this.label11);
            this.panelHistoryLabels.Controls.Add(this.numericUpDownQueryFetchRows);
            this.panelHistoryLabels.Controls.Add(this.label12);
            this.panelHistoryLabels.Controls.Add(this.numericUpDownQueryMaxRows);
            resources.ApplyResources(this.panelHistoryLabels, "panelHistoryLabels");
            this.panelHistoryLabels.Name = "panelHistoryLabels";
            // 
            // comboBoxLabelDiff
            // 
            this.comboBoxLabelDiff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxLabelDiff, "comboBoxLabelDiff");
            this.comboBoxLabelDiff.Name = "comboBoxLabelDiff";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // checkBoxQueryRecursively
            // 
            this.checkBoxQueryRecursively.Checked = true;
            this.checkBoxQueryRecursively.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxQueryRecursively, "checkBoxQueryRecursively");
            this.checkBoxQueryRecursively.Name = "checkBoxQueryRecursively";
            // 
            // numericUpDownQueryFetchRows
            // 
            resources.ApplyResources(this.numericUpDownQueryFetchRows, "numericUpDownQueryFetchRows");
            this.numericUpDownQueryFetchRows.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownQueryFetchRows.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownQueryFetchRows.Name = "numericUpDownQueryFetchRows";
            this.numericUpDownQueryFetchRows.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numericUpDownQueryFetchRows.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownHistoryFetchRows_Validating);
            // 
            // numericUpDownQueryMaxRows
            // 
            resources.ApplyResources(this.numericUpDownQueryMaxRows, "numericUpDownQueryMaxRows");
            this.numericUpDownQueryMaxRows.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownQueryMaxRows.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownQueryMaxRows.Name = "numericUpDownQueryMaxRows";
            this.numericUpDownQueryMaxRows.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownQueryMaxRows.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownHistoryMaxRows_Validating);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // comboBoxHistoryDiff
            // 
            this.comboBoxHistoryDiff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxHistoryDiff, "comboBoxHistoryDiff");
            this.comboBoxHistoryDiff.Name = "comboBoxHistoryDiff";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // panelNotificationOptions
            // 
            this.panelNotificationOptions.Controls.Add(this.chkNotifySuppressSelfGeneratedItems);
            this.panelNotificationOptions.Controls.Add(this.chkNotifyEnableEmail);
            this.panelNotificationOptions.Controls.Add(this.gbNotifyEmailOptions);
            this.panelNotificationOptions.Controls.Add(this.chkNotifyEnableApp);
            this.panelNotificationOptions.Controls.Add(this.gbNotifyAppOptions);
            resources.ApplyResources(this.panelNotificationOptions, "panelNotificationOptions");
            this.panelNotificationOptions.Name = "panelNotificationOptions";
            // 
            // chkNotifySuppressSelfGeneratedItems
            // 
            resources.ApplyResources(this.chkNotifySuppressSelfGeneratedItems, "chkNotifySuppressSelfGeneratedItems");
            this.chkNotifySuppressSelfGeneratedItems.Name = "chkNotifySuppressSelfGeneratedItems";
            this.chkNotifySuppressSelfGeneratedItems.UseVisualStyleBackColor = true;
            // 
            // chkNotifyEnableEmail
            // 
            resources.ApplyResources(this.chkNotifyEnableEmail, "chkNotifyEnableEmail");
            this.chkNotifyEnableEmail.Name = "chkNotifyEnableEmail";
            this.chkNotifyEnableEmail.UseVisualStyleBackColor = true;
            this.chkNotifyEnableEmail.CheckedChanged += new System.EventHandler(this.chkNotifyEnableEmail_CheckedChanged);
            // 
            // gbNotifyEmailOptions
            // 
            this.gbNotifyEmailOptions.Controls.Add(this.lblNotifyEmailAddress);
            this.gbNotifyEmailOptions.Controls.Add(this.txtNotifyEmailAddress);
            this.gbNotifyEmailOptions.Controls.Add(this.chkNotifyEmailHtml);
            this.gbNotifyEmailOptions.Controls.Add(this.chkNotifyEmailDigest);
            resources.ApplyResources(this.gbNotifyEmailOptions, "gbNotifyEmailOptions");
            this.gbNotifyEmailOptions.Name = "gbNotifyEmailOptions";
            this.gbNotifyEmailOptions.TabStop = false;
            // 
            // lblNotifyEmailAddress
            // 
            resources.ApplyResources(this.lblNotifyEmailAddress, "lblNotifyEmailAddress");
            this.lblNotifyEmailAddress.Name = "lblNotifyEmailAddress";
            // 
            // txtNotifyEmailAddress
            // 
            resources.ApplyResources(this.txtNotifyEmailAddress, "txtNotifyEmailAddress");
            this.txtNotifyEmailAddress.Name = "txtNotifyEmailAddress";
            this.txtNotifyEmailAddress.TextChanged += new System.EventHandler(this.txtNotifyEmailAddress_TextChanged);
            // 
            // chkNotifyEmailHtml
            // 
            resources.ApplyResources(this.chkNotifyEmailHtml, "chkNotifyEmailHtml");
            this.chkNotifyEmailHtml.Name = "chkNotifyEmailHtml";
            this.chkNotifyEmailHtml.UseVisualStyleBackColor = true;
            // 
            // chkNotifyEmailDigest
            // 
            resources.ApplyResources(this.chkNotifyEmailDigest, "chkNotifyEmailDigest");
            this.chkNotifyEmailDigest.Name = "chkNotifyEmailDigest";
            this.chkNotifyEmailDigest.UseVisualStyleBackColor = true;
            // 
            // chkNotifyEnableApp
            // 
            resources.ApplyResources(this.chkNotifyEnableApp, "chkNotifyEnableApp");
            this.chkNotifyEnableApp.Name = "chkNotifyEnableApp";
            this.chkNotifyEnableApp.UseVisualStyleBackColor = true;
            this.chkNotifyEnableApp.CheckedChanged += new System.EventHandler(this.chkNotifyEnableApp_CheckedChanged);
            // 
            // gbNotifyAppOptions
            // 
            this.gbNotifyAppOptions.Controls.Add(this.lblNotifyAppRefresh);
            this.gbNotifyAppOptions.Controls.Add(this.numNotifyAppRefresh);
            this.gbNotifyAppOptions.Controls.Add(this.lblNotifyAppRefreshMin);
            this.gbNotifyAppOptions.Controls.Add(this.lblNotifyAppDetailsThreshold);
            this.gbNotifyAppOptions.Controls.Add(this.numNotifyAppDetailsThreshold);
            this.gbNotifyAppOptions.Controls.Add(this.lblNotifyAppLimit);
            this.gbNotifyAppOptions.Controls.Add(this.numNotifyAppLimit);
            resources.ApplyResources(this.gbNotifyAppOptions, "gbNotifyAppOptions");
            this.gbNotifyAppOptions.Name = "gbNotifyAppOptions";
            this.gbNotifyAppOptions.TabStop = false;
            // 
            // lblNotifyAppRefresh
            // 
            resources.ApplyResources(this.lblNotifyAppRefresh, "lblNotifyAppRefresh");
            this.lblNotifyAppRefresh.Name = "lblNotifyAppRefresh";
            // 
            // numNotifyAppRefresh
            // 
            resources.ApplyResources(this.numNotifyAppRefresh, "numNotifyAppRefresh");
            this.numNotifyAppRefresh.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.numNotifyAppRefresh.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numNotifyAppRefresh.Name = "numNotifyAppRefresh";
            this.numNotifyAppRefresh.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numNotifyAppRefresh.Validating += new System.ComponentModel.CancelEventHandler(this.numNotifyAppRefresh_Validating);
            // 
            // lblNotifyAppRefreshMin
            // 
            resources.ApplyResources(this.lblNotifyAppRefreshMin, "lblNotifyAppRefreshMin");
            this.lblNotifyAppRefreshMin.Name = "lblNotifyAppRefreshMin";
            // 
            // lblNotifyAppDetailsThreshold
            // 
            resources.ApplyResources(this.lblNotifyAppDetailsThreshold, "lblNotifyAppDetailsThreshold");
            this.lblNotifyAppDetailsThreshold.Name = "lblNotifyAppDetailsThreshold";
            // 
            // numNotifyAppDetailsThreshold
            // 
            resources.ApplyResources(this.numNotifyAppDetailsThreshold, "numNotifyAppDetailsThreshold");
            this.numNotifyAppDetailsThreshold.Maximum = new decimal(new int[] {
            2500,
            0,
            0,
            0});
            this.numNotifyAppDetailsThreshold.Name = "numNotifyAppDetailsThreshold";
            this.numNotifyAppDetailsThreshold.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numNotifyAppDetailsThreshold.Validating += new System.ComponentModel.CancelEventHandler(this.numNotifyAppDetailsThreshold_Validating);
            // 
            // lblNotifyAppLimit
            // 
            resources.ApplyResources(this.lblNotifyAppLimit, "lblNotifyAppLimit");
            this.lblNotifyAppLimit.Name = "lblNotifyAppLimit";
            // 
            // numNotifyAppLimit
            // 
            resources.ApplyResources(this.numNotifyAppLimit, "numNotifyAppLimit");
            this.numNotifyAppLimit.Maximum = new decimal(new int[] {
            2500,
            0,
            0,
            0});
            this.numNotifyAppLimit.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numNotifyAppLimit.Name = "numNotifyAppLimit";
            this.numNotifyAppLimit.Value = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.numNotifyAppLimit.Validating += new System.ComponentModel.CancelEventHandler(this.numNotifyAppLimit_Validating);
            // 
            // panelNotificationSourceControlEvents
            // 
            this.panelNotificationSourceControlEvents.Controls.Add(this.tabNotifySCCEvents);
            resources.ApplyResources(this.panelNotificationSourceControlEvents, "panelNotificationSourceControlEvents");
            this.panelNotificationSourceControlEvents.Name = "panelNotificationSourceControlEvents";
            // 
            // tabNotifySCCEvents
            // 
            this.tabNotifySCCEvents.Controls.Add(this.tpNotifySCCPaths);
            this.tabNotifySCCEvents.Controls.Add(this.tpNotifySCCEvents);
            resources.ApplyResources(this.tabNotifySCCEvents, "tabNotifySCCEvents");
            this.tabNotifySCCEvents.Name = "tabNotifySCCEvents";
            this.tabNotifySCCEvents.SelectedIndex = 0;
            // 
            // tpNotifySCCPaths
            // 
            this.tpNotifySCCPaths.BackColor = System.Drawing.SystemColors.Control;
            this.tpNotifySCCPaths.Controls.Add(this.lvNotifySCCPaths);
            this.tpNotifySCCPaths.Controls.Add(this.btnNotifySCCAddPath);
            this.tpNotifySCCPaths.Controls.Add(this.btnNotifySCCDeletePaths);
            resources.ApplyResources(this.tpNotifySCCPaths, "tpNotifySCCPaths");
            this.tpNotifySCCPaths.Name = "tpNotifySCCPaths";
            // 
            // lvNotifySCCPaths
            // 
            this.lvNotifySCCPaths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNotifySCCPaths});
            this.lvNotifySCCPaths.FullRowSelect = true;
            this.lvNotifySCCPaths.HideSelection = false;
            resources.ApplyResources(this.lvNotifySCCPaths, "lvNotifySCCPaths");
            this.lvNotifySCCPaths.Name = "lvNotifySCCPaths";
            this.lvNotifySCCPaths.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvNotifySCCPaths.UseCompatibleStateImageBehavior = false;
            this.lvNotifySCCPaths.View = System.Windows.Forms.View.Details;
            this.lvNotifySCCPaths.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvNotifySCCPaths_ColumnClick);
            this.lvNotifySCCPaths.SelectedIndexChanged += new System.EventHandler(this.lvNotifySCCPaths_SelectedIndexChanged);
            // 
            // colNotifySCCPaths
            // 
            this.colNotifySCCPaths.Name = "colNotifySCCPaths";
            resources.ApplyResources(this.colNotifySCCPaths, "colNotifySCCPaths");
            // 
            // btnNotifySCCDeletePaths
            // 
            resources.ApplyResources(this.btnNotifySCCDeletePaths, "btnNotifySCCDeletePaths");
            this.btnNotifySCCDeletePaths.Name = "btnNotifySCCDeletePaths";
            this.btnNotifySCCDeletePaths.UseVisualStyleBackColor = true;
            this.btnNotifySCCDeletePaths.Click += new System.EventHandler(this.btnNotifySCCDeletePaths_Click);
            // 
            // btnNotifySCCAddPath
            // 
            resources.ApplyResources(this.btnNotifySCCAddPath, "btnNotifySCCAddPath");
            this.btnNotifySCCAddPath.Name = "btnNotifySCCAddPath";
            this.btnNotifySCCAddPath.UseVisualStyleBackColor = true;
            this.btnNotifySCCAddPath.Click += new System.EventHandler(this.btnNotifySCCAddPath_Click);
            // 
            // tpNotifySCCEvents
            // 
            this.tpNotifySCCEvents.BackColor = System.Drawing.SystemColors.Control;
            this.tpNotifySCCEvents.Controls.Add(this.lblNotifySCCWarning);
            this.tpNotifySCCEvents.Controls.Add(this.lblNotifySCCEvents);
            this.tpNotifySCCEvents.Controls.Add(this.btnNotifySCCCheckAll);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCCheckoutUndo);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCSnapshot);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCPropertyChange);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCLoginLogout);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCPinUnpin);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCMove);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCDelete);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCBranch);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCObliterate);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCRename);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCAdd);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCShare);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCUndelete);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCRollback);
            this.tpNotifySCCEvents.Controls.Add(this.chkNotifySCCModifyCheckin);
            resources.ApplyResources(this.tpNotifySCCEvents, "tpNotifySCCEvents");
            this.tpNotifySCCEvents.Name = "tpNotifySCCEvents";
            // 
            // lblNotifySCCWarning
            // 
            this.lblNotifySCCWarning.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblNotifySCCWarning, "lblNotifySCCWarning");
            this.lblNotifySCCWarning.Name = "lblNotifySCCWarning";
            // 
            // lblNotifySCCEvents
            // 
            resources.ApplyResources(this.lblNotifySCCEvents, "lblNotifySCCEvents");
            this.lblNotifySCCEvents.Name = "lblNotifySCCEvents";
            // 
            // btnNotifySCCCheckAll
            // 
            resources.ApplyResources(this.btnNotifySCCCheckAll, "btnNotifySCCCheckAll");
            this.btnNotifySCCCheckAll.Name = "btnNotifySCCCheckAll";
            this.btnNotifySCCCheckAll.Tag = false;
            this.btnNotifySCCCheckAll.UseVisualStyleBackColor = true;
            this.btnNotifySCCCheckAll.Click += new System.EventHandler(this.btnNotifySCCCheckAll_Click);
            // 
            // chkNotifySCCCheckoutUndo
            // 
            resources.ApplyResources(this.chkNotifySCCCheckoutUndo, "chkNotifySCCCheckoutUndo");
            this.chkNotifySCCCheckoutUndo.Name = "chkNotifySCCCheckoutUndo";
            this.chkNotifySCCCheckoutUndo.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCSnapshot
            // 
            resources.ApplyResources(this.chkNotifySCCSnapshot, "chkNotifySCCSnapshot");
            this.chkNotifySCCSnapshot.Name = "chkNotifySCCSnapshot";
            this.chkNotifySCCSnapshot.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCPropertyChange
            // 
            resources.ApplyResources(this.chkNotifySCCPropertyChange, "chkNotifySCCPropertyChange");
            this.chkNotifySCCPropertyChange.Name = "chkNotifySCCPropertyChange";
            this.chkNotifySCCPropertyChange.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCLoginLogout
            // 
            resources.ApplyResources(this.chkNotifySCCLoginLogout, "chkNotifySCCLoginLogout");
            this.chkNotifySCCLoginLogout.Name = "chkNotifySCCLoginLogout";
            this.chkNotifySCCLoginLogout.UseVisualStyleBackColor = true;
            this.chkNotifySCCLoginLogout.CheckedChanged += new System.EventHandler(this.chkNotifySCCLoginLogout_CheckedChanged);
            // 
            // chkNotifySCCPinUnpin
            // 
            resources.ApplyResources(this.chkNotifySCCPinUnpin, "chkNotifySCCPinUnpin");
            this.chkNotifySCCPinUnpin.Name = "chkNotifySCCPinUnpin";
            this.chkNotifySCCPinUnpin.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCMove
            // 
            resources.ApplyResources(this.chkNotifySCCMove, "chkNotifySCCMove");
            this.chkNotifySCCMove.Name = "chkNotifySCCMove";
            this.chkNotifySCCMove.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCDelete
            // 
            resources.ApplyResources(this.chkNotifySCCDelete, "chkNotifySCCDelete");
            this.chkNotifySCCDelete.Name = "chkNotifySCCDelete";
            this.chkNotifySCCDelete.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCBranch
            // 
            resources.ApplyResources(this.chkNotifySCCBranch, "chkNotifySCCBranch");
            this.chkNotifySCCBranch.Name = "chkNotifySCCBranch";
            this.chkNotifySCCBranch.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCObliterate
            // 
            resources.ApplyResources(this.chkNotifySCCObliterate, "chkNotifySCCObliterate");
            this.chkNotifySCCObliterate.Name = "chkNotifySCCObliterate";
            this.chkNotifySCCObliterate.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCRename
            // 
            resources.ApplyResources(this.chkNotifySCCRename, "chkNotifySCCRename");
            this.chkNotifySCCRename.Name = "chkNotifySCCRename";
            this.chkNotifySCCRename.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCAdd
            // 
            resources.ApplyResources(this.chkNotifySCCAdd, "chkNotifySCCAdd");
            this.chkNotifySCCAdd.Name = "chkNotifySCCAdd";
            this.chkNotifySCCAdd.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCShare
            // 
            resources.ApplyResources(this.chkNotifySCCShare, "chkNotifySCCShare");
            this.chkNotifySCCShare.Name = "chkNotifySCCShare";
            this.chkNotifySCCShare.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCUndelete
            // 
            resources.ApplyResources(this.chkNotifySCCUndelete, "chkNotifySCCUndelete");
            this.chkNotifySCCUndelete.Name = "chkNotifySCCUndelete";
            this.chkNotifySCCUndelete.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCRollback
            // 
            resources.ApplyResources(this.chkNotifySCCRollback, "chkNotifySCCRollback");
            this.chkNotifySCCRollback.Name = "chkNotifySCCRollback";
            this.chkNotifySCCRollback.UseVisualStyleBackColor = true;
            // 
            // chkNotifySCCModifyCheckin
            // 
            resources.ApplyResources(this.chkNotifySCCModifyCheckin, "chkNotifySCCModifyCheckin");
            this.chkNotifySCCModifyCheckin.Name = "chkNotifySCCModifyCheckin";
            this.chkNotifySCCModifyCheckin.UseVisualStyleBackColor = true;
            // 
            // panelNotificationsWorkItemEvents
            // 
            this.panelNotificationsWorkItemEvents.Controls.Add(this.tabNotifyWITEvents);
            resources.ApplyResources(this.panelNotificationsWorkItemEvents, "panelNotificationsWorkItemEvents");
            this.panelNotificationsWorkItemEvents.Name = "panelNotificationsWorkItemEvents";
            // 
            // tabNotifyWITEvents
            // 
            this.tabNotifyWITEvents.Controls.Add(this.tpNotifyWITProjects);
            this.tabNotifyWITEvents.Controls.Add(this.tpNotifyWITEvents);
            resources.ApplyResources(this.tabNotifyWITEvents, "tabNotifyWITEvents");
            this.tabNotifyWITEvents.Name = "tabNotifyWITEvents";
            this.tabNotifyWITEvents.SelectedIndex = 0;
            // 
            // tpNotifyWITProjects
            // 
            this.tpNotifyWITProjects.BackColor = System.Drawing.SystemColors.Control;
            this.tpNotifyWITProjects.Controls.Add(this.tlvNotifyWITProjects);
            resources.ApplyResources(this.tpNotifyWITProjects, "tpNotifyWITProjects");
            this.tpNotifyWITProjects.Name = "tpNotifyWITProjects";
            // 
            // tlvNotifyWITProjects
            // 
            this.tlvNotifyWITProjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.tlvNotifyWITProjects.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcNotifyWITProjectName,
            this.tlcNotifyWITProjectAssignedToMe});
            resources.ApplyResources(this.tlvNotifyWITProjects, "tlvNotifyWITProjects");
            this.tlvNotifyWITProjects.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.tlvNotifyWITProjects.LookAndFeel.UseDefaultLookAndFeel = false;
            this.tlvNotifyWITProjects.LookAndFeel.UseWindowsXPTheme = true;
            this.tlvNotifyWITProjects.Name = "tlvNotifyWITProjects";
            this.tlvNotifyWITProjects.OptionsBehavior.ResizeNodes = false;
            this.tlvNotifyWITProjects.OptionsMenu.EnableColumnMenu = false;
            this.tlvNotifyWITProjects.OptionsMenu.EnableFooterMenu = false;
            this.tlvNotifyWITProjects.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.tlvNotifyWITProjects.OptionsView.ShowButtons = false;
            this.tlvNotifyWITProjects.OptionsView.ShowCheckBoxes = true;
            this.tlvNotifyWITProjects.OptionsView.ShowFocusedFrame = false;
            this.tlvNotifyWITProjects.OptionsView.ShowHorzLines = false;
            this.tlvNotifyWITProjects.OptionsView.ShowIndicator = false;
            this.tlvNotifyWITProjects.OptionsView.ShowRoot = false;
            this.tlvNotifyWITProjects.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tlvNotifyWITProjects_AfterFocusNode);
            this.tlvNotifyWITProjects.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tlvNotifyWITProjects_AfterCheckNode);
            this.tlvNotifyWITProjects.ShownEditor += new System.EventHandler(this.tlvNotifyWITProjects_ShownEditor);
            this.tlvNotifyWITProjects.CellValueChanged += new DevExpress.XtraTreeList.CellValueChangedEventHandler(this.tlvNotifyWITProjects_CellValueChanged);
            // 
            // tlcNotifyWITProjectName
            // 
            resources.ApplyResources(this.tlcNotifyWITProjectName, "tlcNotifyWITProjectName");
            this.tlcNotifyWITProjectName.FieldName = "ProjectID";
            this.tlcNotifyWITProjectName.Name = "tlcNotifyWITProjectName";
            this.tlcNotifyWITProjectName.OptionsColumn.AllowEdit = false;
            this.tlcNotifyWITProjectName.OptionsColumn.AllowMove = false;
            this.tlcNotifyWITProjectName.OptionsColumn.AllowSort = false;
            this.tlcNotifyWITProjectName.Caption = "Project";
            this.tlcNotifyWITProjectName.VisibleIndex = 0;
            // 
            // tlcNotifyWITProjectAssignedToMe
            // 
            resources.ApplyResources(this.tlcNotifyWITProjectAssignedToMe, "tlcNotifyWITProjectAssignedToMe");
            this.tlcNotifyWITProjectAssignedToMe.FieldName = "AssignedToMe";
            this.tlcNotifyWITProjectAssignedToMe.Name = "tlcNotifyWITProjectAssignedToMe";
            this.tlcNotifyWITProjectAssignedToMe.OptionsColumn.AllowMove = false;
            this.tlcNotifyWITProjectAssignedToMe.OptionsColumn.AllowSort = false;
            this.tlcNotifyWITProjectAssignedToMe.Caption = "Notify me of";
            this.tlcNotifyWITProjectAssignedToMe.VisibleIndex = 1;
            // 
            // tpNotifyWITEvents
            // 
            this.tpNotifyWITEvents.BackColor = System.Drawing.SystemColors.Control;
            this.tpNotifyWITEvents.Controls.Add(this.lblNotifyWITWarning);
            this.tpNotifyWITEvents.Controls.Add(this.lblNotifyWITEvents);
            this.tpNotifyWITEvents.Controls.Add(this.btnNotifyWITCheckAll);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITAddItem);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITModifyItem);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITDeleteItem);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITAddComment);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITModifyComment);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITDeleteComment);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITAddAttachment);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITModifyAttachment);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITDeleteAttachment);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITAddTimeLogEntry);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITModifyTimeLogEntry);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITDeleteTimeLogEntry);
            this.tpNotifyWITEvents.Controls.Add(this.chkNotifyWITLoginLogout);
            resources.ApplyResources(this.tpNotifyWITEvents, "tpNotifyWITEvents");
            this.tpNotifyWITEvents.Name = "tpNotifyWITEvents";
            // 
            // lblNotifyWITWarning
            // 
            this.lblNotifyWITWarning.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblNotifyWITWarning, "lblNotifyWITWarning");
            this.lblNotifyWITWarning.Name = "lblNotifyWITWarning";
            // 
            // chkNotifyWITAddItem
            // 
            resources.ApplyResources(this.chkNotifyWITAddItem, "chkNotifyWITAddItem");
            this.chkNotifyWITAddItem.Name = "chkNotifyWITAddItem";
            this.chkNotifyWITAddItem.UseVisualStyleBackColor = true;
            // 
            // lblNotifyWITEvents
            // 
            resources.ApplyResources(this.lblNotifyWITEvents, "lblNotifyWITEvents");
            this.lblNotifyWITEvents.Name = "lblNotifyWITEvents";
            // 
            // chkNotifyWITModifyItem
            // 
            resources.ApplyResources(this.chkNotifyWITModifyItem, "chkNotifyWITModifyItem");
            this.chkNotifyWITModifyItem.Name = "chkNotifyWITModifyItem";
            this.chkNotifyWITModifyItem.UseVisualStyleBackColor = true;
            // 
            // btnNotifyWITCheckAll
            // 
            resources.ApplyResources(this.btnNotifyWITCheckAll, "btnNotifyWITCheckAll");
            this.btnNotifyWITCheckAll.Name = "btnNotifyWITCheckAll";
            this.btnNotifyWITCheckAll.Tag = false;
            this.btnNotifyWITCheckAll.UseVisualStyleBackColor = true;
            this.btnNotifyWITCheckAll.Click += new System.EventHandler(this.btnNotifyWITCheckAll_Click);
            // 
            // chkNotifyWITModifyComment
            // 
            resources.ApplyResources(this.chkNotifyWITModifyComment, "chkNotifyWITModifyComment");
            this.chkNotifyWITModifyComment.Name = "chkNotifyWITModifyComment";
            this.chkNotifyWITModifyComment.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITDeleteAttachment
            // 
            resources.ApplyResources(this.chkNotifyWITDeleteAttachment, "chkNotifyWITDeleteAttachment");
            this.chkNotifyWITDeleteAttachment.Name = "chkNotifyWITDeleteAttachment";
            this.chkNotifyWITDeleteAttachment.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITModifyAttachment
            // 
            resources.ApplyResources(this.chkNotifyWITModifyAttachment, "chkNotifyWITModifyAttachment");
            this.chkNotifyWITModifyAttachment.Name = "chkNotifyWITModifyAttachment";
            this.chkNotifyWITModifyAttachment.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITAddTimeLogEntry
            // 
            resources.ApplyResources(this.chkNotifyWITAddTimeLogEntry, "chkNotifyWITAddTimeLogEntry");
            this.chkNotifyWITAddTimeLogEntry.Name = "chkNotifyWITAddTimeLogEntry";
            this.chkNotifyWITAddTimeLogEntry.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITDeleteTimeLogEntry
            // 
            resources.ApplyResources(this.chkNotifyWITDeleteTimeLogEntry, "chkNotifyWITDeleteTimeLogEntry");
            this.chkNotifyWITDeleteTimeLogEntry.Name = "chkNotifyWITDeleteTimeLogEntry";
            this.chkNotifyWITDeleteTimeLogEntry.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITModifyTimeLogEntry
            // 
            resources.ApplyResources(this.chkNotifyWITModifyTimeLogEntry, "chkNotifyWITModifyTimeLogEntry");
            this.chkNotifyWITModifyTimeLogEntry.Name = "chkNotifyWITModifyTimeLogEntry";
            this.chkNotifyWITModifyTimeLogEntry.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITDeleteComment
            // 
            resources.ApplyResources(this.chkNotifyWITDeleteComment, "chkNotifyWITDeleteComment");
            this.chkNotifyWITDeleteComment.Name = "chkNotifyWITDeleteComment";
            this.chkNotifyWITDeleteComment.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITAddComment
            // 
            resources.ApplyResources(this.chkNotifyWITAddComment, "chkNotifyWITAddComment");
            this.chkNotifyWITAddComment.Name = "chkNotifyWITAddComment";
            this.chkNotifyWITAddComment.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITDeleteItem
            // 
            resources.ApplyResources(this.chkNotifyWITDeleteItem, "chkNotifyWITDeleteItem");
            this.chkNotifyWITDeleteItem.Name = "chkNotifyWITDeleteItem";
            this.chkNotifyWITDeleteItem.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITAddAttachment
            // 
            resources.ApplyResources(this.chkNotifyWITAddAttachment, "chkNotifyWITAddAttachment");
            this.chkNotifyWITAddAttachment.Name = "chkNotifyWITAddAttachment";
            this.chkNotifyWITAddAttachment.UseVisualStyleBackColor = true;
            // 
            // chkNotifyWITLoginLogout
            // 
            resources.ApplyResources(this.chkNotifyWITLoginLogout, "chkNotifyWITLoginLogout");
            this.chkNotifyWITLoginLogout.Name = "chkNotifyWITLoginLogout";
            this.chkNotifyWITLoginLogout.UseVisualStyleBackColor = true;
            this.chkNotifyWITLoginLogout.CheckedChanged += new System.EventHandler(this.chkNotifyWITLoginLogout_CheckedChanged);
            // 
            // panelIntegration
            // 
            this.panelIntegration.Controls.Add(this.label37);
            resources.ApplyResources(this.panelIntegration, "panelIntegration");
            this.panelIntegration.Name = "panelIntegration";
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // panelIntegrationAxosoftOnTime
            // 
            this.panelIntegrationAxosoftOnTime.Controls.Add(this.chkOnTimeEnable);
            this.panelIntegrationAxosoftOnTime.Controls.Add(this.groupBox12);
            resources.ApplyResources(this.panelIntegrationAxosoftOnTime, "panelIntegrationAxosoftOnTime");
            this.panelIntegrationAxosoftOnTime.Name = "panelIntegrationAxosoftOnTime";
            // 
            // chkOnTimeEnable
            // 
            resources.ApplyResources(this.chkOnTimeEnable, "chkOnTimeEnable");
            this.chkOnTimeEnable.Name = "chkOnTimeEnable";
            this.chkOnTimeEnable.CheckedChanged += new System.EventHandler(this.chkOnTimeEnable_CheckedChanged);
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.label38);
            this.groupBox12.Controls.Add(this.txtOnTimeServerURL);
            this.groupBox12.Controls.Add(this.label43);
            this.groupBox12.Controls.Add(this.txtOnTimeLoginId);
            this.groupBox12.Controls.Add(this.label31);
            this.groupBox12.Controls.Add(this.txtOnTimePassword);
            this.groupBox12.Controls.Add(this.label39);
            this.groupBox12.Controls.Add(this.txtOnTimeSecurityToken);
            this.groupBox12.Controls.Add(this.btnOnTimeTestConnection);
            this.groupBox12.Controls.Add(this.btnOnTimeAdvancedSettings);
            this.groupBox12.Controls.Add(this.groupBox13);
            resources.ApplyResources(this.groupBox12, "groupBox12");
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.TabStop = false;
            // 
            // groupBox13
            // 
            resources.ApplyResources(this.groupBox13, "groupBox13");
            this.groupBox13.Controls.Add(this.lblOnTimeVaultURLInfo);
            this.groupBox13.Controls.Add(this.rbOnTimeVaultURLVaultConnection);
            this.groupBox13.Controls.Add(this.rbOnTimeVaultURLSpecificURL);
            this.groupBox13.Controls.Add(this.txtOnTimeVaultURL);
            this.groupBox13.Controls.Add(this.lblOnTimeVaultURLExample);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.TabStop = false;
            // 
            // lblOnTimeVaultURLExample
            // 
            resources.ApplyResources(this.lblOnTimeVaultURLExample, "lblOnTimeVaultURLExample");
            this.lblOnTimeVaultURLExample.Name = "lblOnTimeVaultURLExample";
            // 
            // txtOnTimeVaultURL
            // 
            resources.ApplyResources(this.txtOnTimeVaultURL, "txtOnTimeVaultURL");
            this.txtOnTimeVaultURL.Name = "txtOnTimeVaultURL";
            // 
            // rbOnTimeVaultURLVaultConnection
            // 
            resources.ApplyResources(this.rbOnTimeVaultURLVaultConnection, "rbOnTimeVaultURLVaultConnection");
            this.rbOnTimeVaultURLVaultConnection.Name = "rbOnTimeVaultURLVaultConnection";
            this.rbOnTimeVaultURLVaultConnection.CheckedChanged += new System.EventHandler(this.rbOnTimeVaultURLVaultConnection_CheckedChanged);
            // 
            // lblOnTimeVaultURLInfo
            // 
            resources.ApplyResources(this.lblOnTimeVaultURLInfo, "lblOnTimeVaultURLInfo");
            this.lblOnTimeVaultURLInfo.Name = "lblOnTimeVaultURLInfo";
            // 
            // rbOnTimeVaultURLSpecificURL
            // 
            resources.ApplyResources(this.rbOnTimeVaultURLSpecificURL, "rbOnTimeVaultURLSpecificURL");
            this.rbOnTimeVaultURLSpecificURL.Name = "rbOnTimeVaultURLSpecificURL";
            this.rbOnTimeVaultURLSpecificURL.CheckedChanged += new System.EventHandler(this.rbOnTimeVaultURLSpecificURL_CheckedChanged);
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // txtOnTimeServerURL
            // 
            resources.ApplyResources(this.txtOnTimeServerURL, "txtOnTimeServerURL");
            this.txtOnTimeServerURL.Name = "txtOnTimeServerURL";
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // txtOnTimeLoginId
            // 
            resources.ApplyResources(this.txtOnTimeLoginId, "txtOnTimeLoginId");
            this.txtOnTimeLoginId.Name = "txtOnTimeLoginId";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // txtOnTimePassword
            // 
            resources.ApplyResources(this.txtOnTimePassword, "txtOnTimePassword");
            this.txtOnTimePassword.Name = "txtOnTimePassword";
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // txtOnTimeSecurityToken
            // 
            resources.ApplyResources(this.txtOnTimeSecurityToken, "txtOnTimeSecurityToken");
            this.txtOnTimeSecurityToken.Name = "txtOnTimeSecurityToken";
            // 
            // btnOnTimeTestConnection
            // 
            resources.ApplyResources(this.btnOnTimeTestConnection, "btnOnTimeTestConnection");
            this.btnOnTimeTestConnection.Name = "btnOnTimeTestConnection";
            this.btnOnTimeTestConnection.Click += new System.EventHandler(this.btnOnTimeTestConnection_Click);
            // 
            // btnOnTimeAdvancedSettings
            // 
            resources.ApplyResources(this.btnOnTimeAdvancedSettings, "btnOnTimeAdvancedSettings");
            this.btnOnTimeAdvancedSettings.Name = "btnOnTimeAdvancedSettings";
            this.btnOnTimeAdvancedSettings.Click += new System.EventHandler(this.btnOnTimeAdvancedSettings_Click);
            // 
            // panelIntegrationDorlaRenWorkItems
            // 
            this.panelIntegrationDorlaRenWorkItems.Controls.Add(this.groupBox10);
            this.panelIntegrationDorlaRenWorkItems.Controls.Add(this.groupBox9);
            resources.ApplyResources(this.panelIntegrationDorlaRenWorkItems, "panelIntegrationDorlaRenWorkItems");
            this.panelIntegrationDorlaRenWorkItems.Name = "panelIntegrationDorlaRenWorkItems";
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.chkVaultProEnable);
            this.groupBox10.Controls.Add(this.lblVaultProMarkItemCompleted);
            this.groupBox10.Controls.Add(this.cboVaultProMarkItemCompleted);
            resources.ApplyResources(this.groupBox10, "groupBox10");
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.TabStop = false;
            // 
            // chkVaultProEnable
            // 
            resources.ApplyResources(this.chkVaultProEnable, "chkVaultProEnable");
            this.chkVaultProEnable.Name = "chkVaultProEnable";
            // 
            // lblVaultProMarkItemCompleted
            // 
            resources.ApplyResources(this.lblVaultProMarkItemCompleted, "lblVaultProMarkItemCompleted");
            this.lblVaultProMarkItemCompleted.Name = "lblVaultProMarkItemCompleted";
            // 
            // cboVaultProMarkItemCompleted
            // 
            resources.ApplyResources(this.cboVaultProMarkItemCompleted, "cboVaultProMarkItemCompleted");
            this.cboVaultProMarkItemCompleted.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVaultProMarkItemCompleted.Items.AddRange(new object[] {
            resources.GetString("cboVaultProMarkItemCompleted.Items"),
            resources.GetString("cboVaultProMarkItemCompleted.Items1"),
            resources.GetString("cboVaultProMarkItemCompleted.Items2")});
            this.cboVaultProMarkItemCompleted.Name = "cboVaultProMarkItemCompleted";
            // 
            // groupBox9
            // 
            resources.ApplyResources(this.groupBox9, "groupBox9");
            this.groupBox9.Controls.Add(this.label33);
            this.groupBox9.Controls.Add(this.label32);
            this.groupBox9.Controls.Add(this.checkBox1);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.TabStop = false;
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            // 
            // panelExternalPrograms
            // 
            this.panelExternalPrograms.Controls.Add(this.groupBoxViewer);
            this.panelExternalPrograms.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.panelExternalPrograms, "panelExternalPrograms");
            this.panelExternalPrograms.Name = "panelExternalPrograms";
            // 
            // groupBoxViewer
            // 
            this.groupBoxViewer.Controls.Add(this.radioButtonViewerDefault);
            this.groupBoxViewer.Controls.Add(this.radioButtonViewerUseCustom);
            this.groupBoxViewer.Controls.Add(this.textBoxViewer);
            this.groupBoxViewer.Controls.Add(this.buttonViewBrowser);
            resources.ApplyResources(this.groupBoxViewer, "groupBoxViewer");
            this.groupBoxViewer.Name = "groupBoxViewer";
            this.groupBoxViewer.TabStop = false;
            // 
            // buttonViewBrowser
            // 
            resources.ApplyResources(this.buttonViewBrowser, "buttonViewBrowser");
            this.buttonViewBrowser.Name = "buttonViewBrowser";
            this.buttonViewBrowser.Click += new System.EventHandler(this.buttonViewBrowser_Click);
            // 
            // textBoxViewer
            // 
            resources.ApplyResources(this.textBoxViewer, "textBoxViewer");
            this.textBoxViewer.Name = "textBoxViewer";
            // 
            // radioButtonViewerUseCustom
            // 
            resources.ApplyResources(this.radioButtonViewerUseCustom, "radioButtonViewerUseCustom");
            this.radioButtonViewerUseCustom.Name = "radioButtonViewerUseCustom";
            this.radioButtonViewerUseCustom.CheckedChanged += new System.EventHandler(this.radioButtonViewerUseCustom_CheckedChanged);
            // 
            // radioButtonViewerDefault
            // 
            this.radioButtonViewerDefault.Checked = true;
            resources.ApplyResources(this.radioButtonViewerDefault, "radioButtonViewerDefault");
            this.radioButtonViewerDefault.Name = "radioButtonViewerDefault";
            this.radioButtonViewerDefault.TabStop = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButtonEditorUseDefault);
            this.groupBox2.Controls.Add(this.radioButtonEditorUseCustom);
            this.groupBox2.Controls.Add(this.textBoxEditorCustom);
            this.groupBox2.Controls.Add(this.buttonEditorBrowse);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // buttonEditorBrowse
            // 
            resources.ApplyResources(this.buttonEditorBrowse, "buttonEditorBrowse");
            this.buttonEditorBrowse.Name = "buttonEditorBrowse";
            this.buttonEditorBrowse.Click += new System.EventHandler(this.buttonEditorBrowse_Click);
            // 
            // textBoxEditorCustom
            // 
            resources.ApplyResources(this.textBoxEditorCustom, "textBoxEditorCustom");
            this.textBoxEditorCustom.Name = "textBoxEditorCustom";
            // 
            // radioButtonEditorUseCustom
            // 
            resources.ApplyResources(this.radioButtonEditorUseCustom, "radioButtonEditorUseCustom");
            this.radioButtonEditorUseCustom.Name = "radioButtonEditorUseCustom";
            this.radioButtonEditorUseCustom.CheckedChanged += new System.EventHandler(this.radioButtonEditorUseCustom_CheckedChanged);
            // 
            // radioButtonEditorUseDefault
            // 
            this.radioButtonEditorUseDefault.Checked = true;
            resources.ApplyResources(this.radioButtonEditorUseDefault, "radioButtonEditorUseDefault");
            this.radioButtonEditorUseDefault.Name = "radioButtonEditorUseDefault";
            this.radioButtonEditorUseDefault.TabStop = true;
            // 
            // panelCustomExternalPrograms
            // 
            this.panelCustomExternalPrograms.Controls.Add(this.tvCustomExternalPrograms);
            this.panelCustomExternalPrograms.Controls.Add(this.btnCustomExternalProgramAdd);
            this.panelCustomExternalPrograms.Controls.Add(this.btnCustomExternalProgramEdit);
            this.panelCustomExternalPrograms.Controls.Add(this.btnCustomExternalProgramDelete);
            resources.ApplyResources(this.panelCustomExternalPrograms, "panelCustomExternalPrograms");
            this.panelCustomExternalPrograms.Name = "panelCustomExternalPrograms";
            // 
            // tvCustomExternalPrograms
            // 
            this.tvCustomExternalPrograms.HideSelection = false;
            this.tvCustomExternalPrograms.ItemHeight = 16;
            resources.ApplyResources(this.tvCustomExternalPrograms, "tvCustomExternalPrograms");
            this.tvCustomExternalPrograms.Name = "tvCustomExternalPrograms";
            this.tvCustomExternalPrograms.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvCustomExternalPrograms_AfterSelect);
            this.tvCustomExternalPrograms.DoubleClick += new System.EventHandler(this.tvCustomExternalPrograms_DoubleClick);
            // 
            // btnCustomExternalProgramAdd
            // 
            resources.ApplyResources(this.btnCustomExternalProgramAdd, "btnCustomExternalProgramAdd");
            this.btnCustomExternalProgramAdd.Name = "btnCustomExternalProgramAdd";
            this.btnCustomExternalProgramAdd.Click += new System.EventHandler(this.btnCustomExternalProgramAdd_Click);
            // 
            // btnCustomExternalProgramEdit
            // 
            resources.ApplyResources(this.btnCustomExternalProgramEdit, "btnCustomExternalProgramEdit");
            this.btnCustomExternalProgramEdit.Name = "btnCustomExternalProgramEdit";
            this.btnCustomExternalProgramEdit.Click += new System.EventHandler(this.btnCustomExternalProgramEdit_Click);
            // 
            // btnCustomExternalProgramDelete
            // 
            resources.ApplyResources(this.btnCustomExternalProgramDelete, "btnCustomExternalProgramDelete");
            this.btnCustomExternalProgramDelete.Name = "btnCustomExternalProgramDelete";
            this.btnCustomExternalProgramDelete.Click += new System.EventHandler(this.btnCustomExternalProgramDelete_Click);
            // 
            // panelCommandDialogs
            // 
            this.panelCommandDialogs.Controls.Add(this.label13);
            this.panelCommandDialogs.Controls.Add(this.groupBox4);
            this.panelCommandDialogs.Controls.Add(this.groupBox5);
            resources.ApplyResources(this.panelCommandDialogs, "panelCommandDialogs");
            this.panelCommandDialogs.Name = "panelCommandDialogs";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.checkBoxShowLabelDiffFile);
            this.groupBox4.Controls.Add(this.checkBoxShowDiffFile);
            this.groupBox4.Controls.Add(this.checkBoxShowEdit);
            this.groupBox4.Controls.Add(this.checkBoxShowCheckOutFile);
            this.groupBox4.Controls.Add(this.checkBoxShowGetLatestFile);
            this.groupBox4.Controls.Add(this.checkBoxShowUndoFile);
            this.groupBox4.Controls.Add(this.checkBoxShowView);
            this.groupBox4.Controls.Add(this.checkBoxShowHistoryFilterFile);
            this.groupBox4.Controls.Add(this.checkBoxShowHistoryDiffFile);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // checkBoxShowLabelDiffFile
            // 
            this.checkBoxShowLabelDiffFile.Checked = true;
            this.checkBoxShowLabelDiffFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowLabelDiffFile, "checkBoxShowLabelDiffFile");
            this.checkBoxShowLabelDiffFile.Name = "checkBoxShowLabelDiffFile";
            // 
            // checkBoxShowDiffFile
            // 
            this.checkBoxShowDiffFile.Checked = true;
            this.checkBoxShowDiffFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowDiffFile, "checkBoxShowDiffFile");
            this.checkBoxShowDiffFile.Name = "checkBoxShowDiffFile";
            // 
            // checkBoxShowEdit
            // 
            this.checkBoxShowEdit.Checked = true;
            this.checkBoxShowEdit.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowEdit, "checkBoxShowEdit");
            this.checkBoxShowEdit.Name = "checkBoxShowEdit";
            // 
            // checkBoxShowCheckOutFile
            // 
            this.checkBoxShowCheckOutFile.Checked = true;
            this.checkBoxShowCheckOutFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowCheckOutFile, "checkBoxShowCheckOutFile");
            this.checkBoxShowCheckOutFile.Name = "checkBoxShowCheckOutFile";
            // 
            // checkBoxShowGetLatestFile
            // 
            this.checkBoxShowGetLatestFile.Checked = true;
            this.checkBoxShowGetLatestFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowGetLatestFile, "checkBoxShowGetLatestFile");
            this.checkBoxShowGetLatestFile.Name = "checkBoxShowGetLatestFile";
            // 
            // checkBoxShowUndoFile
            // 
            this.checkBoxShowUndoFile.Checked = true;
            this.checkBoxShowUndoFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowUndoFile, "checkBoxShowUndoFile");
            this.checkBoxShowUndoFile.Name = "checkBoxShowUndoFile";
            // 
            // checkBoxShowView
            // 
            this.checkBoxShowView.Checked = true;
            this.checkBoxShowView.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowView, "checkBoxShowView");
            this.checkBoxShowView.Name = "checkBoxShowView";
            // 
            // checkBoxShowHistoryFilterFile
            // 
            this.checkBoxShowHistoryFilterFile.Checked = true;
            this.checkBoxShowHistoryFilterFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowHistoryFilterFile, "checkBoxShowHistoryFilterFile");
            this.checkBoxShowHistoryFilterFile.Name = "checkBoxShowHistoryFilterFile";
            // 
            // checkBoxShowHistoryDiffFile
            // 
            this.checkBoxShowHistoryDiffFile.Checked = true;
            this.checkBoxShowHistoryDiffFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowHistoryDiffFile, "checkBoxShowHistoryDiffFile");
            this.checkBoxShowHistoryDiffFile.Name = "checkBoxShowHistoryDiffFile";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.checkBoxShowLabelDiffFolder);
            this.groupBox5.Controls.Add(this.checkBoxShowHistoryDiffFolder);
            this.groupBox5.Controls.Add(this.checkBoxShowHistoryFilterFolder);
            this.groupBox5.Controls.Add(this.checkBoxShowDiffFolder);
            this.groupBox5.Controls.Add(this.checkBoxShowUndoFolder);
            this.groupBox5.Controls.Add(this.checkBoxShowCheckOutFolder);
            this.groupBox5.Controls.Add(this.checkBoxShowGetLatestFolder);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // checkBoxShowLabelDiffFolder
            // 
            this.checkBoxShowLabelDiffFolder.Checked = true;
            this.checkBoxShowLabelDiffFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowLabelDiffFolder, "checkBoxShowLabelDiffFolder");
            this.checkBoxShowLabelDiffFolder.Name = "checkBoxShowLabelDiffFolder";
            // 
            // checkBoxShowHistoryDiffFolder
            // 
            this.checkBoxShowHistoryDiffFolder.Checked = true;
            this.checkBoxShowHistoryDiffFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowHistoryDiffFolder, "checkBoxShowHistoryDiffFolder");
            this.checkBoxShowHistoryDiffFolder.Name = "checkBoxShowHistoryDiffFolder";
            // 
            // checkBoxShowHistoryFilterFolder
            // 
            this.checkBoxShowHistoryFilterFolder.Checked = true;
            this.checkBoxShowHistoryFilterFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowHistoryFilterFolder, "checkBoxShowHistoryFilterFolder");
            this.checkBoxShowHistoryFilterFolder.Name = "checkBoxShowHistoryFilterFolder";
            // 
            // checkBoxShowDiffFolder
            // 
            this.checkBoxShowDiffFolder.Checked = true;
            this.checkBoxShowDiffFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowDiffFolder, "checkBoxShowDiffFolder");
            this.checkBoxShowDiffFolder.Name = "checkBoxShowDiffFolder";
            // 
            // checkBoxShowUndoFolder
            // 
            this.checkBoxShowUndoFolder.Checked = true;
            this.checkBoxShowUndoFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowUndoFolder, "checkBoxShowUndoFolder");
            this.checkBoxShowUndoFolder.Name = "checkBoxShowUndoFolder";
            // 
            // checkBoxShowCheckOutFolder
            // 
            this.checkBoxShowCheckOutFolder.Checked = true;
            this.checkBoxShowCheckOutFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowCheckOutFolder, "checkBoxShowCheckOutFolder");
            this.checkBoxShowCheckOutFolder.Name = "checkBoxShowCheckOutFolder";
            // 
            // checkBoxShowGetLatestFolder
            // 
            this.checkBoxShowGetLatestFolder.Checked = true;
            this.checkBoxShowGetLatestFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowGetLatestFolder, "checkBoxShowGetLatestFolder");
            this.checkBoxShowGetLatestFolder.Name = "checkBoxShowGetLatestFolder";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // panelColumns
            // 
            this.panelColumns.Controls.Add(this.label3);
            this.panelColumns.Controls.Add(this.checkBox_columnFileType);
            this.panelColumns.Controls.Add(this.checkBox_columnModifiedDate);
            this.panelColumns.Controls.Add(this.checkBox_columnCheckouts);
            this.panelColumns.Controls.Add(this.checkBox_columnStatus);
            this.panelColumns.Controls.Add(this.checkBox_columnCheckoutLocation);
            this.panelColumns.Controls.Add(this.checkBox_columnLocalSize);
            this.panelColumns.Controls.Add(this.checkBox_columnRemoteSize);
            this.panelColumns.Controls.Add(this.checkBox_columnRemoteDate);
            this.panelColumns.Controls.Add(this.checkBox_columnLocalVersion);
            this.panelColumns.Controls.Add(this.checkBox_columnRemoteVersion);
            this.panelColumns.Controls.Add(this.checkBox_columnLocalDate);
            resources.ApplyResources(this.panelColumns, "panelColumns");
            this.panelColumns.Name = "panelColumns";
            // 
            // checkBox_columnFileType
            // 
            resources.ApplyResources(this.checkBox_columnFileType, "checkBox_columnFileType");
            this.checkBox_columnFileType.Name = "checkBox_columnFileType";
            // 
            // checkBox_columnModifiedDate
            // 
            resources.ApplyResources(this.checkBox_columnModifiedDate, "checkBox_columnModifiedDate");
            this.checkBox_columnModifiedDate.Name = "checkBox_columnModifiedDate";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBox_columnCheckouts
            // 
            this.checkBox_columnCheckouts.Checked = true;
            this.checkBox_columnCheckouts.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_columnCheckouts, "checkBox_columnCheckouts");
            this.checkBox_columnCheckouts.Name = "checkBox_columnCheckouts";
            // 
            // checkBox_columnStatus
            // 
            this.checkBox_columnStatus.Checked = true;
            this.checkBox_columnStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_columnStatus, "checkBox_columnStatus");
            this.checkBox_columnStatus.Name = "checkBox_columnStatus";
            // 
            // checkBox_columnCheckoutLocation
            // 
            resources.ApplyResources(this.checkBox_columnCheckoutLocation, "checkBox_columnCheckoutLocation");
            this.checkBox_columnCheckoutLocation.Name = "checkBox_columnCheckoutLocation";
            // 
            // checkBox_columnLocalSize
            // 
            resources.ApplyResources(this.checkBox_columnLocalSize, "checkBox_columnLocalSize");
            this.checkBox_columnLocalSize.Name = "checkBox_columnLocalSize";
            // 
            // checkBox_columnRemoteSize
            // 
            resources.ApplyResources(this.checkBox_columnRemoteSize, "checkBox_columnRemoteSize");
            this.checkBox_columnRemoteSize.Name = "checkBox_columnRemoteSize";
            // 
            // checkBox_columnRemoteDate
            // 
            resources.ApplyResources(this.checkBox_columnRemoteDate, "checkBox_columnRemoteDate");
            this.checkBox_columnRemoteDate.Name = "checkBox_columnRemoteDate";
            // 
            // checkBox_columnLocalVersion
            // 
            this.checkBox_columnLocalVersion.Checked = true;
            this.checkBox_columnLocalVersion.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_columnLocalVersion, "checkBox_columnLocalVersion");
            this.checkBox_columnLocalVersion.Name = "checkBox_columnLocalVersion";
            // 
            // checkBox_columnRemoteVersion
            // 
            this.checkBox_columnRemoteVersion.Checked = true;
            this.checkBox_columnRemoteVersion.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_columnRemoteVersion, "checkBox_columnRemoteVersion");
            this.checkBox_columnRemoteVersion.Name = "checkBox_columnRemoteVersion";
            // 
            // checkBox_columnLocalDate
            // 
            resources.ApplyResources(this.checkBox_columnLocalDate, "checkBox_columnLocalDate");
            this.checkBox_columnLocalDate.Name = "checkBox_columnLocalDate";
            // 
            // panelWarnings
            // 
            this.panelWarnings.Controls.Add(this.label26);
            this.panelWarnings.Controls.Add(this.checkBoxWarnFileAdd);
            this.panelWarnings.Controls.Add(this.checkBoxResolveMerge);
            this.panelWarnings.Controls.Add(this.checkBoxWarnEditBinaryFile);
            this.panelWarnings.Controls.Add(this.checkBoxWarnMergeOnGet);
            this.panelWarnings.Controls.Add(this.checkBoxWarnCheckOutFolder);
            this.panelWarnings.Controls.Add(this.checkBoxWarnCheckInWrongSharePath);
            this.panelWarnings.Controls.Add(this.checkBoxWarnCommitFails);
            resources.ApplyResources(this.panelWarnings, "panelWarnings");
            this.panelWarnings.Name = "panelWarnings";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // checkBoxWarnFileAdd
            // 
            this.checkBoxWarnFileAdd.Checked = true;
            this.checkBoxWarnFileAdd.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxWarnFileAdd, "checkBoxWarnFileAdd");
            this.checkBoxWarnFileAdd.Name = "checkBoxWarnFileAdd";
            // 
            // checkBoxResolveMerge
            // 
            this.checkBoxResolveMerge.Checked = true;
            this.checkBoxResolveMerge.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxResolveMerge, "checkBoxResolveMerge");
            this.checkBoxResolveMerge.Name = "checkBoxResolveMerge";
            // 
            // checkBoxWarnEditBinaryFile
            // 
            this.checkBoxWarnEditBinaryFile.Checked = true;
            this.checkBoxWarnEditBinaryFile.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxWarnEditBinaryFile, "checkBoxWarnEditBinaryFile");
            this.checkBoxWarnEditBinaryFile.Name = "checkBoxWarnEditBinaryFile";
            // 
            // checkBoxWarnMergeOnGet
            // 
            this.checkBoxWarnMergeOnGet.Checked = true;
            this.checkBoxWarnMergeOnGet.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxWarnMergeOnGet, "checkBoxWarnMergeOnGet");
            this.checkBoxWarnMergeOnGet.Name = "checkBoxWarnMergeOnGet";
            // 
            // checkBoxWarnCheckOutFolder
            // 
            this.checkBoxWarnCheckOutFolder.Checked = true;
            this.checkBoxWarnCheckOutFolder.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxWarnCheckOutFolder, "checkBoxWarnCheckOutFolder");
            this.checkBoxWarnCheckOutFolder.Name = "checkBoxWarnCheckOutFolder";
            // 
            // checkBoxWarnCheckInWrongSharePath
            // 
            this.checkBoxWarnCheckInWrongSharePath.Checked = true;
            this.checkBoxWarnCheckInWrongSharePath.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxWarnCheckInWrongSharePath, "checkBoxWarnCheckInWrongSharePath");
            this.checkBoxWarnCheckInWrongSharePath.Name = "checkBoxWarnCheckInWrongSharePath";
            // 
            // checkBoxWarnCommitFails
            // 
            this.checkBoxWarnCommitFails.Checked = true;
            this.checkBoxWarnCommitFails.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxWarnCommitFails, "checkBoxWarnCommitFails");
            this.checkBoxWarnCommitFails.Name = "checkBoxWarnCommitFails";
            // 
            // panelConcurrentStyle
            // 
            this.panelConcurrentStyle.Controls.Add(this.label15);
            this.panelConcurrentStyle.Controls.Add(this.buttonVSS);
            this.panelConcurrentStyle.Controls.Add(this.buttonCVS);
            this.panelConcurrentStyle.Controls.Add(this.checkBoxConcurrentUseChangeSets);
            this.panelConcurrentStyle.Controls.Add(this.checkBoxConcurrentRequireCheckOut);
            this.panelConcurrentStyle.Controls.Add(this.checkBoxConcurrentExclusiveLocks);
            this.panelConcurrentStyle.Controls.Add(this.label16);
            this.panelConcurrentStyle.Controls.Add(this.comboBoxConcurrentMakeWritable);
            resources.ApplyResources(this.panelConcurrentStyle, "panelConcurrentStyle");
            this.panelConcurrentStyle.Name = "panelConcurrentStyle";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // comboBoxConcurrentMakeWritable
            // 
            this.comboBoxConcurrentMakeWritable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxConcurrentMakeWritable, "comboBoxConcurrentMakeWritable");
            this.comboBoxConcurrentMakeWritable.Items.AddRange(new object[] {
            resources.GetString("comboBoxConcurrentMakeWritable.Items"),
            resources.GetString("comboBoxConcurrentMakeWritable.Items1"),
            resources.GetString("comboBoxConcurrentMakeWritable.Items2")});
            this.comboBoxConcurrentMakeWritable.Name = "comboBoxConcurrentMakeWritable";
            this.comboBoxConcurrentMakeWritable.SelectedIndexChanged += new System.EventHandler(this.comboBoxConcurrentMakeWritable_SelectedIndexChanged);
            // 
            // checkBoxConcurrentExclusiveLocks
            // 
            this.checkBoxConcurrentExclusiveLocks.Checked = true;
            this.checkBoxConcurrentExclusiveLocks.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxConcurrentExclusiveLocks, "checkBoxConcurrentExclusiveLocks");
            this.checkBoxConcurrentExclusiveLocks.Name = "checkBoxConcurrentExclusiveLocks";
            this.checkBoxConcurrentExclusiveLocks.CheckedChanged += new System.EventHandler(this.checkBoxConcurrentExclusiveLocks_CheckedChanged);
            // 
            // checkBoxConcurrentRequireCheckOut
            // 
            this.checkBoxConcurrentRequireCheckOut.Checked = true;
            this.checkBoxConcurrentRequireCheckOut.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxConcurrentRequireCheckOut, "checkBoxConcurrentRequireCheckOut");
            this.checkBoxConcurrentRequireCheckOut.Name = "checkBoxConcurrentRequireCheckOut";
            this.checkBoxConcurrentRequireCheckOut.CheckedChanged += new System.EventHandler(this.checkBoxConcurrentRequireCheckOut_CheckedChanged);
            // 
            // checkBoxConcurrentUseChangeSets
            // 
            this.checkBoxConcurrentUseChangeSets.Checked = true;
            this.checkBoxConcurrentUseChangeSets.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxConcurrentUseChangeSets, "checkBoxConcurrentUseChangeSets");
            this.checkBoxConcurrentUseChangeSets.Name = "checkBoxConcurrentUseChangeSets";
            this.checkBoxConcurrentUseChangeSets.CheckedChanged += new System.EventHandler(this.checkBoxConcurrentUseChangeSets_CheckedChanged);
            // 
            // buttonCVS
            // 
            resources.ApplyResources(this.buttonCVS, "buttonCVS");
            this.buttonCVS.Name = "buttonCVS";
            this.buttonCVS.Click += new System.EventHandler(this.buttonCVS_Click);
            // 
            // buttonVSS
            // 
            resources.ApplyResources(this.buttonVSS, "buttonVSS");
            this.buttonVSS.Name = "buttonVSS";
            this.buttonVSS.Click += new System.EventHandler(this.buttonVSS_Click);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // panelNetworkSettings
            // 
            this.panelNetworkSettings.Controls.Add(this.checkBoxExpectContinue);
            this.panelNetworkSettings.Controls.Add(this.checkBoxRequestDBRepositoryDelta);
            this.panelNetworkSettings.Controls.Add(this.groupBox7);
            this.panelNetworkSettings.Controls.Add(this.checkBox_UseHTTP11);
            resources.ApplyResources(this.panelNetworkSettings, "panelNetworkSettings");
            this.panelNetworkSettings.Name = "panelNetworkSettings";
            // 
            // checkBoxExpectContinue
            // 
            resources.ApplyResources(this.checkBoxExpectContinue, "checkBoxExpectContinue");
            this.checkBoxExpectContinue.Name = "checkBoxExpectContinue";
            // 
            // checkBoxRequestDBRepositoryDelta
            // 
            resources.ApplyResources(this.checkBoxRequestDBRepositoryDelta, "checkBoxRequestDBRepositoryDelta");
            this.checkBoxRequestDBRepositoryDelta.Name = "checkBoxRequestDBRepositoryDelta";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.rbUseNoProxy);
            this.groupBox7.Controls.Add(this.rbUseSystemProxy);
            this.groupBox7.Controls.Add(this.rbUseManualProxy);
            this.groupBox7.Controls.Add(this.label23);
            this.groupBox7.Controls.Add(this.proxyServer);
            this.groupBox7.Controls.Add(this.label24);
            this.groupBox7.Controls.Add(this.proxyPort);
            this.groupBox7.Controls.Add(this.label25);
            this.groupBox7.Controls.Add(this.resetProxyUser);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // resetProxyUser
            // 
            resources.ApplyResources(this.resetProxyUser, "resetProxyUser");
            this.resetProxyUser.Name = "resetProxyUser";
            this.resetProxyUser.Click += new System.EventHandler(this.resetProxyUser_Click);
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // rbUseSystemProxy
            // 
            this.rbUseSystemProxy.Checked = true;
            resources.ApplyResources(this.rbUseSystemProxy, "rbUseSystemProxy");
            this.rbUseSystemProxy.Name = "rbUseSystemProxy";
            this.rbUseSystemProxy.TabStop = true;
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // proxyPort
            // 
            resources.ApplyResources(this.proxyPort, "proxyPort");
            this.proxyPort.Name = "proxyPort";
            // 
            // proxyServer
            // 
            resources.ApplyResources(this.proxyServer, "proxyServer");
            this.proxyServer.Name = "proxyServer";
            // 
            // rbUseNoProxy
            // 
            resources.ApplyResources(this.rbUseNoProxy, "rbUseNoProxy");
            this.rbUseNoProxy.Name = "rbUseNoProxy";
            // 
            // rbUseManualProxy
            // 
            resources.ApplyResources(this.rbUseManualProxy, "rbUseManualProxy");
            this.rbUseManualProxy.Name = "rbUseManualProxy";
            this.rbUseManualProxy.CheckedChanged += new System.EventHandler(this.rbUseManualProxy_CheckedChanged);
            // 
            // checkBox_UseHTTP11
            // 
            resources.ApplyResources(this.checkBox_UseHTTP11, "checkBox_UseHTTP11");
            this.checkBox_UseHTTP11.Name = "checkBox_UseHTTP11";
            // 
            // panelLocale
            // 
            this.panelLocale.Controls.Add(this.label14);
            this.panelLocale.Controls.Add(this.radioButtonLocaleUseDefault);
            this.panelLocale.Controls.Add(this.radioButtonLocaleUseCustom);
            this.panelLocale.Controls.Add(this.comboBoxLocale);
            resources.ApplyResources(this.panelLocale, "panelLocale");
            this.panelLocale.Name = "panelLocale";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // comboBoxLocale
            // 
            this.comboBoxLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxLocale, "comboBoxLocale");
            this.comboBoxLocale.Name = "comboBoxLocale";
            // 
            // radioButtonLocaleUseCustom
            // 
            resources.ApplyResources(this.radioButtonLocaleUseCustom, "radioButtonLocaleUseCustom");
            this.radioButtonLocaleUseCustom.Name = "radioButtonLocaleUseCustom";
            this.radioButtonLocaleUseCustom.CheckedChanged += new System.EventHandler(this.radioButtonLocaleUseCustom_CheckedChanged);
            // 
            // radioButtonLocaleUseDefault
            // 
            this.radioButtonLocaleUseDefault.Checked = true;
            resources.ApplyResources(this.radioButtonLocaleUseDefault, "radioButtonLocaleUseDefault");
            this.radioButtonLocaleUseDefault.Name = "radioButtonLocaleUseDefault";
            this.radioButtonLocaleUseDefault.TabStop = true;
            // 
            // FormOptions
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.treeViewOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOptions";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Activated += new System.EventHandler(this.FormOptions_Activated);
            this.Closed += new System.EventHandler(this.FormOptions_Closed);
            this.Load += new System.EventHandler(this.FormOptions_Load);
            this.groupBox1.ResumeLayout(false);
            this.panelGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRefreshInterval)).EndInit();
            this.panelCheckIn.ResumeLayout(false);
            this.groupBoxBranchOptions.ResumeLayout(false);
            this.groupBoxCheckInOptions.ResumeLayout(false);
            this.panelShelve.ResumeLayout(false);
            this.panelLocalFiles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxCRCSize)).EndInit();
            this.panelCacheLocation.ResumeLayout(false);
            this.groupCacheLocation.ResumeLayout(false);
            this.groupCacheLocation.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBaselines)).EndInit();
            this.panelBackupLocation.ResumeLayout(false);
            this.groupBoxBackupLocation.ResumeLayout(false);
            this.groupBoxBackupLocation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackups)).EndInit();
            this.panelDiffMerge.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.panelHistoryLabels.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQueryFetchRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQueryMaxRows)).EndInit();
            this.panelNotificationOptions.ResumeLayout(false);
            this.panelNotificationOptions.PerformLayout();
            this.gbNotifyEmailOptions.ResumeLayout(false);
            this.gbNotifyEmailOptions.PerformLayout();
            this.gbNotifyAppOptions.ResumeLayout(false);
            this.gbNotifyAppOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNotifyAppRefresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNotifyAppDetailsThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNotifyAppLimit)).EndInit();
            this.panelNotificationSourceControlEvents.ResumeLayout(false);
            this.tabNotifySCCEvents.ResumeLayout(false);
            this.tpNotifySCCPaths.ResumeLayout(false);
            this.tpNotifySCCEvents.ResumeLayout(false);
            this.tpNotifySCCEvents.PerformLayout();
            this.panelNotificationsWorkItemEvents.ResumeLayout(false);
            this.tabNotifyWITEvents.ResumeLayout(false);
            this.tpNotifyWITProjects.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tlvNotifyWITProjects)).EndInit();
            this.tpNotifyWITEvents.ResumeLayout(false);
            this.tpNotifyWITEvents.PerformLayout();
            this.panelIntegration.ResumeLayout(false);
            this.panelIntegrationAxosoftOnTime.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.groupBox13.ResumeLayout(false);
            this.groupBox13.PerformLayout();
            this.panelIntegrationDorlaRenWorkItems.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.panelExternalPrograms.ResumeLayout(false);
            this.groupBoxViewer.ResumeLayout(false);
            this.groupBoxViewer.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panelCustomExternalPrograms.ResumeLayout(false);
            this.panelCommandDialogs.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.panelColumns.ResumeLayout(false);
            this.panelWarnings.ResumeLayout(false);
            this.panelConcurrentStyle.ResumeLayout(false);
            this.panelNetworkSettings.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.panelLocale.ResumeLayout(false);
            this.ResumeLayout(false);

        }
	}
}
