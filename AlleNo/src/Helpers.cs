/*
 * Wraps the MantisServiceAPI service for an ASP.NET Web Forms front end. Most wrappers follow the
 * same steps: get the current user ID from session state, log an Info line, call the service, then
 * either return the status code or, in the Page overloads, send exceptions and non-zero codes to
 * an error page. Lists that pages reuse are kept in three places: the page Cache for global lookup
 * tables, plain session keys for projects, users and preferences, and a per-project Hashtable
 * stored in session under the project ID string. A list is treated as stale when the DateTime that
 * change methods stamp into Application state is later than the copy this session took when it
 * last fetched. The file also holds text helpers that turn URLs and "item N" notes into links,
 * build URLs that carry a pid query value, escape HTML and make a text box click a button on
 * Enter.
 */
#region Using directives

using MantisLib;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.Security;
using System.Text.RegularExpressions;
using System.Text;
using System.Security.Principal;
using System.Net.Security;
using VaultLib;
using static MantisServiceAPI.Resources;

#endregion

namespace AlleNo
{
	/// <summary>
	/// Every method of Helpers is static, and the private constructor keeps the class from being
	/// instantiated. State lives only in the ASP.NET Session, Application and Cache stores that the
	/// methods read and write.
	/// </summary>
	public sealed class Helpers
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		private Helpers()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns null when there is no current HTTP request, for example on a thread pool thread.
		/// Methods that pass this straight to GetCurrUIDAndUpdateSession then get DragnetException
		/// 1004 instead of a NullReferenceException, because that method checks for a null session.
		/// </summary>
		static HttpSessionState Session
		{
			get
			{
				HttpSessionState session_state = null;
				if (HttpContext.Current != null)
				{
					session_state = HttpContext.Current.Session;
				}
				return session_state;
			}
		}

		/// <summary>
		/// Also null outside a request. AddProject, ModifyMilestone and similar methods index it
		/// directly, so they can only run inside a live request.
		/// </summary>
		static HttpApplicationState Application
		{
			get
			{
				HttpApplicationState application_state = null;
				if (HttpContext.Current != null)
				{
					application_state = HttpContext.Current.Application;
				}
				return application_state;
			}
		}

		/// <summary>
		/// Log a simple message to the logger.
		/// </summary>
		/// <param name="let">The entry type (error or info)</param>
		/// <param name="strMsg">Message string</param>
		public static void LogMessage(DNLogEntryType let, string strMsg)
		{
			// Host name, host address and login come from session keys that other code stores.
			// Without a session, all three are sent to the logger as empty strings.
			string strHostName = string.Empty;
			string strHostAddress = string.Empty;
			string strUser = string.Empty;
			if (Session != null)
			{
				strHostName = GetHostName(Session);
				strHostAddress = GetHostAddress(Session);
				strUser = GetCurrLogin(Session);
			}

			// Plain messages are always sent with ErrorCode.Success. Unlike the format overload
			// below, this overload does not ask CanLoggerWriteThisType first.
			MantisServiceAPI.MantisServiceAPI.LogMessage(let, strHostName, strHostAddress, strUser, strMsg, (int) ErrorCode.Success);
		}

		/// <summary>
		/// Log a simple message to the logger.
		/// </summary>
		/// <param name="let">The entry type (error or info)</param>
		/// <param name="strFormat">Message string format</param>
		/// <param name="arArgs">Format arguments</param>
		public static void LogMessage(DNLogEntryType let, string strFormat, params object[] arArgs)
		{
			// Checking the entry type first skips string.Format and the three session lookups for
			// types the logger reports it will not write. A format string whose placeholders do
			// not match arArgs throws FormatException from string.Format.
			if (MantisServiceAPI.MantisServiceAPI.CanLoggerWriteThisType(let))
			{
				// These defaults are only replaced when a session exists, so background threads
				// still produce a log line.
				string strHostName = string.Empty;
				string strHostAddress = string.Empty;
				string strUser = string.Empty;
				if (Session != null)
				{
					strHostName = GetHostName(Session);
					strHostAddress = GetHostAddress(Session);
					strUser = GetCurrLogin(Session);
				}

				MantisServiceAPI.MantisServiceAPI.LogMessage(let, strHostName, strHostAddress, strUser, string.Format(strFormat, arArgs), (int) ErrorCode.Success);
			}
		}

		/// <summary>
		/// Log an error message to the logger.
		/// </summary>
		/// <param name="strError">Message string to log</param>
		/// <param name="nErrorCode">Error code</param>
		public static void LogErrorMessage(string strError, int nErrorCode)
		{
			// Same session lookup as LogMessage. The entry is always logged as an Error with the
			// caller's error code instead of Success.
			string strHostName = string.Empty;
			string strHostAddress = string.Empty;
			string strUser = string.Empty;
			if (Session != null)
			{
				strHostName = GetHostName(Session);
				strHostAddress = GetHostAddress(Session);
				strUser = GetCurrLogin(Session);
			}

			MantisServiceAPI.MantisServiceAPI.LogMessage(DNLogEntryType.Error, strHostName, strHostAddress, strUser, strError, nErrorCode);
		}

		/// <summary>
		/// Builds one line from the caller's text and the service's rendering of the exception. A
		/// null message becomes empty, so the logged text then starts with a single space.
		/// </summary>
		public static void LogException(string strMsg, Exception e, int nErrorCode)
		{
			if (strMsg == null)
			{
				strMsg = string.Empty;
			}

			LogErrorMessage(strMsg + " " + MantisServiceAPI.MantisServiceAPI.GetExceptionErrorString(e), nErrorCode);
		}

