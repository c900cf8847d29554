using System;

namespace VaultLib
{
   /// <summary>
   /// Repository paths: "$" is the root, and "/" separates the names below it ("$/a/b").
   /// Comparisons ignore case, as names in a folder do.
   /// </summary>
   public class RepositoryPath
   {
      private const char Separator = '/';
      private const string Root = "$";

      private static readonly char[] _arInvalidChars = new char[] { '\\', ':', '*', '?', '"', '<', '>', '|' };

      /// <summary>
      /// True for "$", "$/" and "$/name/..." where every name is non-empty, has no character
      /// that is not allowed in a name (\ : * ? " &lt; &gt; | or a control character), and is not
      /// "." or "..". One trailing "/" is allowed.
      /// </summary>
      public static bool IsValid(string strPath)
      {
         if (strPath == null || strPath.Length == 0 || strPath[0] != '$')
         {
            return false;
         }
         string strNorm = NormalizeFolder(strPath);
         if (strNorm == Root)
         {
            return true;
         }
         if (strNorm[1] != Separator)
         {
            return false;
         }
         string[] arParts = strNorm.Substring(2).Split(Separator);
         foreach (string strName in arParts)
         {
            if (strName.Length == 0 || strName == "." || strName == ".." || strName.IndexOfAny(_arInvalidChars) >= 0)
            {
               return false;
            }
            foreach (char c in strName)
            {
               if (char.IsControl(c))
               {
                  return false;
               }
            }
         }
         return true;
      }

      /// <summary>
      /// strPath without trailing "/" ("$/" becomes "$"); null stays null.
      /// </summary>
      public static string NormalizeFolder(string strPath)
      {
         if (strPath == null)
         {
            return null;
         }
         string strRet = strPath.TrimEnd(Separator);
         return (strRet.Length == 0) ? strPath : strRet;
      }

      /// <summary>
      /// True when both paths name the same item: case and a trailing "/" are ignored.
      /// </summary>
      public static bool AreEqual(string strPath1, string strPath2)
      {
         return string.Compare(NormalizeFolder(strPath1), NormalizeFolder(strPath2), StringComparison.OrdinalIgnoreCase) == 0;
      }

