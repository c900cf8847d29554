using System;

namespace VaultLib
{
   /// <summary>
   /// A failure of the server's file cache, carrying its status code.
   /// </summary>
   public class VaultServerFileCacheException : Exception
   {
      /// <summary>The status code.</summary>
      public int StatusCode;

      public VaultServerFileCacheException(string strMessage, int nStatusCode) : base(strMessage)
      {
         StatusCode = nStatusCode;
      }
   }
}
