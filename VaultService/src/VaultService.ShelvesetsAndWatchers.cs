using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultServiceSQL;
using VaultWebLib;

namespace VaultService {
    /// <summary>
    /// Summary description for VaultService
    /// </summary>
#if VAULTSERVICE3_ATTRIBUTES // the service attributes are built from VaultService.cs
    [WebService(Namespace="http://www.dorlaren.com/schemas/vault")]
    [WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
#endif
    public partial class VaultService : System.Web.Services.WebService 
    {
#if VAULTSERVICE3_ATTRIBUTES // _authHdr is built from VaultService.cs
        public VaultAuth _authHdr;
#endif

        #region Stream Manipulation Calls
        /// <summary>
        /// Begins a download with label ID instead of version ID 
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Begin a data download for a file found in a label.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int BeginDownloadLabelFiles(int nRepID, string strPathToLabelItem, long nLabelID, ref VaultRequestGetFile[] requests, ref string strDownloadID) 
        {
            int nRet = VaultServiceAPILib.VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            lock (Session["BeginDownload"])
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "Beginning label file download");

                try
                {
                    VaultServiceSystem.ValidateToken(_authHdr);
                }
                catch (VaultAuthException e)
                {
                    string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                    throw new VaultSoapException(e.StatusCode);
                }

                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

                nRet = 2100;
                VaultIntDnld handler = (VaultIntDnld)Session["Download"];

                if (null == handler)
                {
                    // no handler pending
                    // get current user
                    int nUserID = VaultServiceAPISystem.GetSessionUserID();

                    // create a new download handler here
                    nRet = VaultServiceAPI.PrepareGetLabelFiles(nUserID, nRepID, strPathToLabelItem, nLabelID, 
                        requests, out strDownloadID, out handler);

                    // if immediately successful, store the download handler
                    if (nRet == VaultError.Success)
                    {
                        Session["Download"] = handler;
                    }
                }
                else
                {
                    // handler already in use; error
                    string errMessage = VaultServiceAPISystem.GetErrorString(VaultServiceAPIError.WORKER_THREAD_INUSE);
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                    throw new VaultSoapException(VaultServiceAPIError.WORKER_THREAD_INUSE);
                }

                VaultLogEntryType logType = (nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR);

                foreach (VaultRequestGetFile request in requests)
                {
                    string logMessage = request.GetType().ToString() + VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11) 
                        + VaultServiceAPISystem.GetErrorString(request.Response.Status);
                    VaultServiceAPISystem.LogMessage(logType, logMessage);
                }
                VaultServiceAPISystem.LogMessage(logType, VaultServiceAPISystem.GetLogEvent("BeginDownloadLabelFiles") 
                    + VaultServiceAPISystem.GetErrorString(nRet));
            }
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");
            return (nRet);
        }
        #endregion

        #region File Versioning Calls

        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Get a folder's entry list")]
        public int FindVersionsByCRCs(int nRepID, ref VaultVersionByCRCRequest[] requests)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;
            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");
            int nUserID = VaultServiceAPISystem.GetSessionUserID();
            // call the business logic
            nRet = VaultServiceAPI.FindVersionsByCRCs(nUserID, nRepID, ref requests);

            // log
            strLogMessage = VaultServiceAPISystem.GetLogEvent("FindVersionsByCRCs")
                + VaultServiceAPISystem.GetErrorString(nRet);

            VaultLogEntryType level;
            if(nRet == VaultError.Success)
            {
                level = VaultLogEntryType.INFO;
            }
            else
            {
                level = VaultLogEntryType.ERROR;
            }
                
            VaultServiceAPISystem.LogMessage(level, strLogMessage);

            if ( nRet != 0 ) 
            {
                throw new VaultSoapException(nRet);
            }
            else
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");
            }

            return nRet;
        }

        #endregion

        #region Blame Call
        /// <summary>
        /// Generates a view of the file which marks up changes with the
        /// version in which they first appeard.
        /// </summary>
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Generate a view of the file which marks the changes with the version in which they first appeard.")]
        public int Blame(int nRepID, string path, long startVersion, 
            long endVersion, ref VaultBlameNode[] blames ) 
        {
            String strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }
            
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            ArrayList blameOut = new ArrayList();
            try
            {
                nRet = VaultServiceAPI.Blame(nRepID, nUserID, path, ref startVersion, ref endVersion, ref blameOut);
            }
            catch (Exception e)
            {
                VaultServiceAPISystem.LogException(e);
                throw;
            }

            if( nRet == 0)
                blames = (VaultBlameNode[])blameOut.ToArray( typeof(VaultBlameNode) );

            strLogMessage = VaultServiceAPISystem.GetLogEvent("Blame") 
                + VaultServiceAPISystem.GetErrorString(nRet);

            VaultLogEntryType level;
            if(nRet == VaultError.Success)
            {
                level = VaultLogEntryType.INFO;
            }
            else
            {
                level = VaultLogEntryType.ERROR;
            }

            VaultServiceAPISystem.LogMessage(level, strLogMessage);

            if ( nRet != 0 ) 
            {
                throw new VaultSoapException(nRet);
            }
            else
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");
            }

            return nRet;
        }
        #endregion Blame Call

        #region Watches
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Subscribe to watch changes to an item.")]
        public int SubscribeWatcher(int nRepID, string strPath, VaultWatcherType watcherType)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            // get the current user ID
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            // call the business logic
            nRet = VaultServiceAPI.SubscribeWatcher(nRepID, nUserID, strPath, watcherType);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned " +
                VaultServiceAPISystem.GetErrorString(nRet);

            VaultLogEntryType level;
            if(nRet == VaultError.Success)
            {
                level = VaultLogEntryType.INFO;
            }
            else
            {
                level = VaultLogEntryType.ERROR;
            }
            
            VaultServiceAPISystem.LogMessage(level, strLogMessage);

            if ( nRet != 0 ) 
            {
                throw new VaultSoapException(nRet);
            }
            else
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");
            }
            
            return nRet;
        }

        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Subscribe to watch changes to an item.")]
        public int UnsubscribeWatcher(long objID, VaultWatcherType watcherType)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            // get the current user ID
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            // call the business logic
            nRet = VaultServiceAPI.UnsubscribeWatcher(nUserID, objID, watcherType);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned " +
                VaultServiceAPISystem.GetErrorString(nRet);

            VaultLogEntryType level;
            if(nRet == VaultError.Success)
            {
                level = VaultLogEntryType.INFO;
            }
            else
            {
                level = VaultLogEntryType.ERROR;
            }
            
            VaultServiceAPISystem.LogMessage(level, strLogMessage);

            if ( nRet != 0 ) 
            {
                throw new VaultSoapException(nRet);
            }
            else
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");
            }

            return nRet;
        }

        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "List watchers for a repository.")]
        public int ListWatchers(int nRepID, ref VaultWatcher[] watchers)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

			// get the current user ID
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// call the business logic
            nRet = VaultServiceAPI.ListWatchers(nRepID, nUserID, ref watchers);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned " 
                + VaultServiceAPISystem.GetErrorString(nRet);

            VaultLogEntryType level;
            if(nRet == VaultError.Success)
            {
                level = VaultLogEntryType.INFO;
            }
            else
            {
                level = VaultLogEntryType.ERROR;
            }

            VaultServiceAPISystem.LogMessage(level, strLogMessage);

            if ( nRet != 0 ) 
            {
                throw new VaultSoapException(nRet);
            }
            else
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");
            }

            return nRet;
        }
        #endregion

        #region Security

        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Get the public key for the server.")]
        public int GetPublicKey(ref byte[] publicKey, ref byte[] exponent)
        {
            return (VaultServiceAPISystem.GetPublicKey(ref publicKey, ref exponent));
        }
        #endregion

        #region Shelving

        /// <summary>
        /// Add a new shelve set or update an existing one
        /// </summary>
        /// <returns>call status</returns>
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Add a new shelve set or update an existing one")]
        public int BeginSaveShelveSet(ShelvesetDetails ss, bool bReplace, out string strShelveID)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            strShelveID = null;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }
            
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            // checks and balances
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, String.Format("{0} beginning shelve operation", MethodBase.GetCurrentMethod().Name));
            try
            {
                VaultLoginInfo vinfo = VaultLoginInfo.Current;
            }
            catch (NoLoginInfoException)
            {
                nRet = VaultServiceAPIError.SERVER_APP_ERROR;
                strLogMessage = VaultServiceAPISystem.GetErrorString(nRet);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
                throw new VaultSoapException(nRet);
            }

            // Allocate a request ID
            VaultIntShelve handler = (VaultIntShelve)Session["SessionShelve"];
            if (null == handler)
            {
                try
                {  // call the business logic
                    nRet = VaultServiceAPI.BeginSaveShelveSet(ss, bReplace, out handler);

                    if (0 == nRet)
                    {
                        Session["SessionShelve"] = handler;
                        strShelveID = handler.ShelveSessionID;
                    }
                    else
                        throw new VaultSoapException(nRet);
                }
                catch (Exception e)
                {
                    strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " +
                        String.Format("Critical Error!\n{0}\n{1}", e.Message, e.StackTrace);

                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
                    throw;
                }
                finally
                {
                    // log
                    VaultLogEntryType level = (nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR);
                    strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
                    VaultServiceAPISystem.LogMessage(level, strLogMessage);
                }
            }
            else
            {
                nRet = 1311;
                strLogMessage = VaultServiceAPISystem.GetErrorString(nRet);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
                throw new VaultSoapException(nRet);
            }

            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
            VaultServiceAPISystem.LogMessage(nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR, strLogMessage);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");

            return nRet;
        }

        /// <summary>
        /// Add a new shelve set or update an existing one
        /// </summary>
        /// <returns>call status</returns>
        [WebMethod(EnableSession = true, Description = "Add a new shelve set or update an existing one")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int EndSaveShelveSet(string strShelveID, out long ssid)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            ssid = 0;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            VaultIntShelve handler = null;

            lock (Session)
            {
                handler = (VaultIntShelve)Session["SessionShelve"];
                Session.Remove("SessionShelve");
            }

            if (null != handler && handler.ShelveSessionID == strShelveID)
            {
                try
                {  // call the business logic
                    nRet = VaultServiceAPI.EndSaveShelveSet(handler, nUserID, out ssid);
                }
                catch (VaultDbException e)
                {
                    nRet = e.StatusCode;
                    strLogMessage = VaultServiceAPISystem.GetErrorString(nRet);
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
                    throw new VaultSoapException(nRet);
                }
                catch (Exception e)
                {
                    nRet = 1;
                    strLogMessage = "Critical Error! " + e.Message + Environment.NewLine + e.StackTrace;
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);

                    // Assume we may have interrupted a multi-command transaction on the
                    // sqlns dedicated socket, and flush the cached server for this repository.
                    VaultTreeManager manager = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
                    manager.FlushRepositoryFromCache(handler.RepID);
                    throw new VaultSoapException(nRet);
                }
                finally
                {
                    // log
                    VaultLogEntryType level = (nRet == VaultError.Success) ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR;
                    strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
                    VaultServiceAPISystem.LogMessage(level, strLogMessage);

                    handler.Dispose();
                    handler = null;
                }
            }
            else
            {
                // invalid handler
                if (handler != null)
                {
                    lock (Session)
                    {
                        Session["SessionShelve"] = handler;
                    }
                }
                nRet = 1312;
                strLogMessage = VaultServiceAPISystem.GetErrorString(nRet);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
                throw new VaultSoapException(nRet);
            }

            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
            VaultServiceAPISystem.LogMessage(nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR, strLogMessage);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");

            return nRet;
        }

        /// <summary>
        /// Delete a shelveset by name
        /// </summary>
        /// <param name="userid">current user id</param>
        /// <param name="repid">repository id</param>
        /// <returns>call status</returns>
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Delete shelveset")]
        public int DeleteShelveSet(int userid, int repid, string strShelveSetName)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            // the current user is the one the session was authenticated as
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            nRet = VaultServiceAPI.DeleteShelveSet(nUserID, repid, strShelveSetName);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
            VaultServiceAPISystem.LogMessage(nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR, strLogMessage);
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");

            return nRet;
        }

        /// <summary>
        /// Retrieve a list of this user's shelvesets
        /// </summary>
        /// <param name="userid">userid to look shelvesets for</param>
        /// <param name="repid">repository id</param>
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Retrieve a list of this user's shelvesets")]
        public int GetShelveSetList(int userid, int repid, ref ShelvesetSummary[] ssSummaries)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");
            nRet = VaultServiceAPI.GetShelveSetList(userid, repid, ref ssSummaries);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
            VaultServiceAPISystem.LogMessage(nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR, strLogMessage);
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");

            return nRet;
        }

        /// <summary>
        /// Rename a shelveset
        /// </summary>
        /// <param name="userid">current user id</param>
        /// <param name="repid">repository id</param>
        /// <param name="strNewName">new shelveset name</param>
        /// <returns>call status</returns>
        [WebMethod(EnableSession = true, Description = "Rename an existing shelveset")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int RenameShelveSet(int userid, int repid, string strShelveSetName, string strNewName, ref ShelvesetSummary ssSummary)
        {
            string strLogMessage = null;
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            // the current user is the one the session was authenticated as
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            nRet = VaultServiceAPI.RenameShelveSet(nUserID, repid, strShelveSetName, strNewName, ref ssSummary);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
            VaultServiceAPISystem.LogMessage(nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR, strLogMessage);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");

            return nRet;
        }

        /// <summary>
        /// Get shelveset details
        /// </summary>
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true, Description = "Get shelveset details")]
        public int GetShelveSetDetails(int userid, int repid, string strShelveSetName, ref ShelvesetDetails ssDetails)
        {
            string strLogMessage = null;
            int authUserID = VaultServiceAPISystem.GetSessionUserID();
            int nRet = VaultServiceAPIError.SERVER_INTERNAL_ERROR;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                string errMessage = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, errMessage);
                throw new VaultSoapException(e.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " started.");

            nRet = VaultServiceAPI.GetShelveSetDetails(authUserID, userid, repid, strShelveSetName, ref ssDetails);

            // log
            strLogMessage = MethodBase.GetCurrentMethod().Name + " returned: " + VaultServiceAPISystem.GetErrorString(nRet);
            VaultServiceAPISystem.LogMessage(nRet == VaultError.Success ? VaultLogEntryType.INFO : VaultLogEntryType.ERROR, strLogMessage);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFO, "ASMX: " + MethodBase.GetCurrentMethod().Name + " finished.");

            return nRet;
        }
        #endregion
    }
}
