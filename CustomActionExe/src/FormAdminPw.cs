/*
 * A modal dialog that collects the Admin user's password during server setup. The parameterless
 * constructor asks for a new password typed twice. The string constructor sets _bConfirmOnly and
 * hides the confirm box, so one entry is enough. buttonOK_Click checks the input, and only then
 * stores it in _strPassword and sets DialogResult to OK. Password therefore stays null after
 * Cancel, Escape or closing the window, which all close through the designer-set Cancel result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace CustomActionExe
{
    /// <summary>
    /// Asks for the password of the server's Admin user: a new one (typed twice) for a new
    /// installation, or the existing one (typed once) when an upgrade has to confirm it.
    /// </summary>
    public class FormAdminPw : System.Windows.Forms.Form
    {
        private string MSGBOXTITLE = String.Format("{0} Server Configuration", Brander.ProductName);
        private bool _bConfirmOnly;
        private string _strPassword = null;

        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label labelConfirm;
        private System.Windows.Forms.TextBox textBoxConfirm;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// A new installation: the password is typed twice and both must match.
        /// </summary>
        public FormAdminPw()
        {
            InitializeComponent();
            labelMessage.Text = String.Format("Enter the password for the {0} Admin user. You will use it to log in to the {0} Admin Tool.", Brander.ProductName);
        }

        /// <summary>
        /// An upgrade: strMessage explains why the existing password is asked; it is typed once.
        /// </summary>
        public FormAdminPw(string strMessage)
        {
            // buttonOK_Click reads this flag to skip the check that the two entries match.
            _bConfirmOnly = true;
            InitializeComponent();
            labelMessage.Text = strMessage;
            // The confirm box still exists but is hidden; since the match check is skipped, its
            // empty text never matters.
            labelConfirm.Visible = false;
            textBoxConfirm.Visible = false;
        }

        /// <summary>
        /// The password typed, once the dialog was closed by OK; null otherwise.
        /// </summary>
        public string Password
        {
            get { return _strPassword; }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelConfirm = new System.Windows.Forms.Label();
            this.textBoxConfirm = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Size = new System.Drawing.Size(360, 48);
            this.labelPassword.Location = new System.Drawing.Point(12, 72);
            this.labelPassword.Size = new System.Drawing.Size(110, 20);
            this.labelPassword.Text = "Password:";
            this.textBoxPassword.Location = new System.Drawing.Point(130, 70);
            this.textBoxPassword.Size = new System.Drawing.Size(240, 20);
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.labelConfirm.Location = new System.Drawing.Point(12, 102);
            this.labelConfirm.Size = new System.Drawing.Size(110, 20);
            this.labelConfirm.Text = "Confirm password:";
            this.textBoxConfirm.Location = new System.Drawing.Point(130, 100);
            this.textBoxConfirm.Size = new System.Drawing.Size(240, 20);
            this.textBoxConfirm.UseSystemPasswordChar = true;
            this.buttonOK.Location = new System.Drawing.Point(214, 136);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(295, 136);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 172);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelMessage, this.labelPassword, this.textBoxPassword, this.labelConfirm, this.textBoxConfirm, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Admin Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// An empty password, or (for a new installation) two entries that differ, keep the
        /// dialog open.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (textBoxPassword.Text.Length == 0)
            {
                MessageBox.Show(this, "Please enter a password.", MSGBOXTITLE);
                textBoxPassword.Focus();
                return;
            }
            if (!_bConfirmOnly && textBoxPassword.Text != textBoxConfirm.Text)
            {
                MessageBox.Show(this, "The passwords do not match.", MSGBOXTITLE);
                // Only the confirm box is cleared and focused, so the first entry is kept and only
                // the second must be retyped.
                textBoxConfirm.Text = String.Empty;
                textBoxConfirm.Focus();
                return;
            }
            _strPassword = textBoxPassword.Text;
            // buttonOK has no DialogResult of its own, so the form closes only here; each early
            // return above leaves the dialog open.
            this.DialogResult = DialogResult.OK;
        }
    }
}
