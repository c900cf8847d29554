using System;

namespace VaultLib
{
   /// <summary>
   /// Kind of repository lock.
   /// </summary>
   public enum VaultDbLockType
   {
      /// <summary>A normal (exclusive) lock.</summary>
      VAULT_DBLOCKTYPE_NORMAL = 0
   }
}
