/*
 * Runs the application and session lifecycle for the vault web service. At application start it
 * fills the shared ApplicationState singleton with resource managers, server and e-mail options,
 * the log manager, invalid-character tables, the memory size and the tree and file caches. It also
 * deletes leftover temporary files, purges old sessions and registers a certificate callback.
 * Nothing may log until the log manager is created from the server options. Each new session gets
 * login info, each request is screened for non-canonical paths, and uncaught errors are logged and
 * sent to the error page. Session end and application end release session data, delete temporary
 * files and signal background components to stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Security.Principal;
using System.Management;

using VaultLib;
using VaultServiceAPILib;
using VaultServiceSQL;
using VaultServiceBase;

namespace VaultService
{
    /// <summary>
    /// ASP.NET calls these handlers by name: Application_Start once, Session_Start and Session_End
    /// per session, BeginRequest and Error per request, and Application_End at shutdown.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        public Global()
        {
            // InitializeComponent is empty, so construction does no work and all setup happens in
            // Application_Start.
            InitializeComponent();
        }
        protected void Application_Start(Object sender, EventArgs e)
        {
            int retVal = 0;
            // Everything built during startup is stored in this singleton under string keys, and
            // other code reads it back by the same keys, so renaming a key here breaks those
            // readers.
            ApplicationState appState = ApplicationState.Instance;
            /*Note - VaultLogManager is not constructed until the Server Options are refreshed! 
             * Do not use it or the Vault Log Resource Manager before then!*/
            
            #region Initialize ApplicationState Attributes/HybridDictionaries 
            appState["AppServerSettings"] = new HybridDictionary();
            appState["AppServerEndingSessionMgr"] = new HybridDictionary();
            //----------------Standard Resource Managers -----------------------------------//
            appState["ServiceResManagerRes"] = new ResourceManager("VaultService.StringResources.VaultService", 
                Assembly.GetExecutingAssembly());
            appState["LogResManagerRes"] = new ResourceManager("VaultService.StringResources.VaultLogEvents", 
                Assembly.GetExecutingAssembly());
            appState["ErrorResManagerRes"] = new ResourceManager("VaultService.StringResources.VaultErrors", 
                Assembly.GetExecutingAssembly());
            // Database strings come from the separate VaultServiceSQL assembly, loaded by name, so
            // that assembly must be loadable when the application starts.
            appState["DBResManagerRes"] = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", 
                Assembly.Load("VaultServiceSQL"));

            appState["CultureInfo"] = new CultureInfo(VaultUserCrypt.EN_US);
            appState["UserRepositoryAccess"] = new HybridDictionary();
            #endregion
            
            #region Initialize ServerOptions Dictionary Keys to Use or Defaults

            #region Web Server Options
            /*Note - First server options attempts are allowed to fail DB access.*/

            HybridDictionary appServerSettings = (HybridDictionary)appState["AppServerSettings"];
            VaultServerOptions appServerOptions = null;
            
            try
            {
                // Any exception is swallowed so startup goes on, and retVal is not checked here.
                retVal = VaultAdminServiceSystem.ListServerOptions(true, out appServerOptions);
            }
            catch
            { /* tried to load database connection failure, use defaults */ }

            appServerSettings["ServerOptions"]=appServerOptions;
            System.Guid vaultProcessProxySecurityToken;

            try  
            {
                // The setting is optional. When present it must be GUID text, or the Guid
                // constructor throws, the empty catch swallows it and "SecurityToken" stays unset.
                if (ConfigurationManager.AppSettings["SecurityToken"] != null)
                {
                    vaultProcessProxySecurityToken = new System.Guid(ConfigurationManager.AppSettings["SecurityToken"]);
                    appServerSettings["SecurityToken"] = vaultProcessProxySecurityToken;
                }
            }
            catch { }
            #endregion
            #region LogManager Initialization
            VaultLogManager logManager = null; 

            // The log file path is LogFilePath joined with the name from GetLogFileName. The
            // archive, level, overwrite and reverse-DNS settings come straight from the server
            // options, and the current Windows identity is passed along.
            appState["LogManager"] = logManager = VaultLogManager.CreateVaultLogManager(Path.Combine(appServerOptions.LogFilePath, VaultServiceAPISystem.GetLogFileName()),
                appServerOptions.LogArchiveNumeric, appServerOptions.LogLevel, appServerOptions.OverwriteLogOnStartup,
                appServerOptions.LogReverseDNSLookup, WindowsIdentity.GetCurrent());

            logManager.StartLogManagerThread();
            //The log manager is now available for use
            #endregion
            #region Server E-Mail Dictionary keys
            /*Get the e-mail options so we can report IP/base-url accurately*/
            VaultServerEmailOptions appServerEmailOptions = null;

            try
            {
                // The e-mail options are read after the log manager exists, and their ServerURL is
                // printed in the startup entry below. A failure is swallowed like the first
                // options read.
                retVal = VaultAdminServiceAPI.GetServerEmailOptions(out appServerEmailOptions);
            }
            catch
            { /* tried to load database connection failure, use defaults */ }
            
            appServerSettings["EmailSettingsSessionToken"] = appServerEmailOptions; 
            #endregion
            #region Log Server Startup and Server Options for Reference
            try
            {
                Assembly execAssembly = Assembly.GetExecutingAssembly();
                FileVersionInfo execFileVersion = FileVersionInfo.GetVersionInfo(execAssembly.Location);
                
                // Builds one information entry. Format index 0 is the newline, so each setting
                // sits on its own tab-indented line under the startup text, and the version is the
                // ProductVersion of the executing assembly's file.
                VaultLogEntry lEntry = new VaultLogEntry();
                lEntry.SessionUserLogin = VaultServiceAPILib.VaultServiceAPISystem.GetLogEvent("System");
                lEntry.Type = VaultLogEntryType.InformationSystem;
                lEntry.Message = String.Format(
                    "{0}\t{1}{0}\tVersion {2}{0}\tCache Level = {3}{0}\tDataBase Buffer Size (KB) = {4}{0}\tLogFile " +
                    "Path = {5}{0}\tLog Level = {6}{0}\tArchive Log = {7}{0}\tReverseDNS Lookup = {8}{0}\tMaximum " +
                    "HTTP Request Length = {9}{0}\tOverwrite Log on Startup = {10}{0}\tSession Timeout = {11}{0}\t" +
                    "NorraLin Working Directory = {12}{0}\tNorraLin Server URL = {13}{0}\tIdentity = {14}",
                    Environment.NewLine,            //0
                    VaultServiceAPILib.VaultServiceAPISystem.GetLogEvent("SystemStartup"),   /*1*/
                    execFileVersion.ProductVersion.ToString(),           //2
                    appServerOptions.CacheLevel,          //3
                    appServerOptions.DatabaseBufferSizeKB,   //4
                    appServerOptions.LogFilePath,         //5
                    appServerOptions.LogLevelString,      //6
                    appServerOptions.LogArchive,          //7
                    appServerOptions.LogReverseDNSLookup,    //8
                    appServerOptions.MaxRequestLength,       //9
                    appServerOptions.OverwriteLogOnStartup,  //10
                    appServerOptions.SessionTimeOut,         //11
                    appServerOptions.WorkingDirectory,      //12
                    appServerEmailOptions.ServerURL,  //13
                    WindowsIdentity.GetCurrent().Name    //14
                    );
                // The entry is queued for the log thread started above rather than written here.
                logManager.EnqueLogEntry(lEntry);
            }
            catch (Exception ex)
            {
                // An exception while gathering any value is logged, and startup continues without
                // the summary.
                logManager.LogException(ex);
            }
            #endregion 
            #endregion
            
            #region Server Application State - Load InvalidChars Dictionary from Resources 
            // Both character tables are loaded from named resources and kept under these keys for
            // the rest of the application's life.
            appState["InvalidFileFolderChars"] = VaultServiceAPILib.VaultServiceAPISystem.LoadInvalidChars("InvalidFileFolderChars");
            appState["InvalidUserChars"] = VaultServiceAPILib.VaultServiceAPISystem.LoadInvalidChars("InvalidUserChars");
            #endregion

            #region Clean up temporary files left in the working directory.

            // One slot per temporary-file pattern. A slot left null is skipped by the delete loop.
            string[][] filesToDelete = new string[3][];
            string workingFolder = VaultServiceAPILib.VaultServiceAPISystem.GetWorkingFolder();
            // Each pattern has the form "*.ext", with the extension read from the string
            // resources.
            string vaultFileExt = String.Format("*.{0}", VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("VaultFileExtension"));
            string vaultHiExt = String.Format("*.{0}", VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("VaultHistoryIndexFileExtension"));
            string vaultHqExt = String.Format("*.{0}", VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("VaultHistoryQueryFileExtension"));

            // the installer creates the working directory; a configured one that is missing (e.g. under /tmp) is made here
            try { Directory.CreateDirectory(workingFolder); } catch { }
            try
            {
                // All three lookups share one try. If the first throws, none of them runs and
                // nothing is deleted; if only the third throws, the first two lists are still
                // deleted.
                filesToDelete[0] = Directory.GetFiles(workingFolder, vaultFileExt);
                filesToDelete[1] = Directory.GetFiles(workingFolder, vaultHiExt);
                filesToDelete[2] = Directory.GetFiles(workingFolder, vaultHqExt);
            }
            catch { }

            // Each delete has its own try, so a locked file stops neither the rest of the list nor
            // startup.
            foreach (string[] filesToDeleteList in filesToDelete)
                if (filesToDeleteList != null)
                    foreach (string strFile in filesToDeleteList)
                        try
                        {
                            File.Delete(strFile);
                        }
                        catch { }   //We don't want service start failing because it couldn't delete a temporary file
            #endregion
            
            #region set memory parameters
            // Value in KB, kept when the WMI query fails.
            ulong totalMemory = 65536; // default value for safety.
            try
            {
                // The WMI scope, query text and property name all come from resource strings.
                System.Management.ManagementScope scope = new ManagementScope(VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("WMIMgtScopeDefaultRoot"));
                scope.Connect();
                ObjectQuery memoryQuery = new ObjectQuery(VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("WMIPhysicalMemory"));
                ManagementObjectSearcher memorySearcher = new ManagementObjectSearcher(scope, memoryQuery);
                ManagementObjectCollection queryCollection = memorySearcher.Get();
                foreach (ManagementObject query in queryCollection)
                {
                    // Bytes are divided by 1024 to give KB, e.g. 8589934592 gives 8388608. With
                    // several result objects the last one wins. If the property is not a boxed
                    // ulong, the cast throws and the default stays.
                    totalMemory = (ulong)query[VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("WMITotalPhysicalMemory")] / 1024;
                }
            }
            catch { }
            finally
            {
                // In finally, so these managers are always created, sized from the measured memory
                // or from the 65536 default.
                appState["SystemMemoryKB"] = totalMemory;
                appState["TreeManager"] = VaultServiceAPILib.VaultTreeManager.CreateVaultTreeManager(totalMemory);
                appState["FileCacheManager"] = VaultServiceAPILib.VaultFileCacheManager.CreateFileCacheManager(appServerOptions);
                appState["RepositoryInfoCache"] =  new VaultServiceAPILib.VaultRepositoryInfoCache();
                
                // Called with null here, whereas Session_End passes the ending session's ID.
                VaultServiceAPILib.VaultServiceAPISystem.InvalidateNotificationAuthTicket(null);
            }
            #endregion

            //Clean up old sessions and their tokens and messages etc.
            try
            {
                // Both cleanups share one try, and any exception sets retVal to 1 so the failure
                // is logged below.
                VaultServiceAPILib.VaultServiceAPISystem.CleanLoginAttempts(null);
                retVal = VaultServiceAPISystem.CleanSessions();
            }
            catch
            {
                retVal = 1;
            }
            // A nonzero code is logged through the "CleanupSessionsFailed" format string, filled
            // with the error text for that code.
            if (retVal != 0)
                VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryType.ErrorSystem,
                    System.String.Format(VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("CleanupSessionsFailed"),
                    VaultServiceAPILib.VaultServiceAPISystem.GetErrorString(retVal)));


            /*Start up the other servers those that need it*/
            VaultServiceAPILib.SCCEventController sccEC = (VaultServiceAPILib.SCCEventController)VaultServiceAPILib.SCCEventController.GetInstance();
            
            // The callback is registered on ServicePointManager, so it applies process-wide to
            // outgoing TLS connections made through it. It is the last step of start.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptAllCertificates);
        } 

        /// <summary>
        /// The returned bool decides whether the remote certificate is accepted for the connection.
        /// </summary>
        private bool AcceptAllCertificates ( object sender,
           X509Certificate certificate,
           System.Security.Cryptography.X509Certificates.X509Chain chain,
           System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; //accept only certificates that pass standard validation
        }
        protected void Session_Start(Object sender, EventArgs e)
        {
            #region Initialize SessionState Attributes

            // The login attempt counter starts at zero for every new session.
            Session["LoginAttempts"] = 0;
            // loginHost starts as the client address. It is replaced by the reverse-DNS name only
            // when the option is on and the lookup succeeds.
            string loginHost = Request.UserHostAddress;
            
            string httpProtocol = String.Empty;
            string serverHost = Request.UserHostAddress;

                // The protocol label is log-event text chosen by whether the request arrived over
                // a secure connection.
                httpProtocol = (Request.IsSecureConnection) ? VaultServiceAPILib.VaultServiceAPISystem.GetLogEvent("SSLEnabled") :
                                                              VaultServiceAPILib.VaultServiceAPISystem.GetLogEvent("SSLDisabled");
                VaultServerOptions sOptions = VaultServiceAPISystem.GetServerOptions();
                // A failed reverse lookup falls back to the raw address, so session start never
                // fails here.
                if (sOptions.LogReverseDNSLookup)
                {
                    try
                    {
                        System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByAddress(Request.UserHostAddress);
                        loginHost = ipEntry.HostName;
                    }
                    catch
                    {
                        loginHost = Request.UserHostAddress;
                    }
                }
                // The session stores its client host, server host, protocol label and session ID
                // together.
                Session["SessionLoginInfo"] = new VaultLoginInfo(loginHost, serverHost, httpProtocol, Session.SessionID);

                #endregion
                System.Object DictResManagerRes = new object();
                // Each session gets its own new object instances under these two keys.
                Session["BeginDownload"] = DictResManagerRes;
                System.Object endDownload = new object();
                Session["EndDownload"] = endDownload;

                // Licences are refreshed only while "SimpleSerials" is absent from application
                // state, so the first session start does it and later ones skip it.
                if (ApplicationState.Instance["SimpleSerials"] == null)
                    VaultServiceAPILib.VaultServiceAPISystem.RefreshLicenses();
               
            }

        /// <summary>
        /// Runs before every request is handled.
        /// </summary>
        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
             // check for an attempted cross-directory hack 
             if (Request.Path.IndexOf('\\') >= 0 || System.IO.Path.GetFullPath(Request.PhysicalPath) != Request.PhysicalPath)
             {
                    // GetFullPath normalizes segments such as "..", so any difference from
                    // PhysicalPath, or any backslash in the URL path, is answered as not found.
                    throw new HttpException(404, "Not Found");
             }
             // Mono names the charset in Content-Type only once it has been read or set (ASP.NET always does), so browsers read
             // the UTF-8 pages as windows-1252 and posted their forms in it
             Response.Charset = Response.ContentEncoding.WebName;
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
        }
        protected void Application_Error(Object sender, EventArgs e)
        {
            // Logs the last error, then hands the request to the error page when a session exists.
            HttpContext ctx = HttpContext.Current;
            System.Exception exc = Context.Server.GetLastError();
            // Logging happens only when an error is actually recorded.
            if (null != exc)
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.ErrorSystem, exc, 
                    "Uncaught Exception: ");

            // The error page needs the session (it signs out a request without one), which a
            // request for a missing page never gets: that one keeps the plain 404 answer.
            if (ctx.Session == null)
                return;
            // Reached only when the request has a session.
            ctx.Server.Transfer("~/Error.aspx");
            ctx.Server.ClearError();
        }

        /// <summary>
        /// Removes the ending session's notification ticket first, then its remaining data.
        /// </summary>
        protected void Session_End(Object sender, EventArgs e)
        {
            /*Clean up of server and remove abandoned session's data*/
            VaultServiceAPILib.VaultServiceAPISystem.InvalidateNotificationAuthTicket(Session.SessionID);
            VaultServiceAPILib.VaultServiceAPI.CleanUpSession(Session);
        }

        protected void Application_End(Object sender, EventArgs e)
        {
            // Cleans up the same three temporary-file patterns as at start.
            string[][] filesToDelete = new string[3][];
            string workingFolder = String.Empty;
            try
            {
                // If the working folder cannot be found, the temp path is used instead. If both
                // fail, workingFolder stays empty, GetFiles throws and nothing is deleted.
                workingFolder = VaultServiceAPILib.VaultServiceAPISystem.GetWorkingFolder();
            }
            catch
            {
                try
                {
                    workingFolder = System.IO.Path.GetTempPath();
                }
                catch { }
            }

            // The lookups run in sequence inside one try, so an exception stops the later ones
            // while earlier results are kept.
            try
            {
                string vaultFileExt = String.Format("*.{0}", VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("VaultFileExtension"));
                filesToDelete[0] = Directory.GetFiles(workingFolder, vaultFileExt);

                string vaultHiExt = String.Format("*.{0}", VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("VaultHistoryIndexFileExtension"));
                filesToDelete[1] = Directory.GetFiles(workingFolder, vaultHiExt);

                string vaultHqExt = String.Format("*.{0}", VaultServiceAPILib.VaultServiceAPISystem.GetResourceString("VaultHistoryQueryFileExtension"));
                filesToDelete[2] = Directory.GetFiles(workingFolder, vaultHqExt);

            }
            catch { }
            // One delete per file, each in its own try, so shutdown goes on past files that cannot
            // be removed.
            foreach (string[] filesToDeleteList in filesToDelete)
                if (filesToDeleteList != null)
                    foreach (string strFile in filesToDeleteList)
                        try
                        {
                            File.Delete(strFile);
                        }
                        catch { };
            {
                    #region VAULTPROCESSPROXY SHUTDOWN CONTROLLER
                // Fetches the same controller singleton obtained at start and sets its shutdown
                // flag when it exists.
                VaultServiceAPILib.SCCEventController myEventController = (VaultServiceAPILib.SCCEventController)VaultServiceAPILib.SCCEventController.GetInstance();
                
                if(myEventController != null)
                {
                    /*Shutdown the SCCService*/
                    myEventController.SetShutdownControllerFlag(true);
                }
            
                    #endregion
                    #region LOG MANAGER EXIT
               
                try
                {
                    // Setting the log manager's exit flag is the last step of shutdown, and a
                    // missing log manager is tolerated.
                    VaultLogManager logManager = VaultServiceAPILib.VaultServiceAPISystem.GetVaultLogManager();
                    if (logManager != null)
                        logManager.SetExitFlag();
                }
                catch { }
                #endregion
            }
            }
        #region Web Form Designer generated code
                /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
        }
        #endregion
    }
}
