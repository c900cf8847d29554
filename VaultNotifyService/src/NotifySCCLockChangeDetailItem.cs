namespace VaultNotifyService
{
    /// <summary>
    /// One file of a check-out list change: which file, by whom, locked or unlocked.
    /// </summary>
    public class NotifySCCLockChangeDetailItem
    {
        /// <summary>
        /// Values of LockChangeType.
        /// </summary>
        public enum ChangeType
        {
            ct_Unlocked = 0,
            ct_Locked = 1
        }

        private long _nFileID;
        private string _strRepositoryPath = string.Empty;
        private byte _nLockChangeType;
        private string _strUserName = string.Empty;

        public NotifySCCLockChangeDetailItem()
        {
        }

        /// <summary>
        /// ObjID of the file; 0 marks a row the message leaves out.
        /// </summary>
        public long FileID
        {
            get { return _nFileID; }
            set { _nFileID = value; }
        }

        public string RepositoryPath
        {
            get { return _strRepositoryPath; }
            set { _strRepositoryPath = value; }
        }

        /// <summary>
        /// A ChangeType value.
        /// </summary>
        public byte LockChangeType
        {
            get { return _nLockChangeType; }
            set { _nLockChangeType = value; }
        }

        public string UserName
        {
            get { return _strUserName; }
            set { _strUserName = value; }
        }
    }
}
