using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

using MantisLib;
using MantisSQLService;
using VaultLib;
using VaultPluginLib;
using MSS = MantisSQLService.MantisSQLService;

namespace MantisServiceAPI
{
	/// <summary>
	/// The Fortress service API: every call opens its own connection to the work-item database,
	/// runs the MantisSQLService call(s) behind it and closes the connection again. Failures are
	/// logged and returned as result codes (0 is success); nothing is thrown to the web pages.
	/// Settings come from the application's appSettings (see MantisServiceDefine) and are read
	/// once, on the first call.
	/// </summary>
	public sealed partial class MantisServiceAPI
	{
		#region Fields

		/// <summary>
		/// Result of a call that failed before or outside the database (connection, exception).
		/// </summary>
		public const int kiErr_GeneralFail = (int)MantisErrorClass.ERROR_MAIN_OTHER;

		private const string BACKUPLOG_FILENAME = "sgdragnet_backup.log";

		private delegate int MantisDbCall(MantisSqlConn conn);

		private static readonly object _lockInit = new object();
		private static bool _bInitialized = false;
		private static readonly HybridDictionary _hdKeywordDelimiters = new HybridDictionary();
		private static readonly object _lockBackupLog = new object();

		/// <summary>
		/// The procedure and parameter names of MantisSQLService. Lookups ignore case: the code asks
		/// for both ErrValParam and ErrvalParam, and resource names cannot differ only in case.
		/// </summary>
		private static readonly ResourceManager _rmDB = CreateDbResourceManager();

		#endregion

		private MantisServiceAPI() {}

		#region Settings and connections

		/// <summary>
		/// The cache of settings shared by all calls, filled from appSettings on first use.
		/// </summary>
		private static MantisServiceAPICache Cache
		{
			get
			{
				MantisServiceAPICache cache = MantisServiceAPICache.CreateMantisServiceAPICache();
				if (!_bInitialized)
				{
					lock (_lockInit)
					{
						if (!_bInitialized)
						{
							_bInitialized = true;
							Initialize(cache, ConfigurationManager.AppSettings);
						}
					}
				}
				return cache;
			}
		}

		/// <summary>
		/// Reads the connection strings, command timeout, security token and log settings. A
		/// setting that is missing or unreadable keeps its default (no log file, timeout 600).
		/// </summary>
		private static void Initialize(MantisServiceAPICache cache, NameValueCollection nvc)
		{
			cache.ConnectStringReaderWIT = new WebConfigConnectString(nvc[MantisServiceDefine.ConnectStringRes]);
			cache.ConnectStringReaderMaster = new WebConfigConnectString(nvc[MantisServiceDefine.ConnectStringMasterDbRes]);

			int nTimeout;
			if (int.TryParse(nvc[MantisServiceDefine.SqlCommandTimeoutRes], out nTimeout) && nTimeout > 0)
			{
				cache.SqlCommandTimeout = nTimeout;
			}

			string strToken = nvc[MantisServiceDefine.SecurityTokenRes];
			if (!string.IsNullOrEmpty(strToken))
			{
				try
				{
					cache.SecurityToken = new Guid(strToken);
				}
				catch (FormatException)
				{
					WriteToBackupLog("The SecurityToken setting is not a GUID; Vault trigger events carry no token.");
				}
			}

			string strLogDir = nvc["LogDirectory"];
			if (strLogDir == null)
			{
				strLogDir = DNLogManager_File.DefaultLogDirectory;
			}
			if (strLogDir.Length > 0)
			{
				DNLogLevel ll = (DNLogLevel)ParseEnum(typeof(DNLogLevel), nvc["LogLevel"], DNLogLevel.Quiet);
				DNLogArchiveType lat = (DNLogArchiveType)ParseEnum(typeof(DNLogArchiveType), nvc["LogArchive"], DNLogArchiveType.Daily);
				DNLogManager_File lm = DNLogManager_File.CreateDNLogManager_File(Path.Combine(strLogDir, DNLogManager_File.LogFileName), ll, lat,
					ParseBool(nvc["LogReverseDNSLookup"]), ParseBool(nvc["LogOverwriteOnStartup"]), null);
				if (lm != null)
				{
					lm.StartLogManagerThread();
				}
				cache.LogManager = lm;
			}
		}

