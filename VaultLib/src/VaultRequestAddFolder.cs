namespace VaultLib
{
   /// <summary>
   /// A request to add a folder (travels over SOAP).
   /// </summary>
   public class VaultRequestAddFolder : VaultRequestItem
   {
      public VaultRequestAddFolder()
      {
         _mtType = VaultRequestType.AddFolder;
      }
   }
}
