/*
 * Edits or creates a group that is global, owned by a repository, or owned by a project, depending
 * on which of the repid and pid query values the page sees. Page_Load redirects requests with
 * missing or conflicting ids and demands the matching admin level. On first load it fills the user
 * lists and either sets default owner values for a new group or loads the server's details for an
 * existing one. Ownership, owner type and owner id are kept in view state and hidden fields, and
 * the share grids, permission checks and submit handler read them back. Submitting validates the
 * name, adds or edits the group through the admin service and returns to the groups list.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;


using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService
{
    public partial class Group : VaultPage
    {
        private enum PageTypes { Global, RepositorySpecific, ProjectSpecific };
        /// <summary>
        /// Repository id is tested first, so a request carrying both ids counts as
        /// repository-specific; Page_Load redirects that case away before relying on it.
        /// </summary>
        private PageTypes PageType
        {
            get
            {
                if (this.RepID != -1)
                    return PageTypes.RepositorySpecific;
                else if (this.PID != -1)
                    return PageTypes.ProjectSpecific;
                return PageTypes.Global;
            }
        }

        /// <summary>
        /// A group id of -2 puts the page in add mode, which makes IsOwner true and sends submit to
        /// AddGroup.
        /// </summary>
        private bool IsAdd { get { return (this.GID == -2); } }

        /// <summary>
        /// New groups and the global page always count as owner; otherwise the ownership set during
        /// first load is read back from view state, defaulting to false when absent.
        /// </summary>
        private bool IsOwner
        {
            get
            {
                if (this.IsAdd || this.PageType == PageTypes.Global)
                    return true;
                if (this.ViewState["IsOwner"] == null)
                    return false;
                else
                    return (bool)this.ViewState["IsOwner"];
            }
            set { this.ViewState["IsOwner"] = value; }
        }

        /// <summary>
        /// Reads the first character of the hidden owner type, so it throws when that field is
        /// empty; Page_Load fills it with 'R' or 'P'.
        /// </summary>
        private char OwnerType { get { return this.HiddenFieldOwnerType.Value[0]; } }

        private int OwnerID { get { return int.Parse(this.HiddenFieldOwnerID.Value); } }

        /// <summary>
        /// Global groups are stored with owner id 0, so an owner id of 0 marks a global group
        /// whatever the type character.
        /// </summary>
        private bool IsGlobalGroup { get { return (this.OwnerID == 0); } }

        /// <summary>
        /// Title is kept in view state so Page_Load can restore it on postbacks, which skip the
        /// code that sets it.
        /// </summary>
        private void SetTitle(string s)
        {
            ViewState["Title"] = s;
            Title = s;
            cc1.Text = s;
        }

        

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // When both ids are present, the page reloads with only the group id, which makes it
            // global.
            if( this.RepID != -1 && this.PID != -1 )
            {
                Response.Redirect("Group.aspx?gid=" + Request["gid"], true);
                return;
            }
            

            // With no group id, the page reloads as a new group and keeps the repository or
            // project id, so the scope stays the same; Redirect with true ends the response, so
            // the breaks are not reached.
            if (base.GID == -1)
            {
                switch (this.PageType)
                {
                    case PageTypes.RepositorySpecific:
                        Response.Redirect("Group.aspx?gid=new&repid=" + Request["repid"], true);
                        break;
                    case PageTypes.ProjectSpecific:
                        Response.Redirect("Group.aspx?gid=new&pid=" + Request["pid"], true);
                        break;
                    default:
                        Response.Redirect("Group.aspx?gid=new", true);
                        break;
                }
            }


            // Each scope requires its own admin level; global pages require global admin.
            switch (this.PageType)
            {
                case PageTypes.RepositorySpecific:
                    Helpers.RequireRepositoryAdmin();
                    break;
                case PageTypes.ProjectSpecific:
                    Helpers.RequireProjectAdmin();
                    break;
                default:
                    Helpers.RequireGlobalAdmin();
                    break;
            }

            if (ViewState["Title"] != null)
                this.Title = (string)ViewState["Title"];

            // On first load every user starts in the "not in group" list; for an existing group
            // the UsersInGroup setter later moves the members across.
            if( !this.IsPostBack )
            {
                //Get users first. We need them in any case.
                foreach (VaultLib.VaultUser user in this.GetUsers())
                {
                    this.ListBoxUsersNotInGroup.Items.Add(new ListItem(user.Login, user.UserID.ToString()));
                }


                if (this.IsAdd)
                {
                    switch (this.PageType)
                    {
                        case PageTypes.RepositorySpecific:
                            this.SetTitle("New Group - " + Helpers.RepName(RepID));
                            this.LabelOwner.Text = Helpers.RepName(RepID);
                            this.HiddenFieldOwnerType.Value = 'R'.ToString();
                            this.HiddenFieldOwnerID.Value = this.RepID.ToString();
                            break;
                        case PageTypes.ProjectSpecific:
                            this.SetTitle("New Group - " + Helpers.ProjectName(this.PID));
                            this.LabelOwner.Text = Helpers.ProjectName(this.PID);
                            this.HiddenFieldOwnerType.Value = 'P'.ToString();
                            this.HiddenFieldOwnerID.Value = this.PID.ToString();
                            break;
                        default:
                            this.SetTitle("New Group");
                            this.LabelOwner.Text = "Global";
                            // New global groups use owner type 'R' with owner id 0, which is the
                            // pairing that IsGlobalGroup and AddGroup expect.
                            this.HiddenFieldOwnerType.Value = 'R'.ToString();
                            this.HiddenFieldOwnerID.Value = "0";
                            break;
                    }
                }
                else
                {
                    VaultGroupDetails g = null;
                    // A load error returns from Page_Load entirely, so the share-row visibility at
                    // its end is skipped as well.
                    int status = VaultAdminServiceAPI.GetGroupDetails(this.GID, out g);
                    if (status != 0)
                    {
                        this.ShowErrorMessage("An error occurred loading the group details: " + Helpers.ErrorMessage(status));
                        return;
                    }

                    // Ownership means the group's owner is exactly the repository or project this
                    // page is scoped to; on the global page this stores false, but the IsOwner
                    // getter still returns true there.
                    this.IsOwner = ((this.PageType == PageTypes.RepositorySpecific && g.OwnerType == 'R' && g.OwnerID == this.RepID) ||
                        (this.PageType == PageTypes.ProjectSpecific && g.OwnerType == 'P' && g.OwnerID == this.PID));
                    
                    if (!this.IsOwner)
                    {
                        //If we are not the owner, then we cannot see this unless we are an admin somewhere.
                        //Find what our min permissions are, set the title appropriately, and disable
                        //editing.
                        VaultGroupSharePermission min;
                        // No share shows the inaccessible view and stops, a read share makes the
                        // form read-only, and any higher level leaves it editable.
                        switch (this.PageType)
                        {
                            case PageTypes.RepositorySpecific:
                                min = g.Permission('R', this.RepID);
                                if (min == VaultGroupSharePermission.SP_NONE)
                                {
                                    this.LabelType.Text = "repository";
                                    // Returning here skips loading the name, members and shares,
                                    // so the second view only names the scope through LabelType.
                                    this.MultiViewGroup.ActiveViewIndex = 1;
                                    return;
                                }
                                else if (min == VaultGroupSharePermission.SP_READ)
                                {
                                    this.DisableEditing();
                                }
                                break;
                            case PageTypes.ProjectSpecific:
                                min = g.Permission('P', this.PID);
                                if (min == VaultGroupSharePermission.SP_NONE)
                                {
                                    this.LabelType.Text = "project";
                                    this.MultiViewGroup.ActiveViewIndex = 1;
                                    return;
                                }
                                else if (min == VaultGroupSharePermission.SP_READ)
                                {
                                    this.DisableEditing();
                                }

                                break;
                        }
                    }

                    switch (this.PageType)
                    {
                        default:
                            SetTitle(g.Name);
                            break;

                        case PageTypes.RepositorySpecific:
                            SetTitle(g.Name + " - " + Helpers.RepName(RepID));
                            break;

                        case PageTypes.ProjectSpecific:
                            SetTitle(g.Name + " - " + Helpers.ProjectName(PID));
                            break;
                    }

                    TextBoxName.Text = g.Name;
                    TextBoxDescription.Text = g.Description;
                    LabelOwner.Text = g.OwnerName;
                    // Owner type and id are copied from the group itself, so the share grids and
                    // submit use the group's real owner rather than the page scope.
                    HiddenFieldOwnerType.Value = new string(g.OwnerType, 1);
                    HiddenFieldOwnerID.Value = g.OwnerID.ToString();
                    this.UsersInGroup = g.GroupMembers;


                    // Group id 1 keeps its name and description read-only even for owners.
                    if (this.GID == 1)
                    {
                        TextBoxName.Enabled = false;
                        TextBoxDescription.Enabled = false;
                    }
                }
            }

            // Share grids appear only for owners of non-global groups; the projects span also
            // depends on the product edition check.
            trGroupShares.Visible = (IsOwner && !this.IsGlobalGroup);
            spanProjects.Visible = Brander.IsVaultPro();
        }

        /// <summary>
        /// Read-only mode disables all inputs, hides submit and relabels cancel as OK, which still
        /// only redirects.
        /// </summary>
        private void DisableEditing()
        {
            TextBoxName.Enabled = false;
            TextBoxDescription.Enabled = false;
            ListBoxUsersNotInGroup.Enabled = false;
            ButtonArrowRight.Enabled = false;
            ButtonArrowLeft.Enabled = false;
            ListBoxUsersInGroup.Enabled = false;
            ButtonSubmit.Visible = false;
            ButtonCancel.Text = "OK";
        }


        /// <summary>
        /// Sets each repository row's access dropdown; the dropdown index is used as the permission
        /// value, so its items must follow the enum order. Global groups are fixed at read, the
        /// owning repository is fixed at admin, and other rows show the stored level, locked for
        /// non-owners.
        /// </summary>
        protected void GridViewRepositories_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DropDownList ddlAccessLevel = (DropDownList)e.Row.FindControl("DropDownListAccessLevel");

                if (this.IsGlobalGroup)
                {
                    ddlAccessLevel.SelectedIndex = (int)VaultGroupSharePermission.SP_READ;
                    ddlAccessLevel.Enabled = false;
                }
                else
                {
                    GroupShareData d = (GroupShareData)e.Row.DataItem;
                    if (d.ID == this.OwnerID && this.OwnerType == 'R')
                    {
                        ddlAccessLevel.SelectedIndex = (int)VaultGroupSharePermission.SP_ADMIN;
                        ddlAccessLevel.Enabled = false;
                    }
                    else
                    {
                        ddlAccessLevel.SelectedIndex = d.AccessLevel;
                        if (!this.IsOwner)
                            ddlAccessLevel.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as the repository grid, with the owner row matched on owner type 'P'.
        /// </summary>
        protected void GridViewProjects_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DropDownList ddlAccessLevel = (DropDownList)e.Row.FindControl("DropDownListAccessLevel");

                if (this.IsGlobalGroup)
                {
                    ddlAccessLevel.SelectedIndex = (int)VaultGroupSharePermission.SP_READ;
                    ddlAccessLevel.Enabled = false;
                }
                else
                {
                    GroupShareData d = (GroupShareData)e.Row.DataItem;
                    if (d.ID == this.OwnerID && this.OwnerType == 'P')
                    {
                        ddlAccessLevel.SelectedIndex = (int)VaultGroupSharePermission.SP_ADMIN;
                        ddlAccessLevel.Enabled = false;
                    }
                    else
                    {
                        ddlAccessLevel.SelectedIndex = d.AccessLevel;
                        if (!this.IsOwner)
                            ddlAccessLevel.Enabled = false;
                    }

                }
            }
        }


        protected void ButtonCancel_OnClick(object sender, System.EventArgs e)
        {
            this.RedirectToGroupsPage();
        }

        protected void ButtonSubmit_Click(object sender, System.EventArgs e)
        {
            // The name is trimmed for these checks, but the untrimmed text box value is what gets
            // saved.
            string groupName = TextBoxName.Text.Trim();
            if (groupName == string.Empty)
            {
                this.ShowErrorMessage("You must enter a group name.");
                return;
            }

            // Allowed characters are letters, digits, space, dash and underscore;
            // char.IsLetterOrDigit also accepts non-ASCII letters. "Build-Team_1" passes, and
            // "Team.A" stops at the '.'.
            foreach (char c in groupName)
            {
                if (!char.IsLetterOrDigit(c) && !(c == ' ') && !(c == '-') && !(c == '_'))
                {
                    this.ShowErrorMessage("Group names can only consist of alphanumeric characters, spaces, dashes, and underscores.");
                    return;
                }

            }


            // For a new group the owner fields are rebuilt from the page scope before the call,
            // because GroupShares and OwnerType read them: a repository page gives 'R' and the
            // repid, a project page gives 'P' and the pid, and the global page gives 'R' and 0.
            if (this.IsAdd)
            {
                
                //New group
                //Need gid, repid, name, desc, users, shares
                this.HiddenFieldOwnerType.Value = (this.PageType == PageTypes.ProjectSpecific) ? 'P'.ToString() : 'R'.ToString();
                this.HiddenFieldOwnerID.Value = (this.PageType == PageTypes.RepositorySpecific) ? this.RepID.ToString() : (this.PageType == PageTypes.ProjectSpecific) ? this.PID.ToString() : "0";
                // The bool argument is true for repository and global owners and false for
                // projects.
                int status = VaultAdminServiceAPI.AddGroup(int.Parse(this.HiddenFieldOwnerID.Value),
                    this.OwnerType == 'R', this.TextBoxName.Text, this.TextBoxDescription.Text,
                    UsersInGroup, this.GroupShares);
                
                if (status != 0)
                {
                    this.ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(status));
                    return;
                }

            }
            else
            {
                //Edit group
                VaultGroupDetails g = null;
                // Editing reloads the group from the server and overwrites only name, description
                // and members, so every other field keeps its server value.
                int status = VaultAdminServiceAPI.GetGroupDetails(this.GID, out g);
                if (status != 0)
                {
                    this.ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(status));
                    return;
                }
                g.Name = this.TextBoxName.Text;
                g.Description = this.TextBoxDescription.Text;
                g.GroupMembers = this.UsersInGroup;

                // Only owners replace the shares; for non-owners the group's shares stay as
                // stored.
                if (IsOwner) g.Shares = this.GroupShares;
                                                  
                status = VaultAdminServiceAPI.EditGroup(g);
                if (status != 0)
                {
                    this.ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(status));
                    return;
                }
            }

            this.RedirectToGroupsPage();
        }


        /// <summary>
        /// Moves the selected users into the group. Destination selections are cleared first, so
        /// after the still-selected moved items are added, the last loop removes exactly those
        /// items from the source. Each loop changes only the list it is not enumerating.
        /// </summary>
        protected void ButtonArrowRight_Click(object sender, EventArgs e)
        {
            foreach (ListItem i in this.ListBoxUsersInGroup.Items)
                i.Selected = false;

            foreach (ListItem i in this.ListBoxUsersNotInGroup.Items)
            {
                if (i.Selected)
                    this.ListBoxUsersInGroup.Items.Add(i);
            }

            foreach (ListItem i in this.ListBoxUsersInGroup.Items)
            {
                if (i.Selected)
                    this.ListBoxUsersNotInGroup.Items.Remove(i);
            }

        }

        /// <summary>
        /// Mirror of ButtonArrowRight, moving the selected members out of the group.
        /// </summary>
        protected void ButtonArrowLeft_Click(object sender, EventArgs e)
        {
            foreach (ListItem i in this.ListBoxUsersNotInGroup.Items)
                i.Selected = false;

            foreach (ListItem i in this.ListBoxUsersInGroup.Items)
            {
                if (i.Selected)
                    this.ListBoxUsersNotInGroup.Items.Add(i);
            }

            foreach (ListItem i in this.ListBoxUsersNotInGroup.Items)
            {
                if (i.Selected)
                    this.ListBoxUsersInGroup.Items.Remove(i);
            }
        }

        #region Service calls and everything else

        #region Returning Information

        /// <summary>
        /// Fetches every user from the admin service and throws with the mapped error text on a
        /// non-zero status.
        /// </summary>
        private VaultServiceBase.VaultUserColl GetUsers()
        {
            VaultServiceBase.VaultUserColl users = new VaultServiceBase.VaultUserColl();
            int status = VaultAdminServiceAPI.GetUserList(ref users);

            if (status != 0)
                throw new Exception(Helpers.ErrorMessage(status));

            return users;
        }

        /// <summary>
        /// The getter rebuilds the member array by matching each list value against a freshly
        /// fetched user list, so every read costs one service call, and FindUser throws when a
        /// listed id no longer exists. The setter moves each given user from the non-member list to
        /// the member list, which relies on that list holding every user.
        /// </summary>
        private VaultLib.VaultUser[] UsersInGroup
        {
            get
            {
                int ind = 0;
                int count = this.ListBoxUsersInGroup.Items.Count;
                VaultLib.VaultUser[] users = new VaultUser[count];
                VaultServiceBase.VaultUserColl userC = this.GetUsers();

                while (ind < count)
                {
                    users[ind] = FindUser(userC, (string)this.ListBoxUsersInGroup.Items[ind].Value);
                    ++ind;
                }
                
                return users;
            }
            set
            {
                foreach (VaultLib.VaultUser u in value)
                {
                    ListItem i = this.ListBoxUsersNotInGroup.Items.FindByValue(u.UserID.ToString());
                    this.ListBoxUsersNotInGroup.Items.Remove(i);
                    this.ListBoxUsersInGroup.Items.Add(i);
                }
            }
        }

        /// <summary>
        /// Linear search by numeric user id; the string id must parse as an int.
        /// </summary>
        private VaultLib.VaultUser FindUser(VaultServiceBase.VaultUserColl users, string id)
        {
            int i = int.Parse(id);

            foreach (VaultLib.VaultUser u in users)
            {
                if (u.UserID == i)
                    return u;
            }
            throw new Exception("Unable to find user " + id);
        }

        /// <summary>
        /// Global groups send no shares. Rows for the page's own repository or project, and for the
        /// owning repository, are left out of the array. Every other row becomes a share with its
        /// dropdown index as the permission.
        /// </summary>
        private VaultLib.VaultGroupShare[] GroupShares
        {
            get
            {
                if (this.IsGlobalGroup) return new VaultGroupShare[0];
                
                ArrayList al = new ArrayList();

                foreach (GridViewRow r in this.GridViewRepositories.Rows)
                {
                    if (r.RowType != DataControlRowType.DataRow)
                        continue;
                    
                    int repID = int.Parse(((HiddenField)r.FindControl("HiddenFieldRepID")).Value);
                    if( this.PageType == PageTypes.RepositorySpecific && repID == this.RepID)
                        continue;
                    if (this.OwnerType == 'R' && repID == this.OwnerID)
                        continue;
                    
                    VaultGroupShare s = new VaultGroupShare();
                    s.ShareType = 'R';
                    s.ShareID = repID;
                    s.SharePermission = (VaultGroupSharePermission)((DropDownList)r.FindControl("DropDownListAccessLevel")).SelectedIndex;
                    al.Add(s);
                }

                foreach (GridViewRow r in this.GridViewProjects.Rows)
                {
                    if (r.RowType != DataControlRowType.DataRow)
                        continue;

                    int projID = int.Parse(((HiddenField)r.FindControl("HiddenFieldPID")).Value);
                    if (this.PageType == PageTypes.ProjectSpecific && projID == this.PID)
                        continue;
                    
                    VaultGroupShare s = new VaultGroupShare();
                    s.ShareType = 'P';
                    s.ShareID = projID;
                    s.SharePermission = (VaultGroupSharePermission)((DropDownList)r.FindControl("DropDownListAccessLevel")).SelectedIndex;
                    al.Add(s);
                }


                return (VaultGroupShare[])al.ToArray(typeof(VaultGroupShare));
            }
        }

        /// <summary>
        /// This method should be called whenever we are done with the server work. It will redirect the page to
        /// the groups page correctly based on whether we are in the repository or project specific page.
        /// </summary>
        private void RedirectToGroupsPage()
        {
            switch (this.PageType)
            {
                case PageTypes.RepositorySpecific:
                    Response.Redirect("Groups.aspx?repid=" + this.RepID.ToString(), true);
                    break;
                case PageTypes.ProjectSpecific:
                    Response.Redirect("Groups.aspx?pid=" + this.PID.ToString(), true);
                    break;
                default:
                    Response.Redirect("Groups.aspx?", true);
                    break;
            }
        }

        #endregion

        #endregion
    }
}
