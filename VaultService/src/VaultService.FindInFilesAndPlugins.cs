using System;
using System.ComponentModel;
using System.Web;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using VaultLib;
using VaultServiceAPILib;
using System.Collections.Generic;
using VaultServiceBase;

namespace VaultService
{
#if VAULTSERVICE4_REPEATS // attributes (another XML namespace), _authHdr and components are built from VaultService.cs
    [WebService(Namespace = "http://www.vendor.example/schemas/vault"), WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
#endif
    public partial class VaultService : System.Web.Services.WebService
    {
#if VAULTSERVICE4_REPEATS
        public VaultAuth _authHdr;

        private System.ComponentModel.IContainer components = null;
#endif

        
        [WebMethod(EnableSession=true, Description="Begin process of downloading a shelved file or files"), SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int
		BeginDownloadShelvedFiles
			(
			int repid,
			long ssid,
			ref VaultRequestGetShelvedFile[] requests,
			ref string strDownloadID
			)
		{
			// Stays V_UNKNOWN_ERROR only if nothing below assigns it. Every path that reaches the
			// return has replaced it.
			int		resultCode = (int)VaultStatus.V_UNKNOWN_ERROR;
			string	methodName = String.Empty;
			// Locks on the session entry "BeginDownload", which must already exist, since locking
			// a null reference throws. The lock makes the check of Session["Download"] and its
			// later assignment one step, so two concurrent begin calls in the same session cannot
			// both see null and both prepare a download.
			lock( this.Session["BeginDownload"] )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, "Beginning shelved file download");
				try
				{
					VaultServiceSystem.ValidateToken( _authHdr );
				}
				catch (VaultAuthException ex)
				{
					string msg = VaultServiceAPISystem.GetErrorString(ex.StatusCode );
					VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
					throw new VaultSoapException( ex.StatusCode );
				}

				int logLevel = VaultServiceAPISystem.GetLogLevel();
				if ( logLevel == 1 )
				{
					methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, "ASMX: {0} started.", methodName );
				}

				resultCode = (int)VaultStatus.V_INITIALIZE_GET_FILE_ERROR;
				VaultIntDnld dnldObj = (VaultIntDnld)this.Session["Download"];
				// Only one prepared download is kept per session. While Session["Download"] holds
				// an object, every new begin call fails with V_INITIALIZE_GET_FILE_ERROR instead
				// of replacing it.
				if ( dnldObj == null )
				{
					int userID = VaultServiceAPISystem.GetSessionUserID();
					try 
					{
						// The two flags differ from the external-file call (true, false here;
						// false, true there), and they are what tells PrepareGetFiles which kind
						// of request it is getting. The typed array is passed as object[] through
						// array covariance, so it is the same array the client gets back through
						// ref.
						resultCode = VaultServiceAPI.PrepareGetFiles( userID, repid, (object[])requests, true, false, ref strDownloadID, ref dnldObj );
						if ( resultCode == (int)VaultStatus.V_OK )
						{
							// The download object is stored only on V_OK. On any other code the
							// session stays empty, and the client can call begin again.
							this.Session["Download"] = dnldObj;
						}
					}
					catch ( VaultBuildTreeException ex )
					{
						string msg = VaultServiceAPISystem.GetErrorString(ex.StatusCode );
						VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
						throw new VaultSoapException( ex.StatusCode );
					}
					catch ( VaultDbException ex )
					{
						string msg = VaultServiceAPISystem.GetErrorString(ex.StatusCode );
						VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
						throw new VaultSoapException( ex.StatusCode );
					}
				}
				else
				{
					string msg = VaultServiceAPISystem.GetErrorString( (int)VaultStatus.V_INITIALIZE_GET_FILE_ERROR );
					VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
					throw new VaultSoapException( (int)VaultStatus.V_INITIALIZE_GET_FILE_ERROR );
				}
			
				// Right-aligns the event word to 11 characters so the per-file lines form a
				// column. For example, an 8-character word gets three leading spaces.
				string logEvent = VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11);
				VaultLogEntryType logType = ( resultCode == (int)VaultStatus.V_OK )
					? VaultLogEntryType.Information
					: VaultLogEntryType.Error;
				// Each element must be a VaultRequestGetFile with a non-null Response. Otherwise
				// the cast or the Status read throws inside the lock after the download may
				// already be stored. A null requests array also throws here.
				foreach ( VaultRequestGetFile file in requests )
				{
					VaultServiceAPISystem.LogMessage(logType, "{0}{1}{2}",file.GetType().ToString(), logEvent, VaultServiceAPISystem.GetErrorString(file.Response.Status));
				}

				// When logging is not at level 1, the method name is fetched only when it is
				// needed for the result line, so successful calls skip the reflection cost.
				if ( methodName.Length == 0 )
				{
					if ( logType == VaultLogEntryType.Error || logLevel == 1 )
					{
						methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					}
				}
				VaultServiceAPISystem.LogMessage( logType, "{0}{1}{2}", methodName, logEvent, VaultServiceAPISystem.GetErrorString( resultCode ) );

			}	// end lock

