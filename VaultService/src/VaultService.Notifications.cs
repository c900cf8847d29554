/*
 * These three SOAP web methods each forward a request to VaultServiceAPI and return its int status
 * code to the client. The first two check the _authHdr SOAP header with ValidateToken before doing
 * any work, log and rethrow an auth failure as a VaultSoapException, and then take the user from
 * the ASP.NET session. GetRepositoryStructureDelta runs without session state and without that
 * header. It passes a client GUID, a description of the requesting host and the shared
 * "TreeManager" object from ApplicationState, and it turns its exceptions into status codes
 * instead of throwing.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultServiceSQL;


namespace VaultService
{
    public partial class VaultService : WebService
    {
        [WebMethod(EnableSession = true,
            Description = "Authenticate with the Vault Notification Server.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In)]
        public int AuthenticateWithNotificationServer(out int nAppNotifyEnabled, out string strNotifyServerURL, out string strAuthTicket)
        {
            // The two out values set here are overwritten by the API call below, which must also
            // assign strNotifyServerURL because it is passed as out.
            strAuthTicket = null;
            nAppNotifyEnabled = -1;
            string strLogMessage = null;
            int nRetval = VaultError.Success;

            try
            {
                // A failed token check ends the call with a SOAP fault carrying the same status
                // code, so the client never receives a return value in that case.
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultLib.VaultAuthException vaexcp)
            {
                strLogMessage = VaultServiceAPISystem.GetErrorString((int)vaexcp.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
                throw new VaultServiceAPILib.VaultSoapException((int)vaexcp.StatusCode);
            }
            // Unlike the other two methods, this one logs its start and finish lines at every log
            // level.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", MethodBase.GetCurrentMethod().Name);

            Int32 nUserID = -1;
            // Any exception while reading the session user is ignored, so the API receives -1 as
            // the user ID in that case.
            try
            {
                nUserID = VaultServiceAPISystem.GetSessionUserID();
            }
            catch {}

            // If there is no current HTTP request, the API receives an empty string rather than
            // null as the client address.
            string strClientHostAddress = String.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                strClientHostAddress = HttpContext.Current.Request.UserHostAddress;
            }

            // Session.SessionID is usable here because EnableSession is true on this method.
            nRetval = VaultServiceAPI.AuthenticateWithNotificationServer(nUserID, Session.SessionID, strClientHostAddress, 
                out nAppNotifyEnabled, out strNotifyServerURL, out strAuthTicket);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", MethodBase.GetCurrentMethod().Name);
            return nRetval;
        }

        [WebMethod(EnableSession = true, Description = "Get notification criteria for a given user's repository")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int GetNotificationCriteriaOptions(int nRepID, out VaultLib.NotificationCriteriaOptions nco)
        {
            nco = null;
            string strLogMessage = string.Empty;

            int nRetval = VaultError.Success;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultLib.VaultAuthException vaexcp)
            {
                strLogMessage = VaultServiceAPISystem.GetErrorString((int)vaexcp.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
                throw new VaultServiceAPILib.VaultSoapException((int)vaexcp.StatusCode);
            }

            string strMethodName = null;
            // The start and finish lines are written only at CompleteDebug level; strMethodName
            // also works as a flag, so the finish line appears only when the start line was
            // written.
            if (VaultServiceAPISystem.GetLogLevel() == (int)VaultLogEntryType.CompleteDebug)
            {
                strMethodName = MethodBase.GetCurrentMethod().Name;
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", strMethodName);
            }

            // This call is not inside a try block, so an exception here reaches the client as a
            // SOAP fault.
            int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();

            nRetval = VaultServiceAPI.GetNotificationCriteriaOptions(nSessionUserID, nRepID, out nco);
            // The log text is the event text for this method followed by the error string for
            // nRetval, and it is logged as Error whenever nRetval is not Success.
            strLogMessage = VaultServiceAPISystem.GetLogEvent("GetNotificationCriteriaOptions");
            strLogMessage += VaultServiceAPISystem.GetErrorString(nRetval);

            VaultServiceAPISystem.LogMessage((nRetval == VaultError.Success) ?
                                             VaultLogEntryType.Information : VaultLogEntryType.Error, strLogMessage);

            if (null != strMethodName)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", strMethodName);
            }

            return nRetval;
        }

        /// <summary>
        /// Method for retrieving a delta describing the repository structure change.
        /// </summary>
        /// <param name="guidSecurityToken">The GUID representing a unique thick cient.</param>
        /// <param name="nRepID">The repository to match up with cached data.</param>
        /// <param name="nBaseRevision">The lower end for changes.  Any items greater than or equal to this revision will be returned as they changed since this time.</param>
        /// <param name="nTargetRevision">The upper end to look for changed items.  Any items with revision id's less than or equal to this number will be returned.</param>
        /// <param name="rd">The structure returned to the caller.</param>
        /// <returns>Returns an enum representing the success or failure of the call.</returns>
        [System.Web.Services.WebMethod(EnableSession = false, Description = "Method for retrieving a delta describing the repository structure change.")]
        public int GetRepositoryStructureDelta(Guid guidSecurityToken, int nRepID, long nBaseRevision, long nTargetRevision,
            out VaultLib.VaultRepositoryDelta rd)
        {
            // This method has no SOAP header check; the caller is identified only by
            // guidSecurityToken, which goes unchecked to the API.
            int nRetval = VaultError.Success;
            rd = null;
            string strMethodName = null;

            if (VaultServiceAPISystem.GetLogLevel() == (int)VaultLogEntryType.CompleteDebug)
            {
                strMethodName = MethodBase.GetCurrentMethod().Name;
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", strMethodName);
            }

            try
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "Getting repository Structure-> Rep ID: {0} Base: {1} Target: {2}",
                    nRepID, nBaseRevision, nTargetRevision);

                // hostInfo stays null without an HTTP request; for a host named "ws1" it becomes
                // "ws1 (" plus the address plus ")", and with no host name just the address in
                // parentheses.
                string hostInfo = null;
                if (HttpContext.Current != null && HttpContext.Current.Request != null)
                {
                    hostInfo = string.Format("{0}({1})", string.IsNullOrEmpty(HttpContext.Current.Request.UserHostName) ? string.Empty : HttpContext.Current.Request.UserHostName + " ",
                        HttpContext.Current.Request.UserHostAddress);
                }
              
                // If the "TreeManager" entry holds another type, the cast throws and the general
                // handler returns VaultError.Exception.
                nRetval = VaultServiceAPI.GetRepositoryTreeDelta(guidSecurityToken, hostInfo, (VaultTreeManager)ApplicationState.Instance["TreeManager"], nRepID, nBaseRevision,
                    nTargetRevision, out rd);

            }
            catch (VaultLib.VaultDbException vdbExcp)
            {
                // Database failures return the exception's own status code, while tree failures
                // below map to one fixed code. The catch clauses go from specific to general so
                // that the Exception handler catches only what is left.
                nRetval = (int)vdbExcp.StatusCode;
                string strLogReason = VaultServiceAPISystem.GetErrorString((int)vdbExcp.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogReason);
            }
            catch (VaultServiceBase.VaultTreeException vte)
            {
                nRetval = VaultError.CouldNotLoadRepositoryStructureDelta;
                VaultServiceAPISystem.LogException(vte);
            }
            catch (Exception excp)
            {
                nRetval = VaultError.Exception;
                VaultServiceAPISystem.LogException(excp);
            }
            finally
            {
                // Because this runs in finally, the finish line is logged even when one of the
                // handlers above has set an error code.
                if (null != strMethodName)
                {
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", strMethodName);
                }
            }

            // On any failure path rd may still be null, so callers should check nRetval before
            // using it.
            return nRetval;
        }

    } // END CLASS DEFINITION VaultService

} // END NAMESPACE VaultService
