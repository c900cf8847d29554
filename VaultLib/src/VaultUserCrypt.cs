using System;
using System.Security.Cryptography;
using System.Text;

namespace VaultLib
{
   /// <summary>
   /// One-way hashes of user passwords as the databases store them.
   /// </summary>
   public sealed class VaultUserCrypt
   {
      private VaultUserCrypt() {}

      /// <summary>
      /// The culture name stored texts (dates, numbers) are written in, so they read the same on
      /// every machine.
      /// </summary>
      public const string EN_US = "en-US";

      /// <summary>
      /// The stored form of a password: SHA-256 of the lower-case login and the password (UTF-8),
      /// as upper-case hex. The login salts the hash, so equal passwords of two users differ.
      /// </summary>
      public static string HashPassword(string strLogin, string strPassword)
      {
         using (SHA256 sha = SHA256.Create())
         {
            return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes((strLogin ?? string.Empty).ToLowerInvariant() + (strPassword ?? string.Empty))));
         }
      }

      /// <summary>
      /// The older stored form kept for users carried over from the work-item database: SHA-1 of
      /// the password alone (UTF-8), as upper-case hex. Login checks accept either form.
      /// </summary>
      public static string HashPasswordCollab(string strLogin, string strPassword)
      {
         using (SHA1 sha = SHA1.Create())
         {
            return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(strPassword ?? string.Empty)));
         }
      }

      private static string ToHex(byte[] buf)
      {
         StringBuilder sb = new StringBuilder(buf.Length * 2);
         foreach (byte b in buf)
         {
            sb.Append(b.ToString("X2"));
         }
         return sb.ToString();
      }

      /// <summary>
      /// The password a client sent encrypted with a one-time key: strRMKey is the base64 of a
      /// 32-byte AES key followed by a 16-byte IV, strEncrypted the base64 of the password's UTF-16
      /// bytes encrypted with them (CBC, PKCS7 padding). Null when the key or data are unusable.
      /// </summary>
      public static string DecryptPassword(string strEncrypted, string strRMKey)
      {
         try
         {
            byte[] arKey = System.Convert.FromBase64String(strRMKey);
            byte[] arData = System.Convert.FromBase64String(strEncrypted);
            if (arKey.Length != 48)
            {
               return null;
            }
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
               byte[] arAesKey = new byte[32];
               byte[] arIV = new byte[16];
               System.Array.Copy(arKey, 0, arAesKey, 0, 32);
               System.Array.Copy(arKey, 32, arIV, 0, 16);
               aes.Key = arAesKey;
               aes.IV = arIV;
               aes.Mode = System.Security.Cryptography.CipherMode.CBC;
               aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
               using (System.Security.Cryptography.ICryptoTransform dec = aes.CreateDecryptor())
               {
                  byte[] arPlain = dec.TransformFinalBlock(arData, 0, arData.Length);
                  return System.Text.Encoding.Unicode.GetString(arPlain);
               }
            }
         }
         catch (System.FormatException)
         {
            return null;
         }
         catch (System.Security.Cryptography.CryptographicException)
         {
            return null;
         }
      }
   }
}
