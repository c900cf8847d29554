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
         DatabaseProjectTable = 1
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
