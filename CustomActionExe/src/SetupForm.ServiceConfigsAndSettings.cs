/*
 * Configures a server install from the setup form. It rewrites the web.config of two services with
 * impersonation, a security token, plugin login details and per-database connection strings
 * carrying an encrypted password. It builds a home page from a template and probes the host for a
 * working URL scheme. It saves, reads and deletes install settings under _SGKEY in HKLM, creates
 * the crypto key and init vector there, and grants folder permissions to the ASP.NET and IIS
 * accounts. GetInstallationSettings fills _sqlServer and _bWindowsAuth, which the setters and
 * connection-string builders read. Most failures are only logged, but SetInstallationSettings and
 * the first step of CreateCryptoRegistryValues set ExitCode and rethrow.
 */
namespace CustomActionExe {
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using VaultLib;

public partial class SetupForm : System.Windows.Forms.Form {

/// <summary>
/// Loads the web.config under _strIndexServiceDir and sets impersonation when asked. It writes the
/// security token and plugin login into appSettings, builds two connection strings from one
/// template, and saves the file. Every failure is written to the console and none reaches the
/// caller. The password is encrypted once for the plugin login and again for the connection
/// strings' pwd, both times with the same vc built from this method's password and salt constants.
/// </summary>
private void ModifyIndexServiceWebConfig(bool bIdentityImpersonate,
						string strIdentityUser,
						string strIdentityPwd,
						string strHttpScheme,
						string strPort,
						string strVaultServiceDBConnectString,
						string strVaultLogin,
						string strVaultPassword)
{
	// The flag gates the save at the end. It becomes true only after appSettings was found and
	// edited, so a null xdoc, a missing appSettings element or any exception leaves the file on
	// disk unchanged.
	bool bProceedWithXMLDocumentSave = false;
	XmlDocument xdoc = null;
	string strWebConfigPath = Path.Combine(_strIndexServiceDir, "web.config");

 try
	{
		const string password = "INDEX_CRYPTO_PASSWORD_PLACEHOLDER";
		const string salt = "INDEX_CRYPTO_SALT_PLACEHOLDER";
		VaultLib.VaultCrypto vc = new VaultLib.VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey,
																											 password, salt);

		xdoc = Helpers.GetWebConfigXDoc(strWebConfigPath);
		if (xdoc != null)
		{
			if (bIdentityImpersonate == true)
				Helpers.SetIdentityImpersonation(xdoc, strIdentityUser, strIdentityPwd);

			XmlNode appSetting = Helpers.GetAppSettingNode(xdoc);

			if (appSetting != null)
			{
				// The node SetSecurityToken returns is passed with appSetting to
				// AddVaultPluginLoginInfoToWebConfig, so the token has to be written before the
				// login info.
				XmlNode n = Helpers.SetSecurityToken(appSetting, _guidSecurityToken, true);

				AddVaultPluginLoginInfoToWebConfig(
					appSetting,
					n,
					strHttpScheme,
					strPort,
					strVaultLogin,
					vc.Encrypt(strVaultPassword));

				// A null or empty template skips only the connection strings. The token and login
				// edits above are still saved, because the flag is set after this if/else.
				if (!string.IsNullOrEmpty(strVaultServiceDBConnectString))
				{
					// Server and User ID are replaced only while their literal markers are still
					// in the template, so a template that already names a server or user keeps
					// them. The pwd attribute is overwritten in every case.
					if (strVaultServiceDBConnectString.IndexOf("Server=SSSSSSSS") >= 0)
						strVaultServiceDBConnectString = SetConnectStringAttribute(strVaultServiceDBConnectString, "Server", _sqlServer);
					if (strVaultServiceDBConnectString.IndexOf("User ID=UUUUUUUU") >= 0)
						strVaultServiceDBConnectString = SetConnectStringAttribute(strVaultServiceDBConnectString, "User ID", _vaultUser);
					// The service decrypts the password with its own key (vc), not the Vault server's.
					strVaultServiceDBConnectString = SetConnectStringAttribute(strVaultServiceDBConnectString, "pwd", vc.Encrypt(strVaultPassword));

					string xPath1 = null;
					string xPath2 = null;
					string key1 = "idxsql_connectstring";
					string key2 = "sccsql_connectstring";
					// The test ignores case because of ToUpperInvariant, so "Server=x;integrated
					// security=SSPI" selects the integrated-mode selectors. Because the test is >
					// 0, the phrase counts only when it does not begin the string.
					if (strVaultServiceDBConnectString.ToUpperInvariant().IndexOf(@"INTEGRATED SECURITY") > 0)
					{
						xPath1 = "INTEGRATEDWINDOWSMODE-add key=\"idxsql_connectstring\"";
						xPath2 = "INTEGRATEDWINDOWSMODE-add key=\"sccsql_connectstring\"";
					}
					else
					{
						xPath1 = "SQLSERVERMODE-add key=\"idxsql_connectstring\"";
						xPath2 = "SQLSERVERMODE-add key=\"sccsql_connectstring\"";
					}

					// Each entry is a triple: mode-prefixed selector, appSettings key and finished
					// connection string. Both strings start from the same template and differ only
					// in Application Name and Database. The inner SetConnectStringAttribute call
					// sets the name and the outer one sets the database.
					List<string[]> settings = new List<string[]>(2);
					settings.Add(new string[] { 
						xPath1, 
						key1,
						SetConnectStringAttribute(
							SetConnectStringAttribute(strVaultServiceDBConnectString, "Application Name", "'DorlaRen Vault Index Server (Index Data)'"),
							"Database", _SGVAULTINDEX_DB_NAME)});

					settings.Add(new string[] { 
						xPath2, 
						key2,
						SetConnectStringAttribute(
							SetConnectStringAttribute(strVaultServiceDBConnectString, "Application Name", "'DorlaRen Vault Index Server (SCC Data)'"),
							"Database", _SGVAULT_DB_NAME)});

					AddSQLConnectionStringsToWebConfig(appSetting, settings);
				}
				else
				{
 				Console.WriteLine("Unable to configure Find in Files Index database connection strings. This will need to be done manually in the Index Server web.config.");
				}
				// The save is allowed here whether or not the connection strings were written.
				bProceedWithXMLDocumentSave = true;
			}
			else
			{
		Console.WriteLine("Unable to configure Find in File's web.config due to a missing <appsettings> element. This will need to be done manually by setting the correct values for the security token as well as database connection strings.");
				bProceedWithXMLDocumentSave = false;
			}
		}
 }
	catch (Exception exception)
	{
		// Any exception from loading, encrypting or editing ends up here. The flag stays false, so
		// nothing partly edited is written.
		Console.WriteLine("Unable to configure Find in File's web.config. This will need to be done manually by setting the correct values for the "
					+ "security token as well as database connection strings. Exception: {0}", exception.Message);
		bProceedWithXMLDocumentSave = false;
	}

