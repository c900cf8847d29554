/*
 * Static helpers for the admin pages: turning request parameters into numeric IDs with the Defines
 * sentinels, checks that throw when the user lacks admin rights, and lookups through the admin
 * service API that log and throw on a non-zero status. It also does HTML escaping and URL
 * building. Some results are cached: the global and repository admin flags in the session, and the
 * security token in static fields shared by every request under one lock.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using VaultLib;
using System.Text;

namespace VaultWebLib {
	public class Helpers {
		#region ListItemTextComparer
		/// <summary>
		/// Used to sort a List of ListItems by the Text field.
		/// </summary>
		public class ListItemTextComparer : System.Collections.IComparer {
			int System.Collections.IComparer.Compare(object x, object y) {
				// The comparison is culture-sensitive and case-sensitive, and an item that is not
				// a ListItem throws InvalidCastException.
				return String.Compare(((ListItem)x).Text, ((ListItem)y).Text);
			}
		}
		#endregion

		/// <summary>
		/// A missing "pid" gives -1, "default" gives 0 (the default project settings), "new" in any
		/// case gives -2, and a value that is not a number gives -1.
		/// </summary>
		public static int RequestedPID(HttpRequest request) {
			int pid;
			// Params merges the query string, form, cookies and server variables, so pid may come
			// from any of them.
			if(request.Params["pid"] == null) {
				pid = Defines.PID_None;
			} else if(string.Compare(request.Params["pid"], "default", true) == 0) {
				pid = 0;
			} else if(string.Compare(request.Params["pid"], "new", true) == 0) {
				pid = Defines.PID_New;
			} else {
				try {
					// int.Parse allows surrounding spaces and a sign, so " 12 " gives 12 and "-2"
					// gives the same value as "new"; overflow or letters fall to -1.
					pid = int.Parse(request.Params["pid"]);
				} catch {
					pid = Defines.PID_None;
				}
			}
			return pid;
		}

		/// <summary>
		/// Same rules as RequestedPID, applied to the repid parameter: missing or unparsable gives
		/// -1, "default" gives 0 and "new" gives -2.
		/// </summary>
		public static int RequestedRepID(HttpRequest request) {
			int repid;
			if(request.Params["repid"] == null) {
				repid = Defines.RepID_None;
			} else if(string.Compare(request.Params["repid"], "default", true) == 0) {
				repid = Defines.RepID_Default;
			} else if(string.Compare(request.Params["repid"], "new", true) == 0) {
				repid = Defines.RepID_New;
			} else {
				try {
					repid = int.Parse(request.Params["repid"]);
				} catch {
					repid = Defines.RepID_None;
				}
			}
			return repid;
		}

		/// <summary>
		/// There is no "default" keyword here, so "default" reaches int.Parse, fails, and yields
		/// -1.
		/// </summary>
		public static int RequestedUID(HttpRequest request) {
			int uid;
			if(request.Params["uid"] == null) {
				uid = Defines.UID_None;
			} else if(string.Compare(request.Params["uid"], "new", true) == 0) {
				uid = Defines.UID_New;
			} else {
				try {
					uid = int.Parse(request.Params["uid"]);
				} catch {
					uid = Defines.UID_None;
				}
			}
			return uid;
		}

		/// <summary>
		/// Parses gid like RequestedUID: missing or unparsable gives -1 and "new" gives -2.
		/// </summary>
		public static int RequestedGID(HttpRequest request) {
			int gid;
			if(request.Params["gid"] == null) {
				gid = Defines.GID_None;
			} else if(string.Compare(request.Params["gid"], "new", true) == 0) {
				gid = Defines.GID_New;
			} else {
				try {
					gid = int.Parse(request.Params["gid"]);
				} catch {
					gid = Defines.PID_None;
				}
			}
			return gid;
		}

		public static int LoggedInUserID() {
			// Returns -1 when there is no current login or the login carries no user.
			int uid = Defines.UID_None;
			if ((VaultServiceBase.VaultLoginInfo.Current != null) && (VaultServiceBase.VaultLoginInfo.Current.LoginVaultUser != null))
			{
				uid = VaultServiceBase.VaultLoginInfo.Current.LoginVaultUser.UserID;
			}
			return uid; 

		}
		/// <summary>
		/// These overloads read HttpContext.Current, so they only work while a request is being
		/// served.
		/// </summary>
		public static int RequestedPID() {
			return RequestedPID(HttpContext.Current.Request);
		}

		public static int RequestedRepID() {
			return RequestedRepID(HttpContext.Current.Request);
		}

		public static int RequestedGID() {
			return RequestedGID(HttpContext.Current.Request);
		}

		public static string RepName(int repid) {
			// The cache is fetched from application state under a fixed key and cast, so it must
			// have been stored there as a VaultRepositoryInfoCache.
			VaultServiceAPILib.VaultRepositoryInfoCache infoCache = 
				(VaultServiceAPILib.VaultRepositoryInfoCache)VaultServiceBase.ApplicationState.Instance["RepositoryInfoCache"];
			return infoCache.Info(repid).RepName;
		}

		public static string ProjectName(int pid) {
			string projectName = string.Empty;
			// Outside the Pro branding, or when none of the logged-in user's projects has this ID,
			// the result stays empty.
			if(VaultLib.Brander.IsVaultPro()) {
				int userId = LoggedInUserID();
				MantisLib.MantisProjectColl projectsColl = null;
				VaultServiceAPILib.VaultAdminServiceAPI.GetUserProjects(userId, true, out projectsColl);
				foreach(MantisLib.MantisProject project in projectsColl) {
					if(project.ID == pid) {
						projectName = project.Name; 
						break;
					}
				}
			}
			return projectName;
		}
		
		public static bool IsGlobalAdmin(System.Web.SessionState.HttpSessionState session) {
			// A cached session flag wins; otherwise the service is asked on every call and the
			// answer is not stored, unlike in IsRepositoryAdmin.
			if (session["globaladmin"] != null) {
				return (bool)session["globaladmin"];
			} 
			return VaultServiceAPILib.VaultAdminServiceAPI.IsUserGlobalAdmin();
		}

		public static VaultLib.VaultUser User(int uid) {
			VaultServiceBase.VaultUserColl userColl = new VaultServiceBase.VaultUserColl();
			// Fetches the whole user list through AsyncRetry and scans it; a failed call is logged
			// and then thrown, and an unknown ID throws as well.
			int result = VaultLib.SoapExceptions.AsyncRetry(() => VaultServiceAPILib.VaultAdminServiceAPI.GetUserList(ref userColl));
			if (result != 0) {
				string msg = "Unable to get user login; GetuserList() failed with: " + Helpers.ErrorMessage(result);
				VaultServiceBase.VaultLogManager.Instance.LogMessage(VaultServiceBase.VaultLogEntryType.Error, msg);
				throw new Exception(msg);
			}
			foreach (VaultLib.VaultUser user in userColl) {
				if (user.UserID == uid) {
					return user;
				}
			}
			throw new Exception("User with ID " + uid.ToString() + " not found.");
		}

		public static VaultLib.VaultGroupSummary[] GroupSummaries() {
			VaultLib.VaultGroupSummary[] groups;
			// Groups are read for the default repository, ID 0.
			int result = VaultServiceAPILib.VaultAdminServiceAPI.GetGroupsForRep(Defines.RepID_Default, out groups);
			if(result != 0) {
				throw new Exception("An error occurred getting the list of groups: " + ErrorMessage(result));
			}
			return groups;
		}

		public static void RequireGlobalAdmin() {
			if(!VaultServiceAPILib.VaultAdminServiceAPI.IsUserGlobalAdmin()) {
				throw new Exception("This page requires Global Admin privileges.");
			}
		}

		public static void RequireRepositoryAdmin() {
			// Every ID at or below 0 lands here: missing or unparsable (-1), "new" (-2) and also
			// "default" (0). Only positive IDs are checked against that repository.
			if(Helpers.RequestedRepID() <= 0) {
				// new repositories and pages that are only viewable by Global Admins use -1
				RequireGlobalAdmin();
			} else if(!VaultServiceAPILib.VaultAdminServiceAPI.IsUserRepositoryAdmin(Helpers.RequestedRepID())) {
				throw new Exception("Repository does not exist, or you do not have Full Admin access to the repository.");
			}
		}

		public static void RequireProjectAdmin() {
			// Projects are split the same way: pid 0, -1 and -2 need Global Admin, while a
			// positive pid needs admin rights on that project.
			if(Helpers.RequestedPID() <= 0) {
				// new projects and pages that are only viewable by Global Admins use -1
				RequireGlobalAdmin();
			} else if(!VaultServiceAPILib.VaultAdminServiceAPI.IsUserProjectAdmin(Helpers.RequestedPID())) {
				throw new Exception("Project does not exist, or you do not have Full Admin access to the project.");
			}
		}

		/// <summary>
		/// Escapes &amp;, &lt;, &gt; and double quotes one character at a time and leaves single
		/// quotes alone. For example, a&lt;"b" becomes a&amp;lt;&amp;quot;b&amp;quot;, and an
		/// existing &amp;amp; becomes &amp;amp;amp;. A null string throws.
		/// </summary>
		public static string HtmlEscape(string s) {
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < s.Length; i++) {
				switch(s[i]) {
					case '&':
						sb.Append("&amp;");
						break;
					case '<':
						sb.Append("&lt;");
						break;
					case '>':
						sb.Append("&gt;");
						break;
					case '"':
						sb.Append("&quot;");
						break;
					default:
						sb.Append(s[i]);
						break;
				}
			}
			return sb.ToString();
		}
        
		public static string ErrorMessage(int statusCode) {
			return VaultLib.SoapExceptions.GetSoapExceptionMessage(statusCode);
		}

		public static string ShadowFolderError(int statusCode) {
			// Unlisted codes produce a message naming the number; for example, 7 gives "Unknown
			// status code (7)."
			switch(statusCode) {
				case 0:
					return "Success";
				case 1:
					return "Failure";
				case 101:
					return "ConfigFileFailure";
				case 102:
					return "ConfigRegisterFailure";
				case 201:
					return "The path that you specified is not accesible from the server machine.";
				default:
					return "Unknown status code (" + statusCode.ToString() + ").";
			}
		}

		public static string GetAppName() {
			return VaultLib.Brander.ProductName;
		}

		public static int TotalLicenses(bool webonly) {
			VaultServiceBase.VaultStringColl sns;
			// A non-zero status is logged as an error and thrown with its message.
			int result = VaultServiceAPILib.VaultAdminServiceAPI.GetSerialNums(out sns);

			if(result != 0) {
				string msg = "Unable to get number of total licenses; GetSerialNums() failed with: "
					+ Helpers.ErrorMessage(result);
				VaultServiceBase.VaultLogManager.Instance.LogMessage(VaultServiceBase.VaultLogEntryType.Error, msg);
				throw new Exception(msg);
			}

			// Standard branding passes 0 whatever webonly is; other brandings pass 5 for web-only
			// and 4 otherwise.
			int productVersion = 0;
			if(VaultLib.Brander.IsVaultStd()) {
				productVersion = 0;
			} else if (webonly) {
				productVersion = 5;
			} else {
				productVersion = 4;
			}

			int licenses = vs.slic.c(sns, productVersion, 7);
			return licenses;
		}

		public static int NumActiveUsers(bool webonly) {
			VaultServiceBase.VaultUserColl userColl = new VaultServiceBase.VaultUserColl();
			int result = VaultLib.SoapExceptions.AsyncRetry(() => VaultServiceAPILib.VaultAdminServiceAPI.GetUserList(ref userColl));
			if(result != 0) {
				string msg = "Unable to get number of active users; GetUserList() failed with: "
				+ Helpers.ErrorMessage(result);
				VaultServiceBase.VaultLogManager.Instance.LogMessage(VaultServiceBase.VaultLogEntryType.Error, msg);
				throw new Exception(msg);
			}
			// Example: active users 1, 2 (full client) and 3 (WEBDAV) plus inactive user 4. With
			// webonly false only user 2 is counted; with webonly true only user 3 is counted.
			int active = 0;
			foreach(VaultLib.VaultUser user in userColl) {
				// User 1 and external users are never counted. In web-only mode only web-only
				// users are counted; otherwise only full-client users.
				if(user.isActive && user.UserID != 1 && user.UserType != VaultLib.VaultUserType.ExternalUser) {
					if(webonly == (user.UserType == VaultLib.VaultUserType.WEBDAV)) {
						active++;
					}
				}
			}
			return active;
		}

		public static string ServerUrl() {
			Uri url = HttpContext.Current.Request.Url;
			if (url.IsDefaultPort) {
				return String.Format("{0}://{1}/", url.Scheme, url.Host);
			} else {
				return String.Format("{0}://{1}:{2}/", url.Scheme, url.Host, url.Port);
			}
		}

		static VaultCrypto _shadowFolderCrypto;

		/// <summary>
		/// The shadow folder login's crypto: the installer's pair with the machine's secrets, as
		/// the shadow folder service decrypts it. Made on first use (it throws without the secrets).
		/// </summary>
		public static VaultCrypto ShadowFolderCrypto {
			get {
				// Cached in a static field after the first successful construction; if the
				// constructor throws, the field stays null and the next access tries again.
				if (_shadowFolderCrypto == null) {
					_shadowFolderCrypto = new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, "<ENCRYPTION_KEY>", "<ENCRYPTION_SALT>");
				}
				return _shadowFolderCrypto;
			}
		}

        /// <summary>
        /// Process-wide token state shared by every request. The flag stays true until a token has
        /// been parsed from config or set explicitly, and GetSecurityToken and both
        /// SetSecurityToken overloads take the lock.
        /// </summary>
        protected static Guid _guidSecurityToken = new Guid ("FFFFFFFF-0000-0000-0000-FFFFFFFFFFFF");
        protected static bool _bEmptySecurityToken = true;
        protected static object _objSecurityTokenLock = new object();

        public static Guid GetSecurityToken(string strSecurityTokenKey)
        {
            Guid result;
            lock (_objSecurityTokenLock)
            {
                // Config is consulted only while no token is held. A missing or malformed setting
                // leaves the initial Guid in place, and the next call reads the config again.
                if(_bEmptySecurityToken)
                {
                    string strSecurityToken = System.Configuration.ConfigurationManager.AppSettings[strSecurityTokenKey];
                    if(!string.IsNullOrEmpty(strSecurityToken))
                    {
                        try
                        {
                            _guidSecurityToken = new Guid(strSecurityToken);
                            _bEmptySecurityToken = false;
                        }
                        catch
                        {
                        }
                    }
                }
                result = _guidSecurityToken;
            }
            return result;
        }

        public static void SetSecurityToken(string strGuidSecurityToken)
        {
            // Null or empty input is ignored, and a string that Guid cannot parse is swallowed, so
            // the previous token stays.
            if(!string.IsNullOrEmpty(strGuidSecurityToken))
            {
                lock (_objSecurityTokenLock)
                {
                    try
                    {
                        _guidSecurityToken = new Guid(strGuidSecurityToken);
                        _bEmptySecurityToken = false;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Takes any Guid as given and marks the token as held, so config is no longer read.
        /// </summary>
        public static void SetSecurityToken(Guid g)
        {
            lock (_objSecurityTokenLock)
            {
                _guidSecurityToken = g;
                _bEmptySecurityToken = false;
            }
        }

        /// <summary>
        /// Puts back the initial Guid and clears the held flag, so the next GetSecurityToken
        /// rereads the config.
        /// </summary>
        public void ResetSecurityToken()
        {
            _guidSecurityToken = new Guid("FFFFFFFF-0000-0000-0000-FFFFFFFFFFFF");
            _bEmptySecurityToken = true;
        }

		/// <summary>
		/// FullAdmin and Access have their own labels; every other value reads as No Access.
		/// </summary>
		public static string ToString(VaultRepositoryAccess access) {
			switch(access) {
				case VaultRepositoryAccess.FullAdmin:
					return "Full Admin";
				case VaultRepositoryAccess.Access:
					return "Access";
				default:
					return "No Access";
			}
		}

		/// <summary>
		/// VAdmin, VRead and VModify have their own labels; anything else reads as No Access.
		/// </summary>
		public static string ToString(MantisLib.PermissionVal access) {
			switch(access) {
				case MantisLib.PermissionVal.VAdmin:
					return "Full Admin";
				case MantisLib.PermissionVal.VRead:
					return "Read Only";
				case MantisLib.PermissionVal.VModify:
					return "Modify";
				default:
					return "No Access";
			}
		}

		/// <summary>
		/// The order is: end the Vault session, drop the forms ticket, then redirect to the login
		/// URL. Redirect ends the response, so code after a call to LogOut does not run.
		/// </summary>
		public static void LogOut() {
			VaultServiceAPILib.VaultServiceAPISystem.DoLogout(HttpContext.Current.Session, true);
			System.Web.Security.FormsAuthentication.SignOut();
			HttpContext.Current.Response.Redirect(System.Web.Security.FormsAuthentication.LoginUrl);
		}

		public static bool IsRepositoryAdmin(HttpSessionState session, int repid) {
			// Cached per repository in the session under repAdminFor plus the ID, for example
			// repAdminFor5; the first answer is kept for the rest of the session.
			if(session["repAdminFor" + repid] != null) {
				return (bool)session["repAdminFor" + repid];
			}
			session["repAdminFor" + repid] = VaultServiceAPILib.VaultAdminServiceAPI.IsUserRepositoryAdmin(repid);
			return (bool)session["repAdminFor" + repid];
		}

        /// <summary>
        /// Gets the URL to back one of our plugins
        /// </summary>
        /// <param name="strPluginName">Name of the plugin</param>
        /// <returns>The first match for the plugin</returns>
        public static string GetPluginURL(string strPluginName)
        {
            string strURL = null;
            System.Collections.Generic.List<string> urls = null;
            // A non-zero status, a null list or an empty list all give null; when there are
            // several URLs, the first wins.
            if ((0 == VaultServiceAPILib.VaultServiceAPISystem.GetPluginURLs(null, strPluginName, true, out urls)) && (null != urls) && (0 < urls.Count))
            {
                strURL = urls[0];
            }
            return strURL;
        }

		public static string GetVaultIndexServiceURL(HttpRequest request) {
			string url = GetPluginURL("VaultIndexService.VaultIndexService");
            if (null == url)
            {
                if (null != request)
                {
                    url = string.Format("{0}://{1}{2}/VaultIndexService/VaultIndexService.asmx", request.Url.Scheme, request.Url.Host, request.Url.IsDefaultPort ? string.Empty : string.Format(":{0}", request.Url.Port));
                }
                else
                {
                    url = "http://localhost/VaultIndexService/VaultIndexService.asmx";
                }
            }
            return url;
		}
	}                              
}
