namespace VaultLib
{
   /// <summary>
   /// Kinds of file-system object (the values of VaultFSObject.Type).
   /// </summary>
   public enum FSOType
   {
      /// <summary>A folder.</summary>
      Folder = 1,
      /// <summary>A file.</summary>
      File = 2
   }
}
