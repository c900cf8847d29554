namespace VaultNotifyService
{
    /// <summary>
    /// A change in a transaction that a user is to be told about (by subscription or watch), at one repository path.
    /// </summary>
    public class UserChange
    {
        private int _nUserID;
        private string _strPath;
        private TxChangeDescription _tcdTxChgDesc;

        public UserChange()
        {
        }

        public int UserID
        {
            get { return _nUserID; }
            set { _nUserID = value; }
        }

        public string Path
        {
            get { return _strPath; }
            set { _strPath = value; }
        }

        public TxChangeDescription TxChgDesc
        {
            get { return _tcdTxChgDesc; }
            set { _tcdTxChgDesc = value; }
        }
    }
}
