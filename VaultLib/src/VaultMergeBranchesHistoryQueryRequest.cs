namespace VaultLib
{
   /// <summary>
   /// A query for the changes of one branch (OriginItemPath) that can be merged into another
   /// (DestinationItemPath) (travels over SOAP).
   /// </summary>
   public class VaultMergeBranchesHistoryQueryRequest
   {
      /// <summary>
      /// Which changes of the origin are listed.
      /// </summary>
      public enum RetrievalOptions
      {
         /// <summary>Those since the user's last merge between the two.</summary>
         MergeDeltas = 0,
         /// <summary>Those of the last IncludePastDays days.</summary>
         Time = 1
      }

      public VaultMergeBranchesHistoryQueryRequest()
      {
      }

      /// <summary>Repository of both branches.</summary>
      public int RepID;
      /// <summary>Branch the changes come from.</summary>
      public string OriginItemPath;
      /// <summary>Branch the changes are merged into.</summary>
      public string DestinationItemPath;
      /// <summary>Which changes are listed.</summary>
      public RetrievalOptions RetrievalOption;
      /// <summary>Days back, for RetrievalOptions.Time.</summary>
      public int IncludePastDays;
      /// <summary>The origin's labels are listed too.</summary>
      public bool IncludeLabels;
   }
}
