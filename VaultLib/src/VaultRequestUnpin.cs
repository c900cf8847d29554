namespace VaultLib
{
   /// <summary>
   /// A request to unpin an item (travels over SOAP).
   /// </summary>
   public class VaultRequestUnpin : VaultRequestItem
   {
      public VaultRequestUnpin()
      {
         _mtType = VaultRequestType.Unpin;
      }
   }
}
