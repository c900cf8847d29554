/*
 * Holds the state of an options dialog derived from FormDialogBase: integer codes named for option
 * nodes and sub-nodes, registry key names and paths for the source-control provider, fixed display
 * strings for notification choices and for custom external program usages, a few flags and saved
 * values, and a reference for each child control. The one member with behaviour is IDEDisconnect,
 * which reads its check box afresh on every call instead of keeping a copy. The code groups each
 * start at zero, so equal numbers recur across groups and a code means something only inside its
 * own group.
 */
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Management;
using VaultLib;

namespace VaultClientPresentationLib
{
	public partial class FormOptions : FormDialogBase
	{
		/// <summary>
		/// Fifteen top-level codes, 0 through 14, each used once with no gaps, so the last one is
		/// one less than the count. Because they are private const, the compiler substitutes the
		/// literal wherever a name is used, so renumbering one changes every comparison written
		/// with that name but not any number that was saved or computed elsewhere.
		/// </summary>
		private const int NODE_GENERAL                      = 0;
		private const int NODE_CHECKIN                      = 1;
        private const int NODE_SHELVE                       = 2;
		private const int NODE_LOCAL_FILES                  = 3;
		private const int NODE_DIFF_MERGE                   = 4;
		private const int NODE_HISTORY_LABELS               = 5;
		private const int NODE_NOTIFICATION_OPTIONS         = 6;
        private const int NODE_INTEGRATION_COMPONENTS       = 7;
        private const int NODE_EXTERNAL_PROGRAMS            = 8;
        private const int NODE_CUSTOM_EXTERNAL_PROGRAMS     = 9;
        private const int NODE_COMMAND_DIALOGS              = 10;
		private const int NODE_COLUMNS                      = 11;
		private const int NODE_WARNINGS                     = 12;
		private const int NODE_CONCURRENT_STYLE             = 13;
		/// <summary>
		/// Highest top-level code, so a new code after it would be 15 to keep the run unbroken.
		/// </summary>
		private const int NODE_NETWORK_SETTINGS             = 14;

		/// <summary>
		/// Sub-node codes restart at 0: NODE_CACHE_LOCATION equals NODE_GENERAL and
		/// NODE_BACKUP_LOCATION equals NODE_CHECKIN, so a value from this pair can only be told
		/// apart from a top-level code by knowing which level it came from.
		/// </summary>
		private const int NODE_CACHE_LOCATION  = 0;
		private const int NODE_BACKUP_LOCATION = 1;

        /// <summary>
        /// A second pair restarting at 0 and 1, numerically equal to the cache and backup pair
        /// above; the same value names a different node depending on the group it is read against.
        /// </summary>
        private const int NODE_NOTIFICATION_SCC_EVENTS          = 0;
        private const int NODE_NOTIFICATION_WIT_EVENTS          = 1;

        /// <summary>
        /// A third pair with the same 0 and 1 values. With these three pairs, the value 1 alone
        /// matches four names: NODE_CHECKIN, NODE_BACKUP_LOCATION, NODE_NOTIFICATION_WIT_EVENTS and
        /// NODE_INTEGRATION_COMPONENT_DORLAREN.
        /// </summary>
        private const int NODE_INTEGRATION_COMPONENT_ONTIME      = 0;
        private const int NODE_INTEGRATION_COMPONENT_DORLAREN  = 1;
		
		// Source Control Provider registry key
		private const string PROVIDERREGKEY = "ProviderRegKey";
		/// <summary>
		/// A different name from PROVIDERREGKEY, so an entry stored under this name stays separate
		/// from one stored under the other, and writing one does not overwrite the other.
		/// </summary>
		private const string PROVIDERREGKEY_BSG = "ProviderRegKey_BeforeVault";
		/// <summary>
		/// The @ verbatim prefix keeps each backslash literal, giving a subkey path with single
		/// separators; no hive is named in the string, so the root it lies under depends on the
		/// RegistryKey it is opened from.
		/// </summary>
		private const string SCCPROVIDERKEY = @"SOFTWARE\SourceCodeControlProvider";
		/// <summary>
		/// Spelled with 'Software' where the line above uses 'SOFTWARE'; registry key names are
		/// case-insensitive, so both spellings reach the same key under a given root.
		/// </summary>
		private const string VS2005_USERDEFAULTPROVIDER = @"Software\Microsoft\VisualStudio\8.0\CurrentSourceControlProvider";

