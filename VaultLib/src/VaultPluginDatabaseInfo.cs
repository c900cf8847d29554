using System;

namespace VaultLib
{
   /// <summary>
   /// A plugin registered with the server: its name, callback URL, events and state, and which table holds it.
   /// </summary>
   public class VaultPluginDatabaseInfo
   {
      /// <summary>Where a plugin's record is kept.</summary>
      public enum DatabaseOrigins
      {
         /// <summary>In the master database (server-wide plugins).</summary>
         DatabaseMasterTable = 0,
         /// <summary>In the repository database (repository plugins).</summary>
         DatabaseProjectTable = 1,
         /// <summary>The admin pages' names: a Vault (master table) plugin, a Fortress (Dragnet database) plugin.</summary>
         Vault = DatabaseMasterTable,
         Dragnet = DatabaseProjectTable
      }

      /// <summary>
      /// The origin a page names (by Vault or Dragnet, as DatabaseOrigins.ToString gives them, or
      /// by number); any other name is the Dragnet origin, as the plugin pages treat it.
      /// </summary>
      public static DatabaseOrigins GetDatabaseOrigin(string strOrigin)
      {
         if (strOrigin != null)
         {
            string str = strOrigin.Trim();
            if (string.Compare(str, "Vault", true) == 0 || string.Compare(str, "DatabaseMasterTable", true) == 0 || str == "0")
               return DatabaseOrigins.Vault;
         }
         return DatabaseOrigins.Dragnet;
      }

      /// <summary>
      /// The text the admin pages show for an origin.
      /// </summary>
      public static string GetDatabaseOriginDes(DatabaseOrigins dbo)
      {
         return (dbo == DatabaseOrigins.Vault) ? Brander.ShortProductName : Brander.GetProductName(Brander.Mode.Fortress);
      }

      /// <summary>
      /// A plugin as the admin page enters it: its URL hash is the MD5 of the lower-case URL, as the
      /// database stores it.
      /// </summary>
      public VaultPluginDatabaseInfo(DatabaseOrigins dbo, string strURL, string strName, ulong nRegisteredEventMask, bool bActive)
         : this(dbo, Misc.GetStringMD5HashCode(strURL.ToLower()), strName, strURL, nRegisteredEventMask, bActive)
      {
      }

      /// <summary>URLHash as Base64 text (for a page's hidden field).</summary>
      public string URLHashBase64
      {
         get { return (URLHash == null) ? string.Empty : System.Convert.ToBase64String(URLHash); }
      }
      /// <summary>An empty VaultPluginDatabaseInfo, for the XML serializer (the type travels over SOAP).</summary>
      public VaultPluginDatabaseInfo()
      {
      }
      /// <summary>A plugin record.</summary>
      public VaultPluginDatabaseInfo(DatabaseOrigins dbo, byte[] bufURLHash, string strName, string strURL, ulong nRegisteredEventMask, bool bActive)
      {
         DatabaseOrigin = dbo;
         URLHash = bufURLHash;
         Name = strName;
         URL = strURL;
         RegisteredEventMask = nRegisteredEventMask;
         Active = bActive;
      }
      /// <summary>Which table holds the record.</summary>
      public DatabaseOrigins DatabaseOrigin;
      /// <summary>The MD5 hash of the lower-case callback URL.</summary>
      public byte[] URLHash;
      /// <summary>The plugin's name.</summary>
      public string Name;
      /// <summary>Its callback URL.</summary>
      public string URL;
      /// <summary>The events it is called for.</summary>
      public ulong RegisteredEventMask;
      /// <summary>Whether it is called.</summary>
      public bool Active;
   }
}
