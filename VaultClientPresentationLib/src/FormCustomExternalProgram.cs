/*
 * Edits one custom external application entry: a name, the file extensions it covers, and, for
 * view/edit, diff and merge, a choice between the product's default option and a custom program.
 * Either constructor copies the caller's existing entries and calls UpdateData(false) to fill the
 * controls. OK calls UpdateData(true), which validates, builds a new CustomExternalApp and keeps
 * it in _appOut for GetCustomExternalAppAfterClose. The CheckedChanged handlers enable each custom
 * program's controls only while its Custom radio is checked. The TextChanged handlers keep OK
 * disabled until both name and extensions hold text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
    /// <summary>
    /// Form for setting/creating custom external applications.
    /// </summary>
    public class FormCustomExternalProgram : FormDialogBase
    {
        #region Constants

        /// <summary>
        /// Values match the page order in tabControl (View / Edit, Diff, Merge). DONT_CARE_TAB
        /// leaves the tab control on its designer index of 0.
        /// </summary>
        public const int DONT_CARE_TAB = -1;
        /// <summary>
        /// UpdateData assigns the stored value straight to tabControl.SelectedIndex, with no lookup
        /// by page.
        /// </summary>
        public const int VIEW_EDIT_TAB = 0;
        public const int DIFF_TAB = 1;
        public const int MERGE_TAB = 2;
        #endregion

        #region Private members

        /// <summary>
        /// Stays DONT_CARE_TAB unless the constructor receives a value from -1 to 2.
        /// </summary>
        private int _nInitialSelectedTab = DONT_CARE_TAB;

        /// <summary>
        /// Null means a new entry is being created. Otherwise it is the entry being edited, and its
        /// name cannot be changed.
        /// </summary>
        private LocalSettings.CustomExternalApp _appIn = null;
        /// <summary>
        /// Set only at the end of a save where every check passed. It stays null after Cancel or
        /// after failed validation.
        /// </summary>
        private LocalSettings.CustomExternalApp _appOut = null;
        /// <summary>
        /// Holds the form's own copy of the caller's entries, so duplicate checks run against the
        /// list as it was when the dialog opened.
        /// </summary>
        private List<LocalSettings.CustomExternalApp> _listExistingApps = new List<LocalSettings.CustomExternalApp>();

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtExtensions;
        private System.Windows.Forms.GroupBox gbLegend;
        private System.Windows.Forms.Label lblWorkingFolderFile;
        private System.Windows.Forms.Label lblRemoteFile;
        private System.Windows.Forms.Label lblBaselineAncestor;
        private System.Windows.Forms.Label lblMergedFile;
        private System.Windows.Forms.Label lblFile1Title;
        private System.Windows.Forms.Label lblFile2Title;
        private System.Windows.Forms.Label lblFile4Title;
        private System.Windows.Forms.Label lblMergeOnlyLegend;
        /// <summary>
        /// Starts disabled and is enabled by the name and extensions TextChanged handlers. Unlike
        /// btnCancel it has no DialogResult, so closing with OK depends on btnOK_Click.
        /// </summary>
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageViewEdit;
        private System.Windows.Forms.TableLayoutPanel tlpLegend;
        private System.Windows.Forms.TabPage tabPageDiff;
        private System.Windows.Forms.TabPage tabPageMerge;
        private System.Windows.Forms.RadioButton rbViewEditCustom;
        private VaultClientUILib.AutoCompleteTextBox txtViewEditApp;
        private System.Windows.Forms.RadioButton rbViewEditDefault;
        private System.Windows.Forms.Button btnViewEditBrowse;
        /// <summary>
        /// Saved as DiffArgs on every successful save, but required to be non-empty only while
        /// Custom diff is selected.
        /// </summary>
        private System.Windows.Forms.TextBox txtDiffArgs;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnDiffBrowse;
        private System.Windows.Forms.RadioButton rbDiffCustom;
        private VaultClientUILib.AutoCompleteTextBox txtDiffApp;
        private System.Windows.Forms.RadioButton rbDiffDefault;
        private System.Windows.Forms.TextBox txtMergeArgs;
        private System.Windows.Forms.Label lblMergeArgs;
        /// <summary>
        /// Its text is saved as MergeAppReturnCode after being cut to 8 characters, and it is
        /// required only when both Custom merge and the resolve box are on.
        /// </summary>
        private VaultClientUILib.NumericTextBox txtMergeReturnCode;
        /// <summary>
        /// Saved as MergeAutoResolve on every successful save, ticked or not; when it is ticked
        /// with Custom merge on, the return code becomes required.
        /// </summary>
        private System.Windows.Forms.CheckBox chkResolveMergeStatus;
        private System.Windows.Forms.Button btnMergeBrowse;
        private System.Windows.Forms.RadioButton rbMergeCustom;
        private VaultClientUILib.AutoCompleteTextBox txtMergeApp;
        private System.Windows.Forms.RadioButton rbMergeDefault;
        private IContainer components;

        #endregion

        #region Implementation

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtExtensions = new System.Windows.Forms.TextBox();
            this.gbLegend = new System.Windows.Forms.GroupBox();
            this.tlpLegend = new System.Windows.Forms.TableLayoutPanel();
            this.lblWorkingFolderFile = new System.Windows.Forms.Label();
            this.lblRemoteFile = new System.Windows.Forms.Label();
            this.lblBaselineAncestor = new System.Windows.Forms.Label();
            this.lblMergedFile = new System.Windows.Forms.Label();
            this.lblFile1Title = new System.Windows.Forms.Label();
            this.lblFile2Title = new System.Windows.Forms.Label();
            this.lblFile4Title = new System.Windows.Forms.Label();
            this.lblMergeOnlyLegend = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageViewEdit = new System.Windows.Forms.TabPage();
            this.btnViewEditBrowse = new System.Windows.Forms.Button();
            this.rbViewEditCustom = new System.Windows.Forms.RadioButton();
            this.txtViewEditApp = new VaultClientUILib.AutoCompleteTextBox();
            this.rbViewEditDefault = new System.Windows.Forms.RadioButton();
            this.tabPageDiff = new System.Windows.Forms.TabPage();
            this.txtDiffArgs = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnDiffBrowse = new System.Windows.Forms.Button();
            this.rbDiffCustom = new System.Windows.Forms.RadioButton();
            this.txtDiffApp = new VaultClientUILib.AutoCompleteTextBox();
            this.rbDiffDefault = new System.Windows.Forms.RadioButton();
            this.tabPageMerge = new System.Windows.Forms.TabPage();
            this.txtMergeArgs = new System.Windows.Forms.TextBox();
            this.lblMergeArgs = new System.Windows.Forms.Label();
            this.txtMergeReturnCode = new VaultClientUILib.NumericTextBox();
            this.chkResolveMergeStatus = new System.Windows.Forms.CheckBox();
            this.btnMergeBrowse = new System.Windows.Forms.Button();
            this.rbMergeCustom = new System.Windows.Forms.RadioButton();
            this.txtMergeApp = new VaultClientUILib.AutoCompleteTextBox();
            this.rbMergeDefault = new System.Windows.Forms.RadioButton();
            this.gbLegend.SuspendLayout();
            this.tlpLegend.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageViewEdit.SuspendLayout();
            this.tabPageDiff.SuspendLayout();
            this.tabPageMerge.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(61, 9);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(44, 15);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "&Name:";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtName.Location = new System.Drawing.Point(114, 9);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(360, 20);
            this.txtName.TabIndex = 1;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 15);
            this.label1.TabIndex = 2;
            this.label1.Text = "&File Extensions:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtExtensions
            // 
            this.txtExtensions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtExtensions.Location = new System.Drawing.Point(114, 35);
            this.txtExtensions.Name = "txtExtensions";
            this.txtExtensions.Size = new System.Drawing.Size(360, 20);
            this.txtExtensions.TabIndex = 3;
            this.txtExtensions.TextChanged += new System.EventHandler(this.txtExtensions_TextChanged);
            // 
            // gbLegend
            // 
            this.gbLegend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbLegend.Controls.Add(this.tlpLegend);
            this.gbLegend.Location = new System.Drawing.Point(15, 247);
            this.gbLegend.Name = "gbLegend";
            this.gbLegend.Size = new System.Drawing.Size(459, 212);
            this.gbLegend.TabIndex = 5;
            this.gbLegend.TabStop = false;
            this.gbLegend.Text = "Diff / Merge Arguments Legend";
            // 
            // tlpLegend
            // 
            this.tlpLegend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.tlpLegend.ColumnCount = 1;
            this.tlpLegend.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 71.5F));
            this.tlpLegend.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 28.5F));
            this.tlpLegend.Controls.Add(this.lblWorkingFolderFile, 0, 0);
            this.tlpLegend.Controls.Add(this.lblRemoteFile, 0, 1);
            this.tlpLegend.Controls.Add(this.lblBaselineAncestor, 0, 2);
            this.tlpLegend.Controls.Add(this.lblMergedFile, 0, 3);
            this.tlpLegend.Controls.Add(this.lblFile1Title, 0, 4);
            this.tlpLegend.Controls.Add(this.lblFile2Title, 0, 5);
            this.tlpLegend.Controls.Add(this.lblFile4Title, 0, 6);
            this.tlpLegend.Controls.Add(this.lblMergeOnlyLegend, 0, 7);
            this.tlpLegend.Location = new System.Drawing.Point(6, 19);
            this.tlpLegend.Name = "tlpLegend";
            this.tlpLegend.RowCount = 8;
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLegend.Size = new System.Drawing.Size(447, 184);
            this.tlpLegend.TabIndex = 0;
            // 
            // lblWorkingFolderFile
            // 
            this.lblWorkingFolderFile.AutoSize = true;
            this.lblWorkingFolderFile.Location = new System.Drawing.Point(3, 0);
            this.lblWorkingFolderFile.Name = "lblWorkingFolderFile";
            this.lblWorkingFolderFile.Size = new System.Drawing.Size(185, 15);
            this.lblWorkingFolderFile.TabIndex = 0;
            this.lblWorkingFolderFile.Text = "%1 = Diff: First File / Merge: Working Folder File";
            // 
            // lblRemoteFile
            // 
            this.lblRemoteFile.AutoSize = true;
            this.lblRemoteFile.Location = new System.Drawing.Point(3, 20);
            this.lblRemoteFile.Name = "lblRemoteFile";
            this.lblRemoteFile.Size = new System.Drawing.Size(182, 15);
            this.lblRemoteFile.TabIndex = 2;
            this.lblRemoteFile.Text = "%2 = Diff: Second File / Merge: Repository File";
            // 
            // lblBaselineAncestor
            // 
            this.lblBaselineAncestor.AutoSize = true;
            this.lblBaselineAncestor.Location = new System.Drawing.Point(3, 40);
            this.lblBaselineAncestor.Name = "lblBaselineAncestor";
            this.lblBaselineAncestor.Size = new System.Drawing.Size(250, 15);
            this.lblBaselineAncestor.TabIndex = 4;
            this.lblBaselineAncestor.Text = "%3 = Merge: Baseline / Common Ancestor*";
            // 
            // lblMergedFile
            // 
            this.lblMergedFile.AutoSize = true;
            this.lblMergedFile.Location = new System.Drawing.Point(3, 60);
            this.lblMergedFile.Name = "lblMergedFile";
            this.lblMergedFile.Size = new System.Drawing.Size(169, 15);
            this.lblMergedFile.TabIndex = 6;
            this.lblMergedFile.Text = "%4 = Merge: Destination File*";
            // 
            // lblFile1Title
            // 
            this.lblFile1Title.AutoSize = true;
            this.lblFile1Title.Location = new System.Drawing.Point(3, 80);
            this.lblFile1Title.Name = "lblFile1Title";
            this.lblFile1Title.Size = new System.Drawing.Size(97, 15);
            this.lblFile1Title.TabIndex = 1;
            this.lblFile1Title.Text = "%t1 = Title for %1";
            // 
            // lblFile2Title
            // 
            this.lblFile2Title.AutoSize = true;
            this.lblFile2Title.Location = new System.Drawing.Point(3, 100);
            this.lblFile2Title.Name = "lblFile2Title";
            this.lblFile2Title.Size = new System.Drawing.Size(97, 15);
            this.lblFile2Title.TabIndex = 3;
            this.lblFile2Title.Text = "%t2 = Title for %2";
            // 
            // lblFile4Title
            // 
            this.lblFile4Title.AutoSize = true;
            this.lblFile4Title.Location = new System.Drawing.Point(3, 120);
            this.lblFile4Title.Name = "lblFile4Title";
            this.lblFile4Title.Size = new System.Drawing.Size(134, 15);
            this.lblFile4Title.TabIndex = 5;
            this.lblFile4Title.Text = "%t4 = Title for Destination File*";
            // 
            // lblMergeOnlyLegend
            // 
            this.lblMergeOnlyLegend.AutoSize = true;
            this.lblMergeOnlyLegend.Location = new System.Drawing.Point(3, 140);
            this.lblMergeOnlyLegend.Name = "lblMergeOnlyLegend";
            this.lblMergeOnlyLegend.Size = new System.Drawing.Size(85, 15);
            this.lblMergeOnlyLegend.TabIndex = 8;
            this.lblMergeOnlyLegend.Text = "* - Merge Only";
            this.lblMergeOnlyLegend.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(312, 465);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(79, 24);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(395, 465);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(79, 24);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageViewEdit);
            this.tabControl.Controls.Add(this.tabPageDiff);
            this.tabControl.Controls.Add(this.tabPageMerge);
            this.tabControl.Location = new System.Drawing.Point(15, 71);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(459, 169);
            this.tabControl.TabIndex = 4;
            // 
            // tabPageViewEdit
            // 
            this.tabPageViewEdit.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageViewEdit.Controls.Add(this.btnViewEditBrowse);
            this.tabPageViewEdit.Controls.Add(this.rbViewEditCustom);
            this.tabPageViewEdit.Controls.Add(this.txtViewEditApp);
            this.tabPageViewEdit.Controls.Add(this.rbViewEditDefault);
            this.tabPageViewEdit.Location = new System.Drawing.Point(4, 22);
            this.tabPageViewEdit.Name = "tabPageViewEdit";
            this.tabPageViewEdit.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageViewEdit.Size = new System.Drawing.Size(451, 143);
            this.tabPageViewEdit.TabIndex = 0;
            this.tabPageViewEdit.Text = "View / Edit";
            // 
            // btnViewEditBrowse
            // 
            this.btnViewEditBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnViewEditBrowse.Enabled = false;
            this.btnViewEditBrowse.Location = new System.Drawing.Point(370, 56);
            this.btnViewEditBrowse.Name = "btnViewEditBrowse";
            this.btnViewEditBrowse.Size = new System.Drawing.Size(75, 24);
            this.btnViewEditBrowse.TabIndex = 3;
            this.btnViewEditBrowse.Text = "Browse...";
            this.btnViewEditBrowse.UseVisualStyleBackColor = true;
            this.btnViewEditBrowse.Click += new System.EventHandler(this.btnViewEditBrowse_Click);
            // 
            // rbViewEditCustom
            // 
            this.rbViewEditCustom.AutoSize = true;
            this.rbViewEditCustom.Location = new System.Drawing.Point(10, 31);
            this.rbViewEditCustom.Name = "rbViewEditCustom";
            this.rbViewEditCustom.Size = new System.Drawing.Size(155, 19);
            this.rbViewEditCustom.TabIndex = 1;
            this.rbViewEditCustom.TabStop = true;
            this.rbViewEditCustom.Text = "Use Custom Application";
            this.rbViewEditCustom.UseVisualStyleBackColor = true;
            this.rbViewEditCustom.CheckedChanged += new System.EventHandler(this.rbViewEditCustom_CheckedChanged);
            // 
            // txtViewEditApp
            // 
            this.txtViewEditApp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtViewEditApp.Enabled = false;
            this.txtViewEditApp.Location = new System.Drawing.Point(25, 59);
            this.txtViewEditApp.Name = "txtViewEditApp";
            this.txtViewEditApp.Size = new System.Drawing.Size(340, 20);
            this.txtViewEditApp.TabIndex = 2;
            // 
            // rbViewEditDefault
            // 
            this.rbViewEditDefault.AutoSize = true;
            this.rbViewEditDefault.Checked = true;
            this.rbViewEditDefault.Location = new System.Drawing.Point(10, 10);
            this.rbViewEditDefault.Name = "rbViewEditDefault";
            this.rbViewEditDefault.Size = new System.Drawing.Size(203, 19);
            this.rbViewEditDefault.TabIndex = 0;
            this.rbViewEditDefault.TabStop = true;
            this.rbViewEditDefault.Text = "Use {0} External Program Option";
            this.rbViewEditDefault.UseVisualStyleBackColor = true;
            // 
            // tabPageDiff
            // 
            this.tabPageDiff.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDiff.Controls.Add(this.txtDiffArgs);
            this.tabPageDiff.Controls.Add(this.label2);
            this.tabPageDiff.Controls.Add(this.btnDiffBrowse);
            this.tabPageDiff.Controls.Add(this.rbDiffCustom);
            this.tabPageDiff.Controls.Add(this.txtDiffApp);
            this.tabPageDiff.Controls.Add(this.rbDiffDefault);
            this.tabPageDiff.Location = new System.Drawing.Point(4, 22);
            this.tabPageDiff.Name = "tabPageDiff";
            this.tabPageDiff.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDiff.Size = new System.Drawing.Size(451, 143);
            this.tabPageDiff.TabIndex = 1;
            this.tabPageDiff.Text = "Diff";
            // 
            // txtDiffArgs
            // 
            this.txtDiffArgs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtDiffArgs.Enabled = false;
            this.txtDiffArgs.Location = new System.Drawing.Point(105, 85);
            this.txtDiffArgs.Name = "txtDiffArgs";
            this.txtDiffArgs.Size = new System.Drawing.Size(260, 20);
            this.txtDiffArgs.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(30, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "Arguments:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnDiffBrowse
            // 
            this.btnDiffBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDiffBrowse.Enabled = false;
            this.btnDiffBrowse.Location = new System.Drawing.Point(370, 56);
            this.btnDiffBrowse.Name = "btnDiffBrowse";
            this.btnDiffBrowse.Size = new System.Drawing.Size(75, 24);
            this.btnDiffBrowse.TabIndex = 3;
            this.btnDiffBrowse.Text = "Browse...";
            this.btnDiffBrowse.UseVisualStyleBackColor = true;
            this.btnDiffBrowse.Click += new System.EventHandler(this.btnDiffBrowse_Click);
            // 
            // rbDiffCustom
            // 
            this.rbDiffCustom.AutoSize = true;
            this.rbDiffCustom.Location = new System.Drawing.Point(10, 31);
            this.rbDiffCustom.Name = "rbDiffCustom";
            this.rbDiffCustom.Size = new System.Drawing.Size(155, 19);
            this.rbDiffCustom.TabIndex = 1;
            this.rbDiffCustom.TabStop = true;
            this.rbDiffCustom.Text = "Use Custom Application";
            this.rbDiffCustom.UseVisualStyleBackColor = true;
            this.rbDiffCustom.CheckedChanged += new System.EventHandler(this.rbDiffCustom_CheckedChanged);
            // 
            // txtDiffApp
            // 
            this.txtDiffApp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtDiffApp.Enabled = false;
            this.txtDiffApp.Location = new System.Drawing.Point(25, 59);
            this.txtDiffApp.Name = "txtDiffApp";
            this.txtDiffApp.Size = new System.Drawing.Size(340, 20);
            this.txtDiffApp.TabIndex = 2;
            // 
            // rbDiffDefault
            // 
            this.rbDiffDefault.AutoSize = true;
            this.rbDiffDefault.Checked = true;
            this.rbDiffDefault.Location = new System.Drawing.Point(10, 10);
            this.rbDiffDefault.Name = "rbDiffDefault";
            this.rbDiffDefault.Size = new System.Drawing.Size(125, 19);
            this.rbDiffDefault.TabIndex = 0;
            this.rbDiffDefault.TabStop = true;
            this.rbDiffDefault.Text = "Use {0} Diff Option";
            this.rbDiffDefault.UseVisualStyleBackColor = true;
            // 
            // tabPageMerge
            // 
            this.tabPageMerge.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageMerge.Controls.Add(this.txtMergeArgs);
            this.tabPageMerge.Controls.Add(this.lblMergeArgs);
            this.tabPageMerge.Controls.Add(this.txtMergeReturnCode);
            this.tabPageMerge.Controls.Add(this.chkResolveMergeStatus);
            this.tabPageMerge.Controls.Add(this.btnMergeBrowse);
            this.tabPageMerge.Controls.Add(this.rbMergeCustom);
            this.tabPageMerge.Controls.Add(this.txtMergeApp);
            this.tabPageMerge.Controls.Add(this.rbMergeDefault);
            this.tabPageMerge.Location = new System.Drawing.Point(4, 22);
            this.tabPageMerge.Name = "tabPageMerge";
            this.tabPageMerge.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageMerge.Size = new System.Drawing.Size(451, 143);
            this.tabPageMerge.TabIndex = 2;
            this.tabPageMerge.Text = "Merge";
            // 
            // txtMergeArgs
            // 
            this.txtMergeArgs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtMergeArgs.Enabled = false;
            this.txtMergeArgs.Location = new System.Drawing.Point(105, 85);
            this.txtMergeArgs.Name = "txtMergeArgs";
            this.txtMergeArgs.Size = new System.Drawing.Size(260, 20);
            this.txtMergeArgs.TabIndex = 5;
            // 
            // lblMergeArgs
            // 
            this.lblMergeArgs.AutoSize = true;
            this.lblMergeArgs.Location = new System.Drawing.Point(30, 88);
            this.lblMergeArgs.Name = "lblMergeArgs";
            this.lblMergeArgs.Size = new System.Drawing.Size(69, 15);
            this.lblMergeArgs.TabIndex = 4;
            this.lblMergeArgs.Text = "Arguments:";
            this.lblMergeArgs.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtMergeReturnCode
            // 
            this.txtMergeReturnCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMergeReturnCode.Enabled = false;
            this.txtMergeReturnCode.Location = new System.Drawing.Point(324, 111);
            this.txtMergeReturnCode.Name = "txtMergeReturnCode";
            this.txtMergeReturnCode.Size = new System.Drawing.Size(41, 20);
            this.txtMergeReturnCode.TabIndex = 7;
            // 
            // chkResolveMergeStatus
            // 
            this.chkResolveMergeStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkResolveMergeStatus.AutoSize = true;
            this.chkResolveMergeStatus.Enabled = false;
            this.chkResolveMergeStatus.Location = new System.Drawing.Point(80, 112);
            this.chkResolveMergeStatus.Name = "chkResolveMergeStatus";
            this.chkResolveMergeStatus.Size = new System.Drawing.Size(243, 19);
            this.chkResolveMergeStatus.TabIndex = 6;
            this.chkResolveMergeStatus.Text = "&Resolve Merge Status with Return Code";
            this.chkResolveMergeStatus.UseVisualStyleBackColor = true;
            this.chkResolveMergeStatus.CheckedChanged += new System.EventHandler(this.chkResolveMergeStatus_CheckedChanged);
            // 
            // btnMergeBrowse
            // 
            this.btnMergeBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMergeBrowse.Enabled = false;
            this.btnMergeBrowse.Location = new System.Drawing.Point(370, 56);
            this.btnMergeBrowse.Name = "btnMergeBrowse";
            this.btnMergeBrowse.Size = new System.Drawing.Size(75, 24);
            this.btnMergeBrowse.TabIndex = 3;
            this.btnMergeBrowse.Text = "Browse...";
            this.btnMergeBrowse.UseVisualStyleBackColor = true;
            this.btnMergeBrowse.Click += new System.EventHandler(this.btnMergeBrowse_Click);
            // 
            // rbMergeCustom
            // 
            this.rbMergeCustom.AutoSize = true;
            this.rbMergeCustom.Location = new System.Drawing.Point(10, 31);
            this.rbMergeCustom.Name = "rbMergeCustom";
            this.rbMergeCustom.Size = new System.Drawing.Size(155, 19);
            this.rbMergeCustom.TabIndex = 1;
            this.rbMergeCustom.TabStop = true;
            this.rbMergeCustom.Text = "Use Custom Application";
            this.rbMergeCustom.UseVisualStyleBackColor = true;
            this.rbMergeCustom.CheckedChanged += new System.EventHandler(this.rbMergeCustom_CheckedChanged);
            // 
            // txtMergeApp
            // 
            this.txtMergeApp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtMergeApp.Enabled = false;
            this.txtMergeApp.Location = new System.Drawing.Point(25, 59);
            this.txtMergeApp.Name = "txtMergeApp";
            this.txtMergeApp.Size = new System.Drawing.Size(340, 20);
            this.txtMergeApp.TabIndex = 2;
            // 
            // rbMergeDefault
            // 
            this.rbMergeDefault.AutoSize = true;
            this.rbMergeDefault.Checked = true;
            this.rbMergeDefault.Location = new System.Drawing.Point(10, 10);
            this.rbMergeDefault.Name = "rbMergeDefault";
            this.rbMergeDefault.Size = new System.Drawing.Size(143, 19);
            this.rbMergeDefault.TabIndex = 0;
            this.rbMergeDefault.TabStop = true;
            this.rbMergeDefault.Text = "Use {0} Merge Option";
            this.rbMergeDefault.UseVisualStyleBackColor = true;
            // 
            // FormCustomExternalProgram
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 496);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbLegend);
            this.Controls.Add(this.txtExtensions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCustomExternalProgram";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Custom External Application";
            this.gbLegend.ResumeLayout(false);
            this.tlpLegend.ResumeLayout(false);
            this.tlpLegend.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPageViewEdit.ResumeLayout(false);
            this.tabPageViewEdit.PerformLayout();
            this.tabPageDiff.ResumeLayout(false);
            this.tabPageDiff.PerformLayout();
            this.tabPageMerge.ResumeLayout(false);
            this.tabPageMerge.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="FormCustomExternalProgram" />.
        /// </summary>
        /// <param name="listExistingApps">List of existing <see cref="LocalSettings.CustomExternalApp" />.</param>
        public FormCustomExternalProgram(List<LocalSettings.CustomExternalApp> listExistingApps)
        {
            InitializeComponent();

            // A null list gives an empty copy, which turns off both the name check and the
            // extension overlap check.
            if (null != listExistingApps)
            {
                // Only references are added, into the form's own list, so a later add or remove on
                // the caller's list does not reach the duplicate checks.
                foreach (LocalSettings.CustomExternalApp app in listExistingApps)
                {
                    _listExistingApps.Add(app);
                }
            }

            // Runs after InitializeComponent, because it writes into the designer controls and
            // formats their "{0}" texts.
            UpdateData(false);
        }

        /// <summary>
        /// Creates a new instance of <see cref="FormCustomExternalProgram" />.
        /// </summary>
        /// <param name="listExistingApps">List of existing <see cref="LocalSettings.CustomExternalApp" />.</param>
        public FormCustomExternalProgram(LocalSettings.CustomExternalApp app,
                                         int nSelectedTab,
                                         List<LocalSettings.CustomExternalApp> listExistingApps)
        {
            InitializeComponent();

            // A non-null app puts UpdateData in edit mode: fields are loaded from it, the name box
            // is read-only, and same-name entries are exempt from both clash checks. Passing null
            // here gives create mode but still applies the tab choice.
            _appIn = app;
            // Any tab value outside -1 to 2 is ignored rather than rejected, so a bad value only
            // loses the initial tab choice.
            if ((nSelectedTab >= DONT_CARE_TAB) && (nSelectedTab <= MERGE_TAB))
            {
                // For example, DIFF_TAB (1) opens on the Diff page, while 3 or -5 leave the
                // designer's View / Edit page.
                _nInitialSelectedTab = nSelectedTab;
            }

            if (null != listExistingApps)
            {
                // The entries are not cloned. In edit mode the name check compares _appIn with
                // each list entry using !=, so the app passed in should be the same object held in
                // listExistingApps. A separate copy with the same name is reported as a clash
                // unless that comparison treats it as equal.
                foreach (LocalSettings.CustomExternalApp oneApp in listExistingApps)
                {
                    _listExistingApps.Add(oneApp);
                }
            }

            // The tab choice is applied inside UpdateData, after the fields are filled.
            UpdateData(false);
        }

        /// <summary>
        /// Returns the newly created/edited <see cref="LocalSettings.CustomExternalApp" /> object.
        /// </summary>
        /// <returns></returns>
        public LocalSettings.CustomExternalApp GetCustomExternalAppAfterClose()
        {
            // Returns null unless OK passed validation.
            return _appOut;
        }

        /// <summary>
        /// Prompts the user to browse to an application to be used.
        /// </summary>
        /// <param name="txt"></param>
        private void BrowseForApp(TextBox txt)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // FilterIndex is one-based, so 1 opens on the executables entry; the user can still
            // switch to all files.
            dlg.Filter = "Executable files (*.exe, *.bat, *.cmd, *.com)|*.exe;*.bat;*.cmd;*.com|All files (*.*)|*.*";
            dlg.FilterIndex = 1;

            // The current path seeds the dialog. For example, "C:\Tools\diff.exe" opens in
            // "C:\Tools" with "diff.exe" preselected.
            string strLastBrowsed = txt.Text;
            string strInitDir = string.Empty;
            if (string.IsNullOrEmpty(strLastBrowsed))
            {
                strInitDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            else
            {
                try
                {
                    // GetDirectoryName returns null for a root such as "C:\", and the
                    // IsNullOrEmpty test below then treats it as no folder.
                    strInitDir = System.IO.Path.GetDirectoryName(strLastBrowsed);
                    // A path ending in a separator gives an empty file name, so nothing is
                    // preselected.
                    strLastBrowsed = System.IO.Path.GetFileName(strLastBrowsed);
                }
                catch (ArgumentException)
                {
                    // Text that is not a valid path gives the dialog no starting folder or file.
                    strInitDir = string.Empty;
                    strLastBrowsed = string.Empty;
                }
            }

            // A bare file name has no directory part, so InitialDirectory is left for the dialog
            // to choose.
            if (false == string.IsNullOrEmpty(strInitDir))
            {
                dlg.InitialDirectory = strInitDir;
            }

            if (false == string.IsNullOrEmpty(strLastBrowsed))
            {
                dlg.FileName = strLastBrowsed;
            }

            // Shown modally with this form as owner, so this form cannot be used until the file
            // dialog closes.
            if (DialogResult.OK == dlg.ShowDialog(this))
			{
                // The text box is changed only on OK. Cancelling the file dialog keeps the earlier
                // value.
                txt.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Updates the form's data this includes transferring data into the form (save == false) and transferring and validating the form's data (save == true).
        /// </summary>
        /// <param name="bSaveAndValidate"></param>
        /// <returns></returns>
        private bool UpdateData(bool bSaveAndValidate)
        {
            // Checks run in a fixed order: name, extension syntax, extension overlap, then View /
            // Edit, Diff and Merge. The first failure shows a message, focuses the field at fault
            // and skips every later check.
            bool bRet = true;
            // Save mode builds a new entry from the controls and changes them only by moving focus
            // or the selected tab. Load mode is the only path that writes values into the
            // controls.
            if (bSaveAndValidate)
            {
                // The name is used as typed, without trimming, so "tool " and "tool" do not clash
                // under the case-insensitive compare below.
                if (txtName.Text.Length > 0)
                {
                    string strName = txtName.Text;
                    if (_listExistingApps.Count > 0)
                    {
                        foreach (LocalSettings.CustomExternalApp app in _listExistingApps)
                        {
                            // Names compare case-insensitively, so "WinMerge" and "winmerge"
                            // clash.
                            if (0 == string.Compare(app.GetName(), strName, true))
                            {
                                // A same-name match is allowed only when it is the entry passed in
                                // for editing. When creating, any match fails.
                                if ((null == _appIn) || (_appIn != app))
                                {
                                    MessageBox.Show(this, "There is a current external application with the same name.  Please provide a Unique name for the Custom External Application", this.Text);
                                    txtName.Focus();
                                    bRet = false;
                                    // Stops at the first clash, so only one message is shown.
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (0 == txtName.Text.Length)
                {
                    // An empty name fails before the list is consulted, and bRet false then skips
                    // every later check.
                    MessageBox.Show(this, "Please provide a unique name for the Custom External Application", this.Text);
                    txtName.Focus();
                    bRet = false;
                }


                if (bRet)
                {                    
                    string strExtensions = txtExtensions.Text;
                    // Empty input is reported by the last else branch; a non-empty value goes on
                    // to the wildcard and content tests.
                    if (strExtensions.Length > 0)
                    {
                        // '?' is rejected outright, while '*' is stripped below. So "*.jpg" passes
                        // but "?.jpg" does not.
                        if (strExtensions.IndexOf('?') < 0)
                        {
                            // Stripping is used only to test that something other than separators
                            // and wildcards was typed. For example, "*.*, ;" becomes "" and fails,
                            // while ".bmp, .jpg" becomes "bmp jpg" and passes. The stripped text
                            // is never stored.
                            strExtensions = strExtensions.Replace("*", "");
                            strExtensions = strExtensions.Replace(".", "");
                            strExtensions = strExtensions.Replace(",", "");
                            strExtensions = strExtensions.Replace(";", "");
                            // Trim removes only outer whitespace, so the " " left from ", "
                            // becomes empty while the inner space in "bmp jpg" stays. Only the
                            // resulting length matters.
                            strExtensions = strExtensions.Trim();

                            if (strExtensions.Length == 0)
                            {
                                MessageBox.Show(this, 
                                                "Please provide a comma separated list of extensions without wildcards.  Wildcard characters within the extension should be removed.",
                                                this.Text);
                                
                                txtExtensions.Focus();
                                bRet = false;
                            }
                        }
                        else
                        {
                            // Any '?' fails the whole list, even when the rest is valid, for
                            // example ".png, .jp?".
                            MessageBox.Show(this, "Sorry.  Wildcard characters within extensions are not currently supported and will need to be removed.", this.Text);
                            txtExtensions.Focus();
                            bRet = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, "Please provide a comma separated list of extensions.", this.Text);
                        txtExtensions.Focus();
                        bRet = false;
                    }
                }

                if (bRet)
                {
                    // Built from the raw extension text. Splitting it into the list checked below
                    // is left to CustomExternalApp.
                    LocalSettings.CustomExternalApp app = new LocalSettings.CustomExternalApp(txtName.Text, txtExtensions.Text);
                    // Skipped entirely when no entries were passed in. Which extensions count as
                    // shared is left to GetExtensionList and HasExtension, with true passed as the
                    // second argument.
                    if (_listExistingApps.Count > 0)
                    {
                        string strName = app.GetName();
                        List<string> listNewExtensions = app.GetExtensionList();
                        // When editing, an existing entry whose name matches the edited one
                        // case-insensitively is skipped, so the entry is not compared with its own
                        // stored extensions. For example, editing "WinMerge" and keeping ".txt"
                        // passes even though the stored "WinMerge" already lists ".txt". When
                        // creating, every entry is checked.
                        foreach (LocalSettings.CustomExternalApp existingApp in _listExistingApps)
                        {
                            // Only need to check this against existing custom apps if they aren't the app being edited (or the names are in fact different)
                            if ((null == _appIn) || (0 != string.Compare(strName, existingApp.GetName(), true)))
                            {
                                foreach (string str in listNewExtensions)
                                {
                                    // Stops at the first shared extension and names the app that
                                    // owns it. The outer break below then ends the whole scan.
                                    if (existingApp.HasExtension(str, true))
                                    {
                                        // Only the first shared extension with the first owning
                                        // entry is reported. Further overlaps show up on later OK
                                        // presses, once this one is removed.
                                        MessageBox.Show(this, string.Format("The custom external application ({0}) is currently using the extension \"{1}\".  The extension must be removed from the extension list before the custom application can be saved.", existingApp.GetName(), str), this.Text);
                                        bRet = false;
                                        txtExtensions.Focus();
                                        break;
                                    }
                                }

                                if (false == bRet)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // The program path is required only when Custom is selected. The same applies
                    // to Diff and Merge below.
                    if (bRet && rbViewEditCustom.Checked)
                    {
                        if (txtViewEditApp.Text.Length == 0)
                        {
                            MessageBox.Show(this, "Please provide an executable for View and Edit.", this.Text);
                            // The empty field may be on a page that is not showing, so switching
                            // first lets the Focus call below reach it. The page stays selected
                            // after the message, pointing the user at the field.
                            if (tabControl.SelectedTab != tabPageViewEdit )
                            {
                                tabControl.SelectedTab = tabPageViewEdit;
                            }
                            txtViewEditApp.Focus();
                            bRet = false;
                        }
                    }

                    if (bRet)
                    {
                        // The path is stored even when Custom is off, so a path typed earlier
                        // survives switching back to the default option.
                        app.ViewEditEnabled = rbViewEditCustom.Checked;
                        app.ViewEditApp = txtViewEditApp.Text;
                    }

                    if (bRet && rbDiffCustom.Checked)
                    {
                        if (txtDiffApp.Text.Length == 0)
                        {
                            // Diff needs both a program and arguments. The program is tested
                            // first, so when both are empty only the program is reported.
                            MessageBox.Show(this, "Please provide an executable for Diff.", this.Text);
                            if (tabControl.SelectedTab != tabPageDiff)
                            {
                                tabControl.SelectedTab = tabPageDiff;
                            }

                            txtDiffApp.Focus();
                            bRet = false;
                        }
                        else if (txtDiffArgs.Text.Length == 0)
                        {
                            // Reached only when a program is given; for example, a program path
                            // with the default arguments deleted fails here.
                            MessageBox.Show(this, "Please provide the arguments for Diff.", this.Text);
                            if (tabControl.SelectedTab != tabPageDiff)
                            {
                                tabControl.SelectedTab = tabPageDiff;
                            }

                            txtDiffArgs.Focus();
                            bRet = false;
                        }
                    }

                    if (bRet)
                    {
                        // The Diff arguments are always stored. For a new entry they hold the "%1"
                        // "%2" default even if Diff was never customized.
                        app.DiffEnabled = rbDiffCustom.Checked;
                        app.DiffApp = txtDiffApp.Text;
                        app.DiffArgs = txtDiffArgs.Text;
                    }

                    if (bRet && rbMergeCustom.Checked)
                    {
                        if (txtMergeApp.Text.Length == 0)
                        {
                            MessageBox.Show(this, "Please provide an executable for Merge.", this.Text);
                            if (tabControl.SelectedTab != tabPageMerge)
                            {
                                tabControl.SelectedTab = tabPageMerge;
                            }
                            txtMergeApp.Focus();
                            bRet = false;
                        }
                        else if (txtMergeArgs.Text.Length == 0)
                        {
                            MessageBox.Show(this, "Please provide the arguments for Merge.", this.Text);
                            if (tabControl.SelectedTab != tabPageMerge)
                            {
                                tabControl.SelectedTab = tabPageMerge;
                            }

                            txtMergeArgs.Focus();
                            bRet = false;
                        }

                        // Reached only with Custom merge on and both program and arguments
                        // present. The return code is required only when the resolve box is
                        // ticked: ticked with an empty box fails, unticked with an empty box
                        // passes.
                        if (bRet)
                        {
                            // Must have a successful Return Code
                            if (chkResolveMergeStatus.Checked && txtMergeReturnCode.Text.Length == 0)
                            {
                                MessageBox.Show(this, "Please provide the return code for a successful Merge.", this.Text);
                                if (tabControl.SelectedTab != tabPageMerge)
                                {
                                    tabControl.SelectedTab = tabPageMerge;
                                }
                                
                                txtMergeReturnCode.Focus();
                                bRet = false;
                            }
                        }
                    }

                    if (bRet)
                    {
                        app.MergeEnabled = rbMergeCustom.Checked;
                        app.MergeApp = txtMergeApp.Text;
                        app.MergeArgs = txtMergeArgs.Text;
                        // Stored on every successful save, even with Custom merge off, as the
                        // program paths and arguments are.
                        app.MergeAutoResolve = chkResolveMergeStatus.Checked;
                        
                        string strReturnCode = txtMergeReturnCode.Text;
                        // The stored code is cut to its first 8 characters. For example,
                        // "123456789" becomes "12345678".
                        if (strReturnCode.Length > 8)
                        {
                            strReturnCode = strReturnCode.Substring(0, 8);
                        }
                        app.MergeAppReturnCode = strReturnCode;

                        // This is the only place _appOut is assigned, so a caller never receives a
                        // partly validated entry.
                        _appOut = app;
                    }
                }
            }
            else
            {
                // Defaults for a new entry. Each Custom radio starts unchecked, so every dependent
                // control is disabled here to match.
                if (null == _appIn)
                {
                    // Default View / Edit Setup
                    rbViewEditDefault.Checked = true;
                    txtViewEditApp.Enabled = false;
                    btnViewEditBrowse.Enabled = false;

                    // Default Diff Setup
                    rbDiffDefault.Checked = true;
                    txtDiffApp.Enabled = false;
                    // The placeholders are quoted so that file paths with spaces reach the program
                    // as single arguments.
                    txtDiffArgs.Text = "\"%1\" \"%2\"";
                    txtDiffArgs.Enabled = false;
                    btnDiffBrowse.Enabled = false;
                    
                    // Default Merge Setup
                    rbMergeDefault.Checked = true;
                    txtMergeApp.Enabled = false;
                    chkResolveMergeStatus.Checked = false;
                    // Per the legend: working folder file, baseline, repository file, then
                    // destination.
                    txtMergeArgs.Text = "\"%1\" \"%3\" \"%2\" \"%4\"";
                    txtMergeArgs.Enabled = false;
                    btnMergeBrowse.Enabled = false;
                    chkResolveMergeStatus.Enabled = false;
                    txtMergeReturnCode.Enabled = false;
                }
                else
                {
                    // Each Custom radio set below raises its CheckedChanged handler when it turns
                    // true, which enables the matching controls. A false value leaves the
                    // designer's Default radio checked and the controls disabled.
                    txtName.Text = _appIn.GetName();
                    // Editing cannot rename, because the name is what identifies the edited entry
                    // during the overlap check.
                    txtName.ReadOnly = true;
                    // Extensions are shown as the text ExtensionListToString produces, and on save
                    // that text is handed back unchanged to the CustomExternalApp constructor.
                    txtExtensions.Text = _appIn.ExtensionListToString();

                    // View / Edit
                    rbViewEditCustom.Checked = _appIn.ViewEditEnabled;
                    txtViewEditApp.Text = _appIn.ViewEditApp;

                    // Diff
                    rbDiffCustom.Checked = _appIn.DiffEnabled;
                    // Paths and arguments are loaded even when their Custom radio is off, matching
                    // the save path, which stores them regardless.
                    txtDiffApp.Text = _appIn.DiffApp;
                    txtDiffArgs.Text = _appIn.DiffArgs;

                    // Merge
                    rbMergeCustom.Checked = _appIn.MergeEnabled;
                    txtMergeApp.Text = _appIn.MergeApp;
                    txtMergeArgs.Text = _appIn.MergeArgs;
                    // This is set after rbMergeCustom. While the merge handler runs, the checkbox
                    // still reads false, so it is this checkbox's own handler that enables the
                    // return code box.
                    chkResolveMergeStatus.Checked = _appIn.MergeAutoResolve;
                    txtMergeReturnCode.Text = _appIn.MergeAppReturnCode.ToString();
                }
                
                // UpdateData(false) runs once per dialog, from the constructor, so this tooltip is
                // attached once.
                ToolTip tip = new ToolTip();
                tip.SetToolTip(txtExtensions, "Comma separated list of extensions.  For example : \".bmp, .jpg, .png, .tiff\"");

                // Applied after the fields are loaded, so the chosen page shows the filled-in
                // values.
                if (_nInitialSelectedTab != DONT_CARE_TAB)
                {
                    tabControl.SelectedIndex = _nInitialSelectedTab;
                }

                // The designer texts carry a "{0}" placeholder that is filled once here. A second
                // formatting pass would find no placeholder and leave the text unchanged.
                rbViewEditDefault.Text = string.Format(rbViewEditDefault.Text, Brander.ShortProductName);
                rbDiffDefault.Text = string.Format(rbDiffDefault.Text, Brander.ShortProductName);
                rbMergeDefault.Text = string.Format(rbMergeDefault.Text, Brander.ShortProductName);
            }

            // Load mode never clears bRet, so it always returns true there. The constructors
            // ignore the value, and only btnOK_Click uses it.
            return bRet;
        }

        private void rbViewEditCustom_CheckedChanged(object sender, EventArgs e)
        {
            // Only the Custom radios have handlers. Each tab's two radios share a page, so picking
            // Default unchecks Custom and raises this handler with Checked false, which disables
            // the controls again.
            bool bEnabled = rbViewEditCustom.Checked;
            txtViewEditApp.Enabled = bEnabled;
            btnViewEditBrowse.Enabled = bEnabled;
        }

        private void rbDiffCustom_CheckedChanged(object sender, EventArgs e)
        {
            // Diff also gates its arguments box, which View / Edit does not have.
            bool bEnabled = rbDiffCustom.Checked;
            txtDiffApp.Enabled = bEnabled;
            txtDiffArgs.Enabled = bEnabled;
            btnDiffBrowse.Enabled = bEnabled;
        }

        private void rbMergeCustom_CheckedChanged(object sender, EventArgs e)
        {
            // Merge gates the program, arguments, browse button and resolve checkbox together.
            bool bEnabled = rbMergeCustom.Checked;
            txtMergeApp.Enabled = bEnabled;
            txtMergeArgs.Enabled = bEnabled;
            btnMergeBrowse.Enabled = bEnabled;
            chkResolveMergeStatus.Enabled = bEnabled;
            // The return code box needs both Custom merge selected and the resolve checkbox
            // ticked.
            txtMergeReturnCode.Enabled = bEnabled && chkResolveMergeStatus.Checked;
        }

        private void chkResolveMergeStatus_CheckedChanged(object sender, EventArgs e)
        {
            // A user can tick the box only while rbMergeCustom_CheckedChanged has enabled it.
            // Unticking always disables the return code box.
            bool bEnabled = chkResolveMergeStatus.Checked;
            // Reacts only to the checkbox. The merge radio handler above also applies the Custom
            // merge condition.
            txtMergeReturnCode.Enabled = bEnabled;
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // Enables OK only when both boxes have text. Content rules are still enforced in
            // UpdateData.
            btnOK.Enabled = (txtName.Text.Length > 0) && (txtExtensions.Text.Length > 0);
        }

        private void txtExtensions_TextChanged(object sender, EventArgs e)
        {
            // Edit-mode load fills both boxes, which raises these handlers, so OK starts enabled.
            // For a new entry both boxes start empty, and OK stays disabled as the designer set
            // it.
            btnOK.Enabled = (txtName.Text.Length > 0) && (txtExtensions.Text.Length > 0);
        }

        /// <summary>
        /// btnOK has no DialogResult of its own, so this assignment alone decides whether the
        /// dialog closes. As AcceptButton, it is also what the Enter key triggers.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // DialogResult.None keeps the dialog open after a failed check, so the user can
            // correct the field that was focused.
            DialogResult = UpdateData(true) ? DialogResult.OK : DialogResult.None;
        }

        private void btnViewEditBrowse_Click(object sender, EventArgs e)
        {
            // All three Browse buttons share BrowseForApp and differ only in the target box.
            // Browsing never touches the arguments boxes.
            BrowseForApp(txtViewEditApp);
        }

        private void btnDiffBrowse_Click(object sender, EventArgs e)
        {
            BrowseForApp(txtDiffApp);
        }

        private void btnMergeBrowse_Click(object sender, EventArgs e)
        {
            BrowseForApp(txtMergeApp);
        }

        #endregion // Implementation
    }
}
