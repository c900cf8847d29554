using System.IO;

namespace VaultLib
{
   /// <summary>
   /// The part every history row shares: the object, its version and the time of the change.
   /// </summary>
   public class VaultHistoryItemBase
   {
      /// <summary>Object id.</summary>
      public long ID;
      /// <summary>Name (repository path) of the item.</summary>
      public string Name;
      /// <summary>Object version id.</summary>
      public long ObjVerID;
      /// <summary>Time of the change.</summary>
      public VaultDateTime TxDate;
      /// <summary>A VaultItemType value.</summary>
      public ushort Type;
      /// <summary>Version number.</summary>
      public long Version;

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
   }
}
