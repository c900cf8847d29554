/*
 * Renders and processes an administrator form that either creates a new user or edits an existing
 * one. Page_Load fills the domain and group lists on the first request, then copies the stored
 * user into the controls through the DefaultRights, AuthType, AuthDomain and AssignedGroups
 * properties. Those properties translate between server values and control selections in both
 * directions. ButtonSubmit_Click reads the same properties back to build or update a VaultUser,
 * sends it to the admin service API, and turns the result code into a message or a redirect. The
 * domain and group lists must be filled before those properties are set, because the setters only
 * select or move items that already exist.
 */
namespace VaultService
{
    using System;
    using System.Collections;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using VaultLib;
    using VaultServiceAPILib;
    using VaultWebLib;

    /// <summary>
    /// Between postbacks all state lives in the controls and view state; the private properties
    /// below are the only bridge between control selections and VaultUser fields.
    /// </summary>
    public class User : VaultWebLib.VaultPage
    {
        /// <summary>
        /// Appended to the success text whenever AddUser or EditUser returns 2207; it contains
        /// markup, so it relies on the feedback area rendering HTML, as the break tags beside it
        /// do.
        /// </summary>
        private const string _MoreActiveUsersThanLicensesWarningMessage = "The number of active users exceeds the number of currently available licenses. Logins will be disabled until you deactivate some users or acquire more license seats. See the <a href=\"Licenses.aspx\">Licenses</a> page for more information about your license.";

        protected CustomCaption cc1;
        protected TextBox TextBoxFullName;
        protected TextBox TextBoxEmail;
        protected TextBox TextBoxLogin;
        protected DropDownList DropDownListStatus;
        /// <summary>
        /// The auth properties depend on this list's layout: index 0 selects Vault authentication,
        /// index 1 selects Windows authentication with no domain, and index 2 onward holds the
        /// named domains added in Page_Load.
        /// </summary>
        protected DropDownList DropDownListADDomain;
        protected HtmlGenericControl UserTypeDiv;
        protected DropDownList DropDownListUserType;
        protected HtmlGenericControl divPasswordFields;
        protected TextBox TextBoxPassword1;
        protected TextBox TextBoxPassword2;
        protected Button ButtonTogglePasswordVisibility;
        protected CustomCaption cc2;
        protected DropDownList DropDownListDefaultSCCRights;
        protected ListBox ListBoxUnassigned;
        protected Button ButtonArrowRight;
        protected Button ButtonArrowLeft;
        protected ListBox ListBoxAssigned;
        protected CustomCaption cc3;
        protected Label LabelFullLicenses;
        /// <summary>
        /// Hidden unless Brander.IsVaultPro() is true, together with the user type controls.
        /// </summary>
        protected HtmlTableCell trWebOnly;
        protected Label LabelWebLicenses;
        protected Button ButtonSubmit;
        protected Button ButtonCancel;

        // PasswordFieldsVisible indicates whether the Password and Confirm
        // Password text fields are visible in this Web Form.
        private bool PasswordFieldsVisible
        {
            // The setter also relabels the toggle button, so its caption always names the opposite
            // action; the getter reads the div's Visible flag, which ButtonSubmit_Click uses to
            // decide whether a new password is being set.
            set
            {
                this.divPasswordFields.Visible = value;
                if (value)
                {
                    ButtonTogglePasswordVisibility.Text = "Cancel Change Password";
                }
                else
                {
                    ButtonTogglePasswordVisibility.Text = "Change Password";
                }
            }
            get { return this.divPasswordFields.Visible; }
        }

