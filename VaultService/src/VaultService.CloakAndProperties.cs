/*
 * Exposes SOAP web methods on the partial VaultService class for reading and closing session-held
 * version history queries, reading and editing transactions, changing the caller's password,
 * cloaking items, and reading repository options and item properties. Each method validates the
 * _authHdr header, traces its start, takes the caller's user ID from the session, delegates to
 * VaultServiceAPI or VaultAdminServiceAPI, then logs the status. Any non-success status,
 * authentication failure or caught exception becomes a VaultSoapException, so a returned int is
 * always VSC_Success. The two history methods share the session's "HistoryQueries" Hashtable,
 * keyed by query token, and lock on it.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Security;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using VaultLib;
using System.Reflection;
using VaultWebLib;
using VaultServiceSQL;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService
{
	/// <summary>
	/// VaultService contains VaultWAN servers's API. It's our vault web service.
	/// </summary>
	public partial class VaultService : System.Web.Services.WebService
	{
        #region web methods

        #region version history query
        /// <summary>
        /// This method retrieves a number of items from the specified history query at some range.
        /// </summary>
        /// <param name="strQryToken">The history query token which must be obtained from a repository.</param>
        /// <param name="nStart">Starting index for item retrieval.</param>
        /// <param name="nEnd">Ending index for item retrieval.</param>
        /// <param name="vthiItems">A ref containing the list of history items retrieved.</param>
        /// <returns></returns>
        [WebMethod(EnableSession=true,
        Description="Retrieve a range of items from an open version history query on the server")]
        [SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
        public int GetVersionHistoryQueryItems (string strQryToken, int nStart, int nEnd,
            ref VaultLib.VaultTxHistoryItem[] vthiItems
            )
        {
            // Holds the text written to the log for whichever path ends the call: the
            // authentication error or the final status line.
            string					strLogEvent = string.Empty;
            // This placeholder is overwritten before it is ever logged, since an authentication
            // failure throws first and the next reachable assignment sets a more specific code.
            int						nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusUnknownError;

            try
            {
                // ValidateToken must run before anything touches session or repository data; on a
                // bad or missing header it throws VaultAuthException and the method goes no
                // further.
                VaultServiceSystem.ValidateToken (_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The authentication status code is logged and carried into the
                // VaultSoapException, so the client receives the numeric reason instead of a
                // generic error.
                strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(vaEx.StatusCode);
            }
                        
			// The method name is read by reflection so the start and finish trace lines stay
			// correct without hard-coded names.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );

			//	These things will normally reset in session start,
			//	but let's just be paranoid.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// Preset so that every "query not found" path reports this code: no session table, a
			// null or empty token, or a token absent from the table all leave nRetval here and end
			// in a thrown VaultSoapException.
			nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusDbFailure;
							
			//	This should also normally never happen,
			//	unless IIS runs out of memory or something.
			Hashtable htHistoryQueries = (Hashtable)this.Session[ "HistoryQueries" ];
			// The null test comes before Length so that short-circuit evaluation never
			// dereferences a null token.
			if (
				htHistoryQueries != null
				&& strQryToken != null
				&& strQryToken.Length > 0
				)
			{
				// Locking the shared table serializes this lookup and fetch with
				// EndVersionHistoryQuery, which takes the same lock, so a query cannot be removed
				// and disposed while items are being read from it.
				lock( htHistoryQueries )
				{
					// The Hashtable indexer yields null for an unknown key instead of throwing,
					// which lets a stale or mistyped token fall through to the preset failure
					// code.
					VaultIntHistoryQuery viq = (VaultIntHistoryQuery)htHistoryQueries[ strQryToken ];
					// nStart and nEnd are passed through without any check here; how the range is
					// interpreted and which codes it yields are left to
					// VaultServiceAPI.GetVersionHistoryQueryItems.
					if ( viq != null )
						nRetval = VaultServiceAPI.GetVersionHistoryQueryItems ( viq, nStart, nEnd, ref vthiItems );
				}
			}
						
            // The log line pairs the method label with the text for the final status, whether
            // success or failure.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("GetVersionHistoryQueryItems") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Success is traced at call-trace level and anything else at error level, so failures
            // stand out in the log before the exception is raised.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // Throwing here means the finish trace and the return are reached only on success.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

			return nRetval;
        }

        /// <summary>
        /// This method removes a history query from the internal queries container.
        /// </summary>
        /// <param name="strQryToken"></param>
        /// <returns></returns>
        [WebMethod(EnableSession=true,
        Description="Close a version history query on the server")]
        [SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
        public int EndVersionHistoryQuery (string strQryToken)
        {
            // Holds the log text for the authentication error or the final status.
            string					strLogEvent = string.Empty;
            // Overwritten before use, like the preset in GetVersionHistoryQueryItems.
            int						nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusUnknownError;

            try
            {
                // The token must be valid before the session's query table is read or changed.
                VaultServiceSystem.ValidateToken (_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The auth status code is logged and sent back in the SOAP fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(vaEx.StatusCode);
            }
                        
			// Start trace, named by reflection.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );

			//	These things will normally reset in session start,
			//	but let's just be paranoid.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// An unknown token yields this failure, so closing the same token twice fails on the
			// second call: the first call removes the entry, the second finds null and throws with
			// this code.
			nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusDbFailure;
							
			//	This should also normally never happen,
			//	unless IIS runs out of memory or something.
			Hashtable htHistoryQueries = (Hashtable)this.Session[ "HistoryQueries" ];
			// Same guard as in GetVersionHistoryQueryItems; a null or empty token skips the lookup
			// entirely.
			if (
				htHistoryQueries != null
				&& strQryToken != null
				&& strQryToken.Length > 0
				)
			{
				// Held across lookup, removal and disposal so a concurrent item fetch on this
				// token sees either the live query or no entry, never a disposed one.
				lock( htHistoryQueries )
				{
					// Null means the token was never opened in this session or was already closed.
					VaultIntHistoryQuery viq = (VaultIntHistoryQuery)htHistoryQueries[ strQryToken ];
					if ( viq != null )
					{
						// Success is fixed before cleanup; an exception from Remove or Dispose
						// would escape this method uncaught.
						nRetval = (int)VaultServiceStatusCodes.VSC_Success;
						// The entry is removed before disposal so that no later lookup can return
						// the disposed query.
						htHistoryQueries.Remove( strQryToken );
						// Releases whatever the query object holds; after this the object must not
						// be used again.
						viq.Dispose();
						// Drops the local reference; the table no longer holds it either.
						viq = null;
					}
				}
			}
						
            // Logs the close result under the EndVersionHistoryQuery label.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("EndVersionHistoryQuery") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level for a missing query, call-trace level for a successful close.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // Reports a missing or already closed query to the client as a SOAP fault.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

			// Reached only after a successful close.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

			// Always VSC_Success at this point.
			return nRetval;
        }
        #endregion version history query

        /// <summary>
        /// This method updates the comment on a user's transaction.
        /// </summary>
        /// <param name="nRepID">The repository whose transaction is getting updated.</param>
        /// <param name="nTxID">The ID of the transaction getting updated.</param>
        /// <param name="nObjVerID">The objectVerion at which transaction is to updated.</param>
        /// <param name="newComment">The new changeset comment for the transaction.</param>
        /// <returns></returns>
        [SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
        [WebMethod(EnableSession=true,
        Description="Update the comment for a given transaction or transaction item")]
        public int UpdateTxComment (int nRepID, long nTxID, long nObjVerID, string newComment)
        {
            // No preset status is needed here because nRetval is declared at the API call that
            // sets it.
            string					strLogEvent = string.Empty;

            try
            {
                // Authentication comes before the session user ID is read.
                VaultServiceSystem.ValidateToken (_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The status code is still logged as text.
                strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                // On this path the fault is built from the exception message rather than the
                // status code, unlike the history and cloak methods.
                throw new VaultSoapException(vaEx.Message);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );
			// The editing user always comes from the session, so a client cannot claim another
			// identity; whether that user may edit this transaction is decided by the API.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
            // Argument order is repository, transaction, user, object version, comment; mixing up
            // the two long IDs would compile without warning.
            int nRetval = VaultServiceAPI.UpdateTxComment(nRepID, nTxID, nUserID, nObjVerID, newComment);

            // Status line under the UpdateTxComment label.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("UpdateTxComment") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // A rejected update reaches the client as a fault carrying the status code.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

			// Reached only when the update succeeded.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

			// Always VSC_Success here.
			return nRetval;

		}

        /// <summary>
        /// This method retrieves the detail about a transaction for some repository.
        /// </summary>
        /// <param name="nRepID">The repository for which transaction detail is being retrieved.</param>
        /// <param name="nTxID">The transaction ID to be detailed.</param>
        /// <param name="nTxUserID">The user ID of the transaction originator.</param>
        /// <param name="strTxUserLogin">The login of the transaction originator.</param>
        /// <param name="strChangeSetComment">The transaction commetn.</param>
        /// <param name="vtdhiItems">The ref to an array of the individual transaction items.</param>
        /// <returns></returns>
        [SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
        [WebMethod(EnableSession=true,
        Description="Get the detail about a repository's transaction")]
        public int GetTxItemDetail (
            int nRepID, long nTxID,
            out int nTxUserID, out string strTxUserLogin, out string strChangeSetComment,
            out VaultLib.VaultTxDetailHistoryItem[] vtdhiItems
            )
        {
            // Log text for the auth error or final status.
            string					strLogEvent = string.Empty;

			// Out parameters get defaults before any work is done, since the compiler requires
			// each to be assigned before a normal return.
			nTxUserID = 0;
			strTxUserLogin = null;
			strChangeSetComment = null;
			// vtdhiItems is set later only on success with a non-null collection, so this null is
			// what a successful call with no collection returns.
			vtdhiItems = null;

            // Validation precedes any repository access.
            try
            {
                VaultServiceSystem.ValidateToken (_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // Logs the auth failure as status text.
                strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                // The fault is built from the exception message here.
                throw new VaultSoapException(vaEx.Message);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );
			// The session user is passed as the requester; nTxUserID, filled by the API, is the
			// transaction's originator and can differ.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

            // Receives the raw item collection; it is converted to an array only on success.
            VaultTxDetailHistoryItemColl coll = null;
            VaultDateTime dtBeginTime = VaultDate.EmptyDate();
            VaultDateTime dtEndTime = VaultDate.EmptyDate();
			// Argument order here is repository, requesting user, transaction, which differs from
			// UpdateTxComment's order.
			int nRetval = VaultServiceAPI.GetTxItemDetail ( nRepID, nUserID, nTxID, out dtBeginTime, out dtEndTime, out nTxUserID, out strTxUserLogin, out strChangeSetComment, out coll );
            
			// Both tests are needed: failure leaves vtdhiItems null and then throws, while success
			// with a null collection returns a null array rather than an empty one.
			if (nRetval == (int)VaultServiceStatusCodes.VSC_Success && coll != null)
                vtdhiItems = (VaultTxDetailHistoryItem[])coll.ToArray(typeof(VaultTxDetailHistoryItem));
			 
			// Status line under the GetTxItemDetail label.
			strLogEvent = VaultServiceAPISystem.GetLogEvent("GetTxItemDetail") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // On failure the out values already set by the API are not delivered, since the client
            // receives a fault.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);
         
			// Reached only on success.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

			// Always VSC_Success here.
			return nRetval;
	
		}

        /// <summary>
        /// This method behaves like the above except it doesn't return transaction user ID.
        /// </summary>
        /// <param name="nRepID"></param>
        /// <param name="nTxID"></param>
        /// <param name="dtTxBegin"></param>
        /// <param name="dtTxEnd"></param>
        /// <param name="nUserID"></param>
        /// <param name="strLogin"></param>
        /// <param name="strChangeSetComment"></param>
        /// <param name="vtdhiItems"></param>
        /// <returns></returns>
        [SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
        [WebMethod(EnableSession=true,
        Description="Get the detail about a repository's transaction")]
        public int GetTransactionDetail (
            int nRepID, long nTxID,
            out VaultLib.VaultDateTime dtTxBegin, out VaultLib.VaultDateTime dtTxEnd,
            out int nUserID, out string strLogin,
            out string strChangeSetComment,
            out VaultLib.VaultTxDetailHistoryItem[] vtdhiItems
            )
        {
            // Log text for the auth error or final status.
            string					strLogEvent = string.Empty;

			// Defaults are empty strings and empty dates here, where GetTxItemDetail uses nulls;
			// all but vtdhiItems are overwritten by the API call's out arguments.
			nUserID = 0;
			strLogin = string.Empty;
			dtTxBegin = dtTxEnd = VaultDate.EmptyDate();
			strChangeSetComment = string.Empty;
			// Stays null unless the call succeeds and returns a collection.
			vtdhiItems = null;

            // Validation precedes repository access.
            try
            {
                VaultServiceSystem.ValidateToken (_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // Logs the auth failure as status text.
                strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                // Fault built from the exception message.
                throw new VaultSoapException(vaEx.Message);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );
			// Named separately because the out parameter nUserID carries the transaction author,
			// not the caller.
			int nCallingUserID = VaultServiceAPISystem.GetSessionUserID();

            // Receives the item collection for conversion below.
            VaultTxDetailHistoryItemColl coll = null;
			// Same API as GetTxItemDetail, but the begin and end times go straight to this
			// method's out parameters.
			int nRetval = VaultServiceAPI.GetTxItemDetail ( nRepID, nCallingUserID, nTxID, out dtTxBegin, out dtTxEnd, out nUserID, out strLogin, out strChangeSetComment, out coll );
            
			// Success with no collection returns a null item array.
			if (nRetval == (int)VaultServiceStatusCodes.VSC_Success && coll != null)
                vtdhiItems = (VaultTxDetailHistoryItem[])coll.ToArray(typeof(VaultTxDetailHistoryItem));
			 
			// Uses the GetTxItemDetail label, so the log does not tell this method apart from
			// GetTxItemDetail.
			strLogEvent = VaultServiceAPISystem.GetLogEvent("GetTxItemDetail") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // A failed lookup becomes a fault with the status code.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);
         
			// Reached only on success.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

			// Always VSC_Success here.
			return nRetval;
	
		}


        /// <summary>
        /// This method is sued to change the user's password.
        /// </summary>
        /// <param name="strOldPass">The old password.</param>
        /// <param name="strNewPass">The new password.</param>
        /// <returns></returns>
        [WebMethod(EnableSession=true,
        Description="Change a user's password")]
        [SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
        public int ChangePassword (string strOldPass, string strNewPass)
        {
            // Log text for whichever path ends the call.
            string					strLogEvent = string.Empty;
			// Preset, but every path that reaches the status check has overwritten it with the API
			// result.
			int						nRetval = (int)VaultServiceStatusCodes.VSC_Failure;

            try
            {
                // The caller must hold a valid token before any password operation.
                VaultServiceSystem.ValidateToken (_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // Logs the auth failure as status text.
                strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                // Fault built from the exception message.
                throw new VaultSoapException(vaEx.Message);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );
            // Wraps the API call so database and unexpected errors are logged before becoming SOAP
            // faults.
            try
            {
                // User ID and login both come from the session, so the client supplies only the
                // old and new passwords and can change only its own.
                nRetval = VaultServiceAPI.ChangePassword( VaultServiceAPISystem.GetSessionUserID(), VaultServiceAPISystem.GetLogin(), strOldPass, strNewPass );
            }
            catch ( VaultDbException er )
            {
                // Database failures keep their status code in the fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString(er.StatusCode);
                VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
                // The client sees the database status code, not the exception text.
                throw new VaultSoapException( er.StatusCode );
            }
            catch ( Exception e )
            {
                // Full exception details go to the log while only the message goes to the client.
                VaultServiceAPISystem.LogException ( e );
                throw new VaultSoapException( e.Message );
            }
         
            // Status line under the ChangePassword label; a wrong old password arrives here as a
            // non-success code, not as an exception.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("ChangePassword") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // A rejected change reaches the client as a fault.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

            // Reached only when the password was changed.
            VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

            // Always VSC_Success here.
            return nRetval;
        }

        /// <summary>
        /// This method list all cloaked objects for a user in a repository.
        /// </summary>
        /// <param name="nRepID">The repository to get cloaked object from.</param>
        /// <param name="CloakedObjectsArray">A string array containing the cloaked objects.</param>
        /// <returns></returns>
        [SoapHeaderAttribute("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true,
        Description = "list all cloaked objects for a user in a repository.")]
        public int ListCloakedObjects(int nRepID, ref string[][] CloakedObjectsArray)
        {
            // Log text for whichever path ends the call.
            string strLogEvent = string.Empty;
            // Overwritten by the API result before it is checked.
            int nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusUnknownError;

            try
            {
                // Validation precedes repository access.
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The auth status code is logged and sent in the fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString(vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(vaEx.StatusCode);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

            // Cloaks are listed for the session user only; the client cannot name another user.
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            try
            {
                // Starts null and is filled by the API through ref.
                VaultNameValueCollection sqlDataSet = null;
                // Returns a status code and fills sqlDataSet with the user's cloaked entries.
                nRetval = VaultServiceAPI.ListCloakedObjects(nRepID, nUserID, ref sqlDataSet);
                // The collection is read only on success; on failure CloakedObjectsArray is left
                // as the caller sent it and a fault follows anyway.
                if ( (int)VaultServiceStatusCodes.VSC_Success == nRetval )
                {
                    // Produces the jagged string array sent to the client, built from the
                    // collection's name and value pairs.
                    CloakedObjectsArray = sqlDataSet.GetNameValuesArray();
                }
            }
            catch ( Exception e )
            {
                // Full exception to the log, message only to the client.
                VaultServiceAPISystem.LogException ( e );
                throw new VaultSoapException( e.Message );
            }

            // Status line under the ListCloakedObjects label.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("ListCloakedObjects") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // This throw is outside the try, so it is not caught and rewrapped by the general
            // handler above.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

            // Reached only on success.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

            // Always VSC_Success here.
            return nRetval;
        }

        /// <summary>
        /// This method cloaks an object from a user in a repository.
        /// </summary>
        /// <param name="nRepID">The repository object is to be cloaked in.</param>
        /// <param name="ItemPath">The full path of the vault object to be cloaked.</param>
        /// <returns></returns>
        [SoapHeaderAttribute("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true,
        Description = "list all cloaked objects for a user in a repository.")]
        public int CloakObject(int nRepID, string ItemPath)
        {
            // Log text for whichever path ends the call.
            string strLogEvent = string.Empty;
            // Overwritten by the API result or bypassed by a throw.
            int nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusUnknownError;

            try
            {
                // Validation precedes any cloak change.
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The auth status code is logged and sent in the fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString(vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(vaEx.StatusCode);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

            // The cloak is recorded for the session user.
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            try
            {
                // ItemPath is passed unchanged; whether it must exist and what a duplicate cloak
                // returns are decided by the API's status code.
                nRetval = VaultServiceAPI.CloakObject(nRepID, nUserID, ItemPath);
            }
            catch (Exception e)
            {
                // Unexpected exceptions are logged in full and reported by message.
                VaultServiceAPISystem.LogException(e);
                throw new VaultSoapException(e.Message);
            }

            // Status line under the CloakObject label.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("CloakObject") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // Any non-success code from the API becomes a fault.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

            // Reached only on success.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

            // Always VSC_Success here.
            return nRetval;
        }

        /// <summary>
        /// This method uncloaks an object for a user in a repository.
        /// </summary>
        /// <param name="nRepID">The repository to be uncloaked in.</param>
        /// <param name="ItemPath">The vault object to be uncloaked.</param>
        /// <returns></returns>
        [SoapHeaderAttribute("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true,
        Description = "list all cloaked objects for a user in a repository.")]
        public int UnCloakObject(int nRepID, string ItemPath)
        {
            // Overwritten by the API result or bypassed by a throw.
            int nRetval = (int)VaultServiceStatusCodes.VSCVault_StatusUnknownError;
            // Log text for whichever path ends the call.
            string strLogEvent = null;

            try
            {
                // Validation precedes any cloak change.
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The auth status code is logged and sent in the fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString(vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(vaEx.StatusCode);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

            // Uncloaking applies to the session user's own cloak list.
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            try
            {
                // The path is passed unchanged; removing a cloak that does not exist is handled by
                // the API's status code.
                nRetval = VaultServiceAPI.UnCloakObject(nRepID, nUserID, ItemPath);
            }
            catch (Exception e)
            {
                // Full exception to the log, message only to the client.
                VaultServiceAPISystem.LogException(e);
                throw new VaultSoapException(e.Message);
            }

            // Status line under the UnCloakObject label.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("UnCloakObject") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // A non-success status from the API becomes a fault.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

            // Reached only on success.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

            // Always VSC_Success here.
            return nRetval;
        }

		/// <summary>
		/// This method gets repository options.
		/// </summary>
		/// <param name="vOptions">Ref to a list of repository options from the database.</param>
		/// <returns></returns>
		[SoapHeaderAttribute("_authHdr",Direction=SoapHeaderDirection.In,Required=true)]
		[WebMethod(EnableSession = true,
		Description="Get Repository Options")]
		public int GetRepositoryOptions(ref VaultLib.VaultRepositoryOptions vOptions)
		{
			// Overwritten by ListRepositoryOptions before the final check.
			int					nRetval = (int)VaultServiceStatusCodes.VSC_Failure;
			// Log text for whichever path ends the call.
			string				strLogEvent = null;

			try
			{
				// Validation precedes any database or application-state access.
				VaultServiceSystem.ValidateToken (_authHdr);
			}
			catch (VaultAuthException vaEx)
			{
				// The auth status code is logged and sent in the fault.
				strLogEvent = VaultServiceAPISystem.GetErrorString (vaEx.StatusCode);
				VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
				throw new VaultSoapException(vaEx.StatusCode);
			}
				
			// Start trace, named by reflection.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );
			
            // Everything up to the integration list runs in one try, so a failure in any step
            // reaches the handlers below.
            try
			{
                // Fills the caller's options object in place; its status is not checked until the
                // end, so the steps below run even when this call failed.
                nRetval = VaultAdminServiceAPI.ListRepositoryOptions(vOptions);
                // Server settings come from application-wide state, not from the repository
                // database.
                HybridDictionary appSettings = (HybridDictionary)ApplicationState.Instance["AppServerSettings"];
                VaultServerOptions so = (VaultServerOptions)appSettings["ServerOptions"];
                // MaxRequestLength is held as text in kilobytes; for example "4096" becomes 4096 *
                // 1024 = 4194304 bytes. Text that is not a number makes Int64.Parse throw, which
                // the general handler turns into a fault with the parse message.
                vOptions.MaxRequestLengthBytes = Int64.Parse(so.MaxRequestLength) * 1024;

				// Insert integration connections to repository options.
				List<string> lConnections = null;
				// The returned status is not kept; only the list filled through the out parameter
				// matters here, and it is looked up by the RepID already in vOptions.
				VaultServiceAPI.GetIntegrations( vOptions.RepID, true, out lConnections );
			   
				// An empty or null list leaves IntegrationConnections as the options object
				// already had it.
				if ( lConnections != null && lConnections.Count > 0 )
				{
					vOptions.IntegrationConnections = lConnections.ToArray(); 
				}
			}
			catch ( VaultDbException er )
			{
				// Database failures keep their status code in the fault.
				strLogEvent = VaultServiceAPISystem.GetErrorString(er.StatusCode);
				VaultServiceAPISystem.LogMessage (VaultLogEntryType.VLE_Error, strLogEvent);
				throw new VaultSoapException( er.StatusCode );
			}
			catch ( Exception e )
			{
				// Any other exception, including a bad MaxRequestLength, is logged in full and
				// reported by message.
				VaultServiceAPISystem.LogException ( e );
				throw new VaultSoapException( e.Message );
			}
				
			// Logged under the ListRepositoryOptions label, not the web method's own name.
			strLogEvent = VaultServiceAPISystem.GetLogEvent("ListRepositoryOptions") + VaultServiceAPISystem.GetErrorString(nRetval);
			// Error level on failure, call-trace level on success.
			VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
			// The status comes from ListRepositoryOptions alone, so a failure there is reported
			// here even though the later steps ran.
			if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
				throw new VaultSoapException(nRetval);

			// Reached only on success.
			VaultServiceAPISystem.LogMessage( VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished." );

			// Always VSC_Success here.
			return nRetval;
		}

        /// <summary>
        /// Web method that returns folder or file properties for a repository path at a given
        /// object version, filling vProperties through the API for the session user.
        /// </summary>
        [SoapHeaderAttribute("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        [WebMethod(EnableSession = true,
        Description = "Get Folder/File Properties.")]
        public int GetObjectProperties(int nRepID, string strItemPath, long nObjVerID, ref VaultObjectProperties vProperties)
        {
            // Overwritten by the API result or bypassed by a throw.
            int nRetval = (int)VaultServiceStatusCodes.VSC_Failure;
            // Log text for whichever path ends the call.
            string strLogEvent = null;

            try
            {
                // Validation precedes repository access.
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException vaEx)
            {
                // The auth status code is logged and sent in the fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString(vaEx.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(vaEx.StatusCode);
            }

            // Start trace, named by reflection.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

            // Properties are read as the session user.
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

            try
            {
                // Argument order here is user first, then repository, the reverse of the cloak
                // calls; the path and version are passed unchecked.
                nRetval = VaultServiceAPI.GetObjectProperties( nUserID, nRepID, strItemPath, nObjVerID, ref vProperties );
            }
            catch (VaultDbException er)
            {
                // Database failures keep their status code in the fault.
                strLogEvent = VaultServiceAPISystem.GetErrorString(er.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Error, strLogEvent);
                throw new VaultSoapException(er.StatusCode);
            }
            catch (Exception e)
            {
                // Any other exception is logged in full and reported by message.
                VaultServiceAPISystem.LogException(e);
                throw new VaultSoapException(e.Message);
            }

            // Status line under the GetObjectProperties label.
            strLogEvent = VaultServiceAPISystem.GetLogEvent("GetObjectProperties") + VaultServiceAPISystem.GetErrorString(nRetval);
            // Error level on failure, call-trace level on success.
            VaultServiceAPISystem.LogMessage((nRetval == (int)VaultServiceStatusCodes.VSC_Success) ? VaultLogEntryType.VLE_Calltrace : VaultLogEntryType.VLE_Error, strLogEvent);
            // A non-success status becomes a fault.
            if (nRetval != (int)VaultServiceStatusCodes.VSC_Success)
                throw new VaultSoapException(nRetval);

            // Reached only on success.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VLE_Calltrace, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

            // Always VSC_Success here.
            return nRetval;
        }
        #endregion web methods
	}
}
