/*
 * Runs the uninstall, the form's start-up dispatch to install or uninstall, and the helpers that
 * set up or remove the product's IIS sites, pools and applications. When the form is shown it
 * brands the window, reads the IIS version, then calls Install or Uninstall, turning failures into
 * ExitCode values and restoring console output before silent runs close. Uninstall removes the
 * Start menu entries, lets the user or the silent settings decide whether to drop the product
 * databases, and then clears the IIS setup through ConfigureIIS7 or through the older DeleteVirDir
 * and DeleteAppPool calls. The IIS7 routines share one ServerManager: pools and applications are
 * changed in memory and written only by CommitChanges, and the chosen site and binding go into the
 * registry. The methods share form fields such as ExitCode, _bSilent, _myConn, the service
 * directory paths and progressBar1.
 */
namespace CustomActionExe {
    using System;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using VaultLib;
    using System.IO;
    using System.Management;
    using System.Web;
    using System.Data.SqlClient;
    using System.DirectoryServices;
    using Microsoft.Win32;
    using Microsoft.Web.Administration;
    using Application = Microsoft.Web.Administration.Application;
    using Binding = Microsoft.Web.Administration.Binding;

    public partial class SetupForm : System.Windows.Forms.Form
    {
        #region Uninstall & Repair

        // Uninstall or repair
        void Uninstall()
        {
            // Chooses between two modes using _upgrade. When it is null or empty, a full uninstall
            // runs. When it holds any text, every removal step is skipped and only the finishing
            // block at the end runs, which reports success. GetInstallationSettings fills
            // installDir and websitename and reports whether saved settings exist; that answer
            // decides how the database connection is made.
            System.Console.WriteLine("Entered Uninstall...");
            string installDir;
            string websitename;
            bool installSettingsExist = GetInstallationSettings(out installDir, out websitename);
            progressBar1.Value = 0;
            // The maximum is the SQL_SERVER_2008 constant. Each finished step adds one, and the
            // end of the method jumps straight to the maximum, so the number of steps does not
            // have to match it.
            progressBar1.Maximum = SQL_SERVER_2008;

            if (null == _upgrade || _upgrade.Length == 0)
            {
                System.Console.WriteLine("Performing full uninstall...");
                _bRegularUninstall = true;
                // Remove URL link in Programs folder
                try
                {
                    // Deletes each file in the product's Start menu Programs folder, then the
                    // folder itself. Directory.Delete without recursion fails if a subfolder is
                    // left, and any failure here is swallowed so the uninstall carries on.
                    string startdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), STARTPROGRAMFOLDER);
                    if (Directory.Exists(startdir))
                    {
                        DirectoryInfo folder = new DirectoryInfo(startdir);
                        FileInfo[] files = folder.GetFiles();
                        foreach (FileInfo file in files)
                        {
                            file.Delete();
                        }
                        Directory.Delete(startdir);
                    }
                }
                catch
                {
                }

                bool bSucceeded = true;
                // With saved settings the connection reuses _sqlServer and _bWindowsAuth;
                // otherwise the parameterless overload is used. If the connection fails, the
                // database question is skipped entirely and the uninstall goes on to the IIS
                // cleanup.
                if (installSettingsExist)
                {
                    bSucceeded = ConnectToDatabase(_sqlServer, _bWindowsAuth);
                }
                else
                {
                    bSucceeded = ConnectToDatabase();
                }

