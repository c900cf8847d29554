using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using VaultLib;

namespace VaultServiceBase
{
	/// <summary>
	/// Summary description for LogManager.
	/// </summary>
	public sealed class VaultLogManager
	{
		#region Properties
		
		public string LogFile
		{
			get
			{
				return _strLogFile;
			}
		}

		public int LogArchive
		{
			get
			{
				return _nLogArchive;
			}
		}

		public int LogLevel
		{
			get
			{
				return _nLogLevel;
			}
		}

		public bool OverwriteOnStartup
		{
			get
			{
				return _bOverwriteOnStartup;
			}
		}

		public bool UseReverseDNSForLog
		{
			get
			{
				return _bUseReverseDNSForLog;
			}
		}

		public Thread ThreadProc
		{
			get
			{
				return _t;
			}
		}

		#endregion Properties

		#region Constructors and Creation
		/// <summary>
		/// Constructor.  If bOverwriteOnStartup is true, the file will be deleted if it already exists.
		/// </summary>
		/// <param name="strLogFile"></param>
		/// <param name="nLogArchive"></param>
		/// <param name="nLogLevel"></param>
		/// <param name="bOverwriteOnStartup"></param>
		/// <param name="wi"></param>
		private VaultLogManager(string strLogFile, int nLogArchive, int nLogLevel, bool bOverwriteOnStartup, bool bUseReverseDNSForLog, WindowsIdentity wi)
		{
			_strLogFile = strLogFile;
			_nLogArchive = nLogArchive;
			_nLogLevel = nLogLevel;
			_bOverwriteOnStartup = bOverwriteOnStartup;
			_bUseReverseDNSForLog = bUseReverseDNSForLog;
			_winIdentity = wi;
		}

		/// <summary>
		/// Returns true only if the directory exists or can be created and a uniquely named probe
		/// file can be written there. Any failure yields false rather than an exception.
		/// </summary>
		public static bool CheckLogFileDirectory(string strPath)
		{
			bool bRetVal = false;
			string strFileName = null;

			try
			{
				if (!System.IO.Directory.Exists(strPath))
				{
					System.IO.Directory.CreateDirectory(strPath);
				}

				// Add a unique temp file name to the path
				strFileName = System.IO.Path.Combine(strPath, "sgv_" + System.Guid.NewGuid().ToString() + ".tst");
				// delete the file if it already exists
				if (System.IO.File.Exists(strFileName))
				{
					System.IO.File.Delete(strFileName);
				}

				// create the file and write to it
				StreamWriter sw = new StreamWriter(strFileName);
				sw.Write("HELO");
				sw.Flush();
				sw.Close();

				// if we get here then success, we can log!
				bRetVal = true;
			}
			catch(Exception)
			{
			}

			// cleanup
			try
			{
				// The probe file is removed whether or not the write succeeded; a failed delete is
				// ignored and does not change the result.
				if (strFileName != null && System.IO.File.Exists(strFileName))
				{
					System.IO.File.Delete(strFileName);
				}
			}
			catch
			{
			}
		
			return bRetVal;
		}

