using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks for the local folder a repository folder is worked on in. The inherited choice (the
	/// parent's working folder plus the folder's name, or removing the association) fills the path
	/// in one click; an empty path removes the association.
	/// </summary>
	public class FormSetWorkingFolder : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>Input: the repository folder's path.</summary>
			Text,
			/// <summary>Input and output: the local folder (empty: no working folder).</summary>
			FolderPath,
			/// <summary>Input: the text of the inherited choice when there is no inherited path.</summary>
			InheritedText,
			/// <summary>Input: the inherited local folder.</summary>
			InheritedPath,
			/// <summary>Output: whether the subfolders' own working folders are removed so they inherit this one (bool).</summary>
			ForceSubfoldersToUseInherited
		}

		private Label labelRepository;
		private TextBox textBoxFolder;
		private Button buttonBrowse;
		private Button buttonInherited;
		private CheckBox checkBoxForceSubfolders;
		private Button buttonOK;
		private Button buttonCancel;
		private string _strInheritedPath = string.Empty;

		/// <summary>
		/// The dialog for the inputs in inputParams.
		/// </summary>
		public FormSetWorkingFolder(Hashtable inputParams)
		{
			InitializeComponent();
			labelRepository.Text = "Working folder for " + (string)inputParams[Properties.Text] + ":";
			textBoxFolder.Text = (inputParams[Properties.FolderPath] as string) ?? string.Empty;
			if (inputParams[Properties.InheritedPath] != null)
			{
				_strInheritedPath = (string)inputParams[Properties.InheritedPath];
				buttonInherited.Text = "Use inherited: " + _strInheritedPath;
			}
			else if (inputParams[Properties.InheritedText] != null)
			{
				buttonInherited.Text = (string)inputParams[Properties.InheritedText];
			}
		}

		private void InitializeComponent()
		{
			labelRepository = new Label();
			textBoxFolder = new TextBox();
			buttonBrowse = new Button();
			buttonInherited = new Button();
			checkBoxForceSubfolders = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelRepository.Location = new Point(12, 9);
			labelRepository.Size = new Size(420, 20);
			textBoxFolder.Location = new Point(12, 32);
			textBoxFolder.Size = new Size(340, 20);
			buttonBrowse.Location = new Point(358, 30);
			buttonBrowse.Text = "Browse...";
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			buttonInherited.Location = new Point(12, 60);
			buttonInherited.Size = new Size(420, 23);
			buttonInherited.TextAlign = ContentAlignment.MiddleLeft;
			buttonInherited.Click += new EventHandler(buttonInherited_Click);
			checkBoxForceSubfolders.Location = new Point(12, 92);
			checkBoxForceSubfolders.Size = new Size(420, 20);
			checkBoxForceSubfolders.Text = "Make all subfolders use this working folder";
			buttonOK.Location = new Point(276, 122);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.Location = new Point(357, 122);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(444, 157);
			Controls.AddRange(new Control[] { labelRepository, textBoxFolder, buttonBrowse, buttonInherited, checkBoxForceSubfolders, buttonOK, buttonCancel });
			Text = "Set Working Folder";
			ResumeLayout(false);
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.SelectedPath = textBoxFolder.Text;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					textBoxFolder.Text = dlg.SelectedPath;
				}
			}
		}

		private void buttonInherited_Click(object sender, EventArgs e)
		{
			textBoxFolder.Text = _strInheritedPath;
		}

		/// <summary>
		/// FolderPath (trimmed; empty removes the working folder) and ForceSubfoldersToUseInherited.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.FolderPath] = textBoxFolder.Text.Trim();
			results[Properties.ForceSubfoldersToUseInherited] = checkBoxForceSubfolders.Checked;
			return results;
		}
	}
}
