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

      /// <summary>The transaction.</summary>
      public long TxID { get; set; }
      /// <summary>When it began.</summary>
      public VaultDateTime TxBegin { get; set; }
      /// <summary>When it ended.</summary>
      public VaultDateTime TxEnd { get; set; }
      /// <summary>Who made it.</summary>
      public int UserID { get; set; }
      /// <summary>That user's login.</summary>
      public string UserLogin { get; set; }
      /// <summary>The object versions it made.</summary>
      public VaultFSObjectIdentifier[] FSObjects { get; set; }
   }
}