			// Logged outside the lock. When the name was never fetched, this line carries an empty
			// name.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, "ASMX: {0} finished.", methodName );
			return resultCode;
		}

		/// <summary>
		/// This method has no Required header flag and no catch around the API call, so database or
		/// tree exceptions pass to the SOAP layer unchanged.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get the information for an object that was imported from another Version Control product.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In)]
		public int GetExternalProperties(int nRepID, string path, out VaultItemExternInfo externInfo)
		{
			string	strError = null;
			int		nResultCode = (int)VaultStatus.V_UNKNOWN_ERROR;
 
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ex)
			{
				strError = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strError);
				throw new VaultSoapException(ex.StatusCode);
			}
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// The session user is read after the token check, so the session is known to be
			// authenticated before the lookup.
			int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();
			nResultCode = VaultServiceAPI.GetExternalProperties(nRepID, nSessionUserID, path, out externInfo);

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return nResultCode;
		}

		
		[WebMethod(EnableSession=true, Description="Get the information for an object that was imported from another Version Control product.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In)]
		public int QueryExternalHistory(int nRepID, string path, out VaultExternalHistoryItem[] historyResults )
		{
			string	strError = null;
			int		nResultCode = (int)VaultStatus.V_UNKNOWN_ERROR;
 
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ex)
			{
				strError = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strError);
				throw new VaultSoapException(ex.StatusCode);
			}
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();
			nResultCode = VaultServiceAPI.QueryExternalHistory(nRepID, nSessionUserID, path, out historyResults);

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return nResultCode;
		}

		[WebMethod(EnableSession=true, Description="Begin process of downloading a shelved file or files"), SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int
		BeginDownloadExternalFiles
			(
			int repid,
			ref VaultRequestGetExternalFile[] requests,
			ref string strDownloadID
			)
		{
            int result = (int)VaultStatus.V_UNKNOWN_ERROR;
			string strCallingMethodName=string.Empty;
            // The session entry "BeginDownload" must already be set, because lock on a null
            // reference throws ArgumentNullException before any logging or token check. Both
            // download-begin methods lock the same object, so within one session they run one at a
            // time.
            lock (Session["BeginDownload"])
            { 
			string strLogText = "Beginning external file download";
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, strLogText);
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ex)
			{
				string msg = VaultServiceAPISystem.GetErrorString(ex.StatusCode );
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, msg );
				throw new VaultSoapException(ex.StatusCode );
			}

			int logLevel = VaultServiceAPISystem.GetLogLevel();
			if (logLevel == 1)
			{
				strCallingMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, "ASMX: {0} started.", strCallingMethodName );

			}

            // Preset so that a failure inside PrepareGetFiles without an exception still reports
            // an initialisation error.
            result = (int)VaultStatus.V_INITIALIZE_GET_FILE_ERROR;
            VaultIntDnld dnldObj = (VaultIntDnld) Session["Download"];
            if (dnldObj == null)
            {
                int userID = VaultServiceAPISystem.GetSessionUserID();
                try
                {
                    // The flag pair is reversed from the shelved call, which selects
                    // external-source preparation.
                    result = VaultServiceAPI.PrepareGetFiles(userID, repid, (object[])requests, false, true, ref strDownloadID, ref dnldObj);

                    if (result == (int)VaultStatus.V_OK)
                    {
                        Session["Download"] = dnldObj;
                    }
				}
				catch ( VaultBuildTreeException ex )
				{
					string msg = VaultServiceAPISystem.GetErrorString(ex.StatusCode );
					VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
					throw new VaultSoapException( ex.StatusCode );
				}
				catch ( VaultDbException ex )
				{
					string msg = VaultServiceAPISystem.GetErrorString(ex.StatusCode );
					VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
					throw new VaultSoapException( ex.StatusCode );
				}
			}
			else
			{
				string msg = VaultServiceAPISystem.GetErrorString( (int)VaultStatus.V_INITIALIZE_GET_FILE_ERROR );
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, msg );
				throw new VaultSoapException( (int)VaultStatus.V_INITIALIZE_GET_FILE_ERROR);
			}

			VaultLogEntryType				logType = result == (int) VaultStatus.V_OK ? VaultLogEntryType.Information : VaultLogEntryType.Error;
			string			logEvent = VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11);

			// Logs the status of every request even when the overall result is not V_OK, so
			// individual failures can be traced.
			foreach (VaultRequestGetFile file in requests)
			{
				VaultServiceAPISystem.LogMessage(logType, "{0}{1}{2}", file.GetType().ToString(),logEvent, VaultServiceAPISystem.GetErrorString(file.Response.Status));
			}

			if (strCallingMethodName.Length == 0)
			{
                if (logType == VaultLogEntryType.Information || logLevel == 1)
				{
					strCallingMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
				}
			}

			VaultServiceAPISystem.LogMessage(logType, "{0}{1}{2}", strCallingMethodName, logEvent, VaultServiceAPISystem.GetErrorString(result));			
		 }
		
	        VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, "ASMX: {0} finished.", strCallingMethodName );
			return result;
		}
		
		[WebMethod(EnableSession=true, Description="Return a list of available integration components."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required=true)]
		public int GetIntegrations(int nRepID, bool bGetActiveOnly, ref string[] integrations)
		{
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ex)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
				throw new VaultSoapException(ex.StatusCode);
			}

			string			strCalledMethod = string.Empty;
			int				nResultCode = (int)VaultStatus.V_UNKNOWN_ERROR;

			int				nLogLevel = VaultServiceAPISystem.GetLogLevel();
			if (nLogLevel == 1)
			{
				strCalledMethod = MethodBase.GetCurrentMethod().Name;
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", strCalledMethod);
			}

            // The out array stays null unless the call succeeds and returns a list. Clients see
            // null both on error and when no list was produced.
            integrations = null;
            List<string> integrationsList = null;


			try
			{
                nResultCode = VaultServiceAPI.GetIntegrations(nRepID, bGetActiveOnly, out integrationsList);
			}
			catch (VaultDbException ex)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
				throw new VaultSoapException(ex.StatusCode);
			}
            
            if (nResultCode == (int)VaultStatus.V_OK && integrationsList != null)
            {
                integrations = integrationsList.ToArray();
            }

			// A success is logged only at log level 1. A failure is always logged, whatever the
			// level.
			if ((nResultCode == (int) VaultStatus.V_OK && nLogLevel == 1) || nResultCode != (int) VaultStatus.V_OK)
			{
				string			strLogEvent = VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11);

				if (strCalledMethod.Length == 0)
				{
					strCalledMethod = MethodBase.GetCurrentMethod().Name;
				}
				VaultLogEntryType	logType = (nResultCode == (int) VaultStatus.V_OK) ? VaultLogEntryType.Information : VaultLogEntryType.Error;
				VaultServiceAPISystem.LogMessage(logType, "{0}{1}{2}", strCalledMethod, strLogEvent, VaultServiceAPISystem.GetErrorString(nResultCode));			
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", strCalledMethod);

			// Non-OK results are turned into a SOAP fault, so a caller that gets a return value
			// always sees V_OK.
			if (nResultCode != (int) VaultStatus.V_OK)
			{
				throw new VaultSoapException(nResultCode);
			}

			return nResultCode;
		}

		
		[WebMethod(EnableSession=true, Description="Save a Merge Branches Merge Marker"), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required=true)]
		public int SaveMergeMarker(int nRepID, long nSrcObjID, string strSrcItemPath, long nTgtObjID, string strTgtItemPath, long nStartVersion, long nEndVersion, out int nMergeMarkerID)
		{
			// Set before the token check so the out parameter has a defined value when
			// authentication fails and the status is returned.
			nMergeMarkerID = -1;
			string	strResult = String.Empty;
			int		nResultCode = (int) VaultStatus.V_UNKNOWN_ERROR;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ex)
			{
				strResult = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strResult);
				// Unlike the other methods, an authentication failure here is returned as a status
				// code and not thrown as a fault.
				return ex.StatusCode;
			}

			string	strCalledMethod = null;
			int logLevel = VaultServiceAPISystem.GetLogLevel();
			// The started, finished and success lines are written only when the level equals 3.
			// strCalledMethod being non-null is what marks that level below.
			if (logLevel == 3)
			{
				strCalledMethod = MethodBase.GetCurrentMethod().Name;
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", strCalledMethod);
			}
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			nResultCode = VaultServiceAPI.SaveMergeMarker(nRepID, nSrcObjID, strSrcItemPath, nTgtObjID, strTgtItemPath, nUserID, nStartVersion, nEndVersion, out nMergeMarkerID);

			// Failures are logged at any level. A success is logged only when the start was
			// logged.
			if (nResultCode != (int)VaultStatus.V_OK || strCalledMethod != null)
			{
				VaultLogEntryType	logType = (nResultCode == (int) VaultStatus.V_OK) ? VaultLogEntryType.Information : VaultLogEntryType.Error;
				VaultServiceAPISystem.LogMessage( logType, "{0} returned: {1}", (strCalledMethod == null) ? MethodBase.GetCurrentMethod().Name : strCalledMethod, VaultServiceAPISystem.GetErrorString(nResultCode) );
				if (strCalledMethod != null)
				{
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", strCalledMethod);
				}
			}


			return nResultCode;
        }

        /// <summary>
        /// Run a search for a string of characters within the provided files.  Returns an array of FindInFilesData objects - one for each file in the query.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Run a search for a string of characters within the provided files.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int FindInFilesByFolder(FindInFilesByFolderQuery q, bool bUseExceptions, out VaultLib.FindInFilesData[] arFifData)
        {
            int nRC = (int)VaultStatus.V_UNKNOWN_ERROR;
            arFifData = null;
            // With bUseExceptions false, every failure comes back as a status code and arFifData
            // stays null.
            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                if (bUseExceptions)
                {
                    throw new VaultSoapException(ex.StatusCode);
                }
                return ex.StatusCode;
            }

            string sMethod = String.Empty;
            int iLogLevel = VaultServiceAPISystem.GetLogLevel();

            if (iLogLevel == 1)
            {
                sMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", sMethod);
            }

            // -1 is kept when the session lookup throws, and the search then runs with that value.
            int nUserID = -1;
            try
            {
                nUserID = VaultServiceAPISystem.GetSessionUserID();
            }
            catch (Exception)
            {
                // we either couldn't cast this, or the user isn't in the session
            }

            //create a new VaultLib.FindInFilesData for each file
            try
            {
                // The same FindInFiles call serves both query types. The overload is chosen by the
                // type of q.
                nRC = VaultServiceAPI.FindInFiles(nUserID, q, true, out arFifData);
            }
            catch (VaultDbException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                if (bUseExceptions)
                    throw new VaultSoapException(ex.StatusCode);
                else
                    nRC = ex.StatusCode;
            }

            // A success is logged only at level 1. Failures are always logged.
            if ((nRC == (int)VaultStatus.V_OK && iLogLevel == 1) || nRC != (int)VaultStatus.V_OK)
            {
                string sLogEvent = VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11);
                if (sMethod.Length == 0)
                {
                    sMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                }
                VaultLogEntryType logType = (nRC == (int)VaultStatus.V_OK) ? VaultLogEntryType.Information : VaultLogEntryType.Error;
                VaultServiceAPISystem.LogMessage(logType, "{0}{1}{2}", sMethod, sLogEvent, VaultServiceAPISystem.GetErrorString(nRC));
            }
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", sMethod);
            // Checked after the finished line so the log is complete before the fault is raised.
            if (bUseExceptions && nRC != (int)VaultStatus.V_OK)
                throw new VaultSoapException(nRC);

            return nRC;
        }

        [WebMethod(EnableSession = true, Description = "Run a search for a string of characters within the provided files.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int FindInFilesByFileList(FindInFilesByFileListQuery q, bool bUseExceptions, out VaultLib.FindInFilesData[] arFifData)
        {
            int nRC = (int)VaultStatus.V_UNKNOWN_ERROR;
            arFifData = null;
            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                if (bUseExceptions)
                {
                    throw new VaultSoapException(ex.StatusCode);
                }
                return ex.StatusCode;
            }

            string sMethod = String.Empty;
            int iLogLevel = VaultServiceAPISystem.GetLogLevel();

            if (iLogLevel == 1)
            {
                sMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} started.", sMethod);
            }

            int nUserID = -1;
            try
            {
                nUserID = VaultServiceAPISystem.GetSessionUserID();
            }
            catch (Exception)
            {
                // we either couldn't cast this, or the user isn't in the session
            }

            //create a new VaultLib.FindInFilesData for each file
            try
            {
                nRC = VaultServiceAPI.FindInFiles(nUserID, q, true, out arFifData);
            }
            catch (VaultDbException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                if (bUseExceptions)
                    throw new VaultSoapException(ex.StatusCode);
                else
                    nRC = ex.StatusCode;
            }

            if ((nRC == (int)VaultStatus.V_OK && iLogLevel == 1) || nRC != (int)VaultStatus.V_OK)
            {
                string sLogEvent = VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11);
                if (sMethod.Length == 0)
                {
                    sMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                }
                VaultLogEntryType logType = (nRC == (int)VaultStatus.V_OK) ? VaultLogEntryType.Information : VaultLogEntryType.Error;
                VaultServiceAPISystem.LogMessage(logType, "{0}{1}{2}", sMethod, sLogEvent, VaultServiceAPISystem.GetErrorString(nRC));
            }
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: {0} finished.", sMethod);
            if (bUseExceptions && nRC != (int)VaultStatus.V_OK)
                throw new VaultSoapException(nRC);

            return nRC;
        }

        [WebMethod(EnableSession = true, Description = "Get the URL for a named plugin")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int GetPluginURLByName(string strPluginName, out string strURL)
        {
            // Preset to not-found. It is replaced only when the API call returns normally.
            int nRC = (int)VaultStatus.V_PLUGIN_URL_NOT_FOUND;
            // Fetched up front because this method always logs its name, whatever the log level.
            string strMethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                throw new VaultSoapException(ex.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + strMethodName + " started.");

            //do the work
            try
            {
                nRC = VaultServiceAPI.GetPluginURLByName(strPluginName, out strURL);
            }
            catch (VaultDbException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                throw new VaultSoapException(ex.StatusCode);
            }

            // Any non-OK code is thrown here, so the code after this point runs only with V_OK.
            if (nRC != (int)VaultStatus.V_OK)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(nRC));
                throw new VaultSoapException(nRC);
            }

            string sLog = strMethodName + " returned:  " + VaultServiceAPISystem.GetErrorString(nRC);

            VaultServiceAPISystem.LogMessage(nRC == (int)VaultStatus.V_OK ? VaultLogEntryType.Information : VaultLogEntryType.Error, sLog);
            if (nRC != (int)VaultStatus.V_OK)
                throw new VaultSoapException(nRC);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "Admin ASMX: " + strMethodName + " finished.");
            return nRC;
        }        
    }
}
