using System;

namespace VaultLib
{
   /// <summary>
   /// Comment and label filters of a history query.
   /// </summary>
   public enum VaultHistoryFilterType
   {
      /// <summary>No filter.</summary>
      kHistoryFilter_None = 0,
      /// <summary>Only items with a comment.</summary>
      kHistoryFilter_HasComment = 1
   }
}
