using System;

namespace VaultLib
{
   /// <summary>
   /// The VaultCrypto that the services share for secrets they hand each other or keep in their
   /// configuration (connection-string passwords, login tokens). Every instance uses the same key,
   /// so what one service encrypts another decrypts.
   /// </summary>
   public class VaultServiceCrypt : VaultCrypto
   {
      private const string SERVICE_PASSWORD = "VaultServiceCrypt.ServicePassword";
      private const string SERVICE_SALT = "VaultServiceCrypt.ServiceSalt";

      /// <summary>
      /// Creates the shared service cipher.
      /// </summary>
      public VaultServiceCrypt() : base(SERVICE_PASSWORD, SERVICE_SALT)
      {
      }
   }
}
