using System;

namespace VaultLib
{
   /// <summary>
   /// An external source (e.g. a foreign repository) items were imported from.
   /// </summary>
   public class VaultExternalSource
   {
      /// <summary>The source's ID.</summary>
      public int ExternalID;
      /// <summary>The source's kind.</summary>
      public short ExternalType;
      /// <summary>Where the source is.</summary>
      public string Path;
      /// <summary>The user to connect as.</summary>
      public string Username;
      /// <summary>That user's password.</summary>
      public string Password;
      /// <summary>The user to impersonate.</summary>
      public string ImpersonatedUser;
      /// <summary>That user's password.</summary>
      public string ImpersonatedPassword;
   }
}
