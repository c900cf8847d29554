/*
 * Carries the details of one work-item attachment event: the item's description, a message ID, the
 * attachment's ID, description and file name. The event type and time go to NotifyWITItemBase
 * through the two-argument constructor. Every string field starts empty rather than null, and both
 * IDs start at zero.
 */
namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// An attachment of a work item that was added, changed or deleted.
    /// </summary>
    public class NotifyWITAttachment : NotifyWITItemBase
    {
        /// <summary>
        /// Starting empty means that reading a string before it is set gives an empty string, not
        /// null.
        /// </summary>
        private string _strItemDescription = string.Empty;
        private int _nMsgID;
        private int _nAttID;
        private string _strAttDescription = string.Empty;
        private string _strAttFileName = string.Empty;

        /// <summary>
        /// Sets no field and leaves all values at their initializers; callers fill them through the
        /// setters afterwards.
        /// </summary>
        public NotifyWITAttachment()
        {
        }

        /// <param name="nItemEvent">The NotificationEventType (or VaultTriggerEventType) of the event.</param>
        public NotifyWITAttachment(long nItemEvent, VaultDateTime dtEvent)
            : base(nItemEvent, dtEvent)
        {
        }

        public string ItemDescription
        {
            get { return _strItemDescription; }
            set { _strItemDescription = value; }
        }

        public int MsgID
        {
            get { return _nMsgID; }
            set { _nMsgID = value; }
        }

        public int AttID
        {
            get { return _nAttID; }
            set { _nAttID = value; }
        }

        public string AttDescription
        {
            get { return _strAttDescription; }
            set { _strAttDescription = value; }
        }

        public string AttFileName
        {
            get { return _strAttFileName; }
            set { _strAttFileName = value; }
        }
    }
}
