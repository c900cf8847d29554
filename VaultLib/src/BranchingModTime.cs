using System;

namespace VaultLib
{
   /// <summary>
   /// Which modification time the items of a new branch get.
   /// </summary>
   public enum BranchingModTime
   {
      /// <summary>The items all get the same modification time, the branch's (the current time).</summary>
      Same = 0,
      /// <summary>The items keep the modification time of the originals.</summary>
      Original = 1
   }
}
