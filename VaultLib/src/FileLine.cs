namespace VaultLib
{
   /// <summary>
   /// One line of a FileOfLines: its text, without its line end.
   /// </summary>
   public class FileLine
   {
      /// <summary>The line's text, without its line end.</summary>
      public string m_text;

      /// <summary>A line of text.</summary>
      public FileLine(string strText)
      {
         m_text = strText;
      }
   }
}
