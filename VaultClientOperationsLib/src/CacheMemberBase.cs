using System;
using System.IO;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A folder of a service's client cache that holds one repository's data (its tree and
	/// its folders' file lists), guarded across processes by a named mutex.
	/// </summary>
	public abstract class CacheMemberBase
	{
		private string _strFolder;
		private string _strShortName;
		private string _strMutexName;

		protected CacheMemberBase( string strFolder ) : this( strFolder, null, null )
		{
		}

		protected CacheMemberBase( string strFolder, string strShortName ) : this( strFolder, strShortName, null )
		{
		}

		/// <summary>
		/// The cache in strFolder (made if missing), shown as strShortName (the folder's name
		/// when null) and guarded by the mutex strMutexName (one made from the folder when null).
		/// </summary>
		protected CacheMemberBase( string strFolder, string strShortName, string strMutexName )
		{
			_strFolder = Path.GetFullPath( strFolder );
			_strShortName = ( strShortName != null ) ? strShortName : Path.GetFileName( _strFolder );
			_strMutexName = ( strMutexName != null ) ? strMutexName : "VaultCache_" + _strFolder.ToLowerInvariant().GetHashCode().ToString( "X8" );
			Directory.CreateDirectory( _strFolder );
		}

		/// <summary>The cache's folder.</summary>
		public string Folder
		{
			get { return _strFolder; }
		}

		/// <summary>The name the cache is shown by.</summary>
		public string ShortName
		{
			get { return _strShortName; }
		}

		/// <summary>The name of the mutex that guards the cache's files.</summary>
		public string MutexName
		{
			get { return _strMutexName; }
		}

		/// <summary>
		/// The full path of a file list cache file named strFileListCacheFilename; null for null.
		/// </summary>
		public string GetFileListCacheAbsoluteFilename( string strFileListCacheFilename )
		{
			return ( strFileListCacheFilename != null ) ? Path.Combine( _strFolder, strFileListCacheFilename ) : null;
		}

		/// <summary>
		/// The full path of a folder's file list cache file; null when it has none.
		/// </summary>
		public string GetFileListCacheAbsoluteFilename( PluginFolder folder )
		{
			return GetFileListCacheAbsoluteFilename( folder.FileListCacheFilename );
		}

		/// <summary>
		/// Runs work while holding the cache's mutex.
		/// </summary>
		public void Locked( Action work )
		{
			using ( System.Threading.Mutex m = new System.Threading.Mutex( false, _strMutexName ) )
			{
				m.WaitOne();
				try
				{
					work();
				}
				finally
				{
					m.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Removes the cache's folder with everything in it. True when it was there.
		/// </summary>
		public bool Delete()
		{
			bool bRet = false;
			Locked( delegate
			{
				if ( Directory.Exists( _strFolder ) )
				{
					foreach ( string strFile in Directory.GetFiles( _strFolder, "*", SearchOption.AllDirectories ) )
					{
						File.SetAttributes( strFile, FileAttributes.Normal );
					}
					Directory.Delete( _strFolder, true );
					bRet = true;
				}
				Directory.CreateDirectory( _strFolder );
			} );
			return bRet;
		}
	}
}
