namespace VaultLib
{
   /// <summary>
   /// A checked-out file and the users who hold it (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultCheckOutItem
   {
      public VaultCheckOutItem()
      {
      }
   }
}
