using System;

namespace VaultLib
{
   /// <summary>
   /// Result of a repository lock request (stored procedure return value).
   /// </summary>
   public enum VaultDbLockStatus
   {
      /// <summary>The lock was granted at once.</summary>
      VAULT_DBLOCK_GRANTED_IMMEDIATE = 0,
      /// <summary>The lock was granted after waiting.</summary>
      VAULT_DBLOCK_GRANTED_AFTER_WAIT = 1,
      /// <summary>The lock was not granted in time.</summary>
      VAULT_DBLOCK_TIMEDOUT = -1,
      /// <summary>The lock request was cancelled.</summary>
      VAULT_DBLOCK_CANCELLED = -2,
      /// <summary>The request was chosen as deadlock victim.</summary>
      VAULT_DBLOCK_DEADLOCK_VICTIM = -3,
      /// <summary>A parameter was not valid.</summary>
      VAULT_DBLOCK_INVALIDPARAM = -999
   }
}
