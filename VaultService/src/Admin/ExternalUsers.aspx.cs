using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using VaultServiceBase;
using VaultLib;

namespace VaultService.Admin {
    
    
    /// <summary>
    /// ExternalUsers Class
    /// </summary>
    public partial class ExternalUsers : VaultWebLib.VaultPage {
        
        /// <summary>
        /// Intro control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Intro;
        
        /// <summary>
        /// cc1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::VaultWebLib.CustomCaption cc1;
        
        /// <summary>
        /// LinkButtonSelectAll control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton LinkButtonSelectAll;
        
        /// <summary>
        /// LinkButtonSelectNone control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton LinkButtonSelectNone;
        
        /// <summary>
        /// ObjectDataSourceExternalUsers control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceExternalUsers;
        
        /// <summary>
        /// GridViewUsers control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.GridView GridViewUsers;
        
        /// <summary>
        /// Panel1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel1;
        
        /// <summary>
        /// TextBoxNewPassword control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxNewPassword;
        
        /// <summary>
        /// Button3 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button3;
        
        /// <summary>
        /// Button4 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button4;
        
        /// <summary>
        /// ModalPopupExtender2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::AjaxControlToolkit.ModalPopupExtender ModalPopupExtender2;
        
        /// <summary>
        /// LinkButtonHidden control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton LinkButtonHidden;
        
        /// <summary>
        /// ImportUsersButton control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button ImportUsersButton;
        
        /// <summary>
        /// Cached match for the externalID query value; filled lazily by GetExternalID and kept
        /// only for the current request, so each postback looks the source up again.
        /// </summary>
        private VaultLib.VaultExternalSource _externalSource;
        
        /// <summary>
        /// Reinitialize the title and navigation bar data.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(System.EventArgs e) {
            base.OnInit(e);
            this.Page.Title = "Import User Names";
            AdminMaster master = this.Page.Master as AdminMaster;
            master.InnerPageTitle = Page.Title;
        }
        
        /// <summary>
        /// Page_Load method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// Provide initial management of the controls at page load.
        /// </remarks>
        protected void Page_Load(object sender, global::System.EventArgs e) {
            // Runs before any control setup, on postbacks too, so the button handlers below are
            // also limited to global admins.
            VaultWebLib.Helpers.RequireGlobalAdmin();
            if (((this.IsPostBack == false) 
                        == true)) {
                this.GetExternalID();
                // Intro.Text from the markup is used as a format string with {0} for the database
                // path and {1} for the product name. It is only filled on first load; viewstate
                // then keeps the formatted text, and formatting it again would fail once the
                // placeholders are gone.
                this.Intro.Text = string.Format(this.Intro.Text, string.Concat(" the VSS database at: ", this._externalSource.Path), this.Product());
                // The second column's header text is also a format string; {0} takes the short
                // name of the source type.
                this.GridViewUsers.Columns[1].HeaderText = string.Format(this.GridViewUsers.Columns[1].HeaderText, VaultLib.VaultExternalSource.GetShortName(_externalSource.ExternalType));
                ObjectDataSourceExternalUsers.Select();
                this.GridViewUsers.DataBind();
            }
        }

        /// <summary>
        /// Returns the externalID from the query string and caches the matching source. If the
        /// query value is missing or not a number, int.Parse throws. If no source has that ID,
        /// _externalSource stays null, and the Intro line in Page_Load then throws on its Path.
        /// </summary>
        public int GetExternalID() {
            if (_externalSource == null)
            {
                int externalID = int.Parse(this.Request.QueryString["externalID"]);
                VaultLib.VaultExternalSource[] external_source = null;
                VaultServiceAPILib.VaultServiceAPI.ListExternalSources(out external_source);
                foreach (VaultLib.VaultExternalSource es in external_source)
                {
                    if (es.ExternalID == externalID)
                    {
                        _externalSource = es;
                        break;
                    }
                }
                // The ID goes into PageState from the query string, not from the matched source,
                // so it is stored even when no source matched.
                this.PageState["ExternalID"] = int.Parse(this.Request.QueryString["externalID"]);
                return int.Parse(this.Request.QueryString["externalID"]);
            }
            else
            {
                return this._externalSource.ExternalID;
            }
        }
        
