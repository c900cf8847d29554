/*
 * Holds the data of one work-item comment notification. The base class supplies the item, project,
 * assignee, resolver and the work-item source, and this class adds the item's description and the
 * comment's ID, subject and text as settable properties.
 */
namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// A comment of a work item that was added, changed or deleted.
    /// </summary>
    public class NotifyWITComment : NotifyWITItemBase
    {
        /// <summary>
        /// The text fields start empty rather than null, and MsgID starts at 0, so an object made
        /// by either constructor reads as empty until these are set.
        /// </summary>
        private string _strItemDescription = string.Empty;
        private int _nMsgID;
        private string _strMsgSubject = string.Empty;
        private string _strMsg = string.Empty;

        public NotifyWITComment()
        {
        }

        /// <param name="nItemEvent">The NotificationEventType (or VaultTriggerEventType) of the event.</param>
        public NotifyWITComment(long nItemEvent, VaultDateTime dtEvent)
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

        public string MsgSubject
        {
            get { return _strMsgSubject; }
            set { _strMsgSubject = value; }
        }

        public string Msg
        {
            get { return _strMsg; }
            set { _strMsg = value; }
        }
    }
}
