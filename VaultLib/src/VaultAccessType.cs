using System;

namespace VaultLib
{
   /// <summary>
   /// Where an access setting comes from.
   /// </summary>
   public enum VaultAccessType
   {
      /// <summary>The repository's default.</summary>
      ByDefault = 0,
      /// <summary>Set for the user.</summary>
      ByUser = 1,
      /// <summary>Allowed for the user.</summary>
      AllowedByUser = ByUser,
      /// <summary>Allowed through a group.</summary>
      AllowedByGroup = 2,
      /// <summary>The user is an administrator.</summary>
      GlobalAdmin = 3
   }
}
