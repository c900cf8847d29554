using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The options of a check-out: the lock, recursion, the comment, the file times and what
	/// happens to modified local files, and whether the dialog shows again.
	/// </summary>
	public class FormCheckOut : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>The dialog opens only with Shift held (bool).</summary>
			OnlyShowWithShift,
			/// <summary>The exclusive lock box can be changed (bool).</summary>
			EnableExclusiveLock,
			/// <summary>The check-out is exclusive (bool).</summary>
			RequestExclusiveLock,
			/// <summary>The recursive box can be changed (bool).</summary>
			EnableRecursive,
			/// <summary>Folders are checked out with their subfolders (bool).</summary>
			Recursive,
			/// <summary>The file times of the files got (SetFileTimeType).</summary>
			SetFileTime,
			/// <summary>What happens to modified files got (MergeType).</summary>
			Merge,
			/// <summary>The check-out comment (string).</summary>
			Comment,
			/// <summary>The IDE hides the options its own settings cover (bool).</summary>
			HideControlsForIDE
		}

		private CheckBox checkBoxExclusive;
		private CheckBox checkBoxRecursive;
		private Label labelComment;
		private TextBox textBoxComment;
		private Label labelFileTime;
		private ComboBox comboBoxFileTime;
		private Label labelMerge;
		private ComboBox comboBoxMerge;
		private CheckBox checkBoxOnlyShowWithShift;
		private Button buttonOK;
		private Button buttonCancel;
		private CheckedListBox checkedListBoxFiles;
		private CheckBox checkBoxPromptForOverwrite;
		private bool _bUserCanChangeShowDlg = true;

		/// <summary>
		/// The dialog for the inputs in inputParams (missing options keep their defaults).
		/// </summary>
		public FormCheckOut(Hashtable inputParams)
		{
			InitializeComponent();
			if (inputParams == null)
			{
				inputParams = new Hashtable();
			}
			checkBoxExclusive.Checked = (bool)(inputParams[Properties.RequestExclusiveLock] ?? false);
			checkBoxExclusive.Enabled = (bool)(inputParams[Properties.EnableExclusiveLock] ?? true);
			checkBoxRecursive.Checked = (bool)(inputParams[Properties.Recursive] ?? false);
			checkBoxRecursive.Enabled = (bool)(inputParams[Properties.EnableRecursive] ?? false);
			textBoxComment.Text = (string)(inputParams[Properties.Comment] ?? string.Empty);
			ComboBoxItem.SelectByValue(comboBoxFileTime, inputParams[Properties.SetFileTime] ?? SetFileTimeType.Current);
			ComboBoxItem.SelectByValue(comboBoxMerge, inputParams[Properties.Merge] ?? MergeType.None);
			checkBoxOnlyShowWithShift.Checked = (bool)(inputParams[Properties.OnlyShowWithShift] ?? false);
			if ((bool)(inputParams[Properties.HideControlsForIDE] ?? false))
			{
				labelFileTime.Visible = comboBoxFileTime.Visible = labelMerge.Visible = comboBoxMerge.Visible = false;
				checkBoxOnlyShowWithShift.Visible = false;
			}
		}

		/// <summary>
		/// The IDE's dialog: the files of allFilePaths listed with check boxes (those in
		/// checkedFilePaths checked), above the options of the check out and the get that follows,
		/// which start at the IDE client's user options. The "show this dialog" box shows only
		/// with bUserCanChangeShowDlgOption.
		/// </summary>
		public FormCheckOut(bool bUserCanChangeShowDlgOption, IList<string> allFilePaths, ICollection<string> checkedFilePaths)
			: this(IdeInputs())
		{
			const int nListHeight = 130;
			_bUserCanChangeShowDlg = bUserCanChangeShowDlgOption;
			checkedListBoxFiles = new CheckedListBox();
			checkBoxPromptForOverwrite = new CheckBox();
			SuspendLayout();
			foreach (Control c in Controls)
			{
				c.Top += nListHeight;
			}
			checkedListBoxFiles.SetBounds(12, 12, 420, nListHeight - 12);
			checkedListBoxFiles.CheckOnClick = true;
			checkedListBoxFiles.HorizontalScrollbar = true;
			if (allFilePaths != null)
			{
				foreach (string strPath in allFilePaths)
				{
					checkedListBoxFiles.Items.Add(strPath, checkedFilePaths != null && checkedFilePaths.Contains(strPath));
				}
			}
			// Files only: the recursive box's place takes the overwrite prompt of the get.
			checkBoxRecursive.Visible = false;
			checkBoxPromptForOverwrite.Bounds = checkBoxRecursive.Bounds;
			checkBoxPromptForOverwrite.Text = "Prompt before overwriting modified local files";
			ClientInstance ci = GUIClientInstance.IdeClientInstance;
			UserOptions opts = (ci != null) ? ci.UserOptions : null;
			checkBoxPromptForOverwrite.Checked = (opts == null) || opts.GetBool("PromptForOverwrite");
			checkBoxOnlyShowWithShift.Visible = bUserCanChangeShowDlgOption;
			checkBoxOnlyShowWithShift.Checked = (opts != null) && !opts.GetBool("ShowCheckOutVsipFiles");
			Controls.AddRange(new Control[] { checkedListBoxFiles, checkBoxPromptForOverwrite });
			ClientSize = new Size(ClientSize.Width, ClientSize.Height + nListHeight);
			ResumeLayout(false);
		}

		/// <summary>
		/// The inputs of the IDE's dialog from the IDE client's user options; a repository that
		/// requires exclusive locks fixes the exclusive box on.
		/// </summary>
		private static Hashtable IdeInputs()
		{
			Hashtable inputs = new Hashtable();
			ClientInstance ci = GUIClientInstance.IdeClientInstance;
			UserOptions opts = (ci != null) ? ci.UserOptions : null;
			if (opts != null)
			{
				bool bRequired = ci.TreeCache != null && ci.TreeCache.RepositoryOptions != null && ci.TreeCache.RepositoryOptions.ExclusiveLocksRequired;
				inputs[Properties.RequestExclusiveLock] = bRequired || opts.GetBool("ExclusiveLocks");
				inputs[Properties.EnableExclusiveLock] = !bRequired;
				inputs[Properties.SetFileTime] = (SetFileTimeType)opts.GetInt("FileTime");
				inputs[Properties.Merge] = (MergeType)opts.GetInt("Merge");
			}
			return inputs;
		}

		/// <summary>The paths of the files left checked in the IDE's dialog, in list order.</summary>
		public IList<string> GetCheckedFilePaths()
		{
			List<string> paths = new List<string>();
			if (checkedListBoxFiles != null)
			{
				foreach (object item in checkedListBoxFiles.CheckedItems)
				{
					paths.Add((string)item);
				}
			}
			return paths;
		}

		/// <summary>Whether the IDE shows this dialog at every check out (the ShowCheckOutVsipFiles option).</summary>
		public bool ShowCheckOutVsipFiles
		{
			get { return !checkBoxOnlyShowWithShift.Checked; }
		}

		/// <summary>Whether the dialog offered the "show this dialog" choice.</summary>
		public bool UserCanChangeShowCheckOutDlgOption
		{
			get { return _bUserCanChangeShowDlg; }
		}

		/// <summary>Whether the get after the check out asks before overwriting modified files.</summary>
		public bool PromptBeforeOverwrite
		{
			get { return checkBoxPromptForOverwrite != null && checkBoxPromptForOverwrite.Checked; }
		}

		/// <summary>What the get after the check out does with modified local files.</summary>
		public MergeType MergeType
		{
			get { return (MergeType)((ComboBoxItem)comboBoxMerge.SelectedItem).Tag; }
		}

		/// <summary>Whether the check out is exclusive.</summary>
		public bool ExclusiveLocks
		{
			get { return checkBoxExclusive.Checked; }
		}

		/// <summary>The file times of the files got after the check out.</summary>
		public SetFileTimeType FileTimeType
		{
			get { return (SetFileTimeType)((ComboBoxItem)comboBoxFileTime.SelectedItem).Tag; }
		}

		/// <summary>The check-out comment.</summary>
		public string CheckoutComment
		{
			get { return textBoxComment.Text; }
		}

		private void InitializeComponent()
		{
			checkBoxExclusive = new CheckBox();
			checkBoxRecursive = new CheckBox();
			labelComment = new Label();
			textBoxComment = new TextBox();
			labelFileTime = new Label();
			comboBoxFileTime = new ComboBox();
			labelMerge = new Label();
			comboBoxMerge = new ComboBox();
			checkBoxOnlyShowWithShift = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			checkBoxExclusive.SetBounds(12, 12, 400, 20);
			checkBoxExclusive.Text = "Check out exclusively (no one else can check the files out)";
			checkBoxRecursive.SetBounds(12, 36, 400, 20);
			checkBoxRecursive.Text = "Recursive";
			labelComment.SetBounds(12, 62, 400, 20);
			labelComment.Text = "Comment:";
			textBoxComment.SetBounds(12, 84, 420, 60);
			textBoxComment.Multiline = true;
			labelFileTime.SetBounds(12, 154, 95, 20);
			labelFileTime.Text = "File time:";
			comboBoxFileTime.SetBounds(110, 152, 322, 21);
			comboBoxFileTime.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxFileTime.Items.Add(new ComboBoxItem("Current time", SetFileTimeType.Current));
			comboBoxFileTime.Items.Add(new ComboBoxItem("Modification time", SetFileTimeType.Modification));
			comboBoxFileTime.Items.Add(new ComboBoxItem("Check-in time", SetFileTimeType.CheckIn));
			comboBoxFileTime.SelectedIndex = 0;
			labelMerge.SetBounds(12, 182, 95, 20);
			labelMerge.Text = "Local files:";
			comboBoxMerge.SetBounds(110, 180, 322, 21);
			comboBoxMerge.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxMerge.Items.Add(new ComboBoxItem("Keep modified files, replace the others", MergeType.None));
			comboBoxMerge.Items.Add(new ComboBoxItem("Overwrite", MergeType.OverWrite));
			comboBoxMerge.Items.Add(new ComboBoxItem("Do not overwrite modified files", MergeType.SkipFileIfModified));
			comboBoxMerge.SelectedIndex = 0;
			checkBoxOnlyShowWithShift.SetBounds(12, 210, 420, 20);
			checkBoxOnlyShowWithShift.Text = "Only show this dialog when the Shift key is down";
			buttonOK.SetBounds(276, 240, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(357, 240, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(444, 275);
			Controls.AddRange(new Control[] { checkBoxExclusive, checkBoxRecursive, labelComment, textBoxComment, labelFileTime, comboBoxFileTime,
				labelMerge, comboBoxMerge, checkBoxOnlyShowWithShift, buttonOK, buttonCancel });
			Text = "Check Out";
			ResumeLayout(false);
		}

		/// <summary>
		/// OnlyShowWithShift, RequestExclusiveLock, Recursive, SetFileTime, Merge and Comment.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.OnlyShowWithShift] = checkBoxOnlyShowWithShift.Checked;
			results[Properties.RequestExclusiveLock] = checkBoxExclusive.Checked;
			results[Properties.Recursive] = checkBoxRecursive.Checked;
			results[Properties.SetFileTime] = ((ComboBoxItem)comboBoxFileTime.SelectedItem).Tag;
			results[Properties.Merge] = ((ComboBoxItem)comboBoxMerge.SelectedItem).Tag;
			results[Properties.Comment] = textBoxComment.Text;
			return results;
		}
	}
}
