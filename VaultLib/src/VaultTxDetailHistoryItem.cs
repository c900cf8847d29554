namespace VaultLib
{
   /// <summary>
   /// One item of a transaction's history (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultTxDetailHistoryItem
   {
      private int _nTxItem;
      private long _nID;
      private long _nVersion;
      private long _nObjVerID;
      private ushort _nObjectType;
      private ushort _nType;
      private int _nRequestType;
      private string _strItemPath1;
      private string _strItemPath2;
      private string _strComment;
      private string _strName;
      private long _nOtherObjVerID;
      private VaultDateTime _dtModDate;
      private int _nMergeable;
      private int _nEOL;
      private long _nOtherID;
      private long _nOtherVersion;
      private VaultDateTime _dtTxDate;
      private string _strUserLogin;
      private string _strUserName;
      private VaultTransactionHistoryItem[] _arHistoryItems;

      public VaultTxDetailHistoryItem()
      {
      }

      /// <summary>
      /// Number of the item within its transaction.
      /// </summary>
      public int TxItem
      {
         get { return _nTxItem; }
         set { _nTxItem = value; }
      }

      /// <summary>
      /// ObjID of the object the item changed.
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

      public long ObjVerID
      {
         get { return _nObjVerID; }
         set { _nObjVerID = value; }
      }

      /// <summary>
      /// Object type bits as stored; Type holds its low two bits.
      /// </summary>
      public ushort ObjectType
      {
         get { return _nObjectType; }
         set { _nObjectType = value; }
      }

      public ushort Type
      {
         get { return _nType; }
         set { _nType = value; }
      }

      /// <summary>
      /// The request kind (1 check-in, 3/5 add, 6 share, 9 delete, 13 pin, 15 rename, ...).
      /// </summary>
      public int RequestType
      {
         get { return _nRequestType; }
         set { _nRequestType = value; }
      }

      public string ItemPath1
      {
         get { return _strItemPath1; }
         set { _strItemPath1 = value; }
      }

      /// <summary>
      /// Second path of a two-path request (move, share, branch).
      /// </summary>
      public string ItemPath2
      {
         get { return _strItemPath2; }
         set { _strItemPath2 = value; }
      }

      public string Comment
      {
         get { return _strComment; }
         set { _strComment = value; }
      }

      public string Name
      {
         get { return _strName; }
         set { _strName = value; }
      }

      public long OtherObjVerID
      {
         get { return _nOtherObjVerID; }
         set { _nOtherObjVerID = value; }
      }

      public VaultDateTime ModDate
      {
         get { return _dtModDate; }
         set { _dtModDate = value; }
      }

      public int Mergeable
      {
         get { return _nMergeable; }
         set { _nMergeable = value; }
      }

      public int EOL
      {
         get { return _nEOL; }
         set { _nEOL = value; }
      }

      public long OtherID
      {
         get { return _nOtherID; }
         set { _nOtherID = value; }
      }

      public long OtherVersion
      {
         get { return _nOtherVersion; }
         set { _nOtherVersion = value; }
      }

      public VaultDateTime TxDate
      {
         get { return _dtTxDate; }
         set { _dtTxDate = value; }
      }

      public string UserLogin
      {
         get { return _strUserLogin; }
         set { _strUserLogin = value; }
      }

      public string UserName
      {
         get { return _strUserName; }
         set { _strUserName = value; }
      }

      /// <summary>
      /// The history rows the item wrote.
      /// </summary>
      public VaultTransactionHistoryItem[] HistoryItems
      {
         get { return _arHistoryItems; }
         set { _arHistoryItems = value; }
      }
   }
}
