namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// A change of a check-out list: the repository and the files locked or unlocked.
    /// </summary>
    public class NotifySCCLockChange : NotificationItem
    {
        private int _nRepID = -1;
        private string _strRepository = string.Empty;
        private NotifySCCLockChangeDetailItem[] _arSCCLockDetails = new NotifySCCLockChangeDetailItem[0];

        public NotifySCCLockChange()
        {
        }

        public NotifySCCLockChange(VaultDateTime dtEvent)
            : base(NotificationSource.eLockChange, (long)NotificationEventType.eEventTypeSCCChecksumUndoCheckout, dtEvent)
        {
        }

        /// <summary>
        /// The repository of the check-out list; -1 until the first detail row sets it.
        /// </summary>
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

        public NotifySCCLockChangeDetailItem[] SCCLockDetails
        {
            get { return _arSCCLockDetails; }
            set { _arSCCLockDetails = value; }
        }
    }
}
