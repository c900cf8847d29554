/*
 * Holds the state of one work item for a notification. The base part gets the event code and time
 * through the second constructor. Everything else is a set of independent read-write properties
 * over private fields: nothing is computed or checked, and each getter returns exactly what its
 * setter last stored. No setter touches another field, so paired values such as an ID and its
 * name, or an estimate and its unit, agree only if callers set both.
 */
namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// A work item that was added, changed or deleted, with its fields.
    /// </summary>
    public class NotifyWITItem : NotifyWITItemBase
    {
        /// <summary>
        /// Numeric fields start at 0 and keep it until set, so a stored 0 cannot be told apart from
        /// a value that was never assigned.
        /// </summary>
        private int _nTypeID;
        /// <summary>
        /// Every string field starts as an empty string, so a getter returns null only after a
        /// caller has explicitly assigned null.
        /// </summary>
        private string _strType = string.Empty;
        private string _strStatus = string.Empty;
        private string _strCategory = string.Empty;
        private string _strMilestone = string.Empty;
        private string _strPriority = string.Empty;
        private string _strPlatform = string.Empty;
        private string _strTimeEstimate = string.Empty;
        /// <summary>
        /// Kept apart from the text in _strTimeEstimate; neither value is derived from the other.
        /// </summary>
        private int _nTimeEstimateUnitID;
        private int _nReporterID;
        private string _strReporter = string.Empty;
        /// <summary>
        /// Date fields have no initializer and hold the default of VaultDateTime until a setter
        /// runs.
        /// </summary>
        private VaultDateTime _dtCreated;
        private int _nLastModifiedUserID;
        private string _strLastModifiedUser = string.Empty;
        private VaultDateTime _dtLastModified;
        private int _nLastCommentedUserID;
        private string _strLastCommentedUser = string.Empty;
        private VaultDateTime _dtLastCommented;
        private string _strVersion = string.Empty;
        private string _strCustom1 = string.Empty;
        private string _strCustom1Title = string.Empty;
        private string _strCustom2 = string.Empty;
        private string _strCustom2Title = string.Empty;
        private VaultDateTime _dtDueDate;
        private string _strTags = string.Empty;
        private string _strDescription = string.Empty;
        private string _strDetails = string.Empty;
        private string _strChangeCommentSubject = string.Empty;
        private string _strChangeCommentContent = string.Empty;

        /// <summary>
        /// Leaves every field at its initializer value and the base part at whatever its own
        /// parameterless constructor sets; the event code and time come only through the other
        /// constructor.
        /// </summary>
        public NotifyWITItem()
        {
        }

        /// <param name="nItemEvent">The NotificationEventType (or VaultTriggerEventType) of the event.</param>
        public NotifyWITItem(long nItemEvent, VaultDateTime dtEvent)
            : base(nItemEvent, dtEvent)
        {
        }

        public int TypeID
        {
            get { return _nTypeID; }
            set { _nTypeID = value; }
        }

        public string Type
        {
            get { return _strType; }
            set { _strType = value; }
        }

        public string Status
        {
            get { return _strStatus; }
            set { _strStatus = value; }
        }

        public string Category
        {
            get { return _strCategory; }
            set { _strCategory = value; }
        }

        public string Milestone
        {
            get { return _strMilestone; }
            set { _strMilestone = value; }
        }

        public string Priority
        {
            get { return _strPriority; }
            set { _strPriority = value; }
        }

        public string Platform
        {
            get { return _strPlatform; }
            set { _strPlatform = value; }
        }

        /// <summary>
        /// Estimate with its unit, e.g. "3 Hours".
        /// </summary>
        public string TimeEstimate
        {
            get { return _strTimeEstimate; }
            set { _strTimeEstimate = value; }
        }

        /// <summary>
        /// Setting TimeEstimate, for example to "3 Hours", does not change this ID, and setting
        /// this ID does not rewrite the text, so a caller changing the unit must update both.
        /// </summary>
        public int TimeEstimateUnitID
        {
            get { return _nTimeEstimateUnitID; }
            set { _nTimeEstimateUnitID = value; }
        }

        /// <summary>
        /// ReporterID and Reporter are stored separately, with no lookup between them; the same
        /// holds for the last-modified and last-commented user pairs below.
        /// </summary>
        public int ReporterID
        {
            get { return _nReporterID; }
            set { _nReporterID = value; }
        }

        public string Reporter
        {
            get { return _strReporter; }
            set { _strReporter = value; }
        }

        public VaultDateTime Created
        {
            get { return _dtCreated; }
            set { _dtCreated = value; }
        }

        public int LastModifiedUserID
        {
            get { return _nLastModifiedUserID; }
            set { _nLastModifiedUserID = value; }
        }

        public string LastModifiedUser
        {
            get { return _strLastModifiedUser; }
            set { _strLastModifiedUser = value; }
        }

        public VaultDateTime LastModified
        {
            get { return _dtLastModified; }
            set { _dtLastModified = value; }
        }

        public int LastCommentedUserID
        {
            get { return _nLastCommentedUserID; }
            set { _nLastCommentedUserID = value; }
        }

        public string LastCommentedUser
        {
            get { return _strLastCommentedUser; }
            set { _strLastCommentedUser = value; }
        }

        public VaultDateTime LastCommented
        {
            get { return _dtLastCommented; }
            set { _dtLastCommented = value; }
        }

        public string Version
        {
            get { return _strVersion; }
            set { _strVersion = value; }
        }

        /// <summary>
        /// Each custom value has a matching title property; both are plain strings, so either can
        /// be set without the other.
        /// </summary>
        public string Custom1
        {
            get { return _strCustom1; }
            set { _strCustom1 = value; }
        }

        public string Custom1Title
        {
            get { return _strCustom1Title; }
            set { _strCustom1Title = value; }
        }

        public string Custom2
        {
            get { return _strCustom2; }
            set { _strCustom2 = value; }
        }

        public string Custom2Title
        {
            get { return _strCustom2Title; }
            set { _strCustom2Title = value; }
        }

        public VaultDateTime DueDate
        {
            get { return _dtDueDate; }
            set { _dtDueDate = value; }
        }

        public string Tags
        {
            get { return _strTags; }
            set { _strTags = value; }
        }

        /// <summary>
        /// Description and Details are separate fields, and neither getter falls back to the other
        /// when its own value is empty.
        /// </summary>
        public string Description
        {
            get { return _strDescription; }
            set { _strDescription = value; }
        }

        public string Details
        {
            get { return _strDetails; }
            set { _strDetails = value; }
        }

        /// <summary>
        /// Subject of the comment given with a change.
        /// </summary>
        public string ChangeCommentSubject
        {
            get { return _strChangeCommentSubject; }
            set { _strChangeCommentSubject = value; }
        }

        /// <summary>
        /// Starts empty like the subject and is never filled from it.
        /// </summary>
        public string ChangeCommentContent
        {
            get { return _strChangeCommentContent; }
            set { _strChangeCommentContent = value; }
        }
    }
}
