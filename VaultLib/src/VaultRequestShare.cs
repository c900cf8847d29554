namespace VaultLib
{
   /// <summary>
   /// A request to share an item into another folder (travels over SOAP).
   /// </summary>
   public class VaultRequestShare : VaultRequestItem
   {
      public VaultRequestShare()
      {
         _mtType = VaultRequestType.Share;
      }

      /// <summary>Folder the share appears in.</summary>
      public string DestFolderPath;
   }
}
