/*
 * A modal dialog that picks the account the server's web applications run as. AuthType is not
 * stored: it is read from and written to the three radio buttons, and both AuthUser and the OK
 * check derive from it. rb_CheckedChanged enables the user and password boxes only while the
 * custom button is checked. OK keeps the dialog open until a custom choice has a non-blank user
 * name; Cancel closes through its designer DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace CustomActionExe
{
    /// <summary>
    /// Asks which account the server's web applications run as: the IIS machine account
    /// (Defines.MACHINEAUTH), Local System (SYSTEMAUTH) or a named user with a password
    /// (CUSTOMAUTH), which the Web.configs then impersonate.
    /// </summary>
    public class FormIISProcessUser : System.Windows.Forms.Form
    {
        /// <summary>
        /// The account name AuthUser gives for Local System.
        /// </summary>
        public const string LOCALSYSTEM_USER = @"NT AUTHORITY\SYSTEM";

        private string MSGBOXTITLE = String.Format("{0} Server Configuration", Brander.ProductName);
        /// <summary>
        /// Caches the IIS machine account name. Helpers.GetIISMachineUser is called the first time
        /// AuthUser needs it, and the result is reused afterwards.
        /// </summary>
        private string _strMachineUser = null;

        private System.Windows.Forms.Label labelTop;
        private System.Windows.Forms.RadioButton rbMachine;
        private System.Windows.Forms.RadioButton rbSystem;
        private System.Windows.Forms.RadioButton rbCustom;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.TextBox textBoxUser;
        private System.Windows.Forms.Label labelPwd;
        private System.Windows.Forms.TextBox textBoxPwd;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        public FormIISProcessUser()
        {
            InitializeComponent();
            // Checking this button raises rb_CheckedChanged, which disables the custom user and
            // password boxes from the start.
            rbMachine.Checked = true;
        }

        /// <summary>
        /// 0, 1 or 2 (Defines.MACHINEAUTH, SYSTEMAUTH, CUSTOMAUTH): the choice shown, and after
        /// OK the choice made.
        /// </summary>
        public int AuthType
        {
            get { return rbCustom.Checked ? Defines.CUSTOMAUTH : (rbSystem.Checked ? Defines.SYSTEMAUTH : Defines.MACHINEAUTH); }
            set
            {
                rbCustom.Checked = (value == Defines.CUSTOMAUTH);
                rbSystem.Checked = (value == Defines.SYSTEMAUTH);
                // Any value other than CUSTOMAUTH or SYSTEMAUTH falls back to the machine account;
                // for example, 7 checks rbMachine.
                rbMachine.Checked = (value != Defines.CUSTOMAUTH && value != Defines.SYSTEMAUTH);
            }
        }

        /// <summary>
        /// The account chosen: the custom user's name, Local System, or the IIS machine account.
        /// Setting it fills the custom user box.
        /// </summary>
        public string AuthUser
        {
            get
            {
                switch (AuthType)
                {
                    case Defines.CUSTOMAUTH:
                        return textBoxUser.Text.Trim();
                    case Defines.SYSTEMAUTH:
                        return LOCALSYSTEM_USER;
                    default:
                        if (_strMachineUser == null)
                        {
                            _strMachineUser = Helpers.GetIISMachineUser();
                        }
                        return _strMachineUser;
                }
            }
            // The setter only fills the box and does not change AuthType, so restoring a custom
            // account needs AuthType set as well.
            set { textBoxUser.Text = value; }
        }

        /// <summary>
        /// The custom user's password (only meaningful for CUSTOMAUTH).
        /// </summary>
        public string CustomPwd
        {
            get { return textBoxPwd.Text; }
            set { textBoxPwd.Text = value; }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelTop = new System.Windows.Forms.Label();
            this.rbMachine = new System.Windows.Forms.RadioButton();
            this.rbSystem = new System.Windows.Forms.RadioButton();
            this.rbCustom = new System.Windows.Forms.RadioButton();
            this.labelUser = new System.Windows.Forms.Label();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.labelPwd = new System.Windows.Forms.Label();
            this.textBoxPwd = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelTop.Location = new System.Drawing.Point(12, 12);
            this.labelTop.Size = new System.Drawing.Size(380, 32);
            this.labelTop.Text = "Choose the account that the server's web applications run as.";
            this.rbMachine.Location = new System.Drawing.Point(16, 50);
            this.rbMachine.Size = new System.Drawing.Size(370, 20);
            this.rbMachine.Text = "The IIS machine account (recommended)";
            this.rbMachine.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            this.rbSystem.Location = new System.Drawing.Point(16, 74);
            this.rbSystem.Size = new System.Drawing.Size(370, 20);
            this.rbSystem.Text = "Local System";
            this.rbSystem.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            this.rbCustom.Location = new System.Drawing.Point(16, 98);
            this.rbCustom.Size = new System.Drawing.Size(370, 20);
            this.rbCustom.Text = "This user (domain\\user):";
            this.rbCustom.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            this.labelUser.Location = new System.Drawing.Point(36, 126);
            this.labelUser.Size = new System.Drawing.Size(90, 20);
            this.labelUser.Text = "User name:";
            this.textBoxUser.Location = new System.Drawing.Point(130, 124);
            this.textBoxUser.Size = new System.Drawing.Size(250, 20);
            this.labelPwd.Location = new System.Drawing.Point(36, 154);
            this.labelPwd.Size = new System.Drawing.Size(90, 20);
            this.labelPwd.Text = "Password:";
            this.textBoxPwd.Location = new System.Drawing.Point(130, 152);
            this.textBoxPwd.Size = new System.Drawing.Size(250, 20);
            this.textBoxPwd.UseSystemPasswordChar = true;
            this.buttonOK.Location = new System.Drawing.Point(224, 190);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(305, 190);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(394, 226);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelTop, this.rbMachine, this.rbSystem, this.rbCustom, this.labelUser, this.textBoxUser, this.labelPwd, this.textBoxPwd, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "IIS Process User";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void rb_CheckedChanged(object sender, System.EventArgs e)
        {
            textBoxUser.Enabled = rbCustom.Checked;
            textBoxPwd.Enabled = rbCustom.Checked;
        }

        /// <summary>
        /// A custom account needs a user name; without one the dialog stays open.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Because the name is trimmed first, a name made only of spaces counts as empty.
            if (rbCustom.Checked && textBoxUser.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter the user name of the account.", MSGBOXTITLE);
                textBoxUser.Focus();
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
