using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A repository folder's local folder and what the client knows about each file it
	/// fetched there: the baseline, i.e. the version fetched with its length and CRC and the
	/// time the file had on disk right after. These records and a copy of each baseline are
	/// kept in the tree cache (below HiddenFolderName), or with the local setting
	/// BaselinesInWorkingFolder in the working folder's own HiddenFolderName folder, for
	/// diffs and merges. A file is modified when its length differs from the baseline's, or
	/// its time differs and, where the user options compare CRCs, its CRC does too.
	/// </summary>
	public class WorkingFolder
	{
		/// <summary>The folder in the tree cache (or in a working folder) that holds the baselines.</summary>
		public const string HiddenFolderName = "_sgvault";

		/// <summary>The folder in a working folder that holds backups of replaced files.</summary>
		public const string BackupFolderName = "_sgbak";

		private const string STATE_FILENAME = "state.txt";

		/// <summary>
		/// What the client recorded about one file of the folder.
		/// </summary>
		private class Baseline
		{
			public long ObjVerID;
			public long Version;
			public long Length;
			public uint CRC;
			public long WriteTimeUtcTicks;
			public bool MergePending;
		}

		private TreeCache _tc;
		private VaultClientFolder _folder;
		private string _strLocalFolderPath;
		private string _strUserLogin;
		private string _strStatePath;
		private Dictionary<long, Baseline> _baselines = new Dictionary<long, Baseline>();
		private UserOptions _uo;
		private DateTime _dtLastGhostFolderUpdate = DateTime.MinValue;

		/// <summary>
		/// The working folder strLocalFolderPath of folder, for the user strUserLogin (whose
		/// check outs count as "mine"), treated as the user options uo say; its saved baselines
		/// are read back from tc, or from the working folder (BaselinesInWorkingFolder).
		/// </summary>
		public WorkingFolder( TreeCache tc, VaultClientFolder folder, string strLocalFolderPath, string strUserLogin, UserOptions uo )
		{
			_tc = tc;
			_folder = folder;
			_strLocalFolderPath = strLocalFolderPath;
			_strUserLogin = ( strUserLogin != null ) ? strUserLogin : string.Empty;
			_uo = uo;
			_strStatePath = LocalSettings.GetBool( "BaselinesInWorkingFolder" ) ? Path.Combine( strLocalFolderPath, HiddenFolderName )
				: Path.Combine( Path.Combine( tc.LocalStoragePath, HiddenFolderName ), KeyOf( strLocalFolderPath ) );
			// records and baselines kept before the setting was switched move to where it says
			string strOtherPath = LocalSettings.GetBool( "BaselinesInWorkingFolder" ) ? Path.Combine( Path.Combine( tc.LocalStoragePath, HiddenFolderName ), KeyOf( strLocalFolderPath ) )
				: Path.Combine( strLocalFolderPath, HiddenFolderName );
			if ( File.Exists( Path.Combine( _strStatePath, STATE_FILENAME ) ) == false && File.Exists( Path.Combine( strOtherPath, STATE_FILENAME ) ) )
			{
				Directory.CreateDirectory( _strStatePath );
				foreach ( string strFile in Directory.GetFiles( strOtherPath ) )
				{
					File.Move( strFile, Path.Combine( _strStatePath, Path.GetFileName( strFile ) ) );
				}
				Directory.Delete( strOtherPath );
			}
			Load();
		}

		/// <summary>
		/// A file name for a local folder: the MD5 of its lower-case full path, in hex.
		/// </summary>
		private static string KeyOf( string strLocalFolderPath )
		{
			string strPath = Path.GetFullPath( strLocalFolderPath ).TrimEnd( Path.DirectorySeparatorChar ).ToLowerInvariant();
			using ( MD5 md5 = MD5.Create() )
			{
				byte[] hash = md5.ComputeHash( Encoding.UTF8.GetBytes( strPath ) );
				return BitConverter.ToString( hash ).Replace( "-", string.Empty );
			}
		}

		private void Load()
		{
			string strFile = Path.Combine( _strStatePath, STATE_FILENAME );
			if ( File.Exists( strFile ) )
			{
				foreach ( string strLine in File.ReadAllLines( strFile ) )
				{
					string[] p = strLine.Split( '\t' );
					if ( p.Length == 7 )
					{
						Baseline b = new Baseline();
						b.ObjVerID = long.Parse( p[1] );
						b.Version = long.Parse( p[2] );
						b.Length = long.Parse( p[3] );
						b.CRC = uint.Parse( p[4] );
						b.WriteTimeUtcTicks = long.Parse( p[5] );
						b.MergePending = p[6] == "1";
						_baselines[long.Parse( p[0] )] = b;
					}
				}
			}
		}

		private void Save()
		{
			Directory.CreateDirectory( _strStatePath );
			StringBuilder sb = new StringBuilder();
			foreach ( KeyValuePair<long, Baseline> kv in _baselines )
			{
				Baseline b = kv.Value;
				sb.AppendFormat( "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\n", kv.Key, b.ObjVerID, b.Version, b.Length, b.CRC, b.WriteTimeUtcTicks, b.MergePending ? "1" : "0" );
			}
			File.WriteAllText( Path.Combine( _strStatePath, STATE_FILENAME ), sb.ToString() );
		}

		/// <summary>The repository folder.</summary>
		public VaultClientFolder Folder
		{
			get { return _folder; }
		}

		/// <summary>True when the file's working copy is on disk in the local folder.</summary>
		public bool Exists( VaultClientFile file )
		{
			return File.Exists( GetWorkingFilename( file ) );
		}

		/// <summary>When the folder's ghosts (local items the repository lacks) were last listed.</summary>
		public DateTime LastGhostFolderUpdate
		{
			get { return _dtLastGhostFolderUpdate; }
			set { _dtLastGhostFolderUpdate = value; }
		}

		/// <summary>The local folder.</summary>
		public string GetLocalFolderPath()
		{
			return _strLocalFolderPath;
		}

		/// <summary>
		/// The local folder of a working folder (null for none), where a caller wants the
		/// folder's path.
		/// </summary>
		public static implicit operator string( WorkingFolder wf )
		{
			return ( (object)wf != null ) ? wf._strLocalFolderPath : null;
		}

		/// <summary>Where the file is (or would be) in the local folder.</summary>
		public string GetWorkingFilename( VaultClientFile file )
		{
			return Path.Combine( _strLocalFolderPath, file.Name );
		}

		/// <summary>Where the baseline copy of a version of a file is kept.</summary>
		public string GetBaselineFilename( long nFileID, long nObjVerID )
		{
			return Path.Combine( _strStatePath, nFileID.ToString() + "_" + nObjVerID.ToString() );
		}

		/// <summary>True when the client fetched the file here (it has a baseline).</summary>
		public bool HasManagedFile( VaultClientFile file )
		{
			return _baselines.ContainsKey( file.ID );
		}

		/// <summary>The object version ID of the file's baseline; 0 when it has none.</summary>
		public long GetBaselineVersion( VaultClientFile file )
		{
			Baseline b;
			return _baselines.TryGetValue( file.ID, out b ) ? b.ObjVerID : 0;
		}

		/// <summary>The version number of the file's baseline; 0 when it has none.</summary>
		public long GetDisplayVersion( VaultClientFile file )
		{
			Baseline b;
			return _baselines.TryGetValue( file.ID, out b ) ? b.Version : 0;
		}

		/// <summary>
		/// Records the file now on disk as the baseline of the file's current version (after
		/// a get wrote it) and keeps a copy of it.
		/// </summary>
		public void SetBaseline( VaultClientFile file )
		{
			string strDisk = GetWorkingFilename( file );
			FileInfo fi = new FileInfo( strDisk );
			Baseline b = new Baseline();
			b.ObjVerID = file.ObjVerID;
			b.Version = file.Version;
			b.Length = fi.Length;
			b.CRC = new FileCRC32().GetCRC( strDisk );
			b.WriteTimeUtcTicks = fi.LastWriteTimeUtc.Ticks;
			b.MergePending = false;
			RemoveBaselineCopies( file.ID );
			_baselines[file.ID] = b;
			Directory.CreateDirectory( _strStatePath );
			File.Copy( strDisk, GetBaselineFilename( file.ID, file.ObjVerID ), true );
			Save();
		}

		/// <summary>
		/// Records that a get brought down the file's latest version (kept in
		/// strLatestCopy) but kept the modified working file: the merge waits for the user.
		/// </summary>
		public void SetMergePending( VaultClientFile file, string strLatestCopy )
		{
			Directory.CreateDirectory( _strStatePath );
			File.Copy( strLatestCopy, GetBaselineFilename( file.ID, file.ObjVerID ), true );
			Baseline b;
			if ( _baselines.TryGetValue( file.ID, out b ) )
			{
				b.MergePending = true;
				Save();
			}
		}

		/// <summary>
		/// Forgets the file's baseline (the file left the working folder).
		/// </summary>
		public void RemoveBaseline( VaultClientFile file )
		{
			RemoveBaselineCopies( file.ID );
			if ( _baselines.Remove( file.ID ) )
			{
				Save();
			}
		}

		/// <summary>
		/// Hands the baseline of the file nFileID (its record and kept copies) to wfTarget,
		/// after the file's working copy was moved into wfTarget's local folder. Returns false
		/// when this folder has no baseline of it.
		/// </summary>
		public bool MoveBaselineTo( WorkingFolder wfTarget, long nFileID )
		{
			Baseline b;
			if ( wfTarget == null || _baselines.TryGetValue( nFileID, out b ) == false )
			{
				return false;
			}
			if ( string.Compare( wfTarget._strStatePath, _strStatePath, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return true;
			}
			Directory.CreateDirectory( wfTarget._strStatePath );
			foreach ( string strCopy in Directory.GetFiles( _strStatePath, nFileID.ToString() + "_*" ) )
			{
				File.Copy( strCopy, Path.Combine( wfTarget._strStatePath, Path.GetFileName( strCopy ) ), true );
			}
			wfTarget._baselines[nFileID] = b;
			wfTarget.Save();
			RemoveBaselineCopies( nFileID );
			_baselines.Remove( nFileID );
			Save();
			return true;
		}

		private void RemoveBaselineCopies( long nFileID )
		{
			if ( Directory.Exists( _strStatePath ) )
			{
				foreach ( string strCopy in Directory.GetFiles( _strStatePath, nFileID.ToString() + "_*" ) )
				{
					File.Delete( strCopy );
				}
			}
		}

		/// <summary>
		/// True when the working file differs from its baseline: another length, or another
		/// time and, with the user option DetectModifiedFilesWithCRCs for a file smaller than
		/// MaximumSizeForCRCs (when MaximumSizeForCRCsEnabled), another CRC. A file without
		/// baseline or not on disk is not modified.
		/// </summary>
		public bool IsModified( VaultClientFile file )
		{
			Baseline b;
			FileInfo fi = new FileInfo( GetWorkingFilename( file ) );
			if ( _baselines.TryGetValue( file.ID, out b ) == false || fi.Exists == false )
			{
				return false;
			}
			if ( fi.Length != b.Length )
			{
				return true;
			}
			if ( fi.LastWriteTimeUtc.Ticks == b.WriteTimeUtcTicks )
			{
				return false;
			}
			long nUnit = ( _uo.GetString( "MaximumSizeForCRCsUnits" ) == "GB" ) ? 1L << 30 : ( _uo.GetString( "MaximumSizeForCRCsUnits" ) == "MB" ) ? 1L << 20 : 1L << 10;
			if ( _uo.GetBool( "DetectModifiedFilesWithCRCs" ) == false || ( _uo.GetBool( "MaximumSizeForCRCsEnabled" ) && fi.Length >= _uo.GetInt( "MaximumSizeForCRCs" ) * nUnit ) )
			{
				return true;
			}
			return new FileCRC32().GetCRC( fi.FullName ) != b.CRC;
		}

		private VaultClientCheckOutUser MyCheckOut( VaultClientFile file, bool bThisMachine )
		{
			VaultClientCheckOutItem item = _tc.CheckOuts.FindByID( file.ID );
			if ( item != null )
			{
				foreach ( VaultClientCheckOutUser u in item.CheckOutUsers )
				{
					if ( string.Compare( u.Name, _strUserLogin, StringComparison.OrdinalIgnoreCase ) == 0
						&& ( bThisMachine == false || string.Compare( u.Hostname, Environment.MachineName, StringComparison.OrdinalIgnoreCase ) == 0 ) )
					{
						return u;
					}
				}
			}
			return null;
		}

		/// <summary>True when the user has the file checked out on this machine.</summary>
		public bool IsCheckedOutByMeOnThisMachine( VaultClientFile file )
		{
			return MyCheckOut( file, true ) != null;
		}

		/// <summary>True when the user has the file checked out on any machine.</summary>
		public bool IsCheckedOutByMeOnAnyMachine( VaultClientFile file )
		{
			return MyCheckOut( file, false ) != null;
		}

		/// <summary>
		/// The file's status from its baseline and the file on disk:
		/// not on disk: Missing (fetched before) or NotInWorkingFolder; on disk without a
		/// baseline: NotManaged; a get left a merge to do: Merged; unmodified: Current (or
		/// FileCheckedOut when checked out here) if the baseline is the latest version, else
		/// LatestNotInWorkingFolder; modified on the latest version: FileModified when checked
		/// out here, NotLatestRenegade when not; modified on an older version: Conflict when
		/// checked out here, NotLatestChanged when not.
		/// </summary>
		public WorkingFolderFileStatus GetStatus( VaultClientFile file )
		{
			Baseline b;
			bool bHasBaseline = _baselines.TryGetValue( file.ID, out b );
			if ( File.Exists( GetWorkingFilename( file ) ) == false )
			{
				return bHasBaseline ? WorkingFolderFileStatus.Missing : WorkingFolderFileStatus.NotInWorkingFolder;
			}
			if ( bHasBaseline == false )
			{
				return WorkingFolderFileStatus.NotManaged;
			}
			if ( b.MergePending )
			{
				return WorkingFolderFileStatus.Merged;
			}
			bool bLatest = ( b.ObjVerID == file.ObjVerID );
			bool bCheckedOut = IsCheckedOutByMeOnThisMachine( file );
			if ( IsModified( file ) == false )
			{
				if ( bLatest == false )
				{
					return WorkingFolderFileStatus.LatestNotInWorkingFolder;
				}
				return bCheckedOut ? WorkingFolderFileStatus.FileCheckedOut : WorkingFolderFileStatus.Current;
			}
			if ( bLatest )
			{
				return bCheckedOut ? WorkingFolderFileStatus.FileModified : WorkingFolderFileStatus.NotLatestRenegade;
			}
			return bCheckedOut ? WorkingFolderFileStatus.Conflict : WorkingFolderFileStatus.NotLatestChanged;
		}

		/// <summary>
		/// True when the latest version (nObjVerID) of the file nFileID is kept locally, so
		/// its merge can be resolved without the server.
		/// </summary>
		public bool CanResolveMergeStatus( long nFileID, long nObjVerID )
		{
			return File.Exists( GetBaselineFilename( nFileID, nObjVerID ) );
		}

		/// <summary>
		/// The user merged the file by hand: its baseline becomes the latest version (whose
		/// copy must be kept, see CanResolveMergeStatus), so the working file counts as an
		/// edit of the latest version.
		/// </summary>
		public void ResolveMergeStatus( VaultClientFile file )
		{
			string strLatest = GetBaselineFilename( file.ID, file.ObjVerID );
			if ( File.Exists( strLatest ) == false )
			{
				throw new FileNotFoundException( "The latest version of " + file.FullPath + " has not been retrieved.", strLatest );
			}
			FileInfo fi = new FileInfo( strLatest );
			Baseline b = new Baseline();
			b.ObjVerID = file.ObjVerID;
			b.Version = file.Version;
			b.Length = fi.Length;
			b.CRC = new FileCRC32().GetCRC( strLatest );
			b.WriteTimeUtcTicks = 0;
			b.MergePending = false;
			foreach ( string strCopy in Directory.GetFiles( _strStatePath, file.ID.ToString() + "_*" ) )
			{
				if ( string.Compare( strCopy, strLatest, StringComparison.OrdinalIgnoreCase ) != 0 )
				{
					File.Delete( strCopy );
				}
			}
			_baselines[file.ID] = b;
			Save();
		}

		/// <summary>
		/// Puts a version of file fetched from the server (in strFetchedPath, its content for
		/// file's current version) into the working folder. A working file that was modified
		/// (or that is not managed and differs) is kept with SkipFileIfModified; with None it is
		/// kept too and, when the fetched version is newer than its baseline, the merge is left
		/// to the user (Merged); with OverWrite it is replaced, backed up first (see BackupFile)
		/// with the user option MakeBackups, the oldest backups going beyond BackupsToKeep with
		/// LimitBackups.
		/// A replaced file gets the time sftt names and the writability mwt names, and becomes
		/// the baseline. Returns true when the working file was replaced.
		/// </summary>
		public bool PlaceFetchedFile( VaultClientFile file, string strFetchedPath, MakeWritableType mwt, SetFileTimeType sftt, MergeType mt )
		{
			string strDisk = GetWorkingFilename( file );
			if ( File.Exists( strDisk ) )
			{
				bool bChanged = HasManagedFile( file ) ? IsModified( file ) : new FileCRC32().GetCRC( strDisk ) != new FileCRC32().GetCRC( strFetchedPath );
				if ( bChanged )
				{
					if ( mt == MergeType.SkipFileIfModified )
					{
						return false;
					}
					if ( mt != MergeType.OverWrite )
					{
						if ( HasManagedFile( file ) && GetBaselineVersion( file ) != file.ObjVerID )
						{
							SetMergePending( file, strFetchedPath );
						}
						return false;
					}
					if ( _uo.GetBool( "MakeBackups" ) )
					{
						string strBackups = BackupFile.GetBackupLocation( this, file );
						BackupFile.MakeBackup( file, strDisk, GetDisplayVersion( file ), strBackups );
						BackupFile[] backups = new BackupDirectory( strBackups, file ).GetBackupFiles();
						for ( int i = 0; _uo.GetBool( "LimitBackups" ) && i < backups.Length - _uo.GetInt( "BackupsToKeep" ); i++ )
						{
							backups[i].DeleteBackup();
						}
					}
				}
				File.SetAttributes( strDisk, FileAttributes.Normal );
			}
			else
			{
				Directory.CreateDirectory( _strLocalFolderPath );
			}
			File.Copy( strFetchedPath, strDisk, true );
			VaultDateTime dt = null;
			switch ( sftt )
			{
				case SetFileTimeType.Current:
					dt = VaultDateTime.Now;
					break;
				case SetFileTimeType.Modification:
					dt = file.ModifiedDate;
					break;
				case SetFileTimeType.CheckIn:
					dt = file.TxDate;
					break;
			}
			if ( dt != null )
			{
				File.SetLastWriteTime( strDisk, dt.GetDateTime() );
			}
			SetBaseline( file );
			MakeWritable( file, mwt );
			return true;
		}

		/// <summary>
		/// Sets the working file's read-only attribute as mwt says: Off leaves it read-only
		/// unless the user has it checked out; If_Not_Exclusive makes it writable unless
		/// another user holds an exclusive lock; CleanOnly and Files make it writable.
		/// </summary>
		public void MakeWritable( VaultClientFile file, MakeWritableType mwt )
		{
			string strDisk = GetWorkingFilename( file );
			if ( File.Exists( strDisk ) == false )
			{
				return;
			}
			bool bWritable;
			switch ( mwt )
			{
				case MakeWritableType.Off:
					bWritable = IsCheckedOutByMeOnAnyMachine( file );
					break;
				case MakeWritableType.If_Not_Exclusive:
					bWritable = true;
					VaultClientCheckOutItem item = _tc.CheckOuts.FindByID( file.ID );
					if ( item != null )
					{
						foreach ( VaultClientCheckOutUser u in item.CheckOutUsers )
						{
							if ( u.LockType == VaultClientFile.EXCLUSIVE_LOCK && string.Compare( u.Name, _strUserLogin, StringComparison.OrdinalIgnoreCase ) != 0 )
							{
								bWritable = false;
							}
						}
					}
					break;
				default:
					bWritable = true;
					break;
			}
			FileAttributes attr = File.GetAttributes( strDisk );
			File.SetAttributes( strDisk, bWritable ? ( attr & ~FileAttributes.ReadOnly ) : ( attr | FileAttributes.ReadOnly ) );
		}
	}
}
