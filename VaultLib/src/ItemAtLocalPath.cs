namespace VaultLib
{
   /// <summary>
   /// A history item that stands for a file or folder at a local path, with the repository item it maps to.
   /// </summary>
   public class ItemAtLocalPath : VaultHistoryItemBase
   {
      /// <summary>The repository path of the item.</summary>
      public string VaultPath;
      /// <summary>The repository object id of the item.</summary>
      public long VaultID;
      /// <summary>The item's local path.</summary>
      public string LocalPath;
      /// <summary>How a diff program titles the local item.</summary>
      public string Caption;
   }
}
