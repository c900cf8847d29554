namespace VaultLib
{
   /// <summary>
   /// What the server answers for the line history of a range of lines of a file version
   /// (VaultService.BlameRegion; travels over SOAP).
   /// </summary>
   public class VaultBlameRegionResponse
   {
      public VaultBlameRegionResponse()
      {
      }

      /// <summary>The runs of lines of the range, each with the version and user that last changed it.</summary>
      public VaultBlameNode[] Nodes;
   }
}
