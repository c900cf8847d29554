using System;

namespace VaultLib
{
   /// <summary>
   /// Order in which a list of repositories is returned.
   /// </summary>
   public enum VaultRepositoryInfoSortOrder
   {
      /// <summary>By repository ID.</summary>
      ID = 0
   }
}
