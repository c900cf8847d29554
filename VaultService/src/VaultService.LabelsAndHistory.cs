/*
 * Exposes SOAP web methods for user options, deleted-object listing, labels and history queries.
 * Most of them follow one pattern: validate the _authHdr token, log a start message, read the
 * session user ID, delegate to VaultServiceAPI, log the status text from GetLogEvent plus
 * GetErrorString, and turn a non-OK status into a VaultSoapException. History queries keep state
 * between calls. A Begin method stores the query object in a Hashtable under
 * Session["HistoryQueries"], keyed by its QueryID, and returns that ID as a token.
 * GetHistoryQueryItems reads ranges from the stored query, and EndHistoryQuery removes and
 * disposes it, so Begin, Get and End must run in the same ASP.NET session.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections;
using System.Reflection;

using VaultLib;
using VaultServiceSQL;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService
{
	public partial class VaultService : System.Web.Services.WebService
	{
		#region Misc Functions

		/// <summary>
		/// Saves option name/value pairs for the session user under nCategoryID; names and values
		/// go to VaultServiceAPI.SetUserOptions unchanged, so any pairing or validation happens
		/// there. Success returns VTE_OK, and every failure surfaces as a VaultSoapException rather
		/// than as a return value.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Set options for the current user on the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetUserOptions( int nCategoryID, string[] names, string[] values )
		{
			string errStr = string.Empty;
			int retVal = 1;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch( VaultAuthException iae )
			{
				// A failed token check is logged and rethrown as a SOAP fault carrying the same
				// status code before the started message is written, so a rejected call leaves
				// only the error entry in the log.
				errStr = VaultServiceAPISystem.GetErrorString( iae.StatusCode );
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, errStr );
				throw new VaultSoapException( iae.StatusCode );
			}

			VaultServiceAPISystem.LogMessage( VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );

			// The user ID comes from the session through GetSessionUserID rather than from a
			// parameter, so the options written belong to the session's user.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// Database errors keep their Vault status code in the SOAP fault, while any other
			// exception is reported only by its message text. The VaultDbException clause must
			// stay before the general one, because C# rejects a catch clause that an earlier
			// clause already covers.
			try
			{
				retVal = VaultServiceAPI.SetUserOptions( nUserID, nCategoryID, names, values );
			}
			catch ( VaultDbException dbe )
			{
				throw new VaultSoapException( dbe.StatusCode );
			}
			catch( Exception excep )
			{
                throw new VaultSoapException(excep.Message);
			}

			// The log entry joins the event name with the text for retVal and is written at Error
			// level for any status other than VTE_OK; it is written before that status is raised
			// as a fault.
			errStr = VaultServiceAPISystem.GetLogEvent( "SetUserOptions" ) + VaultServiceAPISystem.GetErrorString( retVal );
			VaultServiceAPISystem.LogMessage( ( retVal == VaultServiceBase.VaultLibConstants.VTE_OK ) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr );

			// Throw a SOAP exception if the result wasn't successful.
			if(retVal != VaultServiceBase.VaultLibConstants.VTE_OK ) 
				throw new VaultSoapException(retVal);

            // The finished entry is written only on success, since every failure has already
            // thrown above.
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

		/// <summary>
		/// Same flow as SetUserOptions, but it also passes nRepID and the notification criteria in
		/// unco to VaultServiceAPI.SetUserOptionsAndNotificationCriteria, so the options and the
		/// criteria are saved in one call.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Set options and notification criteria for the current user.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetUserOptionsAndNotificationCriteria( int nRepID, int nCategoryID, string[] names, string[] values, UpdateNotificationCriteriaOptions unco )
		{
			string errStr = string.Empty;
			int retVal = 1;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken( _authHdr );
			}
			catch( VaultAuthException iae )
			{
				errStr = VaultServiceAPISystem.GetErrorString( iae.StatusCode );
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, errStr );
				throw new VaultSoapException( iae.StatusCode );
			}

			VaultServiceAPISystem.LogMessage( VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started." );

			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				retVal = VaultServiceAPI.SetUserOptionsAndNotificationCriteria( nUserID, nRepID, nCategoryID, names, values, unco );
			}
			catch ( VaultDbException dbe )
			{
				throw new VaultSoapException( dbe.StatusCode );
			}
			catch( Exception excep )
			{
                throw new VaultSoapException(excep.Message);
			}

			errStr = VaultServiceAPISystem.GetLogEvent( "SetUserOptionsAndNotificationCriteria" ) + VaultServiceAPISystem.GetErrorString( retVal );
			VaultServiceAPISystem.LogMessage( ( retVal == VaultServiceBase.VaultLibConstants.VTE_OK ) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr );

			// Throw a SOAP exception if the result wasn't successful.
			if(retVal != VaultServiceBase.VaultLibConstants.VTE_OK ) 
				throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

        /// <summary>
        /// Lists deleted objects under directoryPath in repository nRepID, optionally recursing.
        /// Unlike the two option setters it has a single catch: every exception is written with
        /// LogException and rethrown with its message, so a VaultDbException raised here reaches
        /// the client without its status code.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "list deleted objects in a directory.")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int ListDeletedObjects(int nRepID, string directoryPath, bool recursive, ref VaultDeletedObject[] deletedlist)
        {
            string errStr = string.Empty;
            int retVal = VaultLibConstants.VTE_XML_NO_RESULT_RETURNED;

            // Check and see if the user is logged in.
            try
            {
                // validate the token
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException iae)
            {
                errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
                throw new VaultSoapException(iae.StatusCode);
            }
            int nUserID = VaultServiceAPISystem.GetSessionUserID();
            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");
            try
            {
                // The API fills this collection through a ref parameter, and
                // ToArray(typeof(VaultDeletedObject)) then turns it into a typed array that the
                // SOAP serializer can write back as deletedlist.
                VaultDeletedObjectColl objects = new VaultDeletedObjectColl();

                retVal = VaultServiceAPI.ListDeletedObjects(null, null, null, nRepID, nUserID, directoryPath, recursive, ref objects);
                deletedlist = (VaultDeletedObject[])objects.ToArray(typeof(VaultDeletedObject));
                
            }
            catch (Exception excep)
            {
                VaultServiceAPISystem.LogException(excep);
                throw new VaultSoapException(excep.Message);
            }

            errStr = VaultServiceAPISystem.GetLogEvent("ListDeletedObjects") + VaultServiceAPISystem.GetErrorString(retVal);
            VaultServiceAPISystem.LogMessage((retVal == VaultServiceBase.VaultLibConstants.VTE_OK) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr);

            // Throw a SOAP exception if the result wasn't successful.
            if (retVal != VaultServiceBase.VaultLibConstants.VTE_OK)
                throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

            return retVal;
        }

		#endregion // misc functions
		
		#region Label Functions

		[WebMethod(EnableSession = true, Description="Copy a labeled object and create new label")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int CopyLabelByName( int nRepID, string nOldLabelName, string strItemPath, string strNewName, string strLabelComment, out VaultLabelResult lRes )
		{
			lRes = null;
			return 2;
		}

		[WebMethod(EnableSession = true, Description="Copy a labeled object and create new label")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int CopyLabelByID( int nRepID, long nOldLabelID, string strItemPath, string strNewName, string strLabelComment, out VaultLabelResult lRes )
		{
			lRes = null;
			return 2;
		}

		[WebMethod(EnableSession = true, Description="Replace and existing Label for an object")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ReplaceLabel(int nRepID, ref VaultReplaceLabelItem vLabel)
		{
			return 2;
		}

		/// <summary>
		/// Applies the label described by vLabel in repository nRepID for the session user; vLabel
		/// is passed by ref so that changes made by VaultServiceAPI.AddLabel travel back to the
		/// client. No try/catch surrounds the API call and a non-OK status is not raised as a
		/// fault: it is logged and returned, so callers must inspect the return value.
		/// </summary>
		[WebMethod(EnableSession = true, Description="Label an object")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddLabel(int nRepID, ref VaultLabelItem vLabel)
		{
			string errStr = null;
			int retVal = VaultServiceBase.VaultLibConstants.VTE_INTERNAL;

			// Check and see if the user is logged in.
			try 
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			retVal = VaultServiceAPI.AddLabel(nUserID, nRepID, ref vLabel);

			errStr = VaultServiceAPISystem.GetLogEvent("AddLabel") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage( ( retVal == VaultServiceBase.VaultLibConstants.VTE_OK ) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr );

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");
			return retVal;
		}

		/// <summary>
		/// Removes label nLabelID for strItemPath in nRepID. Like AddLabel, it returns the API
		/// status instead of throwing, and exceptions from VaultServiceAPI.DeleteLabel are not
		/// caught here.
		/// </summary>
		[WebMethod(EnableSession = true, Description="Delete a Label")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteLabel(int nRepID, long nLabelID, string strItemPath )
		{
			string errStr = null;
			int retVal = 1005;

			// Check and see if the user is logged in.
			try 
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			retVal = VaultServiceAPI.DeleteLabel( nUserID, nRepID, nLabelID, strItemPath );
			errStr = VaultServiceAPISystem.GetLogEvent("DeleteLabel") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage( ( retVal == VaultServiceBase.VaultLibConstants.VTE_OK ) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr );

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");
			return retVal;
		}

		#endregion // Label functions

        #region History

        /// <summary>
        /// Opens a history query from the saved favorite vhFav, which is passed by ref so the API
        /// can update it. nRowLimit goes to VaultServiceAPI.BeginHistoryFavoriteQuery and
        /// nRowsRetrieved comes back from it. The rows themselves are not returned here; they stay
        /// inside the query object and are read later through GetHistoryQueryItems with the
        /// returned token.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Open a query on the server")]
        [SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
        public int BeginHistoryFavoriteQuery(ref VaultHistoryFavorite vhFav, int nRowLimit, ref int nRowsRetrieved, ref string strQryToken)
        {
            string errStr = string.Empty;
            int retVal = VaultLibConstants.VTE_INTERNAL;

            // Check and see if the user is logged in.
            try
            {
                // validate the token
                VaultServiceSystem.ValidateToken(_authHdr);
            }
            catch (VaultAuthException iae)
            {
                errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
                throw new VaultSoapException(iae.StatusCode);
            }

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

            int nUserID = VaultServiceAPISystem.GetSessionUserID();
            VaultIntHistoryQuery hq = null;

            retVal = VaultServiceAPI.BeginHistoryFavoriteQuery(ref vhFav, nUserID, nRowLimit, ref nRowsRetrieved, ref hq);
            // The query is stored only when the API succeeds and hands back an object. If it
            // returns VTE_OK with a null query, the method still returns VTE_OK, but strQryToken
            // keeps whatever value the caller sent.
            if (retVal == VaultLibConstants.VTE_OK && hq != null)
            {
                Hashtable HistoryQueries = (Hashtable)Session["HistoryQueries"];
                if (HistoryQueries == null)
                {
                    // The table is created on the first successful Begin call of a session and is
                    // shared by every Begin, Get and End method. The chained assignment puts the
                    // same new instance into the session and the local variable, so the entry
                    // added below is visible to later requests.
                    Session["HistoryQueries"] = HistoryQueries = new Hashtable();
                }

                // Writes take a lock on the table so they cannot interleave with the lookups and
                // removals made by GetHistoryQueryItems and EndHistoryQuery.
                lock (HistoryQueries)
                {
                    HistoryQueries[hq.QueryID] = hq;
                }
                // The QueryID doubles as the token the client sends back, and it is the only
                // handle to the stored query.
                strQryToken = hq.QueryID;
            }

            // This uses the BeginHistoryQuery event name, which BeginHistoryQuery also uses, so
            // log entries from the two methods carry the same label.
            errStr = VaultServiceAPISystem.GetLogEvent("BeginHistoryQuery") + VaultServiceAPISystem.GetErrorString(retVal);
            VaultServiceAPISystem.LogMessage((retVal == VaultLibConstants.VTE_OK) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr);

            if (retVal != VaultServiceBase.VaultLibConstants.VTE_OK)
                throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

            return retVal;
        }

		/// <summary>
		/// Same session bookkeeping as BeginHistoryFavoriteQuery, but the query is built from the
		/// request object reqHQ instead of a saved favorite. Because reqHQ is passed by value,
		/// nothing about it is sent back to the client.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Open a query on the server")]
		[SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BeginHistoryQuery(VaultHistoryQueryRequest reqHQ, int nRowLimit, ref int nRowsRetrieved, ref string strQryToken)
		{
			string errStr = string.Empty;
			int retVal = VaultLibConstants.VTE_INTERNAL;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			VaultIntHistoryQuery hq = null;

			retVal = VaultServiceAPI.BeginHistoryQuery(nUserID, nRowLimit, reqHQ, ref nRowsRetrieved, ref hq);
			if(retVal == VaultLibConstants.VTE_OK && hq != null)
			{
				Hashtable HistoryQueries = (Hashtable) Session["HistoryQueries"];
				if (HistoryQueries == null)
				{
					Session["HistoryQueries"] = HistoryQueries = new Hashtable();
				}

				lock(HistoryQueries)
				{
					HistoryQueries[hq.QueryID] = hq;
				}
				strQryToken = hq.QueryID;
			}

			errStr = VaultServiceAPISystem.GetLogEvent("BeginHistoryQuery") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage( ( retVal == VaultLibConstants.VTE_OK ) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr );

			if(retVal != VaultServiceBase.VaultLibConstants.VTE_OK) 
				throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

		/// <summary>
		/// Reads the rows between nStart and nEnd from a query that a Begin method opened in this
		/// session; how the bounds are interpreted is left to VaultServiceAPI.GetHistoryQueryItems.
		/// The query object stays stored, so several ranges can be read from one query until
		/// EndHistoryQuery closes it.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Retrieve a range of items from an open query on the server")]
		[SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int GetHistoryQueryItems(string strQryToken, int nStart, int nEnd, ref VaultHistoryItem[] vhiItems)
		{
			string errStr = string.Empty;
			int retVal = VaultLibConstants.VTE_INTERNAL;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			VaultServiceAPISystem.GetSessionUserID();

			// Preset to VTE_QRY_INVALID so that a session without a query table, a null or empty
			// token, or a token not in the table (for example one already closed by
			// EndHistoryQuery) ends in a VTE_QRY_INVALID fault without calling the API.
			retVal = VaultLibConstants.VTE_QRY_INVALID;

			Hashtable HistoryQueries = (Hashtable)Session["HistoryQueries"];
			if (HistoryQueries != null && strQryToken != null && strQryToken.Length > 0)
			{
				// The API call runs while the table lock is held, so EndHistoryQuery cannot remove
				// and dispose this query in the middle of a read, and other history calls in the
				// same session wait until the read returns.
				lock (HistoryQueries)
				{
					VaultIntHistoryQuery hq = (VaultIntHistoryQuery)HistoryQueries[strQryToken];
					if (hq != null)
					{
						retVal = VaultServiceAPI.GetHistoryQueryItems(hq, nStart, nEnd, ref vhiItems);
					}
				}
			}

			// The outcome is logged and raised even when the API was never called, so a bad token
			// appears in the log as VTE_QRY_INVALID.
			errStr = VaultServiceAPISystem.GetLogEvent("GetHistoryQueryItems") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage((retVal == VaultLibConstants.VTE_OK) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr);

			if (retVal != VaultServiceBase.VaultLibConstants.VTE_OK)
				throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

		/// <summary>
		/// Closes a query opened by a Begin method by removing its token from the session table and
		/// disposing the query object. A second call with the same token fails, because the token
		/// is no longer found.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Close a query on the server")]
		[SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int EndHistoryQuery(string strQryToken)
		{
			string errStr = string.Empty;
			int retVal = 1005;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			VaultServiceAPISystem.GetSessionUserID();

			// Preset failure status for a missing table, a null or empty token, or an unknown
			// token; it becomes VTE_OK only when the query is found below.
			retVal = 2300;

			Hashtable HistoryQueries = (Hashtable)Session["HistoryQueries"];
			if (HistoryQueries != null && strQryToken != null && strQryToken.Length > 0)
			{
				lock (HistoryQueries)
				{
					VaultIntHistoryQuery hq = (VaultIntHistoryQuery)HistoryQueries[strQryToken];
					if (hq != null)
					{
						retVal = VaultLibConstants.VTE_OK;
						// Removal and disposal both happen under the lock, so no concurrent
						// GetHistoryQueryItems can fetch this query after it has been disposed.
						HistoryQueries.Remove(strQryToken);
						hq.Dispose();
                        hq = null;
					}
				}
			}

			errStr = VaultServiceAPISystem.GetLogEvent("EndHistoryQuery") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage((retVal == VaultLibConstants.VTE_OK) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr);

			if (retVal != VaultServiceBase.VaultLibConstants.VTE_OK)
				throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

		/// <summary>
		/// Version-history form of BeginHistoryFavoriteQuery that also passes nRepID and
		/// nStartVersion to the API. The resulting query goes into the same session table, so
		/// GetHistoryQueryItems and EndHistoryQuery serve both kinds of query.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Open a version history query on the server")]
		[SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BeginVersionHistoryFavoriteQuery(ref VaultHistoryFavorite hfav, int nRepID, int nRowLimit, long nStartVersion, ref int nRowsRetrieved, ref string strQryToken)
		{
			string errStr = string.Empty;
			int retVal = VaultLibConstants.VTE_INTERNAL;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			VaultIntHistoryQuery hq = null;

			retVal = VaultServiceAPI.BeginVersionHistoryFavoriteQuery(ref hfav, nRepID, nUserID, nRowLimit, nStartVersion, ref nRowsRetrieved, ref hq);
			if (retVal == VaultLibConstants.VTE_OK && hq != null)
			{
				Hashtable HistoryQueries = (Hashtable)Session["HistoryQueries"];
				if (HistoryQueries == null)
				{
					Session["HistoryQueries"] = HistoryQueries = new Hashtable();
				}

				lock (HistoryQueries)
				{
					HistoryQueries[hq.QueryID] = hq;
				}
				strQryToken = hq.QueryID;
			}

			// This uses the BeginVersionHistoryQuery event name, which BeginVersionHistoryQuery
			// also uses.
			errStr = VaultServiceAPISystem.GetLogEvent("BeginVersionHistoryQuery") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage((retVal == VaultLibConstants.VTE_OK) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr);

			if (retVal != VaultServiceBase.VaultLibConstants.VTE_OK)
				throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

		/// <summary>
		/// Opens a version history query from the request hqr for repository nRepID, starting at
		/// nStartVersion, and registers it in the session table like the other Begin methods.
		/// </summary>
		[WebMethod(EnableSession = true, Description = "Open a version history query on the server")]
		[SoapHeader("_authHdr", Direction = SoapHeaderDirection.In, Required = true)]
		public int BeginVersionHistoryQuery(int nRepID, int nRowLimit, long nStartVersion, VaultHistoryQueryRequest hqr, ref int nRowsRetrieved, ref string strQryToken)
		{
			string errStr = string.Empty;
			int retVal = VaultLibConstants.VTE_INTERNAL;

			// Check and see if the user is logged in.
			try
			{
				// validate the token
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException iae)
			{
				errStr = VaultServiceAPISystem.GetErrorString(iae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, errStr);
				throw new VaultSoapException(iae.StatusCode);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			VaultIntHistoryQuery hq = null;
			VaultTxHistoryItem firstHistoryItem = null;

			// The API reports the row count as a long through an out parameter, so it lands in
			// this temporary first.
			long nTmpRowsRetrieved = 0;

            // The int row limit widens to long without loss, and the long count is then cast to
            // int to fit this method's int ref parameter.
            retVal = VaultServiceAPI.BeginVersionHistoryQuery(nRepID, nUserID, (long)nRowLimit, nStartVersion, hqr, out nTmpRowsRetrieved, out hq, ref firstHistoryItem);
            nRowsRetrieved = (int)nTmpRowsRetrieved;

            if (retVal == VaultLibConstants.VTE_OK && hq != null)
			{
				Hashtable HistoryQueries = (Hashtable)Session["HistoryQueries"];
				if (HistoryQueries == null)
				{
					Session["HistoryQueries"] = HistoryQueries = new Hashtable();
				}

				lock (HistoryQueries)
				{
					HistoryQueries[hq.QueryID] = hq;
				}
				strQryToken = hq.QueryID;
			}

			errStr = VaultServiceAPISystem.GetLogEvent("BeginVersionHistoryQuery") + VaultServiceAPISystem.GetErrorString(retVal);
			VaultServiceAPISystem.LogMessage((retVal == VaultLibConstants.VTE_OK) ? VaultLogEntryType.Message : VaultLogEntryType.Error, errStr);

			if (retVal != VaultServiceBase.VaultLibConstants.VTE_OK)
				throw new VaultSoapException(retVal);

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Message, "ASMX: " + MethodInfo.GetCurrentMethod().Name + " finished.");

			return retVal;
		}

        #endregion // History Functions
	}
}
