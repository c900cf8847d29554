/*
 * Keeps per-repository client settings (login name, SSL flag, an encrypted auto-login password and
 * an offline flag) in one XML file, loaded once into a shared static XmlDocument when the type is
 * first used. Each public method wraps that document in a fresh RepositoryData, which finds the
 * Repository element whose ID matches the GUID and copies its attributes into read-only fields
 * when it is built. Setters change the element through the same object, creating it under the
 * ProjectSettings root if it is absent, and then write the whole document back to disk. Because
 * the fields are copied at construction, a RepositoryData's properties do not reflect writes made
 * after it was built.
 */
using System;
using System.IO;
using System.Xml;

namespace ValroNia.VaultVsipClient
{
  internal class RepositorySettings
  {
    private const string FILE_NAME = "VsipClientProjectSettings.xml";
    private const string VSIP_SCC_CLIENT_DIR = "VsipSccClient";
    private const string VERSION_ATTR = "Version";
    private const string SCHEMA_VERSION = "1";
    private const string ROOT_NODE = "ProjectSettings";

    /// <summary>
    /// The path is fixed for the process: VsipClientProjectSettings.xml inside a VsipSccClient
    /// folder under the user's local data folder.
    /// </summary>
    private static readonly string _settingsFile;

    /// <summary>
    /// This is the only in-memory copy of the settings: every read goes through it, and Save writes
    /// all of it, so changes made to the file by others after loading are overwritten on the next
    /// save.
    /// </summary>
    private static XmlDocument _doc;

    static RepositorySettings()
    {
      _settingsFile = Path.Combine(Path.Combine(VaultLib.Misc.GetUserFolderInLocalDataDir(), VSIP_SCC_CLIENT_DIR), FILE_NAME);

      // This runs once before first use. An exception here, such as malformed XML in an existing
      // file, leaves the type unusable for the rest of the process, because later accesses throw
      // TypeInitializationException.
      if (!File.Exists(_settingsFile))
      {
        CreateBlankSettingsFile();
      }
      else
      {
        LoadSettings();
      }
    }

    private static void CreateBlankSettingsFile()
    {
      // It is only called when the file is absent. The directory is created first because
      // XmlDocument.Save does not create missing folders.
      VsipUtility.Assert(!File.Exists(_settingsFile));
      string dir = Path.GetDirectoryName(_settingsFile);
      if (!Directory.Exists(dir))
      {
        Directory.CreateDirectory(dir);
      }

      _doc = new XmlDocument();
      // A blank file is just the root element carrying Version="1"; Repository elements are
      // appended to it later.
      _doc.LoadXml("<" + ROOT_NODE + "/>");
      XmlAttribute att = _doc.CreateAttribute(VERSION_ATTR);
      att.Value = SCHEMA_VERSION;
      _doc.DocumentElement.Attributes.Append(att);
      _doc.Save(_settingsFile);
    }

    private static void LoadSettings()
    {
      _doc = new XmlDocument();
      _doc.Load(_settingsFile);
    }

    private static void Save()
    {
      _doc.Save(_settingsFile);
    }

    public static bool IsOffline(Guid repGuid)
    {
      // A GUID with no saved element reads as not offline.
      RepositoryData data = new RepositoryData(_doc, repGuid);
      return data.Offline;
    }

    public static bool AutoLogin(Guid repGuid)
    {
      string username;
      string password;
      bool ssl;
      // The credentials are discarded, so only the auto-login flag is returned.
      return AutoLogin(repGuid, out username, out password, out ssl);

    }

    public static bool AutoLogin(Guid repGuid, out string username, out string password, out bool ssl)
    {
      RepositoryData data = new RepositoryData(_doc, repGuid);
      // The username and SSL flag come back whether or not auto-login is on; only the password is
      // withheld.
      if (!data.AutoLogin)
      {
        username = data.UserName;
        password = null;
        ssl = data.UseSSL;
        return false;
      }

      username = data.UserName;
      // Password yields null if decryption throws, so a true result can still carry a null
      // password.
      password = data.Password;
      ssl = data.UseSSL;
      return true;

    }

    public static void RemoveAutoLogin(Guid repGuid)
    {
      RepositoryData data = new RepositoryData(_doc, repGuid);
      data.SaveLoginInfo(false, null, null, false, false);
      Save();
    }

    public static void SaveLoginNameAndSSL(Guid repGuid, string username, bool ssl)
    {
      RepositoryData data = new RepositoryData(_doc, repGuid);
      data.SaveLoginInfo(false, username, null, ssl, false);
      Save();
    }

    public static void SetAutoLogin(Guid repGuid, string username, string password, bool ssl)
    {
      RepositoryData data = new RepositoryData(_doc, repGuid);
      data.SaveLoginInfo(true, username, password, ssl, false);
      Save();
    }

    public static void SaveOfflineSetting(Guid repGuid, bool offline)
    {
      RepositoryData data = new RepositoryData(_doc, repGuid);
      data.SaveOfflineSetting(offline);
      Save();
    }

    /// <summary>
    /// This is the base for wrappers of one XML element. Subclasses must set _node before any
    /// helper is called, and booleans are stored as the strings "1" and "0".
    /// </summary>
    private class ObjectData
    {
      protected const string TRUE = "1";
      protected const string FALSE = "0";

      protected const string ID_ATTR = "ID";

      protected XmlNode _node;
      protected readonly XmlDocument _doc;

      public ObjectData(XmlDocument doc)
      {
        _doc = doc;
      }

