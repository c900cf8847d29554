namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// A committed change set: repository, transaction, comment and the items the user is told about.
    /// </summary>
    public class NotifySCCChangeSet : NotificationItem
    {
        private long _nTxID;
        private int _nRepID = -1;
        private string _strRepository = string.Empty;
        private string _strChangeSetComment;
        private VaultTxDetailHistoryItem[] _arChangeSetItems = new VaultTxDetailHistoryItem[0];

        public NotifySCCChangeSet()
        {
        }

        public NotifySCCChangeSet(VaultDateTime dtEvent)
            : base(NotificationSource.eChangeSet, (long)NotificationEventType.eEventTypeSCCItemUndoCheckout, dtEvent)
        {
        }

        public long TxID
        {
            get { return _nTxID; }
            set { _nTxID = value; }
        }

        public int RepID
        {
            get { return _nRepID; }
            set { _nRepID = value; }
        }

        public string Repository
        {
            get { return _strRepository; }
            set { _strRepository = value; }
        }

        public string ChangeSetComment
        {
            get { return _strChangeSetComment; }
            set { _strChangeSetComment = value; }
        }

        /// <summary>
        /// The transaction's items (an item with ItemPath1 "..." marks that more were left out).
        /// </summary>
        public VaultTxDetailHistoryItem[] ChangeSetItems
        {
            get { return _arChangeSetItems; }
            set { _arChangeSetItems = value; }
        }
    }
}
