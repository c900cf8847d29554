namespace VaultLib
{
   /// <summary>
   /// Folder security rights the server checks.
   /// </summary>
   public class VaultUserRights
   {
      /// <summary>Folder security right of reading an item; rights compare as numbers, so any right at or above it allows reading.</summary>
      public const uint Source_FolderTreeNode_Read_Bit = 1;
   }
}
