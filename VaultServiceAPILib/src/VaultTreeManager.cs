using System;
using System.Collections;

using VaultServiceBase;
using VaultServiceSQL;
using VaultLib;

namespace VaultServiceAPILib
{
	//  ===========================================================================
	//
	//	this is the manager for the Tree cache that is used in the LAN API
	//	implementation. If developing a new provider, or modifying the existing
	//	net api implementation, make sure you only ask the cache for a copy
	//	of its tree and you ask through this manager. 
	//  ===========================================================================
	//
	public sealed class VaultTreeManager
	{
		/// <summary>
		/// Single shared instance, set only by CreateVaultTreeManager.
		/// </summary>
		private static VaultTreeManager _tm = null;
		/// <summary>
		/// Guards both creation of the instance and every read or write of _htCachedTrees and
		/// _htCurrentTrees. Monitor locks are re-entrant, so methods that already hold it can call
		/// others that take it again.
		/// </summary>
		private static readonly object _lockobject = new object();
		/// <summary>
		/// Zero turns off the revision-history cache, so CacheTree stores nothing. The current-tree
		/// table is still filled.
		/// </summary>
		private int     _nTreeCacheSize;        // cache size setting translated into trees cached by this API  
		private int     _nDeltaCacheSize;       // cache size setting translated into deltas cached inside this API
		/// <summary>
		/// Key is RepID. Value is a SortedList of older trees keyed by RevID, so index 0 is always
		/// the lowest RevID cached for that repository.
		/// </summary>
		private Hashtable _htCachedTrees = new Hashtable();		// trees that are cached
		/// <summary>
		/// Key is RepID. Value is the newest tree this manager has built for that repository.
		/// </summary>
		private Hashtable _htCurrentTrees = new Hashtable();		// place to store the current tree for a repository
		/// <summary>
		/// Key is RepID. Value is the TreeManagerPendingTx of the commit running in that
		/// repository. This table has its own lock, separate from _lockobject.
		/// </summary>
		private System.Collections.Specialized.HybridDictionary _hdPendingTransactions = new System.Collections.Specialized.HybridDictionary();		// while a transaction is occuring, the cache will keep whatever is in this place		

		//	===========================================================================
		//	CONSTRUCTOR
		//	===========================================================================
		//
		//
		private VaultTreeManager(ulong nSystemMemKB)
		{
			// Figure out the size of the cache based on configuration settings
			_nTreeCacheSize = GetServerCacheSizeSetting(nSystemMemKB);
            _nDeltaCacheSize = GetDeltaCacheSizeSetting();
		}

		//	===========================================================================
		//	pseudo constructor - class can only be constructed once per execution
		//	===========================================================================
		//
		public static VaultTreeManager CreateVaultTreeManager(ulong nSystemMemKB)
		{
			// Double-checked creation. Only the first call's nSystemMemKB is used; later arguments
			// are ignored.
			if (_tm == null)
			{
				lock (_lockobject)
				{
					if (_tm == null)
					{
						_tm = new VaultTreeManager(nSystemMemKB);
					}
				}
			}
			return _tm;
		}

		//	===========================================================================
		//	determines the size the tree cache should be based upon the user's 
		//settings for the LAN cache size.
		//	
		//	The number of trees is derived from the total system memory and the 
		//caching strategy, and is capped at 350 trees.  Since it's occupying a 
		//user's server memory, (which used to belong to the client) it should be 
		//tightly controlled.
		//	===========================================================================
		//
		private int GetServerCacheSizeSetting(ulong nSystemMemKB)
		{
            // We want to have at least CachingStrategy worth of trees cached, so make 
            // sure we have enough memory for that.  Also, this setting will make sure
            // we don't try consuming more than 10,000 trees, which is a large number     
            // even by today's standards.
            int maxTrees = Math.Min(350, (int)((nSystemMemKB / 12) * (ulong)VaultServiceAPISystem.GetCachingStrategy() / ((ulong)VaultServiceCacheSettings.performance*32)));

            // But we still want to listen to the cache size setting, because, client may be low on RAM.
            return VaultServiceAPISystem.GetApplicationSettingInt("TreeManagerSize", false, maxTrees, true /*The above settings provide both a default and a max*/, 0, 10000);
		}

