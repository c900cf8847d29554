/*
 * Declares the notification service's public enums and the internal contract for its data store.
 * The store covers recording notification events, finding subscribers, watchers and security
 * rights, building digests, sending email and purging data. All members except the two connection
 * getters return an int, and most deliver their data through out or ref parameters. The enums give
 * item types, notify actions and access levels fixed numeric values.
 */
namespace VaultNotifyService
{
    using Microsoft.Win32;
    using System.Collections.Generic;
    using System.Net.Mail;
    using System.Net.Mime;
    using System.Web;
    using VaultLib;
    using VaultPluginLib;

    /// <summary>
    /// Undefined is -1 and the named levels start at 1, so an unset AccessType field, which
    /// defaults to 0, matches no named member.
    /// </summary>
    public enum AccessType
    {
        Undefined = -1,
        Public = 1,
        Private = 2
    }

    /// <summary>
    /// Overloads in this contract share a name and are told apart only by parameter lists, so a
    /// call picks its behaviour from the argument types it passes.
    /// </summary>
    internal interface IVaultNotifyDataStore
    {
        /// <summary>
        /// The four overloads record an event from a single native ID, optionally with a
        /// change-comment message ID or deleted-values XML. The last overload takes an array of
        /// co-list IDs instead of a native ID. Each overload reports the new event's ID through the
        /// out parameter.
        /// </summary>
        int AddNotificationEvent(int nEventType, long nNativeID, VaultDateTime dtEvent, out int nNotificationEventID);
        int AddNotificationEvent(int nEventType, long nNativeID, VaultDateTime dtEvent, int nChgCommentMsgID, out int nNotificationEventID);
        int AddNotificationEvent(int nEventType, long nNativeID, VaultDateTime dtEvent, string strDeletedEventValuesXml, out int nNotificationEventID);
        int AddNotificationEvent(int nEventType, int[] nCoListIDs, VaultDateTime dtEvent, out int nNotificationEventID);
        int ClearDigest(int nDigestID, int nNumItems);
        int CheckUserRepository(int nRepID, int nUserID, out bool bUserHasAccess);
        int CompareVaultSessionIDToLogin(int nUserID, string strSessionID, out bool bValidSessionID);
        /// <summary>
        /// Both connection getters take a command timeout and return a connection object rather
        /// than an int.
        /// </summary>
        VaultPluginLib.PluginSQLConn GetSqlNotifyConn(int nCmdTimeout);
        VaultPluginLib.PluginSQLConn GetSqlVaultConn(int nCmdTimeout);
        int GenerateApplicationNotifications(int nNotificationEventID, int nNotificationEventType, VaultDateTime dtNotificationEventDateTime, int nEventUserID, string strAuthTokenUserXml);
        int GetCOListIDs(int nNotificationEventID, out List<long> listCOListIDs);
        /// <summary>
        /// These collections are passed by ref rather than out, so C# requires the caller to assign
        /// the variable before the call.
        /// </summary>
        int GetDigestDetails(int nUserID, ref List<DigestItem> listDigestDetails);
        int GetDigestHeaders(ref Dictionary<int, EmailDigest> hashDigestHeaders);
        int GetDigestSendTime(ref VaultDateTime dtDigestSendTime, ref VaultDateTime dtDigestLastSent);
        int GetEventSubscribers(int nNotificationEventID, int nProjectID, int nItemID, out List<int> listEventSubscribers);
        int GetNotificationEventDetails(int nNotificationEventID, out string strUserName, out VaultDateTime dtEventDateTime);
        /// <summary>
        /// The overloads are chosen by the ref argument's type: item, attachment, comment or lock
        /// change. The lock-change overload is keyed by a long co-list ID instead of a user ID.
        /// </summary>
        int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITItem nwiti);
        int GetNotificationItemDetails(int nUserID, ref NotifyWITAttachment nwita);
        int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITAttachment nwita);
        int GetNotificationItemDetails(int nUserID, bool bCheckLoginAgainstOrig, ref NotifyWITComment nwitc);
        int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITComment nwitc);
        int GetNotificationItemDetails(long nCOListID, int nNotificationID, bool bForDisplay, int nDetailThreshold, ref NotifySCCLockChange nscclc);
        int GetNotificationItems(int nUserID, string strSessionID, string strVaultServerBaseURL, int nDetailThreshold, ref List<NotificationItem> listItems);
        int GetProjectSubscriptions(int nNotificationEventID, int nProjectID, int nItemTypeID, out Dictionary<int, NotifyProjectSubscription> htProjectSubscriptions);
        int GetSubscriptions(long nTxID, ref Dictionary<int, List<int>> hashSubscriptions);
        int GetTxItemDetail(long nTxID, out int nUserID, out string strLogin, out string strChangeSetComment, out string strRepositoryName, out List<VaultTxDetailHistoryItem> vtdhiItems);
        int GetUserEmailSettings(ref Dictionary<int, EmailSettings> hashEmailSettings);
        int GetUserSecurityRights(int nRepID, int nUserID, long nTxID, ref VaultUserSecurityRightsBase vusrb);
        int GetVaultServerURL(out string strVaultServerURL);
        int GetWatchers(int nRepID, int nUserID, ref Dictionary<long, List<VaultWatcher>> hashWatchers);
        int IsSecurityEnabled(int nRepID, out bool bSecurityEnabled);
        int MarkEventProcessed(int nNotificationEventID);
        int PurgeNotificationData();
        int SaveEmailForDigest(int nUserID, string strSubject, string strBody, string strBodyHtml);
        int SendEmail(string subject, string to, string body, bool bHtml);
        int UpdateDigestLastSent(VaultDateTime dtDigestLastSent);
        int UserLimitedToPublicAccess(int nProjectID, int nUserID, out bool bPublicAccessOnly);
    }

    /// <summary>
    /// Members are not declared in numeric order. All is 0, so it is the enum's default value, and
    /// Unknown is 1.
    /// </summary>
    public enum ItemTypeVal
    {
        All = 0,
        Bug = 2,
        Discussion = 5,
        Feature = 3,
        Task = 4,
        Unknown = 1
    }

    /// <summary>
    /// NotifyForNone is 0, so an unset NotifyAction field defaults to NotifyForNone.
    /// </summary>
    public enum NotifyAction
    {
        NotifyForAll = 1,
        NotifyForAssignee = 2,
        NotifyForNone = 0
    }
}
