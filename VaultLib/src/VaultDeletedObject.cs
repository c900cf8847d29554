namespace VaultLib
{
   /// <summary>
   /// A deleted file or folder that can still be undeleted (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultDeletedObject
   {
      public VaultDeletedObject()
      {
      }

      /// <summary>
      /// Deleted object nID (type flags nType, deletion nDeletionID) named strName at strFullPath.
      /// </summary>
      public VaultDeletedObject(int nType, long nDeletionID, string strName, string strFullPath, VaultDateTime dtDeletionDate,
                                long nID, long nObjVerID, VaultDateTime dtModDate)
      {
         Type = nType;
         DeletionID = nDeletionID;
         Name = strName;
         FullPath = strFullPath;
         DeletionDate = dtDeletionDate;
         ID = nID;
         ObjVerID = nObjVerID;
         ModDate = dtModDate;
      }

      /// <summary>The object's type flags.</summary>
      public int Type { get; set; }
      /// <summary>The deletion's ID.</summary>
      public long DeletionID { get; set; }
      /// <summary>The object's name.</summary>
      public string Name { get; set; }
      /// <summary>The path it was deleted from.</summary>
      public string FullPath { get; set; }
      /// <summary>When it was deleted.</summary>
      public VaultDateTime DeletionDate { get; set; }
      /// <summary>The object's ID.</summary>
      public long ID { get; set; }
      /// <summary>Its last object version.</summary>
      public long ObjVerID { get; set; }
      /// <summary>That version's modification time.</summary>
      public VaultDateTime ModDate { get; set; }

      /// <summary>The object's type flags (the same as Type; bit 0x1 marks a folder; not sent over SOAP).</summary>
      public int Properties
      {
         get { return Type; }
      }
   
      /// <summary>
      /// Writes the deleted object to a stream (a format number 2, then the members; dates as UTC
      /// ticks, 0 for none); ReadVersion2 reads it back.
      /// </summary>
      public void WriteVersion2(System.IO.BinaryWriter bw)
      {
         bw.Write((ushort)2);
         bw.Write(Type);
         bw.Write(DeletionID);
         bw.Write(Name ?? string.Empty);
         bw.Write(FullPath ?? string.Empty);
         bw.Write((DeletionDate != null) ? DeletionDate.ToUniversalTime().Ticks : 0L);
         bw.Write(ID);
         bw.Write(ObjVerID);
         bw.Write((ModDate != null) ? ModDate.ToUniversalTime().Ticks : 0L);
      }

      /// <summary>
      /// Reads a deleted object that WriteVersion2 wrote.
      /// </summary>
      public static VaultDeletedObject ReadVersion2(System.IO.BinaryReader br)
      {
         ushort nVersion = br.ReadUInt16();
         if (nVersion != 2)
         {
            throw new System.IO.InvalidDataException("Unknown deleted object format " + nVersion.ToString());
         }
         VaultDeletedObject vdo = new VaultDeletedObject();
         vdo.Type = br.ReadInt32();
         vdo.DeletionID = br.ReadInt64();
         vdo.Name = br.ReadString();
         vdo.FullPath = br.ReadString();
         long nTicks = br.ReadInt64();
         vdo.DeletionDate = (nTicks != 0) ? new VaultDateTime(nTicks).ToLocalTime() : null;
         vdo.ID = br.ReadInt64();
         vdo.ObjVerID = br.ReadInt64();
         nTicks = br.ReadInt64();
         vdo.ModDate = (nTicks != 0) ? new VaultDateTime(nTicks).ToLocalTime() : null;
         return vdo;
      }
}
}
