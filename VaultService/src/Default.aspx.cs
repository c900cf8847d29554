/*
 * Sends the user to a landing page by role: repository admins and global admins go to
 * Repositories.aspx, project admins go to Projects.aspx, and everyone else sees the reject
 * message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VaultWebLib;

using VaultServiceAPILib;

namespace VaultService
{
    public class Default : VaultPage
    {
        protected HtmlGenericControl RejectDiv;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This check comes first, so a user who is both a repository admin and a project admin
            // lands on the repositories page.
            if (VaultAdminServiceAPI.IsUserRepositoryAdmin() || Helpers.IsGlobalAdmin(Session))
            {
                Response.Redirect("Repositories.aspx");
            }
            else if (VaultAdminServiceAPI.IsUserProjectAdmin())
            {
                Response.Redirect("Projects.aspx");
            }
            else
            {
                RejectDiv.Visible = true;
            }
        }
    }
}
