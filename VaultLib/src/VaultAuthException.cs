using System;

namespace VaultLib
{
   /// <summary>
   /// Thrown by the server's web services when the caller's session or rights do not allow a
   /// call (not logged in, not an administrator); StatusCode is the result code the server
   /// returns to the client.
   /// </summary>
   public class VaultAuthException : Exception
   {
      private int _nStatusCode;

      /// <summary>
      /// An authorisation failure with the given result code.
      /// </summary>
      public VaultAuthException(int nStatusCode) : base(string.Format("Authorization failed (status {0}).", nStatusCode))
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
