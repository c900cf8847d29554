/*
 * Serves SOAP web methods that sit over the repository API: folder-structure and checkout-list
 * queries, beginning and ending modification transactions (normal and import), importing labels,
 * editing label comments, blame, and starting file downloads. Nearly every method first validates
 * the SOAP auth header token and turns a VaultAuthException into a VaultSoapException, then logs a
 * start line, delegates to VaultServiceAPI or DoBeginTx, logs the result and usually throws
 * VaultSoapException on a nonzero status. Methods share state through the ASP.NET session:
 * "SessionAdmin" gates the import methods, "TransactionID" holds the pending transaction that
 * EndTx takes out and disposes, and "Download" holds a pending download that blocks new downloads
 * and blame. The object stored under "BeginDownload" serves as the per-session lock for those last
 * two.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Xml.Linq;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultService
{
	public partial class VaultService : System.Web.Services.WebService
	{
		#region classic vault web service methods

		/// <summary>
		/// Returns the folder delta for one item through the ref parameter, which the API
		/// overwrites as an out argument, so whatever the client sent is discarded; success returns
		/// 0 and any other status becomes a SOAP fault.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Get a branch delta from baseline nothing"), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int GetFolderStructure(int nRepID, string strItemPath, long nObjID, long nObjVersion, bool bWithCurrentName, ref VaultFolderDelta vfTreeBranchDelta)
		{
			string strMsg = null;
			// This default is never returned: an auth failure throws, and the API call below
			// always replaces it.
			int nRetVal = VaultClientException.InvalidRequest;

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "Getting folder structure.");

			#region Validate credentials
			try
			{
				// validate the user
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException e)
			{
				// validation failed
				strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

				// exit, since user validation failed
				throw new VaultSoapException(e.StatusCode);
			}
			#endregion

			// The session user ID is read only after token validation has succeeded, and the API
			// filters the delta for that user.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			nRetVal = VaultServiceAPI.GetRepositoryFolderDelta(nUserID, nRepID, strItemPath, nObjID, nObjVersion, bWithCurrentName, out vfTreeBranchDelta);

			strMsg = VaultServiceAPISystem.GetLogEvent("GetFolderStructure") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPISystem.LogMessage(nRetVal == 0 ? VaultLogEntryType.Debug : VaultLogEntryType.Error, strMsg);
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			// A nonzero status is logged first and then raised as a fault, so a normal return from
			// this method is always 0.
			if (nRetVal != 0)
				throw new VaultSoapException(nRetVal);

			return nRetVal;
		}


		/// <summary>
		/// The client sends its last known checkout list revision and lock date, and on success
		/// both are updated in place with the server's values so the next call asks only for newer
		/// changes.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Get a list of changes for files checked out or released for a given repository."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int GetCheckOutListChanges(int nRepID, ref long nCheckoutListRevision, ref VaultDateTime dtLastLockDate, out bool bRefreshList, out VaultCheckOutItem[] coList, out VaultCheckOutRelease[] coRelList)
		{
			int nRetVal = VaultClientException.InvalidRequest;
			string strMsg = null;

			// Out parameters are set up front because the method can fault before any of them is
			// assigned; on failure they stay false and null.
			bRefreshList = false;
			coList = null;
			coRelList = null;

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "Getting list of checkout changes.");

			#region Validate credentials
			try
			{
				// validate the user
				VaultServiceSystem.ValidateToken(_authHdr);
				nRetVal = 0;
			}
			catch (VaultAuthException e)
			{
				// The auth status is kept instead of thrown, so an auth failure flows through the
				// same log-and-throw steps at the end as an API failure.
				nRetVal = e.StatusCode;
			}
			#endregion

			if (nRetVal == 0)
			{
				int nUserID = VaultServiceAPISystem.GetSessionUserID();

				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

				bool bAdmin = false;
				// A missing "SessionAdmin" entry counts as non-admin; the flag goes to the API
				// together with the StrictCheckoutListFiltering server option.
				if (Session["SessionAdmin"] != null)
				{
					bAdmin = (bool)Session["SessionAdmin"];
				}

				// The API works on local copies, so the caller's ref values change only when the
				// whole call returns 0.
				long nListrev = nCheckoutListRevision;
				VaultDateTime dtLockDateTemp = dtLastLockDate;
				bool bRefreshTemp = bRefreshList;

				VaultCheckOutItemColl coListColl = null;
				VaultCheckOutReleaseColl coRelColl = null;

				try
				{
					VaultServerOptions serverOptions = VaultServiceAPISystem.GetServerOptions();

					nRetVal = VaultServiceAPI.GetCheckoutListChanges(nUserID, bAdmin, serverOptions.StrictCheckoutListFiltering, nRepID, ref nListrev, ref dtLockDateTemp, out bRefreshTemp, out coListColl, out coRelColl);
				}
				catch (VaultDbException e) { nRetVal = e.StatusCode; }
				catch (VaultBuildTreeException e) { nRetVal = e.StatusCode; }
				catch { nRetVal = VaultClientException.Internal; }

				if (nRetVal == 0)
				{
					nCheckoutListRevision = nListrev;
					dtLastLockDate = dtLockDateTemp;
					bRefreshList = bRefreshTemp;
					// The collections are turned into typed arrays for the SOAP reply; a null
					// collection leaves the matching output null.
					if (coListColl != null)
						coList = (VaultCheckOutItem[])coListColl.ToArray(typeof(VaultCheckOutItem));

					// The release list is sent only when no full refresh is flagged; with
					// bRefreshList true, coRelList stays null even if releases were found.
					if (!bRefreshList && (coRelColl != null))
						coRelList = (VaultCheckOutRelease[])coRelColl.ToArray(typeof(VaultCheckOutRelease));
				}
			}

			strMsg = VaultServiceAPISystem.GetLogEvent("GetCheckOutListChanges") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPISystem.LogMessage(nRetVal == 0 ? VaultLogEntryType.Debug : VaultLogEntryType.Error, strMsg);
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			if (nRetVal != 0)
				throw new VaultSoapException(nRetVal);

			return nRetVal;
		}
		#endregion

		#region fat client web service methods
		/// <summary>
		/// Starts a transaction as the logged-in user with an empty begin date; BeginTxImport uses
		/// the same DoBeginTx helper but passes a caller-chosen user and date.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Begin a repository modification transaction."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BeginTx(int nRepID, string strComment, ref VaultRequestItem[] requests, out string strTxID)
		{
			string strEvent = VaultServiceAPISystem.GetLogEvent("BeginTx");
			int nUserID = -1;

			#region Validate credentials
			try
			{
				// validate the user
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException e)
			{
				// validation failed
				string strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

				// exit, since user validation failed
				throw new VaultSoapException(e.StatusCode);
			}
			#endregion

			// If VaultLoginInfo.Current throws, the exception is swallowed and nUserID stays at
			// -1, which is passed on to DoBeginTx as is.
			try
			{
				VaultLoginInfo loginInfo = VaultLoginInfo.Current;
				nUserID = loginInfo.LoginVaultUser.UserID;
			}
			catch
			{
				//then we are not logged in.
			}


			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			// This method itself does not turn a nonzero result into a fault; it returns whatever
			// DoBeginTx gives.
			int nRetVal = DoBeginTx(strEvent, nUserID, nRepID, VaultDate.EmptyDate(), strComment, ref requests, out strTxID);
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return nRetVal;
		}

        /// <summary>
        /// Finishes the session's pending transaction according to nTxAction: it takes the
        /// transaction out of the session, checks its ID against strTxID, runs the API call, logs
        /// per-item results on failure and disposes the transaction.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "End a repository modification transaction."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int EndTx(string strTxID, int nTxAction, out VaultDateTime dtTxBegin, out long nNewRevision, out VaultResponseItem[] responses)
		{
			int nRetVal = VaultClientException.InvalidRequest;

			string strMsg = null;
			// Set early because the finally block below formats nNewRevision into its log line
			// even when the API call threw before assigning it.
			nNewRevision = 0;

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "Ending transaction");

			#region Validate credentials
			try
			{
				// validate the user
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException e)
			{
				// validation failed
				strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

				// exit, since user validation failed
				throw new VaultSoapException(e.StatusCode);
			}
			#endregion

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			//Get user ID
			VaultLoginInfo loginInfo = null;
			// Only NoLoginInfoException is mapped to NotLoggedIn here; any other exception from
			// VaultLoginInfo.Current propagates unchanged.
			try
			{
				loginInfo = VaultLoginInfo.Current;
			}
			catch (NoLoginInfoException)    //for backward compatibility
			{
				nRetVal = VaultClientException.NotLoggedIn;
				strMsg = VaultServiceAPISystem.GetErrorString(nRetVal);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
				throw new VaultSoapException(nRetVal);
			}

			VaultIntTx txInfo = null;

			#region Get transaction info
			// the session's TxID is not a mutable shared resource so take the lock for modifying it
			lock (Session)
			{
				// Reading and removing the entry under one lock means that, of two concurrent
				// EndTx calls in a session, only one receives the transaction; the other sees null
				// and gets NoTxInProcess.
				txInfo = (VaultIntTx)Session["TransactionID"];
				Session.Remove("TransactionID");    // clear it out
			}
			#endregion

			// The transaction must exist and its stored ID must equal the one the client passed;
			// anything else takes the else branch.
			if ((txInfo != null) && (txInfo.TxSessionID == strTxID))
			{
				VaultRepository rep = null;
				try
				{
					// An ImportUserID of 0 selects the logged-in user; any other value is used as
					// the acting user, so ImportUserID 17 ends the transaction as user 17
					// regardless of who is logged in.
					nRetVal = VaultServiceAPI.EndTx((txInfo.ImportUserID == 0) ? loginInfo.LoginVaultUser.UserID : txInfo.ImportUserID, strTxID, nTxAction, txInfo, out dtTxBegin, out nNewRevision, out responses, out rep);
				}
				catch (VaultBuildTreeException e)
				{
					// The status is set so the finally log reports a failure, but the fault sent
					// to the client carries the exception message rather than a status code.
					nRetVal = VaultClientException.CacheRebuild;
					VaultServiceAPISystem.LogException(e);
					throw new VaultSoapException(e.Message);
				}
				catch (VaultDbException e)
				{
					nRetVal = e.StatusCode;
					strMsg = VaultServiceAPISystem.GetErrorString(nRetVal);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
					throw new VaultSoapException(nRetVal);
				}
				catch (System.Exception e) //Catch all unhandled errors
				{
					// For an unexpected exception, the full message and stack trace are logged and
					// the repository's tree is flushed from the application-wide TreeManager cache
					// before the Internal fault is thrown.
					nRetVal = VaultClientException.Internal;
					strMsg = "Critical Error! " + e.Message + Environment.NewLine + e.StackTrace;
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

					//Notify the user to flush the sever cache
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, string.Format("*** Flushing tree cache for RepID {0} ***", txInfo.RepID));
					VaultTreeManager tm = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
					tm.FlushRepositoryFromCache(txInfo.RepID);

					throw new VaultSoapException(nRetVal);
				}
				finally
				{
					// The finally block runs on success and on every throwing catch above, so the
					// EndTx summary line is always written and the transaction is always disposed.
					string strTx = "(" + strTxID + ") ";
					int nError = 0;

					VaultLogEntryType entryType = nRetVal == 0 ? VaultLogEntryType.Debug : VaultLogEntryType.Error;
					strMsg = strTx + string.Format(VaultServiceAPISystem.GetLogEvent("EndTx"), nNewRevision) + VaultServiceAPISystem.GetErrorString(nRetVal);
					VaultServiceAPISystem.LogMessage(entryType, strMsg);

					// On failure each request in the transaction gets its own line: request type
					// name, item path, the target for move, rename, share, copy-branch and
					// snapshot requests, then its status text or "nil" when it has no response.
					if (nRetVal != 0)
					{
						string strResult = VaultServiceAPISystem.GetLogEvent("returned");
						foreach (VaultRequestItem item in txInfo.Items)
						{
							strMsg = "\t" + strTx + VaultRequestType.GetRequestTypeName(item.Type) + ": " + item.ItemPath;
							if (item.Type == VaultRequestType.Move)
								strMsg += " to " + ((VaultRequestMove)item).DestFolderPath;
							else if (item.Type == VaultRequestType.Rename)
								strMsg += " to " + ((VaultRequestRename)item).NewName;
							else if (item.Type == VaultRequestType.Share)
								strMsg += " to " + ((VaultRequestShare)item).DestFolderPath;
							else if (item.Type == VaultRequestType.CopyBranch)
								strMsg += " to " + ((VaultRequestCopyBranch)item).DestBranchPath;
							else if (item.Type == VaultRequestType.Snapshot)
								strMsg += " to " + ((VaultRequestSnapshot)item).SnapshotPath;

							strMsg += " " + strResult;
							if (item.Response != null)
							{
								// An item that reports status 0 inside a failed transaction is
								// logged with the overall error; for example an overall status of
								// 5 and an item status of 0 logs the item with status 5's text.
								nError = item.Response.Status;
								if ((nRetVal != 0) && (item.Response.Status == 0))
									nError = nRetVal;
								strMsg += VaultServiceAPISystem.GetErrorString(nError);
							}
							else
								strMsg += "nil";
							VaultServiceAPISystem.LogMessage(entryType, strMsg);
						}
					}

					// The transaction was already removed from the session, so disposing it here
					// ends its life; a new one must be begun for further changes.
					txInfo.Dispose();
					txInfo = null;
				}
			}
			else
			{
				// With a mismatched ID, the transaction taken out above is put back so a later
				// EndTx with the right ID can still end it; NoTxInProcess is thrown in both cases.
				if (txInfo != null)
				{
					// the session's TxID is not a mutable shared resource so take the lock for modifying it
					lock (Session)
					{
						// Restore the txInfo, so the user can still modify their transaction
						Session["TransactionID"] = txInfo;
					}
				}

				nRetVal = VaultClientException.NoTxInProcess;
				strMsg = VaultServiceAPISystem.GetErrorString(nRetVal);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return nRetVal;
		}
		#endregion

		#region Repository Import operations
        /// <summary>
        /// Applies a label on behalf of nTxUserID rather than the session user, for admins only;
        /// the API status is returned as is, with no fault for a nonzero value.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Add a label from the Import tool.  Only the admin user can call this method."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int AddLabelImport(int nRepID, ref VaultLabelItem vLabel, int nTxUserID)
		{
			//return codes and log events
			string strMsg = string.Empty;
			string strEvent = VaultServiceAPISystem.GetLogEvent("AddLabelImport");

			#region Validate credentials
			try
			{
				// validate the user
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException e)
			{
				// validation failed
				strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

				// exit, since user validation failed
				throw new VaultSoapException(e.StatusCode);
			}
			#endregion

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// only a valid admin can call this methods
			bool bAdmin = false;
			// A missing or false "SessionAdmin" entry means the call is refused: a log line naming
			// the event is written and a NotAnAdmin fault is thrown before the API is reached.
			if (Session["SessionAdmin"] != null)
			{
				bAdmin = (bool)Session["SessionAdmin"];
			}
			if (!bAdmin)
			{
				VaultLogEntryType entryType;

				int error = VaultClientException.NotAnAdmin;
				strMsg = VaultServiceAPISystem.GetErrorString(error);
				strMsg = string.Format("{0} {1} {2}", strEvent, VaultServiceAPISystem.GetLogEvent("returned"), strMsg);
                entryType = VaultLogEntryType.Error;

				VaultServiceAPISystem.LogMessage(entryType, strMsg);

              	throw new VaultSoapException(error);
			}

			// The Internal default is replaced immediately by the API result.
			int nRetVal = VaultClientException.Internal;
			nRetVal = VaultServiceAPI.AddLabel(nTxUserID, nRepID, ref vLabel);

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return nRetVal;
		}

        /// <summary>
        /// Change the comment on a label.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Update the comment for a given transaction or transaction item"), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int UpdateLabelComment(int nRepID, Int64 nLabelID, string newComment)
        {
            string strMsg = string.Empty;

            #region Validate credentials
            // Unlike the other methods here, the auth-failure fault is built from the exception
            // message rather than its status code.
            try
            {
                // validate the user
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException e)
            {
                // validation failed
                strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

                // exit, since user validation failed
                throw new VaultSoapException(e.Message);
            }
            #endregion

            // The comment change is made as the session user; a nonzero result is logged and
            // thrown, so the "finished" line appears only on success.
            int nUserId = VaultServiceAPISystem.GetSessionUserID();

            string strEvent = VaultServiceAPISystem.GetLogEvent("UpdateLabelComment");

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

            int error = VaultServiceAPI.UpdateLabelComment(nRepID, nLabelID, nUserId, newComment);


            strMsg = strEvent + VaultServiceAPISystem.GetErrorString(error);
            VaultServiceAPISystem.LogMessage(error == 0 ? VaultLogEntryType.Debug : VaultLogEntryType.Error, strMsg);

            if (error != 0)
            {
                throw new VaultSoapException(error);
            }
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

            return error;
        }

        /// <summary>
        /// Admin-only variant of BeginTx: the token is checked first, then the admin flag, and the
        /// caller supplies both the transaction's begin date and its user ID.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Begin an Import repository modification transaction."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BeginTxImport(int nRepID, VaultDateTime dtBeginTx, int nTxUserID, string strComment, ref VaultRequestItem[] requests, out string strTxID)
		{
			string strEvent = VaultServiceAPISystem.GetLogEvent("BeginTxImport");

			#region Validate credentials
			try
			{
				// validate the user
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException e)
			{
				// validation failed
				string strAuthMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strAuthMsg);

				// exit, since user validation failed
				throw new VaultSoapException(e.StatusCode);
			}
			#endregion

			// only a valid admin can call this methods
			bool bAdmin = false;
			if (Session["SessionAdmin"] != null)
			{
				bAdmin = (bool)Session["SessionAdmin"];
			}
			if (!bAdmin)
			{
				int error = VaultClientException.NotAnAdmin;
                VaultLogEntryType entryType = VaultLogEntryType.Error;

				string strMsg = VaultServiceAPISystem.GetErrorString(error);
				strMsg = string.Format("{0} {1} {2}", strEvent, VaultServiceAPISystem.GetLogEvent("returned"), strMsg);

				VaultServiceAPISystem.LogMessage(entryType, strMsg);

				throw new VaultSoapException(error);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			int nRetVal = VaultClientException.Internal;
			// Passes nTxUserID and dtBeginTx straight through, where BeginTx passes the login user
			// and an empty date.
			nRetVal = DoBeginTx(strEvent, nTxUserID, nRepID, dtBeginTx, strComment, ref requests, out strTxID);
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return nRetVal;
		}

		/// <summary>
		/// Runs a blame query over a line range of one file version; the lock is taken on the
		/// object under "BeginDownload", shared with BeginDownloadFiles, so that entry must be set
		/// in the session before either method runs, because locking a null reference throws.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Begin a repository data download."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BlameRegion(int nRepID, string path, long version, int startLineNumber, int endLineNumber, ref VaultBlameRegionResponse response)
		{
			// the session's Download object is not safe to process without having exclusive access
			lock (Session["BeginDownload"])
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "Beginning blame for version " + version + " lines " + startLineNumber + " to " + endLineNumber + " of " + path);

				int nRetVal = VaultClientException.InvalidRequest;
				string strMsg = null;

				#region Validate credentials
				try
				{
					// validate the user
					VaultServiceSystem.ValidateToken(_authHdr);
				}
				catch (VaultAuthException e)
				{
					// validation failed
					strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

					// exit, since user validation failed
					throw new VaultSoapException(e.StatusCode);
				}
				#endregion

				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

				nRetVal = VaultClientException.UserCanceled;
				// A download already stored in the session blocks blame: the else branch faults
				// with NoDlForDnldPending.
				VaultIntDnld dnld = (VaultIntDnld)Session["Download"];

				if (dnld == null)
				{
					int nUserID = VaultServiceAPISystem.GetSessionUserID();
					try
					{
						// The blame result comes back through the ref response; a nonzero status
						// is returned rather than thrown, and only tree-build and database
						// exceptions are mapped to faults.
						nRetVal = VaultServiceAPI.BlameRegion(nUserID, nRepID, path, version, startLineNumber, endLineNumber, ref response);
					}
					catch (VaultBuildTreeException e)
					{
						strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
						VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
						throw new VaultSoapException(e.StatusCode);
					}
					catch (VaultDbException e)
					{
						strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
						VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
						throw new VaultSoapException(e.StatusCode);
					}
				}
				else
				{
					strMsg = VaultServiceAPISystem.GetErrorString(VaultClientException.NoDlForDnldPending);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
					throw new VaultSoapException(VaultClientException.NoDlForDnldPending);
				}

				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

				return nRetVal;
			}
		}

		/// <summary>
		/// Prepares a download for the given file requests and fills strDownloadID; on success the
		/// prepared VaultIntDnld is stored under "Download", which then blocks further
		/// BeginDownloadFiles and BlameRegion calls in this session while that entry stays set.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Begin a repository data download."), SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BeginDownloadFiles(int nRepID, ref VaultRequestGetFile[] requests, ref string strDownloadID)
		{
			// the session's Download object is not safe to process without having exclusive access
			lock (Session["BeginDownload"])
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "Beginning file download");

				int nRetVal = VaultClientException.InvalidRequest;
				string strMsg = null;

				#region Validate credentials
				try
				{
					// validate the user
					VaultServiceSystem.ValidateToken(_authHdr);
				}
				catch (VaultAuthException e)
				{
					// validation failed
					strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);

					// exit, since user validation failed
					throw new VaultSoapException(e.StatusCode);
				}
				#endregion

				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

				nRetVal = VaultClientException.UserCanceled;
				VaultIntDnld dnld = (VaultIntDnld)Session["Download"];
				if (dnld == null)
				{
					int nUserID = VaultServiceAPISystem.GetSessionUserID();
					// prepare list of files
					try
					{
						// The session is updated only when preparation returns 0, so a failed
						// prepare leaves no pending download behind.
						nRetVal = VaultServiceAPI.PrepareGetFiles(nUserID, nRepID, requests, false, false, ref strDownloadID, ref dnld);
						if (nRetVal == 0)
							Session["Download"] = dnld;
					}
					catch (VaultBuildTreeException e)
					{
						strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
						VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
						throw new VaultSoapException(e.StatusCode);
					}
					catch (VaultDbException e)
					{
						strMsg = VaultServiceAPISystem.GetErrorString(e.StatusCode);
						VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
						throw new VaultSoapException(e.StatusCode);
					}
				}
				else
				{
					// A second download cannot begin while one is pending in the session.
					strMsg = VaultServiceAPISystem.GetErrorString(VaultClientException.NoDlForDnldPending);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMsg);
					throw new VaultSoapException(VaultClientException.NoDlForDnldPending);
				}

				VaultLogEntryType entryType = nRetVal == 0 ? VaultLogEntryType.Debug : VaultLogEntryType.Error;
				// Each request's Response is read without a null check, so every request must
				// carry a response once preparation returns; the entry type reflects the overall
				// status, not the item's.
				foreach (VaultRequestGetFile item in requests)
				{
					// The "returned" event text is padded to 11 characters so the per-item lines
					// line up.
					strMsg = item.GetType().ToString() + VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11) + VaultServiceAPISystem.GetErrorString(item.Response.Status);
					VaultServiceAPISystem.LogMessage(entryType, strMsg);
				}

				//  Separate log message of function name for Reporting Console.
				strMsg = VaultServiceAPISystem.GetLogEvent("BeginDownloadFiles") + VaultServiceAPISystem.GetErrorString(nRetVal);
				VaultServiceAPISystem.LogMessage(entryType, strMsg);

				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

				return nRetVal;
			}
		}

		#endregion
	}
}
