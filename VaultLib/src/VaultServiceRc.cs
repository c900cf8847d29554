using System;

namespace VaultLib
{
   /// <summary>
   /// Return code of the service's API calls.
   /// </summary>
   public sealed class VaultServiceRc
   {
      /// <summary>The call succeeded.</summary>
      public const int API_SUCCESS = 0;

      private VaultServiceRc() {}
   }
}
