namespace VaultLib
{
   /// <summary>
   /// One user's check-out of a file (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultCheckOutUser
   {
      public VaultCheckOutUser()
      {
      }
   }
}