		//	===========================================================================
		//	DESCRIPTION:
		//	determines the size of the deltas cache.  Currently unused.
		//	===========================================================================
		//
		private int GetDeltaCacheSizeSetting()
		{
            // Integer math: strategy 10 gives 15, strategy 1 gives 1, strategy 0 gives 0.
            return 3 * VaultServiceAPISystem.GetCachingStrategy() / 2;
		}


		//	===========================================================================
		//	Gets a count of how many trees are in the cache right now, by 
		//counting across all the different repositories currently in the cache.
		//	===========================================================================
		//
		private int GetTotalTreeCacheCount()
		{
			// Caller must hold _lockobject, because this enumerates _htCachedTrees.
			int nCount = 0;

			SortedList slTrees = null;
			foreach(DictionaryEntry entry in _htCachedTrees)
			{
				slTrees = (SortedList)entry.Value;
				nCount += slTrees.Count;
			}
			return nCount;
		}

		//	===========================================================================
		//	Returns a reference to the SortedList that contains the current 
		//	cache.  We generally want to flush revisions from repositories 
		//	that are over represented over other repositories, so other 
		//	repositories don't get kicked out of the cache later.
		//	
		//	this function returns a reference to the sorted list containing an 
		//	incomplete list of trees for a particular repository ID.  We'll do 
		//	that-a-way first.
		//	===========================================================================
		//
		private SortedList GetLargestTreeCache(int nHintRepID)
		{
			SortedList slLargest = null;
			// Returns null when no repository has history cached. A repository whose list was
			// emptied still counts here, with Count 0.
			if (_htCachedTrees.Count > 0)
			{
				// For now, just get the repository with the most cached revisions.
				// Eventually we might want to consider the last access time, item size, etc.
				slLargest = (SortedList)_htCachedTrees[nHintRepID];
				// Starts from the hint repository and replaces it only on a strictly larger count.
				// On a tie, the repository being cached loses its own oldest tree rather than
				// another repository's.
				foreach (SortedList sl in _htCachedTrees.Values)
				{
					if (slLargest != null)
					{
						if (sl.Count > slLargest.Count)
						{
							slLargest = sl;
						}
					}
					else
					{
						slLargest = sl;
					}
				}
			}
			return slLargest;
		}

		//	===========================================================================
		//	helper function to flush all the elements out of a repository object.
		//	===========================================================================
		//
		public void PrepareTreeForRemoval(VaultRepository rep)
		{
			// Unlinks the tree's parents and folder entries, so nothing reachable from an evicted
			// tree keeps the rest of it alive.
			rep.RemoveTreeRevisionParents();
			if(rep.Root != null)
			{
				if(rep.Root.FolderEntries != null)
				{
					rep.Root.FolderEntries.Clear();
					rep.Root.FolderEntries = null;
				}
				rep.Root = null;
			}
		}

		//	===========================================================================
		//	caches a tree, flushing other trees from the cache if necessary, but 
		//does so in a way that doesn't completely flush a repository.
		//	
		//	Nothing is cached if the tree cache size is zero.
		//	===========================================================================
		//
		private void CacheTree(VaultRepository rep)
		{
			// RepID 0 or RevID 0 marks an empty or unbuilt tree. Such a tree is never cached.
			if (rep == null || rep.RepID == 0 || rep.RevID == 0)
			{
				return;
			}

			if (_nTreeCacheSize > 0)
			{
				lock(_lockobject)
				{
					VaultRepository vrTemp = null;				// repository object we may be trying to remove from the cache
					SortedList slToBeRemoved = null;			// reference to a list of repositories that we'll remove one repository object from.
			
					// flush the cache if necessary to get ready to add this new tree, but 
					//don't just flush all the trees from a particular repository
					// The >= is to make room for the new tree, since it isn't in the cache yet
					for(int i = GetTotalTreeCacheCount();i >= _nTreeCacheSize;i--)
					{
						// Evicts one tree per pass until the count falls below the size. Example:
						// size 350 with 350 cached runs one pass, leaving 349, and the add brings
						// it back to 350.
						slToBeRemoved = GetLargestTreeCache(rep.RepID);
						// Stops when the largest list is empty, so the loop cannot spin on an
						// empty cache.
						if(slToBeRemoved == null || slToBeRemoved.Count <= 0)
						{
							// nothing to remove
							break;
						}
						else
						{
							// take out the earliest tree, the one that would've been
							// accessed the earliest all things being equal
							vrTemp = (VaultRepository)slToBeRemoved.GetByIndex(0);
							// The oldest revision, at index 0, goes first, because the list is
							// ordered by RevID.
							PrepareTreeForRemoval(vrTemp);
							vrTemp = null;
							slToBeRemoved.RemoveAt(0);
							slToBeRemoved = null;
						}
					}

					// Add the new VaultRepository to the cache		
						SortedList slTrees = (SortedList)_htCachedTrees[ rep.RepID ];
						if(slTrees == null)
						{
							// Creates the per-repository list on the first tree cached for that
							// repository.
							_htCachedTrees[rep.RepID] = slTrees = new SortedList();
						}
			
						// The indexer replaces an existing entry with the same RevID instead of
						// adding a duplicate.
						slTrees[rep.RevID] = rep;
				}
			}
		}