 if (bProceedWithXMLDocumentSave)
	{
		try
		{
			// Save overwrites the file at the path it was loaded from. A failure is only logged,
			// so setup goes on with the old file in place.
			xdoc.Save(strWebConfigPath);
		}
		catch (Exception exception)
		{
			Console.WriteLine("Unable to save VaultIndexService web.config. Exception: {0}", exception.Message);
		}
	}
}

/// <summary>
/// Follows the same flow as ModifyIndexServiceWebConfig, but for _strNotifyServiceDir, with its own
/// crypto constants and four connection strings. Login and password are passed as null to the
/// plugin step, yet strVaultPassword is still encrypted into each connection string's pwd.
/// </summary>
private void ModifyNotifyServiceWebConfig(bool bIdentityImpersonate,
						string strIdentityUser,
						string strIdentityPwd,
						string strHttpScheme,
						string strPort,
						string strVaultServiceDBConnectString,
						string strVaultLogin,
						string strVaultPassword)
{
	bool bProceedWithXMLDocumentSave = false;
	XmlDocument xdoc = null;
	string strWebConfigPath = Path.Combine(_strNotifyServiceDir, "web.config");

 try
	{
		const string password = "NOTIFY_CRYPTO_PASSWORD_PLACEHOLDER";
		const string salt = "NOTIFY_CRYPTO_SALT_PLACEHOLDER";
		VaultLib.VaultCrypto vc = new VaultLib.VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey,
																											 password, salt);

		xdoc = Helpers.GetWebConfigXDoc(strWebConfigPath);
		if (xdoc != null)
		{
			if (bIdentityImpersonate == true)
				Helpers.SetIdentityImpersonation(xdoc, strIdentityUser, strIdentityPwd);

			XmlNode appSetting = Helpers.GetAppSettingNode(xdoc);

			if (appSetting != null)
			{
				XmlNode n = Helpers.SetSecurityToken(appSetting, _guidSecurityToken, true);

				AddVaultPluginLoginInfoToWebConfig(
					appSetting,
					n,
					strHttpScheme,
					strPort,
					null, // login and password are not applicable to Notify Server
					null);

				if (!string.IsNullOrEmpty(strVaultServiceDBConnectString))
				{
					if (strVaultServiceDBConnectString.IndexOf("Server=SSSSSSSS") >= 0)
						strVaultServiceDBConnectString = SetConnectStringAttribute(strVaultServiceDBConnectString, "Server", _sqlServer);
					if (strVaultServiceDBConnectString.IndexOf("User ID=UUUUUUUU") >= 0)
						strVaultServiceDBConnectString = SetConnectStringAttribute(strVaultServiceDBConnectString, "User ID", _vaultUser);
					// This pwd comes from this method's own VaultCrypto instance, built with
					// different constants from the Index service one.
					strVaultServiceDBConnectString = SetConnectStringAttribute(strVaultServiceDBConnectString, "pwd", vc.Encrypt(strVaultPassword));

					string xPath1 = null;
					string xPath2 = null;
					string xPath3 = null;
					string xPath4 = null;
					string key1 = "sgvaultsql_connectstring";
					string key2 = "sgnotifysql_connectstring";
					string key3 = "sgmastersql_connectstring";
					string key4 = "sgdragnetsql_connectstring";
					if (strVaultServiceDBConnectString.ToUpperInvariant().IndexOf(@"INTEGRATED SECURITY") > 0)
					{
						xPath1 = "INTEGRATEDWINDOWSMODE-add key=\"sgvaultsql_connectstring\"";
						xPath2 = "INTEGRATEDWINDOWSMODE-add key=\"sgnotifysql_connectstring\"";
						xPath3 = "INTEGRATEDWINDOWSMODE-add key=\"sgmastersql_connectstring\"";
						xPath4 = "INTEGRATEDWINDOWSMODE-add key=\"sgdragnetsql_connectstring\"";
					}
					else
					{
						xPath1 = "SQLSERVERMODE-add key=\"sgvaultsql_connectstring\"";
						xPath2 = "SQLSERVERMODE-add key=\"sgnotifysql_connectstring\"";
						xPath3 = "SQLSERVERMODE-add key=\"sgmastersql_connectstring\"";
						xPath4 = "SQLSERVERMODE-add key=\"sgdragnetsql_connectstring\"";
					}

					// There is one entry per database field: _SGVAULT_DB_NAME, _SGNOTIFY_DB_NAME,
					// _SGMASTER_DB_NAME and _SGDRAGNET_DB_NAME. Each has its own Application Name,
					// and all share the server, user and encrypted password resolved above.
					List<string[]> settings = new List<string[]>(4);
					settings.Add(new string[] { 
						xPath1, 
						key1,
						SetConnectStringAttribute(
							SetConnectStringAttribute(strVaultServiceDBConnectString, "Application Name", "'DorlaRen Vault Notify Server to sgvault'"),
							"Database", _SGVAULT_DB_NAME)});

					settings.Add(new string[] { 
						xPath2, 
						key2,
						SetConnectStringAttribute(
							SetConnectStringAttribute(strVaultServiceDBConnectString, "Application Name", "'DorlaRen Vault Notify Server to sgnotify'"), 
							"Database", _SGNOTIFY_DB_NAME)});

					settings.Add(new string[] { 
						xPath3, 
						key3,
						SetConnectStringAttribute(
							SetConnectStringAttribute(strVaultServiceDBConnectString, "Application Name", "'DorlaRen Vault Notify Server to sgmaster'"), 
							"Database", _SGMASTER_DB_NAME)});

					settings.Add(new string[] { 
						xPath4, 
						key4,
						SetConnectStringAttribute(
							SetConnectStringAttribute(strVaultServiceDBConnectString, "Application Name", "'DorlaRen Vault Notify Server to sgdragnet'"),
							"Database", _SGDRAGNET_DB_NAME)});

					AddSQLConnectionStringsToWebConfig(appSetting, settings);
				}
				else
				{
 				Console.WriteLine("Unable to configure Notification's database connection strings. This will need to be done manually in Notification's web.config.");
				}
				// As in the Index method, the token edits are saved even when the connection
				// strings were skipped.
				bProceedWithXMLDocumentSave = true;
			}
			else
			{
		Console.WriteLine("Unable to configure Notification's web.config due to a missing <appsettings> element. This will need to be done manually by setting the correct values for the security token as well as database connection strings.");
				bProceedWithXMLDocumentSave = false;
			}
		}
 }
	catch (Exception exception)
	{
		Console.WriteLine("Unable to configure Notification's web.config. This will need to be done manually by setting the correct values for the "
					+ "security token as well as database connection strings. Exception: {0}", exception.Message);
		bProceedWithXMLDocumentSave = false;
	}