                // ask for keeping or dropping db
                if (bSucceeded)
                {
                    // These are the four product databases. If the check reports any of them,
                    // either the silent settings or the prompts below decide whether they are
                    // kept.
                    string[] dbNames = new string[4] { _SGMASTER_DB_NAME, _SGVAULT_DB_NAME,
                                                 _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME };
                    if (CheckForExistingDatabases(dbNames, false))
                    {
                        System.Console.WriteLine("A db was found, asking to keep or drop.");
                        if (_bSilent)
                        {
                            // Silent, just use whatever they set - if drop is set, we try to drop
                            // drop all the databases.
                            if (_bDropDb)
                                DropExistingDatabases();
                        }
                        else
                        {
                            string msg = String.Format("Do you want to keep the {0} database on {1}?", Brander.ProductName, _sqlServer);
                            // In the first prompt, Yes keeps the databases and continues, No leads
                            // to a second confirmation, and Cancel aborts. Button1 (Yes) is the
                            // default, so pressing Enter keeps the data.
                            DialogResult dr = MessageBox.Show(this,
                                    msg,
                                    MSGBOXTITLE,
                                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            if (DialogResult.No == dr)
                            {
                                System.Console.WriteLine("\tUser said to drop it. Asking for confirmation.");
                                // this probably should create a scarier message
                                string newmsg = String.Format("Are you sure you want to drop your {0} database? \n" +
                                    "Choosing 'Yes' will permanently remove the database; 'No' will keep the existing database, and 'Cancel' will cancel the uninstall.", Brander.ProductName);
                                // The confirmation defaults to Button2 (No), so pressing Enter
                                // keeps the databases. Only an explicit Yes drops them; No falls
                                // through and the uninstall continues with the data kept.
                                dr = MessageBox.Show(this,
                                    newmsg,
                                    MSGBOXTITLE,
                                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                                if (dr == DialogResult.Yes)
                                {
                                    // kill the db
                                    System.Console.WriteLine("\tUser wanted to drop the existing database and user.");
                                    DropExistingDatabases();
                                    progressBar1.Value += 1;
                                }
                                else if (dr == DialogResult.Cancel)
                                {
                                    //canceled the uninstall! - abort
                                    System.Console.WriteLine("\tUser canceled the dropping of the database.");
                                    System.Console.Out.Flush();
                                    // Aborting works by throwing. SetupForm_Shown catches the
                                    // exception, shows its text and then sets ExitCode to -1000,
                                    // so the -150 set here does not survive to the exit.
                                    ExitCode = -150;
                                    throw new System.Exception("Canceling the uninstall without dropping the existing database.");
                                }
                            }
                            else if (DialogResult.Cancel == dr)
                            {
                                // canceled the uninstall! - abort
                                System.Console.WriteLine("\tUser requested to cancel the installation without dropping the database.");
                                System.Console.Out.Flush();
                                ExitCode = -150;
                                throw new System.Exception("Canceling the uninstall without dropping the existing database.");
                            }
                        } // end if silent else ask
                    } // end if db exists
                }
                // A nonzero ExitCode left by the earlier calls stops the method here. It returns
                // before any IIS change, before the success message, and before ExitCode is reset
                // to 0 at the end.
                if (ExitCode != 0) return;

                // Helpers.UseIIS7Config picks between ConfigureIIS7 and the older per-directory
                // removal. Only the older branch calls RemoveInstallationSettings.
                if (Helpers.UseIIS7Config() == true)
                {
                    ConfigureIIS7(websitename);
                }
                else
                {
                    // Remove the vdrs.  MUST DO THIS BEFORE REMOVING THE USERS B/C THIS RESTARTS THE APPPOOL.
                    #region Remove Virtual Directories in both wwwroot and appPools folders
                    DeleteVirDir(installDir, "VaultService");
                    progressBar1.Value += 1;

                    DeleteVirDir(installDir, "TelraRa");
                    progressBar1.Value += 1;

                    DeleteVirDir(installDir, "VaultShadowFolder");
                    progressBar1.Value += 1;

                    DeleteVirDir(installDir, "VaultIndexService");
                    progressBar1.Value += 1;

                    DeleteVirDir(installDir, "VaultNotifyService");
                    progressBar1.Value += 1;

                    // The pools are removed only after all five virtual directories that run in
                    // them are gone.
                    DeleteAppPool(installDir, TELRARA_APPPOOL_NAME);
                    DeleteAppPool(installDir, NOTIFY_APPPOOL_NAME);
                    DeleteAppPool(installDir, INDEX_APPPOOL_NAME);
                    DeleteAppPool(installDir, SHADOW_APPPOOL_NAME);
                    DeleteAppPool(installDir, VAULT_APPPOOL_NAME);
                    #endregion
                    // Remove InstallXML settings
                    RemoveInstallationSettings();
                    progressBar1.Value += 1;
                }
            }

            // Reached in both modes on every path that did not return or throw. It fills the bar,
            // turns the Cancel button into OK, marks the form done and reports success with
            // ExitCode 0.
            progressBar1.Value = progressBar1.Maximum;
            buttonCancel.Text = "OK";
            _bDone = true;
            ExitCode = 0;
            ProgressText(false, "Your {0} Server Configuration has been successfully uninstalled.", Brander.ProductName);
        }
        #endregion

