namespace VaultLib
{
   /// <summary>
   /// A request to roll an item back to an earlier version (travels over SOAP).
   /// </summary>
   public class VaultRequestRollback : VaultRequestItem
   {
      public VaultRequestRollback()
      {
         _mtType = VaultRequestType.Rollback;
      }
   }
}
