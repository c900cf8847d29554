namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// One message saved for a user's digest.
    /// </summary>
    public class DigestItem
    {
        private string _strUserLogin;
        private string _strSubject;
        private string _strBody;
        private string _strBodyHtml;
        private VaultDateTime _dtItemCreated;

        /// <summary>
        /// A kept message, its parts in the order the data store passes them from its row (spgetdigestdetails columns 1, 0, 2, 3, 4: body, subject, HTML body, login, date kept).
        /// </summary>
        public DigestItem(string strBody, string strSubject, string strBodyHtml, string strLogin, VaultDateTime dtCreated)
        {
            _strUserLogin = strLogin;
            _strSubject = strSubject;
            _strBody = strBody;
            _strBodyHtml = strBodyHtml;
            _dtItemCreated = dtCreated;
        }

        public string UserLogin
        {
            get { return _strUserLogin; }
            set { _strUserLogin = value; }
        }

        public string Subject
        {
            get { return _strSubject; }
            set { _strSubject = value; }
        }

        /// <summary>
        /// Plain-text body.
        /// </summary>
        public string Body
        {
            get { return _strBody; }
            set { _strBody = value; }
        }

        /// <summary>
        /// HTML body.
        /// </summary>
        public string BodyHtml
        {
            get { return _strBodyHtml; }
            set { _strBodyHtml = value; }
        }

        public VaultDateTime ItemCreated
        {
            get { return _dtItemCreated; }
            set { _dtItemCreated = value; }
        }
    }
}