		//	===========================================================================
		//	flush a repository from the cache
		//		useful if you've just deleted one
		//	===========================================================================
		//
		public void FlushRepositoryFromCache(int nRepID)
		{
			// We work on the in-memory cache, so lock it
			lock(_lockobject)
			{
				// it could be that we don't have a repository with a certain name, so check to make sure
				if(_htCachedTrees.ContainsKey(nRepID))
				{
					// Drops both the history and the current tree, so the next GetCurrentTree
					// rebuilds it from the database.
					_htCachedTrees.Remove(nRepID);
				}
				if(_htCurrentTrees.ContainsKey(nRepID))
				{
					_htCurrentTrees.Remove(nRepID);
				}
			}
		}

		//	===========================================================================
		//	Flush all the repositories from the cache
		//	===========================================================================
		//
		public void FlushAllRepositoriesFromCache()
		{
			lock(_lockobject)
			{
				// flush
				_htCachedTrees.Clear();     // only if properly synchronized which it is
				_htCurrentTrees.Clear();     // only if properly synchronized which it is
			}
		}

		//	===========================================================================
		//	caches the current tree inside the VaultCacheManager class, but 
		//caches the old one as needed.
		//	===========================================================================
		//
		public void CacheNewCurrentTree(VaultRepository rep)
		{
			// Check the settings, see if we even want a cache !
			if(rep != null && VaultServiceCacheSettings.EnabledFeature(VaultServiceCacheSettings.cache_repositories,VaultServiceAPISystem.GetCachingStrategy()) )
			{
				// The tree being replaced moves into the history cache, so readers asking for that
				// revision can still find it.
				lock(_lockobject)
				{
					VaultRepository temp = (VaultRepository)_htCurrentTrees[rep.RepID];
					if (temp != null && _nTreeCacheSize > 0)
					{
						// CacheTree takes _lockobject again. This is allowed because the lock is
						// re-entrant.
						CacheTree(temp);
					}
					_htCurrentTrees[rep.RepID] = rep;
				}
			}
		}

		//	===========================================================================
		//	returns the latest tree for a repository, caching it if necessary
		//	for the cache to be used, it has to be complete however.
		//	===========================================================================
		//
		public void GetCurrentTree(VaultSqlConn vsConn, int nRepID, out VaultRepository repOut)
		{            
			// Repository access is checked before any connection is opened. A null options or a
			// null list allows every repository.
			VaultServerOptions options = VaultServiceAPISystem.GetServerOptions();
			if (options != null 
				&& options.AllowedRepositoryIDs != null
				&& !options.AllowedRepositoryIDs.ContainsKey(nRepID))
			{
				throw new VaultBuildTreeException(1227);
			}

			bool bGiveConnBack = false;
			try
			{
				if (vsConn == null)
				{	
					VaultServiceAPISystem.GetOpenSqlConn(out vsConn);
					// Only a connection opened here is closed here. A caller-supplied connection
					// stays open.
					bGiveConnBack = true;
				}

				lock(_lockobject)
				{
					// The whole check-and-rebuild runs under _lockobject, so two callers never
					// rebuild the same tree at once.
					repOut = GetCurrentTree(vsConn, nRepID);
				}
			}
			finally
			{
				if (bGiveConnBack)
				{
					vsConn.CloseConn();
				}
			}
		}

