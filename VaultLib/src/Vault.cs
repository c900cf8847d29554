namespace VaultLib
{
   /// <summary>
   /// Result codes of the server's login and connection helpers.
   /// </summary>
   public class Vault
   {
      /// <summary>
      /// Result codes of the database connection helpers.
      /// </summary>
      public enum VaultErrorCode
      {
         /// <summary>Succeeded.</summary>
         AllOK = 0,
         /// <summary>The database connection could not be opened.</summary>
         DbUnableOpenConnection = 1800
      }

      /// <summary>Succeeded.</summary>
      public const int erOK = 0;
      /// <summary>A failure with no more specific code.</summary>
      public const int erGeneric = 1801;
      /// <summary>The user does not exist or is not active.</summary>
      public const int erInvalidUser = 1802;
      /// <summary>The login or password is wrong.</summary>
      public const int erFalseLogin = 1803;
      /// <summary>The user is not an administrator.</summary>
      public const int erNotAdmin = 1804;
      /// <summary>The password must be reset before the user goes on.</summary>
      public const int erPasswordNeedsReset = 1805;
      /// <summary>Decrypting or encrypting a value failed.</summary>
      public const int erCrypt = 1806;
      /// <summary>The host name is not valid.</summary>
      public const int erBadHostname = 1807;
      /// <summary>A path is not an absolute repository path.</summary>
      public const int erBadAbsoluteName = 1808;
      /// <summary>The uploaded file is missing.</summary>
      public const int erFileVerifyNoFile = 1809;
      /// <summary>The uploaded file's length differs from the one announced.</summary>
      public const int erFileVerifyLength = 1810;
      /// <summary>The uploaded file's CRC differs from the one announced.</summary>
      public const int erFileVerifyCRC = 1811;
   }
}
