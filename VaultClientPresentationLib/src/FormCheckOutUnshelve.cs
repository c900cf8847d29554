using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Before an unshelve checks files out, lists them and asks for the check-out comment.
	/// </summary>
	public class FormCheckOutUnshelve : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>Input: the items to check out (UnshelveItem[]).</summary>
			UnshelveItems,
			/// <summary>Output: the check-out comment (string).</summary>
			CheckoutComment
		}

		private Label labelFiles;
		private ListBox listBoxFiles;
		private Label labelComment;
		private TextBox textBoxComment;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for the items in inputParams.
		/// </summary>
		public FormCheckOutUnshelve(Hashtable inputParams)
		{
			labelFiles = new Label();
			listBoxFiles = new ListBox();
			labelComment = new Label();
			textBoxComment = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelFiles.SetBounds(12, 9, 420, 20);
			labelFiles.Text = "These files are checked out before the shelved changes are applied:";
			listBoxFiles.SetBounds(12, 32, 420, 120);
			listBoxFiles.HorizontalScrollbar = true;
			labelComment.SetBounds(12, 160, 420, 20);
			labelComment.Text = "Check-out comment:";
			textBoxComment.SetBounds(12, 182, 420, 50);
			textBoxComment.Multiline = true;
			buttonOK.SetBounds(276, 240, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(357, 240, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(444, 275);
			Controls.AddRange(new Control[] { labelFiles, listBoxFiles, labelComment, textBoxComment, buttonOK, buttonCancel });
			Text = "Check Out for Unshelve";
			ResumeLayout(false);

			UnshelveItem[] arItems = (inputParams != null) ? inputParams[Properties.UnshelveItems] as UnshelveItem[] : null;
			if (arItems != null)
			{
				foreach (UnshelveItem ui in arItems)
				{
					listBoxFiles.Items.Add((ui.VaultObject != null) ? ui.VaultObject.FullPath : ui.SItem.RepositoryPath);
				}
			}
		}

		/// <summary>
		/// CheckoutComment: the comment typed.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.CheckoutComment] = textBoxComment.Text;
			return results;
		}
	}
}
