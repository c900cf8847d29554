namespace VaultLib
{
   /// <summary>
   /// A request to undelete an item (travels over SOAP).
   /// </summary>
   public class VaultRequestUndelete : VaultRequestItem
   {
      public VaultRequestUndelete()
      {
         _mtType = VaultRequestType.Undelete;
      }
   }
}
