using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A service's (the index service's) connection to one repository: a logged in
	/// ClientInstance and the service's copy of the repository's tree in a cache folder.
	/// </summary>
	public class PluginRepositoryConnection
	{
		/// <summary>The kind the tree is saved as in the cache.</summary>
		public const int TREE_TYPE = 0;

		private ClientInstance _ci;
		private PluginRepository _repository;

		/// <summary>
		/// A connection to repository nRepID through ci (logged in by the caller), with its tree
		/// kept in cache.
		/// </summary>
		public PluginRepositoryConnection( ClientInstance ci, int nRepID, string strRepName, CacheMemberBase cache )
		{
			_ci = ci;
			_repository = new PluginRepository( cache );
			_repository.RepID = nRepID;
			_repository.RepName = strRepName;
		}

		/// <summary>The client that talks to the server.</summary>
		public ClientInstance ClientInstance
		{
			get { return _ci; }
		}

		/// <summary>The service's copy of the repository.</summary>
		public PluginRepository Repository
		{
			get { return _repository; }
		}

		/// <summary>The folder the repository's data is cached in.</summary>
		public string RepositoryDataCacheLocation()
		{
			return _repository.Cache.Folder;
		}

		/// <summary>
		/// Forgets the tree and removes the cached data. True when there was a cache to remove.
		/// </summary>
		public bool ResetRepositoryData()
		{
			bool bRemoved = _repository.Cache.Delete();
			PluginRepository rep = new PluginRepository( _repository.Cache );
			rep.RepID = _repository.RepID;
			rep.RepName = _repository.RepName;
			_repository = rep;
			return bRemoved;
		}

		/// <summary>
		/// Brings the tree to revision nTargetTxID (-1: the latest). With bLoadFromCache a
		/// tree never fetched is first read from the cache; the server then sends the changes
		/// (bUseDBDeltaOnCacheMiss lets it build them from the database); with bSave the tree
		/// is saved afterwards. Returns the server's status; nCurrentTxID is the tree's revision.
		/// </summary>
		public int UpdateTreeStructure( long nTargetTxID, bool bSave, bool bLoadFromCache, bool bUseDBDeltaOnCacheMiss, out long nCurrentTxID )
		{
			if ( bLoadFromCache && _repository.RevID == 0 )
			{
				_repository.Deserialize( TREE_TYPE );
			}
			long nNewRevision = 0;
			VaultDateTime dtLastCheck = _repository.RepositoryStructureGetLastCheck;
			VaultRepositoryDelta delta = null;
			int nStatus = _ci.Connection.GetRepositoryStructure( _repository.RepID, _repository.RevID, nTargetTxID, bUseDBDeltaOnCacheMiss,
				ref nNewRevision, _repository.RepositoryStructureGetLastCheck, ref dtLastCheck, ref delta );
			if ( nStatus == 0 )
			{
				if ( delta != null )
				{
					_repository.Update( delta, false );
				}
				if ( nNewRevision > 0 )
				{
					_repository.RevID = nNewRevision;
				}
				_repository.RepositoryStructureGetLastCheck = dtLastCheck;
				if ( bSave )
				{
					_repository.Serialize( TREE_TYPE, true, false );
				}
			}
			nCurrentTxID = _repository.RevID;
			return nStatus;
		}
	}
}
