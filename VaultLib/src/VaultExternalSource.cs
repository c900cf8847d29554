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

      /// <summary>The kind of external source a SourceSafe database is (the only kind the admin pages add).</summary>
      public const short SourceSafeType = 1;

      /// <summary>
      /// The display name of an external source kind.
      /// </summary>
      public static string GetName(short nExternalType)
      {
         return (nExternalType == SourceSafeType) ? "Visual SourceSafe" : string.Format("Unknown ({0})", nExternalType);
      }

      /// <summary>
      /// The short name of an external source kind, for column headers.
      /// </summary>
      public static string GetShortName(short nExternalType)
      {
         return (nExternalType == SourceSafeType) ? "VSS" : string.Format("Unknown ({0})", nExternalType);
      }
   }
}
