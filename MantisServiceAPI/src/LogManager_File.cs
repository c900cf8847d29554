namespace MantisServiceAPI
{
	using System;
	using System.IO;
	using System.Diagnostics;
	using System.Security.Principal;
	using System.Runtime.InteropServices;
	using System.Threading;
	using DNLogEntry = MantisLib.DNLogEntry;
	using DNLogEntryType = MantisLib.DNLogEntryType;
	using MantisDate = MantisLib.MantisDate;

	public enum DNLogArchiveType
	{
		None = 0,
		Daily = 1,
		Weekly = 2,
		Monthly = 3
	}

	/// <summary>
	/// File logger, kept as a single instance per process by CreateDNLogManager_File. The log is
	/// copied to a dated archive and truncated when the archive rule fires.
	/// </summary>
	public sealed class DNLogManager_File : DNLogManagerBase
	{
		private static DNLogManager_File _this = null;
		private static readonly object lockobj = new object();
		private static readonly string SGDRAGNET_FILEHEADER = @"# DorlaRen Vault Professional Server";
		private string _strLogFile;
		private DNLogArchiveType _lat = DNLogArchiveType.Daily;

		/// <summary>
		/// Private construtor - only called by CreateDNLogManager_File.
		/// </summary>
		/// <param name="strLogFile"></param>
		/// <param name="ll"></param>
		/// <param name="lat"></param>
		/// <param name="bReverseDNS"></param>
		/// <param name="wi"></param>
		private DNLogManager_File( string strLogFile, DNLogLevel ll, DNLogArchiveType lat, bool bReverseDNS, WindowsIdentity wi ) : base( ll, bReverseDNS, wi )
		{
			_strLogFile = strLogFile;
			_lat = lat;
		}

		/// <summary>
		/// The complete path to the logfile
		/// </summary>
		public string LogFile
		{
			get { return _strLogFile; }
		}

		/// <summary>
		/// The current archive type for this log.
		/// </summary>
		public DNLogArchiveType LogArchiveType
		{
			get { return _lat; }
		}

		/// <summary>
		/// The default log directory for this application
		/// </summary>
		public static string DefaultLogDirectory
		{
			// Environment variables are expanded by the factory, not by this property.
			get { return @"%SYSTEMROOT%\temp\SGVaultPro"; }
		}

		/// <summary>
		/// The default log file name for this application
		/// </summary>
		public static string LogFileName
		{
			get { return @"vaultpro.log"; }
		}

		/// <summary>
		/// Ensure the LogFile directory exists and can be written to
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns></returns>
		public static bool CheckLogFileDirectory( string strPath )
		{
			bool bRetVal = false;
			string strFile = null;
			
			try
			{
				// be sure directory exists
				if ( !Directory.Exists( strPath ) )
				{
					Directory.CreateDirectory( strPath );
				}

				// A GUID file name keeps the write probe from clashing with a real file. The probe
				// is deleted afterwards whether or not the write succeeded.
				strFile = Path.Combine( strPath, "sgv_" + Guid.NewGuid().ToString() + ".tst" );

				if ( File.Exists( strFile ) )
				{
					File.Delete( strFile );
				}

				StreamWriter sw = new StreamWriter( strFile );
				sw.Write("HELO");
				sw.Flush();
				sw.Close();

				bRetVal = true;
			}
			catch( Exception e )
			{
				MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogCreateDirectoryError" ), e.Message ) );
			}

			// cleanup the ephemeral file we used to test access to the directory
			try
			{
				if ( strFile != null && File.Exists( strFile ) )
				{
					File.Delete( strFile );
				}
			}
			catch{}

		
			return bRetVal;
		}

		/// <summary>
		/// Determine whether or not logfile has past a week.
		/// </summary>
		/// <param name="creationDate"></param>
		/// <param name="initialDate"></param>
		/// <returns></returns>
		private bool HasWeekPassed( DateTime creationDate, DateTime initialDate ) 
		{
			// Steps back to the Sunday that starts the week of initialDate, with the time of day
			// kept. The week has passed only when that Sunday's midnight is more than seven days
			// after the log's creation. For example, a log created Mon 1st 00:00, checked on Wed
			// 10th, gives Sun 7th: 6 days, false.
			DateTime logTimeStample = initialDate.AddDays( ( -1 * (int) initialDate.DayOfWeek ) );
			
			DateTime currentDate = new DateTime( logTimeStample.Year, logTimeStample.Month, logTimeStample.Day, 0, 0, 0 );

			TimeSpan tsDiff = currentDate - creationDate;
			return ( tsDiff.TotalDays > 7 );
        }
		
		/// <summary>
		/// Copy the log to a new file using the specified file name.
		/// </summary>
		/// <param name="strNewLogName"></param>
		private void CopyLog( string strNewLogName ) 
		{
			try
			{
				File.Copy( _strLogFile, strNewLogName, true );
			}
			catch( Exception )
			{
				// eat it...the logger munches it up all day anyway....
			}
		}

		/// <summary>
		/// Determine whether or not the logging archive type indicates to do the archive and move at this time
		/// Set the strArchived name if you return true
		/// </summary>
		/// <param name="dtLogCreationTime"></param>
		/// <param name="dt"></param>
		/// <param name="strArchivedName"></param>
		/// <returns></returns>
		private bool DoesLogNeedArchived(DateTime dtLogCreationTime, DateTime dt, out string strArchivedName )
		{
			bool bRetVal = false;
			strArchivedName = null;
			string strArchivePath = null;
			try
			{
				// The archive name is YYMMDD from the log's creation date, followed by the log
				// file name. For example, 2 Mar 2024 with vaultpro.log gives 240302vaultpro.log,
				// in the same directory.
				strArchivePath = Path.Combine(
                    Path.GetDirectoryName( _strLogFile ),
                    dtLogCreationTime.Year.ToString().Substring( 2 )
                    + dtLogCreationTime.Month.ToString().PadLeft( 2, '0' )
                    + dtLogCreationTime.Day.ToString().PadLeft( 2, '0' ) + Path.GetFileName( _strLogFile )
                    );
				
				
				if ( strArchivePath != null && strArchivePath.Length > 0 )
				{
					switch ( _lat )
					{
						case DNLogArchiveType.None:
							{
								// nobody cares!
							}
							break;
						case DNLogArchiveType.Daily:
							{
								// A day-of-year or year comparison only: an entry timestamped
								// earlier than the creation date never triggers archiving.
								if ( dt.DayOfYear > dtLogCreationTime.DayOfYear || dt.Year > dtLogCreationTime.Year ) 
								{
									bRetVal = true;
                                    strArchivedName = strArchivePath;
								}
							}
							break;
						case DNLogArchiveType.Weekly:
							{
								// An entry stamped on a Sunday later than the creation day triggers
								// archiving. The creation date is reset to that Sunday afterwards,
								// so later entries on the same Sunday do not archive again.
								if ( ( dt.DayOfWeek == DayOfWeek.Sunday && dt.Date > dtLogCreationTime.Date ) || HasWeekPassed(dtLogCreationTime, dt) ) 
								{
									bRetVal = true;
									strArchivedName = strArchivePath;
								}
							}
							break;
						case DNLogArchiveType.Monthly:
							{
								// Month numbers are compared only within the same year. A new year
								// triggers archiving through the year test.
								if ( dt.Month > dtLogCreationTime.Month || dt.Year > dtLogCreationTime.Year ) 
								{
									bRetVal = true;
                                    strArchivedName = strArchivePath;
								}
							}
							break;
					}// switch

				}
			}
			catch( Exception )
			{
				// eat the exception.....its okay.....don't worry.......trust me....nothing will go wrong.....believe me....
			}

			return bRetVal;
		}

		/// <summary>
		/// Main object factory for file logging. 
		/// </summary>
		/// <param name="strLogFile"></param>
		/// <param name="ll"></param>
		/// <param name="lat"></param>
		/// <param name="wi"></param>
		/// <returns>the log manager object - singleton</returns>
		public static DNLogManager_File CreateDNLogManager_File(string strLogFile, DNLogLevel ll, DNLogArchiveType lat, bool bReverseDNS, bool bDeleteExisting, WindowsIdentity wi  )
		{
			// An empty path returns the existing instance, or null if none was made yet, without
			// creating a logger.
			if ( strLogFile == null || strLogFile.Length == 0 )
			{
				// fast catch if the path is null or zero - then we just won't even bother creating the logger to help with performance
				return _this;
			}

			string strFixedPath = null;
			if ( _this == null )
			{
				lock ( lockobj )
				{
					if ( _this == null )
					{
						strFixedPath = System.Environment.ExpandEnvironmentVariables( strLogFile );
						bool bRetVal = CheckLogFileDirectory( Path.GetDirectoryName( strFixedPath ) );

						// The instance is created even when the directory check failed, so later
						// opens may fail and go to the backup log.
						_this = new DNLogManager_File( strFixedPath, ll, lat, bReverseDNS, wi );

						if ( bRetVal ) // try only if we have a chance at success based on the call to CheckLogFileDirectory()
						{
							if ( bDeleteExisting )
							{
								if ( File.Exists( strFixedPath ) )
								{
									try
									{
										File.Delete( strFixedPath );
									}
									catch( Exception e )
									{
										MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogOverwriteOnStartupError" ), e.Message ) );
									}
								}
							}
						}
					}
				}
			}

			return _this;
		}

		/// <summary>
		/// Write a single log entry to a stream - formatting occurs in this method and writes a single line to the log.
		/// </summary>
		/// <param name="sw">Target stream</param>
		/// <param name="le">Log entry details</param>
		public void WriteLogEntry( StreamWriter sw, DNLogEntry le )
		{
			if ( sw == null || le == null )
				return;

			string s = "{0}-{1}-{2} {3}:{4}:{5}.{6} {7}";

			string strRetVal;
			strRetVal = string.Format( s, 
				le.Timestamp.Year, 
				le.Timestamp.Month.ToString().PadLeft(2,'0'), 
				le.Timestamp.Day.ToString().PadLeft(2,'0'), 
				le.Timestamp.Hour.ToString().PadLeft(2,'0'), 
				le.Timestamp.Minute.ToString().PadLeft(2,'0'), 
				le.Timestamp.Second.ToString().PadLeft(2,'0'), 
				le.Timestamp.Millisecond.ToString().PadLeft(3,'0'), 
				le.ToString()
				).Replace('\r', ' ').Replace('\n', ' ');

			try
			{
				sw.WriteLine( strRetVal );
			}
			catch( Exception e )
			{
				MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogStreamWriteError" ), strRetVal, MantisServiceAPI.GetExceptionErrorString( e ) ) );
			}
		}

		/// <summary>
		/// Main logging method - Processes the items in the queue. Called from the worker thread.
		/// </summary>
		protected override void ProcessQueuedItems()
		{
			StreamWriter objStream = null;
			DateTime tmLogCreate = MantisDate.EmptyDate();
			if ( _strLogFile != null )
			{
				try
				{
					// True when the file already exists; false means the
					// file is about to be created.
					bool bFileExisted = File.Exists( _strLogFile );
					objStream = new StreamWriter( _strLogFile, true );
					
					FileInfo fi = new FileInfo( _strLogFile );
					tmLogCreate = fi.CreationTime;

					// New file creation
					if ( bFileExisted == false )
					{
						// Close, delete and reopen.
						objStream.Close();

						DateTime theTime = DateTime.Now;
						// A new file's creation time is set to local midnight so the archive rules
						// compare whole days. The stream is closed first so the timestamp can be
						// set, then reopened to write the header.
						fi.CreationTime = new DateTime( theTime.Year, theTime.Month, theTime.Day, 0, 0, 0 );
						tmLogCreate = new DateTime( theTime.Year, theTime.Month, theTime.Day, 0, 0, 0 );

						objStream = new StreamWriter( _strLogFile, true );

						// write the standard logger product information
						objStream.WriteLine( SGDRAGNET_FILEHEADER );
					}
				}
				catch( Exception e )
				{
					MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogStreamOpenError" ), _strLogFile ) + " " + MantisServiceAPI.GetExceptionErrorString( e ) );
				}
			}

			DNLogEntry le = null;
			string strFileName = null;
			try
			{
				// The file is opened once per batch and closed in the finally block, so it is not
				// held open between polls.
				while ( !_bExitThread && _q.Count > 0 )
				{
					lock( _q )
					{
						le = (DNLogEntry)_q.Dequeue();
					}

					// Archiving closes the stream, copies the log to the dated name, truncates the
					// original, then sets the creation date to the entry's day. This order keeps
					// the copy complete before truncation. If the reopen fails, objStream is left
					// null and later entries are not written to the file.
					if ( le != null && DoesLogNeedArchived( tmLogCreate, le.Timestamp, out strFileName ) && strFileName != null ) 
					{
						if ( objStream != null )
						{
							objStream.Flush();
							objStream.Close();
						}

						CopyLog( strFileName );

						try
						{
							objStream = new StreamWriter( _strLogFile, false );
							objStream.Close();

							FileInfo fi = new FileInfo( _strLogFile );
							fi.CreationTime = new DateTime( le.Timestamp.Year, le.Timestamp.Month, le.Timestamp.Day, 0, 0, 0 );
							tmLogCreate = new DateTime( le.Timestamp.Year, le.Timestamp.Month, le.Timestamp.Day, 0, 0, 0 );

							objStream = new StreamWriter( _strLogFile, true );
							objStream.WriteLine( SGDRAGNET_FILEHEADER );
						}
						catch( Exception e )
						{
							objStream = null;
							MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogStreamOpenError" ), _strLogFile ) + " " + MantisServiceAPI.GetExceptionErrorString( e ) );
						}
					}
				
					switch ( _ll )
					{
						case DNLogLevel.Quiet:
							{
								// errors and information only
								if ( le.Type == DNLogEntryType.Error || le.Type == DNLogEntryType.Informational )
								{
									WriteLogEntry( objStream, le );
								}
							}
							break;
						case DNLogLevel.Warning:
							{
								// errors and information, warnings but no debug stuff
								if ( le.Type == DNLogEntryType.Error || le.Type == DNLogEntryType.Informational || le.Type == DNLogEntryType.Warning )
								{
									WriteLogEntry( objStream, le );
								}
							}
							break;
						case DNLogLevel.Debug:
							{
								// errors, information, warnings and debug
								WriteLogEntry( objStream, le );
							}
							break;
					}
					// Yields the processor between entries so a long backlog does not starve other
					// threads.
					Thread.Sleep( 0 );
				}
			}
			finally
			{
				// write the rest of the log out to disk and close it
				if ( objStream != null )
				{
					objStream.Flush();
					objStream.Close();
				}
			}
		}
	}
}
