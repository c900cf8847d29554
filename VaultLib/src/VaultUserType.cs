using System;

namespace VaultLib
{
   /// <summary>
   /// Kind of user account (stored in the user table).
   /// </summary>
   public enum VaultUserType
   {
      /// <summary>A user of the full clients.</summary>
      FullClientUser = 0,
      /// <summary>A WebDAV-only user.</summary>
      WEBDAV = 1,
      /// <summary>A user from an external system.</summary>
      ExternalUser = 2
   }
}
