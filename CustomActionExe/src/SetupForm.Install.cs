using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;
using VaultLib;
using System.Diagnostics;
using Microsoft.Web.Administration;

namespace CustomActionExe
{
    public partial class SetupForm : Form
    {
        #region Database table adds

        private void AddSqlData()
        {
            Console.WriteLine("Adding installation specific data.");

            // Each finished step adds one to the bar, and the end of the method sets it to
            // Maximum, so the bar reaches full even if fewer steps add.
            progressBar1.Value = 0;
            progressBar1.Maximum = 9;
            try
            {
                // The inserts that follow run against the vault database chosen by this USE.
                string strSql = string.Format("USE {0}", _SGVAULT_DB_NAME);
                ExecuteSqlCommand(strSql);
                progressBar1.Value += 1;

                //Generate an RSA key
                Console.WriteLine("\tGenerating RSA value.");
                string keyinfo = null;
                RSAKeyValue rsa = new RSAKeyValue();
                // ToXmlString(true) includes the private parameters, so the full key pair is
                // stored in tblvaultsettings.
                keyinfo = GetSqlString(rsa.Key.ToXmlString(true));//public and private
                string sSql = string.Format("INSERT INTO tblvaultsettings ( keyinfo ) VALUES (N'{0}')", keyinfo);
                ExecuteSqlCommand(sSql);
                progressBar1.Value += 1;

                //reg the admin, and make him use the pw
                Console.WriteLine("\tAdding the admin user and putting him in a group.");
                ProgressText("Adding the admin user...");

                //add admin pw
                sSql = "UPDATE [sgmaster].dbo.users SET password=N'" + GetSqlString(_adminPwHashed) + "' WHERE userid=1";
                ExecuteSqlCommand(sSql);
                progressBar1.Value += 1;

                ProgressText(true, "OK");

                // Create User and Permissions.
                Console.WriteLine("\tAdd user '" + _vaultUser + "', grant him db access, and set as rolemember to database sgvault");
                string sql;
                // A SQL login with a password is created only under SQL auth. Windows and app-pool
                // identities get their login from GrantLogin.
                if (!_bWindowsAuth)
                {
                    sql = string.Empty;
                    sql = string.Format("CREATE LOGIN {0} WITH PASSWORD = N'{1}', DEFAULT_DATABASE = {2}, CHECK_POLICY = OFF;",
                        GetSqlString(_vaultUser),
                        GetSqlString(_adminPw),
                        _SGVAULT_DB_NAME);
                    ExecuteSqlCommand(sql);
                }
                else //Windows and NetIdentityPool auth account
                {

                    GrantLogin();
                }
                progressBar1.Value += 1;

                ProgressText(false, "Giving {0} access to the {1} database...",
                    GetSqlString(_vaultUser), 
                    Brander.ProductName);

                //Get the username from IIS, which has to be done after IIS is configured.
                string u = Helpers.GetIIS7IUserName();

                // Add Vault Permissions.
                Console.WriteLine("Adding Vault SQL permissions");
                GrantExistingSqlLoginDBAccessAndAddRoleMember(
                    GetSqlString(_vaultUser), 
                    new string[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME }, 
                    true );

                // Add IIS7 Permissions.
                if (Helpers.GetIISMajorVersion() >= 7)
                {
                    GrantExistingSqlLoginDBAccessAndAddRoleMember(
                        GetSqlString(VAULT_APPPOOL_USER),
                        new string[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME },
                        false);

                    GrantExistingSqlLoginDBAccessAndAddRoleMember(
                        GetSqlString(INDEX_APPPOOL_USER),
                        new string[] { _SGVAULT_DB_NAME, _SGVAULTINDEX_DB_NAME },
                        false);

                    GrantExistingSqlLoginDBAccessAndAddRoleMember(
                        GetSqlString(NOTIFY_APPPOOL_USER),
                        new string[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGNOTIFY_DB_NAME },
                        false);
                    GrantExistingSqlLoginDBAccessAndAddRoleMember(
                        GetSqlString(u),
                        new string[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME },
                        false);
                }
                // Add the "legacy" user identity. Depending on the way
                // that the Vault websites were configured
                // it is possible that this could be either the IIS6 default 
                // or IIS5 default for the new website (which is IIS6 default
                // account minus the .\ in front of the account name).
                // We detect if the extra account exists on the machine and if so add it. 
                // If this extra permission fails we catch its exception and continue on.
                // ADD the customer permissions.
                if (String.Compare(_vaultUser, _netIdentityUserIIS6, true)==0)
                {
                    if (Permissions.UserAccountExistsOnLocalMachine(_netIdentityUserIIS5))
                    {
                        // A failure here is logged and swallowed, so it never stops the install.
                        try
                        {
                            Console.WriteLine(string.Format("Giving extra user {0} access to the {1} database. ", _netIdentityUserIIS5, Brander.ProductName));
                            GrantExistingSqlLoginDBAccessAndAddRoleMember(
                                GetSqlString(_netIdentityUserIIS5),
                                new string[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME },
                                true);
                        }
                        catch
                        {
                            Console.WriteLine(string.Format("Unable to add {0} as user role. ", _netIdentityUserIIS5));
                        }
                    }
                }

                ProgressText(true, "OK");                
                progressBar1.Value += 1;

                // Add the initial repository.
                Console.WriteLine("\tAdding Initial Repository.");
                ProgressText("Creating Initial Repository...");
                // "$" is the repository root name. It is passed as a literal inside the SQL text,
                // so it goes through GetSqlString.
                string path = "$";
                sSql = string.Format("DECLARE @x int;  EXEC spaddrepository @name=N'Initial Repository', @userid=1, @rootname=N'{0}', " +
                "@secenabled=0, @repid=@x OUTPUT;", GetSqlString(path));
                ExecuteSqlCommand(sSql);
                progressBar1.Value += 1;
                ProgressText(true, "OK");

                // Switching back to master means later commands on this connection do not run
                // inside the vault database.
                ExecuteSqlCommand(USE_MASTER_DB); //we don't need this anymore.
                progressBar1.Value = progressBar1.Maximum;
            }
            catch (Exception e)
            {
                // 425 marks a failure in this step. The rethrow leaves handling to the caller's
                // catch, which keeps a non-zero exit code.
                ExitCode = 425;
                Console.WriteLine("AddSqlData() failed with {0}", e.Message);
                Console.Out.Flush();

                throw;
            }

            Console.WriteLine("AddSqlData completed successfully.");
            return;
        }
        
