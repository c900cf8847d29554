namespace VaultLib
{
   /// <summary>
   /// Results of the download and upload pages' file-cache calls.
   /// </summary>
   public class VaultWebConstants
   {
      /// <summary>The call succeeded.</summary>
      public const int VAULT_WEB_RESULT_OKAY = 0;
      /// <summary>The call failed.</summary>
      public const int VAULT_WEB_RESULT_ERROR = 1;
   }
}
