using System;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks for the name of a new folder under a repository folder.
	/// </summary>
	public class FormCreateFolder : FormDialogBase_Fixed
	{
		private string _strParentPath;
		private Label labelParent;
		private TextBox textBoxName;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for a new folder under strParentPath.
		/// </summary>
		public FormCreateFolder(string strParentPath)
		{
			_strParentPath = strParentPath;
			labelParent = new Label();
			textBoxName = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelParent.Location = new Point(12, 12);
			labelParent.Size = new Size(360, 20);
			labelParent.Text = "New folder in " + strParentPath + ":";
			textBoxName.Location = new Point(12, 36);
			textBoxName.Size = new Size(360, 20);
			buttonOK.Location = new Point(216, 70);
			buttonOK.Text = "OK";
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Location = new Point(297, 70);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(384, 105);
			Controls.AddRange(new Control[] { labelParent, textBoxName, buttonOK, buttonCancel });
			Text = "Create Folder";
			ResumeLayout(false);
		}

		/// <summary>
		/// The repository path of the new folder: the parent path and the name typed.
		/// </summary>
		public string FolderFullName
		{
			get { return _strParentPath.TrimEnd('/') + "/" + textBoxName.Text.Trim(); }
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string strName = textBoxName.Text.Trim();
			if (strName.Length == 0 || strName.IndexOfAny(new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
			{
				MessageBox.Show(this, "Enter a folder name without / \\ : * ? \" < > |.", Text);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
