namespace VaultLib
{
   /// <summary>
   /// One item of a transaction's history (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultTxDetailHistoryItem
   {
      public VaultTxDetailHistoryItem()
      {
      }
   }
}
