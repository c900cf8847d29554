using System;

namespace VaultLib
{
   /// <summary>
   /// End-of-line setting stored with a file version.
   /// </summary>
   public enum VaultFileEOLStatus
   {
      /// <summary>No end-of-line conversion.</summary>
      VAULT_EOLSTATUS_NONE = 0
   }
}
