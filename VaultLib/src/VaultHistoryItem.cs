using System;
using System.IO;

namespace VaultLib
{
   /// <summary>
   /// One row of an item's history (travels over SOAP). The server keeps a query's rows in a file with Write and reads
   /// the requested page back with Read.
   /// </summary>
   public class VaultHistoryItem
   {
      public VaultHistoryItem()
      {
      }

      /// <summary>Object id.</summary>
      public long ID;
      /// <summary>Version number.</summary>
      public long Version;
      /// <summary>Object version id.</summary>
      public long ObjVerID;
      /// <summary>Object type (folder or file).</summary>
      public ushort Type;
      /// <summary>Transaction id.</summary>
      public long TxID;
      /// <summary>Time of the transaction.</summary>
      public VaultDateTime TxDate;
      /// <summary>Login of the user.</summary>
      public string UserLogin;
      /// <summary>Name of the user.</summary>
      public string UserName;
      /// <summary>Comment of the change.</summary>
      public string Comment;
      /// <summary>Name of the item.</summary>
      public string Name;
      /// <summary>Name the item had then.</summary>
      public string HistoricName;
      /// <summary>Action code of the row (10 added, 20 branched, 60 checked in, ...).</summary>
      public int HistItemType;
      /// <summary>First detail of the action (a name or path).</summary>
      public string MiscInfo1;
      /// <summary>Second detail of the action.</summary>
      public string MiscInfo2;

      /// <summary>Empties every member, so the object can take the next row.</summary>
      public void Clear()
      {
         ID = 0;
         Version = 0;
         ObjVerID = 0;
         Type = 0;
         TxID = 0;
         TxDate = null;
         UserLogin = null;
         UserName = null;
         Comment = null;
         Name = null;
         HistoricName = null;
         HistItemType = 0;
         MiscInfo1 = null;
         MiscInfo2 = null;
      }

      /// <summary>Appends the item to a query file.</summary>
      public void Write(BinaryWriter bw)
      {
         bw.Write(ID);
         bw.Write(Version);
         bw.Write(ObjVerID);
         bw.Write(Type);
         bw.Write(TxID);
         bw.Write((TxDate == null) ? DateTime.MinValue.Ticks : TxDate.GetDateTime().Ticks);
         WriteString(bw, UserLogin);
         WriteString(bw, UserName);
         WriteString(bw, Comment);
         WriteString(bw, Name);
         WriteString(bw, HistoricName);
         bw.Write(HistItemType);
         WriteString(bw, MiscInfo1);
         WriteString(bw, MiscInfo2);
      }

      /// <summary>Reads the next item of a query file.</summary>
      public static VaultHistoryItem Read(BinaryReader br)
      {
         VaultHistoryItem item = new VaultHistoryItem();
         item.ID = br.ReadInt64();
         item.Version = br.ReadInt64();
         item.ObjVerID = br.ReadInt64();
         item.Type = br.ReadUInt16();
         item.TxID = br.ReadInt64();
         item.TxDate = new VaultDateTime(new DateTime(br.ReadInt64()), VaultDateTime.LocalKind);
         item.UserLogin = ReadString(br);
         item.UserName = ReadString(br);
         item.Comment = ReadString(br);
         item.Name = ReadString(br);
         item.HistoricName = ReadString(br);
         item.HistItemType = br.ReadInt32();
         item.MiscInfo1 = ReadString(br);
         item.MiscInfo2 = ReadString(br);
         return item;
      }

      private static void WriteString(BinaryWriter bw, string str)
      {
         bw.Write(str != null);
         if (str != null)
            bw.Write(str);
      }

      private static string ReadString(BinaryReader br)
      {
         return br.ReadBoolean() ? br.ReadString() : null;
      }
   }
}
