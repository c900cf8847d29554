namespace VaultNotifyService
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web;
	using System.Web.Services;
	using VaultPluginLib;
	using VaultLib;
	using System.Reflection;
	using System.Configuration;

	/// <summary>
	/// Web Service Implementation for VaultNotifyService.
	/// </summary>
	[WebServiceBinding(
		ConformsTo = WsiProfiles.BasicProfile1_1,
		Name = "VaultPluginService",
		Namespace = "http://www.dorlaren.com/schemas/vaultplugin"
		)
	]
	[WebService(Namespace = "http://www.dorlaren.com/schemas/vaultplugin/")]
	[System.ComponentModel.ToolboxItem(false)]
	public sealed class VaultNotifyService : VaultPluginServiceBase
	{
		/// <summary>
		/// Constructor for this class.
		/// Reads the security token from the application settings.
		/// </summary>
		public VaultNotifyService()
		{
			// Any failure here, such as a missing SecurityToken setting or text that Guid cannot
			// parse, leaves the token null instead of stopping service construction.
			try
			{
				_guidSecurityToken = new Guid(ConfigurationManager.AppSettings["SecurityToken"]);
			}
			catch (Exception)
			{
				_guidSecurityToken = null;
			}
		}

		/// <summary>
		/// Gets the single VaultNotifyManager instance for this service.
		/// </summary>
		/// <returns>The VaultNotifyManager instance that was created for this service.</returns>
		private VaultNotifyManager GetVaultNotifyManager()
		{
			VaultNotifyManager manager = null;
			// HACK: trying to deal with HttpContext is null error.
			if (this.Context != null
				&& this.Context.Cache != null)
			{
				// The cache is read first. Application state is read only when Context or its
				// Cache is null. If the cache exists but has no entry, the result is null and
				// Application is not consulted.
				manager = (VaultNotifyManager)this.Context.Cache["VaultNotifyManager"];
			}
			else
			{
				if (manager == null)
				{
					manager = (VaultNotifyManager)Application["VaultNotifyManager"];
				}
			}

			return manager;
		}

		#region Vault plugin service methods implementation
		/// <summary>
		/// Called by the Vault Server whenever any Vault repository, that
		/// has this plugin enabled, has a triggering event. The event is
		/// queued for notification once the security token has been checked.
		/// </summary>
		/// <param name="request">Provides access to the HTTP request.</param>
		/// <param name="guidSecurityToken">Unique Vault server generated security key.</param>
		/// <param name="vte">The trigger event raised by the repository.</param>
		/// <returns>Vault plugin error code.</returns>
		protected override int OnPluginTriggerEvent(HttpRequest request, Guid guidSecurityToken,
			VaultLib.VaultTriggerEvent vte)
		{
			int nRet = (int)VaultPluginErrors.Success;

			const string strLogTag = "VaultNotifyService::OnPluginTriggerEvent()";

			// The token is checked before anything is queued, so an event with a rejected token
			// never reaches the manager.
			nRet = DoSecurityTokenCheck(guidSecurityToken, strLogTag, request);
			if (nRet == (int)VaultPluginErrors.Success)
			{
				// This uses the static VaultNotifyManager accessor, not the instance helper above,
				// so this path does not depend on HttpContext or Application.
				VaultNotifyManager manager = VaultNotifyManager.GetVaultNotifyManager();
				manager.Enqueue(vte);
			}

			return nRet;
		}
		#endregion

		#region Additional web methods that other applications can call
		/// <summary>
		/// Dummy method to generate the client code for data contract.
		/// </summary>
		/// <param name="guidSecurityToken">Unique Vault server generated security key.</param>
		/// <param name="strServiceName">The name of this service.</param>
		/// <returns>Vault plugin error code.</returns>
		[WebMethod(EnableSession = false, Description = "Dummy method to try to get service stubs built.")]
		public int GetServiceName(Guid guidSecurityToken,
			out string strServiceName)
		{
			strServiceName = "VaultNotifyService";
			return (int)VaultPluginErrors.Success;
		}

		/// <summary>
		/// Allows a client app to inform this service whenever the client app terminates and no longer 
		/// needs notifications.
		/// </summary>
		/// <param name="guidSecurityToken">Unique Vault server generated security key.</param>
		/// <param name="strVaultServiceSessionID">Unique vault Session ID.</param>
		/// <returns>Vault plugin error code.</returns>
		[WebMethod(EnableSession = false, Description = "Invalidate Notification Ticket(s)")]
		public int InvalidateNotificationTicket(Guid guidSecurityToken,
				string strVaultServiceSessionID)
		{
			bool bDoTracing = SimpleLogger.Log.IsClassEnabled("pluginnotify");
			string strMethodName = null;

			if (bDoTracing)
			{
				// The reflection lookup runs only when tracing is on. Otherwise strMethodName
				// stays null until an error path needs it.
				strMethodName = MethodBase.GetCurrentMethod().Name;
				SimpleLogger.Log.WriteLine("pluginnotify", "Started method {0}", strMethodName);
			}

			// strMethodName is null here whenever tracing is off, and it is passed on as it is.
			int nRet = DoSecurityTokenCheck(guidSecurityToken, strMethodName);
			// The ticket is invalidated only when the token check returns 0.
			if (nRet == 0)
			{
				try
				{
					VaultNotifyManager vaultNotifyManager = GetVaultNotifyManager();
					if (vaultNotifyManager != null)
					{
						// The manager's result becomes the return code. If the manager is missing,
						// the code from the token check is returned unchanged.
						nRet = vaultNotifyManager.InvalidateNotificationTicket(strVaultServiceSessionID);
					}
					else
					{
						if (strMethodName == null)
						{
							strMethodName = MethodBase.GetCurrentMethod().Name;
						}
						SimpleLogger.Log.WriteLine(null, string.Format("{0} was called, but VaultIndexManager was never created.", strMethodName));
					}
				}
				catch (Exception exOuterMost)
				{
					if (strMethodName == null)
					{
						strMethodName = MethodBase.GetCurrentMethod().Name;
					}
					SimpleLogger.Log.WriteLine(null, "An exception occurred during " + strMethodName, exOuterMost);
					// Exceptions are turned into OperationFailed and are not rethrown, unlike in
					// Authenticate.
					nRet = (int)VaultPluginErrors.OperationFailed;
				}
			}

			if (bDoTracing)
			{
				SimpleLogger.Log.WriteLine("pluginnotify", "Ended method {0}", strMethodName);
			}

			return nRet;
		}

		/// <summary>
		/// Allows a client app to authenticate with this service to have it track notifications on behalf of the client app.
		/// </summary>
		/// <param name="guidSecurityToken">Unique Vault server generated security key.</param>
		/// <param name="strClientUserHostAddress">The client's machine name or IP address.</param>
		/// <param name="nUserID">The user ID the client is logged into the Vault repository with.</param>
		/// <param name="strVaultServiceSessionID">Unique vault Session ID.</param>
		/// <param name="strAuthTicket">Authentication ticket returned. This is authentication token for further commands.</param>
		/// <param name="nAppNotifyEnabled">1 for enabled, 0 for not - whether the server 
		/// is configured to support notify API.</param>
		/// <returns>Vault plugin error code.</returns>
		[WebMethod(EnableSession = false, Description = "Authentication to notification service - uses Vault server session information to ensure this service is working with an authenticated user.")]
		public int Authenticate(Guid guidSecurityToken,
				string strClientUserHostAddress,
				int nUserID,
				string strVaultServiceSessionID,
				out string strAuthTicket,
				out int nAppNotifyEnabled)
		{
			strAuthTicket = string.Empty;
			// -1 remains in place whenever the manager is never called: when the token is
			// rejected, when the manager is missing, or when an exception is thrown first.
			nAppNotifyEnabled = -1;

			bool bDoTracing = SimpleLogger.Log.IsClassEnabled("pluginnotify");
			string strMethodName = null;

			if (bDoTracing)
			{
				strMethodName = MethodBase.GetCurrentMethod().Name;
				SimpleLogger.Log.WriteLine("pluginnotify", "Started method {0}", strMethodName);
			}

			int nRet = DoSecurityTokenCheck(guidSecurityToken, strMethodName);
			try
			{
				if (nRet == 0)
				{
					VaultNotifyManager vaultNotifyManager = GetVaultNotifyManager();
					if (vaultNotifyManager != null)
					{
						// nEnum is required by the manager's signature, but its value is not
						// returned to the caller.
						int nEnum = 0;
						nRet = vaultNotifyManager.Authenticate(nUserID,
							strVaultServiceSessionID,
							strClientUserHostAddress,
							out strAuthTicket,
							out nEnum,
							out nAppNotifyEnabled);
					}
					else
					{
						if (strMethodName == null)
						{
							strMethodName = MethodBase.GetCurrentMethod().Name;
						}
						SimpleLogger.Log.WriteLine(null, string.Format("{0} was called, but VaultIndexManager was never created.", strMethodName));
						nRet = (int)VaultPluginErrors.OperationFailed;
					}
				}
			}
			catch (Exception exOuterMost)
			{
				if (strMethodName == null)
				{
					strMethodName = MethodBase.GetCurrentMethod().Name;
				}
				SimpleLogger.Log.WriteLine(null, "An exception occurred during " + strMethodName, exOuterMost);
				nRet = (int)VaultPluginErrors.OperationFailed;
				// Because of the rethrow, the OperationFailed assigned above never reaches the
				// caller. The finally block still writes the end trace.
				throw;
			}
			finally
			{
				if (bDoTracing)
				{
					SimpleLogger.Log.WriteLine("pluginnotify", "Ended method {0}", strMethodName);
				}
			}

			return nRet;
		}

				/// <summary>
		/// Retrieves the next set of notification data for this client user.
		/// </summary>
		/// <param name="strNotifyAuthTicket">The notification service authentication ticket returned by authenticate routine.</param>
		/// <param name="nDetailThreshold">The type of notifications to get. NOT SUPPORTED IN VAULT 6</param>
		/// <param name="nAppNotifyEnabled">1 for enabled, 0 for not - whether the server 
		/// is configured to support notify API.</param>
		/// <param name="arNotifyItems">The notification data as an array of items.</param>
		/// <returns>Vault plugin error code.</returns>
		[WebMethod(EnableSession = false, Description = "Get notification items for a given user's session")]
		public int RetrieveNotifications(string strNotifyAuthTicket, int nDetailThreshold,
			out int nAppNotifyEnabled,
			out NotificationItem[] arNotifyItems)
		{
			arNotifyItems = null;
			nAppNotifyEnabled = -1;

			bool bDoTracing = SimpleLogger.Log.IsClassEnabled("pluginnotify");
			string strMethodName = null;

			if (bDoTracing)
			{
				strMethodName = MethodBase.GetCurrentMethod().Name;
				SimpleLogger.Log.WriteLine("pluginnotify", "Started method {0}", strMethodName);
			}

			// OperationFailed is the default, so a missing manager or a swallowed exception
			// reports failure.
			int nRet = (int)VaultPluginErrors.OperationFailed;

			try
			{
				List<NotificationItem> listItems = null;
				// Unlike the other web methods, this one takes no security token. Access rests on
				// the notification ticket and the caller's host address.
				VaultNotifyManager vaultNotifyManager = GetVaultNotifyManager();
				if (vaultNotifyManager != null)
				{
					string strHostAddress = string.Empty;
					// Without a current request, an empty host address is passed to the manager.
					if (HttpContext.Current != null
						&& HttpContext.Current.Request != null)
					{
						strHostAddress = HttpContext.Current.Request.UserHostAddress;
					}
					

					nRet = vaultNotifyManager.RetrieveNotifications(strHostAddress, 
						strNotifyAuthTicket, 
						nDetailThreshold, out nAppNotifyEnabled, out listItems);
					// Purging happens only after a successful retrieval that returned a list.
					// Failed calls leave the queued data in place.
					if (nRet == (int)(VaultPluginErrors.Success) 
						&& listItems != null)
					{
						// The items are copied into the array before the purge, so the caller
						// still receives them.
						arNotifyItems = listItems.ToArray();
						// The purge result replaces nRet. A purge failure is reported even though
						// arNotifyItems is already filled.
						nRet = vaultNotifyManager.PurgeNotificationData();
					}
				}
				else
				{
					if (strMethodName == null)
					{
						strMethodName = MethodBase.GetCurrentMethod().Name;
					}
					SimpleLogger.Log.WriteLine(null, string.Format("{0} was called, but VaultIndexManager was never created.", strMethodName));
				}
			}
			catch (Exception exOuterMost)
			{
				if (strMethodName == null)
				{
					strMethodName = MethodBase.GetCurrentMethod().Name;
				}
				SimpleLogger.Log.WriteLine(null, "An exception occurred during " + strMethodName, exOuterMost);
			}
			finally
			{
				if (bDoTracing)
				{
					SimpleLogger.Log.WriteLine("pluginnotify", "Ended method {0}", strMethodName);
				}
			}

			return nRet;
		}
		#endregion
	}
}
