/*
 * Creates the history filter dialog's controls, applies their resource settings and wires event
 * handlers; setup continues in three later initialization calls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib.Properties;
using VaultClientNetLib;

namespace VaultClientPresentationLib
{
	public partial class HistoryFilter : FormDialogBase_Fixed
	{
        /// <summary>
        /// Layout is suspended on the containers before their children are added and configured.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryFilter));
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            buttonHelp = new System.Windows.Forms.Button();
            tabGeneral = new System.Windows.Forms.TabPage();
            checkBoxShowDialog = new System.Windows.Forms.CheckBox();
            checkBoxGeneralRecursive = new System.Windows.Forms.CheckBox();
            groupBox1 = new System.Windows.Forms.GroupBox();
            radioButtonByVersion = new System.Windows.Forms.RadioButton();
            radioButtonByItem = new System.Windows.Forms.RadioButton();
            textBoxGeneralTop = new System.Windows.Forms.TextBox();
            buttonGeneralChangeTop = new System.Windows.Forms.Button();
            panelGeneral = new System.Windows.Forms.Panel();
            tabDates = new System.Windows.Forms.TabPage();
            panelDates = new System.Windows.Forms.Panel();
            groupBoxLabels = new System.Windows.Forms.GroupBox();
            label8 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            buttonBrowseToLabel = new System.Windows.Forms.Button();
            textBoxToLabel = new System.Windows.Forms.TextBox();
            buttonBrowseFromLabel = new System.Windows.Forms.Button();
            textBoxFromLabel = new System.Windows.Forms.TextBox();
            radioLabelRange = new System.Windows.Forms.RadioButton();
            buttonbrowseBefore = new System.Windows.Forms.Button();
            textBoxBeforeLabel = new System.Windows.Forms.TextBox();
            radioBeforeLabel = new System.Windows.Forms.RadioButton();
            buttonBrowseSince = new System.Windows.Forms.Button();
            textBoxAfterLabel = new System.Windows.Forms.TextBox();
            radioSinceLabel = new System.Windows.Forms.RadioButton();
            radioNoLabelFilter = new System.Windows.Forms.RadioButton();
            groupBoxDates = new System.Windows.Forms.GroupBox();
            radioButtonDatesNoFilter = new System.Windows.Forms.RadioButton();
            dateTimePickerDatesExcludeBefore = new System.Windows.Forms.DateTimePicker();
            radioButtonDatesExcludeBefore = new System.Windows.Forms.RadioButton();
            dateTimePickerDatesExcludeAfter = new System.Windows.Forms.DateTimePicker();
            radioButtonDatesExcludeAfter = new System.Windows.Forms.RadioButton();
            dateTimePickerDatesIncludeFrom = new System.Windows.Forms.DateTimePicker();
            label1 = new System.Windows.Forms.Label();
            radioButtonDatesIncludeRange = new System.Windows.Forms.RadioButton();
            dateTimePickerDatesIncludeTo = new System.Windows.Forms.DateTimePicker();
            label2 = new System.Windows.Forms.Label();
            numericUpDownDatesIncludeDays = new System.Windows.Forms.NumericUpDown();
            label3 = new System.Windows.Forms.Label();
            radioButtonDatesIncludeDays = new System.Windows.Forms.RadioButton();
            tabUsers = new System.Windows.Forms.TabPage();
            panelUsers = new System.Windows.Forms.Panel();
            listBoxUsersUserList = new System.Windows.Forms.ListBox();
            radioButtonUsersFilterByUser = new System.Windows.Forms.RadioButton();
            radioButtonUsersNoFilter = new System.Windows.Forms.RadioButton();
            tabFilenames = new System.Windows.Forms.TabPage();
            panelFilenames = new System.Windows.Forms.Panel();
            textBoxFilenamesByString = new System.Windows.Forms.TextBox();
            textBoxFilenamesByExtension = new System.Windows.Forms.TextBox();
            radioButtonFilenamesByString = new System.Windows.Forms.RadioButton();
            radioButtonFilenamesByExtension = new System.Windows.Forms.RadioButton();
            radioButtonFilenamesNoFilter = new System.Windows.Forms.RadioButton();
            tabActions = new System.Windows.Forms.TabPage();
            panelActions = new System.Windows.Forms.Panel();
            groupBoxActions = new System.Windows.Forms.GroupBox();
            checkBoxActionsAdd = new System.Windows.Forms.CheckBox();
            checkBoxActionsCheckin = new System.Windows.Forms.CheckBox();
            checkBoxActionsRollback = new System.Windows.Forms.CheckBox();
            checkBoxActionsPropertyChange = new System.Windows.Forms.CheckBox();
            checkBoxActionsBranch = new System.Windows.Forms.CheckBox();
            checkBoxActionsShare = new System.Windows.Forms.CheckBox();
            checkBoxActionsMove = new System.Windows.Forms.CheckBox();
            checkBoxActionsRename = new System.Windows.Forms.CheckBox();
            checkBoxActionsSnapshot = new System.Windows.Forms.CheckBox();
            checkBoxActionsPinUnpin = new System.Windows.Forms.CheckBox();
            checkBoxActionsLabel = new System.Windows.Forms.CheckBox();
            checkBoxActionsObliterate = new System.Windows.Forms.CheckBox();
            checkBoxActionsUndelete = new System.Windows.Forms.CheckBox();
            checkBoxActionsDelete = new System.Windows.Forms.CheckBox();
            label4 = new System.Windows.Forms.Label();
            buttonToggle = new System.Windows.Forms.Button();
            tabComments = new System.Windows.Forms.TabPage();
            panelComments = new System.Windows.Forms.Panel();
            textBoxCommentsByString = new System.Windows.Forms.TextBox();
            radioButtonCommentsByString = new System.Windows.Forms.RadioButton();
            radioButtonCommentsAny = new System.Windows.Forms.RadioButton();
            radioButtonCommentsNoFilter = new System.Windows.Forms.RadioButton();
            tabSort = new System.Windows.Forms.TabPage();
            panelSort = new System.Windows.Forms.Panel();
            groupBox3 = new System.Windows.Forms.GroupBox();
            radioButtonSort2Ascending = new System.Windows.Forms.RadioButton();
            comboBoxSort2Field = new System.Windows.Forms.ComboBox();
            radioButtonSort2Descending = new System.Windows.Forms.RadioButton();
            groupBox2 = new System.Windows.Forms.GroupBox();
            radioButtonSort1Ascending = new System.Windows.Forms.RadioButton();
            comboBoxSort1Field = new System.Windows.Forms.ComboBox();
            radioButtonSort1Descending = new System.Windows.Forms.RadioButton();
            groupBox4 = new System.Windows.Forms.GroupBox();
            radioButtonSort3Ascending = new System.Windows.Forms.RadioButton();
            comboBoxSort3Field = new System.Windows.Forms.ComboBox();
            radioButtonSort3Descending = new System.Windows.Forms.RadioButton();
            tabControlFilters = new System.Windows.Forms.TabControl();
            mainMenu1 = new System.Windows.Forms.MainMenu();
            menuItemFavorites = new System.Windows.Forms.MenuItem();
            menuItemAddFavorite = new System.Windows.Forms.MenuItem();
            menuItemViewFavorite = new System.Windows.Forms.MenuItem();
            tabGeneral.SuspendLayout();
            groupBox1.SuspendLayout();
            tabDates.SuspendLayout();
            panelDates.SuspendLayout();
            groupBoxLabels.SuspendLayout();
            groupBoxDates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(numericUpDownDatesIncludeDays)).BeginInit();
            tabUsers.SuspendLayout();
            panelUsers.SuspendLayout();
            tabFilenames.SuspendLayout();
            panelFilenames.SuspendLayout();
            tabActions.SuspendLayout();
            panelActions.SuspendLayout();
            groupBoxActions.SuspendLayout();
            tabComments.SuspendLayout();
            panelComments.SuspendLayout();
            tabSort.SuspendLayout();
            panelSort.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox4.SuspendLayout();
            tabControlFilters.SuspendLayout();
            SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(buttonHelp, "buttonHelp");
            buttonHelp.CausesValidation = false;
            buttonHelp.Name = "buttonHelp";
            buttonHelp.Click += new System.EventHandler(buttonHelp_Click);
            // 
            // tabGeneral
            // 
            resources.ApplyResources(tabGeneral, "tabGeneral");
            tabGeneral.Controls.Add(checkBoxShowDialog);
            tabGeneral.Controls.Add(checkBoxGeneralRecursive);
            tabGeneral.Controls.Add(groupBox1);
            tabGeneral.Controls.Add(panelGeneral);
            tabGeneral.Name = "tabGeneral";
            // 
            // checkBoxShowDialog
            // 
            resources.ApplyResources(checkBoxShowDialog, "checkBoxShowDialog");
            checkBoxShowDialog.Name = "checkBoxShowDialog";
            // 
            // checkBoxGeneralRecursive
            // 
            resources.ApplyResources(checkBoxGeneralRecursive, "checkBoxGeneralRecursive");
            checkBoxGeneralRecursive.Checked = true;
            checkBoxGeneralRecursive.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxGeneralRecursive.Name = "checkBoxGeneralRecursive";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(radioButtonByVersion);
            groupBox1.Controls.Add(radioButtonByItem);
            groupBox1.Controls.Add(textBoxGeneralTop);
            groupBox1.Controls.Add(buttonGeneralChangeTop);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // radioButtonByVersion
            // 
            resources.ApplyResources(radioButtonByVersion, "radioButtonByVersion");
            radioButtonByVersion.Name = "radioButtonByVersion";
            radioButtonByVersion.CheckedChanged += new System.EventHandler(radioButtonByVersion_CheckedChanged);
            // 
            // radioButtonByItem
            // 
            resources.ApplyResources(radioButtonByItem, "radioButtonByItem");
            radioButtonByItem.Checked = true;
            radioButtonByItem.Name = "radioButtonByItem";
            radioButtonByItem.TabStop = true;
            radioButtonByItem.CheckedChanged += new System.EventHandler(radioButtonByItem_CheckedChanged);
            // 
            // textBoxGeneralTop
            // 
            resources.ApplyResources(textBoxGeneralTop, "textBoxGeneralTop");
            textBoxGeneralTop.Name = "textBoxGeneralTop";
            textBoxGeneralTop.ReadOnly = true;
            // 
            // buttonGeneralChangeTop
            // 
            resources.ApplyResources(buttonGeneralChangeTop, "buttonGeneralChangeTop");
            buttonGeneralChangeTop.Name = "buttonGeneralChangeTop";
            buttonGeneralChangeTop.Click += new System.EventHandler(buttonGeneralChangeTop_Click);
            // 
            // panelGeneral
            // 
            resources.ApplyResources(panelGeneral, "panelGeneral");
            panelGeneral.Name = "panelGeneral";
            // 
            // tabDates
            // 
            resources.ApplyResources(tabDates, "tabDates");
            tabDates.Controls.Add(panelDates);
            tabDates.Name = "tabDates";
            // 
            // panelDates
            // 
            resources.ApplyResources(panelDates, "panelDates");
            panelDates.Controls.Add(groupBoxLabels);
            panelDates.Controls.Add(groupBoxDates);
            panelDates.Name = "panelDates";
            // 
            // groupBoxLabels
            // 
            resources.ApplyResources(groupBoxLabels, "groupBoxLabels");
            groupBoxLabels.Controls.Add(label8);
            groupBoxLabels.Controls.Add(label7);
            groupBoxLabels.Controls.Add(buttonBrowseToLabel);
            groupBoxLabels.Controls.Add(textBoxToLabel);
            groupBoxLabels.Controls.Add(buttonBrowseFromLabel);
            groupBoxLabels.Controls.Add(textBoxFromLabel);
            groupBoxLabels.Controls.Add(radioLabelRange);
            groupBoxLabels.Controls.Add(buttonbrowseBefore);
            groupBoxLabels.Controls.Add(textBoxBeforeLabel);
            groupBoxLabels.Controls.Add(radioBeforeLabel);
            groupBoxLabels.Controls.Add(buttonBrowseSince);
            groupBoxLabels.Controls.Add(textBoxAfterLabel);
            groupBoxLabels.Controls.Add(radioSinceLabel);
            groupBoxLabels.Controls.Add(radioNoLabelFilter);
            groupBoxLabels.Name = "groupBoxLabels";
            groupBoxLabels.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // buttonBrowseToLabel
            // 
            resources.ApplyResources(buttonBrowseToLabel, "buttonBrowseToLabel");
            buttonBrowseToLabel.Name = "buttonBrowseToLabel";
            buttonBrowseToLabel.Click += new System.EventHandler(buttonBrowseToLabel_Click);
            // 
            // textBoxToLabel
            // 
            resources.ApplyResources(textBoxToLabel, "textBoxToLabel");
            textBoxToLabel.Name = "textBoxToLabel";
            // 
            // buttonBrowseFromLabel
            // 
            resources.ApplyResources(buttonBrowseFromLabel, "buttonBrowseFromLabel");
            buttonBrowseFromLabel.Name = "buttonBrowseFromLabel";
            buttonBrowseFromLabel.Click += new System.EventHandler(buttonBrowseFromLabel_Click);
            // 
            // textBoxFromLabel
            // 
            resources.ApplyResources(textBoxFromLabel, "textBoxFromLabel");
            textBoxFromLabel.Name = "textBoxFromLabel";
            // 
            // radioLabelRange
            // 
            resources.ApplyResources(radioLabelRange, "radioLabelRange");
            radioLabelRange.Name = "radioLabelRange";
            radioLabelRange.CheckedChanged += new System.EventHandler(radioLabelRange_CheckedChanged);
            // 
            // buttonbrowseBefore
            // 
            resources.ApplyResources(buttonbrowseBefore, "buttonbrowseBefore");
            buttonbrowseBefore.Name = "buttonbrowseBefore";
            buttonbrowseBefore.Click += new System.EventHandler(buttonbrowseBefore_Click);
            // 
            // textBoxBeforeLabel
            // 
            resources.ApplyResources(textBoxBeforeLabel, "textBoxBeforeLabel");
            textBoxBeforeLabel.Name = "textBoxBeforeLabel";
            // 
            // radioBeforeLabel
            // 
            resources.ApplyResources(radioBeforeLabel, "radioBeforeLabel");
            radioBeforeLabel.Name = "radioBeforeLabel";
            InitializeComponentPart2();
            InitializeComponentPart3();
            InitializeComponentPart4();
        }
    }
}
