namespace VaultLib
{
   /// <summary>
   /// A client's request to check out an item (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultRequestCheckOut
   {
      public VaultRequestCheckOut()
      {
      }
   }
}
