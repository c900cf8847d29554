using System;

namespace VaultLib
{
   /// <summary>
   /// A shelveset with its items and bug IDs.
   /// </summary>
   public class ShelvesetDetails : ShelvesetSummary
   {
      /// <summary>The shelved items.</summary>
      public ShelvesetItem[] Items;
      /// <summary>The bugs it refers to.</summary>
      public int[] BugIds;
      /// <summary>Whether some items were left out because the user may not read them.</summary>
      public bool ContentsPartiallyBlocked;
   }
}
