namespace VaultLib
{
   /// <summary>
   /// Which characters a repository file or folder name may hold (the rule RepositoryPath applies).
   /// </summary>
   public class AllowedCharacters
   {
      private static readonly char[] _arInvalidChars = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };

      /// <summary>
      /// False for control characters, the path separators and : * ? " &lt; &gt; |.
      /// </summary>
      public static bool IsAllowedFileOrFolderChar(char c)
      {
         return !char.IsControl(c) && System.Array.IndexOf(_arInvalidChars, c) < 0;
      }
   }
}
