using System;

namespace VaultLib
{
   /// <summary>
   /// Thrown by the server when the caller's security rights do not allow an operation;
   /// StatusCode is the result code the server returns to the client.
   /// </summary>
   public class VaultSecurityException : Exception
   {
      private int _nStatusCode;

      /// <summary>
      /// A rights failure with the given result code.
      /// </summary>
      public VaultSecurityException(int nStatusCode) : base(string.Format("Security check failed (status {0}).", nStatusCode))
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
