using System;
using System.Security.Cryptography;
using System.Text;

namespace VaultLib
{
   /// <summary>
   /// Small helpers shared by the server and the clients.
   /// </summary>
   public class Misc
   {
      /// <summary>
      /// MD5 of the UTF-16 (nvarchar) bytes of str, as SQL Server's HASHBYTES('MD5', N'...') gives
      /// it. Case matters; callers lowercase paths first.
      /// </summary>
      public static byte[] GetStringMD5HashCode(string str)
      {
         using (MD5 md5 = MD5.Create())
         {
            return md5.ComputeHash(Encoding.Unicode.GetBytes(str));
         }
      }

      /// <summary>
      /// GetStringMD5HashCode(str) as 32 lowercase hex digits.
      /// </summary>
      public static string GetStringMD5HashCodeHexString(string str)
      {
         return GetStringMD5HashCodeHexString(GetStringMD5HashCode(str), false);
      }

      /// <summary>
      /// The bytes of buf as two hex digits each, uppercase when bUpperCase; "" for null.
      /// </summary>
      public static string GetStringMD5HashCodeHexString(byte[] buf, bool bUpperCase)
      {
         if (buf == null)
         {
            return string.Empty;
         }
         StringBuilder sb = new StringBuilder(buf.Length * 2);
         string strFmt = bUpperCase ? "X2" : "x2";
         foreach (byte b in buf)
         {
            sb.Append(b.ToString(strFmt));
         }
         return sb.ToString();
      }

      private const long KILOBYTE = 1024;
      private const long MEGABYTE = 1024 * KILOBYTE;
      private const long GIGABYTE = 1024 * MEGABYTE;
      private const long TERABYTE = 1024 * GIGABYTE;

      /// <summary>
      /// A file size as shown in lists: "0 bytes", "1 byte", "# bytes" up to 1 KB, "# KB" up to
      /// 1 MB, then "#.## MB", "#.## GB" or "#.## TB" (e.g. 1,610,612,736 gives "1.5 GB").
      /// </summary>
      public static string GetPrettyFileSize(long size)
      {
         if (size == 0)
         {
            return "0 bytes";
         }
         if (size == 1)
         {
            return "1 byte";
         }
         double factor = 1;
         string format = "# bytes";
         if (size > TERABYTE)
         {
            factor = TERABYTE;
            format = "#.## TB";
         }
         else if (size > GIGABYTE)
         {
            factor = GIGABYTE;
            format = "#.## GB";
         }
         else if (size > MEGABYTE)
         {
            factor = MEGABYTE;
            format = "#.## MB";
         }
         else if (size > KILOBYTE)
         {
            factor = KILOBYTE;
            format = "# KB";
         }
         return ((double)size / factor).ToString(format);
      }

