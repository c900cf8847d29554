using System;
using System.Collections;
using System.IO;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The client engine: one user's connection to a server, the active repository's tree
	/// cache, its working folders and the pending change set. The parts that talk to the
	/// server are in ClientInstance.Server.cs.
	/// </summary>
	public partial class ClientInstance
	{
		private EventEngine _eventEngine = new EventEngine();
		private ConnectionStateType _connectionState = ConnectionStateType.NotInitialized;
		private VaultConnection.AccessLevelType _accessLevel = VaultConnection.AccessLevelType.Normal;
		private string _strCacheRoot = null;
		private TreeCache _treeCache = null;
		private int _nActiveRepositoryID = -1;
		private string _strActiveUniqueRepID = null;
		private string _strUserLogin = string.Empty;
		private bool _bUseUpdateThread = true;
		private WorkingFolderOptions _wfOptions = new WorkingFolderOptions();

		public ClientInstance()
		{
		}

		#region Setup

		/// <summary>
		/// Prepares the client for the given access, with its caches in the cache location of the
		/// local settings ("CacheLocation", Tools - Options), else (none set, or one that cannot be
		/// made) in the user's local application data.
		/// </summary>
		public void Init( VaultConnection.AccessLevelType accessLevel )
		{
			string strCacheLocation = LocalSettings.GetString( "CacheLocation" );
			try
			{
				if ( strCacheLocation.Length > 0 )
				{
					Directory.CreateDirectory( strCacheLocation );
				}
			}
			catch ( Exception e )
			{
				SimpleLogger.Log.WriteLine( null, "The cache location \"" + strCacheLocation + "\" cannot be made; the default one is used.", e );
				strCacheLocation = string.Empty;
			}
			Init( accessLevel, ( strCacheLocation.Length > 0 ) ? strCacheLocation : Path.Combine( Path.Combine( Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "DorlaRen" ), "Vault" ), "Client Cache" ) );
		}

		/// <summary>
		/// Prepares a shadow folder client, with its caches below strCachePath.
		/// </summary>
		public void InitFromShadowFolders( VaultConnection.AccessLevelType accessLevel, string strCachePath )
		{
			Init( accessLevel, strCachePath );
		}

		private void Init( VaultConnection.AccessLevelType accessLevel, string strCacheRoot )
		{
			_accessLevel = accessLevel;
			_strCacheRoot = strCacheRoot;
			_connection = new VaultConnection( accessLevel );
			Directory.CreateDirectory( _strCacheRoot );
			SetConnectionState( ConnectionStateType.Disconnected );
		}

		/// <summary>The engine that delivers this client's events.</summary>
		public EventEngine EventEngine
		{
			get { return _eventEngine; }
		}

		/// <summary>
		/// Whether a background thread keeps the tree up to date. Shadow folders and the IDE
		/// turn it off and refresh themselves.
		/// </summary>
		public bool UseUpdateThread
		{
			get { return _bUseUpdateThread; }
			set { _bUseUpdateThread = value; }
		}

		/// <summary>How working folders are treated.</summary>
		public WorkingFolderOptions WorkingFolderOptions
		{
			get { return _wfOptions; }
			set { _wfOptions = ( value != null ) ? value : new WorkingFolderOptions(); }
		}

		/// <summary>The state of the connection.</summary>
		public ConnectionStateType ConnectionStateType
		{
			get { return _connectionState; }
		}

		/// <summary>
		/// Changes the connection state and tells the listeners of ConnectionStateChangedEvent.
		/// </summary>
		protected void SetConnectionState( ConnectionStateType newState )
		{
			ConnectionStateType oldState = _connectionState;
			_connectionState = newState;
			if ( oldState != newState )
			{
				_eventEngine.fireEvent( new ConnectionStateChangedEvent( oldState, newState ) );
			}
		}

		/// <summary>
		/// Sends a progress message to the listeners of MessageEvent.
		/// </summary>
		public void EmitMessage( ProgressMessage msg )
		{
			_eventEngine.fireEvent( new MessageEvent( msg ) );
		}

		#endregion

		#region Active repository

		/// <summary>The ID of the active repository; -1 when none.</summary>
		public int ActiveRepositoryID
		{
			get { return _nActiveRepositoryID; }
		}

		/// <summary>The unique ID (GUID text) of the active repository; null when none.</summary>
		public string ActiveUniqueRepID
		{
			get { return _strActiveUniqueRepID; }
		}

		/// <summary>True when a repository is active.</summary>
		public bool HasActiveRepository
		{
			get { return _nActiveRepositoryID != -1 && _treeCache != null; }
		}

		/// <summary>The active repository's tree cache; null when none is active.</summary>
		public TreeCache TreeCache
		{
			get { return _treeCache; }
		}

		/// <summary>The active repository's tree; null when none is active.</summary>
		public VaultClientRepository Repository
		{
			get { return ( _treeCache != null ) ? _treeCache.Repository : null; }
		}

		/// <summary>
		/// Makes nRepID the active repository for strUserLogin, with its cache below the
		/// cache root in a folder for the repository's unique ID and the user. -1 closes the
		/// active repository. bRefresh fetches the changes from the server; bFireEvent tells
		/// the listeners of ActiveRepositoryChangedEvent.
		/// </summary>
		public void SetActiveRepositoryID( int nRepID, string strUserLogin, string strUniqueRepID, bool bRefresh, bool bFireEvent )
		{
			if ( _treeCache != null )
			{
				_treeCache.Save();
			}
			_nActiveRepositoryID = nRepID;
			_strActiveUniqueRepID = strUniqueRepID;
			if ( strUserLogin != null )
			{
				_strUserLogin = strUserLogin;
			}
			if ( nRepID == -1 )
			{
				_treeCache = null;
			}
			else
			{
				if ( _strCacheRoot == null )
				{
					Init( _accessLevel );
				}
				string strFolder = ( strUniqueRepID != null ? strUniqueRepID : nRepID.ToString() ) + "_" + CacheName( _strUserLogin );
				_treeCache = new TreeCache( Path.Combine( _strCacheRoot, strFolder ) );
				_treeCache.Repository.RepID = nRepID;
				if ( bRefresh )
				{
					Refresh();
				}
			}
			if ( bFireEvent )
			{
				_eventEngine.fireEvent( new ActiveRepositoryChangedEvent( Repository != null ? Repository.RepName : string.Empty ) );
			}
		}

		/// <summary>
		/// A user name fit for a folder name (characters a path cannot hold become '_').
		/// </summary>
		private static string CacheName( string strUserLogin )
		{
			char[] name = strUserLogin.ToLowerInvariant().ToCharArray();
			char[] invalid = Path.GetInvalidFileNameChars();
			for ( int i = 0; i < name.Length; i++ )
			{
				if ( Array.IndexOf( invalid, name[i] ) >= 0 )
				{
					name[i] = '_';
				}
			}
			return new string( name );
		}

		#endregion

		#region Working folders

		/// <summary>
		/// The working folder of a repository folder (its own or inherited); null when it has
		/// none.
		/// </summary>
		public WorkingFolder GetWorkingFolder( VaultClientFolder folder )
		{
			if ( _treeCache == null || folder == null )
			{
				return null;
			}
			string strLocal = _treeCache.GetBestWorkingFolder( folder );
			return ( strLocal != null ) ? new WorkingFolder( _treeCache, folder, strLocal, _strUserLogin, UserOptions ) : null;
		}

		/// <summary>
		/// The working folder of the folder that holds file; null when it has none.
		/// </summary>
		public WorkingFolder GetWorkingFolder( VaultClientFile file )
		{
			return ( file != null ) ? GetWorkingFolder( file.Parent ) : null;
		}

		/// <summary>
		/// Where file is in its working folder; null when it has none.
		/// </summary>
		public string GetWorkingFilename( VaultClientFile file )
		{
			WorkingFolder wf = GetWorkingFolder( file );
			return ( wf != null ) ? wf.GetWorkingFilename( file ) : null;
		}

		private VaultClientCheckOutUser FindCheckOut( VaultClientFile file, bool bMine, bool bThisMachine, bool bExclusiveOnly )
		{
			VaultClientCheckOutItem item = ( _treeCache != null && file != null ) ? _treeCache.CheckOuts.FindByID( file.ID ) : null;
			if ( item != null )
			{
				foreach ( VaultClientCheckOutUser u in item.CheckOutUsers )
				{
					bool bIsMe = string.Compare( u.Name, _strUserLogin, StringComparison.OrdinalIgnoreCase ) == 0;
					if ( bIsMe == bMine
						&& ( bThisMachine == false || string.Compare( u.Hostname, Environment.MachineName, StringComparison.OrdinalIgnoreCase ) == 0 )
						&& ( bExclusiveOnly == false || u.LockType == VaultClientFile.EXCLUSIVE_LOCK ) )
					{
						return u;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The place of the file nFileID that the user checked out on this machine: a shared file
		/// is in more than one folder, the check out names the working file of its place. The
		/// first place in the tree when no place's working file is the check out's.
		/// </summary>
		private VaultClientFile FindCheckedOutFile( long nFileID )
		{
			VaultClientCheckOutUser co = FindCheckOut( Repository.Root.FindFileRecursive( nFileID ), true, true, false );
			return FindCheckedOutFile( nFileID, ( co != null ) ? co.LocalPath : null );
		}

		/// <summary>
		/// The place of the file nFileID whose working file is strLocalPath (a check out's local
		/// path); the first place in the tree when no place's working file is.
		/// </summary>
		private VaultClientFile FindCheckedOutFile( long nFileID, string strLocalPath )
		{
			VaultClientFile file = Repository.Root.FindFileRecursive( nFileID );
			VaultClientTreeObjectColl places = null;
			Repository.Root.FindTreeObjectsRecursive( nFileID, ref places );
			foreach ( VaultClientTreeObject o in places )
			{
				if ( strLocalPath != null && o is VaultClientFile && string.Compare( GetWorkingFilename( (VaultClientFile)o ), strLocalPath, StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					return (VaultClientFile)o;
				}
			}
			return file;
		}

		/// <summary>True when the user has file checked out on this machine.</summary>
		public bool IsCheckedOutByMeOnThisMachine( VaultClientFile file )
		{
			return FindCheckOut( file, true, true, false ) != null;
		}

		/// <summary>True when the user has file checked out on any machine.</summary>
		public bool IsCheckedOutByMeOnAnyMachine( VaultClientFile file )
		{
			return FindCheckOut( file, true, false, false ) != null;
		}

		/// <summary>True when another user holds an exclusive check out of file.</summary>
		public bool IsCheckedOutExclusiveByAnyoneButMe( VaultClientFile file )
		{
			return FindCheckOut( file, false, false, true ) != null;
		}

		#endregion

		#region Change set

		private ChangeSetItemColl PendingItems
		{
			get
			{
				if ( _treeCache == null )
				{
					throw new InvalidOperationException( "No repository is active." );
				}
				return _treeCache.ChangeSetItems;
			}
		}

		private static bool SamePath( string strPath1, string strPath2 )
		{
			return RepositoryPath.AreEqual( strPath1, strPath2 );
		}

		private static bool AtOrBelow( string strPath, string strFolder )
		{
			return SamePath( strPath, strFolder ) || RepositoryPath.NormalizeFolder( strPath ).StartsWith( RepositoryPath.NormalizeFolder( strFolder ) + "/", StringComparison.OrdinalIgnoreCase );
		}

		private static bool IsAdd( ChangeSetItem item )
		{
			return item.Type == ChangeSetItemType.AddFile || item.Type == ChangeSetItemType.AddFolder
				|| item.Type == ChangeSetItemType.CreateFolder || item.Type == ChangeSetItemType.AddPartialFolder;
		}

		/// <summary>
		/// Adds changes to the pending change set and saves it, combining each with what is
		/// pending:
		/// a delete of an item added in this change set drops the add (and what it holds) and
		/// is itself dropped; a delete also drops the pending edits, pins and namespace changes
		/// of what it deletes, and a delete of a renamed or moved item deletes it at its
		/// committed path; a rename of an item renamed in this change set becomes one rename
		/// from the committed name (none if the name goes back); a rename or move to a path that
		/// another pending add, rename or move takes is marked HasNamespaceConflict; the same
		/// change twice is kept once (the newer). Returns true when the change set changed.
		/// </summary>
		public bool InternalChangeSet_Append( ChangeSetItemColl items )
		{
			ChangeSetItemColl pending = PendingItems;
			int nBefore = pending.Count;
			bool bChanged = false;
			foreach ( ChangeSetItem item in items )
			{
				bChanged |= AppendOne( pending, item );
			}
			_treeCache.SaveChangeSet();
			if ( bChanged || pending.Count != nBefore )
			{
				NotifyChangeSetItemsChanged();
			}
			return bChanged;
		}

		private bool AppendOne( ChangeSetItemColl pending, ChangeSetItem item )
		{
			ChangeSetItem toAdd = item;
			string strPath = item.DisplayRepositoryPath;

			if ( item.Type == ChangeSetItemType.DeleteFile || item.Type == ChangeSetItemType.DeleteFolder )
			{
				bool bDeletesPendingAdd = false;
				for ( int i = pending.Count - 1; i >= 0; i-- )
				{
					ChangeSetItem p = (ChangeSetItem)pending[i];
					if ( IsAdd( p ) && AtOrBelow( p.DisplayRepositoryPath, strPath ) )
					{
						bDeletesPendingAdd |= SamePath( p.DisplayRepositoryPath, strPath );
						pending.RemoveAt( i );
					}
					else if ( p is ChangeSetItemNamespaceChange && SamePath( p.DisplayRepositoryPath, strPath ) )
					{
						ChangeSetItemNamespaceChange nc = (ChangeSetItemNamespaceChange)p;
						toAdd = ( item.Type == ChangeSetItemType.DeleteFile )
							? (ChangeSetItem)new ChangeSetItem_DeleteFile( item.Time, item.Comment, item.Properties, nc.ObjectID, nc.SourceReposPath )
							: new ChangeSetItem_DeleteFolder( item.Time, item.Comment, item.Properties, nc.ObjectID, nc.SourceReposPath );
						pending.RemoveAt( i );
					}
					else if ( p.Type != ChangeSetItemType.DeleteFile && p.Type != ChangeSetItemType.DeleteFolder
						&& IsAdd( p ) == false && AtOrBelow( p.DisplayRepositoryPath, strPath ) )
					{
						pending.RemoveAt( i );
					}
				}
				if ( bDeletesPendingAdd )
				{
					return true;
				}
			}
			else if ( item.Type == ChangeSetItemType.Rename )
			{
				ChangeSetItem_Rename rename = (ChangeSetItem_Rename)item;
				for ( int i = pending.Count - 1; i >= 0; i-- )
				{
					ChangeSetItem_Rename p = pending[i] as ChangeSetItem_Rename;
					if ( p != null && SamePath( p.DestReposPath, rename.SourceReposPath ) )
					{
						pending.RemoveAt( i );
						if ( string.Compare( RepositoryPath.GetLeafName( p.SourceReposPath ), rename.NewName, StringComparison.OrdinalIgnoreCase ) == 0 )
						{
							return true;
						}
						toAdd = new ChangeSetItem_Rename( item.Time, item.Comment, item.Properties, p.ObjectID, p.SourceReposPath, rename.NewName );
						break;
					}
				}
			}

			ChangeSetItemNamespaceChange ncAdd = toAdd as ChangeSetItemNamespaceChange;
			for ( int i = pending.Count - 1; i >= 0; i-- )
			{
				ChangeSetItem p = (ChangeSetItem)pending[i];
				if ( p.Type == toAdd.Type && SamePath( p.DisplayRepositoryPath, toAdd.DisplayRepositoryPath ) )
				{
					pending.RemoveAt( i );
				}
				else if ( ncAdd != null && ( p is ChangeSetItemNamespaceChange || IsAdd( p ) ) && SamePath( p.DisplayRepositoryPath, ncAdd.DestReposPath ) )
				{
					ncAdd.HasNamespaceConflict = true;
				}
			}
			FindAffectedTreeObject( toAdd );
			pending.Add( toAdd );
			return true;
		}

		/// <summary>
		/// The pending changes (a copy). With bUpdateKnownChanges the files checked out here
		/// are looked at first: each gets a Modified, Unmodified or CheckedOutMissing item as
		/// its working copy is.
		/// </summary>
		public ChangeSetItemColl InternalChangeSet_GetItems( bool bUpdateKnownChanges )
		{
			ChangeSetItemColl pending = PendingItems;
			if ( bUpdateKnownChanges && Repository.Root != null )
			{
				foreach ( VaultClientCheckOutItem co in _treeCache.CheckOuts )
				{
					VaultClientFile file = FindCheckedOutFile( co.FileID );
					WorkingFolder wf = GetWorkingFolder( file );
					if ( wf != null && wf.IsCheckedOutByMeOnThisMachine( file ) )
					{
						UpdateKnownChanges_File( pending, wf, file );
					}
				}
				_treeCache.SaveChangeSet();
			}
			ChangeSetItemColl ret = new ChangeSetItemColl();
			ret.AddRange( pending );
			foreach ( ChangeSetItem item in ret )
			{
				FindAffectedTreeObject( item );
			}
			return ret;
		}

		/// <summary>
		/// Gives a pending move the object of the tree it moves (found at its old path, else by
		/// its ID).
		/// </summary>
		private void FindAffectedTreeObject( ChangeSetItem item )
		{
			ChangeSetItem_Move move = item as ChangeSetItem_Move;
			if ( move != null && Repository != null && Repository.Root != null )
			{
				VaultClientTreeObject o = Repository.Root.FindTreeObjectRecursive( move.OldRepositoryPath );
				move.AffectedTreeObject = ( o != null && o.ID == move.ObjectID ) ? o
					: (VaultClientTreeObject)Repository.Root.FindFolderRecursive( move.ObjectID ) ?? Repository.Root.FindFileRecursive( move.ObjectID );
			}
		}

		/// <summary>
		/// Gives file its Modified, Unmodified or CheckedOutMissing item in pending as its working
		/// copy is (a working copy with no baseline, of unknown state, is committed whole). An item of that kind already there stays (with its comment, and the callers
		/// holding it, e.g. a view's selection being committed, still find it in pending).
		/// </summary>
		private static void UpdateKnownChanges_File( ChangeSetItemColl pending, WorkingFolder wf, VaultClientFile file )
		{
			string strDisk = wf.GetWorkingFilename( file );
			ChangeSetItemType type = ( File.Exists( strDisk ) == false ) ? ChangeSetItemType.CheckedOutMissing
				: ( wf.IsModified( file ) || wf.HasManagedFile( file ) == false ) ? ChangeSetItemType.Modified : ChangeSetItemType.Unmodified;
			bool bKept = false;
			for ( int i = pending.Count - 1; i >= 0; i-- )
			{
				ChangeSetItem p = (ChangeSetItem)pending[i];
				if ( ( p.Type == ChangeSetItemType.Modified || p.Type == ChangeSetItemType.Unmodified || p.Type == ChangeSetItemType.CheckedOutMissing )
					&& SamePath( p.DisplayRepositoryPath, file.FullPath ) )
				{
					if ( p.Type == type && bKept == false )
					{
						bKept = true;
						continue;
					}
					pending.RemoveAt( i );
				}
			}
			if ( bKept )
			{
				return;
			}
			if ( type == ChangeSetItemType.CheckedOutMissing )
			{
				pending.Add( new ChangeSetItem_CheckedOutMissing( VaultDateTime.Now, null, null, file.ID, file.FullPath ) );
			}
			else if ( type == ChangeSetItemType.Modified )
			{
				pending.Add( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, file.ID, wf.GetBaselineVersion( file ), strDisk, file.FullPath ) );
			}
			else
			{
				pending.Add( new ChangeSetItem_Unmodified( VaultDateTime.Now, null, null, file.ID, wf.GetBaselineVersion( file ), strDisk, file.FullPath ) );
			}
		}

		/// <summary>
		/// Looks at the working copies again without asking the server: the checked out files
		/// get their Modified, Unmodified or CheckedOutMissing items, and the listeners hear of it.
		/// </summary>
		public void LocalRefresh()
		{
			if ( HasActiveRepository )
			{
				InternalChangeSet_GetItems( true );
				NotifyChangeSetItemsChanged();
			}
		}

		/// <summary>
		/// Takes one change out of the pending change set. Returns false when it was not there.
		/// </summary>
		public bool InternalChangeSet_Undo( ChangeSetItem item )
		{
			ChangeSetItemColl pending = PendingItems;
			int nIndex = pending.IndexOf( item );
			if ( nIndex < 0 )
			{
				return false;
			}
			pending.RemoveAt( nIndex );
			_treeCache.SaveChangeSet();
			NotifyChangeSetItemsChanged();
			return true;
		}

		/// <summary>Sets the comment of the pending change set.</summary>
		public void InternalChangeSet_SetComment( string strComment )
		{
			if ( _treeCache != null )
			{
				_treeCache.ChangeSetComment = strComment;
			}
		}

		/// <summary>Clears the comment of the pending change set.</summary>
		public void InternalChangeSet_ResetComment()
		{
			InternalChangeSet_SetComment( string.Empty );
		}

		/// <summary>
		/// Tells the listeners that the pending change set changed.
		/// </summary>
		public void NotifyChangeSetItemsChanged()
		{
			_eventEngine.fireEvent( new ChangeSetItemsChangedEvent() );
		}

		#endregion
	}
}
