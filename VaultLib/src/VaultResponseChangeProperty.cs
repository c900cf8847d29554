namespace VaultLib
{
   /// <summary>
   /// The answer to a property change (travels over SOAP).
   /// </summary>
   public class VaultResponseChangeProperty : VaultResponseItem
   {
      public VaultResponseChangeProperty()
      {
      }
   }
}
