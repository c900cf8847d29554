using System.IO;

namespace VaultLib
{
   /// <summary>
   /// The part every history row shares: the object, its version and the time of the change.
   /// </summary>
   public class VaultHistoryItemBase
   {
      protected long _nObjID;
      protected string _strName;
      protected long _nObjVerID;
      protected VaultDateTime _dtTxDate;
      protected ushort _nType;
      protected long _nObjVersion;

      /// <summary>Object id.</summary>
      public long ID { get { return _nObjID; } set { _nObjID = value; } }
      /// <summary>Name (repository path) of the item.</summary>
      public string Name { get { return _strName; } set { _strName = value; } }
      /// <summary>Object version id.</summary>
      public long ObjVerID { get { return _nObjVerID; } set { _nObjVerID = value; } }
      /// <summary>Time of the change.</summary>
      public VaultDateTime TxDate { get { return _dtTxDate; } set { _dtTxDate = value; } }
      /// <summary>A VaultItemType value.</summary>
      public ushort Type { get { return _nType; } set { _nType = value; } }
      /// <summary>Version number.</summary>
      public long Version { get { return _nObjVersion; } set { _nObjVersion = value; } }

      /// <summary>
      /// Writes the members in declaration order (the date as its ticks and kind).
      /// </summary>
      public virtual void Write(BinaryWriter bw)
      {
         bw.Write(ID);
         bw.Write(Name != null ? Name : string.Empty);
         bw.Write(ObjVerID);
         bw.Write(TxDate != null ? TxDate.GetDateTime().Ticks : 0L);
         bw.Write(TxDate != null ? (int)TxDate.GetDateTime().Kind : 0);
         bw.Write(Type);
         bw.Write(Version);
      }

      /// <summary>
      /// Reads the members in the order Write wrote them (a date of 0 ticks stays null).
      /// </summary>
      public virtual void Read(BinaryReader br)
      {
         ID = br.ReadInt64();
         Name = br.ReadString();
         ObjVerID = br.ReadInt64();
         long nTicks = br.ReadInt64();
         int nKind = br.ReadInt32();
         TxDate = (nTicks != 0) ? new VaultDateTime(new System.DateTime(nTicks, (System.DateTimeKind)nKind), nKind) : null;
         Type = br.ReadUInt16();
         Version = br.ReadInt64();
      }
   }
}
