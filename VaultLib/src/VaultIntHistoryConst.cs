namespace VaultLib
{
   /// <summary>
   /// Values of the server's history queries.
   /// </summary>
   public class VaultIntHistoryConst
   {
      /// <summary>Mask of the object type bits of a history row's flags.</summary>
      public const short BIT_FOLDER = 3;
      /// <summary>History item type shown for a branch row of the item's own history: "branched from" its source.</summary>
      public const byte HISTITEM_BRANCH = 30;
   }
}
