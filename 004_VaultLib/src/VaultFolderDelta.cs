namespace VaultLib
{
   /// <summary>
   /// Change of one folder, with its changed entries, between two revisions (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultFolderDelta : VaultFSObjectDelta
   {
      public VaultFolderDelta()
      {
      }

      /// <summary>The changed files directly in the folder; null when none.</summary>
      public VaultFileDelta[] Files;
      /// <summary>The changed folders directly in the folder; null when none.</summary>
      public VaultFolderDelta[] Folders;
   }
}
