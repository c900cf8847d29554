using System;

namespace VaultLib
{
   /// <summary>
   /// The tree objects' TxAction for branch and snapshot items (the server core's TxActionBranched and TxActionSnapshot).
   /// </summary>
   public enum TX_ACTION
   {
      /// <summary>A branch was created.</summary>
      CreatedBranch = 5,
      /// <summary>A snapshot was created.</summary>
      CreatedSnapshot = 7
   }
}
