namespace VaultLib
{
   /// <summary>
   /// The server's answer to a download request: what the file is and the token to fetch the
   /// content with (travels over SOAP).
   /// </summary>
   public class VaultResponseGetFile : VaultResponseItem
   {
      public VaultResponseGetFile()
      {
         FileToken = System.Guid.NewGuid().ToString();
      }

      /// <summary>An answer with the given status.</summary>
      public VaultResponseGetFile(int nStatus) : base(nStatus)
      {
         FileToken = System.Guid.NewGuid().ToString();
      }

      /// <summary>Object id of the file.</summary>
      public long ID;
      /// <summary>Object version sent.</summary>
      public long ObjVerID;
      /// <summary>Version number sent.</summary>
      public long Version;
      /// <summary>Token of the download.</summary>
      public string FileToken;
      /// <summary>Length of the full file.</summary>
      public long FileLength;
      /// <summary>Length of the delta sent.</summary>
      public long FileDeltaLength;
      /// <summary>Length of the stored delta the version was made from.</summary>
      public long DeltaFileInfoIDLength;
      /// <summary>CRC-32 of the full file.</summary>
      public uint FileCRC;
      /// <summary>End-of-line style of the file.</summary>
      public int EOL;
      /// <summary>Modification time of the file.</summary>
      public VaultDateTime ModifiedDate;
      /// <summary>Time of the transaction that made the version.</summary>
      public VaultDateTime TxDate;
   }
}
