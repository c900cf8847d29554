using System;

namespace VaultLib
{
   /// <summary>
   /// Lengths of the string parameters of the user and session procedures.
   /// </summary>
   public sealed class DatabaseConstants
   {
      /// <summary>Longest login.</summary>
      public const int cMaxLogin = 64;
      /// <summary>Longest e-mail address.</summary>
      public const int cMaxEmail = 256;
      /// <summary>Longest stored password digest.</summary>
      public const int cMaxPasswordDigest = 512;
      /// <summary>Longest session ID.</summary>
      public const int cSessionIDSize = 64;
      /// <summary>Longest computer name.</summary>
      public const int cMaxComputerName = 256;
      /// <summary>Longest option name.</summary>
      public const int cMaxOptionName = 256;
      /// <summary>Longest option value.</summary>
      public const int cMaxOptionValue = 4000;

      private DatabaseConstants() {}
   }
}
