/*
 * Serves session-bound SOAP calls that end a download, check out files or undo checkouts, read
 * user, notification and email options, and manage history favorites. Every method first validates
 * the _authHdr token; an auth failure is logged and thrown as a VaultSoapException carrying its
 * status. It then logs a start line and calls VaultServiceAPI, passing the session user's ID where
 * the call is per user. It logs a result line built from GetLogEvent plus GetErrorString, and all
 * methods except EndDownloadFiles turn a non-zero status into a SOAP fault. State shared between
 * calls lives in the ASP.NET session, above all the "Download" object that EndDownloadFiles
 * removes and disposes.
 */
using System;
using System.Web;
using System.Web.Services;
using VaultLib;
using VaultServiceBase;
using System.Web.Services.Protocols;
using VaultServiceAPILib;
using System.Web.Configuration;
using System.Data.Common;

namespace VaultService
{
	public partial class VaultService : WebService
	{
        /// <summary>
        /// Ends only the download whose ID matches the VaultIntDnld held in the session under
        /// "Download". Unlike the other methods here, a missing or mismatched download is not
        /// thrown. It is logged and returned as status 2101.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "End a repository data download.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int EndDownloadFiles(string strDownloadID)
        {
            // The 1005 is always replaced before the method returns, because the only path that
            // skips the later assignments throws on an auth failure.
            int nRetVal = 1005;
            string strBuffer;

            //go ahead and wait for any existing Download on this session to be resolved...
            lock (Session["EndDownload"])
            {
                // The work from here runs under a lock on the session's "EndDownload" object, so
                // concurrent end requests on one session run one at a time. C# lock throws on a
                // null reference, so that session entry must already exist when this is called.
                VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "Ending download process");

                try {
                    VaultServiceSystem.ValidateToken(_authHdr);
                }
                catch (VaultAuthException ex) {
                    strBuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
                    VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strBuffer);
                    throw new VaultSoapException(ex.StatusCode);
                }

                VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

                nRetVal = 2101;
                // The "Download" entry is the VaultIntDnld that GetRepositoryStructure stores on
                // success, so the ID check ties this call to that earlier download.
                VaultServiceAPILib.VaultIntDnld vdl = (VaultServiceAPILib.VaultIntDnld)Session["Download"];
                if (vdl != null && vdl.DownloadID == strDownloadID)
                {
                    nRetVal = 0;
                    // The entry is removed from the session before the object is disposed, so no
                    // later call on this session can pick up a disposed download.
                    Session.Remove("Download");
                    vdl.Dispose();
                    vdl = null;
                }
                else
                {
                    strBuffer = VaultServiceAPISystem.GetErrorString(2101);
                    VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strBuffer);
                }

