using System;
using System.Security.Cryptography;
using System.Text;

namespace VaultLib
{
   /// <summary>
   /// Makes the random machine keys that the web.configs of the server applications share
   /// (the machineKey element), so forms-authentication tickets and view state made by one
   /// application are accepted by the others.
   /// </summary>
   public sealed class KeyCreator
   {
      /// <summary>Bytes of the decryption key (AES-192 / 3DES).</summary>
      private const int DECRYPTION_KEY_BYTES = 24;
      /// <summary>Bytes of the validation key (HMAC-SHA512 sized).</summary>
      private const int VALIDATION_KEY_BYTES = 64;

      private KeyCreator() {}

      /// <summary>
      /// Fills strDecryptionKey and strValidationKey with new random keys as upper-case hex,
      /// the form machineKey's decryptionKey and validationKey attributes take.
      /// </summary>
      public static void Make(ref string strDecryptionKey, ref string strValidationKey)
      {
         strDecryptionKey = RandomHex(DECRYPTION_KEY_BYTES);
         strValidationKey = RandomHex(VALIDATION_KEY_BYTES);
      }

      private static string RandomHex(int nBytes)
      {
         byte[] buf = new byte[nBytes];
         using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
         {
            rng.GetBytes(buf);
         }
         StringBuilder sb = new StringBuilder(nBytes * 2);
         foreach (byte b in buf)
         {
            sb.Append(b.ToString("X2"));
         }
         return sb.ToString();
      }
   }
}
