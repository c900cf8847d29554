using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes of the server's login and key data operations.
   /// </summary>
   public sealed class VltErr
   {
      /// <summary>The operation succeeded.</summary>
      public const int VLTERR_SUCCESS = 0;
      /// <summary>A database command threw.</summary>
      public const int VLTERR_SQL_EXCEPTION = 1104;

      private VltErr() {}
   }
}
