namespace VaultLib
{
   /// <summary>
   /// A deleted file or folder that can still be undeleted (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultDeletedObject
   {
      public VaultDeletedObject()
      {
      }
   }
}
