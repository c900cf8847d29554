namespace VaultLib
{
   /// <summary>
   /// A request to destroy a deleted item for good (travels over SOAP).
   /// </summary>
   public class VaultRequestObliterate : VaultRequestItem
   {
      public VaultRequestObliterate()
      {
         _mtType = VaultRequestType.Obliterate;
      }

      /// <summary>Deletion record of the item.</summary>
      public long DeletionID;

      /// <summary>Object id of the item.</summary>
      public long ObjID;
   }
}
