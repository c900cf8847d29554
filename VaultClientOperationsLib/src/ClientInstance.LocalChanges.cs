using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Keeping the working folders in step with what others changed on the server: when a
	/// refresh finds that a file with a working copy was renamed or moved, or deleted, the
	/// change is kept (in the tree cache) until a get performs it on disk. Also linking files
	/// found on disk to their repository files, and one file's pending change.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// A working copy a server change concerns: the file, where it was in the repository and
		/// on disk, and (for a rename or move) where it went in the repository.
		/// </summary>
		private class PendingLocalChange
		{
			public long ID;
			public string OldRepPath;
			public string OldLocalPath;
			public string NewRepPath;

			public override string ToString()
			{
				return ID.ToString() + "\t" + OldRepPath + "\t" + OldLocalPath + ( NewRepPath != null ? "\t" + NewRepPath : string.Empty );
			}
		}

		#region Recording server changes

		/// <summary>
		/// Each file of the tree that lies in a working folder: its repository path (lower case)
		/// with its ID and its working copy's path.
		/// </summary>
		private Dictionary<string, PendingLocalChange> WorkingCopyPaths()
		{
			Dictionary<string, PendingLocalChange> ret = new Dictionary<string, PendingLocalChange>();
			if ( _treeCache != null && Repository.Root != null )
			{
				AddWorkingCopyPaths( Repository.Root, ret );
			}
			return ret;
		}

		private void AddWorkingCopyPaths( VaultClientFolder folder, Dictionary<string, PendingLocalChange> paths )
		{
			string strLocal = _treeCache.GetBestWorkingFolder( folder );
			if ( strLocal != null )
			{
				foreach ( VaultClientFile file in folder.Files )
				{
					PendingLocalChange c = new PendingLocalChange();
					c.ID = file.ID;
					c.OldRepPath = file.FullPath;
					c.OldLocalPath = Path.Combine( strLocal, file.Name );
					paths[c.OldRepPath.ToLowerInvariant()] = c;
				}
			}
			foreach ( VaultClientFolder sub in folder.Folders )
			{
				AddWorkingCopyPaths( sub, paths );
			}
		}

		/// <summary>
		/// Compares the working copies before a tree update (before) with the updated tree: a
		/// file on disk whose repository file is gone from its path is kept as a pending local
		/// deletion, or, when the file is now at one new path, as a pending namespace change.
		/// </summary>
		private void RecordPendingLocalChanges( Dictionary<string, PendingLocalChange> before )
		{
			if ( before.Count == 0 || Repository.Root == null )
			{
				return;
			}
			Dictionary<long, List<string>> newPaths = new Dictionary<long, List<string>>();
			VaultClientFileColl files = new VaultClientFileColl();
			Repository.Root.GetFilesRecursive( null, ref files );
			foreach ( VaultClientFile file in files )
			{
				if ( newPaths.ContainsKey( file.ID ) == false )
				{
					newPaths[file.ID] = new List<string>();
				}
				newPaths[file.ID].Add( file.FullPath );
			}
			List<PendingLocalChange> deletions = ReadPendingLocalChanges( _treeCache.CacheMember_PendingLocalDeletions_Filename );
			List<PendingLocalChange> moves = ReadPendingLocalChanges( _treeCache.CacheMember_PendingServerNamespaceChanges_Filename );
			int nDeletions = deletions.Count, nMoves = moves.Count;
			foreach ( PendingLocalChange c in before.Values )
			{
				List<string> paths;
				if ( newPaths.TryGetValue( c.ID, out paths ) && paths.Exists( delegate( string s ) { return SamePath( s, c.OldRepPath ); } ) )
				{
					continue;
				}
				if ( File.Exists( c.OldLocalPath ) == false )
				{
					continue;
				}
				List<string> candidates = ( paths != null ) ? paths.FindAll( delegate( string s ) { return before.ContainsKey( s.ToLowerInvariant() ) == false; } ) : new List<string>();
				if ( candidates.Count > 1 )
				{
					// a shared file renamed: each place stays in its folder
					candidates = candidates.FindAll( delegate( string s ) { return SamePath( RepositoryPath.GetFolder( s ), RepositoryPath.GetFolder( c.OldRepPath ) ); } );
				}
				if ( candidates.Count == 1 )
				{
					c.NewRepPath = candidates[0];
					moves.Add( c );
				}
				else if ( candidates.Count == 0 )
				{
					deletions.Add( c );
				}
			}
			if ( deletions.Count != nDeletions )
			{
				WritePendingLocalChanges( _treeCache.CacheMember_PendingLocalDeletions_Filename, deletions );
			}
			if ( moves.Count != nMoves )
			{
				WritePendingLocalChanges( _treeCache.CacheMember_PendingServerNamespaceChanges_Filename, moves );
			}
		}

		private static List<PendingLocalChange> ReadPendingLocalChanges( string strFile )
		{
			List<PendingLocalChange> ret = new List<PendingLocalChange>();
			if ( File.Exists( strFile ) )
			{
				foreach ( string strLine in File.ReadAllLines( strFile, Encoding.UTF8 ) )
				{
					string[] p = strLine.Split( '\t' );
					if ( p.Length >= 3 )
					{
						PendingLocalChange c = new PendingLocalChange();
						c.ID = long.Parse( p[0] );
						c.OldRepPath = p[1];
						c.OldLocalPath = p[2];
						c.NewRepPath = ( p.Length > 3 ) ? p[3] : null;
						ret.Add( c );
					}
				}
			}
			return ret;
		}

		private static void WritePendingLocalChanges( string strFile, List<PendingLocalChange> changes )
		{
			StringBuilder sb = new StringBuilder();
			foreach ( PendingLocalChange c in changes )
			{
				sb.Append( c.ToString() ).Append( '\n' );
			}
			File.WriteAllText( strFile, sb.ToString(), Encoding.UTF8 );
		}

		/// <summary>
		/// The working folder of the local folder that holds strLocalPath, and a stand-in for the
		/// file nID named as strLocalPath is, to read its baseline there.
		/// </summary>
		private WorkingFolder OldWorkingFolder( long nID, string strLocalPath, out VaultClientFile file )
		{
			file = new VaultClientFile();
			file.ID = nID;
			file.Name = Path.GetFileName( strLocalPath );
			return new WorkingFolder( _treeCache, null, Path.GetDirectoryName( strLocalPath ), _strUserLogin, UserOptions );
		}

		#endregion

		#region Performing them

		/// <summary>
		/// Moves the working copies of the files at or below strRepPath (before or after the
		/// change) that were renamed or moved on the server to their new places, with their
		/// baselines. A working copy whose new place is taken is left where it is. A file deleted
		/// since becomes a pending local deletion.
		/// </summary>
		public void PerformPendingServerNamespaceChanges( string strRepPath )
		{
			if ( HasActiveRepository == false || Repository.Root == null )
			{
				return;
			}
			List<PendingLocalChange> moves = ReadPendingLocalChanges( _treeCache.CacheMember_PendingServerNamespaceChanges_Filename );
			List<PendingLocalChange> deletions = ReadPendingLocalChanges( _treeCache.CacheMember_PendingLocalDeletions_Filename );
			List<PendingLocalChange> keep = new List<PendingLocalChange>();
			int nDeletions = deletions.Count;
			foreach ( PendingLocalChange c in moves )
			{
				VaultClientFile file = Repository.Root.FindFileRecursive( c.NewRepPath );
				if ( file == null || file.ID != c.ID )
				{
					file = Repository.Root.FindFileRecursive( c.ID );
				}
				if ( AtOrBelow( c.OldRepPath, strRepPath ) == false && ( file == null || AtOrBelow( file.FullPath, strRepPath ) == false ) )
				{
					keep.Add( c );
					continue;
				}
				if ( file == null )
				{
					c.NewRepPath = null;
					deletions.Add( c );
					continue;
				}
				string strNewLocal = GetWorkingFilename( file );
				if ( strNewLocal == null || File.Exists( c.OldLocalPath ) == false
					|| string.Compare( Path.GetFullPath( strNewLocal ), Path.GetFullPath( c.OldLocalPath ), StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					continue;
				}
				if ( File.Exists( strNewLocal ) )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, c.OldLocalPath + " was not moved to " + strNewLocal + ", which exists." ) );
					continue;
				}
				Directory.CreateDirectory( Path.GetDirectoryName( strNewLocal ) );
				File.Move( c.OldLocalPath, strNewLocal );
				VaultClientFile oldFile;
				OldWorkingFolder( c.ID, c.OldLocalPath, out oldFile ).MoveBaselineTo( GetWorkingFolder( file ), c.ID );
				string strOldFolder = Path.GetDirectoryName( c.OldLocalPath );
				if ( Directory.GetFileSystemEntries( strOldFolder ).Length == 0 )
				{
					Directory.Delete( strOldFolder );
				}
				EmitMessage( new ProgressMessage( "Moved " + c.OldLocalPath + " to " + strNewLocal ) );
				_eventEngine.fireEvent( new WorkingFileUpdatedEvent( strNewLocal ) );
			}
			WritePendingLocalChanges( _treeCache.CacheMember_PendingServerNamespaceChanges_Filename, keep );
			if ( deletions.Count != nDeletions )
			{
				WritePendingLocalChanges( _treeCache.CacheMember_PendingLocalDeletions_Filename, deletions );
			}
		}

		/// <summary>
		/// Treats the working copies at or below strRepPath whose files were deleted on the
		/// server as pdt says: RemoveWorkingCopy deletes them, RemoveWorkingCopyIfUnmodified
		/// deletes those unchanged since fetched, DoNotRemoveWorkingCopy keeps them;
		/// ON_VaultClientSettings_Silently takes the user option "DeleteLocally" (unchanged ones
		/// when that says the same). Either way their baselines are dropped. A file back at its
		/// path (undeleted) is left alone.
		/// </summary>
		public void PerformPendingLocalDeletions( string strRepPath, PerformDeletionsType pdt )
		{
			if ( HasActiveRepository == false )
			{
				return;
			}
			if ( pdt == PerformDeletionsType.ON_VaultClientSettings_Silently )
			{
				pdt = (PerformDeletionsType)UserOptions.GetInt( "DeleteLocally" );
				if ( pdt == PerformDeletionsType.ON_VaultClientSettings_Silently )
				{
					pdt = PerformDeletionsType.RemoveWorkingCopyIfUnmodified;
				}
			}
			List<PendingLocalChange> deletions = ReadPendingLocalChanges( _treeCache.CacheMember_PendingLocalDeletions_Filename );
			List<PendingLocalChange> keep = new List<PendingLocalChange>();
			foreach ( PendingLocalChange c in deletions )
			{
				if ( AtOrBelow( c.OldRepPath, strRepPath ) == false )
				{
					keep.Add( c );
					continue;
				}
				VaultClientFile now = ( Repository.Root != null ) ? Repository.Root.FindFileRecursive( c.OldRepPath ) : null;
				if ( now != null && now.ID == c.ID )
				{
					continue;
				}
				VaultClientFile oldFile;
				WorkingFolder wf = OldWorkingFolder( c.ID, c.OldLocalPath, out oldFile );
				if ( File.Exists( c.OldLocalPath ) )
				{
					bool bDelete = ( pdt == PerformDeletionsType.RemoveWorkingCopy )
						|| ( pdt == PerformDeletionsType.RemoveWorkingCopyIfUnmodified && wf.HasManagedFile( oldFile ) && wf.IsModified( oldFile ) == false );
					if ( bDelete )
					{
						File.SetAttributes( c.OldLocalPath, FileAttributes.Normal );
						File.Delete( c.OldLocalPath );
						EmitMessage( new ProgressMessage( "Deleted " + c.OldLocalPath + " (deleted from the repository)." ) );
						_eventEngine.fireEvent( new WorkingFileUpdatedEvent( c.OldLocalPath ) );
					}
					else
					{
						EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, c.OldLocalPath + " was deleted from the repository; the working copy was kept." ) );
					}
				}
				wf.RemoveBaseline( oldFile );
			}
			WritePendingLocalChanges( _treeCache.CacheMember_PendingLocalDeletions_Filename, keep );
		}

		#endregion

		#region Files on disk

		/// <summary>
		/// Links each unknown file to its repository file: one whose content is the file's
		/// current version becomes that version's working copy (Current); one that differs gets
		/// the current version, downloaded, as its baseline, so it counts as an edit of it. A
		/// file that is not on disk, not where its working folder puts it, or already managed is
		/// left alone.
		/// </summary>
		public void ResolveUnknownFiles( UnknownFile[] unknownFiles )
		{
			List<VaultClientFile> differing = new List<VaultClientFile>();
			foreach ( UnknownFile uf in unknownFiles )
			{
				WorkingFolder wf = GetWorkingFolder( uf.File );
				if ( wf == null || File.Exists( uf.DiskFilePath ) == false || wf.HasManagedFile( uf.File )
					|| string.Compare( Path.GetFullPath( wf.GetWorkingFilename( uf.File ) ), Path.GetFullPath( uf.DiskFilePath ), StringComparison.OrdinalIgnoreCase ) != 0 )
				{
					continue;
				}
				if ( new FileInfo( uf.DiskFilePath ).Length == uf.File.FileLength && new FileCRC32().GetCRC( uf.DiskFilePath ) == uf.File.FileCRC )
				{
					wf.SetBaseline( uf.File );
				}
				else
				{
					differing.Add( uf.File );
				}
			}
			if ( differing.Count > 0 )
			{
				Download( differing.ToArray(), false, delegate( VaultClientFile f ) { return null; }, delegate( VaultClientFile f, string strFetched )
				{
					WorkingFolder wf = GetWorkingFolder( f );
					wf.SetMergePending( f, strFetched );
					wf.ResolveMergeStatus( f );
				} );
			}
		}

		/// <summary>
		/// Looks at file's working copy in the local folder strLocalFolderPath again: when the
		/// user has it checked out here it gets its Modified, Unmodified or CheckedOutMissing
		/// item in the pending change set (saved; the listeners are not told). Nothing happens
		/// without a local folder.
		/// </summary>
		public void UpdateKnownChanges_File( string strLocalFolderPath, VaultClientFile file )
		{
			if ( strLocalFolderPath == null || file == null || _treeCache == null )
			{
				return;
			}
			WorkingFolder wf = new WorkingFolder( _treeCache, file.Parent, strLocalFolderPath, _strUserLogin, UserOptions );
			if ( wf.IsCheckedOutByMeOnThisMachine( file ) )
			{
				UpdateKnownChanges_File( _treeCache.ChangeSetItems, wf, file );
				_treeCache.SaveChangeSet();
			}
		}

		#endregion
	}
}
