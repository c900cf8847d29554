using System.IO;

namespace VaultLib
{
   /// <summary>
   /// One label and the item it is applied to (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// The labelled object (ID, Type, Version, ObjVerID, TxDate) and the label's name (Name, also Label) come from VaultHistoryItemBase.
   /// </summary>
   public class VaultLabelItemX : VaultHistoryItemBase
   {
      protected long _nTxID;
      protected VaultDateTime _dtLabelDate;
      protected string _strComment;
      protected int _nUserID;
      protected string _strUserName;
      protected string _strUserLogin;
      protected long _nLabelID;
      protected long _nRootObjID;
      protected int _nNumChanges;
      protected ushort _cbLabelType;
      protected VaultDateTime _dtLastChange;
      protected string _strLabelCreationPath;
      protected string _strLabelPath;
      protected string _strCurrentPath;

      public VaultLabelItemX()
      {
      }

      /// <summary>The label's kind.</summary>
      public ushort LabelType { get { return _cbLabelType; } set { _cbLabelType = value; } }
      /// <summary>The label's ID; -1 when none.</summary>
      public long LabelID { get { return _nLabelID; } set { _nLabelID = value; } }
      /// <summary>The labelled root object.</summary>
      public long RootID { get { return _nRootObjID; } set { _nRootObjID = value; } }
      /// <summary>The transaction that made the label.</summary>
      public long TxID { get { return _nTxID; } set { _nTxID = value; } }
      /// <summary>When the label was made.</summary>
      public VaultDateTime LabelDate { get { return _dtLabelDate; } set { _dtLabelDate = value; } }
      /// <summary>Who made it.</summary>
      public int UserID { get { return _nUserID; } set { _nUserID = value; } }
      /// <summary>That user's name.</summary>
      public string UserName { get { return _strUserName; } set { _strUserName = value; } }
      /// <summary>That user's login.</summary>
      public string UserLogin { get { return _strUserLogin; } set { _strUserLogin = value; } }
      /// <summary>The label's name (kept in the base Name).</summary>
      public string Label { get { return _strName; } set { _strName = value; } }
      /// <summary>The path the label was made at.</summary>
      public string LabelCreationPath { get { return _strLabelCreationPath; } set { _strLabelCreationPath = value; } }
      /// <summary>The labelled item's path in the label.</summary>
      public string LabelPath { get { return _strLabelPath; } set { _strLabelPath = value; } }
      /// <summary>The item's current path.</summary>
      public string CurrentPath { get { return _strCurrentPath; } set { _strCurrentPath = value; } }
      /// <summary>How often the label was changed.</summary>
      public int NumberChanges { get { return _nNumChanges; } set { _nNumChanges = value; } }
      /// <summary>When it was last changed.</summary>
      public VaultDateTime LastChange { get { return _dtLastChange; } set { _dtLastChange = value; } }
      /// <summary>The label's comment.</summary>
      public string Comment { get { return _strComment; } set { _strComment = value; } }

      /// <summary>
      /// Writes the base members, then the transaction, the label date (UTC ticks, 0 for none)
      /// and the comment and user strings, each after a flag saying whether it is set.
      /// </summary>
      public override void Write(BinaryWriter bw)
      {
         base.Write(bw);
         bw.Write(_nTxID);
         bw.Write((_dtLabelDate != null) ? _dtLabelDate.ToUniversalTime().Ticks : 0L);
         WriteOptionalString(bw, _strComment);
         WriteOptionalString(bw, _strUserName);
         WriteOptionalString(bw, _strUserLogin);
      }

      /// <summary>
      /// Reads what Write wrote, in the same order.
      /// </summary>
      public override void Read(BinaryReader br)
      {
         base.Read(br);
         _nTxID = br.ReadInt64();
         long nTicks = br.ReadInt64();
         _dtLabelDate = (nTicks != 0) ? new VaultDateTime(nTicks).ToLocalTime() : null;
         _strComment = ReadOptionalString(br);
         _strUserName = ReadOptionalString(br);
         _strUserLogin = ReadOptionalString(br);
      }

      private static void WriteOptionalString(BinaryWriter bw, string strValue)
      {
         bw.Write(strValue != null);
         if (strValue != null)
         {
            bw.Write(strValue);
         }
      }

      private static string ReadOptionalString(BinaryReader br)
      {
         return br.ReadBoolean() ? br.ReadString() : null;
      }
   }
}
