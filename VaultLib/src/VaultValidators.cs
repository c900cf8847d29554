using System;

namespace VaultLib
{
   /// <summary>
   /// Limits the server checks names and paths against.
   /// </summary>
   public sealed class VaultValidators
   {
      /// <summary>Longest full repository path.</summary>
      public const int cnMaxFullPathLength = 1024;
      /// <summary>Longest repository name.</summary>
      public const int cnMaxRepositoryNameLength = 128;

      private VaultValidators() {}
   }
}
