namespace VaultLib
{
   /// <summary>
   /// Preset values of history queries.
   /// </summary>
   public class VaultHistoryRequestItem
   {
      /// <summary>Filter on the end date only.</summary>
      public const uint EndDateMask = VaultDateFilterPart.END;
   }
}