		private static ResourceManager CreateDbResourceManager()
		{
			ResourceManager rm = new ResourceManager("MantisSQLService.StringResources.MantisServiceDB", typeof(MantisSqlConn).Assembly);
			rm.IgnoreCase = true;
			return rm;
		}

		private static object ParseEnum(Type t, string str, object oDefault)
		{
			try
			{
				if (!string.IsNullOrEmpty(str))
				{
					return Enum.Parse(t, str, true);
				}
			}
			catch (ArgumentException)
			{
			}
			return oDefault;
		}

		private static bool ParseBool(string str)
		{
			bool b;
			return bool.TryParse(str, out b) && b;
		}

		/// <summary>
		/// Opens a connection to the work-item (WIT) database, or to the master database when
		/// bMaster is set. The keyword delimiters are shared by all connections, so they are
		/// loaded from the database only once.
		/// </summary>
		private static MantisSqlConn OpenConnection(bool bMaster)
		{
			MantisServiceAPICache cache = Cache;
			WebConfigConnectString wccs = bMaster ? cache.ConnectStringReaderMaster : cache.ConnectStringReaderWIT;
			string strConn = (wccs != null) ? wccs.ConnectString : null;
			if (string.IsNullOrEmpty(strConn))
			{
				throw new InvalidOperationException(string.Format("The {0} setting is missing.",
					bMaster ? MantisServiceDefine.ConnectStringMasterDbRes : MantisServiceDefine.ConnectStringRes));
			}
			MantisSqlConn conn = null;
			MantisSqlBase.OpenSqlConnection(strConn, cache.SqlCommandTimeout, _rmDB, ref conn);
			conn.KeywordDelimiters = _hdKeywordDelimiters;
			return conn;
		}

		/// <summary>
		/// Runs call on a new connection and closes it. With bTransaction the call runs in one
		/// transaction, committed when the call returns 0 and rolled back otherwise. An exception
		/// is logged under strCaller and gives kiErr_GeneralFail.
		/// </summary>
		private static int Run(string strCaller, bool bMaster, bool bTransaction, MantisDbCall call)
		{
			int nRet = kiErr_GeneralFail;
			MantisSqlConn conn = null;
			try
			{
				conn = OpenConnection(bMaster);
				if (bTransaction)
				{
					conn.BeginTransaction();
				}
				nRet = call(conn);
				if (bTransaction)
				{
					if (nRet == 0)
					{
						conn.CommitTransaction();
					}
					else
					{
						conn.RollbackTransaction();
					}
				}
				if (nRet != 0)
				{
					LogMessage(DNLogEntryType.Warning, string.Empty, string.Empty, string.Empty, strCaller + " returned " + nRet, nRet);
				}
			}
			catch (Exception e)
			{
				nRet = kiErr_GeneralFail;
				LogMessage(DNLogEntryType.Error, string.Empty, string.Empty, string.Empty, strCaller + " failed: " + GetExceptionErrorString(e), nRet);
			}
			finally
			{
				if (conn != null)
				{
					try
					{
						conn.CloseConn();
					}
					catch (Exception)
					{
					}
				}
			}
			return nRet;
		}

		private static int Run(string strCaller, MantisDbCall call)
		{
			return Run(strCaller, false, false, call);
		}

		#endregion

		#region Logging, resources and service information

		/// <summary>
		/// Queues a log entry for the file logger when its level lets this type through. Without
		/// a logger (no log directory) errors go to the backup log.
		/// </summary>
		public static void LogMessage(DNLogEntryType let, string strHostName, string strHostAddress, string strUser, string strMsg, int nErrorCode)
		{
			DNLogManager_File lm = Cache.LogManager;
			DNLogEntry le = new DNLogEntry(let, strHostName, strHostAddress, strUser, strMsg, nErrorCode);
			if (lm != null)
			{
				if (lm.CanLoggerWriteThisType(let))
				{
					lm.EnqueLogEntry(le);
				}
			}
			else if (let == DNLogEntryType.Error || let == DNLogEntryType.Fatal)
			{
				WriteToBackupLog(le.ToString());
			}
		}

		/// <summary>
		/// True when the log level lets entries of this type through (false without a logger).
		/// </summary>
		public static bool CanLoggerWriteThisType(DNLogEntryType let)
		{
			DNLogManager_File lm = Cache.LogManager;
			return (lm != null && lm.CanLoggerWriteThisType(let));
		}

