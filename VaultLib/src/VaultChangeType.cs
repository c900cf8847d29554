namespace VaultLib
{
   /// <summary>
   /// Kinds of change: of a history row (its action code, VaultHistoryItem.HistItemType) and of a delta item (its Change).
   /// </summary>
   public class VaultChangeType
   {
      /// <summary>History: the item was deleted.</summary>
      public const int DELETE = 80;
      /// <summary>History: the item was branched.</summary>
      public const int BRANCH = 20;
      /// <summary>Delta: the item was added.</summary>
      public const int Added = VaultCommon.DeltaChangeType_Add;
      /// <summary>Delta: the item was deleted.</summary>
      public const int Deleted = VaultCommon.DeltaChangeType_Delete;
      /// <summary>Delta: the item was modified under the same name (VaultRepUtil.DiffFolderEntries).</summary>
      public const int Modified = 5;
      /// <summary>Delta: the item was modified and renamed.</summary>
      public const int Renamed = 4;
   }
}
