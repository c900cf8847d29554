namespace VaultLib
{
   /// <summary>
   /// The answer to a check-in request (travels over SOAP).
   /// </summary>
   public class VaultResponseCheckIn : VaultResponseAddFile
   {
      public VaultResponseCheckIn()
      {
      }
   }
}