		//	===========================================================================
		//	returns the latest tree for a repository using a new connection
		//	===========================================================================
		//
		public void GetCurrentTree(int nRepID, out VaultRepository repOut)
		{
			GetCurrentTree(null, nRepID, out repOut);
		}

		//	===========================================================================
		//	determines if the repository has been updated since we built our 
		//	current copy, and returns a new one if so.
		//
		//	ASSUMPTIONS:
		//		Function assumes we do not have a pending repository transaction, so 
		//		if we have a cache, just return it!!
		//	===========================================================================
		//
		private VaultRepository GetCurrentTree(VaultSqlConn vsConn, int nRepID)
		{
			VaultLogManager logger = VaultLogManager.Instance;
			VaultRepository rep = null;
			lock(_lockobject)
			{
				// May be null when nothing is cached yet for this repository.
				rep = (VaultRepository)_htCurrentTrees[nRepID];
			}
			long lTxID = long.MinValue;     // no value

			// check to see if we have a pending transaction
			lock(_hdPendingTransactions)
			{
				// A pending commit freezes the cache. The current tree is returned without asking
				// the database for the latest revision.
				TreeManagerPendingTx txTemp = (TreeManagerPendingTx)_hdPendingTransactions[nRepID];
				if(txTemp != null)
				{
					lTxID = txTemp.TxID;
				}
			}

			//
			//	pending transaction - return the current tree b/c it is not cached
			//	other option would be to rebuild the tree every time.
			//
			if(lTxID != long.MinValue && rep != null)
			{
				// TxID stays 0 until SetPendingRepositoryTxID records one.
				if(lTxID == 0)	//	meaning - if this transaction belongs to the current user, don't touch the cache
				{
					logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager: A transaction is pending, but it belongs to the current user.  Returning cached tree, revID " + rep.RevID.ToString());
				}
				else
				{
					logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager: transaction " + lTxID.ToString() + " is pending.  Returning cached tree, revID " + rep.RevID.ToString());
				}
				return rep;
			}

			// at this point we know we don't have a pending transacition, so the repository
			// is idle.
			VaultRepositoryInfo verinfo = null;
			try
			{
				// find out what the latest revision for this repository is
				int nReturn = 1101;
				nReturn = VaultSqlSCC.GetLatestRepositoryInfo(vsConn, nRepID, ref verinfo);
				if(nReturn != Constants.ERROR_SUCCESS)
					throw new VaultBuildTreeException(nReturn);
			}
			catch(Exception e)
			{
				logger.LogException(e);
				throw;
			}

			// see if we have the latest version cached
			if (rep != null && rep.RevID == verinfo.RevID && rep.SecurityEnabled == verinfo.FolderSecurityEnabled)
			{
				logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager: cache matches repository revision and folder security hasn't changed.  Returning cached tree, revID " + rep.RevID.ToString());
				return rep;
			}

			// nothing cached yet
			if (rep == null)
			{
				logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager: Filling empty cache with current tree.");
				VaultSqlSCC.GetRepositoryTree(vsConn, nRepID, verinfo.RevID, true, ref rep);
				CacheNewCurrentTree(rep);
				return rep;
			}

			// the cache is ahead of the repository
			if (rep.RevID > verinfo.RevID)
			{
				logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager: Cache reports newer RevID (" + rep.RevID.ToString() + ") than repository (" + verinfo.RevID.ToString() + ").\n" + new System.Diagnostics.StackTrace().ToString());
				return rep;
			}

			VaultRepository repTemp = null;
			// An equal RevID at this point means only the security flag changed, so the cached
			// object is updated in place instead of rebuilt.
			if (rep.RevID != verinfo.RevID)
			{
				logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager: getting new cache from database.  Cache RevID:" + rep.RevID.ToString() + " Repository RevID: " + verinfo.RevID.ToString() + ".\n" + new System.Diagnostics.StackTrace().ToString());
				VaultSqlSCC.GetRepositoryTree(vsConn, nRepID, verinfo.RevID, true, ref repTemp);
				// Cache the tree.  The cache manager has its own understanding about whether to cache these.
				CacheNewCurrentTree(repTemp);
			}
			else
			{
				repTemp = rep;
			}

			// The name and security flag always come from the database, even when the tree itself
			// was reused.
			repTemp.RepName = verinfo.RepName;
			repTemp.SecurityEnabled = verinfo.FolderSecurityEnabled;
			return repTemp;
		}

