namespace VaultService
{
    public partial class PluginInfo
    {
        protected global::System.Web.UI.WebControls.MultiView MultiViewPlugin;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMessage;
        protected global::System.Web.UI.WebControls.Label LabelMessage;
        protected global::System.Web.UI.WebControls.Label LabelError;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListDatabaseOrigin;
        protected global::System.Web.UI.WebControls.TextBox TextBoxName;
        protected global::System.Web.UI.WebControls.TextBox TextBoxURL;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListEvents;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxActive;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldURLHash;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldName;
    }
}
