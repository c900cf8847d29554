using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Net;
using System.Security.Principal;
using Microsoft.Win32;
using System.DirectoryServices;
using VaultLib;

namespace CustomActionExe
{
    /// <summary>
    /// Summary description for SetupForm.
    /// </summary>
    public partial class SetupForm : System.Windows.Forms.Form
    {
        #region Fields
#if SETUPFORM9_MSGBOXTITLE // MSGBOXTITLE is built from SetupForm.cs
        public static string MSGBOXTITLE = String.Format("{0} Server Configuration", Brander.CompanyWithProductName);
#endif
        #endregion

        #region diagnostics
        /// <summary>
        /// Enumerates the direct children of the local W3SVC metabase node and keeps only those
        /// whose schema class is IIsWebServer, so app pools, filters and other nodes are skipped.
        /// The result replaces _webSites on every call.
        /// </summary>
        private ArrayList WebSites()
        {
            Console.WriteLine("Begin search for websites on this machine - {0}", Environment.MachineName);
            ProgressText(true, "Looking for websites on this machine...");
            _webSites = new ArrayList();
            Console.WriteLine("Begin search for websites on this machine - {0}", Environment.MachineName);
            ProgressText(true, "Looking for websites on this machine...");
            DirectoryEntry directoryEntry = null;
            string iISpath = "IIS://LocalHost/W3SVC";
            ProgressText(true, "Prepped IIS Path : " + iISpath + ". Preparing to do directory entry");
            directoryEntry = new DirectoryEntry(iISpath);
            ProgressText(true, "Directory Entry succeeded : {0}", directoryEntry.Name);
            foreach (DirectoryEntry entry in directoryEntry.Children)
            {
                ProgressText(true, "{0} child is {1}", directoryEntry.Name, entry.Name);
                if (entry.SchemaClassName.CompareTo("IIsWebServer") == 0)
                {
                    ProgressText(true, "{0} added to _websites", entry.Name);
                    _webSites.Add(entry);
                    // Reads ServerComment index 0, so a site without that property throws here
                    // after it has already been added to the list.
                    ProgressText(true, "\tFound website - '{0}'", (String)entry.Properties["ServerComment"][0]);
                }
            }

            Console.WriteLine("Search for websites returned successfully.");
            return _webSites;
        }
        #endregion


        #region helper Methods
        /// <summary>
        /// Any failure from DirectoryEntry.Exists, such as a malformed ADsPath or missing IIS, is
        /// swallowed and reported as "not found".
        /// </summary>
        private bool VirDirExists(string IISPath)
        {
            // The items in the Metabase can be queried by simply querying its 
            // ADsPath. So if an item exists in IIS then there should be no
            // errors returned to us, otherwise one is raised indicating 
            // so.
            bool bFound = false;
            try
            {
                bFound = DirectoryEntry.Exists(IISPath);
            }
            catch
            {
            }

            return bFound;
        }