        private bool IsAdd
        {
            // Add mode depends only on the base class reporting -2 for RequestedUID; every other
            // value is treated as an existing user's ID.
            get { return base.RequestedUID == -2; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs first on every request, postbacks included, before any user or group data is
            // read.
            Helpers.RequireGlobalAdmin();

            if (VaultLib.Brander.IsVaultPro())
            {
                this.UserTypeDiv.Visible = true;
                this.DropDownListUserType.Visible = true;
                this.trWebOnly.Visible = true;
            }


            // The redirect ends the response, so nothing below runs for such a request.
            if (base.RequestedUID == -1)
            {
                Response.Redirect("User.aspx?uid=new", true);
            }

            if (this.IsAdd)
            {
                ButtonCancel.Text = "Cancel";
            }

            // Free seats are total minus active, computed for web-only (true) and full (false)
            // licenses; with 25 total and 22 active the label shows 3. Page_Load runs before click
            // handlers, so a change made by this postback's submit only shows on the next request.
            LabelWebLicenses.Text = (Helpers.TotalLicenses(true) -
                                      Helpers.NumActiveUsers(true)).ToString();
            LabelFullLicenses.Text = (Helpers.TotalLicenses(false) -
                                      Helpers.NumActiveUsers(false)).ToString();

            if (!IsPostBack)
            {
                string domains = null;
                // Domains arrive as one semicolon-separated string; entries that are empty after
                // trimming are skipped, so "a; ;b;" adds just a and b.
                int result = VaultAdminServiceAPI.GetActiveDirectoryDomains(out domains);
                if (result != 0)
                {
                    // A failed lookup aborts the page with an exception rather than showing an
                    // incomplete list.
                    throw new Exception("An error occurred loading the Active Directory domains list: " + Helpers.ErrorMessage(result));
                }
                string[] str = domains.Split(';');
                foreach (string entry in str)
                {
                    string s = entry.Trim();
                    if (s != string.Empty)
                    {
                        DropDownListADDomain.Items.Add(new ListItem(s));
                    }
                }
                // perhaps should disable if there are no domains, but the Windows SSPI package appears to be intermittently available
                if (DropDownListADDomain.Items.Count <= 2)
                {
                    // Two or fewer items means no named domain was added beyond the two fixed
                    // entries; an existing Windows user re-enables the list further down.
                    DropDownListADDomain.Enabled = false;
                }

                // Groups are collected, sorted by display text with Helpers.ListItemTextComparer,
                // then added; each item's value is the group ID that the AssignedGroups setter and
                // FindGroup match on.
                ArrayList listItems = new ArrayList();
                foreach (VaultGroupSummary gd in Helpers.GroupSummaries())
                {
                    listItems.Add(new ListItem(gd.FullName, gd.GroupID.ToString()));
                }
                listItems.Sort(new Helpers.ListItemTextComparer());
                foreach (ListItem li in listItems)
                {
                    ListBoxUnassigned.Items.Add(li);
                }

                // Every group starts out unassigned; for an existing user the AssignedGroups
                // setter then moves that user's groups across.
                if (!this.IsAdd)
                {
                    VaultUser u = Helpers.User(base.RequestedUID);
                    Title = u.Login + " Details";

                    TextBoxLogin.Text = u.Login;
                    if (!u.isActive)
                    {
                        // Index 0 of the status list means active, as submit reads it; index 1 is
                        // chosen for inactive users.
                        DropDownListStatus.SelectedIndex = 1;
                    }
                    // AuthType selects index 0 for Vault users, or at least index 1 for Windows
                    // users; AuthDomain then moves to the matching named domain, falling back to
                    // index 1 when none matches.
                    this.AuthType = u.AuthType;
                    if (u.AuthType == UserAuthType.AuthWindows)
                    {
                        this.AuthDomain = u.AuthDomain;
                        DropDownListADDomain.Enabled = true;
                    }
                    PasswordFieldsVisible = false;
                    TextBoxFullName.Text = u.Name;
                    TextBoxEmail.Text = u.Email;
                    DefaultRights = u.DefaultRights;
                    this.AssignedGroups = u.BelongToGroups;
                    // The dropdown index equals the VaultUserType value, and submit casts the
                    // index back, so the list order must match the enum.
                    DropDownListUserType.SelectedIndex = (int)u.UserType;

                    // User ID 1 and, on Pro, the external user ID get most fields locked. ID 1
                    // keeps its password editable but not its login or name; the external account
                    // keeps login and name editable but not its password.
                    if (base.RequestedUID == 1
                        || (VaultLib.Brander.IsVaultPro() && base.RequestedUID == VaultServiceAPISystem.GetExternalUserID()))
                    {
                        if (base.RequestedUID == 1)
                        {
                            TextBoxLogin.Enabled = false;
                            TextBoxFullName.Enabled = false;
                        }
                        else {
                            // For the outside user account don't let the password be changed
                            ButtonTogglePasswordVisibility.Enabled = false;
                        }
                        DropDownListStatus.Enabled = false;
                        DropDownListADDomain.Enabled = false;
                        TextBoxEmail.Enabled = false;
                        DropDownListDefaultSCCRights.Enabled = false;
                        ListBoxUnassigned.Enabled = false;
                        ButtonArrowRight.Enabled = false;
                        ButtonArrowLeft.Enabled = false;
                        ListBoxAssigned.Enabled = false;
                        DropDownListUserType.Enabled = false;
                    }
                }
                else
                {
                    // New User
                    Title = "New User";
                    ButtonSubmit.Text = "Add User";
                    // The toggle is hidden for a new user; add always hashes whatever is in the
                    // first password box.
                    ButtonTogglePasswordVisibility.Visible = false;
                }

                // Save title in viewstate, to be restored if/when
                // we get postback.
                ViewState["Title"] = Title;
            }
            else
            {
                // Restore title from viewstate
                Title = (string)ViewState["Title"];

                // Keep the entered passwords in the fields across postbacks.
                TextBoxPassword1.Attributes.Add("Value", TextBoxPassword1.Text);
                TextBoxPassword2.Attributes.Add("Value", TextBoxPassword2.Text);
            }

            // Title, either freshly set or restored from view state, is pushed to the master page
            // on every request.
            AdminMaster am = this.Page.Master as AdminMaster;
            am.InnerPageTitle = Title;
        }

        protected void ButtonCancel_OnClick(object sender, EventArgs e)
        {
            Response.Redirect("Users.aspx", true);
        }

        protected void ButtonTogglePasswordVisibility_Click(object sender, EventArgs e)
        {
            // Flipping the property also swaps the button caption.
            PasswordFieldsVisible = !PasswordFieldsVisible;
        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {

            // The match is checked only while the password fields are shown, so an edit that
            // leaves the password alone skips it; on a mismatch both Value attributes are blanked,
            // undoing the refill added in Page_Load, so both boxes render empty.
            if (PasswordFieldsVisible
                && (string)TextBoxPassword1.Text != (string)TextBoxPassword2.Text)
            {
                ShowErrorMessage("The password fields did not match. Please re-enter.");
                TextBoxPassword1.Attributes["Value"] = "";
                TextBoxPassword2.Attributes["Value"] = "";
            }
            else
            {
                VaultUser newUser;
                int result;
                if (this.IsAdd)
                {
                    // The new user is sent with ID -1; HashPassword takes the login as well as the
                    // password, and the edit path likewise rehashes using the current login text.
                    newUser = new VaultUser(-1,
                                             TextBoxLogin.Text,
                                             TextBoxFullName.Text,
                                             VaultUserCrypt.HashPassword(TextBoxLogin.Text, TextBoxPassword1.Text),
                                             TextBoxEmail.Text,
                                             "",
                                             DropDownListStatus.SelectedIndex == 0, // New user is active if and only if not inactive is selected
                                             0,
                                             DefaultRights,
                                             new VaultFolderRightsItem[0],
                                             AssignedGroups,
                                             AuthType,
                                             AuthDomain,
                                             (VaultUserType)DropDownListUserType.SelectedIndex);
                    // 0 is plain success, 2207 is treated as a completed add that carries the
                    // license warning, and any other code is shown as an error.
                    result = VaultAdminServiceAPI.AddUser(newUser);

                    if (result == 0)
                    {
                        ShowFeedbackMessage(FeedbackMessageType.SuccessfulOperationMessage,
                                            "Added user " + (string)TextBoxLogin.Text + ".");
                        // Now clear the fields on the page
                        TextBoxLogin.Text = "";
                        // Text fields are cleared so another user can be entered; the group lists,
                        // dropdowns and rights selection keep their current values.
                        TextBoxFullName.Text = "";
                        TextBoxEmail.Text = "";
                        TextBoxPassword1.Attributes["Value"] = "";
                        TextBoxPassword2.Attributes["Value"] = "";
                        ButtonCancel.Text = "Return to Users Page";
                    }
                    else if (result == 2207)
                    {
                        ShowFeedbackMessage(FeedbackMessageType.AttentionMessage,
                                            "Added user " + TextBoxLogin.Text + ".<br /><br />" + _MoreActiveUsersThanLicensesWarningMessage);
                        // Now clear the fields on the page
                        TextBoxLogin.Text = "";
                        TextBoxFullName.Text = "";
                        TextBoxEmail.Text = "";
                        TextBoxPassword1.Attributes["Value"] = "";
                        TextBoxPassword2.Attributes["Value"] = "";
                        ButtonCancel.Text = "Return to Users Page";
                    }
                    else
                    {
                        ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(result));
                    }
                    // Returning here keeps add mode from falling into the edit code below.
                    return;
                }

                // Editing an existing user
                VaultUser loggedInUser = Helpers.User(RequestedUID);
                // The comparison is case-sensitive, so changing only letter case counts as a login
                // change. That change forces the password fields open and stops, except for the
                // external user on Pro, whose password toggle is disabled.
                if (!loggedInUser.Login.Equals(TextBoxLogin.Text))
                {
                    if (!VaultLib.Brander.IsVaultPro() || base.RequestedUID != VaultServiceAPISystem.GetExternalUserID())
                    {
                        if (!PasswordFieldsVisible)
                        {
                            // Force the display of the Password Fields
                            PasswordFieldsVisible = true;
                            ShowFeedbackMessage(FeedbackMessageType.ErrorMessage,
                                                "When changing a login, it is required that the password be changed at the same time. Please change the password.");
                            // Let the user think about it.
                            return;
                        }
                    }
                }

                // Every field is overwritten from the controls; the password hash is replaced only
                // when the password fields are shown, otherwise the hash loaded by Helpers.User is
                // sent back unchanged.
                loggedInUser.Login = TextBoxLogin.Text;
                loggedInUser.Name = TextBoxFullName.Text;
                if (PasswordFieldsVisible)
                {
                    loggedInUser.Password =
                        VaultUserCrypt.HashPassword(TextBoxLogin.Text, TextBoxPassword1.Text);
                }
                loggedInUser.Email = TextBoxEmail.Text;
                loggedInUser.isActive = (DropDownListStatus.SelectedIndex == 0);
                loggedInUser.DefaultRights = DefaultRights;
                loggedInUser.BelongToGroups = AssignedGroups;
                loggedInUser.AuthType = AuthType;
                loggedInUser.AuthDomain = AuthDomain;
                loggedInUser.UserType = (VaultUserType)DropDownListUserType.SelectedIndex;

                // True means the shadow folder update failed after a successful edit; it can only
                // become true for user ID 1.
                bool attemptShadowFolderPasswordUpdate = false;

                // if administrator password hasn't changed, don't bother calling the Edit User API
                if (base.RequestedUID != 1 || PasswordFieldsVisible)
                {
                    // For user ID 1 this call runs only when the password fields are shown; for
                    // that case the else branch below forces result to 0, which leads to the
                    // redirect.
                    result = VaultAdminServiceAPI.EditUser(loggedInUser);
                    // refreshing shadow folder password only applies to administrator
                    if (base.RequestedUID == 1)
                    {
                        if (result == 0)
                        {
                            try
                            {
                                // The service receives the security token, the login, the new
                                // password encrypted by Helpers.ShadowFolderCrypto and the vault
                                // service URL. A nonzero result or any exception is logged and not
                                // rethrown, because EditUser has already succeeded.
                                VaultShadowFolderService sfs = new VaultShadowFolderService();
                                sfs.Url = Helpers.ServerUrl() + "VaultShadowFolder/"
                                        + "VaultShadowFolder.asmx";
                                int sfsResult = sfs.UpdateConfigSettings(
                                                VaultServiceAPISystem.GetSecurityToken(),
                                                loggedInUser.Login,
                                                Helpers.ShadowFolderCrypto.Encrypt(TextBoxPassword1.Text),
                                                Helpers.ServerUrl() + "VaultService/");
                                if (sfsResult != 0)
                                {
                                    VaultServiceBase.VaultLogManager.Instance.LogMessage(
                                        VaultServiceBase.VaultLogEntryType.LogError,
                                        "VaultShadowFolderService.UpdateConfigSettings() returned an error: "
                                        + Helpers.ShadowFolderError(sfsResult));
                                    attemptShadowFolderPasswordUpdate = true;
                                }
                            }
                            catch (Exception sfe)
                            {
                                VaultServiceBase.VaultLogManager.Instance.LogException(sfe);
                                attemptShadowFolderPasswordUpdate = true;
                            }
                        }
                    }
                }
                else
                {
                    result = 0;
                }

                // This is only set when result was 0, so this branch keeps the page open with the
                // warning instead of redirecting.
                if (attemptShadowFolderPasswordUpdate)
                {
                    ShowFeedbackMessage(FeedbackMessageType.AttentionMessage,
                          "The Admin password HAS BEEN CHANGED.<br /><br />"
                        + "However, an attempt to update the Shadow Folder Service has failed. If "
                        + "you use Shadow Folders, please investigate this error. "
                        + "Otherwise, you may safely ignore this error message.");
                    PasswordFieldsVisible = false;
                    ButtonCancel.Text = "Return to Users Page";
                }
                else if (result == 2207)
                {
                    // As with add, 2207 counts as saved; the page stays open with the password
                    // fields hidden and Cancel relabelled so the warning can be read.
                    ShowFeedbackMessage(FeedbackMessageType.AttentionMessage,
                                        "User " + TextBoxLogin.Text +
                                        " was updated.<br /><br />" +
                                        _MoreActiveUsersThanLicensesWarningMessage);

                    PasswordFieldsVisible = false;
                    ButtonCancel.Text = "Return to Users Page";
                }
                else if (result == 0)
                {
                    // Plain success leaves the page at once.
                    Response.Redirect("Users.aspx", true);
                }
                else
                {
                    ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(result));
                }
            }
        }

