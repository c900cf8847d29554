using System;

namespace VaultLib
{
   /// <summary>
   /// An error reported to the client with a status code; the constants are the status codes
   /// the service returns for requests it refuses.
   /// </summary>
   public class VaultClientException : Exception
   {
      /// <summary>An internal error of the server.</summary>
      public const int Internal = 1001;
      /// <summary>The request is not valid.</summary>
      public const int InvalidRequest = 1002;
      /// <summary>The session is not logged in.</summary>
      public const int NotLoggedIn = 1003;
      /// <summary>The user is not an administrator.</summary>
      public const int NotAnAdmin = 1004;
      /// <summary>No transaction is in progress.</summary>
      public const int NoTxInProcess = 1005;
      /// <summary>No download is pending for the download request.</summary>
      public const int NoDlForDnldPending = 1006;
      /// <summary>The user cancelled the operation.</summary>
      public const int UserCanceled = 1007;
      /// <summary>The client must rebuild its cache.</summary>
      public const int CacheRebuild = 1008;

      private int _nStatusCode;

      /// <summary>
      /// An error with the given message and status code.
      /// </summary>
      public VaultClientException(string strMessage, int nStatusCode) : base(strMessage)
      {
         _nStatusCode = nStatusCode;
      }

      /// <summary>
      /// The status code of the error.
      /// </summary>
      public int StatusCode
      {
         get { return _nStatusCode; }
      }
   
      /// <summary>
      /// An error with a status code only; the message names the code.
      /// </summary>
      public VaultClientException(int nStatusCode) : this("Error " + nStatusCode.ToString(), nStatusCode)
      {
      }

      /// <summary>
      /// An error with a status code caused by e (e's message is the message).
      /// </summary>
      public VaultClientException(int nStatusCode, Exception e) : this((e != null) ? e.Message : "Error " + nStatusCode.ToString(), nStatusCode, e)
      {
      }

      /// <summary>
      /// An error with the given message and status code, caused by e.
      /// </summary>
      public VaultClientException(string strMessage, int nStatusCode, Exception e) : base(strMessage, e)
      {
         _nStatusCode = nStatusCode;
      }
}
}
