/*
 * Code-behind for the repository settings page, which has three modes chosen by RepID: a new
 * repository (-2), the default settings (0), or an existing repository. Page_Load fills the name
 * and options from VaultAdminServiceAPI on the first request. ButtonSave_Click validates the name,
 * creates or edits the repository, then re-reads the stored options, overwrites them from the form
 * and writes them back. The Apply buttons, whose cells Page_Load shows for the default settings,
 * switch the MultiView to a batch view and pass BatchApplyRepositorySetting a getter/setter pair
 * for one option plus the new value. Its Finished callback returns to the main view.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultWebLib;
using VaultLib;
using VaultServiceAPILib;

namespace VaultService
{
    public class Repository : VaultPage
    {
        /// <summary>
        /// Each of these is used as MultiViewRepository.ActiveViewIndex, so it selects the view at
        /// that position in the MultiView.
        /// </summary>
        private const int MAIN_PANEL_VIEW = 0;

        private const int MAIN_BATCH_VIEW = 1;
        private const int ERROR_ADDING_VIEW = 2;
        private const int FIND_IN_FILES_VIEW = 3;

        /// <summary>
        /// Title used both on the first load of the default settings and whenever a batch or Find
        /// In Files view returns to the main view.
        /// </summary>
        private const string DEFAULT_REPOSITORY_SETTINGS = "Default Repository Settings";

        protected System.Web.UI.WebControls.MultiView MultiViewRepository;

        protected System.Web.UI.WebControls.View ViewRepository;

        protected System.Web.UI.WebControls.Panel Panel1;

        protected VaultWebLib.CustomCaption cc1;

        protected System.Web.UI.HtmlControls.HtmlTableRow trRepositoryName;

        protected System.Web.UI.WebControls.TextBox TextBoxRepositoryName;

        protected System.Web.UI.WebControls.CheckBox CheckBoxRequireExclusiveLocks;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyExclusiveLocksSetting;

        protected System.Web.UI.WebControls.Button ButtonApplyExclusiveLocksSetting;

        protected System.Web.UI.WebControls.CheckBox CheckBoxRequireCheckInComments;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyRequireCheckInCommentsSetting;

        protected System.Web.UI.WebControls.Button ButtonApplyRequireCheckInCommentsSetting;

        protected System.Web.UI.WebControls.CheckBox CheckBoxFindInFiles;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyFindInFilesSetting;

        protected System.Web.UI.WebControls.Button ButtonApplyFindInFilesSetting;

        protected System.Web.UI.HtmlControls.HtmlTableRow trBugTrackingApplication;

        protected System.Web.UI.HtmlControls.HtmlTableRow trFindInFiles;

        protected System.Web.UI.WebControls.DropDownList DropDownListBugTrackingApplication;

        protected System.Web.UI.WebControls.TextBox TextBoxBugTrackingIntegrationURL;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyBugTrackingApplicationSettings;

        protected System.Web.UI.WebControls.Button ButtonApplyBugTrackingApplicationSetting;

        protected System.Web.UI.HtmlControls.HtmlTableRow trFogBugzTrialID;

        protected System.Web.UI.WebControls.TextBox TextBoxFogBugzTrialID;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyFogBugzTrialIDSetting;

        protected System.Web.UI.WebControls.Button ButtonApplyFogBugzTrialIDSetting;

        protected System.Web.UI.WebControls.CheckBox CheckBoxRequireBugIDForCheckins;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyRequireBugIDForCheckinsSetting;

        protected System.Web.UI.WebControls.Button ButtonApplyRequireBugIDForCheckinsSetting;

        protected System.Web.UI.HtmlControls.HtmlTableRow trEnableFolderSecurity;

        protected System.Web.UI.WebControls.CheckBox CheckBoxEnableFolderSecurity;

        protected System.Web.UI.WebControls.Button ButtonSave;

        protected System.Web.UI.HtmlControls.HtmlTableCell tdBlankColumnInRowSave;

        protected System.Web.UI.WebControls.View ViewBatchApplySetting;

        /// <summary>
        /// This field shares its name with its type. BatchApplyRepositorySetting.ResultType and the
        /// delegate names resolve to nested types of the class, while calls such as Present go
        /// through this control.
        /// </summary>
        protected global::VaultService.BatchApplyRepositorySetting BatchApplyRepositorySetting;

        protected System.Web.UI.WebControls.View ViewErrorAddingRepository;

        protected System.Web.UI.WebControls.Label LabelErrorAddingRepositoryMessage;

        protected System.Web.UI.WebControls.Button ButtonOK;

        protected global::VaultService.UserControls.BatchApplyFindInFiles _baFindInFiles;

        /// <summary>
        /// The title is also kept in ViewState so that Page_Load can restore it on each postback. A
        /// title set by a handler, such as a batch view's title, therefore stays after the next
        /// round trip.
        /// </summary>
        private void SetTitle(string s)
        {
            ViewState["Title"] = s;
            Title = s;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A RepID that Helpers reports as -1 is sent to the default settings URL. Passing true
            // ends the response, so nothing below runs for that request.
            if (Helpers.RequestedRepID(Request) == -1)
            {
                Response.Redirect("Repository.aspx?RepID=default", true);
            }
            // Runs before any repository data is loaded or any control is filled.
            Helpers.RequireRepositoryAdmin();

            // Restores the title saved by SetTitle on an earlier request; on the first request
            // nothing has been saved yet.
            if (ViewState["Title"] != null)
            {
                Title = (string)ViewState["Title"];
            }

            // Row and cell visibility is set on every request, postbacks included. The default
            // settings hide the name and folder security rows and show the Apply cells and the
            // Find In Files row; other repositories only hide the Find In Files row.
            if (IsDefaultRepository)
            {
                trRepositoryName.Visible = false;
                tdApplyExclusiveLocksSetting.Visible = true;
                tdApplyRequireCheckInCommentsSetting.Visible = true;
                tdApplyFindInFilesSetting.Visible = true;
                tdApplyBugTrackingApplicationSettings.Visible = true;
                tdApplyFogBugzTrialIDSetting.Visible = true;
                tdApplyRequireBugIDForCheckinsSetting.Visible = true;
                tdBlankColumnInRowSave.Visible = true;
                trEnableFolderSecurity.Visible = false;
                trFindInFiles.Visible = true;
            }
            else
            {
                trFindInFiles.Visible = false;
            }

            // Fields are filled only on the first request. On postbacks they keep the user's
            // entries from post data and view state, so this block must not overwrite them.
            if (!IsPostBack)
            {
                if (IsNewRepository)
                {
                    SetTitle("New Repository");
                    ButtonSave.Text = "Create";
                }
                else if (IsDefaultRepository)
                {
                    SetTitle(DEFAULT_REPOSITORY_SETTINGS);
                    ButtonSave.Text = "Save Default Repository Settings";
                }
                else
                {
                    // For an existing repository, the name and folder security flag come from
                    // GetLatestRepositoryInfo. A non-success status throws instead of showing the
                    // page with blank fields.
                    VaultRepositoryInfo vri = new VaultRepositoryInfo();
                    vri.RepID = RepID;
                    int status = VaultAdminServiceAPI.GetLatestRepositoryInfo(RepID, ref vri);
                    if (status != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
                        throw new Exception("An error occurred loading Repository Info: " + Helpers.ErrorMessage(status));
                    SetTitle(vri.RepName);
                    TextBoxRepositoryName.Text = vri.RepName;
                    CheckBoxEnableFolderSecurity.Checked = vri.FolderSecurityEnabled;
                }

                // A new repository has RepID -2, which is below zero, so it reads the options
                // stored under ID 0, the same ID IsDefaultRepository uses. The form therefore
                // opens with the default settings' options.
                VaultRepositoryOptions vro = new VaultRepositoryOptions();
                if (RepID >= 0)
                {
                    vro.RepID = RepID;
                }
                else
                {
                    // Load the default options for a new repository.
                    vro.RepID = 0;
                }

                // A load failure only warns for a new repository, so creating can still go ahead
                // with whatever vro holds. For the default or an existing repository it throws.
                int result = VaultAdminServiceAPI.ListRepositoryOptions(vro);
                if (result != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
                {
                    if (IsNewRepository)
                    {
                        ShowFeedbackMessage(FeedbackMessageType.WARNING, "Warning: An error occurred loading the default repository options: " + Helpers.ErrorMessage(result));
                    }
                    else
                    {
                        throw new Exception("An error occurred loading Repository Options: " + Helpers.ErrorMessage(result));
                    }
                }

                CheckBoxRequireExclusiveLocks.Checked = vro.ExclusiveLocksRequired;
                CheckBoxRequireCheckInComments.Checked = vro.CheckInCommentReq;
                // Setting SelectedValue to a value that is not in the list throws, so an unknown
                // stored app falls back to the first list entry.
                try
                {
                    DropDownListBugTrackingApplication.SelectedValue = vro.BugTrackingApp.ToString();
                }
                catch
                {
                    DropDownListBugTrackingApplication.SelectedIndex = 0;
                }
                TextBoxBugTrackingIntegrationURL.Text = vro.BugURL;
                CheckBoxRequireBugIDForCheckins.Checked = vro.RequireBugID;
                TextBoxFogBugzTrialID.Text = vro.BugTrackingAppExtraData;
            }

            // Runs on every request, after the fields are filled, so enabled states and row
            // visibility follow the dropdown's current selection, including one posted back by the
            // user.
            CheckBugTrackingOptionsEnabled();
        }

        /// <summary>
        /// The numeric IDs that pick the page's mode: 0 is the default settings and -2 a new
        /// repository; any other value is an existing repository.
        /// </summary>
        private bool IsDefaultRepository { get { return RepID == 0; } }

        private bool IsNewRepository { get { return RepID == -2; } }

        private void CheckBugTrackingOptionsEnabled()
        {
            // When IsVaultPro() is true, the app and trial ID rows are hidden and the bug ID
            // checkbox stays enabled whatever the app.
            if (VaultLib.Brander.IsVaultPro())
            {
                trBugTrackingApplication.Visible = false;
                trFogBugzTrialID.Visible = false;
                CheckBoxRequireBugIDForCheckins.Enabled = true;
            }
            else
            {
                trBugTrackingApplication.Visible = true;

                // With no link selected, the URL box is disabled and Require Bug ID is cleared and
                // disabled along with its Apply button. The comparison uses SelectedIndex, so the
                // list's order must line up with BugURLType's values.
                if (DropDownListBugTrackingApplication.SelectedIndex == (int)BugURLType.NoLink)
                {
                    TextBoxBugTrackingIntegrationURL.Enabled = false;
                    CheckBoxRequireBugIDForCheckins.Checked = false;
                    CheckBoxRequireBugIDForCheckins.Enabled = false;
                    ButtonApplyRequireBugIDForCheckinsSetting.Enabled = false;
                }
                else
                {
                    TextBoxBugTrackingIntegrationURL.Enabled = true;
                    CheckBoxRequireBugIDForCheckins.Enabled = true;
                    ButtonApplyRequireBugIDForCheckinsSetting.Enabled = true;
                }

                // The trial ID row shows only when the selected value parses to
                // BugURLType.FogBugz. Int32.Parse throws if SelectedValue is not a number.
                if (Int32.Parse(DropDownListBugTrackingApplication.SelectedValue) == (int)BugURLType.FogBugz)
                {
                    trFogBugzTrialID.Visible = true;
                }
                else
                {
                    trFogBugzTrialID.Visible = false;
                }
            }
        }
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            // The name is trimmed once here; the trimmed text is what gets validated, saved, and
            // put on the tree node and title.
            string repositoryName = TextBoxRepositoryName.Text.Trim();

            if (!IsDefaultRepository)
            {
                // Do some simple validation of the repository name.
                // Null repository name check -
                string tempName = repositoryName;
                // The default settings skip both name checks, because their name row is hidden and
                // their name is never saved.
                if (tempName == string.Empty)
                {
                    ShowErrorMessage("You must enter a repository name.");
                    return;
                }

                // For alphanumeric check -
                // Allowing only letters, digits, spaces, hyphens, and underscores to promote sane repository names.
                foreach (char c in tempName)
                {
                    // Char.IsLetterOrDigit accepts any Unicode letter or digit, not just ASCII.
                    // For example, "Web App_2" passes, while "Web.App" stops at the dot.
                    if (!System.Char.IsLetterOrDigit(c) && c != ' ' && c != '-' && c != '_')
                    {
                        ShowErrorMessage("Repository names can only consist of alphanumeric characters, spaces, dashes, and underscores.");
                        return;
                    }
                }
            }

            // If it's a new repository
            if (IsNewRepository)
            {
                // Add the new repository.
                int status = VaultAdminServiceAPI.AddRepository(repositoryName, CheckBoxEnableFolderSecurity.Checked);

                // If we couldn't add it for some reason, we're looking at an error.
                if( status != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
                {
                    // Nothing was created, so the user stays on the form with their entries
                    // intact.
                    ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(status));
                    return;
                }

                // AddRepository returns only a status, so the new ID is looked up by name in the
                // repository info cache; GetRepID returns -1 when no name matches.
                int newRepID = GetRepID(repositoryName);

                // If the Repository was created, but we can't retrieve its ID, we're in semi-bad shape
                if (newRepID < 0)
                {
                    // From here on the repository exists, so failures switch to the error view
                    // instead of the form. ViewState records where ButtonOK_Click should go: the
                    // list when no ID is known, or the new repository's page when one is.
                    ViewState["RedirectURL"] = "Repositories.aspx";
                    LabelErrorAddingRepositoryMessage.Text = "Could not retrieve the new Repository ID";
                    MultiViewRepository.ActiveViewIndex = ERROR_ADDING_VIEW;
                    return;
                }

                // Now let's retrieve the default options from the repository.
                VaultRepositoryOptions vro = new VaultRepositoryOptions();
                vro.RepID = newRepID;
                
                // Reads the options the server gave the new repository, so fields this form does
                // not touch keep those values when SetRepositoryOptions writes the object back.
                status = VaultAdminServiceAPI.ListRepositoryOptions(vro);
                if (status != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
                {
                    ViewState["RedirectURL"] = "Repository.aspx?RepID=" + newRepID.ToString();
                    LabelErrorAddingRepositoryMessage.Text = Helpers.ErrorMessage(status);
                    MultiViewRepository.ActiveViewIndex = ERROR_ADDING_VIEW;
                    return;
                }

                // Now inut our present options into it of which is no need to check if each one needs changes because
                // we are already in default state. We just gotta set the checked values from the "create new checkbox page". 
                vro.ExclusiveLocksRequired = CheckBoxRequireExclusiveLocks.Checked;
                // The new repository's options are overwritten directly from the form.
                // BugTrackingApp comes from Int32.Parse on the dropdown value.
                vro.CheckInCommentReq = CheckBoxRequireCheckInComments.Checked;
                vro.BugTrackingApp = Int32.Parse(DropDownListBugTrackingApplication.SelectedValue);
                vro.BugURL = TextBoxBugTrackingIntegrationURL.Text;
                vro.RequireBugID = CheckBoxRequireBugIDForCheckins.Checked;
                // Extra data holds the trial ID only when the app is BugURLType.FogBugz; any other
                // app saves an empty string.
                if (vro.BugTrackingApp == (int)BugURLType.FogBugz)
                {
                    vro.BugTrackingAppExtraData = TextBoxFogBugzTrialID.Text.Trim();
                }
                else
                {
                    vro.BugTrackingAppExtraData = string.Empty;
                }

                status = VaultAdminServiceAPI.SetRepositoryOptions(vro);
                if (status != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
                {
                    ViewState["RedirectURL"] = "Repository.aspx?RepID=" + newRepID.ToString();
                    LabelErrorAddingRepositoryMessage.Text = Helpers.ErrorMessage(status);
                    MultiViewRepository.ActiveViewIndex = ERROR_ADDING_VIEW;
                    return;
                }

                // We're done.  Head to the repository list.
                Response.Redirect("Repositories.aspx", true);
                return;
            }

            // Existing repository
            if (!IsDefaultRepository)
            {
                // Renames the repository and sets folder security. This branch runs only for
                // existing repositories, because new ones returned above and the default settings
                // have no name row.
                int status = VaultAdminServiceAPI.EditRepository(RepID, repositoryName, CheckBoxEnableFolderSecurity.Checked);
                if (status != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
                {
                    ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(status));
                    return;
                }
                // the tree was built before this click, with the old name
                TreeNode node = ((AdminMaster)Master).Tree.FindNode("Repositories.aspx/Repository.aspx?repid=" + RepID);
                // FindNode walks a value path split on "/". For RepID 5 the path is
                // "Repositories.aspx/Repository.aspx?repid=5". If no node matches, it returns null
                // and the tree is left unchanged.
                if (node != null)
                    node.Text = repositoryName;
            }

            // Existing and default repositories both re-read the stored options before overwriting
            // them from the form, so option fields that are not on this page keep their stored
            // values.
            VaultRepositoryOptions repoOptions = new VaultRepositoryOptions();
            repoOptions.RepID = RepID;

            int result = VaultAdminServiceAPI.ListRepositoryOptions(repoOptions);
            if (result != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
            {
                ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(result));
                return;
            }

            // Same field mapping as the new-repository branch, including clearing extra data for
            // any app other than BugURLType.FogBugz.
            repoOptions.ExclusiveLocksRequired = CheckBoxRequireExclusiveLocks.Checked;
            repoOptions.CheckInCommentReq = CheckBoxRequireCheckInComments.Checked;
            repoOptions.BugTrackingApp = Int32.Parse(DropDownListBugTrackingApplication.SelectedValue);
            repoOptions.BugURL = TextBoxBugTrackingIntegrationURL.Text;
            repoOptions.RequireBugID = CheckBoxRequireBugIDForCheckins.Checked;
            if (repoOptions.BugTrackingApp == (int)BugURLType.FogBugz)
            {
                repoOptions.BugTrackingAppExtraData = TextBoxFogBugzTrialID.Text.Trim();
            }
            else
            {
                repoOptions.BugTrackingAppExtraData = string.Empty;
            }

            result = VaultAdminServiceAPI.SetRepositoryOptions(repoOptions);
            if (result != VaultLib.VaultServiceSQL.ERROR_SUCCESS)
            {
                ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(result));
                return;
            }

            // Only named repositories take the new name as the title; the default settings keep
            // their fixed title.
            if (!IsDefaultRepository)
            {
                SetTitle(repositoryName);
            }

            if (!IsDefaultRepository)
            {
                // Only named repositories get the note about restarting clients; the default
                // settings get the short message.
                ShowFeedbackMessage(FeedbackMessageType.SUCCESS, "The settings have been saved.  Clients may need to be restarted before the Repository option changes are reflected on the client side.");
            }
            else
            {
                ShowFeedbackMessage(FeedbackMessageType.SUCCESS, "The settings have been saved.");
            }
        }

        /// <summary>
        /// Scans the application-wide repository info cache and compares names case-insensitively,
        /// so "Main" finds a repository stored as "MAIN". The first match's key is returned, and
        /// each key must be a boxed int or the cast throws. Returns -1 when no name matches.
        /// </summary>
        private static int GetRepID(string name)
        {
            VaultRepositoryInfoCache vric = (VaultRepositoryInfoCache)VaultServiceBase.ApplicationState.Instance["RepositoryInfoCache"];
            Hashtable h = vric.Hash;

            // Loop through the list of repositories.
            foreach (DictionaryEntry d in h)
            {
                // If we find the one whose name matches, return the key.
                VaultLib.VaultRepositoryInfo vri = (VaultLib.VaultRepositoryInfo)d.Value;
                // Hashtable iteration order is not defined, so if two cached names differ only in
                // case, which ID comes back is not fixed.
                if (string.Compare(vri.RepName, name, true) == 0)
                {
                    return (int)d.Key;
                }
            }

            // We weren't found, so return -1.
            return -1;
        }

        /// <summary>
        /// The batch control's completion callback always returns to the main view and the default
        /// settings title. Only Success and Error produce a message; any other result returns
        /// silently.
        /// </summary>
        protected void BatchApplyRepositorySetting_Finished(BatchApplyRepositorySetting.ResultType resultType, string errorMessage)
        {
            MultiViewRepository.ActiveViewIndex = MAIN_PANEL_VIEW;
            SetTitle(DEFAULT_REPOSITORY_SETTINGS);

            if (resultType == BatchApplyRepositorySetting.ResultType.Success)
            {
                ShowFeedbackMessage(FeedbackMessageType.SUCCESS, "The setting was saved in the selected repositories. Clients may need to be restarted before the changes are reflected on the client side.");
            }
            else if (resultType == BatchApplyRepositorySetting.ResultType.Error)
            {
                ShowErrorMessage("An error occurred while saving the setting in the selected repositories: " + errorMessage);
            }
        }
        /// <summary>
        /// Completion callback from the Find In Files control. Its result and message are ignored,
        /// and the page just goes back to the main view.
        /// </summary>
        protected void ApplyFindInFilesSettingButtonClick(global::VaultWebLib.Defines.FormButtonResult brResult, string strMsg)
        {
            MultiViewRepository.ActiveViewIndex = MAIN_PANEL_VIEW;
            SetTitle(DEFAULT_REPOSITORY_SETTINGS);
        }
        /// <summary>
        /// Every batch Apply handler follows one pattern. It passes Present a caption, a getter
        /// that renders a repository's current value as a string, a setter that writes the new
        /// value into that repository's options, and the value from the form, then shows the batch
        /// view.
        /// </summary>
        protected void ButtonApplyExclusiveLocksSetting_Click(object sender, EventArgs e)
        {
            BatchApplyRepositorySetting.Present("Require Exclusive Locks",
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetRequireExclusiveLocks),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetRequireExclusiveLocks),
                CheckBoxRequireExclusiveLocks.Checked);
            MultiViewRepository.ActiveViewIndex = MAIN_BATCH_VIEW;
            SetTitle("Require Exclusive Locks - Apply Setting");
        }

        /// <summary>
        /// bool.ToString gives "True" or "False" as the displayed current value.
        /// </summary>
        private static string GetRequireExclusiveLocks(VaultRepositoryOptions vro)
        {
            return vro.ExclusiveLocksRequired.ToString();
        }

        /// <summary>
        /// value is the bool passed to Present above, so the unboxing cast matches it.
        /// </summary>
        private static void SetRequireExclusiveLocks(VaultRepositoryOptions vro, object value)
        {
            vro.ExclusiveLocksRequired = (bool)value;
        }

        protected void ButtonApplyRequireCheckInCommentsSetting_Click(object sender, EventArgs e)
        {
            BatchApplyRepositorySetting.Present("Require Check In Comments",
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetRequireCheckInComments),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetRequireCheckInComments),
                CheckBoxRequireCheckInComments.Checked);
            MultiViewRepository.ActiveViewIndex = MAIN_BATCH_VIEW;
            SetTitle("Require Check In Comments - Apply Setting");
        }

        private static string GetRequireCheckInComments(VaultRepositoryOptions vro)
        {
            return vro.CheckInCommentReq.ToString();
        }

        private static void SetRequireCheckInComments(VaultRepositoryOptions vro, object value)
        {
            vro.CheckInCommentReq = (bool)value;
        }
        /// <summary>
        /// Find In Files uses its own control instead of BatchApplyRepositorySetting; that control
        /// gets only the checkbox state before its view is shown.
        /// </summary>
        protected void ButtonApplyFindInFilesSetting_Click(object sender, EventArgs e)
        {
            _baFindInFiles.SetEnableFindInFiles(CheckBoxFindInFiles.Checked);
            SetTitle("Find In Files - Apply Setting");
            MultiViewRepository.ActiveViewIndex = FIND_IN_FILES_VIEW;

        }

        #region BugTracker
        /// <summary>
        /// The app and URL are passed together as one BugTrackerObj, so the batch control applies
        /// them as a single value.
        /// </summary>
        protected void ButtonApplyBugTrackingApplicationSetting_Click(object sender, EventArgs e)
        {
            BatchApplyRepositorySetting.Present("Work Item Tracking Application Setup",
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetBugTracker),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetBugTracker),
                new BugTrackerObj(Int32.Parse(DropDownListBugTrackingApplication.SelectedValue), TextBoxBugTrackingIntegrationURL.Text));
            MultiViewRepository.ActiveViewIndex = MAIN_BATCH_VIEW;
            SetTitle("Work Item Tracking Application - Apply Settings");
        }

        /// <summary>
        /// The shown value comes from BugTrackerObj.ToString. Any app other than BugURLType.FogBugz
        /// renders as "None", so such repositories all look alike here.
        /// </summary>
        private static string GetBugTracker(VaultRepositoryOptions vro)
        {
            return new BugTrackerObj(vro.BugTrackingApp, vro.BugURL).ToString();
        }

        /// <summary>
        /// Choosing no link also turns RequireBugID off. The URL is written only for other apps, so
        /// choosing no link leaves the stored URL in place.
        /// </summary>
        private static void SetBugTracker(VaultRepositoryOptions vro, object value)
        {
            vro.BugTrackingApp = ((BugTrackerObj)value).App;

            if (vro.BugTrackingApp == (int)BugURLType.NoLink)
            {
                vro.RequireBugID = false;
            }

            if (vro.BugTrackingApp != (int)(BugURLType.NoLink))
            {
                vro.BugURL = ((BugTrackerObj)value).URL;
            }
        }

        protected void ButtonApplyRequireBugIDForCheckinsSetting_Click(object sender, EventArgs e)
        {
            BatchApplyRepositorySetting.Present("Require Bug ID for Checkins",
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetRequireBugIDForCheckins),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetRequireBugIDForCheckins),
                CheckBoxRequireBugIDForCheckins.Checked);
            MultiViewRepository.ActiveViewIndex = MAIN_BATCH_VIEW;
            SetTitle("Require Bug ID for Checkins - Apply Setting");
        }

        /// <summary>
        /// Returns null when not IsVaultPro and the repository has no link; otherwise returns
        /// "True" or "False".
        /// </summary>
        private static string GetRequireBugIDForCheckins(VaultRepositoryOptions vro)
        {
            if (!VaultLib.Brander.IsVaultPro() && vro.BugTrackingApp == (int)BugURLType.NoLink) return null;
            return vro.RequireBugID.ToString();
        }

        private static void SetRequireBugIDForCheckins(VaultRepositoryOptions vro, object value)
        {
            vro.RequireBugID = (bool)value;
        }

        protected void ButtonApplyFogBugzTrialIDSetting_Click(object sender, EventArgs e)
        {
            BatchApplyRepositorySetting.Present("Fog Bugz Trial ID",
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetFogBugzTrialID),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetFogBugzTrialID),
                TextBoxFogBugzTrialID.Text.Trim());
            MultiViewRepository.ActiveViewIndex = MAIN_BATCH_VIEW;
            SetTitle("Fog Bugz Trial ID - Apply Setting");
        }

        /// <summary>
        /// Returns null under IsVaultPro or when the repository's app is not BugURLType.FogBugz;
        /// otherwise returns its extra data.
        /// </summary>
        private static string GetFogBugzTrialID(VaultRepositoryOptions vro)
        {
            if (VaultLib.Brander.IsVaultPro() || vro.BugTrackingApp != (int)BugURLType.FogBugz) return null;
            return vro.BugTrackingAppExtraData.ToString();
        }

        private static void SetFogBugzTrialID(VaultRepositoryOptions vro, object value)
        {
            vro.BugTrackingAppExtraData = (string)value;
        }
        #endregion BugTracker
        /// <summary>
        /// The target comes from ViewState, which ButtonSave_Click sets only on its error paths
        /// after creation. With no target set, it goes to the repository list.
        /// </summary>
        protected void ButtonOK_Click(object sender, EventArgs e)
        {
            String redirectURL = (String)ViewState["RedirectURL"];

            if (redirectURL != null)
            {
                Response.Redirect(redirectURL);
                return;
            }

            Response.Redirect("Repositories.aspx");
        }

        /// <summary>
        /// Pairs an app ID with a URL as one value for the batch control. ToString is the text
        /// shown for a repository's current setting: "FogBugz: " plus the URL for that app, and
        /// "None" for every other app.
        /// </summary>
        [Serializable]
        private class BugTrackerObj
        {
            public int App;
            public string URL;

            public BugTrackerObj(int app, string url)
            {
                App = app;
                URL = url;
            }

            public override string ToString()
            {
                switch (App)
                {
                    case (int)BugURLType.FogBugz:
                        return "FogBugz: " + URL;

                    default:
                        return "None";
                }
            }
        }
    }
}