        protected void ButtonArrowRight_Click(object sender, EventArgs e)
        {
            // Three passes: clear the target's selection, copy selected source items across, then
            // remove from the source whatever is selected in the target. Removing inside the copy
            // loop would modify the collection being enumerated. Clearing first means only the
            // moved items, which keep their Selected flag, get removed: if A is preselected in
            // Assigned and B in Unassigned, A is cleared, then B is added and removed from
            // Unassigned.
            foreach (ListItem li in ListBoxAssigned.Items)
            {
                li.Selected = false;
            }
            foreach (ListItem li in ListBoxUnassigned.Items)
            {
                if (li.Selected)
                    ListBoxAssigned.Items.Add(li);
            }
            foreach (ListItem li in ListBoxAssigned.Items)
            {
                if (li.Selected)
                    ListBoxUnassigned.Items.Remove(li);
            }
        }

        protected void ButtonArrowLeft_Click(object sender, EventArgs e)
        {
            // Mirror of ButtonArrowRight_Click with the two list boxes swapped.
            foreach (ListItem li in ListBoxUnassigned.Items)
            {
                li.Selected = false;
            }
            foreach (ListItem li in ListBoxAssigned.Items)
            {
                if (li.Selected)
                    ListBoxUnassigned.Items.Add(li);
            }
            foreach (ListItem li in ListBoxUnassigned.Items)
            {
                if (li.Selected)
                    ListBoxAssigned.Items.Remove(li);
            }
        }

