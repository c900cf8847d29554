namespace VaultNotifyService
{
    using System.Xml.Serialization;
    using VaultLib;

    /// <summary>
    /// One notification a client retrieves (RetrieveNotifications): the event, when it happened and
    /// who caused it. Derived items carry the details of change sets, check-out changes and work items.
    /// </summary>
    [XmlInclude(typeof(NotifySCCChangeSet))]
    [XmlInclude(typeof(NotifySCCLockChange))]
    [XmlInclude(typeof(NotifyWITItem))]
    [XmlInclude(typeof(NotifyWITComment))]
    [XmlInclude(typeof(NotifyWITAttachment))]
    public class NotificationItem
    {
        /// <summary>
        /// What the notification is about.
        /// </summary>
        public enum NotificationSource
        {
            eItemChange = 0,
            eChangeSet = 1,
            eLockChange = 2,
            eWorkItem = 3
        }

        private NotificationSource _nsSource;
        private long _nItemEvent;
        private VaultDateTime _dtItemDateTime;
        private int _nUserID;
        private string _strUserLogin = string.Empty;

        public NotificationItem()
        {
        }

        /// <param name="nItemEvent">The NotificationEventType of the stored event.</param>
        public NotificationItem(NotificationSource nsSource, long nItemEvent, VaultDateTime dtItemDateTime)
        {
            _nsSource = nsSource;
            _nItemEvent = nItemEvent;
            _dtItemDateTime = dtItemDateTime;
        }

        public NotificationSource Source
        {
            get { return _nsSource; }
            set { _nsSource = value; }
        }

        /// <summary>
        /// The NotificationEventType (= VaultTriggerEventType value) of the event.
        /// </summary>
        public long ItemEvent
        {
            get { return _nItemEvent; }
            set { _nItemEvent = value; }
        }

        public VaultDateTime ItemDateTime
        {
            get { return _dtItemDateTime; }
            set { _dtItemDateTime = value; }
        }

        /// <summary>
        /// The user whose action raised the event.
        /// </summary>
        public int UserID
        {
            get { return _nUserID; }
            set { _nUserID = value; }
        }

        public string UserLogin
        {
            get { return _strUserLogin; }
            set { _strUserLogin = value; }
        }
    }
}