		/// <summary>
		/// Static thread function that is called to update session activity
		/// </summary>
		/// <param name="obj">Arguments calling this thread function</param>
		public static void UpdateSessionActivityThread(object obj)
		{
			// Stays null when no argument array is passed. The update below is skipped anyway in
			// that case, because the user ID stays 0.
			string strSessionID = null;
			int nUID = (int) 0;

			// Expects the object[] { session ID string, user ID int } that
			// GetCurrUIDAndUpdateSession queues. Any other shape throws InvalidCastException here,
			// on the thread pool thread.
			object[] arObjs = (object[]) obj;
			if (arObjs != null)
			{
				strSessionID = (string) arObjs[0];
				nUID = (int) arObjs[1];
			}

			// A zero user ID means there is nothing to report, so the service is not called.
			if (nUID != 0)
			{
				// This runs on a thread pool thread with no request behind it. An exception that
				// escaped here would be unhandled on that thread and would end the process, so
				// every failure is dropped.
				try
				{
					MantisServiceAPI.MantisServiceAPI.UpdateSessionActivity(strSessionID, nUID);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Get the error string based on the integer error code passed in.
		/// </summary>
		/// <param name="errorcode">Error code for string</param>
		/// <returns>String for error code</returns>
		public static string GetErrorString(string errorcode)
		{
			// Looks up the code's text in ErrorStrings. A missing entry (null) or a lookup that
			// throws both fall back to the text stored under the "Unknown" key.
			string str = null;
			try
			{
				str = ErrorStrings.GetString(errorcode);
				if (null == str)
				{
					str = ErrorStrings.GetString("Unknown");
				}
			}
			catch
			{
				str = ErrorStrings.GetString("Unknown");
			}

			return str;
		}

		/// <summary>
		/// Integer codes are looked up by their decimal text, for example 1003 becomes the key
		/// "1003".
		/// </summary>
		public static string GetErrorString(int errorcode)
		{
			return GetErrorString(errorcode.ToString());
		}

		/// <summary>
		/// Fills the user ID and login from the curr_uid and Login keys that Login() stores. The
		/// outs are -1 and null first, so a null session or either missing key ends in
		/// DragnetException 1004.
		/// </summary>
		public static void GetCurrUserInfo(HttpSessionState hss, out int nUID, out string strLogin)
		{
			nUID = -1;
			strLogin = null;

			// A null session skips both reads, and the check below then throws.
			if (hss != null)
			{
				if (null != hss["Login"])
				{
					strLogin = (string) hss["Login"];
				}
				if (null != hss["curr_uid"])
				{
					nUID = (int) hss["curr_uid"];
				}
			}

			// Both values must be present; a login without an ID, or an ID without a login, is
			// rejected the same way as an empty session.
			if ((-1 == nUID) || (null == strLogin))
			{
				throw new DragnetException(1004);
			}
		}

		/// <summary>
		/// Returns the SessionHostName value or an empty string, never null, so the logging calls
		/// can concatenate it directly.
		/// </summary>
		public static string GetHostName(HttpSessionState hss)
		{
			string strHost = string.Empty;

			if (null != hss)
			{
				if (null != hss["SessionHostName"])
				{
					strHost = (string) hss["SessionHostName"];
				}
			}

			return strHost;
		}
		
		/// <summary>
		/// Same pattern for SessionHostAddress: a null session or a missing key both give an empty
		/// string.
		/// </summary>
		public static string GetHostAddress(HttpSessionState hss)
		{
			string strHost = string.Empty;

			if (null != hss)
			{
				if (null != hss["SessionHostAddress"])
				{
					strHost = (string) hss["SessionHostAddress"];
				}
			}

			return strHost;
		}

		/// <summary>
		/// Unlike GetCurrUserInfo, a missing login is not an error here: the result is simply an
		/// empty string.
		/// </summary>
		public static string GetCurrLogin(HttpSessionState hss)
		{
			string strLogin = string.Empty;

			if (null != hss)
			{
				if (null != hss["Login"])
				{
					strLogin = (string) hss["Login"];
				}
			}

			return strLogin;
		}

		/// <summary>
		/// Any failure becomes DragnetException 1004: no request, no session, a missing curr_uid,
		/// or a value that is not an int. Unlike GetCurrUIDAndUpdateSession, this property queues
		/// no activity update.
		/// </summary>
		public static int CurrentUserId
		{
			get
			{
				try
				{
					return (int) Session["curr_uid"];
				}
				catch
				{
					throw new DragnetException(1004);
				}
			}
		}

		/// <summary>
		/// This is the entry point almost every service wrapper below uses to get the acting user.
		/// It returns curr_uid and, as a side effect, queues a background call that records session
		/// activity with the service, so the request does not wait for that call.
		/// </summary>
		public static int GetCurrUIDAndUpdateSession(HttpSessionState hss)
		{
			// -1 marks "not found"; the Login() method stores real IDs under curr_uid.
			int nUID = -1;

			if (hss != null)
			{
				if (null != hss["curr_uid"])
				{
					nUID = (int) hss["curr_uid"];

					// The session ID and user ID are copied into an array, so the queued work gets
					// plain values instead of the HttpSessionState object.
					object[] arObjs = new object[] {hss.SessionID, nUID};
					// QueueUserWorkItem returns at once; the activity update may finish after this
					// request has ended.
					ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateSessionActivityThread), arObjs);					
				}
			}

			// Reached with a null session or a missing curr_uid. The caller gets exception 1004
			// instead of a meaningless ID.
			if (-1 == nUID)
			{
                throw new DragnetException(1004);
            }
			
			return nUID;
		}

		/// <summary>
		/// Page overload of the user lookup. A null page throws DragnetException 1004 directly,
		/// without touching the session.
		/// </summary>
		public static int GetCurrUIDAndUpdateSession(Page mPage)
		{
			int nUID = -1;

			if (mPage != null)
			{
				try
				{
					// Delegates to the session overload. Exceptions are rethrown from the catch
					// block below.
					nUID = GetCurrUIDAndUpdateSession(mPage.Session);
				}
				catch
				{
					string strCookieVal = mPage.Request.Cookies[FormsAuthentication.FormsCookieName].Value;
					FormsAuthentication.Decrypt(strCookieVal);
					throw;
				}
			}
			else
			{
				throw new DragnetException(1004);
			}
			
			return nUID;
		}

		private static string GetServerURLOldWay(HttpRequest req)
		{
			string url = string.Empty;

			if (null != req)
			{
				bool bPort = false;
				// Figure out what the server URL is so that we can put the email link in the email
				if (80 != req.Url.Port)
				{
					bPort = true;
				}
				string strHost = req.Url.Host + (bPort? ":" + req.Url.Port.ToString() : "");

				url = req.Url.Scheme + "://" + strHost + req.ApplicationPath;
			}

			return url;
		}

		/// <summary>
		/// Prefers the ServerURL configured in the service's email options, followed by "/" and
		/// Brander.VirtualWorkItemDirName. A null or empty setting, or any exception while reading
		/// the options, falls back to the URL built from the request.
		/// </summary>
		public static string GetServerBaseUrl(HttpRequest req)
		{
			string url = string.Empty;

			try
			{
				VaultServerEmailOptions options = MantisServiceAPI.MantisServiceAPI.GetEmailOptions();

				if ((options != null) && (options.ServerURL != null) && (options.ServerURL.Length > 0))
				{
					url = string.Format("{0}/{1}", options.ServerURL, Brander.VirtualWorkItemDirName);
				}
				else
				{
					url = GetServerURLOldWay(req);
				}
			}
			catch
			{
				url = GetServerURLOldWay(req);
			}

			return url;
		}

		/// <summary>
		/// Fetches one per-project list again from the service and stores it in that project's
		/// session Hashtable through the Update* helpers. The type must be one of the four literal
		/// keys below; any other value does nothing. Errors are logged with code 1105 and not
		/// rethrown, and every call ends with an Info line in the finally block.
		/// </summary>
		public static void UpdateSessionCache(Page mPage, int pid, string type)
		{
			try
			{
				// Starts non-zero so that only an explicit 0 from the service counts as success.
				int nStatus = 1;
				switch (type)
				{
					case "Milestone_List":
					{
						MantisMilestoneColl mMiles = null;
						// The current user is resolved for each list, so a missing session ends in
						// the catch block below with code 1105.
						nStatus = MantisServiceAPI.MantisServiceAPI.ListMilestones(GetCurrUIDAndUpdateSession(mPage), pid, out mMiles);
						if (0 == nStatus)
						{
							UpdateMilestones(mPage, pid, mMiles);
						}
						break;
					}

					case "catlist":
					{
						MantisCategoryColl mCats = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListCategories(GetCurrUIDAndUpdateSession(mPage), pid, out mCats);
						if (0 == nStatus)
						{
							UpdateCategories(mPage, pid, mCats);
						}
						break;
					}

					case "GroupList":
					{
						MantisGroupColl mGroups = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListGroups(GetCurrUIDAndUpdateSession(mPage), pid, out mGroups);
						if (0 == nStatus)
						{
							UpdateGroups(mPage, pid, mGroups);
						}
						break;
					}

					case "User_List":
					{
						MantisUserColl mUsers = null;
						// The user list is requested by project ID alone; unlike the other three
						// cases, no acting user ID is passed.
						nStatus = MantisServiceAPI.MantisServiceAPI.ListUsers(pid, out mUsers);
						if (0 == nStatus)
						{
							UpdateUsers(mPage, pid, mUsers);
						}
						break;
					}

					default:
					{
						break;
					}
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::UpdateSessionCache", e, 1105);
            }
			finally
			{
				// Normalises a null type so the log line in the finally block can still be built.
				if (type == null)
				{
					type = string.Empty;
				}
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::UpdateSessionCache - pid=" + pid.ToString() + ", type=" + type);
			}
		}
		
		/// <summary>
		/// Fetches an administration lookup list again, sorts it and stores it. Projects go to
		/// session through UpdateProjectCache, users and groups go through the page-Cache helpers,
		/// and the remaining tables go into mPage.Cache under the same key as type. The matching
		/// List* readers look in the cache under exactly those keys.
		/// </summary>
		public static void UpdateAdminCache(Page mPage, string type)
		{
			try
			{
				MantisProject mProject = (MantisProject) mPage.Session["CurrentProject"];
				int nStatus = 1;
				switch (type)
				{
					case "Project_List":
					{
						MantisProjectColl projs = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListProjects(GetCurrUIDAndUpdateSession(mPage), out projs);
						if (0 == nStatus)
						{
							projs.Sort();
							UpdateProjectCache(mPage, projs);
						}
						break;
					}

					case "User_List":
					{
						MantisUserColl mUsers = null;
						// Users are listed with project ID 0, the same argument AdminListUsers
						// passes for its all-users list.
						nStatus = MantisServiceAPI.MantisServiceAPI.ListUsers(0, out mUsers);
						if (0 == nStatus)
						{
							mUsers.Sort();
							UpdateUsersCache(mPage, mUsers);
						}
						break;
					}

					case "GroupList":
					{
						MantisGroupColl mGroups = null;
						// Groups are fetched with project ID 0 as well, and the sorted list
						// replaces the GroupList and gid cache entries.
						nStatus = MantisServiceAPI.MantisServiceAPI.ListGroups(GetCurrUIDAndUpdateSession(mPage), 0, out mGroups);
						if (0 == nStatus)
						{
							mGroups.Sort();
							UpdateGroupCache(mPage, mGroups);
						}
						break;
					}

					case "statuses":
					{
						MantisStatusColl stats = null;
						// The lookup tables here are all fetched with false as the first argument,
						// the same argument the List* readers further down use, so both paths
						// cache comparable lists.
						nStatus = MantisServiceAPI.MantisServiceAPI.ListItemStatuses(false, out stats);
						if (0 == nStatus)
						{
							stats.Sort();
							// Uses the indexer, which adds or replaces the entry;
							// ListItemStatusValues(Page, ...) reads this key.
							mPage.Cache["statuses"] = stats;
						}
						break;
					}


					case "priorities":
					{
						MantisPriorityColl pris = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListItemPriorities(false, out pris);
						if (0 == nStatus)
						{
							pris.Sort();
							mPage.Cache["priorities"] = pris;
						}
						break;
					}

					case "types":
					{
						MantisItemTypeColl types = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListItemTypes(false, out types);
						if (0 == nStatus)
						{
							types.Sort();
							mPage.Cache["types"] = types;
						}
						break;
					}

					case "platforms":
					{
						MantisPlatformColl plats = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListPlatforms(false, out plats);
						if (0 == nStatus)
						{
                            plats.Sort();
							mPage.Cache["platforms"] = plats;
						}
						break;
					}

					case "time_units":
					{
						List<MantisTimeUnit> vals = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListTimeUnits(false, out vals);
						if (0 == nStatus)
						{
							vals.Sort();
							mPage.Cache["time_units"] = vals;
						}
						break;
					}

					case "time_log_types":
					{
						List<MantisTimeLogType> vals = null;
						nStatus = MantisServiceAPI.MantisServiceAPI.ListTimeLogTypes(false, out vals);
						// Compared with ErrorCode.Success rather than the literal 0 used by the
						// other cases; both branches store the sorted list under the type key.
						if (nStatus == (int)ErrorCode.Success)
						{
							vals.Sort();
							mPage.Cache["time_log_types"] = vals;
						}
						break;
					}

					default:
					{
						break;
					}
				}
			}
			catch (Exception e)
			{
				// Failures are logged with 1105 and not rethrown, which is why the Add/Modify
				// admin methods can call this from a finally block without masking their own
				// error.
				Helpers.LogException("Helpers::UpdateAdminCache", e, 1105);
			}
			finally
			{
				if (type == null)
				{
					type = string.Empty;
				}
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::UpdateAdminCache - type=" + type);
			}
		}

		/// <summary>
		/// Get the ID values for the unresolved statuses
		/// </summary>
		/// <param name="mPage">Page object - for tracking cache</param>
		/// <returns>Array of ints - the unresolved status IDs</returns>
		public static int[] GetUnresolvedIDs(Page mPage)
		{
			MantisStatusColl stats = null;
            // Uses the page overload, so a statuses list already in the page Cache is reused
            // instead of asking the service.
            ListItemStatusValues(mPage, out stats);
			return stats.UnresolvedStatuses();
		}

		/// <summary>
		/// Goes straight to the service through the session overload and ignores the page Cache;
		/// the ambient request session is passed but not read there.
		/// </summary>
		public static int[] GetOpenStatusIDs()
		{
			MantisStatusColl stats;
			ListItemStatusValues(Session, out stats);
			return stats.OpenStatuses();
		}

		/// <summary>
		/// Also hands back the open status labels through the ref array, which OpenItemsQuery
		/// stores next to the IDs in the filter.
		/// </summary>
		public static int[] GetOpenStatusIDs(ref string[] statusStrings)
		{
			MantisStatusColl stats;
			ListItemStatusValues(Session, out stats);
			statusStrings = stats.OpenStatusStrings();
			return stats.OpenStatuses();
		}

		/// <summary>
		/// Same direct fetch as GetOpenStatusIDs, returning the completed status IDs instead.
		/// </summary>
		public static int[] GetCompletedStatusIDs()
		{
			MantisStatusColl stats = null;
			ListItemStatusValues(Session, out stats);
			return stats.CompletedStatuses();
		}

		/// <summary>
		/// Returns the completed status IDs together with their labels; UnresolvedItemsQuery uses
		/// this pair.
		/// </summary>
		public static int[] GetCompletedStatusIDs(ref string[] statusStrings)
		{
			MantisStatusColl stats;
			ListItemStatusValues(Session, out stats);
			statusStrings = stats.CompletedStatusStrings();
			return stats.CompletedStatuses();
		}

        /// <summary>
        /// Code 1003 sends the user to the forms login page with the "session" error text as the
        /// message query value. Every other code stores an Exception carrying the code's text in
        /// Session["error"] and redirects to Error.aspx. Passing false means the response is not
        /// ended, so the caller's remaining code still runs.
        /// </summary>
        static public void HandleReturnCode(int code)
        {

            if(code == 1003)
            {
                FormsAuthentication.RedirectToLoginPage("message=" + Helpers.GetErrorString("session"));
            }
            else
            {   
                HttpContext.Current.Session["error"] = new Exception(GetErrorString(code));
                HttpContext.Current.Response.Redirect("Error.aspx", false);
            }
        }

        /// <summary>
        /// Same as the non-1003 branch of HandleReturnCode, but the error page path is one folder
        /// up, and there is no special case for 1003.
        /// </summary>
        static public void HandleExternalReturnCode(Page mPage, int code)
        {   
            mPage.Session["error"] = new Exception(GetErrorString(code));
            mPage.Response.Redirect("../Error.aspx", false);
        }

		/// <summary>
		/// Builds a login-to-user map in Cache["uhash"]. Hashtable.Add throws ArgumentException on
		/// a duplicate login (compared case-sensitively), which UpdateAdminCache's catch logs; the
		/// old entry is then left in place.
		/// </summary>
		static private void UpdateUsersCache(Page mPage, MantisUserColl mUsers)
		{
			Hashtable hash = new Hashtable();
			foreach(MantisUser user in mUsers)
			{
				hash.Add(user.Login, user);
			}
			mPage.Cache["uhash"] = hash;
		}

		/// <summary>
		/// Finds a user ID by login, ignoring case, in the current project's user list that
		/// ListUsers(Page, ...) returns. Returns 0 when no login matches.
		/// </summary>
		static private int GetLoginUserID(Page mPage, string login)
		{
			MantisUserColl users= null;
			ListUsers(mPage, out users);
			foreach(MantisUser user in users)
			{
				if (user.Login.ToLower() == login.ToLower())
				{
					return user.ID;
				}
			}

			return 0;
		}

        /// <summary>
        /// Authenticates through the service. On status 0 it stores Login, SGM_AUTHTICKET and
        /// curr_uid in the given session, which are the keys every other helper here reads to find
        /// the current user. A null login or session ID is sent as an empty string.
        /// </summary>
        static public int Login(HttpSessionState session, string strLogin, string strPassword, string strSessionID, LoginToken ltToken, out string strAuthTicket, out int nUID)
        {
            int nStatus = 1;

			if (strLogin == null)
			{
				strLogin = string.Empty;
			}

			if (strSessionID == null)
			{
				strSessionID = string.Empty;
			}

			// The password is left out of this log line; only the login and the session ID are
			// written.
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::Login - strLogin=" + strLogin + ", strPassword=<not_displayed>, strSessionID=" + strSessionID);

            try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.Login(strLogin, strPassword, strSessionID, ltToken, out strAuthTicket, out nUID);
				if (0 == nStatus)
				{
					// When a login token was supplied, the login stored in session is the
					// decrypted Login from the token, not the strLogin argument.
					if (null != ltToken)
					{
						VaultServiceCrypt Crypt = new VaultServiceCrypt();
						strLogin = Crypt.Decrypt(ltToken.Login);
					}
					// These three keys must be written together: GetCurrUserInfo throws 1004 if
					// Login or curr_uid is missing.
					session["Login"] = strLogin;
					session["SGM_AUTHTICKET"] = strAuthTicket;
					session["curr_uid"] = nUID;
				}
			}
			catch (Exception e)
			{
				// Logged with code 1 and then rethrown, so the caller still sees the service
				// exception.
				Helpers.LogException("Helpers::Login", e, 1);
                throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Indexes the projects by their ID string in Proj_ID_Hash, and gives each project its own
		/// session Hashtable under that string, for example Session["7"] for project 7. Existing
		/// per-project tables are kept, so the lists already cached in them survive a project
		/// refresh.
		/// </summary>
		private static void UpdateProjectCache(Page mPage, MantisProjectColl mProjects)
		{
			Hashtable hash = new Hashtable();

			foreach(MantisProject proj in mProjects)
			{
				hash[proj.ID.ToString()] = proj;
				// Only creates a table when none exists, so the Milestone_List, catlist, User_List
				// and GroupList entries of known projects are not lost.
				if (null == mPage.Session[proj.ID.ToString()])
				{
					mPage.Session[proj.ID.ToString()] = new Hashtable();
				}
			}
			mPage.Session["Proj_ID_Hash"] = hash;
			mPage.Session["Project_List"] = mProjects;
		}

		/// <summary>
		/// Stores the list and a login-to-user map in the page Cache. Cache.Insert replaces any
		/// existing entry, but Add throws on a duplicate login after the list has already been
		/// inserted.
		/// </summary>
		private static void UpdateUserCache(Page mPage, MantisUserColl mUsers)
		{
			Hashtable hash = new Hashtable();
			mPage.Cache.Insert("User_List", mUsers);
			foreach(MantisUser user in mUsers)
			{
				hash.Add(user.Login, user);
			}
			mPage.Cache.Insert("uhash", hash);
		}

		/// <summary>
		/// Sets User_List to null in every visible project's session table, so the next
		/// ListUsers(Page, ...) call fetches it again for each project.
		/// </summary>
		private static void ClearUsersFromProjectCache(Page mPage)
		{
			MantisProjectColl projects = null;
			ListProjects(mPage, out projects);
			foreach(MantisProject proj in projects)
			{
				Hashtable hash = (Hashtable) mPage.Session[proj.ID.ToString()];
				if (null != hash)
				{
					hash["User_List"] = null;
				}
			}
		}

		/// <summary>
		/// The session argument is not read: the service call takes only the project ID. Exceptions
		/// are logged with 1105 and rethrown.
		/// </summary>
		public static int ListUsers(HttpSessionState session, int nProjectID, out MantisUserColl mUsers)
		{
            int nStatus = 1;
            mUsers = null;

            Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListUsers - nProjectID=" + nProjectID.ToString());

            try
            {
                nStatus = MantisServiceAPI.MantisServiceAPI.ListUsers(nProjectID, out mUsers);
            }
            catch (Exception e)
            {
                Helpers.LogException("Helpers::ListUsers", e, 1105);
                throw e;
            }

			return nStatus;
		}

		/// <summary>
		/// Returns the user list of the current project, using the copy in that project's session
		/// Hashtable unless it is missing or stale, and fetching again otherwise. Service
		/// exceptions redirect to Error.aspx; a non-zero status goes through HandleReturnCode.
		/// </summary>
		public static void ListUsers(Page mPage, out MantisUserColl mUsers)
		{
			Hashtable mProjCache = null;
			int nStatus = 1;
			int nProjectID = 0;
			string strProjectID = string.Empty;
			bool bRefresh = false;
			mUsers = null;
            // This placeholder table receives nothing that is kept, unless it is replaced by the
            // project's real session table below.
            mProjCache = new Hashtable();
            try
            {
                // The project comes first from Session["CurrentProject"], then from the pid query
                // value. With neither, the ID stays 0 and the per-project cache is bypassed.
                MantisProject mProject = (MantisProject)mPage.Session["CurrentProject"];

                if (mProject != null)
                {
                    nProjectID = mProject.ID;
                }
                else
                {
                    strProjectID = mPage.Request.QueryString["pid"];

                    if (strProjectID != null && strProjectID.Length > 0)
                    {
                        // A pid that is not a number makes int.Parse throw FormatException; the
                        // finally block still logs before the exception propagates.
                        nProjectID = int.Parse(strProjectID);
                    }
                }
            }
            finally
            {
                Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListUsers - pid=" + nProjectID.ToString());
            }

            if (nProjectID > 0)
            {
                // The per-project table is keyed by the ID as a string, the same key
                // UpdateProjectCache creates.
                mProjCache = (Hashtable)mPage.Session[nProjectID.ToString()];

                if (mProjCache == null)
                {
                    // ListProjects(Page) creates tables for every project the user can see. If
                    // this project is still missing afterwards, a new Hashtable that is not stored
                    // in session is used, so the lookups below work but their results are not
                    // kept.
                    ListProjects(mPage);

                    mProjCache = (Hashtable)mPage.Session[nProjectID.ToString()] ?? new Hashtable();
                }

                if (mProjCache["User_List"] != null)
                {
                    mUsers = (MantisUserColl)mProjCache["User_List"];
                }

                if (mUsers != null)
				{
					if (mUsers != null)
					{
						// Session["user"] holds the Application["user"] stamp seen at the last
						// fetch. For example, a session stamp of 10:00 against an application
						// stamp of 10:05, set by a group change, compares negative and forces a
						// refetch. A missing session stamp while an application stamp exists
						// refreshes too; if both are missing, the cached list is used.
						object objUserSessionTime = mPage.Session["user"];
						object objUserAppTime = mPage.Application["user"];
						if ((objUserSessionTime != null) && (objUserAppTime != null))
						{
							DateTime userSessionDateTime = (DateTime) objUserSessionTime;
							DateTime userAppDateTime = (DateTime) objUserAppTime;
							int nDTCompare = userSessionDateTime.CompareTo(userAppDateTime);
							if (nDTCompare < 0)
							{
								bRefresh = true;
							}
						}
						else if ((objUserSessionTime == null) && (objUserAppTime != null))
						{
							bRefresh = true;
						}
					}
				}
            }

			// Refetches when nothing was cached or the stamps show another change since this
			// session's last fetch.
			if ((null == mUsers) || (bRefresh))
			{
				// Forcing a refresh comes along with context switching or updates to permissions
				nStatus = 1;
				try
				{
					nStatus = Helpers.ListUsers(mPage.Session, nProjectID, out mUsers);
				}
				catch (Exception e)
				{
					// A service exception is shown on Error.aspx; the out list keeps whatever
					// value it had when the exception was raised.
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}
				
				if ((int) ErrorCode.Success == nStatus)
				{
					// Copies the application stamp so this session counts as current until the
					// next change stamps Application["user"].
					mPage.Session["user"] = mPage.Application["user"];
					if (nProjectID > 0)
					{
						// Results for project 0 are returned but never cached, because there is no
						// per-project table for them.
						mProjCache["User_List"] = mUsers;
					}
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Same stamp scheme as ListUsers(Page, ...), but it caches the list for project ID 0 in
		/// Session["allusers"]. Both methods share the Session["user"] stamp, so refreshing either
		/// one also marks the other as current.
		/// </summary>
		public static void AdminListUsers(Page mPage, out MantisUserColl mUsers)
		{
			int nStatus = 1;
			int nProjectID = 0;
			bool bRefresh = false;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AdminListUsers");

			mUsers = (MantisUserColl) mPage.Session["allusers"];

			if (mUsers != null)
			{
				if (mUsers != null)
				{
					object objUserSessionTime = mPage.Session["user"];
					object objUserAppTime = mPage.Application["user"];
					if ((objUserSessionTime != null) && (objUserAppTime != null))
					{
						System.DateTime userSessionDateTime = (DateTime) objUserSessionTime;
						System.DateTime userAppDateTime = (DateTime) objUserAppTime;
						int nDTCompare = userSessionDateTime.CompareTo(userAppDateTime);
						if (nDTCompare < 0)
						{
							bRefresh = true;
						}
					}
					else if ((objUserSessionTime == null) && (objUserAppTime != null))
					{
						bRefresh = true;
					}
				}
			}
			if ((null == mUsers) || (bRefresh))
			{
				// Forcing a refresh comes along with context switching or updates to permissions
				try
				{
					// Project ID 0 is passed, and the list is cached only when the status is
					// Success.
					nStatus = Helpers.ListUsers(mPage.Session, nProjectID, out mUsers);
					if ((int) ErrorCode.Success == nStatus)
					{
						mPage.Session["allusers"] = mUsers;
						mPage.Session["user"] = mPage.Application["user"];
					}
				}
				catch (Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}

				// The status is checked outside the try block, so HandleReturnCode runs only when
				// the service returned normally.
				if ((int) ErrorCode.Success != nStatus)
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Asks the service to validate the item ID for the current user. Exceptions, including
		/// 1004 for a missing session, are logged with 1105 and rethrown.
		/// </summary>
		public static bool ValidateItemID(HttpSessionState session, int nItemID)
		{
			bool bValid = false;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ValidateItemID");
			try
			{
				bValid = MantisServiceAPI.MantisServiceAPI.ValidateItemID(GetCurrUIDAndUpdateSession(session), nItemID);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ValidateItemID", e, 1105);
				throw e;
			}

			return bValid;
		}

		/// <summary>
		/// Page wrapper around the session overload. Exceptions are stored in Session["error"] with
		/// a redirect to Error.aspx; a non-zero status is sent to HandleReturnCode. The page-level
		/// methods below follow the same pattern.
		/// </summary>
		public static void ListProject(Page mPage, int nPID, out MantisProject mProject)
		{
			int nStatus = 1;
			mProject = null;
			try
			{
				nStatus = ListProject(mPage.Session, nPID, out mProject);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Fetches one project for the current user and returns the service status unchanged; only
		/// exceptions are logged, with 1105.
		/// </summary>
		public static int ListProject(HttpSessionState session, int nPID, out MantisProject mProject)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListProjects");
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListProject(GetCurrUIDAndUpdateSession(session), nPID, out mProject);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListProjects", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Fetches every project the current user may see, with no caching at this level.
		/// </summary>
		public static int ListProjects(HttpSessionState session, out MantisProjectColl mProjects)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListProjects");
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListProjects(GetCurrUIDAndUpdateSession(session), out mProjects);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListProjects", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Keeps the project list in Session["Project_List"] and checks it against the
		/// Session/Application "project" stamp pair. A refetch rebuilds Proj_ID_Hash and adds
		/// per-project session tables through UpdateProjectCache.
		/// </summary>
		public static void ListProjects(Page mPage, out MantisProjectColl mProjects)
		{
			int nStatus = 1;
			bool bRefresh = false;
			mProjects = (MantisProjectColl) mPage.Session["Project_List"];

			if (mProjects != null)
			{
				if (mProjects != null)
				{
					// Same comparison as for users: an older session stamp, or a missing session
					// stamp while an application stamp exists, forces a refresh.
					object objProjectSessionTime = mPage.Session["project"];
					object objProjectAppTime = mPage.Application["project"];
					if ((objProjectSessionTime != null) && (objProjectAppTime != null))
					{
						DateTime projSessionDateTime = (DateTime) objProjectSessionTime;
						DateTime projAppDateTime = (DateTime) objProjectAppTime;
						int nDTCompare = projSessionDateTime.CompareTo(projAppDateTime);
						if (nDTCompare < 0)
						{
							bRefresh = true;
						}
					}
					else if ((objProjectSessionTime == null) && (objProjectAppTime != null))
					{
						bRefresh = true;
					}
				}
			}
			if ((null == mProjects) || (bRefresh))
			{
				// Forcing a refresh comes along with context switching or updates to permissions
				nStatus = 1;
				try
				{
					nStatus = Helpers.ListProjects(mPage.Session, out mProjects);
				}
				catch (Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}

				if ((int) ErrorCode.Success == nStatus)
				{
					// The application stamp is copied before the caches are rebuilt, so a failure
					// inside UpdateProjectCache still leaves this session marked as current.
					object objProjectAppTime = mPage.Application["project"];
					mPage.Session["project"] = objProjectAppTime;
					UpdateProjectCache(mPage, mProjects);
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Called for its side effect of filling Project_List, Proj_ID_Hash and the per-project
		/// tables; the list itself is discarded.
		/// </summary>
		public static void ListProjects(Page mPage)
		{
			MantisProjectColl mProjects = null;
			ListProjects(mPage, out mProjects);
		}

		/// <summary>
		/// Adds a project as the current user. Helpers.Session and Application are indexed
		/// directly, so a request context is required.
		/// </summary>
		public static int AddProject(MantisProject mProject)
		{
			int nStatus = 1;

			string strName = string.Empty;
			if (mProject.Name != null)
			{
				strName = mProject.Name;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddProject - mProject.Name=" + strName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddProject(GetCurrUIDAndUpdateSession(Session), mProject);
				// On success it stamps project, group and permissions in Application, so every
				// session refetches those lists, and it nulls this session's Project_List so this
				// session refetches as well.
				if ((int) ErrorCode.Success == nStatus)
				{
					Application["project"] = DateTime.Now;
					Application["group"] = DateTime.Now;
					Application["permissions"] = DateTime.Now;
					Session["Project_List"] = null;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddProject", e, 1102);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Modifies a project and, on success, stamps the same three Application keys as
		/// AddProject.
		/// </summary>
		public static int ModifyProject(MantisProject mProject)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyProject - mProject.ID=" + mProject.ID.ToString());

			DateTime dtNow;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyProject(GetCurrUIDAndUpdateSession(Session), mProject);
				if ((int) ErrorCode.Success == nStatus)
				{
					dtNow = DateTime.Now;
					Application["project"] = dtNow;
					Application["group"] = dtNow;
					Application["permissions"] = dtNow;
					// This session's stamp is made current, but Project_List and GroupList are
					// nulled, so this session still refetches because its cached copy is missing.
					Session["project"] = Application["project"];
					Session["Project_List"] = null;
					Session["GroupList"] = null;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyProject", e, 1106);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Deletes a project and, on success, stamps and clears in the same way as ModifyProject,
		/// leaving GroupList untouched.
		/// </summary>
		public static int DeleteProject(int nProjectID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteProject - nProjectID=" + nProjectID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteProject(GetCurrUIDAndUpdateSession(Session), nProjectID);
				if ((int) ErrorCode.Success == nStatus)
				{
					Application["project"] = DateTime.Now;
					Application["group"] = DateTime.Now;
					Application["permissions"] = DateTime.Now;
					Session["project"] = Application["project"];
					Session["Project_List"] = null;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteProject", e, 1103);
				throw;
			}

			return nStatus;
		}		
		

		/// <summary>
		/// Converts the service's list into an array. HttpException is rethrown without logging;
		/// any other exception is logged with 1105 first. A null list leaves the out array null,
		/// and the status is returned unchanged.
		/// </summary>
		public static int ListTimeUnits(bool bListAll, out MantisTimeUnit[] arTimeUnits)
		{
			int nStatus = 1;
			arTimeUnits = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListTimeUnits");

			List<MantisTimeUnit> mcUnits = null;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListTimeUnits(bListAll, out mcUnits);
			}
			catch (HttpException)
			{
				throw;
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListTimeUnits", e, 1105);
				throw;
			}

			if (mcUnits != null)
			{
				arTimeUnits = mcUnits.ToArray();
			}

			return nStatus;
		}

		/// <summary>
		/// Same shape as ListTimeUnits, for time log types.
		/// </summary>
		public static int ListTimeLogTypes(bool bListAll, out MantisTimeLogType[] arTimeLogTypes)
		{
			int nStatus = 1;
			arTimeLogTypes = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListTimeLogTypes");

			List<MantisTimeLogType> mcTypes = null;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListTimeLogTypes(bListAll, out mcTypes);
			}
			catch (HttpException)
			{
				throw;
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListTimeLogTypes", e, 1105);
				throw;
			}

			if (mcTypes != null)
			{
				arTimeLogTypes = mcTypes.ToArray();
			}

			return nStatus;
		}

		/// <summary>
		/// Maps a time-estimate summary bucket ID to an inclusive range of minutes. Buckets 4 to 7
		/// depend on the configured minutes per day (time unit ID 3) and per week (time unit ID 4).
		/// </summary>
		public static void ConvertTimeEstimateSummaryIDToMinutes(int nTimeEstID, out int nFloorMin, out int nCeilMax)
		{
			// -1 is only a starting value: every path through the switch below overwrites both
			// outputs.
			nFloorMin = nCeilMax = -1;
			// For a negative bucket ID the unit lookup is skipped, so these stay -1, and the
			// default case yields 0 to int.MaxValue.
			int nBaseDayMin = -1;
			int nBaseWeekMin = -1;

			//
			// Based on the number of minutes per day and week specified in the Database, 
			// we must calculate the range of allowable values.
			//
			if (nTimeEstID > 0)
			{
				List<MantisTimeUnit> mcUnits = null;

				try
				{
					// Uses the overload that goes straight to the service without the page Cache.
					// Any failure is ignored, and the defaults below are used.
					ListTimeUnitVals(out mcUnits);
				}
				catch
				{
					// we want to be able to continue with a default when this call fails for web calls
				}

				if (mcUnits == null)
				{
					mcUnits = new List<MantisTimeUnit>();
				}

				// We want to protect ourselves against table not referenced or data not available problems
				if (mcUnits.Count == 0)
				{
					// Fallback table used when the service returns no units: 1, 60, 480 and 2400
					// minutes for minute, hour, day and week.
					mcUnits.Add(new MantisTimeUnit(1, "minute(s)", 1, DbStatus.Enabled));
					mcUnits.Add(new MantisTimeUnit(2, "hour(s)", 60, DbStatus.Enabled));
					mcUnits.Add(new MantisTimeUnit(3, "day(s)", 480, DbStatus.Enabled));
					mcUnits.Add(new MantisTimeUnit(4, "week(s)", 2400, DbStatus.Enabled));
				}

				// Only unit IDs 3 and 4 are read. The loop stops as soon as the week value has
				// been set.
				foreach (MantisTimeUnit unit in mcUnits)
				{
					if (unit.ID == 3)
					{
						nBaseDayMin = unit.Minutes;
					}
					else if (unit.ID == 4)
					{
						nBaseWeekMin = unit.Minutes;
					}
					if ((nBaseWeekMin > -1) && (nBaseWeekMin > -1))
					{
						break;
					}
				}
				// Non-positive configured values fall back to 480 minutes per day and 2400 per
				// week.
				if (nBaseDayMin <= 0)
				{
					nBaseDayMin = 480;
				}
				if (nBaseWeekMin <= 0)
				{
					nBaseWeekMin = 2400;
				}
			}

			// Worked example with the default 480 and 2400: bucket 4 is 241..480, bucket 5 is
			// 481..960, bucket 6 is 961..2400, and bucket 7 or higher is 2401..int.MaxValue.
			switch (nTimeEstID)
			{
				case 0:
				{
					// Bucket 0 returns -10000 for both bounds, a value no other bucket produces.
					nFloorMin = nCeilMax = -10000;
					break;
				}
				case 1:
				{
					nFloorMin = 0;
					nCeilMax = 60;
					break;
				}
				case 2:
				{
					nFloorMin = 61;
					nCeilMax = 120;
					break;
				}
				case 3:
				{
					nFloorMin = 121;
					nCeilMax = 240;
					break;
				}
				case 4:
				{
					nFloorMin = 241;
					// With a configured day of 420 minutes, this bucket becomes 241..420.
					nCeilMax = nBaseDayMin; // one day
					break;
				}
				case 5:
				{
					nFloorMin = nBaseDayMin + 1;
					nCeilMax = (nBaseDayMin * 2);
					break;
				}
				case 6:
				{
					nFloorMin = (nBaseDayMin * 2) + 1;
					nCeilMax = nBaseWeekMin; // one week
					break;
				}
				default:
				{
					// Every ID above 6 lands here, with no upper limit.
					nFloorMin = nBaseWeekMin + 1;
					nCeilMax = int.MaxValue; // few weeks - big number
					break;
				}
			}
		}

		/// <summary>
		/// Maps group ID to group in Cache["gid"] and stores the list under GroupList. A duplicate
		/// ID makes Add throw before either cache entry is written.
		/// </summary>
		static private void UpdateGroupCache(Page mPage, MantisGroupColl mGroups)
		{
			Hashtable gids = new Hashtable();
			foreach(MantisGroup grp in mGroups)
			{
				gids.Add(grp.ID, grp);
			}
			mPage.Cache.Insert("gid", gids);
			mPage.Cache.Insert("GroupList", mGroups);
		}

		/// <summary>
		/// Stores a milestone list in the project's session table. If no list was passed, it is
		/// fetched here, with failures logged as 1106. The list, which may still be null, is stored
		/// only if the project's table exists.
		/// </summary>
		static private void UpdateMilestones(Page mPage, int pid, MantisMilestoneColl mMiles)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::UpdateMilestones - pid=" + pid.ToString());

			// Read before any fetch; a project whose table has not been created by
			// UpdateProjectCache gets nothing stored.
			Hashtable projectCache = (Hashtable) mPage.Session[pid.ToString()];
			if (mMiles == null)
			{
				try
				{
					MantisServiceAPI.MantisServiceAPI.ListMilestones(GetCurrUIDAndUpdateSession(mPage), pid, out mMiles);
				}
				catch (Exception e)
				{
					Helpers.LogException("Helpers::UpdateMilestones", e, 1106);
				}
			}

			if (projectCache != null)
			{
				projectCache["Milestone_List"] = mMiles;
			}
		}

		/// <summary>
		/// Stores the user list in the project's session table, doing nothing if that table does
		/// not exist.
		/// </summary>
		static private void UpdateUsers(Page mPage, int pid, MantisUserColl mUsers)
		{
			Hashtable projectCache = (Hashtable) mPage.Session[pid.ToString()];
			if (projectCache != null)
			{
				projectCache["User_List"] = mUsers;
			}
		}

		/// <summary>
		/// Same as UpdateUsers, for the GroupList key.
		/// </summary>
		static private void UpdateGroups(Page mPage, int pid, MantisGroupColl mGroups)
		{
			Hashtable projectCache = (Hashtable) mPage.Session[pid.ToString()];
			if (projectCache != null)
			{
				projectCache["GroupList"] = mGroups;
			}
		}

		/// <summary>
		/// Same as UpdateUsers, for the catlist key that ListCategories(Page, ...) reads.
		/// </summary>
		static private void UpdateCategories(Page mPage, int pid, MantisCategoryColl mCats)
		{
			Hashtable projectCache = (Hashtable) mPage.Session[pid.ToString()];
			if (projectCache != null)
			{
				projectCache["catlist"] = mCats;
			}
		}

 		/// <summary>
 		/// Saves a group change. On success it stamps user, permissions and project in Application
 		/// so every session refetches those lists, then redirects to the admin Groups page with the
 		/// same pid. The one-argument Redirect ends the response.
 		/// </summary>
 		public static void ModifyGroup(Page mPage, MantisGroup mGroup)
		{
			int nStatus = 1;
			string strPID = "0";

			try
			{
				// An empty pid query value keeps the default "0"; any other value, including a
				// missing one, replaces it.
				if (mPage.Request.QueryString["pid"] != String.Empty)
				{
					strPID = mPage.Request.QueryString["pid"];
				}
			}
			finally
			{
				// Logged in the finally block, so the line is written even if reading the query
				// string throws.
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyGroup - mGroup.ID=" + mGroup.ID.ToString() + ", strPID=" + strPID);
			}

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyGroup(GetCurrUIDAndUpdateSession(mPage), mGroup);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyGroup", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				DateTime dtNow = DateTime.Now;
				mPage.Application["user"] = dtNow;
				mPage.Application["permissions"] = dtNow;
				mPage.Application["project"] = dtNow;
				// Unlike the error branches, this Redirect has no false argument, so nothing after
				// it in this request runs.
				mPage.Response.Redirect(Helpers.GenerateProjURL("/VaultService/Admin/Groups.aspx", strPID, null));
			}
			else
			{
				mPage.Session["error"] = new Exception(GetErrorString(nStatus));
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
		}

		/// <summary>
		/// Adds a group, with the same pid handling, Application stamps and redirect as
		/// ModifyGroup.
		/// </summary>
		public static void AddGroup(Page mPage, MantisGroup mGroup)
		{
			int nStatus = 1;
			string strPID = "0";

			try
			{
				if (mPage.Request.QueryString["pid"] != String.Empty)
				{
					strPID = mPage.Request.QueryString["pid"];
				}
			}
			finally
			{
				string strName = string.Empty;
				if (mGroup.Name != null)
				{
					strName = mGroup.Name;
				}
				// A null group name is logged as an empty string.
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddGroup - mGroup.Name=" + strName + ", strPID=" + strPID);
			}

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddGroup(GetCurrUIDAndUpdateSession(mPage), mGroup);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddGroup", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				DateTime dtNow = DateTime.Now;
				mPage.Application["user"] = dtNow;
				mPage.Application["permissions"] = dtNow;
				mPage.Application["project"] = dtNow;
				mPage.Response.Redirect(Helpers.GenerateProjURL("/VaultService/Admin/Groups.aspx", strPID, null));
			}
			else
			{
				mPage.Session["error"] = new Exception(GetErrorString(nStatus));
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
		}

		/// <summary>
		/// Deletes a group and returns the status, leaving any redirect to the caller. On success
		/// it stamps the same three Application keys as ModifyGroup; exceptions are logged with
		/// 1103 and rethrown.
		/// </summary>
		public static int DeleteGroup(Page mPage, int nGID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteGroup - nGID=" + nGID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteGroup(GetCurrUIDAndUpdateSession(mPage), nGID);

				if ((int) ErrorCode.Success == nStatus)
				{
					DateTime dtNow = DateTime.Now;
					mPage.Application["user"] = dtNow;
					mPage.Application["permissions"] = dtNow;
					mPage.Application["project"] = dtNow;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteGroup", e, 1103);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Exceptions are logged with 1105 and not rethrown: the method then returns the starting
		/// status 1, and mGroups keeps whatever value it had when the exception was raised.
		/// </summary>
		public static int ListGroups(HttpSessionState session, int nPid, out MantisGroupColl mGroups)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListGroups - nPid=" + nPid.ToString());

			mGroups = null;
			
			int nStatus = 1;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListGroups(GetCurrUIDAndUpdateSession(session), nPid, out mGroups);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListGroups", e, 1105);
				return nStatus;
			}
			return nStatus;
		}

		/// <summary>
		/// Unlike the other Page wrappers, exceptions redirect to External/Error.aspx.
		/// </summary>
		public static void ListGroups(Page mPage, int nPid, out MantisGroupColl mGroups)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListGroups - nPid=" + nPid.ToString());

			mGroups = null;
			
			int nStatus = 1;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListGroups(GetCurrUIDAndUpdateSession(mPage), nPid, out mGroups);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListGroups", e, 1105);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("External/Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Page wrapper for items filed by the external user. Both error paths use ../Error.aspx,
		/// so it works from pages one folder below the application root.
		/// </summary>
		static public void AddItemExternal(Page mPage, MantisItem mItem)
		{
			int nStatus = 1;

			try
			{
				nStatus = AddItemExternal(mItem);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("../Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleExternalReturnCode(mPage, nStatus);
			}
		}

		/// <summary>
		/// Resolves the current user from the session, then delegates to the overload that takes an
		/// explicit user ID.
		/// </summary>
		static public int AddAttachment(HttpSessionState hss, int msgID, MantisItemAttachmentFullDetailColl atts)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddAttachment ");
				int nUID = GetCurrUIDAndUpdateSession(hss);
				nStatus = Helpers.AddAttachment(hss, msgID, nUID, atts);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddAttachment", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Looks up the login of the given user ID for the service call. When no user comes back,
		/// the ID's decimal text stands in for the login. 262144 is passed through unchanged as the
		/// service's last argument.
		/// </summary>
		static public int AddAttachment(HttpSessionState hss, int msgID, int uid, MantisItemAttachmentFullDetailColl atts)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddAttachment ");
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string usrLogin = usr != null ? usr.Login : uid.ToString();

				nStatus = MantisServiceAPI.MantisServiceAPI.AddAttachment(uid, usrLogin, msgID, atts, 262144);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddAttachment", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// The service reports a result for each entry in that entry's StatusCode. Each failed
		/// entry is logged as an Error showing "login (ID)" or the ID alone, the duration, the unit
		/// as "display (ID)" or the ID alone, and the error text. The overall status is returned as
		/// is.
		/// </summary>
		static public int AddTimeLogEntries(HttpSessionState hss, int nItemID, int uid, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddTimeLogEntries ");
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string usrLogin = usr != null ? usr.Login : uid.ToString();

				nStatus = MantisServiceAPI.MantisServiceAPI.AddTimeLogEntries(uid, usrLogin, nItemID, ref timeLogEntries);

				// timeLogEntries is passed by ref, so this loop reads the collection as the
				// service left it; a null collection here makes foreach throw
				// NullReferenceException.
				foreach (MantisItemTimeLogEntryFullDetail tle in timeLogEntries)
				{
					if (tle.StatusCode != (int) ErrorCode.Success)
					{
						Helpers.LogMessage(DNLogEntryType.Error, "The following time log entry for User: {0} Duration: {1} Time Unit: {2} was not added. Error Code: {3} ({4}).",
							string.IsNullOrEmpty(tle.TimeLogUserLogin) ? tle.TimeLogUID.ToString() : string.Format("{0} ({1})", tle.TimeLogUserLogin, tle.TimeLogUID),
							tle.TimeLogDurationValue,
							string.IsNullOrEmpty(tle.TimeLogDurationUnitDisplay) ? tle.TimeLogDurationUnitID.ToString() : string.Format("{0} ({1})", tle.TimeLogDurationUnitDisplay, tle.TimeLogDurationUnitID),
							Helpers.GetErrorString(tle.StatusCode),
							tle.StatusCode);
					}
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddTimeLogEntries", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Resolves the current user, then delegates; exceptions are logged here as well as in the
		/// inner call, so a single failure can produce two log lines.
		/// </summary>
		static public int AddTimeLogEntries(HttpSessionState hss, int nItemID, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				int nUID = GetCurrUIDAndUpdateSession(hss);
				nStatus = Helpers.AddTimeLogEntries(hss, nItemID, nUID, ref timeLogEntries);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddTimeLogEntries", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Same per-entry error logging as AddTimeLogEntries, for entries the service did not
		/// modify.
		/// </summary>
		static public int EditTimeLogEntries(HttpSessionState hss, int nItemID, int uid, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::EditTimeLogEntries ");
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string usrLogin = usr != null ? usr.Login : uid.ToString();

				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyTimeLogEntries(uid, usrLogin, nItemID, ref timeLogEntries);

				foreach (MantisItemTimeLogEntryFullDetail tle in timeLogEntries)
				{
					if (tle.StatusCode != (int) ErrorCode.Success)
					{
						Helpers.LogMessage(DNLogEntryType.Error, "The following time log entry for User: {0} Duration: {1} Time Unit: {2} was not modified. Error Code: {3} ({4}).",
							string.IsNullOrEmpty(tle.TimeLogUserLogin) ? tle.TimeLogUID.ToString() : string.Format("{0} ({1})", tle.TimeLogUserLogin, tle.TimeLogUID),
							tle.TimeLogDurationValue,
							string.IsNullOrEmpty(tle.TimeLogDurationUnitDisplay) ? tle.TimeLogDurationUnitID.ToString() : string.Format("{0} ({1})", tle.TimeLogDurationUnitDisplay, tle.TimeLogDurationUnitID),
							Helpers.GetErrorString(tle.StatusCode),
							tle.StatusCode);
					}
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::EditTimeLogEntries", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Resolves the current user, then delegates to the explicit-ID overload.
		/// </summary>
		static public int EditTimeLogEntries(HttpSessionState hss, int nItemID, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				int nUID = GetCurrUIDAndUpdateSession(hss);
				nStatus = Helpers.EditTimeLogEntries(hss, nItemID, nUID, ref timeLogEntries);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::EditTimeLogEntries", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Same per-entry error logging, for entries the service did not delete.
		/// </summary>
		static public int DeleteTimeLogEntries(HttpSessionState hss, int nItemID, int uid, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::EditTimeLogEntries ");
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string usrLogin = usr != null ? usr.Login : uid.ToString();

				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteTimeLogEntries(uid, usrLogin, nItemID, ref timeLogEntries);

				foreach (MantisItemTimeLogEntryFullDetail tle in timeLogEntries)
				{
					if (tle.StatusCode != (int) ErrorCode.Success)
					{
						Helpers.LogMessage(DNLogEntryType.Error, "The following time log entry for User: {0} Duration: {1} Time Unit: {2} was not deleted. Error Code: {3} ({4}).",
							string.IsNullOrEmpty(tle.TimeLogUserLogin) ? tle.TimeLogUID.ToString() : string.Format("{0} ({1})", tle.TimeLogUserLogin, tle.TimeLogUID),
							tle.TimeLogDurationValue,
							string.IsNullOrEmpty(tle.TimeLogDurationUnitDisplay) ? tle.TimeLogDurationUnitID.ToString() : string.Format("{0} ({1})", tle.TimeLogDurationUnitDisplay, tle.TimeLogDurationUnitID),
							Helpers.GetErrorString(tle.StatusCode),
							tle.StatusCode);
					}
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::EditTimeLogEntries", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Resolves the current user, then delegates to the explicit-ID overload.
		/// </summary>
		static public int DeleteTimeLogEntries(HttpSessionState hss, int nItemID, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			int nStatus = (int) ErrorCode.Success;
			try
			{
				int nUID = GetCurrUIDAndUpdateSession(hss);
				nStatus = Helpers.DeleteTimeLogEntries(hss, nItemID, nUID, ref timeLogEntries);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::EditTimeLogEntries", e, 1102);
				throw;
			}
			return nStatus;
		}

		/// <summary>
		/// Fixes the fields of an item filed by the external user: reporter is the service's
		/// external user ID, milestone 0, status New, time estimate cleared and Html off. Only a
		/// missing (&lt;= 0) priority is set to Normal; other caller-set fields are sent unchanged.
		/// </summary>
		static public int AddItemExternal(MantisItem mItem)
		{
			mItem.ReporterID = GetExternalUserID();
			mItem.MilestoneID = 0;
			mItem.StatusID = (int) MantisItemStatus.New;
			if (mItem.PriorityID <= 0)
			{
				mItem.PriorityID = (int) MantisItemPriority.Normal;
			}
			mItem.TimeEstimateValue = 0;
			mItem.TimeEstimateUnitID = 0;
			mItem.Html = false;
			
			int nStatus = 1;
			try
			{
				string strLogin;
				MantisUser usr = null;
				// The external user ID is requested from the service a second time here, for the
				// reporter ID and login used in the AddItem call.
				int nReporterID = GetExternalUserID();
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(nReporterID, out usr);
				if (null != usr)
				{
					strLogin = usr.Login;
				}
				else
				{
					// If no user record comes back, the fixed text "External User" is sent as the
					// login.
					strLogin = "External User";
				}
				
				nStatus = MantisServiceAPI.MantisServiceAPI.AddItem(nReporterID, strLogin, ref mItem, 262144);
			}
			catch
			{
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Page wrapper: the status is discarded, and only exceptions redirect to Error.aspx.
		/// </summary>
		static public void DeleteItem(Page mPage, int itemid)
		{
			try
			{
				Helpers.DeleteItem(mPage.Session, itemid);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
			}
		}

		/// <summary>
		/// Deletes an item as the current user, sending that user's login, or the ID's decimal text
		/// when no user is found.
		/// </summary>
		static public int DeleteItem(HttpSessionState session, int itemid)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::Delete - mItem.ID= " + itemid);
			try
			{
				HttpSessionState hss = session;
				int uid = GetCurrUIDAndUpdateSession(hss);
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string uLogin = usr != null ? usr.Login : uid.ToString();
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteItem(uid, uLogin, itemid);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteItem", e, 1102);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Copies an item: it adds mItem as a new item, then replays each comment of the old item
		/// onto the new one by calling ModifyItem once per comment with ChangeComment set, and
		/// finally redirects to the new item's page.
		/// </summary>
		static public void CopyItem(Page mPage, MantisItem mItem, int oldID)
		{
			int nStatus = 1;

			try
			{
				nStatus = AddItem(mPage.Session, ref mItem);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			
			if ((int) ErrorCode.Success == nStatus)
			{
				// This object is replaced by the out parameter of ListItemDetails.
				MantisItemFullDetail oldItem = new MantisItemFullDetail();
				// If this lookup fails, the Page overload has already redirected to Error.aspx,
				// but the code below still runs because that redirect does not end the response.
				ListItemDetails(mPage.Session, oldID, out oldItem);

				if (oldItem != null)
				{
					if (oldItem.Comments != null)
					{
						foreach (MantisItemComment comment in oldItem.Comments)
						{
							// mItem is the same object passed by ref to AddItem, so its ID here is
							// whatever AddItem left there, and each comment is attached to that
							// ID.
							mItem.ChangeComment = comment;
							ModifyItem(mPage, mItem);
						}
					}
				}
				mPage.Response.Redirect(Helpers.GenerateProjURL("ShowItem.aspx", mItem.ProjectID.ToString(), new string[] {"itemid=" + mItem.ID}));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Renames a saved query. A non-success status is turned into an IssueTrackingException
		/// carrying the DragnetErrorStrings text, or "Unknown Error" if the lookup fails; the outer
		/// catch logs and rethrows it, so this method only returns Success.
		/// </summary>
		public static int RenameQuery(HttpSessionState session, int qid, string newname)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::RenameQuery ");
			try
			{
				int uid = GetCurrUIDAndUpdateSession(session);
				nStatus = MantisServiceAPI.MantisServiceAPI.RenameQuery(uid, qid, newname);
				if (nStatus != (int) ErrorCode.Success)
				{
					string errStr = "Unknown Error";
					try
					{
						errStr = MantisLib.Resources.DragnetErrorStrings.GetString(nStatus.ToString());
					}
					catch {}
					throw new IssueTrackingException(errStr, nStatus);
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetSavedQuery", e, 1105);
				throw e;
			}
			
			return nStatus;
		}

		/// <summary>
		/// Deletes a saved query for the current user and returns the service status; exceptions
		/// are logged with 1105 and rethrown.
		/// </summary>
		public static int DeleteQuery(HttpSessionState session, int qid)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::GetSavedQuery ");
			try
			{
				int uid = GetCurrUIDAndUpdateSession(session);
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteQuery(uid, qid);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetSavedQuery", e, 1105);
				throw e;
			}
			
			return nStatus;
		}

		/// <summary>
		/// Fills the caller's SavedQuery through ref with the stored details.
		/// </summary>
		public static int GetSavedQuery(HttpSessionState session, int qid, ref SavedQuery query)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteQuery ");
			try
			{
				int uid = GetCurrUIDAndUpdateSession(session);
				nStatus = MantisServiceAPI.MantisServiceAPI.GetSavedQueryDetails(uid, qid, ref query);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetSavedQuery", e, 1105);
				throw e;
			}
			
			return nStatus;
		}

		/// <summary>
		/// Lists the user's saved queries for a project, with their details, into the caller's
		/// collection.
		/// </summary>
		public static int ListSavedQueriesWithDetails(HttpSessionState session, int pid, ref SavedQueryColl queries)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListSavedQueriesWithDetails ");
			try
			{
				int nUID = GetCurrUIDAndUpdateSession(session);
				nStatus = MantisServiceAPI.MantisServiceAPI.ListSavedQueriesWithDetails(nUID,  pid, ref queries);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListSavedQueriesWithDetails", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Same as ListSavedQueriesWithDetails, without the details.
		/// </summary>
		public static int ListSavedQueries(HttpSessionState session, int pid, ref SavedQueryColl queries)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListSavedQueries ");
			try
			{
				int nUID = GetCurrUIDAndUpdateSession(session);
				nStatus = MantisServiceAPI.MantisServiceAPI.ListSavedQueries(nUID,  pid, ref queries);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListMilestones", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Saves a new query filter under the given name; the service fills sq through ref.
		/// </summary>
		public static int AddQuery(HttpSessionState session, string name, MantisItemQueryFilter qf, ref SavedQuery sq)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddQuery");
			try
			{
                HttpSessionState hss = session;
			    int uid = GetCurrUIDAndUpdateSession(hss);
			    nStatus = MantisServiceAPI.MantisServiceAPI.AddQuery(uid, name, qf, ref sq);
            }
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddQuery", e, 1102);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Modify an existing query
		/// </summary>
		/// <param name="session">Session of the caller</param>
		/// <param name="sq">Query to Modify</param>
		public static int ModifyQuery(HttpSessionState session, SavedQuery sq)
		{
			// Starts at 1 so that a path skipped by an exception cannot report success.
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyQuery");
			try
			{
                HttpSessionState hss = session;

                int uid = GetCurrUIDAndUpdateSession(hss);
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyQuery(uid, sq);
            }
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyQuery", e, 1102);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Adds an item as the current user. Status is forced to New and the reporter to the
		/// current user; a platform of 0 becomes PC, priority 0 becomes Normal and type 0 becomes
		/// Bug. When the time estimate unit is 0, the estimate value is cleared.
		/// </summary>
		static public int AddItem(HttpSessionState session, ref MantisItem mItem)
		{
			int nStatus = 1;

			// A null description concatenates as nothing, so the log line is still written.
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddItem - mItem.Description= " + mItem.Description);

			try
			{
				mItem.StatusID = (int) MantisItemStatus.New;
				HttpSessionState hss = session;

                // Throws 1004 when there is no current user; the catch below logs that with 1102
                // before rethrowing.
                int nReporterID = GetCurrUIDAndUpdateSession(hss);
				// The login is read from session rather than from the service, unlike the delete
				// and time-log wrappers.
				string login = GetCurrLogin(hss);

				if (mItem.PlatformID == 0)
				{
					mItem.PlatformID = (int) MantisItemPlatform.PC;
				}
				if (mItem.TimeEstimateUnitID == 0)
				{
					// default
					mItem.TimeEstimateValue = 0;
				}
				if (mItem.PriorityID == 0)
				{
					// default
					mItem.PriorityID = (int) MantisItemPriority.Normal;
				}
				if (mItem.TypeID == 0)
				{
					// default
					mItem.TypeID = (int) MantisItemType.Bug;
				}
				mItem.ReporterID = nReporterID;

				nStatus = MantisServiceAPI.MantisServiceAPI.AddItem(nReporterID, login, ref mItem, 262144);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddItem", e, 1102);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Add an item
		/// </summary>
		/// <param name="mPage">Page that is calling this</param>
		/// <param name="mItem">Item to add</param>
		static public void AddItem(Page mPage, MantisItem mItem)
		{
			// On success, the session's item_list is cleared and the user is sent to the new
			// item's ShowItem page; otherwise the usual error handling applies.
			int nStatus = 1;

			try
			{
				nStatus = AddItem(mPage.Session, ref mItem);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				// Clears the list kept in session under item_list before leaving the page.
				mPage.Session["item_list"] = null;
				mPage.Response.Redirect(Helpers.GenerateProjURL("ShowItem.aspx", mItem.ProjectID.ToString(), new string[] {"itemid=" + mItem.ID}));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Replaces three page-Cache entries with empty collections rather than removing them, so
		/// readers of those keys get an empty list instead of null.
		/// </summary>
		static public void ClearProjectCache(Page mPage)
		{
			mPage.Cache["Milestone_List"] = new MantisMilestoneColl();
			mPage.Cache["catlist"] = new MantisCategoryColl();
			mPage.Cache["User_List"] = new MantisUserColl();
		}

		/// <summary>
		/// Fetches one milestone for the given project; errors are logged with 1105 and redirect,
		/// and a non-zero status goes to HandleReturnCode.
		/// </summary>
		static public void GetMilestoneDetails(Page mPage, int pid, int mileID, out MantisMilestone mile)
		{
			int nStatus = 1;
			mile = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::GetMilestoneDetails - pid=" + pid.ToString() + ", mileID=" + mileID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListMilestone(GetCurrUIDAndUpdateSession(mPage), pid, mileID, out mile);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetMilestoneDetails", e, 1105);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Returns the status instead of redirecting; exceptions are logged and rethrown.
		/// </summary>
		static public int GetMilestone(int pid, int mileID, out MantisMilestone mile)
		{
			int nStatus = 1;
			mile = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::GetMilestone - pid=" + pid.ToString() + ", mileID=" + mileID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListMilestone(GetCurrUIDAndUpdateSession(Session), pid, mileID, out mile);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetMilestone", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Fetches the milestones of a project with no caching; exceptions are logged with 1105 and
		/// rethrown.
		/// </summary>
		public static int ListMilestones(HttpSessionState session, int pid, out MantisMilestoneColl mMiles)
		{
			int nStatus = 1;
			mMiles = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListMilestones - strPid=" + pid.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListMilestones(GetCurrUIDAndUpdateSession(session), pid, out mMiles);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListMilestones", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Returns the milestone list for a project from its session table, fetching again when it
		/// is missing or stale. Project 0 returns null without any service call.
		/// </summary>
		static public void ListMilestones(Page mPage, int nPid, out MantisMilestoneColl mMiles)
		{
			mMiles = null;
			if (nPid == 0)
			{
				return;
			}
			

			string strPid = nPid.ToString();
			bool bRefresh = false;
			int nStatus = 1;

			// If this project has no table yet, ListProjects(Page) creates tables for every
			// visible project, and the table is read again below.
			Hashtable projectCache = (Hashtable) mPage.Session[strPid];
			
			if (projectCache != null)
			{
				mMiles = (MantisMilestoneColl) projectCache["Milestone_List"];
			}
			else
				Helpers.ListProjects(mPage);

			projectCache = (Hashtable) mPage.Session[strPid];
			if (mMiles != null)
			{
				if (mMiles != null)
				{
					// Uses the "milestone" stamp pair: AddMilestone and DeleteMilestone set
					// Application["milestone"], and a refetch copies it into this session.
					object objMileSessionTime = mPage.Session["milestone"];
					object objMileAppTime = mPage.Application["milestone"];
					if ((objMileSessionTime != null) && (objMileAppTime != null))
					{
						DateTime mileSessionDateTime = (DateTime) objMileSessionTime;
						DateTime mileAppDateTime = (DateTime) objMileAppTime;
						int nDTCompare = mileSessionDateTime.CompareTo(mileAppDateTime);
						if (nDTCompare < 0)
						{
							bRefresh = true;
						}
					}
					else if ((objMileSessionTime == null) && (objMileAppTime != null))
					{
						bRefresh = true;
					}
				}
			}
			if ((null == mMiles) || (bRefresh))
			{
				nStatus = 1;
				// Forcing a refresh comes along with context switching or updates to the Milestone
				try
				{
					nStatus = Helpers.ListMilestones(mPage.Session, nPid, out mMiles);
				}
				catch (Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}

				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Session["milestone"] = mPage.Application["milestone"];
					// If the project still has no table, the fetched list is returned but not
					// cached.
					if (projectCache != null)
					{
						projectCache["Milestone_List"] = mMiles;
					}
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Finds the project from the pid query value; a pid of 0 falls back to
		/// Session["CurrentProject"]. Without a pid it returns an empty collection and makes no
		/// service call. A non-numeric pid makes int.Parse throw after the finally block has
		/// logged.
		/// </summary>
		static public void ListMilestones(Page mPage, out MantisMilestoneColl mMiles)
		{
			int nPID = 0;
			string strPID = string.Empty;
			mMiles = new MantisMilestoneColl();
			
			try
			{
				strPID = mPage.Request.QueryString["pid"];

				if (strPID != null && strPID.Length > 0)
				{
					nPID = int.Parse(strPID);
					if (nPID == 0)
					{
						MantisProject mProject = (MantisProject) mPage.Session["CurrentProject"];
						if (mProject != null)
						{
							nPID = mProject.ID;
							strPID = nPID.ToString();
						}
					}
				}
				else
					return;
			}
			finally
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListMilestones - strPid=" + strPID);
			}

			// The cached overload replaces the empty collection set above, including with null for
			// project 0.
			Helpers.ListMilestones(mPage, nPID, out mMiles);
			return;
		}

		/// <summary>
		/// Project 0 returns status 0 with an empty collection. Exceptions are logged and status 1
		/// is returned; the session argument is not read.
		/// </summary>
		static public int ListCategories(int nAuthUID, int nProjectID, HttpSessionState SessionForLogging, out MantisCategoryColl mCats)
		{
			int nStatus = 1;
			mCats = new MantisCategoryColl();
			if (nProjectID == 0)
			{
				return 0;
			}
			try
			{				
				nStatus = MantisServiceAPI.MantisServiceAPI.ListCategories(nAuthUID, nProjectID, out mCats);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListCategories", e, 1105);
			}

			return nStatus;
		}

		/// <summary>
		/// Reads the project from the pid query value. Any failure, including a missing or
		/// non-numeric pid, is swallowed, and status 1 is returned with mCats null.
		/// </summary>
		static public int ListCategories(Page mPage, int nAuthUID, out MantisCategoryColl mCats)
		{
			int nStatus = 1;
			mCats = null;
			try
			{
				string strPid = mPage.Request.QueryString["pid"];	

				int nProjectID = Int32.Parse(strPid);
				nStatus = MantisServiceAPI.MantisServiceAPI.ListCategories(nAuthUID, nProjectID, out mCats);
			}
			catch (Exception) {}
			
			return nStatus;
		}
		
		/// <summary>
		/// Resolves the current user from the session, so a missing session throws 1004 before the
		/// inner method's own try block.
		/// </summary>
		static public int ListCategories(HttpSessionState session, int pid, out MantisCategoryColl mCats)
		{
			return ListCategories(GetCurrUIDAndUpdateSession(session), pid, session, out mCats);
		}
		
		/// <summary>
		/// List all Categories in a project.  Takes context switching into account.
		/// </summary>
		/// <param name="mPage">Page calling this</param>
		/// <param name="mCats">Categories to be returned</param>
		static public void ListCategories(Page mPage, out MantisCategoryColl mCats)
		{
			// Project from CurrentProject or the pid query value. Without either it returns with
			// mCats null; a non-positive ID gives an empty collection.
			int nProjectID = 0;
			string strProjectID = string.Empty;
			bool bRefresh = false;
			mCats = null;
			
			try
			{
				MantisProject mProject = (MantisProject) HttpContext.Current.Session["CurrentProject"];
				if (mProject != null)
				{
					nProjectID = mProject.ID;
					strProjectID = nProjectID.ToString();
				}
				else
				{
					strProjectID = mPage.Request.QueryString["pid"];

					if (strProjectID != null && strProjectID.Length > 0)
					{
						nProjectID = int.Parse(strProjectID);
					}
					else
						return;
				}
			}
			finally
			{
				Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListCategories - strPid=" + strProjectID);
			}
            if (nProjectID <= 0)
            {
                mCats = new MantisCategoryColl();
                return;
            }
			// Categories live in the project's session table under catlist, checked against the
			// "category" stamp pair that the Add/Modify/Delete category methods set.
			Hashtable projectCache = (Hashtable) mPage.Session[strProjectID];

			if (projectCache != null)
			{
				mCats = (MantisCategoryColl) projectCache["catlist"];
			}
			else
				Helpers.ListProjects(mPage);

			projectCache = (Hashtable) mPage.Session[strProjectID];
			if (mCats != null)
			{
				if (mCats != null)
				{
					object objCatSessionTime = mPage.Session["category"];
					object objCatAppTime = mPage.Application["category"];
					if ((objCatSessionTime != null) && (objCatAppTime != null))
					{
						DateTime catSessionDateTime = (DateTime) objCatSessionTime;
						DateTime catAppDateTime = (DateTime) objCatAppTime;
						int nDTCompare = catSessionDateTime.CompareTo(catAppDateTime);
						if (nDTCompare < 0)
						{	
							bRefresh = true;
						}
					}
					else if ((objCatSessionTime == null) && (objCatAppTime != null))
					{
						bRefresh = true;
					}
				}
			}
			
			if ((null == mCats) || (bRefresh))
			{
				int nStatus = 1;
				// Forcing a refresh comes along with context switching or updates to the project
				try
				{
					// Calls the service directly rather than through a session-level wrapper, so
					// this catch does its own logging.
					nStatus = MantisServiceAPI.MantisServiceAPI.ListCategories(GetCurrUIDAndUpdateSession(mPage), nProjectID, out mCats);
				}
				catch (Exception e)
				{
					Helpers.LogException("Helpers::ListCategories", e, 1105);
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}

				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Session["category"] = mPage.Application["category"];
					// As with milestones, a project that still has no table gets its list returned
					// but not stored.
					if (projectCache != null)
					{
						projectCache["catlist"] = mCats;
					}
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}


		/// <summary>
		/// Fetches one group; the log text uses the GetGroupInfo name.
		/// </summary>
		static public void ListGroup(Page mPage, int gid, out MantisGroup mGroup)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::GetGroupInfo - gid=" + gid.ToString());

			mGroup = null;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListGroup(GetCurrUIDAndUpdateSession(mPage), gid, out mGroup);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetGroupInfo", e, 1105);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region Milestone Manipulation Methods

		/// <summary>
		/// On success it stamps Application milestone, fetches this project's Milestone_List again
		/// through UpdateSessionCache, and redirects to ListMilestones.aspx.
		/// </summary>
		static public void AddMilestone(Page mPage, MantisMilestone mMile)
		{
			int nStatus = 1;
			string strName = string.Empty;
			if (mMile.Name != null)
			{
				strName = mMile.Name;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddMilestone - mMile.Name=" + strName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddMilestone(GetCurrUIDAndUpdateSession(mPage), mMile);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddMilestone", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Application["milestone"] = DateTime.Now;
				// This session's Session["milestone"] stamp is now older than the application
				// stamp, so the next ListMilestones(Page, ...) call fetches once more.
				Helpers.UpdateSessionCache(mPage, mMile.ProjectID, "Milestone_List");
				mPage.Response.Redirect(Helpers.GenerateProjURL("ListMilestones.aspx", mMile.ProjectID.ToString(), null));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Non-page overload: on failure it also stores the exception in Session["error"] before
		/// rethrowing, and it needs a request context for Session and Application.
		/// </summary>
		static public int AddMilestone(MantisMilestone mMile)
		{
			int nStatus = 1;
			string strName = string.Empty;
			if (mMile.Name != null)
			{
				strName = mMile.Name;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddMilestone - mMile.Name=" + strName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddMilestone(GetCurrUIDAndUpdateSession(Helpers.Session), mMile);
				if ((int) ErrorCode.Success == nStatus)
				{
					Application["milestone"] = DateTime.Now;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddMilestone", e, 1102);
				Helpers.Session["error"] = e;
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// On success it stamps group and user in Application, refreshes this project's
		/// Milestone_List through UpdateSessionCache, and redirects to the milestone list.
		/// </summary>
		static public void ModifyMilestone(Page mPage, MantisMilestone mMile)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyMilestone - mMile.ID=" + mMile.ID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyMilestone(GetCurrUIDAndUpdateSession(mPage), mMile);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyMilestone", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				DateTime dtNow = DateTime.Now;
				mPage.Application["group"] = dtNow;
				mPage.Application["user"] = dtNow;
                Helpers.UpdateSessionCache(mPage, mMile.ProjectID, "Milestone_List");
                mPage.Response.Redirect(Helpers.GenerateProjURL("ListMilestones.aspx", mMile.ProjectID.ToString(), null));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Non-page overload with the same Application stamps; failures are stored in
		/// Session["error"] and rethrown.
		/// </summary>
		static public int ModifyMilestone(MantisMilestone mMile)
		{
			int nStatus = 1;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyMilestone - mMile.ID=" + mMile.ID.ToString());
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyMilestone(GetCurrUIDAndUpdateSession(Helpers.Session), mMile);
				if ((int) ErrorCode.Success == nStatus)
				{
					DateTime dtNow = DateTime.Now;
					Application["group"] = dtNow;
					Application["user"] = dtNow;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyMilestone", e, 1106);
				Session["error"] = e;
				throw;
			}

			return nStatus;
		}	

		/// <summary>
		/// Deletes a milestone and, on success, stamps Application milestone so every session
		/// refetches its milestone lists.
		/// </summary>
		static public int DeleteMilestone(int nProjectID, int nMilestoneID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteMilestone - nProjectID=" + nProjectID.ToString() + ", nMilestoneID=" + nMilestoneID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteMilestone(GetCurrUIDAndUpdateSession(Session), nProjectID, nMilestoneID);
				if ((int) ErrorCode.Success == nStatus)
				{
					Application["milestone"] = DateTime.Now;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteMilestone", e, 1103);
				throw;
			}

			return nStatus;
		}

		#endregion

		#region Category Manipulation Methods

		/// <summary>
		/// Fetches one category by project and category ID; errors are logged with 1102 and
		/// redirect, and a non-zero status goes to HandleReturnCode.
		/// </summary>
		static public void ListCategory(Page mPage, int nPID, int nCatID, out MantisCategory mCat)
		{
			mCat = null;

			int nStatus = 1;
			string strPID = mPage.Request.QueryString["pid"];
			if (strPID != null)
			{
				Int32.Parse(strPID);
			}
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListCategory(GetCurrUIDAndUpdateSession(mPage), nPID, nCatID, out mCat);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListCategory", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Returns the status instead of redirecting; exceptions are stored in Session["error"],
		/// logged and rethrown.
		/// </summary>
		static public int GetCategory(int nPID, int nCatID, out MantisCategory mCat)
		{
			int nStatus = 1;
			mCat = null;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers:GetCategory - pid=" + nPID.ToString() + ", cid=" + nCatID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListCategory(GetCurrUIDAndUpdateSession(Session), nPID, nCatID, out mCat);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetCategory", e, 1105);
				Session["error"] = e;
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// On success it first fetches this project's catlist again, then stamps Application
		/// category, so this session's stamp is older and ListCategories(Page) fetches once more.
		/// </summary>
		static public void AddCategory(Page mPage, MantisCategory mCat)
		{
			int nStatus = 1;
			string strLabel = string.Empty;
			if (mCat.Label != null)
			{
				strLabel = mCat.Label;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddCategory - mCat.Label=" + strLabel);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddCategory(GetCurrUIDAndUpdateSession(mPage), mCat);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddCategory", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				Helpers.UpdateSessionCache(mPage, mCat.ProjectID, "catlist");
				mPage.Application["category"] = DateTime.Now;
				mPage.Response.Redirect(Helpers.GenerateProjURL("ListCategories.aspx", mCat.ProjectID.ToString(), null));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Non-page overload: it stamps Application category on success and records failures in
		/// Session["error"] before rethrowing.
		/// </summary>
		static public int AddCategory(MantisCategory mCat)
		{
			int nStatus = 1;
			string strLabel = string.Empty;
			if (mCat.Label != null)
			{
				strLabel = mCat.Label;
			}

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddCategory - mCat.Label=" + strLabel);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddCategory(GetCurrUIDAndUpdateSession(Session), mCat);
				if ((int) ErrorCode.Success == nStatus)
				{
					Application["category"] = DateTime.Now;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddCategory", e, 1102);
				Session["error"] = e;
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Here the stamp is set before UpdateSessionCache, the reverse of AddCategory(Page); both
		/// orders leave this session's category stamp older than the application stamp.
		/// </summary>
		static public void ModifyCategory(Page mPage, MantisCategory mCat)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyCategory - mCat.ID=" + mCat.ID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyCategory(GetCurrUIDAndUpdateSession(mPage), mCat);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyCategory", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Application["category"] = DateTime.Now;
				Helpers.UpdateSessionCache(mPage, mCat.ProjectID, "catlist");
				mPage.Response.Redirect(Helpers.GenerateProjURL("ListCategories.aspx", mCat.ProjectID.ToString(), null));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

        /// <summary>
        /// Non-page overload, with the same Application stamp and error recording as
        /// AddCategory(MantisCategory).
        /// </summary>
        static public int ModifyCategory(MantisCategory mCat)
        {
            int nStatus = 1;

            Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyCategory - mCat.ID=" + mCat.ID.ToString());

            try
            {
                nStatus = MantisServiceAPI.MantisServiceAPI.ModifyCategory(GetCurrUIDAndUpdateSession(Session), mCat);
                if ((int) ErrorCode.Success == nStatus)
				{
					Application["category"] = DateTime.Now;
				}
            }
            catch (Exception e)
            {
                Helpers.LogException("Helpers::ModifyCategory", e, 1106);
                Session["error"] = e;
                throw e;
            }

            return nStatus;
        }

		/// <summary>
		/// Deletes a category and, on success, stamps Application category; exceptions are logged
		/// with 1103 and rethrown.
		/// </summary>
		static public int DeleteCategory(int nProjectID, int nCategoryID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteCategory - nProjectID=" + nProjectID.ToString() + ", nCategoryID=" + nCategoryID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteCategory(GetCurrUIDAndUpdateSession(Session), nProjectID, nCategoryID);
				if ((int) ErrorCode.Success == nStatus)
				{
					Application["category"] = DateTime.Now;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteCategory", e, 1103);
				throw;
			}

			return nStatus;
		}
		#endregion
		
		#region Status, Priority, Type and Platform Administration Methods

		/// <summary>
		/// Fetches and sorts the status list on every call; the session argument is not read. If
		/// the service gives back a null list, Sort throws NullReferenceException, which is logged
		/// and rethrown.
		/// </summary>
		public static int ListItemStatusValues(HttpSessionState session, out MantisStatusColl mStats)
		{
			int nStatus = 1;
			mStats = null;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListItemStatusValues");

			if (null == mStats)
			{
				try
				{
					nStatus = MantisServiceAPI.MantisServiceAPI.ListItemStatuses(false, out mStats);
					mStats.Sort();
				}
				catch (Exception e)
				{
					Helpers.LogException("Helpers::ListItemStatusValues", e, 1105);
					throw e;
				}
			}

			return nStatus;
		}

		/// <summary>
		/// Reads the sorted status list from Cache["statuses"] when present, otherwise fetches it
		/// and caches it on Success. Sort runs on the cached object itself, so all readers share
		/// one ordering.
		/// </summary>
		static public void ListItemStatusValues(Page mPage, out MantisStatusColl mStats)
		{
			int nStatus = 1;
			mStats = (MantisStatusColl) mPage.Cache.Get("statuses");
			if(mStats != null)
			{
				mStats.Sort();
			}

			if (null == mStats)
			{
				try
				{
					nStatus = ListItemStatusValues(mPage.Session, out mStats);
					if (mStats != null)
					{
						mStats.Sort();
					}
				}
				catch(Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}

				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Cache["statuses"] = mStats;
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Adds a status. The finally block rebuilds the statuses cache whether the service call
		/// succeeded, failed or threw, so the page Cache is fetched again after any attempt.
		/// Success redirects to ListDatabaseOpts.aspx and ends the response.
		/// </summary>
		static public void AddItemStatus(Page mPage, MantisStatus mStat)
		{
			int nStatus = 1;
			string strLabel = string.Empty;
			if (mStat.Label != null)
			{
				strLabel = mStat.Label;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddItemStatus - mStat.Label=" + strLabel);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddItemStatus(GetCurrUIDAndUpdateSession(mPage), mStat);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddItemStatus", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				// Runs after the catch's non-ending redirect as well; UpdateAdminCache swallows
				// its own errors, so the original failure is still what the user sees.
				Helpers.UpdateAdminCache(mPage, "statuses");
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect("ListDatabaseOpts.aspx");
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Same cache refresh in the finally block as AddItemStatus, but success does not redirect;
		/// only a non-zero status does.
		/// </summary>
		static public void ModifyItemStatus(Page mPage, MantisStatus mStat)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyItemStatus - mStat.ID=" + mStat.ID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyItemStatus(GetCurrUIDAndUpdateSession(mPage), mStat);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyItemStatus", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "statuses");
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Deletes a status and returns the service status; the statuses cache is not refreshed
		/// here.
		/// </summary>
		static public int DeleteItemStatus(Page mPage, int nStatusID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteItemStatus - nStatusID=" + nStatusID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteItemStatus(GetCurrUIDAndUpdateSession(mPage), nStatusID);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteItemStatus", e, 1103);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Fetches and sorts priorities on every call; a null list makes Sort throw, which is
		/// logged and rethrown.
		/// </summary>
		public static int ListItemPriorities(HttpSessionState session, out MantisPriorityColl mPriorities)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListItemPriorities");

			mPriorities = null;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListItemPriorities(false, out mPriorities);
				mPriorities.Sort();
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListItemPriorities", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Cache-first read of Cache["priorities"]; the fetched list is stored only when the status
		/// is Success.
		/// </summary>
		static public void ListItemPriorities(Page mPage, out MantisPriorityColl mPriorities)
		{
			int nStatus = 1;
			mPriorities = (MantisPriorityColl) mPage.Cache.Get("priorities");			

			if (null == mPriorities)
			{
				try
				{
					nStatus = ListItemPriorities(mPage.Session, out mPriorities);
				}
				catch(Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}

				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Cache["priorities"] = mPriorities;
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Adds a priority, with the same finally-block cache refresh and redirect behaviour as
		/// AddItemStatus.
		/// </summary>
		static public void AddItemPriority(Page mPage, MantisPriority mPriority)
		{
			int nStatus = 1;
			string strLabel = string.Empty;
			if (mPriority.Label != null)
			{
				strLabel = mPriority.Label;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddItemPriority - mPriority.Label=" + strLabel);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddItemPriority(GetCurrUIDAndUpdateSession(mPage), mPriority);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddItemPriority", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "priorities");
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect("ListDatabaseOpts.aspx");
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Modifies a priority and refreshes the priorities cache whatever the outcome.
		/// </summary>
		static public void ModifyItemPriority(Page mPage, MantisPriority mPriority)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyItemPriority - mPriority.ID=" + mPriority.ID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyItemPriority(GetCurrUIDAndUpdateSession(mPage), mPriority);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyItemPriority", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "priorities");
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Deletes a priority and returns the status; the priorities cache is not refreshed here.
		/// </summary>
		static public int DeleteItemPriority(Page mPage, int nPriorityID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteItemPriority - nPriorityID=" + nPriorityID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteItemPriority(GetCurrUIDAndUpdateSession(mPage), nPriorityID);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteItemPriority", e, 1103);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Adds an item type, refreshing Cache["types"] in the finally block and redirecting to
		/// ListDatabaseOpts.aspx on success.
		/// </summary>
		static public void AddType(Page mPage, MantisItemType mType)
		{
			int nStatus = 1;
			string strLabel = string.Empty;
			if (mType.Label != null)
			{
				strLabel = mType.Label;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddType - mType.Label=" + strLabel);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddItemType(GetCurrUIDAndUpdateSession(mPage), mType);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddType", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "types");
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect("ListDatabaseOpts.aspx");
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Modifies an item type and refreshes Cache["types"] whatever the outcome.
		/// </summary>
		static public void ModifyType(Page mPage, MantisItemType mType)
		{
			int nStatus = 1;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyType - mType.ID=" + mType.ID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyItemType(GetCurrUIDAndUpdateSession(mPage), mType);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyType", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "types");
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Fetches item types; unlike the status and priority readers, a null list is not sorted,
		/// so it is returned without an exception.
		/// </summary>
		static public int ListTypes(HttpSessionState session, out MantisItemTypeColl mTypes)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListTypes");

			mTypes = null;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListItemTypes(false, out mTypes);
				if (mTypes != null)
				{
					mTypes.Sort();
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListTypes", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Cache-first read of Cache["types"], storing the fetched list on Success.
		/// </summary>
		static public void ListTypes(Page mPage, out MantisItemTypeColl mTypes)
		{
			int nStatus = 1;
			mTypes = (MantisItemTypeColl) mPage.Cache.Get("types");

			if (null == mTypes)
			{
				try
				{
					nStatus = ListTypes(mPage.Session, out mTypes);
				}
				catch(Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}
				
				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Cache["types"] = mTypes;
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Deletes an item type and returns the status, leaving Cache["types"] untouched.
		/// </summary>
		static public int DeleteType(Page mPage, int nTypeID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteType - nTypeID=" + nTypeID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteItemType(GetCurrUIDAndUpdateSession(mPage), nTypeID);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteType", e, 1103);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Adds a platform, refreshing Cache["platforms"] in the finally block.
		/// </summary>
		static public void AddPlatform(Page mPage, MantisPlatform mPlatform)
		{
			int nStatus = 1;
			string strLabel = string.Empty;
			if (mPlatform.Label != null)
			{
				strLabel = mPlatform.Label;
			}
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddPlatform - mPlatform.Label=" + strLabel);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddPlatform(GetCurrUIDAndUpdateSession(mPage), mPlatform);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddPlatform", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "platforms");
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect("ListDatabaseOpts.aspx");
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Modifies a platform and refreshes Cache["platforms"] whatever the outcome.
		/// </summary>
		static public void ModifyPlatform(Page mPage, MantisPlatform mPlatform)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyPlatform - mPlatform.ID=" + mPlatform.ID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyPlatform(GetCurrUIDAndUpdateSession(mPage), mPlatform);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyPlatform", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			finally
			{
				Helpers.UpdateAdminCache(mPage, "platforms");
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Fetches platforms unsorted; the Page overload sorts them before caching.
		/// </summary>
		public static int ListPlatforms(HttpSessionState session, out MantisPlatformColl mPlatforms)
		{
			int nStatus = 1;

			mPlatforms = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListPlatforms");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListPlatforms(false, out mPlatforms);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListPlatforms", e, 1105);
				throw e;
			}
			return nStatus;
		}

		/// <summary>
		/// Cache-first read of Cache["platforms"]. A fetched list is sorted only on the success
		/// path, before it is cached.
		/// </summary>
		static public void ListPlatforms(Page mPage, out MantisPlatformColl mPlatforms)
		{
			int nStatus = 1;

			mPlatforms = (MantisPlatformColl) mPage.Cache.Get("platforms");
			if (null == mPlatforms)
			{
				try
				{
					nStatus = ListPlatforms(mPage.Session, out mPlatforms);
				}
				catch(Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}
				
				if ((int) ErrorCode.Success == nStatus)
				{
					mPlatforms.Sort();
					mPage.Cache["platforms"] = mPlatforms;
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}

		/// <summary>
		/// Deletes a platform and returns the status; exceptions are logged with 1103 and rethrown.
		/// </summary>
		static public int DeletePlatform(Page mPage, int nPlatID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddType - nPlatID=" + nPlatID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeletePlatform(GetCurrUIDAndUpdateSession(mPage), nPlatID);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeletePlatform", e, 1103);
				throw;
			}

			return nStatus;
		}
		#endregion

		/// <summary>
		/// Cache-first read of Cache["time_log_types"], the same key UpdateAdminCache writes for
		/// this table.
		/// </summary>
		public static void ListTimeLogEntryTypeVals(Page mPage, out List<MantisTimeLogType> mTimeLogTypeVals)
		{
			int nStatus = 1;
			mTimeLogTypeVals = (List<MantisTimeLogType>) mPage.Cache.Get("time_log_types");

			if (null == mTimeLogTypeVals)
			{
				try
				{
					nStatus = Helpers.ListTimeLogEntryTypeVals(mPage.Session, out mTimeLogTypeVals);
				}
				catch (Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}
				
				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Cache["time_log_types"] = mTimeLogTypeVals;
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}
		
		/// <summary>
		/// Fetches and sorts time log types; the session argument is not read.
		/// </summary>
		public static int ListTimeLogEntryTypeVals(HttpSessionState session, out List<MantisTimeLogType> mTimeLogTypeVals)
		{
			int nStatus = 1;
			mTimeLogTypeVals = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListTimeLogEntryTypeVals");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListTimeLogTypes(false, out mTimeLogTypeVals);
				if (mTimeLogTypeVals != null)
				{
					mTimeLogTypeVals.Sort();
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListTimeLogEntryTypeVals", e, 1105);
				throw e;
			}
			return nStatus;
		}

		/// <summary>
		/// Cache-first read of Cache["time_units"]; ConvertTimeEstimateSummaryIDToMinutes calls the
		/// other overload instead and skips this cache.
		/// </summary>
		public static void ListTimeUnitVals(Page mPage, out List<MantisTimeUnit> mTimeUnitVals)
		{
			int nStatus = 1;
			mTimeUnitVals = (List<MantisTimeUnit>) mPage.Cache.Get("time_units");

			if (null == mTimeUnitVals)
			{
				try
				{
					nStatus = Helpers.ListTimeUnitVals(out mTimeUnitVals);
				}
				catch (Exception e)
				{
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
					return;
				}
				
				if ((int) ErrorCode.Success == nStatus)
				{
					mPage.Cache["time_units"] = mTimeUnitVals;
				}
				else
				{
					Helpers.HandleReturnCode(nStatus);
				}
			}
		}
		
		/// <summary>
		/// Fetches and sorts time units, with no cache and no session access apart from logging.
		/// </summary>
		public static int ListTimeUnitVals(out List<MantisTimeUnit> mTimeUnitVals)
		{
			int nStatus = 1;
			mTimeUnitVals = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListTimeUnitVals");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListTimeUnits(false, out mTimeUnitVals);
				if (mTimeUnitVals != null)
				{
					mTimeUnitVals.Sort();
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListTimeUnitVals", e, 1105);
				throw e;
			}

			return nStatus;
		}
		
		#region Custom Label Methods
		/// <summary>
		/// Saves custom labels as the current user; there is no cache involved.
		/// </summary>
		public static void ModifyCustomLabel(Page mPage, MantisCustomLabelColl mclColl)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyCustomLabel");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyCustomLabel(GetCurrUIDAndUpdateSession(mPage), mclColl);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyCustomLabel", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region List Item Methods

		/// <summary>
		/// Fetches an item's full details as the current user. HttpException is rethrown without
		/// logging; other exceptions are logged with 1105 and rethrown.
		/// </summary>
		public static int ListItemDetails(HttpSessionState session, int id, out MantisItemFullDetail mItem)
		{
			int nStatus = 1;
			mItem = null;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListItemDetails - id=" + id.ToString());
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListItemFullDetail(GetCurrUIDAndUpdateSession(session), id, out mItem);
			}
			catch (HttpException e)
			{
				throw e;
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListItemDetails", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Any failure is reported with a fixed message naming the item ID rather than the original
		/// exception text, so a missing item and a denied item look the same to the user.
		/// </summary>
		static public void ListItemDetails(Page mPage, int id, out MantisItemFullDetail mItem)
		{
			int nStatus = 1;
			mItem = null;

			try
			{
				HttpSessionState session = mPage.Session;
				nStatus = Helpers.ListItemDetails(session, id, out mItem);
			}
			catch (Exception)
			{
				mPage.Session["error"] = new Exception(String.Format("Item: {0} either does not exist or you do not have permission to view the item", id));
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Fetches an item in its editable form, as the current user.
		/// </summary>
		public static int ListItemEdit(HttpSessionState session, int id, out MantisItem mItem)
		{
			int nStatus = 1;
			mItem = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListItemEdit - id=" + id.ToString());
			
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListItemForEdit(GetCurrUIDAndUpdateSession(session), id, out mItem);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListItemEdit", e, 1105);
				throw e;
			}

			return nStatus;
		}
		
		/// <summary>
		/// Page wrapper with the usual redirect on exception and HandleReturnCode on a non-zero
		/// status.
		/// </summary>
		public static void ListItemEdit(Page mPage, int id, out MantisItem mItem)
		{
			int nStatus = 1;
			mItem = null;

			try
			{
				nStatus = Helpers.ListItemEdit(mPage.Session, id, out mItem);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Runs a saved query by ID. The ASP.NET session ID is passed to the service together with
		/// the user ID.
		/// </summary>
		public static int RunSavedQuery(HttpSessionState session, int qid, bool bRetrieveContents, ref SavedQuery sq, out MantisItemExpandedColl mItems, out CloudColl clouds)
		{
			int nStatus = 1;
			mItems = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::QueryItems");

			try
			{
				// Arguments are evaluated left to right, so a missing session throws 1004 from
				// GetCurrUIDAndUpdateSession before session.SessionID is read.
				nStatus = MantisServiceAPI.MantisServiceAPI.RunSavedQuery(GetCurrUIDAndUpdateSession(session), session.SessionID, qid, bRetrieveContents, ref sq, out mItems, out clouds);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::QueryItems", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Runs a saved query found by name within project pid.
		/// </summary>
		public static int RunSavedQuery(HttpSessionState session, int pid, string name, bool bRetrieveContents, ref SavedQuery sq, out MantisItemExpandedColl mItems, out CloudColl clouds)
		{
			int nStatus = 1;
			mItems = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::QueryItems");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.RunSavedQueryByName(GetCurrUIDAndUpdateSession(session), session.SessionID, pid, name, ref sq, bRetrieveContents, out mItems, out clouds);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::QueryItems", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Uses the ambient request's session for both the user and the session ID. Without a
		/// request, Session is null and GetCurrUIDAndUpdateSession throws 1004 before
		/// Session.SessionID is read.
		/// </summary>
		public static int QueryItems(MantisItemQueryFilter qf, bool bRetrieveContents, out MantisItemExpandedColl mItems, out CloudColl clouds)
		{
			int nStatus = 1;
			mItems = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::QueryItems");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.QueryItems(GetCurrUIDAndUpdateSession(Session), Session.SessionID, qf, bRetrieveContents, out mItems, out clouds);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::QueryItems", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Same query with the tag clouds discarded.
		/// </summary>
		public static int QueryItems(MantisItemQueryFilter qf, bool bRetrieveContents, out MantisItemExpandedColl mItems)
		{
			CloudColl clouds;
			return QueryItems(qf, bRetrieveContents, out mItems, out clouds);
		}

		/// <summary>
		/// Open items assigned to the current user.
		/// </summary>
		public static MantisItemQueryFilter MyOpenItemsQuery(int pid)
		{
			return OpenItemsQuery(pid, GetCurrUIDAndUpdateSession(HttpContext.Current.Session));
		}

		/// <summary>
		/// Items resolved by the current user, based on the completed statuses.
		/// </summary>
		public static MantisItemQueryFilter MyUnresolvedItemsQuery(int pid)
		{
			return UnresolvedItemsQuery(pid, GetCurrUIDAndUpdateSession(HttpContext.Current.Session));
		}

		/// <summary>
		/// Builds a filter for the open status IDs and their labels. Across all projects (pid 0) it
		/// sorts by project, milestone, then priority with true; within a project it sorts by
		/// milestone, then priority with false.
		/// </summary>
		public static MantisItemQueryFilter OpenItemsQuery(int pid, int uid)
		{
			MantisItemQueryFilter qfOpen = new MantisItemQueryFilter();
			string[] strArr = null;
			qfOpen.Statuses = GetOpenStatusIDs(ref strArr);
			qfOpen.StatusStrings = strArr;
			if (pid == 0)
			{
				qfOpen.Sorts = new MantisItemQuerySort[] {new MantisItemQuerySort("Project"), new MantisItemQuerySort("Milestone"), new MantisItemQuerySort("Priority", true)};
			}
			else
			{
				qfOpen.Sorts = new MantisItemQuerySort[] {new MantisItemQuerySort("Milestone"), new MantisItemQuerySort("Priority", false)};
			}
			qfOpen.ProjectLevelFilterID = pid;
			// A non-zero uid restricts the filter to that assignee. The assignee display string is
			// read from this session's Login key.
			if (uid != 0)
			{
				qfOpen.Assignees = new int[]{uid};
				qfOpen.AssigneeStrings = new string[]{(string) Session["Login"]};
			}

			return qfOpen;
		}

		/// <summary>
		/// Filters on the completed status IDs and, for a non-zero uid, on that resolver, with one
		/// project-milestone-priority sort for every pid.
		/// </summary>
		public static MantisItemQueryFilter UnresolvedItemsQuery(int pid, int uid)
		{
			MantisItemQueryFilter qfOpen = new MantisItemQueryFilter();
			string[] strArr = null;
			qfOpen.Statuses = GetCompletedStatusIDs(ref strArr);
			qfOpen.StatusStrings = strArr;

			qfOpen.Sorts = new MantisItemQuerySort[] {new MantisItemQuerySort("Project"), new MantisItemQuerySort("Milestone"), new MantisItemQuerySort("Priority", true)};
			qfOpen.ProjectLevelFilterID = pid;
			if (uid != 0)
			{
				qfOpen.Resolvers = new int[]{uid};
				qfOpen.ResolverStrings = new string[]{(string) Session["Login"]};
			}

			return qfOpen;
		}

		/// <summary>
		/// Items created up to now in project pid, limited to rowlimit rows and sorted on "Date
		/// Created" with false. A non-zero uid narrows the result to that assignee; the status from
		/// QueryItems is not checked.
		/// </summary>
		public static MantisItemExpandedColl ListRecentAddedItems(Page mPage, int pid, int rowlimit, int uid, bool bRetrieveContents)
		{
			MantisItemExpandedColl items = new MantisItemExpandedColl();
			MantisItemQueryFilter qf = new MantisItemQueryFilter();

			qf.DateItemAreas = (byte) MantisItemDateAreas.DateCreated;
			qf.RowLimit = rowlimit;
			qf.DateTo = DateTime.Now;
			qf.ProjectLevelFilterID = pid;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListRecentAddedItems - pid=" + pid.ToString());

			if (uid != 0)
			{
				qf.Assignees = new int[]{uid};
			}

			MantisItemQuerySort sort = new MantisItemQuerySort("Date Created", false);
			qf.Sorts = new MantisItemQuerySort[]{sort};

			QueryItems(qf, bRetrieveContents, out items);
			return items;
		}

		/// <summary>
		/// Uses the service's own recent-items query for the current user; the single project ID is
		/// wrapped in a one-element array.
		/// </summary>
		public static MantisItemExpandedColl ListMyRecentAddedItems(Page mPage, int pid, int rowlimit)
		{
			MantisItemExpandedColl items = new MantisItemExpandedColl();

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListMyRecentAddedItems");
			try
			{
				MantisServiceAPI.MantisServiceAPI.QueryMyRecentItems(GetCurrUIDAndUpdateSession(mPage.Session), rowlimit, (byte) MantisItemDateAreas.DateCreated, new int[]{pid}, out items);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListMyRecentAddedItems", e, 1105);
				throw;
			}
			return items;
		}

		/// <summary>
		/// Same as ListRecentAddedItems, keyed on the last-commented date.
		/// </summary>
		public static MantisItemExpandedColl ListRecentCommentedItems(Page mPage, int pid, int rowlimit, int uid, bool bRetrieveContents)
		{
			MantisItemExpandedColl items = new MantisItemExpandedColl();
			MantisItemQueryFilter qf = new MantisItemQueryFilter();

			qf.DateItemAreas = (byte) MantisItemDateAreas.LastCommented;
			qf.RowLimit = rowlimit;
			qf.DateTo = DateTime.Now;
			qf.ProjectLevelFilterID = pid;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListRecentCommentedItems - pid=" + pid.ToString());

			if (uid != 0)
			{
				qf.Assignees = new int[]{uid};
			}

			MantisItemQuerySort sort = new MantisItemQuerySort("Last Commented", false);
			qf.Sorts = new MantisItemQuerySort[]{sort};

			QueryItems(qf, bRetrieveContents, out items);
			return items;
		}

		/// <summary>
		/// The current user's recently commented items, with failures logged and rethrown.
		/// </summary>
		public static MantisItemExpandedColl ListMyRecentCommentedItems(Page mPage, int pid, int rowlimit)
		{
			MantisItemExpandedColl items = new MantisItemExpandedColl();

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListMyRecentCommentedItems");
			try
			{
				MantisServiceAPI.MantisServiceAPI.QueryMyRecentItems(GetCurrUIDAndUpdateSession(mPage.Session), rowlimit, (byte) MantisItemDateAreas.LastCommented, new int[]{pid}, out items);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListMyRecentCommentedItems", e, 1105);
				throw e;
			}

			return items;
		}

		/// <summary>
		/// Same as ListRecentAddedItems, keyed on the modification date.
		/// </summary>
		public static MantisItemExpandedColl ListRecentUpdatedItems(Page mPage, int pid, int rowlimit, int uid, bool bRetrieveContents)
		{
			MantisItemExpandedColl items = new MantisItemExpandedColl();
			MantisItemQueryFilter qf = new MantisItemQueryFilter();

			qf.DateItemAreas = (byte) MantisItemDateAreas.DateModified;
			qf.RowLimit = rowlimit;
			qf.DateTo = DateTime.Now;
			qf.ProjectLevelFilterID = pid;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListRecentUpdatedItems - pid=" + pid.ToString());

			if (uid != 0)
			{
				qf.Assignees = new int[]{uid};
			}

			MantisItemQuerySort sort = new MantisItemQuerySort("Date Modified", false);
			qf.Sorts = new MantisItemQuerySort[]{sort};

			QueryItems(qf, bRetrieveContents, out items);
			return items;
		}

		/// <summary>
		/// The current user's recently modified items.
		/// </summary>
		public static MantisItemExpandedColl ListMyRecentUpdatedItems(Page mPage, int pid, int rowlimit)
		{
			MantisItemExpandedColl items = new MantisItemExpandedColl();

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListMyRecentUpdatedItems");
			try
			{
				MantisServiceAPI.MantisServiceAPI.QueryMyRecentItems(GetCurrUIDAndUpdateSession(mPage.Session), rowlimit, (byte) MantisItemDateAreas.DateModified, new int[]{pid}, out items);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListMyRecentUpdatedItems", e, 1105);
				throw e;
			}

			return items;
		}

		/// <summary>
		/// Open items assigned to the current session's user in project p.
		/// </summary>
		public static void ListMyOpenItems(int p, out MantisItemExpandedColl mItems, bool bDetails, out CloudColl clouds)
		{
			int uid = GetCurrUIDAndUpdateSession(Session);

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListMyOpenItems - pid=" + p.ToString());

			QueryItems(OpenItemsQuery(p, uid), bDetails, out mItems, out clouds);
		}

		/// <summary>
		/// Items resolved by the current session's user in project pid.
		/// </summary>
		public static void ListMyResolvedItems(int pid, out MantisItemExpandedColl mItems, bool bDetails, out CloudColl clouds)
		{
			int uid = GetCurrUIDAndUpdateSession(Session);

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListOpenItems - pid=" + pid.ToString());

			QueryItems(UnresolvedItemsQuery(pid, uid), bDetails, out mItems, out clouds);
		}

		/// <summary>
		/// pid 0 selects the all-projects sort order in OpenItemsQuery.
		/// </summary>
		public static void ListOpenItemsAllProjects(out MantisItemExpandedColl mItems, int uid, bool bDetails, out CloudColl clouds)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListOpenItemsAllProjects");

			QueryItems(OpenItemsQuery(0, uid), bDetails, out mItems, out clouds);
		}

		/// <summary>
		/// pid 0 across all projects, filtered on the completed statuses.
		/// </summary>
		public static void ListResolvedItemsAllProjects(out MantisItemExpandedColl mItems, int uid, bool bDetails, out CloudColl clouds)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListOpenItemsAllProjects");

			QueryItems(UnresolvedItemsQuery(0, uid), bDetails, out mItems, out clouds);
		}

		/// <summary>
		/// Open items in one project for an explicit uid; uid 0 applies no assignee filter.
		/// </summary>
		public static void ListOpenItems(int pid, out MantisItemExpandedColl mItems, int uid, bool bDetails, out CloudColl clouds)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListOpenItems - pid=" + pid.ToString());

			QueryItems(OpenItemsQuery(pid, uid), bDetails, out mItems, out clouds);
		}

		/// <summary>
		/// Completed-status items in one project for an explicit uid.
		/// </summary>
		public static void ListResolvedItems(int pid, out MantisItemExpandedColl mItems, int uid, bool bDetails, out CloudColl clouds)
		{
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListOpenItems - pid=" + pid.ToString());

			QueryItems(UnresolvedItemsQuery(pid, uid), bDetails, out mItems, out clouds);
		}

		/// <summary>
		/// Uses the ambient request session.
		/// </summary>
		public static int ListAtAGlance(int pid, out MilestoneAaGColl _maagColl)
		{
			_maagColl = null;
			return ListAtAGlance(HttpContext.Current.Session, pid, out _maagColl);
		}

		/// <summary>
		/// Fetches the per-milestone overview for a project as the current user.
		/// </summary>
		public static int ListAtAGlance(HttpSessionState session, int pid, out MilestoneAaGColl maagColl)
		{
			int nStatus = 1;
			maagColl = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListAtAGlance - pid=" + pid.ToString());
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListAtAGlance(GetCurrUIDAndUpdateSession(session), pid, out maagColl);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListAtAGlance", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Page wrapper with the usual error redirect and return-code handling.
		/// </summary>
		public static void ListAtAGlance(Page mPage, int pid, out MilestoneAaGColl maagColl)
		{
			int nStatus = 1;
			maagColl = null;
			try
			{
				nStatus = ListAtAGlance(mPage.Session, pid, out maagColl);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			
			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Fetches a milestone summary grouped by the sumCol column name.
		/// </summary>
		public static int ListSummary(HttpSessionState session, int pid, string sumCol, out MilestoneSummaryColl maagColl)
		{
			int nStatus = 1;
			maagColl = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListSummary - pid=" + pid.ToString());
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListSummary(GetCurrUIDAndUpdateSession(session), pid, sumCol, out maagColl);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListSummary", e, 1105);
				throw e;
			}

			return nStatus;
		}
		
		/// <summary>
		/// Page wrapper for ListSummary, which also writes its own log line before delegating.
		/// </summary>
		public static void ListSummary(Page mPage, int pid, string sumCol, out MilestoneSummaryColl maagColl)
		{
			int nStatus = 1;
			maagColl = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListSummary - pid=" + pid.ToString());

			try
			{
				nStatus = ListSummary(mPage.Session, pid, sumCol, out maagColl);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			
			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region Comments

		/// <summary>
		/// Deletes a comment as the current user, sending that user's login or the ID's decimal
		/// text.
		/// </summary>
		public static int DeleteItemComment(HttpSessionState session, int itemid, int msgid)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteItemComment - itemid=" + itemid.ToString() + ", msgid=" + msgid.ToString());

			try
			{
				int uid = GetCurrUIDAndUpdateSession(session);
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string uLogin = usr != null ? usr.Login : uid.ToString();
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteItemComment(uid, uLogin, itemid, msgid);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteItemComment", e, 1103);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// On success it reloads the current URL with the one-argument Redirect, which ends the
		/// response.
		/// </summary>
		static public void DeleteItemComment(Page mPage, int itemid, int msgid)
		{
			int nStatus = 1;

			try
			{
				nStatus = Helpers.DeleteItemComment(mPage.Session, itemid, msgid);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			
			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect(mPage.Request.Url.ToString());
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// The user lookup happens before the try block, so a missing session (1004) or a failed
		/// login lookup propagates without being logged here.
		/// </summary>
		public static int AddItemComment(HttpSessionState session, MantisItemComment mic)
		{
			int nStatus = 1;
			int authUID;
			string strSubject = string.Empty;
			authUID = GetCurrUIDAndUpdateSession(session);

			MantisUser usr = null;
			MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(authUID, false, out usr);
			string authLogin = usr != null ? usr.Login : authUID.ToString();

			if (mic.Subject != null)
			{
				strSubject = mic.Subject;
			}

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddItemComment- mic.Subject=" + strSubject);

			try
			{
				// 262144 is passed through unchanged, as in the other add and modify item calls.
				nStatus = MantisServiceAPI.MantisServiceAPI.AddItemComment(authUID, authLogin, mic, 262144);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddItemComment", e, 1102);
				throw;
			}

			return nStatus;
		}
		
		/// <summary>
		/// Page wrapper: a non-zero status goes to HandleReturnCode, and success does not redirect.
		/// </summary>
		static public void AddItemComment(Page mPage, MantisItemComment mic)
		{
			int nStatus = 1;
			try
			{
				nStatus = Helpers.AddItemComment(mPage.Session, mic);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Modifies a comment as the current user; exceptions are logged with 1106 and rethrown.
		/// </summary>
		static public int ModifyItemComment(HttpSessionState session, MantisItemComment mic)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyItemComment - mic.ID=" + mic.ID.ToString() + ", mic.MsgID=" + mic.MsgID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyItemComment(GetCurrUIDAndUpdateSession(session), mic, 262144);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyItemComment", e, 1106);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Page wrapper that logs its own line and then delegates to the session overload.
		/// </summary>
		static public void ModifyItemComment(Page mPage, MantisItemComment mic)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyItemComment - mic.ID=" + mic.ID.ToString() + ", mic.MsgID=" + mic.MsgID.ToString());

			try
			{
				nStatus = Helpers.ModifyItemComment(mPage.Session, mic);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region Modify Items

		/// <summary>
		/// Saves item changes as the current user. When the overall update succeeds, every added,
		/// modified or deleted time log entry whose StatusCode is not Success is logged as an
		/// Error, in the same format as the time log wrappers.
		/// </summary>
		public static int ModifyItem(HttpSessionState session, MantisItem mItem)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyItem mItem.ID=" + mItem.ID.ToString());
			
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyItem(GetCurrUIDAndUpdateSession(session), GetCurrLogin(session), mItem, 262144);
				if ((int) ErrorCode.Success == nStatus)
				{
					// The three collections are read as the service left them on mItem after the
					// call.
					if ((mItem.AddedTimeLogEntries != null) && (mItem.AddedTimeLogEntries.Count > 0))
					{
						foreach (MantisItemTimeLogEntryFullDetail tle in mItem.AddedTimeLogEntries)
						{
							if (tle.StatusCode != (int) ErrorCode.Success)
							{
								Helpers.LogMessage(DNLogEntryType.Error, "The following time log entry for User: {0} Duration: {1} Time Unit: {2} was not added. Error Code: {3} ({4}).",
									string.IsNullOrEmpty(tle.TimeLogUserLogin) ? tle.TimeLogUID.ToString() : string.Format("{0} ({1})", tle.TimeLogUserLogin, tle.TimeLogUID),
									tle.TimeLogDurationValue,
									string.IsNullOrEmpty(tle.TimeLogDurationUnitDisplay) ? tle.TimeLogDurationUnitID.ToString() : string.Format("{0} ({1})", tle.TimeLogDurationUnitDisplay, tle.TimeLogDurationUnitID),
									Helpers.GetErrorString(tle.StatusCode),
									tle.StatusCode);
							}
						}
					}
					if (mItem.ModifiedTimeLogEntries != null)
					{
						foreach (MantisItemTimeLogEntryFullDetail tle in mItem.ModifiedTimeLogEntries)
						{
							if (tle.StatusCode != (int) ErrorCode.Success)
							{
								Helpers.LogMessage(DNLogEntryType.Error, "The following time log entry for User: {0} Duration: {1} Time Unit: {2} was not modified. Error Code: {3} ({4}).",
									string.IsNullOrEmpty(tle.TimeLogUserLogin) ? tle.TimeLogUID.ToString() : string.Format("{0} ({1})", tle.TimeLogUserLogin, tle.TimeLogUID),
									tle.TimeLogDurationValue,
									string.IsNullOrEmpty(tle.TimeLogDurationUnitDisplay) ? tle.TimeLogDurationUnitID.ToString() : string.Format("{0} ({1})", tle.TimeLogDurationUnitDisplay, tle.TimeLogDurationUnitID),
									Helpers.GetErrorString(tle.StatusCode),
									tle.StatusCode);
							}
						}
					}
					if (mItem.DeletedTimeLogEntries != null)
					{
						foreach (MantisItemTimeLogEntryFullDetail tle in mItem.DeletedTimeLogEntries)
						{
							if (tle.StatusCode != (int) ErrorCode.Success)
							{
								Helpers.LogMessage(DNLogEntryType.Error, "The following time log entry for User: {0} Duration: {1} Time Unit: {2} was not deleted. Error Code: {3} ({4}).",
									string.IsNullOrEmpty(tle.TimeLogUserLogin) ? tle.TimeLogUID.ToString() : string.Format("{0} ({1})", tle.TimeLogUserLogin, tle.TimeLogUID),
									tle.TimeLogDurationValue,
									string.IsNullOrEmpty(tle.TimeLogDurationUnitDisplay) ? tle.TimeLogDurationUnitID.ToString() : string.Format("{0} ({1})", tle.TimeLogDurationUnitDisplay, tle.TimeLogDurationUnitID),
									Helpers.GetErrorString(tle.StatusCode),
									tle.StatusCode);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyItem", e, 1106);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Page wrapper: the status is discarded, and only exceptions redirect.
		/// </summary>
		static public void ModifyItem(Page mPage, MantisItem mItem)
		{
			try
			{
				HttpSessionState session = mPage.Session;
				ModifyItem(session, mItem);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
			}
		}

		/// <summary>
		/// Applies one comment and the item changes to several items in a single service call.
		/// </summary>
		static public int BatchModifyItems(HttpSessionState session, MantisItemColl mItems, MantisItemComment mComment)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::BatchModifyItems");

			try
			{
				HttpSessionState hss = session;
				int nUID = GetCurrUIDAndUpdateSession(hss);
				string strLogin = GetCurrLogin(hss);

				nStatus = MantisServiceAPI.MantisServiceAPI.BatchModifyItems(nUID, strLogin, mItems, mComment);

			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::BatchModifyItems", e, 1106);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// On success it redirects to Recent.aspx with the pid from the query, ending the response.
		/// </summary>
		static public void BatchModifyItems(Page mPage, MantisItemColl mItems, MantisItemComment mComment)
		{
			int nStatus = 1;
			string strPID = mPage.Request.QueryString["pid"];

			try
			{
				nStatus = Helpers.BatchModifyItems(mPage.Session, mItems, mComment);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect(Helpers.GenerateProjURL("Recent.aspx", strPID, null));
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region Attachments

		/// <summary>
		/// Fetches attachment metadata for an explicit user ID, so it can be used without a
		/// session.
		/// </summary>
		public static int ListAttachmentInfo(int nUID, int nMsgID, int nAttID, out MantisItemAttachmentFullDetail miafd)
		{
			int nStatus = 1;
			miafd = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListAttachmentInfo - nMsgID=" + nMsgID.ToString() + ", nAttID=" + nAttID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListAttachmentInfo(nUID, nMsgID, nAttID, out miafd);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListAttachmentInfo", e, 1105);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Resolves the current user, then delegates.
		/// </summary>
		public static int ListAttachmentInfo(HttpSessionState session, int nMsgID, int nAttID, out MantisItemAttachmentFullDetail miafd)
		{
			int nStatus = 1;
			miafd = null;

			try
			{
				nStatus = Helpers.ListAttachmentInfo(Helpers.GetCurrUIDAndUpdateSession(session), nMsgID, nAttID, out miafd);
			}
			catch (Exception e)
			{
				throw e;
			}

			return nStatus;
		}
		
		/// <summary>
		/// Delegates to the session overload with the page's session.
		/// </summary>
		public static int ListAttachmentInfo(Page mPage, int nMsgID, int nAttID, out MantisItemAttachmentFullDetail miafd)
		{
			int nStatus = 1;
			miafd = null;

			try
			{
				nStatus = Helpers.ListAttachmentInfo(mPage.Session, nMsgID, nAttID, out miafd);
			}
			catch (Exception e)
			{
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Opens an attachment's content. The ref stream is passed to the service as an out
		/// argument, so any stream the caller passed in is replaced, not written to. nDBBufSize is
		/// passed through unchanged.
		/// </summary>
		static public int GetAttachment(int nUID, int nMsgID, int nAttID, int nDBBufSize, ref Stream s)
		{
			int nStatus = 1;
			
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::GetAttachment - nMsgID=" + nMsgID.ToString() + "nAttID=" + nAttID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.GetAttachment(nUID, nMsgID, nAttID, nDBBufSize, out s);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetAttachment", e, 1105);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Resolves the current user from the page's session, then delegates.
		/// </summary>
		static public int GetAttachment(Page mPage, int nMsgID, int nAttID, int nDBBufSize, ref Stream s)
		{
			int nStatus = 1;
			
			try
			{
				nStatus = Helpers.GetAttachment(GetCurrUIDAndUpdateSession(mPage.Session), nMsgID, nAttID, nDBBufSize, ref s);
			}
			catch (Exception)
			{
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Deletes an attachment as the current user, sending that user's login or the ID's decimal
		/// text.
		/// </summary>
		static public int DeleteAttachment(HttpSessionState session, int nMsgID, int nAttID, int nItemID)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteAttachment - nMsgID=" + nMsgID.ToString() + ", nAttID=" + nAttID.ToString());

			try
			{
				int uid = GetCurrUIDAndUpdateSession(session);
				MantisUser usr = null;
				MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(uid, false, out usr);
				string uLogin = usr != null ? usr.Login : uid.ToString();
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteAttachment(uid, uLogin, nMsgID, nAttID, nItemID);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteAttachment", e, 1103);
				throw e;
			}

			return nStatus;
		}

		/// <summary>
		/// Delegates to the session overload; exceptions are rethrown unchanged.
		/// </summary>
		static public int DeleteAttachment(Page mPage, int nMsgID, int nAttID, int nItemID)
		{
			int nStatus = 1;

			try
			{
				nStatus = Helpers.DeleteAttachment(mPage.Session, nMsgID, nAttID, nItemID);
			}
			catch (Exception)
			{
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// On success it reloads the current URL, which ends the response; errors redirect to
		/// Error.aspx.
		/// </summary>
		static public void DeleteItemAttachment(Page mPage, int msgid, int attid, int itemid)
		{
			int nStatus = 1;

			try
			{
				nStatus = Helpers.DeleteAttachment(mPage.Session, msgid, attid, itemid);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			
			if ((int) ErrorCode.Success == nStatus)
			{
				mPage.Response.Redirect(mPage.Request.Url.ToString());
			}
			else
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region Audit Trail
		/// <summary>
		/// Exceptions are logged with 1105 and swallowed, and status 1 is returned. The Page
		/// overload then passes that 1 to HandleReturnCode, which looks up the text for code 1.
		/// </summary>
		public static int ListItemAudit(HttpSessionState session, int itemid, out AuditTrailColl atColl)
		{
			int nStatus = 1;
			atColl = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListItemAudit - itemid=" + itemid.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListAuditTrail(GetCurrUIDAndUpdateSession(session), itemid, out atColl);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListItemAudit", e, 1105);
			}

			return nStatus;
		}

        /// <summary>
        /// Fetches the difference list for one audit entry, with true passed as the service's
        /// fourth argument; exceptions are logged and status 1 is returned.
        /// </summary>
        public static int ListAuditTrailDiffItem(HttpSessionState session, int nItemID, long nDiffID, out ItemDetailsDiffList list)
        {
            int nStatus = 1;
            list = null;

            Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListAuditTrailDiffItem - itemid={0} : diffid={1}", nItemID, nDiffID);

            try
            {
                nStatus = MantisServiceAPI.MantisServiceAPI.ListAuditTrailDiffItem(GetCurrUIDAndUpdateSession(session), nItemID, nDiffID, true, out list);
            }
            catch (Exception e)
            {
                Helpers.LogException("Helpers::ListAuditTrailDiffItem", e, 1105);
            }

            return nStatus;
        }

		/// <summary>
		/// Fetches the old and new values of one field change; the format arguments fill the Info
		/// line only if the logger takes Info entries.
		/// </summary>
		public static int ListItemAuditField(HttpSessionState session, int nItemID, int nUserID, DateTime dtWhenChanged, string strFieldName, out string[] arOldNewValues)
		{
			int nStatus = 1;
			arOldNewValues = null;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListItemAuditField - itemid={0} : userid={1} : whenchanged={2} : fieldname={3}", nItemID, nUserID, dtWhenChanged, strFieldName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListItemAuditField(GetCurrUIDAndUpdateSession(session), nItemID, nUserID, dtWhenChanged, strFieldName, out arOldNewValues);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListItemAuditField", e, 1105);
			}

			return nStatus;
		}

		/// <summary>
		/// Page wrapper around ListItemAudit.
		/// </summary>
		public static void ListItemAudit(Page mPage, int itemid, out AuditTrailColl atColl)
		{
			int nStatus = 1;
			atColl = null;

			try
			{
				nStatus = Helpers.ListItemAudit(mPage.Session, itemid, out atColl);
			}
			catch (Exception e)
			{
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		#region Preferences

		/// <summary>
		/// Add a user preference to the database
		/// </summary>
		/// <param name="mPage">Page that is calling this</param>
		/// <param name="strPrefName">Preference Name</param>
		/// <param name="strPrefValue">Preference Value</param>
		public static void AddUserPref(Page mPage, string strPrefName, string strPrefValue)
		{
			// Stores a preference as the current user; this session's user_prefs copy is not
			// reloaded here.
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddUserPref - strPrefName=" + strPrefName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddUserPreference(GetCurrUIDAndUpdateSession(mPage), strPrefName, strPrefValue);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddUserPref", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Modify a user preference to the database
		/// </summary>
		/// <param name="mPage">Page that is calling this</param>
		/// <param name="strPrefName">Preference Name</param>
		/// <param name="strPrefValue">Preference Value</param>
		public static int ModifyUserPref(Page mPage, string strPrefName, string strPrefValue)
		{
			// Reloads Session["user_prefs"] after the change, so the preference readers below see
			// the new value.
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyUserPref - strPrefName=" + strPrefName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyUserPreference(GetCurrUIDAndUpdateSession(mPage), strPrefName, strPrefValue);
				ListUserPreferences(mPage);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyUserPref", e, 1106);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Delete a user preference from the database
		/// </summary>
		/// <param name="mPage">Page that is calling this</param>
		/// <param name="strPrefName">Preference Name</param>
		public static int DeleteUserPref(Page mPage, string strPrefName)
		{
			// Deletes a preference; the session copy in user_prefs is not reloaded here, so
			// readers keep seeing the old value until it is loaded again.
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteUserPref - strPrefName=" + strPrefName);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.DeleteUserPreference(GetCurrUIDAndUpdateSession(mPage), strPrefName);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::DeleteUserPref", e, 1103);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Get a user preference from the database
		/// </summary>
		/// <param name="mPage">Page that is calling this</param>
		/// <param name="strPrefName">Preference Name</param>
		/// <param name="strPrefValue">Preference Value</param>
		public static int ListUserPref(Page mPage, string strPrefName, out string strPrefValue)
		{
			// Asks the service for a single preference and does not use the session copy; the
			// value stays empty if the call throws.
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListUserPref - strPrefName=" + strPrefName);

			strPrefValue = string.Empty;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListUserPreference(GetCurrUIDAndUpdateSession(mPage), strPrefName, out strPrefValue);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListUsrePref", e, 1105);
				throw;
			}

			return nStatus;
		}

		/// <summary>
		/// Defaults to Recent.aspx and loads all preferences into session on first use; a
		/// start_page preference replaces the default.
		/// </summary>
		public static void ListTrackingStartPage(Page mPage, out string strPage)
		{
			strPage = "Recent.aspx";
			
			NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];
			if (null == nvcPrefs)
			{
				ListUserPreferences(mPage, out nvcPrefs);
			}
			
			if (null != nvcPrefs["start_page"])
			{
				strPage = nvcPrefs["start_page"];
			}
		}
		
		/// <summary>
		/// Defaults to "1" unless an open_view preference exists.
		/// </summary>
		public static void ListOpenInitView(Page mPage, out string strPage)
		{
			strPage = "1";
			
			NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];
			if (null == nvcPrefs)
			{
				ListUserPreferences(mPage, out nvcPrefs);
			}
			
			if (null != nvcPrefs["open_view"])
			{
				strPage = nvcPrefs["open_view"];
			}
		}
		
		/// <summary>
		/// Returning form of the start-page lookup, with the same default.
		/// </summary>
		public static string ListTrackingStartPage(Page mPage)
		{
			string strPage = "Recent.aspx";
			
			NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];
			if (null == nvcPrefs)
			{
				ListUserPreferences(mPage, out nvcPrefs);
			}
			
			if (null != nvcPrefs["start_page"])
			{
				strPage = nvcPrefs["start_page"];
			}
			return strPage;
		}
		
		/// <summary>
		/// Defaults to 8 rows. A non-numeric recent_rows value or any loading failure is logged and
		/// the default 8 is returned.
		/// </summary>
		public static int ListRecentRows(Page mPage)
		{
			int nRows = 8;
			try
			{
				NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];

				if (null == nvcPrefs)
				{
					ListUserPreferences(mPage, out nvcPrefs);
				}
				if (null != nvcPrefs["recent_rows"])
				{
					nRows = int.Parse(nvcPrefs["recent_rows"]);
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListRecentRows", e, 1105);
			}
			
			return nRows;
		}

		/// <summary>
		/// Splits the recent_cols preference, or the default from DefaultPrefs, on commas. For
		/// example "Title,,Status" gives three entries including an empty string. Rows default to
		/// 8; failures are logged and leave the values set so far.
		/// </summary>
		public static void ListRecentPrefs(Page mPage, out string[] recentCols, out int nRows)
		{
			recentCols = null;
			nRows = 8;
			try
			{
				NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];

				if (null == nvcPrefs)
				{
					ListUserPreferences(mPage, out nvcPrefs);
				}

				if (null != nvcPrefs["recent_cols"])
				{
					string strRecentCols = nvcPrefs["recent_cols"];
					recentCols = strRecentCols.Split(new char[]{','});
				}
				else
				{
					string strRecentCols = DefaultPrefs.GetDefaultRecentColumns();
					recentCols = strRecentCols.Split(new char[]{','});
				}

				if (null != nvcPrefs["recent_rows"])
				{
					nRows = int.Parse(nvcPrefs["recent_rows"]);
				}
				else
				{
					nRows = 8;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListRecentPrefs", e, 1105);
			}
			return;
		}

		/// <summary>
		/// Returns null when the preference is absent, because the NameValueCollection indexer
		/// does. An empty string is returned only when the preferences could not be loaded at all.
		/// </summary>
		public static string GetUserPref(Page mPage, string prefName)
		{
			string val = string.Empty;
			NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];
			if (null == nvcPrefs)
			{
				ListUserPreferences(mPage, out nvcPrefs);
			}
			if (null != nvcPrefs)
			{
				val = nvcPrefs[prefName];
			}

			return val;
		}

		/// <summary>
		/// Loads every preference for the current user and caches it in Session["user_prefs"] only
		/// when the status is Success. Exceptions are logged and the status is returned.
		/// </summary>
		private static int ListUserPreferences(Page mPage, out NameValueCollection nvc)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListUserPreferences");

			nvc = null;
			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListUserPreferences(GetCurrUIDAndUpdateSession(mPage), out nvc);
				if (nStatus == (int) ErrorCode.Success)
				{
					mPage.Session["user_prefs"] = nvc;
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListUserPreferences", e, 1105);
			}
			return nStatus;
		}

		/// <summary>
		/// Refreshes the session preference cache and discards the status.
		/// </summary>
		public static void ListUserPreferences(Page mPage)
		{
			NameValueCollection nvc = null;
			try
			{
				ListUserPreferences(mPage, out nvc);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListUserPreferences", e, 1105);
			}
		}

		/// <summary>
		/// Adds or updates several preferences in one call, then reloads the session copy before
		/// checking the status.
		/// </summary>
		public static void AddEditUserPrefs(Page mPage, NameValueCollection nvc)
		{
			int nStatus = (int) ErrorCode.Success;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::AddEditUserPrefs");

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.AddModifyUserPreferences(GetCurrUIDAndUpdateSession(mPage), nvc);
				ListUserPreferences(mPage);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::AddEditUserPrefs", e, 1102);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}
			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Splits query_cols, or the DefaultPrefs default, on commas; empty entries are kept.
		/// </summary>
		public static void ListQueryColumnPrefs(Page mPage, out string[] queryColumns)
		{
			queryColumns = null;
			try
			{
				NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];

				if (null == nvcPrefs)
				{
					ListUserPreferences(mPage, out nvcPrefs);
				}

				if (null != nvcPrefs["query_cols"])
				{
					string strRecentCols = nvcPrefs["query_cols"];
					queryColumns = strRecentCols.Split(new char[]{','});
				}
				else
				{
					string strQueryCols = DefaultPrefs.GetDefaultQueryColumns();
					queryColumns = strQueryCols.Split(new char[]{','});
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListQueryColumnPrefs", e, 1105);
			}
			return;
		}

		/// <summary>
		/// Builds a case-insensitive set of query column names. Empty entries from the comma split
		/// are dropped, and a duplicate name simply sets the same key again.
		/// </summary>
		public static void ListQueryColumnPrefs(Page mPage, out Dictionary<string, bool> hashColumns)
		{
			hashColumns = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);

			try
			{
				NameValueCollection nvcPrefs = (NameValueCollection) mPage.Session["user_prefs"];
				if (null == nvcPrefs)
				{
					ListUserPreferences(mPage, out nvcPrefs);
				}

				string[] queryColumns = null;
				if (null != nvcPrefs["query_cols"])
				{
					string strRecentCols = nvcPrefs["query_cols"];
					queryColumns = strRecentCols.Split(new char[]{','});
				}
				else
				{
					string strQueryCols = DefaultPrefs.GetDefaultQueryColumns();
					queryColumns = strQueryCols.Split(new char[]{','});
				}
				if ((queryColumns != null) && (queryColumns.Length > 0))
				{
					foreach(string queryCol in queryColumns)
					{
						if (!string.IsNullOrEmpty(queryCol))
						{
							hashColumns[queryCol] = true;
						}
					}
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListQueryColumnPrefs", e, 1105);
			}
			return;
		}
		#endregion

		#region Users

		/// <summary>
		/// bBasic uses the service's basic lookup, which takes no acting user. The full lookup is
		/// made as the current user. Both error paths redirect without ending the response.
		/// </summary>
		static public void GetUserInfo(Page mPage, int userid, bool bBasic, out MantisUser mUser)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::GetUserInfo - userid=" + userid.ToString());

			mUser = null;
			try
			{
				if (bBasic)
				{
					nStatus = MantisServiceAPI.MantisServiceAPI.GetBasicUserInfo(userid, out mUser);
				}
				else
				{
					nStatus = MantisServiceAPI.MantisServiceAPI.GetUserInfo(GetCurrUIDAndUpdateSession(mPage), userid, out mUser);
				}
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetUserInfo", e, 1105);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				mPage.Session["error"] = new Exception(GetErrorString(nStatus));
				mPage.Response.Redirect("Error.aspx", false);
			}
		}

		/// <summary>
		/// Keeps the user's permissions in Session["userperms"], checked against the "permissions"
		/// stamp that project and group changes set. A current cached copy returns Success with no
		/// service call.
		/// </summary>
		public static int ListUserPermissions(Page mPage, out UserPermissions up)
		{
			int nStatus = 1;
			bool bRefresh = false;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListUserPermissions");

			up = (UserPermissions) mPage.Session["userperms"];
			if (null != up)
			{
				if (up != null)
				{
					object objPermsSessionTime = mPage.Session["permissions"];
					object objPermsAppTime = mPage.Application["permissions"];
					if ((objPermsSessionTime != null) && (objPermsAppTime != null))
					{
						DateTime permsSessionDateTime = (DateTime) objPermsSessionTime;
						DateTime permsAppDateTime = (DateTime) objPermsAppTime;
						int nDTCompare = permsSessionDateTime.CompareTo(permsAppDateTime);
						if (nDTCompare < 0)
						{
							bRefresh = true;
						}
					}
					else if ((objPermsSessionTime == null) && (objPermsAppTime != null))
					{
						bRefresh = true;
					}
				}
			}
			if ((null == up) || (bRefresh))
			{
				try
				{
					nStatus = MantisServiceAPI.MantisServiceAPI.ListUserPermissions(GetCurrUIDAndUpdateSession(mPage), out up);
					if (nStatus == (int) ErrorCode.Success)
					{
						mPage.Session["userperms"] = up;
					}
				}
				catch (Exception e)
				{
					Helpers.LogException("Helpers::ListUserPermissions", e, 1105);
					mPage.Session["error"] = e;
					mPage.Response.Redirect("Error.aspx", false);
				}

				if ((int) ErrorCode.Success != nStatus)
				{
					mPage.Session["error"] = new Exception(GetErrorString(nStatus));
					mPage.Response.Redirect("Error.aspx", false);
				}
			}
			else
			{
				// A fresh cached copy counts as Success even though the service was not called.
				nStatus = (int) ErrorCode.Success;
			}
			return nStatus;
		}

		/// <summary>
		/// Refreshes Session["userperms"] when needed; the status is not returned.
		/// </summary>
		static public void ListUserPermissions(Page mPage)
		{
			UserPermissions up = null;
			if (Helpers.ListUserPermissions(mPage, out up) == (int) ErrorCode.Success)
			{
				mPage.Session["userperms"] = up;
				return;
			}
		}

		#endregion

		#region Email Prefs

		/// <summary>
		/// Fetches the HTML flag and the per-project and global notification lists for the current
		/// user.
		/// </summary>
		static public void ListEmailPrefs(Page mPage, int nPID, out bool bHTML, out EmailNotificationColl enProjEmail, out EmailNotificationColl enGlobalEmail)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ListEmailPrefs - nPID=" + nPID.ToString());

			bHTML = false;
			enProjEmail = null;
			enGlobalEmail = null;

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ListUserEmailNotifications(GetCurrUIDAndUpdateSession(mPage), nPID, out bHTML, out enProjEmail, out enGlobalEmail);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ListEmailPrefs", e, 1105);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Saves the HTML flag and both notification lists in one call.
		/// </summary>
		static public void UpdateEmailPrefs(Page mPage, bool bHTML, int nPID, EmailNotificationColl enProjEmail, EmailNotificationColl enGlobalEmail)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::UpdateEmailPrefs - nPID=" + nPID.ToString());

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.UpdateUserEmailNotification(GetCurrUIDAndUpdateSession(mPage), bHTML, nPID, enProjEmail, enGlobalEmail);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::UpdateEmailPrefs", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}
		#endregion

		/// <summary>
		/// Both passwords are hashed with the session's login before the call, so this call sends
		/// only the hashes together with the login.
		/// </summary>
		static public void ModifyPassword(Page mPage, string oldPwd, string newPwd)
		{
			int nStatus = 1;

			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::ModifyPassword");

			string strLogin = (string) mPage.Session["Login"];
			string oldHashedPwd = VaultUserCrypt.HashPassword(strLogin, oldPwd);
			string newHashedPwd = VaultUserCrypt.HashPassword(strLogin, newPwd);

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.ModifyPassword(GetCurrUIDAndUpdateSession(mPage), strLogin, oldHashedPwd, newHashedPwd);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::ModifyPassword", e, 1106);
				mPage.Session["error"] = e;
				mPage.Response.Redirect("Error.aspx", false);
				return;
			}

			if ((int) ErrorCode.Success != nStatus)
			{
				Helpers.HandleReturnCode(nStatus);
			}
		}

		/// <summary>
		/// Sets CurrentProject and pid in session for nPID. It looks the project up in Proj_ID_Hash
		/// first and asks the service on a miss; if no project comes back, the session is left
		/// unchanged.
		/// </summary>
		static public void UpdateSessionWithCurrentProject(Page mPage, int nPID)
		{
			Hashtable projHash = (Hashtable) mPage.Session["Proj_ID_Hash"];
			if (projHash != null)
			{
				MantisProject mProject = (MantisProject) projHash[nPID.ToString()];
				if (mProject == null)
				{
					Helpers.ListProject(mPage.Session, nPID, out mProject);
					// Update the Proj_ID_Hash
					try
					{
						// The try block absorbs the NullReferenceException raised when the service
						// returned no project.
						projHash[mProject.ID.ToString()] = mProject;
					}
					catch {}
				}

				if (mProject != null)
				{
					mPage.Session["CurrentProject"] = mProject;
					mPage.Session["pid"] = mProject.ID;
				}
			}
			else
			{
				// Without an index, every visible project is listed, the index is rebuilt here,
				// and the matching project becomes current.
				projHash = new Hashtable();

				MantisProjectColl mProjColl = null;
				Helpers.ListProjects(mPage, out mProjColl);
				foreach (MantisProject mProject in mProjColl)
				{
					projHash[mProject.ID] = mProject;
					if (mProject.ID == nPID)
					{
						mPage.Session["CurrentProject"] = mProject;
						mPage.Session["pid"] = mProject.ID;
					}
				}
				// Store the Proj_ID_Hash
				mPage.Session["Proj_ID_Hash"] = projHash;
			}
		}

		/// <summary>
		/// For plain text it first wraps http and https URLs in anchor tags through MatchEvaluator.
		/// It then finds "item N" and "bug N" references. With linksOnly, each reference is
		/// replaced inline by an anchor to ShowItem.aspx; otherwise the text is returned unchanged
		/// and each reference goes into matchIDs.
		/// </summary>
		public static string ParseNotation(string strText, out List<NotationMatches> matchIDs, bool linksOnly, bool isHTML)
		{
			if (isHTML == false)
			{				
				// process all http:// references
				Regex rexHTTPLink = new Regex(@"(http(s?):\/\/[^\f\n\r\t\v\x85\p{Z}<>\\\{\}\|\^\[\]]*)", RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.IgnoreCase);
				strText = rexHTTPLink.Replace(strText, new MatchEvaluator(MatchEvaluator));
			}

			matchIDs = new List<NotationMatches>();

			// process all item nnnn references
			Regex rexItemNum = new Regex("\\b((item|bug)[:,\\s](?<itemid>[0-9]+))\\b", RegexOptions.IgnoreCase);
			MatchCollection mcItem = rexItemNum.Matches(strText);
			Match lastItemMatch = null;

			foreach (Match match in mcItem)
			{
				if (match.Success)
				{					
					if (linksOnly == false)
					{
						// A digit run too long for an int makes int.Parse throw OverflowException.
						NotationMatches matches = new NotationMatches(match.Index, int.Parse(match.Groups["itemid"].Value));
						
						// get substring
						if (lastItemMatch != null)
						{
							// Substring holds the text between the previous reference and this
							// one. For "a item 1 b item 2", the first match gets "a " and the
							// second gets " b ".
							matches.Substring = strText.Substring(lastItemMatch.Index + lastItemMatch.Length, match.Index - (lastItemMatch.Index + lastItemMatch.Length));
						}
						else if (match.Index > 0)
						{
							matches.Substring = strText.Substring(0, match.Index);
						}
						// Links use pid 0 and add new=true to the ShowItem URL.
						matches.URL = Helpers.GenerateProjURL("ShowItem.aspx", "0", new string[] {"itemid=" + match.Groups["itemid"].Value, "new=true"});
						matches.LinkText = match.Value;
						matchIDs.Add(matches);
						lastItemMatch = match;
					}
					else
					{
						// Replace swaps every occurrence of the matched text at once.
						strText = strText.Replace(match.Value, Helpers.MakeItemURL(match.Value, match.Groups["itemid"].Value));
					}
				}
			}

			return strText;
		}

		public static string MatchEvaluator(Match match)
		{
			int nSpecialChars = 0;
			bool bDone = false;

			if (match.Value.EndsWith("&lt;", StringComparison.CurrentCultureIgnoreCase))
			{
				nSpecialChars += 4;
			}
			if (match.Value.EndsWith("&gt;", StringComparison.CurrentCultureIgnoreCase))
			{
				nSpecialChars += 4;
			}

			for (int j = 0 ; j < match.Value.Length ; j++)
			{
				// Reads characters backwards from the end, skipping those already counted; each !
				// , . : < > ? adds one more, and the first other character ends the scan.
				char c = (char) match.Value[match.Value.Length - nSpecialChars - 1];

				switch (c)
				{
					case '!':
					case ',':
					case '.':
					case ':':
					case '<':
					case '>':
					case '?':
					{
						nSpecialChars++;
						break;
					}
					default:
					{
						bDone = true;
						break;
					}
				}
				if (bDone)
				{
					break;
				}
			}
			// Double quotes become &quot; so they cannot end the href attribute early.
			string strUrl = match.Value.Substring(0, match.Value.Length - nSpecialChars).Replace("\"", "&quot;");
			string strOthers = match.Value.Substring(match.Value.Length - nSpecialChars);

			return "<a href=\"" + strUrl + "\" target=\"_blank\">" + strUrl + "</a>" + strOthers;
		}

		/// <summary>
		/// Builds an anchor to ShowItem.aspx with pid 0; the href value is not quoted.
		/// </summary>
		public static string MakeItemURL(string val, string id)
		{
			string strURL = Helpers.GenerateProjURL("ShowItem.aspx", "0", new string[] {"itemid=" + id});
			return "<a href=" + strURL + ">" + val + "</a>";
		}

		/// <summary>
		/// Appends the non-null args as a query string, with "?" before the first and "&amp;"
		/// between the rest. For example ("a.aspx", "x=1", null, "y=2") gives "a.aspx?x=1&amp;y=2".
		/// A null or empty page returns "" and ignores the args.
		/// </summary>
		public static string GenerateURL(string strPage, params string[] args)
		{
			StringBuilder sbURL = new StringBuilder((strPage != null) ? strPage : string.Empty);

			if (sbURL.Length > 0)
			{
				if ((args != null) && (args.Length > 0))
				{
					bool bFirstArg = true;
					for (int i = 0 ; i < args.Length ; i++)
					{
						if ((args[i] != null))
						{
							sbURL.AppendFormat("{0}{1}", (true == bFirstArg) ? "?" : "&", args[i]);
							bFirstArg = false;
						}
					}
				}
			}

			return sbURL.ToString();
		}

		/// <summary>
		/// Starts the query with pid, for example ("ShowItem.aspx", "3", "itemid=9") gives
		/// "ShowItem.aspx?pid=3&amp;itemid=9". A null pid gives "pid=" with no value, and args are
		/// not URL-encoded.
		/// </summary>
		public static string GenerateProjURL(string strPage, string pid, params string[] args)
		{
			StringBuilder sbURL = new StringBuilder();

			if (!string.IsNullOrEmpty(strPage))
			{
				sbURL.AppendFormat("{0}?pid={1}", strPage, (pid != null) ? pid : string.Empty);
				if ((args != null) && (args.Length > 0))
				{
					for (int i = 0 ; i < args.Length ; i++)
					{
						if ((args[i] != null))
						{
							sbURL.AppendFormat("&{0}", args[i]);
						}
					}
				}
			}

			return sbURL.ToString();
		}

		/// <summary>
		/// Delete the session information from the database
		/// </summary>
		/// <param name="hss">HttpSessionState</param>
		/// <param name="signOut">Also sign out of forms authentication</param>
		public static void DeleteSession(HttpSessionState hss, bool signOut)
		{
			// A session with a non-empty ID is removed from the service, cleared and abandoned. A
			// service failure does not stop this local cleanup, and the forms sign-out is
			// attempted even without a session.
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::DeleteSession - SessionID=" + ((hss != null) ? hss.SessionID : string.Empty));
			if ((hss != null) && (hss.SessionID != null) && (hss.SessionID.Length > 0))
			{
				try
				{
					MantisServiceAPI.MantisServiceAPI.DeleteSession(hss.SessionID);
				}
				catch
				{
				}
				hss.Clear();
				hss.Abandon();
			}
			try
			{
				if (signOut)
					FormsAuthentication.SignOut();
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Deletes the session and also signs out of forms authentication.
		/// </summary>
		public static void DeleteSession(HttpSessionState hss)
		{
			DeleteSession(hss, true);
		}
		
		/// <summary>
		/// After cleanup it redirects to the forms login URL; this Redirect overload ends the
		/// response.
		/// </summary>
		public static void DeleteSession(HttpSessionState hss, HttpResponse hr)
		{
			DeleteSession(hss);
			if (hr != null)
			{
				hr.Redirect(FormsAuthentication.LoginUrl);
			}
		}

		/// <summary>
		/// Sends LogLevel and LogReverseDNSLookup to WebConfigurator.SetWebConfigSettings, together
		/// with the physical path of the application root. Success is returned only if that call
		/// does not throw; failures are logged with code 1.
		/// </summary>
		public static int SetWebConfigSettings(Page mPage, MantisServiceAPI.DNLogLevel ll, bool bReverseDNSLookup)
		{
			int nStatus = 1;
			Helpers.LogMessage(DNLogEntryType.Info, "Helpers::SetWebConfigSettings - ll=" + ll.ToString() + ", bReverseDNSLookup=" + bReverseDNSLookup.ToString());
		
			try
			{
				string strPath = mPage.Server.MapPath(mPage.Request.ApplicationPath);
				NameValueCollection nvcWebConfigSettingsToUpdate = new NameValueCollection(2);
				nvcWebConfigSettingsToUpdate["LogLevel"] = ll.ToString();
				nvcWebConfigSettingsToUpdate["LogReverseDNSLookup"] = bReverseDNSLookup.ToString();
				WebConfigurator.SetWebConfigSettings(mPage.Session, strPath, nvcWebConfigSettingsToUpdate);
				nStatus = (int) ErrorCode.Success;
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::SetWebConfigSettings", e, 1);
			}
			return nStatus;
		}
		/// <summary>
		/// Associates a control with the client "Enter" buttonpress on an Webcontrol, using the UniqueID of the targeted control to perform
		/// an HtmlInputButton().click()
		/// </summary>
		/// <param name="TextBoxToTie">TextBox (or another control) that will be watched for the "Enter" button-press</param>
		/// <param name="ButtonToTie">This button will get the "Click" event when associated</param>
		public static void TieButton(Control TextBoxToTie, Control ButtonToTie)
		{
			// Walks up from the button to its enclosing HtmlForm, stopping at the Page or after
			// 500 levels. The form's ClientID is used in the script, otherwise "forms[0]". A
			// control with no form or page above it reaches a null Parent, and that exception
			// falls back to "forms[0]" as well.
			string formName;
			try
			{
				int nMaxTry = 0;
				System.Web.UI.Control parentControl = ButtonToTie.Parent;

				while (!(parentControl is System.Web.UI.HtmlControls.HtmlForm) & !(parentControl is System.Web.UI.Page) && nMaxTry < 500)
				{
					parentControl = parentControl.Parent;

					nMaxTry++;
				}

				if (parentControl is System.Web.UI.HtmlControls.HtmlForm)
				{
					formName = parentControl.ClientID;
				}
				else
				{
					formName = "forms[0]";
				}
			}
			catch 
			{
				formName = "forms[0]";
			}

			Helpers.TieButton(TextBoxToTie, ButtonToTie, formName);
		}
		/// <summary>
		/// Associates a control with the client "Enter" buttonpress on an Webcontrol, using the UniqueID of the targeted control to perform
		/// an HtmlInputButton().click()
		/// </summary>
		/// <param name="TextBoxToTie">TextBox (or another control) that will be watched for the "Enter" button-press</param>
		/// <param name="ButtonToTie">This button will get the "Click" event when associated</param>
		/// <param name="formName">The name of the form.  In most cases, "forms[0]"</param>
		public static void TieButton(Control TextBoxToTie, Control ButtonToTie, string formName)
		{
			// Adds an onkeydown handler that, on key code 13, clicks the button found by its
			// UniqueID, if document.hasFocus names the text box; the handler then returns false.
			// Other keys return true and pass through.
			string strScript;

			strScript = "if (((event.which && event.which == 13) || (event.keyCode && event.keyCode == 13)) && (document.hasFocus != null && document.hasFocus.name == '" + TextBoxToTie.UniqueID + 
				"')) {document." + formName + ".elements['" + ButtonToTie.UniqueID + "'].click();return false;} else return true; ";

			if (TextBoxToTie is System.Web.UI.HtmlControls.HtmlControl)
			{
				((System.Web.UI.HtmlControls.HtmlControl)TextBoxToTie).Attributes.Add("onkeydown", strScript);
			}
			else if (TextBoxToTie is System.Web.UI.WebControls.WebControl)
			{
				((System.Web.UI.WebControls.WebControl)TextBoxToTie).Attributes.Add("onkeydown", strScript);
			}
			else
			{
				// Only HtmlControl and WebControl expose the Attributes collection used above, so
				// any other control type is rejected.
				throw new ArgumentException("Control TextBoxToTie should be derived from either System.Web.UI.HtmlControls.HtmlControl or System.Web.UI.WebControls.WebControl", "TextBoxToTie");
			}
		}
		
		/// <summary>
		/// Depth-first search that returns the first control whose exact type is HtmlForm.
		/// Subclasses of HtmlForm are not matched, because the types are compared for equality.
		/// </summary>
		public static HtmlForm GetServerForm(ControlCollection parent)
		{
			foreach (Control control in parent)
			{
				System.Type objType = control.GetType();
				if (objType == typeof(System.Web.UI.HtmlControls.HtmlForm))
				{
					return (HtmlForm) control;
				}
				else if (control.HasControls())
				{
					HtmlForm form = GetServerForm(control.Controls);
					if (null != form)
					{
						return form;
					}
				}
			}
			return null;
		}
		
		public static int GetExternalUserID()
		{
			return MantisServiceAPI.MantisServiceAPI.GetExternalUserID();
		}

		/// <summary>
		/// Escapes &amp; &lt; &gt; and the double quote, for example a&lt;"b" becomes
		/// a&amp;lt;&amp;quot;b&amp;quot;. Single quotes are left as they are, and a null string
		/// throws NullReferenceException.
		/// </summary>
		public static string HtmlEscape(string s)
		{
			StringBuilder sb = new StringBuilder();
			
			for (int i = 0; i < s.Length; i++)
			{
				switch (s[i])
				{
					case '&':
					{
						sb.Append("&amp;");
						break;
					}
					case '<':
					{
						sb.Append("&lt;");
						break;
					}
					case '>':
					{
						sb.Append("&gt;");
						break;
					}
					case '\"':
					{
						sb.Append("&quot;");
						break;
					}
					default:
					{
						sb.Append(s[i]);
						break;
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Finds the project in the same way as ListUsers(Page): CurrentProject first, then the pid
		/// query value, else 0. The status is ignored.
		/// </summary>
		public static void ListSavedQueries(Page mPage, ref SavedQueryColl _sqs)
		{
			int nPID = 0;
			MantisProject mProject = (MantisProject) mPage.Session["CurrentProject"];
			if (mProject != null)
			{
				nPID = mProject.ID;
			}
			else
			{
				string strProjectID = mPage.Request.QueryString["pid"];
				if (strProjectID != null && strProjectID.Length > 0)
				{
					nPID = int.Parse(strProjectID);
				}
			}

			Helpers.ListSavedQueries(mPage.Session, nPID, ref _sqs);
		}

		/// <summary>
		/// Fetches the tag cloud of the project's open items. Exceptions are logged with 1105 and
		/// reported as status 1 instead of being rethrown.
		/// </summary>
		public static int GetOpenItemTags(HttpSessionState session, int pid, bool bOrderFlatAlpha, out Cloud tagCloud)
		{
			tagCloud = null; 
			int nStatus = (int) ErrorCode.Success;

			try
			{
				nStatus = MantisServiceAPI.MantisServiceAPI.GetOpenItemTags(GetCurrUIDAndUpdateSession(session), pid, bOrderFlatAlpha, out tagCloud);
			}
			catch (Exception e)
			{
				Helpers.LogException("Helpers::GetOpenItemTags", e, 1105);
				nStatus = 1;
			}
			return nStatus;
		}

		#region Helper Class NotationMatches
		/// <summary>
		/// Holds one item reference found by ParseNotation: Index is its offset in the scanned
		/// text, Substring is the text since the previous reference, and the rest are its link
		/// text, ShowItem URL and item ID.
		/// </summary>
		public class NotationMatches
		{
			private int _index = 0;
			/// <summary>
			/// Stays empty for a reference at position 0, because there is no text before it.
			/// </summary>
			private string _substring = string.Empty;
			private string _linktext = string.Empty;
			private string _url = string.Empty;
			private int _itemID = 0;

			public NotationMatches(int index, int id)
			{
				this._index = index;
				this._itemID = id;
			}

			public int Index
			{
				get
				{
					return _index;
				}
				set
				{
					_index = value;
				}
			}

			public string LinkText
			{
				get
				{
					return _linktext;
				}
				set
				{
					_linktext = value;
				}
			}

			public int ItemID
			{
				get
				{
					return _itemID;
				}
				set
				{
					_itemID = value;
				}
			}

			public string Substring
			{
				get
				{
					return _substring;
				}
				set
				{
					_substring = value;
				}
			}

			public string URL
			{
				get
				{
					return _url;
				}
				set
				{
					_url = value;
				}
			}
		}
		#endregion
	}
}
