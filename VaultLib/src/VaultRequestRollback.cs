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

      /// <summary>Object version the item is rolled back to (0: the version before its current one).</summary>
      public long RollbackToObjVerID;
   }
}