        /// <summary>
        /// Two sources: when no site path is given or IIS7 configuration is in use, the values come
        /// from the installer registry key; otherwise they are parsed from the site's first
        /// ServerBindings entry, formatted "IP:Port:Host".
        /// </summary>
        private void GetServerBinding(string sitePath, out string strIP, out string strPort, out string strHost)
        {
            Console.WriteLine("Entered GetServerBindings()");

            string strBinding = null;
            RegistryKey _regkey = null;
            // On this branch the outputs start empty, so an early return after a failed registry
            // open leaves empty strings rather than nulls.
            if ((sitePath == null || sitePath.Length == 0) || Helpers.UseIIS7Config())
            {
                strIP = String.Empty;
                strPort = String.Empty;
                strHost = String.Empty;

                try
                {
                    _regkey = Registry.LocalMachine.OpenSubKey(_SGKEY);

                    Console.WriteLine("\tSubkey is open");
                    if (_regkey != null)
                    {
                        strIP = String.Empty;

                        sitePath = (string)_regkey.GetValue("WebSiteName");
                        string ip = (string)_regkey.GetValue("IP");
                        if (ip == "0.0.0.0")
                            strIP = string.Empty;
                        else if (ip != null)
                            strIP = ip;

                        // Port defaults to "80" and Host to empty when the value is absent; a
                        // value of another registry type would fail this cast and be caught below.
                        strPort = (string)_regkey.GetValue("port", "80");

                        strHost = (string)_regkey.GetValue("host", "");
                    }
                    else
                    {
                        Console.WriteLine("Unable to open registry subkey. Hmmm. It is my subkey, why can't I open it?");
                        return;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error retrieving installation registry keys: {0}", e.Message);
                    Console.WriteLine("Exit GetInstallationSettings(). ");
                    Console.Out.Flush();
                    return;
                }
                finally
                {
                    if (_regkey != null)
                        _regkey.Close();
                }
            }
            else
            {
                try
                {
                    if (sitePath.ToUpper().EndsWith("/ROOT"))
                    {
                        int idx = sitePath.ToUpper().LastIndexOf("/ROOT");
                        sitePath = sitePath.Remove(idx, 5);
                    }

                    DirectoryEntry de = new DirectoryEntry(sitePath);
                    strBinding = (string)de.Properties["ServerBindings"][0];
                    // A binding with fewer than three parts throws IndexOutOfRange, which is
                    // caught below and sets all three outputs to null.
                    string[] arrBinding = strBinding.Split(':');
                    strIP = arrBinding[0];
                    strPort = arrBinding[1];
                    strHost = arrBinding[2];

                    if (strIP == null)
                        Console.WriteLine("IP is null");

                    if (strPort == null)
                        Console.WriteLine("Port is null");

                    if (strHost == null)
                        Console.WriteLine("Host is null");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error getting server bindings: {0}", e.Message);
                    // Unlike the registry branch, a failure here yields nulls, so callers must
                    // handle both null and empty.
                    strIP = strPort = strHost = null;
                }
            }
            Console.WriteLine("Exit GetServerBindings()");
        }

        /// <summary>
        ///  The function requires the server binding information. We need to return it to get the vault service correctly. 
        /// </summary>
        /// <param name="strIP"></param>
        /// <param name="strPort"></param>
        /// <param name="bUseVaultServiceSuffix"></param>
        /// <returns></returns>
        private string MakeUrl(string strIP, string strPort, bool bUseVaultServiceSuffix, ref string strHost)
        {
            Console.WriteLine("Entered MakeUrl()");
            string strUrl = string.Empty;
            try
            {
                // We need to determine an address that is accessible from outside 
                // this machine. Localhost/127.0.0.1 will not be accessible from outside.
                String strAddress;
                if ((strHost != null) && (strHost.Length > 0))
                {
                    Console.WriteLine("\tWe have a host: {0}", strHost);
                    strAddress = strHost;
                }
                else if ((strIP != null) && (strIP.Length > 0))
                {
                    Console.WriteLine("We have an IP address: {0}", strIP);
                    strAddress = strIP;
                }
                else
                {
                    strAddress = System.Net.Dns.GetHostEntry(Dns.GetHostName()).HostName;
                    Console.WriteLine("Hostname lookup returned: {0}", strAddress);
                }

                string port;
                // Set up the port, if there is one.
                if (strPort != null && strPort.Length > 0)
                {
                    if (strPort == "80")
                    {
                        Console.WriteLine("Port is default, 80");
                        port = "";
                    }
                    else
                    {
                        Console.WriteLine("Setting port to: {0}", strPort);
                        port = strPort;
                    }
                }
                else
                {
                    Console.WriteLine("Port is default, 80");
                    port = "";
                }

                if (port != null && port.Length > 0)
                {
                    strUrl = String.Format("http://{0}:{1}{2}", strAddress, port, bUseVaultServiceSuffix ? "/VaultService" : String.Empty);
                    strHost = strAddress + ":" + port;
                }
                else
                {
                    strUrl = String.Format("http://{0}{1}", strAddress, bUseVaultServiceSuffix ? "/VaultService" : String.Empty);
                    strHost = strAddress;
                }

                Console.WriteLine("Exit MakeUrl() - {0}", strHost);
            }
            catch
            {
                string s = String.Format("Error making Server URL.  You need to configure the web.config file for Shadow Folders and the {0} Server Home page manually.", Brander.ProductName);
                ProgressText(s);
                Console.WriteLine(s);
            }

            return strUrl;
        }

        /// <summary>
        ///  The function requires the server binding information. We need to return it to get the vault service correctly. 
        /// </summary>
        /// <param name="strIP"></param>
        /// <param name="strPort"></param>
        /// <returns></returns>
        private string MakeUrl(string strIP, string strPort, ref string strHost)
        {
            return MakeUrl(strIP, strPort, true, ref strHost);
        }

        #endregion IIS manipulation routines

        /// <summary>
        /// Runs only on IIS6 or later. AppCreate3 with mode 0 makes the directory an in-process
        /// application bound to the named pool, and the final true creates the pool if it is
        /// missing. The session timeout is in minutes, so 4320 is 3 days.
        /// </summary>
        public void AssignAppPool(string vdirpath, string strAppPoolName, string strAppName)
        {
            if (!_bIsIIS6OrLater)
                return;

            Console.WriteLine("Assigning app pool, {0} : {1}, on '{2}'.", strAppPoolName, strAppName, vdirpath);
            DirectoryEntry ent = new DirectoryEntry(vdirpath);
            // Argument order is mode, pool name, create-pool flag.
            object[] objArr = { 0, strAppPoolName, true };
            ent.Invoke("AppCreate3", objArr);
            ent.Properties["AuthAnonymous"][0] = true;
            ent.Properties["AspAllowSessionState"][0] = true;
            ent.Properties["AspSessionTimeout"][0] = (Int32)4320;
            ent.Properties["AppFriendlyName"][0] = strAppName;
            ent.CommitChanges();
            ent.Close();
            Console.WriteLine("Assigned app pool on '{0}'.", vdirpath);
        }

        /// <summary>
        /// Creates the pool only if it is not found. Recycle time, periodic restart and idle
        /// timeout are set to off or 0 so the worker process is not recycled on a timer.
        /// </summary>
        public void CreateAppPool(string sIISPath, string AppPoolName)
        {
            if (!_bIsIIS6OrLater)
                return;

            // Will end up with Root IIS://localhost/W3SVC/1/ROOT
            // Convert to     IIS://localhost/W3SVC/Apppools
            string appPoolPath = sIISPath.Substring(0, sIISPath.IndexOf("W3SVC") + 6) + "AppPools";

            Console.WriteLine("Creating app pool, {0}, on '{1}'.", AppPoolName, appPoolPath);
            DirectoryEntry newpool;
            DirectoryEntry apppool = new DirectoryEntry(appPoolPath);
            DirectoryEntry findPool = null;
            try
            {
                // Find throws when the child is absent; that is treated as "does not exist".
                findPool = apppool.Children.Find(AppPoolName, "IIsApplicationPool");
            }
            catch
            {
            }

            if (findPool == null)
            {
                newpool = apppool.Children.Add(AppPoolName, "IIsApplicationPool");
                newpool.Properties["AppPoolRecycleTime"][0] = false;
                newpool.Properties["PeriodicRestartTime"][0] = 0;
                newpool.Properties["IdleTimeout"][0] = 0;
                newpool.CommitChanges();
                Console.WriteLine("Created app pool on '{0}'.", appPoolPath);
            }
            else
                Console.WriteLine("App Pool already exists");
        }

        /// <summary>
        /// strIISVirDirPath is always set, even on failure, so callers get the intended path
        /// whether or not it was created. Errors are reported by message box and are not rethrown.
        /// </summary>
        private void CreateVirDir(string sIISPath,
                string sPhysicalPath,
                string sVirDirName,
                string strAppName,
                out string strIISVirDirPath)
        {
            // We are trying to get the vault service working.
            //
            // We cannot create a virtual directory at the root of a website.
            // We cannot create a virtual directory inside a vdir that is marked as an application.
            // A vdir must be a child of another vdir or website that is marked as an application.
            // So this code creates the VaultService vdir under the application that was created to support the website.

            // This is the actual path that will be constructed to be the IIS virtual directory that is going to be created.
            strIISVirDirPath = String.Format("{0}/{1}", sIISPath, sVirDirName);

            progressBar1.Value = 0;
            progressBar1.Maximum = 4;

            ProgressText(false, "Creating the Virtual Directory, {0}...", sVirDirName);

            DirectoryEntry newVDirParent = null;
            DirectoryEntry newVDir = null;

            try
            {
                // Confirm our parent directory exists.
                if (VirDirExists(sIISPath))
                {
                    Console.WriteLine("Confirmed our website '{0}' exists.", sIISPath);
                    Console.WriteLine("The directory physical path is '{0}' and the name is '{1}'", sPhysicalPath, sVirDirName);

                    newVDirParent = new DirectoryEntry(sIISPath);
                    progressBar1.Value += 1;
                    DirectoryEntries CurVDirEntries = newVDirParent.Children;
                    Console.WriteLine("Checking for existing directory at '{0}'", strIISVirDirPath);
                    progressBar1.Value += 1;

                    // Check for existing folder first.
                    if (VirDirExists(strIISVirDirPath) == false)
                    {
                        Console.WriteLine("Begin creating the Virtual Directory '{0}'.", sVirDirName);
                        // The new child uses the parent's schema class, so it matches whatever
                        // kind of node sIISPath is.
                        newVDir = CurVDirEntries.Add(sVirDirName, newVDirParent.SchemaClassName);
                        Console.WriteLine("Added the Virtual Directory '{0}'. Commiting the Add to the IIS Metabase", sVirDirName);

                        // The directory must be committed before its properties are set. The
                        // properties are then committed again in a separate step.
                        newVDir.CommitChanges();

                        Console.WriteLine("Changes have been commited to IIS Metabase. Now giving setting path to files on disk and giving them read access");
                        newVDir.Properties["Path"][0] = sPhysicalPath;

                        Console.WriteLine("Changes have been commited to IIS Metabase. Now giving setting path to files on disk etc.");
                        newVDir.Properties["AccessRead"][0] = true;
                        // The value 0x40000000 is the EnableDefaultDoc flag with browsing bits
                        // cleared, so directory listing stays off while default documents are
                        // served.
                        newVDir.Properties["DirBrowseFlags"][0] = 0x40000000;
                        //Set the default docs

                        newVDir.Properties["DefaultDoc"][0]
                                =
                                String.Format("{0},{1},index.htm",
                                        VAULTHOME,
                                        VAULTWEBHOME);

                        // Only TelraRa gets a wildcard script map to ASP.NET. The 64-bit ISAPI dll,
                        // when present, replaces the 32-bit mapping and does not add to it.
                        if (String.Compare(sVirDirName, "TelraRa", true) == 0)
                        {
                            string aspnetisapiPath = Path.Combine(CURRENT_DOTNET_RUNTIME_DIR, "aspnet_isapi.dll");
                            newVDir.Properties["ScriptMaps"][0] = "*," + aspnetisapiPath + ",0,All";

                            aspnetisapiPath = Path.Combine(CURRENT_DOTNET_RUNTIME_DIR_64, "aspnet_isapi.dll");
                            if (File.Exists(aspnetisapiPath))
                            {
                                newVDir.Properties["ScriptMaps"][0] = "*," + aspnetisapiPath + ",0,All";
                            }
                        }
                        newVDir.CommitChanges();
                        Console.WriteLine("Path, Access, browse flags and default doc have been commited to IIS Metabase.");

                        progressBar1.Value += 1;
                        Console.WriteLine("Creating the Virtual Directories application.");
                        object[] args = { 2 };
                        // AppCreate2 mode 2 creates a pooled (out-of-process pooled) application.
                        newVDir.Invoke("AppCreate2", args);

                        // Commit it all
                        newVDir.CommitChanges();
                        Console.WriteLine("The Virtual Directory application has been created.  Now setting the application name");

                        DirectoryEntry appVDir = new DirectoryEntry(strIISVirDirPath);
                        if (appVDir != null)
                        {
                            appVDir.Properties["AppFriendlyName"].Clear();
                            appVDir.Properties["AppFriendlyName"].Add(strAppName);
                            appVDir.CommitChanges();
                            Console.WriteLine("Application name has been committed.");
                            appVDir.Close();
                        }
                        else
                        {
                            Console.WriteLine("Application name was not committed.  If desired, you may recreate the application by hand within IIS Manager.");
                        }

                        // On 64-bit or Vista-and-later systems aspnet_regiis -s is skipped. It is
                        // still run on an existing directory so its framework version is
                        // corrected.
                        if (IsWindows64orVista() == false)
                        {
                            Console.WriteLine("Verifying that " + strIISVirDirPath + " is using the correct .NET framework version (" + CURRENT_DOTNET_RUNTIME_VERSION + ")");

                            // Now wiring the APP_PATH up to use the proper IIS ISAPI dll.
                            ExecInstallProcess(GetASPNetRegIISStartInfo(CURRENT_DOTNET_RUNTIME_VERSION), "-s " + NormalizePath(strIISVirDirPath));

                            Console.WriteLine(".NET framework version (" + CURRENT_DOTNET_RUNTIME_VERSION + ") verified");
                        }

                        progressBar1.Value = progressBar1.Maximum;

                        ProgressText(true, "OK");
                    }
                    else
                    {
                        Console.WriteLine("The virtual directory already exists.");

                        if (IsWindows64orVista() == false)
                        {
                            Console.WriteLine("Verifying that " + strIISVirDirPath + " is using the correct .NET framework version (" + CURRENT_DOTNET_RUNTIME_VERSION + ")");

                            // Now wiring the APP_PATH up to use the proper IIS ISAPI dll.
                            ExecInstallProcess(GetASPNetRegIISStartInfo(CURRENT_DOTNET_RUNTIME_VERSION), "-s " + NormalizePath(strIISVirDirPath));

                            Console.WriteLine(".NET framework version (" + CURRENT_DOTNET_RUNTIME_VERSION + ") verified");
                        }
                        ProgressText(true, "Already Exists.");
                    }
                }
                else
                {
                    Console.WriteLine("The webserver path '{0}' was not found.", sIISPath);
                    ProgressText(true, "Failed. Web Server not found.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception trying to create the virtual folder: {0}", e.Message);
                Console.Out.Flush();
                ProgressText(true, "Failed.");
                MessageBox.Show(this, "Unable to create the Virtual Directory in IIS. You will need to do this manually.",
                        MSGBOXTITLE);
            }
            finally
            {
                if (newVDir != null)
                    newVDir.Close();

                if (newVDirParent != null)
                    newVDirParent.Close();
            }
        }

        /// <summary>
        /// Returns true for any OS major version 6 or above. The Minor &gt;= 0 check is always
        /// true. It also returns true whenever the Wow6432Node registry key exists, which happens
        /// on 64-bit Windows.
        /// </summary>
        private bool IsWindows64orVista()
        {
            bool retVal = false;
            RegistryKey _regkey = null;

            // Check for Vista and other recent Windows OSes other than XP
            if (System.Environment.OSVersion.Version.Major >= 6)  // Windows 7, 2008/Vista, 2008 Server
            {
                retVal = (System.Environment.OSVersion.Version.Minor >= 0);
                Console.WriteLine("Installing on Vista, Windows Server 2008, or Windows 7...");
            }

            // check for wow64 in registry
            string wow64SubKey = "SOFTWARE\\Wow6432Node";
            try
            {
                _regkey = Registry.LocalMachine.OpenSubKey(wow64SubKey);
                if (_regkey != null)
                {
                    Console.WriteLine("Found SOFTWARE\\Wow6432Node key");
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                retVal = false;
                Console.WriteLine("Did not find SOFTWARE\\Wow6432Node key - not a 64 bit machine: " + e.Message);
            }
            finally
            {
                if (_regkey != null)
                    _regkey.Close();
            }

            return retVal;
        }


        public void DeleteAppPool(string sitePath, string AppPoolName)
        {
            if (!_bIsIIS6OrLater)
                return;

            try
            {
                // Will end up with IIS://localhost/W3SVC/1/ROOT
                // Convert to IIS://localhost/W3SVC/Apppools
                string appPoolPath = sitePath.Substring(0, sitePath.IndexOf("W3SVC") + 6) + "AppPools";

                Console.WriteLine("Deleting app pool on '{0}'.", appPoolPath);
                DirectoryEntry newpool;
                DirectoryEntry apppool = new DirectoryEntry(appPoolPath);

                newpool = apppool.Children.Find(AppPoolName, "IIsApplicationPool");
                apppool.Children.Remove(newpool);
                apppool.CommitChanges();
                Console.WriteLine("Deleted app pool on '{0}'.", appPoolPath);
            }
            catch
            {
                MessageBox.Show(this, "Couldn't delete app pool " + AppPoolName);
            }
        }

        /// <summary>
        /// An empty site path falls back to site 1. The delete is done by calling Delete on the
        /// parent with the class and name, not by removing the child entry directly.
        /// </summary>
        private void DeleteVirDir(string sitePath, string sVirDirName)
        {
            ProgressText(false, "Deleting the Virtual Directory, {0}...", sVirDirName);

            if (sitePath == null || sitePath.Length == 0)
            {
                sitePath = "IIS://LocalHost/W3SVC/1/Root";
                Console.WriteLine("No website path found, trying the default: {0}", sitePath);
            }

            // Now when we actually create the VDir it may be in the site 'Root' or 'Root/APP' depending on IIS5 or IIS6
            string sAppDirPath = sitePath + "/" + sVirDirName;
            Console.WriteLine("Trying to delete virtual directory '{0}'", sAppDirPath);

            try
            {
                object[] args = { "IISWebVirtualDir", sVirDirName };
                if (VirDirExists(sAppDirPath))
                {
                    DirectoryEntry VDir = new DirectoryEntry(sitePath);
                    VDir.Invoke("Delete", args);
                }
                else
                {
                    Console.WriteLine("The virtual directory '{0}' does not exist!", sAppDirPath);
                }
                ProgressText(true, "OK");
            }
            catch (Exception e)
            {
                Console.WriteLine("Delete of Virtual Directory Failed: {0}", e.Message);
                Console.Out.Flush();
                ProgressText(true, "Failed.");
                MessageBox.Show(this, "Unable to delete the Virtual Directory. You will need to do this manually.", MSGBOXTITLE);
            }
        }

        private string NormalizePath(string metabasePath)
        {
            string newPath = metabasePath.ToUpper();
            int tLoc = newPath.IndexOf("W3SVC");
            newPath = newPath.Remove(0, tLoc);
            return newPath;
        }
        private bool IsVistaOrLater()
        {
            Console.WriteLine("Checking Windows Version...");
            bool retVal = false;
            if (Environment.OSVersion.Version.Major >= 6)  // Windows 7 / 2008/Vista/2008 Server
            {
                Console.WriteLine("Internal OS Version at least 6...");
                retVal = (Environment.OSVersion.Version.Minor >= 0);
            }

            return retVal;
        }

        /// <summary>
        /// The process is waited on before the redirected streams are read, so a child that fills a
        /// pipe buffer could block. Any stderr text is thrown as a generic Exception, and that
        /// exception is not caught here, unlike Win32Exception.
        /// </summary>
        private string ExecInstallProcess(ProcessStartInfo startInfo, string args)
        {
            startInfo.Arguments = args;

            Process myprocess = new Process();
            myprocess.StartInfo = startInfo;

            // If Vista, run customaction as an Admin
            if (IsVistaOrLater())
                myprocess.StartInfo.Verb = "runas";

            try
            {
                myprocess.Start();
                myprocess.WaitForExit();

                string err = myprocess.StandardError.ReadToEnd();
                if (err != string.Empty)
                {
                    throw new Exception(err);
                }

                return myprocess.StandardOutput.ReadToEnd();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                return ex.Message;
            }
            finally
            {
                myprocess.Dispose();
            }
        }

        /// <summary>
        /// Builds the path under %SYSTEMROOT%\Microsoft.NET\Framework (32-bit) from the given
        /// version string. Both streams are redirected so ExecInstallProcess can read them.
        /// </summary>
        private ProcessStartInfo GetASPNetRegIISStartInfo(string aspNetVersion)
        {
            string exePath = "";
            exePath = String.Format("{0}\\Microsoft.NET\\Framework\\v{1}\\aspnet_regiis.exe", Environment.GetEnvironmentVariable("SYSTEMROOT"), aspNetVersion);

            ProcessStartInfo startInfo = new ProcessStartInfo(exePath);
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            return startInfo;
        }
    }
}
