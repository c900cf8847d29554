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
   }
}
