using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace VaultLib
{
   /// <summary>
   /// Process-wide text-file logger. Lines are written only while the logger is enabled, and a
   /// line with a log class only while that class (or "all") is enabled; a null class is general.
   /// </summary>
   public class SimpleLogger
   {
      private static SimpleLogger _log = null;
      private static readonly object _lockInstance = new object();

      private readonly object _lockWrite = new object();
      private readonly Dictionary<string, bool> _dictEnabledClasses = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
      protected string _strLogFilePath;
      protected bool _bEnabled;
      protected bool _bIncludeStackTraces;
      protected bool _bIncludeThreadInfo;

      /// <summary>
      /// A logger writing to strLogFilePath (appended to; no file, nothing written, when null).
      /// </summary>
      protected SimpleLogger(string strLogFilePath, bool bEnable, bool bIncludeStackTraces, bool bIncludeThreadInfo)
      {
         _strLogFilePath = strLogFilePath;
         _bEnabled = bEnable;
         _bIncludeStackTraces = bIncludeStackTraces;
         _bIncludeThreadInfo = bIncludeThreadInfo;
      }

      /// <summary>
      /// The shared logger. Until SetInstance is called it is a disabled logger without a file.
      /// </summary>
      public static SimpleLogger Log
      {
         get
         {
            lock (_lockInstance)
            {
               if (_log == null)
               {
                  _log = new SimpleLogger(null, false, false, false);
               }
               return _log;
            }
         }
      }

      /// <summary>
      /// Makes log the shared logger returned by Log.
      /// </summary>
      public static void SetInstance(SimpleLogger log)
      {
         lock (_lockInstance)
         {
            _log = log;
         }
      }

      public bool Enabled
      {
         get { return _bEnabled; }
         set { _bEnabled = value; }
      }

      /// <summary>
      /// The file the log is appended to; null when the logger writes nowhere.
      /// </summary>
      public string LogFilePath
      {
         get { return _strLogFilePath; }
      }

      /// <summary>
      /// Turns on the lines of one log class; "all" turns on every class.
      /// </summary>
      public void EnableClass(string strLogClass)
      {
         lock (_dictEnabledClasses)
         {
            _dictEnabledClasses[strLogClass] = true;
         }
      }

      /// <summary>
      /// True when the logger is enabled and strLogClass is null, enabled itself, or "all" is.
      /// </summary>
      public bool IsClassEnabled(string strLogClass)
      {
         if (!_bEnabled)
         {
            return false;
         }
         if (strLogClass == null)
         {
            return true;
         }
         lock (_dictEnabledClasses)
         {
            return _dictEnabledClasses.ContainsKey(strLogClass) || _dictEnabledClasses.ContainsKey("all");
         }
      }

      /// <summary>
      /// Formats strFormat with arArgs and writes it under strLogClass. Exceptions among the
      /// arguments add their stack trace when the logger includes stack traces.
      /// </summary>
      public void WriteLine(string strLogClass, string strFormat, params object[] arArgs)
      {
         if (!IsClassEnabled(strLogClass))
         {
            return;
         }
         string strMsg = (arArgs != null && arArgs.Length > 0) ? string.Format(strFormat, arArgs) : strFormat;
         if (_bIncludeStackTraces && arArgs != null)
         {
            foreach (object o in arArgs)
            {
               Exception ex = o as Exception;
               if (ex != null)
               {
                  strMsg += Environment.NewLine + ex.ToString();
               }
            }
         }
         RealWriteLine(strLogClass, strMsg);
      }

      /// <summary>
      /// Writes an exception (its message and, when the logger includes stack traces, its stack)
      /// under strLogClass.
      /// </summary>
      public void WriteLine(string strLogClass, Exception ex)
      {
         if (IsClassEnabled(strLogClass) && ex != null)
         {
            RealWriteLine(strLogClass, _bIncludeStackTraces ? ex.ToString() : ex.GetType().Name + ": " + ex.Message);
         }
      }

      /// <summary>
      /// Writes a message or an exception (with its stack) whatever classes are turned on, for
      /// problems that must show in the log.
      /// </summary>
      public void WriteLine_Urgent(object oMessage)
      {
         if (oMessage != null)
         {
            RealWriteLine("Urgent", oMessage.ToString());
         }
      }

      /// <summary>
      /// Formats strFormat with arArgs (when there are any) and writes it as WriteLine_Urgent
      /// does.
      /// </summary>
      public void WriteLine_Urgent(string strFormat, params object[] arArgs)
      {
         if (strFormat != null)
         {
            RealWriteLine("Urgent", (arArgs != null && arArgs.Length > 0) ? string.Format(strFormat, arArgs) : strFormat);
         }
      }

      /// <summary>
      /// Writes the formatted message, then the exception (as WriteLine_Urgent(object) writes
      /// it), whatever classes are turned on.
      /// </summary>
      public void WriteLine_Urgent(Exception ex, string strFormat, params object[] arArgs)
      {
         WriteLine_Urgent(strFormat, arArgs);
         WriteLine_Urgent((object)ex);
      }

      /// <summary>
      /// Makes the shared logger the one the application settings describe: "logging" (true to
      /// write), "logging_file" (the file; environment variables expanded; default
      /// %TEMP%\strAppName.log), "logging_classes" (comma-separated classes to turn on, "all" for
      /// every one) and "logging_stacktraces". Without the settings the logger stays disabled.
      /// </summary>
      public void ConfigureFromAppSettings(string strAppName)
      {
#pragma warning disable 618
         System.Collections.Specialized.NameValueCollection settings = System.Configuration.ConfigurationSettings.AppSettings;
#pragma warning restore 618
         bool bEnable = string.Equals(settings["logging"], "true", StringComparison.OrdinalIgnoreCase);
         string strFile = settings["logging_file"];
         strFile = string.IsNullOrEmpty(strFile) ? Path.Combine(Path.GetTempPath(), strAppName + ".log") : Environment.ExpandEnvironmentVariables(strFile);
         SimpleLogger log = new SimpleLogger(strFile, bEnable, string.Equals(settings["logging_stacktraces"], "true", StringComparison.OrdinalIgnoreCase), true);
         string strClasses = settings["logging_classes"];
         if (!string.IsNullOrEmpty(strClasses))
         {
            foreach (string strClass in strClasses.Split(','))
            {
               if (strClass.Trim().Length > 0)
               {
                  log.EnableClass(strClass.Trim());
               }
            }
         }
         SetInstance(log);
      }

      /// <summary>
      /// Appends one stamped line to the log file.
      /// </summary>
      protected virtual void RealWriteLine(string strLogClass, string strMessage)
      {
         if (_strLogFilePath == null)
         {
            return;
         }
         string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}{3}", DateTime.Now,
                                        _bIncludeThreadInfo ? "[" + Thread.CurrentThread.ManagedThreadId + "] " : string.Empty,
                                        (strLogClass != null) ? strLogClass + ": " : string.Empty, strMessage);
         lock (_lockWrite)
         {
            File.AppendAllText(_strLogFilePath, strLine + Environment.NewLine);
         }
      }
   }
}
