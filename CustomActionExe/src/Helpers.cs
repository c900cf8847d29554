/*
 * Gathers facts about the machine and edits a web.config in memory during setup. The IIS version
 * and component flags come from HKLM registry keys, and account names, domains and the server role
 * come from WMI queries. Most lookups fall back to a default, or return false or null, when they
 * fail, but GetIISVersion rethrows, and callers that use it can throw too. GetIISMachineUser
 * combines the version with the WMI lookups to pick an account name. The XML helpers work on a
 * document loaded by GetWebConfigXDoc, find its first appSettings element, and insert or update
 * add entries and the system.web identity element; nothing here saves the document.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using System.Management;
using System.Collections.Generic;
using System.Web;
using Microsoft.Win32;
using System.DirectoryServices;
using Microsoft.Web.Administration;

namespace CustomActionExe
{
    public static class Helpers
    {
        /// <summary>
        /// Reads the first Win32_ComputerSystem instance from WMI; DomainRole 4 and 5 are the
        /// backup and primary domain controller roles. Any WMI error, or no instance at all, gives
        /// false.
        /// </summary>
        static public bool IsDomainController()
        {
            ManagementObjectSearcher searcher;
            ushort role;

            try
            {
                Console.WriteLine("Checking if this machine is a domain controller");

                searcher = new ManagementObjectSearcher("\\\\.\\root\\cimv2", "select * from Win32_ComputerSystem");

                foreach (ManagementObject system in searcher.Get())
                {
                    role = (ushort)system["DomainRole"];
                    return (role >= 4);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static string GetNetIdentitiyUserIIS5()
        {
            // For example, a machine named SRV gives SRV\ASPNET.
            return String.Format("{0}\\ASPNET", Environment.MachineName);
        }

        /// <summary>
        /// True when the InetStp Components key holds an ASPNET value of any data. A missing key, a
        /// missing value or a registry error gives false.
        /// </summary>
        public static bool IsAspnetEnabledInIIS7()
        {
            object val = null;
            RegistryKey subKey = null;
            try
            {
              subKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp\\Components");
              if (subKey != null)
                  val = subKey.GetValue("ASPNET");
            }
            catch
            {
                val = null;
            }
            finally
            {
                if (subKey != null) subKey.Close();
            }

            return (val != null);
        }

        public static bool UseIIS7Config()
        {
            // GetIISMajorVersion is called outside the try, so a missing W3SVC key makes this
            // method throw rather than return a value.
            if (GetIISMajorVersion () <= 6)
                return false;

            object val = null;
            object val1 = null;
            object val2 = null;
            object val3 = null;
            RegistryKey subKey = null;
            bool value = true;
            // The result starts as true and stays true when the Components key is missing or
            // reading it fails. The reads are chained: a ManagementConsole value means the later
            // values are never read.
            try
            {
                subKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp\\Components");
                if (subKey != null)
                {
                    //The following components indicate IIS 7 is configured to use IIS6 config
                    val = subKey.GetValue("ManagementConsole");
                    if (val == null)
                    {
                        val1 = subKey.GetValue("ManagementScriptingTools");
                        if (val1 == null)
                        {
                            val2 = subKey.GetValue("Metabase");
                            val3 = subKey.GetValue("WMICompatibility");
                        }
                    }
                }
                // If ManagementConsole exists, val1 to val3 stay null and the result is true. If
                // it is absent, ManagementScriptingTools is absent, and both Metabase and
                // WMICompatibility exist, every term is false and the result is false.
                value = (val != null) || (val1 != null) || (val3 == null) || (val2 == null);
            }
            catch
            {
            }
            finally
            {
                if (subKey != null) subKey.Close();
            }

            return value;
        }

        /// <summary>
        /// Reads the MajorVersion and MinorVersion DWORDs under the W3SVC Parameters key. A missing
        /// key throws explicitly, and a missing value makes the unboxing cast throw. The key is
        /// closed before the exception reaches the caller.
        /// </summary>
        public static void GetIISVersion(out int majorVersion, out int minorVersion)
        {
            majorVersion = 5;
            minorVersion = 1;

            RegistryKey rk = null;
            try
            {
                rk = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\W3SVC\\Parameters");
                if (rk != null)
                {
                    majorVersion = (int)rk.GetValue("MajorVersion");
                    if (majorVersion == 7)
                        minorVersion = 0;
                    minorVersion = (int)rk.GetValue("MinorVersion");
                }
                else
                {
                    throw new Exception("Error checking IIS version number");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (rk != null) rk.Close();
            }
        }

        /// <summary>
        /// Exceptions from GetIISVersion pass through, so UseIIS7Config and the parameterless
        /// GetIISMachineUser throw when the W3SVC key is absent.
        /// </summary>
        public static int GetIISMajorVersion()
        {
            int majorVersion = 0;
            int minorVersion = 0;
            GetIISVersion(out majorVersion, out minorVersion);
            return majorVersion;
        }

        /// <summary>
        /// Starts from MACHINE\ASPNET. Version 6 or later uses the Network Service name from WMI,
        /// and earlier versions on a domain controller use IWAM_MACHINE. For example, version 5 on
        /// a controller named DC1 gives IWAM_DC1, and version 5 on a machine named SRV that isn't a
        /// controller gives SRV\ASPNET.
        /// </summary>
        public static string GetIISMachineUser(int nIISMajorVer)
        {
            string strIISMachineUser = String.Empty;

            strIISMachineUser = GetNetIdentitiyUserIIS5();

            if (nIISMajorVer >= 6)
            {
                strIISMachineUser = GetLocalIISUserName();
            }
            else if (nIISMajorVer < 6 && Helpers.IsDomainController())
            {
                strIISMachineUser = String.Format("IWAM_{0}", Environment.MachineName);
            }

            return strIISMachineUser;
        }

        public static string GetIISMachineUser()
        {
            return GetIISMachineUser(GetIISMajorVersion());
        }

        /// <summary>
        /// Looks up the well-known SID S-1-5-17 through WMI Win32_SID. The result is domain\account
        /// as the system reports it, not a fixed string. Any failure returns NT AUTHORITY\IUSR.
        /// </summary>
        public static string GetIIS7IUserName()
        {

            string iusr = "NT AUTHORITY\\IUSR";
            //Try to determine the correct name as described in http://www.microsoft.com/technet/security/bulletin/ms05-004.mspx

            try
            {

                ManagementObject objIUSR = new ManagementObject(@"\\.\root\cimv2:Win32_SID.SID=""S-1-5-17""");
                Console.WriteLine("Found local name of " + objIUSR["ReferencedDomainName"] + "\\" + objIUSR["AccountName"] + " for IUSR account.");
                // A null ReferencedDomainName joins as an empty string, which gives "\Account".
                iusr = (string)objIUSR["ReferencedDomainName"] + "\\" + (string)objIUSR["AccountName"];

            }
            catch (Exception ex)
            {
                Console.WriteLine("Didn't find network service account by SID -- Assuming NT AUTHORITY\\IUSR -- " + ex.Message);
                iusr = "NT AUTHORITY\\IUSR";
            }

            return iusr;
        }

        /// <summary>
        /// Same WMI lookup, for the Network Service SID S-1-5-20. If the lookup fails, the result
        /// is NT AUTHORITY\NETWORK SERVICE.
        /// </summary>
        public static string GetLocalIISUserName()
        {
            string val = "";
            try
            {
                ManagementObject ManObjec_Win32_SID = new ManagementObject(@"\\.\root\cimv2:Win32_SID.SID=""S-1-5-20""");
                Console.WriteLine("Found local name of " + ManObjec_Win32_SID["ReferencedDomainName"] + "\\" + ManObjec_Win32_SID["AccountName"] + " for Network Service account.");
                val = (string)ManObjec_Win32_SID["ReferencedDomainName"] + "\\" + (string)ManObjec_Win32_SID["AccountName"];
            }
            catch (Exception E)
            {
                Console.WriteLine("Didn't find network service account by SID -- Assuming NT AUTHORITY\\NETWORK SERVICE -- " + E.Message);
                val = "NT AUTHORITY\\NETWORK SERVICE";
            }
            return val;
        }

        /// <summary>
        /// Keeps only Win32_Account entries whose Domain equals strLocation and whose SIDType is 1,
        /// which marks a user account; groups, aliases and other kinds are skipped. Any failure
        /// returns null rather than an empty list, so callers must tell null apart from having no
        /// users.
        /// </summary>
        static public List<string> ListUsersOnServer(string strLocation)
        {
            List<string> listOfUsers = new List<string>();
            ManagementObjectSearcher searcher;
            byte type;
            string name;

            try
            {
                Console.WriteLine("Looking for users at " + strLocation);

                // Escapes the value for the WQL string literal: a'b becomes a\'b and A\B becomes
                // A\\B. A null location is queried as empty.
                string strEscapedLocation = (strLocation ?? String.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                searcher = new ManagementObjectSearcher("\\root\\cimv2", "select * from Win32_Account where Domain='" + strEscapedLocation + "'");

                foreach (ManagementObject account in searcher.Get())
                {
                    type = (byte)account["SIDType"];
                    if (type == 1)
                    {
                        name = (string)account["Name"];
                        if (name != null)
                            listOfUsers.Add(name);
                    }
                }
                searcher.Dispose();
            }
            catch (Exception E)
            {
                Console.WriteLine("Unable to retrieve users from the location: " + E.Message);
                return null;
            }

            return listOfUsers;
        }


        /// <summary>
        /// Adds the DomainName of each Win32_NTDomain instance, skipping nulls, and then always
        /// adds the local machine name as the last item. Duplicates are kept, and any failure
        /// returns null.
        /// </summary>
        static public List<string> GetDomainNames()
        {
            List<string> domainListing = new List<string>();
            ManagementObjectSearcher domainSearcher;
            string domainName;

            Console.WriteLine("Looking for domains on the network... ");
            try
            {
                domainSearcher = new ManagementObjectSearcher("\\root\\cimv2", "select * from Win32_NTDomain");

                foreach (ManagementObject domain in domainSearcher.Get())
                {
                    domainName = (string)domain["DomainName"];
                    if (domainName != null)
                        domainListing.Add(domainName);
                }

                domainListing.Add(Environment.MachineName);
                domainSearcher.Dispose();
            }
            catch (Exception E)
            {
                Console.WriteLine("Unable to retrieve network domains: " + E.Message);
                return null;
            }

            return domainListing;
        }

        /// <summary>
        /// With XmlResolver set to null, external resources referenced by the file are not
        /// resolved. PreserveWhitespace keeps the indentation nodes that GetFirstWhiteSpaceNode
        /// looks for when an entry is added. Errors are logged and rethrown, and the reader is
        /// closed in every case.
        /// </summary>
        static public XmlDocument GetWebConfigXDoc(string strWebConfigFullPath)
        {
            XmlDocument xDoc = null;
            XmlTextReader reader = null;

            try
            {
                reader = new XmlTextReader(strWebConfigFullPath);
                reader.XmlResolver = null;
                xDoc = new XmlDocument();
                xDoc.PreserveWhitespace = true;
                xDoc.Load(reader);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading config file {0}. {1}", strWebConfigFullPath, ex.Message);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }

            return xDoc;
        }

        static public XmlNode GetAppSettingNode(XmlDocument xDoc)
        {
            // "//appSettings" matches the first appSettings element at any depth, not only the one
            // under configuration.
            return xDoc.SelectSingleNode("//appSettings");
        }

        static public XmlElement GetAppSettingChildElement(XmlNode xAppSetting, string strSection)
        {
            // Returns the first direct add child whose key matches exactly, with case counted. The
            // result is null when none matches.
            return (XmlElement)xAppSetting.SelectSingleNode("add[@key='" + strSection + "']");
        }

        /// <summary>
        /// Returns null when the document has no appSettings element.
        /// </summary>
        static public XmlElement GetAppSettingChildElement(XmlDocument xDoc, string strSection)
        {
            XmlElement xElem = null;

            XmlNode xSection = GetAppSettingNode(xDoc);
            if (xSection != null)
            {
                xElem = GetAppSettingChildElement(xSection, strSection);
            }

            return xElem;
        }

        /// <summary>
        /// Returns the whitespace node just before the first add element that has one. It is null
        /// when appSettings is empty or whitespace was not preserved on load.
        /// </summary>
        static private XmlNode GetFirstWhiteSpaceNode(XmlNode xSection)
        {
            XmlNode xRet = null;
            if (xSection != null)
            {
                foreach (XmlNode xChild in xSection.ChildNodes)
                {
                    if (xChild.NodeType == XmlNodeType.Element && xChild.Name == "add" &&
                        xChild.PreviousSibling != null && xChild.PreviousSibling.NodeType == XmlNodeType.Whitespace)
                    {
                        xRet = xChild.PreviousSibling;
                        break;
                    }
                }
            }
            return xRet;
        }

        /// <summary>
        /// Skips text, whitespace and comment nodes, so the result is the last element child, or
        /// null if there is none.
        /// </summary>
        static private XmlNode GetLastChildElement(XmlNode xApp)
        {
            XmlNode xRet = null;
            if (xApp != null)
            {
                foreach (XmlNode xChild in xApp.ChildNodes)
                {
                    if (xChild.NodeType == XmlNodeType.Element)
                        xRet = xChild;
                }
            }
            return xRet;
        }

        //returns true if the call is successful and false if an error occurs
        static public bool SetWebConfigSetting(XmlDocument xDoc, string strSection, string strValue)
        {
            //initialize our return value to false
            bool bResult = false;
            // A null document returns false without logging. A document without appSettings logs
            // and returns false. Errors while editing are rethrown, not returned as false.
            if (xDoc != null)
            {
                XmlNode xAppSettings = GetAppSettingNode(xDoc);
                if (xAppSettings != null)
                {
                    try
                    {
                        XmlElement xElem = GetAppSettingChildElement(xAppSettings, strSection);
                        if (xElem != null)
                        {
                            // The value is stored as given; the XML writer escapes it on save.
                            xElem.SetAttribute("value", strValue);
                        }
                        else
                        {
                            // Inserts, in order after the last element child, a newline, an
                            // indentation node and the new add element. When appSettings has no
                            // element, the null reference makes InsertAfter place them at the
                            // start.
                            XmlNode xLastChild = GetLastChildElement(xAppSettings);
                            xLastChild = xAppSettings.InsertAfter(xDoc.CreateTextNode(Environment.NewLine), xLastChild);
                            XmlNode xWhiteSpace = GetFirstWhiteSpaceNode(xAppSettings);
                            // When no indentation node is found, the default is a newline plus
                            // four spaces.
                            if (xWhiteSpace == null) xWhiteSpace = xDoc.CreateTextNode(String.Format("{0}    ", Environment.NewLine));
                            xLastChild = xAppSettings.InsertAfter(xWhiteSpace, xLastChild);
                            xElem = xDoc.CreateElement("add");
                            xElem.SetAttribute("key", strSection);
                            xElem.SetAttribute("value", strValue);
                            xLastChild = xAppSettings.InsertAfter(xElem, xLastChild);
                        }

                        //set our return value to true because if we make it past the inner try-catch block
                        //then we know we have been successful...
                        bResult = true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error setting config value: {0}", ex.Message);
                        throw ex;
                    }
                }
                else
                {
                    Console.WriteLine("Web.config does not contain 'appSettings'.");
                    bResult = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Ensures an add entry keyed SecurityToken exists. An existing value is replaced only when
        /// bAlwaysOverwrite is true or the trimmed value equals "STSTSTSTST", compared without
        /// case. When the entry is absent, a newline, the new entry and another newline are placed
        /// at the start of appSettings. The returned node is what follows the entry.
        /// </summary>
        static public XmlNode SetSecurityToken(XmlNode xAppSettings, Guid guidSecurityToken, bool bAlwaysOverwrite)
        {
            XmlNode xRetNode = null;
            XmlElement xElem = GetAppSettingChildElement(xAppSettings, "SecurityToken");
            if (xElem != null)
            {
                string strDefaultValue = xElem.GetAttribute("value");
                // GetAttribute returns an empty string for a missing value attribute, so Trim
                // always has a string to work on.
                if (bAlwaysOverwrite || String.Compare(strDefaultValue.Trim(), "STSTSTSTST", true) == 0)
                {
                    // The default GUID text holds only hex digits and hyphens, so HtmlEncode
                    // leaves it unchanged.
                    xElem.SetAttribute("value", HttpUtility.HtmlEncode(guidSecurityToken.ToString()));
                }
                // NextSibling is null when the entry is the last child.
                xRetNode = xElem.NextSibling;
            }
            else
            {
                XmlText xLastNode = xAppSettings.OwnerDocument.CreateTextNode(Environment.NewLine);
                xAppSettings.InsertBefore(xLastNode, xAppSettings.FirstChild);
                xElem = xAppSettings.OwnerDocument.CreateElement("add");
                xElem.SetAttribute("key", "SecurityToken");
                xElem.SetAttribute("value", guidSecurityToken.ToString());
                xAppSettings.InsertAfter(xElem, xLastNode);
                xRetNode = xAppSettings.OwnerDocument.CreateTextNode(Environment.NewLine);
                xAppSettings.InsertAfter(xRetNode, xElem);
            }

            return xRetNode;
        }

        /// <summary>
        /// Sets impersonate, userName and password on the system.web identity element, and creates
        /// that element when it is missing. Null user or password values are written as empty
        /// attributes. Nothing happens when system.web is missing.
        /// </summary>
        static public void SetIdentityImpersonation(XmlDocument xDoc, string strUser, string strPassword)
        {
            if (xDoc == null)
                return;

            if (strUser == null)
                strUser = String.Empty;

            if (strPassword == null)
                strPassword = String.Empty;

            XmlElement xElem = null;
            XmlNode xNode = xDoc.SelectSingleNode("/configuration/system.web/identity");
            if (xNode != null)
            {
                //set the login and password strings if the user and password are not empty
                xElem = (XmlElement)xNode;
                xElem.SetAttribute("impersonate", "true");
                xElem.SetAttribute("userName", strUser);
                xElem.SetAttribute("password", strPassword);
            }
            else
            {
                XmlNode xSysWeb = xDoc.SelectSingleNode("/configuration/system.web");              
                if (xSysWeb != null)
                {
                    //search through system.web element to find the one containing the processModel info...
                    string strProcessModel = "IMPERSONATEPROCESS-IDENTITY IMPERSONATE=";
                    System.Collections.IEnumerator xChildren = xSysWeb.ChildNodes.GetEnumerator();
                    while (xChildren.MoveNext())
                    {
                        xNode = (XmlNode)xChildren.Current;
                        // The check upper-cases InnerText, so it ignores case; comment nodes count
                        // too. For example, a comment containing "ImpersonateProcess-Identity
                        // impersonate=" matches, and identity is placed right after it.
                        string strText = xNode.InnerText.ToUpper();
                        if (strText.IndexOf(strProcessModel) >= 0)
                        {
                            //Identity node does not exist, use processModel
                            xElem = xDoc.CreateElement("identity");
                            xElem.SetAttribute("impersonate", "true");
                            xElem.SetAttribute("userName", strUser);
                            xElem.SetAttribute("password", strPassword);
                            xSysWeb.InsertAfter(xElem, xNode);
                            break;
                        }
                    }
                    // xElem is still null here only when no child matched, so identity is appended
                    // at the end of system.web.
                    if (xElem == null)
                    {
                        //Identity node does not exist, and processModel does not exist -- just add identity
                        xElem = xDoc.CreateElement("identity");
                        xElem.SetAttribute("impersonate", "true");
                        xElem.SetAttribute("userName", strUser);
                        xElem.SetAttribute("password", strPassword);
                        xSysWeb.AppendChild(xElem);
                    }
                }
            }
        }
    }
}
