namespace VaultNotifyService
{
    /// <summary>
    /// A user's subscription to the work-item events of a project (or the global subscription when
    /// the user has none for the project): whom to tell, for what, and how.
    /// </summary>
    public class NotifyProjectSubscription
    {
        private int _nUserID;
        private int _nProjSubscriptionID;
        private string _strUserName;
        private string _strUserLogin;
        private string _strEmailAddress;
        private bool _bNotifyOnAttachment;
        private int _nNotifyTriggerOption;
        private NotifyAction _naNotifyAction;
        private bool _bAttachedFiles;

        public NotifyProjectSubscription(int nUserID, int nProjSubscriptionID, string strUserName, string strUserLogin, string strEmailAddress,
                                         bool bNotifyOnAttachment, int nNotifyTriggerOption, NotifyAction naNotifyAction, bool bAttachedFiles)
        {
            _nUserID = nUserID;
            _nProjSubscriptionID = nProjSubscriptionID;
            _strUserName = strUserName;
            _strUserLogin = strUserLogin;
            _strEmailAddress = strEmailAddress;
            _bNotifyOnAttachment = bNotifyOnAttachment;
            _nNotifyTriggerOption = nNotifyTriggerOption;
            _naNotifyAction = naNotifyAction;
            _bAttachedFiles = bAttachedFiles;
        }

        public int UserID
        {
            get { return _nUserID; }
        }

        /// <summary>
        /// The project the subscription is for (another value than the event's project: the global one).
        /// </summary>
        public int ProjSubscriptionID
        {
            get { return _nProjSubscriptionID; }
        }

        public string UserName
        {
            get { return _strUserName; }
        }

        public string UserLogin
        {
            get { return _strUserLogin; }
        }

        public string EmailAddress
        {
            get { return _strEmailAddress; }
        }

        public bool NotifyOnAttachment
        {
            get { return _bNotifyOnAttachment; }
        }

        public int NotifyTriggerOption
        {
            get { return _nNotifyTriggerOption; }
        }

        /// <summary>
        /// Whom to notify: everybody subscribed, only the assignee, or nobody.
        /// </summary>
        public NotifyAction NotifyAction
        {
            get { return _naNotifyAction; }
        }

        public bool AttachedFiles
        {
            get { return _bAttachedFiles; }
        }
    }
}
