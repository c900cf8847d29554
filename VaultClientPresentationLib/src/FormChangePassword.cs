using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks for the old password and the new one twice; OK is refused until the two new entries match.
	/// </summary>
	public class FormChangePassword : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>Input: the user is the admin (bool); the message says it changes the admin password.</summary>
			Admin,
			/// <summary>Output: the old password.</summary>
			OldPassword,
			/// <summary>Output: the new password.</summary>
			NewPassword
		}

		private Label labelTitle;
		private Label labelOld;
		private Label labelNew;
		private Label labelConfirm;
		private TextBox textBoxOld;
		private TextBox textBoxNew;
		private TextBox textBoxConfirm;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for the inputs in inputParams.
		/// </summary>
		public FormChangePassword(Hashtable inputParams)
		{
			InitializeComponent();
			bool bAdmin = (inputParams != null && inputParams[Properties.Admin] != null) && (bool)inputParams[Properties.Admin];
			labelTitle.Text = bAdmin ? "Change the admin password." : "Change your password.";
		}

		private void InitializeComponent()
		{
			labelTitle = new Label();
			labelOld = new Label();
			labelNew = new Label();
			labelConfirm = new Label();
			textBoxOld = new TextBox();
			textBoxNew = new TextBox();
			textBoxConfirm = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelTitle.Location = new Point(12, 9);
			labelTitle.Size = new Size(300, 20);
			labelOld.Location = new Point(12, 40);
			labelOld.Size = new Size(120, 20);
			labelOld.Text = "Old password:";
			textBoxOld.Location = new Point(140, 38);
			textBoxOld.Size = new Size(170, 20);
			textBoxOld.UseSystemPasswordChar = true;
			labelNew.Location = new Point(12, 68);
			labelNew.Size = new Size(120, 20);
			labelNew.Text = "New password:";
			textBoxNew.Location = new Point(140, 66);
			textBoxNew.Size = new Size(170, 20);
			textBoxNew.UseSystemPasswordChar = true;
			labelConfirm.Location = new Point(12, 96);
			labelConfirm.Size = new Size(120, 20);
			labelConfirm.Text = "Confirm password:";
			textBoxConfirm.Location = new Point(140, 94);
			textBoxConfirm.Size = new Size(170, 20);
			textBoxConfirm.UseSystemPasswordChar = true;
			buttonOK.Location = new Point(154, 130);
			buttonOK.Text = "OK";
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Location = new Point(235, 130);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(322, 165);
			Controls.AddRange(new Control[] { labelTitle, labelOld, textBoxOld, labelNew, textBoxNew, labelConfirm, textBoxConfirm, buttonOK, buttonCancel });
			Text = "Change Password";
			ResumeLayout(false);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (textBoxNew.Text != textBoxConfirm.Text)
			{
				MessageBox.Show(this, "The new password and its confirmation do not match.", Text);
				textBoxConfirm.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// OldPassword and NewPassword.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.OldPassword] = textBoxOld.Text;
			results[Properties.NewPassword] = textBoxNew.Text;
			return results;
		}
	}
}
