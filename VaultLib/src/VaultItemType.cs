namespace VaultLib
{
   /// <summary>
   /// The kind of a repository object in a history row (VaultHistoryItemBase.Type).
   /// </summary>
   public enum VaultItemType : ushort
   {
      /// <summary>A folder.</summary>
      Folder = 1,
      /// <summary>A file.</summary>
      File = 2
   }
}
