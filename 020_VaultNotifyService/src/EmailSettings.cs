namespace VaultNotifyService
{
    /// <summary>
    /// A user's e-mail notification settings: where mail goes, in which format, and whether it is collected into the daily digest.
    /// </summary>
    public class EmailSettings
    {
        private int _nUserID;
        private string _strUserName;
        private string _strEmailAddress;
        private bool _bDigest;
        private bool _bHtml;
        private bool _bSuppressMyEvents;

        public EmailSettings()
        {
        }

        public int UserID
        {
            get { return _nUserID; }
            set { _nUserID = value; }
        }

        public string UserName
        {
            get { return _strUserName; }
            set { _strUserName = value; }
        }

        /// <summary>
        /// Empty when the user gave none (no mail is sent).
        /// </summary>
        public string EmailAddress
        {
            get { return _strEmailAddress; }
            set { _strEmailAddress = value; }
        }

        /// <summary>
        /// True: messages are saved for the daily digest instead of being sent at once.
        /// </summary>
        public bool Digest
        {
            get { return _bDigest; }
            set { _bDigest = value; }
        }

        public bool Html
        {
            get { return _bHtml; }
            set { _bHtml = value; }
        }

        /// <summary>
        /// True: no mail about the user's own actions.
        /// </summary>
        public bool SuppressMyEvents
        {
            get { return _bSuppressMyEvents; }
            set { _bSuppressMyEvents = value; }
        }
    }
}
