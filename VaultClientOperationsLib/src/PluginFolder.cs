using System;
using System.IO;
using System.Threading;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A folder of a service's repository tree (PluginRepository). Its file list can be kept
	/// in a file of the repository's cache (FileListCacheFilename) and read back from there.
	/// A worker marks the list busy while it uses it (GetFileList(true) ... SetFileListBusy(false)).
	/// </summary>
	public class PluginFolder : VaultClientFolder
	{
		private const uint FILELIST_MAGIC = 0x434C4656;	// "VFLC"
		private const int FILELIST_VERSION = 1;

		private PluginRepository _repository = null;
		private string _strFileListCacheFilename = null;
		private readonly object _lockFileList = new object();

		/// <summary>
		/// An empty folder of rep (null: a folder that belongs to no repository).
		/// </summary>
		public PluginFolder( PluginRepository rep )
		{
			_repository = rep;
		}

		/// <summary>
		/// A folder made from a delta entry with everything below it.
		/// </summary>
		public PluginFolder( VaultFolderDelta fd, VaultClientFolder parent ) : base( fd, parent )
		{
		}

		protected override VaultClientFolder NewFolder( VaultFolderDelta fd )
		{
			return new PluginFolder( fd, this );
		}

		/// <summary>The repository the folder belongs to (through its root); null when none.</summary>
		public PluginRepository Repository
		{
			get
			{
				if ( _repository != null )
				{
					return _repository;
				}
				PluginFolder parent = Parent as PluginFolder;
				return ( parent != null ) ? parent.Repository : null;
			}
			set { _repository = value; }
		}

		/// <summary>
		/// The name of the file (in the repository's cache) that keeps this folder's file list;
		/// null when it is not kept.
		/// </summary>
		public string FileListCacheFilename
		{
			get { return _strFileListCacheFilename; }
			set { _strFileListCacheFilename = value; }
		}

		/// <summary>
		/// Marks the file list busy (for this thread) or releases it.
		/// </summary>
		public void SetFileListBusy( bool bBusy )
		{
			if ( bBusy )
			{
				Monitor.Enter( _lockFileList );
			}
			else if ( Monitor.IsEntered( _lockFileList ) )
			{
				Monitor.Exit( _lockFileList );
			}
		}

		/// <summary>
		/// The folder's files (a copy of the list). When they are not in memory they are read
		/// from the file list cache. With bSetBusy the list is marked busy first; the caller
		/// releases it with SetFileListBusy(false).
		/// </summary>
		public VaultClientFileColl GetFileList( bool bSetBusy )
		{
			if ( bSetBusy )
			{
				SetFileListBusy( true );
			}
			lock ( _lockFileList )
			{
				PluginRepository rep = Repository;
				if ( Files.Count == 0 && _strFileListCacheFilename != null && rep != null && rep.Cache != null )
				{
					string strFile = rep.Cache.GetFileListCacheAbsoluteFilename( _strFileListCacheFilename );
					if ( File.Exists( strFile ) )
					{
						using ( FileStream fs = new FileStream( strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
						{
							if ( OpenFileHasValidFileListCacheHeader( fs, false, true ) )
							{
								ReadFileList( new BinaryReader( fs ) );
							}
						}
					}
				}
				VaultClientFileColl ret = new VaultClientFileColl();
				ret.AddRange( Files );
				return ret;
			}
		}

		/// <summary>
		/// Forgets the file list held in memory (the cache file stays).
		/// </summary>
		public void ResetFileListCache()
		{
			lock ( _lockFileList )
			{
				Files.Clear();
			}
		}

		/// <summary>
		/// Takes the folder's files from fd (the server's current entries of this folder) and
		/// keeps them in the file list cache of rep.
		/// </summary>
		public void UpdateFileList( VaultFolderDelta fd, PluginRepository rep )
		{
			lock ( _lockFileList )
			{
				Files.Clear();
				if ( fd.Files != null )
				{
					foreach ( VaultFileDelta fileDelta in fd.Files )
					{
						Files.Add( new VaultClientFile( fileDelta, this ) );
					}
				}
				if ( rep != null && rep.Cache != null )
				{
					WriteFileListCache( rep.Cache );
				}
			}
		}

		/// <summary>
		/// Writes the folder's file list to its cache file (named after the folder's ID).
		/// </summary>
		public void WriteFileListCache( CacheMemberBase cache )
		{
			if ( _strFileListCacheFilename == null )
			{
				_strFileListCacheFilename = "filelist_" + ID.ToString() + ".dat";
			}
			string strFile = cache.GetFileListCacheAbsoluteFilename( _strFileListCacheFilename );
			cache.Locked( delegate
			{
				using ( FileStream fs = new FileStream( strFile, FileMode.Create, FileAccess.Write ) )
				{
					BinaryWriter bw = new BinaryWriter( fs );
					bw.Write( FILELIST_MAGIC );
					bw.Write( FILELIST_VERSION );
					bw.Write( ID );
					bw.Write( ObjVerID );
					bw.Write( Files.Count );
					foreach ( VaultClientFile f in Files )
					{
						bw.Write( f.ID );
						bw.Write( f.ObjVerID );
						bw.Write( f.Version );
						bw.Write( f.PinFromObjVerID );
						bw.Write( f.Name );
						bw.Write( f.FileLength );
						bw.Write( f.FileCRC );
						bw.Write( f.EOL );
						bw.Write( f.Mergable );
					}
					bw.Flush();
				}
			} );
		}

		/// <summary>
		/// Reads a file list cache header from fs: true when it is one, of this folder and (with
		/// bCheckVersion) of this folder version. With bRewind the stream goes back to its start;
		/// otherwise it stays at the first entry.
		/// </summary>
		public bool OpenFileHasValidFileListCacheHeader( Stream fs, bool bRewind, bool bCheckVersion )
		{
			bool bValid = false;
			try
			{
				BinaryReader br = new BinaryReader( fs );
				bValid = br.ReadUInt32() == FILELIST_MAGIC && br.ReadInt32() == FILELIST_VERSION && br.ReadInt64() == ID;
				long nObjVerID = br.ReadInt64();
				bValid = bValid && ( bCheckVersion == false || nObjVerID == ObjVerID );
			}
			catch ( EndOfStreamException )
			{
				bValid = false;
			}
			if ( bRewind )
			{
				fs.Seek( 0, SeekOrigin.Begin );
			}
			return bValid;
		}

		private void ReadFileList( BinaryReader br )
		{
			int nCount = br.ReadInt32();
			for ( int i = 0; i < nCount; i++ )
			{
				VaultClientFile f = new VaultClientFile();
				f.Parent = this;
				f.ID = br.ReadInt64();
				f.ObjVerID = br.ReadInt64();
				f.Version = br.ReadInt64();
				f.PinFromObjVerID = br.ReadInt64();
				f.Name = br.ReadString();
				f.FileLength = br.ReadInt64();
				f.FileCRC = br.ReadUInt32();
				f.EOL = br.ReadInt32();
				f.Mergable = br.ReadInt32();
				Files.Add( f );
			}
		}
	}
}
