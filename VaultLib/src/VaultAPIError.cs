namespace VaultLib
{
   /// <summary>
   /// The result code of a server API call that succeeded, under the name the web pages use.
   /// </summary>
   public class VaultAPIError
   {
      /// <summary>The call succeeded.</summary>
      public const int ERR_NO_ERROR = 0;
   }
}
