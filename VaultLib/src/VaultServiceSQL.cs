namespace VaultLib
{
   /// <summary>
   /// The result code of a data-layer call that succeeded, under the name the admin pages use
   /// (VaultServiceSQL.VaultError.Success).
   /// </summary>
   public class VaultServiceSQL
   {
      /// <summary>The call succeeded.</summary>
      public const int ERROR_SUCCESS = 0;
   }
}
