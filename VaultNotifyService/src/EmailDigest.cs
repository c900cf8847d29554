namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// The digest a user has collected: how many messages, from when to when.
    /// </summary>
    public class EmailDigest
    {
        private int _nDigestID;
        private int _nNumItems;
        private VaultDateTime _dtCreated;
        private VaultDateTime _dtLastItem;

        public EmailDigest(int nUserID, int nNumItems, VaultDateTime dtTimeBegin, VaultDateTime dtTimeEnd)
        {
            _nDigestID = nUserID;
            _nNumItems = nNumItems;
            _dtCreated = dtTimeBegin;
            _dtLastItem = dtTimeEnd;
        }

        /// <summary>
        /// The digest's key, which is its user (one digest per user).
        /// </summary>
        public int DigestID
        {
            get { return _nDigestID; }
            set { _nDigestID = value; }
        }

        public int NumItems
        {
            get { return _nNumItems; }
            set { _nNumItems = value; }
        }

        /// <summary>
        /// Time of the first message in the digest.
        /// </summary>
        public VaultDateTime Created
        {
            get { return _dtCreated; }
            set { _dtCreated = value; }
        }

        /// <summary>
        /// Time of the last message in the digest.
        /// </summary>
        public VaultDateTime LastItem
        {
            get { return _dtLastItem; }
            set { _dtLastItem = value; }
        }
    }
}
