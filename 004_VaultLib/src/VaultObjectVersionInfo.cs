namespace VaultLib
{
   /// <summary>
   /// One version of a file system object (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultObjectVersionInfo
   {
      public VaultObjectVersionInfo()
      {
      }
   }
}