        private void SetupForm_Shown(object sender, System.EventArgs e)
        {
            // Handles the form's Shown event and is where the real work starts. It brands the
            // window, leaves early for skip runs and upgrade uninstalls, checks the IIS version,
            // and then runs Install or Uninstall. Refresh paints the new title and icon before the
            // long synchronous work below blocks the UI thread.
            this.Icon = System.Drawing.Icon.FromHandle(Brander.getInstance().getIconBitmap16().GetHicon());
            this.Text = String.Format("{0} Server Configuration", Brander.ProductName);
            this.BringToFront();
            this.Refresh();

            // With _bSkipMe set, the handler reports success and returns at once. This return also
            // skips the Close and Exit calls at the end.
            if (_bSkipMe)
            {
                ExitCode = 0;
                return;
            }

            // During an install/upgrade, we will be recursively called.
            // During an uninstall, we don't need to deal with that of course.
            // When we upgrade, we do an uninstall first, and then an install.

            // When we determine we're uninstalling, we don't need to come in here recursively
            // The exit() will pull everything down.
            if (_bUninstall && null != _upgrade && _upgrade.Length > 0)
            {
                // An uninstall during an upgrade (non-empty _upgrade) exits the application with
                // code 0 before Uninstall is ever called.
                ExitCode = 0;
                System.Windows.Forms.Application.Exit();
                return;
            }

            try
            {
                ProgressText(true, "Looking for IIS Version ");
                System.Console.WriteLine("Determining IIS Version");
                // The flag is true for a major version of 6 or more; for example, 7 gives true and
                // 5 gives false. A failure here sets ExitCode 800 and rethrows out of the handler,
                // so neither Install nor Uninstall runs.
                _bIsIIS6OrLater = Helpers.GetIISMajorVersion() >= 6;

            }
            catch (Exception e2)
            {
                System.Console.WriteLine("Error looking for IIS version: \r\n\t" + e2.Message);
                System.Console.Out.Flush();
                ProgressText(true, "Failed");
                ExitCode = 800;
                throw e2;
            }

            // ok we should be ok, go through the install or uninstall
            try
            {
                if (!_bUninstall)
                {
                    // PrepareLog gets true for install and false for uninstall. Both branches read
                    // the local IIS user name into _netIdentityUserIIS6 before they start.
                    PrepareLog(true);
                    _netIdentityUserIIS6 = Helpers.GetLocalIISUserName();
                    Install();
                }
                else
                {
                    PrepareLog(false);
                    _netIdentityUserIIS6 = Helpers.GetLocalIISUserName();
                    Uninstall();
                }
            }
            catch (Exception e2)
            {
                // Every exception from Install or Uninstall ends here, including the user's cancel
                // inside Uninstall. It is logged, shown in a message box, and ExitCode becomes
                // -1000.
                System.Console.WriteLine("Unhandled Exception: {0}", e2.Message);
                MessageBox.Show(this, "Installation caught an exception.  Installation cannot continue.  Please contact technical support at  http://support.dorlaren.com  -- " + e2.Message);
                ExitCode = -1000;
            }

            System.Console.WriteLine("ExitCode on exit: {0}", ExitCode);
            // Console.Out is switched to _stdOut only after flushing, so text still buffered in
            // the current writer is written out first.
            if (null != _stdOut)
            {
                System.Console.Out.Flush();
                System.Console.SetOut(_stdOut);
            }
            // Otherwise the form stays open for the user after the work finishes.
            if (_bSilent)
            {
                // keep us from possibly going into the gui loop
                Close();
                System.Windows.Forms.Application.Exit();
            }
            return;
        }



