using System;
using System.Collections;
using System.Xml.Serialization;

namespace VaultLib
{
   /// <summary>
   /// The server's settings from its configuration files, as the admin tool reads and writes
   /// them (travels over SOAP), plus the state the server keeps beside them.
   /// </summary>
   public class VaultServerOptions
   {
      /// <summary>Lowest caching strategy.</summary>
      public const int MIN_CACHE_LEVEL = 0;
      /// <summary>Highest caching strategy.</summary>
      public const int MAX_CACHING_STRATEGY = 10;
      /// <summary>Smallest database buffer, in KB.</summary>
      public const int MIN_DB_BUFF_KB_SIZE = 4;
      /// <summary>Largest database buffer, in KB.</summary>
      public const int MAX_DB_BUFF_KB_SIZE = 1024;

      public VaultServerOptions()
      {
      }

      /// <summary>Session timeout of the web application, in minutes (text as in web.config).</summary>
      public string SessionTimeOut;
      /// <summary>Largest request the web application accepts, in KB (text as in web.config).</summary>
      public string MaxRequestLength;
      /// <summary>Folder for the server's temporary files.</summary>
      public string WorkingDirectory;
      /// <summary>Caching strategy (MIN_CACHE_LEVEL..MAX_CACHING_STRATEGY).</summary>
      public int CacheLevel;
      /// <summary>Size of the buffer database blobs are read with, in bytes.</summary>
      public int DatabaseBufferSizeBytes;
      /// <summary>Folder of the log file.</summary>
      public string LogFilePath;
      /// <summary>Log level as configured ("Quiet", "Verbose", ...).</summary>
      public string LogLevelString;
      /// <summary>How often the log is archived ("Never", "Daily", "Weekly", "Monthly").</summary>
      public string LogArchive;
      /// <summary>The log is cleared when the server starts.</summary>
      public bool OverwriteLogOnStartup;
      /// <summary>The log names clients by their host names.</summary>
      public bool LogReverseDNSLookup;
      /// <summary>Failed logins of a user before the server delays the next.</summary>
      public int DelayThreshold;
      /// <summary>Length of that delay, in seconds.</summary>
      public int DelaySecs;
      /// <summary>Days after which a check-out list entry expires.</summary>
      public int CheckoutListDaysToExpire;
      /// <summary>Check-out lists are filtered by the user's folder rights.</summary>
      public bool StrictCheckoutListFiltering;
      /// <summary>The file cache is on.</summary>
      public bool FileCacheEnabled;
      /// <summary>Folder of the file cache.</summary>
      public string FileCacheDirectory;
      /// <summary>Disk space the file cache may use, in MB.</summary>
      public uint FileCacheDiskSizeMB;
      /// <summary>Active Directory domains users may log in with.</summary>
      public string ActiveDirectoryDomains;

      /// <summary>Repositories this server serves (null: all); keys and values are the ids.</summary>
      [XmlIgnore]
      public SortedList AllowedRepositoryIDs;
      /// <summary>When expired check-out list entries were last deleted.</summary>
      [XmlIgnore]
      public VaultDateTime LastCheckoutDeletion = new VaultDateTime();
      /// <summary>Lock that keeps two requests from deleting expired check-outs at once.</summary>
      [XmlIgnore]
      public readonly object CheckoutSync = new object();

      /// <summary>The database buffer in KB.</summary>
      [XmlIgnore]
      public int DatabaseBufferSizeKB
      {
         get { return DatabaseBufferSizeBytes / 1024; }
      }

      /// <summary>The login delay in milliseconds.</summary>
      [XmlIgnore]
      public int DelayMillis
      {
         get { return DelaySecs * 1000; }
      }

      /// <summary>
      /// The log level as the log manager takes it: 1 (everything) for a verbose level, else 0
      /// (errors and forced information only).
      /// </summary>
      [XmlIgnore]
      public int LogLevel
      {
         get
         {
            string str = (LogLevelString == null) ? string.Empty : LogLevelString.Trim();
            if (string.Compare(str, "Verbose", true) == 0 || string.Compare(str, "Debug", true) == 0 || str == "1")
               return 1;
            return 0;
         }
      }

      /// <summary>
      /// The archive period as the log manager takes it: 0 never, 1 daily, 2 weekly, 4 monthly.
      /// </summary>
      [XmlIgnore]
      public int LogArchiveNumeric
      {
         get
         {
            string str = (LogArchive == null) ? string.Empty : LogArchive.Trim().ToLowerInvariant();
            switch (str)
            {
               case "daily": case "1": return 1;
               case "weekly": case "2": return 2;
               case "monthly": case "4": return 4;
            }
            return 0;
         }
      }
   }
}
