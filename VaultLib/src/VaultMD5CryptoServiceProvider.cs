using System.Security.Cryptography;

namespace VaultLib
{
   /// <summary>
   /// MD5 hashing of session and login data.
   /// </summary>
   public class VaultMD5CryptoServiceProvider
   {
      /// <summary>
      /// The MD5 hash of buffer.
      /// </summary>
      public byte[] ComputeHash(byte[] buffer)
      {
         using (MD5 md5 = MD5.Create())
         {
            return md5.ComputeHash(buffer);
         }
      }
   }
}
