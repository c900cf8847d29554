using System;

namespace VaultLib
{
   /// <summary>
   /// A failure of an administration call, carrying its status code.
   /// </summary>
   public class VaultAdminException : Exception
   {
      /// <summary>The status code.</summary>
      public int StatusCode;

      public VaultAdminException(int nStatusCode) : base("Administration call failed: " + nStatusCode)
      {
         StatusCode = nStatusCode;
      }
   }
}
