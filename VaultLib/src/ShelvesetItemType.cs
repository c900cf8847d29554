namespace VaultLib
{
   /// <summary>
   /// Kinds of shelved item (ShelvesetItem.Type). The web diff (GetShelveDiffForWeb) reads 3 as a new file, with no
   /// committed version to compare with.
   /// </summary>
   public class ShelvesetItemType
   {
      /// <summary>The item is as in the repository.</summary>
      public const int Unchanged = 0;
      /// <summary>The item was changed; no content is shelved with it (a folder, delete, rename ...).</summary>
      public const int Modified = 1;
      /// <summary>A new item not yet in the repository.</summary>
      public const int NonVaultedNew = 3;
      /// <summary>The item is out of date and needs a merge.</summary>
      public const int OutofDateMerge = 2;
      /// <summary>The item is out of date and is replaced.</summary>
      public const int OutofDateReplace = 4;
   }
}
