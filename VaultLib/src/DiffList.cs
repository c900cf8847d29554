using System.Collections;
using System.Collections.Generic;

namespace VaultLib
{
   /// <summary>
   /// The line differences between two text files: the DiffNodes in file order, each a run of
   /// changed lines, found as a shortest edit script (Myers' algorithm). Lines between the nodes
   /// are equal in both files.
   /// </summary>
   public class DiffList : ArrayList
   {
      /// <summary>The left (first) file.</summary>
      public FileOfLines m_left_file;
      /// <summary>The right (second) file.</summary>
      public FileOfLines m_right_file;

      /// <summary>
      /// Compares the file at strLeftPath with the file at strRightPath.
      /// </summary>
      public DiffList(string strLeftPath, string strRightPath)
      {
         m_left_file = new FileOfLines(strLeftPath);
         m_right_file = new FileOfLines(strRightPath);
         Compare(m_left_file.m_lines, m_right_file.m_lines);
      }

      private void Compare(FileLine[] a, FileLine[] b)
      {
         int n = a.Length, m = b.Length, max = n + m, offset = max + 1;
         int[] v = new int[2 * max + 3];
         List<int[]> trace = new List<int[]>();
         int dFound = -1;
         for (int d = 0; d <= max && dFound < 0; d++)
         {
            trace.Add((int[])v.Clone());
            for (int k = -d; k <= d; k += 2)
            {
               int x = (k == -d || (k != d && v[offset + k - 1] < v[offset + k + 1])) ? v[offset + k + 1] : v[offset + k - 1] + 1;
               int y = x - k;
               while (x < n && y < m && a[x].m_text == b[y].m_text)
               {
                  x++;
                  y++;
               }
               v[offset + k] = x;
               if (x >= n && y >= m)
               {
                  dFound = d;
                  break;
               }
            }
         }

         // Walk the trace back from the end: each round d made one edit (a line of a deleted
         // or a line of b inserted) after the equal lines of its snake.
         List<int[]> edits = new List<int[]>();   // {x, y, 0 = a[x] deleted, 1 = b[y] inserted}
         int cx = n, cy = m;
         for (int d = dFound; d > 0; d--)
         {
            int[] vd = trace[d];
            int k = cx - cy;
            int kPrev = (k == -d || (k != d && vd[offset + k - 1] < vd[offset + k + 1])) ? k + 1 : k - 1;
            int xPrev = vd[offset + kPrev], yPrev = xPrev - kPrev;
            edits.Add(new int[] { xPrev, yPrev, (kPrev == k + 1) ? 1 : 0 });
            cx = xPrev;
            cy = yPrev;
         }
         edits.Reverse();

         // Adjacent edits make one node.
         DiffNode node = null;
         foreach (int[] e in edits)
         {
            if (node != null && node.m_left_firstLine + node.m_left_countLines == e[0] && node.m_right_firstLine + node.m_right_countLines == e[1])
            {
               if (e[2] == 0)
                  node.m_left_countLines++;
               else
                  node.m_right_countLines++;
            }
            else
            {
               node = new DiffNode(e[0], (e[2] == 0) ? 1 : 0, e[1], (e[2] == 1) ? 1 : 0);
               Add(node);
            }
         }
      }
   }
}
