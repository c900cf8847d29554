namespace VaultLib
{
   /// <summary>
   /// Kinds of object in the file store (the values of VaultFSObject.Type).
   /// </summary>
   public enum VaultFileStoreObjectType
   {
      /// <summary>A folder.</summary>
      Folder = 1,
      /// <summary>A file.</summary>
      File = 2
   }
}
