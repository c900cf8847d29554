namespace VaultLib
{
   /// <summary>
   /// Kinds of filter a saved history query holds (their names are written into the query's XML).
   /// </summary>
   public enum VaultIntFilterType
   {
      /// <summary>By user.</summary>
      VaultIntHistoryUser = 0,
      /// <summary>By comment or path text.</summary>
      VaultIntHistorySubstring = 1,
      /// <summary>By kind of change.</summary>
      VaultIntHistoryChangeType = 2,
      /// <summary>By the number of past days.</summary>
      VaultIntHistoryDays = 3
   }
}
