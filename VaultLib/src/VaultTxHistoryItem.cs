using System;
using System.IO;

namespace VaultLib
{
   /// <summary>
   /// One transaction of a folder's or file's version history (travels over SOAP). The server keeps a query's rows in a file with Write and reads
   /// the requested page back with Read.
   /// </summary>
   public class VaultTxHistoryItem
   {
      public VaultTxHistoryItem()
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
      }

      /// <summary>Reads the next item of a query file.</summary>
      public static VaultTxHistoryItem Read(BinaryReader br)
      {
         VaultTxHistoryItem item = new VaultTxHistoryItem();
         item.ID = br.ReadInt64();
         item.Version = br.ReadInt64();
         item.ObjVerID = br.ReadInt64();
         item.Type = br.ReadUInt16();
         item.TxID = br.ReadInt64();
         item.TxDate = new VaultDateTime(new DateTime(br.ReadInt64()), VaultDateTime.LocalKind);
         item.UserLogin = ReadString(br);
         item.UserName = ReadString(br);
         item.Comment = ReadString(br);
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
