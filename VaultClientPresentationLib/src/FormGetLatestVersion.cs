using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The options of a get: where to, recursively or not, the file times, what to do with
	/// modified and deleted files, and whether the dialog shows again. The IDE passes the same
	/// options under its own key names (InverseShowFile, FileTimeOption, MergeStrategy,
	/// MakeWritableOnGet, ShowOverwriteDialog, RepositoryDeletionOption, FolderSelect...); the
	/// output holds every option under both names.
	/// </summary>
	public class FormGetLatestVersion : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>The local folder the files go to (string).</summary>
			To,
			/// <summary>Folders are got with their subfolders (bool).</summary>
			Recursive,
			/// <summary>The recursive box can be changed (bool).</summary>
			EnableRecursive,
			/// <summary>The dialog opens only with Shift held (bool).</summary>
			OnlyShowWithShift,
			/// <summary>The file times (SetFileTimeType).</summary>
			SetFileTime,
			/// <summary>What happens to modified files (MergeType).</summary>
			Merge,
			/// <summary>The merge choice is fixed (bool).</summary>
			DisableMerge,
			/// <summary>Which files become writable (MakeWritableType).</summary>
			MakeWritable,
			/// <summary>The user is asked before a modified file is replaced (bool).</summary>
			PromptForOverwrite,
			/// <summary>What happens to files deleted in the repository (PerformDeletionsType).</summary>
			PerformDeletions,
			/// <summary>The dialog's title (string).</summary>
			Title,
			/// <summary>The IDE hides the options its own settings cover (bool).</summary>
			HideControlsForIDE,
			/// <summary>IDE: the folder got (string).</summary>
			FolderSelect,
			/// <summary>IDE: the root of the folders offered (string).</summary>
			FolderSelectRoot,
			/// <summary>IDE: the folder is got recursively (bool).</summary>
			FolderSelectRecurse,
			/// <summary>IDE: whether the folder choice is shown (bool).</summary>
			ShowSingleFolderSelection,
			/// <summary>IDE: the dialog lists the files got (bool).</summary>
			DisplayGetLatestFilesDialog,
			/// <summary>IDE name of OnlyShowWithShift.</summary>
			InverseShowFile,
			/// <summary>IDE name of SetFileTime.</summary>
			FileTimeOption,
			/// <summary>IDE name of Merge.</summary>
			MergeStrategy,
			/// <summary>IDE name of MakeWritable.</summary>
			MakeWritableOnGet,
			/// <summary>IDE name of PromptForOverwrite.</summary>
			ShowOverwriteDialog,
			/// <summary>IDE name of PerformDeletions.</summary>
			RepositoryDeletionOption,
			/// <summary>IDE: whether the deletion choice is shown (bool).</summary>
			ShowRepositoryDeletionOption
		}

		private Label labelTo;
		private TextBox textBoxTo;
		private Button buttonBrowse;
		private CheckBox checkBoxRecursive;
		private Label labelFileTime;
		private ComboBox comboBoxFileTime;
		private Label labelMerge;
		private ComboBox comboBoxMerge;
		private Label labelMakeWritable;
		private ComboBox comboBoxMakeWritable;
		private Label labelDeletions;
		private ComboBox comboBoxDeletions;
		private CheckBox checkBoxPromptForOverwrite;
		private CheckBox checkBoxOnlyShowWithShift;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for the inputs in inputParams (missing options keep their defaults).
		/// </summary>
		public FormGetLatestVersion(Hashtable inputParams)
		{
			InitializeComponent();
			string strTo = (string)(Value(inputParams, Properties.To, Properties.FolderSelect) ?? string.Empty);
			textBoxTo.Text = strTo;
			checkBoxRecursive.Checked = (bool)(Value(inputParams, Properties.Recursive, Properties.FolderSelectRecurse) ?? true);
			checkBoxRecursive.Enabled = (bool)(Value(inputParams, Properties.EnableRecursive, Properties.EnableRecursive) ?? true);
			checkBoxOnlyShowWithShift.Checked = (bool)(Value(inputParams, Properties.OnlyShowWithShift, Properties.InverseShowFile) ?? false);
			ComboBoxItem.SelectByValue(comboBoxFileTime, Value(inputParams, Properties.SetFileTime, Properties.FileTimeOption) ?? SetFileTimeType.Current);
			ComboBoxItem.SelectByValue(comboBoxMerge, Value(inputParams, Properties.Merge, Properties.MergeStrategy) ?? MergeType.None);
			ComboBoxItem.SelectByValue(comboBoxMakeWritable, Value(inputParams, Properties.MakeWritable, Properties.MakeWritableOnGet) ?? MakeWritableType.Off);
			ComboBoxItem.SelectByValue(comboBoxDeletions, Value(inputParams, Properties.PerformDeletions, Properties.RepositoryDeletionOption) ?? PerformDeletionsType.DoNotRemoveWorkingCopy);
			checkBoxPromptForOverwrite.Checked = (bool)(Value(inputParams, Properties.PromptForOverwrite, Properties.ShowOverwriteDialog) ?? false);
			comboBoxMerge.Enabled = !(bool)(Value(inputParams, Properties.DisableMerge, Properties.DisableMerge) ?? false);
			bool bShowDeletions = (bool)(Value(inputParams, Properties.ShowRepositoryDeletionOption, Properties.ShowRepositoryDeletionOption) ?? true);
			labelDeletions.Visible = comboBoxDeletions.Visible = bShowDeletions;
			bool bShowFolder = (bool)(Value(inputParams, Properties.ShowSingleFolderSelection, Properties.ShowSingleFolderSelection) ?? true);
			labelTo.Visible = textBoxTo.Visible = buttonBrowse.Visible = bShowFolder;
			if ((bool)(Value(inputParams, Properties.HideControlsForIDE, Properties.HideControlsForIDE) ?? false))
			{
				labelTo.Visible = textBoxTo.Visible = buttonBrowse.Visible = false;
				checkBoxOnlyShowWithShift.Visible = false;
			}
			Text = (string)(Value(inputParams, Properties.Title, Properties.Title) ?? "Get Latest Version");
		}

		private static object Value(Hashtable inputParams, Properties key, Properties alias)
		{
			if (inputParams == null)
			{
				return null;
			}
			return (inputParams[key] != null) ? inputParams[key] : inputParams[alias];
		}

		private void InitializeComponent()
		{
			labelTo = new Label();
			textBoxTo = new TextBox();
			buttonBrowse = new Button();
			checkBoxRecursive = new CheckBox();
			labelFileTime = new Label();
			comboBoxFileTime = new ComboBox();
			labelMerge = new Label();
			comboBoxMerge = new ComboBox();
			labelMakeWritable = new Label();
			comboBoxMakeWritable = new ComboBox();
			labelDeletions = new Label();
			comboBoxDeletions = new ComboBox();
			checkBoxPromptForOverwrite = new CheckBox();
			checkBoxOnlyShowWithShift = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelTo.SetBounds(12, 14, 90, 20);
			labelTo.Text = "To:";
			textBoxTo.SetBounds(110, 12, 260, 20);
			buttonBrowse.SetBounds(376, 10, 75, 23);
			buttonBrowse.Text = "Browse...";
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			checkBoxRecursive.SetBounds(110, 38, 340, 20);
			checkBoxRecursive.Text = "Recursive";
			SetUpCombo(labelFileTime, comboBoxFileTime, 64, "File time:", new object[] {
				"Current time", SetFileTimeType.Current, "Modification time", SetFileTimeType.Modification, "Check-in time", SetFileTimeType.CheckIn });
			SetUpCombo(labelMerge, comboBoxMerge, 92, "Local files:", new object[] {
				"Keep modified files, replace the others", MergeType.None, "Overwrite", MergeType.OverWrite, "Do not overwrite modified files", MergeType.SkipFileIfModified });
			SetUpCombo(labelMakeWritable, comboBoxMakeWritable, 120, "Make writable:", new object[] {
				"No files", MakeWritableType.Off, "Unchanged files only", MakeWritableType.CleanOnly, "All files", MakeWritableType.Files, "Files not checked out exclusively", MakeWritableType.If_Not_Exclusive });
			SetUpCombo(labelDeletions, comboBoxDeletions, 148, "Deleted files:", new object[] {
				"Keep the working copy", PerformDeletionsType.DoNotRemoveWorkingCopy, "Remove unmodified working copies", PerformDeletionsType.RemoveWorkingCopyIfUnmodified,
				"Remove the working copy", PerformDeletionsType.RemoveWorkingCopy, "As the client settings say", PerformDeletionsType.ON_VaultClientSettings_Silently });
			checkBoxPromptForOverwrite.SetBounds(110, 176, 340, 20);
			checkBoxPromptForOverwrite.Text = "Ask before overwriting modified files";
			checkBoxOnlyShowWithShift.SetBounds(110, 200, 340, 20);
			checkBoxOnlyShowWithShift.Text = "Only show this dialog when the Shift key is down";
			buttonOK.SetBounds(295, 230, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(376, 230, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(463, 265);
			Controls.AddRange(new Control[] { labelTo, textBoxTo, buttonBrowse, checkBoxRecursive, labelFileTime, comboBoxFileTime, labelMerge, comboBoxMerge,
				labelMakeWritable, comboBoxMakeWritable, labelDeletions, comboBoxDeletions, checkBoxPromptForOverwrite, checkBoxOnlyShowWithShift, buttonOK, buttonCancel });
			ResumeLayout(false);
		}

		private static void SetUpCombo(Label label, ComboBox combo, int nTop, string strLabel, object[] arTextsAndValues)
		{
			label.SetBounds(12, nTop + 2, 95, 20);
			label.Text = strLabel;
			combo.SetBounds(110, nTop, 340, 21);
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			for (int i = 0; i + 1 < arTextsAndValues.Length; i += 2)
			{
				combo.Items.Add(new ComboBoxItem((string)arTextsAndValues[i], arTextsAndValues[i + 1]));
			}
			combo.SelectedIndex = 0;
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			ShellFolderBrowser dlg = new ShellFolderBrowser();
			dlg.FolderPath = textBoxTo.Text;
			dlg.BrowseFlags = BrowseFlags.BIF_EDITBOX | BrowseFlags.BIF_NEWDIALOGSTYLE;
			if (dlg.ShowDialog())
			{
				textBoxTo.Text = dlg.FolderPath;
			}
		}

		/// <summary>
		/// Every option, under its own key and its IDE key.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.To] = results[Properties.FolderSelect] = textBoxTo.Text.Trim();
			results[Properties.Recursive] = results[Properties.FolderSelectRecurse] = checkBoxRecursive.Checked;
			results[Properties.OnlyShowWithShift] = results[Properties.InverseShowFile] = checkBoxOnlyShowWithShift.Checked;
			results[Properties.SetFileTime] = results[Properties.FileTimeOption] = ((ComboBoxItem)comboBoxFileTime.SelectedItem).Tag;
			results[Properties.Merge] = results[Properties.MergeStrategy] = ((ComboBoxItem)comboBoxMerge.SelectedItem).Tag;
			results[Properties.MakeWritable] = results[Properties.MakeWritableOnGet] = ((ComboBoxItem)comboBoxMakeWritable.SelectedItem).Tag;
			results[Properties.PerformDeletions] = results[Properties.RepositoryDeletionOption] = ((ComboBoxItem)comboBoxDeletions.SelectedItem).Tag;
			results[Properties.PromptForOverwrite] = results[Properties.ShowOverwriteDialog] = checkBoxPromptForOverwrite.Checked;
			return results;
		}
	}
}
