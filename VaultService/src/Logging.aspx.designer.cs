namespace VaultService
{
    public partial class Logging
    {
        protected global::System.Web.UI.WebControls.MultiView MultiViewLogging;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPathToLogFile;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListLogLevel;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListArchivePeriod;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUseReverseDNS;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxOverwriteOnStartup;
    }
}
