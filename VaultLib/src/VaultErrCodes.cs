using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes of the file and lock operations of the server's SQL data layer.
   /// </summary>
   public sealed class VaultErrCodes
   {
      /// <summary>The operation succeeded.</summary>
      public const int VAULT_OK = 0;
      /// <summary>The operation succeeded (COM-style name).</summary>
      public const int S_Ok = VAULT_OK;
      /// <summary>A failure with no more specific code.</summary>
      public const int VAULT_ERR_GENERIC = 1101;
      /// <summary>A database command failed.</summary>
      public const int VAULT_ERR_DB_SQLEXECUTE = 1104;
      /// <summary>A database command that returns no rows failed.</summary>
      public const int VAULT_ERR_DB_SQLEXECUTENONQUERY = 1130;
      /// <summary>A database query failed.</summary>
      public const int VAULT_ERR_DB_SQLEXECUTEREADER = 1131;
      /// <summary>The query deleting a file failed.</summary>
      public const int VAULT_ERR_DB_SQLEXECUTEREADER_DELETEFILE = 1132;
      /// <summary>The file does not exist.</summary>
      public const int VAULT_ERR_FILE_DOESNOTEXIST = 1133;
      /// <summary>The file is locked by someone else.</summary>
      public const int VAULT_ERR_FILE_IS_LOCKED = 1134;
      /// <summary>The file is not locked.</summary>
      public const int VAULT_ERR_FILE_NOTLOCKED = 1135;
      /// <summary>The repository lock was not granted in time.</summary>
      public const int VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT = 1136;

      private VaultErrCodes() {}
   }
}
