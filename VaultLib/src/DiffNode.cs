namespace VaultLib
{
   /// <summary>
   /// One change of a DiffList: a run of lines of the left file that stands where a run of lines
   /// of the right file stands (either run may be empty: an insertion or a deletion).
   /// </summary>
   public class DiffNode
   {
      /// <summary>First changed line of the left file (0-based).</summary>
      public int m_left_firstLine;
      /// <summary>Number of changed lines of the left file.</summary>
      public int m_left_countLines;
      /// <summary>First changed line of the right file (0-based).</summary>
      public int m_right_firstLine;
      /// <summary>Number of changed lines of the right file.</summary>
      public int m_right_countLines;

      public DiffNode(int nLeftFirst, int nLeftCount, int nRightFirst, int nRightCount)
      {
         m_left_firstLine = nLeftFirst;
         m_left_countLines = nLeftCount;
         m_right_firstLine = nRightFirst;
         m_right_countLines = nRightCount;
      }
   }
}
