using System.Text;
using System.Text.RegularExpressions;

namespace VaultLib
{
   /// <summary>
   /// A file name pattern with the wildcards * (any run of characters) and ? (one character).
   /// </summary>
   public class Wildcard
   {
      private string _strPattern;

      /// <summary>The pattern strPattern (null is taken as empty).</summary>
      public Wildcard(string strPattern)
      {
         _strPattern = (strPattern != null) ? strPattern : string.Empty;
      }

      /// <summary>
      /// The pattern as a regular expression; every other character matches itself. With
      /// bWholeString the expression must match the whole name (anchored at both ends).
      /// </summary>
      public string ToRegex(bool bWholeString)
      {
         StringBuilder sb = new StringBuilder();
         if (bWholeString)
         {
            sb.Append('^');
         }
         foreach (char c in _strPattern)
         {
            if (c == '*')
            {
               sb.Append(".*");
            }
            else if (c == '?')
            {
               sb.Append('.');
            }
            else
            {
               sb.Append(Regex.Escape(c.ToString()));
            }
         }
         if (bWholeString)
         {
            sb.Append('$');
         }
         return sb.ToString();
      }
   }
}
