namespace VaultLib
{
   /// <summary>
   /// What a transaction did to a file-system object (VaultFSObject.TxAction holds a VaultRequestType, or None).
   /// </summary>
   public class FSOTransactionType
   {
      /// <summary>Nothing.</summary>
      public const int None = 0;
      /// <summary>The object was unpinned.</summary>
      public const int UnPin = VaultRequestType.Unpin;
   }
}
