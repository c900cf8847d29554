/*
 * Mirrors Vault's live state into the options page and writes it back. Load enables the
 * remember-login box only when logged into a repository and reads its value for that repository.
 * It enables the check-out dialog box and the advanced button only when connected to the server.
 * Save persists both choices.
 */
using System;
using System.Windows.Forms;

namespace ValroNia.VaultVsipClient
{
    public partial class OptionsControl : UserControl
    {
        /// <summary>
        /// Set in Load only when logged into a repository; Save uses it as the key for the
        /// auto-login entry.
        /// </summary>
        Guid _repository;

        #region Constructor

        public OptionsControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event handlers

        private void buttonAdvancedOptions_Click(object sender, EventArgs e)
        {
            Vault.Instance.ShowOptions();
        }

        private void OptionsControl_Load(object sender, EventArgs e)
        {
            if (Vault.Instance.IsLoggedIntoRepository)
            {
                this._repository = Vault.Instance.RepositoryGUID;
                this.groupBoxCurrentRepository.Enabled = true;
                this.checkBoxRememberLogin.Enabled = true;
                // The checkbox reflects whether auto-login is already stored for this repository.
                this.checkBoxRememberLogin.Checked = RepositorySettings.AutoLogin(  this._repository );
            }
            else
            {
                this.groupBoxCurrentRepository.Enabled = false;
                this.checkBoxRememberLogin.Enabled = false;
                this.checkBoxRememberLogin.Checked = false;
            }
            if (Vault.Instance.IsConnectedToServer)
            {
                this.groupBoxCommandDialogs.Enabled = true;
                this.checkBoxCheckOut.Enabled = true;
                this.checkBoxCheckOut.Checked = Vault.Instance.CI.UserOptions.GetBool("ShowCheckOutVsipFiles");
                this.buttonAdvancedOptions.Enabled = true;
            }
            else
            {
                this.groupBoxCommandDialogs.Enabled = false;
                this.checkBoxCheckOut.Enabled = false;
                this.checkBoxCheckOut.Checked = false;
                this.buttonAdvancedOptions.Enabled = false;
            }
        }
        
        /// <summary>
        /// Save the options.
        /// </summary>
        public void Save()
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (checkBoxRememberLogin.Checked)
            {
                // The login, password and SSL flag are read from the connection when Save runs,
                // not when the page loaded.
                RepositorySettings.SetAutoLogin(this._repository,
                         Vault.Instance.CI.Connection.UserLogin,
                         Vault.Instance.CI.Connection.Password,
                         Vault.Instance.CI.Connection.UsingSSL);
            }
            else
            {
                RepositorySettings.RemoveAutoLogin(this._repository);
            }
            // When the page loaded while disconnected, the box was forced to false and disabled,
            // so skipping the write keeps the stored option unchanged.
            if (this.checkBoxCheckOut.Enabled)
            {
                Vault.Instance.CI.UserOptions.SetBool("ShowCheckOutVsipFiles", this.checkBoxCheckOut.Checked);
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        #endregion
    }
}
