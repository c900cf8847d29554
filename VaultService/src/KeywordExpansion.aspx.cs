/*
 * Shows and edits one repository's keyword-expansion settings: whether expansion is on, and per
 * file type the history-line start and end delimiters. RepID 0 stands for the default repository
 * settings. Only in that case are the batch-apply buttons shown; they switch the MultiView to a
 * second view where BatchApplyRepositorySetting copies one setting into chosen repositories.
 * Options are read with ListRepositoryOptions and written with SetRepositoryOptions. The enabled
 * state shown on the page is held only in the visibility of the file-types row, and toggling flips
 * that displayed state.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService
{
	public class KeywordExpansion : VaultPage
    {
        protected MultiView MultiViewKeywordExpansion;
        protected View ViewKeywordExpansion;
        protected CustomCaption cckw;
        protected Label LabelKeywordExpansionEnabled;
        protected Button ButtonToggleKeywordExpansion;
        protected HtmlTableCell tdApplyEnableKeywordExpansionSetting;
        protected Button ButtonApplyEnableKeywordExpansionSetting;
        protected HtmlTableRow trFileTypes;
        protected Panel Panel1;
        protected CustomCaption cc1;
        protected GridViewToujours GridViewFileTypes;
        protected HtmlTableCell tdApplyKeywordExpansionFileTypesSetting;
        protected Button ButtonApplyKeywordExpansionFileTypesSetting;
        protected View ViewBatchApplySetting;
        protected BatchApplyRepositorySetting BatchApplyRepositorySetting0;
        protected ObjectDataSource ObjectDataSourceFileTypes;

        /// <summary>
        /// The title goes into ViewState so Page_Load can restore it on postbacks; it also sets the
        /// page title and the caption.
        /// </summary>
        private void SetTitle(string s)
        {
            ViewState["Title"] = s;
            Title = s;
            cckw.Text = s;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A request without a repository ID is sent to RepID=default; passing true ends the
            // current response at once.
            if (Helpers.RequestedRepID(Request) == -1)
            {
                Response.Redirect("KeywordExpansion.aspx?RepID=default", true);
            }

            Helpers.RequireRepositoryAdmin();
            // Restores the title saved by SetTitle before any branch below can change it.
            if (ViewState["Title"] != null)
            {
                Title = (string)ViewState["Title"];
            }

            // For the default repository the batch-apply cells are made visible on every request,
            // postbacks included.
            if (RepID == 0)
            {
                if (!IsPostBack)
                {
                    SetTitle("Keyword Expansion - Default Repository Settings");
                }

                tdApplyEnableKeywordExpansionSetting.Visible = true;
                tdApplyKeywordExpansionFileTypesSetting.Visible = true;
            }
            else if (!IsPostBack)
            {
                SetTitle("Keyword Expansion - " + Helpers.RepName(RepID));
            }
            
            // Settings are loaded only on the first request. If loading fails, the error is shown
            // and the enabled display is left as the markup set it.
            if (!IsPostBack)
            {
                VaultLib.VaultRepositoryOptions vro = new VaultRepositoryOptions();
                vro.RepID = RepID;
                int rc = VaultAdminServiceAPI.ListRepositoryOptions(vro);
                if (rc != 0)
                {
                    ShowErrorMessage("An error occurred loading Repository Options: " + Helpers.ErrorMessage(rc));
                    return;
                }
                
                // Setting the property updates the label, the button text and the file-types row
                // together.
                KeywordExpansionEnabled = vro.ExpandKeywords;
            }
        }

        /// <summary>
        /// The same test as the RepID == 0 checks used elsewhere on this page.
        /// </summary>
        private bool IsDefaultRepository { get { return RepID == 0; } }

        /// <summary>
        /// There is no backing field. The getter reads trFileTypes.Visible, so the state depends on
        /// that row's visibility surviving postbacks.
        /// </summary>
        private bool KeywordExpansionEnabled
        {
            set
            {
                if (value)
                {
                    LabelKeywordExpansionEnabled.Text = "Keyword expansion is enabled.";
                    ButtonToggleKeywordExpansion.Text = "Disable keyword expansion";
                    trFileTypes.Visible = true;
                }
                else
                {
                    LabelKeywordExpansionEnabled.Text = "Keyword expansion is not enabled.";
                    ButtonToggleKeywordExpansion.Text = "Enable keyword expansion";
                    trFileTypes.Visible = false;
                }
            }

            get { return trFileTypes.Visible; }
        }

        /// <summary>
        /// Reloads the current options, then saves them with ExpandKeywords set to the opposite of
        /// what the page shows, not the opposite of the loaded value. For example, a page showing
        /// "enabled" always saves false.
        /// </summary>
        protected void ButtonToggleKeywordExpansion_Click(object sender, EventArgs e)
        {
            VaultLib.VaultRepositoryOptions vro = new VaultRepositoryOptions();
            vro.RepID = RepID;
            int rc = VaultAdminServiceAPI.ListRepositoryOptions(vro);
            if (rc != 0)
            {
                ShowErrorMessage("An error occurred loading Repository Options: " + Helpers.ErrorMessage(rc));
                return;
            }

            // Toggle keyword expansion enabled.
            vro.ExpandKeywords = !KeywordExpansionEnabled;
            
            // If the save fails, the options are read again so the display matches the stored
            // state; if that read also fails, the display stays as it was.
            rc = VaultAdminServiceAPI.SetRepositoryOptions(vro);
            if (rc != 0)
            {
                ShowErrorMessage("An error occurred saving Repository Options: " + Helpers.ErrorMessage(rc));
                
                // Try to update the display in case it is out of sync with the database
                rc = VaultAdminServiceAPI.ListRepositoryOptions(vro);
                if (rc == 0)
                {
                    KeywordExpansionEnabled = vro.ExpandKeywords;
                }
                return;
            }

            // If this isn't the default repository, show a warning that the client needs to restart
            // completely to pick up on the change.
            if (RepID != 0)
            {
                ShowClientRestartWarning();
            }

            // The display follows the value just saved.
            KeywordExpansionEnabled = vro.ExpandKeywords;
            // The file types were not bound while they were hidden.
            GridViewFileTypes.DataBind();
        }

        /// <summary>
        /// Normalizes the typed extension. Whitespace is trimmed, leading '*' is dropped only when
        /// a '.' follows, and a missing leading '.' is added. So "*.cs" gives ".cs" and "cs" gives
        /// ".cs", but "*cs" gives ".*cs" and "*" gives ".*".
        /// </summary>
        protected void ButtonInsert_Click(object sender, EventArgs e)
        {
            TextBox txtEx = (TextBox)GridViewFileTypes.FooterRow.FindControl("TextBoxFileExtension");
            string extension = txtEx.Text == null ? "" : txtEx.Text.Trim();
            if (extension.TrimStart('*').StartsWith("."))
            {
                extension = extension.TrimStart('*');
            }
            if (!extension.StartsWith(".")) { extension = '.' + extension; }

            // Empty input and "*." both end up as "." and are rejected here before anything is
            // inserted.
            if (extension == ".")
            {
                ShowErrorMessage("Adding a file type requires a valid file extension be specified.");
                return;
            }

            TextBox commentStart = (TextBox)GridViewFileTypes.FooterRow.FindControl("TextBoxStartOfHistoryLine_Insert");
            TextBox commentEnd = (TextBox)GridViewFileTypes.FooterRow.FindControl("TextBoxEndOfHistoryLine_Insert");

            // The comment delimiters are passed as typed, without trimming.
            KeywordExpansionFileTypeData.Insert(extension, commentStart.Text, commentEnd.Text);

            // The footer boxes are cleared before the rebind so the next insert starts empty.
            txtEx.Text = "";
            commentStart.Text = "";
            commentEnd.Text = "";

            GridViewFileTypes.DataBind();

            // Show the warning only if this isn't the default repository.
            if (RepID != 0)
            {
                ShowClientRestartWarning();
            }
        }
        
        protected void ShowClientRestartWarning()
        {
            ShowFeedbackMessage(FeedbackMessageType.Warning, "Clients may need to be restarted before changes to the keyword expansion settings are reflected on the client side.");
        }

        /// <summary>
        /// Shows the restart warning only for a specific repository, not for the default settings.
        /// </summary>
        protected void FileTypesChangedHandler(object sender, EventArgs e)
        {
            // If this isn't the default repository, show a warning that the client needs to restart
            // completely to pick up on the change.
            if (RepID != 0)
            {
                ShowClientRestartWarning();
            }
        }

        #region Apply setting to multiple repositories

        /// <summary>
        /// Always returns to the first view with the default-repository title, since the batch
        /// buttons are only shown when RepID is 0. Result types other than Success and Error show
        /// no message.
        /// </summary>
        protected void BatchApplyRepositorySetting0_Finished(BatchApplyRepositorySetting.ResultType resultType, string errorMessage)
        {
            MultiViewKeywordExpansion.ActiveViewIndex = 0;
            SetTitle("Keyword Expansion - Default Repository Settings");

            if (resultType == BatchApplyRepositorySetting.ResultType.Success)
            {
                ShowFeedbackMessage(FeedbackMessageType.Warning, "The setting was saved in the selected repositories. Clients may need to be restarted before the changes are reflected on the client side.");
            }
            else if (resultType == BatchApplyRepositorySetting.ResultType.Error)
            {
                ShowErrorMessage("An error occurred while saving the setting in the selected repositories: " + errorMessage);
            }
        }

        /// <summary>
        /// The value offered for copying is the enabled state currently shown on the page. The two
        /// delegates read and write ExpandKeywords in each target repository's options.
        /// </summary>
        protected void ButtonApplyEnableKeywordExpansionSetting_Click(object sender, EventArgs e)
        {
            BatchApplyRepositorySetting0.Present(
                "Keyword Expansion Enabled", // Name of setting
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetKeywordExpansionEnabled),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetKeywordExpansionEnabled),
                KeywordExpansionEnabled);

            MultiViewKeywordExpansion.ActiveViewIndex = 1;
            SetTitle("Keyword Expansion Enabled - Apply Setting");
        }

        /// <summary>
        /// Gives "True" or "False", from bool.ToString.
        /// </summary>
        static string GetKeywordExpansionEnabled(VaultRepositoryOptions vro)
        {
            return vro.ExpandKeywords.ToString();
        }

        /// <summary>
        /// The value must be a boxed bool; anything else throws InvalidCastException.
        /// </summary>
        static void SetKeywordExpansionEnabled(VaultRepositoryOptions vro, object value)
        {
            vro.ExpandKeywords = (bool)value;
        }

        /// <summary>
        /// Reads the options of this page's repository, which is the default one here, and offers
        /// its whole file-type array as the value to copy.
        /// </summary>
        protected void ButtonApplyKeywordExpansionFileTypesSetting_Click(object sender, EventArgs e)
        {
            VaultLib.VaultRepositoryOptions vro = new VaultRepositoryOptions();
            vro.RepID = RepID;
            int rc = VaultAdminServiceAPI.ListRepositoryOptions(vro);
            if (rc != 0)
            {
                ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(rc));
                return;
            }

            BatchApplyRepositorySetting0.Present(
                "Keyword Expansion File Types", // Name of setting
                new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetKeywordExpansionFileTypes),
                new BatchApplyRepositorySetting.SetNewValueDelegate(SetKeywordExpansionFileTypes),
                new KeywordExpansionFileTypesObj(vro.KeywordExpansionInfo));

            MultiViewKeywordExpansion.ActiveViewIndex = 1;
            SetTitle("Keyword Expansion File Types - Apply Setting");
        }

        /// <summary>
        /// Returns null when expansion is off, so no file types are shown for that repository.
        /// </summary>
        static string GetKeywordExpansionFileTypes(VaultRepositoryOptions vro)
        {
            if (!vro.ExpandKeywords)
            {
                return null; // If keyword expansion isn't enabled, don't show anything.
            }
            else
            {
                return new KeywordExpansionFileTypesObj(vro.KeywordExpansionInfo).ToString();
            }
        }

        /// <summary>
        /// Replaces the target's entire file-type array; it does not merge with it.
        /// </summary>
        static void SetKeywordExpansionFileTypes(VaultRepositoryOptions vro, object value)
        {
            vro.KeywordExpansionInfo = ((KeywordExpansionFileTypesObj)value).Files;
        }

        /// <summary>
        /// Wraps the file-type array so it can be passed as one value and shown as readable text.
        /// </summary>
        [Serializable]
        class KeywordExpansionFileTypesObj
        {
            public KeywordFile[] Files;

            public KeywordExpansionFileTypesObj(KeywordFile[] files)
            {
                Files = files;
            }

            /// <summary>
            /// Entries are joined with "; ". For example, .cs with start "//" and an empty end,
            /// followed by .txt with neither, gives: .cs (History line Start: "//"); .txt
            /// </summary>
            public override string ToString()
            {
                if (Files.Length == 0)
                {
                    return "(No file types)";
                }

                StringBuilder sb = new StringBuilder();
                bool first = true;
                foreach (KeywordFile file in Files)
                {
                    if (!first)
                    {
                        sb.Append("; ");
                    }
                    else
                    {
                        first = false;
                    }

                    sb.Append(file.Extension);
                    // Four cases: start only, start and end, end only, and neither. The last one
                    // appends nothing after the extension.
                    if (!Empty(file.CommentStart) && Empty(file.CommentEnd))
                    {
                        sb.Append(" (History line Start: \"");
                        sb.Append(file.CommentStart);
                        sb.Append("\")");
                    }
                    else if (!Empty(file.CommentStart))
                    {
                        sb.Append(" (History line Start: \"");
                        sb.Append(file.CommentStart);
                        sb.Append("\", End: \"");
                        sb.Append(file.CommentEnd);
                        sb.Append("\")");
                    }
                    else if (!Empty(file.CommentEnd))
                    {
                        sb.Append(" (History line End: \"");
                        sb.Append(file.CommentEnd);
                        sb.Append("\")");
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Treats null and "" the same.
        /// </summary>
        private static bool Empty(string s)
        {
            return s == null || s == string.Empty;
        }
        #endregion
    }
}
