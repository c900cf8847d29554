namespace VaultLib
{
   /// <summary>
   /// A request to move an item into another folder (travels over SOAP).
   /// </summary>
   public class VaultRequestMove : VaultRequestItem
   {
      public VaultRequestMove()
      {
         _mtType = VaultRequestType.Move;
      }

      /// <summary>Folder the item moves to.</summary>
      public string DestFolderPath;
   }
}
