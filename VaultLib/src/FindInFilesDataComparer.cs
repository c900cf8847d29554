using System;

namespace VaultLib
{
   /// <summary>
   /// Orders find-in-files results by file name, then object, then version.
   /// </summary>
   public class FindInFilesDataComparer : System.Collections.Generic.IComparer<FindInFilesData>
   {
      /// <summary>Compares by file name (ignoring case), then object ID, then version.</summary>
      public int Compare(FindInFilesData x, FindInFilesData y)
      {
         int n = string.Compare(x.FileName, y.FileName, StringComparison.OrdinalIgnoreCase);
         if (n == 0) { n = x.ID.CompareTo(y.ID); }
         if (n == 0) { n = x.ObjVerID.CompareTo(y.ObjVerID); }
         return n;
      }
   }
}
