namespace VaultLib
{
   /// <summary>
   /// A request to add a file (travels over SOAP).
   /// </summary>
   public class VaultRequestAddFile : VaultRequestItem
   {
      public VaultRequestAddFile()
      {
         _mtType = VaultRequestType.AddFile;
      }

      /// <summary>Comment of the change.</summary>
      public string Comment;

      /// <summary>CRC-32 of the file's full content.</summary>
      public uint FileCRC;

      /// <summary>Length of the full file.</summary>
      public long FileLength;

      /// <summary>Length of the uploaded delta.</summary>
      public long FileDeltaLength;

      /// <summary>Modification time of the file.</summary>
      public VaultDateTime TimeStamp;

      /// <summary>The content has been uploaded.</summary>
      public bool FileUploaded;

      /// <summary>Server file holding the uploaded delta.</summary>
      public string UploadedFilename;

      /// <summary>Server file holding the delta from an empty file, when one was made.</summary>
      public string NewFullDeltaFileName;
   }
}
