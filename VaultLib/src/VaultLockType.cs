namespace VaultLib
{
   /// <summary>
   /// The lock a check-out takes (the VaultCheckOutTypes values).
   /// </summary>
   public enum VaultLockType : byte
   {
      /// <summary>No lock.</summary>
      None = VaultCheckOutTypes.None,
      /// <summary>Others may check the file out too.</summary>
      SharedWrite = VaultCheckOutTypes.CheckOut,
      /// <summary>No one else may check the file out.</summary>
      Exclusive = VaultCheckOutTypes.Exclusive
   }
}
