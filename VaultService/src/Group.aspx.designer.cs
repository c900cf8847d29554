namespace VaultService
{
    public partial class Group
    {
        protected global::System.Web.UI.WebControls.MultiView MultiViewGroup;
        protected global::System.Web.UI.WebControls.View ViewGroup;
        protected global::VaultWebLib.CustomCaption cc1;
        protected global::System.Web.UI.WebControls.TextBox TextBoxName;
        protected global::System.Web.UI.WebControls.TextBox TextBoxDescription;
        protected global::System.Web.UI.WebControls.ListBox ListBoxUsersNotInGroup;
        protected global::System.Web.UI.WebControls.Button ButtonArrowRight;
        protected global::System.Web.UI.WebControls.Button ButtonArrowLeft;
        protected global::System.Web.UI.WebControls.ListBox ListBoxUsersInGroup;
        protected global::System.Web.UI.WebControls.Label LabelOwner;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldOwnerType;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldOwnerID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trGroupShares;
        protected global::System.Web.UI.WebControls.GridView GridViewRepositories;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanProjects;
        protected global::System.Web.UI.WebControls.GridView GridViewProjects;
        protected global::System.Web.UI.WebControls.Button ButtonSubmit;
        protected global::System.Web.UI.WebControls.Button ButtonCancel;
        protected global::System.Web.UI.WebControls.View ViewMessageGroupInaccessibleFromHere;
        protected global::System.Web.UI.WebControls.Label LabelType;
        protected global::System.Web.UI.WebControls.Button ButtonOK;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceRepositories;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceProjects;
    }
}