        #endregion
        #region Progress text

        /// <summary>
        /// The box is repainted right away, because the setup steps run on the UI thread and would
        /// otherwise hide the text until they finish. Null text counts as empty.
        /// </summary>
        void ProgressText(bool bNewline, string text)
        {
            string fullText = null;
            if( bNewline )
            {
                fullText = string.Format("{0}{1}",
                    (text != null ? text : string.Empty),
                    Environment.NewLine);
            }
            else
            {
                fullText = (text != null ? text : string.Empty);
            }

            textBoxProgress.AppendText(fullText);
            Console.Write(fullText);
            textBoxProgress.Update();            

            this.Update();
        }

        void ProgressText(bool bNewline, string strText, params object[] arArgs)
        {
            // A null format gives an empty line. A format whose placeholders exceed the arguments
            // throws a FormatException.
            string entireString = (strText!=null ? string.Format( strText, arArgs ) : string.Empty);
            ProgressText(bNewline, entireString);
        }

        void ProgressText(string text)
        {
            ProgressText(false , text);
        }

        #endregion
        #region Shortcut creation

        /// <summary>
        /// Any failure is swallowed, because the shortcut is not needed for the install. An
        /// existing shortcut file is overwritten by CreateText.
        /// </summary>
        private void CreateAdminShortcut(string hostPathComplete)
        {
            try
            {
                // Create a shortcut in the start menu
                string contents = string.Format("[InternetShortcut]\nURL={0}/vaultservice/admin", hostPathComplete);
                string startMenu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), STARTPROGRAMFOLDER);
                if (!Directory.Exists(startMenu))
                {
                    Directory.CreateDirectory(startMenu);
                }

                StreamWriter sw =
                    File.CreateText(Path.Combine(startMenu, "Admin Web Client.url"));

