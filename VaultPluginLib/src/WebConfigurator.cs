/*
 * Reads and writes appSettings entries in the web.config found in a given server folder, saving
 * changes back to the same path. Both the getter and the setter load the file, take the first
 * appSettings element at any depth, and look for an add element whose key matches exactly. Load
 * failures, lookup or save errors, and a missing appSettings element all surface as SoapException
 * server faults.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.Services.Protocols;

namespace VaultPluginLib
{
  public class WebConfigurator
  {
    public WebConfigurator()
    {
    }

    public static string GetWebConfigFullPath(string strServerPath)
    {
      return Path.Combine(strServerPath, "web.config");
    }

    public static XmlDocument GetWebConfigXDoc(string strWebConfigFullPath)
    {
      XmlDocument xDoc = null;
      try
      {
        XmlTextReader reader = new System.Xml.XmlTextReader(strWebConfigFullPath);
        // With no resolver on either the reader or the document, external DTDs and entities are
        // not fetched during loading.
        reader.XmlResolver = null;
        xDoc = new XmlDocument();
        xDoc.XmlResolver = null;
        xDoc.Load(reader);
        reader.Close();
      }
      catch (Exception ex)
      {
        // Any load failure, including a missing file, becomes a SOAP server fault carrying the
        // original message.
        throw new SoapException(ex.Message, SoapException.ServerFaultCode);
      }

      return xDoc;
    }

    public static XmlNode GetWorkingFolderAssociationsNode(XmlDocument xDoc)
    {
      // The "//" path finds the first matching element at any depth, not only directly under
      // configuration.
      return xDoc.SelectSingleNode("//WorkingFolderAssociations");
    }

    public static XmlNode GetConfigurationNode(XmlDocument xDoc)
    {
      return xDoc.SelectSingleNode("//configuration");
    }

    public static XmlNode GetAppSettingNode(XmlDocument xDoc)
    {
      return xDoc.SelectSingleNode("//appSettings");
    }

    public static XmlElement GetAppSettingChildElement(XmlNode xAppSetting, string strSection)
    {
      foreach (XmlNode xNode in xAppSetting.SelectNodes("add"))
      {
        XmlElement xElement = xNode as XmlElement;
        // The key comparison is exact and case-sensitive. With duplicate keys, the first add
        // element wins.
        if (xElement != null && xElement.HasAttribute("key") && xElement.GetAttribute("key") == strSection)
        {
          return xElement;
        }
      }

      return null;
    }

    public static XmlElement GetAppSettingChildElement(XmlDocument xDoc, string strSection)
    {
      XmlElement xFoundSection = null;

      XmlNode xAppSetting = GetAppSettingNode(xDoc);
      if (xAppSetting != null)
      {
        xFoundSection = GetAppSettingChildElement(xAppSetting, strSection);
      }

      return xFoundSection;
    }

    public static bool SetWebConfigSetting(string strServerPath, string strSection, string strValue)
    {
      bool bResult = false;

      string strWebConfigFullPath = GetWebConfigFullPath(strServerPath);

      XmlDocument xDoc = GetWebConfigXDoc(strWebConfigFullPath);
      if (xDoc != null)
      {
        XmlNode xAppSettings = GetAppSettingNode(xDoc);
        if (xAppSettings != null)
        {
          try
          {
            XmlElement xSection = GetAppSettingChildElement(xAppSettings, strSection);
            if (xSection != null)
            {
              // The value is stored as given; the XML writer escapes it, so "a&b" reads back as "a&b".
              xSection.SetAttribute("value", strValue);
            }
            else
            {
              // A key that is not present becomes a new add element appended at the end of
              // appSettings.
              xSection = xDoc.CreateElement("add");

              xSection.SetAttribute("key", strSection);
              xSection.SetAttribute("value", strValue);

              xAppSettings.AppendChild(xSection);
            }

            // The whole document is written back over the file it was read from.
            xDoc.Save(strWebConfigFullPath);
            bResult = true;
          }
          catch (Exception ex)
          {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
          }
        }
        else
        {
          string strMsg = "Web.config does not contain 'appSettings'.";
          throw new SoapException(strMsg, SoapException.ServerFaultCode);
        }
      }

      return bResult;
    }

    public static string GetWebConfigSetting(string strServerPath, string strSection)
    {
      string strResult = null;

      string strWebConfigFullPath = GetWebConfigFullPath(strServerPath);

      XmlDocument xDoc = GetWebConfigXDoc(strWebConfigFullPath);
      if (xDoc != null)
      {
        XmlNode xAppSettings = GetAppSettingNode(xDoc);
        if (xAppSettings != null)
        {
          try
          {
            XmlElement xSection = GetAppSettingChildElement(xAppSettings, strSection);
            if (xSection != null)
            {
              // A matching element without a value attribute yields an empty string, and a missing
              // key leaves the result null.
              strResult = xSection.GetAttribute("value");
            }
          }
          catch (Exception ex)
          {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
          }
        }
        else
        {
          string strMsg = "Web.config does not contain 'appSettings'.";
          throw new SoapException(strMsg, SoapException.ServerFaultCode);
        }
      }

      return strResult;

    }
  }
}
