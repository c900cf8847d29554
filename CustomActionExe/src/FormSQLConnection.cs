using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace CustomActionExe
{
	public class FormSQLConnection : System.Windows.Forms.Form
	{
		private const string MSGBOXTITLE = "DorlaRen Server Configuration";
		private const string MASTER_DB = "master";

		private System.Data.SqlClient.SqlConnection _sqlCon;
		private bool _bIsCustomAuth;
		private bool _bUnInstall;

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox txtLogin;
		private System.Windows.Forms.Label lblLogin;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.RadioButton rbSQLAuth;
		private System.Windows.Forms.RadioButton rbWindowsAuth;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label labeltop;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.Label labelmid;
		private System.Windows.Forms.Label labelbottom;
		private System.ComponentModel.Container components = null;

		public FormSQLConnection(string server, bool bWindowsAuth, bool bIsCustomAuth, bool bUnInstall)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			textBoxServer.Text = server;
			// The server passed in cannot be edited here.
			textBoxServer.ReadOnly = true;

			// Setting Checked raises CheckedChanged, which enables the login fields when SQL
			// authentication is restored.
			if (bUnInstall)
			{
				// during uninstall, we want to know what authmode was used to connect
				rbWindowsAuth.Checked = bWindowsAuth;
				rbSQLAuth.Checked = !bWindowsAuth;

				if (rbSQLAuth.Enabled && rbSQLAuth.Checked)
					txtLogin.Focus();	// focus on username when they use SQL authentication 
			}
			else
			{
				// NOTE - assuming windows auth is default
				rbWindowsAuth.Checked = true;
				rbWindowsAuth.Enabled = true;
				rbSQLAuth.Enabled = true;
			}

			_bIsCustomAuth = bIsCustomAuth;
			_bUnInstall = bUnInstall;
		}

		/// <summary>
		/// Leaves both flags false, so Cancel asks about ending the installation, and the remote
		/// Windows-auth warning applies. The server box stays editable with "(local)".
		/// </summary>
		public FormSQLConnection()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			txtLogin.Focus();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Return the server name that the user typed in.
		/// </summary>
		public string Server
		{
			get 
			{ 
				return this.textBoxServer.Text; 
			}
		}


		/// <summary>
		/// Return the login that the user typed in.
		/// </summary>
		public string Login
		{
			get
			{
				return this.txtLogin.Text;
			}
		}


		/// <summary>
		/// Return the password that the user typed in.
		/// </summary>
		public string Password
		{
			get
			{
				return this.txtPassword.Text;
			}
		}

		/// <summary>
		/// Return whether Windows authentication is selected.
		/// </summary>
		public bool WindowsAuthMode
		{
			get
			{
				return this.rbWindowsAuth.Checked;
			}
		}


		/// <summary>
		/// Return the Connection object that we created.
		/// </summary>
		public System.Data.SqlClient.SqlConnection Connection
		{
			get
			{
				return _sqlCon;
			}
		}

		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.lblLogin = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.rbSQLAuth = new System.Windows.Forms.RadioButton();
			this.rbWindowsAuth = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.labeltop = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.labelmid = new System.Windows.Forms.Label();
			this.labelbottom = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(129, 328);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(64, 24);
			this.buttonOK.TabIndex = 9;
			this.buttonOK.Text = "Connect";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(209, 328);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(64, 24);
			this.buttonCancel.TabIndex = 10;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// txtLogin
			// 
			this.txtLogin.Enabled = false;
			this.txtLogin.Location = new System.Drawing.Point(149, 264);
			this.txtLogin.Name = "txtLogin";
			this.txtLogin.Size = new System.Drawing.Size(208, 20);
			this.txtLogin.TabIndex = 6;
			// 
			// lblLogin
			// 
			this.lblLogin.Enabled = false;
			this.lblLogin.Location = new System.Drawing.Point(69, 264);
			this.lblLogin.Name = "lblLogin";
			this.lblLogin.Size = new System.Drawing.Size(72, 16);
			this.lblLogin.TabIndex = 5;
			this.lblLogin.Text = "&Login name:";
			// 
			// lblPassword
			// 
			this.lblPassword.Enabled = false;
			this.lblPassword.Location = new System.Drawing.Point(69, 296);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(72, 16);
			this.lblPassword.TabIndex = 7;
			this.lblPassword.Text = "&Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Enabled = false;
			this.txtPassword.HideSelection = false;
			this.txtPassword.Location = new System.Drawing.Point(149, 288);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(208, 20);
			this.txtPassword.TabIndex = 8;
			// 
			// rbSQLAuth
			// 
			this.rbSQLAuth.Location = new System.Drawing.Point(53, 240);
			this.rbSQLAuth.Name = "rbSQLAuth";
			this.rbSQLAuth.Size = new System.Drawing.Size(166, 16);
			this.rbSQLAuth.TabIndex = 4;
			this.rbSQLAuth.Text = "S&QL Server authentication";
			// 
			// rbWindowsAuth
			// 
			this.rbWindowsAuth.Checked = true;
			this.rbWindowsAuth.Location = new System.Drawing.Point(53, 216);
			this.rbWindowsAuth.Name = "rbWindowsAuth";
			this.rbWindowsAuth.Size = new System.Drawing.Size(166, 16);
			this.rbWindowsAuth.TabIndex = 3;
			this.rbWindowsAuth.TabStop = true;
			this.rbWindowsAuth.Text = "&Windows authentication";
			this.rbWindowsAuth.CheckedChanged += new System.EventHandler(this.rbWindowsAuth_CheckedChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(32, 192);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(89, 16);
			this.label7.TabIndex = 2;
			this.label7.Text = "Connect using:";
			// 
			// labeltop
			// 
			this.labeltop.Location = new System.Drawing.Point(8, 8);
			this.labeltop.Name = "labeltop";
			this.labeltop.Size = new System.Drawing.Size(384, 48);
			this.labeltop.TabIndex = 9;
			this.labeltop.Text = "Vault stores all of its data in Microsoft SQL Server databases. Please enter the " +
				"name of the machine where you would like to keep your data."+
				" This machine must be running SQL Server.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(32, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(89, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "&SQL Server:";
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(120, 56);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(232, 20);
			this.textBoxServer.TabIndex = 1;
			this.textBoxServer.Text = "(local)";
			// 
			// labelmid
			// 
			this.labelmid.Location = new System.Drawing.Point(8, 96);
			this.labelmid.Name = "labelmid";
			this.labelmid.Size = new System.Drawing.Size(384, 48);
			this.labelmid.TabIndex = 11;
			this.labelmid.Text = "The connection method you choose here determines how Vault will connect " +
				"after installation. Please choose a user with administrative privileges to the SQL server.";
			// 
			// labelbottom
			// 
			this.labelbottom.Location = new System.Drawing.Point(8, 152);
			this.labelbottom.Name = "labelbottom";
			this.labelbottom.Size = new System.Drawing.Size(384, 40);
			this.labelbottom.TabIndex = 12;
			this.labelbottom.Text = "The authentication information used here is only used for the creation of the da" +
				"tabase.";
			// 
			// FormSQLConnection
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			// the Click handlers set the result themselves: under Mono a button's result closes the modal form before its
			// handler runs, so a failed check or a 'No' to cancelling ended the dialog (Cancel) instead of letting the user retry
			this.buttonOK.DialogResult = this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.None;
			this.ClientSize = new System.Drawing.Size(402, 360);
			this.ControlBox = false;
			this.Controls.Add(this.labelbottom);
			this.Controls.Add(this.labelmid);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.txtLogin);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labeltop);
			this.Controls.Add(this.rbSQLAuth);
			this.Controls.Add(this.rbWindowsAuth);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.lblLogin);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSQLConnection";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Connect to SQL Server";
			this.Load += new System.EventHandler(this.FormSAPassword_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void rbWindowsAuth_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbWindowsAuth.Checked)
			{
				// Login fields are editable only under SQL authentication. Switching back to
				// Windows clears the login name.
				txtLogin.Text = "";
				lblLogin.Enabled = txtLogin.Enabled = lblPassword.Enabled = txtPassword.Enabled = false;
			}
			else
			{
				lblLogin.Enabled = txtLogin.Enabled = lblPassword.Enabled = txtPassword.Enabled = true;
			}
		}

		private void FormSAPassword_Load(object sender, System.EventArgs e)
		{
			rbWindowsAuth.Focus();
		}


		/// <summary>
		/// Cancel out of the connection form.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			if (_bUnInstall)
			{
				// we're doing an uninstall
				System.Windows.Forms.DialogResult Result = MessageBox.Show(this,
					"Cancel connect to database?",
					MSGBOXTITLE,
					MessageBoxButtons.YesNo);

				if (Result == DialogResult.Yes)
				{
					this.DialogResult = DialogResult.Cancel;
					this.Close();
				}
				else
				{
					// buttonCancel carries DialogResult.Cancel. None undoes that so answering No
					// leaves the dialog open.
					this.DialogResult = DialogResult.None;
				}
			}
			else
			{
				// check to be sure they want to cancel
				DialogResult dlgResult = MessageBox.Show(this,
					"Are you sure you wish to cancel? This will end the Vault Installation Setup.",
					MSGBOXTITLE,
					MessageBoxButtons.YesNo);

				if (dlgResult == DialogResult.Yes)
				{
					this.DialogResult = DialogResult.Cancel;
					this.Close();
				}
				else
				{
					// Same as the uninstall branch: No keeps the dialog open.
					this.DialogResult = DialogResult.None;
				}
			}
		}


		/// <summary>
		/// OK.  Check the input and connect.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if (rbSQLAuth.Checked)
			{
				// A login of only whitespace is rejected. The password may be empty.
				if (null == txtLogin.Text || txtLogin.Text.Trim().Length == 0)
				{
					// no username
					MessageBox.Show(this,
						"SQL Authentication requires a valid username to continue.",
						MSGBOXTITLE);

					txtLogin.Focus();
					// buttonOK carries DialogResult.OK, so the form would close on its own after
					// this click. Setting None keeps the dialog open for correction.
					this.DialogResult = DialogResult.None;
					return;
				}
			}

			// Checked after the login, so a missing login is reported first.
			if (null == textBoxServer.Text || textBoxServer.Text.Trim().Length == 0)
			{
				// no server name
				MessageBox.Show(this,
					"You must enter a server to continue.",
					MSGBOXTITLE);

				textBoxServer.Focus();
				this.DialogResult = DialogResult.None;
				return;
			}

			// Every path below resets the cursor before returning or closing.
			this.Cursor = Cursors.WaitCursor;

			if (this.ConnectToDatabase())
			{
				//
				// Check for situation where they're trying to connect to a machine
				// that is different than the machine we're installing on,
				// cause that's going to be a problem.
				//
                string sSQLMachineName = this.textBoxServer.Text.Trim();
				int iFoundBackSlash = sSQLMachineName.IndexOf("\\");
				// Strips an instance suffix so only the machine part is compared, for example
				// "DBHOST\SQL2" becomes "DBHOST". A name starting with a backslash is left whole.
				if (iFoundBackSlash > 0)
				{
					// it may be in the format machinename\instance
					// so strip out the slash and characters following if we
					// find a backslash
					try
					{
						sSQLMachineName = sSQLMachineName.Substring(0, iFoundBackSlash);
					}
					catch { }	// swallow exceptions if substring fails
				}

				// The remote-machine warning applies only to an install, not an uninstall, outside
				// custom auth mode, and with Windows authentication. ".", "(local)" and this
				// machine's name, in any case, count as local.
				if (!_bUnInstall && !_bIsCustomAuth && rbWindowsAuth.Checked)
				{
					// Custom Action User ONLY used in System and Standard Auth modes
					if
						(
							sSQLMachineName != "." &&
							sSQLMachineName.ToLower() != "(local)" &&
							sSQLMachineName.ToLower() != System.Environment.MachineName.ToLower()
						)
					{
						// when using windows auth to connect to another machine
						// and NOT using Custom Authentication mode
						// then we want to warn the user that this machine
						// needs to run their IIS processes under an account that's
						// common to both machines (otherwise vault is going to be
						// trying to write to the registry on machine A (which is a local call)
						// but it should really be on the other machine (ie a remote registry call))

						System.Console.WriteLine("Warning...Custom User Issue - Using windows auth to another machine." +
							" Ensure a user account with proper permissions is used.");
						
						String sMsg = "You must use an account that is common to both machines to execute the IIS Process.";
						sMsg += "Press OK to continue the install anyway, or Cancel to Abort this installation.";

						System.Windows.Forms.DialogResult dlgResult = MessageBox.Show(this,
							sMsg,
							"DorlaRen Vault Server Configuration",
							MessageBoxButtons.OKCancel,
							MessageBoxIcon.Exclamation);

						// Cancel here still comes after a successful open, so Connection keeps the
						// open connection.
						if (dlgResult == DialogResult.Cancel)
						{
							// abort this install
							this.Cursor = Cursors.Default;
							this.DialogResult = DialogResult.Cancel;
							this.Close();
							return;
						}
					}
				}

				this.Cursor = Cursors.Default;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				this.Cursor = Cursors.Default;
				this.DialogResult = DialogResult.None;
			}
		}


		/// <summary>
		/// Any failure while building or opening is reported to the user and returns false. The
		/// caller then keeps the dialog open.
		/// </summary>
		private bool ConnectToDatabase()
		{
			try
			{
				string sConnectString = null;
				System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
				builder.ApplicationName = "DorlaRen Vault Server Installation";
				// "Connection Reset" is left out: the SqlClient that Mono runs rejects that keyword.
				builder.DataSource = textBoxServer.Text;
				if (rbWindowsAuth.Checked)
				{
					builder.IntegratedSecurity = true;
				}
				else
				{
					// Only SQL logins pin the initial catalog to master. Windows logins open in
					// the login's default database.
					builder.InitialCatalog = MASTER_DB;
					builder.UserID = txtLogin.Text;
					builder.Password = txtPassword.Text;
				}
				sConnectString = builder.ConnectionString;


				// A new connection is created on each attempt and replaces the previous reference.
				this._sqlCon = new System.Data.SqlClient.SqlConnection(sConnectString);
				_sqlCon.Open();

				System.Console.WriteLine("ConnectToDatabase() completed successfully.");
				return true;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("ConnectToDatabase() failed: {0}", ex.Message);
				System.Console.Out.Flush();

				MessageBox.Show(this,
					"SQL Connection failed. Unable to connect to SQL.\r\n\r\n" +
					ex.Message,
					MSGBOXTITLE);

				return false;
			}
		}
	}
}
