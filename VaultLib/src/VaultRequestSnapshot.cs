namespace VaultLib
{
   /// <summary>
   /// A request to snapshot a folder (travels over SOAP).
   /// </summary>
   public class VaultRequestSnapshot : VaultRequestBranch
   {
      public VaultRequestSnapshot()
      {
         _mtType = VaultRequestType.Snapshot;
      }

      /// <summary>Path of the snapshot.</summary>
      public string SnapshotPath;

      /// <summary>The folder version the snapshot copies (0: the folder's current version).</summary>
      public long ObjVerID;
   }
}
