using System;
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
		/// cloaked paths with it, then saves the cache.
		/// </summary>
		public void Refresh()
		{
			if ( HasActiveRepository == false || _connection == null || _connection.Connected == false )
			{
				return;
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
			_treeCache.Save();
		}

		/// <summary>
		/// Applies a delta the caller fetched to the active repository's tree, which reaches
		/// nNewRevision (when above 0).
		/// </summary>
		public void Refresh( VaultRepositoryDelta delta, long nNewRevision )
		{
			Repository.Update( delta, false );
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
			return _connection.GetBranchStructure( _nActiveRepositoryID, ( f != null ) ? f.FullPath : null, nFolderID, nVersion, ref folder, true );
		}
	}
}
