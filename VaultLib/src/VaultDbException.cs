using System;

namespace VaultLib
{
   /// <summary>
   /// Thrown by the server's data layer when a database operation fails; StatusCode is the
   /// result code the server returns to the client.
   /// </summary>
   public class VaultDbException : Exception
   {
      private int _nStatusCode;

      /// <summary>
      /// A database failure with the given result code.
      /// </summary>
      public VaultDbException(int nStatusCode) : base(string.Format("Database operation failed (status {0}).", nStatusCode))
      {
         _nStatusCode = nStatusCode;
      }

      /// <summary>
      /// A database failure with the given result code, caused by ex.
      /// </summary>
      public VaultDbException(int nStatusCode, Exception ex) : base(string.Format("Database operation failed (status {0}): {1}", nStatusCode, (ex != null) ? ex.Message : string.Empty), ex)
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
