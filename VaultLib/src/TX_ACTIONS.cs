using System;

namespace VaultLib
{
   /// <summary>
   /// Transaction item types stored with each item of a transaction (the txtype column of the transaction details).
   /// </summary>
   public enum TX_ACTIONS
   {
      /// <summary>An item was added.</summary>
      ADD = 1,
      /// <summary>A file was checked in.</summary>
      CHECKIN = 2,
      /// <summary>An item was deleted.</summary>
      DELETE = 3,
      /// <summary>An item was moved.</summary>
      MOVE = 4,
      /// <summary>An item was renamed.</summary>
      RENAME = 5,
      /// <summary>An item was shared.</summary>
      SHARE = 6,
      /// <summary>An item was pinned.</summary>
      PIN = 7,
      /// <summary>An item was unpinned.</summary>
      UNPIN = 8,
      /// <summary>A deleted item was obliterated.</summary>
      OBLITERATE = 9,
      /// <summary>A deleted item was restored.</summary>
      UNDELETE = 10,
      /// <summary>Properties of an object version were set.</summary>
      OBJVER_PROPERTY_SET = 11,
      /// <summary>An item was copied (branched) into place.</summary>
      COPIED = 12,
      /// <summary>A share was removed.</summary>
      UNSHARE = 13,
      /// <summary>A shared item was made a branch of its own.</summary>
      DELINK = 14,
      /// <summary>A label was made.</summary>
      CREATE_LABEL = 15,
      /// <summary>A label was removed.</summary>
      DESTROY_LABEL = 16,
      /// <summary>A label was renamed.</summary>
      RENAME_LABEL = 17,
      /// <summary>Properties of a label were set.</summary>
      LABEL_PROPERTY_SET = 18,
      /// <summary>An item was promoted into a label.</summary>
      PROMOTE = 19,
      /// <summary>An item was destroyed.</summary>
      DESTROY = 20,
      /// <summary>A version was made the latest one (rollback).</summary>
      LATEST = 21,
      /// <summary>An item was unpinned by another pin operation.</summary>
      UNPIN_OTHER = 22,
      /// <summary>An item was unpinned by a recursive unpin.</summary>
      UNPIN_RECURSIVE = 23
   }
}
