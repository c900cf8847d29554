namespace VaultLib
{
   /// <summary>
   /// Result codes of the server's login, licence and administration calls. Warnings are
   /// results a call still completes with; the client shows them.
   /// </summary>
   public class VaultServiceCodes
   {
      /// <summary>The call succeeded.</summary>
      public const int Success = 0;
      /// <summary>The call succeeded.</summary>
      public const int ALLOK = Success;
      /// <summary>First code of this set; a failure with no more specific reason.</summary>
      public const int ErrorBase = 1850;
      /// <summary>The server failed internally (for example no database connection).</summary>
      public const int ERROR_INTERNAL = 1851;
      /// <summary>The login or password is wrong.</summary>
      public const int ERROR_LOGINFAILED = 1852;
      /// <summary>The security token is not the server's.</summary>
      public const int ERROR_INVALIDSECURITYTOKEN = 1853;
      /// <summary>Reading the database failed.</summary>
      public const int ERROR_SQLACCESS = 1854;
      /// <summary>A database transaction failed.</summary>
      public const int ERROR_SQLTRANSACTION = 1855;
      /// <summary>The user may only connect through WebDAV.</summary>
      public const int USER_WEBDAV_ONLY = 1856;
      /// <summary>Creating a folder while building the tree failed.</summary>
      public const int VAULT_ERR_BUBBLE_FOLDER_CREATE_FAILURE = 1857;
      /// <summary>Saving the tree's folders failed.</summary>
      public const int VAULT_ERR_SAVE_TREE_FOLDERS = 1858;
      /// <summary>The item was not found (a warning).</summary>
      public const int VAULT_WARN_OBJECTNOTFOUND = 1859;
      /// <summary>More users are active than the licences allow.</summary>
      public const int WARNING_OVERLIMIT = 1860;
      /// <summary>More server users are active than the licences allow.</summary>
      public const int WARNING_OVERLIMIT_SERVER = 1861;
      /// <summary>The licence expires within five days.</summary>
      public const int WARNING_ABOUTTOEXPIRE = 1862;
      /// <summary>The licence has expired.</summary>
      public const int WARNING_EXPIRED = 1863;
      /// <summary>The login belongs to the database user (a warning the admin tool handles).</summary>
      public const int EuDatabaseUser = 1864;
      /// <summary>The user is not an administrator.</summary>
      public const int EuNonAdminUser = 1865;
      /// <summary>No e-mail options are stored.</summary>
      public const int EuNoEmailOptions = 1866;
      /// <summary>The server has no RSA key stored.</summary>
      public const int NoKey = 1867;
      /// <summary>The call succeeded and the server must restart for it to take effect.</summary>
      public const int RestartServer = 1868;
   }
}