                // A single result line covers both outcomes: status 0 is logged as Detailed and
                // 2101 as Error.
                strBuffer = VaultServiceAPISystem.GetLogEvent("EndDownloadProcess") + VaultServiceAPISystem.GetErrorString(nRetVal);
                VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal == 0 ? VaultLogEntryType.Detailed : VaultLogEntryType.Error), strBuffer);
            }

            // The "finished" line is logged after the lock is released.
            VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

            return nRetVal;
        }

		/// <summary>
		/// Checks out files in repository nRepID for the logged-in caller. Any non-zero status from
		/// the API, including database and tree-build failures, ends as a VaultSoapException.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Request checkouts for files")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int CheckOutFiles(int nRepID,ref VaultRequestCheckOut[] vrcoCheckouts)
		{
			string strbuffer=null;
			int nRetVal=1005;

            VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "Checking out Files");
			
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}
			
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name +" started.");

			
			try
			{
				// Only the presence of login info matters here. Reading Current throws
				// NoLoginInfoException when there is none, and this becomes fault 1011; the value
				// read is not used.
				VaultLoginInfo vli = VaultLoginInfo.Current;
			}
			catch(NoLoginInfoException)
			{
				throw new VaultSoapException(1011);
			}

			try
			{
				// The ref array is passed by value here, so the API can change its elements but
				// cannot replace the array the client gets back.
				nRetVal = VaultServiceAPILib.VaultServiceAPI.CheckOutFiles(nRepID,vrcoCheckouts);
			}
			catch(VaultLib.VaultDbException ex)
			{
				// Database and tree-build exceptions become the status rather than propagating, so
				// they are logged as the result line and thrown below. Other exception types pass
				// through unchanged.
				nRetVal = ex.StatusCode;
			}
			catch (VaultLib.VaultBuildTreeException ex)
			{
				nRetVal = ex.StatusCode;
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("CheckOutFiles") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal!=0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name +" finished.");

			return nRetVal;
		}

		/// <summary>
		/// Undoes checkouts for each request in repository nRepID. It logs one line per request
		/// plus an overall line, then throws if the overall status is non-zero.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Unlock the specified files.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int UndoCheckOut(int nRepID, ref VaultRequestUndoCheckOut[] requests)
		{
			string strbuffer = string.Empty;
			int nRetVal=1005;

			
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name +" started.");

			try
			{
				// requests is passed by ref, so the API may replace the array, and the per-request
				// log below reads whatever it returns.
				nRetVal = VaultServiceAPILib.VaultServiceAPI.UndoCheckOut(nRepID, ref requests);
			}
			catch(VaultDbException vde)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(vde.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(vde.StatusCode);
			}

			// One entry type is chosen from the overall status and reused for every request line.
			// Lines for requests that succeeded are therefore logged as errors when the whole call
			// failed.
			VaultLogEntryType let = nRetVal == 0 ? VaultLogEntryType.Detailed : VaultLogEntryType.Error;

			foreach(VaultRequestUndoCheckOut req in requests)
			{
				// Each line holds the request's runtime type name, the "returned" log event padded
				// to 11 characters, and the text for that request's own response status.
				strbuffer = req.GetType().ToString() + VaultServiceAPISystem.GetLogEvent("returned").PadLeft(11) + VaultServiceAPISystem.GetErrorString(req.Response.Status);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(let, strbuffer);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(let, VaultServiceAPISystem.GetLogEvent("UndoCheckout") + VaultServiceAPISystem.GetErrorString(nRetVal));

			if(nRetVal!=0)
			{
                throw  new VaultSoapException(nRetVal);
			}
			
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name +" finished.");

			return nRetVal;
		}

		/// <summary>
		/// Reads the session user's options in category nCategoryID into two parallel arrays of
		/// names and values.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Get all options for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetUserOptions(int nCategoryID, ref string[] names, ref string[] values)
		{
			string strbuffer = string.Empty;
			int nRetVal = 1005;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			string strMethodName = null;
			// The method name is looked up by reflection only at Detailed log level. A non-null
			// strMethodName also serves as the flag for writing the "finished" line below.
			if (VaultServiceAPISystem.GetLogLevel() == (int)VaultLogEntryType.Detailed)
			{
				strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: {0} started.", strMethodName);
			}

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

			VaultUserOptions uo = new VaultUserOptions ();  

			// No try block surrounds this call, so any exception from the API reaches the client
			// unchanged instead of as a VaultSoapException.
			nRetVal = VaultServiceAPI.GetUserOptions(nUserID, nCategoryID, ref uo);

			// out param

			names = uo.nameList;
			// Both ref arrays are overwritten even when nRetVal is non-zero, before the fault is
			// thrown.
			values = uo.valueList;

			strbuffer = VaultServiceAPISystem.GetLogEvent("GetUserOptions") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal!=0)
			{
				throw new VaultSoapException(nRetVal);
			}
			
			if (strMethodName != null)
			{
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: {0} finished.", strMethodName);
			}

			return nRetVal;
		}

		/// <summary>
		/// Works like GetUserOptions but copies the option arrays only on success. It can also
		/// fetch notification criteria for repository nRepID.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Get all options for the current user on the server.  Pass NULL on param if Notification Options are not req'd")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetUserOptionsEx(int nRepID, int nCategoryID, out string[] arNames, out string[] arValues, ref NotificationCriteriaOptions nco)
		{
			// The out arrays start as null so they have a value on every path, including the early
			// auth fault.
			arNames = arValues = null;
			
			string strbuffer = string.Empty;
			int nRetVal = 1005;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			string strMethodName = null;
			if (VaultServiceAPISystem.GetLogLevel() == (int)VaultLogEntryType.Detailed)
			{
				strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: {0} started.", strMethodName);
			}

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

			VaultUserOptions uo = new VaultUserOptions ();
              
			nRetVal = VaultServiceAPI.GetUserOptions(nUserID, nCategoryID, ref uo);

			// out params
			if (nRetVal == 0)
			{ 
				arNames = uo.nameList;
				arValues = uo.valueList;

                // nco acts only as a request flag: any non-null value is replaced by the API's out
                // result, and null skips the lookup. When the lookup runs, its status replaces the
                // options status, so a notification failure throws even though arNames and
                // arValues were already filled.
                if (nco != null)
                {
                    nRetVal = VaultServiceAPI.GetNotificationCriteriaOptions(nUserID, nRepID, out nco);
                }
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("GetUserOptionsEx") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal!=0)
			{
				throw new VaultSoapException(nRetVal);
			}
			
			if (strMethodName != null)
			{
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: {0} finished.", strMethodName);
			}

			return nRetVal;
		}

		/// <summary>
		/// Stores the session user's email address and diff preference through VaultServiceAPI.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Set email options for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetUserEmailOptions(string emailAddress, bool includeDiffs)
		{
			string strbuffer = string.Empty;
			// This 1 is always replaced by the API status or left behind by a thrown fault, so it
			// is never returned.
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

           
			// Database errors become a fault carrying their status code. Any other exception
			// becomes a fault built from its message, so the result line below is skipped on both
			// paths.
			try
			{
				nRetVal = VaultServiceAPI.SetUserEmailOptions(nUserID,emailAddress,includeDiffs);
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("SetUserEmailOptions") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}

		/// <summary>
		/// Reads the session user's email address and diff flag into the ref parameters, following
		/// the same exception mapping as SetUserEmailOptions.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Get email options for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetUserEmailOptions(ref string emailAddress, ref bool includeDiffs)
		{
			string strbuffer = string.Empty;
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

			try
			{
				nRetVal = VaultServiceAPI.GetUserEmailOptions(nUserID,ref emailAddress, ref includeDiffs);
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			// Unlike its neighbours, this result line uses the reflected method name plus a
			// literal " returned " instead of a GetLogEvent key.
			strbuffer = System.Reflection.MethodBase.GetCurrentMethod().Name + " returned " + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}

		/// <summary>
		/// Returns the session user's history favorites as an array, passing bSendDetails through
		/// to the API.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Add a history favorite for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetHistoryFavorites(ref VaultHistoryFavorite[] vhFavs, bool bSendDetails) 
		{
			string strbuffer = string.Empty;
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException (ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

			try
			{
				VaultHistoryFavoriteColl hfc = new VaultHistoryFavoriteColl();
				nRetVal = VaultServiceAPI.GetHistoryFavorites(nUserID, ref hfc, bSendDetails);
				// The conversion runs whatever status the API returned. A failure here, like any
				// non-database exception in this block, becomes a fault built from its message.
				vhFavs = (VaultHistoryFavorite[])hfc.ToArray(typeof(VaultHistoryFavorite));
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("GetHistoryFavorites") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}

		/// <summary>
		/// Looks up one favorite by nFavID alone. The session user ID is not read or passed to the
		/// API.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Add a history favorite for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetHistoryFavoriteItem(int nFavID, ref VaultHistoryFavorite vhFav) 
		{
			string strbuffer = string.Empty;
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			try
			{
				nRetVal = VaultServiceAPI.GetHistoryFavoriteItem(nFavID, ref vhFav);
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("GetHistoryFavoriteItem") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}

		/// <summary>
		/// Adds hfv as a history favorite owned by the session user.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Add a history favorite for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddHistoryFavorite(VaultHistoryFavorite hfv) 
		{
			string strbuffer = string.Empty;
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

			try
			{
				nRetVal = VaultServiceAPI.AddHistoryFavorite(nUserID, hfv);
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("AddHistoryFavorite") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}

		/// <summary>
		/// Deletes the favorites whose IDs are in nFavIDs. Only the IDs reach the API; the session
		/// user is not passed.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Add a history favorite for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteHistoryFavorite(int[] nFavIDs) 
		{
			string strbuffer=string.Empty;
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			try
			{
				nRetVal = VaultServiceAPI.DeleteHistoryFavorite(nFavIDs);
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("DeleteHistoryFavorite") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}

		/// <summary>
		/// Updates hfv as a favorite of the session user, with the same database and generic
		/// exception mapping as AddHistoryFavorite.
		/// </summary>
		[WebMethod(EnableSession=true,Description="Add a history favorite for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ModifyHistoryFavorite(VaultHistoryFavorite hfv) 
		{
			string strbuffer=string.Empty;
			int nRetVal = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException ex)
			{
				strbuffer = VaultServiceAPISystem.GetErrorString(ex.StatusCode);
				VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strbuffer);
				throw new VaultSoapException(ex.StatusCode);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID ();

			try
			{
				nRetVal = VaultServiceAPI.ModifyHistoryFavorite(nUserID, hfv);
			}
			catch(VaultDbException dbe)
			{
				throw new VaultSoapException(dbe.StatusCode);
			}
			catch(Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strbuffer = VaultServiceAPISystem.GetLogEvent("ModifyHistoryFavorite") + VaultServiceAPISystem.GetErrorString(nRetVal);
			VaultServiceAPILib.VaultServiceAPISystem.LogMessage((nRetVal==0 ?VaultLogEntryType.Detailed: VaultLogEntryType.Error), strbuffer);

			if(nRetVal != 0)
			{
				throw new VaultSoapException(nRetVal);
			}

			VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.Detailed, "ASMX: "+System.Reflection.MethodBase.GetCurrentMethod().Name+" finished.");
		
			return nRetVal;
		}
	}
}
