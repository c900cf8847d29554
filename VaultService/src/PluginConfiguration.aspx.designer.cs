namespace VaultService
{
    public partial class PluginConfiguration
    {
        protected global::System.Web.UI.WebControls.MultiView MultiViewPlugins;

        protected global::System.Web.UI.WebControls.View ViewListPlugins;

        protected global::VaultWebLib.CustomCaption ccTop;

        protected global::System.Web.UI.WebControls.HyperLink HyperLinkAddPlugin;

        protected global::VaultWebLib.GridViewToujours GridViewPlugins;

        protected global::System.Web.UI.WebControls.Label LabelWarning;

        protected global::System.Web.UI.WebControls.View ViewConfirmDelete;

        protected global::System.Web.UI.WebControls.Button ButtonDelete;

        protected global::System.Web.UI.WebControls.Button ButtonCancel;

        protected global::System.Web.UI.WebControls.ObjectDataSource _dsPlugins;
    }
}
