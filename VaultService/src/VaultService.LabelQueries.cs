/*
 * SOAP web methods on the partial VaultService class that expose label queries, label structure
 * and promotion, folder listings, serial number lists and session checks over ASMX. Most methods
 * follow one pipeline: validate the _authHdr token, log a start entry, read the session user ID,
 * delegate to VaultServiceAPI or VaultAdminServiceAPI, log the result code at INFORMATION or ERROR
 * level, turn a failing code into a VaultSoapException, then log a finish entry. The ASP.NET
 * session is shared state. Label queries are a Begin/GetItems/End sequence keyed by
 * Session.SessionID and a query token, so all three calls must come from the same session.
 * BeginMergeBranchesHistoryQuery keeps its history query object in the session under
 * "HistoryQueries", and GetLabelStructure keeps a download object under "Download" for later
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web.SessionState;
using VaultLib;
using VaultServiceAPILib;
using System.Web.Configuration;
using VaultWebLib;
using VaultServiceBase;
using System.Net.Security;
using System.Reflection;

namespace VaultService
{
	public partial class VaultService : System.Web.Services.WebService
	{
		#region Web Methods
		/// <summary>
		/// Fetches extended properties of one object version at a path as a jagged name/value
		/// array. A failed token check, a VaultDbException, any other exception and any non-OK
		/// result code all end in a VaultSoapException. The method therefore only ever returns
		/// RESULT_OK. If the API succeeds but gives no collection, strNameValues keeps whatever
		/// value the caller sent.
		/// </summary>
		[SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In), 
		 WebMethodAttribute(
			 EnableSession=true, 
			 Description="Get Extended Object Properties."
			 )]
		public int GetExtObjectProperties(int nRepID, string strItemPath, long nObjVerID, ref string[][] strNameValues)
		{
			// Placeholder only. The API call below always overwrites it before the value is read.
			int nResult = 1;
			string strLogMessage = null;

			try
			{
				// ValidateToken signals a bad header by throwing VaultAuthException. Its status
				// code is logged and rethrown as a SOAP exception before any work is done or any
				// start entry is written.
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " started."
				);

			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			VaultNameValueCollection nvc = null;
			try
			{
				// A database exception keeps its specific status code for the client. Any other
				// exception is logged in full and only its message reaches the SOAP fault.
				nResult = VaultServiceAPI.GetExtObjectProperties(nUserID, nRepID, strItemPath, nObjVerID, ref nvc);
			}
			catch (VaultDbException de)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(de.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(de.StatusCode);
			}
			catch (Exception Exc)
			{
				VaultServiceAPISystem.LogException(Exc);
				throw new VaultSoapException(Exc.Message);
			}

			// The collection is converted only on success, so a failing call never overwrites the
			// caller's array.
			if (AppCodeErrors.RESULT_OK == nResult)
			{
				if (nvc != null)
				{
					strNameValues = nvc.GetNameValuesArray();
				}
			}

			strLogMessage = VaultServiceAPISystem.GetLogEvent("GetExtObjectProperties")
				+ VaultServiceAPISystem.GetErrorString(nResult);

			VaultServiceAPISystem.LogMessage(
				((int) AppCodeErrors.RESULT_OK == nResult) ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
			);

			// A non-OK code is logged above first, then thrown, so the finish entry is written
			// only for successful calls.
			if (AppCodeErrors.RESULT_OK != nResult)
			{
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}

		/// <summary>
		/// Returns the current serial numbers. Unlike most methods here, an authentication failure
		/// is thrown without being logged.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="List all Serial Numbers"
			 ),
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int ListSerialNums(ref string[] SNs)
		{
			int result = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " started."
				);

			// MUST GET SESSION USER!!
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultStringColl coll = null;
				// SNs is cleared before the call, so it stays null unless the lookup returns
				// RESULT_OK.
				SNs = null;
				result = VaultAdminServiceAPI.GetSerialNums(out coll);
				if (AppCodeErrors.RESULT_OK == result)
				{
					// The collection is converted with ToArray(typeof(string)). This cast is only
					// valid because every element is a string.
					SNs = (string[])(coll.ToArray(typeof(string)));
				}
			}
			catch (VaultDbException de)
			{
				// A database exception is folded into the result code so it takes the same throw
				// path as a failing return code. Other exception types are not caught here.
				result = de.StatusCode;
			}

			if (AppCodeErrors.RESULT_OK != result)
			{
				throw new VaultSoapException(result);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " finished."
				);

			return result;
		}

		/// <summary>
		/// Same flow as ListSerialNums but reads the old serial number list through
		/// GetOldSerialNums.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="List all Serial Numbers"
			 ),
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int ListOldSerialNums(ref string[] SNs)
		{
			int result = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " started."
				);

			// MUST GET SESSION USER!!
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultStringColl coll = null;
				// Cleared first so a failed lookup returns a null array.
				SNs = null;
				result = VaultAdminServiceAPI.GetOldSerialNums(out coll);
				if (AppCodeErrors.RESULT_OK == result)
				{
					SNs = (string[])(coll.ToArray(typeof(string)));
				}
			}
			catch (VaultDbException de)
			{
				result = de.StatusCode;
			}

			if (AppCodeErrors.RESULT_OK != result)
			{
				throw new VaultSoapException(result);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " finished."
				);

			return result;
		}

		/// <summary>
		/// Maps each object version ID to the tree revision that created it, filling
		/// nOriginTreeRevIDs through the ref argument. The API takes the repository ID before the
		/// user ID, which is the reverse of GetExtObjectProperties.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="For each object version id (objverid) return the corresponding tree revision which created the version of that object"
			 ),
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int GetObjVerIDTreeRevOrigin(int nRepID, long[] nObjVerIDs, ref long[] nOriginTreeRevIDs)
		{
			string strLogMessage = null;
			// Starting at FAILED matters here. If the API throws, the empty catch below leaves
			// this value in place, so the error is still logged and thrown to the client as
			// FAILED.
			int nResult = (int)AppCodeErrors.FAILED;
			
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				VaultServiceAPISystem.LogMessage(
					VaultLogEntryType.ERROR, 
					VaultServiceAPISystem.GetErrorString(ae.StatusCode)
					);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " started."
				);
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				nResult = VaultServiceAPI.GetObjVerIDTreeRevOrigin(nRepID, nUserID, nObjVerIDs, ref nOriginTreeRevIDs);
			}
			catch
			{
			}


			// Logged under the event key "GetOriginTxID" rather than this method's name.
			strLogMessage = VaultServiceAPISystem.GetLogEvent("GetOriginTxID")
				+ VaultServiceAPISystem.GetErrorString(nResult);

			VaultServiceAPISystem.LogMessage(
				(nResult == 0) ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			if (AppCodeErrors.RESULT_OK != nResult)
			{
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}

		/// <summary>
		/// Needs no session and no auth header and always returns 1, so a client can test
		/// reachability without a token.
		/// </summary>
		[WebMethod(
			 EnableSession=false, 
			 Description="General ping"
			 )]
		public int Ping()
		{
			return 1;
		}

		/// <summary>
		/// Succeeds only if the header token validates. The session user ID is read but nothing
		/// else is checked, and RESULT_OK is returned; a bad token raises a SOAP exception instead.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Web Method to validate the currently logged in user."
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int ValidateSession()
		{
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				VaultServiceAPISystem.LogMessage(
					VaultLogEntryType.ERROR, 
					VaultServiceAPISystem.GetErrorString(ae.StatusCode)
				);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started."
				);
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished."
				);
			return (int)AppCodeErrors.RESULT_OK;
		}

		/// <summary>
		/// Opens a label query for a path or object ID and returns the row counts and a query
		/// token. The query is registered under Session.SessionID, so GetLabelQueryItems and
		/// EndLabelQuery must pass this token from the same session. The API call has no try/catch,
		/// so its exceptions reach the ASMX runtime unchanged.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Open a query on the server for labels"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int BeginLabelQuery(
			int nRepID, 
			string strItemPath, 
			long nObjID, 
			bool bGetRecursive, 
			bool bGetInherited, 
			ushort nObjTypeFlags, 
			long nRowLimit, 
			out long nRowsRetrieved, 
			out long nRowsRetrievedRecursive, 
			out string strQryToken
		)
		{
			string strLogMessage = string.Empty;
			int nResult = (int)AppCodeErrors.FAILED;
			
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started."
				);

			// The user ID scopes which labels the query may return. The fixed (short)0 argument in
			// the call below is passed for every request.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			//Get labels for the given path.  
			nResult = VaultServiceAPI.BeginLabelQuery(Session.SessionID, nRepID, nUserID, (short)0, strItemPath, nObjID, bGetRecursive, bGetInherited, nObjTypeFlags, nRowLimit, out nRowsRetrieved, out nRowsRetrievedRecursive, out strQryToken);


			strLogMessage = VaultServiceAPISystem.GetLogEvent("BeginLabelQuery")
				+ VaultServiceAPISystem.GetErrorString(nResult);

			VaultServiceAPISystem.LogMessage(
				(nResult == 0)  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			if (AppCodeErrors.RESULT_OK != nResult)
			{
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}

		/// <summary>
		/// Reads the rows between nBegin and nEnd from one result set of a query opened by
		/// BeginLabelQuery. The query is located by session ID plus token.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Retrieve a range of items from an open label query on the server"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int GetLabelQueryItems(
			string strQryToken,
			int nQueryResultSet,
			long nBegin,
			long nEnd,
			out VaultLabelItemX[] vliItems
		)
		{
			string strLogMessage = string.Empty;
			int nResult = (int)AppCodeErrors.FAILED;
			
			// Preset to null so the out argument already has a value before any exit path.
			vliItems = null;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started."
				);

			// The lookup below uses the session ID and token rather than this user ID.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			nResult = VaultServiceAPI.GetLabelQueryItems(Session.SessionID, strQryToken, nQueryResultSet, nBegin, nEnd, out vliItems);


			strLogMessage = VaultServiceAPISystem.GetLogEvent("GetLabelQueryItems")
				+ VaultServiceAPISystem.GetErrorString(nResult);

			VaultServiceAPISystem.LogMessage(
				(nResult == 0)  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			if (AppCodeErrors.RESULT_OK != nResult)
			{
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}

		/// <summary>
		/// Closes a label query opened by BeginLabelQuery in this session. Unlike its siblings it
		/// never reads the session user ID.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Close a label query on the server"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int EndLabelQuery(
			string strQryToken
		)
		{
			string strLogMessage = string.Empty;
			int nResult = (int)AppCodeErrors.FAILED;
			
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started."
				);

			nResult = VaultServiceAPI.EndLabelQuery(Session.SessionID, strQryToken);


			strLogMessage = VaultServiceAPISystem.GetLogEvent("EndLabelQuery")
				+ VaultServiceAPISystem.GetErrorString(nResult);

			VaultServiceAPISystem.LogMessage(
				(nResult == 0)  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			if (AppCodeErrors.RESULT_OK != nResult)
			{
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}

		/// <summary>
		/// Opens a version history query and a label query together for a merge-branches request.
		/// The history query object is stored in the session and its QueryID goes back as
		/// strVersionQryToken. The label token, genesis version and merge markers come back
		/// directly.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Open a query on the server for labels"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int BeginMergeBranchesHistoryQuery(
			VaultMergeBranchesHistoryQueryRequest mbhqr, 
			long nRowLimit, 
			out long nVersionRowsRetrieved, 
			out string strVersionQryToken, 
			out long nGenesisVersion, 
			out long nLabelsRowsRetrieved, 
			out string strLabelQryToken,
			out MergeMarker[] arMergeMarkers
		)
		{
			// Every out argument is preset. The API overwrites most of them, but
			// strVersionQryToken and arMergeMarkers stay empty or null when the API returns no
			// query object or no merge list.
			nVersionRowsRetrieved = 0;
			nGenesisVersion = 1;
			nLabelsRowsRetrieved = 0;
			strVersionQryToken = strLabelQryToken = string.Empty;
			arMergeMarkers = null;

			string strLogMessage = string.Empty;
			int nResult = (int)AppCodeErrors.FAILED;
			
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			// Buffer our ASMX started/ASMX finished log entries so they only get written
			// out at the information log level.
			string methodName = null;
			// methodName doubles as a flag: it is non-null only when the log level is INFORMATION,
			// and later decides whether success entries are written. For example, at ERROR level a
			// successful call writes no entries at all, while a failure still logs and throws.
			if (VaultServiceAPISystem.GetLogLevel() == (int)VaultLogEntryType.INFORMATION)
			{
				methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
				VaultServiceAPISystem.LogMessage(
					VaultLogEntryType.INFORMATION,
					"ASMX: {0} started.",
					methodName
				);
			}

			VaultIntHistoryQuery hq = null;
			List<VaultLib.MergeMarker> merges = null;

			nResult = VaultServiceAPI.BeginMergeBranchesHistoryQuery(
				Session.SessionID, 
				VaultServiceAPISystem.GetSessionUserID(), 
				mbhqr, 
				nRowLimit, 
				out nVersionRowsRetrieved, 
				out hq, 
				out nGenesisVersion, 
				out nLabelsRowsRetrieved, 
				out strLabelQryToken, 
				out merges
			);
			if ((int)AppCodeErrors.RESULT_OK == nResult)
			{
				//Save the query reference in the vault session client side which is per user per repository.  
				if (null != hq)
				{
					// The table of history queries is created lazily, once per session.
					Hashtable htQueries = (Hashtable) Session["HistoryQueries"];

					if (null == htQueries)
					{
						Session["HistoryQueries"] = htQueries = new Hashtable();
					}

					// The lock serializes writes to the session-wide table. A query with an
					// existing QueryID replaces the earlier entry.
					lock (htQueries)
					{
						htQueries[hq.QueryID] = hq;
					}

					strVersionQryToken = hq.QueryID;
				}
				if (null != merges)
				{
					arMergeMarkers = merges.ToArray();
				}
			}
			// This block is skipped entirely for a success at a non-INFORMATION log level.
			if (AppCodeErrors.RESULT_OK != nResult || null != methodName)
			{
				strLogMessage = string.Format(
					"{0} returned: {1}",
					(null == methodName) ? System.Reflection.MethodBase.GetCurrentMethod().Name : methodName,
					VaultServiceAPISystem.GetErrorString(nResult)
				);

				VaultServiceAPISystem.LogMessage(
					(AppCodeErrors.RESULT_OK != nResult)  ? VaultLogEntryType.ERROR : VaultLogEntryType.INFORMATION, 
					strLogMessage
				);

				if (AppCodeErrors.RESULT_OK != nResult)
				{
					throw new VaultSoapException(nResult);
				}
				
				if (null != methodName)
				{
					VaultServiceAPISystem.LogMessage(
						VaultLogEntryType.INFORMATION,
						"ASMX: {0} finished.",
						methodName
					);
				}
			}

			return nResult;
		}

	/// <summary>
	/// Returns the label paths, object label paths, root ID, last-modified time and repository and
	/// file deltas for a label at a path. nLabelID and strLabel are passed by ref, so the API may
	/// rewrite them. LABEL_CHANGED counts as success, and any download object is parked in the
	/// session for a later call.
	/// </summary>
	[WebMethod(
		 EnableSession=true, 
		 Description="Get a delta describing the label found at item path."
		 ), 
	 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int GetLabelStructure(
			int nRepID,
			string strItemPath,
			ref long nLabelID,
			ref string strLabel,
			string strLabelSubPath,
			out string[] arLabelPaths, 
			out string[] arObjLabelPaths, 
			out long nRootID, 
			out VaultDateTime dtLastModified, 
			out VaultRepositoryDelta rd,
			out VaultFileDelta fd
		)
		{
			string strLogMessage = null;
			int nResult = (int)AppCodeErrors.FAILED;
			nRootID = 0;
			// Outputs are preset so callers get empty values on a code the block below does not
			// fill.
			dtLastModified = VaultDate.EmptyDate();
			rd = null;
			fd = null;
			arObjLabelPaths = arLabelPaths = null;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started."
				);

			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			
			VaultIntDnld dnld = null;

			StringCollection sc = null;
			StringCollection oc = null;
			nResult = VaultServiceAPI.GetLabelStructureDelta(nUserID, nRepID, strItemPath, ref nLabelID, ref strLabel, strLabelSubPath, out nRootID, out dtLastModified, out sc, out oc, out rd, out fd, out dnld);
			// Outputs are filled for both RESULT_OK and LABEL_CHANGED.
			if (((int) AppCodeErrors.RESULT_OK == nResult) || ((int) AppCodeResults.LABEL_CHANGED == nResult))
			{
				if (sc != null)
				{
					// Both arrays are filled only when sc has entries. oc is copied under sc's
					// checks with its own count, so oc must be non-null whenever sc is non-empty.
					if (0 < sc.Count)
					{
						arLabelPaths = new string[sc.Count];
						sc.CopyTo(arLabelPaths, 0);
						arObjLabelPaths = new string[oc.Count];
						oc.CopyTo(arObjLabelPaths, 0);
					}
				}
				if (null != dnld)
				{
					// A new download object replaces any earlier one in this session.
					Session["Download"] = dnld;
				}
			}

			strLogMessage = VaultServiceAPISystem.GetLogEvent("GetLabelStructure")
				+ VaultServiceAPISystem.GetErrorString(nResult);

			// LABEL_CHANGED is mapped to RESULT_OK only to pick the log level and decide whether
			// to throw. The original nResult is still returned, so a client receives LABEL_CHANGED
			// as a success code.
			int coalescedResult = nResult;
			if ((int)AppCodeResults.LABEL_CHANGED == coalescedResult)
			{
				coalescedResult = (int)AppCodeErrors.RESULT_OK;
			}
			VaultServiceAPISystem.LogMessage(
				( coalescedResult == 0 )  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			if (AppCodeErrors.RESULT_OK != coalescedResult)
			{
				// The exception carries the original code, not the coalesced one.
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}
		
		/// <summary>
		/// Returns the entries of folder nID at version nVersion as a folder delta. Any non-OK code
		/// is thrown.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Get a folder's entry list"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int GetFolderEntries(
			int nRepID,
			long nID,
			long nVersion,
			out VaultFolderDelta vfdFolder
		)
		{
			vfdFolder = null;

			string strLogMessage = null;
			int nResult = (int)AppCodeErrors.FAILED;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started."
				);
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			
			nResult = VaultServiceAPI.GetFolderEntriesDelta(nUserID, nRepID, nID, nVersion, out vfdFolder);

			strLogMessage = VaultServiceAPISystem.GetLogEvent("GetFolderEntries")
				+ VaultServiceAPISystem.GetErrorString(nResult);
			VaultServiceAPISystem.LogMessage(
				( AppCodeErrors.RESULT_OK == nResult )  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			if (AppCodeErrors.RESULT_OK != nResult)
			{
				throw new VaultSoapException(nResult);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}
		
		/// <summary>
		/// Promotes items into an existing label. The API gets a fixed true flag, an empty date and
		/// a false import flag. A failing code is logged but not thrown, so the client must check
		/// the return value, nIdxFailed and strRootPathConflict. The finish entry is written even
		/// on failure.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Promote Items for a label"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In) ]
		public int PromoteLabelItems(
			int nRepID,
			string strItemPath,
			long nLabelID,
			string strLabelName,
			VaultLabelPromotionItem[] vlpi,
			ref VaultDateTime dtLastChange,
			out int nIdxFailed,
			out string strRootPathConflict
		)
		{
			// -1 is the preset for nIdxFailed, which the API then sets through its out argument.
			nIdxFailed = -1;
			strRootPathConflict = string.Empty;

			string strLogMessage = null;
			int nResult = (int)AppCodeErrors.FAILED;			

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " started."
				);

			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			
			nResult = VaultServiceAPI.PromoteLabelItems(nUserID, nRepID, strItemPath, true, nLabelID, strLabelName, vlpi, VaultDate.EmptyDate(), false, ref dtLastChange, out nIdxFailed, out strRootPathConflict);

			strLogMessage = VaultServiceAPISystem.GetLogEvent("PromoteLabelItems")
				+ VaultServiceAPISystem.GetErrorString(nResult);
			VaultServiceAPISystem.LogMessage(
				( AppCodeErrors.RESULT_OK == nResult )  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}
		
		/// <summary>
		/// Runs the same promotion as PromoteLabelItems but dated at labelDate and flagged as an
		/// import. Like PromoteLabelItems it returns failing codes instead of throwing.
		/// </summary>
		[WebMethod(
			 EnableSession=true, 
			 Description="Get a folder's entry list"
			 ), 
		 SoapHeader("_authHdr", Required=true, Direction=SoapHeaderDirection.In)]
		public int ImportPromoteLabelItems(
			int nRepID,
			string strItemPath,
			long nLabelID,
			string strLabelName,
			VaultLabelPromotionItem[] vlpi,
			VaultDateTime labelDate,
			ref VaultDateTime dtLastChange,
			out int nIdxFailed
		)
		{
			nIdxFailed = -1;

			string strLogMessage = null;
			int nResult = (int)AppCodeErrors.FAILED;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException ae)
			{
				strLogMessage = VaultServiceAPISystem.GetErrorString(ae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, strLogMessage);
				throw new VaultSoapException(ae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " started."
				);
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// The API's root-path conflict is received here but not returned to the client.
			string strRootPathConflict = null;

			// Promote as of the label date, flagged as an import
			nResult = VaultServiceAPI.PromoteLabelItems(
				nUserID,
				nRepID,
				strItemPath,
				true,
				nLabelID,
				strLabelName,
				vlpi,
				labelDate,
				true,
				ref dtLastChange,
				out nIdxFailed,
				out strRootPathConflict
			);
			
			// Logged under the same event key as PromoteLabelItems, so both calls share one log
			// event name.
			strLogMessage = VaultServiceAPISystem.GetLogEvent("PromoteLabelItems")
				+ VaultServiceAPISystem.GetErrorString(nResult);
			VaultServiceAPISystem.LogMessage(
				( AppCodeErrors.RESULT_OK == nResult )  ? VaultLogEntryType.INFORMATION : VaultLogEntryType.ERROR, 
				strLogMessage
				);

			VaultServiceAPISystem.LogMessage(
				VaultLogEntryType.INFORMATION, 
				"ASMX: " + System.Reflection .MethodBase.GetCurrentMethod().Name + " finished."
				);
			
			return nResult;
		}

		#endregion
	}	
}
