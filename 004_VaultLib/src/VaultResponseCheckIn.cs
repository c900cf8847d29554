namespace VaultLib
{
   /// <summary>
   /// The answer to a check-in request (travels over SOAP).
   /// </summary>
   public class VaultResponseCheckIn : VaultResponseItem
   {
      public VaultResponseCheckIn()
      {
      }

      /// <summary>Token of the upload the file content comes from.</summary>
      public string FileToken;
   }
}
