using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Globalization;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using VaultServiceAPILib.VaultNotifyService;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Factored methods and constants
	/// </summary>
	public partial class VaultServiceAPISystem
	{
		public VaultServiceAPISystem()
		{
		}
		public static ResourceManager GetCachedResourceManager(string strAppKey)
		{
			return (ResourceManager)ApplicationState.Instance[strAppKey];
		}

		/// <summary>
		/// Get the ResourceManager for the VaultServiceAPI strings.
		/// </summary>
		/// <returns></returns>
		public static ResourceManager GetServiceResourceManager()
		{
			return GetCachedResourceManager("ServiceResManagerRes");
		}

		/// <summary>
		/// Get a resource string from StringResources.resx
		/// </summary>
		/// <param name="strResource">String resource name</param>
		/// <returns>Value of the string resource</returns>
		public static string GetResourceString(string strResource)
		{
			ResourceManager rm = GetServiceResourceManager();
			return rm.GetString(strResource);
		}

		/// <summary>
		/// Get the ResourceManager for the error strings.
		/// </summary>
		/// <returns></returns>
		public static ResourceManager GetErrorResourceManager()
		{
			return GetCachedResourceManager("ErrorResManagerRes");
		}

		/// <summary>
		/// Get an error message from StringResources.resx.
		/// </summary>
		/// <param name="nErrorCode">Vault error code</param>
		/// <returns>Error message corresponding to the number</returns>
		public static string GetErrorString(int nErrorCode)
		{
			ResourceManager rm = GetErrorResourceManager();
			if (rm != null)
			{
				string s = rm.GetString(nErrorCode.ToString());
				if (s != null)
				{
					return s.Trim();
				}
				else
				{
					return nErrorCode.ToString();
				}
			}
			return nErrorCode.ToString();
		}

		/// <summary>
		/// Get the ResourceManager for the DB strings.
		/// </summary>
		/// <returns></returns>
		public static ResourceManager GetDBResourceManager()
		{
			return GetCachedResourceManager("DBResManagerRes");
		}

		/// <summary>
		/// Get the ResourceManager for the Log strings
		/// </summary>
		/// <returns></returns>
		public static ResourceManager GetLogResourceManager()
		{
			return GetCachedResourceManager("LogResManagerRes");
		}

		/// <summary>
		/// Get a resource string from LogResources.resx
		/// </summary>
		/// <param name="strEvent">Event string</param>
		/// <returns>Value of the event resource</returns>
		public static string GetLogEvent(string strEvent)
		{
			ResourceManager rm = GetLogResourceManager();
			return rm.GetString(strEvent);
		}

		private static HybridDictionary ServerSettings
		{
			get
			{
				return (HybridDictionary)ApplicationState.Instance["AppServerSettings"];
			}
		}

		public static void GenerateEventTriggerPlugins(VaultTriggerEvent evt)
		{
			SCCEventController evtController = (SCCEventController)SCCEventController.GetInstance();
			if (evtController != null)
			{
				evtController.EnqueueEvent(evt);
			}
		}

		/// <summary>
		/// Get a string value from the application key/value storage, or from
		/// the application configuration file if it doesn't already exist.
		/// </summary>
		/// <param name="strResource">Key to look up</param>
		/// <param name="bEncrypted">Is this value stored encrypted?</param>
		/// <returns></returns>
		public static string GetApplicationSettingString(string strResource, bool bEncrypted)
		{
			string stringVal = null;
			HybridDictionary serverSettings = ServerSettings;
			// First try to get it from the HybridDictionary in the application.
			if (serverSettings.Contains(strResource))
			{
				stringVal = (string)serverSettings[strResource];
			}
			// If this is the first time this has been requested, we'll probably have
			// to pull it from the app.config file.
			if (stringVal == null)
			{
				string resString = GetResourceString(strResource);
				stringVal = VaultConfigReader.GetConfigSetting(resString, bEncrypted);
				if (serverSettings != null)
				{
					// Save it for more speedy lookup next time.
					lock (serverSettings)
					{
						serverSettings[strResource] = stringVal;
					}
				}
			}
			return stringVal;
		}

		/// <summary>
		/// Get a numeric value from the application key/value storage, or from
		/// the application configuration file if it doesn't already exist
		/// </summary>
		/// <param name="strResource"></param>
		/// <param name="bEncrypted"></param>
		/// <param name="nDefault"></param>
		/// <param name="bCheckRange"></param>
		/// <param name="nMin"></param>
		/// <param name="nMax"></param>
		/// <returns></returns>
		public static int GetApplicationSettingInt(string strResource, bool bEncrypted, int nDefault, bool bCheckRange, int nMin, int nMax)
		{
			// First we check to see if the key-value storage contains an object
			// of the appropriate name.
			bool FoundInKVStorage = false;
			int IntValue = nDefault;
			// Get from the application key-value storage if exists
			HybridDictionary hybridDictionary;
			hybridDictionary = ServerSettings;
			if (hybridDictionary.Contains(strResource))
			{
				// The cached entry must have been stored as an int. The same key read through the
				// long or bool getter fails on the cast.
				IntValue = (int)hybridDictionary[strResource];
				FoundInKVStorage = true;
			}
			// If this is the first time this has been requested, we'll probably have
			// to pull it from the app.config file.
			if (!FoundInKVStorage)
			{
				string resString = GetResourceString(strResource);
				string strSetting = VaultConfigReader.GetConfigSetting(resString, bEncrypted);
				if (strSetting != null)
				{
					try
					{
						IntValue = Convert.ToInt32(strSetting);
						// The range check applies only when nMin <= nMax. A value outside [nMin,
						// nMax] is replaced by nDefault, and that default is cached. For example,
						// with 0..1000000 a setting of -5 becomes 250.
						if (bCheckRange && nMin <= nMax)
						{
							if (IntValue < nMin || IntValue > nMax)
							{
								IntValue = nDefault;
							}
						}
						if (hybridDictionary != null)
						{
							// Save it for more speedy lookup next time.
							lock (hybridDictionary)
							{
								hybridDictionary[strResource] = IntValue;
							}
						}
					}
					catch (Exception) // Specific exception probably isn't needed here
					{
					}
				}
			}
			return IntValue;
		}

		/// <summary>
		/// Get a numeric value from the application key/value storage, or from
		/// the application configuration file if it doesn't already exist
		/// </summary>
		/// <param name="strResource"></param>
		/// <param name="bEncrypted"></param>
		/// <param name="nDefault"></param>
		/// <returns></returns>
		public static int GetApplicationSettingInt(string strResource, bool bEncrypted, int nDefault)
		{
			return GetApplicationSettingInt(strResource, bEncrypted, nDefault, false, 0, 0);
		}

		/// <summary>
		/// Get a numeric value from the application key/value storage, or from
		/// the application configuration file if it doesn't already exist
		/// </summary>
		/// <param name="strResource"></param>
		/// <param name="bEncrypted"></param>
		/// <param name="nDefault"></param>
		/// <param name="bCheckRange"></param>
		/// <param name="nMin"></param>
		/// <param name="nMax"></param>
		/// <returns></returns>
		public static long GetApplicationSettingLong(string strResource, bool bEncrypted, long nDefault, bool bCheckRange, long nMin, long nMax)
		{
			// First we check to see if the key-value storage contains an object
			// of the appropriate name.
			bool FoundInKVStorage = false;
			long LongValue = nDefault;

			// Get from the application key-value storage if exists
			HybridDictionary hybridDictionary;
			hybridDictionary = ServerSettings;
			if (hybridDictionary.Contains(strResource))
			{
				LongValue = (long)hybridDictionary[strResource];
				FoundInKVStorage = true;
			}

			// If this is the first time this has been requested, we'll probably have
			// to pull it from the app.config file.
			if (!FoundInKVStorage)
			{
				string resString = GetResourceString(strResource);
				string strSetting = VaultConfigReader.GetConfigSetting(resString, bEncrypted);
				if (strSetting != null)
				{
					try
					{
						LongValue = Convert.ToInt64(strSetting);
						if (bCheckRange && nMin <= nMax)
						{
							if (LongValue < nMin || LongValue > nMax)
							{
								LongValue = nDefault;
							}
						}
						if (hybridDictionary != null)
						{
							// Save it for more speedy lookup next time.
							lock (hybridDictionary)
							{
								hybridDictionary[strResource] = LongValue;
							}
						}
					}
					catch // More specific exception type probably not needed here
					{
					}
				}
			}
			return LongValue;
		}

		/// <summary>
		/// Get a boolean value from the application key/value storage, or from
		/// the application configuration file if it doesn't already exist
		/// </summary>
		/// <param name="strResource"></param>
		/// <param name="bEncrypted"></param>
		/// <param name="bDefault"></param>
		/// <returns></returns>
		public static bool GetApplicationSettingBool(string strResource, bool bEncrypted, bool bDefault)
		{
			// First we check to see if the key-value storage contains an object
			// of the appropriate name.
			bool FoundInKVStorage = false;
			bool boolVal = bDefault;
			// Get from the application key-value storage if exists
			HybridDictionary hybridDictionary;
			hybridDictionary = ServerSettings;
			if (hybridDictionary.Contains(strResource))
			{
				boolVal = (bool)hybridDictionary[strResource];
				FoundInKVStorage = true;
			}
			// If this is the first time this has been requested, we'll probably have
			// to pull it from the app.config file.
			if (!FoundInKVStorage)
			{
				string resString = GetResourceString(strResource);
				string strSetting = VaultConfigReader.GetConfigSetting(resString, bEncrypted);
				if (strSetting != null)
				{
					try
					{
						boolVal = Convert.ToBoolean(strSetting);
						if (hybridDictionary != null)
						{
							// Save it for more speedy lookup next time.
							lock (hybridDictionary)
							{
								hybridDictionary[strResource] = boolVal;
							}
						}
					}
					catch // More specific exception type probably not needed here
					{
					}
				}
			}
			return boolVal;
		}

		/// <summary>
		/// get the saved server options stored in the applicaition state
		/// </summary>
		/// <returns></returns>
		public static VaultServerOptions GetServerOptions()
		{
			return (VaultServerOptions)ServerSettings["ServerOptions"];
		}

		/// <summary>
		/// get the VaultLogManager stored in the applicaiton state
		/// </summary>
		/// <returns></returns>
		public static VaultLogManager GetVaultLogManager()
		{
			return (VaultLogManager)ApplicationState.Instance["LogManager"];
		}
        
		/// <summary>
		/// Log a formmated error message without an exception; this function can take
		/// a right-ordered collection of parameters to serve as appendices to the log message.
		/// </summary>
		/// <param name="let">Log entry type and priority (e.g. Information, Error, Warning)</param>
		/// <param name="strMsg">Formatted message</param>
		public static void LogMessage(VaultLogEntryType let, string strMsg)
		{
			VaultLogManager lm = GetVaultLogManager();
			if (lm != null)
			{
				lm.LogMessage(let, strMsg);
			}
		}

		/// <summary>
		/// Log a formatted error message without an exception, using arguments that are formatted
		/// into the message.
		/// </summary>
		/// <param name="let">Log entry type and priority (e.g. Information, Error, Warning)</param>
		/// <param name="strFmt">A formatted string.  Similar to the arguments of the Console.WriteLine method.</param>
		/// <param name="arArgs">A set of arguments.</param>
		public static void LogMessage(VaultLogEntryType let, string strFmt, params object[] arArgs)
		{
			VaultLogManager lm = GetVaultLogManager();
			// The message is formatted only when the logger will write this entry type. The
			// overload without arguments above skips this check.
			if (lm != null && lm.CanLoggerWriteThisType(let))
			{
				lm.LogMessage(let, String.Format(strFmt, arArgs));
			}	
		}

		/// <summary>
		/// Log an exception along with a message describing where the
		/// exception arose.
		/// </summary>
		/// <param name="let">Log entry type and priority (e.g. Information, Error, Warning)</param>
		/// <param name="e">Exception to log</param>
		/// <param name="strMsg">Message describing how the exception arose</param>
		public static void LogMessage(VaultLogEntryType let, Exception e, string strMsg)
		{
			VaultLogManager lm = GetVaultLogManager();
			string stack = e.StackTrace;
			strMsg = strMsg + e.Message;
			// Each inner exception adds its message to strMsg and its stack trace to stack. Both
			// are logged as two separate entries.
			for (Exception ee = e.InnerException; ee != null; ee = ee.InnerException )
			{
				strMsg = strMsg + "\r\nInner Exception: " + ee.Message;
				stack = stack + "\r\nInner Exeption Stack Trace: " + ee.StackTrace;
			};
			if (lm != null)
			{
				lm.LogMessage(let, strMsg);
			}
			if (lm != null)
			{
				lm.LogMessage(let, stack);
			}
		}

		/// <summary>
		/// Log an exception along with a message describing where the
		/// exception arose. This function also takes a collection of formatted
		/// parameters similar in order to the Console.WriteLine functions's formatted parameters
		/// </summary>
		/// <param name="let">Log entry type and priority (e.g. Information, Error, Warning)</param>
		/// <param name="e">Exception to log</param>
		/// <param name="strMsg">Message describing how the exception arose</param>
		/// <param name="arArgs">A right-ordered set of parameters</param>
		public static void LogMessage(VaultLogEntryType let, Exception e, string strMsg, params object[] arArgs)
		{
			LogMessage(let, e, String.Format(strMsg, arArgs));
		}

		/// <summary>
		/// If logging is enabled, get the integer log level. -1
		/// is returned if logging is turned off.
		/// </summary>
		/// <returns></returns>
		public static int GetLogLevel()
		{
			int retVal = -1;
			VaultLogManager lm = GetVaultLogManager();
			if (lm != null)
			{
				retVal = lm.LogLevel;
			}
			return retVal;
		}

		private static string GetInformation(VaultRequestItem vri)
		{
			return vri.ItemPath;
		}
		private static string GetInformation(VaultRequestShare vri)
		{
			return "Sharing " + vri.ItemPath + " to " + vri.DestFolderPath;
		}
		/// <summary>
		/// Log a message containing information about an item being accessed.
		/// </summary>
		/// <param name="let">Log entry type and priority (e.g. Information, Error, Warning)</param>
		/// <param name="vri"></param>
		public static void LogMessage(VaultLogEntryType let, VaultRequestItem vri)
		{
			VaultLogManager lm = GetVaultLogManager();
			if (lm != null)
			{
				// A share request gets the more detailed source and destination text; every other
				// request logs only its path.
				if (vri is VaultRequestShare)
				{
					lm.LogMessage(let, GetInformation((VaultRequestShare)vri));
				}
				else
				{
					lm.LogMessage(let, GetInformation(vri));
				}
			}
		}

		/// <summary>
		/// Log an exception; useful for determining an error's type without the error
		/// itself provoking a halt in execution.
		/// </summary>
		/// <param name="e">Exception to log</param>
		public static void LogException(Exception e)
		{
			VaultLogManager lm = GetVaultLogManager();
			if (lm != null)
			{
				lm.LogException(e);
			}
		}

		/// <summary>
		/// Get the number of seconds to wait before timing out.  If the key isn't in the configuration value it defaults to 360 seconds, which is 6 minutes.  If the value that is found is &lt; 0 or &gt; Int32.MaxValue - 100, the value defaults to 360.
		/// </summary>
		/// <returns></returns>
		public static int GetSqlCommandTimeout()
		{
			// The upper bound of Int32.MaxValue - 100 keeps values close to the int maximum out of
			// the command timeout.
			return GetApplicationSettingInt("SqlCommandTimeout", false, 360 /* in seconds; 6 min */, true, 0, Int32.MaxValue - 100);
		}
	    
	    public enum VaultServiceDBConnectType
	    {
	      SCC_DB_TYPE,
	      IDX_DB_TYPE,
	      NOTIFY_DB_TYPE
	    }
	    
		/// <summary>
		/// Get the connection string name based on the type of connect string type desired.
		/// </summary>
		/// <param name="vsDbType"></param>
		/// <returns></returns>
		private static string GetResConnectString( VaultServiceDBConnectType vsDbType )
		{
		    string strResConString = null;
		    // This is a separate if, not part of the else chain below, so the SCC type still
		    // returns "ConnectString". An unknown type returns null.
		    if ( vsDbType == VaultServiceDBConnectType.SCC_DB_TYPE )
		    {
			strResConString = "ConnectString";
		    }
		    if ( vsDbType == VaultServiceDBConnectType.IDX_DB_TYPE )
		    {
			strResConString = "SGIndex_ConnectString";
		    }
		    else if ( vsDbType == VaultServiceDBConnectType.NOTIFY_DB_TYPE )
		    {
			strResConString = "SGNotify_ConnectString";
		    }
		    return strResConString;
		}
		
		/// <summary>
		/// Gets the connect object for the specified DB.  This returns from the VaultServiceAPITrigger/AppServer's cache.
		/// </summary>
		/// <param name="vsDbType"></param>
		/// <returns></returns>
		public static VaultServiceConnectString GetConnectObject( VaultServiceDBConnectType vsDbType )
		{
		    HybridDictionary hybConnectString = ServerSettings;
		    return (VaultServiceConnectString)hybConnectString[ GetResConnectString( vsDbType ) ];
		}
		/// <summary>
		/// Gets the connect object for the main SCC DB.  This returns from the VaultServiceAPITrigger/AppServer's cache.
		/// </summary>
		/// <returns></returns>
		public static VaultServiceConnectString GetConnectObject()
		{
		    return GetConnectObject( VaultServiceDBConnectType.SCC_DB_TYPE );
		}
		
		/// <summary>
		/// Gets the connection string to the specified DB and updates the cache if it couldn't find it.
		/// </summary>
		/// <param name="vsDbType"></param>
		/// <returns></returns>
		public static string GetConnectString( VaultServiceDBConnectType vsDbType )
		{
		    string strConString = string.Empty;
		    VaultServiceConnectString vscsConnCache = GetConnectObject( vsDbType );
		    // On a cache miss, the connection string is read straight from appSettings and cached
		    // under the same name. If the setting is missing, this builds an object from null.
		    if ( vscsConnCache == null )
		    {
			string strConfigString = GetResConnectString( vsDbType );
			vscsConnCache = new VaultServiceConnectString( ConfigurationManager.AppSettings[ strConfigString ] );
			HybridDictionary hybConnectString = ServerSettings;
			lock( hybConnectString )
			{
			    hybConnectString[ strConfigString ] = vscsConnCache;
			}
		    }
		    
		    if ( vscsConnCache != null )
		    {
			strConString = vscsConnCache.ConnectString;
		    }
		    	
		    return strConString;
		}

		
		/// <summary>
		/// Gets the connection string to the main SCC DB and updates the cache if it couldn't find it.
		/// </summary>
		/// <returns></returns>
		public static string GetConnectString()
		{
		    return GetConnectString( VaultServiceDBConnectType.SCC_DB_TYPE );
		}
		
		/// <summary>
		/// Get string that is used to encrypt the password stored in the application.config.
		/// </summary>
		/// <returns></returns>
		public static Guid GetSecurityToken()
		{
			// This all-ones Guid is returned when no token is stored or the stored value is not a
			// Guid.
			Guid gidToken = new Guid(0xffffffff, 0xffff, 0xffff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff);

			HybridDictionary hybridDictionary;

			hybridDictionary = ServerSettings;
			lock(hybridDictionary)
			{
				if (hybridDictionary.Contains("SecurityToken"))
				{
					try
					{
						gidToken = (System.Guid) hybridDictionary["SecurityToken"];
					}
					catch
					{
					}
				}
			}

			return gidToken;
		}

		/// <summary>
		/// Open an SQL connection.  Returns a status.  If it succeeds
		/// it will also return a non-null conn that must be cleaned up
		/// by the caller.
		/// </summary>
		/// <param name="conn"></param>
		/// <returns></returns>
		public static int GetOpenSqlConn(VaultServiceDBConnectType vsDbType, out VaultSqlConn conn)
		{
			int nRet = (int) Vault.VaultErrorCode.DbUnableOpenConnection;
			Exception excDeferred = null;
			conn = null;
			try
			{
				ResourceManager rm = GetDBResourceManager();
				string strConnectString = GetConnectString( vsDbType );
				// A null connect string is only logged. Connection creation is still attempted,
				// and any failure is caught below and reported as DbUnableOpenConnection.
				if ( strConnectString == null )
				{
				    LogMessage( VaultLogEntryType.Error, "Could not load connect string.  There is probably an error with the encrypted password for the sgvaultuser database user.  Contact technical support at http://support.vendor.example" );
				}
				conn = VaultSqlBase.CreateSqlConnection(strConnectString, GetSqlCommandTimeout(), rm);
				if (conn != null)
				{
					conn.OpenConn();
					// The result counts as success only if the connection is actually in the Open
					// state. A connection that exists but is not open is closed and reported as a
					// failure.
					if (conn.SqlConn.State == ConnectionState.Open)
					{
						nRet = VaultLib.Vault.erOK;
					}
				}
			}
			catch (Exception excInner)
			{
				excDeferred = excInner;
			}
			if (nRet != VaultLib.Vault.erOK)
			{
				LogMessage(VaultLogEntryType.Error, GetLogEvent("DbConnFailure"));
				if (excDeferred != null)
				{
					LogException(excDeferred);
				}
				if (conn != null)
				{
					try
					{
						conn.CloseConn();
					}
					catch (Exception e2)
					{
						conn.LogException(e2);
					}
					finally
					{
						// On failure, conn is always null when this method returns, so callers may
						// test conn instead of the return code.
						conn = null;
					}
				}
			}

			return nRet;
		}

		/// <summary>
		/// Get a SCC database connection
		/// </summary>
		/// <param name="conn"></param>
		/// <returns></returns>		
		public static int GetOpenSqlConn(out VaultSqlConn conn)
		{
		    return GetOpenSqlConn( VaultServiceDBConnectType.SCC_DB_TYPE, out conn );
		}
		
		/// <summary>
		/// Delete the session
		/// </summary>
		/// <param name="strSession"></param>
		/// <returns></returns>
		public static int RemoveSessionToken(VaultSqlConn conn, string strSession)
		{
		    int nRetVal = VaultLib.Vault.erGeneric;
		    bool bConnInThisFunc = false;

		    // A connection opened here is closed here. A connection the caller passes in is left
		    // open and in the caller's hands.
		    if (conn == null) 
		    {
		    	bConnInThisFunc = true;
		    	nRetVal = GetOpenSqlConn(out conn);
		    }
		    else
		    {
		    	nRetVal = Vault.erOK;
		    }
		    if (nRetVal == VaultLib.Vault.erOK)
		    {
			// 1105 means the transaction could not be started and 1100 means the commit failed.
			// Any result other than OK rolls the transaction back.
			if ( conn.BeginTransaction( IsolationLevel.ReadUncommitted ) == false )
			{
				nRetVal = 1105;
			}
			else
			{
				try
				{
					nRetVal = VaultLib.Vault.erGeneric;
					nRetVal = VaultSqlSystem.DeleteSession(conn, strSession);
				}
				finally
				{
				    if (nRetVal == Vault.erOK)
				    {
					if ( conn.CommitTransaction() == false )
					{
					    nRetVal = 1100;
					}
				    }
				    else
				    {
					conn.RollbackTransaction();
				    }
				}
			}
			if (bConnInThisFunc)
			{
			    conn.CloseConn();
			}
		    }
		    return nRetVal;
		}
		
		/// <summary>
		/// Cleans up any sessions that are more than an hour old.
		/// Called every time a new session object is created.
		/// </summary>
		/// <returns></returns>
		public static int CleanSessions()
		{
		    VaultSqlConn sqlConn = null;
		    int nRetVal = GetOpenSqlConn(out sqlConn);
		    if (nRetVal == Vault.erOK)
		    {
		    	if (sqlConn.BeginTransaction(IsolationLevel.ReadUncommitted) == true)
		   	{
			   	nRetVal = VaultSqlSystem.CleanSessions( sqlConn );
			    	if (nRetVal == Vault.erOK)
			    	{
					    if ( sqlConn.CommitTransaction() == false )
					    {
						nRetVal = 1100;
					    }
			    	}
			    	else
			    	{
				    	sqlConn.RollbackTransaction();
			    	}
		    	}
		    	sqlConn.CloseConn();
		    }
		    return nRetVal;
		}

		/// <summary>
		/// Clean up login attempt rows in the database.
		/// </summary>
		/// <returns></returns>
		public static int CleanLoginAttempts(string strLogin)
		{
		    VaultSqlConn sqlConn = null;
		    int nRetVal = GetOpenSqlConn(out sqlConn);
		    if (nRetVal == Vault.erOK)
		    {
		    	if (sqlConn.BeginTransaction() == true)
		   	{
			   	nRetVal = VaultSqlSystem.CleanLoginAttempts(sqlConn, strLogin);
			    	if (nRetVal == Vault.erOK)
			    	{
					    if ( sqlConn.CommitTransaction() == false )
					    {
						nRetVal = 1100;
					    }
			    	}
			    	else
			    	{
				    	sqlConn.RollbackTransaction();
			    	}
		    	}
		    	sqlConn.CloseConn();
		    }
		    return nRetVal;
		}

		/// <summary>
		/// Get the first external user.
		/// </summary>
		/// <returns></returns>
		public static int GetExternalUserID()
		{
			VaultSqlConn sqlConn;
			int nRetVal = GetOpenSqlConn(out sqlConn);
			int nUserID;
			if (nRetVal == Vault.erOK)
			{
				try
				{
					nUserID = VaultSqlSystem.GetExternalUserID(sqlConn);
				}
				finally
				{
					sqlConn.CloseConn();
				}
			}
			else
			{
				return 0;
			}
			return nUserID;
		}

		/// <summary>
		/// Get the upgrade history from the database.
		/// </summary>
		/// <returns></returns>
		public static int GetDatabaseUpgradeHistory(ref ArrayList upgradeEntries)
		{
		    VaultSqlConn sqlConn = null;
		    int nRetVal = GetOpenSqlConn(out sqlConn);
		    if (nRetVal == Vault.erOK)
		    {
		   	nRetVal = VaultSqlSystem.GetDatabaseUpgradeHistory( sqlConn, ref upgradeEntries );
		        sqlConn.CloseConn();
		    }
		    return nRetVal;
		}
		
		/// <summary>
		/// Clean up cached objects from session
		/// </summary>
		/// <param name="ss"></param>
		public static void CleanupSessionStorage(HttpSessionState ss)
		{
			if (ss != null)
			{
				Hashtable htH = (Hashtable)ss["HistoryQueries"];
				if (htH != null)
				{
					lock (htH)
					{
						htH.Clear();
					}
				}
			}
		}
	    
		/// <summary>
		/// Get the number of changesets between full trees are saved.
		/// </summary>
		/// <returns></returns>
		public static long GetSaveFullTreeInterval()
		{
			// This reads an int and widens it to long; values outside 0..1000000000 fall back to
			// 2000.
			return GetApplicationSettingInt("SaveFullTreeInterval", false, 2000, true, 0, 1000000000);
		}

		/// <summary>
		/// Get whether we do a check of the CRCs on file merges.
		/// </summary>
		/// <returns></returns>
		public static bool GetVerifyTreeIntegrity()
		{
			return GetApplicationSettingBool("VerifyTreeIntegrity", false, false);
		}

		/// <summary>
		/// Get the batch size for client checks.
		/// </summary>
		/// <returns></returns>
		public static int GetFileCheckBatchSize()
		{
			return GetApplicationSettingInt("GetFileCheckBatchSize", false, 250, true, 0, 1000000);
		}

		/// <summary>
		/// Get the caching strategy (0 = none, 1 = full trees only, 2 = medium,  level 3 =  impractical. Changesets with paths that are too long
		/// get cached.
		/// </summary>
		/// <returns></returns>
		public static int GetCachingStrategy()
		{
			VaultServerOptions vsOpts = GetServerOptions();
			return vsOpts.CacheLevel;
		}

			/// <summary>
		/// Get the name of the log file in SGLogEvents.resx
		/// </summary>
		/// <returns></returns>
		public static string GetLogFileName()
		{
			return GetLogEvent("LogFileName");
		}

		/// <summary>
		/// Get name of the current user and their user ID.
		/// </summary>
		/// <param name="nUserID">User ID</param>
		/// <param name="strUserLogin">Login of current user</param>
		/// <returns></returns>
		public static bool GetSessionUserInfo(out int nUserID, out string strUserLogin)
		{
			bool bRetVal = false;
			nUserID = 0;
			strUserLogin = String.Empty;
			VaultUser vu = null;
			try
			{
				// Any failure reading the current login info is treated as "no user" and returns
				// false.
				vu = VaultLoginInfo.Current.LoginVaultUser;
			}
			catch
			{
			}
			if (vu != null)
			{
				nUserID = vu.UserID;
				strUserLogin = vu.Login;
				bRetVal = true;
			}
			return bRetVal;
		}

		/// <summary>
		/// Get the user id of the logged in user. Throws VaultSoapException if it can't get it.
		/// </summary>
		/// <returns></returns>
		public static int GetSessionUserID()
		{
			int userID = -1;
			try 
			{
				userID = VaultLoginInfo.Current.LoginVaultUser.UserID;
			}
			catch
			{
			}
			// A failure to read the user id leaves it at -1, which becomes error 1011.
			if (userID == -1)
			{
				throw new VaultSoapException(1011);
			}
			return userID;
		}

		/// <summary>
		/// Get login of the logged in user. Returns an empty string if it can't get the login.
		/// </summary>
		/// <returns></returns>
		public static string GetLogin()
		{
			string login = String.Empty;
			try 
			{
				login = VaultLoginInfo.Current.Login;
			}
			catch
			{
			}
			return login;
		}

		 /// <summary>
		 /// Returns the DB I/O Buffer size.
		 /// </summary>
		 /// <returns></returns>
		public static int GetDBBufferSize()
		{
			VaultServerOptions vsOpts = GetServerOptions();
			return vsOpts.DatabaseBufferSizeBytes;
		}

		/// <summary>
		/// Returns the web client buffer size. This number is supplied in KB, but is returned in bytes.
		/// </summary>
		/// <returns></returns>
		public static int GetWebBufferSize()
		{
			// The setting is in kb, return in bytes.
			return GetApplicationSettingInt("WebBufferSizeBytes", false, 8, true, 1, 1024) * 1024;
		}

		/// <summary>
		/// Returns the set number of changesets required to retrieve a repository.
		/// </summary>
		/// <returns></returns>
		public static int GetChainLimit()
		{
			return GetApplicationSettingInt("ChainLimit", false, 20, true, 1, 100);
		}

		/// <summary>
		/// Get the full text threshhold, in Kbytes
		/// </summary>
		/// <returns></returns>
		public static int GetFullTextThreshold()
		{
			return GetApplicationSettingInt("FullText", false, 50, true, 1, 100000);
		}

		/// <summary>
		/// Return the working folder specified in the registry.
		/// If it isn't there, return the location appointed by the environment.
		/// </summary>
		/// <returns></returns>
		public static string GetWorkingFolder()
		{
			string strWorkingFolder = null;
			VaultServerOptions vsOpts = GetServerOptions();
			if (vsOpts != null)
			{
				strWorkingFolder = vsOpts.WorkingDirectory;
			}

			if ((strWorkingFolder == null) || (strWorkingFolder.Length == 0))
			{
				// Use the temp directory
				try
				{
					strWorkingFolder = Path.GetTempPath();
				}
				catch
				{
					strWorkingFolder = null;
				}
			}
			return strWorkingFolder;
		}

		/// <summary>
		/// Get the log file location.
		/// </summary>
		/// <returns></returns>
		public static string GetLogFileFolder()
		{
			VaultServerOptions vsOpts = GetServerOptions();
			return vsOpts.LogFilePath;
		}

		/// <summary>
		/// A full path + file name of a file in the working folder.
		/// </summary>
		/// <param name="strExt">File extension</param>
		/// <returns>A Fully qualified path+file name.</returns>
		public static string GetTempFileName(string strExt)
		{
			return GetTempFileName(strExt,null);
		}

		/// <summary>
		/// A full path + file name of a file in the working folder.
		/// </summary>
		/// <param name="strExt">Extension of filename to generate.</param>
		/// <param name="directory">
		/// Directory to generate file in.  Uses working directory if null
		/// </param>
		/// <returns>A Fully qualified path+file name.</returns>
		public static string GetTempFileName(string strExt, string directory)
		{
			string strFileName = null;
			bool bUniqueFile = false;
			int nIters = 0;
			if (strExt == null)
			{
				strExt = GetResourceString("VaultFileExtension");
			}
			string strWorkingFolder=null;
			if(directory==null)
				strWorkingFolder = GetWorkingFolder();
			else
				strWorkingFolder = directory;
			if (strWorkingFolder != null)
            {
				// let's make a temp file for results, trying up to 50 times
				while (!bUniqueFile && nIters++ < 50)
				{
					do
					{
						strFileName = Path.Combine(strWorkingFolder, String.Format("{0}.{1}", System.Guid.NewGuid().ToString(), strExt));
						// it is super unlikely that this file name already exists,
						// but let's make sure.
						bUniqueFile = !File.Exists(strFileName);
					}
					while (!bUniqueFile && nIters++ < 50);

					FileStream fsTempResults = null;
					try
					{
						// the file.create() method truncates existing file.
						// if the file exists and is open, an IOException is thrown
						fsTempResults = File.Create(strFileName);
						fsTempResults.Close();
					}
					catch (Exception)
					{
						// the file is being used perhaps by administrator delete query caching
						bUniqueFile = false;
					}
				}
			}
			return strFileName;
		}

		/// <summary>
		/// A full path directory name is the working directory.
		/// </summary>
		/// <returns>A Fully qualified path+file name.</returns>
		public static string GetTempDirectory()
		{
			string strFileName = null;
			bool bUniqueFile = false;
			int nIters = 0;
			string strWorkingFolder = GetWorkingFolder();
			if (strWorkingFolder != null)
			{
				// let's make a temp directory, trying up to 50 times
				while (!bUniqueFile && nIters++ < 50)
				{
					do
					{
						strFileName = Path.Combine(strWorkingFolder, 
							String.Format("{0}.{1}", 
							"VaultTemp",
							System.Guid.NewGuid().ToString()));
						// it is super unlikely that this directory already exists,
						// but let's make sure.
						bUniqueFile = !Directory.Exists(strFileName);
					}
					while (!bUniqueFile && nIters++ < 50);

					try
					{
						Directory.CreateDirectory(strFileName);
					}
					catch (Exception)
					{
						bUniqueFile = false;
					}
				}
			}
			return strFileName;
		}

		/// <summary>
		/// Take an absolute path and parse it into the parent path name
		/// and the item name.  This function assumes the format of the path as "/folder/subfolder/item".
		/// </summary>
		/// <param name="strAbs"></param>
		/// <param name="strPath"></param>
		/// <param name="strItem"></param>
		public static void ParseAbsoluteName(string strAbs, out string strPath, out string strItem)
		{
			bool bRetVal = false;
			strPath = strItem = null;

			if (strAbs != null && strAbs.Length > 0)
			{
				// One trailing '/' is dropped first, so "/a/b/" splits into "/a" and "b". A path
				// directly under the root, such as "/b", gives an empty parent path and throws.
				if (strAbs.EndsWith('/'.ToString()))
				{
					// trim off the last '/' if it ends with one.
					strAbs = strAbs.Remove(strAbs.Length-1, 1);
				}
				int lastSep = strAbs.LastIndexOf('/');
				if (lastSep != -1)
				{
					strPath = strAbs.Substring(0, lastSep);
					strItem = strAbs.Substring(lastSep+1);
					bRetVal = strPath.Length > 0 && strItem.Length > 0;
				}
			}
			if (!bRetVal)
			{
				throw new VaultParseException(Vault.erBadAbsoluteName, strAbs);
			}
		}

		/// <summary>
		/// Check the locally-stored file with the CRC that was passed in.
		/// Return Vault.erOK if they are identical, otherwise return the error code.
		/// </summary>
		/// <param name="strFileName"></param>
		/// <param name="nCRC"></param>
		/// <param name="nFileLen"></param>
		/// <returns></returns>
		public static int CheckFileStats(string strFileName, uint nCRC, long nFileLen)
		{
			int nRetVal = Vault.erOK;
			if (File.Exists(strFileName))
			{
				FileCRC32 crc = new FileCRC32();
				// The CRC is compared before the length. A file that differs in both is reported
				// as a CRC mismatch.
				if (crc.GetCRC(strFileName) == nCRC)
				{	
					FileInfo fiCRC = new FileInfo(strFileName);
					if (fiCRC.Length != nFileLen)
					{
						nRetVal = Vault.erFileVerifyLength;
					}
				}
				else
				{
					nRetVal = Vault.erFileVerifyCRC;
				}
			}
			else
			{
				nRetVal = Vault.erFileVerifyNoFile;
			}
			return nRetVal;
		}

		/// <summary>
		/// Load the invalid chars specified by the resource item.
		/// </summary>
		/// <returns></returns>
		public static char[] LoadInvalidChars(string strResourceItem)
		{
			char [] achRetVal = null;
			string strResource = GetResourceString(strResourceItem);
			if (strResource != null)
			{
				int nLen = strResource.Length;
				if (nLen > 0)
				{
					achRetVal = new char[nLen];
					for (int i=0; i<nLen; i++)
					{
						achRetVal[i] = strResource[i];
					}						
				}
			}
			return achRetVal;
		}

		/// <summary>
		/// Returns an array of invalid characters in a file or folder name
		/// </summary>
		/// <returns></returns>
		public static char[] GetInvalidFileFolderChars()
		{
			char [] achRetVal = (char [])VaultServiceBase.ApplicationState.Instance["InvalidFileFolderChars"];
			if (achRetVal == null)
			{
				achRetVal = LoadInvalidChars("InvalidFileFolderChars");

			}
			return achRetVal;
		}

		/// <summary>
		/// Returns an array of invalid characters in a user name
		/// </summary>
		/// <returns></returns>
		public static char[] GetInvalidUserChars()
		{
			char [] achRetVal = (char [])VaultServiceBase.ApplicationState.Instance["InvalidUserChars"];
			if (achRetVal == null)
			{
				achRetVal = LoadInvalidChars("InvalidUserChars");
			}
			return achRetVal;
		}

		/// <summary>
		/// Returns the the culture info object that is used for the Vault server
		/// </summary>
		/// <returns></returns>
		public static CultureInfo GetCultureInfo()
		{
		    return (CultureInfo)ApplicationState.Instance[ "CultureInfo" ];
		}

		public static int GetRSAKey(ref string strKey)
		{
			int nRetVal = Vault.erGeneric;
			// The cached key is used only if it is non-empty. Otherwise it is loaded from the
			// database and cached, but only when the load succeeds.
			HybridDictionary hybridDictionary = (HybridDictionary)ApplicationState.Instance["AppServerSettings"];
			strKey = (string)hybridDictionary["RSAKey"];
			if (strKey != null && strKey.Length > 0)
			{
				nRetVal = Vault.erOK;
			}
			else
			{
				VaultSqlConn sqlConn = null;
				nRetVal = GetOpenSqlConn(out sqlConn);
				if (nRetVal == Vault.erOK)
				{
					try
					{
						nRetVal = VaultSqlSystem.GetRSAKey(sqlConn, ref strKey);
					}
					catch (VaultDbException vde)
					{
						// The database exception is passed on to the caller; the finally block
						// still closes the connection first.
						throw vde;
					}
					finally
					{
						sqlConn.CloseConn();
					}
					if (nRetVal == Vault.erOK)
					{
						lock(hybridDictionary)
						{ 
							hybridDictionary["RSAKey"] = strKey;
						}
					}
				}
			}
			return nRetVal;
		}

		/// <summary>
		/// Get the Vault tree manager
		/// </summary>
		/// <returns></returns>
		public static VaultTreeManager GetTreeManager()
		{
			return (VaultTreeManager)ApplicationState.Instance["TreeManager"];
		}

		public static void GetCurrentTree(VaultSqlConn conn, int nRepID, ref VaultRepository rep)
		{
			VaultTreeManager tm = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
			tm.GetCurrentTree(conn, nRepID, out rep);
		}

		public static string GetLocalMachineRegistryString(string strSubKey, string strValue)
		{
			string foundValue = null;
			Microsoft.Win32.RegistryKey rkSubKey=null;
			try
			{
				rkSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubKey);
			}
			catch
			{
			}
			if (rkSubKey != null)
			{
				try
				{
					foundValue = (string)rkSubKey.GetValue(strValue);
				}
				catch
				{
				}
				rkSubKey.Close();
			}
			return foundValue;

		}

		public static string GetVaultRegistryString(string strValue)
		{
			return GetLocalMachineRegistryString(GetResourceString("RegistrySystemKey"), strValue);
		}

		/// <summary>
		/// Refresh the licenses.
		/// </summary>
		/// <returns></returns>
		public static int RefreshLicenses()
		{
			VaultStringColl vsSerials;
			int nRetVal = VaultAdminServiceAPI.GetSerialNums(out vsSerials);
			if (nRetVal == Vault.erOK)
			{
				ApplicationState.Instance["SimpleSerials"] = vsSerials;
			}
			return nRetVal;
		}

		/// <summary>
		/// Generate a unique nonce value.
		/// </summary>
		/// <returns></returns>
		protected static string GenerateNonce()
		{
			int i,j,nSpotsToFill;
			char[] achRandom = null;

			// Get some strong randomness
			string sh = Convert.ToString(System.Guid.NewGuid().ToString().GetHashCode());
			RandomNumberGenerator s = RandomNumberGenerator.Create();
			string shuffler = GetVaultRegistryString(GetResourceString("RegsitryCryptoKey"));
			if (shuffler != null)
			{
				achRandom = shuffler.ToCharArray();
				Array.Reverse(achRandom);
				shuffler = new string(achRandom);
			}
			else
			{
				shuffler = "SHUFFLE_KEY_PLACEHOLDER";
			}
			int l = shuffler.Length;
			string dateString = DateTime.UtcNow.ToString();
			achRandom = dateString.ToCharArray();
			// Random positions, about half as many as the date string's length, are overwritten
			// with characters from the reversed shuffler. Positions can repeat, so fewer than half
			// may change.
			for (i=0, j = 0, nSpotsToFill = dateString.Length; i<(nSpotsToFill/2); i++)
			{
				j = NextRandom(s) % nSpotsToFill;
				achRandom[j] = shuffler[NextRandom(s) % l];

			}
			dateString = new string(achRandom);
			l = sh.Length;
			int m = dateString.Length;
			StringBuilder sb = new StringBuilder(l+m);
			// The hash digits and the changed date characters are interleaved one by one;
			// whichever string is longer adds its remaining characters at the end.
			for (i=0, j=0; i<l || j<m; i++, j++)
			{
				if (i<l && j < m)
				{
					sb.AppendFormat("{0}{1}", sh[i], dateString[j]);
				}
				else if (i<l)
				{
					sb.Append(sh[i]);
				}
				else if (j<m)
				{
					sb.Append(dateString[j]);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Get a non-negative random number from a cryptographic generator.
		/// </summary>
		/// <param name="rng"></param>
		/// <returns></returns>
		private static int NextRandom(RandomNumberGenerator rng)
		{
			byte[] abRandom = new byte[4];
			rng.GetBytes(abRandom);
			// Masking the sign bit keeps the result at zero or above, so the modulo operations in
			// the caller give valid indexes.
			return BitConverter.ToInt32(abRandom, 0) & 0x7FFFFFFF;
		}

		private static object _lockInvalidateNotificationAuthTicket = new object();
		
		/// <summary>
		/// Login main function.
		/// </summary>
		/// <param name="allowwebonlyusers"></param>
		/// <param name="strHostname"></param>
		/// <param name="strLogin"></param>
		/// <param name="strPassword"></param>
		/// <param name="strRMKey"></param>
		/// <param name="strAuthToken"></param>
		/// <returns></returns>
		public static int DoLogin(bool allowwebonlyusers, bool bAdminLogin, HttpSessionState hss,
			string strHostname,
			string strLogin,
			string strPassword,
			string strRMKey, ref string strAuthToken)
		{
			return DoLogin(allowwebonlyusers, bAdminLogin, hss, strHostname, strLogin, strPassword, strRMKey, ref strAuthToken, null);
		}
		
		public static int DoLogin(bool allowwebonlyusers, bool bAdminLogin, HttpSessionState hss,
			string strHostname,
			string strLogin,
			string strPassword,
			string strRMKey, ref string strAuthToken, string strDomain)
		{
			int nRetVal = Vault.erGeneric;

			// Get the number of times they've tried.
			int nAttempts = (int)hss["LoginAttempts"];
			if (nAttempts < 1000)
			{
				nAttempts++;	// we don't need more than 1000 for the DB call.
			}
			string strLogEvent = null;
			string strPWD = null;
			// Decrypt the password.
			if (strRMKey != null)
			{
				strPWD = VaultUserCrypt.DecryptPassword(strPassword, strRMKey);
			}
			else
			{
				strPWD = strPassword;
			}
			// The login name and host name are stored on the session info before validation, so
			// they are recorded even for attempts that fail the checks below.
			VaultLoginInfo vli = (VaultLoginInfo)hss["SessionLoginInfo"];
			if (vli != null)
			{
				vli.Login = strLogin;
				vli.LoginHostname = strHostname;
			}
			// Validate the given parameters.
			if (strHostname == null || strHostname.Length == 0)
			{
				nRetVal = Vault.erBadHostname;
				strLogEvent = GetLogEvent("LoginFailed") + " " + GetErrorString(nRetVal);
				LogMessage(VaultLogEntryType.Error, strLogEvent);
				return nRetVal;
			}
			if (strLogin == null || strLogin.Length == 0 || strPWD == null)
			{
				// An empty login gives the invalid-user code. A login that is present but has a
				// null password (for example, when decryption returned null) gives 1002.
				nRetVal = ((strLogin == null || strLogin.Length == 0) ? Vault.erInvalidUser : 1002);
				strLogEvent = GetLogEvent("LoginFailed") + " " + GetErrorString(nRetVal);
				LogMessage(VaultLogEntryType.Error, strLogEvent);
				return nRetVal;
			}

			// Connect to the DB.
			VaultSqlConn sqlConn = null;
			nRetVal = GetOpenSqlConn(out sqlConn);
			if (nRetVal == Vault.erOK)
			{
				// We're connected.  Let's try the login.  
				VaultUser vuCurrent = null;
				string strAuthTokenPlusNonce = (string)hss["LoginToken"];
				int nTime;
				try
				{
					nTime = -1;
					nRetVal = VaultServiceAPI.Login(sqlConn, allowwebonlyusers, strLogin, strPWD, strHostname, hss.SessionID, strDomain, ref strAuthToken, out vuCurrent, out nTime);
					// The database may report its own attempt count in nTime. The larger of that
					// and the session count drives the delay, so starting a fresh session does not
					// reset the delay while the database still remembers the failures.
					nAttempts = Math.Max(nTime,nAttempts);
				}
				catch (VaultDbException vde)
				{
					// A database exception ends the login here. The connection is closed first and
					// the attempt counter is not updated.
					sqlConn.CloseConn();
					return vde.StatusCode;
				}
				if (nRetVal == Vault.erOK || nRetVal == Vault.erPasswordNeedsReset)
				{
					hss["SessionToken"] = strAuthToken;
					hss["SessionLastMod"] = new DateTime(DateTime.UtcNow.Ticks);
					// This uses vli without checking it for null. A session that has no
					// "SessionLoginInfo" entry fails here, after the token has already been stored
					// in the session.
					vli.LoginVaultUser = vuCurrent;
					hss["SessionLoginInfo"] = vli;
					
					if (bAdminLogin)
					{
						bool bIsAdmin = false;
						try
						{
							bIsAdmin = VaultAdminSQL.CheckAdmin(sqlConn, vuCurrent.UserID);
						}
						catch
						{
							sqlConn.CloseConn();
							nRetVal = Vault.erNotAdmin;
							strLogEvent = GetLogEvent("LoginFailed") + " " + GetErrorString(nRetVal);
							LogMessage(VaultLogEntryType.Error, strLogEvent);
							return nRetVal;
						}
						if (bIsAdmin)
						{
							nRetVal = Vault.erOK;
							hss["SessionAdmin"] = true;
						}
						else
						{
							nRetVal = Vault.erNotAdmin;
							strLogEvent = GetLogEvent("LoginFailed") + " " + GetErrorString(nRetVal);
							LogMessage(VaultLogEntryType.Error, strLogEvent);
							try
							{
								VaultServiceAPI.CleanUpSession(hss);
							}
							catch (VaultDbException e2)
							{
								nRetVal = e2.StatusCode;
								strLogEvent = GetLogEvent("LoginFailed") + " " + GetErrorString(nRetVal);
								LogMessage(VaultLogEntryType.Error, strLogEvent);
							}
							finally
							{
								sqlConn.CloseConn();
							}
							return nRetVal;
						}
					}
					strLogEvent = GetLogEvent("Login");
					LogMessage(VaultLogEntryType.Information, strLogEvent);
				}
				sqlConn.CloseConn();
			}

			// A password that needs a reset still counts as a successful login, so the attempt
			// counter is cleared for it as well.
			if (nRetVal == Vault.erOK || nRetVal == Vault.erPasswordNeedsReset)
			{
				hss["LoginAttempts"] = 0;
			}
			else
			{
				// A false login is reported as an invalid user, so the caller gets the same code
				// for a bad user name and for a bad password.
				if (nRetVal == Vault.erFalseLogin)
				{
					nRetVal = Vault.erInvalidUser;
				}
				int nDelayThreshold = 10;
				int nDelayMillis = 30000;
				// Overwrite defaults with the server options.
				VaultServerOptions vsOpts = GetServerOptions();
				if (vsOpts != null)
				{
					nDelayThreshold = vsOpts.DelayThreshold;
					nDelayMillis = vsOpts.DelayMillis;
				}
				// Set the # of times they've attempted this.
				hss["LoginAttempts"] =  (int) nAttempts;
				// The delay applies only when the threshold is positive and the count is above it.
				// With the defaults (10 and 30000), the 11th failed attempt and every later one
				// holds this request thread for 30 seconds before the error is returned. A
				// threshold of 0 or less turns the delay off.
				if (nDelayThreshold > 0 && nAttempts > nDelayThreshold)
				{
					System.Threading.Thread.Sleep(nDelayMillis);
				}
				return nRetVal;
			}
			return nRetVal;
		}

		/// <summary>
		/// Do the nasty bits of logging out.
		/// </summary>
		/// <param name="hss"></param>
		/// <returns></returns>
		public static int DoLogout(HttpSessionState hss, bool bFromWebClient)
		{
			int nRetVal = 1005;
			string strLogEvent = null;
			try
			{
				// Get the data before cleanup clears the data first!
				int nUserID = 0;
				string strUserLogin = string.Empty;
				GetSessionUserInfo(out nUserID, out strUserLogin);

				strLogEvent = GetLogEvent("Logout");
				LogMessage(VaultLogEntryType.Information, strLogEvent);
				nRetVal = VaultServiceAPI.CleanUpSession(hss);

				// The logout trigger event is queued only after cleanup succeeds. A database
				// failure during cleanup is rethrown as a SOAP exception, and in that case the
				// session is not abandoned.
				GenerateEventTriggerPlugins(new VaultTriggerEventLogout(bFromWebClient ? VaultTriggerEvent.SourceType.Web : VaultTriggerEvent.SourceType.Client, nUserID, strUserLogin));
			}
			catch (VaultDbException vde)
			{
				strLogEvent = GetLogEvent("LogoutFailed") + " " + GetErrorString(vde.StatusCode);
				LogMessage(VaultLogEntryType.Error, strLogEvent);
				throw new VaultSoapException(vde.StatusCode);
			}
			// Abandon runs last, once the event data has been captured and cleanup has finished.
			hss.Abandon();
			return nRetVal;
		}

		/// <summary>
		/// Given a repository-object and a set of hints, update the xml
		/// shared folders in the repository, removing old ones.
		/// </summary>
		/// <param name="rep"></param>
		/// <param name="hshHints"></param>
		public static void UpdateSharesFromHints(VaultRepository rep, VaultShareHints hshHints)
		{
			if (rep.SharedItems != null && rep.SharedItems.Count > 0 && hshHints != null && hshHints.Count > 0)
			{
				ArrayList arRemovedObjs = new ArrayList();
				Hashtable hshObjIDs = hshHints.GetObjIDs();
				foreach (VaultShareFolderEntry vfoldEntry in rep.SharedItems.Values)
				{
					if (!hshObjIDs.ContainsKey(vfoldEntry.ID))
					{
						arRemovedObjs.Add(vfoldEntry.ID);
					}
				}
				if (arRemovedObjs.Count > 0)
				{
					int nRemoved;
					int nCountRemoved = arRemovedObjs.Count;
					for (nRemoved = 0; nRemoved<nCountRemoved; nRemoved++)
					{
						rep.SharedItems.Remove((long)arRemovedObjs[nRemoved]);
					}
				}
			}
		}

		/// <summary>
		/// Get the public key.
		/// </summary>
		/// <param name="publicKey"></param>
		/// <param name="exponent"></param>
		/// <returns></returns>
		public static int GetPublicKey(ref byte[] publicKey, ref byte[] exponent)
		{
			int nRetVal = 0;
			RSACryptoServiceProvider csp = null;
			try
			{
				// If the first attempt fails, a machine key file is deleted and the provider is
				// created once more. Only a failure of that second attempt returns erCrypt.
				csp = VaultRSACryptoFactory.CreateRSACryptoServiceProvider(true, -1);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				LogException(ex);

				string pathProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				// This throws if the folder is missing, and fileGuessed[0] below throws if no file
				// matches. Neither case is caught here.
				string[] fileGuessed = Directory.GetFiles(System.IO.Path.Combine(pathProgramData, @"Microsoft\Crypto\RSA\MachineKeys"), "edb3f753ca89beb7d17f32a80a447d75_*");
			
				LogMessage(VaultLogEntryType.Error, "Deleting current crypto file "+fileGuessed[0]);
				try 
				{
					File.Delete(fileGuessed[0]);
				}
				catch (Exception ex2)
				{
					LogMessage(VaultLogEntryType.Error, "Failed to delete crypto key.  Make sure that the "+System.Security.Principal.WindowsIdentity.GetCurrent().Name+" account has full control of the %ALLUSERSPROFILE%\\Application Data\\Microsoft\\Crypto\\RSA\\MachineKeys directory and all of the files in it.  "+ex2.Message);
				}

				try 
				{
					csp = VaultRSACryptoFactory.CreateRSACryptoServiceProvider(true, -1);
				}
				catch (System.Security.Cryptography.CryptographicException ex2)
				{
					LogException(ex2);
					nRetVal = Vault.erCrypt;
				}
			}
			if (csp != null)
			{
				try
				{
					// Passing false exports only the public parts, the modulus and the exponent.
					RSAParameters rsap = csp.ExportParameters(false);
					publicKey = rsap.Modulus;
					exponent = rsap.Exponent;
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					LogException(ex);
					nRetVal = Vault.erCrypt;
				}
			}
			return nRetVal;
		}
		
		/// <summary>
		/// Invalidate the notification authentication ticket
		/// </summary>
		/// <param name="strAuthTicket"></param>
		public static void InvalidateNotificationAuthTicket( string strAuthTicket )
		{
		    LogMessage( VaultLogEntryType.Warning, "Invalidating Notification Auth Ticket." );
		    VaultSqlConn sqlConn = null;
		    // The return code is ignored here. After a failed open, GetOpenSqlConn always leaves
		    // conn null, so the null check below is what detects the failure.
		    GetOpenSqlConn( out sqlConn );
		    if ( sqlConn != null )
		    {
		    	object[] arrParams = new object[2];
		    	arrParams[0] = sqlConn;
		    	arrParams[1] = strAuthTicket;
		    	// The open connection is handed over to the worker thread, which now owns it and
		    	// must close it. This method returns without waiting for the work to finish.
		    	ThreadPool.QueueUserWorkItem( new WaitCallback( InvalidateNotificationAuthTicketsProc ), arrParams );
		    }
		    else
		    {
		    	LogMessage( VaultLogEntryType.Error, string.Format( GetResourceString("InvalidateNotificationTicketDBConnectionFailure"), GetErrorString((int)Vault.VaultErrorCode.DbUnableOpenConnection) ) );
		    }
		}
		
		public static int GetPluginURLs( VaultSqlConn connURL, string strPluginName, bool bOnlyGetActiveURLs, out List<string> listPluginURLs )
		{
			listPluginURLs = new List<string>();
			VaultSqlConn sqlConn = connURL;
			// If the caller passes no connection, one is opened here and closed below. A
			// connection the caller passes in is never closed by this method.
			if (sqlConn == null)
			{
				GetOpenSqlConn( out sqlConn );
			}
			int nRet = (int)Vault.VaultErrorCode.DbUnableOpenConnection;
			
			if (sqlConn != null)
			{
				List<VaultPluginLib.VaultPluginInfo> listPluginInfo = new List<VaultPluginLib.VaultPluginInfo>();
				nRet = (int)VaultSqlSCC.GetPluginsByName( sqlConn, strPluginName, false, out listPluginInfo );
				if ( nRet == (int)Vault.VaultErrorCode.AllOK )
				{
					foreach ( VaultPluginLib.VaultPluginInfo vpi in listPluginInfo )
					{
						if ( vpi.Active && !String.IsNullOrEmpty(vpi.URL) )
						{
							listPluginURLs.Add( vpi.URL );
						}
					}
				}
			}
			if ( connURL == null && sqlConn != null )
		    	{
		    		sqlConn.CloseConn();
		    	}
		    return nRet;
		}

		/// <summary>
		/// Invalidate the notification authentication ticket for this string
		/// at every notification plugin.
		/// </summary>
		/// <param name="o">An array of objects holding the database connection and the auth ticket.</param>
		private static void InvalidateNotificationAuthTicketsProc( object o )
		{
		    // The lock makes queued invalidations run one at a time, so at most one batch of calls
		    // to the notification plugins is in progress at any moment.
		    lock( _lockInvalidateNotificationAuthTicket )
		    {
			VaultSqlConn sqlConn = null;
			string strAuthTicket = string.Empty;
			Guid gidToken = GetSecurityToken();
			try
			{
				object[] arrParams = (object[])o;
				if (arrParams != null)
				{
					sqlConn = (VaultSqlConn)arrParams[0];
					strAuthTicket = (string)arrParams[1];
				}
			}
			catch ( Exception e )
			{
				if (sqlConn != null)
				{
					sqlConn.LogMessage( VaultLogEntryType.Error, string.Format( GetResourceString("InvalidateNotificationTicketParamFailure"), e.Message ) );
				}
			}
			List<string> listNotifyURLs = null;
			// This passes a connection, so GetPluginURLs does not close it; the close is done at
			// the end of this method. The bOnlyGetActiveURLs argument is not used by
			// GetPluginURLs: inactive plugins and plugins with an empty URL are always left out.
			if ( GetPluginURLs( sqlConn, "VaultNotifyService.VaultNotifyService", true, out listNotifyURLs ) == (int)Vault.VaultErrorCode.AllOK )
			{	
				foreach ( string strURL in listNotifyURLs )
				{
					try
					{
					    VaultNotifyService.VaultNotifyService vaultNotifyService = new VaultNotifyService.VaultNotifyService();
					    // The timeout is 1800000 ms, which is 30 minutes per plugin. Because of
					    // the lock above, a plugin that does not answer can hold up later
					    // invalidations for that long.
					    vaultNotifyService.Timeout = 1800000; //Wait for server response for 30 min
					    vaultNotifyService.Url = strURL;
					    vaultNotifyService.InvalidateNotificationTicket( gidToken, strAuthTicket );
					}
					catch (Exception)
					{
					}
				}
			}
			if (sqlConn != null)
			{
				sqlConn.CloseConn();
				sqlConn = null;
			}
		    } // lock
		} // InvalidateNotificationAuthTicketsProc
	}
}