 if (bProceedWithXMLDocumentSave)
	{
		try
		{
			xdoc.Save(strWebConfigPath);
		}
		catch (Exception exception)
		{
			Console.WriteLine("Unable to save VaultNotifyService web.config. Exception: {0}", exception.Message);
		}
	}
}

private void TouchWebConfig()
{
	//This function will force aspnet to reload web.config on the next iisreset.
	//We are experiencing problems with ms delivery of package and assemblies
	//where aspnet keeps stale copies in memory preventing windows update from
	//replaceing the files. 

	//this must be done after a web.config change
	//this function does not check for file existance

	string webconfigPath = Path.Combine(_strVaultServiceDir, "Web.config");
	// Only the Web.config under _strVaultServiceDir is touched, not the Index or Notify files
	// edited above. File.SetLastWriteTime throws when the file is missing, and that exception goes
	// to the caller.
	File.SetLastWriteTime(webconfigPath, DateTime.Now);
}

/// <summary>
/// Reads the file version resource of the running assembly from its file on disk. As a side effect
/// it stores the major part in _nMajor. CreateHomePage uses the returned string to fill the
/// template's version marker.
/// </summary>
private string GetAssemblyVersion()
{
	Console.WriteLine("Entered GetAssemblyVersion()");

	Assembly assembly = Assembly.GetExecutingAssembly();
	string assemblyLocation = assembly.Location;
	System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyLocation);

	string strVersion;
	strVersion = versionInfo.FileVersion; // "6.0.0.NNN"
	this._nMajor = versionInfo.FileMajorPart; // 6

	Console.WriteLine("GetAssemblyVersion completed successfully.");

	return strVersion;
}

