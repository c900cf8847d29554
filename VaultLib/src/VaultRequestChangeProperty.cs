namespace VaultLib
{
   /// <summary>
   /// A request to change an item's properties (travels over SOAP).
   /// </summary>
   public class VaultRequestChangeProperty : VaultRequestItem
   {
      public VaultRequestChangeProperty()
      {
         _mtType = VaultRequestType.ChangeProperty;
      }
   }
}
