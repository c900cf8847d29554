using System;

namespace VaultLib
{
   /// <summary>
   /// Object types as the clients see them.
   /// </summary>
   public enum VaultObjectType
   {
      /// <summary>A folder.</summary>
      VAULT_OBJ_FOLDER = 1,
      /// <summary>A file.</summary>
      VAULT_OBJ_FILE = 2
   }
}
