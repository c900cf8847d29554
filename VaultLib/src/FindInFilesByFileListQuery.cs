namespace VaultLib
{
   /// <summary>
   /// A find-in-files query over a list of files (travels over SOAP).
   /// </summary>
   public class FindInFilesByFileListQuery : FindInFilesQuery
   {
      public FindInFilesByFileListQuery()
      {
      }

      /// <summary>Repository paths of the files searched.</summary>
      public string[] Files;
   }
}
