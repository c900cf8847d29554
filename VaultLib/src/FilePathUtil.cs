using System;
using System.IO;

namespace VaultLib
{
   /// <summary>
   /// Disk paths of the Windows kind: "\" (or "/") separates the names, and comparisons ignore
   /// case and a trailing separator, as the file system does.
   /// </summary>
   public class FilePathUtil
   {
      private static readonly char[] Separators = new char[] { '\\', '/' };

      /// <summary>
      /// strPath without trailing separators, keeping its case; a drive root keeps its
      /// separator ("C:\"). null stays null.
      /// </summary>
      public static string NormalizeFolderLeaveCase(string strPath)
      {
         if (strPath == null)
         {
            return null;
         }
         string strRet = strPath.TrimEnd(Separators);
         if (strRet.Length == 2 && strRet[1] == ':')
         {
            return strRet + "\\";
         }
         return (strRet.Length == 0) ? strPath : strRet;
      }

      /// <summary>
      /// NormalizeFolderLeaveCase in lower case, so equal paths give equal strings (for keys).
      /// </summary>
      public static string NormalizeFolder(string strPath)
      {
         string strRet = NormalizeFolderLeaveCase(strPath);
         return strRet == null ? null : strRet.ToLowerInvariant();
      }

      /// <summary>
      /// True when both paths name the same file or folder: case and a trailing separator are
      /// ignored, and "/" counts as "\". Two nulls are equal.
      /// </summary>
      public static bool AreEqual(string strPath1, string strPath2)
      {
         if (strPath1 == null || strPath2 == null)
         {
            return strPath1 == null && strPath2 == null;
         }
         return string.Compare(Unify(strPath1), Unify(strPath2), StringComparison.OrdinalIgnoreCase) == 0;
      }

      /// <summary>
      /// True when strPath is strAncestor or lies below it: "C:\a" is an ancestor of "C:\a" and
      /// "C:\A\b.txt", not of "C:\ab".
      /// </summary>
      public static bool IsAncestorOf(string strAncestor, string strPath)
      {
         if (strAncestor == null || strPath == null)
         {
            return false;
         }
         string strA = Unify(strAncestor);
         string strP = Unify(strPath);
         if (string.Compare(strA, strP, StringComparison.OrdinalIgnoreCase) == 0)
         {
            return true;
         }
         if (!strA.EndsWith("\\"))
         {
            strA += "\\";
         }
         return strP.StartsWith(strA, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// The folder holding the file or folder: "C:\a\b.txt" gives "C:\a"; a drive root gives
      /// null.
      /// </summary>
      public static string GetDirectoryName(string strPath)
      {
         if (strPath == null)
         {
            return null;
         }
         return Path.GetDirectoryName(NormalizeFolderLeaveCase(strPath));
      }

      /// <summary>
      /// The deepest folder that holds both paths, in the case of strPath1: "C:\s\a\x.cs" and
      /// "c:\S\b\y.cs" give "C:\s". Paths on different drives give "".
      /// </summary>
      public static string GetCommonRoot(string strPath1, string strPath2)
      {
         if (strPath1 == null || strPath2 == null)
         {
            return string.Empty;
         }
         string[] ar1 = Unify(strPath1).TrimEnd('\\').Split('\\');
         string[] ar2 = Unify(strPath2).TrimEnd('\\').Split('\\');
         int n = 0;
         while (n < ar1.Length && n < ar2.Length && string.Compare(ar1[n], ar2[n], StringComparison.OrdinalIgnoreCase) == 0)
         {
            n++;
         }
         if (n == 0)
         {
            return string.Empty;
         }
         string strRoot = string.Join("\\", ar1, 0, n);
         return (n == 1 && strRoot.EndsWith(":")) ? strRoot + "\\" : strRoot;
      }

      /// <summary>
      /// strPath relative to the folder strFolder: "C:\p" and "C:\p\src\a.cs" give "src\a.cs".
      /// A path outside the folder gives a path with ".." steps ("C:\p", "C:\q\b.cs" give
      /// "..\q\b.cs") when bAllowParentSteps is set, else null; so does a path on another drive
      /// (always null).
      /// </summary>
      public static string GetRelativeDiskPath(string strFolder, string strPath, bool bAllowParentSteps)
      {
         if (strFolder == null || strPath == null)
         {
            return null;
         }
         if (AreEqual(strFolder, strPath))
         {
            return string.Empty;
         }
         if (IsAncestorOf(strFolder, strPath))
         {
            return Unify(strPath).Substring(Unify(strFolder).TrimEnd('\\').Length + 1);
         }
         if (!bAllowParentSteps)
         {
            return null;
         }
         string strRoot = GetCommonRoot(strFolder, strPath);
         if (strRoot.Length == 0)
         {
            return null;
         }
         string strRest = GetRelativeDiskPath(strRoot, strPath, false);
         string strUp = GetRelativeDiskPath(strRoot, strFolder, false);
         int nSteps = strUp.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Length;
         string strRet = string.Empty;
         for (int i = 0; i < nSteps; i++)
         {
            strRet += "..\\";
         }
         return strRet + strRest;
      }

      /// <summary>
      /// "/" made "\" and trailing separators dropped (a drive root keeps "\").
      /// </summary>
      private static string Unify(string strPath)
      {
         return NormalizeFolderLeaveCase(strPath.Replace('/', '\\'));
      }
   }
}
