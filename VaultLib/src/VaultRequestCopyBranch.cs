namespace VaultLib
{
   /// <summary>
   /// A request to branch a folder by copying it (travels over SOAP).
   /// </summary>
   public class VaultRequestCopyBranch : VaultRequestBranch
   {
      public VaultRequestCopyBranch()
      {
         _mtType = VaultRequestType.CopyBranch;
      }

      /// <summary>Path of the new branch.</summary>
      public string DestBranchPath;

      /// <summary>The version the branch copies (0: the item's current version).</summary>
      public long ObjVerID;
   }
}
