namespace VaultLib
{
   /// <summary>
   /// A transaction was committed: repository RepID moved from revision PrevTxID to TxID.
   /// </summary>
   public class VaultTriggerEventEndTx : VaultTriggerEvent
   {
      protected int _nRepID;
      protected long _nTxID;
      protected long _nPrevTxID;

      public VaultTriggerEventEndTx()
      {
         _nType = VaultTriggerEventType.ENDTX;
      }

      /// <summary>
      /// A commit without a known user (UserID 0).
      /// </summary>
      public VaultTriggerEventEndTx(int nRepID, long nTxID, long nPrevTxID)
         : this(nRepID, nTxID, nPrevTxID, 0)
      {
      }

      public VaultTriggerEventEndTx(int nRepID, long nTxID, long nPrevTxID, int nUserID)
         : base(VaultTriggerEventType.ENDTX, nUserID, null)
      {
         _nRepID = nRepID;
         _nTxID = nTxID;
         _nPrevTxID = nPrevTxID;
      }

      public int RepID
      {
         get { return _nRepID; }
         set { _nRepID = value; }
      }

      /// <summary>
      /// The committed transaction, which is the repository's new revision.
      /// </summary>
      public long TxID
      {
         get { return _nTxID; }
         set { _nTxID = value; }
      }

      /// <summary>
      /// The repository's revision before the commit (-1 when unknown).
      /// </summary>
      public long PrevTxID
      {
         get { return _nPrevTxID; }
         set { _nPrevTxID = value; }
      }

      public override string ToString()
      {
         return string.Format("{0}, repository {1}, transaction {2} (previous {3})", base.ToString(), _nRepID, _nTxID, _nPrevTxID);
      }
   }
}
