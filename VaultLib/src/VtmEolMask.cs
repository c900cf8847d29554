using System;

namespace VaultLib
{
   /// <summary>
   /// End-of-line mask of a history item.
   /// </summary>
   public enum VtmEolMask
   {
      /// <summary>The default end-of-line setting.</summary>
      kEolDefault = 0
   }
}