      protected string GetAttributeValue(string attname)
      {
        string val = String.Empty;

        // A missing attribute reads as String.Empty, which callers treat as unset.
        XmlAttribute att = _node.Attributes[attname];
        if (att != null)
        {
          val = att.Value;
        }
        return val;
      }

      protected void RemoveAttribute(string attname)
      {
        XmlAttribute att = _node.Attributes[attname];
        if (att != null)
        {
          _node.Attributes.Remove(att);
        }
      }

      protected void SetAttribute(string attname, string value)
      {
        XmlAttribute att = _node.Attributes[attname];
        if (att == null)
        {
          // A new attribute has to be created by the owning document before it can be appended.
          att = _doc.CreateAttribute(attname);
          att.Value = value;
          _node.Attributes.Append(att);
          return;
        }

        att.Value = value;
      }

    }

    private class RepositoryData : ObjectData
    {
      private const string REPOSITORY_NODE = "Repository";
      private const string AUTOLOGIN = "AutoLogin";
      private const string PASSWORD = "Pwd";
      private const string USERNAME = "User";
      private const string SSL = "SSL";
      private const string OFFLINE = "Offline";

      /// <summary>
      /// One shared instance encrypts the password when it is written and decrypts it when it is
      /// read.
      /// </summary>
      private static readonly VaultLib.VaultCrypto _crypt = new VaultLib.VaultCrypto("<CRYPTO_IV_PLACEHOLDER>", "<CRYPTO_KEY_PLACEHOLDER>");


      private readonly string _username;
      private readonly string _encpassword;
      private readonly bool _autoLogin;
      private readonly bool _ssl;
      private readonly bool _offline;
      private Guid _repGuid;

      public bool AutoLogin
      {
        get
        {
          return _autoLogin;
        }
      }

      public string UserName
      {
        get { return _username; }
      }

      public string Password
      {
        get
        {
          try
          {
            return _crypt.Decrypt(_encpassword);
          }
          catch
          {
            return null;
          }
        }
      }

      public bool UseSSL
      {
        get { return _ssl; }
      }

      public bool Offline
      {
        get { return _offline; }
      }


      public RepositoryData(XmlDocument doc, Guid repGuid)
        : base(doc)
      {
        _repGuid = repGuid;
        // The element is matched by exact string on ID. Both here and where IDs are written, the
        // GUID is formatted with Guid.ToString() (lowercase, hyphenated), so an ID stored in
        // another format would not be found.
        _node = doc.SelectSingleNode("/" + ROOT_NODE + "/" + REPOSITORY_NODE + @"[@ID='" + _repGuid + "']");
        // When there is no element, every field keeps its default: no auto-login, null user, and
        // SSL and offline both false.
        if (_node == null)
        {
          _autoLogin = false;
          return;
        }

        string str = GetAttributeValue(AUTOLOGIN);
        // Any non-empty AutoLogin value turns auto-login on, not only "1"; the encrypted password
        // is read only in that case.
        if (str != string.Empty)
        {
          _autoLogin = true;
          _encpassword = GetAttributeValue(PASSWORD);
        }

        _username = GetAttributeValue(USERNAME);
        
        str = GetAttributeValue(SSL);
        // Only the exact string "1" counts as true; a missing or different value gives false.
        _ssl = ( str == TRUE );

        str = GetAttributeValue(OFFLINE);
        _offline = (str == TRUE);
      }

      /// <summary>
      /// ID, SSL, User and Offline are always rewritten. With autologin off, AutoLogin and Pwd are
      /// removed, so no stored password remains.
      /// </summary>
      public void CreatAutoLoginAttributes(bool autologin, string username, string password, bool ssl, bool offline)
      {
        SetAttribute(ID_ATTR, _repGuid.ToString());

        if (autologin)
        {
          SetAttribute(AUTOLOGIN, TRUE);
          SetAttribute(PASSWORD, _crypt.Encrypt(password));
        }
        else
        {
          RemoveAttribute(AUTOLOGIN);
          RemoveAttribute(PASSWORD);
        }

        SetAttribute(SSL, ssl ? TRUE : FALSE);
        SetAttribute(USERNAME, username);
        SetAttribute(OFFLINE, offline ? TRUE : FALSE);
      }

      /// <summary>
      /// Every public caller passes false for offline, so any login save also writes Offline="0".
      /// </summary>
      public void SaveLoginInfo(bool autologin, string username, string password, bool ssl, bool offline)
      {
        if (_node == null)
        {
          // The new element is filled in before it is appended to the root. _node is kept so that
          // later calls on this object update the element instead of adding a second one.
          _node = _doc.CreateNode(XmlNodeType.Element, REPOSITORY_NODE, string.Empty);
          CreatAutoLoginAttributes(autologin, username, password, ssl, offline);
          _doc.DocumentElement.AppendChild(_node);
        }
        else
        {
          CreatAutoLoginAttributes(autologin, username, password, ssl, offline);
        }
      }

      public void SaveOfflineSetting(bool offline)
      {
        // Only ID and Offline are touched, so login attributes on an existing element keep their
        // values.
        if (_node == null)
        {
          _node = _doc.CreateNode(XmlNodeType.Element, REPOSITORY_NODE, string.Empty);
          SetAttribute(ID_ATTR, _repGuid.ToString());
          SetAttribute(OFFLINE, offline ? TRUE : FALSE);
          _doc.DocumentElement.AppendChild(_node);
        }
        else
        {
          SetAttribute(ID_ATTR, _repGuid.ToString());
          SetAttribute(OFFLINE, offline ? TRUE : FALSE);
        }
      }
    }
  }
}