		//	===========================================================================
		//	retrieves a repository from cache for the sake of a client connection, or
		//	returns NULL if it doesn't exist at the requested revision.
		//
		//	Generally users will be in one of two scenarios - 
		//	1)	checkout the latest version of a project
		//	2)	cache a version such that we can find a file's revision history
		//	===========================================================================
		//
		public VaultRepository GetCachedTree(VaultSqlConn vsConn, int nRepID, long nRevID)
		{
			VaultRepository vr = null;

			// This is where we handle returning a repository with nothing in it if
			// they are asking for an empty repository !! 
			if(nRevID != 0)
			{
				lock(_lockobject)
				{
					// check the latest revisions first
					if (_htCurrentTrees[nRepID] != null)
					{
						VaultRepository vrTemp = (VaultRepository)_htCurrentTrees[nRepID];
						// -1 asks for whatever is current. It is answered only from the
						// current-tree table, never from history.
						if(nRevID == vrTemp.RevID || nRevID == -1)
						{
							vr = vrTemp;
						}
					}

					// if not found yet, try the cache
					if (vr == null && nRevID > 0)
					{
						SortedList slRev = (SortedList)_htCachedTrees[nRepID];
						if(slRev != null)
						{
							vr = (VaultRepository)slRev[nRevID];
						}
					}
				}
			}
			else
			{
				// if this is the case, return an empty repository object
				vr = GetEmptyTree(vsConn, nRepID);
			}

			// if we didn't find it in the cache, then null will be returned
			// and the caller will have to check the threads that are processing
			// deltas.
			return vr;
		}

		//	===========================================================================
		//	prepares a repository that has no revisions for the current 
		//	repository.  Normally we don't cache a repository, as it's 
		//	trivial to create an object.  It's not very trivial however to 
		//	look up the information about names and if folder security is 
		//	enabled.
		//	===========================================================================
		//
		public VaultRepository GetEmptyTree(VaultSqlConn conn, int nRepID)
		{                            
			// we don't cache it b/c it's so simple, all we have to do is
			// have the connection look up the repository name and if
			// a milestone exists.
			VaultRepositoryInfo verinfo = null;
			try
			{
				int nReturnCode = VaultSqlSCC.GetLatestRepositoryInfo(conn, nRepID, ref verinfo);
				if(nReturnCode != Constants.ERROR_SUCCESS)
					throw new VaultBuildTreeException(nReturnCode);
			}
			catch(VaultDbException vdbe)
			{
				throw vdbe;
			}

			// RevID 0 marks an empty tree, which CacheTree refuses to store.
			return new VaultRepository(verinfo.RepID, verinfo.UniqueRepID, verinfo.RepName, 0, verinfo.FolderSecurityEnabled, verinfo.RequireCheckInComments, verinfo.RequireExclusiveLocks, verinfo.RootVersion, false, verinfo.DefaultRepositoryAccess);
		}

