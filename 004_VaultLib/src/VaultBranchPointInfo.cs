namespace VaultLib
{
   /// <summary>
   /// Where a branch was made from (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultBranchPointInfo
   {
      public VaultBranchPointInfo()
      {
      }
   }
}
