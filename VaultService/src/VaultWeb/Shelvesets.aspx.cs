/*
 * Shows a user's shelvesets for the current repository in a sortable grid. On the first request it
 * stores a Name/ASC sort in ViewState and fills the user list. It then selects the logged-in user
 * and loads that user's shelvesets. A change of user, a toggle of the inactive-users checkbox, a
 * column sort or a delete all end in ReloadShelvesets. That method fetches the list through
 * VaultServiceAPI, sorts it with ShelvesetSummaryComparer using the ViewState sort keys, and binds
 * the result. ViewState keeps the sort across postbacks.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;
using System.Globalization;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService.VaultWeb
{
    public class Shelvesets : VaultPage
    {
        protected CustomCaption cc1;
        protected Panel paneldropdown;
        protected DropDownList DropDownUserList;
        protected CheckBox CheckBoxHideInactiveUsers;
        protected GridView FoundShelvesets;

        #region Web Form Designer generated code
        /// <summary>
        /// The selection handler is attached on every request, so it fires on any postback where
        /// the chosen user changed.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.DropDownUserList.SelectedIndexChanged += new System.EventHandler(this.DropDownUserList_SelectedIndexChanged);
        }
        #endregion

        #region ShelvesetSummaryComparer
        /// <summary>
        /// Orders ShelvesetSummary objects by one of four keys: Name, Date, Creator or Path. Any
        /// direction other than "ASC" reverses the result.
        /// </summary>
        private class ShelvesetSummaryComparer : IComparer
        {
            private string sortKey = "";
            private string sortDirection = "ASC";

            public ShelvesetSummaryComparer(string SortKey, string SortDirection)
            {
                this.sortKey = SortKey;
                this.sortDirection = SortDirection;
            }
            #region IComparer Members
            public int Compare(object one, object two)
            {
                if ((one is ShelvesetSummary) && (two is ShelvesetSummary))
                {
                    // With "DESC", order is -1, so a negative result (a before b) becomes positive
                    // and b sorts first.
                    int order = 1;
                    if (this.sortDirection != "ASC") order = -1;

                    ShelvesetSummary a = (ShelvesetSummary)one;
                    ShelvesetSummary b = (ShelvesetSummary)two;

                    switch (this.sortKey)
                    {
                        case "Name":
                            // The third argument makes the name comparison case-insensitive; the
                            // Creator comparison works the same way.
                            return order * String.Compare(a.Name, b.Name, true);
                        case "Date":
                            return order * VaultDateTime.Compare(a.ShelveDate, b.ShelveDate);
                        case "Creator":
                            return order * String.Compare(a.CreatorLogin, b.CreatorLogin, true);
                        case "Path":
                            return order * VaultLib.RepositoryPath.Compare(a.CommonAncestorPath, b.CommonAncestorPath);
                    }
                    // An unrecognised sort key treats every pair as equal.
                    return 0;
                }
                return 0;
            }
            #endregion
        }
        #endregion

        private void DropDownUserList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ReloadShelvesets();
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Setup runs only on the first GET; after that, postbacks rely on ViewState and the
            // event handlers.
            if (!IsPostBack)
            {
                // Column index 4, the fifth grid column, is made visible only for repository
                // admins.
                if (Helpers.IsRepositoryAdmin(Page.Session, this.RepID))
                    FoundShelvesets.Columns[4].Visible = true;
                ViewState["SortDirection"] = "ASC";
                ViewState["SortExpression"] = "Name";

                // The user list is filled first so that the logged-in user's ID can match an item
                // when it is selected.
                ReloadUsersList();
                DropDownUserList.SelectedValue = Helpers.LoggedInUserID().ToString();

                cc1.Text = "Shelvesets for " + this.DropDownUserList.SelectedItem.Text;

                ReloadShelvesets();
            }
        }

        /// <summary>
        /// Showing or hiding inactive users rebuilds the user list before the grid, so the grid
        /// follows whichever user stays selected.
        /// </summary>
        protected void CheckChanged(object sender, EventArgs e)
        {
            ReloadUsersList();
            ReloadShelvesets();
        }

        protected void PerformShelvesetDelete(object sender, System.EventArgs e)
        {
            // The hidden fields sit beside the clicked button under the same parent, which carries
            // that row's user, repository and shelveset name.
            HiddenField hiduid = ((HiddenField)(((Control)sender).Parent.FindControl("HiddenUserID")));
            HiddenField hidrepid = ((HiddenField)(((Control)sender).Parent.FindControl("HiddenRepID")));
            HiddenField shelvesetName = ((HiddenField)(((Control)sender).Parent.FindControl("HiddenShelvesetName")));

            // Non-admins return without deleting or reloading.
            if (!Helpers.IsRepositoryAdmin(Page.Session, this.RepID))
                return;

            // The delete uses the user ID from the row's hidden field, not the dropdown selection,
            // but the repository ID from the page.
            VaultServiceAPI.DeleteShelveSet(int.Parse(hiduid.Value), this.RepID, shelvesetName.Value);
            ReloadShelvesets();
        }

        #region Helpers
        private void ReloadUsersList()
        {
            int SelectedUser = 0;
            // On the first load, no value is selected yet, so the parse fails and SelectedUser
            // becomes 0.
            try
            {
                SelectedUser = int.Parse(DropDownUserList.SelectedValue);
            }
            catch
            {
                SelectedUser = 0;
            }

            this.DropDownUserList.Items.Clear();
            // The checkbox state is passed through, so the list contains only the users that
            // Select returns for it.
            ArrayList userlist = (ArrayList)UserData.Select(CheckBoxHideInactiveUsers.Checked, "-1", "Login");

            foreach (UserData ud in userlist)
            {
                DropDownUserList.Items.Add(new ListItem(ud.Login, ud.ID.ToString()));
                if (SelectedUser == ud.ID)
                {
                    // The item just added is at index Count - 1, so the previous user is selected
                    // again by ID if they are still in the new list.
                    DropDownUserList.SelectedIndex = DropDownUserList.Items.Count - 1;
                }
            }
        }

        private void ReloadShelvesets()
        {
            // A ListItem's string form is its Text, so the caption shows the user's login.
            cc1.Text = "Shelvesets for " + this.DropDownUserList.SelectedItem;

            int UserID = 0;
            try
            {
                UserID = int.Parse(DropDownUserList.SelectedValue);
            }
            catch
            {
                UserID = 0;
            }

            ShelvesetSummary[] shelvesetSummaries = null;

            // Only a return of 0 with a non-null array adds rows; any other result binds an empty
            // grid.
            int alRet = VaultServiceAPI.GetShelveSetList(UserID, RepID, ref shelvesetSummaries);

            ArrayList al = new ArrayList();
            if (alRet == 0 && shelvesetSummaries != null)
                al.AddRange(shelvesetSummaries);

            // Missing ViewState keys fall back to the same Name/ASC defaults set on first load.
            string sortExpression = (string)ViewState["SortExpression"];
            if (sortExpression == null)
                sortExpression = "Name";

            string sortDirection = (string)ViewState["SortDirection"];
            if (sortDirection == null)
                sortDirection = "ASC";

            al.Sort(new ShelvesetSummaryComparer(sortExpression, sortDirection));

            FoundShelvesets.DataSource = al;
            FoundShelvesets.DataBind();
        }
        #endregion

        protected void FoundShelvesets_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Clicking the current sort column flips its direction, for example Name ASC to Name
            // DESC. Clicking a different column, such as Date, resets the sort to Date ASC.
            if ((ViewState["SortExpression"] != null) && (((string)ViewState["SortExpression"]) == e.SortExpression))
            {
                ViewState["SortDirection"] = (((string)ViewState["SortDirection"]) == "ASC" ? "DESC" : "ASC");
            }
            else
            {
                ViewState["SortDirection"] = "ASC";
                ViewState["SortExpression"] = e.SortExpression;
            }

            ReloadShelvesets();
        }

        protected string GetShelveSetLink(string name, long shelvesetID, int shelvesetCreator)
        {
            // Only the shelveset name is HTML-encoded; the repository, shelveset and creator IDs
            // are numbers written into the query string directly.
            return "<a href=ShelvesetDetails.aspx?repid=" + RepID + "&ssid=" + shelvesetID + "&uid=" + shelvesetCreator + ">" + Server.HtmlEncode(name) + "</a>";
        }
    }
}
