namespace VaultLib
{
   /// <summary>
   /// Change of one file between two revisions (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultFileDelta : VaultFSObjectDelta
   {
      public VaultFileDelta()
      {
      }

      /// <summary>The length of the file's version.</summary>
      public long FileLength;
      /// <summary>The CRC-32 of the file's version.</summary>
      public uint FileCRC;
      /// <summary>The file's end-of-line style.</summary>
      public int EOL;
      /// <summary>Non-zero when the file can be merged.</summary>
      public int Mergeable;
   }
}
