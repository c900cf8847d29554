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
   }
}
