namespace VaultService.Admin
{
    public partial class Categories
    {
        protected global::System.Web.UI.WebControls.HyperLink HyperLinkAdd;
        protected global::VaultWebLib.GridViewToujours GridViewCategories;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceCategories;
    }
}
