namespace VaultLib
{
   /// <summary>
   /// Kinds of check-out (VaultRequestCheckOut.CheckOutType).
   /// </summary>
   public class VaultCheckOutTypes
   {
      /// <summary>No check-out.</summary>
      public const byte None = 0;
      /// <summary>A shared check-out.</summary>
      public const byte CheckOut = 1;
      /// <summary>An exclusive check-out.</summary>
      public const byte Exclusive = 2;
   }
}
