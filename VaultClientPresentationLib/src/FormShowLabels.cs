using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The labels window (View > Show Labels): the labels of a repository file or folder (its own,
	/// and those applied above it where the label query returns them). The selected label's
	/// version is got into a local folder, diffed with what the diff dialog offers, or diffed with
	/// another label of the item chosen in FormDiffLabel.
	/// </summary>
	public class FormShowLabels : FormDialogBase_Sizeable
	{
		private GUIClientInstance _gci;
		private VaultClientTreeObject _item;

		private Label labelPath;
		private ListView listViewLabels;
		private Button buttonGet;
		private Button buttonDiff;
		private Button buttonDiffLabel;
		private Button buttonRefresh;
		private Button buttonHelp;
		private Button buttonClose;

		/// <summary>The labels window of item (a VaultClientFile or a VaultClientFolder of the active repository).</summary>
		public FormShowLabels(GUIClientInstance gci, VaultClientTreeObject item)
		{
			_gci = gci;
			_item = item;

			labelPath = new Label();
			labelPath.Text = "Labels of " + item.FullPath + ":";
			labelPath.SetBounds(12, 9, 620, 18);
			labelPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			listViewLabels = new ListView();
			listViewLabels.View = View.Details;
			listViewLabels.FullRowSelect = true;
			listViewLabels.MultiSelect = false;
			listViewLabels.HideSelection = false;
			listViewLabels.SetBounds(12, 30, 620, 290);
			listViewLabels.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewLabels.Columns.Add("Label", 140, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("Version", 55, HorizontalAlignment.Right);
			listViewLabels.Columns.Add("Date", 120, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("User", 80, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("Applied to", 120, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("Comment", 100, HorizontalAlignment.Left);
			listViewLabels.SelectedIndexChanged += new EventHandler(listViewLabels_SelectedIndexChanged);
			listViewLabels.DoubleClick += new EventHandler(buttonGet_Click);

			buttonGet = NewButton("&Get...", 12, new EventHandler(buttonGet_Click));
			buttonDiff = NewButton("&Diff...", 93, new EventHandler(buttonDiff_Click));
			buttonDiffLabel = NewButton("Diff with &Label...", 174, new EventHandler(buttonDiffLabel_Click));
			buttonDiffLabel.Width = 110;
			buttonRefresh = NewButton("&Refresh", 290, new EventHandler(buttonRefresh_Click));
			buttonHelp = NewButton("Help", 476, new EventHandler(buttonHelp_Click));
			buttonHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose = NewButton("Close", 557, null);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.DialogResult = DialogResult.Cancel;

			Text = "Labels";
			ClientSize = new Size(644, 365);
			MinimumSize = new Size(500, 250);
			CancelButton = buttonClose;
			Controls.AddRange(new Control[] { labelPath, listViewLabels, buttonGet, buttonDiff, buttonDiffLabel, buttonRefresh, buttonHelp, buttonClose });
			Load += new EventHandler(buttonRefresh_Click);
		}

		/// <summary>
		/// The item whose labels selection asks for: the one selected file, or the selected folder;
		/// null when nothing or several files are selected.
		/// </summary>
		public static VaultClientTreeObject ItemOf(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null)
			{
				return null;
			}
			switch (selection.SelectionState)
			{
				case RepositoryExplorer.SelectionStateType.File:
					return (selection.SelectedFiles != null && selection.SelectedFiles.Length == 1) ? selection.SelectedFiles[0] : null;
				case RepositoryExplorer.SelectionStateType.Folder:
					return selection.SelectedFolder;
				default:
					return null;
			}
		}

		private Button NewButton(string strText, int x, EventHandler click)
		{
			Button button = new Button();
			button.Text = strText;
			button.SetBounds(x, 330, 75, 23);
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			if (click != null)
			{
				button.Click += click;
			}
			return button;
		}

		private VaultLabelItemX SelectedLabel
		{
			get { return (listViewLabels.SelectedItems.Count == 1) ? (VaultLabelItemX)listViewLabels.SelectedItems[0].Tag : null; }
		}

		private VaultClientFolder ItemFolder
		{
			get { return (_item is VaultClientFolder) ? (VaultClientFolder)_item : _item.Parent; }
		}

		private void buttonRefresh_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			listViewLabels.BeginUpdate();
			try
			{
				listViewLabels.Items.Clear();
				foreach (VaultLabelItemX label in FormDiffLabel.QueryLabels(_gci.ClientInstance, _item.FullPath, _item.ID))
				{
					ListViewItem item = new ListViewItem(new string[] {
						label.Label,
						label.Version.ToString(),
						(label.LabelDate != null) ? label.LabelDate.ToString() : string.Empty,
						label.UserLogin,
						label.LabelPath,
						label.Comment });
					item.Tag = label;
					listViewLabels.Items.Add(item);
				}
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				listViewLabels.EndUpdate();
				Cursor = Cursors.Default;
			}
			listViewLabels_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void listViewLabels_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool bSelected = (SelectedLabel != null);
			buttonGet.Enabled = bSelected;
			buttonDiff.Enabled = bSelected;
			buttonDiffLabel.Enabled = bSelected && listViewLabels.Items.Count > 1;
		}

		/// <summary>
		/// Gets the label's version of the item (a folder with everything below it) into a local
		/// folder the user chooses, starting at the label working folder (else the working folder).
		/// </summary>
		private void buttonGet_Click(object sender, EventArgs e)
		{
			VaultLabelItemX label = SelectedLabel;
			if (label == null)
			{
				return;
			}
			ClientInstance ci = _gci.ClientInstance;
			string strStart = ci.TreeCache.GetBestLabelWorkingFolder(ItemFolder);
			if (strStart == null)
			{
				strStart = ci.TreeCache.GetBestWorkingFolder(ItemFolder);
			}
			ShellFolderBrowser dlg = new ShellFolderBrowser();
			dlg.Title = String.Format("Get {0} as labeled \"{1}\" into:", _item.FullPath, label.Label);
			dlg.FolderPath = (strStart != null) ? strStart : string.Empty;
			dlg.BrowseFlags = BrowseFlags.BIF_EDITBOX | BrowseFlags.BIF_NEWDIALOGSTYLE;
			if (!dlg.ShowDialog())
			{
				return;
			}
			string strPath = dlg.FolderPath;
			Cursor = Cursors.WaitCursor;
			try
			{
				VaultGetResponse[] responses = GetLabeled(label.Label, ref strPath);
				_gci.ShowMessageBox(this, String.Format("{0} file(s) of label \"{1}\" were got into {2}.", responses.Length, label.Label, dlg.FolderPath),
					Brander.CompanyWithProductName);
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Gets the item as labeled strLabel into the folder strPath; for a file strPath then
		/// names the file written.
		/// </summary>
		private VaultGetResponse[] GetLabeled(string strLabel, ref string strPath)
		{
			if (_item is VaultClientFile)
			{
				return _gci.ClientInstance.GetLabeledFileToNonWorkingFolder((VaultClientFile)_item, strLabel, null, ref strPath);
			}
			return _gci.ClientInstance.GetLabeledFolderToNonWorkingFolder((VaultClientFolder)_item, strLabel, null, ref strPath, true);
		}

		/// <summary>
		/// Diffs the labeled version of the item with the label diff choice of the options, or
		/// what the user chooses in the diff dialog (its previous version, the working copy, the
		/// latest version, ...) when the options show it.
		/// </summary>
		private void buttonDiff_Click(object sender, EventArgs e)
		{
			VaultLabelItemX label = SelectedLabel;
			if (label == null)
			{
				return;
			}
			VaultHistoryItemBase version = new VaultHistoryItemBase();
			version.ID = label.ID;
			version.Type = label.Type;
			version.Version = label.Version;
			version.ObjVerID = label.ObjVerID;
			version.TxDate = label.TxDate;
			version.Name = !string.IsNullOrEmpty(label.CurrentPath) ? label.CurrentPath : _item.FullPath;
			_gci.DiffHistorical_SingleItem(false, new VaultHistoryDiffCommand(new VaultHistoryItemBase[] { version }, this));
		}

		/// <summary>
		/// Diffs the selected label's version of the item (left) with another label's (right),
		/// chosen in FormDiffLabel: folders in the built-in comparison when the "FolderDiff"
		/// option is on, else both copies in the diff program.
		/// </summary>
		private void buttonDiffLabel_Click(object sender, EventArgs e)
		{
			VaultLabelItemX left = SelectedLabel;
			if (left == null)
			{
				return;
			}
			VaultLabelItemX right = null;
			using (FormDiffLabel dlg = new FormDiffLabel(_gci, _item.FullPath, _item.ID))
			{
				if (_gci.ShowModalDialog(dlg, this) != DialogResult.OK || dlg.ActualLabel == null)
				{
					return;
				}
				right = dlg.ActualLabel;
			}
			Cursor = Cursors.WaitCursor;
			try
			{
				if (_item is VaultClientFolder && _gci.ClientInstance.UserOptions.GetBool("FolderDiff"))
				{
					VaultClientFolder folderLeft = null;
					VaultClientFolder folderRight = null;
					if (!_gci.GetVaultFolderFromLabelName(left.Label, (VaultClientFolder)_item, left.LabelPath, ref folderLeft)
						|| !_gci.GetVaultFolderFromLabelName(right.Label, (VaultClientFolder)_item, right.LabelPath, ref folderRight))
					{
						_gci.ShowMessageBox(this, String.Format("Cannot get {0} as labeled.", _item.FullPath), Brander.CompanyWithProductName);
						return;
					}
					_gci.DisplayBuiltInFolderDiff(folderLeft, "Label: " + left.Label, folderRight, right.Label, DiffAgainstType.Labeled, true);
					return;
				}
				string appName;
				string appArgs;
				if (!_gci.GetDiffApp((_item is VaultClientFile) ? _item.Name : null, out appName, out appArgs, this))
				{
					return;
				}
				string strLeft = _gci.MakeTempPath();
				string strRight = _gci.MakeTempPath();
				GetLabeled(left.Label, ref strLeft);
				GetLabeled(right.Label, ref strRight);
				appArgs = _gci.ClientInstance.ReplaceDiffArgs(appArgs, strLeft, "Label: " + left.Label, strRight, "Label: " + right.Label);
				Process.Start(appName, appArgs);
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.ShowLabels);
		}
	}
}
