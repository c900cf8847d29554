using System;

namespace VaultLib
{
   /// <summary>
   /// One item of a shelveset.
   /// </summary>
   public class ShelvesetItem
   {
      /// <summary>The shelveset's ID.</summary>
      public long SSID;
      /// <summary>The item's number in the shelveset.</summary>
      public int SSItemID;
      /// <summary>The item's name.</summary>
      public string Name;
      /// <summary>The item's repository path.</summary>
      public string RepositoryPath;
      /// <summary>What was done to the item.</summary>
      public string Details;
      /// <summary>The change type.</summary>
      public int Type;
      /// <summary>The item's comment.</summary>
      public string Comment;
      /// <summary>The object version it is based on.</summary>
      public long ObjVerId;
      /// <summary>The path of object IDs.</summary>
      public string ObjFullPath;
      /// <summary>The object's ID.</summary>
      public long ObjId;
      /// <summary>Whether ObjFullPath is complete.</summary>
      public bool CompleteObjPath;
      /// <summary>The modification time; null when not set.</summary>
      public VaultDateTime ModifiedDate;
      /// <summary>The row of the item in the IDE client.</summary>
      public int IDEClientRowNum;
      /// <summary>The item's serialized change.</summary>
      public byte[] SerializedContents;
      /// <summary>Token of the upload holding the item's content.</summary>
      public string FileToken;
      /// <summary>The content has been uploaded.</summary>
      public bool FileUploaded;
      /// <summary>Server file holding the uploaded content.</summary>
      public string UploadedFilename;
      /// <summary>Length of the full file.</summary>
      public long FileLength;
      /// <summary>CRC-32 of the full file.</summary>
      public uint FileCRC;
   }
}
