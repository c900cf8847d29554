namespace VaultLib
{
   /// <summary>
   /// A request to rename an item (travels over SOAP).
   /// </summary>
   public class VaultRequestRename : VaultRequestItem
   {
      public VaultRequestRename()
      {
         _mtType = VaultRequestType.Rename;
      }

      /// <summary>The item's new name.</summary>
      public string NewName;
   }
}