        // COMPONENT HACK
        void RenameOldCustomActionsDll()
        {
            // Moves bin\customactions.dll under _strVaultServiceDir aside to customactions.bak.
            // Any older .bak is deleted first because File.Move fails when the target already
            // exists. If the .dll is missing nothing is moved, and any IO error is only logged.
            string customActionFile = Path.Combine(_strVaultServiceDir, "bin\\customactions.dll");
            string newcustomActionFile = Path.Combine(_strVaultServiceDir, "bin\\customactions.bak");
            try
            {
                if (newcustomActionFile != null && File.Exists(newcustomActionFile))
                {
                    File.Delete(newcustomActionFile);
                }
                if (customActionFile != null && File.Exists(customActionFile))
                {
                    File.Move(customActionFile, newcustomActionFile);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error trying to move/delete the old customactions.dll: {0}", ex.Message);
            }
        }

        int CheckForConnToSgvaultDB()
        {
            // Counts the sessions on _myConn's server that are using the _SGVAULT_DB_NAME
            // database, by reading sp_who. _myConn must already be open. On any error it logs and
            // returns the count reached so far, so a failure and a real zero look the same to the
            // caller.
            SqlDataReader sqlReader = null;
            int numConn = 0;
            try
            {
                SqlCommand sqlComm = new SqlCommand("EXEC sp_who", _myConn);
                sqlReader = sqlComm.ExecuteReader();

                while (sqlReader.Read())
                {
                    // Column 6 of the sp_who result is the database name, and a NULL there is
                    // turned into the text NULL. The comparison is ordinal and case-sensitive, so
                    // a name that differs only in case is not counted.
                    string db = !sqlReader.IsDBNull(6) ? sqlReader.GetString(6) : "NULL";

                    if (db.Equals(_SGVAULT_DB_NAME))
                    {
                        numConn++;
                    }
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception encountered: {0}", ex.Message);
                System.Console.Out.Flush();
            }
            finally
            {
                if (null != sqlReader)
                    sqlReader.Close();
            }
            return numConn;
        }

        // move the sgmaster db/log files - they will be moved and the db will be detached.
        void MoveExtraneousSgmasterDB()
        {
            // Detaches the sgmaster database and renames its data and log files with a timestamp,
            // so the files are kept but no longer attached. sp_helpfile lists the files of the
            // current database; column 0 is the logical name and column 2 is the physical path.
            // Errors at any step are logged and swallowed, and whatever was already done stays
            // done.
            SqlDataReader sqlReader = null;
            int rows = 0;
            String temp;

            // fullfile paths
            String mdfFile = "";
            String ldfFile = "";
            try
            {
                SqlCommand sqlComm = new SqlCommand("USE sgmaster; EXEC sp_helpfile", _myConn);
                sqlReader = sqlComm.ExecuteReader();

                while (sqlReader.Read())
                {
                    if (!sqlReader.IsDBNull(0))
                    {
                        temp = sqlReader.GetString(0); // the logical file name, data or log

                        // A row counts only when its logical name is _SGMASTER_DB_NAME (the data
                        // file) or sgmaster_log (the log file). Any other files of the database
                        // are ignored.
                        if (temp == _SGMASTER_DB_NAME)
                        {
                            mdfFile = !sqlReader.IsDBNull(2) ? sqlReader.GetString(2) : "NULL";
                            rows++;
                        }
                        else if (temp == "sgmaster_log")
                        {
                            ldfFile = !sqlReader.IsDBNull(2) ? sqlReader.GetString(2) : "NULL";
                            rows++;
                        }
                    }
                }

                // The reader is closed before the next command because a connection without
                // multiple active result sets cannot run another command while a reader is open.
                sqlReader.Close();

                // The batch above left this connection in sgmaster. The USE_MASTER_DB command runs
                // before sp_detach_db, which cannot detach a database that the current session is
                // using.
                String strCmd2 = USE_MASTER_DB;
                ExecuteSqlCommand(strCmd2);

                // rename and detach, if successful keep going...
                if (rows == 2)
                {
                    // append time stamp
                    String timestamp = System.DateTime.Now.ToString("yyyyMMddhhmm");
                    // In the stamp format, hh is the 12-hour clock and there is no AM/PM marker.
                    String cmd;

                    // The detach must come before the moves, because SQL Server keeps the files
                    // open while the database is attached.
                    cmd = "EXEC sp_detach_db 'sgmaster'";
                    ExecuteSqlCommand(cmd);

                    //move to a temp file
                    string newName;
                    // Cutting off the last four characters removes the extension:
                    // D:\Data\sgmaster.mdf becomes D:\Data\sgmaster, and then _ plus the stamp
                    // plus .mdf is appended. The log name is built the same way but always ends in
                    // .LDF.
                    newName = mdfFile.Substring(0, mdfFile.Length - 4);
                    newName = newName + "_" + timestamp + ".mdf";

                    string newlogName;
                    newlogName = ldfFile.Substring(0, ldfFile.Length - 4);
                    newlogName = newlogName + "_" + timestamp + ".LDF";

                    // Both files stay in their original folder under the new names.
                    File.Move(mdfFile, newName);
                    File.Move(ldfFile, newlogName);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception encountered: {0}", ex.Message);
                System.Console.Out.Flush();
            }
            finally
            {
                if (null != sqlReader)
                    sqlReader.Close();
            }
            return;
        }

        // IIS6 (and earlier).
        string GetWebSitePath()
        {
            // Returns the IIS6-style path of the site to install under, or null when no site
            // exists or the user cancels. WebSites() fills _webSites on first use, and the list is
            // reused on later calls.
            ProgressText(true, "{0}Pre-Website Check...", System.Environment.NewLine);

            if (null == _webSites || (null != _webSites && 0 == _webSites.Count))
            {
                ProgressText(true, "{0}Entering Website Check...", System.Environment.NewLine);
                WebSites();
                ProgressText(true, "{0}Successfully exited Website Check...", System.Environment.NewLine);
            }

            System.Console.WriteLine("Found {0} websites.", _webSites.Count);

            if (0 == _webSites.Count)
            {
                ProgressText(true, "Error: Unable to locate any websites on this machine. You will need to create the Virtual Directories manually.");
                return null;
            }
            // With a single site, or in silent mode, the first entry is used without a dialog and
            // /Root is appended to its path. The assignment also writes that longer path back into
            // the DirectoryEntry held in _webSites.
            if (_webSites.Count == 1 || (true == _bSilent))
            {
                DirectoryEntry de = (DirectoryEntry)_webSites[0];
                return de.Path = de.Path + "/Root";
            }

            // Otherwise FormWebsite lets the user pick a site. Its ChosenSite string is returned
            // as given, without /Root appended.
            FormWebsite fw = new FormWebsite();
            fw.WebSites = _webSites;
            DialogResult dr3 = fw.ShowDialog(this);
            if (dr3 == DialogResult.Cancel)
                return null;
            string website = fw.ChosenSite;
            ProgressText(true, "You chose to put {0} on website: '{1}'", Brander.ProductName, website);
            return website;
        }


        #region IIS7+ routines

        Site GetIIS7WebSite(ServerManager sm)
        {
            // Picks the IIS7 site to use: the only site, the first site in silent mode, or else
            // the one chosen in FormIIS7Website. Returns null when sm has no sites or the dialog
            // is cancelled, so callers must check. count is assigned inside the condition and
            // holds a valid value only when the condition is true.
            Site webSite = null;
            int count = 0;

            if (null != sm && null != sm.Sites && 0 < (count = sm.Sites.Count))
            {
                if (count == 1 || true == _bSilent)
                {
                    webSite = sm.Sites[0];
                }
                else
                {
                    FormIIS7Website fw = new FormIIS7Website();
                    fw.WebSites = sm.Sites;
                    DialogResult dr = fw.ShowDialog(this);
                    if (dr != DialogResult.Cancel)
                    {
                        webSite = fw.ChosenSite;
                        ProgressText(true, "You chose website: '{0}'", webSite.Name);
                    }
                    fw.Dispose();
                }
            }
            else
            {
                ProgressText(true,
                      "Error: Unable to locate any websites on this machine. You will need to create the IIS virtual directories manually.");
            }

            return webSite;
        }

        // Used IIS7.  Uses Registry instead of installation.xml.
        void SetInstallationSettings(string websitename, string ip, string host, int port)
        {
            // Writes the site name, IP, host header and port under the _SGKEY subkey of
            // HKEY_LOCAL_MACHINE. CreateSubKey opens the key if it already exists, so existing
            // values are overwritten. The port is stored as a string, so 80 becomes "80". On
            // failure ExitCode becomes 301 and the exception goes back to the caller, while the
            // finally block still closes the key.
            string key = _SGKEY;
            RegistryKey rk = null;
            try
            {
                rk = Registry.LocalMachine.CreateSubKey(key);
                rk.SetValue("WebSiteName", websitename);
                rk.SetValue("IP", ip);
                rk.SetValue("host", host);
                rk.SetValue("port", port.ToString());
            }
            catch (Exception e)
            {
                ExitCode = 301;
                System.Console.WriteLine("Error saving iis7 registry keys: {0}", e.Message);
                System.Console.Out.Flush();
                throw e;
            }
            finally
            {
                if (null != rk)
                    rk.Close();
            }
            System.Console.WriteLine("Exit SetInstallationSettings() success");
        }

        void SaveIIS7Settings(Site site)
        {
            // Chooses which binding to record. The first http binding wins and ends the scan; an
            // https binding seen before it is kept only as a fallback. If there is no http
            // binding, the last https binding in the list is used; if there is neither, a new
            // binding is added.
            Binding httpBinding = null;
            Binding httpsBinding = null;
            foreach (Binding binding in site.Bindings)
            {
                if (String.Compare(binding.Protocol, "http", true) == 0)
                {
                    httpBinding = binding;
                    break;
                }
                else if (String.Compare(binding.Protocol, "https", true) == 0)
                {
                    httpsBinding = binding;
                }
            }

            if (null == httpBinding)
            {
                if (null != httpsBinding)
                {
                    httpBinding = httpsBinding;
                    string msg = "Could not find a site binding for HTTP. Using HTTPS in its place.";
                    ProgressText(true, msg);
                    System.Console.WriteLine(msg);
                }
                else
                {
                    string msg = "Could not find a site binding for HTTP or HTTPS. Creating a new binding for http on port 80...";
                    ProgressText(false, msg);
                    System.Console.Write(msg);
                    // Binding information has the form IP:port:host, so *:80: means all addresses,
                    // port 80 and no host header. The binding is only added to the in-memory
                    // configuration and reaches IIS only if this ServerManager's changes are
                    // committed later.
                    httpBinding = site.Bindings.Add("*:80:", "http");
                    msg = "OK";
                    ProgressText(true, msg);
                    System.Console.WriteLine(msg);
                }
            }

            // The recorded port comes from the chosen binding; for example, a binding of *:8080:
            // stores "8080".
            SetInstallationSettings(site.Name, httpBinding.EndPoint.Address.ToString(), httpBinding.Host, httpBinding.EndPoint.Port);
        }


        void CreateIIS7AppPool(ref ServerManager sm, string strAppPoolName,
            ManagedPipelineMode mode,
            ProcessModelIdentityType idType,
            out ApplicationPool appPool)
        {
            // Finds or creates the named pool in sm and sets its .NET runtime, its pipeline mode
            // and, when _nAuthType is 2, a specific account. Nothing is committed here; the
            // caller's CommitChanges writes the changes. On failure the user is told to configure
            // the pool manually, and appPool is left null or only partly set.
            appPool = null;

            try
            {
                appPool = sm.ApplicationPools[strAppPoolName];
                if (null == appPool)
                {
                    ProgressText(false, "Creating {0}...", strAppPoolName);
                    appPool = sm.ApplicationPools.Add(strAppPoolName);
                    // A zero TimeSpan turns off idle shutdown and periodic recycling. These
                    // settings and the identity type are applied only to newly created pools, so
                    // an existing pool keeps its own values.
                    appPool.ProcessModel.IdleTimeout = new TimeSpan(0, 0, 0, 0);
                    appPool.Recycling.PeriodicRestart.Time = new TimeSpan(0, 0, 0, 0);
                    appPool.ProcessModel.IdentityType = idType;

                    ProgressText(true, "  {0} created.", strAppPoolName);
                }
                else
                {
                    ProgressText(true, "Modifying {0}...", strAppPoolName);
                }

                // This text names the requested idType, not the pool's actual identity. The two
                // can differ for an existing pool or when _nAuthType is 2.
                string strIdentityType = "UNKNOWN";
                switch (idType)
                {
                    case ProcessModelIdentityType.ApplicationPoolIdentity:
                        strIdentityType = "ApplicationPoolIdentity";
                        break;
                    case ProcessModelIdentityType.LocalService:
                        strIdentityType = "LocalService";
                        break;
                    case ProcessModelIdentityType.LocalSystem:
                        strIdentityType = "LocalSystem";
                        break;
                    case ProcessModelIdentityType.NetworkService:
                        strIdentityType = "NetworkService";
                        break;
                    case ProcessModelIdentityType.SpecificUser:
                        strIdentityType = "SpecificUser";
                        break;
                }

                // The runtime version and pipeline mode are applied to new and existing pools
                // alike.
                appPool.ManagedRuntimeVersion = CURRENT_DOTNET_RUNTIME_VERSION_APPPOOL;
                appPool.ManagedPipelineMode = mode;
                // Auth type 2 replaces the identity with SpecificUser and the _netIdentityUser
                // credentials, on existing pools as well as new ones.
                if (_nAuthType == 2)
                {
                    // Want to use specific user - need this option
                    appPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                    appPool.ProcessModel.UserName = _netIdentityUser;
                    appPool.ProcessModel.Password = _netIdentityPwd;
                }

                string strMode = "UNKNOWN";
                switch (mode)
                {
                    case ManagedPipelineMode.Classic:
                        strMode = "Classic";
                        break;
                    case ManagedPipelineMode.Integrated:
                        strMode = "Integrated";
                        break;
                }

                ProgressText(true, "Properties: Id={0}, .NET={1}, Mode={2}", strIdentityType, appPool.ManagedRuntimeVersion, strMode);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, String.Format("Unable to create the {0}.  You will need to configure it manually.", strAppPoolName), Brander.ProductName, MessageBoxButtons.OK);
                ProgressText(true, "Unable to create the {0}.  You will need to configure it manually. Excpetion: {1}", strAppPoolName, e.Message);
            }
        }


        void CreateIIS7Application(ref Site site, string strAppName,
            string strPhysicalPath,
            string strAppPoolName, out Application app)
        {
            // Makes sure an application exists at /strAppName in site, mapped to strPhysicalPath
            // and run by strAppPoolName; for example, VaultService becomes /VaultService. An
            // existing application is removed and added again so its path and pool are replaced.
            // On failure the error is shown and logged, and app may be null.
            app = null;
            try
            {
                //get application - remove and add so physical path is updated.
                string appPath = String.Format("/{0}", strAppName);
                app = site.Applications[appPath];
                if (null != app)
                {
                    site.Applications.Remove(app);
                }
                //create the application
                app = site.Applications.Add(appPath, strPhysicalPath);
                app.ApplicationPoolName = strAppPoolName;
            }
            catch (Exception e)
            {
                MessageBox.Show(this, String.Format("Unable to create the application {0} in IIS.  You will need to configure the applications manually.", strAppName), Brander.ProductName, MessageBoxButtons.OK);
                ProgressText(true, "Unable to create the applications {0} in IIS.  You will need to configure the applications manually. Exception: {1}", strAppName, e.Message);
            }
        }

        void CreateIIS7ApplicationsAndPutInAppPool(ServerManager sm, Site site)
        {
            // Creates the five pools and five applications under site, points each application's
            // root virtual directory at its folder, and writes everything with one CommitChanges.
            // Returns at once if sm or site is null.
            if (null == sm || null == site)
            {
                ProgressText(true, "Error: No valid ServerManager or Site. You will need to create the Application Pool manually.");
                return;
            }

            // define a flag to control whether the server manager
            // changes are saved. it is only set once all the
            // virtual directories were set up without error.
            bool bAddVirDirs = false;

            // The identity type is chosen by IIS version: 7.5 and later (for example 7.5, 8.0 or
            // 10.0) get ApplicationPoolIdentity, while 7.0 gets NetworkService.
            int mj, mn;
            Helpers.GetIISVersion(out mj, out mn);
            // switched from NetworkService to ApplicationPoolIdentity
            ProcessModelIdentityType iType = (mj > 7 || (mj == 7 && mn >= 5)) ? ProcessModelIdentityType.ApplicationPoolIdentity : ProcessModelIdentityType.NetworkService;

            // keep track if an existing DefaultAppPool Type. If
            // IIS was migrated from 6.0 -> 7.0 -> 7.5 or some
            // other combination, we cannot use 7.5 properties
            // (ApplicationPoolIdentity). Note the default app pool
            // cannot be removed, so it will have the left over AppPool
            // type from the migration.
            try
            {
                // If DefaultAppPool exists with a different identity type, that type is used for
                // all five pools instead. A failure while reading it is ignored, and the
                // version-based choice stands.
                ApplicationPool ap = sm.ApplicationPools["DefaultAppPool"];
                if (null != ap)
                {
                    if (ap.ProcessModel.IdentityType != iType)
                    {
                        ProgressText(true, "Switching out Default Application Pool Type from IIS {0}.{1}", mj, mn);
                        iType = ap.ProcessModel.IdentityType;
                    }
                }
            }
            catch { }

            // create/add the application pools
            ApplicationPool sgManagerPool = null;
            ApplicationPool sgSchedulerPool = null;
            ApplicationPool sgFtwPool = null;
            ApplicationPool sgNotifyPool = null;
            ApplicationPool telraRaPool = null;
            // All five pools share the same identity type. TelraRa runs in Classic pipeline mode
            // and the other four run in Integrated mode.
            CreateIIS7AppPool(ref sm, VAULT_APPPOOL_NAME, ManagedPipelineMode.Integrated, iType, out sgManagerPool);
            CreateIIS7AppPool(ref sm, SHADOW_APPPOOL_NAME, ManagedPipelineMode.Integrated, iType, out sgSchedulerPool);
            CreateIIS7AppPool(ref sm, INDEX_APPPOOL_NAME, ManagedPipelineMode.Integrated, iType, out sgFtwPool);
            CreateIIS7AppPool(ref sm, NOTIFY_APPPOOL_NAME, ManagedPipelineMode.Integrated, iType, out sgNotifyPool);
            CreateIIS7AppPool(ref sm, TELRARA_APPPOOL_NAME, ManagedPipelineMode.Classic, iType, out telraRaPool);

            // create/add the applications
            Application sgManagerApp = null;
            Application telraRaApp = null;
            Application sgSchedulerApp = null;
            Application sgFtwApp = null;
            Application sgNotifyApp = null;

            ProgressText(true, "Creating Applications in IIS for web services...");
            // Each application is tied by name to a pool created above. If creating an application
            // fails, its variable may stay null.
            CreateIIS7Application(ref site, "VaultService", _strVaultServiceDir, VAULT_APPPOOL_NAME, out sgManagerApp);
            ProgressText(true, "VaultService application created.");

            ProgressText(true, "Creating Applications in IIS for {0} web services...", "VaultShadowFolder");
            CreateIIS7Application(ref site, "VaultShadowFolder", _strVaultShadowFolderDir, SHADOW_APPPOOL_NAME, out sgSchedulerApp);
            ProgressText(true, "VaultShadowFolder application created.");

            ProgressText(true, "Creating Applications in IIS for Find in Files Index web services...");
            CreateIIS7Application(ref site, "VaultIndexService", _strIndexServiceDir, INDEX_APPPOOL_NAME, out sgFtwApp);
            ProgressText(true, "VaultIndexService application created.");

            ProgressText(true, "Creating Applications in IIS for Notification web services...");
            CreateIIS7Application(ref site, "VaultNotifyService", _strNotifyServiceDir, NOTIFY_APPPOOL_NAME, out sgNotifyApp);
            ProgressText(true, "VaultNotificationService application created.");

            ProgressText(true, "Creating Applications in IIS for SdDav web services...");
            CreateIIS7Application(ref site, "TelraRa", _strWebDavDir, TELRARA_APPPOOL_NAME, out telraRaApp);
            ProgressText(true, "TelraRa application created.");

            // if all the apps were created, we need
            // to create the virtual directories as well.
            try
            {
                ProgressText(true, "Creating Virtual Directories...");
                // A null application from the steps above makes its VirtualDirectories access
                // throw, which lands in the catch below. bAddVirDirs then stays false, and
                // nothing, not even the pools, is committed by this method.
                VirtualDirectory vD = sgManagerApp.VirtualDirectories["/"];
                if (null != vD)
                {
                    // The root directory that Applications.Add creates is reused here, and its
                    // path is rewritten only when it differs ignoring case. The Add branch covers
                    // an application that has no root directory.
                    if (0 != String.Compare(vD.PhysicalPath, _strVaultServiceDir, true))
                        vD.PhysicalPath = _strVaultServiceDir;
                }
                else
                {
                    sgManagerApp.VirtualDirectories.Add("/", _strVaultServiceDir);
                }
                ProgressText(true, "VaultService Virtual Directory created.");

                vD = sgSchedulerApp.VirtualDirectories["/"];
                if (null != vD)
                {
                    if (0 != String.Compare(vD.PhysicalPath, _strVaultShadowFolderDir, true))
                        vD.PhysicalPath = _strVaultShadowFolderDir;
                }
                else
                {
                    sgSchedulerApp.VirtualDirectories.Add("/", _strVaultShadowFolderDir);
                }
                ProgressText(true, "VaultShadowFolder Virtual Directory created.");

                vD = sgFtwApp.VirtualDirectories["/"];
                if (null != vD)
                {
                    if (0 != String.Compare(vD.PhysicalPath, _strIndexServiceDir, true))
                        vD.PhysicalPath = _strIndexServiceDir;
                }
                else
                {
                    sgFtwApp.VirtualDirectories.Add("/", _strIndexServiceDir);
                }
                ProgressText(true, "VaultIndexService Virtual Directory created.");

                vD = sgNotifyApp.VirtualDirectories["/"];
                if (null != vD)
                {
                    if (0 != String.Compare(vD.PhysicalPath, _strNotifyServiceDir, true))
                        vD.PhysicalPath = _strNotifyServiceDir;
                }
                else
                {
                    sgNotifyApp.VirtualDirectories.Add("/", _strNotifyServiceDir);
                }
                ProgressText(true, "VaultNotificationService Virtual Directory created.");

                vD = telraRaApp.VirtualDirectories["/"];
                if (null != vD)
                {
                    if (0 != String.Compare(vD.PhysicalPath, _strWebDavDir, true))
                        vD.PhysicalPath = _strWebDavDir;
                }
                else
                {
                    telraRaApp.VirtualDirectories.Add("/", _strWebDavDir);
                }
                ProgressText(true, "TelraRa Virtual Directory created.");

                // set flag to save server manager at end.
                bAddVirDirs = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(this,
                    "Unable to create one or more virtual directories IIS.  You will need to add them manually.",
                    string.Empty,
                    MessageBoxButtons.OK);
                ProgressText(true, "Unable to create one or more virtual directories IIS.  You will need to add them manually. Exception: {0}", e.Message);
            }

            // save site/server manager changes.
            if (bAddVirDirs)
            {
                try
                {
                    // CommitChanges writes the pools, applications and directories to the IIS
                    // configuration in one step. A failure here is only logged.
                    sm.CommitChanges();
                }
                catch (Exception e)
                {
                    ProgressText(true, "Unable to successfully save the IIS Application Pools and Virtual Directories.  You will need to check the configuration within IIS manually. Exception: {0}", e.Message);
                }
            }
        }



        void RemoveIIS7VirtualDirectoryAndApp(ref ServerManager sm, Site site, Application app, string strVirDirName)
        {
            // Removes the named virtual directory from app if it is present, then removes app
            // itself from the site of the same name in sm, so the change lands in sm's
            // configuration. A null site or app does nothing, and any exception goes back to the
            // caller. Nothing is committed here.
            if (null == site || null == app)
            {
                return;
            }

            try
            {
                VirtualDirectory vDir = app.VirtualDirectories[strVirDirName];
                if (null != vDir)
                {
                    app.VirtualDirectories.Remove(vDir);
                }
                // The application is removed even when the named directory was not found. Its
                // remaining virtual directories are child elements of it in the configuration and
                // are removed with it.
                sm.Sites[site.Name].Applications.Remove(app);
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        void UninstallIIS7(ServerManager sm, Site site)
        {
            // Removes the five applications from site, then their pools, and commits once at the
            // end. Applications are looked up by path under the site of the same name in sm, and a
            // missing application or pool is skipped. Any exception is only printed; CommitChanges
            // is then not reached, so this method writes none of the removals.
            if (null == site)
            {
                return;
            }

            string strSiteName = site.Name;
            try
            {
                string strVirDirName = null;
                string strAppPath = String.Format("/{0}", "VaultService");
                Application sgManagerApp = sm.Sites[strSiteName].Applications[strAppPath];
                if (null != sgManagerApp)
                {
                    // The directory name for the VaultService application comes from
                    // VAULTPRO_VIRTUALFOLDER_NAME. The other four applications use their own
                    // application name.
                    strVirDirName = String.Format("/{0}", VAULTPRO_VIRTUALFOLDER_NAME);
                    RemoveIIS7VirtualDirectoryAndApp(ref sm, site, sgManagerApp, strVirDirName);
                }

                strAppPath = String.Format("/{0}", "TelraRa");
                Application telraRaApp = sm.Sites[strSiteName].Applications[strAppPath];
                if (null != telraRaApp)
                {
                    strVirDirName = String.Format("/{0}", "TelraRa");
                    RemoveIIS7VirtualDirectoryAndApp(ref sm, site, telraRaApp, strVirDirName);
                }

                strAppPath = String.Format("/{0}", "VaultShadowFolder");
                Application sgSchedulerApp = sm.Sites[strSiteName].Applications[strAppPath];
                if (null != sgSchedulerApp)
                {
                    strVirDirName = String.Format("/{0}", "VaultShadowFolder");
                    RemoveIIS7VirtualDirectoryAndApp(ref sm, site, sgSchedulerApp, strVirDirName);
                }

                strAppPath = String.Format("/{0}", "VaultIndexService");
                Application sgFtwApp = sm.Sites[strSiteName].Applications[strAppPath];
                if (null != sgFtwApp)
                {
                    strVirDirName = String.Format("/{0}", "VaultIndexService");
                    RemoveIIS7VirtualDirectoryAndApp(ref sm, site, sgFtwApp, strVirDirName);
                }

                strAppPath = String.Format("/{0}", "VaultNotifyService");
                Application sgNotifyApp = sm.Sites[strSiteName].Applications[strAppPath];
                if (null != sgNotifyApp)
                {
                    strVirDirName = String.Format("/{0}", "VaultNotifyService");
                    RemoveIIS7VirtualDirectoryAndApp(ref sm, site, sgNotifyApp, strVirDirName);
                }


                // things should be cleaned up by now, so we can remove the app pools
                // if we don't find an app pool that's okay here, so we don't attempt to remove it
                ApplicationPool ap = null;
                // The pools are looked up by the same name constants used when
                // CreateIIS7ApplicationsAndPutInAppPool created them.
                ap = sm.ApplicationPools[VAULT_APPPOOL_NAME];
                if (null != ap)
                    sm.ApplicationPools.Remove(ap);

                ap = sm.ApplicationPools[SHADOW_APPPOOL_NAME];
                if (null != ap)
                    sm.ApplicationPools.Remove(ap);

                ap = sm.ApplicationPools[INDEX_APPPOOL_NAME];
                if (null != ap)
                    sm.ApplicationPools.Remove(ap);

                ap = sm.ApplicationPools[NOTIFY_APPPOOL_NAME];
                if (null != ap)
                    sm.ApplicationPools.Remove(ap);

                ap = sm.ApplicationPools[TELRARA_APPPOOL_NAME];
                if (null != ap)
                    sm.ApplicationPools.Remove(ap);

                // commit
                sm.CommitChanges();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }
        #endregion // iis7+ routines      

    }
}
