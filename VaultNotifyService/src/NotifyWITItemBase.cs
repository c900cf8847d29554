namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// What every work-item notification tells: the item, its project, who it is assigned to and resolved by, its access type and a link to it.
    /// </summary>
    public class NotifyWITItemBase : NotificationItem
    {
        private int _nItemID;
        private string _strItemURL = string.Empty;
        private int _nProjectID;
        private string _strProject = string.Empty;
        private int _nAssigneeID;
        private string _strAssignee = string.Empty;
        private int _nResolverID;
        private string _strResolver = string.Empty;
        private int _nAccessType;

        public NotifyWITItemBase()
        {
        }

        /// <param name="nItemEvent">The NotificationEventType (or VaultTriggerEventType) of the event.</param>
        public NotifyWITItemBase(long nItemEvent, VaultDateTime dtEvent)
            : base(NotificationSource.eWorkItem, nItemEvent, dtEvent)
        {
        }

        public int ItemID
        {
            get { return _nItemID; }
            set { _nItemID = value; }
        }

        /// <summary>
        /// Link to the item in the web client (empty for a deleted item).
        /// </summary>
        public string ItemURL
        {
            get { return _strItemURL; }
            set { _strItemURL = value; }
        }

        public int ProjectID
        {
            get { return _nProjectID; }
            set { _nProjectID = value; }
        }

        public string Project
        {
            get { return _strProject; }
            set { _strProject = value; }
        }

        public int AssigneeID
        {
            get { return _nAssigneeID; }
            set { _nAssigneeID = value; }
        }

        public string Assignee
        {
            get { return _strAssignee; }
            set { _strAssignee = value; }
        }

        public int ResolverID
        {
            get { return _nResolverID; }
            set { _nResolverID = value; }
        }

        public string Resolver
        {
            get { return _strResolver; }
            set { _strResolver = value; }
        }

        /// <summary>
        /// 1 public, 2 private.
        /// </summary>
        public int AccessType
        {
            get { return _nAccessType; }
            set { _nAccessType = value; }
        }
    }
}
