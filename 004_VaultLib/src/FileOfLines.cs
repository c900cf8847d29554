using System.IO;

namespace VaultLib
{
   /// <summary>
   /// A text file read as lines, one side of a DiffList.
   /// </summary>
   public class FileOfLines
   {
      /// <summary>The file's lines, without their line ends.</summary>
      public string[] m_lines;

      /// <summary>
      /// Reads the file at strPath (the encoding is taken from its byte order mark, else UTF-8).
      /// </summary>
      public FileOfLines(string strPath)
      {
         m_lines = File.ReadAllLines(strPath);
      }
   }
}
