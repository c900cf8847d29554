namespace VaultLib
{
   /// <summary>
   /// Texts for the status codes the server returns (in its replies or in its SOAP faults).
   /// </summary>
   public class SoapExceptions
   {
      /// <summary>The call succeeded.</summary>
      public const int SOAP_error_ok = Vault.erOK;
      /// <summary>The login succeeded, but the password must be changed.</summary>
      public const int SOAP_error_password_no_match = Vault.erPasswordNeedsReset;
      /// <summary>More full users are active than the licences allow.</summary>
      public const int SOAP_error_users_exceed_flex = VaultServiceCodes.WARNING_OVERLIMIT;
      /// <summary>More web-only users are active than the licences allow.</summary>
      public const int SOAP_error_webusers_exceed_flex = VaultServiceCodes.WARNING_OVERLIMIT_SERVER;
      /// <summary>The licence has expired.</summary>
      public const int SOAP_error_bad_license = VaultServiceCodes.WARNING_EXPIRED;

      /// <summary>
      /// The status code a server SOAP fault carries: its message holds the code and " : " (as the
      /// server's VaultSoapException writes it); -1 when ex carries none.
      /// </summary>
      public static int GetSoapExceptionStatusCodeInt(System.Exception ex)
      {
         int nCode;
         string strMsg = (ex != null) ? ex.Message : null;
         if (strMsg != null)
         {
            int nEnd = strMsg.IndexOf(" : ");
            string strCode = (nEnd >= 0) ? strMsg.Substring(0, nEnd) : strMsg;
            int nStart = strCode.LastIndexOf("--> ");
            if (nStart >= 0)
               strCode = strCode.Substring(nStart + 4);
            // the fault's message may start with the exception's type name and ": " (as under Mono)
            strCode = strCode.Trim();
            strCode = strCode.Substring(strCode.LastIndexOf(' ') + 1);
            if (int.TryParse(strCode, out nCode))
               return nCode;
         }
         return -1;
      }

      /// <summary>
      /// The text of a server SOAP fault: the text of its status code, or the fault's message
      /// when it carries no code.
      /// </summary>
      public static string GetSoapExceptionErrorMessage(System.Exception ex)
      {
         int nCode = GetSoapExceptionStatusCodeInt(ex);
         if (nCode != -1)
            return GetSoapExceptionMessage(nCode);
         return (ex != null) ? ex.Message : string.Empty;
      }
      /// <summary>The texts of the status codes: the server's VaultErrors resource, keyed by the code.</summary>
      private static readonly System.Resources.ResourceManager _rmErrors = new System.Resources.ResourceManager("VaultLib.VaultErrors", typeof(SoapExceptions).Assembly);

      /// <summary>
      /// The text of a server status code, for a message to the user or the log.
      /// </summary>
      public static string GetSoapExceptionMessage(int nStatusCode)
      {
         string strText = _rmErrors.GetString(nStatusCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
         return (strText != null) ? strText : string.Format("The server refused the request (status {0}).", nStatusCode);
      }

      /// <summary>How often AsyncRetry tries a call before it lets the call's exception through.</summary>
      public const int AsyncRetryCount = 3;

      /// <summary>
      /// Runs fnCall and returns its status; a call that throws (for instance while a parallel
      /// request holds the data it needs) is tried again after a short pause, up to
      /// AsyncRetryCount times in all, and the last try's exception is thrown.
      /// </summary>
      public static int AsyncRetry(System.Func<int> fnCall)
      {
         for (int nTry = 1; ; nTry++)
         {
            try
            {
               return fnCall();
            }
            catch (System.Exception) when (nTry < AsyncRetryCount)
            {
               System.Threading.Thread.Sleep(100 * nTry);
            }
         }
      }
   }
}
