using System;

namespace VaultLib
{
   /// <summary>
   /// Thrown when a repository path or name cannot be parsed; StatusCode says what is wrong.
   /// </summary>
   public class VaultParseException : Exception
   {
      private int _nStatusCode;

      /// <summary>
      /// A parse failure with the given code for the given text.
      /// </summary>
      public VaultParseException(int nStatusCode, string strText) : base(string.Format("The path '{0}' is not valid (status {1}).", strText, nStatusCode))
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
