using System;

namespace VaultLib
{
   /// <summary>
   /// Which modification time the items of a new branch get.
   /// </summary>
   public enum BranchingModTime
   {
      /// <summary>The items keep the modification time of the originals.</summary>
      Same = 0
   }
}
