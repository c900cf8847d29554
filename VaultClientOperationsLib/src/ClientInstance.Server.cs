using System;
using System.Collections.Generic;
using System.IO;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The parts of the client engine that talk to the server.
	/// </summary>
	public partial class ClientInstance
	{
		private VaultConnection _connection = null;
		private UserOptions _userOptions = null;
		private string _strEmailAddress = null;
		private VaultWatcher[] _watchers = new VaultWatcher[0];

		/// <summary>The user's options (read from the server at login).</summary>
		public UserOptions UserOptions
		{
			get
			{
				if ( _userOptions == null )
				{
					_userOptions = new UserOptions( _connection );
				}
				return _userOptions;
			}
		}

		/// <summary>The connection to the server; null before Init.</summary>
		public VaultConnection Connection
		{
			get { return _connection; }
		}

		/// <summary>
		/// Logs in to the server at strURLBase. Returns the server's status (0 on success); a
		/// refused login throws the server's SoapException after the state became Error.
		/// </summary>
		public int Login( string strURLBase, string strUserLogin, string strPassword )
		{
			if ( _strCacheRoot == null )
			{
				Init( _accessLevel );
			}
			SetConnectionState( ConnectionStateType.AttemptingConnect );
			_historyFavorites = null;
			int nStatus;
			try
			{
				nStatus = _connection.Login( strURLBase, strUserLogin, strPassword );
			}
			catch ( Exception )
			{
				SetConnectionState( ConnectionStateType.Error );
				throw;
			}
			if ( nStatus == 0 )
			{
				_strUserLogin = strUserLogin;
				_strEmailAddress = null;
				_userOptions = new UserOptions( _connection );
				try
				{
					_userOptions.LoadFromServer();
				}
				catch ( Exception e )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, "The user options could not be read: " + e.Message ) );
				}
				SetConnectionState( ConnectionStateType.LoggedIn );
			}
			else
			{
				SetConnectionState( ConnectionStateType.Error );
			}
			return nStatus;
		}

		/// <summary>
		/// Saves the tree cache and ends the server session (a server failure is reported as a
		/// message, the client is disconnected all the same).
		/// </summary>
		public void Logout()
		{
			try
			{
				if ( _treeCache != null )
				{
					_treeCache.Save();
				}
				if ( _connection != null )
				{
					_connection.Logout();
				}
			}
			catch ( Exception e )
			{
				EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, "Logout: " + e.Message ) );
			}
			finally
			{
				SetConnectionState( ConnectionStateType.Disconnected );
			}
		}

		/// <summary>
		/// Brings the active repository's tree up to the server's latest revision, and the
		/// cloaked paths with it, then saves the cache. Returns false (nothing refreshed) without
		/// an active repository or a connection.
		/// </summary>
		public bool Refresh()
		{
			if ( HasActiveRepository == false || _connection == null || _connection.Connected == false )
			{
				return false;
			}
			long nNewRevision;
			VaultDateTime dtLastCheck;
			VaultRepositoryDelta delta;
			_connection.GetRepositoryStructure( _nActiveRepositoryID, Repository.RevID, -1, out nNewRevision, _treeCache.LastStructureGetTime, out dtLastCheck, out delta );
			_treeCache.LastStructureGetTime = dtLastCheck;
			if ( delta != null )
			{
				Refresh( delta, nNewRevision );
			}
			string[] strCloaked;
			_connection.ListCloakedObjects( _nActiveRepositoryID, out strCloaked );
			_treeCache.SetCloakedPaths( strCloaked );
			RefreshCheckOuts();
			if ( _treeCache.RepositoryOptions == null )
			{
				try
				{
					RefreshRepositoryOptions();
				}
				catch ( Exception e )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, "The repository's options could not be read: " + e.Message ) );
				}
			}
			_treeCache.Save();
			return true;
		}

		/// <summary>
		/// Takes the check out changes since the cache's check out list revision: a release takes
		/// that user's check out off the file, then the list the server sends (the check outs it
		/// holds now) replaces each file's record (or, when the server says so, the whole list),
		/// so a file checked out again after a release stays checked out.
		/// </summary>
		private void RefreshCheckOuts()
		{
			long nRevision = _treeCache.CheckOutListRevision;
			VaultDateTime dtLockDate = ( _treeCache.CheckOutListLockDate != null ) ? _treeCache.CheckOutListLockDate : VaultDate.EmptyDate();
			bool bRefreshList;
			VaultCheckOutItem[] items;
			VaultCheckOutRelease[] released;
			_connection.GetCheckOutListChanges( _nActiveRepositoryID, ref nRevision, ref dtLockDate, out bRefreshList, out items, out released );
			VaultClientCheckOutList list = _treeCache.CheckOuts;
			if ( bRefreshList )
			{
				list.Clear();
			}
			if ( released != null )
			{
				foreach ( VaultCheckOutRelease rel in released )
				{
					VaultClientCheckOutItem item = list.FindByID( rel.FileID );
					if ( item != null )
					{
						System.Collections.Generic.List<VaultClientCheckOutUser> users = new System.Collections.Generic.List<VaultClientCheckOutUser>( item.CheckOutUsers );
						users.RemoveAll( delegate( VaultClientCheckOutUser u )
						{
							return string.Compare( u.Name, rel.Name, StringComparison.OrdinalIgnoreCase ) == 0 && string.Compare( u.Hostname, rel.Hostname, StringComparison.OrdinalIgnoreCase ) == 0;
						} );
						list.Set( new VaultClientCheckOutItem( rel.FileID, users.ToArray() ) );
					}
				}
			}
			if ( items != null )
			{
				foreach ( VaultCheckOutItem item in items )
				{
					System.Collections.Generic.List<VaultClientCheckOutUser> users = new System.Collections.Generic.List<VaultClientCheckOutUser>();
					if ( item.CheckOutUsers != null )
					{
						foreach ( VaultCheckOutUser u in item.CheckOutUsers )
						{
							VaultClientFile file = ( Repository.Root != null ) ? Repository.Root.FindFileRecursive( item.FileID ) : null;
							users.Add( new VaultClientCheckOutUser( u.Name, u.Hostname, u.LocalPath, ( file != null ) ? file.FullPath : string.Empty, u.LockType ) );
						}
					}
					list.Set( new VaultClientCheckOutItem( item.FileID, users.ToArray() ) );
				}
			}
			_treeCache.CheckOutListRevision = nRevision;
			_treeCache.CheckOutListLockDate = dtLockDate;
		}

		/// <summary>
		/// Applies a delta the caller fetched to the active repository's tree, which reaches
		/// nNewRevision (when above 0). Working copies of files the delta renames, moves or
		/// deletes are kept as pending local changes (see PerformPendingServerNamespaceChanges).
		/// </summary>
		public void Refresh( VaultRepositoryDelta delta, long nNewRevision )
		{
			Dictionary<string, PendingLocalChange> before = WorkingCopyPaths();
			Repository.Update( delta, false );
			RecordPendingLocalChanges( before );
			if ( nNewRevision > 0 )
			{
				Repository.RevID = nNewRevision;
			}
		}

		/// <summary>
		/// The entries of the folder nFolderID at version nVersion (its files and subfolders,
		/// one level, under its current name), as the server has them. Returns the server's
		/// status.
		/// </summary>
		public int GetFolderEntries( long nFolderID, long nVersion, out VaultFolderDelta folder )
		{
			folder = null;
			if ( _nActiveRepositoryID == -1 )
			{
				throw new InvalidOperationException( "No repository is active." );
			}
			VaultClientFolder f = ( Repository.Root != null ) ? Repository.Root.FindFolderRecursive( nFolderID ) : null;
			if ( f == null && Refresh() )
			{
				// a folder the tree doesn't hold yet (a service's client keeps no tree of its own): the server names it by path
				f = Repository.Root.FindFolderRecursive( nFolderID );
			}
			return _connection.GetBranchStructure( _nActiveRepositoryID, ( f != null ) ? f.FullPath : null, nFolderID, nVersion, ref folder, true );
		}

		/// <summary>The repositories the user may see.</summary>
		public void ListRepositories( ref VaultRepositoryInfo[] reps )
		{
			_connection.GetRepositories( out reps );
		}

		/// <summary>Changes the user's password; true when the server accepted it.</summary>
		public bool ChangePassword( string strOldPassword, string strNewPassword )
		{
			return _connection.ChangePassword( strOldPassword, strNewPassword ) == 0;
		}

		/// <summary>
		/// Cloaks (bCloak) or uncloaks a folder of the active repository and takes the
		/// server's list of cloaked folders again.
		/// </summary>
		public void CloakOrUnCloak( string strRepPath, bool bCloak )
		{
			_connection.CloakObject( _nActiveRepositoryID, strRepPath, bCloak );
			string[] strCloaked;
			_connection.ListCloakedObjects( _nActiveRepositoryID, out strCloaked );
			_treeCache.SetCloakedPaths( strCloaked );
		}

		/// <summary>
		/// The address the server mails the user's notifications to (read from the server the
		/// first time; the caller stores a change with Connection.SetUserEmailOptions).
		/// </summary>
		public string EmailAddress
		{
			get
			{
				if ( _strEmailAddress == null && _connection != null && _connection.Connected )
				{
					string strAddress = string.Empty;
					bool bIncludeDiffs = false;
					_connection.GetUserEmailOptions( ref strAddress, ref bIncludeDiffs );
					_strEmailAddress = ( strAddress != null ) ? strAddress : string.Empty;
				}
				return _strEmailAddress;
			}
			set { _strEmailAddress = value; }
		}

		/// <summary>The user's watchers in the active repository (as last read by RefreshWatchers).</summary>
		public VaultWatcher[] SubscribedWatchers
		{
			get { return _watchers; }
		}

		/// <summary>Reads the user's watchers of the active repository from the server.</summary>
		public void RefreshWatchers()
		{
			VaultWatcher[] watchers = new VaultWatcher[0];
			_connection.ListWatchers( _nActiveRepositoryID, ref watchers );
			_watchers = ( watchers != null ) ? watchers : new VaultWatcher[0];
		}

		/// <summary>True when the user watches the object nObjID; watcherType gets the kind.</summary>
		public bool HasWatcher( long nObjID, out VaultWatcherType watcherType )
		{
			foreach ( VaultWatcher w in _watchers )
			{
				if ( w.ID == nObjID )
				{
					watcherType = w.WatcherType;
					return true;
				}
			}
			watcherType = default( VaultWatcherType );
			return false;
		}

		/// <summary>Watches the item at strRepPath and reads the watchers again.</summary>
		public void SubscribeWatcher( string strRepPath, VaultWatcherType watcherType )
		{
			_connection.SubscribeWatcher( _nActiveRepositoryID, strRepPath, watcherType );
			RefreshWatchers();
		}

		/// <summary>Stops watching the object nObjID and reads the watchers again.</summary>
		public void UnsubscribeWatcher( long nObjID, VaultWatcherType watcherType )
		{
			_connection.UnsubscribeWatcher( nObjID, watcherType );
			RefreshWatchers();
		}
	}
}
