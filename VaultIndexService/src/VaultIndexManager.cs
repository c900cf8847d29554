using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Security;
using System.Security.Permissions;
using System.Xml.Schema;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultIndexService
{
    #region Work Request Async Processing Classes

    #region Work Processing and State Base Class

    /// <summary>
    /// Shared state for one repository work request: the operation, its processing state, the
    /// cancel flag and login retry bookkeeping.
    /// </summary>
    internal class IndexServiceProcessWorkRequestBase
    {
        public enum ChangeStateOperation
        {
            NO_OP = 0,
            CREATE_INDEX,
            DELETE_INDEX,
            SUSPEND_INDEX,
            UPDATE_INDEX
        };

        internal enum RequestState
        {
            NEW = 0,
            QUEUED,
            PROCESSING,
            CANCEL,
            COMPLETE
        };

        public static int MaxLoginAttempts = 4;
        public static UInt32 TickThreshold = 4000;

        #region Accessors

        public IndexServiceProcessWorkerThread CurrentWorkerThread { get; set; } // used when RequestState == PROCESSING

        /// <summary>
        /// Set only during construction; RepID exposes no setter.
        /// </summary>
        private Int32 _nRepID = -1; // editing via EV only - accessor ensures immutability
        public Int32 RepID { get => _nRepID; }

        private volatile RequestState _rsState = RequestState.NEW; // editing via EV only - member is volatile
        public RequestState State { get => _rsState; set => _rsState = value; }

        public ChangeStateOperation Operation { get; set; } // ditto

        public Boolean CancelOperation { get; set; } // ditto

        public RepositoryIndexStateChange DeleteStateChangeRequest { get; set; }

        public Int32 ClientConnectionLoginAttempts { get; set; }

        /// <summary>
        /// Maps a stored or requested index status to the work to perform. Pending creation, creation
        /// in progress and On (the admin page's choice) map to CREATE_INDEX, pending deletion and Off
        /// to DELETE_INDEX. Any other status yields NO_OP.
        /// </summary>
        public static ChangeStateOperation ConvertStatusToOp(RepositoryIndexInfo.RepositoryIndexStatus ris)
        {
            ChangeStateOperation retOp = ChangeStateOperation.NO_OP;

            switch (ris)
            {
                case RepositoryIndexInfo.RepositoryIndexStatus.IndexSuspended:
                    retOp = ChangeStateOperation.SUSPEND_INDEX;
                    break;
                case RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingDeletion:
                case RepositoryIndexInfo.RepositoryIndexStatus.Off:
                    retOp = ChangeStateOperation.DELETE_INDEX;
                    break;
                case RepositoryIndexInfo.RepositoryIndexStatus.IndexStale:
                    retOp = ChangeStateOperation.UPDATE_INDEX;
                    break;
                case RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingCreation:
                case RepositoryIndexInfo.RepositoryIndexStatus.On:
                case RepositoryIndexInfo.RepositoryIndexStatus.IndexCreationInProgress:
                    retOp = ChangeStateOperation.CREATE_INDEX;
                    break;

                default:
                    break;
            }

            return retOp;
        }

        public UInt32 ProcessThreadNextLoginTickVal { get; set; }

        #endregion

        #region Ctors and Init

        private void InitializeMembers(Int32 nRepID, ChangeStateOperation op)
        {
            _nRepID = nRepID;

            Operation = op;
            CancelOperation = false;
            DeleteStateChangeRequest = null;
            ClientConnectionLoginAttempts = 0;
            // Starts the next-login tick already past TickThreshold, so the first login attempt is
            // not held back. Unsigned arithmetic keeps the subtraction valid when TickCount is
            // small or negative, e.g. TickCount 1000 gives 1000 - 4001 wrapped to 4294964295.
            ProcessThreadNextLoginTickVal = (UInt32)Environment.TickCount - (TickThreshold + 1);
            CurrentWorkerThread = null;
        }

        public IndexServiceProcessWorkRequestBase(Int32 nRepID)
        {
            InitializeMembers(nRepID, ChangeStateOperation.NO_OP);
        }

        public IndexServiceProcessWorkRequestBase(Int32 nRepID, ChangeStateOperation op)
        {
            InitializeMembers(nRepID, op);
        }

        #endregion
    }

    #endregion

    #region Change State Work Request

    internal sealed class IndexServiceChangeState : IndexServiceProcessWorkRequestBase
    {
        #region Processing State Management

        private volatile Int32 _nPercentComplete = 0; // editing via EV only - member is volatile

        public Int32 PercentComplete { get => _nPercentComplete; set => _nPercentComplete = value; }

        private Queue<PluginFolder> _qFoldersToProcess = new Queue<PluginFolder>(); // EV Query in/out only

        #endregion

        #region Input Parameters for VIS WebMethod Call

        public Boolean PurgeData { get; set; } // editing via EV only

        #endregion   

        #region Ctors and Init

        private void InitializeMembers(Boolean bPurgeData)
        {
            PurgeData = bPurgeData;
        }

        public IndexServiceChangeState(Int32 nRepID) : base(nRepID)
        {
            InitializeMembers(false);
        }

        public IndexServiceChangeState(Int32 nRepID, ChangeStateOperation op) : base(nRepID, op)
        {
            InitializeMembers(false);
        }

        /// <summary>
        /// Takes the repository, operation and purge flag from the state change request. A null
        /// request throws here.
        /// </summary>
        public IndexServiceChangeState(RepositoryIndexStateChange risc) : base(risc.RepID, ConvertStatusToOp(risc.IndexStatus))
        {
            InitializeMembers(risc.PurgeExistingData);
        }

        #endregion

        #region Folder Processing Query

        /// <summary>
        /// Returns folders in first-in, first-out order, giving a breadth-first walk, and null once
        /// the queue is empty.
        /// </summary>
        public PluginFolder DequeueFolder()
        {
            PluginFolder ret = null;

            if (_qFoldersToProcess.Count > 0)
            {
                ret = _qFoldersToProcess.Dequeue();
            }

            return ret;
        }

        /// <summary>
        /// Null folders are ignored, so a null from DequeueFolder always means the queue is empty.
        /// </summary>
        public void EnqueueFolder(PluginFolder pf)
        {
            if (pf != null)
            {
                _qFoldersToProcess.Enqueue(pf);
            }
        }

        public void EnqueueSubFolders(PluginFolder pf)
        {
            // Adds only the direct children, so callers need to enqueue again for each dequeued
            // folder to reach deeper levels.
            if (pf != null && pf.Folders.Count > 0)
            {
                foreach (PluginFolder pfSub in pf.Folders)
                {
                    _qFoldersToProcess.Enqueue(pfSub);
                }
            }
        }

        #endregion
    }

    #endregion

    #region Update Index Work Request

    internal sealed class IndexServiceUpdateIndexData : IndexServiceProcessWorkRequestBase, IDisposable
    {
        #region Input Parameters for VIS WebMethod Call

        public Int64 TxID { get; set; } // editing via EV only

        public VaultRepositoryDelta RepositoryDelta { get; set; } // editing via EV only

        #endregion   

        #region Determination On Processing Work To Complete

        private Boolean _bDisposed = false; // editing via EV only

        #endregion

        #region IVaultIndexDataStore refcounted collections to fill

        private ObjVerIDToUpdateIndexDeltaItem _hashModifiedObjVerIDs = new ObjVerIDToUpdateIndexDeltaItem(); // editing via EV only in/Query out

        public ObjVerIDToUpdateIndexDeltaItem ModifiedObjVerIDsHash { get => _hashModifiedObjVerIDs; }

        private ObjVerIDToRefCountHash _hashAddedObjVerIDs = new ObjVerIDToRefCountHash(); // editing via EV only - out only

        public ObjVerIDToRefCountHash AddedObjVerIDsHash { get => _hashAddedObjVerIDs; }

        private ObjVerIDToRefCountHash _hashDeletedObjVerIDs = new ObjVerIDToRefCountHash(); // editing via EV only in/query out

        public ObjVerIDToRefCountHash DeletedObjVerIDsHash { get => _hashDeletedObjVerIDs; }

        private Stack<List<Int64>> _stackDeletedObjVerIDs = new Stack<List<Int64>>(); // EV Query in/out only

        /// <summary>
        /// Returns lists in last-in, first-out order, and null once the stack is empty.
        /// </summary>
        public List<Int64> GetNextDeletedObjVerIDList()
        {
            List<Int64> ret = null;

            if (_stackDeletedObjVerIDs.Count > 0)
            {
                ret = _stackDeletedObjVerIDs.Pop();
            }

            return ret;
        }

        public void AddDeltedObjVerIDList(ref List<Int64> l)
        {
            if (l != null)
            {
                if (l.Count > 0)
                {
                    _stackDeletedObjVerIDs.Push(l);
                }
                // Nulls the caller's reference through ref whether or not the list was pushed, so
                // the caller no longer holds a list the stack may now own. An empty list is
                // dropped rather than stored.
                l = null;
            }
        }

        #endregion

        #region VaultRepositoryDelta folder processing

        private Queue<DeltaFolderClientFolderWalker> _qFoldersToProcess = new Queue<DeltaFolderClientFolderWalker>(); // EV Query in/out only

        #endregion

        #region Ctors and Init

        private void InitializeMembers(Int64 nTxID)
        {
            TxID = nTxID;
            RepositoryDelta = null;
        }

        public IndexServiceUpdateIndexData(Int32 nRepID) : base(nRepID)
        {
            InitializeMembers(0);
        }

        public IndexServiceUpdateIndexData(Int32 nRepID, ChangeStateOperation op) : base(nRepID, op)
        {
            InitializeMembers(0);
        }

        public IndexServiceUpdateIndexData(RepositoryIndexStateChange risc) : base(risc.RepID, ConvertStatusToOp(risc.IndexStatus))
        {
            // Passing true to PopLastTxID consumes the last transaction ID from the state change,
            // so building a second request from the same object may see a different value.
            InitializeMembers(risc.PopLastTxID(true));
        }

        public void Dispose()
        {
            // Repeated calls are harmless because the cleanup runs only once. AddedObjVerIDsHash
            // and the deleted-ID stack are not cleared here.
            if (!_bDisposed)
            {
                RepositoryDelta = null;
                _hashDeletedObjVerIDs.Clear();
                _hashModifiedObjVerIDs.Clear();
                _qFoldersToProcess.Clear();

                _bDisposed = true;
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Flips the modified-ID map so it is keyed by the other object version ID instead. Calling
        /// it twice restores the original keying only when no OtherObjVerID values collide.
        /// </summary>
        public void SwapModifiedObjVerIDs()
        {
            // An empty map is left as it is, so no new instance is allocated.
            if (_hashModifiedObjVerIDs.Count > 0)
            {
                ObjVerIDToUpdateIndexDeltaItem otherHash = _hashModifiedObjVerIDs;
                // We expect an upper bound for the count can be computed based on _hashModifiedObjVerIDs.Count and the actual count will be no more and in most cases strictly less
                _hashModifiedObjVerIDs = new ObjVerIDToUpdateIndexDeltaItem(otherHash.Count);
                foreach (KeyValuePair<Int64, UpdateIndexDeltaItem> kvp in otherHash)
                {
                    // Re-keys each entry by its OtherObjVerID and stores the old key as the new
                    // item's other ID, keeping the ref count. If two entries share an
                    // OtherObjVerID, the later one overwrites the earlier, so the new hash can
                    // hold fewer entries than the old.
                    _hashModifiedObjVerIDs[kvp.Value.OtherObjVerID] = new UpdateIndexDeltaItem(kvp.Key, kvp.Value.RefCount);
                }
                // Clears the old map after copying, so any caller still holding the earlier
                // ModifiedObjVerIDsHash reference sees it empty.
                otherHash.Clear();
            }
        }
        #endregion

        #region Folder Processing Query

        public DeltaFolderClientFolderWalker DequeueFolderWalker()
        {
            DeltaFolderClientFolderWalker ret = null;

            if (_qFoldersToProcess.Count > 0)
            {
                ret = _qFoldersToProcess.Dequeue();
            }

            return ret;
        }

        public void EnqueueFolder(DeltaFolderClientFolderWalker w)
        {
            if (w != null)
            {
                _qFoldersToProcess.Enqueue(w);
            }
        }

        public void EnqueueSubFolders(VaultFolderDelta fd, VaultClientFolder f, Boolean bNonDeleteChangesOnly)
        {
            // If VaultFolderDelta is null, we just need to search each folder fully for objects, starting with the passed in VaultClientFolder

            if ((fd != null) && (fd.Folders != null) && (0 < fd.Folders.Length) && (f != null) && (f.Folders != null) && (0 < f.Folders.Count))
            {
                foreach (VaultFolderDelta fdSub in fd.Folders)
                {
                    // When only non-delete changes are wanted, deleted subfolders are skipped,
                    // because their objects would already have gone into the deleted hash.
                    if (!bNonDeleteChangesOnly || (fdSub.Change != VaultLib.VaultFSObjectDelta.ChangeType.Delete)) // no point in searching for deleted objects that would have filled the deleted hash
                    {
                        // Subfolders missing from the client tree are skipped, so a walker is
                        // queued only when the delta folder and the client folder both exist.
                        PluginFolder cfSub = (PluginFolder)f.Folders.Get(fdSub.ID);
                        if (cfSub != null)
                        {
                            _qFoldersToProcess.Enqueue(new DeltaFolderClientFolderWalker(fdSub, cfSub));
                        }
                    }
                }
            }
        }

        #endregion
    }

    #endregion

    #region Shared Defines

    public sealed class VaultIndexDefines
    {
        public const string VaultIndexManager = "VaultIndexManager";

        public VaultIndexDefines()
        {
        }
    }

    public sealed class VaultIndexWebConfigElement
    {
        public const string SecurityToken = "SecurityToken";

        // Credentials of the SVS to create credentials to access Vault
        public const string VaultServer = "vault_server";
        public const string VaultLogin = "vault_login";
        public const string VaultPwd = "vault_pwd";

        public const string VaultPlainTextPassword = "vault_password";

        // Credentials of the proxy to use to reach the SVS machine
        public const string VaultProxyServer = "vault_proxy_server";
        public const string VaultProxyPort = "vault_proxy_port";
        public const string VaultProxyUser = "vault_proxy_user";
        public const string VaultProxyDomain = "vault_proxy_domain";
        public const string VaultProxyPassword = "vault_proxy_password";

        public const string CachePath = "vaultindex_cachepath";

        // Connection string of the VaultIndex database
        public const string IDXSQL_ConnectString = "idxsql_connectstring";

        // Connection string of the SourceCodeControlProvider database
        public const string SCCSQL_ConnectString = "sccsql_connectstring";

        // SQL query timeout in seconds
        public const string SqlCommandTimeout = "sqlcommandtimeout";

        // optional semi-colon separated list of file extension(s) to not add to the index
        public const string FileExtExclusions = "file_ext_exclusions";

        // number of worker threads to create to do GetLatest on files
        public const string WorkerThreadPoolsize = "workerthread_poolsize";

        // tmp file path to use to save output files to the GetLatest path
        public const string WorkerThreadTempPath = "workerthread_temppath";

        // number of files to bundle for the phases where we have an existing GetLatest working set already
        public const string WorkerThreadGetFilesBundlesize = "workerthread_getfiles_bundlesize";

        // Options

        // File list cache duration
        public const string Duration_FileList = "filelistcache_duration";
        // Repository cache duration
        public const string Duration_Repository = "repositorycache_duration";
    }
    #endregion

    #endregion

}
