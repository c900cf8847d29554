using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes of the server's user, session and settings data operations.
   /// </summary>
   public sealed class VaultErrorCodes
   {
      /// <summary>The operation succeeded.</summary>
      public const int VE_SUCCESS = 0;
      /// <summary>No error.</summary>
      public const int NOERROR = VE_SUCCESS;
      /// <summary>The operation succeeded.</summary>
      public const int ERROR_SUCCESS = VE_SUCCESS;
      /// <summary>The operation succeeded.</summary>
      public const int ERR_OK = VE_SUCCESS;
      /// <summary>The operation succeeded.</summary>
      public const int Success = VE_SUCCESS;
      /// <summary>No open database connection.</summary>
      public const int ERROR_CONNECT = 1102;
      /// <summary>Reading from the database failed.</summary>
      public const int ERROR_DB_READ = 1104;
      /// <summary>Writing to the database failed.</summary>
      public const int ERROR_DB_WRITE = 1140;
      /// <summary>The database refused the command.</summary>
      public const int ERROR_DB_ACCESS = 1141;
      /// <summary>Reloading the security rights failed.</summary>
      public const int ERROR_SECURITY_REFRESH = 1142;
      /// <summary>Reading a configuration setting failed.</summary>
      public const int ERROR_ADMINSERVICE_GET_CONFIG_SETTING_FAILED = 1143;
      /// <summary>The login or password is wrong.</summary>
      public const int VE_LOGIN_FAILED = VaultServiceCodes.ERROR_LOGINFAILED;

      private VaultErrorCodes() {}
   }
}
