using System;

namespace VaultLib
{
   /// <summary>
   /// Lock state of a checked-out file (the stored lock type).
   /// </summary>
   public enum VaultLockStatus
   {
      /// <summary>Not locked.</summary>
      NOTLOCKED = 0
   }
}
