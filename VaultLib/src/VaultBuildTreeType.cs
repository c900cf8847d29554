using System;

namespace VaultLib
{
   /// <summary>
   /// Kind of tree a branch or snapshot operation builds.
   /// </summary>
   public enum VaultBuildTreeType
   {
      /// <summary>A snapshot (the tree objects' TxAction of a snapshot).</summary>
      Snapshot = 7
   }
}
