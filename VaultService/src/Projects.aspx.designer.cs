namespace VaultService
{
    public partial class Projects
    {
        protected global::System.Web.UI.WebControls.HyperLink HyperLinkAdd;
        protected global::System.Web.UI.WebControls.GridView GridViewProjects;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceProjects;
    }
}
