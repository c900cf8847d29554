using System;

namespace VaultLib
{
   /// <summary>
   /// An error of the SourceSafe import, carrying an HTTP-style status (400 bad request, 404 not found).
   /// </summary>
   public class ServerException : Exception
   {
      /// <summary>The status code.</summary>
      public int StatusCode;

      public ServerException(int nStatusCode) : base("Server error " + nStatusCode)
      {
         StatusCode = nStatusCode;
      }

      /// <summary>
      /// The status with the name of what it concerns (a file, a version).
      /// </summary>
      public ServerException(int nStatusCode, string strDetail) : base("Server error " + nStatusCode + ": " + strDetail)
      {
         StatusCode = nStatusCode;
      }
   }
}
