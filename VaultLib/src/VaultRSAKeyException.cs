using System;

namespace VaultLib
{
   /// <summary>
   /// Thrown when the server's RSA key cannot be read from or stored in the database.
   /// </summary>
   public class VaultRSAKeyException : Exception
   {
      private int _nStatusCode;

      /// <summary>
      /// A key failure with the given result code.
      /// </summary>
      public VaultRSAKeyException(int nStatusCode) : base(string.Format("The server's RSA key could not be loaded (status {0}).", nStatusCode))
      {
         _nStatusCode = nStatusCode;
      }

      /// <summary>
      /// The result code of the failure.
      /// </summary>
      public int StatusCode
      {
         get { return _nStatusCode; }
      }
   }
}