		/// <summary>
		/// This function lazily creates the one and only log manager.
		/// </summary>
		/// <returns></returns>
		static object lockobj = new object();
		static VaultLogManager _this = null;
		/// <summary>
		/// An empty or null path returns the current instance, which is null until a successful
		/// call has created one. Once created, later calls return the same instance and ignore
		/// their arguments.
		/// </summary>
		public static VaultLogManager CreateVaultLogManager(string strLogFile, int nLogArchive, int nLogLevel, bool bOverwriteOnStartup, bool bUseReverseDNSForLog, WindowsIdentity wi)
		{
			if (strLogFile == null || strLogFile.Length == 0) return _this; //will return null

			// Double lock
			if (_this == null)
			{
				lock(lockobj)
				{
					if (_this == null)
					{
						// multiple calls are no big deal
						bool bSuccess = CheckLogFileDirectory(System.IO.Path.GetDirectoryName(System.Environment.ExpandEnvironmentVariables(strLogFile)));
						// If the requested directory is not writable, the built-in default path is
						// tried instead. If that also fails, no instance is created and null is
						// returned.
						if (!bSuccess)
						{
							// we'll likely succeed if we make this gross assumption since
							// we've been writing logs to that location for the prior SGV Versions.
							strLogFile = NORRALIN_DEFAULT_LOGFILE;
							bSuccess = CheckLogFileDirectory(System.IO.Path.GetDirectoryName(System.Environment.ExpandEnvironmentVariables(strLogFile)));
						}
						if (bSuccess)
						{
							strLogFile = System.Environment.ExpandEnvironmentVariables(strLogFile);
							_this = new VaultLogManager(strLogFile, nLogArchive, nLogLevel, bOverwriteOnStartup, bUseReverseDNSForLog, wi);

							// The deletion happens after construction but before the logger thread
							// is started by the caller, so the first write creates a new file.
							if (bOverwriteOnStartup)
							{
								// delete the file if it already exists
								if (File.Exists(strLogFile))
								{
									try
									{
										File.Delete(strLogFile);
									}
									catch(Exception )
									{
									}
								}
							}
						}
						
					}
				}
			}

			return _this;
		}
		#endregion

		/// <summary>
		/// Strictly more than seven days; exactly seven days since creation does not count.
		/// </summary>
		private bool HasWeekPassed(VaultDateTime creationDate, VaultDateTime initialDate)
		{
			TimeSpan ts = initialDate.Subtract(creationDate);
			return (ts.TotalDays > 7);
		}

		private void CopyLog(string strNewLogName)
		{
			// be nice and don't stress out if this doesn't work.
			try
			{
				System.IO.File.Copy(_strLogFile, strNewLogName, true);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// The archive name puts the creation date in front of the file name, for example a log
		/// created 5 March 2024 named server.log becomes 240305server.log in the same directory.
		/// </summary>
		private bool DoesLogNeedArchived(VaultDateTime dtLogCreationTime, VaultDateTime dt, out string strArchivedName)
		{
			bool bRetVal = false;
			strArchivedName = null;
			string strTemp = null;

			try
			{
				// Do not use LogFile for this function!
				strTemp = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_strLogFile), dtLogCreationTime.Year.ToString().Substring(2) + dtLogCreationTime.Month.ToString().PadLeft(2, '0') + dtLogCreationTime.Day.ToString().PadLeft(2, '0') + System.IO.Path.GetFileName(_strLogFile));

				if (strTemp != null && strTemp.Length > 0)
				{
					switch(_nLogArchive)
					{
						case VAULTLOGMANAGER_LOGARCHIVE_NEVER:
							// Do nothing
							break;
						case VAULTLOGMANAGER_LOGARCHIVE_DAILY:
							// The year test covers rollover, since day 3 of the next year is
							// smaller than day 360 of the previous one.
							if (dt.DayOfYear > dtLogCreationTime.DayOfYear || dt.Year > dtLogCreationTime.Year)
							{
								bRetVal = true;
								strArchivedName = strTemp;
							}
							break;
						case VAULTLOGMANAGER_LOGARCHIVE_WEEKLY:
							// Weekly mode rolls on the first entry of any Sunday that is not the
							// creation day, or once more than seven days have passed.
							if ((dt.DayOfWeek == System.DayOfWeek.Sunday && dtLogCreationTime.DayOfYear != dt.DayOfYear) || HasWeekPassed(dtLogCreationTime, dt))
							{
								bRetVal = true;
								strArchivedName = strTemp;
							}
							break;
						case VAULTLOGMANAGER_LOGARCHIVE_MONTHLY:
							if (dt.Month > dtLogCreationTime.Month || dt.Year > dtLogCreationTime.Year)
							{
								bRetVal = true;
								strArchivedName = strTemp;
							}
							break;
						default:
							break;
					}
				}
			}
			catch(Exception)
			{
			}

			// If we should archive but the path already exists do nothing.  
			// This can happen prior to the archive time when we're in daily mode, for instance.
			return (bRetVal && !System.IO.File.Exists(strTemp));
		}

