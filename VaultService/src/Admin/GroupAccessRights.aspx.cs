/*
 * Shows one group's access rights, for the group id in GID, in three grids for repositories,
 * folders and projects, each fed by its own object data source. All setup happens in OnInit: the
 * admin check, the group lookup that supplies the title, and showing the project section only in
 * the Pro edition. Page_Load does nothing, and the Done button returns to the groups list.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultWebLib;

namespace VaultService.Admin
{
    public class GroupAccessRights : VaultWebLib.VaultPage
    {
        protected CustomCaption cc1;
        protected GridView GridViewRepositories;
        protected CustomCaption cc2;
        protected GridView GridViewFolders;
        protected HtmlGenericControl spanProjectAccess;
        protected CustomCaption cc3;
        protected GridView GridViewProjects;
        protected Button ButtonDone;
        protected ObjectDataSource ObjectDataSourceRepositories;
        protected ObjectDataSource ObjectDataSourceFolders;
        protected ObjectDataSource ObjectDataSourceProjects;

        /// <summary>
        /// The title is set in OnInit, before Page_Load. A failed or empty group lookup throws
        /// instead of rendering the page.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The admin check runs before the group lookup, so the lookup and the title depend on
            // it returning normally.
            Helpers.RequireGlobalAdmin();

            int result;
            VaultGroupDetails groupDetails = null;
            result = VaultAdminServiceAPI.GetGroupDetails(GID, out groupDetails);
            if (result != 0 || groupDetails == null)
            {
                throw (new Exception("An error occurred getting Group Details: "
                                    + Helpers.ErrorMessage(result)));
            }
            Title = groupDetails.Name + " Access Rights";

            // The project access section is shown only in the Pro edition.
            this.spanProjectAccess.Visible = VaultLib.Brander.IsVaultPro();

            // Requires the master page to be an AdminMaster; otherwise am is null and the next
            // line throws.
            AdminMaster am = this.Page.Master as AdminMaster;
            am.InnerPageTitle = Title;
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void ButtonDone_Click(object sender, EventArgs e)
        {
            // Passing true ends the current response, so nothing after the redirect runs.
            Response.Redirect("../Groups.aspx", true);
        }
    }
}