/// <summary>
/// Fills the template returned by GetFile(VAULTHOME) and probes the host to set hostPathComplete.
/// It then writes the page into _strVaultServiceDir under the same file name. The progress bar has
/// two steps: one after the text replacements and full after the write.
/// </summary>
private void CreateHomePage(string strHost)
{
	progressBar1.Value = 0;
	progressBar1.Maximum = 2;
	this.ProgressText("Creating the Server Home Page...");

	string strStream = this.GetFile(VAULTHOME);
	// StringBuilder.Replace changes every occurrence, so each marker may appear any number of
	// times. The date is written as day, full month name in the current culture, and four-digit
	// year.
	StringBuilder replace = new StringBuilder(strStream);
	// The host is HTML-encoded before insertion, so "a&b" becomes "a&amp;b". [host] and [webhost]
	// get the same value.
	replace.Replace("[host]", HttpUtility.HtmlEncode(strHost));
	replace.Replace("[webhost]", HttpUtility.HtmlEncode(strHost));

	// retrieve the version number
	replace.Replace("XXX", this.GetAssemblyVersion());
	// retrieve the current date
	replace.Replace("MMDDYYYY", System.DateTime.Now.ToString("dd MMMM yyyy"));
	// retrieve installer file name
	replace.Replace("[ProductInstallerName]", Brander.ClientInstallerFileName);
	replace.Replace("[Product]", Brander.ProductName);

	progressBar1.Value += 1;

	/* test site for http */
	try
	{
	    hostPathComplete = "http://" + strHost; /*$NON-NLS$*/
	    HttpWebRequest request = (HttpWebRequest) WebRequest.Create(hostPathComplete);
	    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
	    response.Close();
	    if (response.StatusCode != HttpStatusCode.OK)
	    {
		Console.Out.WriteLine("Could not find host at http.  HTTP status code: "+response.StatusCode);
		throw new System.Exception("Go to catch block");
	    }
	}
	catch (System.Exception)
	{
	    /* test site for https */
	    try
	    {
		hostPathComplete = "https://" + strHost; /*$NON-NLS$*/
		HttpWebRequest request = (HttpWebRequest) WebRequest.Create(hostPathComplete);
		HttpWebResponse response = (HttpWebResponse)request.GetResponse();
		response.Close();
		if (response.StatusCode != HttpStatusCode.OK)
		{
			Console.Out.WriteLine("Could not find host at https.  HTTP status code: "+response.StatusCode);
			throw new System.Exception("Go to catch block");
		}
	    }
	    catch (System.Exception)
	    {
		/* default to http */
		Console.Out.WriteLine("Could not find host at http or https.  Defaulting to http.");
		hostPathComplete = "http://" + strHost; /*$NON-NLS$*/
	    }
	}

	try
	{
		// File.Create replaces any existing file. GetBytes returns only the encoded text, so the
		// file is written without a byte order mark.
		FileStream fs = File.Create(Path.Combine(_strVaultServiceDir, VAULTHOME));
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] data = encoding.GetBytes(replace.ToString());
		fs.Write(data, 0, data.Length);
		progressBar1.Value = progressBar1.Maximum;
		fs.Close();
		this.ProgressText(true, "OK");
	}
	catch (Exception e)
	{
		// A write failure is reported and not thrown, so the caller cannot tell from a return
		// value whether the page exists.
		this.ProgressText(true, "Failed.");
		Console.WriteLine("Error trying to write index.html: {0}", e.Message);
		Console.Out.Flush();
	}
}

/// <summary>
/// Deletes _SGKEY under HKLM. DeleteSubKey throws when the key is missing or still has subkeys, and
/// both cases are logged and swallowed so the caller carries on.
/// </summary>
private void RemoveInstallationSettings()
{
	Console.WriteLine("Entered RemoveInstallationSettings().");
	Microsoft.Win32.RegistryKey key = null;

	try
	{
		Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(_SGKEY);
	}
	catch (System.Exception exception)
	{
		Console.WriteLine("Error removing installation registry keys: {0}", exception.Message);
		Console.Out.Flush();
	}
	finally
	{
		if (key != null)
		{
		    key.Close();
		}
	}
}

/// <summary>
/// Reads the values SetInstallationSettings wrote into _sqlServer and _bWindowsAuth, and returns
/// site path and site name through the out parameters. It returns false when the key is missing or
/// any read throws, and true otherwise. The finally block closes the key on every path.
/// </summary>
private bool GetInstallationSettings(out string sitePath, out string websitename)
{
	Console.WriteLine("Entered GetInstallationSettings().");

	Microsoft.Win32.RegistryKey key = null;
	// These defaults hold on the false paths. On success, GetValue with a null default can leave
	// sitePath or websitename null when the value is absent.
	sitePath = "";
	websitename = "";
	try
	{
		key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_SGKEY);
		Console.WriteLine("\tSubkey is open");

		if (key != null)
		{
			// A value of a non-string registry type makes the cast throw, which the catch below
			// turns into a false return.
			this._sqlServer = (string)key.GetValue("Server", null);

			string winAuth = (string)key.GetValue("WindowsAuth");
			if(winAuth != null) 
			{   
			    // Matches "true" in any case. SetInstallationSettings writes bool.ToString(),
			    // which is "True" and lowercases to "true". Any other text, such as "yes", gives
			    // false. When the value is absent, _bWindowsAuth keeps whatever it held before.
			    this._bWindowsAuth = winAuth.ToLower().CompareTo("true") == 0 ? true : false;
			}
      
			sitePath = (string)key.GetValue("WebSite", null);
			// read WebSiteName value only when the server is being installed on IIS 7.0 or later
			if (Helpers.UseIIS7Config())
			{
				// On systems where UseIIS7Config is false, websitename stays "".
				websitename = (string) key.GetValue("WebSiteName", null);
			}

			Console.WriteLine("Database on '{0}' using {1}.", this._sqlServer,
			  (this._bWindowsAuth ? "Windows Authentication" : "SQL Authentication"));
			Console.WriteLine("Virtual Directories are at {0}", sitePath);
		}
		else
		{
			Console.WriteLine("Unable to open registry subkey. Hmmm. It is my subkey, why can't I open it?");
			return false;
		}
	}
	catch (System.Exception exception)
	{
		Console.WriteLine("Error retrieving installation registry keys: {0}", exception.Message);
		Console.WriteLine("Exit GetInstallationSettings(). ");
		Console.Out.Flush();
		return false;
	}
	finally
	{
		if (key != null)
		{
		    key.Close();
		}
	}

	Console.WriteLine("Exit GetInstallationSettings() success");
	return true;
}

