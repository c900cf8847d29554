namespace VaultLib
{
   /// <summary>
   /// How a transaction ends.
   /// </summary>
   public enum VaultTxAction
   {
      /// <summary>Commit the transaction.</summary>
      Commit = 1,
      /// <summary>Roll the transaction back.</summary>
      Abort = 2
   }
}
