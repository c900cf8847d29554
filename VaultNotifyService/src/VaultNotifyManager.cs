/*
 * Runs one process-wide notification manager. The constructor reads app settings, builds the data
 * store, and starts two loops: one drains the queue filled by Enqueue and hands each trigger event
 * to an idle pool entry on the .NET ThreadPool, and one checks about once a minute whether digest
 * emails are due. The Process*Event methods record events in the data store; ProcessEndTxEvent
 * also walks the repository delta to decide which users saw which path change.
 * ProcessApplicationNotifications and ProcessEmailNotifications turn those results into
 * per-session records and emails, and Authenticate issues the tickets that RetrieveNotifications
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Mail;
using System.Configuration;
using System.IO;
using VaultLib;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientNetLib.ClientService;
using VaultPluginLib;

namespace VaultNotifyService
{
    /// <summary>
    /// Class that handles the activities of the DorlaRen Notification Service/Manager
    /// </summary>
    public partial class VaultNotifyManager : VaultPluginManagerBase
    {
        #region "Member Data"
        /// <summary>
        /// The single manager instance. GetVaultNotifyManager sets it under a lock the first time
        /// it is asked for, and nothing in this class resets it, so the constructor's two
        /// background threads are started once per process.
        /// </summary>
        private static VaultNotifyManager _instance = null;

        private readonly object _lockInstance = new object();
        /// <summary>
        /// Every database read and write in this class goes through this object. The constructor
        /// assigns it before starting either background thread and before reading the message URL,
        /// so both loops and every public method find it already set.
        /// </summary>
        private IVaultNotifyDataStore _vaultNotifyDataStore = null;

        /// <summary>
        /// Lock for the incoming event queue. The same object is also the Monitor that the
        /// processing loop waits on and that Enqueue and ShutdownManager pulse, so the queue must
        /// only be touched while holding it.
        /// </summary>
        private readonly object _lockProcessNotificationQueue = new object();
        /// <summary>
        /// Events waiting for a worker, in arrival order. An event that finds no idle worker is put
        /// back at the tail, so under load the order events reach workers can differ from the order
        /// they arrived.
        /// </summary>
        private Queue<VaultTriggerEvent> _qProcessNotifications = new Queue<VaultTriggerEvent>();

        private readonly object _lockSendEmailDigests = new object();
        /// <summary>
        /// Time of day at which digests are sent. Only its hour, minute and second are used.
        /// GetDigestSendTime refreshes it by reference on every periodic check, and until the first
        /// read it holds VaultDate.EmptyDate.
        /// </summary>
        private VaultDateTime _dtSendEmailDigests = VaultDate.EmptyDate();

        /// <summary>
        /// Guards _listWorkerThreadPool and each entry's ThreadState, so that finding an IDLE entry
        /// and marking it BUSY happen as one step and two callers cannot claim the same entry.
        /// </summary>
        private readonly object _lockWorkerThreadPool = new object();
        /// <summary>
        /// Upper bound on pool entries. The constructor overrides it from workerthread_poolsize and
        /// clamps it to 1 through 64.
        /// </summary>
        private int _nThreadPoolSize = 8;   // Default to eight worker threads in the pool
        /// <summary>
        /// Pool entries are never removed from this list; they only move between IDLE and BUSY. Its
        /// Count therefore grows on demand up to _nThreadPoolSize and then stays there.
        /// </summary>
        private List<NotifyServiceProcessWorkerThread> _listWorkerThreadPool = new List<NotifyServiceProcessWorkerThread>();

        /// <summary>
        /// Guards _hashNotifyAuthTickets. GetAuthTicketFromSessionID does not lock, so every caller
        /// takes this lock before calling it.
        /// </summary>
        private readonly object _lockHashAuthorizedTickets = new object();
        /// <summary>
        /// Issued sessions keyed by their ticket string. Each value's AuthTicket equals its key,
        /// because Authenticate builds both from the same new GUID. This is what lets a session ID
        /// found by scanning be turned back into a key for removal.
        /// </summary>
        private Dictionary<string, NotifySessions> _hashNotifyAuthTickets = new Dictionary<string, NotifySessions>();

        /// <summary>
        /// Serializes whole RetrieveNotifications calls. It also guards the refresh of
        /// _strNotifyMsgVaultServerURL that happens inside them.
        /// </summary>
        private readonly object _lockRetrieveNotifications = new object();

        // Access to SCC and WI database connection information.
        VaultConnectString _vNTFYConnString = null;
        /// <summary>
        /// This and its three neighbours are each built from their own app setting with the shared
        /// _crypto. The factory call then receives their ConnectString values in the order notify,
        /// SCC, WI, master.
        /// </summary>
        VaultConnectString _vSCCConnString = null;
        VaultConnectString _vWIConnString = null;
        VaultConnectString _vMSTRConnString = null;

        /// <summary>
        /// Full web service endpoint. The constructor normalizes it to carry a scheme and to end in
        /// VaultService.asmx, and PrepareVaultService assigns it to every service object it
        /// creates.
        /// </summary>
        string _strVaultWebServiceURL = null;
        string _strNotifyMsgVaultServerURL = null;

        string _strVaultServerProxy = null;
        string _strVaultServerProxyUser = null;
        string _strVaultServerProxyPassword = null;
        string _strVaultServerProxyDomain = null;

        /// <summary>
        /// Built once in the constructor. The same instance is handed to every VaultConnectString.
        /// </summary>
        VaultCrypto _crypto = null;

        // This is only used to "authenticate" clients from the admin tool.  This is not the same
        // security token used for communicating with the Vault Server.
        Guid _guidSecurityToken;

        /// <summary>
        /// _strX and _strY are the second and third arguments to the VaultCrypto constructor, after
        /// the registry key name. Changing either changes what every VaultConnectString receives.
        /// </summary>
        string _strX = "NOTIFY_CRYPTO_PASSWORD_PLACEHOLDER";
        string _strY = "NOTIFY_CRYPTO_SALT_PLACEHOLDER";

        #endregion

        /// <summary>
        /// Class representing the security credentials of a user that is logged in and connected 
        /// to a Vault Client and this instance of this web application.
        /// </summary>
        private class NotifySessions
        {
            /// <summary>
            /// IIS session ID of the authorized user.
            /// </summary>
            public string IISSessionID { get; set; }
            /// <summary>
            /// The ticket issued to the authorized user.
            /// </summary>
            public string AuthTicket { get; set; }
            /// <summary>
            /// The Vault repository user ID of the authorized user.
            /// </summary>
            public int UserID { get; set; }

            /// <summary>
            /// The host address of the user that was authorized.  Typically this can be used to
            /// register the host/IP address of the client computer that the user is logged on,
            /// and allow that host/IP access to this web service.
            /// </summary>
            public string ClientUserHostAddress { get; set; }

            /// <summary>
            /// NotifySessions constructor
            /// </summary>
            /// <param name="strIIS">The session ID of the session for an authorized user</param>
            /// <param name="nUserID">The repository user ID of the authorized user</param>
            public NotifySessions(string strIIS, string strClientUserHostAddress, int nUserID, String strAuth)
            {
                // The ticket is stored both here and as the dictionary key. That lets
                // GetAuthTicketFromSessionID go from an IIS session ID back to the key that
                // Authenticate and InvalidateNotificationTicket use.
                IISSessionID = strIIS;
                ClientUserHostAddress = strClientUserHostAddress;
                UserID = nUserID;
                AuthTicket = strAuth;
            }
        }

        /// <summary>
        /// Private constructor to implement singleton of this class.  To retrieve the single
        /// instance of the Notify Plugin Manager, call the static GetVaultNotifyManager() method.
        /// From the client software, a connection must be established using either the anonymous
        /// or security token connection methods exposed to the plugins by the data access
        /// layers in order for the client software to notify this service of events on the
        /// repository.
        /// </summary>
        private VaultNotifyManager()
        {
            #region "Logging configuration"
            // Logging is configured first so that the connection, proxy and startup messages
            // written later in this constructor have somewhere to go.
            VaultLib.SimpleLogger.Log.ConfigureFromAppSettings("vaultnotifyservice");
            #endregion

            #region "VaultCrypto configuration"   

            // Must come before the connection strings, since each VaultConnectString is built with
            // this crypto object.
            _crypto = new VaultLib.VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, _strX, _strY);
            #endregion

            #region "Database connection configuration"
            try
            {
                // The four settings are read in sequence inside one try. If any of them throws,
                // the ones after it keep their null initial values and the failure is only logged.
                _vNTFYConnString = new VaultConnectString(_crypto, ConfigurationManager.AppSettings["sgnotifysql_connectstring"], false);
                _vSCCConnString = new VaultConnectString(_crypto, ConfigurationManager.AppSettings["sgvaultsql_connectstring"], false);
                _vWIConnString = new VaultConnectString(_crypto, ConfigurationManager.AppSettings["sgdragnetsql_connectstring"], false);                    
                _vMSTRConnString = new VaultConnectString(_crypto, ConfigurationManager.AppSettings["sgmastersql_connectstring"], false);
            }
            catch (Exception ex)
            {
                // Logged with a null category, so this message does not depend on the
                // plugin-specific categories used elsewhere in this class.
                VaultLib.SimpleLogger.Log.WriteLine(null,
                    "Failed to configure one of the database connection strings.  Notifications may not be able to provide all event details.", ex);
            }
            #endregion

            #region "Vault Web Service URL"
            string strNotifyServerAddress = null;
            try
            {
                // The lookup is wrapped in a try so that a configuration read failure falls
                // through to the localhost default below.
                strNotifyServerAddress = ConfigurationManager.AppSettings["vault_server"];
            }
            catch { }
            // Both a missing key (null) and an empty value fall back to the local default
            // endpoint.
            if (String.IsNullOrEmpty(strNotifyServerAddress))
            {
                strNotifyServerAddress = "http://127.0.0.1/VaultService";
            }
            if (strNotifyServerAddress.EndsWith(@"/"))
            {
                strNotifyServerAddress = strNotifyServerAddress.Substring(0, strNotifyServerAddress.Length - 1);
            }
            // The uppercase copy is taken before the scheme is added. That is harmless, because
            // adding a prefix never changes how the string ends, which is all the later suffix
            // test looks at.
            String strUpper = strNotifyServerAddress.ToUpper();
            if (!(strUpper.StartsWith("HTTP://") || strUpper.StartsWith("HTTPS://")))    // Check for protocol prefix and use HTTP if not specified 
            {
                strNotifyServerAddress = String.Format("http://{0}", strNotifyServerAddress);
            }
            if (!strUpper.EndsWith("/VAULTSERVICE.ASMX"))
                _strVaultWebServiceURL = String.Format(@"{0}/{1}", strNotifyServerAddress, "VaultService.asmx");
            else
                _strVaultWebServiceURL = strNotifyServerAddress;
            #endregion

            #region "Vault Server Connection Timeout"
            // Get the configured connection timeout, in seconds if specified.
            string strNumSeconds = "720";

            // The timeout is passed to the data store factory as a string and not parsed here.
            // Whatever the setting holds replaces the 720 starting value unless the read itself
            // throws.
            try
            {
                strNumSeconds = ConfigurationManager.AppSettings["sqlcommandtimeout"];
            }
            catch (Exception)
            {
            }
            #endregion

            #region "Create the database access object to retrieve the notifications"
            // Create a database access object to process the notifications.
            _vaultNotifyDataStore = VaultNotifyDataStoreFactory.CreateVaultNotifyDataStore(VaultNotifyDataStoreFactory.VaultNotifyDataStoreType.vndstypeSQLClient
                                                                                          , _vNTFYConnString.ConnectString  
                                                                                          , _vSCCConnString.ConnectString
                                                                                          , _vWIConnString.ConnectString
                                                                                          , _vMSTRConnString.ConnectString
                                                                                          , strNumSeconds);
            #endregion

            #region "Create worker process thread to handle incoming notifications"
            // Create the notification processing worker thread.
            Thread threadProcessNotificationsWorker = new Thread(new ThreadStart(this.NotifyServiceProcessNotificationsProc));
            // Started only after the data store exists, because dispatched work calls into it.
            // This is a foreground thread by default, so it keeps the process alive until
            // _bStopPluginManagerServices ends its loop.
            threadProcessNotificationsWorker.Start();
            #endregion

            #region "Create worker process thread to send email digests"
            // Create the email digest worker thread
            Thread threadProcessEmailDigest = new Thread(new ThreadStart(this.NotifyServiceSendEmailDigests));
            // A second foreground thread for the digest schedule. It shares the flag and the
            // worker pool with the notification loop above.
            threadProcessEmailDigest.Start();
            #endregion

            #region "Create worker thread pool size"
            // Create a pool of worker threads to process request information.
            // This worker thread pool will allow incoming requests to be processed quickly
            // An internal timer in this instance of the worker threads will fetch the
            // request information if necessary.
            try
            {
                // strNumSeconds is reused here for the pool size. A missing key keeps the default
                // 8, and a non-numeric value throws inside Convert.ToInt32 and, being caught,
                // leaves the size unchanged.
                strNumSeconds = ConfigurationManager.AppSettings["workerthread_poolsize"];
                if (strNumSeconds != null)
                {
                    _nThreadPoolSize = Convert.ToInt32(strNumSeconds);
                }
                // Clamping keeps the pool between 1 and 64 entries. For example, 0 becomes 1 and
                // 100 becomes 64.
                if (_nThreadPoolSize < 1)
                    _nThreadPoolSize = 1;
                if (_nThreadPoolSize > 64)
                    _nThreadPoolSize = 64;
            }
            catch (Exception)
            {
            }
            #endregion

            #region "Notification server web site URL"
            // Determine preferred web site URL for notification links
            GetNotifyServerMsgURL(null, out _strNotifyMsgVaultServerURL);

            #endregion

            #region "Web service proxy server information"
            //Retrieve the web proxy server settings
            _strVaultServerProxy =
            _strVaultServerProxyUser =
            _strVaultServerProxyPassword =
            _strVaultServerProxyDomain = string.Empty;
            // The proxy settings are read inside one try. A failure part way through leaves the
            // remaining fields at the empty strings assigned just above.
            try
            {
                // Retrieve the proxy settings from the web service configuration
                string strProxyServer = ConfigurationManager.AppSettings["vault_proxy_server"];
                // Only a non-empty vault_proxy_server turns proxying on. The user, password and
                // domain values are read regardless, but PrepareVaultService ignores them when no
                // proxy address was built.
                if (!string.IsNullOrEmpty(strProxyServer))
                {
                    string strProxyUpper = strProxyServer.ToUpper();
                    if (!(strProxyUpper.StartsWith("HTTP://") || strProxyUpper.StartsWith("HTTPS://")))    // Check for protocol prefix and use HTTP if not specified 
                    {
                        strProxyServer = "http://" + strProxyServer;
                    }
                    string strProxyPort = ConfigurationManager.AppSettings["vault_proxy_port"];
                    if (!string.IsNullOrEmpty(strProxyPort))
                    {
                        _strVaultServerProxy = string.Format("{0}:{1}", strProxyServer, strProxyPort);
                    }
                    else
                    {
                        _strVaultServerProxy = strProxyServer;
                    }
                }

                // These may come back null when their keys are missing. PrepareVaultService treats
                // null and empty alike when it chooses between the credential forms.
                _strVaultServerProxyUser = ConfigurationManager.AppSettings["vault_proxy_user"];
                _strVaultServerProxyPassword = ConfigurationManager.AppSettings["vault_proxy_password"];
                _strVaultServerProxyDomain = ConfigurationManager.AppSettings["vault_proxy_domain"];
            }
            catch (Exception ex)
            {
                VaultLib.SimpleLogger.Log.WriteLine(null,
                    "Failed to retrieve proxy information for the Vault Server.  Notifications may not be generated if a proxy server is configured between the Notification Server and Vault Server.",
                    ex);
            }

            #endregion

            #region "Security Token"
            // GetStringFromAppSettings returns null when SecurityToken is missing, and the Guid
            // constructor throws on null or on badly formed text. Since this line is not in a try,
            // that ends construction with the exception.
            _guidSecurityToken = new Guid((String)GetStringFromAppSettings("SecurityToken", null));
            #endregion

            #region "Finish"
            // Reached only when every earlier step completed or was caught, so this line marks a
            // fully built manager.
            VaultLib.SimpleLogger.Log.WriteLine(null,
                        "DorlaRen Notification Service started.");
            #endregion
        }

        #region "Singleton Implemetation"
        /// <summary>
        /// Retrieve the current instance of the VaultNotifyManager object
        /// </summary>
        /// <returns>VaultNotifyManager object</returns>
        public static VaultNotifyManager GetVaultNotifyManager()
        {
            // Locking on the type object makes the null check and the construction one step across
            // threads, so concurrent first callers share a single instance.
            lock (typeof(VaultNotifyManager))
            {
                if (_instance == null)
                    _instance = new VaultNotifyManager();
            }

            // Returned outside the lock. _instance is only ever written once, from null to the new
            // manager.
            return _instance;
        }
        #endregion

        #region "Overridden Plugin Manager Methods"
        /// <summary>
        ///  Signal to stop processing
        /// </summary>
        override public void ShutdownManager()
        {
            // Don't start any more tasks:
            _bStopPluginManagerServices = true;

            // Don't process notification event queue items:
            lock (_lockProcessNotificationQueue)
            {
                foreach (VaultTriggerEvent vte in _qProcessNotifications)
                {
                }
                // PulseAll wakes the processing loop if it is blocked in Monitor.Wait on an empty
                // queue. Without it that thread would sleep until the next Enqueue and never see
                // the stop flag.
                Monitor.PulseAll(_lockProcessNotificationQueue);
            }

            // Let the base clean up
            base.ShutdownManager();
        }
        #endregion

        #region "VaultTriggerEvent Processing Queue"
        /// <summary>
        /// Enqueue this incoming notification event to the queue to be processed.
        /// </summary>
        /// <param name="vte"></param>
        public void Enqueue(VaultTriggerEvent vte)
        {
            // Taking the queue lock makes the enqueue and the pulse one step relative to the
            // loop's count check and Wait.
            lock (_lockProcessNotificationQueue)
            {
                _qProcessNotifications.Enqueue(vte);
                // Pulse wakes at most one waiter. The processing loop is the only thread that
                // waits on this object, so that is enough to get the new event dispatched.
                Monitor.Pulse(_lockProcessNotificationQueue);
            }
        }
        #endregion

        #region "Retrieve configuration values from web.config"
        /// <summary>
        /// Retrieve integer value from the .config file
        /// </summary>
        /// <param name="strWebConfigElt">string key to retrieve</param>
        /// <param name="nDefault">default value if not found</param>
        /// <returns></returns>
        private int GetInt32FromAppSettings(string strWebConfigElt, int nDefault)
        {
            // Falls back to nDefault when the key is missing, empty or not a valid Int32. For
            // example, "abc" throws a FormatException inside the try, which is swallowed, and
            // nDefault is returned.
            int nRetVal = nDefault;
            try
            {
                string strValue = ConfigurationManager.AppSettings[strWebConfigElt];
                if (!string.IsNullOrEmpty(strValue))
                {
                    nRetVal = Convert.ToInt32(strValue);
                }
            }
            catch { }
            return nRetVal;
        }

        /// <summary>
        /// Retrieve string from the .config file
        /// </summary>
        /// <param name="strWebConfigElt">string key to retrieve</param>
        /// <param name="strDefault">default value if not found</param>
        /// <returns></returns>
        private string GetStringFromAppSettings(string strWebConfigElt, string strDefault)
        {
            // Starts as null rather than strDefault, so a failed lookup returns null even when a
            // default was supplied.
            string strRetVal = null;
            try
            {
                strRetVal = ConfigurationManager.AppSettings[strWebConfigElt];
                // The default replaces only a missing key. A key present with an empty value
                // returns the empty string.
                if (strRetVal == null && strDefault != null)
                {
                    strRetVal = strDefault;
                }
            }
            catch { }
            return strRetVal;
        }

        /// <summary>
        /// Retrieve string from the .config file and expand environment variables found in the string
        /// </summary>
        /// <param name="strWebConfigElt">string key to retrieve</param>
        /// <param name="strDefault">default value if not found</param>
        /// <returns>Value from the configuration (with environment variables expanded), or the
        /// passed default value if not found in the configuration.</returns>
        private string GetAndExpandVariable(string strWebConfigElt, string strDefault)
        {
            // Inherits GetStringFromAppSettings' rules: a default applies only to a missing key,
            // and an empty value comes back empty.
            string strRetVal = GetStringFromAppSettings(strWebConfigElt, strDefault);
            if (strRetVal == null)
            {
                // Null goes straight back, because Environment.ExpandEnvironmentVariables does not
                // accept null.
                return strRetVal;
            }
            else
            {
                // This EE probably won't be much of a win if it's already expanded, but just
                // to be safe...
                return System.Environment.ExpandEnvironmentVariables(strRetVal);
            }
        }
        #endregion

        #region "Worker Thread Pool Methods"

        /// <summary>
        /// Find and return a worker thread in the pool that is considered IDLE.
        /// </summary>
        /// <returns>WorkerThread object</returns>
        protected NotifyServiceProcessWorkerThread GetIdleProcessWorkerThreadFromPool()
        {
            // The scan, the claim and the creation all happen under one lock, so an entry returned
            // here was IDLE, or new, when it was marked BUSY.
            NotifyServiceProcessWorkerThread workerThread = null;
            lock (_lockWorkerThreadPool)
            {
                foreach (NotifyServiceProcessWorkerThread wt in _listWorkerThreadPool)
                {
                    // Returns the first IDLE entry in list order. Earlier entries are therefore
                    // reused before later ones.
                    if (wt.ThreadState == NotifyServiceProcessWorkerThread.ProcessThreadState.IDLE)
                    {
                        workerThread = wt;
                        break;  // Found one
                    }
                }
                // A new entry is created only when none is idle and the list has not reached
                // _nThreadPoolSize. At the cap with all entries BUSY, null is returned and the
                // caller must handle it.
                if (workerThread == null)   // Didn't find idle worker thread in pool upon check
                {
                    // If there's room in the worker thread pool, create a new worker thread
                    if (_listWorkerThreadPool.Count < _nThreadPoolSize)
                    {
                        workerThread = new NotifyServiceProcessWorkerThread();
                        _listWorkerThreadPool.Add(workerThread);
                    }
                }
                // Mark this worker thread as busy so that request processing can occur
                if (workerThread != null)
                    workerThread.ThreadState = NotifyServiceProcessWorkerThread.ProcessThreadState.BUSY;
            }
            // The caller owns the BUSY entry and must hand it back through
            // ReturnProcessWorkerThreadToPool. An entry never returned stays BUSY and permanently
            // counts against the cap.
            return workerThread;
        }

        /// <summary>
        /// Retrieve the symmetric security key used to authorize this plugin client.  The
        /// security token is authenticated in order to to authenticate requests or commands.
        /// </summary>
        /// <returns></returns>
        public Guid GetSecurityToken()
        {
            // The same GUID read from the SecurityToken setting at construction. It is passed
            // unchanged to the repository delta web call.
            return _guidSecurityToken;
        }

        /// <summary>
        /// Return a worker thread to the thread pool
        /// </summary>
        /// <param name="t">worker thread instance to return to the pool</param>
        public void ReturnProcessWorkerThreadToPool(NotifyServiceProcessWorkerThread t)
        {
            // A null argument is ignored, which matches callers that may not have obtained an
            // entry.
            if (t != null)
            {
                lock (_lockWorkerThreadPool)
                {
                    // Only a BUSY entry is flipped back to IDLE, so returning an entry twice is
                    // harmless.
                    if (t.ThreadState == NotifyServiceProcessWorkerThread.ProcessThreadState.BUSY)
                    {
                        t.ThreadState = NotifyServiceProcessWorkerThread.ProcessThreadState.IDLE;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve the current size (number of instances) of the worker thread pool.
        /// </summary>
        /// <returns>integer number of threads in the pool</returns>
        public int GetWorkerThreadPoolSize()
        {
            // The count is read under the pool lock, so it is consistent with concurrent claims.
            // It reports entries created so far, not how many are busy.
            int nSize = 0;
            lock (_lockWorkerThreadPool)
            {
                nSize = _listWorkerThreadPool.Count;
            }
            return nSize;
        }
        #endregion

        #region "Web service helper methods"
        /// <summary>
        /// Returns null when the service object cannot be created. Proxy setup failures are only
        /// logged, so a service without a proxy is still returned.
        /// </summary>
        VaultService PrepareVaultService()
        {
            VaultService ws = null;
            try
            {
                ws = new VaultService();
                ws.Url = _strVaultWebServiceURL;
                // 7200 * 1000 milliseconds is two hours, the wait allowed for a large
                // structure-delta response.
                ws.Timeout = 7200 * 1000;   // 2 hour web service timeout
            }
            catch (Exception ex)
            {
                VaultLib.SimpleLogger.Log.WriteLine(null,
                    "Could not create Web Service object to contact the Vault server.",
                    ex);
            }
            if (ws != null)
            {
                try
                {
                    // A proxy is attached only when an address was configured. Credentials are
                    // added only when a user name is also present.
                    if (!string.IsNullOrEmpty(_strVaultServerProxy))
                    {
                        ws.Proxy = new WebProxy(_strVaultServerProxy);
                        if (!string.IsNullOrEmpty(_strVaultServerProxyUser))
                        {
                            // The domain-free NetworkCredential is used when the domain is null or
                            // empty. Otherwise the three-part form carries the domain.
                            if (string.IsNullOrEmpty(_strVaultServerProxyDomain))
                            {
                                // No domain for proxy authentication, use no domain version of credentials
                                ws.Proxy.Credentials = new NetworkCredential(
                                    _strVaultServerProxyUser, _strVaultServerProxyPassword);
                            }
                            else
                            {
                                // Proxy authentication requires a domain, use version with domain 
                                ws.Proxy.Credentials = new NetworkCredential(
                                    _strVaultServerProxyUser, _strVaultServerProxyPassword, _strVaultServerProxyDomain);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VaultLib.SimpleLogger.Log.WriteLine(null,
                        "Could not configure the proxy information on the Web Service object used to contact the Vault server.",
                        ex);
                }
            }
            return ws;
        }
        #endregion
        #region "Notification Processor Methods"

        /// <summary>
        /// Retrieve a repository structure delta for the specified repository ID and its
        /// previous transaction to the specified end transaction.
        /// </summary>
        /// <param name="guidSecurityToken">Security token that allows this plugin to retrieve data through the web service</param>
        /// <param name="vteEndTx">Trigger event object that contains the previous transaction and end transaction to use to generate the repository structure delta</param>
        /// <param name="rd">Out.  Repository structure delta that indicates objects added, deleted, changed since the end transaction</param>
        /// <returns>Status code from the web service.  0 == no error, non-zero is an error status returned from the web service</returns>
        private int GetRepositoryDelta(Guid guidSecurityToken, VaultTriggerEventEndTx vteEndTx, out VaultRepositoryDelta rd)
        {
            // Starts at 1, so a null event, a service that could not be created, or an exception
            // all report failure without reaching the web service.
            int nStatus = 1;
            rd = null;

            VaultService ws = null;
            if (vteEndTx != null)
            {
                try
                {
                    // A new service object is built for each call, so later changes to the proxy
                    // fields would take effect on the next delta request.
                    ws = this.PrepareVaultService();
                    if (ws != null)
                    {
                        // Asks the web service for what changed between the previous and current
                        // transaction of this repository. rd stays null unless the call fills it.
                        nStatus = ws.GetRepositoryStructureDelta(guidSecurityToken,
                                    vteEndTx.RepID, vteEndTx.PrevTxID, vteEndTx.TxID, out rd);
                    }
                }
                catch (Exception ex)
                {
                    // The log text names the configured URL, or notes that it is not configured,
                    // so the first message alone shows where the call was aimed.
                    VaultLib.SimpleLogger.Log.WriteLine(null,
                        string.Format("Could not retrieve the repository delta from the configured Vault server{0}.",
                                            (!string.IsNullOrEmpty(_strVaultWebServiceURL) ? ", " + _strVaultWebServiceURL : " [NOT CONFIGURED]")),
                        ex);
                    // The security token is deliberately replaced with (hidden) in this diagnostic
                    // line, while the repository and transaction IDs are written in full.
                    VaultLib.SimpleLogger.Log.WriteLine(null,
                        string.Format("URL is: {1}{0}Security token is: {2}{0}RepID is: {3}{0}Prev TxID is: {4}{0}Curr TxID is: {5}{0}",
                                            Environment.NewLine,
                                            ws.Url,
                                            "(hidden)",
                                            vteEndTx.RepID,
                                            vteEndTx.PrevTxID,
                                            vteEndTx.TxID));
                }
            }

            return nStatus;
        }

        /// <summary>
        /// Retrieves watchers from the Notification database
        /// </summary>
        /// <param name="nRepID">RepID to query watchers</param>
        /// <param name="nUserID">Limit to watchers for this user ID; 0 for all users</param>
        /// <param name="hashWatchers">Out. Provider RepID being queried, a hash table keyed on ObjID filled with VaultWatcher objects</param>
        /// <returns>Status code from the web service.  0 == no error, non-zero is an error status returned from the web service</returns>
        private int GetWatchers(int nRepID, int nUserID, ref Dictionary<long, List<VaultWatcher>> hashWatchers)
        {
            // Passing nUserID 0 asks the data store for watchers of every user. ProcessEndTxEvent
            // relies on that to fill hashWatchers for the whole repository.
            int nStatus = 1;
            nStatus = _vaultNotifyDataStore.GetWatchers(nRepID, nUserID, ref hashWatchers);
            return nStatus;
        }

        /// <summary>
        /// Keeps the watchers whose path and object ID both appear in the delta tree. The returned
        /// status is always 1 and carries no match information; the result is in
        /// listMatchedWatchers.
        /// </summary>
        private int WatchersInChangeSet(VaultWatcher[] watchers, VaultRepositoryDelta rd, out List<VaultWatcher> listMatchedWatchers)
        {
            int nStatus = 1;
            listMatchedWatchers = new List<VaultWatcher>();

            foreach (VaultWatcher watcher in watchers)
            {
                // Each watcher starts the search at the delta root, using the root's own name as
                // the path prefix for the children.
                if (FindPathInRepositoryDelta(watcher.FullPath, watcher.ID, rd.Root.Name, rd.Root))
                {
                    listMatchedWatchers.Add(watcher);
                }
            }

            return nStatus;
        }

        /// <summary>
        /// When vfdPath is exactly $, only the root itself is compared and no children are
        /// searched. Otherwise files and folders are matched by case-insensitive path plus equal
        /// object ID, and folders are descended into.
        /// </summary>
        private bool FindPathInRepositoryDelta(string strFullPath, long nObjid, string vfdPath, VaultFolderDelta vfd)
        {
            bool bMatched = false;

            string strCheckPath = null;             // Full path of the child folder/file to compare for watches
            if (vfd != null)
            {
                if (vfdPath == "$")
                {
                    if (string.Compare(strFullPath, vfdPath, true) == 0 && nObjid == vfd.ID)
                    {
                        bMatched = true;
                    }
                }
                else
                {
                    if (vfd.Files != null)
                    {
                        foreach (VaultFileDelta vfdFile in vfd.Files)
                        {
                            // Child paths are built by joining with a slash. For example, vfdPath
                            // $/src and a file a.cs give $/src/a.cs, compared without regard to
                            // letter case.
                            strCheckPath = vfdPath + "/" + vfdFile.Name;
                            if (string.Compare(strFullPath, strCheckPath, true) == 0 && nObjid == vfdFile.ID)
                            {
                                bMatched = true;
                                break;
                            }
                        }
                    }
                    if (!bMatched)
                    {
                        if (vfd.Folders != null)
                        {
                            foreach (VaultFolderDelta vfdFolder in vfd.Folders)
                            {
                                strCheckPath = vfdPath + "/" + vfdFolder.Name;
                                if (string.Compare(strFullPath, strCheckPath, true) == 0 && nObjid == vfdFolder.ID)
                                {
                                    bMatched = true;
                                    break;
                                }
                                else
                                {
                                    // Check this child for matched path items until one is found or we run out of 
                                    // items to search for a path match
                                    bMatched = FindPathInRepositoryDelta(strFullPath, nObjid, strCheckPath, vfdFolder);
                                }
                            }
                        }
                    }
                }
            }

            return bMatched;
        }

        /// <summary>
        /// Retrieves subscriptions from the Notification database
        /// </summary>
        /// <param name="nTxID">TxID to query subscriptions</param>
        /// <param name="hashSubscriptions">Out. Hash table keyed on TxType filled with List of UserID objects</param>
        /// <returns>Status code from the web service.  0 == no error, non-zero is an error status returned from the web service</returns>
        private int GetSubscriptions(long nTxID, ref Dictionary<int, List<int>> hashSubscriptions)
        {
            // The data store fills the map from transaction type to subscribing user IDs.
            // CheckRepositoryDeltaNode later looks these up by TxChangeDescription.TxType.
            return _vaultNotifyDataStore.GetSubscriptions(nTxID, ref hashSubscriptions);
        }

        /// <summary>
        /// Convert a List of Watchers into a List of UserIDs.
        /// Assumes no duplicate UserIDs on input.
        /// </summary>
        /// <param name="watchers"></param>
        /// <param name="listWatcherUsers"></param>
        private void GetWatcherUsers(List<VaultWatcher> watchers, out List<int> listWatcherUsers)
        {
            // The list is rebuilt on each call. Contains is a linear scan, so duplicate user IDs
            // collapse to one entry even though the summary expects none.
            listWatcherUsers = new List<int>();

            int nUserID;
            foreach (VaultWatcher watcher in watchers)
            {
                nUserID = watcher.UserID;
                if (!listWatcherUsers.Contains(nUserID))
                {
                    listWatcherUsers.Add(nUserID);
                }
            }
        }

        /// <summary>
        /// Retrieves the Notify Server URL for the "started from email" URLs
        /// </summary>
        /// <param name="strOldServerURL">If not NULL, and not superseded by a more preferred EMAIL_SERVER_URL setting, this old URL is simply returned w/o querying the database again</param>
        /// <param name="strNotifyServerURL">Out. URL where new "check-listing link" URLs will point.  May be NULL for default behavior.</param>
        private void GetNotifyServerMsgURL(string strOldServerURL, out string strNotifyServerURL)
        {
            // Starts null, so a failed query or a non-zero status hands back null.
            // RetrieveNotifications treats null as keep the URL already held.
            strNotifyServerURL = null;
            try
            {
                string strVaultServerURL = null;
                // The data store's configured server URL is the only source. strOldServerURL is
                // used only to skip recomputing the same value.
                int status = _vaultNotifyDataStore.GetVaultServerURL(out strVaultServerURL);

                // Both a success status and a non-null URL are required; otherwise the out value
                // stays null.
                if ((status == 0) && (strVaultServerURL != null))
                {
                    // Copy this over if there is no newer one
                    if (strOldServerURL != null && strOldServerURL == strVaultServerURL)
                    {
                        // An unchanged URL is returned as given, without the trimming below.
                        strNotifyServerURL = strOldServerURL;
                    }
                    else if (strVaultServerURL.Length == 0)
                    {
                        // An empty configured URL is passed through as an empty string, which is
                        // different from null. Links are then left relative.
                        strNotifyServerURL = "";    // Use relative URLs; let the client determine where to place the empty URL
                    }
                    else
                    {
                        // By design, I am simply gutting the file name to give us the URL that is tied to the 
                        // virtual directory.
                        string strUpper = strVaultServerURL.ToUpper();
                        if (!(strUpper.StartsWith("HTTP://") || strUpper.StartsWith("HTTPS://")))    // Check for protocol prefix and use HTTP if not specified 
                        {
                            strVaultServerURL = String.Format("http://{0}", strVaultServerURL);
                        }

                        // i1 of 4 or more requires at least four characters before ://. That holds
                        // for both http (4) and https (5) after the prefix step above.
                        int i1 = strVaultServerURL.IndexOf("://");
                        if (i1 >= 4)
                        {
                            // find the first '/' past the :// 
                            int i2 = strVaultServerURL.IndexOf("/", i1 + 3);
                            if (i2 > 0)
                            {
                                strVaultServerURL = strVaultServerURL.Substring(0, i2);
                            }
                            // Removes a trailing slash left behind. The cut above already drops
                            // any path, so this matters only for unusual inputs.
                            if (strVaultServerURL.EndsWith("/"))
                            {
                                strVaultServerURL = strVaultServerURL.Substring(0, strVaultServerURL.Length - 1);
                            }
                            // If the :// search fails, this assignment is skipped and the out
                            // value stays null.
                            strNotifyServerURL = strVaultServerURL;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the data store call, is logged and leaves the
                // out value null.
                VaultLib.SimpleLogger.Log.WriteLine(null,
                    "Failed to retrieve login information for the Vault Server.  Work Item Notifications may not be able to provide links for returned URLs.",
                    ex);
            }
        }
        #endregion

        #region NotifyServiceProcessNotificationsProc()
        /// <summary>
        /// Dispatch loop. It waits for an event, gives it to an idle pool entry on the .NET
        /// ThreadPool, or puts it back at the tail, and repeats until the stop flag is set.
        /// </summary>
        private void NotifyServiceProcessNotificationsProc()
        {
            NotifyServiceProcessWorkerThread workerThread = null;
            do
            {
                // Dequeue, dispatch and requeue all happen under the queue lock, so Enqueue blocks
                // briefly while an event is being handed off.
                lock (_lockProcessNotificationQueue)
                {
                    // Wait for any item to come into the queue:
                    if (_qProcessNotifications.Count == 0)
                    {
                        // Wait releases the lock while blocked and reacquires it before returning.
                        // It is woken by Enqueue's Pulse or by ShutdownManager's PulseAll.
                        Monitor.Wait(_lockProcessNotificationQueue);
                    }

                    // Checked after waking, so a shutdown pulse leaves any queued events in place
                    // instead of dispatching them.
                    if (!_bStopPluginManagerServices)
                    {
                        // Retrieve and remove the next request to process from the queue 
                        VaultTriggerEvent vte = null;
                        // The count is rechecked because a wake-up does not guarantee an item. For
                        // example, the wake-up may have come from ShutdownManager.
                        if (_qProcessNotifications.Count > 0)
                        {
                            vte = _qProcessNotifications.Dequeue();
                        }

                        // If there was a requests to process, check to see if there are any available worker
                        // threads in the pool to process the request.  
                        //
                        // If there are no available worker threads to process 
                        // the item (e.g. - this item becomes a backlog item), wait and try again.
                        if (vte != null)
                        {
                            // Claims an entry under the pool lock. Null means all _nThreadPoolSize
                            // entries are BUSY.
                            workerThread = this.GetIdleProcessWorkerThreadFromPool();
                            if (workerThread != null)
                            {
                                // If a worker thread was in the pool, let it process the request
                                object[] parms = new object[] { this, vte };
                                // The entry's ProcessWorkRequest runs on a .NET ThreadPool thread
                                // and receives a two-element object array: this manager and the
                                // event.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(workerThread.ProcessWorkRequest), parms);
                            }
                            else
                            {
                                // No worker thread was available in the worker thread pool,
                                // mark this worker thread (if any) found as available since it won't be used
                                if (workerThread != null)
                                    this.ReturnProcessWorkerThreadToPool(workerThread);

                                // Skip over the current connection request.  Make it a backlog item
                                // because the notification server is busy right now.  Save it in the backlog queue
                                // to process later.
                                _qProcessNotifications.Enqueue(vte);
                            }
                        }
                    }
                }
                // The 33 ms pause runs after every iteration, even with a backlog. Dispatch is
                // therefore limited to about 30 events per second, and a requeued event is retried
                // no sooner than 33 ms later.
                if (!_bStopPluginManagerServices)
                {
                    // Sleeping outside the lock lets Enqueue add events during the pause.
                    Thread.Sleep(33);       // ms
                }
            } while (!_bStopPluginManagerServices);
        }
        #endregion

        #region NotifyServiceSendEmailDigests()
        /// <summary>
        /// Process thread that periodically checks whether it is time to send digest emails
        /// </summary>
        private void NotifyServiceSendEmailDigests()
        {
            // Digest scheduler. It checks the schedule every 300 iterations of a 200 ms sleep,
            // about once a minute, and at most one digest run is queued per day.
            int nStatus = (int)DBStatus.ERROR_NONE;
            int nLastCheckedSeconds = 0;

            VaultDateTime dtDigestSendTime = null;
            VaultDateTime dtCheckTime = null;
            VaultDateTime dtCurrent = null;

            NotifyServiceProcessWorkerThread workerThread = null;

            do
            {
                // The counter counts loop passes, not seconds. It is 0 on the first pass, so the
                // schedule is read as soon as the thread starts, and then on every 300th pass.
                if (nLastCheckedSeconds % 300 == 0)
                {
                    // Periodically re-verify the delivery time of the digest emails has not changed
                    nStatus = this.GetDigestSendTime(ref _dtSendEmailDigests, ref dtCheckTime);
                    // Only a successful read continues; on failure the loop just waits for the
                    // next 300-pass check.
                    if (nStatus == (int)DBStatus.ERROR_NONE)
                    {
                        // Today's date is combined with the configured time of day. For example, a
                        // send time of 18:00:00 read on any day gives today at 18:00:00.
                        dtCurrent = VaultDateTime.Now;
                        // The date part of _dtSendEmailDigests is ignored; only its hour, minute
                        // and second are used.
                        dtDigestSendTime = new VaultDateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day,
                                                                  _dtSendEmailDigests.Hour, _dtSendEmailDigests.Minute,
                                                                  _dtSendEmailDigests.Second);

                        // Time correct to send emails?  Compare it against the last time emails were sent
                        if (dtCurrent > dtDigestSendTime && dtCheckTime < dtDigestSendTime)
                        {
                            // Stops before claiming a worker when shutdown has begun. The break
                            // leaves the loop at once.
                            if (_bStopPluginManagerServices)
                                break;

                            // Digest sending shares the pool with event processing. When every
                            // entry is BUSY, the run waits for the next check about a minute
                            // later.
                            workerThread = this.GetIdleProcessWorkerThreadFromPool();
                            if (workerThread != null)
                            {
                                // If a worker thread was in the pool, let it process the request
                                object[] parms = new object[] { this };
                                // ProcessEmailDigest receives a one-element array holding only
                                // this manager.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(workerThread.ProcessEmailDigest), parms);

                                // Update the database to show that emails have been queued up to be sent
                                // Do now instead of when we're done sending so we don't continuously try to queue them up 
                                nStatus = this.UpdateDigestLastSent(dtCurrent);
                            }
                            else
                            {
                                // No worker thread was available in the worker thread pool,
                                // mark this worker thread (if any) found as available since it won't be used
                                if (workerThread != null)
                                    this.ReturnProcessWorkerThreadToPool(workerThread);
                            }
                        }
                    }
                }
                // Incremented after the check, so the modulo test at the top sees 0, 1, 2 and so
                // on.
                nLastCheckedSeconds++;

                if (!_bStopPluginManagerServices)
                {
                    // 200 ms multiplied by 300 passes gives the roughly 60-second check period.
                    Thread.Sleep(200);         // ms, limits excessive thread swapping
                }
            } while (!_bStopPluginManagerServices);
        }
        #endregion

        #region "Public Data Methods"
        /// <summary>
        /// Invalidate one or all of this notifiication service's authorization tickets to disallow 
        /// clients from requesting notification events from this application.
        /// </summary>
        /// <param name="strSessionID">The IIS session ID of the client marked with an authorization ticket.
        /// If this is null, all authentication tickets that have been granted by this application will be cleared.</param>
        /// <returns>int status code.  0 = no error.</returns>
        public int InvalidateNotificationTicket(String strSessionID)
        {
            // Always returns 0, whether or not a matching session was found.
            int nStatus = 0;
            string strTempAuthTicket;

            if (strSessionID != null)
            {
                lock (_lockHashAuthorizedTickets)
                {
                    // Looked up under the ticket lock, as GetAuthTicketFromSessionID requires.
                    strTempAuthTicket = GetAuthTicketFromSessionID(strSessionID);
                    if (strTempAuthTicket != null)
                    {
                        // Removes only the first session found with this IIS ID. Any other entries
                        // for the same session stay.
                        _hashNotifyAuthTickets.Remove(strTempAuthTicket);
                    }
                }
            }
            else
            {
                lock (_lockHashAuthorizedTickets)
                {
                    // A null session ID clears every ticket, which invalidates all clients at
                    // once.
                    _hashNotifyAuthTickets.Clear();
                }
            }
            // The return value reports no error even when nothing was removed.
            return nStatus;
        }

        /// <summary>
        /// Finds an authorization ticket for this Notification Service's web
        /// site based upon the specified IIS session ID.  Must have the 
        /// _lockHashAuthorizedTickets locked prior to calling.
        /// </summary>
        /// <param name="strSessionID"></param>
        /// <returns></returns>
        private string GetAuthTicketFromSessionID(string strSessionID)
        {
            // Linear scan over all sessions; the caller must hold _lockHashAuthorizedTickets. Null
            // means no session matched. When several match, the first one enumerated wins.
            string strTempTicket = null;
            foreach (KeyValuePair<string, NotifySessions> pair in _hashNotifyAuthTickets)
            {
                if (pair.Value.IISSessionID == strSessionID)
                {
                    strTempTicket = pair.Value.AuthTicket;
                    break;
                }
            }

            return strTempTicket;
        }

        /// <summary>
        /// Authenticate the passed repository user ID and IIS sesison identifier, and return an 
        /// authorization ticket for future authentication from clients.
        /// </summary>
        /// <param name="nUserID">The user ID authenticate.  This value is expected to be a valid repository user 
        /// ID that exists in the Vault Service web application.</param>
        /// <param name="strSessionID">The ASP.NET session ID that is associated with the client software
        /// that will be making the request.</param>
        /// <param name="strClientUserHostAddress">Host IP or DNS address of the client authenticating.</param>
        /// <param name="strAuthTicket">Out.  If the user ID and IIS session ID were identified, and they are both
        /// authenticated, a unique authorization ticket is returned, indicating that the client software has 
        /// authenticated.  </param>
        /// <param name="nValidUserAttempts">Out.  Always returns zero.</param>
        /// <param name="nAppNotifyEnabled">Out.  Always returns enabled;  retained for backwards compatibility on the client software.</param>
        /// <returns>int status code.  0 = no error.</returns>
        public int Authenticate(int nUserID, string strSessionID, string strClientUserHostAddress, out string strAuthTicket, out int nValidUserAttempts, out int nAppNotifyEnabled)
        {
            // Starts at 1, so an empty or null session ID returns 1 with an empty ticket and
            // nAppNotifyEnabled of -1.
            int nStatus = 1;

            // Until we exit without an error, these are untrusted values
            nValidUserAttempts = 0;
            // The ticket is cleared up front so that every early path hands back an empty string
            // rather than an unassigned value.
            strAuthTicket = string.Empty;
            // -1 stays only on failure; success sets it to 1 below.
            nAppNotifyEnabled = -1;

            // Without a session ID there is nothing to tie a ticket to, so the request is refused
            // without touching the dictionary.
            if (!string.IsNullOrEmpty(strSessionID))
            {
                lock (_lockHashAuthorizedTickets)
                {
                    // Reuse is decided by IIS session ID alone, under the same lock that guards
                    // the insert below, so two concurrent calls for one session cannot both add a
                    // ticket.
                    strAuthTicket = GetAuthTicketFromSessionID(strSessionID);
                    NotifySessions ns = null;
                    if (strAuthTicket != null)
                    {
                        // Indexing cannot miss here, because the ticket came from a value whose
                        // AuthTicket equals its own key.
                        ns = _hashNotifyAuthTickets[strAuthTicket];
                    }
                    else
                    {
                        // Reset from null so that a later failure still returns an empty string.
                        strAuthTicket = string.Empty;
                    }
                    // A session without a ticket is checked against the data store before one is
                    // issued.
                    if (ns == null)
                    {
                        // Authenticate the passed repository user ID and IIS session state value.
                        // This authentication is done to make sure that incoming requests are for
                        // authentic user and they request data on their own behalf.  They are not
                        // allowed to query the state of other users on the Vault Server
                        if (CompareVaultSessionIDToLogin(nUserID, strSessionID))
                        {
                            // A fresh GUID string serves as both the dictionary key and the ticket
                            // the client presents to RetrieveNotifications.
                            strAuthTicket = Guid.NewGuid().ToString();
                            // Stores the session, host address and user ID so that later calls can
                            // recover the user from the ticket alone.
                            _hashNotifyAuthTickets.Add(strAuthTicket, new NotifySessions(strSessionID, strClientUserHostAddress, nUserID, strAuthTicket));
                            nStatus = (int)DBStatus.ERROR_NONE;
                        }
                        else
                        {
                            // 1011 is the status returned when the data store does not confirm
                            // this user ID for this session.
                            nStatus = 1011;
                        }
                    }
                    else
                    {
                        // Encountered the same IIS session again.  Return the authorization ticket
                        // already issued to it.
                        strAuthTicket = ns.AuthTicket;
                        // The ticket already issued is returned, so repeated calls from one
                        // session keep one ticket.
                        nStatus = (int)DBStatus.ERROR_NONE;
                    }

                    // Compared with 0, the same value as DBStatus.ERROR_NONE used above.
                    if (nStatus == 0)
                    {
                        // Reported as 1 only on success. nValidUserAttempts stays 0 on every path.
                        nAppNotifyEnabled = 1;
                    }
                }
            }
            return nStatus;
        }

        /// <summary>
        /// ref parameters: the data store fills both the configured send time and the last time
        /// digests were queued. The digest loop passes _dtSendEmailDigests and its local
        /// dtCheckTime.
        /// </summary>
        public int GetDigestSendTime(ref VaultDateTime dtDigestSendTime, ref VaultDateTime dtDigestLastSent)
        {
            return _vaultNotifyDataStore.GetDigestSendTime(ref dtDigestSendTime, ref dtDigestLastSent);
        }

        /// <summary>
        /// Records when a digest run was queued. The scheduler calls this right after queuing so
        /// the next check does not queue the same day again.
        /// </summary>
        public int UpdateDigestLastSent(VaultDateTime dtDigestLastSent)
        {
            return _vaultNotifyDataStore.UpdateDigestLastSent(dtDigestLastSent);
        }

        /// <summary>
        /// The ticket selects the user and session. Notification rows come from the data store,
        /// which receives the recovered user ID, session ID and current link base.
        /// </summary>
        public int RetrieveNotifications(string strClientUserHostAddress, string strNotifyAuthTicket, int nDetailThreshold, out int nAppNotifyEnabled
                                        , out List<NotificationItem> listItems)
        {
            // Always a new list, so callers never receive null even on failure.
            listItems = new List<NotificationItem>();
            // First, attempt to retrieve notification information from the DorlaRen Notification database.  Do not return
            // the information to the caller unless the passed user name and password combination are correct
            int nStatus = 1102;

            // With an unknown ticket these stay empty and 0, and the data store call below still
            // runs with them.
            string strIISSessionID = String.Empty;
            int nUserID = 0;

            // Only the lookup is done under the ticket lock. The slower data store call runs under
            // a separate lock, so Authenticate is not held up by it.
            lock (_lockHashAuthorizedTickets)
            {
                NotifySessions ns = null;
                // TryGetValue on a Dictionary throws ArgumentNullException for a null key, so a
                // null ticket raises an exception before the try below.
                if (_hashNotifyAuthTickets.TryGetValue(strNotifyAuthTicket, out ns))
                {
                    strIISSessionID = ns.IISSessionID;
                    nUserID = ns.UserID;
                }
            }
            // All retrievals are serialized. This also keeps the read-then-write of
            // _strNotifyMsgVaultServerURL below from interleaving between callers.
            lock (_lockRetrieveNotifications)
            {
                // Ticket and session ID are written as (hidden); only the user ID and detail
                // threshold are logged in full.
                SimpleLogger.Log.WriteLine("pluginnotify",
                    "VaultNotifyManager.RetrieveNotifications called with AuthTicket: {0}, UserID: {1}, SessionID: {2}, Details Threshold: {3}",
                    "(hidden)", nUserID, "(hidden)", nDetailThreshold);
                
                // Get the latest notification URL; Note if null, we preserved no changes to the URL 
                string strTempServerURL = null;
                try
                {
                    // Passing the current value lets an unchanged configured URL come back as it
                    // is without being re-trimmed.
                    GetNotifyServerMsgURL(_strNotifyMsgVaultServerURL, out strTempServerURL);
                }
                catch { }
                // Null means the lookup failed or gave nothing usable, so the last known base is
                // kept.
                if (strTempServerURL != null)
                {
                    _strNotifyMsgVaultServerURL = strTempServerURL;
                }

                // Retrieve notification information (aka callback) from the DorlaRen Notification database.  
                // This will either return client the notification information requested, or will return an error
                // if the userid is not authenticated for the specified IIS session ID.
                try
                {
                    // The data store fills listItems by reference for this user and session, using
                    // the link base just refreshed.
                    nStatus = _vaultNotifyDataStore.GetNotificationItems(nUserID, strIISSessionID, _strNotifyMsgVaultServerURL, nDetailThreshold, ref listItems);
                }
                catch (Exception ex)
                {
                    SimpleLogger.Log.WriteLine(null,
                        String.Format("Could not retrieve notification data for user: {0}", nUserID), ex);
                    // 1100 marks an exception from the data store, distinct from the 1102 starting
                    // value.
                    nStatus = 1100;
                }
            }

            // Always 1 on return, whatever the status.
            nAppNotifyEnabled = 1;
            return nStatus;
        }

        /// <summary>
        /// Passes the command timeout through to the data store and returns whatever connection
        /// object it creates.
        /// </summary>
        public PluginSQLConn GetSqlNotifyConn(int nCmdTimeout)
        {
            return _vaultNotifyDataStore.GetSqlNotifyConn(nCmdTimeout);
        }

        /// <summary>
        /// Same as GetSqlNotifyConn, for the data store's other database connection.
        /// </summary>
        public PluginSQLConn GetSqlVaultConn(int nCmdTimeout)
        {
            return _vaultNotifyDataStore.GetSqlVaultConn(nCmdTimeout);
        }

        /// <summary>
        /// Any non-zero status from the data store counts as not valid, whatever it wrote to the
        /// out flag.
        /// </summary>
        public bool CompareVaultSessionIDToLogin(int nUserID, string strSessionID)
        {
            int nStatus = 1;
            bool bIsValid = false;

            // Authenticate the passed userid is valid for the DorlaRen Vault (SCC)
            // repository, and the passed IIS session identifier
            nStatus = _vaultNotifyDataStore.CompareVaultSessionIDToLogin(nUserID, strSessionID, out bIsValid);
            // Forcing false here means a lookup failure can never authenticate a session.
            if (nStatus != 0)
            {
                bIsValid = false;
            }
            return bIsValid;
        }

        /// <summary>
        /// Records the login with the event's user ID. The new notification event ID comes back
        /// through the out parameter and is -1 if the store does not set it.
        /// </summary>
        public int ProcessLoginEvent(VaultTriggerEventLogin vteLogin, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            // The event type is cast to int for the data store, and the second argument here is
            // the user ID.
            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteLogin.Type, vteLogin.UserID, vteLogin.EventOccurred,
                                                out nNotificationEventID);
            return nStatus;
        }

        /// <summary>
        /// Same as ProcessLoginEvent, for logouts.
        /// </summary>
        public int ProcessLogoutEvent(VaultTriggerEventLogout vteLogout, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteLogout.Type, vteLogout.UserID, vteLogout.EventOccurred,
                                                out nNotificationEventID);
            return nStatus;
        }

        /// <summary>
        /// Here the data store's second argument is the checkout list ID carried by the event, not
        /// a user ID.
        /// </summary>
        public int ProcessCheckoutListChangeEvent(VaultTriggerEventCheckOutChange vteCheckoutListChange, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteCheckoutListChange.Type, vteCheckoutListChange.COListID,
                                                        vteCheckoutListChange.EventOccurred, out nNotificationEventID);
            return nStatus;
        }

        /// <summary>
        /// Builds the per-user change map for a transaction. The delta, watchers, subscriptions,
        /// transaction detail and change descriptions are fetched in turn, then the tree walk runs,
        /// then the event is stored. Each step runs only if every earlier one returned 0.
        /// </summary>
        public int ProcessEndTxEvent(VaultTriggerEventEndTx vteEndTx, out int nNotificationEventID, out VaultTxDetail txDetails,
                                     out string strRepositoryName,
                                    out Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;
            strRepositoryName = "";
            VaultRepositoryDelta rd = null;
            // The walk adds to these maps and lists through ref parameters. Only hashChangeUsers
            // and txDetails leave this method.
            Dictionary<long, List<VaultWatcher>> hashWatchers = new Dictionary<long, List<VaultWatcher>>();
            Dictionary<int, List<int>> hashSubscriptions = new Dictionary<int, List<int>>();
            txDetails = new VaultTxDetail();
            // Security rights cache shared across the whole walk, so each user's rights are loaded
            // at most once per transaction.
            Dictionary<int, VaultUserSecurityRightsBase> hashUserSecurityRights = new Dictionary<int, VaultUserSecurityRightsBase>();
            List<long> listAncestorIDs = new List<long>();
            Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions = new Dictionary<long, List<TxChangeDescription>>();
            // User ID to path to changes. This becomes the out parameter that
            // ProcessApplicationNotifications and ProcessEmailNotifications take as input.
            hashChangeUsers = new Dictionary<int, Dictionary<string, List<UserChange>>>();            

            // Get the security token used for this installation of plugins against
            // the Vault product web services
            Guid guidSecurityToken = this.GetSecurityToken();

            // 1.  Use Vault web services to query the currently configured Vault server to determine what
            // changes occurred since the last transaction.
            nStatus = this.GetRepositoryDelta(guidSecurityToken, vteEndTx, out rd);
            // A failed delta request returns its status at once; no event is added.
            if (nStatus == 0)
            {
                // Post all the watchers into a hash table
                nStatus = this.GetWatchers(vteEndTx.RepID, 0, ref hashWatchers);
                // Subscriptions are queried by transaction ID, while watchers were queried by
                // repository.
                if (nStatus == 0)
                {
                    // Post all the subscriptions into a hash table
                    nStatus = this.GetSubscriptions(vteEndTx.TxID, ref hashSubscriptions);
                    // Transaction detail supplies the user, comment, repository name and history
                    // items that the descriptions are built from.
                    if (nStatus == 0)
                    {
                        // 3.  Use the Vault web services to query information about the transaction (name, comment, user)
                        nStatus = this.GetTxItemDetail(vteEndTx.RepID, vteEndTx.TxID, out strRepositoryName, ref txDetails);
                        // BuildTxChangeDescriptions always returns 0, so this branch is always
                        // taken once detail succeeds.
                        if (nStatus == 0)
                        {
                            // Build descriptions for every change
                            nStatus = BuildTxChangeDescriptions(txDetails, ref hashChangeDescriptions);
                            // The walk starts at the delta root with the root's own name as the
                            // path, and an empty ancestor list.
                            if (nStatus == 0)
                            {
                                // 5.  For each change in the Vault repository that exists, walk the Vault repository folder/file tree
                                if (rd.Root != null)
                                {
                                    // WalkRepositoryDelta returns 0 for a non-null root, so a
                                    // completed walk always proceeds to storing the event.
                                    nStatus = this.WalkRepositoryDelta(vteEndTx.RepID, vteEndTx.TxID, rd.Root, rd.Root.Name, ref listAncestorIDs,
                                                                        ref hashWatchers, ref hashSubscriptions, ref txDetails, ref hashChangeDescriptions,
                                                                        ref hashChangeUsers, ref hashUserSecurityRights);
                                }
                                // 6.  Add the event to the notification database, and have the notification database
                                // deal with the lists and watchers and anyone else that requires it.
                                if (nStatus == 0)
                                {
                                    // Stored only after the walk. A null delta root skips the walk
                                    // but still adds the event, with hashChangeUsers left empty.
                                    nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteEndTx.Type, vteEndTx.TxID, vteEndTx.EventOccurred, out nNotificationEventID);
                                }
                            }
                        }
                    }
                }
            }
            return nStatus;
        }

        /// <summary>
        /// The work item ID is widened to long for the data store's object ID parameter.
        /// </summary>
        public int ProcessAddWorkItemEvent(VaultTriggerEventAddWorkItem vteAddWorkItem, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteAddWorkItem.Type, (long)vteAddWorkItem.ItemID, vteAddWorkItem.EventOccurred,
                                                out nNotificationEventID);
            return nStatus;
        }

        /// <summary>
        /// Chooses between two data store overloads depending on whether the change carried a
        /// comment.
        /// </summary>
        public int ProcessModifyWorkItemEvent(VaultTriggerEventModifyWorkItem vteModifyWorkItem, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            // When a change comment exists, its ID is passed so the stored event can refer to it.
            if (vteModifyWorkItem.ChangeCommentExists)
            {
                nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteModifyWorkItem.Type, (long)vteModifyWorkItem.ItemID, vteModifyWorkItem.EventOccurred,
                                                vteModifyWorkItem.ChangeCommentID, out nNotificationEventID);
            }
            else
            {
                nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteModifyWorkItem.Type, (long)vteModifyWorkItem.ItemID, vteModifyWorkItem.EventOccurred,
                                                out nNotificationEventID);
            }

            return nStatus;
        }

        /// <summary>
        /// Records a deleted work item along with an XML snapshot of its old field values, since
        /// the item itself no longer exists to look up.
        /// </summary>
        public int ProcessDeleteWorkItemEvent(VaultTriggerEventDeleteWorkItem vteDeleteWorkItem, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            // Counter for the c attribute, so the entries are numbered 1, 2, 3 in the order the
            // changes are listed.
            int fieldCounter = 1;
            StringBuilder wic = new StringBuilder();
            nNotificationEventID = -1;


            //transfer the relevant data to *WorkItemChanges into 'fake WorkItemChanges'
            wic.Append("<ROOT>");
            // A null change list gives just <ROOT></ROOT>.
            if (vteDeleteWorkItem.WorkItemChanges != null)
            {
                foreach (VaultTriggerEventWorkItemChange vteWorkItem in vteDeleteWorkItem.WorkItemChanges)
                {
                    // Each entry carries the field name, old ID and old value. For example, a
                    // Status field with old ID 2 and value Open gives <a c="1" n="Status" i="2"
                    // v="Open"/>. Values are inserted as they are.
                    wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, vteWorkItem.FieldName,
                                                        vteWorkItem.OldID, vteWorkItem.OldValue);

                    fieldCounter++;
                }
            }

            // Closing the root element here keeps the document well-formed even when no entries
            // were added.
            wic.Append("</ROOT>");

            // The XML travels with the event so the deleted item's details remain available to
            // later processing.
            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteDeleteWorkItem.Type, (long)vteDeleteWorkItem.ItemID, vteDeleteWorkItem.EventOccurred,
                                                wic.ToString(), out nNotificationEventID);
            return nStatus;
        }

        /// <summary>
        /// Comments are recorded by message ID, not by work item ID.
        /// </summary>
        public int ProcessAddWorkItemCommentEvent(VaultTriggerEventAddWorkItemComment vteAddWorkItemComment, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteAddWorkItemComment.Type, (long)vteAddWorkItemComment.MsgID, vteAddWorkItemComment.EventOccurred,
                                                out nNotificationEventID);

            return nStatus;
        }

        /// <summary>
        /// Same shape as ProcessAddWorkItemCommentEvent, for comment edits.
        /// </summary>
        public int ProcessModifyWorkItemCommentEvent(VaultTriggerEventModifyWorkItemComment vteModifyWorkItemComment, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteModifyWorkItemComment.Type, (long)vteModifyWorkItemComment.MsgID, vteModifyWorkItemComment.EventOccurred,
                                                out nNotificationEventID);

            return nStatus;

        }

        /// <summary>
        /// Records a deleted comment with an eight-entry XML snapshot built from the event's own
        /// fields.
        /// </summary>
        public int ProcessDeleteWorkItemCommentEvent(VaultTriggerEventDeleteWorkItemComment vteDeleteWorkItemComment, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            int fieldCounter = 1;
            StringBuilder wic = new StringBuilder();
            nNotificationEventID = -1;

            // The root element is opened even if the event is null, so the data store always
            // receives a document.
            wic.Append("<ROOT>");
            if (vteDeleteWorkItemComment != null)
            {
                // Text fields such as Subject, Comment and UserLogin put 0 in i and the text in v.
                // Numeric fields such as ItemID put the number in i and leave v empty.
                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Subject",
                                                    0, vteDeleteWorkItemComment.Subject);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Comment",
                                                    0, vteDeleteWorkItemComment.Comment);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "UserLogin",
                                                    0, vteDeleteWorkItemComment.UserLogin);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "ItemID",
                                                    vteDeleteWorkItemComment.ItemID, string.Empty);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Access Type",
                                                    vteDeleteWorkItemComment.AccessType, string.Empty);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Project",
                                                    vteDeleteWorkItemComment.ProjectID, string.Empty);
                fieldCounter++;

                // Assignee is the one entry that fills both attributes, with the assignee ID in i
                // and the name in v.
                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Assignee",
                                                    vteDeleteWorkItemComment.AssigneeID, vteDeleteWorkItemComment.Assignee);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Resolver",
                                                    vteDeleteWorkItemComment.ResolverID, string.Empty);
            }

            wic.Append("</ROOT>");

            // The event's message ID becomes the object ID of the stored notification event.
            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteDeleteWorkItemComment.Type, (long)vteDeleteWorkItemComment.MsgID, vteDeleteWorkItemComment.EventOccurred,
                                                wic.ToString(), out nNotificationEventID);
            return nStatus;

        }

        /// <summary>
        /// The attachment ID comes from the caller as nAttID, not from the event. The event
        /// supplies only the type and time.
        /// </summary>
        public int ProcessAddWorkItemAttachmentEvent(VaultTriggerEventAddWorkItemAttachment vteAddWorkItemAttachment, int nAttID, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteAddWorkItemAttachment.Type, (long)nAttID, vteAddWorkItemAttachment.EventOccurred,
                                                out nNotificationEventID);
            return nStatus;
        }

        public int ProcessModifyWorkItemAttachmentEvent(VaultTriggerEventModifyWorkItemAttachment vteModifyWorkItemAttachment, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            nNotificationEventID = -1;

            // The new attachment's ID is used, so the event is recorded against the attachment
            // after the change.
            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteModifyWorkItemAttachment.Type, (long)vteModifyWorkItemAttachment.NewAttachment.AttachmentID, vteModifyWorkItemAttachment.EventOccurred,
                                                out nNotificationEventID);
            return nStatus;
        }

        /// <summary>
        /// Records a deleted attachment with an XML snapshot of its file name, description and the
        /// owning item's fields.
        /// </summary>
        public int ProcessDeleteWorkItemAttachmentEvent(VaultTriggerEventDeleteWorkItemAttachment vteDeleteWorkItemAttachment, out int nNotificationEventID)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            int fieldCounter = 1;
            StringBuilder wic = new StringBuilder();

            nNotificationEventID = -1;

            // transfer the relevant data to *WorkItemChanges into 'fake WorkItemChanges'
            wic.Append("<ROOT>");
            if (vteDeleteWorkItemAttachment != null)
            {
                // AttachmentName and AttachmentDesc come from the attachment object; the remaining
                // entries come from the event itself.
                VaultTriggerEventAttachment vteAttachment = vteDeleteWorkItemAttachment.Attachment;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "AttachmentName",
                                                    0, vteAttachment.FileName);
                fieldCounter++;
                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "AttachmentDesc",
                                                    0, vteAttachment.Description);
                fieldCounter++;
                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "UserLogin",
                                                    0, vteDeleteWorkItemAttachment.UserLogin);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "ItemID",
                                                    vteDeleteWorkItemAttachment.ItemID, string.Empty);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Access Type",
                                                    vteDeleteWorkItemAttachment.AccessType, string.Empty);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Project",
                                                    vteDeleteWorkItemAttachment.ProjectID, string.Empty);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Assignee",
                                                    vteDeleteWorkItemAttachment.AssigneeID, vteDeleteWorkItemAttachment.Assignee);
                fieldCounter++;

                wic.AppendFormat("<a c=\"{0}\" n=\"{1}\" i=\"{2}\" v=\"{3}\"/>", fieldCounter, "Resolver",
                                                    vteDeleteWorkItemAttachment.ResolverID, string.Empty);
                fieldCounter++;
            }

            wic.Append("</ROOT>");

            // Recorded against the deleted attachment's ID, with the snapshot XML attached.
            nStatus = _vaultNotifyDataStore.AddNotificationEvent((int)vteDeleteWorkItemAttachment.Type, (long)vteDeleteWorkItemAttachment.Attachment.AttachmentID, vteDeleteWorkItemAttachment.EventOccurred,
                                                wic.ToString(), out nNotificationEventID);
            return nStatus;
        }


        /// <summary>
        /// Writes per-session notification records for an event. Only users holding a ticket at the
        /// time of the call are considered, and which records each session gets depends on the
        /// event type and, for transactions, on hashChangeUsers.
        /// </summary>
        public int ProcessApplicationNotifications(int nNotificationEventID, int nNotificationEventType, VaultDateTime dtNotificationEventDateTime, 
                                        int nEventUserID, Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            int nUserID = -1;
            Dictionary<int, Dictionary<string, List<UserChange>>> hashFilteredChangeUsers = new Dictionary<int, Dictionary<string, List<UserChange>>>();
            Dictionary<string, List<UserChange>> hashUser = null;
            List<UserChange> listFiles = null;
            List<int> listSubscribers = null;
            List<long> listCOListIDs = null;
            // The checkout-list detail object is created once and passed by ref for every list ID,
            // so each lookup overwrites the previous list's data.
            VaultDateTime dtNotificationEventDate = new VaultDateTime();
            NotifySCCLockChange nscclc = new NotifySCCLockChange(dtNotificationEventDate);
            int nCheckoutListRepID = -1;
            bool bUserHasRepository = false;
            bool bSecurityEnabled = false;
            Dictionary<int, VaultUserSecurityRightsBase> hashUserSecurityRights = new Dictionary<int, VaultUserSecurityRightsBase>();
            VaultUserSecurityRightsBase vusrb = null;
            // Retrieve the current collections of authorized users and their IIS authorization
            // information.  If no users are authorized, do not process the notification.  
            // There are no clients that are authorized to receive the notification of the event 
            StringBuilder sbApplicationNotifyXmlDoc = new StringBuilder();
            // A copy of the ticket entries taken under the lock. The long loops below then work on
            // it without holding _lockHashAuthorizedTickets.
            List<KeyValuePair<string, NotifySessions>> listAuthTickets = null;
            lock (_lockHashAuthorizedTickets)
            {
                // With no sessions the builder stays empty and nothing at all is generated; the
                // method then returns 0.
                if ((_hashNotifyAuthTickets != null) && (_hashNotifyAuthTickets.Count > 0))
                {
                    // The snapshot and the root document are both built inside this one lock, so
                    // they describe the same set of sessions.
                    listAuthTickets = _hashNotifyAuthTickets.ToList();
                    sbApplicationNotifyXmlDoc.Append("<ROOT>");
                    foreach (KeyValuePair<string, NotifySessions> pair in _hashNotifyAuthTickets)
                    {
                        // Store watchers for all authorized users 
                        if (!String.IsNullOrEmpty(pair.Value.IISSessionID))
                        {
                            // One entry per session with its session ID as t and its user as u.
                            // The ID is HTML-encoded before it goes into the attribute. Sessions
                            // with an empty ID are skipped.
                            sbApplicationNotifyXmlDoc.AppendFormat("<a t=\"{0}\" u=\"{1}\"/>",
                                System.Web.HttpUtility.HtmlEncode(pair.Value.IISSessionID), pair.Value.UserID);
                        }
                    }
                    sbApplicationNotifyXmlDoc.Append("</ROOT>");
                }
            }
            // A non-empty builder means at least one ticket existed when the snapshot was taken.
            if (sbApplicationNotifyXmlDoc.Length > 0)
            {
                // Checkout list changes filter by subscriber, repository membership and, when
                // security is on, read rights on each locked path.
                if (nNotificationEventType == (int)VaultTriggerEventType.CheckOutChange)
                {
                    StringBuilder sbCALApplicationNotifyXmlDoc = new StringBuilder();
                    // -1 for project and item asks for the event's subscribers without a project
                    // or item filter.
                    nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, -1, -1, out listSubscribers);
                    if ((nStatus == 0) && (listSubscribers != null))
                    {
                        // Filtering notifications by repository is not supported on the requirements as of 3.8.0 - 
                        // checkout list changes.  Future versions may add this feature.
                        // get CO List RepIDs
                        nStatus = _vaultNotifyDataStore.GetCOListIDs(nNotificationEventID, out listCOListIDs);
                        // Each checkout list in the event gets its own document and its own
                        // GenerateApplicationNotifications call.
                        if ((nStatus == 0) && (listCOListIDs != null))
                        {
                            foreach (long nCOListID in listCOListIDs)
                            {
                                // The builder is reused, so it is cleared before each list's
                                // document starts.
                                sbCALApplicationNotifyXmlDoc.Clear();
                                sbCALApplicationNotifyXmlDoc.Append("<ROOT>");
                                // Arguments 0, false and int.MaxValue fetch the list's details for
                                // any user, not only public ones, and with no limit on detail
                                // rows.
                                nStatus = _vaultNotifyDataStore.GetNotificationItemDetails((long)nCOListID
                                                                                            , 0 // same user
                                                                                            , false // no public-only
                                                                                            , int.MaxValue // max details
                                                                                            , ref nscclc);
                                // The list's repository decides both the security setting and
                                // which users belong.
                                nCheckoutListRepID = nscclc.RepID;
                                if (nStatus == 0 && nscclc != null)
                                {
                                    // A non-zero status here skips the users for this list, but
                                    // the empty document is still passed on below.
                                    nStatus = IsSecurityEnabled(nCheckoutListRepID, out bSecurityEnabled);
                                    if (nStatus == 0)
                                    {
                                        // Each session in the snapshot is checked. A user with two
                                        // sessions gets separate entries, each carrying its own
                                        // session ID.
                                        foreach (KeyValuePair<string, NotifySessions> pair in listAuthTickets)
                                        {
                                            nUserID = pair.Value.UserID;
                                            // Users without access to the list's repository are
                                            // dropped before any rights are loaded.
                                            nStatus = _vaultNotifyDataStore.CheckUserRepository(nscclc.RepID, nUserID, out bUserHasRepository);
                                            if (nStatus == 0)
                                            {
                                                // Requires both repository membership and
                                                // subscription to this event.
                                                if (bUserHasRepository && listSubscribers.Contains(nUserID))
                                                {
                                                    foreach (NotifySCCLockChangeDetailItem item in nscclc.SCCLockDetails)
                                                    {
                                                        if (bSecurityEnabled)
                                                        {
                                                            // Rights are cached per user for the whole call, so
                                                            // they are loaded once even across several lists.
                                                            // The transaction ID -1 is passed to
                                                            // LoadPermissions.
                                                            if (!hashUserSecurityRights.TryGetValue(nUserID, out vusrb))
                                                            {
                                                                // LoadPermissions always creates the rights object
                                                                // before querying, so a non-null result is cached
                                                                // even if the query failed.
                                                                nStatus = LoadPermissions(bSecurityEnabled, nCheckoutListRepID, nUserID, -1, out vusrb);
                                                                if (vusrb != null)
                                                                {
                                                                    hashUserSecurityRights.Add(nUserID, vusrb);
                                                                }
                                                            }
                                                            // Read rights are checked against each locked file's
                                                            // repository path, so a user sees only the locks on
                                                            // paths they may read.
                                                            if (CheckPermissions(bSecurityEnabled, item.RepositoryPath, (uint)PermissionsUtils.enumRepositoryRight.enumRepositoryRightRead, vusrb))
                                                            {
                                                                sbCALApplicationNotifyXmlDoc.AppendFormat("<a uid=\"{0}\" token=\"{1}\" objid=\"{2}\"/>",
                                                                                                            nUserID,
                                                                                                            System.Web.HttpUtility.HtmlEncode(pair.Value.IISSessionID),
                                                                                                            item.FileID);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // With security off, every detail item for a
                                                            // subscribed member is included without a rights
                                                            // check.
                                                            sbCALApplicationNotifyXmlDoc.AppendFormat("<a uid=\"{0}\" token=\"{1}\" objid=\"{2}\"/>",
                                                                                                nUserID,
                                                                                                System.Web.HttpUtility.HtmlEncode(pair.Value.IISSessionID),
                                                                                                item.FileID);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Closed for every list, so a list with no qualifying users still
                                // produces <ROOT></ROOT>.
                                sbCALApplicationNotifyXmlDoc.Append("</ROOT>");
                                // Called once per checkout list. nStatus ends up as the result for
                                // the last list processed.
                                nStatus = _vaultNotifyDataStore.GenerateApplicationNotifications(nNotificationEventID,
                                                                                            nNotificationEventType,
                                                                                            dtNotificationEventDateTime,
                                                                                            nEventUserID,
                                                                                            sbCALApplicationNotifyXmlDoc.ToString());


                            }
                        }
                    }
                }
                else if (hashChangeUsers == null)
                {
                    // Store this event in the notification service, which will allow clients to retrieve
                    // notification information about this event
                    nStatus = _vaultNotifyDataStore.GenerateApplicationNotifications(nNotificationEventID,
                                                                                nNotificationEventType,
                                                                                dtNotificationEventDateTime,
                                                                                nEventUserID,
                                                                                sbApplicationNotifyXmlDoc.ToString());
                }
                else
                {
                    // Filter out the subscribers to only users logged into the Notification Service
                    StringBuilder sbFilteredApplicationNotifyXmlDoc = new StringBuilder();
                    // Only users who both hold a session and appear in hashChangeUsers are kept.
                    // The filtered map is keyed by user, so several sessions of one user add that
                    // user once.
                    foreach (KeyValuePair<string, NotifySessions> pair in listAuthTickets)
                    {
                        nUserID = pair.Value.UserID;
                        // The TryGetValue on the filtered map stops a user's second session from
                        // adding the same key again.
                        if (!hashFilteredChangeUsers.TryGetValue(nUserID, out hashUser))
                        {
                            if (hashChangeUsers.TryGetValue(nUserID, out hashUser))
                            {
                                hashFilteredChangeUsers.Add(nUserID, hashUser);
                            }
                        }
                    }
                    // When no session user has changes, nothing is generated and the status from
                    // earlier, 0, is returned.
                    if (hashFilteredChangeUsers.Count > 0)
                    {
                        sbFilteredApplicationNotifyXmlDoc.Append("<ROOT>");
                        // Outer loop over sessions, so each session of a user receives that user's
                        // full set of change entries.
                        foreach (KeyValuePair<string, NotifySessions> pair in listAuthTickets)
                        {
                            nUserID = pair.Value.UserID;
                            // Inner scan over the filtered users to find this session's user. This
                            // costs sessions times filtered users comparisons.
                            foreach (KeyValuePair<int, Dictionary<string, List<UserChange>>> pairUsers in hashFilteredChangeUsers)
                            {
                                // Store watchers for all authorized users 
                                if (nUserID == pairUsers.Key)
                                {
                                    hashUser = pairUsers.Value;
                                    foreach (KeyValuePair<string, List<UserChange>> pairPath in hashUser)
                                    {
                                        listFiles = pairPath.Value;
                                        foreach (UserChange uc in listFiles)
                                        {
                                            // Sessions with an empty ID are skipped, just as in
                                            // the root document.
                                            if (!String.IsNullOrEmpty(pair.Value.IISSessionID))
                                            {
                                                // One entry per change, carrying user, encoded
                                                // session ID and the transaction item ID. For
                                                // example, two paths with one change each give two
                                                // <a> lines per session.
                                                sbFilteredApplicationNotifyXmlDoc.AppendFormat("<a uid=\"{0}\" token=\"{1}\" txitem=\"{2}\"/>",
                                                    nUserID, System.Web.HttpUtility.HtmlEncode(pair.Value.IISSessionID), uc.TxChgDesc.TxItemID);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Closed only inside the non-empty branch, so a document is always opened
                        // and closed in pairs.
                        sbFilteredApplicationNotifyXmlDoc.Append("</ROOT>");
                        // Store this event in the notification service, which will allow clients to retrieve
                        // notification information about this event
                        nStatus = _vaultNotifyDataStore.GenerateApplicationNotifications(nNotificationEventID,
                                                                                nNotificationEventType,
                                                                                dtNotificationEventDateTime,
                                                                                nEventUserID,
                                                                                sbFilteredApplicationNotifyXmlDoc.ToString());
                    }
                }
            }
            // Reports the last data store status produced by whichever branch ran.
            return nStatus;
        }

        /// <summary>
        /// Builds and delivers emails for one event. Each recipient needs email settings with a
        /// non-empty address and must pass the self-event rule. Digest users get the mail saved for
        /// later; the rest get it sent at the end.
        /// </summary>
        public int ProcessEmailNotifications(int nNotificationEventID, VaultTriggerEvent vte, VaultTxDetail txDetails,
                                            int nRepID, int nItemID, string strRepositoryName,
                                            Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            int nUserID = -1;
            int nProjectID = -1;
            int nAssigneeID = 0;
            int nResolverID = 0;
            int nAccessType = -1;
            Dictionary<int, EmailSettings> hashUserEmailSettings = new Dictionary<int, EmailSettings>();
            Dictionary<string, List<UserChange>> hashUser = null;
            List<int> listSubscribers = null;
            Dictionary<int, NotifyProjectSubscription> hashProjectAlertUsers = null;
            VaultDateTime dtNotificationEventDateTime = VaultDate.EmptyDate();
            NotifySCCLockChange nscclChange = null;
            List<NotifySCCLockChangeDetailItem> listLockChanges = null;
            List<NotifySCCLockChangeDetailItem> listLockChangesFiltered = null;
            NotifyWITItem nwitChange = null;
            NotifyWITAttachment nwitAttach = null;
            NotifyWITComment nwitComment = null;
            NotifyProjectSubscription nps = null;
            EmailSettings emailSettings = null;
            List<NotifyEmail> emails = new List<NotifyEmail>();
            string strSubject = String.Empty;
            string strBody = String.Empty;
            // Starts as the event's login. Some branches replace it with the login found in the
            // stored details, or with (unknown login).
            string strUserLogin = vte.UserLogin;
            Dictionary<string, string> dictChanges = null;
            bool bSecurityEnabled = false;
            bool bUserHasRepository = false;
            bool bUserLimitedToPublicAccess = false;
            Dictionary<int, VaultUserSecurityRightsBase> hashUserSecurityRights = new Dictionary<int, VaultUserSecurityRightsBase>();
            VaultUserSecurityRightsBase vusrb = null;
            string strOldType = String.Empty;
            string strOldDesc = String.Empty;
            string strOldProject = String.Empty;

            // Marks the start of processing for this event ID in the debug log category.
            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Begin ProcessEmailNotifications() for notification event ID {0}", nNotificationEventID));

            // First, obtain watchers for all users, and walk through what is changed based
            // upon watch information.  
            nStatus = _vaultNotifyDataStore.GetUserEmailSettings(ref hashUserEmailSettings);
            // When no user has email settings, the switch is skipped and nothing is sent; the
            // status from GetUserEmailSettings is returned.
            if (hashUserEmailSettings != null && hashUserEmailSettings.Count > 0)
            {
                // vte.Type is a ulong, so each case casts the event-type constant to match.
                switch (vte.Type)
                {
                    case (ulong)VaultTriggerEventType.login:
                    case (ulong)VaultTriggerEventType.logout:
                        // get the login/logout event record
                        nStatus = _vaultNotifyDataStore.GetNotificationEventDetails(nNotificationEventID, out strUserLogin, out dtNotificationEventDateTime);
                        // When the login or logout record cannot be read, no mail is built for
                        // this event.
                        if (nStatus != 0)
                        {
                            break;
                        }

                        #region LOGIN or LOGOUT
                        // The subject names the event type, for example [Product Notification]
                        // login occurred, where Product is Brander.ProductName.
                        strSubject = String.Format("[{0} Notification] {1} occurred", Brander.ProductName, VaultTriggerEventType.GetTypeName(vte.Type));
                        // Both text and HTML bodies are built once and reused for every
                        // subscriber; each user's Html setting decides which one is sent.
                        StringBuilder sbLoginLogoutTxtBody = new StringBuilder(ConstructLoginLogoutTextEmailBody(Brander.ProductName,
                                                                                                                    strUserLogin,
                                                                                                                    VaultTriggerEventType.GetTypeName(vte.Type),
                                                                                                                    dtNotificationEventDateTime.ToString()));
                        string strLoginLogoutHTMLBody = ConstructLoginLogoutHtmlEmailBody(Brander.ProductName,
                                                                                                                    strUserLogin,
                                                                                                                    VaultTriggerEventType.GetTypeName(vte.Type),
                                                                                                                    dtNotificationEventDateTime.ToString());
                        // nProjectID is still -1 here, and nItemID is whatever the caller passed,
                        // so the subscriber query is not narrowed to a project.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        // The status above is not checked before this loop.
                        foreach (int nSubscriber in listSubscribers)
                        {
                            if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings))
                            {
                                // An empty address means the user gets no mail at all, digest
                                // included.
                                if (emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // SuppressMyEvents leaves out only the user who caused the
                                    // event; everyone else still qualifies.
                                    if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                    {
                                        // Digest users get the mail stored for later;
                                        // SendEmailDigests sends it on its own schedule.
                                        if (emailSettings.Digest)
                                        {
                                            // put in digest area for user
                                            nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                string.Format("{0}", strSubject),
                                                                                                sbLoginLogoutTxtBody.ToString(),
                                                                                                strLoginLogoutHTMLBody);
                                        }
                                        else
                                        {
                                            // The recipient is formatted as "Name" <address>, and
                                            // the body chosen here must agree with the Html flag
                                            // passed alongside it.
                                            emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                        string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                        emailSettings.Html ? strLoginLogoutHTMLBody : sbLoginLogoutTxtBody.ToString(),
                                                                        emailSettings.Html));
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.UpdateRepository:
                        #region UPDATE REPOSITORY
                        // The subject names the repository and the committing user taken from the
                        // transaction detail.
                        strSubject = String.Format("[{0} Change - {1}] {2} has changed one or more objects", Brander.ProductName, strRepositoryName, txDetails.UserLogin);
                        // Placeholders: {0} newline, {1} product, {2} user, {3} transaction date,
                        // {4} comment. The changed paths are appended after it.
                        string strContents = @"You have requested to be notified of changes in {1}{0}{0}{2} took action on {3}.  {2}’s comment for the transaction is:{0}{0}{4}{0}{0}The changes made are:{0}{0}";

                        // Recipients come only from hashChangeUsers, which already reflects
                        // subscriptions, watches and read rights.
                        if (hashChangeUsers != null && hashChangeUsers.Count > 0)
                        {
                            foreach (KeyValuePair<int, Dictionary<string, List<UserChange>>> pairUserChanges in hashChangeUsers)
                            {
                                nUserID = pairUserChanges.Key;

                                // Users with changes but no email settings are skipped.
                                if (hashUserEmailSettings.TryGetValue(nUserID, out emailSettings))
                                {
                                    if (emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nUserID)
                                        {
                                            // only the kinds of change the user chose in the notification criteria
                                            if (hashChangeUsers.TryGetValue(nUserID, out hashUser) && (hashUser = emailSettings.ChosenChanges(hashUser)).Count > 0)
                                            {
                                                // The date shown is the first history item's TxDate,
                                                // taken as the date of the whole transaction.
                                                strBody = string.Format(strContents, Environment.NewLine,
                                                    Brander.ProductName,
                                                    txDetails.UserLogin,
                                                    txDetails.Items[0].TxDate.ToString(),
                                                    txDetails.Comment);
                                                StringBuilder sbBodyUpdateRepo = new StringBuilder(strBody);
                                                foreach (KeyValuePair<string, List<UserChange>> pairPath in hashUser)
                                                {
                                                    string strPath = pairPath.Key;
                                                    foreach (UserChange uc in pairPath.Value)
                                                    {
                                                        // One line per change under each path. For example,
                                                        // $/src/a.cs -- Checked in.
                                                        sbBodyUpdateRepo.Append(string.Format(@"{1} -- {2}{0}", Environment.NewLine, strPath,
                                                                                                    uc.TxChgDesc.ChangeDescription));
                                                    }
                                                }
                                                // The %SERVERURL% token is written into the body as
                                                // it stands; this class does not replace it.
                                                sbBodyUpdateRepo.Append(string.Format(@"{0}For more details on this transaction, go to {0}%SERVERURL%/VaultService/VaultWeb/TransactionDetails.aspx?repid={1}&txid={2}{0}",
                                                                                         Environment.NewLine, nRepID, txDetails.TxID));

                                                // The HTML body is built from the same filtered
                                                // per-path changes as the text body.
                                                string strUpdateRepoContendHTML = ConstructEndTxHtmlEmailBody(Brander.ProductName, txDetails.UserLogin,
                                                txDetails.Items[0].TxDate.ToString(),
                                                txDetails.Comment, hashUser, nRepID, txDetails.TxID);

                                                if (emailSettings.Digest)
                                                {
                                                    // put in digest area for user
                                                    nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nUserID,
                                       string.Format("{0}", strSubject),
                                       sbBodyUpdateRepo.ToString(),
                                       strUpdateRepoContendHTML);
                                                }
                                                else
                                                {
                                                    emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                                string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                                emailSettings.Html ? strUpdateRepoContendHTML : sbBodyUpdateRepo.ToString(),
                                                                                emailSettings.Html));
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.CheckOutChange:
                        #region CHECKOUT LIST CHANGE
                        // ToList copies the list IDs first, so the loop runs over a snapshot of
                        // the event's collection.
                        foreach (long lCOListID in ((VaultTriggerEventCheckOutChange)vte).COListID.ToList())
                        {
                            dtNotificationEventDateTime = new VaultDateTime();
                            nscclChange = new NotifySCCLockChange(dtNotificationEventDateTime);
                            // Same detail arguments as the application path: any user, not only
                            // public items, no detail limit.
                            nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(lCOListID,
                                                                                        0,
                                                                                        false,
                                                                                        int.MaxValue,
                                                                                        ref nscclChange);
                            // A list whose details cannot be read is skipped, and processing moves
                            // on to the next list.
                            if (nStatus == 0 && nscclChange != null)
                            {
                                // nRepID is overwritten with the checkout list's own repository,
                                // so later lists and checks use that repository.
                                nRepID = nscclChange.RepID;
                                nStatus = IsSecurityEnabled(nRepID, out bSecurityEnabled);
                                if (nStatus == 0)
                                {
                                    // The subscriber query is repeated for each list, with
                                    // nProjectID still -1.
                                    nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                                    if (nStatus == 0 && listSubscribers != null)
                                    {
                                        foreach (int nSubscriber in listSubscribers)
                                        {
                                            if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings))
                                            {
                                                if (emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                                {
                                                    if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                                    {
                                                        // Subscribers without access to the list's
                                                        // repository get nothing for this list.
                                                        nStatus = _vaultNotifyDataStore.CheckUserRepository(nRepID, nSubscriber, out bUserHasRepository);
                                                        if (nStatus == 0 && bUserHasRepository)
                                                        {
                                                            if (bSecurityEnabled)
                                                            {
                                                                // A new filtered list is made for each subscriber,
                                                                // so one user's rights never affect another's mail.
                                                                listLockChangesFiltered = new List<NotifySCCLockChangeDetailItem>();
                                                                if (!hashUserSecurityRights.TryGetValue(nSubscriber, out vusrb))
                                                                {
                                                                    nStatus = LoadPermissions(bSecurityEnabled, nRepID, nSubscriber, -1, out vusrb);
                                                                    if (vusrb != null)
                                                                    {
                                                                        hashUserSecurityRights.Add(nSubscriber, vusrb);
                                                                    }
                                                                }
                                                                // Copies the detail items, then keeps only those
                                                                // whose repository path this user may read.
                                                                listLockChanges = nscclChange.SCCLockDetails.ToList();
                                                                foreach (NotifySCCLockChangeDetailItem item in listLockChanges)
                                                                {
                                                                    if (CheckPermissions(bSecurityEnabled, item.RepositoryPath, (uint)PermissionsUtils.enumRepositoryRight.enumRepositoryRightRead, vusrb))
                                                                    {
                                                                        listLockChangesFiltered.Add(item);
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // With security off, the user receives every lock
                                                                // change in the list.
                                                                listLockChangesFiltered = nscclChange.SCCLockDetails.ToList();
                                                            }
                                                            // A subscriber left with no readable items gets no
                                                            // mail for this list.
                                                            if (listLockChangesFiltered.Count > 0)
                                                            {
                                                                // The subject's locked or unlocked word comes from
                                                                // the first detail item only, even if the body lists
                                                                // a mix.
                                                                strSubject = String.Format("[{0} Notification] Checkout List Change: items {1}", Brander.ProductName,
                                                                                              nscclChange.SCCLockDetails[0].LockChangeType == (int)NotifySCCLockChangeDetailItem.ChangeType.ct_Locked ? "locked" : "unlocked");

                                                                StringBuilder sbChangeTxtEmailBody = new StringBuilder(ConstructCheckOutChangeTextEmailBody(Brander.ProductName,
                                                                                                                                                                nscclChange,
                                                                                                                                                                listLockChangesFiltered));
                                                                string strChangeHTMLEmailBody = ConstructCheckOutChangeHtmlEmailBody(Brander.ProductName,
                                                                                                                                                                nscclChange,
                                                                                                                                                                listLockChangesFiltered);

                                                                if (emailSettings.Digest)
                                                                {
                                                                    // put in digest area for user
                                                                    nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                        string.Format("{0}", strSubject),
                                                                                                        sbChangeTxtEmailBody.ToString(),
                                                                                                        strChangeHTMLEmailBody);
                                                                }
                                                                else
                                                                {
                                                                    emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                                                string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                                                emailSettings.Html ? strChangeHTMLEmailBody : sbChangeTxtEmailBody.ToString(),
                                                                                                emailSettings.Html));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } // foreach CO List ID in changed list
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.AddWorkItem:
                        #region ADD WORK ITEM
                        // -1 for nProjectID; nItemID is the caller's item. Project-level
                        // subscribers are fetched only when the direct query succeeds.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, -1, 0, out hashProjectAlertUsers);
                        }

                        // Leaves when either query failed, or when neither direct nor project
                        // subscribers exist.
                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }
                        dtNotificationEventDateTime = new VaultDateTime();
                        // The work item detail object starts with only its type, ID and custom
                        // labels; the data store fills the rest.
                        nwitChange = new NotifyWITItem((long)VaultTriggerEventType.AddWorkItem, dtNotificationEventDateTime);
                        nwitChange.ItemID = nItemID;
                        VaultTriggerEventAddWorkItem vteAdd = (vte as VaultTriggerEventAddWorkItem);
                        nwitChange.Custom1Title = vteAdd.CustomLabel1;
                        nwitChange.Custom2Title = vteAdd.CustomLabel2;

                        // The first argument, 1, is the data store's selector noted as any
                        // matching assignee or resolver, and the event ID ties the lookup to this
                        // event.
                        nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee or resolver
                                                                                    nNotificationEventID,
                                                                                    ref nwitChange);
                        if (nStatus != 0) break;

                        // send email to targeted audiences
                        foreach (int nSubscriber in listSubscribers)
                        {
                            // The public-access check uses the project of the fetched item. A user
                            // limited to public access receives only items with AccessType 1.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitChange.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply public access filter, if any issue then don't send
                                if (!bUserLimitedToPublicAccess || nwitChange.AccessType == 1)
                                {
                                    if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                    {
                                        // Subject example: [Product New (Bug) - Web:42] Login
                                        // fails, built from type, project, item ID and
                                        // description.
                                        strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    string.Format("New ({0})", nwitChange.Type),
                                                                                                    nwitChange.Project, nwitChange.ItemID, nwitChange.Description);

                                        // TypeID 5 selects the discussion-message body in place of
                                        // the item-details body. The same test picks the HTML
                                        // variant below.
                                        if (nwitChange.TypeID == 5)
                                        {
                                            strBody = ConstructDiscussionItemTextEmailBody(nwitChange);
                                        }
                                        else
                                        {
                                            strBody = ConstructAddItemTextEmailBody(nwitChange);
                                        }

                                        StringBuilder sbTextAddEmailBody = new StringBuilder(strBody);
                                        string strHTMLAddEmailBody;
                                        if (nwitChange.TypeID == 5)
                                        {
                                            strHTMLAddEmailBody = ConstructDiscussionItemHtmlEmailBody(nwitChange);
                                        }
                                        else
                                        {
                                            strHTMLAddEmailBody = ConstructAddItemHtmlEmailBody(Brander.ProductName, strUserLogin, nwitChange);
                                        }
                                        if (emailSettings.Digest)
                                        {
                                            // put in digest area for user
                                            nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                string.Format("{0}", strSubject),
                                                                                                sbTextAddEmailBody.ToString(),
                                                                                                strHTMLAddEmailBody);
                                        }
                                        else
                                        {
                                            emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                        string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                        emailSettings.Html ? strHTMLAddEmailBody : sbTextAddEmailBody.ToString(),
                                                                        emailSettings.Html));
                                        }
                                    }
                                    // since this user is already emailed, remove them from the project subscription check-down list
                                    if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                    {
                                        // Once handled as a direct subscriber, the user is removed
                                        // from the project list, so nobody gets the same item
                                        // twice.
                                        hashProjectAlertUsers.Remove(nSubscriber);
                                        nps = null;
                                    }
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        // Only project subscribers who were not direct subscribers remain here.
                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            // The same public-access lookup as for direct subscribers.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitChange.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // Apply the public access filter and the notification settings for everyone, and make sure
                                // an assignee/resolver is not notified of a change they made themselves
                                if (((!bUserLimitedToPublicAccess || nwitChange.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitChange.AssigneeID == nSubscriber || nwitChange.ResolverID == nSubscriber) && vte.UserID != nSubscriber))

                                {
                                    // A project subscriber passes if they chose notify-for-all and
                                    // meet the public-access and self-event rules. They also pass
                                    // if they chose assignee-only, are the item's assignee or
                                    // resolver, and did not cause the event.
                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    string.Format("New ({0})", nwitChange.Type),
                                                                                                    nwitChange.Project, nwitChange.ItemID, nwitChange.Description);

                                    if (nwitChange.TypeID == 5)
                                    {
                                        strBody = ConstructDiscussionItemTextEmailBody(nwitChange);
                                    }
                                    else
                                    {
                                        strBody = ConstructAddItemTextEmailBody(nwitChange);
                                    }

                                    StringBuilder sbTextAddEmailBody = new StringBuilder(strBody);
                                    string strHTMLAddEmailBody;
                                    if (nwitChange.TypeID == 5)
                                    {
                                        strHTMLAddEmailBody = ConstructDiscussionItemHtmlEmailBody(nwitChange);
                                    }
                                    else
                                    {
                                        strHTMLAddEmailBody = ConstructAddItemHtmlEmailBody(Brander.ProductName, strUserLogin, nwitChange);
                                    }

                                    if (emailSettings.Digest)
                                    {
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbTextAddEmailBody.ToString(),
                                                                                            strHTMLAddEmailBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strHTMLAddEmailBody : sbTextAddEmailBody.ToString(),
                                                                    emailSettings.Html));
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.ModifyWorkItem:
                        #region MODIFY WORK ITEM
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = MotifyWorkItem");

                        // Same subscriber gathering as for added items, with project -1 and the
                        // caller's item ID.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, -1, 0, out hashProjectAlertUsers);
                        }

                        // The same early exit: a failed query, or no subscribers of either kind.
                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }

                        dtNotificationEventDateTime = new VaultDateTime();
                        // The detail object is filled for this event the same way as for added
                        // items.
                        nwitChange = new NotifyWITItem((long)VaultTriggerEventType.ModifyWorkItem, dtNotificationEventDateTime);
                        nwitChange.ItemID = nItemID;
                        VaultTriggerEventModifyWorkItem vteModify = (vte as VaultTriggerEventModifyWorkItem);
                        nwitChange.Custom1Title = vteModify.CustomLabel1;
                        nwitChange.Custom2Title = vteModify.CustomLabel2;

                        // The selector 1 and the event ID, as in the add case.
                        nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee or resolver
                                                                                    nNotificationEventID,
                                                                                    ref nwitChange);
                        // Whether the modification carried a change comment decides whether both
                        // bodies end with that comment.
                        bool bModifyCommentExist = (vte as VaultTriggerEventModifyWorkItem).ChangeCommentExists;
                        if (nStatus != 0) break;

                        // The login stored with the item details is preferred; (unknown login) is
                        // the fallback when it is missing.
                        if (nwitChange.UserLogin != null && nwitChange.UserLogin.Length > 0)
                        {
                            strUserLogin = nwitChange.UserLogin;
                        }
                        else
                        {
                            strUserLogin = @"(unknown login)";
                        }

                        SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Retrieved work item information for Item ID {0}", nItemID));
                        // Field name to old value text, used by both body builders. Adding the
                        // same field name twice would throw from Dictionary.Add.
                        dictChanges = new Dictionary<string, string>();
                        VaultTriggerEventWorkItemChange estChange = null;
                        VaultTriggerEventWorkItemChange estUnitsChange = null;
                        foreach (VaultTriggerEventWorkItemChange workItemChange in vteModify.WorkItemChanges)
                        {
                            // build a tailored change description
                            if (workItemChange.FieldName == "Description")
                            {
                                // Description changes get a line break and an indented old value,
                                // since descriptions may be long.
                                dictChanges.Add(workItemChange.FieldName, string.Format("{0}                was: {1}{0}",
                                                                                            Environment.NewLine, workItemChange.OldValue));
                            }
                            else if (workItemChange.FieldName == "Time Estimate Unit")
                            {
                                // The estimate unit and value are held back and merged below, so
                                // they show up as one combined field.
                                estUnitsChange = workItemChange;
                            }
                            else if (workItemChange.FieldName == "Time Estimate Value")
                            {
                                estChange = workItemChange;
                            }
                            else
                            {
                                // Every other field shows its old value in brackets. For example,
                                // Status with old value New gives [was: New].
                                dictChanges.Add(workItemChange.FieldName, string.Format("[was: {0}]", workItemChange.OldValue));
                            }
                        }
                        // was it really a time estimate change?
                        if (estChange != null && estUnitsChange != null)
                        {
                            // A unit with a positive old ID means there was an earlier estimate.
                            // For example, value 3 with unit Days gives [was: 3 Days].
                            if (estUnitsChange.OldID > 0)
                            {
                                dictChanges["Time Estimate Combo"] = string.Format("[was: {0}]", string.Format("{0} {1}",
                                                                                                estChange.OldValue, estUnitsChange.OldValue));
                            }
                            else if (estUnitsChange.NewID > 0)
                            {
                                // No old unit but a positive new unit means the estimate was newly
                                // set, so the old value shows as empty brackets.
                                dictChanges["Time Estimate Combo"] = string.Format("[was: {0}]", string.Empty);
                            }
                        }

                        // send email to targeted audiences
                        foreach (int nSubscriber in listSubscribers)
                        {
                            // Public access is checked against the item's project for each direct
                            // subscriber.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitChange.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0)
                            {
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                // Both the settings lookup and a non-empty address are required
                                // before any filtering.
                                if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // apply public access filter, if any issue then dont send
                                    if (!bUserLimitedToPublicAccess || nwitChange.AccessType == 1)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                        {
                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                            strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    string.Format("Change ({0})", nwitChange.Type),
                                                                                                    nwitChange.Project, nwitChange.ItemID, nwitChange.Description);

                                            // The text body lists current values followed by the
                                            // bracketed old value of each changed field.
                                            strBody = ConstructModifyItemTextEmailBody(strUserLogin, nwitChange, bModifyCommentExist, dictChanges);

                                            StringBuilder sbChgTxtBody = new StringBuilder(strBody);
                                            string strChgHTMLBody = ConstructModifyItemHtmlEmailBody(Brander.ProductName, strUserLogin, nwitChange,
                                                                                                        bModifyCommentExist, dictChanges);
                                            if (emailSettings.Digest)
                                            {
                                                // put in digest area for user
                                                nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                    string.Format("{0}", strSubject),
                                                                                                    sbChgTxtBody.ToString(),
                                                                                                    strChgHTMLBody);
                                                if (nStatus == 0)
                                                {
                                                    SimpleLogger.Log.WriteLine("pluginnotifydebug", "Email body stored for digest");
                                                }
                                            }
                                            else
                                            {
                                                emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                            string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                            emailSettings.Html ? strChgHTMLBody : sbChgTxtBody.ToString(),
                                                                            emailSettings.Html));
                                                SimpleLogger.Log.WriteLine("pluginnotifydebug", "Email information added to list for sending now");
                                            }

                                        }
                                        // since this user is already emailed, remove them from the project subscription check-down list
                                        if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                        {
                                            // Removal happens once the public-access check passes,
                                            // even if the self-event rule stopped the mail itself.
                                            hashProjectAlertUsers.Remove(nSubscriber);
                                            nps = null;
                                        }
                                    }
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        // Same project-level rule as for added items, applied to the modified
                        // item.
                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            // Public-access state is looked up again for each remaining project
                            // subscriber.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitChange.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nwitChange.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitChange.AssigneeID == nSubscriber || nwitChange.ResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    string.Format("Change ({0})", nwitChange.Type),
                                                                                                    nwitChange.Project, nwitChange.ItemID, nwitChange.Description);

                                    strBody = ConstructModifyItemTextEmailBody(strUserLogin, nwitChange, bModifyCommentExist, dictChanges);
                                    StringBuilder sbChgTxtBody = new StringBuilder(strBody);
                                    string strChgHTMLBody = ConstructModifyItemHtmlEmailBody(Brander.ProductName, strUserLogin, nwitChange,
                                                                                                        bModifyCommentExist, dictChanges);


                                    if (emailSettings.Digest)
                                    {
                                        // put in digest area for user
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbChgTxtBody.ToString(),
                                                                                            strChgHTMLBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strChgHTMLBody : sbChgTxtBody.ToString(),
                                                                    emailSettings.Html));
                                    }

                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.DeleteWorkItem:
                        #region DELETE WORK ITEM
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = DeleteWorkItem");

                        // The deleted item's fields arrive as old values on the event, because the
                        // item can no longer be looked up.
                        dictChanges = new Dictionary<string, string>();
                        // The event is cast to its delete type to reach WorkItemChanges, ItemID
                        // and the custom labels.
                        VaultTriggerEventDeleteWorkItem vteDelete = (vte as VaultTriggerEventDeleteWorkItem);
                        // Every field is kept as name to old value, and the IDs needed to target
                        // recipients are pulled out below.
                        foreach (VaultTriggerEventWorkItemChange workItemChange in vteDelete.WorkItemChanges)
                        {
                            // Unlike the modify case, values are stored bare, with no [was: ]
                            // wrapper, since the builders print them as final values.
                            dictChanges.Add(workItemChange.FieldName, (workItemChange.OldValue));

                            // save item details for target lookups                                           

                            if (workItemChange.FieldName.Equals("Project"))
                            {
                                // The project comes from the Project field's old ID, so the
                                // subscriber queries below can filter by project.
                                nProjectID = workItemChange.OldID;
                            }
                            else if (workItemChange.FieldName.Equals("Assignee"))
                            {
                                // Assignee and resolver IDs feed the assignee-only rule for
                                // project subscribers.
                                nAssigneeID = workItemChange.OldID;
                            }
                            else if (workItemChange.FieldName.Equals("Resolver"))
                            {
                                nResolverID = workItemChange.OldID;
                            }
                            else if (workItemChange.FieldName.Equals("Access Type"))
                            {
                                // Access type from the deleted item. A value of 1 lets public-only
                                // users receive the mail.
                                nAccessType = workItemChange.OldID;
                            }
                        }

                        // Unlike the add and modify cases, the project ID recovered above is
                        // passed to both subscriber queries.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrived from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, nProjectID, 0, out hashProjectAlertUsers);
                        }

                        // The same early exit when a query failed or nobody subscribes.
                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }

                        foreach (int nSubscriber in listSubscribers)
                        {
                            // Public access is checked against the deleted item's project.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0)
                            {
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // apply public access filter, if any issue then dont send
                                    if (!bUserLimitedToPublicAccess || nAccessType == 1)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                        {
                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                            // Type, project and description fall back to (Unknown)
                                            // when the deleted snapshot lacks them.
                                            if (!dictChanges.TryGetValue("Type", out strOldType))
                                                strOldType = "(Unknown)";
                                            if (!dictChanges.TryGetValue("Project", out strOldProject))
                                                strOldProject = "(Unknown)";
                                            if (!dictChanges.TryGetValue("Description", out strOldDesc))
                                                strOldDesc = "(Unknown)";

                                            strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    string.Format("Delete ({0})", strOldType),
                                                                                                    strOldProject, vteDelete.ItemID, strOldDesc);

                                            // The text builder receives the already resolved type,
                                            // project and description so that subject and body
                                            // agree.
                                            strBody = ConstructDeleteItemTextEmailBody(vteDelete, dictChanges, strOldType, strOldProject, strOldDesc);

                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Building email body in text and HTML");
                                            StringBuilder sbChgTxtBody = new StringBuilder(strBody);
                                            string strChgHTMLBody = ConstructDeleteItemHtmlEmailBody(Brander.ProductName, strUserLogin, vteDelete, dictChanges,
                                                strOldType, strOldProject, strOldDesc);

                                            if (emailSettings.Digest)
                                            {
                                                // put in digest area for user
                                                nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                    string.Format("{0}", strSubject),
                                                                                                    sbChgTxtBody.ToString(),
                                                                                                    strChgHTMLBody);
                                                if (nStatus == 0)
                                                {
                                                    SimpleLogger.Log.WriteLine("pluginnotifydebug", "Email body stored for digest");
                                                }
                                            }
                                            else
                                            {
                                                emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                            string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                            emailSettings.Html ? strChgHTMLBody : sbChgTxtBody.ToString(),
                                                                            emailSettings.Html));
                                                SimpleLogger.Log.WriteLine("pluginnotifydebug", "Email information added to list for sending now");
                                            }

                                        }
                                        // since this user is already emailed, remove them from the project subscription check-down list
                                        if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                        {
                                            hashProjectAlertUsers.Remove(nSubscriber);
                                            nps = null;
                                        }
                                    }
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            // Same public-access lookup for the remaining project subscribers of
                            // the deleted item's project.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nAccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nAssigneeID == nSubscriber || nResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                    if (!dictChanges.TryGetValue("Type", out strOldType))
                                        strOldType = "(Unknown)";
                                    if (!dictChanges.TryGetValue("Project", out strOldProject))
                                        strOldProject = "(Unknown)";
                                    if (!dictChanges.TryGetValue("Description", out strOldDesc))
                                        strOldDesc = "(Unknown)";

                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                            string.Format("Delete ({0})", strOldType),
                                                                                            strOldProject, vteDelete.ItemID, strOldDesc);

                                    strBody = ConstructDeleteItemTextEmailBody(vteDelete, dictChanges, strOldType, strOldProject, strOldDesc);
                                    StringBuilder sbChgTxtBody = new StringBuilder(strBody);
                                    string strChgHTMLBody = ConstructDeleteItemHtmlEmailBody(Brander.ProductName, strUserLogin, vteDelete, dictChanges,
                                        strOldType, strOldProject, strOldDesc);

                                    if (emailSettings.Digest)
                                    {
                                        // put in digest area for user
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbChgTxtBody.ToString(),
                                                                                            strChgHTMLBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strChgHTMLBody : sbChgTxtBody.ToString(),
                                                                    emailSettings.Html));
                                    }

                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.AddWorkItemAttachment:
                        #region ADD WORK ITEM ATTACHMENT
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = AddWorkItemAttachment");

                        // nProjectID is still -1, so both subscriber queries are unfiltered by
                        // project for attachments.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, nProjectID, 0, out hashProjectAlertUsers);
                        }

                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }

                        dtNotificationEventDateTime = new VaultDateTime();

                        // do a query -- per attachment ID -- for the item detail
                        VaultTriggerEventAddWorkItemAttachment vteAdditem = (vte as VaultTriggerEventAddWorkItemAttachment);
                        // Each added attachment is looked up and mailed separately, so a user can
                        // receive one mail per attachment.
                        foreach (VaultTriggerEventAttachment nAddedAttachment in vteAdditem.Attachments)
                        {
                            // A new detail object per attachment, identified by attachment ID.
                            nwitAttach = new NotifyWITAttachment((long)VaultTriggerEventType.AddWorkItemAttachment, dtNotificationEventDateTime);
                            nwitAttach.AttID = nAddedAttachment.AttachmentID;

                            // The selector 1 only; this overload takes no event ID.
                            nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee or resolver
                                                                                        ref nwitAttach);
                            if (nStatus == 0)
                            {
                                if (nwitAttach.UserLogin != null && nwitAttach.UserLogin.Length > 0)
                                {
                                    strUserLogin = nwitAttach.UserLogin;
                                }
                                else
                                {
                                    strUserLogin = @"(unknown login)";
                                }

                                // send email to targeted audiences
                                foreach (int nSubscriber in listSubscribers)
                                {
                                    // Public access is checked against the project of the current
                                    // attachment's item.
                                    nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitAttach.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                                    if (nStatus == 0)
                                    {
                                        SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                        if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                        {
                                            // apply public access filter, if any issue then dont send
                                            if (!bUserLimitedToPublicAccess || nwitAttach.AccessType == 1)
                                            {
                                                if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                                {
                                                    SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                            "Attachment Added",
                                                                                            nwitAttach.Project, nwitAttach.ItemID, nwitAttach.AttDescription);
                                                    strBody = ConstructAddAttachmentTextEmailBody(vteAdditem, nAddedAttachment, nwitAttach);

                                                    StringBuilder sbTextAddEmailBody = new StringBuilder(strBody);
                                                    string strHTMLAddEmailBody = ConstructAddAttachmentHtmlEmailBody(Brander.ProductName, strUserLogin, nAddedAttachment, vteAdditem, nwitAttach);
                                                    if (emailSettings.Digest)
                                                    {
                                                        // put in digest area for user
                                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                            string.Format("{0}", strSubject),
                                                                                                            sbTextAddEmailBody.ToString(),
                                                                                                            strHTMLAddEmailBody);
                                                    }
                                                    else
                                                    {
                                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                                    emailSettings.Html ? strHTMLAddEmailBody : sbTextAddEmailBody.ToString(),
                                                                                    emailSettings.Html));
                                                    }
                                                }
                                            }
                                        }
                                        // since this user is already emailed, remove them from the project subscription check-down list
                                        if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                        {
                                            // Removed from the project list during the first
                                            // attachment's pass. Later attachments only reach
                                            // project subscribers through the loop below.
                                            hashProjectAlertUsers.Remove(nSubscriber);
                                            nps = null;
                                        }
                                    }
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        // nwitAttach here is the object from the last attachment processed above,
                        // so its project, assignee and resolver decide eligibility.
                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            // Same public-access lookup, made with the last attachment's project.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitAttach.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nwitAttach.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitAttach.AssigneeID == nSubscriber || nwitAttach.ResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    // An eligible project subscriber gets one mail per attachment,
                                    // but every subject uses the last attachment's description.
                                    foreach (VaultTriggerEventAttachment nAddedAttachment in vteAdditem.Attachments)
                                    {
                                        strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                "Attachment Added",
                                                                                nwitAttach.Project, nwitAttach.ItemID, nwitAttach.AttDescription);
                                        strBody = ConstructAddAttachmentTextEmailBody(vteAdditem, nAddedAttachment, nwitAttach);
                                        StringBuilder sbTextAddEmailBody = new StringBuilder(strBody);
                                        string strHTMLAddEmailBody = ConstructAddAttachmentHtmlEmailBody(Brander.ProductName, strUserLogin, nAddedAttachment, vteAdditem, nwitAttach);
                                        if (emailSettings.Digest)
                                        {
                                            // put in digest area for user
                                            nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                string.Format("{0}", strSubject),
                                                                                                sbTextAddEmailBody.ToString(),
                                                                                                strHTMLAddEmailBody);
                                        }
                                        else
                                        {
                                            emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                        string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                        emailSettings.Html ? strHTMLAddEmailBody : sbTextAddEmailBody.ToString(),
                                                                        emailSettings.Html));
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.DeleteWorkItemAttachment:
                        #region DELETE WORK ITEM ATTACHMENT
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = DeleteWorkItemAttachment");
                        dtNotificationEventDateTime = new VaultDateTime();
                        VaultTriggerEventDeleteWorkItemAttachment vteDAttachment = (vte as VaultTriggerEventDeleteWorkItemAttachment);

                        // For a deleted attachment the item details are fetched first, because the
                        // project and item IDs needed for subscribers come from them.
                        nwitAttach = new NotifyWITAttachment((long)VaultTriggerEventType.DeleteWorkItemAttachment, dtNotificationEventDateTime);
                        nwitAttach.MsgID = vteDAttachment.MsgID;

                        // The event ID identifies the stored snapshot, and the message ID set
                        // above narrows the lookup.
                        nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee from event ID
                                                                                    nNotificationEventID,
                                                                                    ref nwitAttach);
                        // Project and item are copied out before the status check, so they hold
                        // whatever the lookup produced.
                        nProjectID = nwitAttach.ProjectID;
                        nItemID = nwitAttach.ItemID;
                        // Leaves the switch if the attachment's details could not be read.
                        if (nStatus != 0) break;

                        if (nwitAttach.UserLogin != null && nwitAttach.UserLogin.Length > 0)
                        {
                            strUserLogin = nwitAttach.UserLogin;
                        }
                        else
                        {
                            strUserLogin = @"(unknown login)";
                        }

                        // Subscribers are now filtered by the project and item just recovered.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, nProjectID, 0, out hashProjectAlertUsers);
                        }

                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "Project subscribers retrieved from database");

                        // send email to targeted audiences
                        foreach (int nSubscriber in listSubscribers)
                        {
                            // Public access is checked against the attachment's project.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitAttach.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0)
                            {
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", "Determined if user has public access only");
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // apply public access filter to both assignee and person making deletion; if violated then dont send
                                    if (!bUserLimitedToPublicAccess || nwitAttach.AccessType == 1)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                        {
                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                            strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                "Attachment Deleted",
                                                                                                nwitAttach.Project, nwitAttach.ItemID, nwitAttach.ItemDescription);
                                            strBody = ConstructDeleteAttachmentTextEmailBody(vteDAttachment, nwitAttach);

                                            StringBuilder sbTextDAEmailBody = new StringBuilder(strBody);
                                            string strHTMLDAEmailBody = ConstructDeleteAttachmentHtmlEmailBody(Brander.ProductName, strUserLogin, vteDAttachment, nwitAttach);

                                            if (emailSettings.Digest)
                                            {
                                                // put in digest area for user
                                                nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                    string.Format("{0}", strSubject),
                                                                                                    sbTextDAEmailBody.ToString(),
                                                                                                    strHTMLDAEmailBody);
                                            }
                                            else
                                            {
                                                emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                            string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                            emailSettings.Html ? strHTMLDAEmailBody : sbTextDAEmailBody.ToString(),
                                                                            emailSettings.Html));
                                            }
                                        }
                                    }
                                }
                                // since this user is already emailed, remove them from the project subscription check-down list
                                if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                {
                                    // Here removal from the project list also happens when the
                                    // settings check fails, as long as the public-access lookup
                                    // itself succeeded.
                                    hashProjectAlertUsers.Remove(nSubscriber);
                                    nps = null;
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitAttach.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nwitAttach.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitAttach.AssigneeID == nSubscriber || nwitAttach.ResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                            "Attachment Deleted",
                                                                                            nwitAttach.Project, nwitAttach.ItemID, nwitAttach.ItemDescription);
                                    strBody = ConstructDeleteAttachmentTextEmailBody(vteDAttachment, nwitAttach);
                                    StringBuilder sbTextDAEmailBody = new StringBuilder(strBody);
                                    string strHTMLDAEmailBody = ConstructDeleteAttachmentHtmlEmailBody(Brander.ProductName, strUserLogin, vteDAttachment, nwitAttach);
                                    if (emailSettings.Digest)
                                    {
                                        // put in digest area for user
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbTextDAEmailBody.ToString(),
                                                                                            strHTMLDAEmailBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strHTMLDAEmailBody : sbTextDAEmailBody.ToString(),
                                                                    emailSettings.Html));
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.AddWorkItemComment:
                        #region ADD WORK ITEM COMMENT
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = AddWorkItemComment");

                        // As with attachments, the project is -1 and the item is the caller's.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, nProjectID, 0, out hashProjectAlertUsers);
                        }

                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }
                        dtNotificationEventDateTime = new VaultDateTime();
                        VaultTriggerEventAddWorkItemComment vteAddcomment = (vte as VaultTriggerEventAddWorkItemComment);

                        // The comment detail object is keyed by both item ID and message ID.
                        nwitComment = new NotifyWITComment((long)VaultTriggerEventType.AddWorkItemComment, dtNotificationEventDateTime);
                        nwitComment.ItemID = nItemID;
                        nwitComment.MsgID = vteAddcomment.MsgID;

                        // The false argument leaves subject and detail differences unenforced when
                        // they are empty, unlike the modify-comment lookup.
                        nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee or resolver
                                                                                    false, //bSubjectAndDetailsDifferEvenForEmpty
                                                                                    ref nwitComment);
                        if (nStatus != 0) break;

                        if (nwitComment.UserLogin != null && nwitComment.UserLogin.Length > 0)
                        {
                            strUserLogin = nwitComment.UserLogin;
                        }
                        else
                        {
                            strUserLogin = @"(unknown login)";
                        }

                        // send email to targeted audiences
                        foreach (int nSubscriber in listSubscribers)
                        {
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitComment.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0)
                            {
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                // Settings and address checks come before the public-access
                                // filter, as in the other work item cases.
                                if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // apply public access filter, if any issue then dont send
                                    if (!bUserLimitedToPublicAccess || nwitComment.AccessType == 1)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                        {
                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                            strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    "Comment Added",
                                                                                                    nwitComment.Project, nwitComment.ItemID, nwitComment.ItemDescription);
                                            strBody = ConstructAddCommentTextEmailBody(strUserLogin, vteAddcomment, nwitComment);
                                            StringBuilder sbTextAddEmailBody = new StringBuilder(strBody);
                                            string strHTMLAddEmailBody = ConstructAddCommentHtmlEmailBody(Brander.ProductName, strUserLogin, vteAddcomment, nwitComment);
                                            if (emailSettings.Digest)
                                            {
                                                // put in digest area for user
                                                nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                    string.Format("{0}", strSubject),
                                                                                                    sbTextAddEmailBody.ToString(),
                                                                                                    strHTMLAddEmailBody);
                                            }
                                            else
                                            {
                                                emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                            string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                            emailSettings.Html ? strHTMLAddEmailBody : sbTextAddEmailBody.ToString(),
                                                                            emailSettings.Html));
                                            }
                                        }
                                    }
                                }
                                // since this user is already emailed, remove them from the project subscription check-down list
                                if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                {
                                    hashProjectAlertUsers.Remove(nSubscriber);
                                    nps = null;
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitComment.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nwitComment.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitComment.AssigneeID == nSubscriber || nwitComment.ResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                            "Comment Added",
                                                                                            nwitComment.Project, nwitComment.ItemID, nwitComment.ItemDescription);
                                    strBody = ConstructAddCommentTextEmailBody(strUserLogin, vteAddcomment, nwitComment);
                                    StringBuilder sbTextAddEmailBody = new StringBuilder(strBody);
                                    string strHTMLAddEmailBody = ConstructAddCommentHtmlEmailBody(Brander.ProductName, strUserLogin, vteAddcomment, nwitComment);
                                    if (emailSettings.Digest)
                                    {
                                        // put in digest area for user
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbTextAddEmailBody.ToString(),
                                                                                            strHTMLAddEmailBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strHTMLAddEmailBody : sbTextAddEmailBody.ToString(),
                                                                    emailSettings.Html));
                                    }

                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.ModifyWorkItemComment:
                        #region MODIFY WORK ITEM COMMENT
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = ModifyWorkItemComment");

                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, nProjectID, 0, out hashProjectAlertUsers);
                        }

                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }
                        dtNotificationEventDateTime = new VaultDateTime();
                        VaultTriggerEventModifyWorkItemComment vteModiComment = (vte as VaultTriggerEventModifyWorkItemComment);

                        nwitComment = new NotifyWITComment((long)VaultTriggerEventType.ModifyWorkItemComment, dtNotificationEventDateTime);
                        nwitComment.ItemID = nItemID;
                        nwitComment.MsgID = vteModiComment.MsgID;

                        // Here true enforces subject and comment differences even for empty
                        // values, so a change to or from empty text still shows.
                        nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee or resolver
                                                                                    true, // enforce subject/comment differences even for empty ones; this query no more expensive
                                                                                    ref nwitComment);
                        if (nStatus != 0) break;

                        // The event's own login is used for comment edits, not the login stored
                        // with the details.
                        if (vte.UserLogin != null && vte.UserLogin.Length > 0)
                        {
                            strUserLogin = vte.UserLogin;
                        }
                        else
                        {
                            strUserLogin = @"(unknown login)";
                        }

                        // send email to targeted audiences
                        foreach (int nSubscriber in listSubscribers)
                        {
                            // Public access is checked against the comment's project.
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitComment.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0)
                            {
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // apply public access filter, if any issue then dont send
                                    if (!bUserLimitedToPublicAccess || nwitComment.AccessType == 1)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                        {
                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                            strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                    "Comment Modified",
                                                                                                    nwitComment.Project, nwitComment.ItemID, nwitComment.ItemDescription);
                                            strBody = ConstructModifyCommentTextEmailBody(strUserLogin, vteModiComment, nwitComment);
                                            StringBuilder sbTextModiEmailBody = new StringBuilder(strBody);
                                            string strHTMLModiEmailBody = ConstructModifyCommentHtmlEmailBody(Brander.ProductName, strUserLogin, vteModiComment, nwitComment);
                                            if (emailSettings.Digest)
                                            {
                                                // put in digest area for user
                                                nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                    string.Format("{0}", strSubject),
                                                                                                    sbTextModiEmailBody.ToString(),
                                                                                                    strHTMLModiEmailBody);
                                            }
                                            else
                                            {
                                                emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                            string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                            emailSettings.Html ? strHTMLModiEmailBody : sbTextModiEmailBody.ToString(),
                                                                            emailSettings.Html));
                                            }
                                        }
                                    }
                                }
                            }
                            // since this user is already emailed, remove them from the project subscription check-down list
                            if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                            {
                                // This removal sits outside the status check, so a subscriber is
                                // dropped from the project list even when the public-access lookup
                                // fails.
                                hashProjectAlertUsers.Remove(nSubscriber);
                                nps = null;
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitComment.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nwitComment.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitComment.AssigneeID == nSubscriber || nwitComment.ResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                            "Comment Modified",
                                                                                            nwitComment.Project, nwitComment.ItemID, nwitComment.ItemDescription);
                                    strBody = ConstructModifyCommentTextEmailBody(strUserLogin, vteModiComment, nwitComment);
                                    StringBuilder sbModCTxtBody = new StringBuilder(strBody);
                                    string strModCHTMLBody = ConstructModifyCommentHtmlEmailBody(Brander.ProductName, strUserLogin, vteModiComment, nwitComment);
                                    if (emailSettings.Digest)
                                    {
                                        // put in digest area for user
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbModCTxtBody.ToString(),
                                                                                            strModCHTMLBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strModCHTMLBody : sbModCTxtBody.ToString(),
                                                                    emailSettings.Html));
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case (ulong)VaultTriggerEventType.DeleteWorkItemComment:
                        #region DELETE WORK ITEM COMMENT
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "vteType = DeleteWorkItemComment");
                        // For a deleted comment, the details are read first to learn its project
                        // and item.
                        dtNotificationEventDateTime = new VaultDateTime();
                        VaultTriggerEventDeleteWorkItemComment vteDeleteComment = (vte as VaultTriggerEventDeleteWorkItemComment);
                        nwitComment = new NotifyWITComment((long)VaultTriggerEventType.DeleteWorkItemComment, dtNotificationEventDateTime);
                        nwitComment.MsgID = vteDeleteComment.MsgID;
                        // The access type comes from the event; the public-access filters below
                        // use it.
                        nwitComment.AccessType = vteDeleteComment.AccessType;
                        // The event ID and the message ID together identify the deleted comment's
                        // stored details.
                        nStatus = _vaultNotifyDataStore.GetNotificationItemDetails(1, //any matching assignee or resolver
                                                                                    nNotificationEventID,
                                                                                    ref nwitComment);
                        // Copied before the status check, as in the deleted-attachment case.
                        nProjectID = nwitComment.ProjectID;
                        nItemID = nwitComment.ItemID;
                        if (nStatus != 0) break;

                        if (nwitComment.UserLogin != null && nwitComment.UserLogin.Length > 0)
                        {
                            strUserLogin = nwitComment.UserLogin;
                        }
                        else
                        {
                            strUserLogin = @"(unknown login)";
                        }

                        // Subscribers are filtered by the project and item recovered from the
                        // details.
                        nStatus = _vaultNotifyDataStore.GetEventSubscribers(nNotificationEventID, nProjectID, nItemID, out listSubscribers);
                        if (nStatus == 0)
                        {
                            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Subscribers retrieved from database");
                            // get project level subscribers
                            nStatus = _vaultNotifyDataStore.GetProjectSubscriptions(nNotificationEventID, nProjectID, 0, out hashProjectAlertUsers);
                        }

                        if (nStatus != 0 ||
                            (listSubscribers.Count <= 0 && hashProjectAlertUsers.Count <= 0))
                        {
                            break;
                        }

                        SimpleLogger.Log.WriteLine("pluginnotifydebug", "Project subscribers retrieved from database");
                        foreach (int nSubscriber in listSubscribers)
                        {
                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitComment.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0)
                            {
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", "Determined if user has public access only");
                                SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Checking userid {0}", nSubscriber));
                                if (hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                                {
                                    // apply public access filter, if any issue then dont send
                                    if (!bUserLimitedToPublicAccess || nwitComment.AccessType == 1)
                                    {
                                        if (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)
                                        {
                                            SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Prepping email for {0} to send to {1}", nSubscriber, emailSettings.EmailAddress));

                                            strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                                "Comment Deleted",
                                                                                                nwitComment.Project, nwitComment.ItemID, nwitComment.ItemDescription);
                                            strBody = ConstructDeleteCommentTextEmailBody(strUserLogin, vteDeleteComment, nwitComment);
                                            StringBuilder sbTextDAEmailBody = new StringBuilder(strBody);
                                            string strHTMLDAEmailBody = ConstructDeleteCommentHtmlEmailBody(Brander.ProductName, strUserLogin, vteDeleteComment, nwitComment);
                                            if (emailSettings.Digest)
                                            {
                                                // put in digest area for user
                                                nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                                    string.Format("{0}", strSubject),
                                                                                                    sbTextDAEmailBody.ToString(),
                                                                                                    strHTMLDAEmailBody);
                                            }
                                            else
                                            {
                                                emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                            string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                            emailSettings.Html ? strHTMLDAEmailBody : sbTextDAEmailBody.ToString(),
                                                                            emailSettings.Html));
                                            }
                                        }
                                    }
                                }
                                // since this user is already emailed, remove them from the project subscription check-down list
                                if (hashProjectAlertUsers.TryGetValue(nSubscriber, out nps))
                                {
                                    hashProjectAlertUsers.Remove(nSubscriber);
                                    nps = null;
                                }
                            }
                        }

                        // send emails to project level notifications
                        if (hashProjectAlertUsers.Count <= 0)
                        {
                            break;
                        }

                        foreach (KeyValuePair<int, NotifyProjectSubscription> pair in hashProjectAlertUsers)
                        {
                            int nSubscriber = pair.Key;
                            nps = pair.Value;

                            nStatus = _vaultNotifyDataStore.UserLimitedToPublicAccess(nwitComment.ProjectID, nSubscriber, out bUserLimitedToPublicAccess);
                            if (nStatus == 0 && hashUserEmailSettings.TryGetValue(nSubscriber, out emailSettings) && emailSettings.EmailAddress.CompareTo(string.Empty) != 0)
                            {
                                // apply restriction filter, if any restrictions, then don't send (since security layers not yet enabled)
                                if (((!bUserLimitedToPublicAccess || nwitComment.AccessType == 1) &&
                                     (nps.NotifyAction == NotifyAction.NotifyForAll) && (emailSettings.SuppressMyEvents == false || vte.UserID != nSubscriber)) ||
                                    (nps.NotifyAction == NotifyAction.NotifyForAssignee &&
                                     (nwitComment.AssigneeID == nSubscriber || nwitComment.ResolverID == nSubscriber) && vte.UserID != nSubscriber))
                                {
                                    strSubject = string.Format(@"[{0} {1} - {2}:{3}] {4}", Brander.ProductName,
                                                                                            "Comment Deleted",
                                                                                            nwitComment.Project, nwitComment.ItemID, nwitComment.ItemDescription);
                                    strBody = ConstructDeleteCommentTextEmailBody(strUserLogin, vteDeleteComment, nwitComment);
                                    StringBuilder sbTextDAEmailBody = new StringBuilder(strBody);
                                    string strHTMLDAEmailBody = ConstructDeleteCommentHtmlEmailBody(Brander.ProductName, strUserLogin, vteDeleteComment, nwitComment);
                                    if (emailSettings.Digest)
                                    {
                                        // put in digest area for user
                                        nStatus = _vaultNotifyDataStore.SaveEmailForDigest(nSubscriber,
                                                                                            string.Format("{0}", strSubject),
                                                                                            sbTextDAEmailBody.ToString(),
                                                                                            strHTMLDAEmailBody);
                                    }
                                    else
                                    {
                                        emails.Add(new NotifyEmail(string.Format("{0}", strSubject),
                                                                    string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                    emailSettings.Html ? strHTMLDAEmailBody : sbTextDAEmailBody.ToString(),
                                                                    emailSettings.Html));
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    // otherwise do nothing
                    default:
                        break;
                }
            }

            // 7.  Send the queued emails

            if (nStatus == 0)
            {
                // Runs only if the final status is 0. nStatus holds the last data store result
                // from the switch, so a failure there leaves the collected immediate emails
                // unsent.
                foreach (NotifyEmail email in emails)
                {
                    // Sent one at a time in collection order; each email carries its own HTML
                    // flag.
                    nStatus = _vaultNotifyDataStore.SendEmail(email.Subject, email.To, email.Body, email.Html);
                    if (nStatus == 0)
                    {
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("Email sent to [{0}], subject [{1}]", email.To, email.Subject));
                    }
                    else
                    {
                        // The first failed send is logged with its return code and stops the loop,
                        // so later recipients are not attempted and the error is returned.
                        SimpleLogger.Log.WriteLine("pluginnotifydebug", string.Format("ERROR:  Email sent to [{0}], subject [{1}], return code [{2}]", email.To, email.Subject, nStatus));
                        break;
                    }
                }
            }
            return nStatus;
        }

        /// <summary>
        /// Plain-text body with user, action and time on separate lines. {0} is the newline used
        /// throughout.
        /// </summary>
        private static string ConstructLoginLogoutTextEmailBody(string strProductName, string strUserLogin, string strAction, string strEventDateTime)
        {
            string strEmailBody = string.Format(
                "You have requested to be notified when a login or logout occurs in {1}{0}{0}"
                + "User: {2}{0}"
                + "Action: {3}{0}"
                + "Date/Time: {4}{0}{0}"
                , Environment.NewLine,
                    strProductName,
                    strUserLogin,
                    strAction,
                    strEventDateTime);
            return strEmailBody;
        }
        /// <summary>
        /// HTML variant of the login body. Every inserted value is HTML-encoded so names cannot
        /// break the markup.
        /// </summary>
        public string ConstructLoginLogoutHtmlEmailBody(string strProductName, string strUserLogin, string strAction, string strTxDate)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "You have requested to be notified when a login or logout occurs occur in {1}<br>{0}"
                + "<br>{0}"
                + "User: {2}<br>{0}"
                + "Action: {3}<br>{0}"
                + "Date/Time: {4}<br>{0}"
                + "<br>{0}"
                + "</body>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strProductName),
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    System.Web.HttpUtility.HtmlEncode(strAction),
                    System.Web.HttpUtility.HtmlEncode(strTxDate));
            return strEmailBody;
        }

        /// <summary>
        /// Text body for a checkout list change. It lists only the items passed in, already
        /// filtered by the caller for read rights.
        /// </summary>
        private static string ConstructCheckOutChangeTextEmailBody(string strProductName, NotifySCCLockChange nscclc,
                                                                    List<NotifySCCLockChangeDetailItem> listLockChanges)
        {
            StringBuilder sbTemp = new StringBuilder();
            sbTemp.Append(string.Format(
                 "You have requested to be notified when checkout list changes occur in {1}{0}{0}"
                 + "User: {2}{0}"
                 + "Date/Time: {3}{0}{0}{0}"
                 + "List of lock status changes:{0}{0}"
                 , Environment.NewLine,
                     strProductName,
                     nscclc.UserLogin,
                     nscclc.ItemDateTime.ToString()));
            // One line per lock change. For example, Locked $/src/a.cs.
            foreach (NotifySCCLockChangeDetailItem item in listLockChanges)
            {
                sbTemp.Append(string.Format(
                                "{1} {2}{0}"
                                , Environment.NewLine,
                                    item.LockChangeType == (int)NotifySCCLockChangeDetailItem.ChangeType.ct_Locked ? "Locked" : "Unlocked",
                                    item.RepositoryPath));
            }
            sbTemp.Append(Environment.NewLine);
            return sbTemp.ToString();
        }
        /// <summary>
        /// HTML variant. Repository paths are encoded; the Locked or Unlocked word is a fixed
        /// literal.
        /// </summary>
        public string ConstructCheckOutChangeHtmlEmailBody(string strProductName, NotifySCCLockChange nscclc, List<NotifySCCLockChangeDetailItem> listLockChanges)
        {
            StringBuilder sbTemp = new StringBuilder();
            sbTemp.Append(string.Format(
                 "<html>{0}"
                 + "<body>{0}"
                 + "You have requested to be notified when checkout list changes occur in {1}<br>{0}"
                 + "<br>{0}"
                 + "User: {2}<br>{0}"
                 + "Date/Time: {3}<br>{0}"
                 + "<br>{0}"
                 + "<br>{0}"
                 + "List of lock status changes:<br>{0}"
                 + "<br>{0}"
                 , Environment.NewLine,
                     System.Web.HttpUtility.HtmlEncode(strProductName),
                     System.Web.HttpUtility.HtmlEncode(nscclc.UserLogin),
                     System.Web.HttpUtility.HtmlEncode(nscclc.ItemDateTime.ToString())));
            foreach (NotifySCCLockChangeDetailItem item in listLockChanges)
            {
                sbTemp.Append(string.Format(
                                "{1} {2}<br>{0}"
                                , Environment.NewLine,
                                    item.LockChangeType == (int)NotifySCCLockChangeDetailItem.ChangeType.ct_Locked ? "Locked" : "Unlocked",
                                    System.Web.HttpUtility.HtmlEncode(item.RepositoryPath)));
            }
            sbTemp.Append(string.Format("<br>{0}</body>{0}</html>", Environment.NewLine));
            return sbTemp.ToString();
        }
        /// <summary>
        /// HTML body for a transaction. The change lines come from the per-path map; the
        /// transaction link keeps %SERVERURL% as a token.
        /// </summary>
        public string ConstructEndTxHtmlEmailBody(string strProductName, string strUserLogin, string strTxDate, string strTxComment,
                                                        Dictionary<string, List<UserChange>> hashUserChanges,
                                                        int nRepID, long nTxID)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "You have requested to be notified of changes in {1}<br>{0}"
                + "<br>{0}"
                + "{2} modified the item on {3}.  {2}’s comment for the transaction is:<br>{0}"
                + "<br>{0}"
                + "{4}<br>{0}"
                + "<br>{0}"
                + "The changes made are:<br>{0}"
                + "<br>{0}"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strProductName),
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    System.Web.HttpUtility.HtmlEncode(strTxDate),
                    System.Web.HttpUtility.HtmlEncode(strTxComment));
            // One line per change under each path. For example, $/src/a.cs -- Added<br>.
            string strUserChangesTemplate =
                "{1} -- {2}<br>{0}";
            // Only the repository and transaction IDs are filled in, both numbers, so this trailer
            // needs no encoding.
            string strEmailBodyTemplate2 =
                "<br>{0}"
                + "For more details on this transaction, go to<br>{0}"
                + "<a href=%SERVERURL%/VaultService/VaultWeb/TransactionDetails.aspx?repid={1}&txid={2}>%SERVERURL%/VaultService/VaultWeb/TransactionDetails.aspx?repid={1}&txid={2}</a><br>{0}"
                + "</body>{0}"
                + "</html>";
            StringBuilder sbUserChanges = new StringBuilder();
            // The keys are paths and each list holds that path's changes, in the order the walk
            // added them.
            foreach (KeyValuePair<string, List<UserChange>> user in hashUserChanges)
            {
                foreach (UserChange change in user.Value)
                {
                    sbUserChanges.Append(string.Format(strUserChangesTemplate, Environment.NewLine, System.Web.HttpUtility.HtmlEncode(user.Key),
                          System.Web.HttpUtility.HtmlEncode(change.TxChgDesc.ChangeDescription)));
                }
            }
            // The result is the header, then the change lines, then the link trailer.
            return strEmailBody + sbUserChanges.ToString() +
                string.Format(
                strEmailBodyTemplate2, Environment.NewLine, nRepID, nTxID);

        }

        /// <summary>
        /// Discussion message text body. The %...% tokens are left in the text as they are, and
        /// ItemURL supplies the tokenized link.
        /// </summary>
        private static string ConstructDiscussionItemTextEmailBody(NotifyWITItem nwiti)
        {
            // {3} is the item link between %LINEBREAK% tokens. {4} and {5} are the message subject
            // and body.
            string strEmailBody = string.Format(
                "{1} has added a message in the {2} project.{0}{0}"
                + "%DISCUSSIONPUBLISHEDAT%%LINEBREAK%{3}%LINEBREAK%%LINEBREAK%The discussion message follows below:{0}"
                + "Subject: {4}{0}{0}"
                + "{5}"
                , Environment.NewLine,
                    nwiti.Reporter,
                    nwiti.Project,
                    ItemURL(nwiti.ProjectID, nwiti.ItemID),
                    nwiti.Description,
                    nwiti.Details
                    );

            return strEmailBody;
        }
        /// <summary>
        /// HTML discussion body. The link text and href both come from ItemURL, which returns only
        /// fixed tokens and numbers.
        /// </summary>
        private static string ConstructDiscussionItemHtmlEmailBody(NotifyWITItem nwiti)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has added a message in the {2} project.<br>{0}"
                + "<br>{0}"
                + "%DISCUSSIONPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{3}\">{3}</a><br>{0}"
                + "<br>{0}"
                + "%ENDHYPERLINK%The discussion message follows below:<br>{0}"
                + "Subject: {4}<br>{0}"
                + "<br>{0}"
                + "{5}"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(nwiti.Reporter),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Project),
                    ItemURL(nwiti.ProjectID, nwiti.ItemID),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Description),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Details)
                    );

            return strEmailBody;
        }
        /// <summary>
        /// Text body for an added item. {8,-15} pads Status to 15 characters on the left side, and
        /// the custom titles are right-aligned in 21 characters.
        /// </summary>
        private static string ConstructAddItemTextEmailBody(NotifyWITItem nwiti)
        {
            // Tags is placeholder 26 although it prints between Reporter and Created; the index
            // just follows the argument order.
            string strEmailBody = string.Format(
                "{1} has added item #{2} in the {3} project,{0}"
                + "assigned to {4}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{5}%LINEBREAK%%LINEBREAK%Item information is below:{0}"
                + "               Type: {6}{0}"
                + "        Description: {7}{0}"
                + "             Status: {8,-15}{0}"
                + "           Assignee: {9}{0}"
                + "           Resolver: {10}{0}"
                + "           Category: {11}{0}"
                + "          Milestone: {12}{0}"
                + "           Priority: {13}{0}"
                + "            Project: {14}{0}"
                + "           Platform: {15}{0}"
                + "           Due Date: {16}{0}"
                + "      Time Estimate: {17}{0}"
                + "           Reporter: {18}{0}"
                + "               Tags: {26}{0}"
                + "            Created: {19}{0}"
                + "{20,21}: {21}{0}"
                + "{22,21}: {23}{0}"
                + "            Version: {24}{0}"
                + "            Details: {25}"
                , Environment.NewLine,
                    nwiti.Reporter,
                    nwiti.ItemID,
                    nwiti.Project,
                    (nwiti.Assignee.Length > 0) ? nwiti.Assignee : "(Nobody)",
                    ItemURL(nwiti.ProjectID, nwiti.ItemID),   // %5
                    nwiti.Type,
                    nwiti.Description,
                    nwiti.Status,
                    nwiti.Assignee,
                    nwiti.Resolver,
                    nwiti.Category,
                    nwiti.Milestone,
                    nwiti.Priority,
                    nwiti.Project,
                    nwiti.Platform,
                    ((!VaultDate.IsEmptyDate(nwiti.DueDate)) ? nwiti.DueDate.ToShortDateString() : string.Empty),
                    nwiti.TimeEstimate,
                    nwiti.Reporter,
                    nwiti.Created.ToString(),
                    nwiti.Custom1Title, // %20
                    nwiti.Custom1,
                    nwiti.Custom2Title,
                    nwiti.Custom2,
                    nwiti.Version,
                    nwiti.Details,
                    nwiti.Tags
                    );
            return strEmailBody;
        }
        /// <summary>
        /// HTML body for an added item. The opening line uses strUserLogin, whereas the text body
        /// uses the item's Reporter.
        /// </summary>
        private static string ConstructAddItemHtmlEmailBody(string strProductName, string strUserLogin, NotifyWITItem nwiti)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has added item #{2} in the {3} project,<br>{0}"
                + "assigned to {4}.<br>{0}"
                + "<br>{0}"
                + "%ITEMPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{5}\">{5}</a><br>{0}"
                + "<br>{0}"
                + "%ENDHYPERLINK%Item information is below:<br>{0}"
                + "               Type: {6}<br>{0}"
                + "        Description: {7}<br>{0}"
                + "             Status: {8,-15}<br>{0}"
                + "           Assignee: {9}<br>{0}"
                + "           Resolver: {10}<br>{0}"
                + "           Category: {11}<br>{0}"
                + "          Milestone: {12}<br>{0}"
                + "           Priority: {13}<br>{0}"
                + "            Project: {14}<br>{0}"
                + "           Platform: {15}<br>{0}"
                + "           Due Date: {16}<br>{0}"
                + "     Time Estimate: {17}<br>{0}"
                + "           Reporter: {18}<br>{0}"
                + "               Tags: {26}<br>{0}"
                + "            Created: {19}<br>{0}"
                + "{20,21}: {21}<br>{0}"
                + "{22,21}: {23}<br>{0}"
                + "            Version: {24}<br>{0}"
                + "            Details: {25}<br>{0}"
                + "</body><br>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    nwiti.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwiti.Project),
                    System.Web.HttpUtility.HtmlEncode((nwiti.Assignee.Length > 0) ? nwiti.Assignee : "(Nobody)"),
                    ItemURL(nwiti.ProjectID, nwiti.ItemID),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Type),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Description),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Status),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Assignee),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Resolver),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Category),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Milestone),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Priority),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Project),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Platform),
                    ((!VaultDate.IsEmptyDate(nwiti.DueDate)) ? nwiti.DueDate.ToShortDateString() : string.Empty),
                    System.Web.HttpUtility.HtmlEncode(nwiti.TimeEstimate),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Reporter),
                    nwiti.Created.ToString(),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Custom1Title),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Custom1),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Custom2Title),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Custom2),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Version),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Details),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Tags)
                    );
            return strEmailBody;
        }
        /// <summary>
        /// Text body for a modified item. Each field shows its current value, padded to 15
        /// characters, followed by the old-value text from htChanges, or nothing if the field did
        /// not change.
        /// </summary>
        private static string ConstructModifyItemTextEmailBody(string strUserLogin, NotifyWITItem nwiti, bool bChgCommentExists, Dictionary<string, string> htChanges)
        {
            string strType = string.Empty;
            string strDescription = string.Empty;
            string strStatus = string.Empty;
            string strAssignee = string.Empty;
            string strResolver = string.Empty;
            string strCategory = string.Empty;
            string strMilestone = string.Empty;
            string strPriority = string.Empty;
            string strProject = string.Empty;
            string strPlatform = string.Empty;
            string strDueDate = string.Empty;
            string strTimeEstimate = string.Empty;
            string strTags = string.Empty;
            string strVersion = string.Empty;
            string strDetails = string.Empty;
            string strCustom1 = string.Empty;
            string strCustom2 = string.Empty;

            // Example line: Status Open with change [was: New] prints as Status: Open, padded to
            // 15, then [was: New].
            string strEmailBody = string.Format(
                "{1} has modified item #{2} in the {3} project,{0}"
                + "assigned to {4}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{5}%LINEBREAK%%LINEBREAK%Item information is below:{0}"
                + "               Type: {6,-15} {7}{0}"
                + "        Description: {8} {9}{0}"
                + "             Status: {10,-15} {11}{0}"
                + "           Assignee: {12,-15} {13}{0}"
                + "           Resolver: {14,-15} {15}{0}"
                + "           Category: {16,-15} {17}{0}"
                + "          Milestone: {18,-15} {19}{0}"
                + "           Priority: {20,-15} {21}{0}"
                + "            Project: {22,-15} {23}{0}"
                + "           Platform: {24,-15} {25}{0}"
                + "           Due Date: {26,-15} {27}{0}"
                + "      Time Estimate: {28,-15} {29}{0}"
                + "           Reporter: {30}{0}"
                + "               Tags: {44,-15} {45}{0}"
                + "            Created: {31}{0}"
                + "{32,20}: {33,-15}{34}{0}"
                + "{35,20}: {36,-15}{37}{0}"
                + "            Version: {38,-15} {39}{0}"
                + "            Details: {40}{0}"
                + "{41}{0}{42}{0}{43}{0}{46}"
                , Environment.NewLine,
                    strUserLogin,
                    nwiti.ItemID,
                    nwiti.Project,
                    (nwiti.Assignee.Length > 0) ? nwiti.Assignee : "(Nobody)",
                    ItemURL(nwiti.ProjectID, nwiti.ItemID),
                    nwiti.Type, !htChanges.TryGetValue("Type", out strType) ? string.Empty : strType, //7
                    nwiti.Description, !htChanges.TryGetValue("Description", out strDescription) ? string.Empty : strDescription,
                    nwiti.Status, !htChanges.TryGetValue("Status", out strStatus) ? string.Empty : strStatus,
                    nwiti.Assignee, !htChanges.TryGetValue("Assignee", out strAssignee) ? string.Empty : strAssignee,
                    nwiti.Resolver, !htChanges.TryGetValue("Resolver", out strResolver) ? string.Empty : strResolver,
                    nwiti.Category, !htChanges.TryGetValue("Category", out strCategory) ? string.Empty : strCategory,
                    nwiti.Milestone, !htChanges.TryGetValue("Milestone", out strMilestone) ? string.Empty : strMilestone,
                    nwiti.Priority, !htChanges.TryGetValue("Priority", out strPriority) ? string.Empty : strPriority,
                    nwiti.Project, !htChanges.TryGetValue("Project", out strProject) ? string.Empty : strProject,
                    nwiti.Platform, !htChanges.TryGetValue("Platform", out strPlatform) ? string.Empty : strPlatform,
                    (VaultDate.IsEmptyDate(nwiti.DueDate) ? string.Empty : nwiti.DueDate.ToShortDateString()),
                    !htChanges.TryGetValue("Due Date", out strDueDate) ? string.Empty : strDueDate, //27
                    nwiti.TimeEstimate, !htChanges.TryGetValue("Time Estimate Combo", out strTimeEstimate) ? string.Empty : strTimeEstimate,
                    nwiti.Reporter,
                    nwiti.Created.ToString(),
                    nwiti.Custom1Title, nwiti.Custom1, !htChanges.TryGetValue("Custom1", out strCustom1) ? string.Empty : strCustom1,
                    nwiti.Custom2Title, nwiti.Custom2, !htChanges.TryGetValue("Custom2", out strCustom2) ? string.Empty : strCustom2,
                    nwiti.Version, !htChanges.TryGetValue("Version", out strVersion) ? string.Empty : strVersion,
                    nwiti.Details, !htChanges.TryGetValue("Details", out strDetails) ? string.Empty : strDetails,
                    string.Empty,
                    string.Empty,
                    nwiti.Tags, !htChanges.TryGetValue("Tags", out strTags) ? string.Empty : strTags,
                    (bChgCommentExists ? "*" + nwiti.ChangeCommentSubject + "*" + Environment.NewLine + nwiti.ChangeCommentContent
                        : string.Empty)
                    );
            return strEmailBody;
        }

        /// <summary>
        /// HTML variant. The changed-field values are HTML-encoded here, while the text builder
        /// inserts them as they are.
        /// </summary>
        private static string ConstructModifyItemHtmlEmailBody(string strProductName, string strUserLogin, NotifyWITItem nwiti, bool bChgCommentExists, Dictionary<string, string> htChanges)
        {
            string strType = string.Empty;
            string strDescription = string.Empty;
            string strStatus = string.Empty;
            string strAssignee = string.Empty;
            string strResolver = string.Empty;
            string strCategory = string.Empty;
            string strMilestone = string.Empty;
            string strPriority = string.Empty;
            string strProject = string.Empty;
            string strPlatform = string.Empty;
            string strDueDate = string.Empty;
            string strTimeEstimate = string.Empty;
            string strTags = string.Empty;
            string strVersion = string.Empty;
            string strDetails = string.Empty;
            string strCustom1 = string.Empty;
            string strCustom2 = string.Empty;

            // Placeholders 41 to 43 receive empty strings, and 46 holds the change comment when
            // one exists.
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has modified item #{2} in the {3} project,{0}"
                + "assigned to {4}. <br> <br>{0}"
                + "{0}%ITEMPUBLISHEDAT%%BEGINHYPERLINK% <br>{0}"
                + "<a href=\"{5}\">{5}</a> <br> <br>{0}"
                + "{0}%ENDHYPERLINK%Item information is below:{0}"
                + "<table>{0}"
                + "<tr valign=top> <td align=right> Type: </td> <td> {6} {7} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Description: </td> <td> {8} {9} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Status: </td> <td> {10} {11} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Assignee: </td> <td> {12} {13} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Resolver: </td> <td> {14} {15} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Category: </td> <td> {16} {17} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Milestone: </td> <td> {18} {19} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Priority: </td> <td> {20} {21} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Project: </td> <td> {22} {23} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Platform: </td> <td> {24} {25} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Due Date: </td> <td> {26} {27} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Time Estimate: </td> <td> {28} {29} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Reporter: </td> <td> {30} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Tags: </td> <td colspan=2> {44} {45} </td></tr>"
                + "<tr valign=top> <td align=right> Created: </td> <td> {31} </td></tr>{0}"
                + "<tr valign=top> <td align=right> {32}: </td> <td> {33} {34} </td></tr>{0}"
                + "<tr valign=top> <td align=right> {35}: </td> <td> {36} {37} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Version: </td> <td> {38} {39} </td></tr>{0}"
                + "<tr valign=top> <td align=right> Details: </td> <td colspan=2> {40} {41} </td></tr>"
                + " </table>{0}{0}{42}{43}{0}{46}</body>{0}</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    nwiti.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwiti.Project),
                    System.Web.HttpUtility.HtmlEncode((nwiti.Assignee.Length > 0) ? nwiti.Assignee : "(Nobody)"),
                    ItemURL(nwiti.ProjectID, nwiti.ItemID),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Type), !htChanges.TryGetValue("Type", out strType) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strType), //7
                    System.Web.HttpUtility.HtmlEncode(nwiti.Description), !htChanges.TryGetValue("Description", out strDescription) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strDescription),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Status), !htChanges.TryGetValue("Status", out strStatus) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strStatus),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Assignee), !htChanges.TryGetValue("Assignee", out strAssignee) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strAssignee),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Resolver), !htChanges.TryGetValue("Resolver", out strResolver) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strResolver),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Category), !htChanges.TryGetValue("Category", out strCategory) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strCategory),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Milestone), !htChanges.TryGetValue("Milestone", out strMilestone) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strMilestone),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Priority), !htChanges.TryGetValue("Priority", out strPriority) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strPriority),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Project), !htChanges.TryGetValue("Project", out strProject) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strProject),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Platform), !htChanges.TryGetValue("Platform", out strPlatform) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strPlatform),
                    (VaultDate.IsEmptyDate(nwiti.DueDate) ? string.Empty : nwiti.DueDate.ToShortDateString()),
                    !htChanges.TryGetValue("Due Date", out strDueDate) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strDueDate), //27
                    System.Web.HttpUtility.HtmlEncode(nwiti.TimeEstimate), !htChanges.TryGetValue("Time Estimate Combo", out strTimeEstimate) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strTimeEstimate),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Reporter),
                    nwiti.Created.ToString(),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Custom1Title), System.Web.HttpUtility.HtmlEncode(nwiti.Custom1), !htChanges.TryGetValue("Custom1", out strCustom1) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strCustom1),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Custom2Title), System.Web.HttpUtility.HtmlEncode(nwiti.Custom2), !htChanges.TryGetValue("Custom2", out strCustom2) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strCustom2),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Version), !htChanges.TryGetValue("Version", out strVersion) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strVersion),
                    System.Web.HttpUtility.HtmlEncode(nwiti.Details), !htChanges.TryGetValue("Details", out strDetails) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strDetails),
                    string.Empty,
                    string.Empty,
                    System.Web.HttpUtility.HtmlEncode(nwiti.Tags), !htChanges.TryGetValue("Tags", out strTags) ? string.Empty : System.Web.HttpUtility.HtmlEncode(strTags),
                    (bChgCommentExists ? "*" + System.Web.HttpUtility.HtmlEncode(nwiti.ChangeCommentSubject) + "*" + Environment.NewLine + System.Web.HttpUtility.HtmlEncode(nwiti.ChangeCommentContent)
                        : string.Empty)
                    );
            return strEmailBody;
        }

        /// <summary>
        /// Text body for a deleted item, built only from the old values captured on the event.
        /// Fields missing from htChanges print as (Unknown).
        /// </summary>
        private static string ConstructDeleteItemTextEmailBody(VaultTriggerEventDeleteWorkItem vtedwi, Dictionary<string, string> htChanges,
                                                                string strOldType, string strOldProject, string strOldDesc)
        {
            string strOldStatus = string.Empty;
            string strOldAssignee = string.Empty;
            string strOldResolver = string.Empty;
            string strOldCategory = string.Empty;
            string strOldMilestone = string.Empty;
            string strOldPriority = string.Empty;
            string strOldPlatform = string.Empty;
            string strOldReporter = string.Empty;
            string strOldDueDate = string.Empty;
            string strOldTimeEstimate = string.Empty;
            string strOldTags = string.Empty;
            string strOldVersion = string.Empty;
            string strOldDetails = string.Empty;
            string strOldCustom1 = string.Empty;
            string strOldCustom2 = string.Empty;

            // The caller's strOldProject is replaced below by the Project entry, or by (Unknown),
            // so the parameter value is not used in the body.
            if (!htChanges.TryGetValue("Assignee", out strOldAssignee))
                strOldAssignee = "(Unknown)";
            if (!htChanges.TryGetValue("Status", out strOldStatus))
                strOldStatus = "(Unknown)";
            if (!htChanges.TryGetValue("Resolver", out strOldResolver))
                strOldResolver = "(Unknown)";
            if (!htChanges.TryGetValue("Category", out strOldCategory))
                strOldCategory = "(Unknown)";
            if (!htChanges.TryGetValue("Milestone", out strOldMilestone))
                strOldMilestone = "(Unknown)";
            if (!htChanges.TryGetValue("Priority", out strOldPriority))
                strOldPriority = "(Unknown)";
            if (!htChanges.TryGetValue("Project", out strOldProject))
                strOldProject = "(Unknown)";
            if (!htChanges.TryGetValue("Platform", out strOldPlatform))
                strOldPlatform = "(Unknown)";
            if (!htChanges.TryGetValue("Reporter", out strOldReporter))
                strOldReporter = "(Unknown)";
            if (!htChanges.TryGetValue("Due Date", out strOldDueDate))
                strOldDueDate = "(Unknown)";

            // The estimate is shown as value then unit when a non-empty unit exists. For example,
            // 4 and Hours give 4 Hours.
            string strUnits = null;
            if (htChanges.TryGetValue("Time Estimate Unit", out strUnits))
            {
                // A unit entry that exists but is empty leaves the estimate blank. Reading the
                // value key throws KeyNotFoundException if the unit is present without it.
                if (!string.IsNullOrEmpty(strUnits))
                    strOldTimeEstimate = string.Format("{0} {1}", htChanges["Time Estimate Value"], strUnits);
            }
            else
            {
                // A missing unit key means the snapshot held no estimate at all, so (Unknown) is
                // shown.
                strOldTimeEstimate = "(Unknown)";
            }

            // Version, details, tags and both custom values stay as the empty strings they were
            // given, since htChanges is not consulted for them.
            string strEmailBody = string.Format(
                "{1} has deleted item #{2} in the {3} project,{0}"
                + "assigned to {4}.{0}{0}"
                + "Item information is below:{0}"
                + "               Type: {5}{0}"
                + "        Description: {6}{0}"
                + "             Status: {7,-15}{0}"
                + "           Assignee: {8}{0}"
                + "           Resolver: {9}{0}"
                + "           Category: {10}{0}"
                + "          Milestone: {11}{0}"
                + "           Priority: {12}{0}"
                + "            Project: {13}{0}"
                + "           Platform: {14}{0}"
                + "           Due Date: {15}{0}"
                + "      Time Estimate: {16}{0}"
                + "           Reporter: {17}{0}"
                + "               Tags: {25}{0}"
                + "            Deleted: {18}{0}"
                + "{19,20}: {20}{0}"
                + "{21,20}: {22}{0}"
                + "            Version: {23}{0}"
                + "            Details: {24}"
                , Environment.NewLine,
                    vtedwi.UserLogin,
                    vtedwi.ItemID,
                    strOldProject,
                    (strOldAssignee.Length > 0) ? strOldAssignee : "(Nobody)",
                    strOldType,
                    strOldDesc,
                    strOldStatus,
                    strOldAssignee,
                    strOldResolver,
                    strOldCategory,
                    strOldMilestone,
                    strOldPriority,
                    strOldProject,
                    strOldPlatform,
                    strOldDueDate,
                    strOldTimeEstimate,
                    strOldReporter,
                    vtedwi.EventOccurred.ToString(),
                    vtedwi.CustomLabel1,
                    strOldCustom1,
                    vtedwi.CustomLabel2,
                    strOldCustom2,
                    strOldVersion,
                    strOldDetails,
                    strOldTags
                    );
            return strEmailBody;
        }

        /// <summary>
        /// HTML variant of the deleted-item body, with the same fallbacks and every value
        /// HTML-encoded.
        /// </summary>
        private static string ConstructDeleteItemHtmlEmailBody(string strProductName, string strUserLogin,
                                                            VaultTriggerEventDeleteWorkItem vtedwi, Dictionary<string, string> htChanges,
                                                            string strOldType, string strOldProject, string strOldDesc)
        {
            string strOldStatus = string.Empty;
            string strOldAssignee = string.Empty;
            string strOldResolver = string.Empty;
            string strOldCategory = string.Empty;
            string strOldMilestone = string.Empty;
            string strOldPriority = string.Empty;
            string strOldPlatform = string.Empty;
            string strOldReporter = string.Empty;
            string strOldDueDate = string.Empty;
            string strOldTimeEstimate = string.Empty;
            string strOldTags = string.Empty;
            string strOldVersion = string.Empty;
            string strOldDetails = string.Empty;
            string strOldCustom1 = string.Empty;
            string strOldCustom2 = string.Empty;

            if (!htChanges.TryGetValue("Assignee", out strOldAssignee))
                strOldAssignee = "(Unknown)";
            if (!htChanges.TryGetValue("Status", out strOldStatus))
                strOldStatus = "(Unknown)";
            if (!htChanges.TryGetValue("Resolver", out strOldResolver))
                strOldResolver = "(Unknown)";
            if (!htChanges.TryGetValue("Category", out strOldCategory))
                strOldCategory = "(Unknown)";
            if (!htChanges.TryGetValue("Milestone", out strOldMilestone))
                strOldMilestone = "(Unknown)";
            if (!htChanges.TryGetValue("Priority", out strOldPriority))
                strOldPriority = "(Unknown)";
            if (!htChanges.TryGetValue("Project", out strOldProject))
                strOldProject = "(Unknown)";
            if (!htChanges.TryGetValue("Platform", out strOldPlatform))
                strOldPlatform = "(Unknown)";
            if (!htChanges.TryGetValue("Reporter", out strOldReporter))
                strOldReporter = "(Unknown)";
            if (!htChanges.TryGetValue("Due Date", out strOldDueDate))
                strOldDueDate = "(Unknown)";
            string strUnits = null;
            // Same estimate rule as in the text builder, including the exception when the value
            // key is missing.
            if (htChanges.TryGetValue("Time Estimate Unit", out strUnits))
            {
                if (!string.IsNullOrEmpty(strUnits))
                    strOldTimeEstimate = string.Format("{0} {1}", htChanges["Time Estimate Value"], strUnits);
            }
            else
            {
                strOldTimeEstimate = "(Unknown)";
            }

            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has deleted item #{2} in the {3} project,<br>{0}"
                + "assigned to {4}.<br>{0}"
                + "<br>{0}"
                + "Item information is below:<br>{0}"
                + "               Type: {5}<br>{0}"
                + "        Description: {6}<br>{0}"
                + "             Status: {7,-15}<br>{0}"
                + "           Assignee: {8}<br>{0}"
                + "           Resolver: {9}<br>{0}"
                + "           Category: {10}<br>{0}"
                + "          Milestone: {11}<br>{0}"
                + "           Priority: {12}<br>{0}"
                + "            Project: {13}<br>{0}"
                + "           Platform: {14}<br>{0}"
                + "           Due Date: {15}<br>{0}"
                + "      Time Estimate: {16}<br>{0}"
                + "           Reporter: {17}<br>{0}"
                + "               Tags: {25}<br>{0}"
                + "            Deleted: {18}<br>{0}"
                + "{19,20}: {20}<br>{0}"
                + "{21,20}: {22}<br>{0}"
                + "            Version: {23}<br>{0}"
                + "            Details: {24}<br>{0}"
                + "</body><br>{0}"
                + "</html>"
                   , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(vtedwi.UserLogin),
                    vtedwi.ItemID,
                    System.Web.HttpUtility.HtmlEncode(strOldProject),
                    System.Web.HttpUtility.HtmlEncode((strOldAssignee.Length > 0) ? strOldAssignee : "(Nobody)"),
                    System.Web.HttpUtility.HtmlEncode(strOldType),
                    System.Web.HttpUtility.HtmlEncode(strOldDesc),
                    System.Web.HttpUtility.HtmlEncode(strOldStatus),
                    System.Web.HttpUtility.HtmlEncode(strOldAssignee),
                    System.Web.HttpUtility.HtmlEncode(strOldResolver),
                    System.Web.HttpUtility.HtmlEncode(strOldCategory),
                    System.Web.HttpUtility.HtmlEncode(strOldMilestone),
                    System.Web.HttpUtility.HtmlEncode(strOldPriority),
                    System.Web.HttpUtility.HtmlEncode(strOldProject),
                    System.Web.HttpUtility.HtmlEncode(strOldPlatform),
                    System.Web.HttpUtility.HtmlEncode(strOldDueDate),
                    System.Web.HttpUtility.HtmlEncode(strOldTimeEstimate),
                    System.Web.HttpUtility.HtmlEncode(strOldReporter),
                    vtedwi.EventOccurred.ToString(),
                    System.Web.HttpUtility.HtmlEncode(vtedwi.CustomLabel1),
                    System.Web.HttpUtility.HtmlEncode(strOldCustom1),
                    System.Web.HttpUtility.HtmlEncode(vtedwi.CustomLabel2),
                    System.Web.HttpUtility.HtmlEncode(strOldCustom2),
                    System.Web.HttpUtility.HtmlEncode(strOldVersion),
                    System.Web.HttpUtility.HtmlEncode(strOldDetails),
                    System.Web.HttpUtility.HtmlEncode(strOldTags)
                     );
            return strEmailBody;
        }

        /// <summary>
        /// Text body for an added attachment. The file name and description come from the
        /// attachment; item and project come from the fetched details.
        /// </summary>
        private static string ConstructAddAttachmentTextEmailBody(VaultTriggerEventAddWorkItemAttachment vteawia,
                                                                    VaultTriggerEventAttachment vtea,
                                                                    NotifyWITAttachment nwita)
        {
            string strEmailBody = string.Format(
                "{1} has added attachment {2} to item #{3} in the {4} project, assigned to {5}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{6}%LINEBREAK%%LINEBREAK%*Attachment Description*:{0}{7}"
                , Environment.NewLine,
                    vteawia.UserLogin,
                    vtea.FileName,
                    nwita.ItemID,
                    nwita.Project,
                    (nwita.Assignee),
                    ItemURL(nwita.ProjectID, nwita.ItemID),
                    vtea.Description
                    );

            return strEmailBody;
        }
        /// <summary>
        /// HTML variant. The user shown is the event's login, not the strUserLogin parameter.
        /// </summary>
        private static string ConstructAddAttachmentHtmlEmailBody(string strProductName, string strUserLogin,
                                                                    VaultTriggerEventAttachment vtea,
                                                                    VaultTriggerEventAddWorkItemAttachment vteawia,
                                                                    NotifyWITAttachment nwita)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has added attachment {2} to item #{3} in the {4} project, assigned to {5}. <br><br>{0}"
                + "{0}%ITEMPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{6}\">{6}</a> <br><br>{0}"
                + "%ENDHYPERLINK%<b> Attachment Description </b>:{0}"
                + "<br><br>{7}{0}"
                + "</body>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(vteawia.UserLogin),
                    System.Web.HttpUtility.HtmlEncode(vtea.FileName),
                    nwita.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwita.Project),
                    System.Web.HttpUtility.HtmlEncode(nwita.Assignee),
                    ItemURL(nwita.ProjectID, nwita.ItemID),
                    System.Web.HttpUtility.HtmlEncode(vtea.Description)
                    );

            return strEmailBody;
        }

        /// <summary>
        /// Text body for a deleted attachment, using the event's file name and description since
        /// the attachment is gone.
        /// </summary>
        private static string ConstructDeleteAttachmentTextEmailBody(VaultTriggerEventDeleteWorkItemAttachment vtedwia,
                                                                        NotifyWITAttachment nwita)
        {
            string strEmailBody = string.Format(
                "{1} has deleted attachment {2} on {3} (item #{4}) in the {5} project, assigned to {6}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{7}%LINEBREAK%%LINEBREAK%The attachment description was:{0}{0}{8}{0}"
                , Environment.NewLine,
                    vtedwia.UserLogin,
                    vtedwia.FileName,
                    nwita.ItemDescription,
                    nwita.ItemID,
                    nwita.Project,
                    (nwita.Assignee),
                    ItemURL(nwita.ProjectID, nwita.ItemID),
                    vtedwia.Description
                    );

            return strEmailBody;
        }
        /// <summary>
        /// HTML variant of the deleted-attachment body, with every text value encoded.
        /// </summary>
        private static string ConstructDeleteAttachmentHtmlEmailBody(string strProductName, string strUserLogin,
                                                                        VaultTriggerEventDeleteWorkItemAttachment vtedwia,
                                                                        NotifyWITAttachment nwita)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has deleted attachment {2} on {3} (item #{4}) in the {5} project, assigned to {6}. <br><br>{0}"
                + "{0}%ITEMPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{7}\">{7}</a> <br><br>{0}"
                + "%ENDHYPERLINK%The attachment description was: {0}"
                + "{0}"
                + "<br><br>{8}{0}"
                + "</body>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(vtedwia.UserLogin),
                    System.Web.HttpUtility.HtmlEncode(vtedwia.FileName),
                    System.Web.HttpUtility.HtmlEncode(nwita.ItemDescription),
                    nwita.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwita.Project),
                    System.Web.HttpUtility.HtmlEncode(nwita.Assignee),
                    ItemURL(nwita.ProjectID, nwita.ItemID),
                    System.Web.HttpUtility.HtmlEncode(vtedwia.Description)
                    );

            return strEmailBody;
        }
        /// <summary>
        /// Text body for a new comment. The subject is wrapped in asterisks and followed by the
        /// comment text.
        /// </summary>
        private static string ConstructAddCommentTextEmailBody(string strUserLogin,
                                                                    VaultTriggerEventAddWorkItemComment vteawic,
                                                                    NotifyWITComment nwitc)
        {
            string strEmailBody = string.Format(
                "{1} has commented on {2} (item #{3}) in the {4} project, assigned to {5}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{6}%LINEBREAK%%LINEBREAK%*{7}*:{0}{8}"
                , Environment.NewLine,
                    strUserLogin,
                    nwitc.ItemDescription,
                    vteawic.ItemID,
                    nwitc.Project,
                    (nwitc.Assignee),
                    ItemURL(nwitc.ProjectID, nwitc.ItemID),
                    vteawic.Subject,
                    vteawic.Comment
                    );

            return strEmailBody;
        }
        /// <summary>
        /// HTML variant of the new-comment body. The subject is bolded and the comment placed below
        /// it.
        /// </summary>
        private static string ConstructAddCommentHtmlEmailBody(string strProductName, string strUserLogin,
                                                                        VaultTriggerEventAddWorkItemComment vteawic,
                                                                        NotifyWITComment nwitc)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has commented on {2} (item #{3}) in the {4} project,{0}"
                + "assigned to {5}. <br><br>{0}"
                + "{0}%ITEMPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{6}\">{6}</a> <br><br>{0}"
                + "%ENDHYPERLINK%<b>{7}</b>:{0}"
                + "<br><br>{8}{0}"
                + "</body>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    System.Web.HttpUtility.HtmlEncode(nwitc.ItemDescription),
                    vteawic.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwitc.Project),
                    System.Web.HttpUtility.HtmlEncode(nwitc.Assignee),
                    ItemURL(nwitc.ProjectID, nwitc.ItemID),
                    System.Web.HttpUtility.HtmlEncode(vteawic.Subject),
                    System.Web.HttpUtility.HtmlEncode(vteawic.Comment)
                    );

            return strEmailBody;
        }
        /// <summary>
        /// Text body for an edited comment. It starts from the stored subject and message and
        /// switches to the change record's new values when present.
        /// </summary>
        private static string ConstructModifyCommentTextEmailBody(string strUserLogin,
                                                                   VaultTriggerEventModifyWorkItemComment vtemwic,
                                                                   NotifyWITComment nwitc)
        {
            string strOldCommentDesc = string.Empty;
            string strNewCommentDesc = nwitc.MsgSubject;
            string strOldCommentContent = string.Empty;
            string strNewCommentContent = nwitc.Msg;
            // Description changes give the subject line and Details changes give the body. Other
            // field names are ignored.
            foreach (VaultTriggerEventWorkItemChange workItemChange in vtemwic.CommentChange)
            {
                if (workItemChange.FieldName == "Description")
                {
                    // The old subject is shown in brackets. For example, [was:  *Old title*].
                    strOldCommentDesc = "[was:  *" + workItemChange.OldValue + "*]";
                    strNewCommentDesc = workItemChange.NewValue;
                }
                else if (workItemChange.FieldName == "Details")
                {
                    strOldCommentContent = "[was:  " + workItemChange.OldValue + "]";
                    strNewCommentContent = workItemChange.NewValue;
                }
            }
            string strEmailBody = string.Format(
                "{1} has modified a comment on {2} (item #{3}) in the {4} project, assigned to {5}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{6}%LINEBREAK%%LINEBREAK%*{7}*:{0}{8}{0}{0}{9}{0}{0}{10}{0}"
                , Environment.NewLine,
                    strUserLogin,
                    nwitc.ItemDescription,
                    vtemwic.ItemID,
                    nwitc.Project,
                    (nwitc.Assignee),
                    ItemURL(nwitc.ProjectID, nwitc.ItemID),
                    strNewCommentDesc,
                    strOldCommentDesc,
                    strNewCommentContent,
                    strOldCommentContent
                    );

            return strEmailBody;
        }
        /// <summary>
        /// HTML variant. Old and new values are encoded before any markup is added around them.
        /// </summary>
        public string ConstructModifyCommentHtmlEmailBody(string strProductName, string strUserLogin,
                                                        VaultTriggerEventModifyWorkItemComment vtemwic,
                                                        NotifyWITComment nwitc)
        {
            string strOldCommentDesc = string.Empty;
            string strNewCommentDesc = System.Web.HttpUtility.HtmlEncode(nwitc.MsgSubject);
            string strOldCommentContent = string.Empty;
            string strNewCommentContent = System.Web.HttpUtility.HtmlEncode(nwitc.Msg);
            foreach (VaultTriggerEventWorkItemChange workItemChange in vtemwic.CommentChange)
            {
                if (workItemChange.FieldName == "Description")
                {
                    strOldCommentDesc = "[was:  <b>" + System.Web.HttpUtility.HtmlEncode(workItemChange.OldValue) + "</b>]";
                    strNewCommentDesc = System.Web.HttpUtility.HtmlEncode(workItemChange.NewValue);
                }
                else if (workItemChange.FieldName == "Details")
                {
                    strOldCommentContent = "[was:  " + System.Web.HttpUtility.HtmlEncode(workItemChange.OldValue) + "]";
                    strNewCommentContent = System.Web.HttpUtility.HtmlEncode(workItemChange.NewValue);
                }
            }
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has modified a comment on {2} (item #{3}) in the {4} project,{0}"
                + "assigned to {5}. <br><br>{0}"
                + "{0}%ITEMPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{6}\">{6}</a> <br><br>{0}"
                + "%ENDHYPERLINK%<b>{7}</b>:{0}<br>{8}{0}"
                + "<br><br>{9}{0}"
                + "<br><br>{10}</body>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    System.Web.HttpUtility.HtmlEncode(nwitc.ItemDescription),
                    vtemwic.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwitc.Project),
                    System.Web.HttpUtility.HtmlEncode(nwitc.Assignee),
                    ItemURL(nwitc.ProjectID, nwitc.ItemID),
                    strNewCommentDesc,
                    strOldCommentDesc,
                    strNewCommentContent,
                    strOldCommentContent
                    );

            return strEmailBody;
        }
        /// <summary>
        /// Text body for a deleted comment, repeating its subject and message as stored.
        /// </summary>
        private static string ConstructDeleteCommentTextEmailBody(string strUserLogin,
                                                                   VaultTriggerEventDeleteWorkItemComment vtedwic,
                                                                   NotifyWITComment nwitc)
        {
            string strEmailBody = string.Format(
                "{1} has deleted a comment on {2} (item #{3}) in the {4} project, assigned to {5}.{0}{0}"
                + "%ITEMPUBLISHEDAT%%LINEBREAK%{6}%LINEBREAK%%LINEBREAK%The comment was:{0}{0}*{7}*:{0}"
                + "{8}"
                + "{0}{0}"
                , Environment.NewLine,
                    strUserLogin,
                    nwitc.ItemDescription,
                    vtedwic.ItemID,
                    nwitc.Project,
                    (nwitc.Assignee),
                    ItemURL(nwitc.ProjectID, nwitc.ItemID),
                    nwitc.MsgSubject,
                    nwitc.Msg
                    );
            return strEmailBody;
        }
        /// <summary>
        /// HTML variant of the deleted-comment body.
        /// </summary>
        public string ConstructDeleteCommentHtmlEmailBody(string strProductName, string strUserLogin,
                                                                        VaultTriggerEventDeleteWorkItemComment vtedwic,
                                                                        NotifyWITComment nwitc)
        {
            string strEmailBody = string.Format(
                "<html>{0}"
                + "<body>{0}"
                + "{1} has deleted a comment on {2} (item #{3}) in the {4} project,{0}"
                + "assigned to {5}. <br><br>{0}"
                + "{0}%ITEMPUBLISHEDAT%%BEGINHYPERLINK%<br>{0}"
                + "<a href=\"{6}\">{6}</a> <br><br>{0}"
                + "{0}%ENDHYPERLINK%The comment was:<br><br>{0}{0}<b>{7}</b>:{0}"
                + "<br><br>{8}{0}"
                + "<br><br></body>{0}"
                + "</html>"
                , Environment.NewLine,
                    System.Web.HttpUtility.HtmlEncode(strUserLogin),
                    System.Web.HttpUtility.HtmlEncode(nwitc.ItemDescription),
                    vtedwic.ItemID,
                    System.Web.HttpUtility.HtmlEncode(nwitc.Project),
                    System.Web.HttpUtility.HtmlEncode(nwitc.Assignee),
                    ItemURL(nwitc.ProjectID, nwitc.ItemID),
                    System.Web.HttpUtility.HtmlEncode(nwitc.MsgSubject),
                    System.Web.HttpUtility.HtmlEncode(nwitc.Msg)
                    );
            return strEmailBody;
        }
        /// <summary>
        /// Builds a tokenized link, not a final URL. For example, project 3 and item 42 give
        /// %SERVERURL%/%BEGINASPX%, the work item directory name,
        /// /ShowItem.aspx?pid=3&amp;itemid=42, then %ENDASPX%.
        /// </summary>
        private static string ItemURL(int nProjectID, int nItemID)
        {
            // The page name and query keys are passed as format arguments, so only the two IDs
            // vary between calls.
            string strPathAndQueryString = string.Format("%SERVERURL%/%BEGINASPX%{0}/{1}?{2}={3}&{4}={5}%ENDASPX%",
                                                Brander.VirtualWorkItemDirName, "ShowItem.aspx", "pid", nProjectID, "itemid", nItemID);
            return strPathAndQueryString;
        }
        #endregion

        #region "Data Layer Methods"
        /// <summary>
        /// Passes purging straight to the data store and returns its status unchanged.
        /// </summary>
        public int PurgeNotificationData()
        {
            int nStatus = 0;
            nStatus = _vaultNotifyDataStore.PurgeNotificationData();
            return nStatus;
        }
        /// <summary>
        /// Marks the given event ID as processed in the data store and returns its status.
        /// </summary>
        public int MarkEventProcessed(int nNotificationEventID)
        {
            int nStatus = 0;
            nStatus = _vaultNotifyDataStore.MarkEventProcessed(nNotificationEventID);
            return nStatus;
        }
        /// <summary>
        /// Always returns a rights object, created before any query, so callers can cache it. With
        /// security off no query runs and the status is 0.
        /// </summary>
        public int LoadPermissions(bool bSecurityEnabled, int nRepID,
                                            int nUserID, long nTxID, out VaultUserSecurityRightsBase vusrb)
        {
            int nStatus = 0;
            // The false argument is passed to the rights constructor together with the user ID.
            vusrb = new VaultUserSecurityRightsBase(nUserID, false);
            // Rights are queried only when the repository has security enabled; otherwise the new
            // object stays as it was created.
            if (bSecurityEnabled)
            {
                try
                {
                    nStatus = GetUserSecurityRights(nRepID, nUserID, nTxID, ref vusrb);
                }
                catch (VaultDbException db)
                {
                    // A database exception becomes its status code instead of escaping, so one
                    // user's failure does not abort the surrounding walk.
                    nStatus = db.StatusCode;
                }
            }
            return nStatus;
        }
        /// <summary>
        /// Thin pass-through to the data store. nTxID 0 means the current latest transaction, per
        /// the parameter note.
        /// </summary>
        public int GetUserSecurityRights(int nRepID,
                                            int nUserID, // subject of query and basis for rights
                                            long nTxID, // 0 == current latest tx
                                            ref VaultUserSecurityRightsBase vusrb)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;

            nStatus = _vaultNotifyDataStore.GetUserSecurityRights(nRepID, nUserID, nTxID, ref vusrb);

            return nStatus;
        }
        /// <summary>
        /// Fills txDetails only on success. On failure txDetails keeps its previous contents, and
        /// the repository name is whatever the data store set.
        /// </summary>
        public int GetTxItemDetail(int nRepID, long nTxID, out string strRepositoryName, ref VaultTxDetail txDetails)
        {
            int nStatus = (int)DBStatus.ERROR_NONE;
            List<VaultTxDetailHistoryItem> hist = null;
            int nUserID;
            string strUserLogin;
            string strTxComment;

            nUserID = -1;
            strUserLogin = "";
            strTxComment = "";
            nStatus = _vaultNotifyDataStore.GetTxItemDetail(nTxID, out nUserID, out strUserLogin, out strTxComment,
                                                            out strRepositoryName, out hist);
            // All fields are copied together, so a successful detail always carries its user,
            // comment, items and transaction ID.
            if (nStatus == (int)DBStatus.ERROR_NONE)
            {
                txDetails.UserID = nUserID;
                txDetails.UserLogin = strUserLogin;
                txDetails.Comment = strTxComment;
                // The history list becomes the Items array that BuildTxChangeDescriptions and the
                // update email read.
                txDetails.Items = hist.ToArray();
                txDetails.TxID = nTxID;
            }
            return nStatus;
        }

        /// <summary>
        /// Security off grants everything. Otherwise the rights for the path are compared
        /// numerically with the needed right, so any value at least as large passes.
        /// </summary>
        public static bool CheckPermissions(bool bSecurityEnabled, string strObjPath, uint nPermissionNeeded,
                                                VaultUserSecurityRightsBase vusrb)
        {
            bool bAccess = false;
            if (!bSecurityEnabled)
            {
                bAccess = true;
            }
            else
            {
                // vusrb must be non-null when security is on. LoadPermissions always supplies one,
                // which is why the walk caches its result.
                uint nRights = vusrb.GetRights(strObjPath);
                bAccess = (nRights >= nPermissionNeeded);
            }
            return bAccess;
        }

        /// <summary>
        /// Pre-order walk of the delta tree. Each node is checked, then its files, then its child
        /// folders. listAncestorIDs works as a stack with the nearest folder at index 0.
        /// </summary>
        public int WalkRepositoryDelta(int nRepID, long nTxID, VaultFolderDelta vfd, string vfdPath,
                                            ref List<long> listAncestorIDs,
                                            ref Dictionary<long, List<VaultWatcher>> hashWatchers,
                                            ref Dictionary<int, List<int>> hashSubscriptions,
                                            ref VaultTxDetail txDetails,
                                            ref Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions,
                                            ref Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers,
                                            ref Dictionary<int, VaultUserSecurityRightsBase> hashUserSecurityRights)
        {
            int nStatus = 1;

            // Tracks whether this folder's ID was pushed, so exactly one matching pop happens at
            // the end.
            bool bPushedLocalNode = false;

            // A null node returns 1 with no work. Any non-null node returns 0 regardless of what
            // the node checks found.
            if (vfd != null)
            {
                // First, check this node in the tree for changes
                this.CheckRepositoryDeltaNode(nRepID, nTxID, vfd, vfdPath, ref listAncestorIDs,
                                              ref hashWatchers, ref hashSubscriptions, ref txDetails, ref hashChangeDescriptions,
                                              ref hashChangeUsers, ref hashUserSecurityRights);

                // Check any files in this node in the tree for changes
                if (vfd.Files != null)
                {
                    // Before walking the files finding matches, push-in this ancestor ID for
                    // checks on any children (probably superfluous)
                    listAncestorIDs.Insert(0, vfd.ID);
                    // The folder is pushed before its files are checked. For example, for
                    // $/a/b.txt the list holds a and $, and the node check adds b itself on top.
                    bPushedLocalNode = true;

                    // Each file is checked with its path built by RepositoryPath.Combine from this
                    // folder's path.
                    foreach (VaultFileDelta vfdFile in vfd.Files)
                    {
                        // Files are leaves and are only checked, never walked.
                        this.CheckRepositoryDeltaNode(nRepID, nTxID, vfdFile, RepositoryPath.Combine(vfdPath, vfdFile.Name), ref listAncestorIDs,
                                                        ref hashWatchers, ref hashSubscriptions, ref txDetails, ref hashChangeDescriptions,
                                                        ref hashChangeUsers, ref hashUserSecurityRights);
                    }
                }

                // Recursively check any child nodes in this tree for changes
                if (vfd.Folders != null)
                {
                    // Before walking the children nodes, push-in this ancestor ID for
                    // checks on any changes for children (only needed because the child could be
                    // a watched item and we want to alert the parent that its contents changed
                    if (!bPushedLocalNode)
                    {
                        // Pushed here only if there were no files, so each folder appears on the
                        // stack once.
                        listAncestorIDs.Insert(0, vfd.ID);
                        bPushedLocalNode = true;
                    }

                    foreach (VaultFolderDelta vfdFolder in vfd.Folders)
                    {
                        // Recursion hands the same ref collections down, so every level adds to
                        // one shared result.
                        this.WalkRepositoryDelta(nRepID, nTxID, vfdFolder, RepositoryPath.Combine(vfdPath, vfdFolder.Name), ref listAncestorIDs,
                                                    ref hashWatchers, ref hashSubscriptions, ref txDetails, ref hashChangeDescriptions,
                                                    ref hashChangeUsers, ref hashUserSecurityRights);
                    }
                }

                // If this node was pushed into the list of ancestors, remove it after processing
                // any changes on itself and any of its child nodes
                if (bPushedLocalNode)
                {
                    // Pops this folder so that siblings visited after it do not see it as an
                    // ancestor.
                    listAncestorIDs.RemoveAt(0);
                }

                // Set only for a non-null node, after the whole subtree has been processed.
                nStatus = (int)DBStatus.ERROR_NONE;
            }

            return nStatus;
        }

        /// <summary>
        /// Finds who should hear about changes to one object. Subscribers to each change type come
        /// first, then watchers on the object or any of its ancestors, each gated by read rights on
        /// the object's path.
        /// </summary>
        public int CheckRepositoryDeltaNode(int nRepID,
                                        long nTxID,
                                        VaultFSObjectDelta vfd,
                                        string vfdPath,
                                        ref List<long> listAncestorIDs,
                                        ref Dictionary<long, List<VaultWatcher>> hashWatchers,
                                        ref Dictionary<int, List<int>> hashSubscriptions,
                                        ref VaultTxDetail txDetails,
                                        ref Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions,
                                        ref Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers,
                                        ref Dictionary<int, VaultUserSecurityRightsBase> hashUserSecurityRights)
        {
            int nStatus = 1;

            List<TxChangeDescription> listTxChgDesc = null;
            List<int> listSubscribers = null;
            VaultUserSecurityRightsBase vusrb = null;
            Dictionary<string, List<UserChange>> hashUser = null;
            List<UserChange> listFiles = null;

            bool bSecurityEnabled = false;
            // Asked for every node, so a large delta makes one security query per visited node.
            nStatus = IsSecurityEnabled(nRepID, out bSecurityEnabled);
            // Check to see if this object has any subscriptions 
            if (hashChangeDescriptions.TryGetValue(vfd.ID, out listTxChgDesc))
            {
                // An object can have several change descriptions. For example, a move adds both an
                // out-of-folder and an into-folder entry.
                foreach (TxChangeDescription txChangeDesc in listTxChgDesc)
                {
                    // we need the admin bit from the operation; otherwise it is hard to allow priv operators to get notices
                    if (hashSubscriptions.TryGetValue(txChangeDesc.TxType, out listSubscribers))
                    {
                        // Every subscriber to this transaction type is considered for this object.
                        foreach (int nUserID in listSubscribers)
                        {
                            // If not found for this user, get this user's rights, and then
                            // set with the latest known rights
                            if (!hashChangeUsers.ContainsKey(nUserID) ||
                                !hashChangeUsers[nUserID].ContainsKey(vfdPath))
                            {
                                // Rights are loaded at most once per user per transaction, because
                                // the cache map is shared through the whole walk.
                                if (!hashUserSecurityRights.TryGetValue(nUserID, out vusrb))
                                {
                                    nStatus = LoadPermissions(bSecurityEnabled, nRepID, nUserID, nTxID, out vusrb);
                                    if (vusrb != null)
                                    {
                                        hashUserSecurityRights.Add(nUserID, vusrb);
                                    }
                                }
                            }
                            else
                            {
                                // The user already has changes at this path, so cached rights are
                                // reused.
                                hashUserSecurityRights.TryGetValue(nUserID, out vusrb);
                            }
                            // Read rights on this exact path decide whether the change is recorded
                            // for the user.
                            if (CheckPermissions(bSecurityEnabled, vfdPath, (uint)PermissionsUtils.enumRepositoryRight.enumRepositoryRightRead, vusrb))
                            {
                                UserChange uc = new UserChange();
                                uc.UserID = nUserID;
                                uc.Path = vfdPath;
                                uc.TxChgDesc = txChangeDesc;
                                // The first change for a user creates their path map. Paths
                                // compare without regard to letter case, so $/A and $/a share one
                                // entry.
                                if (!hashChangeUsers.TryGetValue(nUserID, out hashUser))
                                {
                                    // The case-insensitive comparer matches the case-insensitive
                                    // path comparisons used elsewhere in this class.
                                    hashUser = new Dictionary<string, List<UserChange>>(StringComparer.OrdinalIgnoreCase);
                                    listFiles = new List<UserChange>();
                                    listFiles.Add(uc);
                                    hashUser.Add(vfdPath, listFiles);
                                    hashChangeUsers.Add(nUserID, hashUser);
                                }
                                else
                                {
                                    // A new path gets a new list; an existing path has this change
                                    // appended to it.
                                    if (!hashUser.TryGetValue(vfdPath, out listFiles))
                                    {
                                        listFiles = new List<UserChange>();
                                        listFiles.Add(uc);
                                        hashUser.Add(vfdPath, listFiles);
                                    }
                                    else
                                    {
                                        listFiles.Add(uc);
                                    }
                                }
                            }
                        }
                    }
                    // Check to see if this object is located within some watched object
                    // 
                    // OPTIMIZATION:  May need to optimize.  On very large checkin (50,000 initial import), may
                    // require this walk to take over two minutes to complete the processing on the retrieve, plus the time for 
                    // the web site to retrieve it
                    //
                    // If we do, we could populate a tree with all of the notification items changed in the change set, and then
                    // walk up the dorlaren changed tree once, and walk down the notification notation tree once, and then
                    // match up which nodes are in which tree to see if its a file/folder of interest, or a child of a watched 
                    // item.  The user would still need to browse the items in the tree to know the items of interest ...

                    List<VaultWatcher> listWatchers = null;
                    // The object's own ID is pushed for the watcher scan, so a watch placed
                    // directly on the object also matches.
                    listAncestorIDs.Insert(0, vfd.ID);
                    // For each watcher item that has rights, find out who to notify that has that watcher item within itself
                    foreach (long id in listAncestorIDs)
                    {
                        // Each ID on the stack, from the object up to the root, is looked up in
                        // the watcher map. A watch on a folder therefore catches changes anywhere
                        // below it.
                        if (hashWatchers.TryGetValue(id, out listWatchers))
                        {
                            foreach (VaultWatcher watcher in listWatchers)
                            {
                                int nUserID = watcher.UserID;
                                // If not found for this user, get this user's rights, and then
                                // set with the latest known rights
                                if (!hashChangeUsers.ContainsKey(nUserID) ||
                                    !hashChangeUsers[nUserID].ContainsKey(vfdPath) ||
                                    !hashChangeUsers[nUserID][vfdPath].Exists(ucListed => ucListed.TxChgDesc == txChangeDesc))
                                {
                                    // The watch pass skips users who already hold this exact
                                    // change description at this path. That check compares object
                                    // references, so a user who is both subscribed and watching
                                    // gets one entry.
                                    if (!hashUserSecurityRights.TryGetValue(nUserID, out vusrb))
                                    {
                                        nStatus = LoadPermissions(bSecurityEnabled, nRepID, nUserID, nTxID, out vusrb);
                                        if (vusrb != null)
                                        {
                                            hashUserSecurityRights.Add(nUserID, vusrb);
                                        }
                                    }
                                    if (CheckPermissions(bSecurityEnabled, vfdPath, (uint)PermissionsUtils.enumRepositoryRight.enumRepositoryRightRead, vusrb))
                                    {
                                        UserChange uc = new UserChange();
                                        uc.UserID = nUserID;
                                        uc.Path = vfdPath;
                                        uc.TxChgDesc = txChangeDesc;
                                        if (!hashChangeUsers.TryGetValue(nUserID, out hashUser))
                                        {
                                            hashUser = new Dictionary<string, List<UserChange>>(StringComparer.OrdinalIgnoreCase);
                                            listFiles = new List<UserChange>();
                                            listFiles.Add(uc);
                                            hashUser.Add(vfdPath, listFiles);
                                            hashChangeUsers.Add(nUserID, hashUser);
                                        }
                                        else
                                        {
                                            if (!hashUser.TryGetValue(vfdPath, out listFiles))
                                            {
                                                listFiles = new List<UserChange>();
                                                listFiles.Add(uc);
                                                hashUser.Add(vfdPath, listFiles);
                                            }
                                            else
                                            {
                                                listFiles.Add(uc);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Popped once for each change description processed, matching the push above.
                    listAncestorIDs.RemoveAt(0);
                }
            }
            return nStatus;
        }

        /// <summary>
        /// Maps each history item to a change text and files it under an object ID. Items whose
        /// request type has no case here get no description, so nobody is notified of them.
        /// </summary>
        public int BuildTxChangeDescriptions(VaultTxDetail txDetails, ref Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions)
        {
            int nStatus = 1;

            TxChangeDescription txChangeDesc = null;
            TxChangeDescription txChangeDesc2 = null;

            // For each item in the transaction history, we will need to save off a string for the associated change
            foreach (VaultTxDetailHistoryItem ti in txDetails.Items)
            {
                // A new description per item. It keeps the transaction item ID, the request type
                // used for subscription lookup, and the item's comment.
                txChangeDesc = new TxChangeDescription();
                txChangeDesc.TxItemID = ti.TxItem;
                txChangeDesc.TxType = ti.RequestType;
                txChangeDesc.Comment = ti.Comment;

                // The request type selects both the wording and which object ID the change is
                // filed under.
                switch (ti.RequestType)
                {
                    // Types 1, 3, 5, 11, 20, 21, 22, 23, 24 and 15 file the change under the
                    // item's own ID.
                    case 1:
                        txChangeDesc.ChangeDescription = "Checked in";
                        this.AddChangeDescription(ti.ID, txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 3:
                    case 5:
                        txChangeDesc.ChangeDescription = "Added";
                        this.AddChangeDescription(ti.ID, txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 22:
                    case 24:
                        txChangeDesc.ChangeDescription = "Changed property";
                        this.AddChangeDescription(ti.ID, txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 13:
                        txChangeDesc.ChangeDescription = "Pinned " + ti.Name;
                        // Pins use the ID of the first history item whose type is 150. If none is
                        // found, FindHistoryItemID returns -1 and the change is filed under -1.
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 150), txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 14:
                        txChangeDesc.ChangeDescription = "Unpinned " + ti.Name;
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 220), txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 6:
                        txChangeDesc.ChangeDescription = "Shared " + ti.Name + " into folder";
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 190), txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 11:
                    case 20:
                    case 21:
                        txChangeDesc.ChangeDescription = "Branched";
                        this.AddChangeDescription(ti.ID, txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 23:
                        txChangeDesc.ChangeDescription = "Rolled back";
                        this.AddChangeDescription(ti.ID, txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 12:
                        // A move yields two descriptions. The out-of-folder text is filed under
                        // the ID from history type 130, and the into-folder text under history
                        // type 120.
                        txChangeDesc.ChangeDescription = "Moved " + RepositoryPath.GetLeafName(ti.ItemPath1) + " out of folder";
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 130), txChangeDesc, ref hashChangeDescriptions);

                        // A separate object for the second half of the move, so the two entries
                        // stay independent in the map.
                        txChangeDesc2 = new TxChangeDescription();
                        txChangeDesc2.TxItemID = ti.TxItem;
                        txChangeDesc2.TxType = ti.RequestType;
                        txChangeDesc2.Comment = ti.Comment;
                        txChangeDesc2.ChangeDescription = "Moved " + RepositoryPath.GetLeafName(ti.ItemPath2) + " into folder";

                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 120), txChangeDesc2, ref hashChangeDescriptions);
                        break;
                    case 15:
                        // The old name is taken from the first history item's Misc2. That indexing
                        // needs at least one history item.
                        txChangeDesc.ChangeDescription = "Renamed from " + ti.HistoryItems[0].Misc2;
                        this.AddChangeDescription(ti.ID, txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 9:
                    case 26:
                        txChangeDesc.ChangeDescription = "Deleted " + ti.Name;
                        // Types 9 and 26 are both described as Deleted and filed under the ID from
                        // history type 80.
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 80), txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 16:
                        txChangeDesc.ChangeDescription = "Undeleted " + ti.Name;
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 210), txChangeDesc, ref hashChangeDescriptions);
                        break;
                    case 17:
                        txChangeDesc.ChangeDescription = "Obliterated " + ti.Name;
                        this.AddChangeDescription(this.FindHistoryItemID(ti.HistoryItems, 140), txChangeDesc, ref hashChangeDescriptions);
                        break;

                    // Unlisted request types are ignored without error.
                    default:
                        {
                            break;
                        }
                }
            }
            // Always 0; no failure path exists in this method.
            nStatus = (int)DBStatus.ERROR_NONE;

            return nStatus;
        }

        /// <summary>
        /// Appends to the list for the object ID, creating the list on first use, so several
        /// changes to one object keep their order.
        /// </summary>
        public void AddChangeDescription(long nObjID, TxChangeDescription chgDesc, ref Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions)
        {
            List<TxChangeDescription> listTxChgDesc = null;
            if (!hashChangeDescriptions.TryGetValue(nObjID, out listTxChgDesc))
            {
                listTxChgDesc = new List<TxChangeDescription>();
                listTxChgDesc.Add(chgDesc);
                hashChangeDescriptions.Add(nObjID, listTxChgDesc);
            }
            else
            {
                listTxChgDesc.Add(chgDesc);
            }
        }

        /// <summary>
        /// Returns the ID of the first history item of the requested type, or -1 when none matches.
        /// </summary>
        public long FindHistoryItemID(VaultTransactionHistoryItem[] arTxHistItems, byte nHistItemType)
        {
            long nHistItemID = -1;

            // Scanned in array order, so the first match wins when several items share a type.
            foreach (VaultTransactionHistoryItem vthi in arTxHistItems)
            {
                if (vthi.HistItemType == nHistItemType)
                {
                    // Should be returning the Item ID of the object path
                    nHistItemID = vthi.ID;
                    break;
                }
            }
            return nHistItemID;
        }

        /// <summary>
        /// Pass-through to the data store. The flag is meaningful only when the returned status is
        /// 0.
        /// </summary>
        public int IsSecurityEnabled(int nRepID, out bool bSecurityEnabled)
        {
            return _vaultNotifyDataStore.IsSecurityEnabled(nRepID, out bSecurityEnabled);
        }

        #endregion

        #region "Email Digests"

        /// <summary>
        /// Clear email digests stored in database and send the email to the user digest's email address.
        /// </summary>
        /// <returns></returns>
        public int SendEmailDigests()
        {
            // Sends one combined email per user who has Digest turned on and a stored digest
            // header, then clears the items that were sent.
            int nStatus = 0;
            int nDigestUserID = -1;
            Dictionary<int, EmailDigest> hashEmailDigests = new Dictionary<int, EmailDigest>();
            Dictionary<int, EmailSettings> hashUserEmailSettings = new Dictionary<int, EmailSettings>();
            EmailSettings emailSettings = null;
            EmailDigest edigest = null;
            List<DigestItem> listItems = null;
            string strSubject = string.Empty;
            string strBody = string.Empty;
            StringBuilder sbDigestTxtBody = new StringBuilder();
            bool bIsHTML = false;
            SimpleLogger.Log.WriteLine("pluginnotifydebug", "Begin SendEmailDigests()");

            // Get digests stored
            nStatus = _vaultNotifyDataStore.GetDigestHeaders(ref hashEmailDigests);
            // Nothing is read further unless a header query succeeded and returned at least one
            // digest.
            if (nStatus == 0 && hashEmailDigests.Count > 0)
            {
                // Get the email settings of all users
                nStatus = _vaultNotifyDataStore.GetUserEmailSettings(ref hashUserEmailSettings);
                // Settings drive the loop, so a stored digest for a user without settings, or with
                // Digest now off, is left in place.
                if (nStatus == 0)
                {
                    // Create the email messages
                    foreach (KeyValuePair<int, EmailSettings> pair in hashUserEmailSettings)
                    {
                        // for each user that has a digest: skip if none
                        nDigestUserID = pair.Key;
                        emailSettings = pair.Value;
                        // Both conditions must hold. Digest items for users who have switched
                        // Digest off stay stored.
                        if (emailSettings.Digest && hashEmailDigests.TryGetValue(nDigestUserID, out edigest))
                        {
                            listItems = new List<DigestItem>();
                            // A new list for each user, so one user's items never appear in
                            // another user's digest.
                            nStatus = _vaultNotifyDataStore.GetDigestDetails(nDigestUserID, ref listItems);
                            if (nStatus == 0)
                            {
                                // The subject carries the header's creation time.
                                strSubject = string.Format("[Email Digest Notification From {0} - {1}]", Brander.ProductName, edigest.Created.ToString());
                                bIsHTML = emailSettings.Html;

                                // The HTML wrapper is opened only for HTML users. The same flag
                                // controls every separator below.
                                if (bIsHTML)
                                {
                                    sbDigestTxtBody.Append(string.Format("<html>{0}<body>{0}",
                                                                            Environment.NewLine));
                                }
                                // Every digest begins with the same settings hint, naming the
                                // product.
                                strBody = string.Format("To change email settings, such as email address, format, or delivery schedule, log in to your {0} client and select Tools-Options, then click on Notifications.", Brander.ProductName);
                                sbDigestTxtBody.Append(strBody);

                                if (bIsHTML)
                                {
                                    sbDigestTxtBody.Append(string.Format("<br>{0}<br>{0}",
                                                                                Environment.NewLine));
                                }
                                else
                                {
                                    sbDigestTxtBody.Append(string.Format("{0}{0}",
                                                                            Environment.NewLine));
                                }
                                // The summary numbers the subjects in order, and the full messages
                                // below use the same numbering.
                                sbDigestTxtBody.Append("Message Summary:");
                                if (bIsHTML)
                                {
                                    sbDigestTxtBody.Append(string.Format("<br>{0}<br>{0}",
                                                                            Environment.NewLine));
                                }
                                else
                                {
                                    sbDigestTxtBody.Append(string.Format("{0}{0}",
                                                                            Environment.NewLine));
                                }
                                // Numbering starts at 1. For example, three items are listed as
                                // 1., 2. and 3.
                                int nCounter = 1;
                                // Put subject list of the emails in the digest
                                foreach (DigestItem di in listItems)
                                {
                                    if (bIsHTML)
                                    {
                                        sbDigestTxtBody.Append(string.Format("{1}.  {2}<br>{0}"
                                                                    , Environment.NewLine,
                                                                    nCounter.ToString(),
                                                                    System.Web.HttpUtility.HtmlEncode(di.Subject)));
                                    }
                                    else
                                    {
                                        sbDigestTxtBody.Append(string.Format("{1}.  {2}{0}"
                                                                    , Environment.NewLine,
                                                                    nCounter.ToString(),
                                                                    di.Subject));
                                    }
                                    nCounter++;
                                }
                                if (bIsHTML)
                                {
                                    // A dashed rule separates the summary from the full messages.
                                    sbDigestTxtBody.Append(string.Format("<br>{0}<br>{0}----------------------------------------------------<br>{0}<br>{0}"
                                                                    , Environment.NewLine));
                                }
                                else
                                {
                                    sbDigestTxtBody.Append(string.Format("{0}{0}----------------------------------------------------{0}{0}"
                                                                    , Environment.NewLine));
                                }
                                // List the emails in this digest
                                nCounter = 1;
                                // Each message repeats its number, date, recipient and subject
                                // before its body.
                                foreach (DigestItem di in listItems)
                                {
                                    if (bIsHTML)
                                    {
                                        sbDigestTxtBody.Append(string.Format("Message: {1}<br>{0}"
                                                                    , Environment.NewLine,
                                                                    nCounter.ToString()));
                                        sbDigestTxtBody.Append(string.Format("Date:  {1}<br>{0}"
                                                                    , Environment.NewLine,
                                                                    di.ItemCreated.ToString()));
                                        sbDigestTxtBody.Append(string.Format("To:  {1}<br>{0}"
                                                                    , Environment.NewLine,
                                                                    System.Web.HttpUtility.HtmlEncode(emailSettings.EmailAddress)));
                                        sbDigestTxtBody.Append(string.Format("Subject:  {1}<br>{0}<br>{0}"
                                                                    , Environment.NewLine,
                                                                    System.Web.HttpUtility.HtmlEncode(di.Subject)));
                                        // The stored HTML body has its own html and body tags
                                        // removed so it can sit inside the digest's single html
                                        // and body. Only those exact lowercase tags without
                                        // attributes match.
                                        sbDigestTxtBody.Append(System.Text.RegularExpressions.Regex.Replace(di.BodyHtml, "</?(html|body)>", string.Empty));   // the message's body only, inside the digest's own
                                    }
                                    else
                                    {
                                        sbDigestTxtBody.Append(string.Format("Message: {1}{0}"
                                                                    , Environment.NewLine,
                                                                    nCounter.ToString()));
                                        sbDigestTxtBody.Append(string.Format("Date:  {1}{0}"
                                                                    , Environment.NewLine,
                                                                    di.ItemCreated.ToString()));
                                        sbDigestTxtBody.Append(string.Format("To:  {1}{0}"
                                                                    , Environment.NewLine,
                                                                    emailSettings.EmailAddress));
                                        sbDigestTxtBody.Append(string.Format("Subject:  {1}{0}{0}"
                                                                    , Environment.NewLine,
                                                                    di.Subject));
                                        // Text users get the stored plain body exactly as it was
                                        // saved.
                                        sbDigestTxtBody.Append(di.Body);
                                    }
                                    if (bIsHTML)
                                    {
                                        sbDigestTxtBody.Append(string.Format("----------------------------------------------------<br>{0}<br>{0}"
                                                                    , Environment.NewLine));
                                    }
                                    else
                                    {
                                        sbDigestTxtBody.Append(string.Format("----------------------------------------------------{0}{0}"
                                                                    , Environment.NewLine));
                                    }
                                    nCounter++;
                                }
                                if (bIsHTML)
                                {
                                    sbDigestTxtBody.Append(string.Format("</body>{0}</html>", Environment.NewLine));
                                }
                                // send the assembled email that consists of multiple emails
                                nStatus = _vaultNotifyDataStore.SendEmail(strSubject,
                                                                          string.Format(@"""{0}"" <{1}>", emailSettings.UserName, emailSettings.EmailAddress),
                                                                          sbDigestTxtBody.ToString(), emailSettings.Html);
                                // Items are cleared only after a successful send, so a failed send
                                // leaves the digest to be retried on a later run.
                                if (nStatus == 0)
                                {
                                    SimpleLogger.Log.WriteLine("pluginnotifydebug",
                                                    string.Format("Email digest sent to [{0}], subject [{1}]", emailSettings.UserName, strSubject));

                                    // Clear the digest that was just sent
                                    nStatus = _vaultNotifyDataStore.ClearDigest(edigest.DigestID, listItems.Count);
                                    // Only the number of items just sent is passed to ClearDigest.
                                    if (nStatus != 0)
                                    {
                                        SimpleLogger.Log.WriteLine("pluginnotifydebug",
                                                        string.Format("Clearing the email digest sent to [{0}], subject [{1}] failed with status {2}", emailSettings.UserName, strSubject, nStatus));
                                        // A failure to clear stops the remaining users, so the
                                        // same messages are not sent again to others while the
                                        // store is in an unknown state.
                                        break;
                                    }
                                }
                                // The builder is shared across users, so it is emptied after each
                                // send attempt.
                                sbDigestTxtBody.Clear();
                                // Short pause between users before the next digest is built.
                                Thread.Sleep(10);   // yield
                            }
                        }
                    }
                }
            }
            // Returns the last status set, which may come from a send or clear for the final user
            // processed.
            return nStatus;
        }
        #endregion
    }
}
