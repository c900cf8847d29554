namespace VaultService
{
    public partial class VaultSite
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
        protected global::System.Web.UI.HtmlControls.HtmlLink brandingSytle;
        protected global::System.Web.UI.HtmlControls.HtmlLink LinkShortcutIcon;
        protected global::System.Web.UI.HtmlControls.HtmlForm FormSiteMaster;
        protected global::System.Web.UI.ScriptManager Scriptmanager1;
        protected global::System.Web.UI.WebControls.Panel master_header;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl listItemServerHome;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl listItemHelp;
        protected global::System.Web.UI.WebControls.HyperLink HyperLinkHelp;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl listItemAbout;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl listItemLogout;
        protected global::System.Web.UI.WebControls.LinkButton LinkButtonLogout;
        protected global::System.Web.UI.WebControls.Literal LabelUsername;
        protected FortressMainTabs FortressMainTabs1;
        protected global::System.Web.UI.WebControls.Panel sidebarpanel;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceTopMenu;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder SectionMaster;
    }
}
