using System;

namespace VaultLib
{
   /// <summary>
   /// Results of the SQL service's maintenance operations.
   /// </summary>
   public enum VaultServiceSQLError
   {
      /// <summary>The operation succeeded.</summary>
      SVSQL_SUCCESS = 0,
      /// <summary>An argument is not valid.</summary>
      SVSQL_INVALID_ARGUMENT = 1,
      /// <summary>The database reported an error.</summary>
      SVSQL_ODBC_ERROR = 2,
      /// <summary>Nothing was done.</summary>
      SVSQL_OPERATION_NOT_PERFORMED = 3
   }
}
