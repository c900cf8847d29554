/*
 * Reads and writes appSettings entries in the web.config file of a given server folder. Every call
 * loads the file afresh through GetWebConfigXDoc, finds the appSettings element, and matches its
 * direct add children by their key attribute. Writes change the loaded document in memory and save
 * it whole to the same path. Failures are logged through Helpers and rethrown.
 */
using System;
using System.Web.SessionState;

using System.Xml;
using System.IO;

using System.Web;
using System.Collections.Specialized;

namespace AlleNo
{
	/// <summary>
	/// Deals with all web config settings.
	/// </summary>
	public class WebConfigurator
	{
		public WebConfigurator()
		{
		}

		public static string GetWebConfigFullPath(String strServerPath)
		{
			return Path.Combine(strServerPath, "web.config");
		}

		public static XmlDocument GetWebConfigXDoc(HttpSessionState session, String strWebConfigFullPath)
		{
			XmlDocument xDoc = null;
			try
			{
				XmlTextReader xTextReader = new XmlTextReader(strWebConfigFullPath);
				// With no resolver, the reader does not fetch external DTDs or entities that the
				// file refers to.
				xTextReader.XmlResolver = null;
				xDoc = new XmlDocument();
				xDoc.Load(xTextReader);
				xTextReader.Close();
			}
			catch(Exception e)
			{
				Helpers.LogException("GetWebConfigXDoc -", e, 1);
				// The exception is logged at level 1 and rethrown unchanged, so on success the
				// returned document is never null.
				throw;
			}
			return xDoc;
		}

		public static XmlNode GetAppSettingNode(XmlDocument xDoc)
		{
			// The descendant search returns the first appSettings element anywhere in the
			// document, or null if there is none.
			return xDoc.SelectSingleNode("//appSettings");
		}

		public static XmlElement GetAppSettingChildElement(XmlNode xAppSetting, String strSection)
		{
			String strKey = strSection ?? String.Empty;
			// Only direct add children of this node are searched, so add elements under other
			// sections are not matched.
			foreach (XmlNode xNode in xAppSetting.SelectNodes("add[@key]"))
			{
				XmlElement xElem = xNode as XmlElement;
				// Key comparison is exact and case-sensitive, and the first matching element is
				// returned, so later elements with the same key are neither read nor updated.
				if (xElem != null && xElem.GetAttribute("key") == strKey)
				{
					return xElem;
				}
			}
			return null;
		}

		public static XmlElement GetAppSettingChildElement(XmlDocument xDoc, String strSection)
		{
			XmlElement xElem = null;

			XmlNode xAppSettings = GetAppSettingNode(xDoc);

			if (xAppSettings != null)
			{
				xElem = GetAppSettingChildElement(xAppSettings, strSection);
			}
			return xElem;
		}

		public static bool SetWebConfigSettings(HttpSessionState session, String strServerPath,
			NameValueCollection nvc)
		{
			// A null or empty collection counts as success without opening the file; otherwise
			// true is set only after the save succeeds.
			bool bRet = true;
			if (nvc != null) 
			{
				if (nvc.Count > 0)
				{
					bRet = false;
					String strWebConfig = GetWebConfigFullPath(strServerPath);
					XmlDocument xDoc = GetWebConfigXDoc(session, strWebConfig);
					if (xDoc != null )
					{
						XmlNode xAppSettings = GetAppSettingNode(xDoc);
						if (xAppSettings != null)
						{
							for (int i=0; i<nvc.Count; i++)
							{
								// For a key added several times, nvc[i] gives all of its values
								// joined by commas.
								String strSection = nvc.GetKey(i);
								// Values are stored as given; the XML writer escapes them on save.
								String strValue = nvc[i];

								try
								{
									XmlElement xChildElem = GetAppSettingChildElement(xAppSettings, strSection);
									if (xChildElem != null)
									{
										xChildElem.SetAttribute("value", strValue);
									}
									else
									{
										xChildElem = (XmlElement)xDoc.CreateElement("add");
										xChildElem.SetAttribute("key", strSection);
										xChildElem.SetAttribute("value", strValue);
										xAppSettings.AppendChild(xChildElem);
									}
								}
								catch(Exception e)
								{
									Helpers.LogException("SetWebConfigSettings -", e, 1);
									throw;
								}

							}
							try
							{
								// All edits are saved once after the loop, so an exception inside
								// the loop leaves the file on disk unchanged.
								xDoc.Save(strWebConfig);
								bRet = true;
							}
							catch(Exception e)
							{
								Helpers.LogException("SetWebConfigSettings -", e, 1);
								throw;
							}
						}
						else
						{
							// Web.config does not contain 'appSettings'.
							String strError = "Web.config does not contain 'appSettings'.";
							Helpers.LogErrorMessage(strError, 1);
							// A missing appSettings element is not created, so none of the given
							// entries are written.
							throw new Exception(strError);
						}
					}
				}
			}
			
			return bRet;
		}

		public static bool SetWebConfigSetting(HttpSessionState session, String strServerPath,
			String strSection, String strValue)
		{
			// Wraps the single pair so it goes through the same load, update and save path.
			NameValueCollection nvc = new NameValueCollection(1);
			nvc[strSection] = strValue;
			return SetWebConfigSettings(session, strServerPath, nvc);
		}

		public static String GetWebConfigSetting(HttpSessionState session, String strServerPath,
			String strSection)
		{
			String strValue = null;
			String strWebConfig = GetWebConfigFullPath(strServerPath);
			XmlDocument xDoc = GetWebConfigXDoc(session, strWebConfig);
			if (xDoc != null )
			{
				XmlNode xAppSettings = GetAppSettingNode(xDoc);
				if (xAppSettings != null)
				{
					try
					{
						XmlElement xChildElem = GetAppSettingChildElement(xAppSettings, strSection);
						if (xChildElem != null)
						{
							// Returns the value as stored, or null when the key is absent.
							strValue = xChildElem.GetAttribute("value");
						}
					}
					catch(Exception e)
					{
						Helpers.LogException("GetWebConfigSetting -", e, 1);
						throw;
					}
				}
				else
				{
					// Web.config does not contain 'appSettings'.
					String strError = "Web.config does not contain 'appSettings'.";
					Helpers.LogErrorMessage(strError, 1);
					// A missing appSettings element throws, whereas a missing key returns null.
					throw new Exception(strError);
				}
			}
			return strValue;
		}
	}
}
