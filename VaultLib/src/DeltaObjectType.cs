namespace VaultLib
{
   /// <summary>
   /// The kind of object a repository delta entry stands for, when a search is to be limited to
   /// one kind (a value below Folder means either kind).
   /// </summary>
   public enum DeltaObjectType
   {
      Any = 0,
      Folder = 1,
      File = 2
   }
}
