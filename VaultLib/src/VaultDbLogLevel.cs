using System;

namespace VaultLib
{
   /// <summary>
   /// Log levels of the data layer.
   /// </summary>
   public enum VaultDbLogLevel
   {
      /// <summary>Log the entry and exit of every data function.</summary>
      VAULT_DBLOGLEVEL_FUNCTION = 1
   }
}
