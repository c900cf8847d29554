namespace VaultNotifyService
{
    /// <summary>
    /// What one transaction item did, in words, with the request type that subscriptions are keyed on.
    /// </summary>
    public class TxChangeDescription
    {
        private int _nTxItemID;
        private int _nTxType;
        private string _strComment;
        private string _strChangeDescription;

        public TxChangeDescription()
        {
        }

        public int TxItemID
        {
            get { return _nTxItemID; }
            set { _nTxItemID = value; }
        }

        /// <summary>
        /// Request type of the item (subscriptions are kept per request type).
        /// </summary>
        public int TxType
        {
            get { return _nTxType; }
            set { _nTxType = value; }
        }

        public string Comment
        {
            get { return _strComment; }
            set { _strComment = value; }
        }

        public string ChangeDescription
        {
            get { return _strChangeDescription; }
            set { _strChangeDescription = value; }
        }
    }
}
