/*
 * Runs the index service's work queue. End-of-transaction events and repository state changes
 * become work requests in one ordered list, and a background dispatcher repeatedly picks the first
 * runnable request per repository, takes a pooled worker and queues one step on the thread pool
 * with a cached logged-in connection. Workers report back through ChangeWorkRequestCurrentThread,
 * which either leaves a request listed for another step or removes it. Separate locks guard the
 * request list, the worker pool, the connection depot and the per-repository error lists. Settings
 * are read once from the application configuration, and the data-store methods pass straight
 * through to the index store.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using VaultLib;
using VaultPluginLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultIndexService
{
    /// <summary>
    /// The index service's queue and scheduler. The web service hands it end-of-transaction events
    /// and repository state changes; a dispatcher thread gives the queued work requests, one
    /// repository at a time, to a pool of IndexServiceProcessWorkerThread workers (run on the
    /// thread pool) together with a logged-in connection to the repository. A worker does one step
    /// of a request and reports back whether more work remains; the request then waits for its
    /// next turn. The manager also fronts the index data store for the workers.
    /// </summary>
    public sealed class VaultIndexManager : VaultPluginManagerBase
    {
        #region Member Data

        /// <summary>
        /// Made lazily under _lockInstance by CreateVaultIndexManager; managers made with the
        /// internal constructor are never stored here.
        /// </summary>
        private static VaultIndexManager _instance = null;
        private static readonly object _lockInstance = new object();

        private const string INDEX_CRYPTO_PASSWORD = "INDEX_CRYPTO_PASSWORD_PLACEHOLDER";
        private const string INDEX_CRYPTO_SALT = "INDEX_CRYPTO_SALT_PLACEHOLDER";

        private readonly object _lockWorkRequests = new object();
        /// <summary>
        /// Order matters: GetNextRunnableWorkRequest takes the first runnable entry per repository,
        /// so one repository's requests run in the order they were listed. Changes to the list and
        /// to a request's State or CurrentWorkerThread are made under _lockWorkRequests, which is
        /// also the monitor the dispatcher waits on.
        /// </summary>
        private readonly List<IndexServiceProcessWorkRequestBase> _listWorkRequests = new List<IndexServiceProcessWorkRequestBase>();

        private readonly object _lockWorkerThreadPool = new object();
        private readonly List<IndexServiceProcessWorkerThread> _listWorkerThreadPool = new List<IndexServiceProcessWorkerThread>();
        /// <summary>
        /// Cap on workers ever created. A parsable pool size setting replaces it, clamped to 1..64:
        /// 0 gives 1, 100 gives 64.
        /// </summary>
        private int _nThreadPoolSize = 4;

        private readonly object _lockConnections = new object();
        /// <summary>
        /// Holds at most one connection per repository ID. An entry whose client is no longer
        /// LoggedIn is replaced on the next lookup.
        /// </summary>
        private readonly Dictionary<int, PluginRepositoryConnection> _hashConnections = new Dictionary<int, PluginRepositoryConnection>();

        private readonly object _lockProcessingErrors = new object();
        /// <summary>
        /// Errors per repository for the life of this process; GetRepositoryIndexStatus reports
        /// only the newest one.
        /// </summary>
        private readonly Dictionary<int, List<IndexServiceRepositoryProcessingError>> _hashProcessingErrors = new Dictionary<int, List<IndexServiceRepositoryProcessingError>>();

        /// <summary>
        /// Keys compare case-insensitively, so ".TXT" and ".txt" share one entry; each value only
        /// repeats its key.
        /// </summary>
        private readonly Dictionary<string, string> _hashExcludedFileExtensions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private IVaultIndexDataStore _dataStore = null;
        /// <summary>
        /// The same object as _dataStore, cast to the SQL store. It is null when the internal
        /// constructor is given another store; the SQL-only getters then return 0 or null.
        /// </summary>
        private VaultIndexServiceSQL _sqlStore = null;

        private string _strVaultServerURL = null;
        private string _strVaultLogin = null;
        private string _strVaultPassword = null;
        private string _strProxyServer = null;
        private string _strProxyPort = null;
        private string _strCachePath = null;
        private string _strTempPath = null;
        /// <summary>
        /// 4 * 1024 * 1024 = 4,194,304 bytes; only a positive setting replaces it.
        /// </summary>
        private long _nBundleSize = 4L * 1024L * 1024L;

        /// <summary>
        /// Stays null for managers made with the internal constructor.
        /// </summary>
        private Thread _threadDispatcher = null;

        #endregion

        #region Construction

        private VaultIndexManager()
        {
            SimpleLogger.Log.ConfigureFromAppSettings("vaultindexservice");

            // crypto stays null when creating it throws. It is then passed as null to the connect
            // strings, and the encrypted password setting is never decrypted.
            VaultCrypto crypto = null;
            try
            {
                crypto = new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, INDEX_CRYPTO_PASSWORD, INDEX_CRYPTO_SALT);
            }
            catch (Exception ex)
            {
                // Without the machine's secrets only plain-text passwords in the settings can be used.
                SimpleLogger.Log.WriteLine(null, "The Index Service could not read its encryption keys; encrypted passwords in its settings cannot be used.", ex);
            }

            VaultConnectString idxConn = new VaultConnectString(crypto, ConfigurationManager.AppSettings[VaultIndexWebConfigElement.IDXSQL_ConnectString], false);
            VaultConnectString sccConn = new VaultConnectString(crypto, ConfigurationManager.AppSettings[VaultIndexWebConfigElement.SCCSQL_ConnectString], false);
            string strTimeout = GetSetting(VaultIndexWebConfigElement.SqlCommandTimeout, "360");
            int nTimeout;
            // The timeout is handed to the store as text. A value that is not an integer, or is
            // negative, falls back to "360": "abc" or "-5" give "360", while "0" is kept.
            if (!int.TryParse(strTimeout, out nTimeout) || nTimeout < 0)
            {
                strTimeout = "360";
            }
            _dataStore = VaultIndexDataStoreFactory.CreateVaultIndexDataStore(VaultIndexDataStoreFactory.VaultIndexDataStoreType.SQLServer,
                                                                              new string[] { idxConn.ConnectString, sccConn.ConnectString, strTimeout });
            // The cast requires the factory to return a VaultIndexServiceSQL for the SQL Server
            // type; any other type throws InvalidCastException here.
            _sqlStore = (VaultIndexServiceSQL)_dataStore;

            _strVaultServerURL = GetSetting(VaultIndexWebConfigElement.VaultServer, "http://127.0.0.1/VaultService");
            _strVaultLogin = GetSetting(VaultIndexWebConfigElement.VaultLogin, "admin");
            _strVaultPassword = ConfigurationManager.AppSettings[VaultIndexWebConfigElement.VaultPlainTextPassword];
            string strEncrypted = ConfigurationManager.AppSettings[VaultIndexWebConfigElement.VaultPwd];
            // The plain-text password setting wins. The encrypted one is used only when the plain
            // one is null or empty and crypto exists. A failed decrypt leaves the password null,
            // which login later sends as an empty string.
            if (string.IsNullOrEmpty(_strVaultPassword) && !string.IsNullOrEmpty(strEncrypted) && crypto != null)
            {
                try
                {
                    _strVaultPassword = crypto.Decrypt(strEncrypted);
                }
                catch (Exception ex)
                {
                    SimpleLogger.Log.WriteLine(null, "The Index Service could not decrypt the Vault login's password.", ex);
                }
            }
            _strProxyServer = ConfigurationManager.AppSettings[VaultIndexWebConfigElement.VaultProxyServer];
            _strProxyPort = ConfigurationManager.AppSettings[VaultIndexWebConfigElement.VaultProxyPort];

            // Environment variables in both paths are expanded. The temp path defaults to "_tmp"
            // under the already expanded cache path, while a configured temp path is expanded on
            // its own.
            _strCachePath = Environment.ExpandEnvironmentVariables(GetSetting(VaultIndexWebConfigElement.CachePath, Path.Combine(Path.GetTempPath(), "VaultIndexService")));
            _strTempPath = Environment.ExpandEnvironmentVariables(GetSetting(VaultIndexWebConfigElement.WorkerThreadTempPath, Path.Combine(_strCachePath, "_tmp")));

            int nValue;
            // An unparsable pool size keeps the default of 4.
            if (int.TryParse(ConfigurationManager.AppSettings[VaultIndexWebConfigElement.WorkerThreadPoolsize], out nValue))
            {
                _nThreadPoolSize = Math.Max(1, Math.Min(64, nValue));
            }
            long nBundle;
            if (long.TryParse(ConfigurationManager.AppSettings[VaultIndexWebConfigElement.WorkerThreadGetFilesBundlesize], out nBundle) && nBundle > 0)
            {
                _nBundleSize = nBundle;
            }
            SetExcludedFileExtensions(ConfigurationManager.AppSettings[VaultIndexWebConfigElement.FileExtExclusions]);

            // Started last, after every field the dispatcher reads has been set. It is a
            // background thread, so it does not keep the process alive, and it loops until
            // _bStopPluginManagerServices is set.
            _threadDispatcher = new Thread(new ThreadStart(this.DispatchWorkRequestsProc));
            _threadDispatcher.IsBackground = true;
            _threadDispatcher.Start();

            SimpleLogger.Log.WriteLine(null, "DorlaRen Find in Files Index Service started.");
        }

        /// <summary>
        /// A manager over the given data store and settings, without a dispatcher thread (work
        /// requests are queued only).
        /// </summary>
        internal VaultIndexManager(IVaultIndexDataStore dataStore, string strTempPath, long nBundleSize, string strExcludedExtensions)
        {
            // Only these fields are set; the cache path, server URL, login and proxy fields stay
            // null and the pool size stays 4.
            _dataStore = dataStore;
            _sqlStore = dataStore as VaultIndexServiceSQL;
            _strTempPath = strTempPath;
            _nBundleSize = nBundleSize;
            SetExcludedFileExtensions(strExcludedExtensions);
        }

        /// <summary>
        /// The service's manager, created (and its dispatcher started) on the first call.
        /// </summary>
        public static VaultIndexManager CreateVaultIndexManager()
        {
            // The lock makes concurrent first calls build only one manager, so only one dispatcher
            // thread is ever started.
            lock (_lockInstance)
            {
                if (_instance == null)
                {
                    _instance = new VaultIndexManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Stops dispatching, lets running steps end and logs the connections out.
        /// </summary>
        public override void ShutdownManager()
        {
            // The flag is set before the pulse, so a dispatcher waiting in Monitor.Wait wakes,
            // sees the flag and leaves its loop instead of sleeping out its second.
            _bStopPluginManagerServices = true;
            lock (_lockWorkRequests)
            {
                Monitor.PulseAll(_lockWorkRequests);
            }
            base.ShutdownManager();
            lock (_lockConnections)
            {
                foreach (PluginRepositoryConnection repConn in _hashConnections.Values)
                {
                    // A logout error is swallowed so the remaining connections are still logged
                    // out; the depot is emptied either way.
                    try
                    {
                        repConn.ClientInstance.Logout();
                    }
                    catch
                    {
                    }
                }
                _hashConnections.Clear();
            }
        }

        private static string GetSetting(string strKey, string strDefault)
        {
            string strValue = ConfigurationManager.AppSettings[strKey];
            // Null and empty settings both fall back to strDefault.
            return string.IsNullOrEmpty(strValue) ? strDefault : strValue;
        }

        private void SetExcludedFileExtensions(string strList)
        {
            if (string.IsNullOrEmpty(strList))
            {
                return;
            }
            // Items are split on ';' or ',', trimmed, stripped of leading '*' and given a leading
            // dot. For example, "*.EXE; dll,,.txt" yields ".EXE", ".dll" and ".txt". Empty items,
            // including a lone "*", are skipped, and repeats in any case collapse into one entry.
            // Entries are only ever added, never cleared.
            foreach (string strItem in strList.Split(';', ','))
            {
                string strExt = strItem.Trim().TrimStart('*');
                if (strExt.Length == 0)
                {
                    continue;
                }
                if (strExt[0] != '.')
                {
                    strExt = "." + strExt;
                }
                _hashExcludedFileExtensions[strExt] = strExt;
            }
        }

        #endregion

        #region Settings the workers read

        /// <summary>
        /// Extensions (".exe") of files never indexed, from the "file_ext_exclusions" setting; case does not matter.
        /// </summary>
        internal Dictionary<string, string> ExcludedFileExtensions
        {
            // The live dictionary is returned without a lock. It is filled only by
            // SetExcludedFileExtensions, which only the constructors call.
            get { return _hashExcludedFileExtensions; }
        }

        /// <summary>
        /// Bytes of file content fetched in one batch.
        /// </summary>
        internal long GetWorkerThreadBundleSize()
        {
            return _nBundleSize;
        }

        /// <summary>
        /// Folder below which the workers fetch files.
        /// </summary>
        internal string GetTempDir()
        {
            return _strTempPath;
        }

        internal int GetBigSqlTimeout()
        {
            // 0 when the store is not the SQL store.
            return (_sqlStore != null) ? _sqlStore.BigSqlCmdTimeout : 0;
        }

        /// <summary>
        /// An open connection to the index database with the default timeout (null when it cannot be opened).
        /// </summary>
        internal PluginSQLConn GetSqlIndexConn()
        {
            return GetSqlIndexConn(-1);
        }

        internal PluginSQLConn GetSqlIndexConn(int nCmdTimeout)
        {
            // Also null when there is no SQL store.
            return (_sqlStore != null) ? _sqlStore.GetSqlIndexConn(nCmdTimeout) : null;
        }

        #endregion

        #region Queue

        /// <summary>
        /// Queues bringing the index of nRepID up to transaction nTxID. A queued update of the
        /// repository that has not started yet is raised to nTxID instead.
        /// </summary>
        public void EnqueueEndTxEvent(int nRepID, long nTxID)
        {
            lock (_lockWorkRequests)
            {
                // Only a QUEUED update with no worker is merged. An update a worker already holds
                // is left alone, and a new request is appended behind it. Example: a waiting
                // update to 100 followed by events for 105 and then 103 leaves one request, for
                // 105.
                foreach (IndexServiceProcessWorkRequestBase req in _listWorkRequests)
                {
                    IndexServiceUpdateIndexData upd = req as IndexServiceUpdateIndexData;
                    if (upd != null && upd.RepID == nRepID && upd.State == IndexServiceProcessWorkRequestBase.RequestState.QUEUED && upd.CurrentWorkerThread == null)
                    {
                        if (nTxID > upd.TxID)
                        {
                            upd.TxID = nTxID;
                        }
                        // Returning also covers a lower or equal nTxID, because the waiting
                        // request already reaches at least that far.
                        return;
                    }
                }
                IndexServiceUpdateIndexData updNew = new IndexServiceUpdateIndexData(nRepID, IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX);
                updNew.TxID = nTxID;
                AddWorkRequest(updNew);
            }
        }

        /// <summary>
        /// Queues a change of a repository's find-in-files state (build, remove, suspend, update).
        /// The new state is recorded at once, so the status shows the request is pending. A
        /// removal also stops a build of the repository that is under way.
        /// </summary>
        public void EnqueueChgRepoStateItem(RepositoryIndexStateChange risc)
        {
            // ConvertStatusToOp maps the requested state to an operation; a state that maps to
            // NO_OP is only logged.
            IndexServiceProcessWorkRequestBase.ChangeStateOperation op = IndexServiceProcessWorkRequestBase.ConvertStatusToOp(risc.IndexStatus);
            if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.NO_OP)
            {
                SimpleLogger.Log.WriteLine(null, "A state change to {0} for repository {1} was ignored: the Index Service has no work for that state.", risc.IndexStatus, risc.RepID);
                return;
            }

            if (op != IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX && op != IndexServiceProcessWorkRequestBase.ChangeStateOperation.CREATE_INDEX)
            {
                // Only the state is recorded here; purging is left to the worker that carries the request out.
                // A build keeps the stored state: the worker starts it only from Off, not set or suspended.
                UpdateRepositoryIndexStatus(risc.RepID, risc.IndexStatus, false, "Waiting to be processed...", -1L);
            }

            lock (_lockWorkRequests)
            {
                if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.DELETE_INDEX)
                {
                    // Work not started is dropped; a build under way is told to stop and purge.
                    _listWorkRequests.RemoveAll(r => r.RepID == risc.RepID && r.CurrentWorkerThread == null && r.State == IndexServiceProcessWorkRequestBase.RequestState.QUEUED);
                    foreach (IndexServiceProcessWorkRequestBase req in _listWorkRequests)
                    {
                        // A build still listed after RemoveAll has started, either held by a
                        // worker or past QUEUED. It receives the delete request, and no separate
                        // delete request is queued.
                        if (req.RepID == risc.RepID && req is IndexServiceChangeState && req.Operation == IndexServiceProcessWorkRequestBase.ChangeStateOperation.CREATE_INDEX)
                        {
                            lock (req)
                            {
                                req.DeleteStateChangeRequest = risc;
                            }
                            Monitor.PulseAll(_lockWorkRequests);
                            return;
                        }
                    }
                }

                IndexServiceProcessWorkRequestBase reqNew;
                // UPDATE_INDEX is queued as an update built from the state change, and is never
                // merged like end-of-transaction events. Every other operation becomes a
                // change-state request.
                if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX)
                {
                    reqNew = new IndexServiceUpdateIndexData(risc);
                }
                else
                {
                    reqNew = new IndexServiceChangeState(risc);
                }
                AddWorkRequest(reqNew);
            }
        }

        /// <summary>
        /// After a build finished at an older revision than the server's: queue the update to nRevID.
        /// </summary>
        internal void PostUpdateIndexFromCreateIndexWorkRequest(int nRepID, long nRevID)
        {
            // Goes through the same merge as an end-of-transaction event, so an update already
            // waiting for the repository is raised instead of a second one being queued.
            EnqueueEndTxEvent(nRepID, nRevID);
        }

        private void AddWorkRequest(IndexServiceProcessWorkRequestBase req)
        {
            // Callers must already hold _lockWorkRequests, since Monitor.PulseAll throws
            // SynchronizationLockException otherwise. The pulse wakes the dispatcher at once
            // instead of after its one-second wait.
            req.State = IndexServiceProcessWorkRequestBase.RequestState.QUEUED;
            _listWorkRequests.Add(req);
            Monitor.PulseAll(_lockWorkRequests);
        }

        /// <summary>
        /// The queued work requests, in order.
        /// </summary>
        internal List<IndexServiceProcessWorkRequestBase> GetWorkRequests()
        {
            lock (_lockWorkRequests)
            {
                // A copy, so callers can iterate it without holding the lock while the list
                // changes.
                return new List<IndexServiceProcessWorkRequestBase>(_listWorkRequests);
            }
        }

        internal void ChangeStateWorkRequest(IndexServiceProcessWorkRequestBase req, IndexServiceProcessWorkRequestBase.RequestState state)
        {
            lock (_lockWorkRequests)
            {
                // Changes only the state; the request stays listed and nothing is pulsed.
                req.State = state;
            }
        }

        internal void ChangeStateAndRemoveWorkRequestFromList(IndexServiceProcessWorkRequestBase req, IndexServiceProcessWorkRequestBase.RequestState state)
        {
            lock (_lockWorkRequests)
            {
                req.State = state;
                _listWorkRequests.Remove(req);
                // The pulse lets the dispatcher look again, for example at the repository's next
                // request that this one was holding back.
                Monitor.PulseAll(_lockWorkRequests);
            }
        }

        /// <summary>
        /// Records which worker runs req (null: none). When a step ends without more work to do,
        /// a request still listed is removed, so it is never run again.
        /// </summary>
        internal void ChangeWorkRequestCurrentThread(IndexServiceProcessWorkRequestBase req, IndexServiceProcessWorkerThread worker, bool bMoreWorkToDo)
        {
            lock (_lockWorkRequests)
            {
                // When a worker is cleared with more work to do, the request keeps its place in
                // the list and is picked again once it is first for its repository.
                req.CurrentWorkerThread = worker;
                // Remove returns false for a request no longer listed, so a request removed
                // elsewhere keeps the state it was given there.
                if (worker == null && !bMoreWorkToDo && _listWorkRequests.Remove(req))
                {
                    if (req.State != IndexServiceProcessWorkRequestBase.RequestState.CANCEL)
                    {
                        req.State = IndexServiceProcessWorkRequestBase.RequestState.COMPLETE;
                    }
                }
                // Pulses on every call, since a repository freed by a worker may now have a
                // runnable request.
                Monitor.PulseAll(_lockWorkRequests);
            }
        }

        /// <summary>
        /// The next request to run: the first listed request of a repository none of whose
        /// requests is running. Null when there is none.
        /// </summary>
        internal IndexServiceProcessWorkRequestBase GetNextRunnableWorkRequest()
        {
            lock (_lockWorkRequests)
            {
                HashSet<int> setSeenRepIDs = new HashSet<int>();
                foreach (IndexServiceProcessWorkRequestBase req in _listWorkRequests)
                {
                    // Add returns true only for a repository's first listed request, so a later
                    // request of that repository is never chosen while an earlier one is listed,
                    // running or not. For example, [R1 running, R1 queued, R2 queued] gives R2.
                    // The tick test skips a request until more than TickThreshold ticks have
                    // passed since ProcessThreadNextLoginTickVal, which a failed login stamps;
                    // that holds back its whole repository.
                    if (setSeenRepIDs.Add(req.RepID) && req.CurrentWorkerThread == null &&
                        (uint)Environment.TickCount - req.ProcessThreadNextLoginTickVal > IndexServiceProcessWorkRequestBase.TickThreshold)
                    {
                        return req;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Worker Threads

        /// <summary>
        /// An idle worker marked BUSY, a new one while the pool has room, else null.
        /// </summary>
        internal IndexServiceProcessWorkerThread GetIdleProcessWorkerThreadFromPool()
        {
            lock (_lockWorkerThreadPool)
            {
                // Idle workers are reused before new ones are made. The pool never shrinks, so at
                // most _nThreadPoolSize workers exist. Setting BUSY under the same lock keeps two
                // callers from getting one worker.
                IndexServiceProcessWorkerThread worker = _listWorkerThreadPool.Find(w => w.ThreadState == IndexServiceProcessWorkerThread.ProcessThreadState.IDLE);
                if (worker == null && _listWorkerThreadPool.Count < _nThreadPoolSize)
                {
                    worker = new IndexServiceProcessWorkerThread();
                    _listWorkerThreadPool.Add(worker);
                }
                if (worker != null)
                {
                    worker.ThreadState = IndexServiceProcessWorkerThread.ProcessThreadState.BUSY;
                }
                return worker;
            }
        }

        internal void ReturnProcessWorkerThreadToPool(IndexServiceProcessWorkerThread worker)
        {
            lock (_lockWorkerThreadPool)
            {
                // The worker stays in the pool for the next GetIdleProcessWorkerThreadFromPool;
                // nothing is pulsed.
                worker.ThreadState = IndexServiceProcessWorkerThread.ProcessThreadState.IDLE;
            }
        }

        private void DispatchWorkRequestsProc()
        {
            while (!_bStopPluginManagerServices)
            {
                // This loop runs on the one dispatcher thread. A request picked here is marked as
                // taken only when DispatchWorkRequest records its worker, so no other pick in this
                // loop can return it first.
                IndexServiceProcessWorkRequestBase req = GetNextRunnableWorkRequest();
                if (req == null)
                {
                    lock (_lockWorkRequests)
                    {
                        // The flag is checked again under the lock that ShutdownManager pulses, so
                        // a stop set just before never waits. Otherwise the wait ends on a pulse
                        // or after 1000 ms, when requests held back by the login delay are tested
                        // again.
                        if (!_bStopPluginManagerServices)
                        {
                            Monitor.Wait(_lockWorkRequests, 1000);
                        }
                    }
                    continue;
                }

                IndexServiceProcessWorkerThread worker = GetIdleProcessWorkerThreadFromPool();
                if (worker == null)
                {
                    // All workers are busy. Returning a worker pulses nothing, so the dispatcher
                    // polls again after 100 ms.
                    Thread.Sleep(100);
                    continue;
                }

                try
                {
                    DispatchWorkRequest(req, worker);
                }
                catch (Exception ex)
                {
                    // A throw while dispatching gives the worker back and cancels the request, so
                    // that request no longer blocks its repository's later ones.
                    SimpleLogger.Log.WriteLine(null, string.Format("The Index Service could not start work for repository {0}.", req.RepID), ex);
                    ReturnProcessWorkerThreadToPool(worker);
                    ChangeStateAndRemoveWorkRequestFromList(req, IndexServiceProcessWorkRequestBase.RequestState.CANCEL);
                }
            }
        }

        /// <summary>
        /// Hands req to worker on the thread pool, with the repository's connection when the
        /// operation needs one. Requests with nothing left to do are completed here.
        /// </summary>
        private void DispatchWorkRequest(IndexServiceProcessWorkRequestBase req, IndexServiceProcessWorkerThread worker)
        {
            PluginRepositoryConnection repConn = null;
            IndexServiceProcessWorkRequestBase.ChangeStateOperation op = req.Operation;

            if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX && req.State == IndexServiceProcessWorkRequestBase.RequestState.QUEUED)
            {
                RepositoryIndexInfo rii;
                // Only a still-QUEUED update is checked. It is dropped when the settings cannot be
                // read, when the repository is neither On nor IndexStale, or when its target does
                // not pass the stored last transaction. For example, LastTxID 120 drops targets
                // 118 and 120 but runs 121; with LastTxID 0, any target runs.
                if (GetRepositoryIndexSettings(req.RepID, out rii) != 0 ||
                    (rii.IndexStatus != RepositoryIndexInfo.RepositoryIndexStatus.On && rii.IndexStatus != RepositoryIndexInfo.RepositoryIndexStatus.IndexStale) ||
                    (rii.LastTxID > 0 && ((IndexServiceUpdateIndexData)req).TxID <= rii.LastTxID))
                {
                    // Not indexed (or already indexed to that transaction): nothing to do.
                    ReturnProcessWorkerThreadToPool(worker);
                    ChangeStateAndRemoveWorkRequestFromList(req, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
                    return;
                }
            }

            if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.CREATE_INDEX || op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX)
            {
                int nStatus = GetRepositoryConnection(req.RepID, out repConn);
                // A failed login frees the worker and stamps the tick, so the repository is
                // skipped until TickThreshold passes; the request stays listed and is retried.
                // After MaxLoginAttempts failures it records a STARTUP error, marks the repository
                // Failure and cancels the request.
                if (repConn == null)
                {
                    ReturnProcessWorkerThreadToPool(worker);
                    req.ClientConnectionLoginAttempts++;
                    req.ProcessThreadNextLoginTickVal = (uint)Environment.TickCount;
                    if (req.ClientConnectionLoginAttempts >= IndexServiceProcessWorkRequestBase.MaxLoginAttempts)
                    {
                        SimpleLogger.Log.WriteLine(null, "The Index Service could not log in to the Vault server {0} for repository {1} [Error: {2}]; the request is dropped.", _strVaultServerURL, req.RepID, nStatus);
                        AddRepositoryProcessingError(req.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.STARTUP, nStatus);
                        UpdateRepositoryIndexStatus(req.RepID, RepositoryIndexInfo.RepositoryIndexStatus.Failure, false,
                                                    string.Format("Indexing is disabled - the Index Service could not log in to the Vault server [Error: {0}]", nStatus), -1L);
                        ChangeStateAndRemoveWorkRequestFromList(req, IndexServiceProcessWorkRequestBase.RequestState.CANCEL);
                    }
                    return;
                }
                // A success resets the count, so only failures in a row lead to cancelling.
                req.ClientConnectionLoginAttempts = 0;
                // The tree is loaded only for a build that has not started and whose connection's
                // repository is at RevID 0; the returned transaction ID is not used here.
                if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.CREATE_INDEX && req.State == IndexServiceProcessWorkRequestBase.RequestState.QUEUED && repConn.Repository.RevID == 0)
                {
                    // A build starts from the repository's latest tree.
                    long nCurrentTxID;
                    repConn.UpdateTreeStructure(-1, true, true, true, out nCurrentTxID);
                }
            }
            else if (op == IndexServiceProcessWorkRequestBase.ChangeStateOperation.DELETE_INDEX)
            {
                // The connection (if any) is handed over, so its cache can be removed.
                lock (_lockConnections)
                {
                    _hashConnections.TryGetValue(req.RepID, out repConn);
                }
            }

            // The worker is recorded before queueing, so the request counts as running, and its
            // repository is held back, by the time the pool thread starts. The pool thread
            // receives the manager, the request and the connection (null for operations without
            // one) in one array.
            ChangeWorkRequestCurrentThread(req, worker, true);
            ThreadPool.QueueUserWorkItem(new WaitCallback(worker.ProcessWorkRequest), new object[] { this, req, repConn });
        }

        #endregion

        #region Repository Connections

        /// <summary>
        /// The depot's logged-in connection to nRepID, made (login, tree read from the cache) when
        /// there is none. Returns the login's status; repConn is null on failure.
        /// </summary>
        private int GetRepositoryConnection(int nRepID, out PluginRepositoryConnection repConn)
        {
            lock (_lockConnections)
            {
                // A depot entry is reused only while its client is LoggedIn; otherwise the entry
                // is dropped and a new connection is made. The lock is not held during the login,
                // so network calls do not block other lookups.
                if (_hashConnections.TryGetValue(nRepID, out repConn) && repConn.ClientInstance.ConnectionStateType == ConnectionStateType.LoggedIn)
                {
                    return 0;
                }
                _hashConnections.Remove(nRepID);
                repConn = null;
            }

            ClientInstance ci = new ClientInstance();
            ci.InitFromShadowFolders(VaultConnection.AccessLevelType.Normal, Path.Combine(_strCachePath, "_client"));
            if (!string.IsNullOrEmpty(_strProxyServer))
            {
                ci.Connection.ResetProxy(2, _strProxyServer, _strProxyPort);
            }
            int nStatus;
            try
            {
                // Login can fail by throwing as well as by its status. A SOAP fault becomes its
                // status code and any other exception becomes 1.
                nStatus = ci.Login(_strVaultServerURL, _strVaultLogin, _strVaultPassword ?? string.Empty);
            }
            catch (Exception ex)
            {
                SimpleLogger.Log.WriteLine(null, string.Format("The Index Service could not log in to {0}.", _strVaultServerURL), ex);
                nStatus = (ex is System.Web.Services.Protocols.SoapException) ? VaultConnection.GetSoapExceptionStatusCodeInt(ex) : 1;
            }
            if (nStatus != 0)
            {
                return nStatus;
            }

            VaultRepositoryInfo repInfo = null;
            nStatus = ci.Connection.GetRepositoryInfo(nRepID, false, out repInfo);
            // The new client is logged out before a failed lookup returns; status 0 with no info
            // is reported as 1.
            if (nStatus != 0 || repInfo == null)
            {
                ci.Logout();
                return (nStatus != 0) ? nStatus : 1;
            }
            // The files are fetched through the client's active repository (BeginDownloadFiles).
            ci.SetActiveRepositoryID(nRepID, _strVaultLogin, repInfo.UniqueRepID, false, false);

            // The cache folder is named by the unique repository ID, or by the numeric ID when
            // that is null; repository 7 with no unique ID uses folder "7" under the cache path.
            string strRepFolder = Path.Combine(_strCachePath, repInfo.UniqueRepID ?? nRepID.ToString());
            PluginRepositoryConnection repConnNew = new PluginRepositoryConnection(ci, nRepID, repInfo.RepName, new VaultIndexCacheRepository(strRepFolder, nRepID.ToString()));
            try
            {
                // A missing or unreadable cached tree is only logged; the connection is still
                // stored and returned.
                repConnNew.Repository.Deserialize((int)VaultDownloadFileType.VaultDownloadFileBaseType);
            }
            catch (Exception ex)
            {
                SimpleLogger.Log.WriteLine("pluginindexdebug", "No cached tree for repository {0} could be read: {1}", nRepID, ex.Message);
            }

            lock (_lockConnections)
            {
                // The indexer replaces any entry stored for the repository in the meantime.
                _hashConnections[nRepID] = repConnNew;
            }
            repConn = repConnNew;
            return 0;
        }

        /// <summary>
        /// A worker is done with the connection; it stays in the depot for the repository's next request.
        /// </summary>
        internal void ReturnRepositoryConnectionToDepot(PluginRepositoryConnection repConn)
        {
            // A connection that is no longer LoggedIn is removed, so the repository's next request
            // logs in anew; null is ignored.
            if (repConn != null && repConn.ClientInstance.ConnectionStateType != ConnectionStateType.LoggedIn)
            {
                RemoveRepositoryConnection(repConn);
            }
        }

        /// <summary>
        /// Drops the connection from the depot (after a logout).
        /// </summary>
        internal void RemoveRepositoryConnection(PluginRepositoryConnection repConn)
        {
            lock (_lockConnections)
            {
                PluginRepositoryConnection repConnListed;
                // The entry is removed only when the listed entry is this same object, so a newer
                // connection stored for the repository is kept.
                if (_hashConnections.TryGetValue(repConn.Repository.RepID, out repConnListed) && repConnListed == repConn)
                {
                    _hashConnections.Remove(repConn.Repository.RepID);
                }
            }
        }

        #endregion

        #region Processing Errors

        internal void AddRepositoryProcessingError(int nRepID, IndexServiceRepositoryProcessingError.ProcessingErrorType errType, int nStatus)
        {
            lock (_lockProcessingErrors)
            {
                List<IndexServiceRepositoryProcessingError> list;
                // Errors accumulate per repository until ClearRepositoryProcessingErrors; each
                // list is made on first use.
                if (!_hashProcessingErrors.TryGetValue(nRepID, out list))
                {
                    _hashProcessingErrors[nRepID] = list = new List<IndexServiceRepositoryProcessingError>();
                }
                list.Add(new IndexServiceRepositoryProcessingError(errType, nStatus));
            }
        }

        internal void ClearRepositoryProcessingErrors(int nRepID)
        {
            lock (_lockProcessingErrors)
            {
                _hashProcessingErrors.Remove(nRepID);
            }
        }

        #endregion

        #region Index Status and Data

        /// <summary>
        /// The repository's index state as stored, with the last processing error of this run
        /// (ErrorStatus) and the progress of a build under way. Returns 0, or the store's error;
        /// rii is never null.
        /// </summary>
        public int GetRepositoryIndexStatus(int nRepID, out RepositoryIndexInfo rii)
        {
            int nStatus = _dataStore.GetRepositoryIndexSettings(nRepID, out rii);
            if (rii == null)
            {
                rii = new RepositoryIndexInfo();
                rii.RepID = nRepID;
                rii.IndexStatus = RepositoryIndexInfo.RepositoryIndexStatus.NotSet;
            }
            if (nStatus == 1)
            {
                // No row: the repository was never indexed.
                rii.IndexStatus = RepositoryIndexInfo.RepositoryIndexStatus.NotSet;
                nStatus = 0;
            }
            lock (_lockProcessingErrors)
            {
                List<IndexServiceRepositoryProcessingError> list;
                if (_hashProcessingErrors.TryGetValue(nRepID, out list) && list.Count > 0)
                {
                    // Only the newest error is reported: errors 5 and then 12 give ErrorStatus 12.
                    rii.ErrorStatus = list[list.Count - 1].StatusCode;
                }
            }
            lock (_lockWorkRequests)
            {
                foreach (IndexServiceProcessWorkRequestBase req in _listWorkRequests)
                {
                    IndexServiceChangeState chg = req as IndexServiceChangeState;
                    // Progress comes from a PROCESSING change-state request of the repository and
                    // replaces the stored value only when larger; stored 40 with a running build
                    // at 55 gives 55.
                    if (chg != null && chg.RepID == nRepID && chg.State == IndexServiceProcessWorkRequestBase.RequestState.PROCESSING && chg.PercentComplete > rii.PercentComplete)
                    {
                        rii.PercentComplete = chg.PercentComplete;
                    }
                }
            }
            return nStatus;
        }

        internal int GetRepositoryIndexSettings(int nRepID, out RepositoryIndexInfo rii)
        {
            // Returns the store's raw result: unlike GetRepositoryIndexStatus, it adds no NotSet
            // default, status-1 mapping, error or progress.
            return _dataStore.GetRepositoryIndexSettings(nRepID, out rii);
        }

        internal int CreateRepositoryIndexInfo(int nRepID, bool bPurgeExistingData)
        {
            return _dataStore.CreateRepositoryIndexDataStorage(nRepID, bPurgeExistingData);
        }

        internal int DeleteRepositoryIndexInfo(int nRepID)
        {
            return _dataStore.DeleteRepositoryIndexDataStorage(nRepID);
        }

        internal int RepositoryIndexPostBuildAction(int nRepID)
        {
            return _dataStore.RepositoryIndexPostBuildAction(nRepID);
        }

        internal int UpdateRepositoryIndexStatus(int nRepID, RepositoryIndexInfo.RepositoryIndexStatus risStatus, bool bPurgeExistingData, string strStatusMsg, long nLastTxID)
        {
            return _dataStore.UpdateRepositoryIndexStatus(nRepID, risStatus, bPurgeExistingData, strStatusMsg, nLastTxID);
        }

        internal int UpdateRepositoryIndexStatusMessage(int nRepID, string strStatusMsg, out string strOldStatusMsg)
        {
            return _dataStore.UpdateRepositoryIndexStatusMessage(nRepID, strStatusMsg, out strOldStatusMsg);
        }

        internal int UpdateRepositoryLastTxID(int nRepID, long nLastTxID)
        {
            return _dataStore.UpdateRepositoryLastTxID(nRepID, nLastTxID);
        }

        internal int ListFilesIndexStatus(int nRepID, IList<VaultClientFile> listFiles, out Dictionary<long, int> hashStatuses)
        {
            return _dataStore.ListFilesIndexStatus(nRepID, listFiles, out hashStatuses);
        }

        internal int ListObjVerIDLineHashes(int nRepID, long nObjVerID, out Dictionary<string, byte[]> hashLineHashes)
        {
            return _dataStore.ListObjVerIDLineHashes(nRepID, nObjVerID, out hashLineHashes);
        }

        /// <summary>
        /// Saves the bucket's parsed files in a transaction of its own, unused line hashes included.
        /// </summary>
        internal int AddUpdateIndexData(int nRepID, long nTxID, ParsedFileBucket pfBucket)
        {
            return _dataStore.AddUpdateIndexData(null, nRepID, nTxID, pfBucket, true);
        }

        /// <summary>
        /// Saves the bucket's parsed files within the caller's transaction on sqlConn.
        /// </summary>
        internal int AddUpdateIndexData(PluginSQLConn sqlConn, int nRepID, long nTxID, ParsedFileBucket pfBucket, bool bProcessUnusedLineHashes)
        {
            return _dataStore.AddUpdateIndexData(sqlConn, nRepID, nTxID, pfBucket, bProcessUnusedLineHashes);
        }

        internal int DeleteUnusedLineHashData(PluginSQLConn sqlConn, int nRepID, ParsedFileBucket pfBucket)
        {
            return _dataStore.DeleteUnusedLineHashData(sqlConn, nRepID, pfBucket);
        }

        internal int UpdateIndexStatus(int nRepID, long nTxID, List<VaultClientFileIndexStatus> list)
        {
            // Passes no connection, like the single-bucket AddUpdateIndexData overload above.
            return _dataStore.UpdateIndexStatus(null, nRepID, nTxID, list);
        }

        internal int DelIndexDataByObjVerIDs(int nRepID, List<long> listObjVerIDs)
        {
            // Also passes no connection to the store.
            return _dataStore.DelIndexDataByObjVerIDs(null, nRepID, listObjVerIDs);
        }

        #endregion
    }
}
