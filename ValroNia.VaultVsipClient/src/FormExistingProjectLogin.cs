/*
 * Collects login details for a repository that a solution or project is already bound to,
 * prefilled from the stored server and user name. The caller shows the form as a dialog and, after
 * OK, reads ServerURL, Username, Password, SSL and RememberLogin, all computed from the controls
 * at the moment they are read. The SSL box starts checked when the given server begins with
 * https:, and ServerURL later rebuilds the scheme from that box, so the two stay consistent.
 * AddLabeled lays out each label and text box pair at a given height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Asks for the server, user name and password to log in to the repository a solution or
	/// project is bound to. When cancelMeansOffline is set, cancelling is offered as working
	/// offline.
	/// </summary>
	internal class FormExistingProjectLogin : Form
	{
		private TextBox textBoxServer;
		private TextBox textBoxUsername;
		private TextBox textBoxPassword;
		private CheckBox checkBoxSSL;
		private CheckBox checkBoxRemember;
		private Button buttonOK;
		private Button buttonCancel;

		public FormExistingProjectLogin(string server, string username, bool cancelMeansOffline)
		{
			InitializeComponent();
			this.Text = Brander.CompanyWithProductName + " Login";
			textBoxServer.Text = server;
			textBoxUsername.Text = username;
			checkBoxSSL.Checked = server != null && server.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
			// Only the caption changes. The button's DialogResult stays Cancel either way, so the
			// caller decides what cancelling means.
			buttonCancel.Text = cancelMeansOffline ? "Work &Offline" : "Cancel";
		}

		/// <summary>
		/// The server URL, using https when SSL is checked and http otherwise.
		/// </summary>
		public string ServerURL
		{
			get
			{
				string server = textBoxServer.Text.Trim();
				int nScheme = server.IndexOf("://", StringComparison.Ordinal);
				string rest = nScheme >= 0 ? server.Substring(nScheme + 3) : server;
				return (checkBoxSSL.Checked ? "https://" : "http://") + rest;
			}
		}

		public string Username
		{
			get { return textBoxUsername.Text.Trim(); }
		}

		public string Password
		{
			// Unlike the other fields this is not trimmed, so leading or trailing spaces reach the
			// caller as part of the password.
			get { return textBoxPassword.Text; }
		}

		public bool SSL
		{
			get { return checkBoxSSL.Checked; }
		}

		public bool RememberLogin
		{
			get { return checkBoxRemember.Checked; }
		}

		private void InitializeComponent()
		{
			this.textBoxServer = new TextBox();
			this.textBoxUsername = new TextBox();
			this.textBoxPassword = new TextBox();
			this.checkBoxSSL = new CheckBox();
			this.checkBoxRemember = new CheckBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			AddLabeled("&Server:", this.textBoxServer, 12);
			AddLabeled("&User name:", this.textBoxUsername, 40);
			AddLabeled("&Password:", this.textBoxPassword, 68);
			this.textBoxPassword.UseSystemPasswordChar = true;
			// 
			// checkBoxSSL
			// 
			this.checkBoxSSL.AutoSize = true;
			this.checkBoxSSL.Location = new Point(96, 96);
			this.checkBoxSSL.Name = "checkBoxSSL";
			this.checkBoxSSL.Text = "Use &SSL";
			// 
			// checkBoxRemember
			// 
			this.checkBoxRemember.AutoSize = true;
			this.checkBoxRemember.Location = new Point(200, 96);
			this.checkBoxRemember.Name = "checkBoxRemember";
			this.checkBoxRemember.Text = "&Remember login";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(200, 128);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(281, 128);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(91, 23);
			// 
			// FormExistingProjectLogin
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(384, 163);
			this.Controls.Add(this.checkBoxSSL);
			this.Controls.Add(this.checkBoxRemember);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormExistingProjectLogin";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void AddLabeled(string strLabel, TextBox textBox, int y)
		{
			Label label = new Label();
			label.AutoSize = true;
			// The label is placed 3 pixels below the box's top; the callers use rows 12, 40 and
			// 68, which are 28 pixels apart.
			label.Location = new Point(12, y + 3);
			label.Text = strLabel;
			textBox.Location = new Point(96, y);
			textBox.Size = new Size(276, 20);
			this.Controls.Add(label);
			this.Controls.Add(textBox);
		}
	}
}
