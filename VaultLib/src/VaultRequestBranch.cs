namespace VaultLib
{
   /// <summary>
   /// A request to branch a folder (travels over SOAP).
   /// </summary>
   public class VaultRequestBranch : VaultRequestItem
   {
      public VaultRequestBranch()
      {
         _mtType = VaultRequestType.Branch;
      }

      /// <summary>Which modification time the items of the branch get.</summary>
      public BranchingModTime ModTime;
   }
}
