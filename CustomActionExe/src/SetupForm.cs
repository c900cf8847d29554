using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Web.Security;
using System.Xml;

namespace CustomActionExe
{
    public partial class SetupForm : System.Windows.Forms.Form
    {
        // ASP.NET 4.0 applications are run via w3wp.exe (IIS) and Typically denoted using the html prefix "/v4.0 <my_app_path>" 
        //    these 'v4.0' applications can share the same app pool and thus the same w3wp.exe process.
        //    sandcastle recognizes that any vault web app it produces will live in its own process, so we use the following ApplicationPool
        //       setting to ensure that each Vault related ASP.NET 4.0 web application gets its own worker process --- w3wp.exe
        private const string CURRENT_DOTNET_RUNTIME_VERSION_APPPOOL = @"v4.0";
        private const string CURRENT_DOTNET_RUNTIME_VERSION = @"4.0.30319";
        private const string CURRENT_DOTNET_RUNTIME_IIS6_EXTENSION = @"ASP.NET v4.0.30319";
        /// <summary>
        /// Expands to the 32-bit framework folder under the Windows directory, e.g.
        /// "C:\Windows\Microsoft.NET\Framework\v4.0.30319". The _64 variants use "Framework64".
        /// </summary>
        private readonly string CURRENT_DOTNET_RUNTIME_DIR = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SYSTEMROOT%"), @"Microsoft.NET\Framework\v4.0.30319");
        private readonly string CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR = System.IO.Path.Combine(System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SYSTEMROOT%"), @"Microsoft.NET\Framework\v4.0.30319"), "Temporary ASP.NET Files");
        private readonly string CURRENT_DOTNET_RUNTIME_DIR_64 = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SYSTEMROOT%"), @"Microsoft.NET\Framework64\v4.0.30319");
        private readonly string CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR_64 = System.IO.Path.Combine(System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SYSTEMROOT%"), @"Microsoft.NET\Framework64\v4.0.30319"), "Temporary ASP.NET Files");

        private bool _bDone = false;
        private bool _bIsIIS6OrLater = false;

        private const string _SGMASTER_DB_NAME = "sgmaster";
        private const string _SGVAULT_DB_NAME = "sgvault";
        private const string _SGDRAGNET_DB_NAME = "sgdragnet";
        private const string _SGVAULTINDEX_DB_NAME = "sgvaultindex";
        private const string _SGNOTIFY_DB_NAME = "sgnotify";

        private const string _SGVAULTUSER = "sgvaultuser";

        private string STARTPROGRAMFOLDER = VaultLib.Brander.CompanyWithProductName;

        private const string MASTER_DB = "master";
        private const string USE_MASTER_DB = "USE master";

        // the various types of authentication that any installing
        // user chooses via the admin page of this process
        private const int MACHINEAUTH = 0;
        /// <summary>
        /// These values match the "iisprocess" argument: "0", "1" and "2" map to MACHINEAUTH,
        /// SYSTEMAUTH and CUSTOMAUTH.
        /// </summary>
        private const int SYSTEMAUTH = 1;
        private const int CUSTOMAUTH = 2;

        private const string VAULTHOME = "index.html";
        private const string VAULTWEBHOME = "default.aspx";

        // the name of the virtual folders we use to access Vault Service, Vault Share and TelraRa
        private string VAULTPRO_VIRTUALFOLDER_NAME = VaultLib.Brander.VirtualWorkItemDirName;
        private string VAULTPRO_APPLICATION_NAME = VaultLib.Brander.VirtualWorkItemDirName;

        // these values are required for IIS6, as they form the name of the appPool
        //    to which the virdir will be bound.
        private const string VAULT_VIRTUALFOLDER_NAME = "VaultService";
        private const string VAULT_APPLICATION_NAME = "VaultService";

        // these values are required for IIS6, as they form the name of the appPool
        //    to which the virdir will be bound.
        private const string VAULT_APPPOOL_NAME = "VaultAppPool";
        private const string VAULT_APPPOOL_USER = @"IIS APPPOOL\VaultAppPool";

        // the name of the virtual folders we use to access Vault Shadow Folder
        private const string SHADOWFOLDER_VIRTUALFOLDER_NAME = "VaultShadowFolder";
        private const string SHADOWFOLDER_APPLICATION_NAME = "VaultShadowFolder";

        // these values are required for IIS6, as they form the name of the appPool
        //    to which the virdir will be bound.
        private const string SHADOW_APPPOOL_NAME = "VaultShadowFolderAppPool";
        private const string SHADOW_APPPOOL_USER = @"IIS APPPOOL\VaultShadowFolderAppPool";

        private const string SHADOWFOLDER_CACHE_DIRECTORY = @"%SystemRoot%\Temp\SGShadowFolder\cache";

        // the name of the virtual folders we use to access the Index Service
        private const string INDEXSERVICE_VIRTUALFOLDER_NAME = "VaultIndexService";
        private const string INDEXSERVICE_APPLICATION_NAME = "VaultIndexService";

        // these values are required for IIS6, as they form the name of the appPool
        //    to which the virdir will be bound.
        private const string INDEX_APPPOOL_NAME = "VaultIndexAppPool";
        private const string INDEX_APPPOOL_USER = @"IIS APPPOOL\VaultIndexAppPool";

        // the name of the virtual folders we use to access the Notify Service
        private const string NOTIFYSERVICE_VIRTUALFOLDER_NAME = "VaultNotifyService";
        private const string NOTIFYSERVICE_APPLICATION_NAME = "VaultNotifyService";

        // these values are required for IIS6, as they form the name of the appPool
        //    to which the virdir will be bound.
        private const string NOTIFY_APPPOOL_NAME = "VaultNotifyAppPool";
        private const string NOTIFY_APPPOOL_USER = @"IIS APPPOOL\VaultNotifyAppPool";

        // the name of the virtual folders we use to access TelraRa
        private const string TELRARA_VIRTUALFOLDER_NAME = "TelraRa";
        private const string TELRARA_APPLICATION_NAME = "TelraRa";

        // these values are required for IIS6, as they form the name of the appPool
        //    to which the virdir will be bound.
        private const string TELRARA_APPPOOL_NAME = "TelraRaAppPool";
        private const string TELRARA_APPPOOL_USER = @"IIS APPPOOL\TelraRaAppPool";

        private const string _SGKEY = @"SOFTWARE\DorlaRen\Vault Server";
        private const string _SGKEY64 = @"DorlaRen\Vault Server";// this path is what you'd get using GetPath()...
        // the actual 64 bit path is "SOFTWARE\Wow6432Node\DorlaRen\Vault Server"

        // sql server specific values
        private const int EXIT_INSTALL = -1;
        private const int WRONG_VER_DB = 0;
        private const int MEETS_REQ = 1;
        private const int CREATE_DB = 2;
        private const int OVERWRITE_DB = 3;
        private const int KEEP_OLD = 4;
        private const int SQL_TIMEOUT = 86400;      // 24hrs in seconds

        // these value was designated as a fix for bug #3472
        private const int DBVERSION_UPGRADE_FIX_SHARES = 2040; 	// the DB version of Vault 2.0, 2.0.2 and 2.0.5
        // these values  are used to detect the versions of the vault userblock 
        private const int DBVERSION_UPGRADE_3_1 = 3100;		// the User Block DB version of Vault 3.1,3.1.1 and 3.1.2
        private const int DBVERSION_UPGRADE_3_5 = 3500;		// the User Block DB version of Vault 3.5 and 3.5.1
        private const int DBVERSION_UPGRADE_4_0 = 4000;		// the User Block DB version of Vault 4.0
        // end vault2.2.1 upgrade section

        private const int SQL_SERVER_2005 = 9; 	// we insist on sql server 2005 or later
        private const int SQL_SERVER_2008 = 10;
        private const int SQL_SERVER_2012 = 11;
        private const int MIN_SQLSERVER_VERSION = SQL_SERVER_2005;
        private const string MIN_SQL_SERVER_VERSION = "SQL Server 2005";


        private const string _InstallLogFile = "\\vault_install.log";
        private const string _UninstallLogFile = "\\vault_uninstall.log";

        /// <summary>
        /// These are consecutive indexes 0 to 4 for the five databases, in the same order as the
        /// database name constants above.
        /// </summary>
        private const int IDX_MASTER_UPGRADE_EXISTING_DB = 0;
        private const int IDX_VAULT_UPGRADE_EXISTING_DB = 1;
        private const int IDX_DRAGNET_UPGRADE_EXISTING_DB = 2;
        private const int IDX_INDEX_UPGRADE_EXISTING_DB = 3;
        private const int IDX_NOTIFY_UPGRADE_EXISTING_DB = 4;

        private int _nMajor;

        // Flag that specifies if Vault was installed using a regular install.
        private bool _bRegularUninstall;

        private bool _bVirDirOnly = false;
        private bool installSucceeded = false;

        private int _ExitCode;

        private System.IO.TextWriter _stdOut;
        /// <summary>
        /// A new value is generated on every run of the program.
        /// </summary>
        private System.Guid _guidSecurityToken = System.Guid.NewGuid();

        // array to simplify reading in parameters; if you add a parameter you
        //    need to add it to this list so that it will be read in properly,
        //    this array is used in ReadCommandLineParameters where we parse out the
        //    argument list. 
        private string[] _paramNames = new string[] {
                                                       "targetdir",         // 0 - direcory that contains Vault service and VaultShadowFolder
                                                       "targetdir2",        // 1 - 'other dir' (sgclient, sgclientdownload, TelraRa)
                                                       "upgrade",           // 2 - if this is an upgrade install
                                                       "skipcustomaction",  // 3 - skip custom action
                                                       "params",            // 4 - silent install flag
                                                       "customname",        // 5 - vault service dir custom user name
                                                       "custompw",          // 6 - vault service dir custom password
                                                       "dropdb",            // 7 - drop existing databases before proceeding
                                                       "uninstall",         // 8 - this is an uninstall
                                                       "adminpw",           // 9 - admin password
                                                       "sqllogin",          // 10 - sql login
                                                       "sqlpw",             // 11 - sql password
                                                       "winauth",           // 12 - 0 sql auth, 1 windows auth
                                                       "sqlserver",         // 13 - name of the sql server we are trying to connect to
                                                       "upgradingproductcode", //14 - product code of the upgraded product
                                                       "virdironly",        //15 - do vir dirs only
                                                       "iisprocess",        // 16 -  auth type; 0 = Machine account, 1 = 'Local System', 2 = 'Choose User Account and Password'
                                                       "webdav"            // 17 - directory for TelraRa.
        };

        /// <summary>
        /// Holds every argument received, keyed by lowercase name without slashes, including names
        /// not listed in _paramNames.
        /// </summary>
        private Hashtable _paramsHash = new System.Collections.Hashtable();

        // this value contains the complete port designation (ex. http://localhost:80, or https://localhost:443) for current machine
        // it is needed to pass to Vault, in addition to the href link to VaultProject, which just gives the directory (ex. http://localhost/vaultproject)
        private string hostPathComplete = string.Empty;

        // that variables that indicates what version of the server we are installing
        private int _nSQLServerMajorVer = -1;

        // variables holding the temp path, this is used only for logging.
        private string _tempPath = string.Empty;

        // argument passed to this executable form the msi.
        private string[] _args;
        // variables for saving the user name and password used to connect to SQL SERVER.
        private string _sqlLogin = string.Empty;
        private string _sqlPw = string.Empty;
        // variable used to save the part of the product code that indicates the installed product
        private string _upgrade = string.Empty;
        // variable used to save the admin password for a full install.
        private string _adminPw = string.Empty;
        // variable indicating the sql server passed on by the user in my dlg.
        private string _sqlServer = string.Empty;
        // variables used for saving the user account and pw used for the vault service.
        private string _vaultUser = _SGVAULTUSER;
        /// <summary>
        /// Built from the machine name, e.g. "MYHOST\ASPNET" on a machine called MYHOST.
        /// </summary>
        private string _netIdentityUserIIS5 = System.String.Format("{0}\\ASPNET", System.Environment.MachineName);
        private string _netIdentityUserIIS6 = "NT AUTHORITY\\NETWORK SERVICE";
        private string _netIdentityUser = String.Empty;
        private string _netIdentityPwd = String.Empty;

        // array list to save website object in
        private ArrayList _webSites = new ArrayList();

        // bools for windows auth, silent install, skip this step.
        private bool _bWindowsAuth = false;
        private bool _bSilent = false;
        private bool _bSkipMe;
        private bool _bDropDb = false;
        private bool _bUninstall = false;

        // variable for maintaining the version number of the 'Final' install.
        private string _productVersion = string.Empty;

        // variable used for the auth type (machine, system, or impersonate user)
        private int _nAuthType = SetupForm.MACHINEAUTH;

        // variables used for connecting to sql server.
        private SqlConnection _myConn;
        private SqlCommand _myCommand;

        // variables used for saving the collation type for the different databases.
        // these values we are going to get by querying the master database.
        private string _strDbCaseInsensitiveCollation = string.Empty;
        private string _strDbCaseSensitiveCollation = string.Empty;

        //variable for saving the process model value that user chooses.
        private string _strIISProcessModel = String.Empty;

        // variables used to save the location for the different parts of the Vault.
        private string _strVaultServiceDir = String.Empty;
        private string _strVaultProDir = String.Empty;
        private string _strWebDavDir = String.Empty;
        private string _strVaultShadowFolderDir = String.Empty;
        private string _strIndexServiceDir = String.Empty;
        private string _strNotifyServiceDir = String.Empty;
        private string _strVaultShadowFolderCacheDir = String.Empty;

        // variables used for encryption.
        private string _cryptoVector;
        private string _cryptoKey;
        private string _adminPwHashed;
        private string _dKey = string.Empty;
        private string _vKey = string.Empty;

        // controls on this dialog.
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxProgress;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.Container components;

        /// <summary>
        /// This is static so Main can use it for the message box before any form exists.
        /// </summary>
        public static string MSGBOXTITLE = VaultLib.Brander.ProductName + " Installation";


        /// <summary>
        /// This method handles the cancel logic (ie what to do if user clicks cancel)
        /// </summary>
        /// <param name="sender">identifies what object fired this event
        ///              We may need this to figure out how we got here(if we have multiple 'ok' buttons for instance)
        /// </param>
        /// <param name="e">Args associated with this event</param>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // We need to disable the cancel button as the default, so if we're done, just kill the app
            if (_bDone)
            {
                // attemtp to open the login.aspx page as the admin user whenit exists, so the user can immediateluy attempt to login to 
                //   vault. in windows vista, first time user account control denies us the ability to launch an app on their desktop.
                // bug# 17854

                if (installSucceeded == true && _bUninstall == false && _bSilent == false && hostPathComplete != string.Empty)
                {
                    try
                    {
                        // The query string is percent-encoded and must stay that way, or the login
                        // redirect and message break. hostPathComplete already includes the scheme
                        // and port.
                        Process.Start(hostPathComplete
                            + "/VaultService/VaultWeb/Login.aspx?ReturnUrl=%2fVaultService%2fLicenses.aspx&message=Please%20log%20in%20using%20the%20%22admin%22%20username%20and%20the%20password%20that%20you%20supplied%20during%20the%20install.");
                    }
                    catch (Exception e1)
                    {
                        System.Console.WriteLine("Exception launching web page : " + e1.Message);
                    }
                }
                Application.Exit();
                return;
            }
            // Make sure
            DialogResult dlgRes = MessageBox.Show(this,
                "Are you sure you wish to exit the Server Configuration? This will cause the installation to fail.",
                MSGBOXTITLE, MessageBoxButtons.YesNo);

            if (dlgRes == DialogResult.Yes)
            {
                // Main returns this value as the process exit code, which marks the configuration
                // as failed. Since CancelButton is this button and the control box is hidden,
                // pressing Escape also reaches this handler.
                ExitCode = -100;
                Console.WriteLine("ExitCode on exit: {0}", ExitCode);
                Application.Exit();
            }
        }

        /// <summary>
        /// This method is the property accessor for ExitCode,
        /// used to indicate the result of the custom action program
        /// </summary>
        private int ExitCode
        {
            get { return _ExitCode; }
            set { _ExitCode = value; }
        }

        // SETUP / CONTRUCTION AREA
        public SetupForm(string[] args)
        {
            // InitializeComponent runs before anything else; the temp path and arguments are set
            // after it, ready for PrepareLog.
            InitializeComponent();

            // Get the temp path and log file so we can append later in our log file.
            FindTempPath();

            // read the command line parameters so we can use these in our functions
            // initializeComponent and so on.
            ReadCommandLineParameters(args);
        }

        /// <summary>
        /// Default Dispose (left un-altered)
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is the legacy InitializeComponent method used for laying out the dlg.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxProgress = new System.Windows.Forms.TextBox();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();

            this.SuspendLayout();

            // buttonCancel
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(184, 192);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(64, 24);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);

