using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks the user to confirm deleting items from the repository, listing their paths; for files
	/// it can also offer to delete the working folder copies.
	/// </summary>
	public class FormDelete : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>Input: the question shown above the list.</summary>
			Message,
			/// <summary>Input: the repository paths (string[]).</summary>
			Files,
			/// <summary>Input: whether the working folder check box can be used (bool; default false).</summary>
			EnableWorkingFolderCheckbox,
			/// <summary>Input and output: whether the working folder copies are deleted too (bool).</summary>
			CheckWorkingFolderCheckbox
		}

		private Label labelMessage;
		private ListBox listBoxFiles;
		private CheckBox checkBoxWorkingFolder;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for the inputs in inputParams.
		/// </summary>
		public FormDelete(Hashtable inputParams)
		{
			InitializeComponent();
			if (inputParams[Properties.Message] != null)
			{
				labelMessage.Text = (string)inputParams[Properties.Message];
			}
			string[] arFiles = inputParams[Properties.Files] as string[];
			if (arFiles != null)
			{
				listBoxFiles.Items.AddRange(arFiles);
			}
			checkBoxWorkingFolder.Enabled = (inputParams[Properties.EnableWorkingFolderCheckbox] != null) && (bool)inputParams[Properties.EnableWorkingFolderCheckbox];
			checkBoxWorkingFolder.Checked = checkBoxWorkingFolder.Enabled && (inputParams[Properties.CheckWorkingFolderCheckbox] != null) && (bool)inputParams[Properties.CheckWorkingFolderCheckbox];
		}

		private void InitializeComponent()
		{
			labelMessage = new Label();
			listBoxFiles = new ListBox();
			checkBoxWorkingFolder = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelMessage.Location = new Point(12, 9);
			labelMessage.Size = new Size(400, 32);
			labelMessage.Text = "Are you sure you want to delete the following items?";
			listBoxFiles.Location = new Point(12, 44);
			listBoxFiles.Size = new Size(400, 120);
			listBoxFiles.HorizontalScrollbar = true;
			checkBoxWorkingFolder.Location = new Point(12, 170);
			checkBoxWorkingFolder.Size = new Size(400, 20);
			checkBoxWorkingFolder.Text = "Delete the working folder copies too";
			buttonOK.Location = new Point(256, 200);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.Location = new Point(337, 200);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(424, 235);
			Controls.AddRange(new Control[] { labelMessage, listBoxFiles, checkBoxWorkingFolder, buttonOK, buttonCancel });
			Text = "Delete";
			ResumeLayout(false);
		}

		/// <summary>
		/// CheckWorkingFolderCheckbox: whether the working folder copies are deleted too.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.CheckWorkingFolderCheckbox] = checkBoxWorkingFolder.Enabled && checkBoxWorkingFolder.Checked;
			return results;
		}
	}
}