        // Notification event names
        private const string NOTIFY_WIT_PROJECT_ALL_PROJECTS_TITLE = "All Projects";
        /// <summary>
        /// Compile-time English strings. As constants they stay the same whatever locale the dialog
        /// is set to, and any text compared with them must match exactly, since == on C# strings is
        /// ordinal and case-sensitive.
        /// </summary>
        private const string NOTIFY_WIT_PROJECT_NO_ITEMS = "No items";
        private const string NOTIFY_WIT_PROJECT_ALL_ITEMS = "All items";
        private const string NOTIFY_WIT_PROJECT_MY_ITEMS = "Items assigned to me";

        // Axosoft OnTime Related
        private const string AXOSOFT_ONTIME_DUMMY_PWD = "\b|DUMB-PWD\t|\n";

        // Custom External App Usages/Prefixes
        private const string CUSTOM_EXTERNALAPP_FILETYPES_PREFIX     = "File Types";
        /// <summary>
        /// Four usage prefixes. View/Edit is the only one containing a slash, which matters
        /// wherever the prefix text ends up inside a path, where a slash separates segments.
        /// </summary>
        private const string CUSTOM_EXTERNALAPP_VIEWEDIT_PREFIX      = "View/Edit";
        private const string CUSTOM_EXTERNALAPP_DIFF_PREFIX          = "Diff";
        private const string CUSTOM_EXTERNALAPP_MERGE_PREFIX         = "Merge";

        /// <summary>
        /// Both flags start false, as every bool field does in C#, until code assigns them.
        /// </summary>
        private bool _activated;
        private bool bDefaultSCCProvider;
        /// <summary>
        /// A public nested enum, so code outside the form can name where the dialog was opened
        /// from; fromParent is the first member and therefore has the value 0.
        /// </summary>
        public enum OptionsOrigin { fromParent, fromVaultInstance, VsipWindow };
        /// <summary>
        /// Holds the origin for this instance. Until it is assigned it is 0, which is fromParent,
        /// so an unset origin behaves exactly like fromParent.
        /// </summary>
        private OptionsOrigin _optionsOrigin;
        /// <summary>
        /// Fully qualified because no using directive brings in VaultClientOperationsLib.
        /// </summary>
        private VaultClientOperationsLib.UserOptions StartOptions;
        /// <summary>
        /// Cursor is a class, so this field is null until assigned.
        /// </summary>
        private Cursor _curOrig;

        /// <summary>
        /// The VaultLib prefix names the same type that the using VaultLib directive already makes
        /// visible.
        /// </summary>
        private VaultLib.NotificationCriteriaOptions _ncoNotificationOptions;