        private VaultServiceBase.VaultGroupColl GetGroups()
        {
            // Fetches the full group collection from the server on every call; a nonzero result
            // throws.
            VaultServiceBase.VaultGroupColl groups = new VaultServiceBase.VaultGroupColl();
            int result = VaultAdminServiceAPI.GetGroupList(ref groups);
            if (result != 0)
            {
                throw new Exception("An error occurred getting the list of groups: " + Helpers.ErrorMessage(result));
            }
            return groups;
        }

        private uint DefaultRights
        {
            get
            {
                // Maps each index to a value that adds one more bit: 0 gives 0, 1 gives 1, 2 gives
                // 3, 3 gives 7, and anything else gives 0.
                switch (DropDownListDefaultSCCRights.SelectedIndex)
                {
                    case 0: return 0u;
                    case 1: return 1u;
                    case 2: return 3u;
                    case 3: return 7u;
                    default: return 0u;
                }
            }
            set
            {
                // Picks the highest of bits 4, 2 and 1 that is set; 5 selects index 3, which the
                // getter reads back as 7, so values other than 0, 1, 3 and 7 do not round-trip,
                // and higher bits are ignored.
                if ((value & 4u) > 0)
                {
                    DropDownListDefaultSCCRights.SelectedIndex = 3;
                }
                else
                {
                    if ((value & 2u) > 0)
                    {
                        DropDownListDefaultSCCRights.SelectedIndex = 2;
                    }
                    else
                    {
                        if ((value & 1u) > 0)
                        {
                            DropDownListDefaultSCCRights.SelectedIndex = 1;
                        }
                        else
                        {
                            DropDownListDefaultSCCRights.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        private VaultGroup[] AssignedGroups
        {
            get
            {
                // Order follows the assigned list box; each call makes one server fetch, and
                // FindGroup throws if an ID is absent, for example a group removed after the lists
                // were filled.
                int count = ListBoxAssigned.Items.Count;
                VaultGroup[] groups = new VaultGroup[count];
                VaultServiceBase.VaultGroupColl groupCollection = GetGroups();
                for (int i = 0; i < count; ++i)
                {
                    groups[i] = FindGroup(groupCollection, ListBoxAssigned.Items[i].Value);
                }
                return groups;
            }
            set
            {
                // Each group's item is located in the unassigned box by its ID string and moved to
                // the assigned box, relying on the items Page_Load added.
                foreach (VaultGroup g in value)
                {
                    ListItem li = ListBoxUnassigned.Items.FindByValue(g.GroupID.ToString());
                    ListBoxUnassigned.Items.Remove(li);
                    ListBoxAssigned.Items.Add(li);
                }
            }
        }

        private UserAuthType AuthType
        {
            set
            {
                // For Windows, a selection already past index 0 is kept and only index 0 is raised
                // to 1; every other type resets to index 0.
                if (value == UserAuthType.AuthWindows)
                {
                    if (DropDownListADDomain.SelectedIndex < 1)
                    {
                        DropDownListADDomain.SelectedIndex = 1;
                    }
                }
                else
                {
                    DropDownListADDomain.SelectedIndex = 0;
                }
            }
            get
            {
                // Any index other than 0 means Windows, so index 1 still yields Windows with an
                // empty AuthDomain.
                if (DropDownListADDomain.SelectedIndex == 0)
                    return UserAuthType.AuthVault;
                else
                    return UserAuthType.AuthWindows;
            }
        }

        private string AuthDomain
        {
            set
            {
                // An empty domain drops a named selection back to index 1 but leaves index 0
                // alone, so a Vault user stays Vault.
                if (value == null || value == string.Empty)
                {
                    if (DropDownListADDomain.SelectedIndex > 1)
                    {
                        DropDownListADDomain.SelectedIndex = 1;
                    }
                }
                else
                {
                    // Named entries from index 2 are matched case-insensitively, so "CORP" selects
                    // "corp"; when nothing matches, index 1 is chosen, meaning Windows with no
                    // domain.
                    for (int i = 2; i < DropDownListADDomain.Items.Count; ++i)
                    {
                        if (string.Compare(value, DropDownListADDomain.Items[i].Text, true) == 0)
                        {
                            DropDownListADDomain.SelectedIndex = i;
                            return;
                        }
                    }
                    DropDownListADDomain.SelectedIndex = 1;
                }
            }

            get
            {
                // Only named entries yield a domain; indexes 0 and 1 both give an empty string.
                if (DropDownListADDomain.SelectedIndex > 1)
                {
                    return DropDownListADDomain.SelectedItem.Text;
                }
                else
                {
                    return "";
                }
            }
        }

        private VaultGroup FindGroup(VaultServiceBase.VaultGroupColl groups, string id)
        {
            // Linear scan comparing each group ID's string form with the list item value.
            foreach (VaultGroup g in groups)
            {
                if (g.GroupID.ToString() == id)
                {
                    return g;
                }
            }
            throw (new Exception("Unable to find group " + id));
        }
    }
}
