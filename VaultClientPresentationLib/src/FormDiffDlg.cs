using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks what an item is compared with: its previous version, the working copy, the latest
	/// version, a label, another repository item, or a local file or folder.
	/// </summary>
	public class FormDiffDlg : FormDialogBase_Fixed
	{
		/// <summary>What is compared: a repository file, a repository folder, or a file at a local path.</summary>
		public enum DiffDlgStyle
		{
			DiffRepFile,
			DiffRepFolder,
			DiffVSSFile
		}

		private DiffDlgStyle _style;
		private RadioButton[] _arRadios;
		private DiffAgainstType[] _arChoices;
		private TextBox textBoxItem;
		private Button buttonBrowse;
		private CheckBox checkBoxTakeLatest;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for an item of the kind style, starting at the choice diffAgainst with the
		/// label, repository path or local path externalItem.
		/// </summary>
		public FormDiffDlg(DiffDlgStyle style, DiffAgainstType diffAgainst, bool bTakeLatest, string externalItem)
		{
			_style = style;
			bool bFolder = (style == DiffDlgStyle.DiffRepFolder);
			_arChoices = new DiffAgainstType[] { DiffAgainstType.PreviousVersion, DiffAgainstType.WorkingFolder, DiffAgainstType.LatestVersion,
				DiffAgainstType.Labeled, bFolder ? DiffAgainstType.FolderInVault : DiffAgainstType.FileInVault, bFolder ? DiffAgainstType.ExternalFolder : DiffAgainstType.ExternalFile };
			string[] arTexts = { "Previous version", "Working copy", "Latest version in the repository", "Labeled version (enter the label)",
				bFolder ? "Another repository folder (enter its path)" : "Another repository file (enter its path)",
				bFolder ? "A local folder" : "A local file" };
			_arRadios = new RadioButton[_arChoices.Length];
			textBoxItem = new TextBox();
			buttonBrowse = new Button();
			checkBoxTakeLatest = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			for (int i = 0; i < _arChoices.Length; i++)
			{
				_arRadios[i] = new RadioButton();
				_arRadios[i].SetBounds(12, 12 + i * 24, 400, 20);
				_arRadios[i].Text = arTexts[i];
				_arRadios[i].Checked = (_arChoices[i] == diffAgainst);
				_arRadios[i].CheckedChanged += new EventHandler(Choice_CheckedChanged);
				Controls.Add(_arRadios[i]);
			}
			textBoxItem.SetBounds(12, 160, 320, 20);
			textBoxItem.Text = (externalItem != null) ? externalItem : string.Empty;
			buttonBrowse.SetBounds(338, 158, 75, 23);
			buttonBrowse.Text = "Browse...";
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			checkBoxTakeLatest.SetBounds(12, 188, 400, 20);
			checkBoxTakeLatest.Text = "Get the latest version of the compared item first";
			checkBoxTakeLatest.Checked = bTakeLatest;
			buttonOK.SetBounds(257, 218, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.SetBounds(338, 218, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(425, 253);
			Controls.AddRange(new Control[] { textBoxItem, buttonBrowse, checkBoxTakeLatest, buttonOK, buttonCancel });
			Text = "Diff Against";
			ResumeLayout(false);
			if (SelectedIndex() < 0)
			{
				_arRadios[0].Checked = true;
			}
			UpdateControls();
		}

		/// <summary>The choice made.</summary>
		public DiffAgainstType DiffAgainst
		{
			get { return _arChoices[Math.Max(0, SelectedIndex())]; }
		}

		/// <summary>Whether the compared item's latest version is got first.</summary>
		public bool TakeLatest
		{
			get { return checkBoxTakeLatest.Checked; }
		}

		/// <summary>The label, repository path or local path typed for the choice (null when the choice needs none).</summary>
		public string ExternalItem
		{
			get { return NeedsItem(DiffAgainst) ? textBoxItem.Text.Trim() : null; }
		}

		/// <summary>Whether the choice names a label, another item or a local path.</summary>
		public static bool NeedsItem(DiffAgainstType choice)
		{
			return choice == DiffAgainstType.Labeled || choice == DiffAgainstType.FileInVault || choice == DiffAgainstType.FolderInVault
				|| choice == DiffAgainstType.ExternalFile || choice == DiffAgainstType.ExternalFolder;
		}

		private int SelectedIndex()
		{
			for (int i = 0; i < _arRadios.Length; i++)
			{
				if (_arRadios[i].Checked)
				{
					return i;
				}
			}
			return -1;
		}

		private void UpdateControls()
		{
			DiffAgainstType choice = DiffAgainst;
			textBoxItem.Enabled = NeedsItem(choice);
			buttonBrowse.Enabled = (choice == DiffAgainstType.ExternalFile || choice == DiffAgainstType.ExternalFolder);
			checkBoxTakeLatest.Enabled = (choice == DiffAgainstType.WorkingFolder);
		}

		private void Choice_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			if (DiffAgainst == DiffAgainstType.ExternalFolder)
			{
				ShellFolderBrowser dlg = new ShellFolderBrowser();
				dlg.FolderPath = textBoxItem.Text;
				if (dlg.ShowDialog())
				{
					textBoxItem.Text = dlg.FolderPath;
				}
			}
			else
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						textBoxItem.Text = dlg.FileName;
					}
				}
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (NeedsItem(DiffAgainst) && textBoxItem.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Enter the item to compare with.", Text);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
