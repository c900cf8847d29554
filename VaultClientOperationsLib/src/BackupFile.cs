using System;
using System.Globalization;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A copy of a modified working file that a get replaced, kept in the backup folder as
	/// "name.yyyyMMdd-HHmmss.vN.bak" (N the version the edit was based on).
	/// </summary>
	public class BackupFile
	{
		private const string DATE_FORMAT = "yyyyMMdd-HHmmss";
		private const string SUFFIX = ".bak";

		private string _strDiskPath;
		private string _strFilename;
		private DateTime _dtCreated;
		private long _nVersion;
		private VaultClientFile _file;

		/// <summary>
		/// The backup at strDiskPath of file; null when the name is not a backup's.
		/// </summary>
		public static BackupFile FromPath( string strDiskPath, VaultClientFile file )
		{
			string strName = Path.GetFileName( strDiskPath );
			if ( strName.EndsWith( SUFFIX, StringComparison.OrdinalIgnoreCase ) == false )
			{
				return null;
			}
			string[] parts = strName.Substring( 0, strName.Length - SUFFIX.Length ).Split( '.' );
			DateTime dt;
			long nVersion;
			if ( parts.Length < 3 || parts[parts.Length - 1].StartsWith( "v" ) == false
				|| long.TryParse( parts[parts.Length - 1].Substring( 1 ), out nVersion ) == false
				|| DateTime.TryParseExact( parts[parts.Length - 2], DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt ) == false )
			{
				return null;
			}
			BackupFile bf = new BackupFile();
			bf._strDiskPath = strDiskPath;
			bf._strFilename = string.Join( ".", parts, 0, parts.Length - 2 );
			bf._dtCreated = dt;
			bf._nVersion = nVersion;
			bf._file = file;
			return bf;
		}

		/// <summary>
		/// Where the backups of file go: the working folder's BackupFolderName folder, or, when
		/// the local setting BackupFilesInWorkingFolder is off, the BackupLocation setting's
		/// folder with the file's repository folder below it.
		/// </summary>
		public static string GetBackupLocation( WorkingFolder wf, VaultClientFile file )
		{
			if ( LocalSettings.GetBool( "BackupFilesInWorkingFolder" ) || LocalSettings.GetString( "BackupLocation" ).Length == 0 )
			{
				return Path.Combine( wf.GetLocalFolderPath(), WorkingFolder.BackupFolderName );
			}
			string strRepFolder = RepositoryPath.GetFolder( file.FullPath ).TrimStart( '$' ).TrimStart( '/' ).Replace( '/', Path.DirectorySeparatorChar );
			return Path.Combine( LocalSettings.GetString( "BackupLocation" ), strRepFolder );
		}

		/// <summary>
		/// Copies strDiskFile into strBackupFolder as a backup of file based on nVersion.
		/// </summary>
		public static BackupFile MakeBackup( VaultClientFile file, string strDiskFile, long nVersion, string strBackupFolder )
		{
			Directory.CreateDirectory( strBackupFolder );
			string strPath = Path.Combine( strBackupFolder, string.Format( "{0}.{1}.v{2}{3}", file.Name, DateTime.Now.ToString( DATE_FORMAT, CultureInfo.InvariantCulture ), nVersion, SUFFIX ) );
			File.Copy( strDiskFile, strPath, true );
			return FromPath( strPath, file );
		}

		/// <summary>Where the backup is.</summary>
		public string DiskPath
		{
			get { return _strDiskPath; }
		}

		/// <summary>The name of the file that was backed up.</summary>
		public string Filename
		{
			get { return _strFilename; }
		}

		/// <summary>The name of the file that was backed up (as Filename).</summary>
		public string Name
		{
			get { return _strFilename; }
		}

		/// <summary>
		/// True when the backed up edit was based on a known version (the working folder had a
		/// baseline for the file when the backup was made), so a restore can be compared with it.
		/// </summary>
		public bool HasBaselineVersion
		{
			get { return _nVersion > 0; }
		}

		/// <summary>When the backup was made, as text.</summary>
		public string DisplayDate
		{
			get { return _dtCreated.ToString( CultureInfo.CurrentCulture ); }
		}

		/// <summary>The version the backed up edit was based on, as text.</summary>
		public string DisplayVersion
		{
			get { return _nVersion.ToString(); }
		}

		/// <summary>Removes the backup.</summary>
		public void DeleteBackup()
		{
			File.SetAttributes( _strDiskPath, FileAttributes.Normal );
			File.Delete( _strDiskPath );
		}

		/// <summary>
		/// Copies the backup over the file's working copy (the working copy then shows as
		/// modified).
		/// </summary>
		public void RestoreBackup( ClientInstance ci )
		{
			string strWorking = ci.GetWorkingFilename( _file );
			if ( strWorking == null )
			{
				throw new InvalidOperationException( _file.FullPath + " has no working folder." );
			}
			if ( File.Exists( strWorking ) )
			{
				File.SetAttributes( strWorking, FileAttributes.Normal );
			}
			File.Copy( _strDiskPath, strWorking, true );
		}

		public override bool Equals( object obj )
		{
			BackupFile other = obj as BackupFile;
			return other != null && string.Compare( other._strDiskPath, _strDiskPath, StringComparison.OrdinalIgnoreCase ) == 0;
		}

		public override int GetHashCode()
		{
			return _strDiskPath.ToLowerInvariant().GetHashCode();
		}
	}
}
