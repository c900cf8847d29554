namespace VaultLib
{
   /// <summary>
   /// The answer to an add-folder request (travels over SOAP).
   /// </summary>
   public class VaultResponseAddFolder : VaultResponseItem
   {
      public VaultResponseAddFolder()
      {
      }
   }
}
