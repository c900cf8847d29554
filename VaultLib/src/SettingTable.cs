using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace VaultLib
{
   /// <summary>
   /// Named values of a window or control, grouped by section, that travel as one string
   /// (GetSettingString) through the local settings. Each value is kept as "Section.Key";
   /// a table's string can itself be stored as a value of another table.
   /// </summary>
   public class SettingTable
   {
      /// <summary>
      /// Separates two entries in the setting string; the name is separated from its value by '='.
      /// </summary>
      private const char ENTRY_SEPARATOR = ';';
      private const char VALUE_SEPARATOR = '=';
      private const char ESCAPE = '\\';

      /// <summary>
      /// Values by "Section.Key", in the order they were first set.
      /// </summary>
      private Dictionary<string, string> _values = new Dictionary<string, string>();
      private List<string> _names = new List<string>();

      /// <summary>
      /// An empty table.
      /// </summary>
      public SettingTable()
      {
      }

      /// <summary>
      /// The table saved by GetSettingString; null or "" gives an empty table.
      /// </summary>
      public SettingTable(string settingString)
      {
         if (string.IsNullOrEmpty(settingString))
         {
            return;
         }
         StringBuilder sbName = new StringBuilder();
         StringBuilder sbValue = new StringBuilder();
         bool bInValue = false;
         for (int i = 0; i < settingString.Length; i++)
         {
            char c = settingString[i];
            if (c == ESCAPE && i + 1 < settingString.Length)
            {
               i++;
               (bInValue ? sbValue : sbName).Append(settingString[i]);
            }
            else if (c == VALUE_SEPARATOR && !bInValue)
            {
               bInValue = true;
            }
            else if (c == ENTRY_SEPARATOR)
            {
               if (bInValue)
               {
                  Set(sbName.ToString(), sbValue.ToString());
               }
               sbName.Length = 0;
               sbValue.Length = 0;
               bInValue = false;
            }
            else
            {
               (bInValue ? sbValue : sbName).Append(c);
            }
         }
         if (bInValue)
         {
            Set(sbName.ToString(), sbValue.ToString());
         }
      }

      /// <summary>
      /// All entries as "Section.Key=Value;" in the order they were first set; '\', ';' and '='
      /// inside names and values are escaped with '\'.
      /// </summary>
      public string GetSettingString()
      {
         StringBuilder sb = new StringBuilder();
         foreach (string strName in _names)
         {
            Escape(sb, strName);
            sb.Append(VALUE_SEPARATOR);
            Escape(sb, _values[strName]);
            sb.Append(ENTRY_SEPARATOR);
         }
         return sb.ToString();
      }

      /// <summary>
      /// Sets a string value; null is kept as "".
      /// </summary>
      public void SetString(string section, string key, string value)
      {
         Set(section + "." + key, value ?? string.Empty);
      }

      /// <summary>
      /// The string value, or null when the table holds none.
      /// </summary>
      public string GetString(string section, string key)
      {
         string strValue;
         return _values.TryGetValue(section + "." + key, out strValue) ? strValue : null;
      }

      /// <summary>
      /// Sets an integer value.
      /// </summary>
      public void SetInt(string section, string key, int value)
      {
         SetString(section, key, value.ToString(CultureInfo.InvariantCulture));
      }

      /// <summary>
      /// The integer value; throws when the table holds none or it is not a number.
      /// </summary>
      public int GetInt(string section, string key)
      {
         return int.Parse(GetString(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// Sets a boolean value.
      /// </summary>
      public void SetBool(string section, string key, bool value)
      {
         SetString(section, key, value.ToString());
      }

      /// <summary>
      /// The boolean value; throws when the table holds none or it is not "True"/"False".
      /// </summary>
      public bool GetBool(string section, string key)
      {
         return bool.Parse(GetString(section, key));
      }

      /// <summary>
      /// The boolean value, or bDefault when the table holds none or it is not "True"/"False".
      /// </summary>
      public bool GetBool(string section, string key, bool bDefault)
      {
         bool bRet;
         string strValue = GetString(section, key);
         return (strValue != null && bool.TryParse(strValue, out bRet)) ? bRet : bDefault;
      }

      private void Set(string strName, string strValue)
      {
         if (!_values.ContainsKey(strName))
         {
            _names.Add(strName);
         }
         _values[strName] = strValue;
      }

      private static void Escape(StringBuilder sb, string str)
      {
         foreach (char c in str)
         {
            if (c == ESCAPE || c == ENTRY_SEPARATOR || c == VALUE_SEPARATOR)
            {
               sb.Append(ESCAPE);
            }
            sb.Append(c);
         }
      }

      /// <summary>
      /// location moved so that a window of size placed there lies on the screen nearest to it
      /// (within its working area, top-left corner first when the window is larger), so that a
      /// position saved on a monitor that is gone still opens on screen.
      /// </summary>
      public static System.Drawing.Point EnsureOnDesktop(System.Drawing.Point location, System.Drawing.Size size)
      {
         System.Drawing.Rectangle rcArea = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(location, size)).WorkingArea;
         int nX = Math.Max(rcArea.Left, Math.Min(location.X, rcArea.Right - size.Width));
         int nY = Math.Max(rcArea.Top, Math.Min(location.Y, rcArea.Bottom - size.Height));
         return new System.Drawing.Point(nX, nY);
      }
   }
}
