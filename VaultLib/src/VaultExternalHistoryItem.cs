namespace VaultLib
{
   /// <summary>
   /// One version of an item in the external source (SourceSafe) it was imported from (travels
   /// over SOAP).
   /// </summary>
   public class VaultExternalHistoryItem
   {
      public VaultExternalHistoryItem()
      {
      }

      /// <summary>Version number in the external source.</summary>
      public int Version;
      /// <summary>What was done.</summary>
      public string Action;
      /// <summary>Who did it.</summary>
      public string User;
      /// <summary>When.</summary>
      public VaultDateTime DateTime;
      /// <summary>Comment of the version.</summary>
      public string Comment;
      /// <summary>Label of the version, if any.</summary>
      public string Label;
      /// <summary>Comment of the label.</summary>
      public string LabelComment;
   }
}
