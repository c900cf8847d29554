/*
 * Lets a global administrator view and change the server's logging options: the log file path, the
 * log level, the archive period, reverse DNS lookup and overwrite-on-startup. Page_Load fills the
 * form from the server options only on the first request, and the archive-period handler keeps the
 * overwrite checkbox consistent with that choice. Saving takes two clicks: Save(false) merges the
 * form into freshly read options and then switches the MultiView to the confirmation view without
 * writing. ButtonOK then calls Save(true), which writes the options and returns to the information
 * view.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VaultServiceAPILib;
using VaultWebLib;
using VaultLib;
using MantisLib;
using AjaxControlToolkit;

namespace VaultService
{
    public partial class Logging : VaultPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so each button handler is also limited to
            // global administrators.
            Helpers.RequireGlobalAdmin();

            if (!IsPostBack)
            {
                VaultServerOptions info;
                // A nonzero return code is an error. Here it aborts the page load, while Save
                // shows the same kind of error as a message instead.
                int rv = VaultAdminServiceSystem.ListServerOptions(false, out info);
                if (rv != 0)
                    throw new Exception("An error occurred loading Server Options: " + Helpers.ErrorMessage(rv));

                TextBoxPathToLogFile.Text = info.LogFilePath;

                // Only level 0 selects the first entry; any other value, for example 2, selects
                // the second entry.
                if (info.LogLevel == 0)  // Warning
                    DropDownListLogLevel.SelectedIndex = 0;
                else // Verbose
                    DropDownListLogLevel.SelectedIndex = 1;

                // Archive codes 1, 2 and 4 map to dropdown indexes 1, 2 and 3. Any other code,
                // such as 0 or 3, falls to index 0, and only in that case is the stored
                // overwrite-on-startup flag shown.
                switch (info.LogArchiveNumeric)
                {
                    case 1:  // Overwrite on Weekly
                        DropDownListArchivePeriod.SelectedIndex = 1;
                        CheckBoxOverwriteOnStartup.Checked = false;	// grayed out anyway
                        CheckBoxOverwriteOnStartup.Enabled = false;
                        break;

                    case 2: // Overwrite on Monthly
                        DropDownListArchivePeriod.SelectedIndex = 2;
                         CheckBoxOverwriteOnStartup.Checked = false;	// grayed out anyway
                         CheckBoxOverwriteOnStartup.Enabled = false;
                        break;

                    case 4: // Overwrite on Yearly
                        DropDownListArchivePeriod.SelectedIndex = 3;
                        CheckBoxOverwriteOnStartup.Checked = false;	// grayed out anyway
                        CheckBoxOverwriteOnStartup.Enabled = false;
                        break;

                    default:  // Never overwrite
                        DropDownListArchivePeriod.SelectedIndex = 0;
                        CheckBoxOverwriteOnStartup.Enabled = true;
                        CheckBoxOverwriteOnStartup.Checked = info.OverwriteLogOnStartup;
                        break;
                }

                CheckBoxUseReverseDNS.Checked = info.LogReverseDNSLookup;  // show reverse DNS information
            }
        }

        protected void DropDownListArchivePeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 means no periodic archiving, so the checkbox becomes usable again, but it
            // stays unchecked if an earlier period choice cleared it.
            if (DropDownListArchivePeriod.SelectedIndex == 0)
            {
                CheckBoxOverwriteOnStartup.Enabled = true;
                return;
            }

            // archiving by period turns off overwriting on startup
            CheckBoxOverwriteOnStartup.Checked = false;
            CheckBoxOverwriteOnStartup.Enabled = false;
        }

        private void Save(bool force)
        {
            try
            {
                int rv;
                // get current settings
                VaultServerOptions opt;
                
                // Reads the current options again so that settings this page does not edit keep
                // their server values when the whole object is written back.
                rv = VaultAdminServiceSystem.ListServerOptions(false, out opt);
                if (rv != 0)
                {
                    ShowErrorMessage("An error occured: " + Helpers.ErrorMessage(rv));
                    return;
                }

                // update with any changed settings
                opt.LogFilePath = TextBoxPathToLogFile.Text;
                // Stores the dropdowns' displayed texts rather than their indexes, so those item
                // texts are what the options object receives.
                opt.LogLevelString = DropDownListLogLevel.Text;
                opt.LogArchive = DropDownListArchivePeriod.Text;
                opt.LogReverseDNSLookup = CheckBoxUseReverseDNS.Checked;  // enable/disable reverse DNS lookup in logs
                opt.OverwriteLogOnStartup = CheckBoxOverwriteOnStartup.Checked;

                // On the first click this jumps straight to the catch block, so SetServerOptions
                // is skipped and nothing is saved yet.
                if (!force)
                    throw new WarnAboutSessions();

                rv = VaultAdminServiceSystem.SetServerOptions(opt);
                if (rv != 0)
                    ShowErrorMessage("An error occured: " + Helpers.ErrorMessage(rv));
                else
                {
                    ShowFeedbackMessage(FeedbackMessageType.Success, "The settings have been saved.");
                }
            }
            catch (WarnAboutSessions)
            {
                // View 1 is the confirmation view, whose OK and Cancel buttons lead to
                // ButtonOK_Click or ButtonCancel_Click.
                MultiViewLogging.ActiveViewIndex = 1;
            }
        }

        // Confirmation dialog
        private class WarnAboutSessions : System.Exception
        {
            /// <summary>
            /// Carries no data; it exists only to be thrown and caught inside Save to reach the
            /// confirmation view.
            /// </summary>
            public WarnAboutSessions()
            { }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            Save(false);
        }

        protected void ButtonOK_Click(object sender, EventArgs e)
        {
            // switch to information
            Save(true);
            MultiViewLogging.ActiveViewIndex = 0;
        }

        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            // switch to information
            MultiViewLogging.ActiveViewIndex = 0;
        }


    }
}
