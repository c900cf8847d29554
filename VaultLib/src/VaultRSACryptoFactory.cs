using System;
using System.Security.Cryptography;

namespace VaultLib
{
   /// <summary>
   /// Makes the RSA providers the server signs and decrypts with.
   /// </summary>
   public sealed class VaultRSACryptoFactory
   {
      private VaultRSACryptoFactory() {}

      /// <summary>
      /// A new RSA provider; bMachineKeyStore keeps its key in the machine's key store rather than
      /// the user's, nKeySize is the key size in bits (0 or less: the provider's default).
      /// </summary>
      public static RSACryptoServiceProvider CreateRSACryptoServiceProvider(bool bMachineKeyStore, int nKeySize)
      {
         CspParameters cp = new CspParameters();
         if (bMachineKeyStore)
         {
            cp.Flags |= CspProviderFlags.UseMachineKeyStore;
         }
         return (nKeySize > 0) ? new RSACryptoServiceProvider(nKeySize, cp) : new RSACryptoServiceProvider(cp);
      }
   }
}