      /// <summary>
      /// The byte count that a text made by GetPrettyFileSize stands for, read from the last
      /// "number unit" in it (units bytes, byte, KB, MB, GB, TB, any case), so a detail text such
      /// as "3 files, 12 KB" gives 12288. Text without a size gives 0.
      /// </summary>
      public static long GetSizeFromPretty(string strPretty)
      {
         if (string.IsNullOrEmpty(strPretty))
         {
            return 0;
         }
         System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(strPretty,
            @"(\d+(?:[.,]\d+)*)\s*(bytes|byte|KB|MB|GB|TB)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
         if (matches.Count == 0)
         {
            return 0;
         }
         System.Text.RegularExpressions.Match m = matches[matches.Count - 1];
         double dValue;
         if (!double.TryParse(m.Groups[1].Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out dValue)
            && !double.TryParse(m.Groups[1].Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dValue))
         {
            return 0;
         }
         long factor = 1;
         switch (m.Groups[2].Value.ToUpperInvariant())
         {
            case "KB": factor = KILOBYTE; break;
            case "MB": factor = MEGABYTE; break;
            case "GB": factor = GIGABYTE; break;
            case "TB": factor = TERABYTE; break;
         }
         return (long)Math.Round(dValue * factor);
      }

      /// <summary>
      /// Upper-case hex text of buf ("" for null).
      /// </summary>
      public static string GetHexString(byte[] buf)
      {
         return (buf == null) ? string.Empty : BitConverter.ToString(buf).Replace("-", string.Empty);
      }

      /// <summary>
      /// Splits a 32-byte SHA-256 digest into the four bigints the index database stores it as
      /// (bytes 0-7, 8-15, 16-23, 24-31, each big-endian); a null or short buffer gives zeros.
      /// </summary>
      public static void ConvertSHA256BufferToSqlInt64s(byte[] buf, out long[] arValues)
      {
         arValues = new long[4];
         ConvertSHA256BufferInSqlInt64s(buf, ref arValues);
      }

      /// <summary>
      /// As ConvertSHA256BufferToSqlInt64s, into the caller's array of (at least) four values.
      /// </summary>
      public static void ConvertSHA256BufferInSqlInt64s(byte[] buf, ref long[] arValues)
      {
         for (int i = 0; i < 4; i++)
         {
            long nValue = 0;
            if (buf != null && buf.Length >= 32)
            {
               for (int j = 0; j < 8; j++)
               {
                  nValue = (nValue << 8) | buf[i * 8 + j];
               }
            }
            arValues[i] = nValue;
         }
      }

      /// <summary>
      /// Values of the "is HTML" flag stored with work-item text (details, comments).
      /// </summary>
      public enum HTMLIsSelQueryNotificationValue
      {
         eDBFALSE = 0,
         eDBTRUE = 1
      }

      /// <summary>
      /// The repository access of a stored letter (N no access, U access, F full admin); anything
      /// unknown is no access.
      /// </summary>
      public static VaultRepositoryAccess ParseRepositoryAccess(string strAccess)
      {
         switch ((strAccess ?? string.Empty).Trim().ToUpperInvariant())
         {
            case "U": return VaultRepositoryAccess.Access;
            case "F": return VaultRepositoryAccess.FullAdmin;
            default: return VaultRepositoryAccess.NoAccess;
         }
      }

      /// <summary>
      /// The letter stored for a repository access.
      /// </summary>
      public static string MapRepositoryAccess(VaultRepositoryAccess access)
      {
         return ((char)ParseRepositoryAccess(((char)access).ToString())).ToString();
      }

      /// <summary>
      /// Where an access setting comes from, from its stored letter (U user, G group, A global
      /// administrator, D or anything else the default).
      /// </summary>
      public static VaultAccessType ParseAccessType(string strType)
      {
         switch ((strType ?? string.Empty).Trim().ToUpperInvariant())
         {
            case "U": return VaultAccessType.ByUser;
            case "G": return VaultAccessType.AllowedByGroup;
            case "A": return VaultAccessType.GlobalAdmin;
            default: return VaultAccessType.ByDefault;
         }
      }

      /// <summary>
      /// Splits a 16-byte MD5 digest into the two bigints the database stores it as (bytes 0-7
      /// and 8-15, each big-endian); a null or short buffer gives zeros.
      /// </summary>
      public static void ConvertMD5BufferToSqlInt64s(byte[] buf, out long nHigh, out long nLow)
      {
         nHigh = 0;
         nLow = 0;
         if (buf == null || buf.Length < 16)
         {
            return;
         }
         for (int j = 0; j < 8; j++)
         {
            nHigh = (nHigh << 8) | buf[j];
            nLow = (nLow << 8) | buf[8 + j];
         }
      }

      /// <summary>
      /// The MD5 of str (GetStringMD5HashCode) as the database's two bigints.
      /// </summary>
      public static void ConvertStringToMD5BufferSqlInt64s(string str, out long nHigh, out long nLow)
      {
         ConvertMD5BufferToSqlInt64s(GetStringMD5HashCode(str), out nHigh, out nLow);
      }

      /// <summary>
      /// A hash of str that is the same in every process and run (the first four bytes of its
      /// MD5, little-endian), unlike String.GetHashCode.
      /// </summary>
      public static int GetStringHashCode(string str)
      {
         return BitConverter.ToInt32(GetStringMD5HashCode(str), 0);
      }

      /// <summary>
      /// True when both arrays are null, or have the same length and the same bytes.
      /// </summary>
      public static bool ArrayEquality(byte[] a, byte[] b)
      {
         if (a == null || b == null)
         {
            return a == b;
         }
         if (a.Length != b.Length)
         {
            return false;
         }
         for (int i = 0; i < a.Length; i++)
         {
            if (a[i] != b[i])
            {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// True for null, "" and a string of white space only.
      /// </summary>
      public static bool stringIsBlank(string str)
      {
         return str == null || str.Trim().Length == 0;
      }

      /// <summary>
      /// The user's own folder for the product's local data (DorlaRen\Vault under the local
      /// application data folder), as the local settings use; it is not created here.
      /// </summary>
      public static string GetUserFolderInLocalDataDir()
      {
         string strBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
         return System.IO.Path.Combine(System.IO.Path.Combine(strBase, "DorlaRen"), "Vault");
      }

      /// <summary>
      /// Whether strValue holds a space, tab or other white-space character.
      /// </summary>
      public static bool StringContainsWhitespace(string strValue)
      {
         if (strValue != null)
         {
            foreach (char c in strValue)
            {
               if (char.IsWhiteSpace(c))
               {
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Deletes the file strPath, clearing its read-only attribute first; a missing file is no error.
      /// </summary>
      public static void DeleteFileEvenIfReadOnly(string strPath)
      {
         if (System.IO.File.Exists(strPath))
         {
            System.IO.File.SetAttributes(strPath, System.IO.FileAttributes.Normal);
            System.IO.File.Delete(strPath);
         }
      }

      /// <summary>
      /// Deletes the folder strPath with everything below it, read-only files included; a
      /// missing folder is no error.
      /// </summary>
      public static void DeleteDirectoryRecursivelyIncludingReadOnly(string strPath)
      {
         if (!System.IO.Directory.Exists(strPath))
         {
            return;
         }
         foreach (string strFile in System.IO.Directory.GetFiles(strPath))
         {
            DeleteFileEvenIfReadOnly(strFile);
         }
         foreach (string strDir in System.IO.Directory.GetDirectories(strPath))
         {
            DeleteDirectoryRecursivelyIncludingReadOnly(strDir);
         }
         System.IO.File.SetAttributes(strPath, System.IO.FileAttributes.Directory);
         System.IO.Directory.Delete(strPath, false);
      }
   }
}