/// <summary>
/// Writes _sqlServer, _bWindowsAuth as "True" or "False", and the website when one is given,
/// creating _SGKEY if needed. A failure sets ExitCode to 301 and is rethrown after logging. The
/// finally block closes the key on both paths.
/// </summary>
private void SetInstallationSettings(string website)
{
	Console.WriteLine("Entered SetInstallationSettings().");

	Microsoft.Win32.RegistryKey key = null;
	try
	{
		key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(_SGKEY);
		// RegistryKey.SetValue throws ArgumentNullException for a null value, so a null _sqlServer
		// takes the ExitCode 301 path.
		key.SetValue("Server", this._sqlServer);
		key.SetValue("WindowsAuth", this._bWindowsAuth.ToString());

		if (website != null)	// don't set if we aren't given an input (like for upgrades)
			key.SetValue("WebSite", website);
	}
	catch (Exception exception)
	{
		ExitCode = 301;
		Console.WriteLine("Error saving installation registry keys: {0}", exception.Message);
		Console.Out.Flush();
		throw exception;
	}
	finally
	{
		if (key != null)
		{
		    key.Close();
		}
	}

	Console.WriteLine("Exit SetInstallationSettings() success");
}

/// <summary>
/// Generates a new init vector and key and stores them as string values under _SGKEY. It then
/// copies them under SOFTWARE\Wow6432Node\_SGKEY64 when that node exists. A failure in the first
/// step sets ExitCode to 300 and rethrows, while failures in the copy are only logged. Each call
/// replaces both stored values with newly generated ones.
/// </summary>
private void CreateCryptoRegistryValues()
{
	Console.WriteLine("Entered CreateCryptoRegistryValues.");
	Microsoft.Win32.RegistryKey key = null;
	Microsoft.Win32.RegistryKey wow6432key = null;
	try
	{
		this._cryptoVector = VaultLib.VaultCrypto.GenerateInitialVector();
		this._cryptoKey = VaultLib.VaultCrypto.GenerateKey();
		key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(_SGKEY);
		key.SetValue("CryptoInitVector", this._cryptoVector, Microsoft.Win32.RegistryValueKind.String);
		key.SetValue("CryptoKey", this._cryptoKey, Microsoft.Win32.RegistryValueKind.String);

		Console.WriteLine("CreateCryptoRegistryValues completed successfully.");
	}
	catch (System.Exception exception)
	{
		ExitCode = 300;
		Console.WriteLine("Error creating crypto registry keys: {0}", exception.Message);
		Console.Out.Flush();
		throw exception;
	}

	// also store the same values on the 64bit key, if 64 bit OS
	try
	{
		string wow6432nodeString = "SOFTWARE\\Wow6432Node";

		// The node is opened writable so the subkey can be created under it. OpenSubKey returns
		// null when the node does not exist, which skips the copy without an error.
		wow6432key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(wow6432nodeString, true);
		if (wow6432key != null)
		{
			Console.WriteLine("Found " + wow6432nodeString);
			Microsoft.Win32.RegistryKey sgkey64 = null;
			try
			{
				sgkey64 = wow6432key.CreateSubKey(_SGKEY64);
				if (sgkey64 != null)
				{
					sgkey64.SetValue("CryptoInitVector", this._cryptoVector);
					sgkey64.SetValue("CryptoKey", this._cryptoKey);
				}
			}
			catch (System.Exception except3)
			{
				Console.WriteLine("Error creating crypto registry keys: {0}", except3.Message);
				Console.Out.Flush();
			}
			finally
			{
				if (sgkey64 != null)
				{
					sgkey64.Close();
				}
			}
		}
	}
	catch (System.Exception except)
	{
		Console.WriteLine("Error creating crypto registry keys: {0}", except.Message);
		Console.Out.Flush();
	}
	finally
	{
		if (key != null)
		{
		    key.Close();
			}
		if (wow6432key != null)
		{
			wow6432key.Close();
		}
	}
}

/// <summary>
/// Reads the LogFilePath element from vault.config in _strVaultServiceDir and returns it with
/// environment variables expanded. It returns an empty string when the file or element is missing
/// or any step throws. GrantPermissions uses the result only when it names an existing directory.
/// </summary>
private string GetLogFilePath()
{
	string log_file_path = string.Empty;
	try
	{
		string vaultconfigPath = Path.Combine(_strVaultServiceDir, @"vault.config");
		XmlDocument xdoc = Helpers.GetWebConfigXDoc(vaultconfigPath);
		if (xdoc != null)
		{
			// "//LogFilePath" finds the first element of that name anywhere in the document,
			// whatever its parent.
			XmlNode appIdFolderNode = xdoc.SelectSingleNode("//LogFilePath");

			if (appIdFolderNode != null)
			{
				try
				{
					if (appIdFolderNode != null)
					{
						string node_value = appIdFolderNode.InnerText;
						if (node_value != null)
						{
							// ExpandEnvironmentVariables replaces each %NAME% with that variable's
							// value and leaves unknown names as written. So "%SYSTEMROOT%\Logs"
							// becomes the Windows directory followed by "\Logs".
							log_file_path = Environment.ExpandEnvironmentVariables(node_value);
						}
						else
							Console.Write(string.Format("Unable to determine log file path. If this is an upgrade or the server has been "
																					+ "previously installed, make sure that the the {0} account has full access permission "
																					+ "to the the LogDirectory listed in your {1} .config file",
																					_netIdentityUser, Brander.ShortProductName));
					}
				}

                 
        catch
	{
				  Console.Write(String.Format("Unable to determine log file path. If this is an upgrade or the serverhas been "
																					 + "previously installed, make sure that the the {0} account has full access permission "
																					 + "to the the LogDirectory listed in your {1} web.config file", _netIdentityUser,
																					 Brander.ShortProductName));
        }                           
				}
		}
	}
	catch
	{
		Console.Write(String.Format("Unable to determine log file path. If this is an upgrade or the server has been "
																			+ "previously installed, make sure that the the {0} account has full access "
																			+ "permission to the the LogDirectory listed in your web.config file", _netIdentityUser));
	}

	return log_file_path;
}

