/*
 * Exercises the installer form's private steps: command-line parsing, rewriting the service and
 * plugin Web.config files, splitting SQL scripts, and database option handling. Private fields and
 * methods are reached by reflection through Get, Set and Call, so these tests depend on member
 * names and parameter types staying as they are. Each test builds a fresh form in a using block.
 * File tests work under a per-instance temp folder prepared by the constructor, and the SQL tests
 * give the form an open connection through _myConn before calling the step.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Xml;
using CustomActionExe;
using VaultLib;
using Xunit;

namespace CustomActionExe.Tests
{
    /// <summary>
    /// The installer form's own steps, driven through its private members (it is a WinForms
    /// Form: run under xvfb-run).
    /// </summary>
    public class SetupFormTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this initializer gives every
        /// test its own folder.
        /// </summary>
        private readonly string _strDir = Path.Combine(Path.GetTempPath(), "cae-tests-" + Guid.NewGuid().ToString("N"));

        public SetupFormTests()
        {
            // Creating the VaultShadowFolder path also creates VaultService, which the config
            // steps write into.
            Directory.CreateDirectory(Path.Combine(_strDir, "VaultService", "VaultShadowFolder"));
        }

        public void Dispose()
        {
            Directory.Delete(_strDir, true);
        }

        private static object Get(object o, string strField)
        {
            // Only non-public instance fields of SetupForm are found. A renamed field makes
            // GetField return null, and this line then throws a NullReferenceException.
            return typeof(SetupForm).GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        private static void Set(object o, string strField, object oValue)
        {
            typeof(SetupForm).GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, oValue);
        }

        private static object Call(object o, string strMethod, params object[] args)
        {
            try
            {
                // The overload is chosen from the runtime types of the arguments. Every argument
                // must therefore be non-null, and a boxed bool or int matches only a parameter of
                // exactly that type.
                return typeof(SetupForm).GetMethod(strMethod, BindingFlags.Instance | BindingFlags.NonPublic, null,
                    Array.ConvertAll(args, a => a.GetType()), null).Invoke(o, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrowing the inner exception lets a test see the exception the step itself
                // threw, for Assert.Throws<Exception>, instead of the reflection wrapper.
                throw ex.InnerException;
            }
        }

        private SetupForm NewForm(params string[] args)
        {
            // The constructor parses the arguments itself, so the fields read by the tests are
            // already set when the form exists.
            return new SetupForm(args);
        }

        [Fact]
        public void ReadCommandLineParameters_ParsesKeyValueArguments()
        {
            string strService = Path.Combine(_strDir, "VaultService");
            // Argument names match case-insensitively, and the quotes around the TargetDir value
            // are stripped. Only the first = splits name from value, so ADMINPW keeps a=b. The
            // index folder is derived inside the target and the WebDAV folder beside it. /params=1
            // sets silent mode, iisprocess=2 is taken as the auth type, and a bare /dropdb still
            // sets the drop flag.
            using (SetupForm f = NewForm("/TargetDir='" + strService + "'", "/ADMINPW=a=b", "/params=1", "/iisprocess=2", "/SqlServer=db1", "/dropdb"))
            {
                Assert.Equal(strService, Get(f, "_strVaultServiceDir"));
                Assert.Equal(Path.Combine(strService, "VaultIndexService"), Get(f, "_strIndexServiceDir"));
                Assert.Equal(Path.Combine(_strDir, "TelraRa"), Get(f, "_strWebDavDir"));
                Assert.Equal("a=b", Get(f, "_adminPw"));
                Assert.True((bool)Get(f, "_bSilent"));
                Assert.True((bool)Get(f, "_bDropDb"));
                Assert.Equal(2, Get(f, "_nAuthType"));
                Assert.Equal("db1", Get(f, "_sqlServer"));
            }
        }

        [Fact]
        public void ReadCommandLineParameters_UnknownAuthTypeKeepsMachineAccount()
        {
            // An iisprocess value of 7 leaves the default auth type 0, and params must be 1 for
            // silent mode, so "yes" leaves it off.
            using (SetupForm f = NewForm("/iisprocess=7", "/params=yes"))
            {
                Assert.Equal(0, Get(f, "_nAuthType"));
                Assert.False((bool)Get(f, "_bSilent"));
            }
        }

        /// <summary>
        /// Writes the service's Web.config and then the work-item application's Web.config from one
        /// form, and returns the first so callers can check the parts that depend on bWindowsAuth
        /// and nAuthType. Both values are set after construction, overriding anything the arguments
        /// gave.
        /// </summary>
        private XmlDocument WriteVaultWebConfig(bool bWindowsAuth, int nAuthType)
        {
            string strService = Path.Combine(_strDir, "VaultService");
            // The admin and custom passwords contain XML-special characters, so the assertions
            // show they survive writing and reading back.
            using (SetupForm f = NewForm("/targetdir=" + strService, "/sqlserver=db1", "/adminpw=S3cret&x", "/customname=DOM\\svc", "/custompw=pw<1>"))
            {
                Set(f, "_bWindowsAuth", bWindowsAuth);
                Set(f, "_nAuthType", nAuthType);
                Set(f, "_vaultUser", "sgvaultuser");
                Set(f, "_netIdentityUser", "DOM\\svc");
                Set(f, "_netIdentityPwd", "pw<1>");
                // ModifyDragnetWebConfig writes its Web.config into this folder, so the folder
                // must exist first.
                Set(f, "_strVaultProDir", Directory.CreateDirectory(Path.Combine(_strDir, "VaultPro")).FullName);
                Call(f, "ModifyWebDotConfig");
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(Path.Combine(strService, "Web.config"));
                Assert.Equal(Get(f, "_guidSecurityToken").ToString(), AppSetting(xdoc, "SecurityToken"));

                // The work-item application's Web.config shares the machine keys just made.
                Call(f, "ModifyDragnetWebConfig");
                XmlDocument xdrag = new XmlDocument();
                xdrag.Load(Path.Combine(_strDir, "VaultPro", "Web.config"));
                Assert.Contains("Database=sgmaster;", AppSetting(xdrag, "ConnectString-Master"));
                Assert.Equal("2.0", ((XmlElement)xdrag.SelectSingleNode("/configuration/system.web/httpRuntime")).GetAttribute("requestValidationMode"));
                // Comparing the whole machineKey element checks that both keys and their
                // attributes match the service's file exactly.
                Assert.Equal(xdoc.SelectSingleNode("//machineKey").OuterXml, xdrag.SelectSingleNode("//machineKey").OuterXml);
                return xdoc;
            }
        }

        private static string AppSetting(XmlDocument xdoc, string strKey)
        {
            // The key is spliced straight into the XPath, so it must not contain a single quote. A
            // missing key yields null, which lets the tests assert on presence.
            XmlElement x = (XmlElement)xdoc.SelectSingleNode("/configuration/appSettings/add[@key='" + strKey + "']");
            return (x == null) ? null : x.GetAttribute("value");
        }

        [Fact]
        public void ModifyWebDotConfig_SqlLogin_WritesEncryptedPasswordAndKeys()
        {
            XmlDocument xdoc = WriteVaultWebConfig(false, 0);

            string strConn = AppSetting(xdoc, "ConnectString");
            Assert.StartsWith("Server=db1;Database=sgvault;User ID=sgvaultuser;pwd=", strConn);
            // The password is the fourth ;-separated part, after Server, Database and User ID, so
            // this split relies on that order. It must decrypt back to the admin password from the
            // arguments.
            string strPwd = strConn.Split(';')[3].Substring("pwd=".Length);
            Assert.Equal("S3cret&x", new VaultServiceCrypt().Decrypt(strPwd));
            Assert.Contains("Database=sgvaultindex;", AppSetting(xdoc, "SGIndex_ConnectString"));
            Assert.Contains("Database=sgnotify;", AppSetting(xdoc, "SGNotify_ConnectString"));
            // ConfigPath is joined with a backslash on every platform, so the expected value is
            // built the same way rather than with Path.Combine.
            Assert.Equal(Path.Combine(_strDir, "VaultService") + "\\Vault.config", AppSetting(xdoc, "ConfigPath"));

            XmlElement mk = (XmlElement)xdoc.SelectSingleNode("/configuration/system.web/machineKey");
            // 48 and 128 upper-case hex digits are 24 and 64 bytes of key material.
            Assert.Matches("^[0-9A-F]{48}$", mk.GetAttribute("decryptionKey"));
            Assert.Matches("^[0-9A-F]{128}$", mk.GetAttribute("validationKey"));
            // With a SQL login no identity element is written, so the site does not impersonate.
            Assert.Null(xdoc.SelectSingleNode("//identity"));
        }

        [Fact]
        public void ModifyWebDotConfig_WindowsAuthCustomAccount_UsesIntegratedSecurityAndImpersonates()
        {
            // Windows auth with auth type 2 switches the connection to integrated security and
            // makes the site impersonate the account held in _netIdentityUser and _netIdentityPwd.
            XmlDocument xdoc = WriteVaultWebConfig(true, 2);

            Assert.Contains("Integrated Security=SSPI", AppSetting(xdoc, "ConnectString"));
            Assert.DoesNotContain("User ID", AppSetting(xdoc, "ConnectString"));
            XmlElement id = (XmlElement)xdoc.SelectSingleNode("/configuration/system.web/identity");
            Assert.Equal("true", id.GetAttribute("impersonate"));
            Assert.Equal("DOM\\svc", id.GetAttribute("userName"));
            // The password reads back exactly as set, so the < and > were escaped when written and
            // unescaped by the XML reader.
            Assert.Equal("pw<1>", id.GetAttribute("password"));
        }

        [Fact]
        public void ModifyShadowFolderConfig_SetsLoginServerAndCachePath()
        {
            string strService = Path.Combine(_strDir, "VaultService");
            string strCfg = Path.Combine(strService, "VaultShadowFolder", "web.config");
            // A minimal shadow-folder config with an empty login, so each value asserted below can
            // only have come from the form.
            File.WriteAllText(strCfg, "<configuration>\r\n  <appSettings>\r\n    <add key=\"shadowfolder_login\" value=\"\" />\r\n  </appSettings>\r\n  <system.web />\r\n</configuration>");
            using (SetupForm f = NewForm("/targetdir=" + strService, "/adminpw=pw"))
            {
                // CreateCryptoRegistryValues runs before the config step, as in every test here
                // that later decrypts with VaultCrypto under the server registry key.
                Call(f, "CreateCryptoRegistryValues");
                Call(f, "ModifyShadowFolderConfig", true, "http://host/VaultService");
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(strCfg);
                // The login comes from the form, the password is stored encrypted, and the server
                // URL is the second argument passed to the step.
                Assert.Equal("admin", AppSetting(xdoc, "shadowfolder_login"));
                Assert.Equal("pw", new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, "<ENCRYPTION_KEY>", "<ENCRYPTION_SALT>").Decrypt(AppSetting(xdoc, "shadowfolder_password")));
                Assert.Equal("http://host/VaultService", AppSetting(xdoc, "shadowfolder_vaultserver"));
                Assert.Equal(Get(f, "_guidSecurityToken").ToString(), AppSetting(xdoc, "SecurityToken"));
                Assert.NotNull(AppSetting(xdoc, "shadowfolder_cachepath"));
            }
        }

        /// <summary>
        /// Installs the package's web.config of a plugin service (019 or VaultNotifyService) as the installer does, for a site on port 8080.
        /// </summary>
        private XmlDocument ModifyPluginWebConfig(string strProject, string strPlugin, string strMethod, string strIdentityPwd = null)
        {
            string strService = Path.Combine(_strDir, "VaultService");
            // The plugin folder is created under the service folder, and the package's own
            // web.config is copied in from the source tree five levels above the test assembly.
            // File.Copy throws if the target exists, so each plugin is set up at most once per
            // test.
            string strCfg = Path.Combine(Directory.CreateDirectory(Path.Combine(strService, strPlugin)).FullName, "web.config");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(SetupFormTests).Assembly.Location), "../../../../..", strProject, "web.config"), strCfg);
            // The incoming connection string carries the password encrypted with
            // VaultServiceCrypt. The tests below show that the step writes it out encrypted with
            // the plugin's own keys.
            string strConn = "Server=db1;Database=sgvault;User ID=sgvaultuser;pwd=" + new VaultServiceCrypt().Encrypt("pw") + ";Application Name='x'";
            using (SetupForm f = NewForm("/targetdir=" + strService))
            {
                Call(f, "CreateCryptoRegistryValues");
                // The bool is true only when an identity password is given. The remaining
                // arguments are the account, the protocol, port 8080, the connection string and
                // the admin login.
                Call(f, strMethod, strIdentityPwd != null, "DOM\\svc", strIdentityPwd ?? "", "http", "8080", strConn, "admin", "pw");
            }
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(strCfg);
            return xdoc;
        }

        [Fact]
        public void ModifyIndexAndNotifyServiceWebConfig_ConnectionStringsHoldThePasswordEncryptedWithTheServicesKeys()
        {
            // the installed string follows the package's own (the last add wins); each install makes new machine secrets
            string strIdx = ((XmlElement)ModifyPluginWebConfig("VaultIndexService", "VaultIndexService", "ModifyIndexServiceWebConfig").SelectSingleNode("(//add[@key='idxsql_connectstring'])[last()]")).GetAttribute("value");
            // The password is again the fourth ;-separated part. Each service has its own
            // VaultCrypto keys, so a successful decrypt shows the step encrypted the value for
            // that service.
            Assert.Equal("pw", new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, "INDEX_CRYPTO_PASSWORD_PLACEHOLDER", "INDEX_CRYPTO_SALT_PLACEHOLDER").Decrypt(strIdx.Split(';')[3].Substring("pwd=".Length)));
            string strNtfy = ((XmlElement)ModifyPluginWebConfig("VaultNotifyService", "VaultNotifyService", "ModifyNotifyServiceWebConfig").SelectSingleNode("(//add[@key='sgnotifysql_connectstring'])[last()]")).GetAttribute("value");
            Assert.Equal("pw", new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, "NOTIFY_CRYPTO_PASSWORD_PLACEHOLDER", "NOTIFY_CRYPTO_SALT_PLACEHOLDER").Decrypt(strNtfy.Split(';')[3].Substring("pwd=".Length)));
        }

        [Fact]
        public void ModifyIndexAndNotifyServiceWebConfig_VaultServerCarriesTheSitesPort()
        {
            // The plugins reach the server through the loopback address with the site's port, not
            // through the public host name.
            Assert.Equal("http://127.0.0.1:8080/VaultService", AppSetting(ModifyPluginWebConfig("VaultIndexService", "VaultIndexService", "ModifyIndexServiceWebConfig"), "vault_server"));
            Assert.Equal("http://127.0.0.1:8080/VaultService", AppSetting(ModifyPluginWebConfig("VaultNotifyService", "VaultNotifyService", "ModifyNotifyServiceWebConfig"), "vault_server"));
        }

        [Fact]
        public void ModifyIndexAndNotifyServiceWebConfig_ImpersonateTheCustomAccountWithThePasswordAsTyped()
        {
            // The password holds <, >, & and a double quote, so reading it back unchanged shows
            // the step escaped all of them.
            Assert.Equal("p<w>&\"1", ((XmlElement)ModifyPluginWebConfig("VaultIndexService", "VaultIndexService", "ModifyIndexServiceWebConfig", "p<w>&\"1").SelectSingleNode("//identity")).GetAttribute("password"));
            Assert.Equal("p<w>&\"1", ((XmlElement)ModifyPluginWebConfig("VaultNotifyService", "VaultNotifyService", "ModifyNotifyServiceWebConfig", "p<w>&\"1").SelectSingleNode("//identity")).GetAttribute("password"));
        }

        [Fact]
        public void RegisterIndexAndNotifyPlugins_PublicURLsNameTheApplicationsAtTheSitesRoot()
        {
            // against the SQL Server stand-in holding the databases (SQLSERVER_PORT, default 1433); the rows are removed again
            using (SetupForm f = NewForm())
            using (SqlConnection conn = new SqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=master;User ID=sa;Password=x"))
            {
                conn.Open();
                Set(f, "_myConn", conn);
                // The first argument is the public server URL and the second the site's port. Each
                // plugin URL replaces /VaultService with the plugin's own application at the site
                // root.
                Call(f, "RegisterIndexAndNotifyPlugins", "http://caehost:8079/VaultService", "8079");
                string strURLs = "";
                using (SqlDataReader r = new SqlCommand("SELECT url FROM [sgvault].dbo.tblplugins WHERE url LIKE 'http://caehost:8079/%' ORDER BY url", conn).ExecuteReader())
                    while (r.Read()) strURLs += r.GetString(0) + " ";
                // The rows are deleted before the assertion so a failure does not leave them for
                // the next run. Loopback URLs are removed too, because the call may write them.
                new SqlCommand("DELETE FROM [sgvault].dbo.tblplugins WHERE url LIKE 'http://caehost:8079/%' OR url LIKE 'http://127.0.0.1:8079/%'", conn).ExecuteNonQuery();
                Assert.Equal("http://caehost:8079/VaultIndexService/VaultIndexService.asmx http://caehost:8079/VaultNotifyService/VaultNotifyService.asmx ", strURLs);
            }
        }

        [Fact]
        public void RegisterIndexAndNotifyPlugins_RegistersTheNotifyServiceForTheWorkItemEventsInTheWorkItemDatabase()
        {
            // the work-item service calls the plugins of sgdragnet.tblplugins; the rows are removed again
            using (SetupForm f = NewForm())
            using (SqlConnection conn = new SqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=master;User ID=sa;Password=x"))
            {
                conn.Open();
                Set(f, "_myConn", conn);
                Call(f, "RegisterIndexAndNotifyPlugins", "http://caehost:8078/VaultService", "8078");
                string strRows = "";
                using (SqlDataReader r = new SqlCommand("SELECT url, triggerevents, active FROM [sgdragnet].dbo.tblplugins WHERE url LIKE 'http://caehost:8078/%' OR url LIKE 'http://127.0.0.1:8078/%' ORDER BY url", conn).ExecuteReader())
                    while (r.Read()) strRows += r.GetString(0) + " " + r.GetInt64(1) + " " + r.GetBoolean(2) + "; ";
                // Both databases are cleaned, because the call registers plugins in sgvault as
                // well as in sgdragnet.
                foreach (string strDb in new string[] { "sgvault", "sgdragnet" })
                    new SqlCommand("DELETE FROM [" + strDb + "].dbo.tblplugins WHERE url LIKE 'http://caehost:8078/%' OR url LIKE 'http://127.0.0.1:8078/%'", conn).ExecuteNonQuery();
                // The notify service appears twice in the work-item database: active under the
                // loopback URL and inactive under the public host, both with the same
                // triggerevents value.
                Assert.Equal("http://127.0.0.1:8078/VaultNotifyService/VaultNotifyService.asmx 16355 True; http://caehost:8078/VaultNotifyService/VaultNotifyService.asmx 16355 False; ", strRows);
            }
        }

        [Fact]
        public void UpdateShadowFolderWebConfig_RestoresTheWebConfigTheBackupCallSaved()
        {
            string strService = Path.Combine(_strDir, "VaultService");
            string strCfg = Path.Combine(strService, "VaultShadowFolder", "web.config");
            File.WriteAllText(Path.Combine(strService, "Web.config"), "<configuration />");
            File.WriteAllText(strCfg, "<configuration>\r\n  <appSettings>\r\n    <add key=\"shadowfolder_login\" value=\"saved\" />\r\n  </appSettings>\r\n</configuration>");
            // Main is called with a single backup;path argument to save the current configs. The
            // vaultWebConfig temp folder is then deleted, yet the restore below still finds the
            // saved login, so the restore does not read it from there.
            typeof(SetupForm).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "backup;" + strService } });
            Directory.Delete(Path.Combine(Path.GetTempPath(), "vaultWebConfig"), true);
            // The live config is blanked so that a restored "saved" value can only come from the
            // backup.
            File.WriteAllText(strCfg, "<configuration>\r\n  <appSettings>\r\n    <add key=\"shadowfolder_login\" value=\"\" />\r\n  </appSettings>\r\n</configuration>");
            using (SetupForm f = NewForm("/targetdir=" + strService))
            {
                Call(f, "UpdateShadowFolderWebConfig");
            }
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(strCfg);
            Assert.Equal("saved", AppSetting(xdoc, "shadowfolder_login"));
        }

        [Fact]
        public void FormSQLConnection_StaysOpenAfterAFailedCheckAndANoToCancelling()
        {
            using (FormSQLConnection f = new FormSQLConnection())
            {
                // Connect with no server, then Cancel: each shows a message box, closed here (= not Yes)
                string[] arButtons = { "buttonOK", "buttonCancel" };
                int nBoxes = 0;
                bool bOpen = false;
                // The timer ticks on the dialog's own message loop. Each tick either closes one
                // open message box or clicks the next button, so clicks and boxes alternate.
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 400 };
                t.Tick += delegate
                {
                    foreach (System.Windows.Forms.Form o in System.Windows.Forms.Application.OpenForms)
                    {
                        // Any open form other than the dialog is taken to be the box raised by the
                        // last click. The tick returns after closing it, so the next click waits
                        // for the following tick.
                        if (o != f) { nBoxes++; o.Close(); return; }
                    }
                    // Once both boxes are handled, Visible is read before Close, recording whether
                    // the dialog survived the failed check and the declined cancel.
                    if (nBoxes == arButtons.Length) { t.Stop(); bOpen = f.Visible; f.Close(); return; }
                    f.Controls["textBoxServer"].Text = "";
                    System.Windows.Forms.Button b = (System.Windows.Forms.Button)f.Controls[arButtons[nBoxes]];
                    // BeginInvoke posts the click, so this tick handler returns before the click's
                    // modal box starts its own message loop.
                    f.BeginInvoke(new Action(b.PerformClick));
                };
                t.Start();
                f.ShowDialog();
                t.Stop();
                Assert.Equal(2, nBoxes);
                Assert.True(bOpen);
            }
        }

        [Fact]
        public void GetServerBinding_ReadsThePortAndHostTheIIS7SiteSaved()
        {
            using (SetupForm f = NewForm("/params=1"))
            {
                // SetInstallationSettings stores the site name, address, host and port that
                // GetServerBinding reads back.
                Call(f, "SetInstallationSettings", "Default Web Site", "0.0.0.0", "vaulthost", 8080);
                object[] args = { null, null, null, null };
                // Invoked directly rather than through Call because its parameters are
                // by-reference: their values come back only through the args array, and Call could
                // not type-match the null arguments.
                typeof(SetupForm).GetMethod("GetServerBinding", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, args);
                Assert.Equal(new object[] { null, "", "8080", "vaulthost" }, args);
            }
        }

        [Fact]
        public void GetSqlCommandsFromFile_SplitsOnGoLinesAndDropsTextAfterTheLast()
        {
            using (SetupForm f = NewForm())
            {
                // A GO line ends a command, and the blank line after it is dropped. GO inside a
                // comment on a longer line does not split, and text after the last GO is not
                // returned.
                ArrayList al = (ArrayList)Call(f, "GetSqlCommandsFromFile", "SELECT 1\r\nGO\r\n\r\nSELECT 2 -- GO\r\nGO\r\nSELECT 3");
                Assert.Equal(new object[] { "SELECT 1", "SELECT 2 -- GO" }, al.ToArray());
            }
        }

        [Theory]
        [InlineData("master_ddl.sql")]
        [InlineData("vault_ddl.sql")]
        [InlineData("index_ddl.sql")]
        [InlineData("notify_ddl.sql")]
        [InlineData("dragnet_ddl.sql")]
        [InlineData("master_sp.sql")]
        [InlineData("vault_sp.sql")]
        [InlineData("index_sp.sql")]
        [InlineData("notify_sp.sql")]
        [InlineData("master_data.sql")]
        [InlineData("vault_data.sql")]
        [InlineData("index_data.sql")]
        [InlineData("notify_data.sql")]
        [InlineData("master_upgrade.sql")]
        [InlineData("vault_upgrade.sql")]
        [InlineData("index_upgrade.sql")]
        [InlineData("notify_upgrade.sql")]
        [InlineData("check-shares.sql")]
        [InlineData("check-folder-entries.sql")]
        public void EmbeddedScript_SplitsWithoutLosingTextAndKeepsCollationInAComment(string strName)
        {
            using (SetupForm f = NewForm())
            {
                // GetFile supplies the named script's full text for splitting.
                string strSql = (string)Call(f, "GetFile", strName);
                ArrayList al = (ArrayList)Call(f, "GetSqlCommandsFromFile", strSql);
                Assert.NotEmpty(al);
                string strLast = (string)al[al.Count - 1];
                // The last command followed by a final GO must form the end of the script, so the
                // split lost nothing. Given the rule above, a script not ending in GO would fail
                // here.
                Assert.EndsWith(strLast + "\r\nGO", strSql.TrimEnd());
                foreach (string strLine in strSql.Split('\n'))
                {
                    // Every line carrying the collation marker must start with --, so the marker
                    // always stays inside a SQL comment.
                    if (strLine.Contains("--INSTALL_USE CCCCCCCC"))
                    {
                        Assert.StartsWith("--", strLine.TrimStart());
                    }
                }
            }
        }
        [Fact]
        public void SetSQLDatabaseOptionsForInstall_TurnsAutoStatisticsOffUntilReset()
        {
            // against the SQL Server stand-in holding the databases (tests/run.sh starts it; SQLSERVER_PORT, default 1433)
            using (SetupForm f = NewForm())
            using (SqlConnection conn = new SqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=master;User ID=sa;Password=x"))
            {
                conn.Open();
                Set(f, "_myConn", conn);
                // Resetting with only the last flag true first turns Auto Update Statistics on,
                // whatever state earlier runs left.
                Call(f, "ResetSQLOptionsAfterInstall", "sgvault", false, false, true);
                object[] args = { "sgvault", false, false, false };
                try
                {
                    // Invoked directly because the flags are by-reference parameters. The args
                    // array comes back reporting which options were on, and those values are what
                    // the later reset is given.
                    typeof(SetupForm).GetMethod("SetSQLDatabaseOptionsForInstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, args);
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
                // only 'Auto Update Statistics' was on (PostgreSQL has no auto close or asynchronous statistics), now off
                Assert.Equal(new object[] { "sgvault", false, false, true }, args);
                Assert.Equal(0, new SqlCommand("SELECT DATABASEPROPERTYEX('sgvault', 'IsAutoUpdateStatistics')", conn).ExecuteScalar());
                Call(f, "ResetSQLOptionsAfterInstall", "sgvault", false, false, true);
                Assert.Equal(1, new SqlCommand("SELECT DATABASEPROPERTYEX('sgvault', 'IsAutoUpdateStatistics')", conn).ExecuteScalar());
                // The form's helper runs the query and returns its single string result.
                Assert.Equal("SQL_Latin1_General_CP1_CI_AS", Call(f, "ExecuteSQLStatementWhichReturnsAString", "SELECT DATABASEPROPERTYEX('sgvault', 'Collation')"));
            }
        }

        [Fact]
        public void UpgradeExistingDatabases_RefusedForAWorkItemDatabase_LeavesAutoStatisticsOn()
        {
            // against the SQL Server stand-in holding the databases (sgdragnet with its tables, as create-databases.sh makes it)
            using (SetupForm f = NewForm())
            using (SqlConnection conn = new SqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=master;User ID=sa;Password=x"))
            {
                conn.Open();
                Set(f, "_myConn", conn);
                // The server major version is set directly because this test skips the form's own
                // connection steps.
                Set(f, "_nSQLServerMajorVer", 11);
                Assert.Throws<Exception>(() => Call(f, "UpgradeExistingDatabases", false));
                // Auto statistics still reading 1 shows that the refused upgrade left the database
                // options as they were.
                Assert.Equal(1, new SqlCommand("SELECT DATABASEPROPERTYEX('sgvault', 'IsAutoUpdateStatistics')", conn).ExecuteScalar());
            }
        }

        [Fact]
        public void CheckDatabaseFate_SilentDropDb_ShowsDroppingDatabaseOnItsOwnLine()
        {
            // against the SQL Server stand-in holding the databases, as above
            using (SetupForm f = NewForm("/params=1", "/dropdb=1"))
            using (SqlConnection conn = new SqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=master;User ID=sa;Password=x"))
            {
                conn.Open();
                Set(f, "_myConn", conn);
                // With silent mode and dropdb both set, the fate check decides without asking and
                // returns 3.
                Assert.Equal(3, Call(f, "CheckDatabaseFate"));
                // The progress text must end with the "Found." line and then the dropping message
                // on its own line, each ended by a newline.
                Assert.EndsWith("Found." + Environment.NewLine + "Asking for database's fate...Dropping database." + Environment.NewLine,
                    ((System.Windows.Forms.TextBox)Get(f, "textBoxProgress")).Text);
            }
        }

        [Fact]
        public void UpdateUpgradeHistoryTable_RecordsEachDatabasesSchemaVersion()
        {
            // against the SQL Server stand-in holding the databases, as above
            using (SetupForm f = NewForm())
            using (SqlConnection conn = new SqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=master;User ID=sa;Password=x"))
            {
                conn.Open();
                Set(f, "_myConn", conn);
                // Both times are simply now; only the recorded schema versions are checked.
                Call(f, "UpdateUpgradeHistoryTable", DateTime.UtcNow, DateTime.UtcNow);
                string strVault = (string)new SqlCommand("SELECT schemaversion FROM [sgvault].dbo.tblschemaversions", conn).ExecuteScalar();
                Assert.False(string.IsNullOrEmpty(strVault));
                // The newest upgradehistory row, the one with the highest upgradeid, must carry
                // the schema version that sgvault reports.
                Assert.Equal(strVault, new SqlCommand("SELECT sgvaultschemaversion FROM [sgmaster].dbo.upgradehistory " +
                    "WHERE upgradeid = (SELECT MAX(upgradeid) FROM [sgmaster].dbo.upgradehistory)", conn).ExecuteScalar());
            }
        }
    }
}
