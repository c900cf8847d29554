/*
 * Exercises WebConfigurator's reading and writing of appSettings keys in a web.config inside a
 * fresh temporary folder for each test instance. The constructor creates that folder and Dispose
 * removes it with its contents. Each test writes raw XML through WriteConfig and calls
 * SetWebConfigSetting and GetWebConfigSetting by folder. It then reloads the file with XmlDocument
 * to check the file's shape.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using VaultPluginLib;
using Xunit;

namespace VaultPluginLib.Tests
{
  public class WebConfiguratorTests : IDisposable
  {
    /// <summary>
    /// A GUID in the folder name keeps test instances from sharing or deleting each other's files.
    /// </summary>
    readonly string _strDir = Path.Combine(Path.GetTempPath(), "webcfg-" + Guid.NewGuid().ToString("N"));

    public WebConfiguratorTests()
    {
      Directory.CreateDirectory(_strDir);
    }

    public void Dispose()
    {
      Directory.Delete(_strDir, true);
    }

    void WriteConfig(string strXml)
    {
      // GetWebConfigFullPath gives the file location inside the folder, so the test writes exactly
      // where the code under test reads.
      File.WriteAllText(WebConfigurator.GetWebConfigFullPath(_strDir), strXml);
    }

    [Fact]
    public void SetWebConfigSetting_UpdatesOrAppendsKeys_AndGetReadsThemBack()
    {
      WriteConfig("<configuration><appSettings><add key=\"a\" value=\"1\"/></appSettings><system.web/></configuration>");

      Assert.True(WebConfigurator.SetWebConfigSetting(_strDir, "a", "2"));
      // The ampersand has to be escaped on write; reading it back unchanged shows it was stored as
      // text and not as markup.
      Assert.True(WebConfigurator.SetWebConfigSetting(_strDir, "b", "x&y"));

      Assert.Equal("2", WebConfigurator.GetWebConfigSetting(_strDir, "a"));
      // Values are read back as given.
      Assert.Equal("x&y", WebConfigurator.GetWebConfigSetting(_strDir, "b"));
      // Key lookup is case-sensitive: "A" does not find "a", and the result is null.
      Assert.Null(WebConfigurator.GetWebConfigSetting(_strDir, "A"));

      XmlDocument xDoc = new XmlDocument();
      xDoc.Load(WebConfigurator.GetWebConfigFullPath(_strDir));
      // "a" was changed in place and "b" was appended after it, so there are exactly two entries
      // and the new one is last.
      Assert.Equal(2, xDoc.SelectNodes("/configuration/appSettings/add").Count);
      Assert.Equal("b", ((XmlElement)xDoc.SelectSingleNode("/configuration/appSettings").LastChild).GetAttribute("key"));
    }

    [Fact]
    public void SetWebConfigSetting_LeavesTheSameKeyInAnotherSectionAlone()
    {
      // The add element under "other" carries the same key, but only appSettings is changed, so
      // its value 0 stays.
      WriteConfig("<configuration><other><add key=\"a\" value=\"0\"/></other><appSettings><add key=\"a\" value=\"1\"/></appSettings></configuration>");

      Assert.True(WebConfigurator.SetWebConfigSetting(_strDir, "a", "2"));

      Assert.Equal("2", WebConfigurator.GetWebConfigSetting(_strDir, "a"));
      XmlDocument xDoc = new XmlDocument();
      xDoc.Load(WebConfigurator.GetWebConfigFullPath(_strDir));
      Assert.Equal("0", ((XmlElement)xDoc.SelectSingleNode("/configuration/other/add")).GetAttribute("value"));
    }

    [Fact]
    public void MissingAppSettingsOrFile_IsAServerFault()
    {
      WriteConfig("<configuration><system.web/></configuration>");
      // Without an appSettings section both calls throw SoapException instead of returning false
      // or null, and so does a folder with no config file.
      Assert.Throws<SoapException>(() => WebConfigurator.SetWebConfigSetting(_strDir, "a", "1"));
      Assert.Throws<SoapException>(() => WebConfigurator.GetWebConfigSetting(_strDir, "a"));
      Assert.Throws<SoapException>(() => WebConfigurator.GetWebConfigSetting(Path.Combine(_strDir, "none"), "a"));
    }
  }
}
