namespace VaultLib
{
   /// <summary>
   /// One history row of a transaction item: the object it touched and what happened to it
   /// (HistItemType, e.g. 80 delete, 120/130 move, 150 pin), with two free texts (travels over SOAP).
   /// </summary>
   public class VaultTransactionHistoryItem
   {
      private long _nID;
      private long _nVersion;
      private byte _nHistItemType;
      private long _nObjVerID;
      private string _strMisc1;
      private string _strMisc2;

      public VaultTransactionHistoryItem()
      {
      }

      /// <summary>
      /// ObjID of the object the history row is about.
      /// </summary>
      public long ID
      {
         get { return _nID; }
         set { _nID = value; }
      }

      public long Version
      {
         get { return _nVersion; }
         set { _nVersion = value; }
      }

      public byte HistItemType
      {
         get { return _nHistItemType; }
         set { _nHistItemType = value; }
      }

      public long ObjVerID
      {
         get { return _nObjVerID; }
         set { _nObjVerID = value; }
      }

      /// <summary>
      /// First free text of the row (e.g. a path).
      /// </summary>
      public string Misc1
      {
         get { return _strMisc1; }
         set { _strMisc1 = value; }
      }

      /// <summary>
      /// Second free text of the row (e.g. the old name of a rename).
      /// </summary>
      public string Misc2
      {
         get { return _strMisc2; }
         set { _strMisc2 = value; }
      }
   }
}
