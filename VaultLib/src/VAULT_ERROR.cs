using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes of the branch, share and tree data operations.
   /// </summary>
   public enum VAULT_ERROR
   {
      /// <summary>The operation succeeded.</summary>
      VAULT_OK = 0,
      /// <summary>The operation failed.</summary>
      VAULT_E_FAIL = 1150,
      /// <summary>The database reported an error.</summary>
      VAULT_E_DBAPI = 1151,
      /// <summary>An internal error of the data layer.</summary>
      VAULTDB_E_INTERNAL = 1152,
      /// <summary>No open database connection, or no usable result.</summary>
      VAULTDB_E_NOCONNECTION = 1153,
      /// <summary>The user lacks the rights.</summary>
      VAULTDB_E_NOPRIVILEGE = 1154,
      /// <summary>The object or path is not valid for the operation.</summary>
      VAULTDB_E_COMMONERROR = 1155,
      /// <summary>A parameter is not valid.</summary>
      VAULTDB_E_BADPARAMETER = 1156,
      /// <summary>The object ID is not valid.</summary>
      VAULTDB_E_BADOBJECTID = 1157,
      /// <summary>The object already exists.</summary>
      VAULTDB_E_ALREADYEXISTS = 1158,
      /// <summary>Out of memory.</summary>
      VAULTDB_E_OUTOFMEMORY = 1159,
      /// <summary>The folder structure is incomplete.</summary>
      VAULTDB_E_INCOMPLETEDIRECTORY = 1160,
      /// <summary>The branch's original was deleted.</summary>
      ERROR_BRANCH_DELETED_ORIGINAL = 1161
   }
}
