/*
 * Error page that logs the last server error and shows its message HTML-encoded. When the error is
 * an HttpUnhandledException with an inner exception, the inner one is logged and shown instead. A
 * failure while doing this is caught and logged, and the server error is cleared in all cases.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultServiceBase;
using VaultWebLib;

namespace VaultService.VaultWeb
{
    public class Error : System.Web.UI.Page
    {
        protected Label LabelErrorMessage;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {

                Exception thrownException = Server.GetLastError();

                // HttpUnhandledExceptions don't give us the real exception that occurred, so 
                // unwrap it now.
                if (thrownException is HttpUnhandledException && thrownException.InnerException != null)
                {
                    VaultLogManager.Instance.LogException(thrownException.InnerException);
                    // Encoding makes the message text appear literally instead of being read as
                    // markup.
                    LabelErrorMessage.Text = Server.HtmlEncode(thrownException.InnerException.Message);
                }
                else
                {
                    VaultLogManager.Instance.LogException(thrownException);
                    LabelErrorMessage.Text = Server.HtmlEncode(thrownException.Message);
                }


            }
            catch (Exception x)
            {
                // Errors raised while handling the error are logged as a message only, and the
                // label is left as it was.
                VaultLogManager.Instance.LogMessage(VaultLogEntryType.Error, "Error.aspx page generated an exception!: " + x.Message);
            }
            finally
            {
                // Clearing in finally happens even when logging threw, so the page still renders.
                Server.ClearError();
            }
        }
    }
}	
