using System;

namespace VaultLib
{
   /// <summary>
   /// Thrown when the server cannot build a repository tree from the database rows; StatusCode is
   /// the result code the server returns to the client.
   /// </summary>
   public class VaultBuildTreeException : Exception
   {
      private int _nStatusCode;

      /// <summary>
      /// A tree build failure with the given result code.
      /// </summary>
      public VaultBuildTreeException(int nStatusCode) : base(string.Format("Building the repository tree failed (status {0} : {1})", nStatusCode, SoapExceptions.GetSoapExceptionMessage(nStatusCode)))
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