                if (sw != null)
                {
                    sw.Write(contents);
                    sw.Close();
                }
            }
            catch
            {
            }
        }

        #endregion
        #region IIS 7 Configuration
        /// <summary>
        /// This method will configure all aspects of IIS 7 that the Vault product needs. If the strWebSiteName is empty, or null, this method will use the "current" or "first" website.
        /// </summary>
        /// <param name="strWebSiteName"></param>
        private void ConfigureIIS7(string strWebSiteName)
        {
            ServerManager serverManager = new ServerManager();

            // Gets website/folder where we want to do a default install
            Site site = null;
            // An unknown site name falls back to the same default-site lookup as a null or empty
            // name.
            if (!String.IsNullOrEmpty(strWebSiteName))
            {
                site = serverManager.Sites[strWebSiteName];
                if (site == null) {
                    site = this.GetIIS7WebSite(serverManager);
                }
            
            }
            else
            {
                site = this.GetIIS7WebSite(serverManager);
            }

            // Creates the applications and sets the app pools and authentication
            if (site != null)
            {
                if (_bUninstall)
                {
                    // In uninstall mode the same site lookup is used to remove the applications
                    // instead.
                    UninstallIIS7(serverManager, site);
                }
                else
                {
                    this.CreateIIS7ApplicationsAndPutInAppPool(serverManager, site);

                    // Save settings
                    this.SaveIIS7Settings(site);
                }
            }
            else
            {
                // Without a site nothing is created or removed, and setup carries on.
                MessageBox.Show(this, "Unable to find any websites on this server.  You will need to create the virtual directories manually.");
            }

            Console.Out.Flush();
        }

        private string ConfigureIIS()
        {
            string sitePath = null;
            if (Helpers.UseIIS7Config())
            {
                try
                {
                    this.ConfigureIIS7(null);
                }
                catch (Exception ex)
                {
                    string str = null;
                    // A missing Microsoft.Web.Administration assembly is recognised by its name in
                    // the exception message, so that it gets the specific advice.
                    if ((ex is FileNotFoundException) && (ex.Message.ToUpperInvariant().IndexOf("MICROSOFT.WEB.ADMINISTRATION") >= 0))
                    {
                        str = string.Format("The {0} installation requires IIS Management Features.  Check the Internet Information Services -> Web Management Tools -> IIS Management Scripts and Tools or IIS Management Console has been turned on in Windows Features from the Control Panel.{1}", Brander.ProductName, Environment.NewLine);
                    }
                    else
                    {
                        str = string.Format("The {0} installation encountered an exception while configuring Internet Information Services 7.  Exception {1}{2}", Brander.ProductName, ex.Message, Environment.NewLine);
                    }
                    ProgressText(true, str);
                    // The error is rethrown after it is shown, so Install's catch sets the exit
                    // code and stops the run.
                    throw;
                }
            }
            else
            {
                Console.WriteLine("Setting up websites for IIS versions <=6");
                // find the first available path that doesn't already contain the vault
                sitePath = this.GetWebSitePath();
                if (sitePath != null)
                {                
                    CreateAppPool(sitePath, VAULT_APPPOOL_NAME);
                    CreateAppPool(sitePath, SHADOW_APPPOOL_NAME);
                    CreateAppPool(sitePath, INDEX_APPPOOL_NAME);
                    CreateAppPool(sitePath, NOTIFY_APPPOOL_NAME);
                    CreateAppPool(sitePath, TELRARA_APPPOOL_NAME);

                    string createdVirDirPath = null;
                    CreateVirDir(sitePath, _strVaultServiceDir, "VaultService", "VaultService", out createdVirDirPath);
                    AssignAppPool(createdVirDirPath, VAULT_APPPOOL_NAME, "VaultService");

                    CreateVirDir(sitePath, _strVaultShadowFolderDir, "VaultShadowFolder", "VaultShadowFolder", out createdVirDirPath);
                    AssignAppPool(createdVirDirPath, SHADOW_APPPOOL_NAME, "VaultShadowFolder");

                    CreateVirDir(sitePath, _strIndexServiceDir, "VaultIndexService", "VaultIndexService", out createdVirDirPath);
                    AssignAppPool(createdVirDirPath, INDEX_APPPOOL_NAME, "VaultIndexService");
                    CreateVirDir(sitePath, _strNotifyServiceDir, "VaultNotifyService", "VaultNotifyService", out createdVirDirPath);
                    AssignAppPool(createdVirDirPath, NOTIFY_APPPOOL_NAME, "VaultNotifyService");

                    CreateVirDir(sitePath, _strWebDavDir, "TelraRa", "TelraRa", out createdVirDirPath);
                    AssignAppPool(createdVirDirPath, TELRARA_APPPOOL_NAME, "TelraRa");

                    // Set keepalive timeout if IIS6 or later is installed
                    if (_bIsIIS6OrLater)
                    {
                        try
                        {
                            // Cutting at "/Root" gives the site node, where the keepalive settings
                            // live. If "/Root" is missing, IndexOf returns -1, Substring throws,
                            // and the catch below logs it.
                            Console.WriteLine("Editing keepalive on " + sitePath.Substring(0, sitePath.IndexOf("/Root")));
                            System.DirectoryServices.DirectoryEntry virDirEntry = new System.DirectoryServices.DirectoryEntry(sitePath.Substring(0, sitePath.IndexOf("/Root")));

                            // 1800 seconds is a 30-minute connection timeout.
                            virDirEntry.Properties["ConnectionTimeout"][0] = 1800;
                            virDirEntry.Properties["AllowKeepAlive"][0] = true;
                            virDirEntry.CommitChanges();
                            virDirEntry.Close();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Couldn't set keepalive and connection timeout settings " + ex.Message);
                        }

                        // Enable ASP.NET v4.0.30319 extension
                        try
                        {
                            System.DirectoryServices.DirectoryEntry service = new System.DirectoryServices.DirectoryEntry("IIS://localhost/W3SVC");
                            // Expected to return true, but if false is returned, subsequent step, which changes the .NET used by the VaultService 
                            // (i.e.: aspnet_regiis -s)  will fail. 
                            service.Invoke("EnableWebServiceExtension", new object[] { CURRENT_DOTNET_RUNTIME_IIS6_EXTENSION });
                            service.CommitChanges();
                            service.Close();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Couldn't enable web service extension " + ex.Message);
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(this, "You will need to create the Virtual Directories manually.", MSGBOXTITLE);
                }
            }

            // On the IIS7 path sitePath is never assigned, so the caller receives null there.
            return sitePath;
        }

        #endregion
        #region User prompts

        private bool RequestIISProcessUser()
        {

            ProgressText(true, "Requesting the IIS Process User...");
            // determine the auth private instance data, and prompt only if user needs to be prompted
            if (!_bSilent)
            {
                FormIISProcessUser formAuth = new FormIISProcessUser();

                //Check the \tempdir\vaultWebConfig\Web.config to see if this is an upgrade so that we know if
                //we need to pre-set the _oldAuthType value.  The program will be editing that Web.config file later.
                //If we do not pre-set the value here then the FormIISProcessUser window will show, but the original
                //value will not be pre-set and the Next will be blocked due to an empty username.
                //This requires reading the impersonate element's attributes if they exist.
                string dir = Path.Combine( System.IO.Path.GetTempPath() , "vaultWebConfig");
                string webConfigPath = Path.Combine( dir, "Web.config");
                if (File.Exists(webConfigPath) )
                {
                    try
                    {
                    	XmlDocument vaultXDoc = Helpers.GetWebConfigXDoc(webConfigPath);
                    	if (vaultXDoc != null)
                    	{
                        	// Only an identity element with impersonate='true' pre-fills the form.
                        	// If userName or password is missing, the null access throws and the
                        	// empty catch leaves the form blank.
                        	XmlElement eleImpersonate = (XmlElement)vaultXDoc.SelectSingleNode( "//identity[@impersonate='true']" );
	                        if (eleImpersonate != null)
    	                    {
        	                    formAuth.AuthType = 2;
            	                formAuth.AuthUser = eleImpersonate.Attributes["userName"].Value;
                	            formAuth.CustomPwd = eleImpersonate.Attributes["password"].Value;
                    	    }
                    	}
                    }
                    catch 
                    { ;}
                }

                if (formAuth.ShowDialog(this) == DialogResult.OK)
                {
                    // set private instance data
                    _netIdentityUser = formAuth.AuthUser;    
                    _nAuthType = formAuth.AuthType;
                    // The custom password is kept only for auth type 2, which is also the case the
                    // service configs later treat as IIS7 auth.
                    if (_nAuthType == 2)
                    {
                        _netIdentityPwd = formAuth.CustomPwd;
                    }

                    // The form is disposed only on OK; the cancel path returns without disposing
                    // it.
                    formAuth.Dispose();
                }
                else
                {
                    ProgressText(true, "\r\nCanceling Server Configuration per your request!");
                    _bDone = true;
                    buttonCancel.Text = "OK";
                    ExitCode = -100;
                    return false;
                }
            }
            else
            {
                // Silent runs never prompt: they take the IIS machine account with auth type 0.
                _netIdentityUser = Helpers.GetIISMachineUser();
                _nAuthType = 0;
            }

            return true;
        }

        private bool AskAdminPassword(bool bConfirmOnly)
        {
            ProgressText("Requesting Admin user password...");

            // In silent mode no dialog is shown, and _adminPw keeps whatever value it already had.
            if (!_bSilent)
            {
        	    FormAdminPw formPw = null;
                if ( bConfirmOnly )
                {
                    formPw = new FormAdminPw(string.Format("You must enter the {0} Admin user's password in order to continue. This ensures that you are authorized to perform the upgrade.", Brander.ProductName));
                }
                else
                {
                    formPw = new FormAdminPw();
                }

                DialogResult result = formPw.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    _adminPw = formPw.Password;
                }
                else
                {
                    ProgressText(true, "\r\nCanceling Server Configuration per your request!");
                    _bDone = true;
                    buttonCancel.Text = "OK";
                    ExitCode = -100;
                    return false;
                }
            }

            // hash the pw
            Console.WriteLine("\tHashing the admin pw");
            // The hash is always made with the user name "admin", so it must match the stored hash
            // for user 1 checked during upgrade.
            _adminPwHashed = VaultUserCrypt.HashPassword("admin", _adminPw);
            ProgressText(true, "OK");
            return true;
        }

        #endregion
        #region Plugin registration

        private bool RegisterPlugin(string strDbName, string strCallbackURL, string strPluginName, ulong nEvents, bool bActive)
        {
            bool bRegistered = false;

            SqlCommand cmd = new SqlCommand(string.Format("{0}.dbo.spaddplugininfo", strDbName), _myConn);
            cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter paramCheck = new SqlParameter("@checkandupdateonkey", SqlDbType.Bit);
            paramCheck.Value = true;
            cmd.Parameters.Add(paramCheck);

            SqlParameter paramUrl = new SqlParameter("@url", SqlDbType.NVarChar, 512);
            paramUrl.Value = strCallbackURL;
            cmd.Parameters.Add(paramUrl);

            SqlParameter paramName = new SqlParameter("@name", SqlDbType.NVarChar, 64);
            paramName.Value = strPluginName;
            cmd.Parameters.Add(paramName);

            SqlParameter paramUrlHash = new SqlParameter("@urlhash", SqlDbType.Binary, 16);
            // Lower-casing first means callback URLs that differ only in letter case give the same
            // 16-byte hash.
            paramUrlHash.Value = Misc.GetStringMD5HashCode(strCallbackURL.ToLower());
            cmd.Parameters.Add(paramUrlHash);

            SqlParameter paramEvents = new SqlParameter("@triggerevents", SqlDbType.BigInt);
            // BigInt is signed, so an event mask above long.MaxValue would arrive as a negative
            // number. The masks passed here are small.
            paramEvents.Value = (long)nEvents;
            cmd.Parameters.Add(paramEvents);

            SqlParameter paramActive = new SqlParameter("@active", SqlDbType.Bit);
            paramActive.Value = (bActive ? 1 : 0);
            cmd.Parameters.Add(paramActive);

            try
            {
                cmd.ExecuteNonQuery();
                bRegistered = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("The plugin was not registered for {0} at {1}.  This will need to be done manually. Exception {2}", strPluginName, strCallbackURL, ex.Message);
            }

            return bRegistered;
        }

        private void RegisterIndexAndNotifyPlugins(string strMainURL, string strPort)
        {
            string strLocalHost = string.Empty;
            // Each plugin is registered twice: under the public URL as inactive, and under a
            // loopback URL as active, so the server calls the services through 127.0.0.1.
            string strLocalURL = MakeUrl("127.0.0.1", strPort, false, ref strLocalHost);
            // The services' applications sit beside the VaultService application, at the site's root.
            if (strMainURL.EndsWith("/VaultService", StringComparison.OrdinalIgnoreCase))
                strMainURL = strMainURL.Substring(0, strMainURL.Length - "/VaultService".Length);

            ulong nIndexEvents = 8;
            RegisterPlugin(_SGVAULT_DB_NAME, RepositoryPath.Combine(strMainURL, "VaultIndexService/VaultIndexService.asmx"), "VaultIndexService.VaultIndexService", nIndexEvents, false);
            RegisterPlugin(_SGVAULT_DB_NAME, RepositoryPath.Combine(strLocalURL, "VaultIndexService/VaultIndexService.asmx"), "VaultIndexService.VaultIndexService", nIndexEvents, true);

            ulong nNotifyEvents = 27;
            RegisterPlugin(_SGVAULT_DB_NAME, RepositoryPath.Combine(strMainURL, "VaultNotifyService/VaultNotifyService.asmx"), "VaultNotifyService.VaultNotifyService", nNotifyEvents, false);
            RegisterPlugin(_SGVAULT_DB_NAME, RepositoryPath.Combine(strLocalURL, "VaultNotifyService/VaultNotifyService.asmx"), "VaultNotifyService.VaultNotifyService", nNotifyEvents, true);

            // The work-item service calls the plugins of its own database (sgdragnet.tblplugins): the notify service gets
            // the work-item events there, the admin's Plugins page's Notification Events of that database.
            if (CheckForExistingDatabase(_SGDRAGNET_DB_NAME))
            {
                ulong nWorkItemNotifyEvents = 16355;
                RegisterPlugin(_SGDRAGNET_DB_NAME, RepositoryPath.Combine(strMainURL, "VaultNotifyService/VaultNotifyService.asmx"), "VaultNotifyService.VaultNotifyService", nWorkItemNotifyEvents, false);
                RegisterPlugin(_SGDRAGNET_DB_NAME, RepositoryPath.Combine(strLocalURL, "VaultNotifyService/VaultNotifyService.asmx"), "VaultNotifyService.VaultNotifyService", nWorkItemNotifyEvents, true);
            }
        }

        #endregion
        #region Primary Install logic
        /// <summary>
        /// Find the machine-level web root to deploy the default vault in (i.e default web site on the machine)
        /// and configure it.
        /// </summary>
        private void Install()
        {
            Console.Write("See if we need to do an upgrade or an install...");

            // Determine configuration folders.
            string hostName = String.Empty;

            // A non-empty _upgrade selects the upgrade path; null or empty means a fresh install.
            if (_upgrade != null && _upgrade.Length > 0)
            {
                ProgressText(true, "Upgrading your {0} configuration.", Brander.ProductName);
                UpgradeInstallation(ref hostName);
            }
            else
            {
                ProgressText(true, "Configuring your new {0} Installation", Brander.ProductName);
                try
                {
                    // first create the Crypto values in the registry for the current user's application data
                    CreateCryptoRegistryValues();

                    // gather data from user.
                    if (!RequestIISProcessUser())
                    {
                        return;
                    }

                    //setup iis web sites, virtual dirs and app pools.
                    string sitePath = this.ConfigureIIS();
                    string httpMethod;
                    string httpAddr;
                    string httpPort;
                    // The binding is read from the site that ConfigureIIS returned, so this must
                    // follow it. On IIS7 that site path is null.
                    this.GetServerBinding(sitePath, out httpMethod, out httpAddr, out httpPort);
                    
                    bool ret = AskAdminPassword(false);
                    if (!ret)
                    {
                        return;
                    }

                    // ConnectToDatabase must succeed before the SQL checks and the database
                    // creation below.
                    if ( !ConnectToDatabase() )
                    {
                        return;
                    }

                    // check that sql version is adequate.
                    int ns = CheckSQLRequirements(out _nSQLServerMajorVer);

                    // Get user response from box
                    if (ns == 0)
                    {
                        ProgressText(true, "Cancelling Server Configuration.");
                        _bDone = true;
                        buttonCancel.Text = "OK";
                        ExitCode = -110;
                        return;
                    }
                    else if (ns == -1)
                    {
                        ProgressText(true, "{0}Cancelling Server Configuration per your request!" , Environment.NewLine);
                        _bDone = true;
                        buttonCancel.Text = "OK";
                        ExitCode = -100;
                        return;
                    }

                    // See if any of the WIX 1.1 or Vault beta Databases are already installed.
                    ns = CheckDatabaseFate();
                    // Result 3 drops the existing databases and then continues exactly as a fresh
                    // create (2). Result 4 upgrades them in place.
                    if (ns == 3)
                    {
                        DropExistingDatabases();
                        ns = 2;
                    }

                    // Create vault databases
                    if (ns == 2)
                    {
                        CreateDatabase();
                    }
                    else if ( ns == 4 )
                    {
                        UpgradeExistingDatabases(true);
                    }
                    else if (ns == -1)
                    {
                        ProgressText(true, "{0}Cancelling Server Configuration per your request!", Environment.NewLine);
                        _bDone = true;
                        buttonCancel.Text = "OK";
                        ExitCode = -100;
                        return;
                    }

                    // now grant needed permissions to loader and psw account
                    GrantPermissions();

                    // The VaultService Web.config is changed first, because the next two configs
                    // copy its connection string.
                    ModifyWebDotConfig();

                    string vaultPath = MakeUrl(httpMethod, httpAddr, ref httpPort);

                    string connString = GetConnectStringFromVaultServiceWebConfig();
                    bool bUseIIS7Auth = (_nAuthType == 2);
                    // vaultPath must be at least six characters or Substring throws. The
                    // comparison ignores case, so "HTTPS:" also selects https.
                    string protocol = (String.Compare(vaultPath.Substring(0,6), "https:", true) == 0 ) ? "https" : "http";
                    ModifyNotifyServiceWebConfig(bUseIIS7Auth, _netIdentityUser, _netIdentityPwd, protocol, httpAddr, connString, "admin", _adminPw);
                    ModifyIndexServiceWebConfig(bUseIIS7Auth, _netIdentityUser, _netIdentityPwd, protocol, httpAddr, connString, "admin", _adminPw);

                    // save out the special account we used in the regsitry, so we can use it next upgrade
                    SetInstallationSettings(sitePath);

                    ModifyVaultConfig(vaultPath);
                    ModifyShadowFolderConfig(true, vaultPath);

                    CreateHomePage(httpPort);

                    hostName = httpPort;

                    CreateAdminShortcut(hostPathComplete);

                    RegisterIndexAndNotifyPlugins(vaultPath, httpAddr);

                    // Configure is done!
                    ProgressText(true, "Your {0} Server has been successfully configured." , Brander.ProductName);

                    installSucceeded = true;

                }
                catch (Exception ex)
                {
                    // An exit code set by an earlier step is kept; -1280 is used only when none
                    // was set.
                    if (_ExitCode==0)
                    {
                        _ExitCode = -1280;
                    }
                    string msg = string.Format("{0} Setup is exiting due to a failure or cancellation. Error Code = {1}",Brander.ProductName, ExitCode);
                    Console.WriteLine(msg, ExitCode);
                    ProgressText(true,ex.Message);
                    ProgressText(msg);

                    _bDone = true;
                    buttonCancel.Text = "Exit";

                    return;
                }
            }            

            // Done, resetting buttons.
            ProgressText("\r\nAfter pressing [OK] the install will complete and launch a Web browser where you can enter license keys. Please log in with the user name and password that you supplied during this install.");
            ProgressText("\r\nPlease press OK to continue.");

            buttonCancel.Text = "OK";
            _bDone = true;
        }

        #endregion
        #region Upgrade general
        private void UpgradeInstallation(ref string hostName)
        {
            try
            {
                string strBaseVDir = null;
                string sitePath = null;
                string sqlServer = null;

                // note that we can upgrade from a 1.5.x version * (1.1.1 up to 1.1.5) see insert revision numbers here.
                // but we don't care about the revision number, just the major version number.
                // It is -1 if previous version is unsupported beta version or pre-1.1.1.
                try
                {
                    GetAssemblyVersion();
                    Console.WriteLine("Current version installed is {0}:", _nMajor);
                }
                catch
                {
                    Console.WriteLine("Unable to determine current version");
                }

                // gather data from user
                if (!RequestIISProcessUser())
                {
                    return;
                }

                // Get instance metadata (in uninstall, this was already loaded)
                bool bQuickUpgradePossible = GetInstallationSettings(out strBaseVDir, out sqlServer);

                // We may have just been passed in one value, but we need strSitePath below
                // we also determine the Base Vdir that needs to be configured.
                sitePath = this.ConfigureIISForUpgrade(sqlServer, out sitePath);

                // connect to the database - determine if we should log in with the registry values ($SQLSERVER)
                if ( bQuickUpgradePossible )
                {
                    // A quick upgrade reconnects with the server and auth mode saved in the
                    // registry; otherwise the user is asked again.
                    ConnectToDatabase(_sqlServer, _bWindowsAuth);
                }
                else
                {
                    ConnectToDatabase();
                }

                // Make sure SQL
                CheckSQLRequirements(out _nSQLServerMajorVer);

                if (ExitCode != 0)
                {
                    return;
                }

                // Determine if the databases are present.
                bool bDbExists;
                bDbExists = CheckForExistingDatabases(new string[] { _SGMASTER_DB_NAME, _SGVAULT_DB_NAME }, false);

                // the sgmaster database should exist at this point since we are doing an Upgrade, but...
                // if we can't find the sgmaster database, let's just start fresh.
                if (!bDbExists)
                {
                    // should never happen
                    ProgressText(true, "No database found during an Upgrade. This is unusual.");
                    bool ret = AskAdminPassword(false);
                    if (!ret)
                    {
                        return;
                    }
                    CreateDatabase();
                }
                else
                {

                    // Read back in the old admin password from the db
                    // It will be needed in upgrade to set the old webclient admin pw.
                    // Get admin password hash and account permissions data,
                    // and make sure it checks out right. If not, we need to 
                    // error out, since we should not allow the Upgrade to continue
                    string strOldPw = GetHashedPwFromDb();
                    

                    // loop until we get the correct pw or cancel
                    int retryCount = 0;
                    bool isPwCorrect = false;
                    
                    // allow up to 10 tries.
                    while( ( retryCount++ < SQL_SERVER_2008 ) && !isPwCorrect )
                    {
                        bool ret = AskAdminPassword(true);
                        if (!ret)
                        {
                            return;
                        }
                        // This matches only if AskAdminPassword hashed the typed password with the
                        // same "admin" input used when the stored hash was written.
                        if (strOldPw != _adminPwHashed)
                        {
                            MessageBox.Show(this,"Sorry, your password is not valid.");
                            Console.WriteLine("Sorry, your password is not valid - try #{0}",retryCount);
                        }
                        else
                        {
                            Console.WriteLine("Passwords matched!");
                            isPwCorrect = true;
                        }
                    }
                    if (!isPwCorrect)
                    {
                        ProgressText(true, "Sorry, you are not authorized to do this upgrade.");
                        MessageBox.Show(this, "Sorry, you are not authorized to do this upgrade.");
                        ExitCode = -100;

                        return;
                    }
                    // upgrade the db to latest
                    UpgradeExistingDatabases(false);                    
                }

                // now grant needed permissions to loader and psw account
                GrantPermissions();

                // if the nMajor is below 2, then we need to add in new shadow folder folders that were not there (ex: 1.5.x and below)
                string httpMethod;
                string httpAddr;
                string httpPort;
                this.GetServerBinding(sitePath, out httpMethod, out httpAddr, out httpPort);
                string vaultPath = MakeUrl(httpMethod, httpAddr, ref httpPort);

                // _nMajor is also below 2 when version detection failed, so the shadow folder
                // folders are added in that case too.
                if (_nMajor < 2)
                {
                    ModifyShadowFolderConfig(false, vaultPath);
                }

                // save out the special account we used in the regsitry, so we can use it next upgrade
                SetInstallationSettings(sitePath);

                // adjust the VaultService \ web.config connection string based on the data we know now
                ModifyWebDotConfig();

                string connString = GetConnectStringFromVaultServiceWebConfig();
                bool bUseIIS7Auth = (_nAuthType == 2);
                string protocol = (String.Compare(vaultPath.Substring(0, 6), "https:", true) == 0) ? "https" : "http";
                ModifyNotifyServiceWebConfig(bUseIIS7Auth, _netIdentityUser, _netIdentityPwd, protocol, httpAddr, connString, "admin", _adminPw);
                ModifyIndexServiceWebConfig(bUseIIS7Auth, _netIdentityUser, _netIdentityPwd, protocol, httpAddr, connString, "admin", _adminPw);
                UpdateShadowFolderWebConfig();
                GrantPermissionsToShadowFolderCacheDirectory(_strVaultShadowFolderCacheDir);
                CreateHomePage(httpPort);
                //Return a value.  The friendly name of the host.
                hostName = httpPort;

                this.CreateAdminShortcut(hostPathComplete);

                RegisterIndexAndNotifyPlugins(vaultPath, httpAddr);

                // we are done!
                ProgressText(true, "Your Server configuration has been successfully upgraded.");

                installSucceeded = true;

            }
            catch (Exception ex)
            {
                // As in Install, an earlier exit code is kept; otherwise -1001 marks the upgrade
                // failure.
                if (ExitCode==0)
                {
                    ExitCode = -1001;
                }

                ProgressText(true, ex.Message);

                ProgressText(false, "{0} Upgrade Setup is exiting due to a failure or cancellation. Error Code = {1}" , Brander.ProductName, ExitCode);

                _bDone = true;
                buttonCancel.Text = "Exit";
            }
        }


        #endregion
        #region Upgrade specific

        private string ConfigureIISForUpgrade(string websitename, out string sitePath)
        {
            sitePath = null;
            if (Helpers.UseIIS7Config())
            {
                this.ConfigureIIS7(websitename);
            }
            else
            {
                string createdVirDirPath=null;
                Console.WriteLine("Setting up websites for IIS versions <=6");
                _webSites = WebSites();


                if (_webSites != null && _webSites.Count == 1)
                {
                    System.DirectoryServices.DirectoryEntry deSite = (System.DirectoryServices.DirectoryEntry)_webSites[0];
                    // This assignment changes the DirectoryEntry held in _webSites, not just a
                    // copy of its path; its Path now ends in "/Root".
                    sitePath = deSite.Path = deSite.Path + "/Root";

                    CreateVirDir(sitePath, _strVaultServiceDir, "VaultService", "VaultService", out createdVirDirPath);
                    CreateVirDir(sitePath, _strVaultShadowFolderDir, "VaultShadowFolder", "VaultShadowFolder", out createdVirDirPath);
                    CreateVirDir(sitePath, _strIndexServiceDir, "VaultIndexService", "VaultIndexService", out createdVirDirPath);
                    CreateVirDir(sitePath, _strNotifyServiceDir, "VaultNotifyService", "VaultNotifyService", out createdVirDirPath);
                    CreateVirDir(sitePath, _strWebDavDir, "TelraRa", "TelraRa", out createdVirDirPath);
                }
                else
                {
                    bool foundSite = false;

                    foreach (System.DirectoryServices.DirectoryEntry ds in _webSites)
                    {
                        // For each existing web site..
                        string deSitePath = ds.Path = ds.Path + "/Root";

                        if (VirDirExists(deSitePath + "\\VaultService"))
                        {
                            sitePath = deSitePath;

                            CreateVirDir(sitePath, _strVaultServiceDir, "VaultService", "VaultService", out createdVirDirPath);
                            CreateVirDir(sitePath, _strVaultShadowFolderDir, "VaultShadowFolder", "VaultShadowFolder", out createdVirDirPath);
                            CreateVirDir(sitePath, _strIndexServiceDir, "VaultIndexService", "VaultIndexService", out createdVirDirPath);
                            CreateVirDir(sitePath, _strNotifyServiceDir, "VaultNotifyService", "VaultNotifyService", out createdVirDirPath);
                            CreateVirDir(sitePath, _strWebDavDir, "TelraRa", "TelraRa", out createdVirDirPath);
                            foundSite = true;

                            string sitePath2 = string.Empty;
                            sitePath2 = deSitePath + "/VaultService";

                            if( IsWindows64orVista() )
                            {
                                //This is based on the assumption that the Web Service Extention: 
                                //"aspnet_iisreg.dll -s" was enabled and set it to the Allowed state.
                                //That is expected to be handled via the UI console. The goal of the code
                                //that follows is to change the .net runtime version that is active
                                //to the version expected/required by VaultService web application.
                            }
                            else
                            {
                                Console.WriteLine("Verifying that " + sitePath2 + " is using the correct .NET framework version (4.0.30319)");
                                // On other systems, aspnet_regiis -s points the VaultService
                                // application at the 4.0.30319 runtime.
                                ExecInstallProcess(GetASPNetRegIISStartInfo(CURRENT_DOTNET_RUNTIME_VERSION), String.Format("-s {0}", NormalizePath(sitePath2)));
                                Console.WriteLine(".NET framework version (4.0.30319) verified");
                            }
                            // Only the first site that already has VaultService is upgraded; any
                            // later sites are not examined.
                            break;

                        }
                    }

                    if (!foundSite)
                    {
                        
                        sitePath = this.GetWebSitePath();
                        if (sitePath == null)
                        {
                            System.Windows.Forms.MessageBox.Show(this, "You will need to create a Virtual Directory manually.", MSGBOXTITLE);
                        }
                        else
                        {
                            CreateVirDir(sitePath, _strVaultServiceDir, "VaultService", "VaultService", out createdVirDirPath);
                            CreateVirDir(sitePath, _strVaultShadowFolderDir, "VaultShadowFolder", "VaultShadowFolder", out createdVirDirPath);
                            CreateVirDir(sitePath, _strIndexServiceDir, "VaultIndexService", "VaultIndexService", out createdVirDirPath);
                            CreateVirDir(sitePath, _strNotifyServiceDir, "VaultNotifyService", "VaultNotifyService", out createdVirDirPath);
                            CreateVirDir(sitePath, _strWebDavDir, "TelraRa", "TelraRa", out createdVirDirPath);
                        }
                    }
                    // The pools must exist before the AssignAppPool calls below refer to them by
                    // name.
                    CreateAppPool(sitePath, VAULT_APPPOOL_NAME);
                    CreateAppPool(sitePath, SHADOW_APPPOOL_NAME);
                    CreateAppPool(sitePath, INDEX_APPPOOL_NAME);
                    CreateAppPool(sitePath, NOTIFY_APPPOOL_NAME);
                    CreateAppPool(sitePath, TELRARA_APPPOOL_NAME);

                    AssignAppPool(sitePath + "/" + "VaultService", VAULT_APPPOOL_NAME, "VaultService");
                    AssignAppPool(sitePath + "/" + "VaultShadowFolder", SHADOW_APPPOOL_NAME, "VaultShadowFolder");
                    AssignAppPool(sitePath + "/" + "VaultIndexService", INDEX_APPPOOL_NAME, "VaultIndexService");
                    AssignAppPool(sitePath + "/" + "VaultNotifyService", NOTIFY_APPPOOL_NAME, "VaultNotifyService");
                    AssignAppPool(sitePath + "/" + "TelraRa", TELRARA_APPPOOL_NAME, "TelraRa");
                }
            } 

            return sitePath;
        }

        #endregion
    }
}
