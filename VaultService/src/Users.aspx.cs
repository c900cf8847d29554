/*
 * Global-admin page listing users in a sortable grid bound through an ObjectDataSource, with a
 * group filter and license counts. On first load it reapplies the sort saved in PageState, or
 * sorts by login ascending, and fills the group filter in order of display text. On every load it
 * refreshes four counts, and each falls back to '???' on its own when its lookup throws. Web
 * license figures are hidden in standard mode. GridViewUsers_Sorted writes the sort back to
 * PageState so later loads reuse it.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService
{
    /// <summary>
    /// Summary description for Users.
    /// </summary>
    public class Users : VaultPage
    {
        protected Label LabelTotalLicenses;
        protected HtmlGenericControl spanTotalWebLicenses;
        protected Label LabelTotalWebLicenses;
        protected Label LabelNumActiveUsers;
        protected HtmlGenericControl spanNumActiveWebUsers;
        protected Label LabelNumActiveWebUsers;
        protected CustomCaption cc1;
        protected HideInactiveUsersCheckbox HideInactiveUsersCheckbox0;
        protected DropDownList DropDownListGroupFilter;
        protected HyperLink HLCopy;
        protected HyperLink HLAdd;
        protected GridView GridViewUsers;
        protected ObjectDataSource ObjectDataSourceUsers;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // make sure requesting user is a WV global admin
            Helpers.RequireGlobalAdmin();

            // initialize master page
            AdminMaster adminMaster = (AdminMaster)this.Page.Master;
            // The page must run under AdminMaster; the cast throws for any other master page.
            adminMaster.InnerPageTitle = "Users";

            // in standard mode, hide the Web license stuff
            if (Brander.IsVaultStd())
            {
                spanTotalWebLicenses.Visible = false;
                spanNumActiveWebUsers.Visible = false;
            }

            if (!IsPostBack)
            {
                // With no saved sort, Login ascending is used; otherwise the saved expression and
                // direction are applied again.
                if (PageState["SortExpression"] == null)
                {
                    GridViewUsers.Sort("Login", System.Web.UI.WebControls.SortDirection.Ascending);
                }
                else
                {
                    GridViewUsers.Sort(PageState["SortExpression"].ToString(), (System.Web.UI.WebControls.SortDirection)PageState["SortDirection"]);
                }

                // Items are gathered and sorted by text with ListItemTextComparer before being
                // added, so the list is ordered by group full name, with the group ID as each
                // value.
                ArrayList items = new ArrayList();
                foreach (VaultGroupSummary group in Helpers.GroupSummaries())
                {
                    items.Add(new ListItem(group.FullName, group.GroupID.ToString()));
                }
                items.Sort(new Helpers.ListItemTextComparer());
                foreach (ListItem listItem in items)
                {
                    DropDownListGroupFilter.Items.Add(listItem);
                }
            }

            // update view
            try
            {
                // Each count has its own try, so one failing lookup shows '???' only in its own
                // label. The false calls fill the plain labels and the true calls the Web labels.
                LabelTotalLicenses.Text = Helpers.TotalLicenses(false).ToString();
            }
            catch
            {
                LabelTotalLicenses.Text = "???";
            }
            try
            {
                LabelTotalWebLicenses.Text = Helpers.TotalLicenses(true).ToString();
            }
            catch
            {
                LabelTotalWebLicenses.Text = "???";
            }
            try
            {
                LabelNumActiveUsers.Text = Helpers.NumActiveUsers(false).ToString();
            }
            catch
            {
                LabelNumActiveUsers.Text = "???";
            }
            try
            {
                LabelNumActiveWebUsers.Text = Helpers.NumActiveUsers(true).ToString();
            }
            catch
            {
                LabelNumActiveWebUsers.Text = "???";
            }
        }

        /// <summary>
        /// Stores the new sort so Page_Load can reapply it on a later first load.
        /// </summary>
        protected void GridViewUsers_Sorted(object sender, EventArgs e)
        {
            PageState["SortExpression"] = GridViewUsers.SortExpression;
            PageState["SortDirection"] = GridViewUsers.SortDirection;
        }
    }
}
