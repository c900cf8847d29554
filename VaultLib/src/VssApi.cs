namespace VaultLib
{
   /// <summary>
   /// Status codes of the SourceSafe-compatible calls.
   /// </summary>
   public class VssApi
   {
      /// <summary>Succeeded.</summary>
      public const int OK = 0;
      /// <summary>The user lacks the right (the server's permission failure).</summary>
      public const int USER_IS_NOT_AUTHORIZED = 1009;
      /// <summary>The file is not in the repository.</summary>
      public const int FILE_NOT_FOUND_IN_REPOSITORY = 1206;
      /// <summary>The file's versions were destroyed.</summary>
      public const int FILE_IS_DESTROYED = 1210;
   }
}
