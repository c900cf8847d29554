using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks for the login of a proxy server that refused the connection (user name, password and
	/// domain). With "Remember", OK keeps the login in the local settings (ProxyUsername,
	/// ProxyPassword protected for the current user, ProxyDomain, ProxyRemember), where the next
	/// login finds it and the options dialog's reset forgets it.
	/// </summary>
	public class FormProxyAuth : FormDialogBase_Fixed
	{
		private Label labelPrompt;
		private Label labelUsername;
		private Label labelPassword;
		private Label labelDomain;
		private TextBox textBoxUsername;
		private TextBox textBoxPassword;
		private TextBox textBoxDomain;
		private CheckBox checkBoxRemember;
		private Button buttonOK;
		private Button buttonCancel;
		private string _strProxyAddress = string.Empty;

		/// <summary>
		/// The dialog with empty fields.
		/// </summary>
		public FormProxyAuth()
		{
			InitializeComponent();
			ProxyAddress = string.Empty;
		}

		private void InitializeComponent()
		{
			labelPrompt = new Label();
			labelUsername = new Label();
			labelPassword = new Label();
			labelDomain = new Label();
			textBoxUsername = new TextBox();
			textBoxPassword = new TextBox();
			textBoxDomain = new TextBox();
			checkBoxRemember = new CheckBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelPrompt.SetBounds(12, 9, 320, 32);
			labelUsername.SetBounds(12, 50, 100, 20);
			labelUsername.Text = "User name:";
			textBoxUsername.SetBounds(120, 48, 212, 20);
			labelPassword.SetBounds(12, 78, 100, 20);
			labelPassword.Text = "Password:";
			textBoxPassword.SetBounds(120, 76, 212, 20);
			textBoxPassword.UseSystemPasswordChar = true;
			labelDomain.SetBounds(12, 106, 100, 20);
			labelDomain.Text = "Domain:";
			textBoxDomain.SetBounds(120, 104, 212, 20);
			checkBoxRemember.SetBounds(12, 134, 320, 20);
			checkBoxRemember.Text = "Remember this login on this computer";
			buttonOK.SetBounds(176, 164, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.SetBounds(257, 164, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(344, 199);
			Controls.AddRange(new Control[] { labelPrompt, labelUsername, textBoxUsername, labelPassword, textBoxPassword,
				labelDomain, textBoxDomain, checkBoxRemember, buttonOK, buttonCancel });
			Text = "Proxy Authentication";
			ResumeLayout(false);
		}

		/// <summary>The proxy server that asks for the login (shown in the prompt).</summary>
		public string ProxyAddress
		{
			get { return _strProxyAddress; }
			set
			{
				_strProxyAddress = (value != null) ? value : string.Empty;
				labelPrompt.Text = (_strProxyAddress.Length > 0)
					? String.Format("The proxy server {0} requires a login.", _strProxyAddress)
					: "The proxy server requires a login.";
			}
		}

		/// <summary>The user name typed.</summary>
		public string Username
		{
			get { return textBoxUsername.Text.Trim(); }
		}

		/// <summary>The password typed.</summary>
		public string Password
		{
			get { return textBoxPassword.Text; }
		}

		/// <summary>The domain typed; empty for none.</summary>
		public string Domain
		{
			get { return textBoxDomain.Text.Trim(); }
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (Username.Length == 0)
			{
				MessageBox.Show(this, "Enter the user name for the proxy server.", Text);
				textBoxUsername.Focus();
				return;
			}
			if (checkBoxRemember.Checked)
			{
				LocalSettings.SetString("ProxyUsername", Username);
				LocalSettings.SetString("ProxyPassword", (Password.Length > 0)
					? Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(Password), null, DataProtectionScope.CurrentUser))
					: string.Empty);
				LocalSettings.SetString("ProxyDomain", Domain);
				LocalSettings.SetBool("ProxyRemember", true);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
