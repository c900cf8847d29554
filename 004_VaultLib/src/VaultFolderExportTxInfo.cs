namespace VaultLib
{
   /// <summary>
   /// One transaction of a folder export (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultFolderExportTxInfo
   {
      public VaultFolderExportTxInfo()
      {
      }
   }
}
