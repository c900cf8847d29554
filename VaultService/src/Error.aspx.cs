/*
 * Logs the last server error and shows its HTML-encoded message, unwrapping an
 * HttpUnhandledException to its inner exception when one is present.
 */
using System;

using VaultServiceBase;

namespace VaultService
{
    public partial class Error : VaultWebLib.VaultPage
    {
        #region Web Event Handlers
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Exception ex = Server.GetLastError();
                // With no last error, ex is null and the else path throws, so control lands in the
                // catch below.
                if (ex is System.Web.HttpUnhandledException && ex.InnerException != null)
                {
                    VaultLogManager.Instance.LogException(ex.InnerException);
                    LabelErrorMessage.Text = Server.HtmlEncode(ex.InnerException.Message);
                }
                else
                {
                    VaultLogManager.Instance.LogException(ex);
                    LabelErrorMessage.Text = Server.HtmlEncode(ex.Message);
                }
            }
            catch (Exception exc)
            {
                VaultLogManager.Instance.LogMessage(VaultLogEntryType.VAULTLOGENTRYTYPE_FATAL, "Error.aspx page generated an exception!: " + exc.Message);
            }
            finally
            {
                // The error is cleared in finally, so it is dropped even when logging or display
                // fails.
                Server.ClearError();
            }
        }
        #endregion
    } // end class Error
} // end namespace VaultService
