/*
 * An ASMX SOAP web service that exposes Vault server operations. Each public web method except the
 * version and login calls first validates the `_authHdr` SOAP header token and reads the session
 * user ID. It then calls into `VaultServiceAPI`, logs "started"/"finished" and result lines
 * through `VaultServiceAPISystem`, and turns nonzero statuses or library exceptions into
 * `VaultSoapException` faults. Per-client state is kept in ASP.NET `Session` slots
 * ("TransactionID", "SessionAdmin", "Download"), so methods that touch it run with
 * `EnableSession=true`. `Login` must come first: it produces the auth token that later calls send
 * back in the header, and `Logout` ends that session.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Reflection;
using System.Diagnostics;
using VaultLib;
using VaultServiceSQL;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService
{
	[
	    WebService(Namespace = "http://www.dorlaren.com/schemas/vault"),
        WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)
	]

	public partial class VaultService : System.Web.Services.WebService
	{
		/// <summary>
		/// This is a member of the class can be passed in as a web service prop. 
		/// Obviously we use this to authenticate clients.
		/// </summary>
		public VaultAuth _authHdr;

		/// <summary>
		/// The designer pattern calls `InitializeComponent` from the constructor; that method is
		/// empty here, so constructing the service sets up no state of its own.
		/// </summary>
		public VaultService()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}
		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
		
		/// <summary>
		/// This method does nothing.  It's here to make visual studios happy
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Cleans up.
		/// </summary>
		/// <param name="disposing">true to release the designer components</param>
		protected override void Dispose( bool disposing )
		{
			// `components` is checked for null because no designer container is created in
			// `InitializeComponent`.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			// The base `Dispose` runs whether or not `disposing` is true, so the `WebService` base
			// class always gets its cleanup.
			base.Dispose(disposing);		
		}
		#endregion

		/// <summary>
		/// Starts a server transaction for the current session. It checks the auth token, requires
		/// login info, and refuses when the session already holds a transaction. Otherwise it calls
		/// `VaultServiceAPI.BeginTx` and stores the returned transaction object in `Session` on
		/// success. It logs a summary line and one line per request item. The returned value is the
		/// API status; every failure path throws a `VaultSoapException` or rethrows.
		/// </summary>
		private int DoBeginTx( 
			string strCallerLogEvt, 
			int nTxUserID, 
			int nRepID, 
			VaultDateTime dtBeginTx,
			string strComment,
			ref VaultRequestItem[] requests,
			out string strTxID
			)
		{
			// `nStatus` starts at 1005 and changes only when `BeginTx` returns. If `BeginTx`
			// throws, the finally block still sees 1005, so the summary line is logged as an
			// error.
			int nStatus = 1005;
			string strLogMessage = null;
			// The out parameter is preset to "-" so it is assigned on every throw path, and the
			// log prefix then reads "(-) " when no transaction ID was produced.
			strTxID = "-";

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, String.Format( "{0} beginning transaction", strCallerLogEvt));

			try
			{
				// The token is checked before anything else; an auth failure is logged and
				// rethrown as a SOAP fault with the same status code.
				VaultServiceSystem.ValidateToken(_authHdr );
			}
			catch (VaultAuthException ex)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
				throw new VaultSoapException(ex.StatusCode);
			}

			try 
			{
				// The value read here is not used; reading `Current` serves as a check, and a
				// missing login maps to status 1011.
				VaultLoginInfo vlicurr = VaultLoginInfo.Current;
			}
			catch(NoLoginInfoException)
			{
				nStatus = 1011;
				strLogMessage = VaultServiceAPISystem.GetErrorString(nStatus);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
				throw new VaultSoapException(nStatus);
			}

			// The "TransactionID" session slot holds at most one open transaction per session; the
			// cast yields null when the slot is empty, which is the only case that may begin a new
			// one.
			VaultIntTx intTx = (VaultIntTx)Session["TransactionID"];

			if ((intTx == null))
			{
				try
				{
					nStatus = VaultServiceAPI.BeginTx(
						nTxUserID, 
						nRepID, 
						dtBeginTx,
						strComment,
						ref requests,
						out strTxID, 
						out intTx);

					// The transaction is stored only on status 0, so a failed begin leaves the
					// session slot empty and the client can try again.
					if ( nStatus == 0 )
					{
						Session["TransactionID"] = intTx;
					}

				}
				catch (VaultBuildTreeException ex )
				{
					strLogMessage = strCallerLogEvt + ": " + VaultServiceAPISystem.GetErrorString( ex.StatusCode );
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);

					// Unlike the other catches, this fault is built from the exception message
					// rather than the status code, though the logged line uses the status code
					// text.
					throw new VaultSoapException(ex.Message);
				}
				catch (VaultDbException ex)
				{
					strLogMessage = strCallerLogEvt + ": " + VaultServiceAPISystem.GetErrorString(ex.StatusCode);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);

					throw new VaultSoapException(ex.StatusCode);
				}
				catch (VaultSecurityException ex)
				{
					strLogMessage = strCallerLogEvt + ": " + VaultServiceAPISystem.GetErrorString(ex.StatusCode);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);

					throw new VaultSoapException(ex.StatusCode);
				}
				catch (Exception ex)
				{
					strLogMessage = strCallerLogEvt + ": " + "Critical Error! " + ex.Message + "\r\n" + ex.StackTrace;
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
					// A bare `throw` passes the original exception and stack trace on to the ASMX
					// runtime after logging, instead of wrapping it in a `VaultSoapException`.
					throw;
				}
				finally
				{
					// This block runs after success and after every catch. `strTxID` is whatever
					// `BeginTx` set, or "-" if it threw before assigning it.
					string strRequestPrefix = "(" + strTxID + ") ";
					string strEvtReturn = VaultServiceAPISystem.GetLogEvent("returned");
					int nReqStatus = 0;
					// The overall status picks the entry type for both the summary and every
					// per-item line below it.
					VaultLogEntryType entryType = nStatus == 0 ? VaultLogEntryType.Information : VaultLogEntryType.Error;
					strLogMessage = strRequestPrefix + strCallerLogEvt + " " + strEvtReturn + VaultServiceAPISystem.GetErrorString(nStatus);
					VaultServiceAPISystem.LogMessage(entryType, strLogMessage);

					// `intTx` was null on entry to this branch, so it stays null when `BeginTx`
					// throws before setting it, and then no item lines are written.
					if (intTx != null)
					{
        				foreach (VaultRequestItem reqCurr in intTx.Items)
						{
							// log items
							strLogMessage = "\t" + strRequestPrefix + VaultRequestType.GetRequestTypeName(reqCurr.Type) + ": " + reqCurr.ItemPath;

							// Move, Rename, Share, CopyBranch and Snapshot requests have a
							// destination, so " to" plus that target is appended; any other
							// request type logs only its item path.
							if ( reqCurr.Type == VaultRequestType.Move )
							{
								strLogMessage += " to " + ((VaultRequestMove) reqCurr).DestFolderPath;
							} 
							else if ( reqCurr.Type == VaultRequestType.Rename )
							{
								strLogMessage += " to " + ((VaultRequestRename) reqCurr).NewName;
							} 
							else if ( reqCurr.Type == VaultRequestType.Share )
							{
								strLogMessage += " to " + ((VaultRequestShare) reqCurr).DestFolderPath;
							} 
							else if ( reqCurr.Type == VaultRequestType.CopyBranch )
							{
								strLogMessage += " to " + ((VaultRequestCopyBranch) reqCurr).DestBranchPath;
							}
							else if ( reqCurr.Type == VaultRequestType.Snapshot )
							{
								strLogMessage += " to " + ((VaultRequestSnapshot)reqCurr).SnapshotPath;
							}

							strLogMessage += " " + strEvtReturn;
							
							if (reqCurr.Response != null)
							{
								nReqStatus = reqCurr.Response.Status;
								// An item that reports success inside a failed transaction is
								// shown with the overall status instead. For example, with overall
								// 1005 and item status 0, the item line carries the text for 1005.
								if (nStatus != 0 && reqCurr.Response.Status == 0)
								{
									nReqStatus = nStatus;
								}
								strLogMessage += VaultServiceAPISystem.GetErrorString(nReqStatus);
							}
							else
							{
								// An item with no response is marked "nil" in place of a status
								// string.
								strLogMessage += "nil";
							}

							VaultServiceAPISystem.LogMessage(entryType, strLogMessage);
						}
					}
				}
			}
			else
			{
				// The session already holds an open transaction, so no API call is made and status
				// 1300 is logged and thrown.
				nStatus = 1300;
				strLogMessage = VaultServiceAPISystem.GetErrorString(nStatus);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
				throw new VaultSoapException(nStatus);
			}

			// Reached only when nothing was thrown, so "finished" marks a completed begin.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
		
			return nStatus;
		}

		//reviewed - no session
		[WebMethod(EnableSession=false,  Description="Get the protocol versions this server can speak.")]
		public int[] ValidateServiceVersions(int[] clientSupportedVersions)
		{
			// There is no session and no auth header here, so clients can negotiate protocol
			// versions before logging in; the result comes straight from the API.
			return VaultServiceAPI.ValidateServiceVersions(clientSupportedVersions);
		}

		[WebMethod(EnableSession=true, Description="Get the version information from this server.  must be passed in a valid vault service version object")]
		public void GetVersionInfo(ref VaultServiceVersionBase vsv)
		{
			// -1 stands for "no session user" when the lookup below fails.
			int nSessionUserID = -1;

			try
			{
				// Any exception from the session lookup is swallowed, so unauthenticated callers
				// still get version info, passed to the API with user ID -1.
				nSessionUserID = VaultServiceAPISystem.GetSessionUserID(); 
			}
			catch
			{
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			VaultServiceAPI.GetVersionInfo( nSessionUserID, vsv );
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
		}

		

		/// <summary>
		/// `Login` takes no auth header because it is the call that produces the token. `DoLogin`
		/// writes the token into `strAuthToken` and sets up the session passed in.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Login to the Vault Server.")]
		public int Login(string strHostname, Boolean bUseFullFiles, string username, string strEncryptedPassword, string strRMKey, ref string strAuthToken)
		{
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			// This initial value is replaced by whatever `DoLogin` returns; it is only seen if
			// `DoLogin` throws, and then the exception is rethrown anyway.
			int retStatus = (int)1;

			try
			{
				retStatus = VaultServiceAPISystem.DoLogin( false, false, Session, strHostname, username, strEncryptedPassword, strRMKey, ref strAuthToken );
			}
			catch (System.Exception ex)
			{
				// Any exception is logged with its stack trace and rethrown unchanged.
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, ex.Message + Environment.NewLine + ex.StackTrace);
				throw;
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			// Only statuses 0 and 1020 are returned to the caller as normal results; every other
			// status becomes a SOAP fault.
			if (retStatus == 0 || retStatus == 1020 )
				return retStatus;
			throw new VaultSoapException(retStatus);
		}

		[WebMethod(EnableSession=true, Description="Logout of the Vault Server.")]
		[SoapHeader( "_authHdr", Direction=SoapHeaderDirection.In, Required=true )]
		public int Logout()
		{
			try
			{
				// The token must be valid before logout. On failure the log line combines the
				// "LogoutFailed" event text with the status text, and no session teardown happens.
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch (VaultAuthException ex)
			{
				string strLogMessage = VaultServiceAPISystem.GetLogEvent("LogoutFailed") + " " + VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, strLogMessage );
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");      
			// `DoLogout` works on the ASP.NET session, and its status is returned to the client as
			// is, with no fault thrown for nonzero values.
			int retVal = VaultServiceAPISystem.DoLogout(Session, false);
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retVal;
		}


		/// <summary>
		/// Gets a listing of available repositories.  
		/// </summary>
		/// <param name="reps">an array of reps to fill up.</param>
		/// <returns>status - 0 indicates success; errors are thrown as soap exceptions.</returns>
		[WebMethod(EnableSession=true, Description="Return a complete list of available source code repositories.")]
		[SoapHeader( "_authHdr", Direction=SoapHeaderDirection.In, Required=true )]
		public int GetRepositories(ref VaultRepositoryInfo[] reps )
		{
			// `nStatus` starts at 1005 and is replaced by the API result; a `VaultDbException`
			// exits before it is used.
			int nStatus = 1005;
			try
			{
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch (VaultAuthException ex)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode) );
				throw new VaultSoapException(ex.StatusCode);
			}
			
			// The session user ID is read only after the token passes, and it scopes the
			// repository list to that user.
			int nSessionUserID = VaultServiceAPISystem.GetSessionUserID(); 
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			VaultRepositoryInfoColl vecRIC = null;
			// `reps` is cleared first, so a successful call that yields no collection returns a
			// null array rather than the client's input.
			reps = null;

			try
			{
				nStatus = VaultServiceAPI.GetRepositories(nSessionUserID, ref vecRIC );
			}
			catch (VaultDbException ex)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode) );
				throw new VaultSoapException(ex.StatusCode);
			}

			if (nStatus == 0 && vecRIC != null)
			{
				// The collection is copied into a typed array because SOAP serialization needs the
				// concrete `VaultRepositoryInfo[]`.
				reps = (VaultRepositoryInfo[])vecRIC.ToArray(typeof(VaultRepositoryInfo));
			}
			else if (nStatus != 0)
			{
				// A nonzero API status is logged and thrown here, before the summary log line.
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(nStatus));
				throw new VaultSoapException(nStatus);
			}

			string strLogMessage =VaultServiceAPISystem.GetLogEvent("GetRepositories") +  VaultServiceAPISystem.GetErrorString(nStatus);
			VaultServiceAPISystem.LogMessage( nStatus==0 ? 
				VaultLogEntryType.Information 
				: VaultLogEntryType.Error, 
				strLogMessage);

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			if (nStatus != 0)
				throw new VaultSoapException(nStatus);
			else 
				return nStatus;
			
		}

		/// <summary>
		/// Get info regarding a single repository
		/// </summary>
		/// <param name="nRepID"></param>
		/// <param name="rep"></param>
		/// <returns></returns>
		[SoapHeader( "_authHdr", Direction=SoapHeaderDirection.In, Required=true )]
		[WebMethod(EnableSession=true, Description="Return info regarding a single source code repository.")]
		public int GetRepositoryInfo(int nRepID, out VaultRepositoryInfo rep)
		{
			// `rep` is nulled up front so the out parameter is set even when the token check
			// throws.
			int nStatus = 1005;
			rep = null;
			try
			{
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch (VaultAuthException ex)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode) );
				throw new VaultSoapException(ex.StatusCode);
			}
				
			int nSessionUserID = VaultServiceAPISystem.GetSessionUserID(); 

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The API fills `rep` directly through the out parameter.
				nStatus = VaultServiceAPI.GetRepositoryInfo(nSessionUserID, nRepID, out rep);
			}
			catch (VaultDbException ex)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode) );
				// Unlike the list methods, a database error does not throw at once. Its status is
				// recorded, included in the summary log below, and then thrown by the final check.
				nStatus = ex.StatusCode;
			}
			string strLogMessage = string.Format( "{0} {1}", VaultServiceAPISystem.GetLogEvent("GetRepositoryInfo"), VaultServiceAPISystem.GetErrorString(nStatus));
			VaultServiceAPISystem.LogMessage( nStatus==0 ? 
				VaultLogEntryType.Information 
				: VaultLogEntryType.Error, 	
				strLogMessage );

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			// Every nonzero status, from the API return or a caught database error, ends as a SOAP
			// fault; only 0 is returned.
			if (nStatus != 0)
				throw new VaultSoapException(nStatus);
			else 
				return nStatus;
		}
		
		/// <summary>
		/// return all branches
		/// </summary>
		/// <param name="repid"></param>
		/// <param name="points"></param>
		/// <returns></returns>
		[WebMethod(EnableSession=true, Description="List all branch points.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListAllBranchPoints(int repid, ref VaultBranchPointInfo[] points )
		{
			// Follows the same sequence as `GetRepositories`: validate token, get user, call the
			// API, convert the collection, log, return 0 or throw.
			int nStatus = 1005;
			try
			{
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch (VaultAuthException ex)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode) );
				throw new VaultSoapException(ex.StatusCode);
			}
			
			int nSessionUserID = VaultServiceAPISystem.GetSessionUserID(); 
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			VaultBranchPointInfoColl points_collection = null;
			// Cleared so the client receives null when the API succeeds but returns no collection.
			points = null;

			try
			{
				nStatus = VaultServiceAPI.ListAllBranchPoints(nSessionUserID, repid, ref points_collection);
			}
			catch (VaultDbException ex)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode) );
				throw new VaultSoapException(ex.StatusCode);
			}

			if (nStatus == 0 && points_collection != null)
			{
				// Copied into a typed array so the branch points serialize as
				// `VaultBranchPointInfo[]`.
				points = (VaultBranchPointInfo[])points_collection.ToArray(typeof(VaultBranchPointInfo));
			}
			else if (nStatus != 0)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(nStatus));
				throw new VaultSoapException(nStatus);
			}

			string strLogMessage =VaultServiceAPISystem.GetLogEvent("GetAllBranchPoints") +  VaultServiceAPISystem.GetErrorString(nStatus);
			VaultServiceAPISystem.LogMessage( nStatus==0 ? 
				VaultLogEntryType.Information 
				: VaultLogEntryType.Error, 
				strLogMessage);

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			if (nStatus != 0)
				throw new VaultSoapException(nStatus);
			else 
				return nStatus;
		}


        /// <summary>
        /// Get a list of versions for an object
        /// </summary>
        /// <param name="nObjID"></param>
        /// <param name="nStartVersion"></param>
        /// <param name="versions"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true, Description = "Get a list of all versions of an object.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int GetObjectVersionList(long nObjID, long nStartVersion, ref VaultObjectVersionInfo[] versions, bool bGetExtendedProps)
        {
            int nStatus = 1005;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                throw new VaultSoapException(ex.StatusCode);
            }

            int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
            VaultObjectVersionInfoColl objInfoColl = null;
            versions = null;

            try
            {
                // The API takes the start version and the extended-properties flag as given, with
                // a fixed 0 argument in the fifth position.
                nStatus = VaultServiceAPI.GetObjectVersionList(nSessionUserID, nObjID, nStartVersion, bGetExtendedProps, 0, ref objInfoColl);
            }
            catch (VaultDbException ex)
            {
                VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(ex.StatusCode));
                throw new VaultSoapException(ex.StatusCode);
            }

            if (nStatus == 0 && objInfoColl != null)
            {
                // The version collection is turned into a typed array for SOAP serialization; on
                // status 0 with a null collection, `versions` stays null.
                versions = ( VaultObjectVersionInfo[] ) objInfoColl.ToArray(typeof(VaultObjectVersionInfo));
            }
            else if (nStatus != 0)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(nStatus));
                throw new VaultSoapException(nStatus);
            }

            string strLogMessage = VaultServiceAPISystem.GetLogEvent("GetObjectVersionList") + VaultServiceAPISystem.GetErrorString(nStatus);
            VaultServiceAPISystem.LogMessage(nStatus == 0 ?
                VaultLogEntryType.Information
                : VaultLogEntryType.Error,
                strLogMessage);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

            if (nStatus != 0)
                throw new VaultSoapException(nStatus);
            else
                return nStatus;
        }

        /// <summary>
        /// Get a list of users
        /// </summary>
        /// <param name="vUsers"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true, Description = "Get a list of users.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int GetUserList(ref VaultUser[] vUsers)
        {
            String strLogMessage = String.Empty;
            // This method starts from status 1100 rather than 1005; the value is replaced once
            // `GetUserList` returns.
            int nStatus = 1100;

            try
            {
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException ex)
            {
                strLogMessage = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
                throw new VaultSoapException(ex.StatusCode);
            }

            // Called after the token check; its return value is not used here.
            VaultServiceAPISystem.GetSessionUserID();
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

            try
            {
                // A fresh collection is passed by ref, so the `ToArray` conversion runs on
                // whatever collection the API leaves in `vecUsers`.
                VaultUserColl vecUsers = new VaultUserColl();
                nStatus = VaultServiceAPI.GetUserList(ref vecUsers);
                vUsers = (VaultUser[])vecUsers.ToArray(typeof(VaultUser));
            }
            catch (Exception ex)
            {
                // Every exception in this block, of any type, is logged and turned into a SOAP
                // fault carrying its message.
                VaultServiceAPISystem.LogException(ex);
                throw new VaultSoapException(ex.Message);
            }

            strLogMessage = VaultServiceAPISystem.GetLogEvent("GetUserList") + VaultServiceAPISystem.GetErrorString(nStatus);
            VaultServiceAPISystem.LogMessage(nStatus == 0 ? VaultLogEntryType.Information : VaultLogEntryType.Error, strLogMessage);

            // A nonzero status is thrown before the "finished" line, so "finished" appears only
            // after a successful listing.
            if (nStatus != 0)
                throw new VaultSoapException(nStatus);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
            return nStatus;
        }
		

		/// <summary>
		/// Computes a tree delta for the repository from `nBaseRevision` toward `nTargetRevision`
		/// and returns it in `rd`, together with the revision actually reached and the latest
		/// server security-check time. Any follow-up download state is parked in the session for
		/// later calls.
		/// </summary>
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		[WebMethod(EnableSession=true, Description="Get a delta describing the entire repository structure.")]
		public int GetRepositoryStructure(    
			int nRepID, 
			long nBaseRevision,
			long nTargetRevision,
			VaultDateTime dtLastClientSecurityCheck,
			ref VaultDateTime dtLatestServerSecurityCheck,
			ref long nReturnTargetRevision,
			ref VaultRepositoryDelta rd,
			Boolean bUseDBDeltaOnCacheMiss)
		{
			string strLogMessage = null;
			int nStatus = 1005;

			try
			{
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch (VaultAuthException ex)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error,strLogMessage);
				throw new VaultSoapException(ex.StatusCode);
			}

			int nSessionUserID = VaultServiceAPISystem.GetSessionUserID(); 
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// The admin flag defaults to false when the session has no "SessionAdmin" entry;
			// otherwise the stored `Boolean` is used.
			Boolean bAdmin = false;
			if (Session["SessionAdmin"] != null)
				bAdmin = (Boolean)Session["SessionAdmin"];

			try
			{
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information,
                        "Getting repository Structure-> Rep ID: " + nRepID.ToString() + " Base: " + nBaseRevision.ToString() + " Target: " +
                        nTargetRevision.ToString());

				VaultIntDnld vint;
                // The tree manager is taken from application-wide state and shared by all
                // sessions. `nTargetRevision` is a local copy passed by ref, so the API can change
                // it to the revision it actually produced.
                nStatus = VaultServiceAPI.GetRepositoryTreeDelta((VaultTreeManager)ApplicationState.Instance["TreeManager"], bAdmin, nSessionUserID, nRepID, nBaseRevision, dtLastClientSecurityCheck, bUseDBDeltaOnCacheMiss, true, ref dtLatestServerSecurityCheck, ref nTargetRevision, out rd, out vint);
				if (nStatus == 0)
				{
					// The adjusted target revision is copied back to the client only on success,
					// so a failed call leaves `nReturnTargetRevision` as the client sent it.
					nReturnTargetRevision = nTargetRevision;

					if (vint != null)
					{
						// Download state is stored only when the API produces one, so a call
						// without it leaves any earlier "Download" entry in place.
						Session["Download"] = vint;
					}
				}
			}
			catch (VaultDbException ex)
			{
				nStatus = ex.StatusCode;
				strLogMessage = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strLogMessage);
				throw new VaultSoapException(ex.StatusCode);
			}
            catch (VaultTreeException ex)
            {
                // The statuses set in these catches (1008, 1108) are not sent to the client: the
                // faults are built from the exception message, and the method leaves by throwing.
                nStatus = 1008;
                VaultServiceAPISystem.LogException(ex);
                throw new VaultSoapException(ex.Message);
            }
			catch (Exception ex)
			{
				nStatus = 1108;
                VaultServiceAPISystem.LogException(ex);
                throw new VaultSoapException(ex.Message);
			}
			finally
			{
				// The "finished" line is logged in finally, so it appears both after success and
				// after any exception.
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			}

			// Reached only when no exception was thrown; a nonzero status returned by the API is
			// logged as an error and then thrown by the check below.
			strLogMessage = VaultServiceAPISystem.GetLogEvent("GetRepositoryStructure") +VaultServiceAPISystem.GetErrorString(nStatus);
			VaultServiceAPISystem.LogMessage(nStatus==0 ? 
				VaultLogEntryType.Information 
				: VaultLogEntryType.Error, 	
				strLogMessage ); 
			if (nStatus != 0)
				throw new VaultSoapException(nStatus);
			else
				return nStatus;
		}
	};
};
