namespace VaultLib
{
   /// <summary>
   /// The codes of a find-in-files query (FindInFilesQuery.PatternMatch).
   /// </summary>
   public class VaultFindInFilesDefine
   {
      /// <summary>How the search string is matched.</summary>
      public enum PatternMatch
      {
         /// <summary>The string is matched as it is.</summary>
         ptNoSupport = 0,
         /// <summary>* and ? in the string are wildcards.</summary>
         ptWildcards = 1
      }
   }
}
