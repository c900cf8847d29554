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

      /// <summary>
      /// Writes the folder, its files and (recursively) its folders to bw: for each object ID,
      /// object version, version, name, other name, change, pinned-from version, modified and
      /// transaction time (ticks, UTC; 0 when not set), ref count and the snapshot, branched and
      /// virtual flags; files add length, CRC, EOL and mergeable; each list is preceded by its
      /// count.
      /// </summary>
      public void Write(System.IO.BinaryWriter bw)
      {
         WriteObject(bw, this);
         VaultFileDelta[] files = Files ?? new VaultFileDelta[0];
         bw.Write(files.Length);
         foreach (VaultFileDelta fd in files)
         {
            WriteObject(bw, fd);
            bw.Write(fd.FileLength);
            bw.Write(fd.FileCRC);
            bw.Write(fd.EOL);
            bw.Write(fd.Mergeable);
         }
         VaultFolderDelta[] folders = Folders ?? new VaultFolderDelta[0];
         bw.Write(folders.Length);
         foreach (VaultFolderDelta vfd in folders)
         {
            vfd.Write(bw);
         }
      }

      /// <summary>
      /// Reads into this folder what Write wrote to br: the folder, its files and (recursively)
      /// its folders; a time written as 0 is read as not set.
      /// </summary>
      public void Read(System.IO.BinaryReader br)
      {
         ReadObject(br, this);
         Files = new VaultFileDelta[br.ReadInt32()];
         for (int i = 0; i < Files.Length; i++)
         {
            VaultFileDelta fd = Files[i] = new VaultFileDelta();
            ReadObject(br, fd);
            fd.FileLength = br.ReadInt64();
            fd.FileCRC = br.ReadUInt32();
            fd.EOL = br.ReadInt32();
            fd.Mergeable = br.ReadInt32();
         }
         Folders = new VaultFolderDelta[br.ReadInt32()];
         for (int i = 0; i < Folders.Length; i++)
         {
            Folders[i] = new VaultFolderDelta();
            Folders[i].Read(br);
         }
      }

      private static void ReadObject(System.IO.BinaryReader br, VaultFSObjectDelta d)
      {
         d.ID = br.ReadInt64();
         d.ObjVerID = br.ReadInt64();
         d.Version = br.ReadInt64();
         d.Name = br.ReadString();
         d.Name2 = br.ReadString();
         d.Change = br.ReadInt32();
         d.PinFromObjVerID = br.ReadInt64();
         long nTicks = br.ReadInt64();
         d.ModifiedDate = (nTicks != 0) ? new VaultDateTime(nTicks) : null;
         nTicks = br.ReadInt64();
         d.TxDate = (nTicks != 0) ? new VaultDateTime(nTicks) : null;
         d.RefCount = br.ReadInt32();
         d.Snapshot = br.ReadBoolean();
         d.Branched = br.ReadBoolean();
         d.Virtual = br.ReadBoolean();
      }

      private static void WriteObject(System.IO.BinaryWriter bw, VaultFSObjectDelta d)
      {
         bw.Write(d.ID);
         bw.Write(d.ObjVerID);
         bw.Write(d.Version);
         bw.Write(d.Name ?? string.Empty);
         bw.Write(d.Name2 ?? string.Empty);
         bw.Write(d.Change);
         bw.Write(d.PinFromObjVerID);
         bw.Write((d.ModifiedDate != null) ? d.ModifiedDate.ToUniversalDateTime().Ticks : 0L);
         bw.Write((d.TxDate != null) ? d.TxDate.ToUniversalDateTime().Ticks : 0L);
         bw.Write(d.RefCount);
         bw.Write(d.Snapshot);
         bw.Write(d.Branched);
         bw.Write(d.Virtual);
      }
   }
}
