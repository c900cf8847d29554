/*
 * Builds a history query from the dialog's controls and checks it when OK is pressed. The
 * constructor fills the user list and the three sort boxes. Each radio button or sort change calls
 * UpdateEnabledControls, so only the inputs of the chosen filters can be edited. buttonOK_Click
 * refuses incomplete input and may re-resolve a typed item path, which rewrites TopID and
 * IsFolder; GetFormData later reads those fields together with the controls. The Favorites menu
 * ends the dialog with its own mode or result, so the caller can tell a query from a favorite or a
 * request to view favorites.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;
using VltProtocols;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The history filter dialog: which item, dates or labels, users, file names, actions,
	/// comments and sort order a history query uses (FormData), for running a query or for a
	/// history favorite.
	/// </summary>
	public partial class HistoryFilter : FormDialogBase_Fixed
	{
		/// <summary>
		/// May be null; every use of its client instance first checks it and its members for null.
		/// </summary>
		private GUIClientInstance gci;
		private HistoryDialogMode _mode;
		private string _strFavoriteName = string.Empty;
		/// <summary>
		/// Maps each login shown in the user list to its VaultUser, so the selected strings can be
		/// turned back into users when the query is built.
		/// </summary>
		private Hashtable _usersByLogin = new Hashtable();

		/// <summary>The repository object the query starts at.</summary>
		public long TopID;
		/// <summary>The repository.</summary>
		public int RepID;
		/// <summary>Whether the query starts at a folder (a file has no name filter and no recursion).</summary>
		public bool IsFolder;

		/// <summary>
		/// The dialog for gci's client in mode mode, offering the server's users (their logins,
		/// each with its UserID, by which the server filters) for the user filter.
		/// </summary>
		public HistoryFilter(GUIClientInstance gci, HistoryDialogMode mode, VaultUser[] users)
		{
			this.gci = gci;
			_mode = mode;
			InitializeComponent();
			if (users != null)
			{
				foreach (VaultUser vu in users)
				{
					// Null logins are skipped, since a Hashtable cannot take a null key. A login
					// seen twice keeps its first user and is listed only once, so each list entry
					// maps to exactly one user.
					if (vu != null && vu.Login != null && !_usersByLogin.ContainsKey(vu.Login))
					{
						_usersByLogin[vu.Login] = vu;
						listBoxUsersUserList.Items.Add(vu.Login);
					}
				}
			}
			foreach (ComboBox combo in new ComboBox[] { comboBoxSort1Field, comboBoxSort2Field, comboBoxSort3Field })
			{
				combo.Items.Clear();
				// Tag 0 is the "(none)" marker; AddSort and UpdateEnabledControls treat a zero tag
				// as the end of the sort list.
				combo.Items.Add(new ComboBoxItem("(none)", 0));
				combo.Items.Add(new ComboBoxItem("Name", (int)VaultHistoryQuerySortEvent.hqsNameAscending));
				combo.Items.Add(new ComboBoxItem("User", (int)VaultHistoryQuerySortEvent.hqsUserAscending));
				combo.Items.Add(new ComboBoxItem("Date", (int)VaultHistoryQuerySortEvent.hqsDateAscending));
				combo.Items.Add(new ComboBoxItem("Version", (int)VaultHistoryQuerySortEvent.hqsVersionAscending));
				combo.Items.Add(new ComboBoxItem("Action", (int)VaultHistoryQuerySortEvent.hqsActionAscending));
				combo.Items.Add(new ComboBoxItem("Comment", (int)VaultHistoryQuerySortEvent.hqsCommentAscending));
				// Every sort starts at "(none)", so by default the query has no sorts.
				combo.SelectedIndex = 0;
			}
			// Add to Favorites and View Favorites are offered only when the dialog runs a query,
			// not when it edits a favorite.
			menuItemFavorites.Visible = (mode == HistoryDialogMode.HistoryQuery);
		}

		/// <summary>What the dialog is used for; Add to Favorites turns a query into AddFavorite.</summary>
		public HistoryDialogMode Mode
		{
			get { return _mode; }
		}

		/// <summary>The favorite's name the user gave with Add to Favorites.</summary>
		public string FavoriteName
		{
			get { return _strFavoriteName; }
			// Null is stored as the empty string, so readers never see null.
			set { _strFavoriteName = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// The query the controls describe. File name filters and recursion apply to folders only;
		/// each action box gives its action values (the Add, Branch and Pin/Unpin boxes two each);
		/// a sort entry is its column code with the DESCENDING bit for a descending sort, and the
		/// sort list ends at the first "(none)".
		/// </summary>
		private VaultHistoryQueryRequest GetFormData()
		{
			VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
			hqr.TopID = TopID;
			hqr.RepID = RepID;
			hqr.TopName = textBoxGeneralTop.Text;
			hqr.IsFolder = IsFolder;
			// A file is never recursive, whatever the checkbox says.
			hqr.Recursive = IsFolder && checkBoxGeneralRecursive.Checked;

			// dates
			hqr.DateFilterType = VaultEnums.HQRDateRestrictions.AnyTime;
			if (radioButtonDatesExcludeAfter.Checked)
			{
				hqr.DateFilterType = VaultEnums.HQRDateRestrictions.Before;
				hqr.BeginDate = new VaultDateTime(dateTimePickerDatesExcludeAfter.Value, VaultDateTime.LocalKind);
			}
			else if (radioButtonDatesExcludeBefore.Checked)
			{
				hqr.DateFilterType = VaultEnums.HQRDateRestrictions.After;
				hqr.EndDate = new VaultDateTime(dateTimePickerDatesExcludeBefore.Value, VaultDateTime.LocalKind);
			}
			else if (radioButtonDatesIncludeRange.Checked)
			{
				hqr.DateFilterType = VaultEnums.HQRDateRestrictions.Between;
				hqr.BeginDate = new VaultDateTime(dateTimePickerDatesIncludeFrom.Value, VaultDateTime.LocalKind);
				hqr.EndDate = new VaultDateTime(dateTimePickerDatesIncludeTo.Value, VaultDateTime.LocalKind);
			}
			else if (radioButtonDatesIncludeDays.Checked)
			{
				hqr.DateFilterType = VaultEnums.HQRDateRestrictions.InThePast;
				// The decimal value is cast to int, which drops any fraction.
				hqr.IncludePastDays = (int)numericUpDownDatesIncludeDays.Value;
			}

			// labels
			hqr.LabelFilterType = (int)LabelFilterType.None;
			if (radioBeforeLabel.Checked)
			{
				hqr.LabelFilterType = (int)LabelFilterType.Before;
				hqr.LabelBeginName = textBoxBeforeLabel.Text.Trim();
			}
			else if (radioSinceLabel.Checked)
			{
				hqr.LabelFilterType = (int)LabelFilterType.Since;
				hqr.LabelEndName = textBoxAfterLabel.Text.Trim();
			}
			else if (radioLabelRange.Checked)
			{
				hqr.LabelFilterType = (int)LabelFilterType.Range;
				hqr.LabelBeginName = textBoxFromLabel.Text.Trim();
				hqr.LabelEndName = textBoxToLabel.Text.Trim();
			}

			// users
			if (radioButtonUsersFilterByUser.Checked && listBoxUsersUserList.SelectedItems.Count > 0)
			{
				ArrayList users = new ArrayList();
				foreach (object o in listBoxUsersUserList.SelectedItems)
				{
					// the listed user: its UserID is what the server filters by
					users.Add(_usersByLogin[o.ToString()]);
				}
				// Every selected entry was added to the list together with its table key, so each
				// lookup finds a user.
				hqr.Users = (VaultUser[])users.ToArray(typeof(VaultUser));
			}

			// file names
			hqr.SubstringType = VaultEnums.FilterRestrictions.ANY;
			// File-name filters are ignored for a file, so SubstringType stays ANY.
			if (IsFolder && radioButtonFilenamesByExtension.Checked)
			{
				// Splits on spaces, commas and semicolons and drops empty pieces: "cs, h;;txt"
				// gives cs, h and txt. Text made only of separators gives no pieces and leaves the
				// filter at ANY.
				string[] arExtensions = textBoxFilenamesByExtension.Text.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
				if (arExtensions.Length > 0)
				{
					hqr.SubstringType = VaultEnums.FilterRestrictions.INCONTAIN;
					hqr.Substrings = arExtensions;
				}
			}
			else if (IsFolder && radioButtonFilenamesByString.Checked && textBoxFilenamesByString.Text.Trim().Length > 0)
			{
				hqr.SubstringType = VaultEnums.FilterRestrictions.SUBSTRING;
				hqr.Substrings = new string[] { textBoxFilenamesByString.Text.Trim() };
			}

			// actions
			ArrayList actions = new ArrayList();
			AddActions(actions, checkBoxActionsAdd, HistoryAction.Add, HistoryAction.Share);
			AddActions(actions, checkBoxActionsBranch, HistoryAction.Branch, HistoryAction.BranchNext);
			AddActions(actions, checkBoxActionsCheckin, HistoryAction.Checkin);
			AddActions(actions, checkBoxActionsDelete, HistoryAction.Delete);
			AddActions(actions, checkBoxActionsLabel, HistoryAction.Label);
			AddActions(actions, checkBoxActionsMove, HistoryAction.Move);
			AddActions(actions, checkBoxActionsObliterate, HistoryAction.Obliterate);
			AddActions(actions, checkBoxActionsPinUnpin, HistoryAction.Pin, HistoryAction.Unpin);
			AddActions(actions, checkBoxActionsPropertyChange, HistoryAction.PropertyChange);
			AddActions(actions, checkBoxActionsRename, HistoryAction.Rename);
			AddActions(actions, checkBoxActionsRollback, HistoryAction.Rollback);
			AddActions(actions, checkBoxActionsShare, HistoryAction.ShareCheckout);
			AddActions(actions, checkBoxActionsSnapshot, HistoryAction.Snapshot);
			AddActions(actions, checkBoxActionsUndelete, HistoryAction.Undelete);
			hqr.Actions = (long[])actions.ToArray(typeof(long));

			// comments
			hqr.CommentFilter = (int)CommentFilterType.None;
			if (radioButtonCommentsAny.Checked)
			{
				hqr.CommentFilter = (int)CommentFilterType.Any;
			}
			else if (radioButtonCommentsByString.Checked)
			{
				hqr.CommentFilter = (int)CommentFilterType.Substring;
				// The comment substring is used exactly as typed, without trimming.
				hqr.CommentSubstring = textBoxCommentsByString.Text;
			}

			// sorting
			ArrayList sorts = new ArrayList();
			if (AddSort(sorts, comboBoxSort1Field, radioButtonSort1Descending) && AddSort(sorts, comboBoxSort2Field, radioButtonSort2Descending))
			{
				AddSort(sorts, comboBoxSort3Field, radioButtonSort3Descending);
			}
			hqr.Sorts = (long[])sorts.ToArray(typeof(long));
			return hqr;
		}

		/// <summary>
		/// Adds the values only when the box is checked. The params array lets one box stand for
		/// several actions.
		/// </summary>
		private static void AddActions(ArrayList actions, CheckBox box, params HistoryAction[] arActions)
		{
			if (box.Checked)
			{
				foreach (HistoryAction action in arActions)
				{
					actions.Add((long)action);
				}
			}
		}

		/// <summary>
		/// Returns false for "(none)" or no selection, which ends the sort list in GetFormData.
		/// Otherwise it appends the column code, OR'ed with DESCENDING when that button is checked,
		/// and returns true.
		/// </summary>
		private static bool AddSort(ArrayList sorts, ComboBox combo, RadioButton descending)
		{
			ComboBoxItem item = combo.SelectedItem as ComboBoxItem;
			if (item == null || (int)item.Tag == 0)
			{
				return false;
			}
			// Tag holds a boxed int, so it is unboxed as int and then widened to long.
			long nSort = (int)item.Tag;
			if (descending.Checked)
			{
				nSort |= VaultEnums.ValueRestrictions.DESCENDING;
			}
			sorts.Add(nSort);
			return true;
		}

		/// <summary>
		/// The action checkboxes that Check All / Uncheck All switches together.
		/// </summary>
		private CheckBox[] ActionBoxes()
		{
			return new CheckBox[] { checkBoxActionsAdd, checkBoxActionsBranch, checkBoxActionsCheckin, checkBoxActionsDelete,
				checkBoxActionsLabel, checkBoxActionsMove, checkBoxActionsObliterate, checkBoxActionsPinUnpin, checkBoxActionsPropertyChange,
				checkBoxActionsRename, checkBoxActionsRollback, checkBoxActionsShare, checkBoxActionsSnapshot, checkBoxActionsUndelete };
		}

		/// <summary>
		/// Enables each filter's inputs only while its radio button is checked. Disabled inputs
		/// keep their values, but GetFormData ignores the inputs of unchosen filters.
		/// </summary>
		private void UpdateEnabledControls()
		{
			dateTimePickerDatesExcludeAfter.Enabled = radioButtonDatesExcludeAfter.Checked;
			dateTimePickerDatesExcludeBefore.Enabled = radioButtonDatesExcludeBefore.Checked;
			dateTimePickerDatesIncludeFrom.Enabled = dateTimePickerDatesIncludeTo.Enabled = radioButtonDatesIncludeRange.Checked;
			numericUpDownDatesIncludeDays.Enabled = radioButtonDatesIncludeDays.Checked;
			textBoxBeforeLabel.Enabled = buttonbrowseBefore.Enabled = radioBeforeLabel.Checked;
			textBoxAfterLabel.Enabled = buttonBrowseSince.Enabled = radioSinceLabel.Checked;
			textBoxFromLabel.Enabled = textBoxToLabel.Enabled = buttonBrowseFromLabel.Enabled = buttonBrowseToLabel.Enabled = radioLabelRange.Checked;
			listBoxUsersUserList.Enabled = radioButtonUsersFilterByUser.Checked;
			textBoxFilenamesByExtension.Enabled = radioButtonFilenamesByExtension.Checked;
			textBoxFilenamesByString.Enabled = radioButtonFilenamesByString.Checked;
			textBoxCommentsByString.Enabled = radioButtonCommentsByString.Checked;
			ComboBoxItem sort1 = comboBoxSort1Field.SelectedItem as ComboBoxItem;
			ComboBoxItem sort2 = comboBoxSort2Field.SelectedItem as ComboBoxItem;
			// The second sort box opens only once the first holds a real column, and the third
			// only once the second does. This matches the order in which GetFormData reads them.
			comboBoxSort2Field.Enabled = (sort1 != null && (int)sort1.Tag != 0);
			comboBoxSort3Field.Enabled = comboBoxSort2Field.Enabled && (sort2 != null && (int)sort2.Tag != 0);
			radioButtonSort1Ascending.Enabled = radioButtonSort1Descending.Enabled = (sort1 != null && (int)sort1.Tag != 0);
			radioButtonSort2Ascending.Enabled = radioButtonSort2Descending.Enabled = comboBoxSort3Field.Enabled;
			radioButtonSort3Ascending.Enabled = radioButtonSort3Descending.Enabled = comboBoxSort3Field.Enabled && comboBoxSort3Field.SelectedIndex > 0;
		}

		private void HistoryFilter_Load(object sender, EventArgs e)
		{
			// Sets the initial enabled state from the radio buttons the form starts with.
			UpdateEnabledControls();
		}

		private void OnFilterChoiceChanged(object sender, EventArgs e)
		{
			UpdateEnabledControls();
		}

		private void radioButtonDatesNoFilter_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonDatesExcludeAfter_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonDatesExcludeBefore_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonDatesIncludeRange_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonDatesIncludeDays_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioNoLabelFilter_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioBeforeLabel_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonAfterLabel_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioLabelRange_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonUsersFilterByUser_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonFilenamesByExtension_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonFilenamesByString_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void radioButtonCommentsByString_CheckedChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void comboBoxSort1Field_SelectedIndexChanged(object sender, EventArgs e) { UpdateEnabledControls(); }
		private void comboBoxSort2Field_SelectedIndexChanged(object sender, EventArgs e) { UpdateEnabledControls(); }

		/// <summary>
		/// Grouping by version and by item exclude each other.
		/// </summary>
		private void radioButtonByVersion_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires only when the value changes, so the two handlers stop after one
			// round instead of calling each other forever.
			radioButtonByItem.Checked = !radioButtonByVersion.Checked;
		}

		private void radioButtonByItem_CheckedChanged(object sender, EventArgs e)
		{
			radioButtonByVersion.Checked = !radioButtonByItem.Checked;
		}

		/// <summary>
		/// Checks every action box, or unchecks them all, as the button's tag says, and flips the button.
		/// </summary>
		private void buttonToggle_Click(object sender, EventArgs e)
		{
			// A Tag other than "uncheck", including an unset null Tag, means check. So the first
			// click checks every box, and the Tag then alternates between "uncheck" and "check".
			bool bCheck = !"uncheck".Equals(buttonToggle.Tag);
			foreach (CheckBox box in ActionBoxes())
			{
				box.Checked = bCheck;
			}
			buttonToggle.Tag = bCheck ? "uncheck" : "check";
			buttonToggle.Text = bCheck ? "Uncheck All" : "Check All";
		}

		/// <summary>
		/// The item's path can be typed: the top box becomes editable and is read back on OK.
		/// </summary>
		private void buttonGeneralChangeTop_Click(object sender, EventArgs e)
		{
			// Leaving ReadOnly off is what makes buttonOK_Click resolve the typed path.
			textBoxGeneralTop.ReadOnly = false;
			textBoxGeneralTop.Focus();
			textBoxGeneralTop.SelectAll();
		}

		/// <summary>
		/// Moves focus to the label box and selects its text, so a name can be typed over it.
		/// </summary>
		private void FocusLabelBox(TextBox box)
		{
			box.Focus();
			box.SelectAll();
		}

		private void buttonbrowseBefore_Click(object sender, EventArgs e) { FocusLabelBox(textBoxBeforeLabel); }
		private void buttonBrowseAfter_Click(object sender, EventArgs e) { FocusLabelBox(textBoxAfterLabel); }
		private void buttonBrowseFromLabel_Click(object sender, EventArgs e) { FocusLabelBox(textBoxFromLabel); }
		private void buttonBrowseToLabel_Click(object sender, EventArgs e) { FocusLabelBox(textBoxToLabel); }

		/// <summary>
		/// Refuses an unusable filter (a missing label, a date range whose end is before its
		/// start, a typed item that is not in the repository); otherwise saves whether the dialog is
		/// shown next time and closes with OK.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			string strProblem = null;
			// Only the first problem found is reported. Label names count as missing when they are
			// blank after trimming.
			if ((radioBeforeLabel.Checked && textBoxBeforeLabel.Text.Trim().Length == 0)
				|| (radioSinceLabel.Checked && textBoxAfterLabel.Text.Trim().Length == 0)
				|| (radioLabelRange.Checked && (textBoxFromLabel.Text.Trim().Length == 0 || textBoxToLabel.Text.Trim().Length == 0)))
			{
				strProblem = "Enter the label name.";
			}
			else if (radioButtonDatesIncludeRange.Checked && dateTimePickerDatesIncludeTo.Value < dateTimePickerDatesIncludeFrom.Value)
			{
				strProblem = "The end of the date range is before its start.";
			}
			else if (!textBoxGeneralTop.ReadOnly && !ResolveTop())
			{
				strProblem = textBoxGeneralTop.Text + " is not in the repository.";
			}
			if (strProblem != null)
			{
				MessageBox.Show(this, strProblem, Brander.CompanyWithProductName);
				// Returning without setting DialogResult keeps the dialog open so the input can be
				// corrected.
				return;
			}
			if (gci != null && gci.ClientInstance != null && gci.ClientInstance.UserOptions != null)
			{
				// Runs after ResolveTop, so the folder or file setting is chosen by the resolved
				// item. The stored value is the inverse of the checkbox, so checking it saves
				// false.
				gci.ClientInstance.UserOptions.SetBool(IsFolder ? "ShowHistoryFilterFolder" : "ShowHistoryFilterFile", !checkBoxShowDialog.Checked);
			}
			DialogResult = DialogResult.OK;
		}

		private bool ResolveTop()
		{
			// Without a tree cache the path cannot be looked up and counts as not found.
			if (gci == null || gci.ClientInstance == null || gci.ClientInstance.TreeCache == null)
			{
				return false;
			}
			VaultClientTreeObject obj = gci.ClientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(textBoxGeneralTop.Text.Trim());
			if (obj == null)
			{
				return false;
			}
			TopID = obj.ID;
			IsFolder = (obj is VaultClientFolder);
			// Replaces the typed text with the item's full path from the tree.
			textBoxGeneralTop.Text = obj.FullPath;
			return true;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.HistoryFilter);
		}

		/// <summary>
		/// Add to Favorites: asks for the favorite's name and closes the dialog as AddFavorite.
		/// </summary>
		private void menuItem2_Click(object sender, EventArgs e)
		{
			// The current favorite name is offered as the default. Cancelling returns null and
			// leaves the dialog unchanged.
			string strName = PromptForName(_strFavoriteName);
			// A blank or whitespace name is treated like a cancel, so the dialog stays open and
			// the mode stays unchanged.
			if (strName != null && strName.Trim().Length > 0)
			{
				_strFavoriteName = strName.Trim();
				_mode = HistoryDialogMode.AddFavorite;
				// The caller sees OK in both cases and tells a favorite from a query through Mode,
				// which is now AddFavorite.
				DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// View Favorites: closes the dialog so the caller shows the favorites list.
		/// </summary>
		private void menuItemViewFavorite_Click(object sender, EventArgs e)
		{
			// Retry is the signal for the caller; nothing in the dialog is changed.
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// Builds a small modal name box. It returns the text exactly as typed after OK, or null
		/// after Cancel or closing, and callers trim it.
		/// </summary>
		private string PromptForName(string strDefault)
		{
			using (Form prompt = new Form())
			{
				TextBox box = new TextBox();
				Button ok = new Button();
				Button cancel = new Button();
				prompt.Text = "Favorite name";
				prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
				prompt.StartPosition = FormStartPosition.CenterParent;
				prompt.ClientSize = new System.Drawing.Size(300, 70);
				box.SetBounds(10, 10, 280, 20);
				box.Text = strDefault;
				ok.SetBounds(134, 40, 75, 23);
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				cancel.SetBounds(215, 40, 75, 23);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				prompt.Controls.AddRange(new Control[] { box, ok, cancel });
				prompt.AcceptButton = ok;
				prompt.CancelButton = cancel;
				// The text is read inside the using block, before the prompt and its controls are
				// disposed.
				return (prompt.ShowDialog(this) == DialogResult.OK) ? box.Text : null;
			}
		}
	}
}
