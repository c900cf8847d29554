using System;

namespace VaultLib
{
   /// <summary>
   /// Limits of the history and label views.
   /// </summary>
   public enum VaultViewConstants
   {
      /// <summary>Longest path string sent to the view procedures.</summary>
      VAULT_MAX_STRING_LEN = 1024
   }
}