/// <summary>
/// Prints a notice naming the account for which the full folder set was skipped. It is used after
/// the partial grants to legacy IIS accounts below.
/// </summary>
private static void WriteMissingPermissionsMsgToConsole(string strAcct)
{
	string msg = string.Format(@"Skipped setting permissions for {0} on the TelraRa, ShadowFolderCache, %SYSTEMROOT%\Temp, and Log File Path.", strAcct);
	Console.WriteLine(msg);
}

/// <summary>
/// Grants folder access to the ASP.NET identity, IIS application pool accounts and legacy IIS
/// accounts, chosen by IIS major version and OS version. On IIS 6 it then adds the identity to
/// IIS_WPG. The core grants for _netIdentityUser have no try of their own, so a failure there jumps
/// to the outer catch and skips every later grant, including the temp ASP.NET folders. The optional
/// folders each have their own try, and the group step runs in all cases.
/// </summary>
private void GrantPermissions()
{
	progressBar1.Value = 0;
	// Fourteen is an upper bound. The most increments any path makes before the final assignment
	// is ten: two each in the base block, the IIS 6 block and the three account blocks. Value
	// therefore stays at or below Maximum; going above it would throw.
	progressBar1.Maximum = 14;
	this.ProgressText("Checking permissions on local folders...");

	string logFilePath = GetLogFilePath();

	bool bVerifyLogDirectoryPermission = false;

	// Get the IIS version information so we can choose which login to grant permissions
	int iISMajorVersion = Helpers.GetIISMajorVersion();

	OperatingSystem os = System.Environment.OSVersion;
	string pMachineKeysCommonAppData = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
									 @"Microsoft\Crypto\RSA\MachineKeys");
		
	Console.WriteLine("\tShadowFolderDir as retrieved from context params : " + this._strVaultShadowFolderDir);
	if (string.IsNullOrEmpty(this._strVaultShadowFolderDir))
	{
		// With no shadow folder supplied by the caller, a VaultShadowFolder directory under the
		// service directory is used instead.
		this._strVaultShadowFolderDir = Path.Combine(_strVaultServiceDir, @"VaultShadowFolder");
	}

	string strShadowFolder = string.Empty;
	// This fixed cache folder under Program Files is used only if it exists. Otherwise the empty
	// string turns off the later Length > 0 grants.
	strShadowFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"DorlaRen\Vault Shadow Folder Cache");
	if(Directory.Exists(strShadowFolder) != true)
		strShadowFolder = string.Empty;
		
	// Log folder grants are attempted only for a non-empty path that exists as a directory.
	if (!string.IsNullOrEmpty(logFilePath) && Directory.Exists(logFilePath))
		bVerifyLogDirectoryPermission = true;

	string strTempFolder = System.Environment.ExpandEnvironmentVariables(@"%SYSTEMROOT%\temp");

	Console.WriteLine("Adding permissions per user's request.");

	try
	{
		Permissions perms = new Permissions();
		perms.AddDirectoryPermission(_strVaultServiceDir, _netIdentityUser);
		// add the ASP.NET users to the MachineKeys directory so that the SG Vault services can access the crypto keys
		if (os.Version.Major < 6)
		{
			perms.AddDirectoryPermission(pMachineKeysCommonAppData, _netIdentityUser);
		}
		progressBar1.Value += 1;
		perms.AddDirectoryPermission(_strWebDavDir, _netIdentityUser);
		perms.AddDirectoryPermission(_strVaultShadowFolderDir, _netIdentityUser);
		if (strShadowFolder.Length > 0)
		{
			try
			{
				perms.AddDirectoryPermission(strShadowFolder, _netIdentityUser);
			}
			catch (Exception e)
			{
				Console.WriteLine(String.Format("Unable to add permission to {0}. Exception: {1}",
					strShadowFolder, e.Message));
			}
		}

		try
		{
			perms.AddDirectoryPermission(strTempFolder, _netIdentityUser);
		}
		catch (Exception e)
		{
			Console.WriteLine(String.Format("Unable to add permission on %SYSTEMROOT%\\temp, " +
															"verify that {0} has read/write permissions to this folder. Exception: {1}",
				_netIdentityUser, e.Message));
		}

		if (bVerifyLogDirectoryPermission)
		{
			try
			{
				perms.AddDirectoryPermission(logFilePath, _netIdentityUser);
			}
			catch (Exception e)
			{
				Console.WriteLine(String.Format("Unable to add permissions on {0}, verify that {1} has read/write permissions " +
																"to this folder. Exception: {2}", logFilePath, _netIdentityUser, e.Message));
			}
		}

		progressBar1.Value += 1;
		this.ProgressText(true, "OK");

		// Add the IIS login to these directories too
		string telraraAppPoolName;
		// All IIS 7+ grants share one try, so the first failure skips the rest of this block,
		// including the built-in app pool accounts. The log message is the only trace of it.
		if (iISMajorVersion >= 7)
		{
			try
			{
				// GetIIS7IUserName returns the account that gets the same folder set as
				// _netIdentityUser, except the IIS 5 extras.
				telraraAppPoolName = Helpers.GetIIS7IUserName();

				perms.AddDirectoryPermission(_strVaultServiceDir, telraraAppPoolName);
				// add the IIS users to the MachineKeys directory so that the SG Vault services can access the crypto keys
				if (os.Version.Major < 6)
				{
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, telraraAppPoolName);
				}
				perms.AddDirectoryPermission(_strWebDavDir, telraraAppPoolName);
				perms.AddDirectoryPermission(_strVaultShadowFolderDir, telraraAppPoolName);
				if (strShadowFolder.Length > 0)
					perms.AddDirectoryPermission(strShadowFolder, telraraAppPoolName);
				perms.AddDirectoryPermission(strTempFolder, telraraAppPoolName);
				if (bVerifyLogDirectoryPermission)
					perms.AddDirectoryPermission(logFilePath, telraraAppPoolName);

				// IIS 7.0 / IIS 7.5 \ Built-in Application Pool accounts

				// Vault
				perms.AddDirectoryPermission(_strVaultServiceDir, VAULT_APPPOOL_USER);
				// Vault - Shadow Folder Cache
				perms.AddDirectoryPermission(_strVaultShadowFolderDir, SHADOW_APPPOOL_USER);
				if (strShadowFolder.Length > 0)
				{
					perms.AddDirectoryPermission(strShadowFolder, SHADOW_APPPOOL_USER);
				}
				// Vault - Indexing
				perms.AddDirectoryPermission(_strIndexServiceDir, INDEX_APPPOOL_USER);

				// Vault - Notification
				perms.AddDirectoryPermission(_strNotifyServiceDir, NOTIFY_APPPOOL_USER);

				// TelraRa
				perms.AddDirectoryPermission(_strWebDavDir, TELRARA_APPPOOL_USER);

				// MachineKeys for the app pool accounts
				if (os.Version.Major < 6)
				{
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, VAULT_APPPOOL_USER);
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, SHADOW_APPPOOL_USER);
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, INDEX_APPPOOL_USER);
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, NOTIFY_APPPOOL_USER);
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, TELRARA_APPPOOL_USER);
				}

				// temp folder for IIS
				perms.AddDirectoryPermission(strTempFolder, VAULT_APPPOOL_USER);

				// temp folder for Shadow Folder Cache
				perms.AddDirectoryPermission(strTempFolder, SHADOW_APPPOOL_USER);

				// temp folder for Indexing
				perms.AddDirectoryPermission(strTempFolder, INDEX_APPPOOL_USER);

				// temp folder for Notification
				perms.AddDirectoryPermission(strTempFolder, NOTIFY_APPPOOL_USER);

				// temp folder for TelraRa
				perms.AddDirectoryPermission(strTempFolder, TELRARA_APPPOOL_USER);


				// log file
				if (bVerifyLogDirectoryPermission)
					perms.AddDirectoryPermission(logFilePath, VAULT_APPPOOL_USER);
			}
			catch (System.Exception exception)
			{
				Console.WriteLine("Unable to add permissions for NT AUTHORITY\\IUSR. Exception: {0}", exception.Message);
			}
		}

		// IIS 6.  _netIdentityUser depends on IIS 6 isolation mode and the "|32" suffix in an app pools identity.
		if (iISMajorVersion == 6)
		{
			// Runs only when _netIdentityUser equals _netIdentityUserIIS6 exactly, case included,
			// and the IIS 5 account exists on this machine. That account gets just the service,
			// MachineKeys and shadow folders.
			if (_netIdentityUser == _netIdentityUserIIS6 && Permissions.UserAccountExistsOnLocalMachine(_netIdentityUserIIS5))
			{
				try
				{
					perms.AddDirectoryPermission(_strVaultServiceDir, _netIdentityUserIIS5);
					// add the IIS user to the MachineKeys directory so that the SG Vault services can access the crypto keys
					if (os.Version.Major < 6)
					{
						perms.AddDirectoryPermission(pMachineKeysCommonAppData, _netIdentityUserIIS5);
					}
					progressBar1.Value += 1;
					perms.AddDirectoryPermission(_strVaultShadowFolderDir, _netIdentityUserIIS5);
					WriteMissingPermissionsMsgToConsole(_netIdentityUserIIS5);
					progressBar1.Value += 1;
				}
				catch (System.Exception exception)
				{
					Console.WriteLine(String.Format("Unable to add permissions for {0}. Exception: {1}", _netIdentityUserIIS5, exception.Message));
				}
			}
		}
	
		// IWAM_machinename
		string iwamName;
		try
		{
			iwamName = String.Format(@"IWAM_{0}", Environment.MachineName);
			// The comparison ignores case. On machine "SRV1", an identity of "iwam_srv1" matches
			// and becomes "DOMAIN\IWAM_SRV1" using Environment.UserDomainName.
			if (String.Compare(_netIdentityUser, iwamName, true) == 0)
			{
				iwamName = String.Format(@"{0}\{1}", Environment.UserDomainName, iwamName);
				perms.AddDirectoryPermission(_strVaultServiceDir, iwamName);
				// add the IWAM user to the MachineKeys directory so that the SG Vault services can access the crypto keys
				if (os.Version.Major < 6)
				{
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, iwamName);
				}
				progressBar1.Value += 1;
				perms.AddDirectoryPermission(_strVaultShadowFolderDir, iwamName);
				WriteMissingPermissionsMsgToConsole(iwamName);
			}
			progressBar1.Value += 1;
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(String.Format("Unable to add Permission for {0}. Exception: {1}",
			Environment.UserDomainName + @"\IWAM_" + Environment.MachineName, exception.Message));
		}
		
		// MACHINE\iWam_MACHINE
		string iwamName2;
		try
		{
			// The machine name fills both slots, giving "SRV1\IWAM_SRV1". It is granted only if
			// that local account exists.
			iwamName2 = String.Format(@"{0}\IWAM_{0}", Environment.MachineName);
			if (Permissions.UserAccountExistsOnLocalMachine(iwamName2))
			{
				perms.AddDirectoryPermission(_strVaultServiceDir, iwamName2);
				// add the IWAM user to the MachineKeys directory so that the SG Vault services can access the crypto keys
				if (os.Version.Major < 6)
				{
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, iwamName2);
				}
				progressBar1.Value += 1;
				perms.AddDirectoryPermission(_strVaultShadowFolderDir, iwamName2);
				WriteMissingPermissionsMsgToConsole(iwamName2);
			}
			progressBar1.Value += 1;
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(String.Format("Unable to add permissions for IWAM_{0}. Exception: {1}",
			Environment.MachineName, exception.Message));
		}
		
		// MACHINE\IUSR_MACHINE
		string iusrName;
		try
		{
			// Same pattern for the anonymous account, for example "SRV1\IUSR_SRV1". It is skipped
			// when the account does not exist.
			iusrName = String.Format(@"{0}\IUSR_{0}", Environment.MachineName);
			if (Permissions.UserAccountExistsOnLocalMachine(iusrName))
			{
				perms.AddDirectoryPermission(_strVaultServiceDir, iusrName);
				// add the IIS users to the MachineKeys directory so that the SG Vault services can access the crypto keys
				if (os.Version.Major < 6)
				{
					perms.AddDirectoryPermission(pMachineKeysCommonAppData, iusrName);
				}
				progressBar1.Value += 1;
				perms.AddDirectoryPermission(_strVaultShadowFolderDir, iusrName);
				WriteMissingPermissionsMsgToConsole(iusrName);
			}
			progressBar1.Value += 1;
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(String.Format("Unable to add permissions for IUSR_{0}. Exception: {1}",
			Environment.MachineName, exception.Message));
		}
				
		// Add temp folders for asp.net users
		this.ProgressText(true, "Adding permissions for temporary asp.net files...");

		// The base temporary ASP.NET files folder passes false as the fourth argument. Each
		// per-application subfolder below uses AddTempASPPerms's default for it.
		AddTempASPPerms(iISMajorVersion, perms, this.CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR, false);

		string subdir = Path.Combine(CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR, "VaultService");
		AddTempASPPerms(iISMajorVersion, perms, subdir);

		subdir = Path.Combine(CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR, "VaultShadowFolder");
		AddTempASPPerms(iISMajorVersion, perms, subdir);

		subdir = Path.Combine(CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR, "VaultIndexService");
		AddTempASPPerms(iISMajorVersion, perms, subdir);

		subdir = Path.Combine(CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR, "VaultNotifyService");
		AddTempASPPerms(iISMajorVersion, perms, subdir);

		subdir = Path.Combine(CURRENT_DOTNET_RUNTIME_ASPNET_TEMPFILES_DIR, "TelraRa");
		AddTempASPPerms(iISMajorVersion, perms, subdir);

		progressBar1.Value = progressBar1.Maximum;
	}
	catch (System.Exception exception)
	{
		// Reached when a core grant or AddTempASPPerms throws. The remaining grants in the try are
		// skipped, but the IIS 6 group step below still runs.
		this.ProgressText(true, "Failed.");
		Console.WriteLine("Error granting permissions. " + exception.Message);
		Console.Out.Flush();
	}

	// IIS 6: add the ASP.NET identity to the IIS worker process group
	if (iISMajorVersion == 6)
	{
		try
		{
			string groupName = "IIS_WPG";
			Console.WriteLine("Adding " + _netIdentityUser.Replace("\\", "/") + " to " + groupName);
			DirectoryEntry group = new DirectoryEntry("WinNT://./" + groupName + ",group");
			group.Invoke("add", new object[] { "WinNT://" + _netIdentityUser.Replace("\\", "/") + ",user" });
			group.CommitChanges();
		}
		catch (System.Exception exception)
		{
			// DirectoryEntry.Invoke wraps provider errors in a TargetInvocationException, so the
			// inner message carries the real cause when present.
			if (exception.InnerException != null)
				Console.WriteLine("Exception " + exception.InnerException.Message);
			else
				Console.WriteLine("Exception " + exception.Message);
		}
	}
} // GrantPermissions()
} // class SetupForm
} // namespace