		private void WriteLogEntry(StreamWriter sw, VaultLogEntry le)
		{
			if( le != null && sw != null )
			{
				string strLine = "----{0}{1}--{2}({3})--{4}\t{5} {6}";
				string strLE = string.Format(strLine,
					le.Timestamp.ToString().PadRight(25),
					le.SessionUserLogin,
					le.SessionHostname,
					le.SessionHostAddress,
					le.SessionSSLMsg,
					le.Message,
					le.Misc
					);

				// if we get interrupted on the stream write of the string, BEG for forgiveness at the foot of the class variable
				try
				{
					sw.WriteLine(strLE);
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// The timestamp is stamped at enqueue time, not write time, so rollover decisions follow
		/// when the entry was logged.
		/// </summary>
		public void EnqueLogEntry(VaultLogEntry le)
		{
			lock(_q)
			{
				le.Timestamp = VaultDateTime.Now;
				_q.Enqueue(le);
			}
		}

		/// <summary>
		/// Level 0 passes only Error and ForcedInformation; level 1 passes everything; any other
		/// level passes nothing.
		/// </summary>
		public bool CanLoggerWriteThisType(VaultLogEntryType let)
		{
			bool bRetVal = false;

			switch(_nLogLevel)
			{
				case VAULTLOGMANAGER_LOGLEVEL_FORCEDINFORMATIONONLY:
					if (let == VaultLogEntryType.Error || let == VaultLogEntryType.ForcedInformation)
					{
						bRetVal = true;
					}
					break;
				case VAULTLOGMANAGER_LOGLEVEL_ALL:
					bRetVal = true;
					break;
			}

			return bRetVal;
		}

		public void LoggerProc()
		{
			if (_winIdentity != null)
			{
				// Wrap the WindowsIdentity in a WindowsPrincipal and then use it for impersonation.
				Thread.CurrentPrincipal = new WindowsPrincipal(_winIdentity);
				// Impersonation applies to this logger thread only, so file access uses the
				// supplied identity.
				_winIdentity.Impersonate();
			}

			try
			{
				while(!_bExitThread)
				{
					// The file is opened only when entries are waiting, and closed again after
					// each batch, so other readers can see it between batches.
					if (_q.Count > 0)
					{
						StreamWriter sw = null;
						VaultDateTime dtLogCreationTime = VaultDate.EmptyDate();
						// Check to see if the current log is archived
						try
						{
							// Check to see if the file existed before we openned it
							bool bLogFileExists = System.IO.File.Exists(_strLogFile);
							sw = new StreamWriter(_strLogFile, true); //appending to it
							FileInfo fi = new FileInfo(_strLogFile);
							dtLogCreationTime = new VaultDateTime( fi.CreationTime, VaultDateTime.LocalKind );
							if (!bLogFileExists)
							{
								// We've opened an empty file, so write the header
								sw.Close();
								// In order to roll the log at the correct interval set the creation time (especially for daily log archive)
								DateTime dtInit = System.DateTime.Now;
								// Creation time is set to midnight of today so that daily, weekly
								// and monthly checks compare whole dates rather than the exact
								// creation time.
								dtLogCreationTime = new VaultDateTime(dtInit.Year, dtInit.Month, dtInit.Day, 0, 0, 0);
								fi.CreationTime = dtLogCreationTime.GetDateTime();
								sw = new StreamWriter(_strLogFile, true); //appending to it
								sw.WriteLine(NORRALIN_FILEHEADER);
							}
						}
						catch
						{
							// if we fail, then we won't archive, that's ok.
						}

						// Write the existing Queue of logs
						VaultLogEntry le = null;
						string strTemp = null;
						try
						{
							try
							{
								while(!_bExitThread && _q.Count > 0)
								{
									lock(_q)
									{
										le = (VaultLogEntry) _q.Dequeue();
									}
									// Check to see if we need to roll the log
									if (le != null && DoesLogNeedArchived(dtLogCreationTime, le.Timestamp, out strTemp) && strTemp != null)
									{
										// 1.  Flush and close the stream
										if (sw != null)
										{
											sw.Flush();
											sw.Close();
										}
										// 2.  Copy the log as strTemp
										CopyLog(strTemp);
										// 3.  Delete the log
										try
										{
											// there may well be other log observers (VSSFileChange, for example), so open a writer and close it to "empty the log"
											sw = new StreamWriter(_strLogFile, false);
											sw.Close();
											// Set the creation date to the day the log entry was taken.  This helps in Daily Log Archive mode.
											FileInfo fi = new FileInfo(_strLogFile);
											// Midnight of the entry's own day becomes the new
											// creation date, so the next day's first entry
											// triggers the next daily roll.
											dtLogCreationTime = new VaultDateTime(le.Timestamp.Year, le.Timestamp.Month, le.Timestamp.Day, 0, 0, 0);
											fi.CreationTime = dtLogCreationTime.GetDateTime();
											// 4.  Re-open the stream
											sw = new StreamWriter(_strLogFile, true);
											// 5.  Append the header
											sw.WriteLine(NORRALIN_FILEHEADER);
										}
										catch
										{
											sw = null;
											// no worries, next time if it fails it'll be empty...again
										}
									}

									switch(_nLogLevel)
									{
										case VAULTLOGMANAGER_LOGLEVEL_FORCEDINFORMATIONONLY:
											// need the error and forced info
											if (le.Type == VaultLogEntryType.Error || le.Type == VaultLogEntryType.ForcedInformation)
											{
												WriteLogEntry(sw, le);
											}
											break;
										case VAULTLOGMANAGER_LOGLEVEL_ALL:
											WriteLogEntry(sw, le);
											break;
									}
									// Writing logs is a lowish priority process for the performance of the vault server as a whole
									Thread.Sleep(0);
								}
							}
							catch(Exception)
							{
								// Sometimes we can get an ArgumentOutOfRangeException when attempting to dequeue.
								// This is a bug: 8050.  We don't want to destroy the thread, but ignore the exception.
							}
						}
						finally
						{
							if (sw != null)
							{
								sw.Flush();
								sw.Close();
							}
						}
					}

					// About six wake-ups per second while idle.
					Thread.Sleep(167);
				}
			}
			catch
			{
				// Any escaped exception ends the loop permanently; entries still queued are not
				// written.
				_bExitThread = true;
			}
		}

		static object threadlock = new object();
		public void StartLogManagerThread()
		{
			if (_t == null)
			{
				lock(threadlock)
				{
					if (_t == null)
					{
						_t = new Thread(new ThreadStart(this.LoggerProc));
						_t.Start();
					}
				}
			}
		}

		/// <summary>
		/// Waits up to 10 × 500 ms = 5 seconds for the thread to finish before aborting it. Calling
		/// this before the thread has been started dereferences a null thread.
		/// </summary>
		public void SetExitFlag()
		{
			_bExitThread = true;

			// If we spend 5 seconds trying to join, abort the thread
			for(int i = 0; i < 10; i++)
			{
				if (_t.IsAlive == false)
				{
					break;
				}
				Thread.Sleep(500);
			}
			if (_t.IsAlive)
			{
				_t.Abort();
			}
			_t = null;
		}

		// When we keep them infinite, it's possible have outside
		// factors that will cause an infinite loop....that's bad.
		public void LogException(Exception e)
		{
			// Have this here for now in case there are no Web Users logged in currently
			VaultLoginInfo li = CurrentLoginInfo;

			Exception eTemp = e;
			int nIterations = 0;
			// At most five exceptions of the inner-exception chain are logged, each as a separate
			// Error entry.
			while(eTemp != null && nIterations++ < 5)
			{
				// We store the values because some vault code adds custom properties, like strings and cfilenames which require database hits and attribute
				// hits, but generally a stack trace doesn't pertain to our database -- it pertains to the application code.  Minor point....
				string strMessage = eTemp.ToString();
				string strStack = eTemp.StackTrace.ToString();
				EnqueLogEntry(new VaultLogEntry(VaultLogEntryType.Error, li.SessionHostname, li.SessionAddress, li.Login, li.SessionSSL, 0, strMessage, strStack));

				// Inner Exception
				eTemp = eTemp.InnerException;
			}
		}

		private static VaultLoginInfo CurrentLoginInfo
		{
			get
			{
				// Falls back to an empty login info when the current one cannot be obtained, so
				// logging still works with no web session.
				try
				{
					// This call can cause Current LoginInfo to initialize a new info.
					return VaultLoginInfo.Current;
				}
				catch
				{
				}
				return _LoginInfoNone;
			}
		}

		private static VaultLoginInfo _LoginInfoNone = new VaultLoginInfo();

		public void LogMessage(VaultLogEntryType let, string strMsg, string strMisc)
		{
			// Have this here for now in case there are no Web Users logged in currently
			VaultLoginInfo li = CurrentLoginInfo;
			EnqueLogEntry( new VaultLogEntry(let, li.SessionHostname, li.SessionAddress, li.Login, li.SessionSSL, 0, strMsg, strMisc) );
		}

		public void LogMessage(VaultLogEntryType let, string strMsg)
		{
			LogMessage(let, strMsg, String.Empty);
		}

		public void LogMessage(VaultLogEntryType let, VaultFSObject obj)
		{
			string strMsg = "VaultFSObject Name: " + obj.Name + " ID: " + obj.ID + " ObjVerID " + obj.ObjVerID + " Hash Code: " + obj.GetHashCode() + " TxModified: " + obj.TxDirectModified + " TxAction: " + obj.TxAction;
			LogMessage(let, strMsg, String.Empty);
		}

		public static VaultLogManager Instance
		{
			get
			{
				// Returns null unless the manager has been stored in application state under this
				// key.
				return (VaultLogManager) ApplicationState.Instance[VAULTSERVER_LOGMANAGER];
			}
		}

		internal const string VAULTSERVER_LOGMANAGER = "LogManager";
		private const string NORRALIN_DEFAULT_LOGFILE = "%SYSTEMROOT%\\temp\\norralin\\norralin.log";
		private const int VAULTLOGMANAGER_LOGARCHIVE_NEVER = 0;
		private const int VAULTLOGMANAGER_LOGARCHIVE_DAILY = 1;
		private const int VAULTLOGMANAGER_LOGARCHIVE_WEEKLY = 2;
		/// <summary>
		/// Monthly is 4, not 3; the archive switch matches these exact values.
		/// </summary>
		private const int VAULTLOGMANAGER_LOGARCHIVE_MONTHLY = 4;
		private const int VAULTLOGMANAGER_LOGLEVEL_FORCEDINFORMATIONONLY = 0;
		private const int VAULTLOGMANAGER_LOGLEVEL_ALL = 1;

		static readonly string NORRALIN_FILEHEADER = "# DorlaRen Vault Server";

		private string _strLogFile = NORRALIN_DEFAULT_LOGFILE;
		private bool _bUseReverseDNSForLog = true;
		private Queue _q = new Queue();
		private int _nLogArchive = 0;
		private int _nLogLevel = 0;
		private WindowsIdentity _winIdentity;
		private bool _bOverwriteOnStartup = false;
		private bool _bExitThread = false;
		private Thread _t;
	}
}
