using System;

namespace VaultLib
{
   /// <summary>
   /// Fixed repository item paths.
   /// </summary>
   public sealed class VaultConstItemPath
   {
      /// <summary>The name of a repository's root folder.</summary>
      public const string cnRoot = "$";

      private VaultConstItemPath() {}
   }
}