      /// <summary>
      /// Orders two paths as AreEqual matches them (case and a trailing "/" ignored): below 0
      /// when strPath1 sorts first, 0 when they name the same item.
      /// </summary>
      public static int Compare(string strPath1, string strPath2)
      {
         return string.Compare(NormalizeFolder(strPath1), NormalizeFolder(strPath2), StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// The folder holding the item: "$/a/b" gives "$/a", "$/a" gives "$"; the root and a path
      /// without "/" give "".
      /// </summary>
      public static string GetFolder(string strPath)
      {
         string strNorm = NormalizeFolder(strPath);
         int nIndex = strNorm.LastIndexOf(Separator);
         return (nIndex < 0) ? string.Empty : strNorm.Substring(0, nIndex);
      }

      /// <summary>
      /// The last name of the path: "$/a/b" and "$/a/b/" give "b", "$" gives "$".
      /// </summary>
      public static string GetLeafName(string strPath)
      {
         string strNorm = NormalizeFolder(strPath);
         int nIndex = strNorm.LastIndexOf(Separator);
         return (nIndex < 0) ? strNorm : strNorm.Substring(nIndex + 1);
      }

      /// <summary>
      /// strName (or a relative path) below strFolder, with exactly one "/" between them.
      /// </summary>
      public static string Combine(string strFolder, string strName)
      {
         if (string.IsNullOrEmpty(strFolder))
         {
            return strName;
         }
         if (string.IsNullOrEmpty(strName))
         {
            return strFolder;
         }
         return strFolder.TrimEnd(Separator) + Separator + strName.TrimStart(Separator);
      }

      /// <summary>
      /// The path without the characters a repository path may not hold (invalid and control
      /// characters), with repeated separators made one and no trailing separator.
      /// </summary>
      public static string CleanPath(string strPath)
      {
         if (strPath == null)
         {
            return null;
         }
         System.Text.StringBuilder sb = new System.Text.StringBuilder(strPath.Length);
         foreach (char c in strPath)
         {
            if (char.IsControl(c) || Array.IndexOf(_arInvalidChars, c) >= 0)
            {
               continue;
            }
            if (c == Separator && sb.Length > 0 && sb[sb.Length - 1] == Separator)
            {
               continue;
            }
            sb.Append(c);
         }
         if (sb.Length > 1 && sb[sb.Length - 1] == Separator)
         {
            sb.Length--;
         }
         return sb.ToString();
      }

      /// <summary>
      /// True when strPath is strAncestor or lies below it ("$/a" is an ancestor of "$/a" and
      /// "$/a/b", not of "$/ab"). The comparison is exact: callers lowercase both for a
      /// case-insensitive test.
      /// </summary>
      public static bool IsAncestorOf(string strAncestor, string strPath)
      {
         if (strAncestor == null || strPath == null)
         {
            return false;
         }
         string strA = NormalizeFolder(strAncestor);
         string strP = NormalizeFolder(strPath);
         if (strP == strA)
         {
            return true;
         }
         return strP.StartsWith(strA + Separator, StringComparison.Ordinal);
      }

      /// <summary>
      /// The deepest folder both paths lie in or are: "$/a/b/c" and "$/a/d" give "$/a"; paths
      /// with nothing in common give "". Names compare without regard to case; the result keeps
      /// the case of strPath1.
      /// </summary>
      public static string GetCommonRoot(string strPath1, string strPath2)
      {
         string[] ar1 = NormalizeFolder(strPath1).Split(Separator);
         string[] ar2 = NormalizeFolder(strPath2).Split(Separator);
         int n = 0;
         while (n < ar1.Length && n < ar2.Length && string.Compare(ar1[n], ar2[n], StringComparison.OrdinalIgnoreCase) == 0)
         {
            n++;
         }
         return string.Join(Separator.ToString(), ar1, 0, n);
      }

      /// <summary>
      /// The file name of a file's full path: "$/a/b.txt" gives "b.txt" (see GetLeafName).
      /// </summary>
      public static string GetFile(string strPath)
      {
         return GetLeafName(strPath);
      }
   
      /// <summary>
      /// The name of the last item of a path: "$/a/b" gives "b" (see GetLeafName).
      /// </summary>
      public static string GetFolderName(string strPath)
      {
         return GetLeafName(strPath);
      }

      /// <summary>
      /// IsAncestorOf, comparing without regard to case when bIgnoreCase is set.
      /// </summary>
      public static bool IsAncestorOf(string strAncestor, string strPath, bool bIgnoreCase)
      {
         if (bIgnoreCase && strAncestor != null && strPath != null)
         {
            return IsAncestorOf(strAncestor.ToLowerInvariant(), strPath.ToLowerInvariant());
         }
         return IsAncestorOf(strAncestor, strPath);
      }

      /// <summary>
      /// The number of separators in the path (a trailing one not counted): "$" gives 0,
      /// "$/a/b" gives 2.
      /// </summary>
      public static int GetPathDepthBySlashes(string strPath)
      {
         int nCount = 0;
         if (strPath != null)
         {
            foreach (char c in NormalizeFolder(strPath))
            {
               if (c == Separator)
               {
                  nCount++;
               }
            }
         }
         return nCount;
      }

      /// <summary>
      /// True for the root ("$" or "$/").
      /// </summary>
      public static bool IsRootPath(string strPath)
      {
         return strPath != null && NormalizeFolder(strPath) == Root;
      }

      /// <summary>
      /// The item's name: "$/a/b" gives "b"; the root has none and gives "".
      /// </summary>
      public static string GetName(string strPath)
      {
         return IsRootPath(strPath) ? string.Empty : GetLeafName(strPath);
      }

      /// <summary>
      /// The names along the path, the root first: "$/a/b/" gives { "$", "a", "b" }.
      /// </summary>
      public static string[] GetParts(string strPath)
      {
         if (strPath == null)
         {
            return new string[0];
         }
         return NormalizeFolder(strPath).Split(new char[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
      }

      /// <summary>
      /// The path of strPath below strFolder, without a leading separator: "$/a" and "$/a/b/c.txt"
      /// give "b/c.txt"; the folder itself gives "". A path not below strFolder gives null.
      /// Names compare without regard to case when bIgnoreCase is set.
      /// </summary>
      public static string GetRelativePath(string strFolder, string strPath, bool bIgnoreCase)
      {
         if (!IsAncestorOf(strFolder, strPath, bIgnoreCase))
         {
            return null;
         }
         string strF = NormalizeFolder(strFolder);
         string strP = NormalizeFolder(strPath);
         return strP.Length == strF.Length ? string.Empty : strP.Substring(strF.Length + 1);
      }
}
}
