namespace VaultLib
{
   /// <summary>
   /// Bits of a history query's DateFilterMask: which ends of the date range apply.
   /// </summary>
   public class VaultDateFilterPart
   {
      /// <summary>The begin date applies.</summary>
      public const uint BEGIN = 1;
      /// <summary>The end date applies.</summary>
      public const uint END = 2;
   }
}
