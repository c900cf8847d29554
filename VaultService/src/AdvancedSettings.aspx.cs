/*
 * Lets a global administrator view and edit vault server options and the Active Directory domain
 * list. On the first request, Page_Load reads the current options and domain string into text
 * boxes; on later postbacks the boxes keep the values the user posted. Save reloads the options,
 * validates each box into them, and writes them back with SetServerOptions and then
 * SetActiveDirectoryDomains, reporting the result as a feedback or error message. Changing the
 * session timeout or upload limit goes through a warning view: the first save stops before writing
 * and shows view 1, and ButtonOK repeats the save with force before returning to view 0.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VaultLib;
using VaultWebLib;

namespace VaultService
{
    public partial class AdvancedSettings : VaultPage
    {
        /// <summary>
        /// Carries a message for the user, which Save shows as is without the generic error prefix.
        /// </summary>
        private class InvalidFieldException : Exception
        {
            public InvalidFieldException(string m)
                : base(m)
            {
            }
        }

        /// <summary>
        /// Thrown only to stop Save before anything is written, so its catch can switch to the
        /// sessions warning view.
        /// </summary>
        private class WarnAboutSessions : Exception
        {
            public WarnAboutSessions()
            {
            }
        }

        /// <summary>
        /// Inclusive bounds checked by Save; the lower-bound checks there use the literals 1 and 0,
        /// which match these Min values.
        /// </summary>
        public const int SessionTimeoutMin = 1;
        public const int SessionTimeoutMax = 10080;
        public const int IISFileUploadLimitMin = 1;
        public const int IISFileUploadLimitMax = 1048576; // 1GB
        public const int LoginDelayThresholdMin = 0;
        public const int LoginDelayThresholdMax = 999;
        public const int LoginDelayTimeoutMin = 1;
        public const int LoginDelayTimeoutMax = 99999;
        public const int DatabaseBufferSizeMin = 1;
        /// <summary>
        /// 2097151 times 1024 is 2,147,482,624, just under int.MaxValue (2,147,483,647), so the
        /// KB-to-bytes multiplication in Save stays within int range.
        /// </summary>
        public const int DatabaseBufferSizeMax = 2097151; // 2 GB


        protected void Page_Load(object sender, EventArgs e)
        {
            // Called on every request, postbacks included, before any settings are read or shown.
            VaultWebLib.Helpers.RequireGlobalAdmin();
            Page.Title = string.Empty;

            // On a postback, Page_Load runs before the button handlers, so refilling the boxes
            // here would overwrite what the admin typed before Save reads it.
            if (!IsPostBack)
            {
                // Get current settings from vault
                int result;
                VaultServerOptions serverOptions;
                // A non-zero result is an error code; the exception is not caught here, so it
                // leaves the page.
                result = VaultAdminServiceSystem.ListServerOptions(false, out serverOptions);
                if (result != 0)
                {
                    throw new Exception(
                        "An error occurred loading Server Options: "
                        + VaultWebLib.Helpers.ErrorMessage(result)
                    );
                }
                string activeDirectoryDomains = null;
                result = VaultServiceAPILib.VaultAdminServiceAPI.GetActiveDirectoryDomains(out activeDirectoryDomains);
                if (result != 0)
                {
                    throw new Exception(
                        "An error occurred loading the Active Directory domains: "
                        + VaultWebLib.Helpers.ErrorMessage(result)
                    );
                }

                // Populate Server Options
                TextBoxWorkingDirectory.Text = serverOptions.WorkingDirectory;
                // Session timeout and upload limit arrive as strings and are shown unchanged; the
                // buffer size is shown in KB, the same unit Save expects back.
                TextBoxSessionTimeout.Text = serverOptions.SessionTimeOut;
                TextBoxIISFileUploadLimit.Text = serverOptions.MaxRequestLength;
                TextBoxLoginDelayThreshold.Text = serverOptions.DelayThreshold.ToString();
                TextBoxLoginDelayTimeout.Text = serverOptions.DelaySecs.ToString();
                TextBoxActiveDirectoryDomains.Text = activeDirectoryDomains;
                TextBoxDatabaseBufferSize.Text = serverOptions.DatabaseBufferSizeKB.ToString();
            }
        }

        /// <summary>
        /// With force false, a change that affects sessions stops the method before writing; with
        /// force true it writes anyway. Every exception is caught below and shown as a message, so
        /// none leaves this method.
        /// </summary>
        private void Save(bool force)
        {
            try
            {
                bool affectsSessions = false;

                // Get current settings from vault
                int result = 0;
                // Values are assigned onto this freshly loaded object, so options this page does
                // not edit keep their loaded values in what is sent back.
                VaultServerOptions serverOptions;
                result = VaultAdminServiceSystem.ListServerOptions(false, out serverOptions);
                if (result != 0)
                {
                    throw new Exception(
                        VaultWebLib.Helpers.ErrorMessage(result)
                    );
                }

                // Apply Server Options
                string s = TextBoxWorkingDirectory.Text.Trim();
                // Trim makes whitespace-only input count as empty.
                if (s == string.Empty)
                {
                    throw new InvalidFieldException("You must enter a Working Directory.");
                }
                else
                {
                    serverOptions.WorkingDirectory = s;
                }

                // The bare catch turns any failure in this block (non-numeric text, int overflow,
                // the range throw, or parsing the stored value) into one field message.
                try
                {
                    int i = int.Parse(TextBoxSessionTimeout.Text);
                    if (1 > i || i > AdvancedSettings.SessionTimeoutMax)
                    {
                        throw new Exception();
                    }
                    else if (i == int.Parse(serverOptions.SessionTimeOut))
                    {
                        // An unchanged value is sent as null and does not set affectsSessions:
                        // stored "20" with 20 entered gives null, while 30 entered gives "30" and
                        // triggers the warning.
                        serverOptions.SessionTimeOut = null;
                    }
                    else
                    {
                        serverOptions.SessionTimeOut = i.ToString();
                        affectsSessions = true;
                    }
                }
                catch
                {
                    throw new InvalidFieldException("The Session Timeout must be an integer between " + 1.ToString() + " and " + SessionTimeoutMax.ToString() + ".");
                }

                // Same pattern as the session timeout: null when unchanged, otherwise the new
                // value plus the warning.
                try
                {
                    int i = int.Parse(TextBoxIISFileUploadLimit.Text);
                    if (1 > i || i > AdvancedSettings.IISFileUploadLimitMax)
                    {
                        throw new Exception();
                    }
                    else if (i == int.Parse(serverOptions.MaxRequestLength))
                    {
                        serverOptions.MaxRequestLength = null;
                    }
                    else
                    {
                        serverOptions.MaxRequestLength = i.ToString();
                        affectsSessions = true;
                    }
                }
                catch
                {
                    throw new InvalidFieldException("The IIS File Upload Limit must be an integer between " + 1.ToString() + " and " + IISFileUploadLimitMax.ToString() + ".");
                }

                try
                {
                    int i = int.Parse(TextBoxLoginDelayThreshold.Text);
                    // Zero is accepted for the threshold, unlike the other fields.
                    if (0 > i || i > AdvancedSettings.LoginDelayThresholdMax)
                    {
                        throw new Exception();
                    }
                    else
                    {
                        serverOptions.DelayThreshold = i;
                    }
                }
                catch
                {
                    throw new InvalidFieldException("The Login Delay Threshold must be an integer between " + 0.ToString() + " and " + LoginDelayThresholdMax.ToString() + ".");
                }

                try
                {
                    int i = int.Parse(TextBoxLoginDelayTimeout.Text);
                    if (1 > i || i > AdvancedSettings.LoginDelayTimeoutMax)
                    {
                        throw new Exception();
                    }
                    else
                    {
                        serverOptions.DelaySecs = i;
                    }
                }
                catch
                {
                    throw new InvalidFieldException("The Login Delay Timeout must be an integer between " + 1.ToString() + " and " + LoginDelayTimeoutMax.ToString() + ".");
                }

                try
                {
                    int i = int.Parse(TextBoxDatabaseBufferSize.Text);
                    if (1 > i || i > AdvancedSettings.DatabaseBufferSizeMax)
                    {
                        throw new Exception();
                    }
                    else
                    {
                        // Entered in KB and stored in bytes, so 64 becomes 65,536.
                        serverOptions.DatabaseBufferSizeBytes = i * 1024;
                    }
                }
                catch
                {
                    throw new InvalidFieldException("The Database Buffer Size must be an integer between " + 1.ToString() + " and " + DatabaseBufferSizeMax.ToString() + ".");
                }

                // If we're not forcing the change and it affects sessions,
                // warn about sessions.
                if (affectsSessions && !force)
                    throw new WarnAboutSessions();

                // Save Server Options
                result = VaultAdminServiceSystem.SetServerOptions(serverOptions);
                // Reached only when nothing session-related changed or force is true.
                if (result != 0)
                {
                    throw new Exception(
                        VaultWebLib.Helpers.ErrorMessage(result)
                    );
                }
                // Runs only after the options were saved; if this call fails, those options stay
                // written.
                result = VaultServiceAPILib.VaultAdminServiceAPI.SetActiveDirectoryDomains(TextBoxActiveDirectoryDomains.Text);
                if (result != 0)
                {
                    throw new Exception(
                        VaultWebLib.Helpers.ErrorMessage(result)
                    );
                }

                ShowFeedbackMessage(FeedbackMessageType.Success, "The settings have been saved");
            }
            catch (WarnAboutSessions)
            {
                // View 1 holds the sessions warning; the boxes keep their posted values, so OK can
                // validate them again.
                MultiViewAdvancedSettings.ActiveViewIndex = 1;
            }
            catch (InvalidFieldException fe)
            {
                ShowErrorMessage(fe.Message);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("An error occured when attempting to save the settings: " + ex.Message);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            Save(false);
        }

        protected void ButtonOK_Click(object sender, EventArgs e)
        {
            // Reloads the server options and revalidates the boxes, then skips the warning.
            Save(true);
            // Returns to the main view whether the save succeeded or failed; Save has already
            // shown the outcome.
            MultiViewAdvancedSettings.ActiveViewIndex = 0;
        }

        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Leaves without saving; the edited values stay in the boxes.
            MultiViewAdvancedSettings.ActiveViewIndex = 0;
        }
    }
}