		//	===========================================================================
		//	DESCRIPTION
		//	called to let the server know that it might have some other threads working on a 
		//	tree.  The tree manager provides synchronization facilities to make sure that
		//	order is maintained - commits (transactions) need to happen in a certain order,
		//	and we only ever need one to be fulfilled at once, since it changes the datbase.
		//
		//	SERVER ASSUMPTIONS:
        //      This function is MIME safe. Multiple MIME blocks can call the function safely.
        //      However, there are complications when we think about the 'table updating' problem.
        //
        //      We've solved the table updating problem by making sure that only 
        //      1 'EndingRepositoryTransaction' MIME block is allowed to proceed at a time.
		//	===========================================================================
		//
		public int StartingRepositoryTransaction(int nRepID)
		{
			int nTxCacheLockID = 0;
			VaultLogManager logger = VaultServiceAPISystem.GetVaultLogManager();
			TreeManagerPendingTx pendingTx = null;

			// Only one commit per repository may run at a time. A later caller blocks on the
			// running commit's mutex until that commit ends.
			while(true)
			{
				lock(_hdPendingTransactions)
				{
					pendingTx = (TreeManagerPendingTx)_hdPendingTransactions[nRepID];
					if(pendingTx == null)
					{
						// create a mutex to handle when someone comes in while we're already active.
						pendingTx = new TreeManagerPendingTx();
						nTxCacheLockID = pendingTx.GetHashCode();
						// A Mutex belongs to the thread that takes it, so EndingRepositoryTransaction must
						// run on this same thread to release it. The hash code is the handle that caller
						// must pass back.
						pendingTx.WaitMutex.WaitOne();
						// Registered under the same lock as the check above, so no other commit can
						// register this repository in between.
						_hdPendingTransactions.Add(nRepID, pendingTx);
						logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager Signal - Tx Begin - CacheLockId:"+ nTxCacheLockID.ToString());
						break;
					}
				}

				logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager is waiting for completion of a transaction.  CacheLockID: " + pendingTx.GetHashCode().ToString());
				pendingTx.WaitMutex.WaitOne();
				pendingTx.WaitMutex.ReleaseMutex();
			}

			return nTxCacheLockID;
		}

		public void SetPendingRepositoryTxID(int nRepID, int nTxCacheLockID, long nTxID)
		{
			lock(_hdPendingTransactions)
			{
				TreeManagerPendingTx txTemp = (TreeManagerPendingTx)_hdPendingTransactions[nRepID];
				// Ignored unless the lock ID matches the registered commit, so a stale caller
				// cannot relabel another commit.
				if (txTemp != null && nTxCacheLockID == txTemp.GetHashCode())
				{
					txTemp.TxID = nTxID;
				}
			}
		}

		//	===========================================================================
		//	called to let the server know that it's no longer refigging the cache.
		//		this function MUST BE CALLED ALONG ALL CONTROL PATHS!  otherwise we'll 
		//		end up in a deadlock.
		//	===========================================================================
		//
		public void EndingRepositoryTransaction(int nTxCacheLockID, int nRepID)
		{
			VaultLogManager logger = VaultServiceAPISystem.GetVaultLogManager();
			lock(_hdPendingTransactions)
			{
				TreeManagerPendingTx txTemp = (TreeManagerPendingTx)_hdPendingTransactions[nRepID];
				// Only the matching lock ID releases the mutex and unregisters the commit. Waiting
				// commits then proceed.
				if (txTemp != null && nTxCacheLockID == txTemp.GetHashCode())
				{
					txTemp.WaitMutex.ReleaseMutex();
					_hdPendingTransactions.Remove(nRepID);
					logger.LogMessage(VaultLogEntryType.Debugging, "TreeManager Signal - Tx End   - TxID:" + txTemp.TxID.ToString() + " CacheLockId:" + nTxCacheLockID.ToString() + " RepID:"+nRepID.ToString());
				}
				else if (nTxCacheLockID != 0)
				{
					string s = "*****Signalled TreeManager to end transaction that it didn't already know about! CacheLockId:" + nTxCacheLockID.ToString() + " RepID:" + nRepID.ToString() + ".  ";
					if(txTemp == null)
					{
						s += "TreeManager is aware of no transactions pending for this repository.";
					}
					else
					{
						s += "TreeManager has the following info for the current pending transaction in this repository: TxID:" + txTemp.TxID.ToString() + " CacheLockId:" +txTemp.GetHashCode().ToString() + " RepID:"+nRepID.ToString();
					}
					logger.LogMessage(VaultLogEntryType.Critical, s);
				}
			}
		}

		/// <summary>
		/// One per running commit. The mutex is created unowned and is taken in
		/// StartingRepositoryTransaction.
		/// </summary>
		private class TreeManagerPendingTx
		{
			public TreeManagerPendingTx(){}

			private long _nTxID = 0;
			public System.Threading.Mutex WaitMutex = new System.Threading.Mutex();
			public long TxID
			{
				get
				{
					return _nTxID;
				}
				set
				{
					_nTxID = value;
				}
			}
		}
	}
}
