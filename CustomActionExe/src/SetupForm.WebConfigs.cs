/*
 * Writes and upgrades the ASP.NET web.config files the setup program installs. The main service
 * config and the Dragnet server config are built from embedded templates by replacing tokens. The
 * shadow-folder and WebDav configs are loaded as XML and edited in place. Values come from fields
 * of the form (directories, SQL server, database names, credentials, security token GUID, auth
 * type), and progress is shown through progressBar1 and ProgressText. ModifyWebDotConfig calls
 * ModifyTelraRaWebConfig and fills _dKey/_vKey, which ModifyDragnetWebConfig reads. The two
 * appSettings helpers at the end patch a given node with server, login and password entries and
 * with connection-string replacements.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Web.Administration;

using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;


using VaultLib;
using System.Xml;
// using VaultService; (VaultService is not referenced: EncryptVaultString is VaultServiceCrypt.Encrypt)
using System.Text;
using System.Configuration;
using System.Web;
using System.Security.Principal;


namespace CustomActionExe
{
    public partial class SetupForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Restores a Web.config saved in a temp folder into the shadow folder. It then loads the
        /// shadow-folder web.config and removes or rewrites sections for the .NET 4.0 runtime, adds
        /// the SecurityToken and cache-path settings, moves old working-folder association data
        /// into its own section, and saves. Errors are logged and not rethrown, so setup continues
        /// with whatever the file held.
        /// </summary>
        private void UpdateShadowFolderWebConfig()
        {
            progressBar1.Value = 0;
            progressBar1.Maximum = 5;

            // Set whenever an obsolete section is removed or a missing 4.0-era attribute is added;
            // it only controls the extra "Upgraded" message at the end. Removing assemblies or
            // controls children on their own does not set it.
            bool bUpgraded = false;
            Console.WriteLine("Looking for saved shadow folder web.config file");
            ProgressText("Looking for saved shadow folder web.config file...");
            // The saved copy lives in a fixed subfolder of the temp path; when no Web.config is
            // there, the whole restore step is skipped.
            string tempdir = Path.Combine(Path.GetTempPath(), "vaultShadowFolderWebConfig");
            string shadowfolderdir = Path.Combine(_strVaultServiceDir, "VaultShadowFolder");

            if (File.Exists(Path.Combine(tempdir, "Web.config")))
            {
                try
                {
                    using (FileStream scrfs = new FileStream(Path.Combine(tempdir, "Web.config"),
                          System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        // FileMode.Truncate needs the destination file to exist already; if it
                        // does not, the constructor throws and the catch below reports the restore
                        // as failed, leaving the temp copy in place.
                        using (FileStream dstfs = new FileStream(Path.Combine(shadowfolderdir, "Web.config"),
                                                                  System.IO.FileMode.Truncate, System.IO.FileAccess.Write, System.IO.FileShare.Write))
                        {
                            // Copies through a 2048-byte buffer and flushes before the streams
                            // close, so the destination holds the full content before the temp
                            // copy is deleted.
                            VaultStreamCopy.CopyStream(scrfs, dstfs, 2048);
                            dstfs.Flush();
                        }
                    }
                    // The file goes first because Directory.Delete without the recursive flag
                    // throws on a non-empty folder; any other file left in the temp folder makes
                    // this throw and be reported as a failed restore even after a good copy.
                    File.Delete(Path.Combine(tempdir, "Web.config"));
                    Directory.Delete(tempdir);
                }
                catch (Exception ex)
                {
                    string strMsg = String.Format("ShadowFolder Web.config not restored! : {0}", ex.Message);
                    Console.WriteLine(strMsg);
                    ProgressText(strMsg);
                }
            }

            string strWebConfigPath = Path.Combine(_strVaultShadowFolderDir, "web.config");
            try
            {
                // A null document is turned into an exception by the else branch at the end, so it
                // reaches the same catch and message as a parse error.
                XmlDocument xdoc = Helpers.GetWebConfigXDoc(strWebConfigPath);
                progressBar1.Value += 1;

                if (xdoc != null)
                {
                    XmlElement elem;

                    // The match is on the exact type string of the System.Web.Extensions 3.5
                    // section group, so a declaration written with any other text is left in
                    // place.
                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/configSections/sectionGroup[@type='System.Web.Configuration.SystemWebExtensionsSectionGroup, System.Web.Extensions, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31BF3856AD364E35']");
                    if (elem != null && elem.ParentNode != null)
                    {
                        elem.ParentNode.RemoveChild(elem);
                        bUpgraded = true;
                    }

                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/system.web/compilation");
                    if (elem != null)
                    {
                        // Assembly lists under compilation are removed. targetFramework is set to
                        // 4.0 only when the attribute is missing or empty, so an existing value is
                        // never overwritten.
                        foreach (XmlNode child in elem.SelectNodes("assemblies"))
                        {
                            elem.RemoveChild(child);
                        }

                        if (string.IsNullOrEmpty(elem.GetAttribute("targetFramework")))
                        {
                            elem.SetAttribute("targetFramework", "4.0");
                            bUpgraded = true;
                        }
                    }

                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/system.web/pages");
                    if (elem != null)
                    {
                        // Control registrations under pages are dropped. The two attributes below
                        // are filled only when absent: rendering compatibility 3.5 and AutoID
                        // client IDs keep markup and generated control IDs as the pre-4.0 runtime
                        // produced them.
                        foreach (XmlNode child in elem.SelectNodes("controls"))
                        {
                            elem.RemoveChild(child);
                        }
                        if (string.IsNullOrEmpty(elem.GetAttribute("controlRenderingCompatibilityVersion")))
                        {
                            elem.SetAttribute("controlRenderingCompatibilityVersion", "3.5");
                            bUpgraded = true;
                        }
                        if (string.IsNullOrEmpty(elem.GetAttribute("clientIDMode")))
                        {
                            elem.SetAttribute("clientIDMode", "AutoID");
                            bUpgraded = true;
                        }
                    }

                    // These blocks remove whole sections (httpHandlers, httpModules,
                    // system.codedom, system.webServer, runtime) instead of editing them; only the
                    // first node each XPath finds is removed.
                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/system.web/httpHandlers");
                    if (elem != null && elem.ParentNode != null)
                    {
                        elem.ParentNode.RemoveChild(elem);
                        bUpgraded = true;
                    }

                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/system.web/httpModules");
                    if (elem != null && elem.ParentNode != null)
                    {
                        elem.ParentNode.RemoveChild(elem);
                        bUpgraded = true;
                    }

                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/system.codedom");
                    if (elem != null && elem.ParentNode != null)
                    {
                        elem.ParentNode.RemoveChild(elem);
                        bUpgraded = true;
                    }


                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/system.webServer");
                    if (elem != null && elem.ParentNode != null)
                    {
                        elem.ParentNode.RemoveChild(elem);
                        bUpgraded = true;
                    }


                    elem = (XmlElement)xdoc.SelectSingleNode("/configuration/runtime");
                    if (elem != null && elem.ParentNode != null)
                    {
                        elem.ParentNode.RemoveChild(elem);
                        bUpgraded = true;
                    }

                    // The .NET configuration system needs configSections to be the first child of
                    // configuration, hence InsertBefore FirstChild. An existing configSections is
                    // kept unchanged, and no WorkingFolderAssociations declaration is added to it.
                    // A missing configuration element makes the insert throw into the catch.
                    XmlElement configurationelem = (XmlElement)xdoc.SelectSingleNode("//configuration");
                    XmlElement configSection = (XmlElement)xdoc.SelectSingleNode("//configSections");
                    if (configSection == null)
                    {
                        configSection = xdoc.CreateElement("configSections");
                        XmlElement sectionNode = xdoc.CreateElement("section");
                        sectionNode.SetAttribute("name", "WorkingFolderAssociations");
                        // IgnoreSectionHandler lets the configuration system accept the custom
                        // section without parsing its content.
                        sectionNode.SetAttribute("type", "System.Configuration.IgnoreSectionHandler,System");
                        configSection.AppendChild(sectionNode);
                        configurationelem.InsertBefore(configSection, configurationelem.FirstChild);
                        progressBar1.Value += 1;
                    }

                    // Reuses a WorkingFolderAssociations element found anywhere in the document.
                    // Otherwise a detached element is created, and it is attached only if old data
                    // is migrated below.
                    XmlElement wfcectionElem = (XmlElement)xdoc.SelectSingleNode("//WorkingFolderAssociations");
                    if (wfcectionElem == null)
                    {
                        wfcectionElem = xdoc.CreateElement("WorkingFolderAssociations");
                    }

                    System.Xml.XmlNode appSettingsNode = Helpers.GetAppSettingNode(xdoc);
                    if (appSettingsNode != null)
                    {
                        XmlElement settingElement = Helpers.GetAppSettingChildElement(appSettingsNode, "SecurityToken");
                        
                        // When SecurityToken is missing, five nodes go at the top of appSettings:
                        // a newline-and-indent text node, an explanatory XML comment, another text
                        // node, the add element with the current GUID, and a trailing newline.
                        // Each is inserted after the previous one, so they stay in that order.
                        if (settingElement == null)
                        {
                            //  <!-- 
                            //      SecurityToken represents the authentication info the service uses to access vault
                            //        -->
                            XmlText tempnode = xdoc.CreateTextNode(string.Format("{0}    ", Environment.NewLine));
                            appSettingsNode.InsertBefore(tempnode, appSettingsNode.FirstChild);

                            XmlComment node = xdoc.CreateComment(string.Format(" {0}      SecurityToken represents the authentication info the service uses to access vault{0}\t\t", Environment.NewLine));
                            appSettingsNode.InsertAfter(node, tempnode);

                            XmlText inode = xdoc.CreateTextNode(string.Format("{0}    ", Environment.NewLine));
                            appSettingsNode.InsertAfter(inode, node);

                            settingElement = xdoc.CreateElement("add");
                            settingElement.SetAttribute("key", "SecurityToken");
                            settingElement.SetAttribute("value", _guidSecurityToken.ToString());

                            appSettingsNode.InsertAfter(settingElement, inode);

                            XmlText tempnode2 = xdoc.CreateTextNode(Environment.NewLine);
                            appSettingsNode.InsertAfter(tempnode2, settingElement);                            
                        }
                        else
                        {
                            // An existing SecurityToken entry is handed to
                            // Helpers.SetSecurityToken together with the current
                            // _guidSecurityToken.
                            Helpers.SetSecurityToken(appSettingsNode, _guidSecurityToken, true);
                        }

                        // Only the add children of appSettings are searched. The
                        // children of the old setting are moved into the WorkingFolderAssociations
                        // section.
                        XmlNode oldNode = appSettingsNode.SelectSingleNode("add[@key='shadowfolder_workingfolderassociations']");
                        if (oldNode != null)
                        {
                            // AppendChild moves a node out of its old parent, so repeatedly taking
                            // FirstChild drains the old setting until it has no children left.
                            // This makes the loop end.
                            while (oldNode.FirstChild != null)
                            {
                                wfcectionElem.AppendChild(oldNode.FirstChild);
                            }
                            // Appending puts the section last under configuration, moving it there
                            // if it already existed. The emptied old add entry is then removed
                            // from appSettings.
                            configurationelem.AppendChild(wfcectionElem);
                            appSettingsNode.RemoveChild(oldNode);

                            progressBar1.Value += 1;
                        }


                        settingElement = Helpers.GetAppSettingChildElement(appSettingsNode, "shadowfolder_cachepath");
                        // The cache path is added only when missing, with
                        // SHADOWFOLDER_CACHE_DIRECTORY as its value, plus a descriptive comment
                        // and text nodes around it.
                        if (settingElement == null)
                        {
                            XmlText tempnode = xdoc.CreateTextNode(Environment.NewLine);
                            appSettingsNode.InsertAfter(tempnode, appSettingsNode.LastChild);

                            XmlComment node = xdoc.CreateComment(string.Format("{0}        shadowfolder_cachepath is the location the Shadow Folder web service uses to store{0}        files used while interacting with the Vault server.{0}{0}        <shadowfolder_cachepath> settings:          value=\"%SystemRoot%\\Temp\\SGShadowFolder\\cache\"{0}    ", Environment.NewLine));
                            appSettingsNode.InsertAfter(node, tempnode);

                            XmlText inode = xdoc.CreateTextNode(Environment.NewLine);
                            appSettingsNode.InsertAfter(inode, tempnode);

                            settingElement = xdoc.CreateElement("add");
                            settingElement.SetAttribute("key", "shadowfolder_cachepath");
                            settingElement.SetAttribute("value", SHADOWFOLDER_CACHE_DIRECTORY); 

                            appSettingsNode.InsertAfter(settingElement, inode);

                            appSettingsNode.InsertAfter(tempnode, settingElement);
                        }

                        // Read back after the possible insert, so _strVaultShadowFolderCacheDir
                        // holds the existing value when one was present, or else the default just
                        // written.
                        settingElement = Helpers.GetAppSettingChildElement(appSettingsNode, "shadowfolder_cachepath");
                        if (settingElement != null)
                        {
                            _strVaultShadowFolderCacheDir = settingElement.GetAttribute("value");
                        }
                    }

                    //write updated config to disk
                    xdoc.Save(strWebConfigPath);
                    // The bar jumps to Maximum after the save, however many increments ran before
                    // it.
                    progressBar1.Value = progressBar1.Maximum;
                    ProgressText(true, "OK");

                    if (bUpgraded)
                    {
                        string strTempMsg = "Upgraded ShadowFolder Web.config to .NET 4.0.";
                        Console.WriteLine(strTempMsg);
                        ProgressText(true, strTempMsg);
                    }
                }
                else
                {
                    throw new Exception("Can't find Shadow Folder web.config");                  
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so a missing or unreadable shadow-folder config
                // leaves setup running and only shows this message.
                string strTempMsg = "Unable to upgrade Shadow Folder web.config.  If you have any shadow folders configured, you will need to reconfigure them.  Error: " + e.Message;
                Console.WriteLine(strTempMsg);
                ProgressText(true, strTempMsg);
            }

        }
      
        /// <summary>
        /// Builds the main service Web.config from the embedded template. Placeholder tokens are
        /// replaced with setup values, and the markers around the block for the chosen SQL
        /// authentication mode are stripped; for custom auth, the markers around the impersonation
        /// block are stripped too. Keys are created and the result overwrites Web.config in
        /// _strVaultServiceDir. A write failure sets ExitCode to 500 and rethrows.
        /// </summary>
        private void ModifyWebDotConfig()
        {
            progressBar1.Value = 0;
            progressBar1.Maximum = SQL_SERVER_2008;

            Console.WriteLine("Entered ModifyWebDotConfig().");
            ProgressText("Updating Configuration...");

            // Encrypt the admin pw.
            Console.WriteLine("\tEncrypting the admin pw");

            // Encrypted up front, although only the SQL-server-mode branch below inserts it.
            string encryptedAdminPw = new VaultServiceCrypt().Encrypt(_adminPw);
            
            string configFileFromResources = GetFile("Web.config");
            StringBuilder strBld = new StringBuilder(configFileFromResources);

            // Values placed in the XML go through HtmlEncode, so &, <, > and quotes become
            // entities and cannot break the markup. The three database names are inserted without
            // encoding.
            strBld.Replace("XXXXXXXX", System.Web.HttpUtility.HtmlEncode(_strVaultServiceDir));
            progressBar1.Value += 1;
            strBld.Replace("SSSSSSSS", System.Web.HttpUtility.HtmlEncode(_sqlServer));
            progressBar1.Value += 1;
            strBld.Replace("DDDDDDDD", _SGVAULT_DB_NAME);
            strBld.Replace("IDXDB_IDXDB_IDXDB", _SGVAULTINDEX_DB_NAME);
            strBld.Replace("NOTIFYDB_NOTIFYDB", _SGNOTIFY_DB_NAME);
            progressBar1.Value += 1;


            // Windows auth strips both markers of the INTEGRATEDWINDOWSMODE block. Otherwise the
            // SQLSERVERMODE markers are stripped and the user and encrypted password tokens are
            // filled. The block for the unused mode keeps its markers.
            if (_bWindowsAuth)
            {
                strBld.Replace("!-- INTEGRATEDWINDOWSMODE-", "");
                progressBar1.Value += 1;
                strBld.Replace("INTEGRATEDWINDOWSMODE- -->", "");
                progressBar1.Value += 1;
            }
            else
            {
                strBld.Replace("!-- SQLSERVERMODE-", "");
                progressBar1.Value += 1;
                strBld.Replace("SQLSERVERMODE- -->", "");
                strBld.Replace("PPPPPPPP", System.Web.HttpUtility.HtmlEncode(encryptedAdminPw));
                
                progressBar1.Value += 1;
                strBld.Replace("UUUUUUUU", System.Web.HttpUtility.HtmlEncode(_vaultUser));
                progressBar1.Value += 1;
            }

            // The same GUID is written to the shadow-folder configs, so the service and the shadow
            // folder carry one shared token.
            strBld.Replace("STSTSTSTST", System.Web.HttpUtility.HtmlEncode(_guidSecurityToken.ToString()));

            // Only auth type 2 strips the impersonation markers and fills the identity user and
            // password tokens; other types leave that block untouched.
            if (_nAuthType == 2) // custom auth
            {
                strBld.Replace("!-- IMPERSONATEPROCESS-", "");
                strBld.Replace("IMPERSONATEPROCESS- -->", "");
                progressBar1.Value += 1;
                strBld.Replace("AAAAAAAA", System.Web.HttpUtility.HtmlEncode(_netIdentityUser));
                progressBar1.Value += 1;
                strBld.Replace("BBBBBBBB", System.Web.HttpUtility.HtmlEncode(_netIdentityPwd));
                progressBar1.Value += 1;
            }

            // Edits the separate WebDav web.config. That method catches its own errors, so a
            // failure there does not stop this one.
            ModifyTelraRaWebConfig();

            // ModifyDragnetWebConfig reads these two fields without setting them, so the keys it
            // writes are whatever this call left in them.
            KeyCreator.Make(ref _dKey, ref _vKey);
            strBld.Replace("DKDKDKDK", System.Web.HttpUtility.HtmlEncode(_dKey));
            strBld.Replace("VKVKVKVK", System.Web.HttpUtility.HtmlEncode(_vKey));

            try
            {
                Console.WriteLine("\tPreparing to write Web.config...");
                FileStream file = null;

                // File.Create overwrites any existing Web.config. GetBytes writes no byte-order
                // mark, so the file holds plain UTF-8 bytes.
                file = System.IO.File.Create(Path.Combine(_strVaultServiceDir, "Web.config"));
                System.Text.UTF8Encoding t = new UTF8Encoding();
                byte[] buffer = t.GetBytes(strBld.ToString());
                file.Write(buffer, 0, buffer.Length);
                progressBar1.Value = progressBar1.Maximum;
                file.Close();
                
                Console.WriteLine("ModifyWebDotConfig() completed successfully.");

                ProgressText(true, "OK");

            }
            catch (Exception e)
            {
                // Marks the failed config write in the exit code, then rethrows so the caller
                // stops.
                ExitCode = 500;
                Console.WriteLine("Error trying to write Web.config: {0}", e.Message);
                Console.Out.Flush();
                ProgressText(true, "Failed.");
                throw e;
            }
        }

        /// <summary>
        /// Uses the same template approach for Dragnet.Web.config, with the Dragnet and master
        /// database names, writing the result to _strVaultProDir. The written file is then reloaded
        /// so that httpRuntime carries requestValidationMode 2.0. A failure in either stage sets
        /// ExitCode to 500 and rethrows.
        /// </summary>
        private void ModifyDragnetWebConfig()
        {
            progressBar1.Value = 0;
            progressBar1.Maximum = SQL_SERVER_2008;

            Console.WriteLine("Entered ModifyDragnetWebConfig().");
            ProgressText("Updating Server Configuration...");
            
            string configFileFromResources = GetFile("Dragnet.Web.config");
      
            string encryptedAdminPw = new VaultServiceCrypt().Encrypt(_adminPw);
            StringBuilder strBld = new System.Text.StringBuilder(configFileFromResources);

            strBld.Replace("XXXXXXXX", System.Web.HttpUtility.HtmlEncode(_strVaultServiceDir));
            strBld.Replace("STSTSTSTST", System.Web.HttpUtility.HtmlEncode(_guidSecurityToken.ToString()));
            progressBar1.Value += 1;
            strBld.Replace("SSSSSSSS", System.Web.HttpUtility.HtmlEncode(_sqlServer));
            progressBar1.Value += 1;
            strBld.Replace("DDDDDDDD", _SGDRAGNET_DB_NAME);
            strBld.Replace("MMMMMMMM", _SGMASTER_DB_NAME);
            progressBar1.Value += 1;

            if (_bWindowsAuth)
            {
                strBld.Replace("!-- INTEGRATEDWINDOWSMODE-", "");
                progressBar1.Value += 1;
                strBld.Replace("INTEGRATEDWINDOWSMODE- -->", "");
                progressBar1.Value += 1;
            }
            else
            {
                strBld.Replace("!-- SQLSERVERMODE-", "");
                progressBar1.Value += 1;
                strBld.Replace("SQLSERVERMODE- -->", "");
                strBld.Replace("PPPPPPPP", System.Web.HttpUtility.HtmlEncode(encryptedAdminPw));
                progressBar1.Value += 1;
                strBld.Replace("UUUUUUUU", System.Web.HttpUtility.HtmlEncode(_vaultUser));
                progressBar1.Value += 1;
            }
            if (_nAuthType == 2) // custom auth
            {
                strBld.Replace("!-- IMPERSONATEPROCESS-", "");
                strBld.Replace("IMPERSONATEPROCESS- -->", "");
                progressBar1.Value += 1;
                strBld.Replace("AAAAAAAA", System.Web.HttpUtility.HtmlEncode(_netIdentityUser));
                progressBar1.Value += 1;
                strBld.Replace("BBBBBBBB", System.Web.HttpUtility.HtmlEncode(_netIdentityPwd));
                progressBar1.Value += 1;
            }
            // These fields are not set in this method; they are the values KeyCreator.Make put
            // there in ModifyWebDotConfig.
            strBld.Replace("DKDKDKDK", System.Web.HttpUtility.HtmlEncode(_dKey));
            strBld.Replace("VKVKVKVK", System.Web.HttpUtility.HtmlEncode(_vKey));

            string strWebDotConfigFile = Path.Combine(_strVaultProDir, "Web.config");
            FileStream file = null;

            try
            {
                Console.WriteLine("\tPreparing to write Web.config...");
                file = System.IO.File.Create(strWebDotConfigFile);
                System.Text.UTF8Encoding t = new UTF8Encoding();
                byte[] buffer = t.GetBytes(strBld.ToString());
                file.Write(buffer, 0, buffer.Length);
                progressBar1.Value = progressBar1.Maximum; 
            }
            catch (Exception e)
            {
                ExitCode = 500;
                Console.WriteLine("Error trying to write Web.config: {0}", e.Message);
                Console.Out.Flush();
                ProgressText(true, "Failed.");
                throw;
            }
            finally
            {
                // The stream is closed on both the success and the failure path before the file is
                // reopened as XML below.
                if (file != null)
                {
                    file.Close();
                }
            }

            XmlDocument xdoc = null;

            try
            {
                // If this returns null, the SelectSingleNode call below throws and is handled by
                // the catch like any other failure.
                xdoc = Helpers.GetWebConfigXDoc(strWebDotConfigFile);
                bool bAccessToUpdate = false;

                // An existing httpRuntime only gets requestValidationMode when that attribute is
                // missing, and its other attributes are kept. If there is no httpRuntime, a new
                // one with the listed limits is created under system.web. With no system.web,
                // nothing changes.
                XmlNode tempNode = xdoc.SelectSingleNode("/configuration/system.web/httpRuntime");
                if (tempNode != null)
                {
                    XmlElement element = (XmlElement)tempNode;
                    if (string.IsNullOrEmpty(element.GetAttribute("requestValidationMode")))
                    {
                        // Mode 2.0 makes ASP.NET 4 apply request validation only to pages, as
                        // earlier runtimes did.
                        element.SetAttribute("requestValidationMode", "2.0");
                        bAccessToUpdate = true;
                    }
                }
                else
                {
                    tempNode = xdoc.SelectSingleNode("/configuration/system.web");
                    if (tempNode != null)
                    {
                        // rnode first holds the leading whitespace node and then the inserted
                        // element, so the trailing newline lands right after the element.
                        XmlNode rnode = tempNode.AppendChild(xdoc.CreateTextNode(string.Format("{0}\t\t", Environment.NewLine)));
                        XmlElement element = xdoc.CreateElement("httpRuntime");
                        element.SetAttribute("executionTimeout", "1800");
                        element.SetAttribute("maxRequestLength", "10240");
                        element.SetAttribute("useFullyQualifiedRedirectUrl", "false");
                        element.SetAttribute("minFreeThreads", "8");
                        element.SetAttribute("minLocalRequestFreeThreads", "4");
                        element.SetAttribute("appRequestQueueLimit", "100");
                        element.SetAttribute("requestValidationMode", "2.0");
                        rnode = tempNode.InsertAfter(element, rnode);
                        tempNode.InsertAfter(xdoc.CreateTextNode(Environment.NewLine), rnode);
                        bAccessToUpdate = true;
                    }                    
                }

                // Saving only when something changed leaves the file byte-for-byte as written
                // above otherwise.
                if (bAccessToUpdate)
                {
                    xdoc.Save(strWebDotConfigFile);
                }
            }
            catch (Exception e)
            {
                ExitCode = 500;
                Console.WriteLine("Error trying to write Web.config: {0}", e.Message);
                Console.Out.Flush();
                ProgressText(true, "Failed.");
                throw;
            }
            
            Console.WriteLine("ModifyDragnetWebConfig() completed successfully.");
            ProgressText(true, "OK");
        }

        /// <summary>
        /// Loads the WebDav web.config from _strWebDavDir. For custom auth it adds an impersonation
        /// identity, and it replaces framework-path and runtime-version tokens. It saves whenever
        /// the document was loaded, even after a partial failure.
        /// </summary>
        private void ModifyTelraRaWebConfig()
        {
            XmlDocument xdoc = null;
            string strWebConfigPath = Path.Combine(_strWebDavDir, "web.config");
            try
            {
                xdoc = Helpers.GetWebConfigXDoc(strWebConfigPath);

                if (xdoc != null)
                {
                    if (_nAuthType == 2) // custom auth
                    {
                        XmlElement xsrElement = (XmlElement)xdoc.SelectSingleNode("//system.web");
                        if (xsrElement != null)
                        {
                            // The XPath starts with //, so the search covers the whole document,
                            // not only system.web. AppendChild then makes the found or new element
                            // the last child of system.web, moving it if it sat elsewhere.
                            XmlElement identityElement = (XmlElement)xsrElement.SelectSingleNode("//identity");
                            if (identityElement == null)
                            {
                                identityElement = xdoc.CreateElement("identity");
                            }

                            identityElement.SetAttribute("impersonate", "true");
                            identityElement.SetAttribute("userName", _netIdentityUser);
                            identityElement.SetAttribute("password", _netIdentityPwd);

                            xsrElement.AppendChild(identityElement);
                        }
                    }

                    // IMPORTANT - do the FRAMEWORK folder name updates last because they require hard coded paths.
                    // replace the default Framework path with the path containing the framework we are installing for 
                    try
                    {
                        // 32 bit web config paths
                        XmlElement configuration = (XmlElement)xdoc.SelectSingleNode("//configuration");
                        if (configuration != null)
                        {
                            XmlElement systemWebServer = (XmlElement)configuration.SelectSingleNode("//system.webServer");
                            if (systemWebServer != null)
                            {
                                XmlElement handlersElement = (XmlElement)systemWebServer.SelectSingleNode("//handlers");
                                if (handlersElement != null)
                                {
                                    XmlElement iswcElement = (XmlElement)handlersElement.SelectSingleNode("//add[@name='iswc']");
                                    if (iswcElement != null)
                                    {
                                        // Replaces the runtime-folder token in the iswc handler's
                                        // scriptProcessor; iswc64 gets the 64-bit folder the same
                                        // way. If a matched element lacks that attribute, the
                                        // indexer yields null, and the empty catch silently skips
                                        // the remaining replacements.
                                        iswcElement.Attributes["scriptProcessor"].Value = iswcElement.Attributes["scriptProcessor"].Value.Replace("DNFDNFDNF", CURRENT_DOTNET_RUNTIME_DIR);
                                    }

                                    // 64 bit web config paths
                                    XmlElement iswc64Element = (XmlElement)handlersElement.SelectSingleNode("//add[@name='iswc64']");
                                    if (iswc64Element != null)
                                    {
                                        iswc64Element.Attributes["scriptProcessor"].Value = iswc64Element.Attributes["scriptProcessor"].Value.Replace("DNF64DNF64DNF64", CURRENT_DOTNET_RUNTIME_DIR_64);
                                    }                                    
                                }
                            }

                            // Matches only a supportedRuntime whose version is still the literal
                            // token, so a file already patched stays unchanged. Only the token
                            // part is replaced, keeping the leading v.
                            XmlElement startupElement = (XmlElement)configuration.SelectSingleNode("startup/supportedRuntime[@version='vDNDNDN']");
                            if (startupElement != null)
                            {
                                startupElement.Attributes["version"].Value = startupElement.Attributes["version"].Value.Replace("DNDNDN", CURRENT_DOTNET_RUNTIME_VERSION);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                // Reports failures from loading or from the identity step; the save below still
                // runs if the document was loaded.
                Console.WriteLine("Unable to set custom identity for SdDav web.config. This can be cone manually by uncommenting the identity key and setting the correct values for name and password");
            }
            // A separate try, so a save error is logged and not thrown to the caller.
            try
            {
                if (xdoc != null)
                {
                    xdoc.Save(strWebConfigPath);
                }
            }
            catch
            {
                Console.WriteLine("Unable to save WebDav web.config.");
            }
        }

        /// <summary>
        /// Writes into the shadow-folder web.config the shadow-folder login, the encrypted admin
        /// password, the server URL and the SecurityToken. New installs also get the cache path.
        /// Custom auth adds an identity, and the file is then saved. Each stage catches its own
        /// errors, so later stages still run on whatever document was loaded.
        /// </summary>
        private void ModifyShadowFolderConfig(bool bIsNewInstall, string strBaseUrl)
        {
            progressBar1.Value = 0;
            progressBar1.Maximum = 5;

            ProgressText("Updating Shadow Folder Configuration...");

            XmlDocument xdoc = null;
            string strWebConfigPath = Path.Combine(_strVaultShadowFolderDir, "web.config");

            try
            {
                // The admin password here is encrypted with VaultCrypto, built from the registry
                // key name and fixed key and salt arguments, not with the VaultServiceCrypt used
                // for the service configs.
                VaultCrypto vc = new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, "<ENCRYPTION_KEY>", "<ENCRYPTION_SALT>");
                string strEnAdminPw = vc.Encrypt(_adminPw);
                
                xdoc = Helpers.GetWebConfigXDoc(strWebConfigPath);
                // The login is always the literal admin; the password written next is the
                // encrypted _adminPw.
                Helpers.SetWebConfigSetting(xdoc, "shadowfolder_login", "admin");
                progressBar1.Value += 1;

                Helpers.SetWebConfigSetting(xdoc, "shadowfolder_password", strEnAdminPw );
                progressBar1.Value += 1;

                Helpers.SetWebConfigSetting(xdoc, "shadowfolder_vaultserver", strBaseUrl);
                progressBar1.Value += 1;

                Helpers.SetWebConfigSetting(xdoc, "SecurityToken", _guidSecurityToken.ToString());
                // After the four settings the bar is set straight to Maximum.
                progressBar1.Value = progressBar1.Maximum; 

                // Only a new install adds the cache path, and only when it is missing; AppendChild
                // puts it last in appSettings without surrounding whitespace.
                if (bIsNewInstall)
                {
                    XmlNode appSettingsNode = Helpers.GetAppSettingNode(xdoc);
                    if (appSettingsNode != null)
                    {
                        XmlElement settingElement = Helpers.GetAppSettingChildElement(appSettingsNode, "shadowfolder_cachepath");
                        if (settingElement == null)
                        {
                            settingElement = xdoc.CreateElement("add");
                            settingElement.SetAttribute("key", "shadowfolder_cachepath");
                            settingElement.SetAttribute("value", SHADOWFOLDER_CACHE_DIRECTORY); 
                            appSettingsNode.AppendChild(settingElement);
                        }                        
                    }
                }
                ProgressText(true, "OK");                
            }
            catch (Exception e)
            {
                // The exception is not rethrown. xdoc may be loaded but only partly edited, and it
                // is still saved below.
                ProgressText(true, "Failed.");
                Console.WriteLine("Error trying to write web.config for Shadow Folders: {0}", e.Message);
                Console.Out.Flush();
            }
            if (_nAuthType == 2) // custom auth
            {
                try
                {
                    if (xdoc != null)
                    {
                        XmlElement xsrElement = (XmlElement)xdoc.SelectSingleNode("//system.web");
                        if (xsrElement != null)
                        {
                            // As in the WebDav method, // searches the whole document, and
                            // AppendChild moves the element to the end of system.web.
                            XmlElement identityElement = (XmlElement)xsrElement.SelectSingleNode("//identity");
                            if (identityElement == null)
                            {
                                identityElement = xdoc.CreateElement("identity");
                            }

                            identityElement.SetAttribute("impersonate", "true");
                            identityElement.SetAttribute("userName", _netIdentityUser);
                            identityElement.SetAttribute("password", _netIdentityPwd);

                            xsrElement.AppendChild(identityElement);
                        }
                    }
                }
                catch
                {
                    Console.WriteLine("Unable to set custom identity for shadow folder web.config. This can be cone manually by uncommenting the identity key and setting the correct values for name and password");
                }
            }

            try
            {
                if (xdoc != null)
                {
                    xdoc.Save(strWebConfigPath);
                }
            }
            catch
            {
                Console.WriteLine("Unable to save shadow folder web.config.");
            }
        }

        /// <summary>
        /// Fills or creates the vault_server, vault_login and vault_pwd entries in the given
        /// appSettings node. An existing vault_server value is treated as a template with scheme
        /// and port tokens. Missing entries are created in a chain after xmlInsertAfter, so they
        /// stay in server, login, password order. A null login or password skips that entry.
        /// </summary>
        private void AddVaultPluginLoginInfoToWebConfig(System.Xml.XmlNode xAppSettings,
                                                         System.Xml.XmlNode xmlInsertAfter,
                                                         string strHttpScheme,
                                                         string strPort,
                                                         string strVaultLogin,
                                                         string strEncryptedVaultPassword)
        {
            XmlDocument xmldoc;
            xmldoc = xAppSettings.OwnerDocument;

            if (string.IsNullOrEmpty(strHttpScheme))
            {
                strHttpScheme = "http";
            }

            string strVaultServerValue = string.Empty;            

            XmlElement xelem = Helpers.GetAppSettingChildElement(xAppSettings, "vault_server");
            if (xelem != null)
            {
                string value = xelem.GetAttribute("value");
                value = value.Replace("HHHHHHHH", strHttpScheme);
               
                // Default ports are dropped: scheme http (case-insensitive) with exactly "80", or
                // https with exactly "443", leaves the port empty.
                if (string.Compare(strHttpScheme, "http", true) == 0 && string.Compare(strPort, "80") == 0)
                {
                    strPort = string.Empty;
                }
                else if (string.Compare(strHttpScheme, "https", true) == 0 && string.Compare(strPort, "443") == 0)
                {
                    strPort = string.Empty;                    
                }
                
                // 
                // NOTE: if we pass an empty string for strPort, then collons might be left on the final URI,
                // because the template might look something like "vs://localhost TTTTTTTT" or "vs://localhost :45324"
                // To resolve, we simply remove the port number placeholder completely if a port number was not specified by the user.
                //       
                if( string.IsNullOrEmpty( strPort ) )
				{
					strVaultServerValue = value.Replace("TTTTTTTT", "");
				}
				else
				{
					strVaultServerValue = value.Replace("TTTTTTTT", ":" + strPort);					
				}

                xelem.SetAttribute("value", strVaultServerValue);
            }
            else
            {
                XmlText tnode = xmldoc.CreateTextNode(Environment.NewLine);
                xAppSettings.InsertAfter(tnode, xmlInsertAfter);
              

                xelem = xmldoc.CreateElement("add");
                xelem.SetAttribute("key", "vault_server");
                strVaultServerValue = string.Format("{0}://127.0.0.1{1}/VaultService", strHttpScheme, !string.IsNullOrEmpty(strPort) ? ":" + strPort : string.Empty);
                xelem.SetAttribute("value", strVaultServerValue);
                xAppSettings.InsertAfter(xelem, tnode);

            }

            // lastNode tracks the entry after which the next created entry is inserted.
            XmlNode lastNode = xelem;

            if (strVaultLogin != null)
            {
                xelem = Helpers.GetAppSettingChildElement(xAppSettings, "vault_login");
                if (xelem != null)
                {
                    string val = xelem.GetAttribute("value");
                    // An existing vault_login is overwritten only while it still holds the
                    // UUUUUUUU token (trimmed, case-insensitive), so a real login already set is
                    // kept.
                    if (string.Compare(val.Trim(), "UUUUUUUU", true) == 0)
                    {
                        xelem.SetAttribute("value", strVaultLogin);
                    }
                }
                else
                {
                    XmlText tnode = xmldoc.CreateTextNode(Environment.NewLine);
                    xAppSettings.InsertAfter(tnode, lastNode);

                    xelem = xmldoc.CreateElement("add");
                    xelem.SetAttribute("key", "vault_login");
                    xelem.SetAttribute("value", strVaultLogin);
                    xAppSettings.InsertAfter(xelem, tnode);
                }

                lastNode = xelem;
            }

            if (strEncryptedVaultPassword != null)
            {
                xelem = Helpers.GetAppSettingChildElement(xAppSettings, "vault_pwd");
                if (xelem != null)
                {
                    string val = xelem.GetAttribute("value");
                    // Same rule for vault_pwd with the PPPPPPPP token; a real password already
                    // present is left alone.
                    if (string.Compare(val.Trim(), "PPPPPPPP", true) == 0)
                    {
                        xelem.SetAttribute("value", strEncryptedVaultPassword);
                        return;
                    }
                }
                else
                {
                    XmlText tnode = xmldoc.CreateTextNode(Environment.NewLine);
                    xAppSettings.InsertAfter(tnode, lastNode);

                    xelem = xmldoc.CreateElement("add");
                    xelem.SetAttribute("key", "vault_pwd");
                    xelem.SetAttribute("value", strEncryptedVaultPassword);
                    xAppSettings.InsertAfter(xelem, tnode);
                }
            }
        }

        /// <summary>
        /// Each entry of listSQLConnections is read as {search key, new key, new value}. An
        /// appSettings child whose text contains a search key is swapped for a new add element
        /// holding the entry's key and value. The caller's list is modified: matched entries are
        /// removed, so afterwards it holds only the connections that found no node.
        /// </summary>
        private void AddSQLConnectionStringsToWebConfig( System.Xml.XmlNode xAppSettings, System.Collections.Generic.List<string[]> listSQLConnections )
        {
            // A null node, a null list or an empty list returns with nothing changed.
            if (xAppSettings == null || listSQLConnections == null || listSQLConnections.Count == 0)
            {
                return;
            }

            XmlDocument xmldoc;
            xmldoc = xAppSettings.OwnerDocument;

            //
            // Note: This a collection of upper-cased keys for each SQL connection in the listSQLConnections.
            // We pregenerate these upper-cased strings since we'll be comparing a lot of them.
            List<string> listUpperCaseKeys = new List<string>(listSQLConnections.Count);
            foreach( string[] sqlConnection in listSQLConnections )
            {
                // A null search key becomes an empty string. IndexOf of an empty string returns 0,
                // so such an entry matches the first node tested.
                listUpperCaseKeys.Add( sqlConnection[0] != null ? sqlConnection[0].ToUpperInvariant() : string.Empty );
            }

            //
            // Note: A map from nodes in "xAppSettings" that we need to PUT the new SQL Connection to their new value.
            Dictionary<XmlNode, XmlNode> connectionStringMap = new Dictionary<XmlNode, XmlNode>(listSQLConnections.Count);

            //
            // (1) First replace the values found in the <appSettings> section,
            foreach( XmlNode nodeCurr in xAppSettings )
            {
                // nIndx records which remaining connection matched this node; -1 means none did.
                int nIndx = -1;
                int nCount = 0;
                // ... and see if the sub-string we are looking for is in the node's text
                string elemTextUpper = nodeCurr.InnerText.ToUpper();

                foreach( string[] sqlCon in listSQLConnections )
                {
                    // Substring test against the node's uppercased text. Each node takes the first
                    // remaining connection whose key it contains, so with keys VAULT and
                    // VAULTINDEX in that order, text containing VAULTINDEX matches VAULT.
                    if( elemTextUpper.IndexOf( listUpperCaseKeys[ nCount ] ) >= 0 )
                    {
                        nIndx = nCount;

                        XmlElement newElement = xmldoc.CreateElement("add");
                        newElement.SetAttribute("key", sqlCon[1]);
                        newElement.SetAttribute("value", sqlCon[2] );

                        connectionStringMap[nodeCurr] = newElement;
                        break;
                    }

                    ++nCount;
                }

                // Removing the matched entry from both parallel lists keeps their indexes aligned
                // and lets each connection replace at most one node.
                if( nIndx != -1 )
                {
                    // We found a connection string related to this node, so we don't need to create it later.
                    listSQLConnections.RemoveAt(nIndx);
                    listUpperCaseKeys.RemoveAt(nIndx);
                }
            }

            //
            // (2) ... And then replace those connection-strings we've deemed needed to be updated.
            foreach( KeyValuePair<XmlNode, XmlNode> kvPair in connectionStringMap )
            {
                // The swap is deferred to this second loop because adding and removing children
                // while the first loop walked xAppSettings would alter the collection being
                // enumerated. The new element takes the old one's position before the old is
                // removed.
                xAppSettings.InsertAfter(kvPair.Value, kvPair.Key );
                xAppSettings.RemoveChild(kvPair.Key);
            }
        }
  }

}
