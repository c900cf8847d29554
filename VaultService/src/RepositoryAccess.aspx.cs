/*
 * Edits who can reach one repository: its default access level, its per-group assignments and a
 * grid of users, where id 0 stands for the defaults given to new repositories. The default level
 * travels as display text. Page_Load fills a label from the stored options, the edit and save
 * handlers swap two table rows and write the dropdown choice back, and the apply handler passes
 * the label's level to a batch control shown in the second view. The groups grid's DataBound
 * handler rebinds the users grid and fills the footer dropdown with groups not yet assigned. The
 * insert handler adds from that footer, and a delete reloads the page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;
using System.Collections;
namespace VaultService
{
    /// <summary>
    /// Repository access settings page. Repository id 0 stands for the default settings applied to
    /// new repositories, and for id 0 the group and user grids are hidden.
    /// </summary>
    public class RepositoryAccess : VaultWebLib.VaultPage
    {
        /// <summary>
        /// The apply flow sets index 1 while the batch apply runs and index 0 when it finishes.
        /// </summary>
        protected MultiView MultiViewRepositoryAccess;
        protected View ViewRepositoryAcess;
        protected CustomCaption cc1;
        protected HtmlTableRow trDefaultAccess;
        protected Label LabelDefaultAccess;
        protected LinkButton ButtonEditDefaultAccess;
        protected HtmlTableCell tdApplyDefaultAccessSetting;
        protected Button ButtonApplyDefaultAccessSetting;
        protected HtmlTableRow trEditDefaultAccess;
        protected DropDownList DropDownListDefaultAccess;
        protected LinkButton ButtonSaveDefaultAccess;
        protected LinkButton ButtonCancelEditDefaultAccess;
        protected HtmlGenericControl divGroupsAndUsers;
        protected CustomCaption cc2;
        protected GridViewToujours GridViewGroups;
        protected CustomCaption cc3;
        protected HideInactiveUsersCheckbox HideInactiveUsersCheckbox0;
        protected GridView GridViewUsers;
        protected View ViewBatchApplySetting;
        protected BatchApplyRepositorySetting BatchApplyRepositorySetting0;
        protected ObjectDataSource ObjectDataSourceGroups;
        protected ObjectDataSource ObjectDataSourceUsers;

        /// <summary>
        /// Stores the title in ViewState so that Page_Load can restore it on postbacks, where the
        /// title-setting branch does not run. The master page must be an AdminMaster, or am is null
        /// and the next line throws.
        /// </summary>
        private void SetTitle(string s)
        {
            ViewState["Title"] = s;
            Title = s;

            AdminMaster am = this.Page.Master as AdminMaster;
            am.InnerPageTitle = Title;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or unparsable repository id is redirected to the default settings
            // ("RepID=default").
            if (Helpers.RequestedRepID(Request) == -1)
            {
                // Passing true ends this request, so the admin check and the rest of Page_Load run
                // only on the follow-up request for the defaults.
                Response.Redirect("RepositoryAccess.aspx?RepID=default", true);
            }

            Helpers.RequireRepositoryAdmin();

            // restore title from viewstate
            if (ViewState["Title"] != null)
            {
                Title = (string)ViewState["Title"];
            }

            // This runs on every request, postbacks included, so id 0 keeps the group and user
            // grids hidden on each request.
            if (base.RepID == 0)
            {
                this.divGroupsAndUsers.Visible = false;
                this.tdApplyDefaultAccessSetting.Visible = true;
            }

            if (!IsPostBack)
            {
                if (base.RepID == 0)
                {
                    SetTitle("Repository Access - Default Repository Settings");
                }
                else
                {
                    SetTitle("Repository Access - " + Helpers.RepName(base.RepID));
                }
                VaultRepositoryOptions options = new VaultRepositoryOptions();
                options.RepID = base.RepID;
                // The call fills the passed object in place, so RepID must be set first to choose
                // the repository, or the defaults for id 0. On failure the return skips the label
                // and the initial sort.
                int result = VaultAdminServiceAPI.ListRepositoryOptions(options);
                if (result != 0)
                {
                    this.ShowErrorMessage("An error occurred loading Repository Options: " + Helpers.ErrorMessage(result));
                    return;
                }
                // The apply handler also uses this label text as a key, searching for it among
                // three fixed names.
                LabelDefaultAccess.Text = Helpers.ToString(options.DefaultAccess);

                // initially sort users ascending by name
                GridViewUsers.Sort("Name", SortDirection.Ascending);
            }
        }

        private bool IsDefaultRepository
        {
            get
            {
                return (base.RepID == 0);
            }
        }

        protected void ButtonEditDefaultAccess_Click(object sender, EventArgs e)
        {
            trDefaultAccess.Visible = false;
            // Requires the dropdown item values to equal the label strings produced by
            // Helpers.ToString for each access value; otherwise setting SelectedValue throws.
            this.DropDownListDefaultAccess.SelectedValue = this.LabelDefaultAccess.Text;
            trEditDefaultAccess.Visible = true;
            // The apply cell stays hidden while the edit row is open. Save and cancel show it
            // again only for id 0.
            this.tdApplyDefaultAccessSetting.Visible = false;
        }

        protected void ButtonSaveDefaultAccess_Click(object sender, EventArgs e)
        {
            // The rows switch back to read-only before the service calls, so a failed read or
            // write leaves the old label text in view, next to the error.
            trEditDefaultAccess.Visible = false;
            trDefaultAccess.Visible = true;
            tdApplyDefaultAccessSetting.Visible = (base.RepID == 0);

            int result;
            VaultRepositoryOptions options = new VaultRepositoryOptions();
            options.RepID = base.RepID;
            // The current options are read first so that only DefaultAccess changes when they are
            // written back.
            result = VaultAdminServiceAPI.ListRepositoryOptions(options);
            if (result != 0)
            {
                this.ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(result));
                return;
            }
            // The stored level comes from the selected index, while the label takes the selected
            // value, so each item's position and value must describe the same level. For example,
            // index 1 saves rvREPOSITORY_ACCESS.
            options.DefaultAccess = ToVaultRepositoryAccess(this.DropDownListDefaultAccess.SelectedIndex);
            result = VaultAdminServiceAPI.SetRepositoryOptions(options);
            if (result != 0)
            {
                this.ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(result));
                return;
            }
            this.LabelDefaultAccess.Text = this.DropDownListDefaultAccess.SelectedValue;
            GridViewUsers.DataBind();
        }

        protected void ButtonCancelEditDefaultAccess_Click(object sender, EventArgs e)
        {
            trEditDefaultAccess.Visible = false;
            trDefaultAccess.Visible = true;
            tdApplyDefaultAccessSetting.Visible = (base.RepID == 0);
        }

        protected void ButtonApplyDefaultAccessSetting_Click(object sender, EventArgs e)
        {
            // The last argument turns the label into a level by its position among the three
            // names. "Access" is position 1 and gives rvREPOSITORY_ACCESS. Text not in the list
            // gives -1, which ToVaultRepositoryAccess turns into rvNO_ACCESS.
            BatchApplyRepositorySetting0.Present("Default Rights for All Users",
                                                 this.LabelDefaultAccess.Text,
                                                 new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetDefaultRepositoryAccess),
                                                 new BatchApplyRepositorySetting.SetNewValueDelegate(SetDefaultRepositoryAccess),
                                                 ToVaultRepositoryAccess(Array.IndexOf(new string[] { "No Access", "Access", "Full Admin" }, this.LabelDefaultAccess.Text)));
            MultiViewRepositoryAccess.ActiveViewIndex = 1;
            SetTitle("Default Repository Access - Apply Setting");
        }

        /// <summary>
        /// This is the read delegate for the batch control: it returns a repository's current
        /// default as display text. The next method writes the new value.
        /// </summary>
        private static string GetDefaultRepositoryAccess(VaultRepositoryOptions vro)
        {
            return Helpers.ToString(vro.DefaultAccess);
        }

        private static void SetDefaultRepositoryAccess(VaultRepositoryOptions vro, object value)
        {
            // The cast throws InvalidCastException unless value is a boxed VaultRepositoryAccess.
            vro.DefaultAccess = (VaultRepositoryAccess)value;
        }

        protected void BatchApplyRepositorySetting0_Finished(BatchApplyRepositorySetting.ResultType resultType, string errorMessage)
        {
            // The main view and the defaults title come back whatever the result. A result type
            // other than Success or Error shows no message.
            MultiViewRepositoryAccess.ActiveViewIndex = 0;
            SetTitle("Repository Access - Default Repository Settings");
            if (resultType == BatchApplyRepositorySetting.ResultType.Success)
            {
                ShowFeedbackMessage(FeedbackMessageType.SuccessfulOperationMessage, "The setting was saved in the selected repositories.");
                return;
            }
            if (resultType == BatchApplyRepositorySetting.ResultType.Error)
            {
                ShowErrorMessage("An error occurred while saving the setting in the selected repositories: " + errorMessage);
            }
        }

        protected void GridViewGroups_DataBound(object sender, EventArgs e)
        {
            // the users' rights inherited from a group change with the groups' rows
            GridViewUsers.DataBind();
            // The footer dropdown is looked up by id after every bind. With no footer row, or no
            // such control, only the users grid has been rebound.
            DropDownList DropDownListGroups = null;
            if (GridViewGroups.FooterRow != null)
            {
                DropDownListGroups = (DropDownList)GridViewGroups.FooterRow.FindControl("DropDownListGroups");
            }
            if (DropDownListGroups == null)
            {
                return;
            }

            // The dropdown lists groups that have no assignment in this repository. Group 1 is
            // always left out.
            VaultGroupSummary[] allGroups = null, assignedGroups = null;
            // Both lists are requested before either result is checked, and if both fail only the
            // first error is shown. On any failure the dropdown stays empty, so the footer ends up
            // hidden.
            int allResult = VaultAdminServiceAPI.GetGroupsForRep(base.RepID, out allGroups);
            int assignedResult = VaultAdminServiceAPI.GetGroupsWithAssignmentsForRep(base.RepID, out assignedGroups);
            if (allResult != 0 || assignedResult != 0)
            {
                if (allResult != 0)
                {
                    ShowErrorMessage("An error occurred getting Groups for this Repository: " + Helpers.ErrorMessage(allResult));
                }
                else
                {
                    ShowErrorMessage("An erro occurred getting Groups' Assignments: " + Helpers.ErrorMessage(assignedResult));
                }
            }
            else
            {
                // Unassigned = all - Administrators - assigned

                ArrayList listItems = new ArrayList();
                foreach (VaultGroupSummary g in allGroups)
                {
                    if (g.GroupID != 1)
                    {
                        // See if it's in the assigned list
                        bool isAssigned = false;
                        // This is a linear search of the assigned list for each group. For
                        // example, groups {1, 2, 3, 4} with group 3 assigned give items for 2 and
                        // 4, because group 1 is skipped.
                        foreach (VaultGroupSummary assgn in assignedGroups)
                        {
                            if (assgn.GroupID == g.GroupID)
                            {
                                isAssigned = true;
                                break;
                            }
                        }
                        if (isAssigned == false)
                        {
                            listItems.Add(new ListItem(g.FullName, g.GroupID.ToString()));
                        }
                    }
                }
                // Sorting with Helpers.ListItemTextComparer means the dropdown follows that
                // comparer, not the order the server returned.
                listItems.Sort(new Helpers.ListItemTextComparer());
                foreach (ListItem li in listItems)
                {
                    DropDownListGroups.Items.Add(li);
                }
            }
            // The footer used for adding groups is hidden when no group remains to add.
            GridViewGroups.ShowFooter = (DropDownListGroups.Items != null && DropDownListGroups.Items.Count > 0);
        }

        protected void GridViewGroups_RowDeleted(object sender, EventArgs e)
        {
            // The page reloads after a delete so that the footer dropdown is rebuilt with the
            // freed group.
            Response.Redirect("RepositoryAccess.aspx?repid="
                              + Request.Params["repid"], true);
        }

        protected void ButtonInsert_Click(object sender, EventArgs e)
        {
            // This assumes the footer row and both dropdowns exist. That holds whenever this
            // footer button is clickable, because the footer is shown only when the group list has
            // items. The parsed values are the GroupID strings added in GridViewGroups_DataBound.
            DropDownList DropDownListGroups = (DropDownList)GridViewGroups.FooterRow.FindControl("DropDownListGroups");
            int gid = int.Parse(DropDownListGroups.SelectedValue);
            DropDownList DropDownListNewGroupAssignmentRights = (DropDownList)GridViewGroups.FooterRow.FindControl("DropDownListNewGroupAssignmentRights");
            // The rights come from the selected index, not the item value.
            VaultRepositoryAccess rights = ToVaultRepositoryAccess(DropDownListNewGroupAssignmentRights.SelectedIndex);
            RepositoryAccessForGroupData.Insert(gid, rights);
            // Rebinding refreshes the group rows. If DataBound is wired to
            // GridViewGroups_DataBound, the footer list is also rebuilt without the group just
            // added.
            this.GridViewGroups.DataBind();
        }

        /// <summary>
        /// The index order of the rights dropdowns is 0 = no access, 1 = repository access, 2 = no
        /// project access. Any other index falls back to no access.
        /// </summary>
        private static VaultRepositoryAccess ToVaultRepositoryAccess(int index)
        {
            switch (index)
            {
                case 2:
                    return VaultRepositoryAccess.rvNO_PROJECT_ACCESS;
                case 1:
                    return VaultRepositoryAccess.rvREPOSITORY_ACCESS;
                default:
                    return VaultRepositoryAccess.rvNO_ACCESS;
            }
        }
    }
}
