namespace VaultLib
{
   /// <summary>
   /// Folder security rights (rights compare as numbers: read, then check in/out, then add/delete/destroy).
   /// </summary>
   public enum VaultUserSecurityPermissionType
   {
      /// <summary>Read the item.</summary>
      Read = 1,
      /// <summary>Check the item in and out.</summary>
      CheckInOut = 3,
      /// <summary>Add, delete and destroy items, and label them.</summary>
      DestroyVersion = 7
   }
}
