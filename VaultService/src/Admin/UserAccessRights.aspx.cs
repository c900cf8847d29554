/*
 * Shows global administrators the access rights of one user, chosen by RequestedUID, and titles
 * both the page and its admin master with that user's login. The project access section is visible
 * only when Brander reports Vault Pro.
 */
using System;

namespace VaultService.Admin
{

  public class UserAccessRights : VaultWebLib.VaultPage
  {
    protected VaultWebLib.CustomCaption cc1;
    protected System.Web.UI.WebControls.GridView GridViewRepositories;
    protected VaultWebLib.CustomCaption cc2;
    protected System.Web.UI.WebControls.GridView GridViewFolders;
    protected System.Web.UI.HtmlControls.HtmlGenericControl spanProjectAccess;
    protected VaultWebLib.CustomCaption cc3;
    protected System.Web.UI.WebControls.GridView GridViewProjects;
    protected System.Web.UI.WebControls.Button ButtonDone;
    protected System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceRepositories;
    protected System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceFolders;
    protected System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceProjects;

    protected void Page_Load(object sender, EventArgs e)
    {
      VaultWebLib.Helpers.RequireGlobalAdmin();

      VaultLib.VaultUser user = VaultWebLib.Helpers.User(RequestedUID);

      this.Title = user.Login + " Access Rights";

      spanProjectAccess.Visible = VaultLib.Brander.IsVaultPro();

      AdminMaster am = (Page.Master as AdminMaster);
      am.InnerPageTitle = this.Title;
      
      if (!IsPostBack)
      {
        // The initial sort by name is applied only on first load, so a sort chosen later on a
        // postback is kept.
        GridViewRepositories.Sort("Name", System.Web.UI.WebControls.SortDirection.Ascending);
      }
    }

    protected void ButtonDone_Click(object sender, EventArgs e)
    {
      // Done returns to the user list one folder up.
      Response.Redirect("../Users.aspx");
    }
  } // UserAccessRights page
} // VaultService.Admin namespace
