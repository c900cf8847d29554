namespace VaultLib
{
   /// <summary>
   /// A find-in-files query over the files of a folder (travels over SOAP).
   /// </summary>
   public class FindInFilesByFolderQuery : FindInFilesQuery
   {
      public FindInFilesByFolderQuery()
      {
      }

      /// <summary>Folder searched.</summary>
      public string FolderPath;
      /// <summary>Its subfolders are searched too.</summary>
      public bool Recursive;
      /// <summary>File name patterns searched (null: all).</summary>
      public string[] IncludeFiles;
      /// <summary>File name patterns left out.</summary>
      public string[] ExcludeFiles;
   }
}
