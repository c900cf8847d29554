namespace VaultLib
{
   /// <summary>
   /// How promoting an item into a label changes the label (VaultLabelPromotionItem.ChangeType).
   /// </summary>
   public class VaultPromoteLabelChangeType
   {
      /// <summary>The item is added to the label.</summary>
      public const int Add = 1;
      /// <summary>The item is removed from the label.</summary>
      public const int Remove = 2;
      /// <summary>The label gets another version of the item.</summary>
      public const int Modify = 3;
   }
}
