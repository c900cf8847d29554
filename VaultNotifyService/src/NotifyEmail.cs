/*
 * Holds one outgoing e-mail as four values: subject, recipient, body and a flag for the body's
 * format. The constructor sets all four, and each property reads or replaces one field. Nothing is
 * checked, so null or empty strings are stored as given.
 */
namespace VaultNotifyService
{
    /// <summary>
    /// One e-mail waiting to be sent.
    /// </summary>
    public class NotifyEmail
    {
        private string _strSubject;
        private string _strTo;
        private string _strBody;
        /// <summary>
        /// Stored and returned only; no code in this class reads it.
        /// </summary>
        private bool _bHtml;

        public NotifyEmail(string strSubject, string strTo, string strBody, bool bHtml)
        {
            _strSubject = strSubject;
            _strTo = strTo;
            _strBody = strBody;
            _bHtml = bHtml;
        }

        public string Subject
        {
            get { return _strSubject; }
            set { _strSubject = value; }
        }

        /// <summary>
        /// Recipient as "Name" <address>.
        /// </summary>
        public string To
        {
            get { return _strTo; }
            set { _strTo = value; }
        }

        public string Body
        {
            get { return _strBody; }
            set { _strBody = value; }
        }

        public bool Html
        {
            get { return _bHtml; }
            set { _bHtml = value; }
        }
    }
}
