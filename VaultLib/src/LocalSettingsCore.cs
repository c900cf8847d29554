using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VaultLib
{
   /// <summary>
   /// The client's settings on this machine: named string values in an XML file for the
   /// current user, roaming (User) or kept on this machine (UserLocal). Init chooses the
   /// scope; every Set writes the file at once.
   /// </summary>
   public class LocalSettingsCore
   {
      /// <summary>
      /// Which of the user's settings files is in use.
      /// </summary>
      public enum LocalSettingsScope
      {
         /// <summary>The roaming settings (application data).</summary>
         User = 0,
         /// <summary>The settings of this machine only (local application data).</summary>
         UserLocal = 1
      }

      /// <summary>
      /// The name of the settings file in the scope's folder.
      /// </summary>
      public const string SETTINGS_FILENAME = "LocalSettings.xml";

      private static readonly object _lock = new object();
      private static LocalSettingsScope _scope = LocalSettingsScope.User;
      private static Dictionary<string, string> _values = null;

      protected LocalSettingsCore()
      {
      }

      /// <summary>
      /// The scope chosen by the last Init.
      /// </summary>
      public static LocalSettingsScope CurrentScope
      {
         get { return _scope; }
      }

      /// <summary>
      /// Chooses the scope and reads its settings file (none yet: no values).
      /// </summary>
      public static void Init(LocalSettingsScope scope)
      {
         lock (_lock)
         {
            _scope = scope;
            _values = Load(SettingsFilePath(scope));
         }
      }

      /// <summary>
      /// The settings file of a scope: DorlaRen/Vault/LocalSettings.xml under the user's
      /// application data (User) or local application data (UserLocal).
      /// </summary>
      public static string SettingsFilePath(LocalSettingsScope scope)
      {
         string strBase = Environment.GetFolderPath(scope == LocalSettingsScope.UserLocal ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.ApplicationData);
         return Path.Combine(Path.Combine(Path.Combine(strBase, "DorlaRen"), "Vault"), SETTINGS_FILENAME);
      }

      /// <summary>
      /// True when the current scope has a value for strKey.
      /// </summary>
      public static bool KeyExists(string strKey)
      {
         lock (_lock)
         {
            return Values.ContainsKey(strKey);
         }
      }

      /// <summary>
      /// The stored value of strKey, or null when there is none.
      /// </summary>
      protected static string GetValue(string strKey)
      {
         lock (_lock)
         {
            string strValue;
            return Values.TryGetValue(strKey, out strValue) ? strValue : null;
         }
      }

      /// <summary>
      /// Stores strValue for strKey and writes the settings file.
      /// </summary>
      protected static void SetValue(string strKey, string strValue)
      {
         lock (_lock)
         {
            Values[strKey] = (strValue != null) ? strValue : string.Empty;
            Save(SettingsFilePath(_scope), _values);
         }
      }

      private static Dictionary<string, string> Values
      {
         get
         {
            if (_values == null)
            {
               _values = Load(SettingsFilePath(_scope));
            }
            return _values;
         }
      }

      private static Dictionary<string, string> Load(string strPath)
      {
         Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
         if (File.Exists(strPath))
         {
            XmlDocument doc = new XmlDocument();
            doc.Load(strPath);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("setting"))
            {
               values[e.GetAttribute("name")] = e.InnerText;
            }
         }
         return values;
      }

      private static void Save(string strPath, Dictionary<string, string> values)
      {
         Directory.CreateDirectory(Path.GetDirectoryName(strPath));
         XmlDocument doc = new XmlDocument();
         XmlElement root = doc.CreateElement("settings");
         doc.AppendChild(root);
         foreach (KeyValuePair<string, string> kv in values)
         {
            XmlElement e = doc.CreateElement("setting");
            e.SetAttribute("name", kv.Key);
            e.InnerText = kv.Value;
            root.AppendChild(e);
         }
         string strTemp = strPath + ".tmp";
         doc.Save(strTemp);
         if (File.Exists(strPath))
         {
            File.Delete(strPath);
         }
         File.Move(strTemp, strPath);
      }
   }
}
