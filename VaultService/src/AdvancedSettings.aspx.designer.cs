namespace VaultService
{

    public partial class AdvancedSettings
    {
        protected global::System.Web.UI.WebControls.MultiView MultiViewAdvancedSettings;

        protected global::System.Web.UI.WebControls.View ViewAdvancedSettings;

        protected global::System.Web.UI.WebControls.TextBox TextBoxWorkingDirectory;

        protected global::System.Web.UI.WebControls.TextBox TextBoxSessionTimeout;

        protected global::System.Web.UI.WebControls.TextBox TextBoxIISFileUploadLimit;

        protected global::System.Web.UI.WebControls.TextBox TextBoxLoginDelayThreshold;

        protected global::System.Web.UI.WebControls.TextBox TextBoxLoginDelayTimeout;

        protected global::System.Web.UI.WebControls.TextBox TextBoxActiveDirectoryDomains;

        protected global::System.Web.UI.WebControls.TextBox TextBoxDatabaseBufferSize;

        protected global::System.Web.UI.WebControls.Button ButtonSave;

        protected global::System.Web.UI.WebControls.View ViewSessionsWarning;

        protected global::System.Web.UI.WebControls.Button ButtonOK;

        protected global::System.Web.UI.WebControls.Button ButtonCancel;
    }
}
