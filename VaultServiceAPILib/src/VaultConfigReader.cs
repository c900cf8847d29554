/*
 * Reads and writes server settings kept in two places: the XML file named by the ConfigPath app
 * setting, and attributes in the ASP.NET web.config of this application or of the sibling VaultPro
 * application. Reads take the first element or attribute with a given name. Writes update that
 * first element or create it. SetConfigSettings is the bulk writer: it updates web.config values
 * first, then the XML file, which it saves once at the end. Failures are logged through the
 * service log manager and rethrown to the caller.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Text;
using System.Web;
using System.Web.Configuration;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Read settings from xml config file
	/// </summary>
	public class VaultConfigReader
	{
		public VaultConfigReader()
		{
		}

		#region custom <PROPERTIES/> LOGIC

		/// <summary>
		/// Returns the text of the first element named strSection in the ConfigPath file, or null
		/// when no such element exists. The text is decrypted with VaultServiceCrypt when
		/// bEncrypted is true and the text is not empty. A missing ConfigPath setting, an
		/// unreadable file or anything thrown while decrypting ends in the catch, which logs and
		/// rethrows.
		/// </summary>
		public static string GetConfigSetting(string strSection, 
			bool bEncrypted)
		{
			string strConfigPath = ConfigurationManager.AppSettings["ConfigPath"];
			// a relative ConfigPath names a file in the application's folder
			if (strConfigPath != null && !System.IO.Path.IsPathRooted(strConfigPath)) strConfigPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strConfigPath);
			string strRetVal = null;

			try
			{
				XmlTextReader xrFile = new XmlTextReader(strConfigPath);
				// A null resolver stops the reader from fetching external DTDs or entities named
				// in the file.
				xrFile.XmlResolver = null;
				XmlDocument xdCfg = null;
				if(xrFile != null)
				{
					xdCfg = new XmlDocument();
					xdCfg.Load(xrFile);
					xrFile.Close();
				}

				if(xdCfg != null)
				{
					// Tag names match at any depth, so a nested element with the same name counts
					// if it comes first in the document.
					XmlNodeList nlElements = xdCfg.GetElementsByTagName(strSection);

					if(nlElements != null)
					{
						XmlNode xnValue = nlElements.Item(0);

						if(xnValue != null)
						{
							// strConfigPath is reused here to hold the element's text.
							strConfigPath = xnValue.InnerText;
						
							if(!bEncrypted || (strConfigPath == null) || (strConfigPath.Length == 0))
							{
								strRetVal = strConfigPath;
							}
							else
							{
								VaultServiceCrypt Crypt = new VaultServiceCrypt();
								strRetVal = Crypt.Decrypt(strConfigPath);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// A failure while reading the LogFilePath setting itself is rethrown without a log
				// entry.
				if(strSection != VaultServiceAPISystem.GetResourceString("LogFilePath"))
				{
					VaultLogManager lmLogger = VaultServiceAPISystem.GetVaultLogManager();
					if(null != lmLogger)
					{
						lmLogger.LogMessage(VaultLogEntryType.Error, 
							System.String.Format(VaultServiceAPISystem.GetResourceString("VaultConfigReaderGetSettingFailure"), strSection, e.Message));
					}
				}

				throw;
			}

			return strRetVal;
		}

		#endregion custom <PROPERTIES/> LOGIC


		#region custom <METHODS/> LOGIC

		/// <summary>
		/// ~/../VaultPro resolves to a VaultPro application beside the current one, whose
		/// web.config receives the same attribute edit.
		/// </summary>
		public static bool SetVaultProConfigSetting(string strSection, 
			string strValue)
		{
			Configuration config 
				= WebConfigurationManager.OpenWebConfiguration("~/../VaultPro");

            return SetWebConfigSetting(config, strSection, strValue);
		}

		public static bool SetWebConfigSetting(string strSection, 
			string strValue)
		{
			Configuration config 
				= WebConfigurationManager.OpenWebConfiguration("~");

            return SetWebConfigSetting(config, strSection, strValue);
		}

		/// <summary>
		/// Rewrites every attribute named strSection anywhere in the file, so "timeout" changes
		/// each timeout attribute, not just one, then saves the file in place. Returns true even
		/// when no attribute matched, and false only for a null configuration. The edit goes
		/// through a raw XmlDocument; the Configuration object supplies only the file path.
		/// </summary>
		public static bool SetWebConfigSetting(Configuration webconfig, 
			string strSection,
			string strValue)
		{
			if(webconfig != null)
			{
				XmlTextReader xrFile = new XmlTextReader(webconfig.FilePath);
				xrFile.XmlResolver = null;
				XmlDocument xdCfg = new XmlDocument();
				xdCfg.Load(xrFile);
				xrFile.Close();

				XmlNodeList nlElements = xdCfg.SelectNodes("//@" + strSection);
				
				if(nlElements != null)
				{
					foreach(XmlNode xnValue in nlElements)
					{
						xnValue.InnerText = strValue;
					}
				}

				xdCfg.Save(webconfig.FilePath);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the value of the first attribute named strSection in document order, or null
		/// when there is none.
		/// </summary>
		public static string GetWebConfigSetting(string strSection)
		{
			string strRetVal = null;

			XmlNode xnValue = null;
			Configuration config 
				= WebConfigurationManager.OpenWebConfiguration("~");

			if(config != null)
			{
				XmlTextReader xrFile = new XmlTextReader(config.FilePath);
				xrFile.XmlResolver = null;
				XmlDocument xdCfg = new XmlDocument();
				xdCfg.Load(xrFile);
				xrFile.Close();

				xnValue = xdCfg.SelectSingleNode("//@" + strSection);
				if(xnValue != null)
				{
					strRetVal = xnValue.InnerText;
				}
			}

			return strRetVal;
		}

		#endregion custom <METHODS/> LOGIC

		/// <summary>
		/// Returns 0 once the ConfigPath file is saved, and 1 when there is no ConfigPath setting.
		/// The web.config edits happen first and are not undone if the XML step later throws.
		/// </summary>
		public static int SetConfigSettings(bool bSaveToWebConfig,
			VaultServerOptions vOptions)
		{
			int ret = 1;
			try
			{
				if(bSaveToWebConfig)
				{
					// Null or empty strings leave the existing web.config values unchanged.
					if(vOptions.SessionTimeOut != null)
					{
						if(vOptions.SessionTimeOut.Length > 0)
						{
							SetWebConfigSetting("timeout", vOptions.SessionTimeOut);

                            // The session timeout is copied into the VaultPro web.config when
                            // Brander.IsVaultPro is true; the request length is not.
                            if(Brander.IsVaultPro())
                            {
                                SetVaultProConfigSetting("timeout", vOptions.SessionTimeOut);
                            }
						}
					}

					if(vOptions.MaxRequestLength != null)
					{
						if(vOptions.MaxRequestLength.Length > 0)
						{
							SetWebConfigSetting("maxRequestLength", vOptions.MaxRequestLength);
						}
					}
				}

				XmlDocument xdCfg = null;
				string strConfigPath = ConfigurationManager.AppSettings["ConfigPath"];
				if (strConfigPath != null && !System.IO.Path.IsPathRooted(strConfigPath)) strConfigPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strConfigPath);
				// A relative path has already been made absolute against the application folder; a
				// null path skips the file and leaves ret at 1.
				if(strConfigPath != null)
				{
					XmlTextReader xrFile = new XmlTextReader(strConfigPath);
					xrFile.XmlResolver = null;
					if(xrFile != null)
					{
						xdCfg = new XmlDocument();
						xdCfg.Load(xrFile);
						xrFile.Close();
					}
				}

				if(xdCfg != null)
				{
					XmlNodeList nlElements = null;
					XmlNode xnElement = null;
					string strName = null;

					#region set working directory
					// Every region below follows one pattern. The element name comes from a
					// resource string, and the first element with that name is reused. Otherwise a
					// new element is appended under the document's last child node, which must
					// therefore be the root element. Settings behind a length check are written
					// only when non-empty; the others are always written.
					if(vOptions.WorkingDirectory != null)
					{
						if(vOptions.WorkingDirectory.Length > 0)
						{
							strName = VaultServiceAPISystem.GetResourceString("WorkingDirectory");
							nlElements = xdCfg.GetElementsByTagName(strName);
		
							if(nlElements.Count != 0)
							{
                                xnElement = nlElements.Item(0);
							}
							else
							{
								xnElement = xdCfg.CreateElement(strName);
								xdCfg.LastChild.AppendChild(xnElement);
							}

							xnElement.InnerText = vOptions.WorkingDirectory;
						}
					}
					#endregion set working directory

					#region set cache level
					strName = VaultServiceAPISystem.GetResourceString("CachingStrategy");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					// Non-string values are stored in their ToString form.
					xnElement.InnerText = vOptions.CacheLevel.ToString();
					#endregion set cache level
					
					#region set database cache buffer size
					strName = VaultServiceAPISystem.GetResourceString("DBBufferSizeKB");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					xnElement.InnerText = vOptions.DatabaseBufferSizeKB.ToString();
					#endregion set database cache buffer size
					
					#region set log level
					strName = VaultServiceAPISystem.GetResourceString("LogLevel");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					xnElement.InnerText = vOptions.LogLevelString;
					#endregion set log level

					#region set log archive location
					if(vOptions.LogArchive != null)
					{
						if(vOptions.LogArchive.Length > 0)
						{
							strName = VaultServiceAPISystem.GetResourceString("ArchiveLog");
							nlElements = xdCfg.GetElementsByTagName(strName);
		
							if(nlElements.Count != 0)
							{
                                xnElement = nlElements.Item(0);
							}
							else
							{
								xnElement = xdCfg.CreateElement(strName);
								xdCfg.LastChild.AppendChild(xnElement);
							}

							xnElement.InnerText = vOptions.LogArchive;
						}
					}
					#endregion set log archive location

					#region set overwrite log on startup
					strName = VaultServiceAPISystem.GetResourceString("OverWriteLog");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					xnElement.InnerText = vOptions.OverwriteLogOnStartup.ToString();
					#endregion set overwrite log on startup

					#region set log path
					if(vOptions.LogFilePath != null)
					{
						if(vOptions.LogFilePath.Length > 0)
						{
							strName = VaultServiceAPISystem.GetResourceString("LogFilePath");
							nlElements = xdCfg.GetElementsByTagName(strName);
		
							if(nlElements.Count != 0)
							{
                                xnElement = nlElements.Item(0);
							}
							else
							{
								xnElement = xdCfg.CreateElement(strName);
								xdCfg.LastChild.AppendChild(xnElement);
							}

							xnElement.InnerText = vOptions.LogFilePath;
						}
					}
					#endregion set log path

					#region set rev dns lookup 
					strName = VaultServiceAPISystem.GetResourceString("LogReverseDNSLookup");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					xnElement.InnerText = vOptions.LogReverseDNSLookup.ToString();
					#endregion set rev dns lookup

					#region set delay threshold
					strName = VaultServiceAPISystem.GetResourceString("DelayThreshold");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					xnElement.InnerText = vOptions.DelayThreshold.ToString();
					#endregion set delay threshold

					#region set delay duration
					strName = VaultServiceAPISystem.GetResourceString("DelayDurationSeconds");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					xnElement.InnerText = vOptions.DelaySecs.ToString();
					#endregion set delay duration

					#region set allow repositories list
					strName = VaultServiceAPISystem.GetResourceString("AllowRepositories");
					nlElements = xdCfg.GetElementsByTagName(strName);
		
					if(nlElements.Count != 0)
					{
                        xnElement = nlElements.Item(0);
					}
					else
					{
						xnElement = xdCfg.CreateElement(strName);
						xdCfg.LastChild.AppendChild(xnElement);
					}

					// A null ID collection is stored as *, an empty one as an empty string, and
					// otherwise the keys joined by commas.
					string strReposIDs = "*";
					if(vOptions.AllowedRepositoryIDs != null)
					{
						strReposIDs = string.Empty;

						if(vOptions.AllowedRepositoryIDs.Count > 0)
						{
							StringBuilder sbIDs = new StringBuilder();
							foreach(int nID in vOptions.AllowedRepositoryIDs.Keys)
							{
								sbIDs.Append(nID.ToString() + ",");
							}
							// Drops the trailing comma: keys 3 and 7 build "3,7," and are stored
							// as "3,7", in the order the collection enumerates its keys.
							strReposIDs = sbIDs.ToString(0, sbIDs.Length-1);
						}
					}

					xnElement.InnerText = strReposIDs;
					#endregion set allow repositories list

					// The file is saved only after every element is set, so a throw above leaves
					// the file on disk unchanged.
					xdCfg.Save(strConfigPath);

					ret = 0;
				}
			}
			catch(Exception e)
			{
				// The warning is logged only when the options carry a log file path; the exception
				// is rethrown either way.
				if(vOptions.LogFilePath != null)
				{
					if(vOptions.LogFilePath.Length > 0)
					{
						VaultLogManager lmLogger = VaultServiceAPISystem.GetVaultLogManager();
						if(null != lmLogger)
						{
							lmLogger.LogMessage(VaultLogEntryType.Warning, 
								System.String.Format(VaultServiceAPISystem.GetResourceString("VaultConfigReaderSetConfigSettingFailure"), e.Message));
						}
					}
				}

				throw;
			}
			
			return ret;
		}
	}
}
