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
