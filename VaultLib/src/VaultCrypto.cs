using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VaultLib
{
   /// <summary>
   /// Symmetric encryption of short strings (passwords kept in web.config files and in the
   /// database). The AES key and vector are derived from the two secrets given to the constructor;
   /// encrypted text is Base64.
   /// </summary>
   public class VaultCrypto
   {
      private const int PBKDF2_ITERATIONS = 1000;

      private readonly byte[] _bufKey;
      private readonly byte[] _bufIV;

      /// <summary>
      /// Derives the AES-256 key and the 128-bit vector from strPassword and strSalt; the same pair
      /// always gives the same key, so text encrypted by one instance decrypts in another.
      /// </summary>
      public VaultCrypto(string strPassword, string strSalt)
      {
         if (strPassword == null)
         {
            throw new ArgumentNullException("strPassword");
         }
         byte[] bufSalt;
         using (SHA256 sha = SHA256.Create())
         {
            bufSalt = sha.ComputeHash(Encoding.UTF8.GetBytes(strSalt ?? string.Empty));
         }
         using (Rfc2898DeriveBytes db = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(strPassword), bufSalt, PBKDF2_ITERATIONS))
         {
            _bufKey = db.GetBytes(32);
            _bufIV = db.GetBytes(16);
         }
      }

      /// <summary>
      /// Like the two-secret constructor, with the machine's own secrets mixed in: the
      /// CryptoKey and CryptoInitVector values that the installer wrote under
      /// HKEY_LOCAL_MACHINE\strRegistryKey (see GenerateKey, GenerateInitialVector). Text
      /// encrypted this way only decrypts on a machine with the same values. Throws when the key
      /// or a value is missing.
      /// </summary>
      public VaultCrypto(string strRegistryKey, string strPassword, string strSalt)
         : this(strPassword + ReadMachineSecret(strRegistryKey, "CryptoKey"), (strSalt ?? string.Empty) + ReadMachineSecret(strRegistryKey, "CryptoInitVector"))
      {
      }

      /// <summary>
      /// The secret a key part kept in a program stands for. The parts are kept as plain text (no
      /// hidden form is decoded), so this is the part itself, with surrounding white space
      /// removed; null gives "".
      /// </summary>
      public static string GetStr(string strKeyPart)
      {
         return (strKeyPart == null) ? string.Empty : strKeyPart.Trim();
      }

      /// <summary>
      /// A new random 128-bit initial vector as Base64 (kept as the CryptoInitVector value).
      /// </summary>
      public static string GenerateInitialVector()
      {
         return RandomBase64(16);
      }

      /// <summary>
      /// A new random 256-bit key as Base64 (kept as the CryptoKey value).
      /// </summary>
      public static string GenerateKey()
      {
         return RandomBase64(32);
      }

      private static string RandomBase64(int nBytes)
      {
         byte[] buf = new byte[nBytes];
         using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
         {
            rng.GetBytes(buf);
         }
         return Convert.ToBase64String(buf);
      }

      private static string ReadMachineSecret(string strRegistryKey, string strValueName)
      {
         using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegistryKey))
         {
            object oValue = (key == null) ? null : key.GetValue(strValueName);
            if (oValue == null)
            {
               throw new CryptographicException(String.Format("The registry value {0} under HKEY_LOCAL_MACHINE\\{1} is missing.", strValueName, strRegistryKey));
            }
            return oValue.ToString();
         }
      }

      /// <summary>
      /// Encrypts the UTF-8 bytes of strPlain and returns them as Base64.
      /// </summary>
      public string Encrypt(string strPlain)
      {
         if (strPlain == null)
         {
            throw new ArgumentNullException("strPlain");
         }
         using (Aes aes = Aes.Create())
         using (ICryptoTransform ct = aes.CreateEncryptor(_bufKey, _bufIV))
         {
            byte[] bufPlain = Encoding.UTF8.GetBytes(strPlain);
            return Convert.ToBase64String(ct.TransformFinalBlock(bufPlain, 0, bufPlain.Length));
         }
      }

      /// <summary>
      /// Reverses Encrypt. Text that is not Base64 (FormatException) or not encrypted with this
      /// key (CryptographicException) throws, which callers use to tell plain text from encrypted.
      /// </summary>
      public string Decrypt(string strEncrypted)
      {
         if (strEncrypted == null)
         {
            throw new ArgumentNullException("strEncrypted");
         }
         byte[] bufEncrypted = Convert.FromBase64String(strEncrypted);
         using (Aes aes = Aes.Create())
         using (ICryptoTransform ct = aes.CreateDecryptor(_bufKey, _bufIV))
         {
            byte[] bufPlain = ct.TransformFinalBlock(bufEncrypted, 0, bufEncrypted.Length);
            return Encoding.UTF8.GetString(bufPlain);
         }
      }
   }
}