        /// <summary>
        /// GridViewSources_Sorted method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridViewSources_Sorted(object sender, global::System.EventArgs e) {
            // Keeps the grid's sort expression and direction in PageState so a later request can
            // reapply them.
            this.PageState["SortExpression"] = this.GridViewUsers.SortExpression;
            this.PageState["SortDirection"] = this.GridViewUsers.SortDirection;
        }
        
        protected void Button3_Click(object sender, System.EventArgs e)
        {
            // Store all selected user names in a arraylist
            System.Collections.ArrayList selectedUserNames = new System.Collections.ArrayList();
            foreach (GridViewRow row in this.GridViewUsers.Rows)
            {
                CheckBox cb = ((CheckBox)(row.Cells[0].FindControl("CheckBoxSelectItem")));
                if ((cb != null) && cb.Checked)
                {
                    // Cell text is HTML-encoded when bound, so it is decoded here to get the raw
                    // login name. ImportUsersButton_Click keeps the encoded form, but there it
                    // only counts selections.
                    selectedUserNames.Add(HttpUtility.HtmlDecode(row.Cells[1].Text));
                }
            }

            VaultLib.VaultUser user = null;
            int retVal = 0;

            // Connection details are looked up again from the source list rather than from
            // _externalSource. When the source has an impersonated user, the VSS connection runs
            // under that account.
            VaultServiceAPILib.VSSOperations operations = new VaultServiceAPILib.VSSOperations();

            VaultLib.VaultExternalSource[] externalSources = null;
            VaultServiceAPILib.VaultServiceAPI.ListExternalSources(out externalSources);
            String externalPath = null;
            String externalUser = null;
            String externalUserPassword = null;
            foreach (VaultLib.VaultExternalSource externalSource in externalSources)
            {
                if (externalSource.ExternalID == GetExternalID())
                {
                    externalPath = externalSource.Path;
                    externalUser = externalSource.Username;
                    externalUserPassword = externalSource.Password;
                    if ((externalSource.ImpersonatedUser != null) && (externalSource.ImpersonatedUser != string.Empty))
                    {
                        operations.ImpersonationUser = externalSource.ImpersonatedUser;
                        operations.ImpersonatedPassword = externalSource.ImpersonatedPassword;
                        operations.DoImpersonation = true;
                    }
                    break;
                }
            }
            // If no source matched, externalPath, externalUser and the password are all still null
            // here.
            operations.ConnectToVSSDatabase(externalPath, externalUser, externalUserPassword);

            bool success = true;
            bool readOnly = false;
            string errors = "";
            foreach (string userName in selectedUserNames)
            {
                user = new VaultLib.VaultUser();
                user.Name = userName;
                user.Login = userName;
                // The hash takes the user name as well as the password, so two users given the
                // same starting password get different stored values.
                user.Password = VaultLib.VaultUserCrypt.HashPassword(userName, this.TextBoxNewPassword.Text);
                // Read-only VSS users get DefaultRights 1 and all others get 7. readOnly stays
                // true once any read-only user is seen, and that changes which summary message
                // appears.
                if (operations.IsUserReadOnly(userName))
                {
                    readOnly = true;
                    user.DefaultRights = 1;
                }
                else
                {
                    user.DefaultRights = 7;
                }
                user.BelongToGroups = new VaultLib.VaultGroup[0];
                user.isActive = true;
                // Each user is added on its own call; a failure does not stop the loop, so users
                // added earlier stay added.
                retVal = VaultServiceAPILib.VaultAdminServiceAPI.AddUser(user);
                // 2207 means the licence limit was exceeded. It gets its own warning with links
                // instead of joining the general error list.
                if (retVal == 2207)
                {
                    success = false;
                    this.ShowFeedbackMessage(VaultWebLib.FeedbackMessageType.Warning, "Adding the user \"" + HttpUtility.HtmlEncode(userName) + "\" caused the number of active users to exceed the available licenses.  Please go to the <a href=../Users.aspx>Users</a> page to deactivate users, or go to the <a href=../Licenses.aspx>Licenses</a> page to add more licenses.");
                }
                else if (retVal != 0)
                {
                    success = false;
                    errors += "Error adding the user \"" + HttpUtility.HtmlEncode(userName) + "\": " + VaultWebLib.Helpers.ErrorMessage(retVal) + "<br>";
                }
            }

            //display errors
            if (errors != string.Empty)
            {
                this.ShowFeedbackMessage(VaultWebLib.FeedbackMessageType.Error, errors);
            }

            // The plain success message shows only when no user was read-only. Read-only imports
            // go to the repository check below. With no users selected, neither message appears.
            if (!readOnly && success && selectedUserNames.Count > 0)
            {
                this.ShowFeedbackMessage(VaultWebLib.FeedbackMessageType.Information, "Imported " + selectedUserNames.Count + " user" + (selectedUserNames.Count > 1 ? "s" : "") + ".  Folder Security assignments have not been imported.  Visit the <a href=../Users.aspx>Users</a> page to view an Access Rights Overview for each user.");
            }
            //prompt to add security
            else if (readOnly)
            {
                if (success && selectedUserNames.Count > 0)
                {
                    // Display list of repositories with read only users.
                    VaultServiceBase.VaultRepositoryInfoColl repositories = null;
                    // Lists the repositories the logged-in admin can see. If this call fails, the
                    // fallback information message is shown instead of the warning.
                    int iTemp = VaultServiceAPILib.VaultServiceAPI.GetRepositories(VaultWebLib.Helpers.LoggedInUserID(), ref repositories);
                    bool noFolderSecurityReadAccess = false;
                    StringBuilder noFolderSecurityRepositories = new StringBuilder();
                    if ((iTemp == 0) && (repositories != null))
                    {
                        noFolderSecurityRepositories.Append("One or more read-only VSS users were among the imported user names. They will have full access to the following repositories, since Folder Security is not enabled.<ul>");
                        foreach (VaultLib.VaultRepositoryInfo repo in (System.Collections.ArrayList)repositories)
                        {
                            // Only repositories that have folder security off and default
                            // ReadWrite access are listed, because there a read-only VSS user
                            // would still get full access.
                            if ((!repo.FolderSecurityEnabled) && (repo.DefaultRepositoryAccess == VaultLib.VaultRepositoryAccess.ReadWrite))
                            {
                                noFolderSecurityReadAccess = true;
                                noFolderSecurityRepositories.Append("<li><a href=../RepositoryAccess.aspx?repid=" + repo.RepID + " target=\"_blank\">" + HttpUtility.HtmlEncode(repo.RepName) + "</a>");
                            }
                        }
                        noFolderSecurityRepositories.Append("</ul>Please double-check the Repository Access for read only users.");
                    }
                    if (noFolderSecurityReadAccess)
                    {
                        this.ShowFeedbackMessage(VaultWebLib.FeedbackMessageType.Warning, noFolderSecurityRepositories.ToString());
                    }
                    else
                    {                        
                        this.ShowFeedbackMessage(VaultWebLib.FeedbackMessageType.Information, "Imported " + selectedUserNames.Count + " user names.  Folder Security assignments have not been imported.  Visit the <a href=../Users.aspx>Users</a> page to view an Access Rights Overview for each user.");
                    }
                }
            }

            //Refresh data bind.
            this.GridViewUsers.DataBind();
        }
        
        /// <summary>
        /// Checks for at least one selection before the password popup opens. The names collected
        /// here are only used to decide that.
        /// </summary>
        protected void ImportUsersButton_Click(object sender, System.EventArgs e)
        {
            System.Collections.ArrayList selectedUserNames = new System.Collections.ArrayList();
            bool oneUserSelected = false;
            foreach (GridViewRow row in GridViewUsers.Rows)
            {
                CheckBox cb = ((CheckBox)(row.Cells[0].FindControl("CheckBoxSelectItem")));
                if ((cb != null) && cb.Checked)
                {
                    selectedUserNames.Add(row.Cells[1].Text);
                    oneUserSelected = true;
                }
            }
            if (oneUserSelected == false)
            {
                this.ShowErrorMessage("Please select at least one user name to import.");
                // The popup stays hidden so the admin can go back and pick users first.
                this.ModalPopupExtender2.Hide();
            }
            else
            {
                this.ModalPopupExtender2.Show();
            }
        }
        
        /// <summary>
        /// Only data rows hold the checkbox; header and footer rows are skipped, so the cast never
        /// sees a null.
        /// </summary>
        protected void LinkButtonSelectAll_Click(object sender, System.EventArgs e) {
            foreach (GridViewRow row in this.GridViewUsers.Rows) {
                if (row.RowType==DataControlRowType.DataRow)
                    ((CheckBox)row.FindControl("CheckBoxSelectItem")).Checked = true;
            }
        }
        
        protected void LinkButtonSelectNone_Click(object sender, System.EventArgs e) {
                foreach (GridViewRow row in this.GridViewUsers.Rows) {
                    if (row.RowType == DataControlRowType.DataRow)
                        ((CheckBox)row.FindControl("CheckBoxSelectItem")).Checked = false;
                }
        }
    }
}
