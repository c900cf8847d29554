namespace VaultLib
{
   /// <summary>
   /// A request to release one check-out (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultCheckOutRelease
   {
      public VaultCheckOutRelease()
      {
      }
   }
}
