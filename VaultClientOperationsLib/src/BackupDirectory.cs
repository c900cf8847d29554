using System;
using System.Collections;
using System.IO;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The backups of one file in a backup folder. Once ActivateWatcher is called, Created
	/// and Deleted tell whether backups came or went since the last GetChanges.
	/// </summary>
	public class BackupDirectory : IDisposable
	{
		private string _strLocation;
		private VaultClientFile _file;
		private FileSystemWatcher _watcher = null;
		private volatile bool _bCreated = false;
		private volatile bool _bDeleted = false;

		public BackupDirectory( string strLocation, VaultClientFile file )
		{
			_strLocation = ( strLocation != null ) ? strLocation : string.Empty;
			_file = file;
		}

		/// <summary>True when a backup appeared since the watcher started or the last GetChanges.</summary>
		public bool Created
		{
			get { return _bCreated; }
		}

		/// <summary>True when a backup went away since the watcher started or the last GetChanges.</summary>
		public bool Deleted
		{
			get { return _bDeleted; }
		}

		/// <summary>
		/// The file's backups in the folder, oldest first (none when the folder is missing).
		/// </summary>
		public BackupFile[] GetBackupFiles()
		{
			ArrayList list = new ArrayList();
			if ( _strLocation.Length > 0 && Directory.Exists( _strLocation ) )
			{
				string[] paths = Directory.GetFiles( _strLocation, _file.Name + ".*" );
				Array.Sort( paths, StringComparer.OrdinalIgnoreCase );
				foreach ( string strPath in paths )
				{
					BackupFile bf = BackupFile.FromPath( strPath, _file );
					if ( bf != null && string.Compare( bf.Filename, _file.Name, StringComparison.OrdinalIgnoreCase ) == 0 )
					{
						list.Add( bf );
					}
				}
			}
			return (BackupFile[])list.ToArray( typeof( BackupFile ) );
		}

		/// <summary>
		/// Compares the backups the caller shows (existing) with those on disk: newAdds gets
		/// the new ones, deletes the gone ones. Clears Created and Deleted.
		/// </summary>
		public void GetChanges( ArrayList existing, ref ArrayList newAdds, ref ArrayList deletes )
		{
			_bCreated = _bDeleted = false;
			BackupFile[] onDisk = GetBackupFiles();
			foreach ( BackupFile bf in onDisk )
			{
				if ( existing.Contains( bf ) == false )
				{
					newAdds.Add( bf );
				}
			}
			foreach ( BackupFile bf in existing )
			{
				if ( Array.IndexOf( onDisk, bf ) < 0 )
				{
					deletes.Add( bf );
				}
			}
		}

		/// <summary>
		/// Starts watching the folder for the file's backups.
		/// </summary>
		public void ActivateWatcher()
		{
			if ( _watcher == null && Directory.Exists( _strLocation ) )
			{
				_watcher = new FileSystemWatcher( _strLocation, _file.Name + ".*" );
				_watcher.Created += delegate { _bCreated = true; };
				_watcher.Deleted += delegate { _bDeleted = true; };
				_watcher.EnableRaisingEvents = true;
			}
		}

		public void Dispose()
		{
			if ( _watcher != null )
			{
				_watcher.Dispose();
				_watcher = null;
			}
		}
	}
}