		/// <summary>
		/// Control references: each is null until assigned, so reading a property such as Checked
		/// or Text through one before then throws NullReferenceException.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel panelLocale;
		private System.Windows.Forms.RadioButton radioButtonLocaleUseDefault;
		private System.Windows.Forms.RadioButton radioButtonLocaleUseCustom;
		private System.Windows.Forms.ComboBox comboBoxLocale;
        private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TreeView treeViewOptions;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private GUIClientInstance _gci;
        /// <summary>
        /// An ImageList holds images by index and by key, and a linked control shows an image by
        /// that same index or key, so reordering the images changes which picture each linked item
        /// shows.
        /// </summary>
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel panelIntegration;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Panel panelShelve;
        private System.Windows.Forms.CheckBox checkBoxUnshelveAutoDelete;
        private System.Windows.Forms.CheckBox checkBoxShelveUndoChanges;
        private System.Windows.Forms.Panel panelLocalFiles;
        private System.Windows.Forms.CheckBox checkBoxPerformDeletes;
        private System.Windows.Forms.ComboBox comboBoxMaxCRCSizeUnits;
        /// <summary>
        /// NumericUpDown.Value is a decimal kept between Minimum and Maximum. Setting it outside
        /// that range throws ArgumentOutOfRangeException, and storing it in an int needs an
        /// explicit cast that drops any fraction; for example, 2.7 becomes 2.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDownMaxCRCSize;
        private System.Windows.Forms.CheckBox checkBoxMaxCRCSize;
        private System.Windows.Forms.CheckBox checkBoxUseCRCs;
        /// <summary>
        /// A ComboBox reports SelectedIndex -1 and SelectedItem null when nothing is chosen, so
        /// code that reads a choice from these combo boxes must allow for that case.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxOverrideNativeEOL;
        private System.Windows.Forms.Label labelOverrideNative;
        private System.Windows.Forms.ComboBox comboBoxUndoCheckOut;
        private System.Windows.Forms.Label labelUndoCheckOut;
        /// <summary>
        /// checkBoxSaveBackups and checkBoxSaveBackupFromLocPanel, further down, are separate
        /// controls; checking one leaves the other as it was unless code copies the state across.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxSaveBackups;
        private System.Windows.Forms.CheckBox checkBoxPromptForOverwrite;
        private System.Windows.Forms.ComboBox comboBoxMerge;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxFileTime;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboBoxMakeWritable;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxDeleteLocally;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panelCacheLocation;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.GroupBox groupCacheLocation;
        private System.Windows.Forms.Button buttonResetRepositoryCache;
        private System.Windows.Forms.Button buttonOpenCacheFolder;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.NumericUpDown numericUpDownBaselines;
        private System.Windows.Forms.Label lblPerFile;
        private System.Windows.Forms.CheckBox checkBoxLimitBaselines;
        /// <summary>
        /// With the default AutoCheck, checking a RadioButton clears every other RadioButton in the
        /// same parent container, so only one per container can be on. Buttons in different
        /// containers do not affect each other.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonInCacheFolder;
        private System.Windows.Forms.RadioButton radioButtonInWF;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.RadioButton radioButtonLocalSettings;
        private System.Windows.Forms.Button buttonBrowseCacheLoc;
        private System.Windows.Forms.TextBox textBoxCacheLocation;
        private System.Windows.Forms.RadioButton radioButtonCustomCacheLoc;
        private System.Windows.Forms.Panel panelBackupLocation;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.GroupBox groupBoxBackupLocation;
        private System.Windows.Forms.NumericUpDown numericUpDownBackups;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.CheckBox checkBoxLimitBackups;
        private System.Windows.Forms.Button buttonBrowseBackupLoc;
        private System.Windows.Forms.TextBox textBoxBackupLocation;
        private System.Windows.Forms.RadioButton radioButtonCustomBackupLoc;
        private System.Windows.Forms.RadioButton radioButtonBackupInWF;
        private System.Windows.Forms.CheckBox checkBoxSaveBackupFromLocPanel;
        private System.Windows.Forms.Panel panelHistoryLabels;
        private System.Windows.Forms.ComboBox comboBoxLabelDiff;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.CheckBox checkBoxQueryRecursively;
        private System.Windows.Forms.NumericUpDown numericUpDownQueryFetchRows;
        private System.Windows.Forms.NumericUpDown numericUpDownQueryMaxRows;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxHistoryDiff;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Panel panelIntegrationAxosoftOnTime;
        private System.Windows.Forms.CheckBox chkOnTimeEnable;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.GroupBox groupBox13;
        private System.Windows.Forms.Label lblOnTimeVaultURLExample;
        private System.Windows.Forms.TextBox txtOnTimeVaultURL;
        private System.Windows.Forms.RadioButton rbOnTimeVaultURLVaultConnection;
        private System.Windows.Forms.Label lblOnTimeVaultURLInfo;
        private System.Windows.Forms.RadioButton rbOnTimeVaultURLSpecificURL;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.TextBox txtOnTimeServerURL;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.TextBox txtOnTimeLoginId;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox txtOnTimePassword;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.TextBox txtOnTimeSecurityToken;
        private System.Windows.Forms.Button btnOnTimeTestConnection;
        private System.Windows.Forms.Button btnOnTimeAdvancedSettings;
        private System.Windows.Forms.Panel panelIntegrationDorlaRenWorkItems;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.CheckBox chkVaultProEnable;
        private System.Windows.Forms.Label lblVaultProMarkItemCompleted;
        private System.Windows.Forms.ComboBox cboVaultProMarkItemCompleted;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Panel panelExternalPrograms;
        private System.Windows.Forms.GroupBox groupBoxViewer;
        private System.Windows.Forms.Button buttonViewBrowser;
        private System.Windows.Forms.TextBox textBoxViewer;
        private System.Windows.Forms.RadioButton radioButtonViewerUseCustom;
        private System.Windows.Forms.RadioButton radioButtonViewerDefault;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonEditorBrowse;
        private System.Windows.Forms.TextBox textBoxEditorCustom;
        private System.Windows.Forms.RadioButton radioButtonEditorUseCustom;
        private System.Windows.Forms.RadioButton radioButtonEditorUseDefault;
        private System.Windows.Forms.Panel panelCustomExternalPrograms;
        /// <summary>
        /// A second TreeView, separate from treeViewOptions. Each has its own Nodes and
        /// SelectedNode, so selecting in one does not change the other.
        /// </summary>
        private System.Windows.Forms.TreeView tvCustomExternalPrograms;
        private System.Windows.Forms.Button btnCustomExternalProgramAdd;
        private System.Windows.Forms.Button btnCustomExternalProgramEdit;
        private System.Windows.Forms.Button btnCustomExternalProgramDelete;
        /// <summary>
        /// Nine file-level check boxes are declared after groupBox4 and seven folder-level ones
        /// after groupBox5. Declaration order does not decide which container a control sits in;
        /// its Parent does.
        /// </summary>
        private System.Windows.Forms.Panel panelCommandDialogs;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox checkBoxShowLabelDiffFile;
        private System.Windows.Forms.CheckBox checkBoxShowDiffFile;
        private System.Windows.Forms.CheckBox checkBoxShowEdit;
        private System.Windows.Forms.CheckBox checkBoxShowCheckOutFile;
        private System.Windows.Forms.CheckBox checkBoxShowGetLatestFile;
        private System.Windows.Forms.CheckBox checkBoxShowUndoFile;
        private System.Windows.Forms.CheckBox checkBoxShowView;
        private System.Windows.Forms.CheckBox checkBoxShowHistoryFilterFile;
        private System.Windows.Forms.CheckBox checkBoxShowHistoryDiffFile;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox checkBoxShowLabelDiffFolder;
        private System.Windows.Forms.CheckBox checkBoxShowHistoryDiffFolder;
        private System.Windows.Forms.CheckBox checkBoxShowHistoryFilterFolder;
        private System.Windows.Forms.CheckBox checkBoxShowDiffFolder;
        private System.Windows.Forms.CheckBox checkBoxShowUndoFolder;
        private System.Windows.Forms.CheckBox checkBoxShowCheckOutFolder;
        private System.Windows.Forms.CheckBox checkBoxShowGetLatestFolder;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel panelWarnings;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.CheckBox checkBoxWarnFileAdd;
        private System.Windows.Forms.CheckBox checkBoxResolveMerge;
        private System.Windows.Forms.CheckBox checkBoxWarnEditBinaryFile;
        private System.Windows.Forms.CheckBox checkBoxWarnMergeOnGet;
        private System.Windows.Forms.CheckBox checkBoxWarnCheckOutFolder;
        private System.Windows.Forms.CheckBox checkBoxWarnCheckInWrongSharePath;
        private System.Windows.Forms.CheckBox checkBoxWarnCommitFails;
        /// <summary>
        /// These concurrent-style controls have same-named counterparts declared elsewhere in the
        /// class: checkBoxExclusiveLocks, checkBoxRequireCheckOut, checkBoxUseChangeSets and
        /// comboBoxMakeWritable. They are distinct objects, so any agreement between a pair has to
        /// be kept by code.
        /// </summary>
        private System.Windows.Forms.Panel panelConcurrentStyle;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox comboBoxConcurrentMakeWritable;
        private System.Windows.Forms.CheckBox checkBoxConcurrentExclusiveLocks;
        private System.Windows.Forms.CheckBox checkBoxConcurrentRequireCheckOut;
        private System.Windows.Forms.CheckBox checkBoxConcurrentUseChangeSets;
        private System.Windows.Forms.Button buttonCVS;
        private System.Windows.Forms.Button buttonVSS;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Panel panelNetworkSettings;
        private System.Windows.Forms.CheckBox checkBoxExpectContinue;
        private System.Windows.Forms.CheckBox checkBoxRequestDBRepositoryDelta;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Button resetProxyUser;
        private System.Windows.Forms.Label label25;
        /// <summary>
        /// Three proxy choices: system, none and manual. If they share one parent, AutoCheck leaves
        /// exactly one of them on after a click.
        /// </summary>
        private System.Windows.Forms.RadioButton rbUseSystemProxy;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label23;
        /// <summary>
        /// The port is free text in a TextBox, not a number control, so the control itself places
        /// no limit on it. Turning it into a port number requires parsing and a check against the
        /// range 0 to 65535.
        /// </summary>
        private System.Windows.Forms.TextBox proxyPort;
        private System.Windows.Forms.TextBox proxyServer;
        private System.Windows.Forms.RadioButton rbUseNoProxy;
        private System.Windows.Forms.RadioButton rbUseManualProxy;
        private System.Windows.Forms.CheckBox checkBox_UseHTTP11;
        private System.Windows.Forms.Panel panelGeneral;
        private System.Windows.Forms.CheckBox chkCheckBoxSelection;
        private System.Windows.Forms.CheckBox chkMinimizeToTray;
        private System.Windows.Forms.CheckBox checkBoxShowGhostFolders;
        private System.Windows.Forms.CheckBox checkBoxShowGhostFiles;
        private System.Windows.Forms.CheckBox checkBoxVersionCheck;
        private System.Windows.Forms.CheckBox checkBoxDisplaySnapshots;
        private System.Windows.Forms.CheckBox checkBoxDisplayCloaks;
        private System.Windows.Forms.CheckBox chkBoxIDEDisconnect;
        private System.Windows.Forms.CheckBox chkIDEDisplayGetLatest;
        private System.Windows.Forms.CheckBox checkBoxSccProvider;
        private System.Windows.Forms.CheckBox checkBoxExclusiveLocks;
        /// <summary>
        /// The refresh interval comes from a NumericUpDown, so it is read as a decimal bounded by
        /// that control's own Minimum and Maximum.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDownRefreshInterval;
        private System.Windows.Forms.CheckBox checkBoxShowTips;
        private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxAutoRefresh;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxDoubleClick;
        private System.Windows.Forms.CheckBox checkBoxActRecursively;
        private System.Windows.Forms.Panel panelCheckIn;
        private System.Windows.Forms.GroupBox groupBoxBranchOptions;
        private System.Windows.Forms.RadioButton radioButtonUseSourceModTime;
        private System.Windows.Forms.RadioButton radioButtonUseCurrentTime;
        private System.Windows.Forms.Label labelModTime;
        private System.Windows.Forms.GroupBox groupBoxCheckInOptions;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxUnchangedFiles;
        private System.Windows.Forms.CheckBox checkBoxRequireCheckOut;
        private System.Windows.Forms.CheckBox checkBoxUseChangeSets;
        private System.Windows.Forms.CheckBox checkBoxRemoveLocal;
        private System.Windows.Forms.CheckBox checkBoxKeepCheckedOut;
        private System.Windows.Forms.Panel panelDiffMerge;
        private System.Windows.Forms.ComboBox comboBoxWorkingDiff;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox textBox_GuiMerge_Args;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Button buttonBrowseGuiMergeExe;
        private System.Windows.Forms.TextBox textBox_GuiMerge_Exe;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox textBoxDiffArguments;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Button buttonDiffBrowse;
        private System.Windows.Forms.TextBox textBoxDiffCustom;
        private System.Windows.Forms.CheckBox checkBoxFolderDiff;
        /// <summary>
        /// Eleven column check boxes follow. Each keeps its own Checked state, independent of the
        /// others.
        /// </summary>
        private System.Windows.Forms.Panel panelColumns;
        private System.Windows.Forms.CheckBox checkBox_columnFileType;
        private System.Windows.Forms.CheckBox checkBox_columnModifiedDate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBox_columnCheckouts;
        private System.Windows.Forms.CheckBox checkBox_columnStatus;
        private System.Windows.Forms.CheckBox checkBox_columnCheckoutLocation;
        private System.Windows.Forms.CheckBox checkBox_columnLocalSize;
        private System.Windows.Forms.CheckBox checkBox_columnRemoteSize;
        private System.Windows.Forms.CheckBox checkBox_columnRemoteDate;
        private System.Windows.Forms.CheckBox checkBox_columnLocalVersion;
        private System.Windows.Forms.CheckBox checkBox_columnRemoteVersion;
        private System.Windows.Forms.CheckBox checkBox_columnLocalDate;
        private System.Windows.Forms.Panel panelNotificationsWorkItemEvents;
        private System.Windows.Forms.Panel panelNotificationSourceControlEvents;
        private System.Windows.Forms.Panel panelNotificationOptions;
        private System.Windows.Forms.GroupBox gbNotifyEmailOptions;
        private System.Windows.Forms.CheckBox chkNotifyEnableApp;
        private System.Windows.Forms.GroupBox gbNotifyAppOptions;
        private System.Windows.Forms.CheckBox chkNotifyEnableEmail;
        private System.Windows.Forms.TextBox txtNotifyEmailAddress;
        private System.Windows.Forms.Label lblNotifyEmailAddress;
        private System.Windows.Forms.CheckBox chkNotifyEmailDigest;
        private System.Windows.Forms.Label lblNotifyAppRefresh;
        /// <summary>
        /// Three NumericUpDown settings for app notifications (refresh, details threshold and
        /// limit). Like the other numeric controls, they return decimals.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numNotifyAppRefresh;
        private System.Windows.Forms.Label lblNotifyAppRefreshMin;
        private System.Windows.Forms.Label lblNotifyAppDetailsThreshold;
        private System.Windows.Forms.NumericUpDown numNotifyAppDetailsThreshold;
        private System.Windows.Forms.Label lblNotifyAppLimit;
        private System.Windows.Forms.NumericUpDown numNotifyAppLimit;
        /// <summary>
        /// Two TabPages are declared beside each notification TabControl. A control on a page that
        /// is not showing still holds its value and can be read.
        /// </summary>
        private System.Windows.Forms.TabControl tabNotifySCCEvents;
        private System.Windows.Forms.TabPage tpNotifySCCEvents;
        /// <summary>
        /// Fifteen source-control event check boxes are declared in all, two of them after the
        /// paths page and check-all button fields. Declaration order has no effect on layout.
        /// </summary>
        private System.Windows.Forms.CheckBox chkNotifySCCSnapshot;
        private System.Windows.Forms.CheckBox chkNotifySCCPropertyChange;
        private System.Windows.Forms.CheckBox chkNotifySCCPinUnpin;
        private System.Windows.Forms.CheckBox chkNotifySCCMove;
        private System.Windows.Forms.CheckBox chkNotifySCCDelete;
        private System.Windows.Forms.CheckBox chkNotifySCCBranch;
        private System.Windows.Forms.CheckBox chkNotifySCCObliterate;
        private System.Windows.Forms.CheckBox chkNotifySCCRename;
        private System.Windows.Forms.CheckBox chkNotifySCCAdd;
        private System.Windows.Forms.CheckBox chkNotifySCCShare;
        private System.Windows.Forms.CheckBox chkNotifySCCUndelete;
        private System.Windows.Forms.CheckBox chkNotifySCCRollback;
        private System.Windows.Forms.CheckBox chkNotifySCCModifyCheckin;
        private System.Windows.Forms.TabPage tpNotifySCCPaths;
        private System.Windows.Forms.Button btnNotifySCCCheckAll;
        private System.Windows.Forms.CheckBox chkNotifySCCLoginLogout;
        private System.Windows.Forms.CheckBox chkNotifySCCCheckoutUndo;
        private VaultClientUILib.SmartListView lvNotifySCCPaths;
        private System.Windows.Forms.ColumnHeader colNotifySCCPaths;
        private System.Windows.Forms.Button btnNotifySCCDeletePaths;
        private System.Windows.Forms.Button btnNotifySCCAddPath;
        private System.Windows.Forms.Label lblNotifySCCEvents;
        private System.Windows.Forms.Label lblNotifyWITEvents;
        /// <summary>
        /// Thirteen work-item event check boxes follow, two fewer than the fifteen for
        /// source-control events.
        /// </summary>
        private System.Windows.Forms.Button btnNotifyWITCheckAll;
        private System.Windows.Forms.CheckBox chkNotifyWITLoginLogout;
        private System.Windows.Forms.CheckBox chkNotifyWITAddItem;
        private System.Windows.Forms.CheckBox chkNotifyWITModifyItem;
        private System.Windows.Forms.CheckBox chkNotifyWITDeleteItem;
        private System.Windows.Forms.CheckBox chkNotifyWITDeleteComment;
        private System.Windows.Forms.CheckBox chkNotifyWITAddComment;
        private System.Windows.Forms.CheckBox chkNotifyWITModifyComment;
        private System.Windows.Forms.CheckBox chkNotifyWITDeleteAttachment;
        private System.Windows.Forms.CheckBox chkNotifyWITAddAttachment;
        private System.Windows.Forms.CheckBox chkNotifyWITModifyAttachment;
        private System.Windows.Forms.CheckBox chkNotifyWITAddTimeLogEntry;
        private System.Windows.Forms.CheckBox chkNotifyWITModifyTimeLogEntry;
        private System.Windows.Forms.CheckBox chkNotifyWITDeleteTimeLogEntry;
        private System.Windows.Forms.CheckBox chkNotifyEmailHtml;
        private System.Windows.Forms.CheckBox chkNotifySuppressSelfGeneratedItems;
        private System.Windows.Forms.TabControl tabNotifyWITEvents;
        private System.Windows.Forms.TabPage tpNotifyWITEvents;
        private System.Windows.Forms.TabPage tpNotifyWITProjects;
        /// <summary>
        /// An IContainer disposes every component added to it when it is disposed, so components
        /// registered here are released together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Two TreeListColumn fields, one for project names and one for the assigned-to-me setting.
        /// A column shows data only after it is added to a tree list's Columns collection.
        /// </summary>
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcNotifyWITProjectName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcNotifyWITProjectAssignedToMe;
        private VaultClientUILib.SGXtraTreeList tlvNotifyWITProjects;
        private System.Windows.Forms.Label lblNotifySCCWarning;
        private System.Windows.Forms.Label lblNotifyWITWarning;

        /// <summary>
        /// Reads chkBoxIDEDisconnect.Checked on every call and keeps no copy, so the result follows
        /// the box as it stands at that moment. With no setter, code outside the class can only
        /// read it. Example: open the dialog with the box clear and tick it; the next read returns
        /// true even before OK is pressed.
        /// </summary>
        public  bool    IDEDisconnect       { get { return chkBoxIDEDisconnect.Checked; } }
    }
}
