using System;

namespace VaultLib
{
   /// <summary>
   /// A find-in-files request.
   /// </summary>
   public class FindInFilesQuery
   {
      /// <summary>The repository to search.</summary>
      public int RepID;
      /// <summary>The text to find.</summary>
      public string SearchString;
      /// <summary>Whether case must match.</summary>
      public bool MatchCase;
      /// <summary>Whether whole words must match.</summary>
      public bool MatchWord;
      /// <summary>How the search string is read (plain, wildcard, regular expression).</summary>
      public int PatternMatch;
   }
}
