using System;

namespace VaultLib
{
   /// <summary>
   /// How a user is authenticated (stored in the user table).
   /// </summary>
   public enum UserAuthType
   {
      /// <summary>By the server's own password.</summary>
      AuthVault = 0,
      /// <summary>By Windows (domain) authentication.</summary>
      AuthWindows = 1,
      /// <summary>By the user's domain.</summary>
      Domain = AuthWindows
   }
}
