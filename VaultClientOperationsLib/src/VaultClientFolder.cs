using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A folder of the client's repository tree, with its files and subfolders.
	/// </summary>
	public class VaultClientFolder : VaultClientTreeObject
	{
		private bool _bLabeled = false;
		private bool _bSnapshot = false;
		private VaultClientFileColl _files = new VaultClientFileColl();
		private VaultClientFolderColl _folders = new VaultClientFolderColl();
		private string _strGhostFolderDiskPath = null;

		public VaultClientFolder()
		{
		}

		/// <summary>
		/// A folder made from a delta entry with everything below it, under parent.
		/// </summary>
		public VaultClientFolder( VaultFolderDelta fd, VaultClientFolder parent )
		{
			Parent = parent;
			Assign( fd );
			if ( fd.Files != null )
			{
				foreach ( VaultFileDelta fileDelta in fd.Files )
				{
					_files.Add( NewFile( fileDelta ) );
				}
			}
			if ( fd.Folders != null )
			{
				foreach ( VaultFolderDelta folderDelta in fd.Folders )
				{
					_folders.Add( NewFolder( folderDelta ) );
				}
			}
		}

		/// <summary>
		/// A ghost: a folder on disk in a working folder that the repository does not have.
		/// </summary>
		public VaultClientFolder( string strGhostFolderDiskPath, VaultClientFolder parent )
		{
			_strGhostFolderDiskPath = strGhostFolderDiskPath;
			Name = System.IO.Path.GetFileName( strGhostFolderDiskPath.TrimEnd( System.IO.Path.DirectorySeparatorChar ) );
			Parent = parent;
			ID = -1;
		}

		/// <summary>
		/// Makes the file for a delta entry below this folder; a derived tree makes its own kind.
		/// </summary>
		protected virtual VaultClientFile NewFile( VaultFileDelta fd )
		{
			return new VaultClientFile( fd, this );
		}

		/// <summary>
		/// Makes the subfolder for a delta entry below this folder.
		/// </summary>
		protected virtual VaultClientFolder NewFolder( VaultFolderDelta fd )
		{
			return new VaultClientFolder( fd, this );
		}

		/// <summary>
		/// Takes the values of a delta entry, not its children.
		/// </summary>
		public void Assign( VaultFolderDelta fd )
		{
			ID = fd.ID;
			ObjVerID = fd.ObjVerID;
			Version = fd.Version;
			Name = fd.Name;
			PinFromObjVerID = fd.PinFromObjVerID;
			TxDate = fd.TxDate;
			ModifiedDate = fd.ModifiedDate;
			_bSnapshot = fd.Snapshot;
		}

		/// <summary>
		/// Applies a delta entry for this folder: deleted children go, added ones come in,
		/// renamed and modified ones take the new values, and the same is done below.
		/// Entries whose object this folder does not have are added.
		/// </summary>
		public void ApplyDelta( VaultFolderDelta fd )
		{
			ApplyDelta( fd, false );
		}

		/// <summary>
		/// As ApplyDelta(fd); with bWholeTree the entry lists the whole folder (a delta from an
		/// empty tree), so files and folders it does not list are removed here and below.
		/// </summary>
		public void ApplyDelta( VaultFolderDelta fd, bool bWholeTree )
		{
			if ( bWholeTree )
			{
				RemoveUnlisted( fd );
			}
			if ( fd.Files != null )
			{
				foreach ( VaultFileDelta fileDelta in fd.Files )
				{
					VaultClientFile f = _files.Get( fileDelta.ID );
					if ( fileDelta.Change == VaultChange.deleted )
					{
						if ( f != null )
						{
							_files.Remove( f );
						}
					}
					else if ( f == null )
					{
						_files.Add( NewFile( fileDelta ) );
					}
					else
					{
						f.Assign( fileDelta );
					}
				}
			}
			if ( fd.Folders != null )
			{
				foreach ( VaultFolderDelta folderDelta in fd.Folders )
				{
					VaultClientFolder f = _folders.Get( folderDelta.ID );
					if ( folderDelta.Change == VaultChange.deleted )
					{
						if ( f != null )
						{
							_folders.Remove( f );
						}
					}
					else if ( f == null )
					{
						_folders.Add( NewFolder( folderDelta ) );
					}
					else
					{
						f.Assign( folderDelta );
						f.ApplyDelta( folderDelta, bWholeTree );
					}
				}
			}
		}

		/// <summary>
		/// Removes the files and folders whose objects the entry fd does not list (ghosts stay).
		/// </summary>
		private void RemoveUnlisted( VaultFolderDelta fd )
		{
			System.Collections.Hashtable htListed = new System.Collections.Hashtable();
			if ( fd.Files != null )
			{
				foreach ( VaultFileDelta fileDelta in fd.Files )
				{
					htListed[fileDelta.ID] = fileDelta;
				}
			}
			for ( int i = _files.Count - 1; i >= 0; i-- )
			{
				VaultClientFile f = (VaultClientFile)_files[i];
				if ( f.IsGhost == false && htListed.ContainsKey( f.ID ) == false )
				{
					_files.RemoveAt( i );
				}
			}
			htListed.Clear();
			if ( fd.Folders != null )
			{
				foreach ( VaultFolderDelta folderDelta in fd.Folders )
				{
					htListed[folderDelta.ID] = folderDelta;
				}
			}
			for ( int i = _folders.Count - 1; i >= 0; i-- )
			{
				VaultClientFolder f = (VaultClientFolder)_folders[i];
				if ( f.IsGhost == false && htListed.ContainsKey( f.ID ) == false )
				{
					_folders.RemoveAt( i );
				}
			}
		}

		/// <summary>The files directly in this folder.</summary>
		public VaultClientFileColl Files
		{
			get { return _files; }
		}

		/// <summary>The folders directly in this folder.</summary>
		public VaultClientFolderColl Folders
		{
			get { return _folders; }
		}

		/// <summary>
		/// True for a folder of a label's tree (a folder as a label recorded it, not one of the
		/// repository's current tree).
		/// </summary>
		public bool Labeled
		{
			get { return _bLabeled; }
			set { _bLabeled = value; }
		}

		/// <summary>True for a snapshot folder (made by a snapshot of another folder).</summary>
		public bool Snapshot
		{
			get { return _bSnapshot; }
			set { _bSnapshot = value; }
		}

		/// <summary>True for a folder on disk that the repository does not have.</summary>
		public bool IsGhost
		{
			get { return _strGhostFolderDiskPath != null; }
		}

		/// <summary>Where a ghost folder is on disk; null for a repository folder.</summary>
		public string GhostFolderDiskPath
		{
			get { return _strGhostFolderDiskPath; }
		}

		/// <summary>
		/// Splits a repository path below this folder into names. A path that starts with
		/// this folder's full path is taken relative to it; otherwise it is taken as relative
		/// already. Null when the path names another tree.
		/// </summary>
		private string[] RelativeParts( string strPath )
		{
			string strFull = FullPath;
			string strRel = strPath.Replace( '\\', '/' ).TrimEnd( '/' );
			if ( string.Compare( strRel, strFull, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return new string[0];
			}
			if ( strRel.StartsWith( strFull + "/", StringComparison.OrdinalIgnoreCase ) )
			{
				strRel = strRel.Substring( strFull.Length + 1 );
			}
			else if ( strRel.StartsWith( "$" ) )
			{
				return null;
			}
			return strRel.Split( new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
		}

		/// <summary>
		/// The folder at a repository path (full, or relative to this folder); null if absent.
		/// </summary>
		public VaultClientFolder FindFolderRecursive( string strPath )
		{
			string[] parts = RelativeParts( strPath );
			if ( parts == null )
			{
				return null;
			}
			VaultClientFolder f = this;
			foreach ( string strName in parts )
			{
				f = f._folders.Get( strName );
				if ( f == null )
				{
					break;
				}
			}
			return f;
		}

		/// <summary>
		/// The file at a repository path (full, or relative to this folder); null if absent.
		/// </summary>
		public VaultClientFile FindFileRecursive( string strPath )
		{
			string[] parts = RelativeParts( strPath );
			if ( parts == null || parts.Length == 0 )
			{
				return null;
			}
			VaultClientFolder f = this;
			for ( int i = 0; i < parts.Length - 1 && f != null; i++ )
			{
				f = f._folders.Get( parts[i] );
			}
			return ( f != null ) ? f._files.Get( parts[parts.Length - 1] ) : null;
		}

		/// <summary>
		/// The folder or file at a repository path (full, or relative to this folder); null if
		/// absent. A folder wins over a file of the same name.
		/// </summary>
		public VaultClientTreeObject FindTreeObjectRecursive( string strPath )
		{
			VaultClientTreeObject ret = FindFolderRecursive( strPath );
			if ( ret == null )
			{
				ret = FindFileRecursive( strPath );
			}
			return ret;
		}

		/// <summary>
		/// The folder or file at a path of object IDs ("$/12/57", see ObjFullPath); null if absent.
		/// </summary>
		public VaultClientTreeObject FindTreeObjectRecursiveByObjPath( string strObjPath )
		{
			string[] parts = strObjPath.Replace( '\\', '/' ).Split( new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
			string[] mine = ObjFullPath.Split( new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
			if ( parts.Length < mine.Length )
			{
				return null;
			}
			for ( int i = 0; i < mine.Length; i++ )
			{
				if ( parts[i] != mine[i] )
				{
					return null;
				}
			}
			VaultClientTreeObject o = this;
			for ( int i = mine.Length; i < parts.Length && o != null; i++ )
			{
				long nID;
				VaultClientFolder f = o as VaultClientFolder;
				if ( f == null || long.TryParse( parts[i], out nID ) == false )
				{
					return null;
				}
				o = f._folders.Get( nID );
				if ( o == null )
				{
					o = f._files.Get( nID );
				}
			}
			return o;
		}

		/// <summary>
		/// The first folder with the object ID nID in this folder's tree (this folder too).
		/// </summary>
		public VaultClientFolder FindFolderRecursive( long nID )
		{
			if ( ID == nID )
			{
				return this;
			}
			foreach ( VaultClientFolder sub in _folders )
			{
				VaultClientFolder f = sub.FindFolderRecursive( nID );
				if ( f != null )
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// The first file with the object ID nID in this folder's tree.
		/// </summary>
		public VaultClientFile FindFileRecursive( long nID )
		{
			VaultClientFile ret = _files.Get( nID );
			for ( int i = 0; ret == null && i < _folders.Count; i++ )
			{
				ret = ( (VaultClientFolder)_folders[i] ).FindFileRecursive( nID );
			}
			return ret;
		}

		/// <summary>
		/// The file or folder with the object ID nID in this folder's tree, or null.
		/// </summary>
		public VaultClientTreeObject GetObjectByID( long nID )
		{
			VaultClientTreeObject ret = FindFolderRecursive( nID );
			if ( ret == null )
			{
				ret = FindFileRecursive( nID );
			}
			return ret;
		}

		/// <summary>
		/// Adds every file and folder with the object ID nID in this folder's tree: a shared
		/// object appears once for each place it is shared to.
		/// </summary>
		public void FindTreeObjectsRecursive( long nID, ref VaultClientTreeObjectColl found )
		{
			if ( found == null )
			{
				found = new VaultClientTreeObjectColl();
			}
			if ( ID == nID )
			{
				found.Add( this );
			}
			foreach ( VaultClientFile f in _files )
			{
				if ( f.ID == nID )
				{
					found.Add( f );
				}
			}
			foreach ( VaultClientFolder sub in _folders )
			{
				sub.FindTreeObjectsRecursive( nID, ref found );
			}
		}

		/// <summary>
		/// Adds the files of this folder and all folders below it, leaving out folders that
		/// tc has cloaked (tc may be null).
		/// </summary>
		public void GetFilesRecursive( TreeCache tc, ref VaultClientFileColl files )
		{
			if ( files == null )
			{
				files = new VaultClientFileColl();
			}
			if ( tc != null && tc.IsFolderCloaked( FullPath ) )
			{
				return;
			}
			files.AddRange( _files );
			foreach ( VaultClientFolder sub in _folders )
			{
				sub.GetFilesRecursive( tc, ref files );
			}
		}
	}
}