		/// <summary>
		/// The message, type and stack of an exception and of each inner exception, for the log.
		/// </summary>
		public static string GetExceptionErrorString(Exception e)
		{
			StringBuilder sb = new StringBuilder();
			for (Exception ex = e; ex != null; ex = ex.InnerException)
			{
				if (sb.Length > 0)
				{
					sb.Append(" --> ");
				}
				sb.AppendFormat("{0}: {1}", ex.GetType().FullName, ex.Message);
				if (ex.StackTrace != null)
				{
					sb.AppendFormat(" [{0}]", ex.StackTrace.Trim());
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends a line to the backup log (sgdragnet_backup.log in the temp directory), used when
		/// the normal log cannot be written. Failures here are ignored.
		/// </summary>
		public static void WriteToBackupLog(string strMsg)
		{
			try
			{
				lock (_lockBackupLog)
				{
					File.AppendAllText(Path.Combine(Path.GetTempPath(), BACKUPLOG_FILENAME),
						DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + strMsg + Environment.NewLine);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A string of the service's ErrorStrings resources; the key itself when it is missing.
		/// </summary>
		public static string GetResourceString(string strKey)
		{
			string str = null;
			try
			{
				str = Resources.ErrorStrings.GetString(strKey);
			}
			catch (Exception)
			{
			}
			return str ?? strKey;
		}

		/// <summary>
		/// The token passed to Vault plugins with trigger events (appSettings SecurityToken);
		/// Guid.Empty when it is not set.
		/// </summary>
		public static Guid GetSecurityToken()
		{
			MantisServiceAPICache cache = Cache;
			return cache.IsSecurityTokenValid ? cache.SecurityToken : Guid.Empty;
		}

		/// <summary>
		/// The plugins subscribed to work-item events, each with Events holding every event it is
		/// subscribed to (one lookup per event type, merged by URL).
		/// </summary>
		public static int GetActivePlugins(out List<VaultPluginInfo> piList)
		{
			List<VaultPluginInfo> list = new List<VaultPluginInfo>();
			ulong[] arEvents = new ulong[] { VaultTriggerEventType.AddWorkItem, VaultTriggerEventType.ModifyWorkItem, VaultTriggerEventType.DeleteWorkItem,
											 VaultTriggerEventType.AddWorkItemComment, VaultTriggerEventType.ModifyWorkItemComment, VaultTriggerEventType.DeleteWorkItemComment,
											 VaultTriggerEventType.AddWorkItemAttachment, VaultTriggerEventType.ModifyWorkItemAttachment, VaultTriggerEventType.DeleteWorkItemAttachment };
			int nRet = Run("GetActivePlugins", false, false, delegate(MantisSqlConn conn)
			{
				Dictionary<string, VaultPluginInfo> dict = new Dictionary<string, VaultPluginInfo>(StringComparer.OrdinalIgnoreCase);
				foreach (ulong nEvent in arEvents)
				{
					List<VaultPluginInfo> listEvent;
					int n = MSS.GetPluginInfo(conn, nEvent, out listEvent);
					if (n != 0)
					{
						return n;
					}
					foreach (VaultPluginInfo pi in listEvent)
					{
						VaultPluginInfo piKnown;
						if (!dict.TryGetValue(pi.URL, out piKnown))
						{
							piKnown = pi;
							piKnown.Active = true;
							dict[pi.URL] = piKnown;
							list.Add(piKnown);
						}
						piKnown.Events |= nEvent;
					}
				}
				return 0;
			});
			piList = (nRet == 0) ? list : null;
			return nRet;
		}

		/// <summary>
		/// Hands a work-item event of nAuthUID (strLogin) to the plugins subscribed to it (WITEventController), as the
		/// Vault server hands its source-control events on; only after the call behind it succeeded (nRet 0). Returns nRet.
		/// </summary>
		private static int GenerateEventTriggerPlugins(int nRet, VaultTriggerEvent evt, int nAuthUID, string strLogin)
		{
			if (nRet == 0)
			{
				evt.UserID = nAuthUID;
				evt.UserLogin = strLogin;
				WITEventController.GetInstance().EnqueueEvent(evt);
			}
			return nRet;
		}

		/// <summary>
		/// The fields of miNew that differ from the item as it was (mifdOld), with the old and new values, as the
		/// notify service names them: a list field whose new ID is set (0 keeps it) and differs, a text given
		/// and differing. With miNew null (a deleted item): every field with its last value.
		/// </summary>
		private static VaultTriggerEventWorkItemChange[] GetWorkItemChanges(MantisItemFullDetail mifdOld, MantisItem miNew)
		{
			List<VaultTriggerEventWorkItemChange> listChanges = new List<VaultTriggerEventWorkItemChange>();
			bool b = (miNew != null);
			Action<string, int, string, int, string> add = delegate(string strField, int nOldID, string strOld, int nNewID, string strNew)
			{
				if (!b || (nNewID != 0 && nNewID != nOldID) || (strNew != null && strNew != (strOld ?? string.Empty)))
				{
					listChanges.Add(new VaultTriggerEventWorkItemChange { FieldName = strField, OldID = nOldID, OldValue = strOld, NewID = nNewID, NewValue = strNew });
				}
			};
			if (mifdOld != null)
			{
				add("Project", mifdOld.ProjectID, mifdOld.Project, b ? miNew.ProjectID : 0, null);
				add("Type", mifdOld.TypeID, mifdOld.Type, b ? miNew.TypeID : 0, null);
				add("Status", mifdOld.StatusID, mifdOld.Status, b ? miNew.StatusID : 0, null);
				add("Priority", mifdOld.PriorityID, mifdOld.Priority, b ? miNew.PriorityID : 0, null);
				add("Platform", mifdOld.PlatformID, mifdOld.Platform, b ? miNew.PlatformID : 0, null);
				add("Category", mifdOld.CategoryID, mifdOld.Category, b ? miNew.CategoryID : 0, null);
				add("Milestone", mifdOld.MilestoneID, mifdOld.Milestone, b ? miNew.MilestoneID : 0, null);
				add("Assignee", mifdOld.AssigneeID, mifdOld.Assignee, b ? miNew.AssigneeID : 0, null);
				add("Resolver", mifdOld.ResolverID, mifdOld.Resolver, b ? miNew.ResolverID : 0, null);
				add("Reporter", mifdOld.ReporterID, mifdOld.Reporter, 0, null);
				add("Access Type", (int)mifdOld.ItemAccessType, mifdOld.ItemAccessType.ToString(), 0, b ? miNew.ItemAccessType.ToString() : null);
				add("Description", 0, mifdOld.Description, 0, b ? miNew.Description : null);
				add("Details", 0, mifdOld.Details, 0, b ? miNew.Details : null);
				add("Version", 0, mifdOld.Version, 0, b && !string.IsNullOrEmpty(miNew.Version) ? miNew.Version : null);
				add("Custom1", 0, mifdOld.Custom1, 0, b && !string.IsNullOrEmpty(miNew.Custom1) ? miNew.Custom1 : null);
				add("Custom2", 0, mifdOld.Custom2, 0, b && !string.IsNullOrEmpty(miNew.Custom2) ? miNew.Custom2 : null);
				add("Tags", 0, mifdOld.Tags, 0, b ? miNew.Tags : null);
				add("Due Date", 0, (mifdOld.DueDate == MantisDate.EmptyDate()) ? string.Empty : mifdOld.DueDate.ToShortDateString(), 0,
					b && miNew.DueDate != MantisDate.EmptyDate() ? miNew.DueDate.ToShortDateString() : null);
				add("Time Estimate Value", mifdOld.TimeEstimateValue, mifdOld.TimeEstimateValue.ToString(), 0,
					b && miNew.TimeEstimateUnitID > 0 ? miNew.TimeEstimateValue.ToString() : null);
				add("Time Estimate Unit", mifdOld.TimeEstimateUnitID, mifdOld.TimeEstimateUnitLabel, b ? miNew.TimeEstimateUnitID : 0, null);
			}
			return listChanges.ToArray();
		}

		/// <summary>
		/// The server's e-mail settings (master database); null when they cannot be read.
		/// </summary>
		public static VaultServerEmailOptions GetEmailOptions()
		{
			VaultServerEmailOptions opts = null;
			Run("GetEmailOptions", true, false, delegate(MantisSqlConn conn)
			{
				opts = VaultServiceBase.Emailer.GetServerEmailOptions(conn.SqlConn, conn.CurrentTransaction);
				return (opts != null) ? 0 : kiErr_GeneralFail;
			});
			return opts;
		}

		#endregion
	}
}
