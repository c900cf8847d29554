/*
 * Collects a list of file paths and one shared description for attaching to a work item. A caller
 * may seed the list through FilePaths before showing the dialog, and Browse then appends picks
 * from a multi-select file dialog, skipping paths already listed. After the dialog closes, the
 * caller reads FilePaths and Description back. OK closes with DialogResult.OK without checking
 * anything, so an empty list or a blank description reaches the caller as it is.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Picks the files to attach to a work item and one description for them.
	/// </summary>
	public class FormAddAttachment : FormDialogBase_Fixed
	{
		private Label labelFiles;
		private ListBox listBoxFiles;
		private Button buttonBrowse;
		private Label labelDescription;
		private TextBox textBoxDescription;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>An empty dialog; Browse adds files.</summary>
		public FormAddAttachment()
		{
			labelFiles = new Label();
			listBoxFiles = new ListBox();
			buttonBrowse = new Button();
			labelDescription = new Label();
			textBoxDescription = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelFiles.SetBounds(12, 9, 330, 20);
			labelFiles.Text = "Files:";
			listBoxFiles.SetBounds(12, 30, 330, 100);
			listBoxFiles.HorizontalScrollbar = true;
			buttonBrowse.SetBounds(348, 30, 75, 23);
			buttonBrowse.Text = "Browse...";
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			labelDescription.SetBounds(12, 138, 330, 20);
			labelDescription.Text = "Description:";
			textBoxDescription.SetBounds(12, 160, 411, 20);
			buttonOK.SetBounds(267, 192, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(348, 192, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(435, 227);
			Controls.AddRange(new Control[] { labelFiles, listBoxFiles, buttonBrowse, labelDescription, textBoxDescription, buttonOK, buttonCancel });
			Text = "Add Attachment";
			ResumeLayout(false);
		}

		/// <summary>The files to attach (set to offer files, e.g. dropped ones).</summary>
		public string[] FilePaths
		{
			get
			{
				// Copies the rows into a fresh array, so changing the returned array does not
				// change the list; with no rows the result is an empty array, not null.
				string[] arPaths = new string[listBoxFiles.Items.Count];
				listBoxFiles.Items.CopyTo(arPaths, 0);
				return arPaths;
			}
			set
			{
				// Replaces the rows rather than appending, and null just empties the list; unlike
				// Browse, this does no duplicate check.
				listBoxFiles.Items.Clear();
				if (value != null)
				{
					listBoxFiles.Items.AddRange(value);
				}
			}
		}

		/// <summary>The description of the attachments.</summary>
		public string Description
		{
			get { return textBoxDescription.Text; }
			set { textBoxDescription.Text = value; }
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Multiselect = true;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					foreach (string strFile in dlg.FileNames)
					{
						// Exact string match, so picking C:\a.txt a second time adds nothing,
						// while C:\A.txt would still be added as a separate row.
						if (!listBoxFiles.Items.Contains(strFile))
						{
							listBoxFiles.Items.Add(strFile);
						}
					}
				}
			}
		}
	}
}
