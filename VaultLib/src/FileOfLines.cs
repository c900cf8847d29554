using System.IO;

namespace VaultLib
{
   /// <summary>
   /// A text file read as lines, one side of a DiffList.
   /// </summary>
   public class FileOfLines
   {
      /// <summary>The file's lines, without their line ends.</summary>
      public FileLine[] m_lines;

      /// <summary>
      /// Reads the file at strPath (the encoding is taken from its byte order mark, else UTF-8).
      /// </summary>
      public FileOfLines(string strPath)
      {
         string[] arText = File.ReadAllLines(strPath);
         m_lines = new FileLine[arText.Length];
         for (int i = 0; i < arText.Length; i++)
            m_lines[i] = new FileLine(arText[i]);
      }
   }
}
