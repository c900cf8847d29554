using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// A warning with OK and Cancel and a "don't show this again" check box.
	/// </summary>
	public class WarningDialog : FormDialogBase_Fixed
	{
		private Label labelMessage;
		private CheckBox checkBoxDontShow;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// A warning showing strMessage.
		/// </summary>
		public WarningDialog(string strMessage)
		{
			labelMessage = new Label();
			checkBoxDontShow = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelMessage.Location = new Point(12, 12);
			labelMessage.Size = new Size(360, 70);
			labelMessage.Text = strMessage;
			checkBoxDontShow.Location = new Point(12, 88);
			checkBoxDontShow.Size = new Size(360, 20);
			checkBoxDontShow.Text = "Don't show this warning again";
			buttonOK.Location = new Point(216, 116);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.Location = new Point(297, 116);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(384, 150);
			Controls.AddRange(new Control[] { labelMessage, checkBoxDontShow, buttonOK, buttonCancel });
			Text = VaultLib.Brander.CompanyWithProductName;
			ResumeLayout(false);
		}

		/// <summary>Whether the user asked not to see the warning again.</summary>
		public bool bDontShowWarning
		{
			get { return checkBoxDontShow.Checked; }
		}
	}
}
