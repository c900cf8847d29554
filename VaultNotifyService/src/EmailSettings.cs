using System;
using System.Collections.Generic;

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
        private int[] _arSCCEndTxRequestTypes;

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

        /// <summary>
        /// The commit request types (VaultRequestType) the user chose in the notification criteria; null: the user has
        /// no criteria, so every kind of commit is mailed.
        /// </summary>
        public int[] SCCEndTxRequestTypes
        {
            get { return _arSCCEndTxRequestTypes; }
            set { _arSCCEndTxRequestTypes = value; }
        }

        /// <summary>
        /// The changes of hashUser (path to changes) whose request types the user chose.
        /// </summary>
        public Dictionary<string, List<UserChange>> ChosenChanges(Dictionary<string, List<UserChange>> hashUser)
        {
            if (_arSCCEndTxRequestTypes == null)
                return hashUser;
            Dictionary<string, List<UserChange>> hashChosen = new Dictionary<string, List<UserChange>>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, List<UserChange>> pair in hashUser)
            {
                List<UserChange> listChosen = pair.Value.FindAll(uc => Array.IndexOf(_arSCCEndTxRequestTypes, uc.TxChgDesc.TxType) >= 0);
                if (listChosen.Count > 0)
                    hashChosen.Add(pair.Key, listChosen);
            }
            return hashChosen;
        }
    }
}
