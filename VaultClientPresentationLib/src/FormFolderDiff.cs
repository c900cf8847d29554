/*
 * Shows a comparison of two folders that the caller has already worked out, one row per file, and
 * lets the user hide the rows that match. The constructor keeps the caller's row list and calls
 * Fill, which rebuilds the view from that list. Toggling the check box calls Fill again, so hidden
 * rows are never lost. Rows with a non-empty status are drawn in red.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The built-in folder comparison: every file of the two sides by relative path, with what
	/// each side has and whether they differ.
	/// </summary>
	public class FormFolderDiff : FormDialogBase_Sizeable
	{
		private ListView listViewFiles;
		private CheckBox checkBoxOnlyDifferences;
		private Button buttonClose;
		/// <summary>
		/// Starts empty so that Fill still works when the constructor gets null rows; a non-null
		/// caller list is kept by reference.
		/// </summary>
		private ArrayList _rows = new ArrayList();

		/// <summary>
		/// A comparison of strLeftCaption with strRightCaption; each row is { relative path, left
		/// text, right text, status }, an empty status meaning the same on both sides.
		/// </summary>
		public FormFolderDiff(string strLeftCaption, string strRightCaption, ArrayList rows)
		{
			listViewFiles = new ListView();
			checkBoxOnlyDifferences = new CheckBox();
			buttonClose = new Button();
			SuspendLayout();
			listViewFiles.SetBounds(12, 12, 660, 330);
			listViewFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewFiles.View = View.Details;
			listViewFiles.FullRowSelect = true;
			listViewFiles.Columns.Add("Name", 240, HorizontalAlignment.Left);
			listViewFiles.Columns.Add(strLeftCaption, 150, HorizontalAlignment.Left);
			listViewFiles.Columns.Add(strRightCaption, 150, HorizontalAlignment.Left);
			listViewFiles.Columns.Add("Status", 110, HorizontalAlignment.Left);
			checkBoxOnlyDifferences.SetBounds(12, 352, 300, 20);
			checkBoxOnlyDifferences.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			checkBoxOnlyDifferences.Text = "Show only the differences";
			checkBoxOnlyDifferences.Checked = true;
			checkBoxOnlyDifferences.CheckedChanged += new EventHandler(checkBoxOnlyDifferences_CheckedChanged);
			buttonClose.SetBounds(597, 350, 75, 23);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.Text = "Close";
			buttonClose.DialogResult = DialogResult.OK;
			// The one button both accepts and cancels, so Enter and Esc both press Close.
			AcceptButton = CancelButton = buttonClose;
			ClientSize = new Size(684, 385);
			Controls.AddRange(new Control[] { listViewFiles, checkBoxOnlyDifferences, buttonClose });
			Text = "Folder Diff: " + strLeftCaption + " / " + strRightCaption;
			ResumeLayout(false);
			if (rows != null)
			{
				_rows = rows;
			}
			Fill();
		}

		private void Fill()
		{
			// Repainting is suspended while the list is cleared and refilled.
			listViewFiles.BeginUpdate();
			listViewFiles.Items.Clear();
			foreach (string[] row in _rows)
			{
				// Each row must be a string array whose fourth entry, the status, is non-null. For
				// example, {"a.txt", "1 KB", "1 KB", ""} is skipped while the box is checked.
				if (checkBoxOnlyDifferences.Checked && row[3].Length == 0)
				{
					continue;
				}
				ListViewItem item = new ListViewItem(row);
				if (row[3].Length > 0)
				{
					item.ForeColor = Color.Red;
				}
				listViewFiles.Items.Add(item);
			}
			listViewFiles.EndUpdate();
		}

		private void checkBoxOnlyDifferences_CheckedChanged(object sender, EventArgs e)
		{
			Fill();
		}
	}
}