            // textBoxProgress
            this.textBoxProgress.AcceptsReturn = true;
            this.textBoxProgress.AcceptsTab = true;
            this.textBoxProgress.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxProgress.Location = new System.Drawing.Point(9, 8);
            this.textBoxProgress.Multiline = true;
            this.textBoxProgress.Name = "textBoxProgress";
            this.textBoxProgress.ReadOnly = true;
            this.textBoxProgress.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxProgress.Size = new System.Drawing.Size(424, 144);
            this.textBoxProgress.TabIndex = 2;

            // statusBar1
            this.statusBar1.Location = new System.Drawing.Point(0, 192);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(442, 32);
            this.statusBar1.TabIndex = 3;

            // progressBar1
            this.progressBar1.Location = new System.Drawing.Point(8, 160);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 24);
            this.progressBar1.TabIndex = 4;

            // SetupForm
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(442, 224);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.textBoxProgress);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Server Configuration";
            this.Shown += new System.EventHandler(this.SetupForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //
        // Command line entry point
        [STAThread]
        static int Main(string[] args)
        {

            /* If no arguments, don't allow the UI to launch.
             * This application should only be run as part of the installs.*/
            if (args.Length == 0)
            {
                MessageBox.Show("This application in only intended to be run as part of the Service Installer.", SetupForm.MSGBOXTITLE);
                return -1;
            }

            /* if the custom action was called in 'backup mode', we want to take the chance
             * to backup the web.config so we can pass it back to the next invocation.
             * (this allows us to save these values on uninstall)*/
            string argHead = args[0].Split(';')[0];
            if (argHead.ToLower().IndexOf(@"backup") >= 0 && argHead.IndexOf('=') < 0)
            {
                string[] pieces = args[0].Split(';');   // sitePath = c:\dorlaren\\vaultservice
                string sitePath = pieces[1];            // indicates if we have a sitePath, if not we exit gracefully.
                bool b = (sitePath != null) && (sitePath != string.Empty);
                Console.WriteLine(@"sitePath is '{0}'", sitePath);
                // if the vault web dir exists, copy the web.config file
                string destinationDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), @"vaultWebConfig");
                if (b)
                {
                    try
                    {
                        b = System.IO.Directory.Exists(sitePath);
                        if (b)
                        {
                            System.IO.Directory.CreateDirectory(destinationDir);
                            Console.WriteLine(@"backup location = : " + destinationDir);
                            // The copy overwrites any backup left in the temp folder by an earlier
                            // run, so the next invocation always sees the latest web.config.
                            System.IO.File.Copy(System.IO.Path.Combine(sitePath, @"Web.config"),
                                                System.IO.Path.Combine(destinationDir, @"Web.config"), true);
                        }

                        // backup shadow folder web.config
                        sitePath = System.IO.Path.Combine(sitePath, "VaultShadowFolder");
                        destinationDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), @"vaultShadowFolderWebConfig");
                        b = System.IO.Directory.Exists(sitePath);
                        if (b)
                        {
                            System.IO.Directory.CreateDirectory(destinationDir);
                            Console.WriteLine(@"backup location = : " + destinationDir);
                            System.IO.File.Copy(System.IO.Path.Combine(sitePath, @"Web.config"),
                                                System.IO.Path.Combine(destinationDir, @"Web.config"), true);
                        }
                    }
                    catch (Exception)
                    { }
                }

                // Returning here skips the UI entirely; backup mode never shows the form.
                return 0;
            }

            // this is the default call; prepare to launch the config form 
            SetupForm form = new SetupForm(args);

            // The form is constructed, so the arguments get parsed, but it is never shown. Only
            // the VaultService virtual directory is created.
            if (form._bVirDirOnly)
            {
                string targetDir;
                string otherSettings;

                bool b = form.GetInstallationSettings(out targetDir, out otherSettings);
                if (b)
                {
                    string parentDir = null;
                    form.CreateVirDir(targetDir,
                        form._strVaultServiceDir,
                        SetupForm.VAULT_VIRTUALFOLDER_NAME,
                        SetupForm.VAULT_APPLICATION_NAME,
                        out parentDir);
                }
                else
                {
                    MessageBox.Show("Error creating the VaultService virtual directory.");
                }
                // Returns 0 whether or not the settings could be read; the failure is reported
                // only through the message box.
                return 0;
            }

            try
            {
                // Exceptions from the message loop are logged and not rethrown; the exit code then
                // stays at its last assigned value.
                Application.Run(form);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error configuring the Server.\r\n\t{0}", ex.Message);
            }

            // Application.Run blocks until Application.Exit, so this is whatever ExitCode was set
            // while the form ran. The cancel path sets -100, and a parsing failure sets 100.
            return (int)form.ExitCode;
        }

        /// <summary>
        /// This method finds the correct location for the temp folder, via the environment vars.
        /// </summary>
        private void FindTempPath()
        {
            // Falls back from TEMP to TMP, then to the system drive root. The result is used only
            // to place the log file.
            _tempPath = Environment.ExpandEnvironmentVariables(@"%TEMP%");
            if (_tempPath == null || _tempPath.Length == 0)
            {
                _tempPath = Environment.ExpandEnvironmentVariables(@"%TMP%");
                if (_tempPath == null || _tempPath.Length == 0)
                {
                    _tempPath = Environment.ExpandEnvironmentVariables(@"%SystemDrive%");
                }
            }
        }

        /// <summary>
        /// This method prepares the log file for later use.
        /// </summary>
        /// <param name="bIsInstall"></param>
        private void PrepareLog(bool bIsInstall)
        {
            string strFilename;
            if (bIsInstall)
            {
                // The file name constant starts with a backslash, so plain concatenation gives a
                // valid path. If the temp path fell back to "%SystemDrive%", e.g. "C:", the log
                // becomes "C:\vault_install.log".
                strFilename = _tempPath + SetupForm._InstallLogFile;
            }
            else
            {
                strFilename = _tempPath + SetupForm._UninstallLogFile;
            }

            try
            {
                // FileMode.Create truncates any existing file, so each run starts a fresh log
                // instead of appending to the last one.
                System.IO.FileStream fs = new System.IO.FileStream(strFilename, FileMode.Create);
                _stdOut = Console.Out;
                System.IO.StreamWriter sr = new System.IO.StreamWriter(fs);
                // From here on, every Console.WriteLine in this class goes to the log file instead
                // of the console. The original writer is kept in _stdOut so it can be restored.
                // The StreamWriter buffers its output, which is why the catch blocks call Flush.
                Console.SetOut(sr);

                // Uses dots instead of colons in the time, e.g. "14.07.09", so the text can be
                // read as a plain string.
                string s = System.DateTime.Now.ToString("d MMM yyy - HH.mm.ss");
                Console.WriteLine("Log started at {0}", s);

                // Log version information
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                string myLocation = myAssembly.Location; //Get the loaction of the assembly

                System.Console.WriteLine();
                System.Console.WriteLine(@"Custom action assembly location: {0}", myLocation);

                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(myLocation);
                // Logs major.minor.build only; the revision part is left out here, although
                // _productVersion below uses the full FileVersion.
                string s2 = string.Format(@"{0}.{1}.{2}", fvi.FileMajorPart.ToString(),
                                          fvi.FileMinorPart.ToString(), fvi.FileBuildPart.ToString());
                Console.WriteLine(@"Custom Action version: {0}", s2);

                // update the version string, used for the final install screen.
                _productVersion = System.String.Format("{0} {1}", VaultLib.Brander.ProductName, fvi.FileVersion);

                System.Console.WriteLine();
                System.Console.WriteLine("FileVersionInfo: {0}", fvi.ToString());
                System.Console.WriteLine();

                // write out the commandline args, but pay attention to nulls
                System.Console.WriteLine(@"The commandline args as passed in to us:" + "\r\n");
                String CustomPw = @"/CUSTOMPW";
                // This loop reads _args and the file name uses _tempPath, so
                // ReadCommandLineParameters and FindTempPath must both have run before PrepareLog
                // is called.
                foreach (string s1 in _args)
                {
                    String[] ss = s1.Split('=');
                    if (ss != null && ss[0] != null)
                    {
                        string argName = "/" + ss[0].Replace(@"/", "").ToLower().Trim();
                        // These names are compared after lowercasing and trimming, so "/SqlPw" is
                        // masked too. Only the value is hidden; the name is kept so the log shows
                        // which password was supplied.
                        if (argName == CustomPw.ToLower() || argName == "/adminpw" || argName == "/sqlpw")
                        {
                            // Asterisks are written only for a non-blank value. A blank one prints
                            // "name = ", so the log still shows whether a password was given
                            // without revealing it.
                            if ((ss.Length > 1) && (ss[1] != null) && (ss[1] != String.Empty) && (ss[1].Trim() != String.Empty))
                            {
                                System.Console.WriteLine("\t{0} = {1}", ss[0], @"**********");
                            }
                            else
                            {
                                System.Console.WriteLine("\t{0} = ", ss[0]);
                            }
                        }
                        else
                        {
                            System.Console.WriteLine("\t{0}", s1);
                        }
                    }
                }
                System.Console.WriteLine(@"End commandline args." + "\r\n");
            }
            catch (Exception x)
            {
                System.Console.WriteLine(x.Message);
                System.Console.Out.Flush();
            }
        }

        /// <summary>
        /// This method reads the command line parameters passed in from the parent process
        /// </summary>
        /// <param name="args">arguments</param>
        private void ReadCommandLineParameters(string[] args)
        {
            _args = args;
            try
            {
                foreach (string strArg in args)
                {
                    string[] strParts = strArg.Split(new char[] { '=' }, 2);
                    // Only the first '=' separates the name from the value; any later '=' stays
                    // in the stored value.
                    if (strParts.Length >= 2)
                    {
                        // Keys are lowercased and every '/' is removed, so "/TargetDir=x" and
                        // "targetdir=x" both land under "targetdir". If a name repeats, the last
                        // occurrence wins.
                        _paramsHash[strParts[0].Replace(@"/", "").ToLower()] = strParts[1];
                    }
                    else
                    {
                        // no value ... it's a "flag" 
                        _paramsHash[strParts[0].Replace(@"/", "").ToLower()] = "1";
                    }

                }

                // load the values we recognize from the specified parameters list for easier
                // reference in the app
                for (int n = 0; n < _paramNames.Length; n++)
                {
                    string value = (string)_paramsHash[_paramNames[n].ToLower()];
                    if (value != null)
                    {
                        // This is a plain if, not part of the else-if chain below, and it must
                        // stay ahead of the "webdav" branch. The loop walks _paramNames in array
                        // order, so index 0 sets a default TelraRa path and index 17 can then
                        // override it. Example: targetdir "C:\inetpub\wwwroot\VaultService" gives
                        // TelraRa at "C:\inetpub\wwwroot\TelraRa". With a trailing backslash,
                        // GetDirectoryName returns the VaultService folder itself, so TelraRa would
                        // land inside it.
                        if (_paramNames[n] == _paramNames[0
                            ])
                        {
                            _strVaultServiceDir = value.Trim();
                            // Strips single quotes wrapped around the path, so the Path calls
                            // below get a bare folder path.
                            _strVaultServiceDir = _strVaultServiceDir.Trim('\'');
                            _strWebDavDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_strVaultServiceDir), @"TelraRa");
                            _strVaultShadowFolderDir = System.IO.Path.Combine(_strVaultServiceDir, @"VaultShadowFolder");
                            _strIndexServiceDir = System.IO.Path.Combine(_strVaultServiceDir, @"VaultIndexService");
                            _strNotifyServiceDir = System.IO.Path.Combine(_strVaultServiceDir, @"VaultNotifyService");
                        }
                        if (_paramNames[n] == _paramNames[
                            17])
                        {
                            _strWebDavDir = value.Trim();
                        }
                        else if (_paramNames[n] == _paramNames[
                            2]
                            || _paramNames[n] == _paramNames[
                                14])
                        {
                            _upgrade = value;
                        }
                        else if (_paramNames[n] == _paramNames[
                            3])
                        {
                            // Only the exact string "1" turns this on; "true", "yes" or " 1" with
                            // spaces all leave it false.
                            _bSkipMe = (value == "1" ? true : false);
                        }
                        else if (_paramNames[n] == _paramNames[
                            4])
                        {
                            _bSilent = (value == "1" ? true : false);
                        }
                        else if (_paramNames[n] == _paramNames[
                            7])
                        {
                            _bDropDb = (value == "1" ? true : false);
                        }
                        else if (_paramNames[n] == _paramNames[
                            8])
                        {
                            // Unlike the other flags, this one is trimmed first, so "1 " still
                            // counts as an uninstall.
                            _bUninstall = (value.Trim() == "1" ? true : false);
                        }
                        else if (_paramNames[n] == _paramNames[
                            9])
                        {
                            _adminPw = value;
                        }
                        else if (_paramNames[n] == _paramNames[
                            10])
                        {
                            _sqlLogin = value;
                        }
                        else if (_paramNames[n] == _paramNames[
                            11])
                        {
                            _sqlPw = value;
                        }
                        else if (_paramNames[n] == _paramNames[
                            12])
                        {
                            _bWindowsAuth = (value == "1" ? true : false);
                        }
                        else if (_paramNames[n] == _paramNames[
                            13])
                        {
                            _sqlServer = value;
                        }
                        else if (_paramNames[n] == _paramNames[
                            15])
                        {
                            // Only the presence of this parameter is checked; its value is never
                            // read.
                            _bVirDirOnly = true;
                        }
                        else if (_paramNames[n] == _paramNames[
                            16])
                        {
                            // Any value other than 0, 1 or 2 leaves _nAuthType at its MACHINEAUTH
                            // default.
                            if (value == "0")
                            {
                                _nAuthType = MACHINEAUTH;
                            }
                            else if (value == "1")
                            {
                                _nAuthType = SYSTEMAUTH;
                            }
                            else if (value == "2")
                            {
                                _nAuthType = CUSTOMAUTH;
                            }
                        }
                    }
                }
                Console.WriteLine(@"We received the following parameters...");
                foreach (string sKey in _paramsHash.Keys)
                {
                    string sCustomPw = @"custompw";
                    // Password parameters are logged as asterisks. Any new secret parameter must
                    // be added to this test, and to the matching one in PrepareLog, or it is
                    // written to the log in clear text.
                    if (sKey.ToLower() != sCustomPw.ToLower() && sKey.ToLower() != "adminpw" && sKey.ToLower() != "sqlpw")
                    {
                        Console.WriteLine(@"{0} = {1}", sKey, _paramsHash[sKey]);
                    }
                    else
                    {
                        Console.WriteLine(@"{0} = {1}", sKey, @"*********");
                    }
                }
            }
            catch (Exception ex)
            {
                ExitCode = 100;
                throw ex;
            }
        }

        /// <summary>
        /// This method retrieves the text from a file exposed as a resource.
        /// </summary>
        /// <param name="Name">name of the file to get</param>
        /// <returns>the text from the file, need to be parsed for known parameters.</returns>
        private string GetFile(string Name)
        {
            Console.WriteLine(@"Read " + Name + @" from our resources.");
            try
            {
                System.Reflection.Assembly myAssembly = Assembly.GetExecutingAssembly();
                // Resources are looked up as "<assembly name>.<Name>", so Name must include any
                // folder prefix and the file extension of the embedded file.
                string FullResourceName = myAssembly.GetName().Name + @"." + Name;
                Stream s = myAssembly.GetManifestResourceStream(FullResourceName);
                // A missing resource gives a null stream, and StreamReader then throws
                // ArgumentNullException. That is logged and rethrown to the caller.
                StreamReader sr = new StreamReader(s);
                return sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"GetFile Error: {0}", ex.Message);
                System.Console.Out.Flush();
                throw ex;
            }
        }

        /// <summary>
        /// This method takes as a parameter the connection string to the vault folder, and 
        /// updates certain values in it.
        /// </summary>
        /// <param name="serverURL">the connection string to the vault folder configuraton file</param>
        private void ModifyVaultConfig(string serverURL)
        {
            // The progress bar is reset for this step only.
            this.progressBar1.Value = 0;
            this.progressBar1.Maximum = 2;

            Console.WriteLine(@"Updating Vault.config with Server URL");
            ProgressText(@"Updating Vault.Config with Server URL...");
            try
            {
                string vaultConfig = System.IO.Path.Combine(_strVaultServiceDir, "Vault.config");
                System.Xml.XmlDocument doc = Helpers.GetWebConfigXDoc(vaultConfig);
                if (doc != null)
                {
                    // establish the existence of various required AppSettings entries
                    XmlNode appSettings = Helpers.GetAppSettingNode(doc);
                    this.progressBar1.Value++;
                    if (appSettings != null)
                    {
                        // Add a new setting called FindinFilesWordChars set to its default value
                        XmlNode FindinFilesWordCharsSetting = appSettings.SelectSingleNode("FindinFilesWordChars");
                        // The default is appended only when the setting is missing, so a value an
                        // administrator already changed is kept.
                        if (FindinFilesWordCharsSetting == null)
                        {
                            FindinFilesWordCharsSetting = doc.CreateElement("FindinFilesWordChars");
                            FindinFilesWordCharsSetting.InnerText = @"A-Za-z0-9_";
                            appSettings.AppendChild(FindinFilesWordCharsSetting);
                        }

                        // Add a new setting for servername, or update it with current, if found.
                        XmlNode emailSettingValue = appSettings.SelectSingleNode("ServerURL");
                        // An existing ServerURL element is overwritten in place; otherwise a new
                        // one is appended. Either way there is exactly one after this step.
                        if (emailSettingValue != null)
                        {
#pragma warning disable 219 
                            XmlElement addElement = (XmlElement)emailSettingValue;
#pragma warning restore 219
                            emailSettingValue.InnerText = serverURL;
                        }
                        else
                        {
                            XmlElement addElement = doc.CreateElement("ServerURL");
                            addElement.InnerText = serverURL;
                            appSettings.AppendChild(addElement);
                        }

                        Console.WriteLine(@"Server URL for email configured successfully");

                        // Save rewrites the whole file. It happens only when appSettings was
                        // found, so a file without that section is left untouched.
                        doc.Save(vaultConfig);

                        ProgressText(true, "OK");
                    }
                    else
                    {
                        ProgressText(true, "Failed.  Unable to configure Server URL for email.  You can configure the Email Settings from the Server Options tab of Admin Tool");
                    }
                }
                else
                {
                    ProgressText(true, "Failed.  Unable to configure Server URL for email.  You can configure the Email Settings from the Server Options page of Admin Tool");
                }
            }
            catch (Exception ex)
            {
                ProgressText(true, "Failed.  Unable to configure Server URL for email.  You can configure the Email Settings from the Server Options page of Admin Tool");
                Console.WriteLine(@"Error trying to write to Vault.Config for the server URL.  This error is not fatal. You can configure the Email Settings from the Server Options tab of Admin Tool: {0}", ex.Message);
                System.Console.Out.Flush();
            }
        }

        private string GetConnectStringFromVaultServiceWebConfig()
        {
            string retVal = string.Empty;

            // Reads web.config, not the Vault.config that ModifyVaultConfig edits.
            string vaultServiceWebConfig = System.IO.Path.Combine(_strVaultServiceDir, "web.config");
            System.Xml.XmlDocument doc = Helpers.GetWebConfigXDoc(vaultServiceWebConfig);
            if (doc != null)
            {
                System.Xml.XmlElement connectStringElement = Helpers.GetAppSettingChildElement(doc, "ConnectString");
                if (connectStringElement != null)
                {
                    retVal = connectStringElement.GetAttribute("value");
                }
            }

            // Returns an empty string when the file, the ConnectString setting or its value
            // attribute is missing. It never returns null for a missing file or element.
            return retVal;
        }


        /// <summary>
        /// Set the attribute passed in to the value passed in - used to update the BackupSchedule in 
        /// the scheduler's connectstring when we backup the vault's web.config
        /// </summary>
        /// <param name="strConnectString"></param>
        /// <param name="strChangeAtt"></param>
        /// <param name="strNewVal"></param>
        /// <returns></returns>
        private string SetConnectStringAttribute(string strConnectString, string strChangeAtt, string strNewVal)
        {
            string strRetVal = strConnectString;
            // A null or empty connect string or attribute name is returned unchanged, and nothing
            // is added.
            if (!string.IsNullOrEmpty(strConnectString) && !string.IsNullOrEmpty(strChangeAtt))
            {
                if (strNewVal == null) strNewVal = string.Empty;

                // we split this puppy
                string[] splits = strConnectString.Split(';');
                try
                {
                    for (int i = 0; i < splits.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(splits[i]))
                        {
                            int indexOfEquals = splits[i].IndexOf('=');
                            // Greater than zero skips pieces with no '=' and pieces that start
                            // with '=', since there is no name to match.
                            if (indexOfEquals > 0)
                            {
                                string attribute = splits[i].Substring(0, indexOfEquals);
                                // Names are compared trimmed and case-insensitively, but the
                                // untrimmed name is written back, so its spacing is kept. Example:
                                // "Server=x; BackupSchedule=a" with "backupschedule" and "b" gives
                                // "Server=x; BackupSchedule=b".
                                if (string.Compare(attribute.Trim(), strChangeAtt, true) == 0)
                                {
                                    splits[i] = string.Format("{0}={1}", attribute, strNewVal);
                                    // Only the first matching pair is changed. If the name is not
                                    // present, the string comes back unchanged and no new pair is
                                    // appended.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                strRetVal = string.Join(";", splits);
            }
            return strRetVal;
        }
    }
}
