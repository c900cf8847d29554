namespace VaultLib
{
   /// <summary>
   /// Folder security rights the server checks.
   /// </summary>
   public class VaultPermissions
   {
      /// <summary>Folder security right of reading an item; rights compare as numbers, so any right at or above it allows reading.</summary>
      public const uint VPERMISSION_READ = 1;
   }
}
