namespace VaultLib
{
   /// <summary>
   /// A request to delete an item (travels over SOAP).
   /// </summary>
   public class VaultRequestDelete : VaultRequestItem
   {
      public VaultRequestDelete()
      {
         _mtType = VaultRequestType.Delete;
      }
   }
}
