namespace VaultClientPresentationLib {
    partial class FormMergeBranchWizard {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMergeBranchWizard));
            this.wizard1 = new ActiproSoftware.Wizard.Wizard();
            this.wizardWelcomePage1 = new ActiproSoftware.Wizard.WizardWelcomePage();
            this.tableLayoutPanelWelcomePage = new System.Windows.Forms.TableLayoutPanel();
            this.chkOnlyShowWelcomeWithShift = new System.Windows.Forms.CheckBox();
            this.chkAutoAdvanceSteps = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.wizardPage_Origin = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelOrigin = new System.Windows.Forms.TableLayoutPanel();
            this.label_OriginFolder = new System.Windows.Forms.Label();
            this.panel_OriginFolderTree = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.wizardPage_Target = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelTarget = new System.Windows.Forms.TableLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_TargetFolderTree = new System.Windows.Forms.Panel();
            this.label_TargetFolder = new System.Windows.Forms.Label();
            this.wizardPage_SelectChanges = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelSelectChanges = new System.Windows.Forms.TableLayoutPanel();
            this.listView_SelectChanges = new System.Windows.Forms.ListView();
            this.columnHeader7 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader8 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ilSelectChanges = new System.Windows.Forms.ImageList(this.components);
            this.gbRetrievalOptions = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelSelectChangesRetrievalOptions = new System.Windows.Forms.TableLayoutPanel();
            this.rbRetrieveLastMergeMarker = new System.Windows.Forms.RadioButton();
            this.btnRetrieve = new System.Windows.Forms.Button();
            this.rbRetrieveAllVersions = new System.Windows.Forms.RadioButton();
            this.flowLayoutPanelSelectChanges_IncludePastDays = new System.Windows.Forms.FlowLayoutPanel();
            this.rbRetrieveNumberDays = new System.Windows.Forms.RadioButton();
            this.lblRetrieveNumberDays = new System.Windows.Forms.Label();
            this.updnRetrieveNumberDays = new System.Windows.Forms.NumericUpDown();
            this.chkRetrieveLabels = new System.Windows.Forms.CheckBox();
            this.textBox_SelectChanges = new System.Windows.Forms.TextBox();
            this.chkCreateMergeMarker = new System.Windows.Forms.CheckBox();
            this.chkRetrieveShowAllMergeMarkers = new System.Windows.Forms.CheckBox();
            this.wizardPage_Retrieve_Analyze_SelectedChanges = new ActiproSoftware.Wizard.WizardPage();
            this.textBox_RetrieveSelectedChanges = new System.Windows.Forms.TextBox();
            this.wizardPage_Moves = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelMoves = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_Moves = new System.Windows.Forms.TextBox();
            this.listView_Moves = new VaultClientUILib.SortedListViewEx();
            this.column_Moves_Proceed = new System.Windows.Forms.ColumnHeader();
            this.column_Moves_Operation = new System.Windows.Forms.ColumnHeader();
            this.column_Moves_BranchItem = new System.Windows.Forms.ColumnHeader();
            this.column_Moves_MoveTo = new System.Windows.Forms.ColumnHeader();
            this.column_Moves_Warning = new System.Windows.Forms.ColumnHeader();
            this.wizardPage_Renames = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelRenames = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_Renames = new System.Windows.Forms.TextBox();
            this.listView_Renames = new VaultClientUILib.SortedListViewEx();
            this.column_Renames_Proceed = new System.Windows.Forms.ColumnHeader();
            this.column_Renames_OpName = new System.Windows.Forms.ColumnHeader();
            this.column_Renames_BranchItem = new System.Windows.Forms.ColumnHeader();
            this.column_Renames_NewName = new System.Windows.Forms.ColumnHeader();
            this.column_Renames_Warning = new System.Windows.Forms.ColumnHeader();
            this.wizardPage_ScanTarget = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelScanTarget = new System.Windows.Forms.TableLayoutPanel();
            this.label_ScanTargetFolder = new System.Windows.Forms.Label();
            this.textBox_ScanTargetFolder = new System.Windows.Forms.TextBox();
            this.wizardPage_RetrieveFiles = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelRetrieveFiles = new System.Windows.Forms.TableLayoutPanel();
            this.label_Retrieve_PleaseWait = new System.Windows.Forms.Label();
            this.textBox_Retrieve_Messages = new System.Windows.Forms.TextBox();
            this.label_FilesToRetrieve = new System.Windows.Forms.Label();
            this.wizardPage_Other = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelOther = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_Other = new System.Windows.Forms.TextBox();
            this.listView_Other = new VaultClientUILib.SortedListViewEx();
            this.column_Other_Proceed = new System.Windows.Forms.ColumnHeader();
            this.column_Other_Operation = new System.Windows.Forms.ColumnHeader();
            this.column_Other_BranchItem = new System.Windows.Forms.ColumnHeader();
            this.column_Other_MoreInfo = new System.Windows.Forms.ColumnHeader();
            this.column_Warning = new System.Windows.Forms.ColumnHeader();
            this.wizardPage_CommentTemplate = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanel_CommentTemplate = new System.Windows.Forms.TableLayoutPanel();
            this.label_HeaderTemplate_CommentTemplate = new System.Windows.Forms.Label();
            this.textBox_HeaderTemplate_CommentTemplate = new System.Windows.Forms.TextBox();
            this.label_BodyTemplate_CommentTemplate = new System.Windows.Forms.Label();
            this.textBox_BodyTemplate_CommentTemplate = new System.Windows.Forms.TextBox();
            this.label_FooterTemplate_CommentTemplate = new System.Windows.Forms.Label();
            this.textBox_FooterTemplate_CommentTemplate = new System.Windows.Forms.TextBox();
            this.label_ItemTemplate_CommentTemplate = new System.Windows.Forms.Label();
            this.textBox_ItemTemplate_CommentTemplate = new System.Windows.Forms.TextBox();
            this.tableLayoutPanelCommentTemplateLegend = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_Legend_CommentTemplate = new System.Windows.Forms.TextBox();
            this.label_LegendHeader_CommentTemplate = new System.Windows.Forms.Label();
            this.wizardPage_Settings = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_Comment2 = new VaultClientUILib.RichTextBoxWithPlainText();
            this.checkBox_AttemptAutomaticMerge = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.wizardPage_MakeChanges = new ActiproSoftware.Wizard.WizardPage();
            this.tableLayoutPanelMakeChanges = new System.Windows.Forms.TableLayoutPanel();
            this.label_MakeChanges = new System.Windows.Forms.Label();
            this.textBox_MakeChanges_Messages = new System.Windows.Forms.TextBox();
            this.wizardPage_Summary = new ActiproSoftware.Wizard.WizardPage();
            this.textBox_Summary = new System.Windows.Forms.TextBox();
            this.wizard1.SuspendLayout();
            this.wizardWelcomePage1.SuspendLayout();
            this.tableLayoutPanelWelcomePage.SuspendLayout();
            this.wizardPage_Origin.SuspendLayout();
            this.tableLayoutPanelOrigin.SuspendLayout();
            this.wizardPage_Target.SuspendLayout();
            this.tableLayoutPanelTarget.SuspendLayout();
            this.wizardPage_SelectChanges.SuspendLayout();
            this.tableLayoutPanelSelectChanges.SuspendLayout();
            this.gbRetrievalOptions.SuspendLayout();
            this.tableLayoutPanelSelectChangesRetrievalOptions.SuspendLayout();
            this.flowLayoutPanelSelectChanges_IncludePastDays.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updnRetrieveNumberDays)).BeginInit();
            this.wizardPage_Retrieve_Analyze_SelectedChanges.SuspendLayout();
            this.wizardPage_Moves.SuspendLayout();
            this.tableLayoutPanelMoves.SuspendLayout();
            this.wizardPage_Renames.SuspendLayout();
            this.tableLayoutPanelRenames.SuspendLayout();
            this.wizardPage_ScanTarget.SuspendLayout();
            this.tableLayoutPanelScanTarget.SuspendLayout();
            this.wizardPage_RetrieveFiles.SuspendLayout();
            this.tableLayoutPanelRetrieveFiles.SuspendLayout();
            this.wizardPage_Other.SuspendLayout();
            this.tableLayoutPanelOther.SuspendLayout();
            this.wizardPage_CommentTemplate.SuspendLayout();
            this.tableLayoutPanel_CommentTemplate.SuspendLayout();
            this.tableLayoutPanelCommentTemplateLegend.SuspendLayout();
            this.wizardPage_Settings.SuspendLayout();
            this.tableLayoutPanelSettings.SuspendLayout();
            this.wizardPage_MakeChanges.SuspendLayout();
            this.tableLayoutPanelMakeChanges.SuspendLayout();
            this.wizardPage_Summary.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard1
            // 
            this.wizard1.BackButtonBackColor = System.Drawing.SystemColors.Control;
            this.wizard1.ButtonFlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wizard1.CancelButtonBackColor = System.Drawing.SystemColors.Control;
            this.wizard1.Controls.Add(this.wizardWelcomePage1);
            this.wizard1.Controls.Add(this.wizardPage_Origin);
            this.wizard1.Controls.Add(this.wizardPage_Target);
            this.wizard1.Controls.Add(this.wizardPage_SelectChanges);
            this.wizard1.Controls.Add(this.wizardPage_Retrieve_Analyze_SelectedChanges);
            this.wizard1.Controls.Add(this.wizardPage_Moves);
            this.wizard1.Controls.Add(this.wizardPage_Renames);
            this.wizard1.Controls.Add(this.wizardPage_ScanTarget);
            this.wizard1.Controls.Add(this.wizardPage_RetrieveFiles);
            this.wizard1.Controls.Add(this.wizardPage_Other);
            this.wizard1.Controls.Add(this.wizardPage_CommentTemplate);
            this.wizard1.Controls.Add(this.wizardPage_Settings);
            this.wizard1.Controls.Add(this.wizardPage_MakeChanges);
            this.wizard1.Controls.Add(this.wizardPage_Summary);
            this.wizard1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizard1.FinishButtonBackColor = System.Drawing.SystemColors.Control;
            this.wizard1.FormCancelButton = ActiproSoftware.Wizard.WizardCancelButtonDefault.Enabled;
            this.wizard1.HeaderImage = ((System.Drawing.Image)(resources.GetObject("wizard1.HeaderImage")));
            this.wizard1.HelpButtonBackColor = System.Drawing.SystemColors.Control;
            this.wizard1.Location = new System.Drawing.Point(0, 0);
            this.wizard1.Name = "wizard1";
            this.wizard1.NextButtonBackColor = System.Drawing.SystemColors.Control;
            this.wizard1.PageCaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizard1.Pages.AddRange(new ActiproSoftware.Wizard.WizardPage[] {
            this.wizardWelcomePage1,
            this.wizardPage_Origin,
            this.wizardPage_Target,
            this.wizardPage_SelectChanges,
            this.wizardPage_Retrieve_Analyze_SelectedChanges,
            this.wizardPage_Moves,
            this.wizardPage_Renames,
            this.wizardPage_ScanTarget,
            this.wizardPage_RetrieveFiles,
            this.wizardPage_Other,
            this.wizardPage_CommentTemplate,
            this.wizardPage_Settings,
            this.wizardPage_MakeChanges,
            this.wizardPage_Summary});
            this.wizard1.Size = new System.Drawing.Size(792, 592);
            this.wizard1.TabIndex = 0;
            this.wizard1.AfterPageSelect += new System.EventHandler(wizard1_AfterPageSelect);
            this.wizard1.CancelButtonClick += new System.EventHandler(this.wizard1_CancelButtonClick);
            this.wizard1.HelpButtonClick += new System.EventHandler(this.wizard1_HelpButtonClick);
            this.wizard1.NextButtonClick += new ActiproSoftware.Wizard.WizardPageCancelEventHandler(this.wizard1_NextButtonClick);
            this.wizard1.FinishButtonClick += new System.EventHandler(this.wizard_1_FinishButtonClick);
            // 
            // wizardWelcomePage1
            // 
            this.wizardWelcomePage1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardWelcomePage1.BackColor = System.Drawing.SystemColors.Window;
            this.wizardWelcomePage1.Controls.Add(this.tableLayoutPanelWelcomePage);
            this.wizardWelcomePage1.IsInteriorPage = false;
            this.wizardWelcomePage1.Location = new System.Drawing.Point(0, 0);
            this.wizardWelcomePage1.Name = "wizardWelcomePage1";
            this.wizardWelcomePage1.PageCaption = "";
            this.wizardWelcomePage1.PageDescription = "";
            this.wizardWelcomePage1.PageTitleBarText = "New Wizard Page";
            this.wizardWelcomePage1.Size = new System.Drawing.Size(792, 554);
            this.wizardWelcomePage1.TabIndex = 13;
            // 
            // tableLayoutPanelWelcomePage
            // 
            this.tableLayoutPanelWelcomePage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelWelcomePage.ColumnCount = 3;
            this.tableLayoutPanelWelcomePage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanelWelcomePage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelWelcomePage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tableLayoutPanelWelcomePage.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanelWelcomePage.Controls.Add(this.chkOnlyShowWelcomeWithShift, 0, 3);
            this.tableLayoutPanelWelcomePage.Controls.Add(this.textBox1, 1, 1);
            this.tableLayoutPanelWelcomePage.Controls.Add(this.chkAutoAdvanceSteps, 0, 2);
            this.tableLayoutPanelWelcomePage.Controls.Add(this.label3, 2, 3);
            this.tableLayoutPanelWelcomePage.Location = new System.Drawing.Point(169, 12);
            this.tableLayoutPanelWelcomePage.Name = "tableLayoutPanelWelcomePage";
            this.tableLayoutPanelWelcomePage.RowCount = 4;
            this.tableLayoutPanelWelcomePage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.tableLayoutPanelWelcomePage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelWelcomePage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelWelcomePage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelWelcomePage.Size = new System.Drawing.Size(623, 539);
            this.tableLayoutPanelWelcomePage.TabIndex = 0;
            // 
            // chkOnlyShowWelcomeWithShift
            // 
            this.tableLayoutPanelWelcomePage.SetColumnSpan(this.chkOnlyShowWelcomeWithShift, 2);
            this.chkOnlyShowWelcomeWithShift.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkOnlyShowWelcomeWithShift.Location = new System.Drawing.Point(3, 514);
            this.chkOnlyShowWelcomeWithShift.Name = "chkOnlyShowWelcomeWithShift";
            this.chkOnlyShowWelcomeWithShift.Size = new System.Drawing.Size(417, 17);
            this.chkOnlyShowWelcomeWithShift.TabIndex = 6;
            this.chkOnlyShowWelcomeWithShift.Text = "&Skip this step except when shift key is down";
            this.chkOnlyShowWelcomeWithShift.UseVisualStyleBackColor = true;
            // 
            // chkAutoAdvanceSteps
            // 
            this.tableLayoutPanelWelcomePage.SetColumnSpan(this.chkAutoAdvanceSteps, 2);
            this.chkAutoAdvanceSteps.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkAutoAdvanceSteps.Location = new System.Drawing.Point(3, 486);
            this.chkAutoAdvanceSteps.Name = "chkAutoAdvanceSteps";
            this.chkAutoAdvanceSteps.Size = new System.Drawing.Size(417, 17);
            this.chkAutoAdvanceSteps.TabIndex = 5;
            this.chkAutoAdvanceSteps.Text = "&Auto Advance No-Op Steps";
            this.chkAutoAdvanceSteps.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanelWelcomePage.SetColumnSpan(this.textBox1, 2);
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(43, 51);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(577, 429);
            this.textBox1.TabIndex = 4;
            this.textBox1.TabStop = false;
            this.textBox1.Text = resources.GetString("textBox1.Text");
            // 
            // label1
            // 
            this.tableLayoutPanelWelcomePage.SetColumnSpan(this.label1, 3);
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(617, 48);
            this.label1.TabIndex = 0;
            this.label1.Text = "Welcome to the Merge Branches Wizard";
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Right;
            this.label3.Location = new System.Drawing.Point(426, 511);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(194, 28);
            this.label3.TabIndex = 2;
            this.label3.Text = "To continue, click Next.";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // wizardPage_Origin
            // 
            this.wizardPage_Origin.Controls.Add(this.tableLayoutPanelOrigin);
            this.wizardPage_Origin.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Origin.Name = "wizardPage_Origin";
            this.wizardPage_Origin.PageCaption = "Specify Origin Folder";
            this.wizardPage_Origin.PageDescription = "";
            this.wizardPage_Origin.PageTitleBarText = "Specify Origin Folder";
            this.wizardPage_Origin.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Origin.TabIndex = 21;
            // 
            // tableLayoutPanelOrigin
            // 
            this.tableLayoutPanelOrigin.ColumnCount = 1;
            this.tableLayoutPanelOrigin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOrigin.Controls.Add(this.label_OriginFolder, 0, 2);
            this.tableLayoutPanelOrigin.Controls.Add(this.panel_OriginFolderTree, 0, 1);
            this.tableLayoutPanelOrigin.Controls.Add(this.label4, 0, 0);
            this.tableLayoutPanelOrigin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelOrigin.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelOrigin.Name = "tableLayoutPanelOrigin";
            this.tableLayoutPanelOrigin.RowCount = 3;
            this.tableLayoutPanelOrigin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.tableLayoutPanelOrigin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOrigin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanelOrigin.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelOrigin.TabIndex = 0;
            // 
            // label_OriginFolder
            // 
            this.label_OriginFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_OriginFolder.Location = new System.Drawing.Point(3, 419);
            this.label_OriginFolder.Name = "label_OriginFolder";
            this.label_OriginFolder.Size = new System.Drawing.Size(752, 32);
            this.label_OriginFolder.TabIndex = 2;
            this.label_OriginFolder.Text = "$/";
            this.label_OriginFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel_OriginFolderTree
            // 
            this.panel_OriginFolderTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_OriginFolderTree.Location = new System.Drawing.Point(3, 55);
            this.panel_OriginFolderTree.Name = "panel_OriginFolderTree";
            this.panel_OriginFolderTree.Size = new System.Drawing.Size(752, 361);
            this.panel_OriginFolderTree.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(752, 52);
            this.label4.TabIndex = 0;
            this.label4.Text = "Please select the Origin Folder for this operation.  The Origin Folder is the folder which contains the changes which are to be merged into the Target Folder.";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // wizardPage_Target
            // 
            this.wizardPage_Target.Controls.Add(this.tableLayoutPanelTarget);
            this.wizardPage_Target.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Target.Name = "wizardPage_Target";
            this.wizardPage_Target.PageCaption = "Specify Target Folder";
            this.wizardPage_Target.PageDescription = "";
            this.wizardPage_Target.PageTitleBarText = "Specify Target Folder";
            this.wizardPage_Target.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Target.TabIndex = 22;
            // 
            // tableLayoutPanelTarget
            // 
            this.tableLayoutPanelTarget.ColumnCount = 1;
            this.tableLayoutPanelTarget.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTarget.Controls.Add(this.label5, 0, 0);
            this.tableLayoutPanelTarget.Controls.Add(this.panel_TargetFolderTree, 0, 1);
            this.tableLayoutPanelTarget.Controls.Add(this.label_TargetFolder, 0, 2);
            this.tableLayoutPanelTarget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelTarget.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelTarget.Name = "tableLayoutPanelTarget";
            this.tableLayoutPanelTarget.RowCount = 3;
            this.tableLayoutPanelTarget.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.tableLayoutPanelTarget.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTarget.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanelTarget.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelTarget.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(752, 52);
            this.label5.TabIndex = 0;
            this.label5.Text = "Please select the Target Folder for this operation.  The Target Folder is the folder into which changes are to be merged from the Origin Folder.";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel_TargetFolderTree
            // 
            this.panel_TargetFolderTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_TargetFolderTree.Location = new System.Drawing.Point(3, 55);
            this.panel_TargetFolderTree.Name = "panel_TargetFolderTree";
            this.panel_TargetFolderTree.Size = new System.Drawing.Size(752, 361);
            this.panel_TargetFolderTree.TabIndex = 3;
            // 
            // label_TargetFolder
            // 
            this.label_TargetFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_TargetFolder.Location = new System.Drawing.Point(3, 419);
            this.label_TargetFolder.Name = "label_TargetFolder";
            this.label_TargetFolder.Size = new System.Drawing.Size(752, 32);
            this.label_TargetFolder.TabIndex = 2;
            this.label_TargetFolder.Text = "$/";
            this.label_TargetFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // wizardPage_SelectChanges
            // 
            this.wizardPage_SelectChanges.Controls.Add(this.tableLayoutPanelSelectChanges);
            this.wizardPage_SelectChanges.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_SelectChanges.Name = "wizardPage_SelectChanges";
            this.wizardPage_SelectChanges.PageCaption = "Select Changes to be Merged";
            this.wizardPage_SelectChanges.PageDescription = "";
            this.wizardPage_SelectChanges.PageTitleBarText = "Select Changes to be Merged";
            this.wizardPage_SelectChanges.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_SelectChanges.TabIndex = 23;
            // 
            // tableLayoutPanelSelectChanges
            // 
            this.tableLayoutPanelSelectChanges.ColumnCount = 2;
            this.tableLayoutPanelSelectChanges.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSelectChanges.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 242F));
            this.tableLayoutPanelSelectChanges.Controls.Add(this.chkCreateMergeMarker, 1, 3);
            this.tableLayoutPanelSelectChanges.Controls.Add(this.textBox_SelectChanges, 0, 0);
            this.tableLayoutPanelSelectChanges.Controls.Add(this.gbRetrievalOptions, 0, 1);
            this.tableLayoutPanelSelectChanges.Controls.Add(this.listView_SelectChanges, 0, 2);
            this.tableLayoutPanelSelectChanges.Controls.Add(this.chkRetrieveShowAllMergeMarkers, 0, 3);
            this.tableLayoutPanelSelectChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSelectChanges.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSelectChanges.Name = "tableLayoutPanelSelectChanges";
            this.tableLayoutPanelSelectChanges.RowCount = 4;
            this.tableLayoutPanelSelectChanges.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanelSelectChanges.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 94F));
            this.tableLayoutPanelSelectChanges.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSelectChanges.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelSelectChanges.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelSelectChanges.TabIndex = 0;
            // 
            // listView_SelectChanges
            // 
            this.listView_SelectChanges.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader1,
            this.columnHeader3,
            this.columnHeader2});
            this.tableLayoutPanelSelectChanges.SetColumnSpan(this.listView_SelectChanges, 2);
            this.listView_SelectChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_SelectChanges.FullRowSelect = true;
            this.listView_SelectChanges.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_SelectChanges.HideSelection = false;
            this.listView_SelectChanges.Location = new System.Drawing.Point(3, 156);
            this.listView_SelectChanges.Name = "listView_SelectChanges";
            this.listView_SelectChanges.Size = new System.Drawing.Size(752, 264);
            this.listView_SelectChanges.SmallImageList = this.ilSelectChanges;
            this.listView_SelectChanges.TabIndex = 9;
            this.listView_SelectChanges.UseCompatibleStateImageBehavior = false;
            this.listView_SelectChanges.View = System.Windows.Forms.View.Details;
            this.listView_SelectChanges.DoubleClick += new System.EventHandler(this.listView_SelectChanges_DoubleClick);
            this.listView_SelectChanges.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView_SelectChanges_ItemSelectionChanged);
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Version";
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Date";
            this.columnHeader8.Width = 160;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "User";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Labels";
            this.columnHeader3.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Comment";
            this.columnHeader2.Width = 400;
            // 
            // ilSelectChanges
            // 
            this.ilSelectChanges.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSelectChanges.ImageStream")));
            this.ilSelectChanges.TransparentColor = System.Drawing.Color.Transparent;
            this.ilSelectChanges.Images.SetKeyName(0, "");
            this.ilSelectChanges.Images.SetKeyName(1, "");
            this.ilSelectChanges.Images.SetKeyName(2, "");
            this.ilSelectChanges.Images.SetKeyName(3, "");
            // 
            // gbRetrievalOptions
            // 
            this.tableLayoutPanelSelectChanges.SetColumnSpan(this.gbRetrievalOptions, 2);
            this.gbRetrievalOptions.Controls.Add(this.tableLayoutPanelSelectChangesRetrievalOptions);
            this.gbRetrievalOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRetrievalOptions.Location = new System.Drawing.Point(3, 67);
            this.gbRetrievalOptions.Name = "gbRetrievalOptions";
            this.gbRetrievalOptions.Size = new System.Drawing.Size(752, 83);
            this.gbRetrievalOptions.TabIndex = 0;
            this.gbRetrievalOptions.TabStop = false;
            this.gbRetrievalOptions.Text = "Version Retrieval Options";
            // 
            // tableLayoutPanelSelectChangesRetrievalOptions
            // 
            this.tableLayoutPanelSelectChangesRetrievalOptions.ColumnCount = 4;
            this.tableLayoutPanelSelectChangesRetrievalOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelSelectChangesRetrievalOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelSelectChangesRetrievalOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 28F));
            this.tableLayoutPanelSelectChangesRetrievalOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.tableLayoutPanelSelectChangesRetrievalOptions.Controls.Add(this.rbRetrieveLastMergeMarker, 0, 0);
            this.tableLayoutPanelSelectChangesRetrievalOptions.Controls.Add(this.flowLayoutPanelSelectChanges_IncludePastDays, 1, 0);
            this.tableLayoutPanelSelectChangesRetrievalOptions.Controls.Add(this.rbRetrieveAllVersions, 2, 0);
            this.tableLayoutPanelSelectChangesRetrievalOptions.Controls.Add(this.btnRetrieve, 3, 0);
            this.tableLayoutPanelSelectChangesRetrievalOptions.Controls.Add(this.chkRetrieveLabels, 0, 1);
            this.tableLayoutPanelSelectChangesRetrievalOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSelectChangesRetrievalOptions.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelSelectChangesRetrievalOptions.Name = "tableLayoutPanelSelectChangesRetrievalOptions";
            this.tableLayoutPanelSelectChangesRetrievalOptions.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.tableLayoutPanelSelectChangesRetrievalOptions.RowCount = 2;
            this.tableLayoutPanelSelectChangesRetrievalOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSelectChangesRetrievalOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanelSelectChangesRetrievalOptions.Size = new System.Drawing.Size(746, 64);
            this.tableLayoutPanelSelectChangesRetrievalOptions.TabIndex = 0;
            // 
            // rbRetrieveLastMergeMarker
            // 
            this.rbRetrieveLastMergeMarker.Checked = true;
            this.rbRetrieveLastMergeMarker.Dock = System.Windows.Forms.DockStyle.Top;
            this.rbRetrieveLastMergeMarker.Location = new System.Drawing.Point(3, 3);
            this.rbRetrieveLastMergeMarker.Name = "rbRetrieveLastMergeMarker";
            this.rbRetrieveLastMergeMarker.Size = new System.Drawing.Size(215, 24);
            this.rbRetrieveLastMergeMarker.TabIndex = 1;
            this.rbRetrieveLastMergeMarker.TabStop = true;
            this.rbRetrieveLastMergeMarker.Text = "Since Your Last &Merge Marker";
            this.rbRetrieveLastMergeMarker.UseVisualStyleBackColor = true;
            this.rbRetrieveLastMergeMarker.CheckedChanged += new System.EventHandler(this.rbRetrieveLastMergeMarker_CheckedChanged);
            // 
            // btnRetrieve
            // 
            this.btnRetrieve.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnRetrieve.Location = new System.Drawing.Point(627, 3);
            this.btnRetrieve.Name = "btnRetrieve";
            this.btnRetrieve.Size = new System.Drawing.Size(116, 28);
            this.btnRetrieve.TabIndex = 7;
            this.btnRetrieve.Text = "&Retrieve Versions";
            this.btnRetrieve.UseVisualStyleBackColor = true;
            this.btnRetrieve.Click += new System.EventHandler(this.btnRetrieve_Click);
            // 
            // rbRetrieveAllVersions
            // 
            this.rbRetrieveAllVersions.Dock = System.Windows.Forms.DockStyle.Top;
            this.rbRetrieveAllVersions.Location = new System.Drawing.Point(445, 3);
            this.rbRetrieveAllVersions.Name = "rbRetrieveAllVersions";
            this.rbRetrieveAllVersions.Size = new System.Drawing.Size(166, 24);
            this.rbRetrieveAllVersions.TabIndex = 5;
            this.rbRetrieveAllVersions.Text = "All &Historical Versions";
            this.rbRetrieveAllVersions.UseVisualStyleBackColor = true;
            this.rbRetrieveAllVersions.CheckedChanged += new System.EventHandler(this.rbRetrieveAllVersions_CheckedChanged);
            // 
            // flowLayoutPanelSelectChanges_IncludePastDays
            // 
            this.flowLayoutPanelSelectChanges_IncludePastDays.Controls.Add(this.rbRetrieveNumberDays);
            this.flowLayoutPanelSelectChanges_IncludePastDays.Controls.Add(this.updnRetrieveNumberDays);
            this.flowLayoutPanelSelectChanges_IncludePastDays.Controls.Add(this.lblRetrieveNumberDays);
            this.flowLayoutPanelSelectChanges_IncludePastDays.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelSelectChanges_IncludePastDays.Location = new System.Drawing.Point(174, 6);
            this.flowLayoutPanelSelectChanges_IncludePastDays.Name = "flowLayoutPanelSelectChanges_IncludePastDays";
            this.flowLayoutPanelSelectChanges_IncludePastDays.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanelSelectChanges_IncludePastDays.Size = new System.Drawing.Size(221, 38);
            this.flowLayoutPanelSelectChanges_IncludePastDays.TabIndex = 2;
            this.flowLayoutPanelSelectChanges_IncludePastDays.TabStop = true;
            // 
            // rbRetrieveNumberDays
            // 
            this.rbRetrieveNumberDays.Location = new System.Drawing.Point(3, 3);
            this.rbRetrieveNumberDays.Name = "rbRetrieveNumberDays";
            this.rbRetrieveNumberDays.Size = new System.Drawing.Size(83, 24);
            this.rbRetrieveNumberDays.TabIndex = 3;
            this.rbRetrieveNumberDays.TabStop = true;
            this.rbRetrieveNumberDays.Text = "&Include past";
            this.rbRetrieveNumberDays.UseVisualStyleBackColor = true;
            this.rbRetrieveNumberDays.CheckedChanged += new System.EventHandler(this.rbRetrieveNumberDays_CheckedChanged);
            // 
            // lblRetrieveNumberDays
            // 
            this.lblRetrieveNumberDays.Location = new System.Drawing.Point(148, 0);
            this.lblRetrieveNumberDays.Name = "lblRetrieveNumberDays";
            this.lblRetrieveNumberDays.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lblRetrieveNumberDays.Size = new System.Drawing.Size(42, 26);
            this.lblRetrieveNumberDays.TabIndex = 5;
            this.lblRetrieveNumberDays.Text = "day(s)";
            // 
            // updnRetrieveNumberDays
            // 
            this.updnRetrieveNumberDays.Enabled = false;
            this.updnRetrieveNumberDays.Location = new System.Drawing.Point(92, 4);
            this.updnRetrieveNumberDays.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.updnRetrieveNumberDays.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.updnRetrieveNumberDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updnRetrieveNumberDays.Name = "updnRetrieveNumberDays";
            this.updnRetrieveNumberDays.Size = new System.Drawing.Size(50, 20);
            this.updnRetrieveNumberDays.TabIndex = 4;
            this.updnRetrieveNumberDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updnRetrieveNumberDays.Validating += new System.ComponentModel.CancelEventHandler(this.updnRetrieveNumberDays_Validating);
            // 
            // chkRetrieveLabels
            // 
            this.chkRetrieveLabels.AutoSize = true;
            this.tableLayoutPanelSelectChangesRetrievalOptions.SetColumnSpan(this.chkRetrieveLabels, 4);
            this.chkRetrieveLabels.Location = new System.Drawing.Point(3, 36);
            this.chkRetrieveLabels.Name = "chkRetrieveLabels";
            this.chkRetrieveLabels.Size = new System.Drawing.Size(180, 22);
            this.chkRetrieveLabels.TabIndex = 8;
            this.chkRetrieveLabels.Text = "Retrieve &Labels for History Items";
            this.chkRetrieveLabels.UseVisualStyleBackColor = true;
            // 
            // textBox_SelectChanges
            // 
            this.textBox_SelectChanges.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanelSelectChanges.SetColumnSpan(this.textBox_SelectChanges, 2);
            this.textBox_SelectChanges.Cursor = System.Windows.Forms.Cursors.Default;
            this.textBox_SelectChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_SelectChanges.Location = new System.Drawing.Point(3, 3);
            this.textBox_SelectChanges.Multiline = true;
            this.textBox_SelectChanges.Name = "textBox_SelectChanges";
            this.textBox_SelectChanges.ReadOnly = true;
            this.textBox_SelectChanges.Size = new System.Drawing.Size(752, 58);
            this.textBox_SelectChanges.TabIndex = 0;
            this.textBox_SelectChanges.TabStop = false;
            // 
            // chkCreateMergeMarker
            // 
            this.chkCreateMergeMarker.AutoSize = true;
            this.chkCreateMergeMarker.Dock = System.Windows.Forms.DockStyle.Right;
            this.chkCreateMergeMarker.Location = new System.Drawing.Point(540, 426);
            this.chkCreateMergeMarker.Name = "chkCreateMergeMarker";
            this.chkCreateMergeMarker.Size = new System.Drawing.Size(215, 22);
            this.chkCreateMergeMarker.TabIndex = 11;
            this.chkCreateMergeMarker.Text = "&Create a new Merge Marker upon Finish";
            this.chkCreateMergeMarker.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkCreateMergeMarker.UseVisualStyleBackColor = true;
            // 
            // chkRetrieveShowAllMergeMarkers
            // 
            this.chkRetrieveShowAllMergeMarkers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkRetrieveShowAllMergeMarkers.Location = new System.Drawing.Point(3, 426);
            this.chkRetrieveShowAllMergeMarkers.Name = "chkRetrieveShowAllMergeMarkers";
            this.chkRetrieveShowAllMergeMarkers.Size = new System.Drawing.Size(510, 22);
            this.chkRetrieveShowAllMergeMarkers.TabIndex = 10;
            this.chkRetrieveShowAllMergeMarkers.Text = "&Show Merge Markers for all users";
            this.chkRetrieveShowAllMergeMarkers.UseVisualStyleBackColor = true;
            this.chkRetrieveShowAllMergeMarkers.CheckedChanged += new System.EventHandler(this.chkRetrieveShowAllMergeMarkers_CheckedChanged);
            // 
            // wizardPage_Retrieve_Analyze_SelectedChanges
            // 
            this.wizardPage_Retrieve_Analyze_SelectedChanges.Controls.Add(this.textBox_RetrieveSelectedChanges);
            this.wizardPage_Retrieve_Analyze_SelectedChanges.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Retrieve_Analyze_SelectedChanges.Name = "wizardPage_Retrieve_Analyze_SelectedChanges";
            this.wizardPage_Retrieve_Analyze_SelectedChanges.PageCaption = "Retrieve and Analyze Selected Changes";
            this.wizardPage_Retrieve_Analyze_SelectedChanges.PageDescription = "This step will retrieve the historical data for selected changeset data from the" +
                " server, and analyze the results.";
            this.wizardPage_Retrieve_Analyze_SelectedChanges.PageTitleBarText = "Retrieve and Analyze Selected Changes";
            this.wizardPage_Retrieve_Analyze_SelectedChanges.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Retrieve_Analyze_SelectedChanges.TabIndex = 27;
            // 
            // textBox_RetrieveSelectedChanges
            // 
            this.textBox_RetrieveSelectedChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_RetrieveSelectedChanges.Location = new System.Drawing.Point(0, 0);
            this.textBox_RetrieveSelectedChanges.Multiline = true;
            this.textBox_RetrieveSelectedChanges.Name = "textBox_RetrieveSelectedChanges";
            this.textBox_RetrieveSelectedChanges.ReadOnly = true;
            this.textBox_RetrieveSelectedChanges.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_RetrieveSelectedChanges.Size = new System.Drawing.Size(758, 451);
            this.textBox_RetrieveSelectedChanges.TabIndex = 0;
            // 
            // wizardPage_Moves
            // 
            this.wizardPage_Moves.Controls.Add(this.tableLayoutPanelMoves);
            this.wizardPage_Moves.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Moves.Name = "wizardPage_Moves";
            this.wizardPage_Moves.PageCaption = "Moves and Shares";
            this.wizardPage_Moves.PageDescription = "";
            this.wizardPage_Moves.PageTitleBarText = "Moves and Shares";
            this.wizardPage_Moves.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Moves.TabIndex = 14;
            // 
            // tableLayoutPanelMoves
            // 
            this.tableLayoutPanelMoves.ColumnCount = 1;
            this.tableLayoutPanelMoves.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMoves.Controls.Add(this.textBox_Moves, 0, 0);
            this.tableLayoutPanelMoves.Controls.Add(this.listView_Moves, 0, 1);
            this.tableLayoutPanelMoves.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMoves.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMoves.Name = "tableLayoutPanelMoves";
            this.tableLayoutPanelMoves.RowCount = 2;
            this.tableLayoutPanelMoves.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanelMoves.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMoves.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelMoves.TabIndex = 0;
            // 
            // textBox_Moves
            // 
            this.textBox_Moves.BackColor = System.Drawing.SystemColors.Window;
            this.textBox_Moves.Cursor = System.Windows.Forms.Cursors.Default;
            this.textBox_Moves.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Moves.Location = new System.Drawing.Point(3, 3);
            this.textBox_Moves.Multiline = true;
            this.textBox_Moves.Name = "textBox_Moves";
            this.textBox_Moves.ReadOnly = true;
            this.textBox_Moves.Size = new System.Drawing.Size(752, 58);
            this.textBox_Moves.TabIndex = 0;
            this.textBox_Moves.TabStop = false;
            // 
            // listView_Moves
            // 
            this.listView_Moves.CheckBoxes = true;
            this.listView_Moves.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.column_Moves_Proceed,
            this.column_Moves_Operation,
            this.column_Moves_BranchItem,
            this.column_Moves_MoveTo,
            this.column_Moves_Warning});
            this.listView_Moves.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_Moves.DrawArrows = true;
            this.listView_Moves.EnableMultiSort = false;
            this.listView_Moves.FullRowSelect = true;
            this.listView_Moves.HideSelection = false;
            this.listView_Moves.Location = new System.Drawing.Point(3, 67);
            this.listView_Moves.Name = "listView_Moves";
            this.listView_Moves.Size = new System.Drawing.Size(752, 381);
            this.listView_Moves.TabIndex = 1;
            this.listView_Moves.UseCompatibleStateImageBehavior = false;
            this.listView_Moves.UseStackBasedSort = false;
            this.listView_Moves.View = System.Windows.Forms.View.Details;
            this.listView_Moves.DoubleClick += new System.EventHandler(this.listView_Moves_DoubleClick);
            this.listView_Moves.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView_Moves_ItemCheck);
            // 
            // column_Moves_Proceed
            // 
            this.column_Moves_Proceed.Text = "Proceed";
            this.column_Moves_Proceed.Width = 54;
            // 
            // column_Moves_Operation
            // 
            this.column_Moves_Operation.Text = "Operation";
            this.column_Moves_Operation.Width = 92;
            // 
            // column_Moves_BranchItem
            // 
            this.column_Moves_BranchItem.Text = "Item";
            this.column_Moves_BranchItem.Width = 222;
            // 
            // column_Moves_MoveTo
            // 
            this.column_Moves_MoveTo.Text = "Into";
            this.column_Moves_MoveTo.Width = 240;
            // 
            // column_Moves_Warning
            // 
            this.column_Moves_Warning.Text = "Warning";
            this.column_Moves_Warning.Width = 245;
            // 
            // wizardPage_Renames
            // 
            this.wizardPage_Renames.Controls.Add(this.tableLayoutPanelRenames);
            this.wizardPage_Renames.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Renames.Name = "wizardPage_Renames";
            this.wizardPage_Renames.PageCaption = "Renames";
            this.wizardPage_Renames.PageDescription = "";
            this.wizardPage_Renames.PageTitleBarText = "Renames";
            this.wizardPage_Renames.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Renames.TabIndex = 15;
            // 
            // tableLayoutPanelRenames
            // 
            this.tableLayoutPanelRenames.ColumnCount = 1;
            this.tableLayoutPanelRenames.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelRenames.Controls.Add(this.textBox_Renames, 0, 0);
            this.tableLayoutPanelRenames.Controls.Add(this.listView_Renames, 0, 1);
            this.tableLayoutPanelRenames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelRenames.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelRenames.Name = "tableLayoutPanelRenames";
            this.tableLayoutPanelRenames.RowCount = 2;
            this.tableLayoutPanelRenames.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanelRenames.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelRenames.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelRenames.TabIndex = 0;
            // 
            // textBox_Renames
            // 
            this.textBox_Renames.BackColor = System.Drawing.SystemColors.Window;
            this.textBox_Renames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Renames.Location = new System.Drawing.Point(3, 3);
            this.textBox_Renames.Multiline = true;
            this.textBox_Renames.Name = "textBox_Renames";
            this.textBox_Renames.ReadOnly = true;
            this.textBox_Renames.Size = new System.Drawing.Size(752, 58);
            this.textBox_Renames.TabIndex = 0;
            this.textBox_Renames.TabStop = false;
            this.textBox_Renames.Text = "textBox_Renames";
            // 
            // listView_Renames
            // 
            this.listView_Renames.CheckBoxes = true;
            this.listView_Renames.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.column_Renames_Proceed,
            this.column_Renames_OpName,
            this.column_Renames_BranchItem,
            this.column_Renames_NewName,
            this.column_Renames_Warning});
            this.listView_Renames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_Renames.DrawArrows = true;
            this.listView_Renames.EnableMultiSort = false;
            this.listView_Renames.FullRowSelect = true;
            this.listView_Renames.HideSelection = false;
            this.listView_Renames.Location = new System.Drawing.Point(3, 67);
            this.listView_Renames.Name = "listView_Renames";
            this.listView_Renames.Size = new System.Drawing.Size(752, 381);
            this.listView_Renames.TabIndex = 1;
            this.listView_Renames.UseCompatibleStateImageBehavior = false;
            this.listView_Renames.UseStackBasedSort = false;
            this.listView_Renames.View = System.Windows.Forms.View.Details;
            this.listView_Renames.DoubleClick += new System.EventHandler(this.listView_Renames_DoubleClick);
            this.listView_Renames.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView_Renames_ItemCheck);
            // 
            // column_Renames_Proceed
            // 
            this.column_Renames_Proceed.Text = "Proceed";
            // 
            // column_Renames_OpName
            // 
            this.column_Renames_OpName.Text = "Operation";
            this.column_Renames_OpName.Width = 92;
            // 
            // column_Renames_BranchItem
            // 
            this.column_Renames_BranchItem.Text = "Item";
            this.column_Renames_BranchItem.Width = 300;
            // 
            // column_Renames_NewName
            // 
            this.column_Renames_NewName.Text = "New Name";
            this.column_Renames_NewName.Width = 179;
            // 
            // column_Renames_Warning
            // 
            this.column_Renames_Warning.Text = "Warning";
            this.column_Renames_Warning.Width = 220;
            // 
            // wizardPage_ScanTarget
            // 
            this.wizardPage_ScanTarget.Controls.Add(this.tableLayoutPanelScanTarget);
            this.wizardPage_ScanTarget.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_ScanTarget.Name = "wizardPage_ScanTarget";
            this.wizardPage_ScanTarget.PageCaption = "Scan Target Folder";
            this.wizardPage_ScanTarget.PageDescription = "";
            this.wizardPage_ScanTarget.PageTitleBarText = "Scan Target Folder";
            this.wizardPage_ScanTarget.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_ScanTarget.TabIndex = 24;
            // 
            // tableLayoutPanelScanTarget
            // 
            this.tableLayoutPanelScanTarget.ColumnCount = 1;
            this.tableLayoutPanelScanTarget.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelScanTarget.Controls.Add(this.label_ScanTargetFolder, 0, 0);
            this.tableLayoutPanelScanTarget.Controls.Add(this.textBox_ScanTargetFolder, 0, 1);
            this.tableLayoutPanelScanTarget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelScanTarget.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelScanTarget.Name = "tableLayoutPanelScanTarget";
            this.tableLayoutPanelScanTarget.RowCount = 2;
            this.tableLayoutPanelScanTarget.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 84F));
            this.tableLayoutPanelScanTarget.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelScanTarget.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelScanTarget.TabIndex = 0;
            // 
            // label_ScanTargetFolder
            // 
            this.label_ScanTargetFolder.BackColor = System.Drawing.SystemColors.Window;
            this.label_ScanTargetFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_ScanTargetFolder.Location = new System.Drawing.Point(3, 0);
            this.label_ScanTargetFolder.Name = "label_ScanTargetFolder";
            this.label_ScanTargetFolder.Size = new System.Drawing.Size(752, 84);
            this.label_ScanTargetFolder.TabIndex = 2;
            this.label_ScanTargetFolder.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBox_ScanTargetFolder
            // 
            this.textBox_ScanTargetFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_ScanTargetFolder.Location = new System.Drawing.Point(3, 87);
            this.textBox_ScanTargetFolder.Multiline = true;
            this.textBox_ScanTargetFolder.Name = "textBox_ScanTargetFolder";
            this.textBox_ScanTargetFolder.ReadOnly = true;
            this.textBox_ScanTargetFolder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_ScanTargetFolder.Size = new System.Drawing.Size(752, 361);
            this.textBox_ScanTargetFolder.TabIndex = 4;
            this.textBox_ScanTargetFolder.TabStop = false;
            // 
            // wizardPage_RetrieveFiles
            // 
            this.wizardPage_RetrieveFiles.BackColor = System.Drawing.SystemColors.Window;
            this.wizardPage_RetrieveFiles.Controls.Add(this.tableLayoutPanelRetrieveFiles);
            this.wizardPage_RetrieveFiles.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_RetrieveFiles.Name = "wizardPage_RetrieveFiles";
            this.wizardPage_RetrieveFiles.PageCaption = "Retrieve Files from Server";
            this.wizardPage_RetrieveFiles.PageDescription = "";
            this.wizardPage_RetrieveFiles.PageTitleBarText = "Retrieve Files from Server";
            this.wizardPage_RetrieveFiles.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_RetrieveFiles.TabIndex = 19;
            // 
            // tableLayoutPanelRetrieveFiles
            // 
            this.tableLayoutPanelRetrieveFiles.ColumnCount = 1;
            this.tableLayoutPanelRetrieveFiles.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelRetrieveFiles.Controls.Add(this.label_Retrieve_PleaseWait, 0, 0);
            this.tableLayoutPanelRetrieveFiles.Controls.Add(this.textBox_Retrieve_Messages, 0, 2);
            this.tableLayoutPanelRetrieveFiles.Controls.Add(this.label_FilesToRetrieve, 0, 1);
            this.tableLayoutPanelRetrieveFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelRetrieveFiles.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelRetrieveFiles.Name = "tableLayoutPanelRetrieveFiles";
            this.tableLayoutPanelRetrieveFiles.RowCount = 3;
            this.tableLayoutPanelRetrieveFiles.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRetrieveFiles.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRetrieveFiles.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelRetrieveFiles.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelRetrieveFiles.TabIndex = 0;
            // 
            // label_Retrieve_PleaseWait
            // 
            this.label_Retrieve_PleaseWait.BackColor = System.Drawing.SystemColors.Window;
            this.label_Retrieve_PleaseWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_Retrieve_PleaseWait.Location = new System.Drawing.Point(3, 0);
            this.label_Retrieve_PleaseWait.Name = "label_Retrieve_PleaseWait";
            this.label_Retrieve_PleaseWait.Size = new System.Drawing.Size(752, 54);
            this.label_Retrieve_PleaseWait.TabIndex = 0;
            this.label_Retrieve_PleaseWait.Text = "Please wait while files are being retrieved from the server.";
            this.label_Retrieve_PleaseWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBox_Retrieve_Messages
            // 
            this.textBox_Retrieve_Messages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Retrieve_Messages.Location = new System.Drawing.Point(3, 111);
            this.textBox_Retrieve_Messages.Multiline = true;
            this.textBox_Retrieve_Messages.Name = "textBox_Retrieve_Messages";
            this.textBox_Retrieve_Messages.ReadOnly = true;
            this.textBox_Retrieve_Messages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Retrieve_Messages.Size = new System.Drawing.Size(752, 337);
            this.textBox_Retrieve_Messages.TabIndex = 2;
            this.textBox_Retrieve_Messages.TabStop = false;
            // 
            // label_FilesToRetrieve
            // 
            this.label_FilesToRetrieve.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_FilesToRetrieve.Location = new System.Drawing.Point(3, 54);
            this.label_FilesToRetrieve.Name = "label_FilesToRetrieve";
            this.label_FilesToRetrieve.Size = new System.Drawing.Size(752, 54);
            this.label_FilesToRetrieve.TabIndex = 1;
            this.label_FilesToRetrieve.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // wizardPage_Other
            // 
            this.wizardPage_Other.Controls.Add(this.tableLayoutPanelOther);
            this.wizardPage_Other.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Other.Name = "wizardPage_Other";
            this.wizardPage_Other.PageCaption = "Adds, Deletes, Edits";
            this.wizardPage_Other.PageDescription = "";
            this.wizardPage_Other.PageTitleBarText = "Adds, Deletes, Edits";
            this.wizardPage_Other.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Other.TabIndex = 17;
            // 
            // tableLayoutPanelOther
            // 
            this.tableLayoutPanelOther.ColumnCount = 1;
            this.tableLayoutPanelOther.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOther.Controls.Add(this.textBox_Other, 0, 0);
            this.tableLayoutPanelOther.Controls.Add(this.listView_Other, 0, 1);
            this.tableLayoutPanelOther.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelOther.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelOther.Name = "tableLayoutPanelOther";
            this.tableLayoutPanelOther.RowCount = 2;
            this.tableLayoutPanelOther.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanelOther.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOther.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelOther.TabIndex = 0;
            // 
            // textBox_Other
            // 
            this.textBox_Other.BackColor = System.Drawing.SystemColors.Window;
            this.textBox_Other.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Other.Location = new System.Drawing.Point(3, 3);
            this.textBox_Other.Multiline = true;
            this.textBox_Other.Name = "textBox_Other";
            this.textBox_Other.ReadOnly = true;
            this.textBox_Other.Size = new System.Drawing.Size(752, 58);
            this.textBox_Other.TabIndex = 0;
            this.textBox_Other.TabStop = false;
            this.textBox_Other.Text = "textBox_Other";
            // 
            // listView_Other
            // 
            this.listView_Other.CheckBoxes = true;
            this.listView_Other.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.column_Other_Proceed,
            this.column_Other_Operation,
            this.column_Other_BranchItem,
            this.column_Other_MoreInfo,
            this.column_Warning});
            this.listView_Other.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_Other.DrawArrows = true;
            this.listView_Other.EnableMultiSort = false;
            this.listView_Other.FullRowSelect = true;
            this.listView_Other.HideSelection = false;
            this.listView_Other.Location = new System.Drawing.Point(3, 67);
            this.listView_Other.Name = "listView_Other";
            this.listView_Other.Size = new System.Drawing.Size(752, 381);
            this.listView_Other.TabIndex = 1;
            this.listView_Other.UseCompatibleStateImageBehavior = false;
            this.listView_Other.UseStackBasedSort = false;
            this.listView_Other.View = System.Windows.Forms.View.Details;
            this.listView_Other.DoubleClick += new System.EventHandler(this.listView_Other_DoubleClick);
            this.listView_Other.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView_Other_ItemCheck);
            // 
            // column_Other_Proceed
            // 
            this.column_Other_Proceed.Text = "Proceed";
            // 
            // column_Other_Operation
            // 
            this.column_Other_Operation.Text = "Operation";
            this.column_Other_Operation.Width = 113;
            // 
            // column_Other_BranchItem
            // 
            this.column_Other_BranchItem.Text = "Item";
            this.column_Other_BranchItem.Width = 300;
            // 
            // column_Other_MoreInfo
            // 
            this.column_Other_MoreInfo.Text = "Info";
            this.column_Other_MoreInfo.Width = 160;
            // 
            // column_Warning
            // 
            this.column_Warning.Text = "Warning";
            this.column_Warning.Width = 220;
            // 
            // wizardPage_CommentTemplate
            // 
            this.wizardPage_CommentTemplate.Controls.Add(this.tableLayoutPanel_CommentTemplate);
            this.wizardPage_CommentTemplate.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_CommentTemplate.Name = "wizardPage_CommentTemplate";
            this.wizardPage_CommentTemplate.PageCaption = "Changeset Comment Template";
            this.wizardPage_CommentTemplate.PageDescription = "The Changeset Comment Templates that will be used to generate comments.";
            this.wizardPage_CommentTemplate.PageTitleBarText = "Changeset Comment Template";
            this.wizardPage_CommentTemplate.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_CommentTemplate.TabIndex = 26;
            // 
            // tableLayoutPanel_CommentTemplate
            // 
            this.tableLayoutPanel_CommentTemplate.ColumnCount = 3;
            this.tableLayoutPanel_CommentTemplate.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tableLayoutPanel_CommentTemplate.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 83.33333F));
            this.tableLayoutPanel_CommentTemplate.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 254F));
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.label_HeaderTemplate_CommentTemplate, 0, 0);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.textBox_HeaderTemplate_CommentTemplate, 1, 0);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.label_BodyTemplate_CommentTemplate, 0, 1);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.textBox_BodyTemplate_CommentTemplate, 1, 1);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.label_FooterTemplate_CommentTemplate, 0, 2);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.textBox_FooterTemplate_CommentTemplate, 1, 2);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.label_ItemTemplate_CommentTemplate, 0, 3);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.textBox_ItemTemplate_CommentTemplate, 1, 3);
            this.tableLayoutPanel_CommentTemplate.Controls.Add(this.tableLayoutPanelCommentTemplateLegend, 2, 0);
            this.tableLayoutPanel_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_CommentTemplate.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel_CommentTemplate.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_CommentTemplate.Name = "tableLayoutPanel_CommentTemplate";
            this.tableLayoutPanel_CommentTemplate.RowCount = 4;
            this.tableLayoutPanel_CommentTemplate.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel_CommentTemplate.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel_CommentTemplate.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel_CommentTemplate.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel_CommentTemplate.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanel_CommentTemplate.TabIndex = 0;
            // 
            // label_HeaderTemplate_CommentTemplate
            // 
            this.label_HeaderTemplate_CommentTemplate.AutoSize = true;
            this.label_HeaderTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_HeaderTemplate_CommentTemplate.Location = new System.Drawing.Point(3, 3);
            this.label_HeaderTemplate_CommentTemplate.Margin = new System.Windows.Forms.Padding(3);
            this.label_HeaderTemplate_CommentTemplate.Name = "label_HeaderTemplate_CommentTemplate";
            this.label_HeaderTemplate_CommentTemplate.Size = new System.Drawing.Size(78, 84);
            this.label_HeaderTemplate_CommentTemplate.TabIndex = 0;
            this.label_HeaderTemplate_CommentTemplate.Text = "Changeset &Header (General Fields):";
            // 
            // textBox_HeaderTemplate_CommentTemplate
            // 
            this.textBox_HeaderTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_HeaderTemplate_CommentTemplate.Location = new System.Drawing.Point(87, 3);
            this.textBox_HeaderTemplate_CommentTemplate.Multiline = true;
            this.textBox_HeaderTemplate_CommentTemplate.Name = "textBox_HeaderTemplate_CommentTemplate";
            this.textBox_HeaderTemplate_CommentTemplate.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_HeaderTemplate_CommentTemplate.Size = new System.Drawing.Size(413, 84);
            this.textBox_HeaderTemplate_CommentTemplate.TabIndex = 1;
            this.textBox_HeaderTemplate_CommentTemplate.TextChanged += new System.EventHandler(this.textBox_HeaderTemplate_CommentTemplate_TextChanged);
            this.textBox_HeaderTemplate_CommentTemplate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_HeaderTemplate_CommentTemplate_KeyDown);
            // 
            // label_BodyTemplate_CommentTemplate
            // 
            this.label_BodyTemplate_CommentTemplate.AutoSize = true;
            this.label_BodyTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_BodyTemplate_CommentTemplate.Location = new System.Drawing.Point(3, 93);
            this.label_BodyTemplate_CommentTemplate.Margin = new System.Windows.Forms.Padding(3);
            this.label_BodyTemplate_CommentTemplate.Name = "label_BodyTemplate_CommentTemplate";
            this.label_BodyTemplate_CommentTemplate.Size = new System.Drawing.Size(78, 129);
            this.label_BodyTemplate_CommentTemplate.TabIndex = 0;
            this.label_BodyTemplate_CommentTemplate.Text = "Changeset &Body (General and Changeset Fields):";
            // 
            // textBox_BodyTemplate_CommentTemplate
            // 
            this.textBox_BodyTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_BodyTemplate_CommentTemplate.Location = new System.Drawing.Point(87, 93);
            this.textBox_BodyTemplate_CommentTemplate.Multiline = true;
            this.textBox_BodyTemplate_CommentTemplate.Name = "textBox_BodyTemplate_CommentTemplate";
            this.textBox_BodyTemplate_CommentTemplate.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_BodyTemplate_CommentTemplate.Size = new System.Drawing.Size(413, 129);
            this.textBox_BodyTemplate_CommentTemplate.TabIndex = 1;
            this.textBox_BodyTemplate_CommentTemplate.TextChanged += new System.EventHandler(this.textBox_BodyTemplate_CommentTemplate_TextChanged);
            this.textBox_BodyTemplate_CommentTemplate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_BodyTemplate_CommentTemplate_KeyDown);
            // 
            // label_FooterTemplate_CommentTemplate
            // 
            this.label_FooterTemplate_CommentTemplate.AutoSize = true;
            this.label_FooterTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_FooterTemplate_CommentTemplate.Location = new System.Drawing.Point(3, 228);
            this.label_FooterTemplate_CommentTemplate.Margin = new System.Windows.Forms.Padding(3);
            this.label_FooterTemplate_CommentTemplate.Name = "label_FooterTemplate_CommentTemplate";
            this.label_FooterTemplate_CommentTemplate.Size = new System.Drawing.Size(78, 84);
            this.label_FooterTemplate_CommentTemplate.TabIndex = 0;
            this.label_FooterTemplate_CommentTemplate.Text = "Changeset &Footer (General Fields):";
            // 
            // textBox_FooterTemplate_CommentTemplate
            // 
            this.textBox_FooterTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_FooterTemplate_CommentTemplate.Location = new System.Drawing.Point(87, 228);
            this.textBox_FooterTemplate_CommentTemplate.Multiline = true;
            this.textBox_FooterTemplate_CommentTemplate.Name = "textBox_FooterTemplate_CommentTemplate";
            this.textBox_FooterTemplate_CommentTemplate.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_FooterTemplate_CommentTemplate.Size = new System.Drawing.Size(413, 84);
            this.textBox_FooterTemplate_CommentTemplate.TabIndex = 1;
            this.textBox_FooterTemplate_CommentTemplate.TextChanged += new System.EventHandler(this.textBox_FooterTemplate_CommentTemplate_TextChanged);
            this.textBox_FooterTemplate_CommentTemplate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_FooterTemplate_CommentTemplate_KeyDown);
            // 
            // label_ItemTemplate_CommentTemplate
            // 
            this.label_ItemTemplate_CommentTemplate.AutoSize = true;
            this.label_ItemTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_ItemTemplate_CommentTemplate.Location = new System.Drawing.Point(3, 351);
            this.label_ItemTemplate_CommentTemplate.Margin = new System.Windows.Forms.Padding(3, 36, 3, 3);
            this.label_ItemTemplate_CommentTemplate.Name = "label_ItemTemplate_CommentTemplate";
            this.label_ItemTemplate_CommentTemplate.Size = new System.Drawing.Size(78, 97);
            this.label_ItemTemplate_CommentTemplate.TabIndex = 2;
            this.label_ItemTemplate_CommentTemplate.Text = "Changeset &Item Body (All Fields):";
            // 
            // textBox_ItemTemplate_CommentTemplate
            // 
            this.textBox_ItemTemplate_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_ItemTemplate_CommentTemplate.Location = new System.Drawing.Point(87, 351);
            this.textBox_ItemTemplate_CommentTemplate.Margin = new System.Windows.Forms.Padding(3, 36, 3, 3);
            this.textBox_ItemTemplate_CommentTemplate.Multiline = true;
            this.textBox_ItemTemplate_CommentTemplate.Name = "textBox_ItemTemplate_CommentTemplate";
            this.textBox_ItemTemplate_CommentTemplate.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_ItemTemplate_CommentTemplate.Size = new System.Drawing.Size(413, 97);
            this.textBox_ItemTemplate_CommentTemplate.TabIndex = 3;
            this.textBox_ItemTemplate_CommentTemplate.TextChanged += new System.EventHandler(this.textBox_ItemTemplate_CommentTemplate_TextChanged);
            this.textBox_ItemTemplate_CommentTemplate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_ItemTemplate_CommentTemplate_KeyDown);
            // 
            // tableLayoutPanelCommentTemplateLegend
            // 
            this.tableLayoutPanelCommentTemplateLegend.ColumnCount = 1;
            this.tableLayoutPanelCommentTemplateLegend.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCommentTemplateLegend.Controls.Add(this.textBox_Legend_CommentTemplate, 0, 1);
            this.tableLayoutPanelCommentTemplateLegend.Controls.Add(this.label_LegendHeader_CommentTemplate, 0, 0);
            this.tableLayoutPanelCommentTemplateLegend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelCommentTemplateLegend.Location = new System.Drawing.Point(506, 3);
            this.tableLayoutPanelCommentTemplateLegend.Name = "tableLayoutPanelCommentTemplateLegend";
            this.tableLayoutPanelCommentTemplateLegend.RowCount = 2;
            this.tableLayoutPanel_CommentTemplate.SetRowSpan(this.tableLayoutPanelCommentTemplateLegend, 4);
            this.tableLayoutPanelCommentTemplateLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelCommentTemplateLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCommentTemplateLegend.Size = new System.Drawing.Size(249, 445);
            this.tableLayoutPanelCommentTemplateLegend.TabIndex = 0;
            // 
            // textBox_Legend_CommentTemplate
            // 
            this.textBox_Legend_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Legend_CommentTemplate.Location = new System.Drawing.Point(3, 31);
            this.textBox_Legend_CommentTemplate.Multiline = true;
            this.textBox_Legend_CommentTemplate.Name = "textBox_Legend_CommentTemplate";
            this.textBox_Legend_CommentTemplate.ReadOnly = true;
            this.textBox_Legend_CommentTemplate.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Legend_CommentTemplate.Size = new System.Drawing.Size(243, 411);
            this.textBox_Legend_CommentTemplate.TabIndex = 5;
            this.textBox_Legend_CommentTemplate.Text = "General Fields\r\n----------------------------\r\n\r\n[ORIGIN_DATES] - The ran" +
                "ge of the Origin Folder\'s historical revision dates (e.g. Feb. 1, 2013 - Feb 28" +
                ", 2013)\r\n\r\n[ORIGIN_FOLDER] - The repository path of the Origin Folder within " +
                "Merge Branches (e.g. $/main/src/project)\r\n\r\n[TARGET_FOLDER] - The repository p" +
                "ath of the Target Folder within Merge Branches (e.g. $/develop/src/project)\r\n\r\n" +
                "[USERS] - A list containing the range of the Origin Folder\'s historical revisio" +
                "n users (e.g. user_a, user_b, and user_c)\r\n\r\n[VERSIONS] - A list containing t" +
                "he range of the Origin Folder\'s historical revision versions (e.g. 128 - 297)\r\n\r" +
                "\n\r\nChangeset Fields\r\n--------------------------------\r\n\r\n[CHANGESET_VERSI" +
                "ON] - The version of the folder of the changeset selected in Merge Branches\r\n\r\n" +
                "[CS_COMMENT] - The comment of the changeset selected in Merge Branches used to g" +
                "enerate a merge change (e.g. \"Modified some files to fix bug\")\r\n\r\n[CS_DATE] " +
                "- The date of the changeset Merge Branches used to generate a merge change (e.g" +
                ". Feb 13, 2013)\r\n\r\n[CS_USER] - The user who committed the changeset Merge Bran" +
                "ches used to generate a merge change (e.g. user_b)\r\n\r\n[CS_VERSION] - The change" +
                "set item\'s version Merge Branches used to generate a merge change (e.g. 27)\r\n\r\n" +
                "\r\nChangeset Item Fields\r\n------------------------------------------\r\n\r\n[IT" +
                "EM_ACTION] - The changeset item\'s action Merge Branches used to generate a merg" +
                "e change (e.g. Checked In)\r\n\r\n[ITEM_COMMENT] - The changeset item\'s comment Me" +
                "rge Branches used to generate a merge change (e.g. \"Fixed pointer issue within f" +
                "ileops.cpp\")\r\n\r\n[ITEM_PATH] - The changeset item\'s original path Merge Branch" +
                "es used to generate a merge change (e.g. $/main/src/project/libs/fileops.cpp)\r\n" +
                "\r\n[ITEM_VERSION] – The changeset item’s version Merge Branches used to genera" +
                "te a merge change (e.g. 27)\r\n\r\n[ITEM_OR_CS_COMMENT] - The changeset item\'s comm" +
                "ent or if empty, the comment of the changeset Merge Branches used to generate a" +
                " merge change (e.g. \"Fixed pointer issue within fileops.cpp\", but would be \"Modi" +
                "fied some files to fix bug\" if the actual Changeset Item was blank)";
            // 
            // label_LegendHeader_CommentTemplate
            // 
            this.label_LegendHeader_CommentTemplate.Dock = System.Windows.Forms.DockStyle.Top;
            this.label_LegendHeader_CommentTemplate.Location = new System.Drawing.Point(3, 0);
            this.label_LegendHeader_CommentTemplate.Name = "label_LegendHeader_CommentTemplate";
            this.label_LegendHeader_CommentTemplate.Size = new System.Drawing.Size(243, 18);
            this.label_LegendHeader_CommentTemplate.TabIndex = 4;
            this.label_LegendHeader_CommentTemplate.Text = "Merge Branches Template Fields";
            this.label_LegendHeader_CommentTemplate.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // wizardPage_Settings
            // 
            this.wizardPage_Settings.Controls.Add(this.tableLayoutPanelSettings);
            this.wizardPage_Settings.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Settings.Name = "wizardPage_Settings";
            this.wizardPage_Settings.PageCaption = "Merge Settings and Comments";
            this.wizardPage_Settings.PageDescription = "";
            this.wizardPage_Settings.PageTitleBarText = "Merge Settings and Comments";
            this.wizardPage_Settings.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Settings.TabIndex = 16;
            // 
            // tableLayoutPanelSettings
            // 
            this.tableLayoutPanelSettings.ColumnCount = 1;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.Controls.Add(this.textBox_Comment2, 0, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.checkBox_AttemptAutomaticMerge, 0, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 3;
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelSettings.TabIndex = 0;
            // 
            // textBox_Comment2
            // 
            this.textBox_Comment2.DetectUrls = false;
            this.textBox_Comment2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Comment2.HideSelection = false;
            this.textBox_Comment2.Location = new System.Drawing.Point(3, 59);
            this.textBox_Comment2.MaxLength = 2147483646;
            this.textBox_Comment2.Name = "textBox_Comment2";
            this.textBox_Comment2.OnlyAllowPlainText = true;
            this.textBox_Comment2.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.textBox_Comment2.Size = new System.Drawing.Size(752, 389);
            this.textBox_Comment2.TabIndex = 0;
            this.textBox_Comment2.Text = "";
            this.textBox_Comment2.TextChanged += new System.EventHandler(this.textBox_Comment2_TextChanged);
            // 
            // checkBox_AttemptAutomaticMerge
            // 
            this.checkBox_AttemptAutomaticMerge.Checked = true;
            this.checkBox_AttemptAutomaticMerge.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_AttemptAutomaticMerge.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBox_AttemptAutomaticMerge.Location = new System.Drawing.Point(3, 3);
            this.checkBox_AttemptAutomaticMerge.Name = "checkBox_AttemptAutomaticMerge";
            this.checkBox_AttemptAutomaticMerge.Size = new System.Drawing.Size(752, 22);
            this.checkBox_AttemptAutomaticMerge.TabIndex = 2;
            this.checkBox_AttemptAutomaticMerge.Text = "Attempt Automatic Merge on Individual Files";
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(3, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(752, 24);
            this.label2.TabIndex = 1;
            this.label2.Text = "Review the changeset comments generated by Merge Branches:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // wizardPage_MakeChanges
            // 
            this.wizardPage_MakeChanges.Controls.Add(this.tableLayoutPanelMakeChanges);
            this.wizardPage_MakeChanges.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_MakeChanges.Name = "wizardPage_MakeChanges";
            this.wizardPage_MakeChanges.PageCaption = "Modify Files";
            this.wizardPage_MakeChanges.PageDescription = "";
            this.wizardPage_MakeChanges.PageTitleBarText = "Modify Files";
            this.wizardPage_MakeChanges.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_MakeChanges.TabIndex = 20;
            // 
            // tableLayoutPanelMakeChanges
            // 
            this.tableLayoutPanelMakeChanges.ColumnCount = 1;
            this.tableLayoutPanelMakeChanges.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMakeChanges.Controls.Add(this.label_MakeChanges, 0, 0);
            this.tableLayoutPanelMakeChanges.Controls.Add(this.textBox_MakeChanges_Messages, 0, 1);
            this.tableLayoutPanelMakeChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMakeChanges.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMakeChanges.Name = "tableLayoutPanelMakeChanges";
            this.tableLayoutPanelMakeChanges.RowCount = 2;
            this.tableLayoutPanelMakeChanges.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 84F));
            this.tableLayoutPanelMakeChanges.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMakeChanges.Size = new System.Drawing.Size(758, 451);
            this.tableLayoutPanelMakeChanges.TabIndex = 0;
            // 
            // label_MakeChanges
            // 
            this.label_MakeChanges.BackColor = System.Drawing.SystemColors.Window;
            this.label_MakeChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_MakeChanges.Location = new System.Drawing.Point(3, 0);
            this.label_MakeChanges.Name = "label_MakeChanges";
            this.label_MakeChanges.Size = new System.Drawing.Size(752, 84);
            this.label_MakeChanges.TabIndex = 1;
            this.label_MakeChanges.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBox_MakeChanges_Messages
            // 
            this.textBox_MakeChanges_Messages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_MakeChanges_Messages.Location = new System.Drawing.Point(3, 87);
            this.textBox_MakeChanges_Messages.Multiline = true;
            this.textBox_MakeChanges_Messages.Name = "textBox_MakeChanges_Messages";
            this.textBox_MakeChanges_Messages.ReadOnly = true;
            this.textBox_MakeChanges_Messages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_MakeChanges_Messages.Size = new System.Drawing.Size(752, 361);
            this.textBox_MakeChanges_Messages.TabIndex = 3;
            this.textBox_MakeChanges_Messages.TabStop = false;
            // 
            // wizardPage_Summary
            // 
            this.wizardPage_Summary.CancelButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.True;
            this.wizardPage_Summary.Controls.Add(this.textBox_Summary);
            this.wizardPage_Summary.Location = new System.Drawing.Point(17, 82);
            this.wizardPage_Summary.Name = "wizardPage_Summary";
            this.wizardPage_Summary.PageCaption = "Summary";
            this.wizardPage_Summary.PageDescription = "";
            this.wizardPage_Summary.PageTitleBarText = "Summary";
            this.wizardPage_Summary.Size = new System.Drawing.Size(758, 451);
            this.wizardPage_Summary.TabIndex = 18;
            // 
            // textBox_Summary
            // 
            this.textBox_Summary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_Summary.Location = new System.Drawing.Point(0, 0);
            this.textBox_Summary.Multiline = true;
            this.textBox_Summary.Name = "textBox_Summary";
            this.textBox_Summary.ReadOnly = true;
            this.textBox_Summary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Summary.Size = new System.Drawing.Size(758, 451);
            this.textBox_Summary.TabIndex = 2;
            this.textBox_Summary.TabStop = false;
            // 
            // FormMergeBranchWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 592);
            this.ControlBox = false;
            this.Controls.Add(this.wizard1);
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "FormMergeBranchWizard";
            this.Text = "Merge Branches";
            this.Load += new System.EventHandler(this.FormMergeBranchWizard_Load);
            this.Move += new System.EventHandler(this.FormMergeBranchWizard_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMergeBranchWizard_FormClosing);
            this.Resize += new System.EventHandler(this.FormMergeBranchWizard_Resize);
            this.wizard1.ResumeLayout(false);
            this.wizard1.PerformLayout();
            this.wizardWelcomePage1.ResumeLayout(false);
            this.tableLayoutPanelWelcomePage.ResumeLayout(false);
            this.tableLayoutPanelWelcomePage.PerformLayout();
            this.wizardPage_Origin.ResumeLayout(false);
            this.tableLayoutPanelOrigin.ResumeLayout(false);
            this.wizardPage_Target.ResumeLayout(false);
            this.tableLayoutPanelTarget.ResumeLayout(false);
            this.wizardPage_SelectChanges.ResumeLayout(false);
            this.tableLayoutPanelSelectChanges.ResumeLayout(false);
            this.tableLayoutPanelSelectChanges.PerformLayout();
            this.gbRetrievalOptions.ResumeLayout(false);
            this.tableLayoutPanelSelectChangesRetrievalOptions.ResumeLayout(false);
            this.tableLayoutPanelSelectChangesRetrievalOptions.PerformLayout();
            this.flowLayoutPanelSelectChanges_IncludePastDays.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.updnRetrieveNumberDays)).EndInit();
            this.wizardPage_Retrieve_Analyze_SelectedChanges.ResumeLayout(false);
            this.wizardPage_Retrieve_Analyze_SelectedChanges.PerformLayout();
            this.wizardPage_Moves.ResumeLayout(false);
            this.tableLayoutPanelMoves.ResumeLayout(false);
            this.tableLayoutPanelMoves.PerformLayout();
            this.wizardPage_Renames.ResumeLayout(false);
            this.tableLayoutPanelRenames.ResumeLayout(false);
            this.tableLayoutPanelRenames.PerformLayout();
            this.wizardPage_ScanTarget.ResumeLayout(false);
            this.tableLayoutPanelScanTarget.ResumeLayout(false);
            this.tableLayoutPanelScanTarget.PerformLayout();
            this.wizardPage_RetrieveFiles.ResumeLayout(false);
            this.tableLayoutPanelRetrieveFiles.ResumeLayout(false);
            this.tableLayoutPanelRetrieveFiles.PerformLayout();
            this.wizardPage_Other.ResumeLayout(false);
            this.tableLayoutPanelOther.ResumeLayout(false);
            this.tableLayoutPanelOther.PerformLayout();
            this.wizardPage_CommentTemplate.ResumeLayout(false);
            this.tableLayoutPanel_CommentTemplate.ResumeLayout(false);
            this.tableLayoutPanel_CommentTemplate.PerformLayout();
            this.tableLayoutPanelCommentTemplateLegend.ResumeLayout(false);
            this.tableLayoutPanelCommentTemplateLegend.PerformLayout();
            this.wizardPage_Settings.ResumeLayout(false);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.wizardPage_MakeChanges.ResumeLayout(false);
            this.tableLayoutPanelMakeChanges.ResumeLayout(false);
            this.tableLayoutPanelMakeChanges.PerformLayout();
            this.wizardPage_Summary.ResumeLayout(false);
            this.wizardPage_Summary.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
