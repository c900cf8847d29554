using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A service's copy of a repository tree (its folders are PluginFolders), kept in a cache
	/// folder of the service.
	/// </summary>
	public class PluginRepository : VaultClientRepository
	{
		private CacheMemberBase _cache = null;

		public PluginRepository()
		{
		}

		public PluginRepository( CacheMemberBase cache )
		{
			_cache = cache;
		}

		/// <summary>The cache folder the repository is kept in.</summary>
		public CacheMemberBase Cache
		{
			get { return _cache; }
			set { _cache = value; }
		}

		protected override VaultClientFolder NewRoot( VaultFolderDelta fd )
		{
			PluginFolder root = new PluginFolder( fd, null );
			root.Repository = this;
			return root;
		}

		protected override VaultClientFolder NewEmptyFolder()
		{
			return new PluginFolder( this );
		}

		/// <summary>The cache file of the tree saved as kind nType.</summary>
		public string TreeFilename( int nType )
		{
			return Path.Combine( _cache.Folder, "repository_" + nType.ToString() + ".dat" );
		}

		/// <summary>
		/// Saves the repository to its cache as kind nType: with bSaveTree the tree, with
		/// bSaveFileLists each folder's file list cache too.
		/// </summary>
		public void Serialize( int nType, bool bSaveTree, bool bSaveFileLists )
		{
			if ( bSaveTree )
			{
				string strFile = TreeFilename( nType );
				_cache.Locked( delegate
				{
					using ( FileStream fs = new FileStream( strFile + ".tmp", FileMode.Create, FileAccess.Write ) )
					{
						Write( new BinaryWriter( fs ) );
					}
					if ( File.Exists( strFile ) )
					{
						File.Delete( strFile );
					}
					File.Move( strFile + ".tmp", strFile );
				} );
			}
			if ( bSaveFileLists && Root != null )
			{
				WriteFileLists( (PluginFolder)Root );
			}
		}

		private void WriteFileLists( PluginFolder f )
		{
			f.WriteFileListCache( _cache );
			foreach ( PluginFolder sub in f.Folders )
			{
				WriteFileLists( sub );
			}
		}

		/// <summary>
		/// Reads the tree saved as kind nType. False when there is none.
		/// </summary>
		public bool Deserialize( int nType )
		{
			string strFile = TreeFilename( nType );
			if ( File.Exists( strFile ) == false )
			{
				return false;
			}
			using ( FileStream fs = new FileStream( strFile, FileMode.Open, FileAccess.Read, FileShare.Read ) )
			{
				Read( new BinaryReader( fs ) );
			}
			if ( Root != null )
			{
				( (PluginFolder)Root ).Repository = this;
			}
			return true;
		}
	}
}
