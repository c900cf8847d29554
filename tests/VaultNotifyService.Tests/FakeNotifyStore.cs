/*
 * Implements IVaultNotifyDataStore in memory for the manager tests. Tests fill its public fields
 * before calling the manager and read Calls and SentBodies afterwards. Most members return status
 * 0 with default out values. Only the members used by the digest and recipient paths answer from
 * fields: email settings, digest headers and items, send times, security rights, repository
 * access, subscribers and a lock change. The tests compare Calls entries as exact strings, so the
 * formats written here and the strings in the tests must change together.
 */
using System;
using System.Collections.Generic;
using VaultLib;
using VaultNotifyService;
using VaultPluginLib;

/// <summary>
/// The notify service's data store for the tests: it answers from its fields and records the calls that matter.
/// </summary>
internal class FakeNotifyStore : IVaultNotifyDataStore
{
	/// <summary>
	/// Entries are written in call order, as a name, or a name followed by one argument, such as
	/// "ClearDigest 5" or "GetUserSecurityRights 11".
	/// </summary>
	public readonly List<string> Calls = new List<string>();
	/// <summary>
	/// One entry per SendEmail, holding the subject, a newline and the body, at the same position
	/// as the matching SendEmail entry in Calls.
	/// </summary>
	public readonly List<string> SentBodies = new List<string>();
	public bool SecurityEnabled;
	/// <summary>
	/// When set, it receives each requested user ID and the rights object to fill. When null, the
	/// caller's object is left as it came.
	/// </summary>
	public Action<int, VaultUserSecurityRightsBase> Rights;
	public VaultDateTime DigestSendTime;
	public VaultDateTime DigestLastSent;
	public List<EmailDigest> Digests = new List<EmailDigest>();
	public List<DigestItem> DigestItems = new List<DigestItem>();
	public List<EmailSettings> EmailSettings = new List<EmailSettings>();
	/// <summary>
	/// Null unless a test sets it, and GetEventSubscribers returns this very list.
	/// </summary>
	public List<int> Subscribers;
	public List<int> RepositoryUsers = new List<int>();
	public NotifySCCLockChange LockChange;
	/// <summary>
	/// The status ClearDigest returns: 0 by default, or the error code a test sets.
	/// </summary>
	public int ClearDigestStatus;

	public int AddNotificationEvent(int nEventType, long nNativeID, VaultDateTime dtEvent, out int nNotificationEventID) { nNotificationEventID = default(int); return 0; }
	public int AddNotificationEvent(int nEventType, long nNativeID, VaultDateTime dtEvent, int nChgCommentMsgID, out int nNotificationEventID) { nNotificationEventID = default(int); return 0; }
	public int AddNotificationEvent(int nEventType, long nNativeID, VaultDateTime dtEvent, string strDeletedEventValuesXml, out int nNotificationEventID) { nNotificationEventID = default(int); return 0; }
	public int AddNotificationEvent(int nEventType, int[] nCoListIDs, VaultDateTime dtEvent, out int nNotificationEventID) { nNotificationEventID = default(int); return 0; }
	/// <summary>
	/// Only the digest ID is recorded. The item count is ignored.
	/// </summary>
	public int ClearDigest(int nDigestID, int nNumItems) { Calls.Add("ClearDigest " + nDigestID); return ClearDigestStatus; }
	/// <summary>
	/// Access depends only on whether the user ID is in RepositoryUsers. The repository ID is
	/// ignored.
	/// </summary>
	public int CheckUserRepository(int nRepID, int nUserID, out bool bUserHasAccess) { bUserHasAccess = RepositoryUsers.Contains(nUserID); return 0; }
	public int CompareVaultSessionIDToLogin(int nUserID, string strSessionID, out bool bValidSessionID) { bValidSessionID = default(bool); return 0; }
	public VaultPluginLib.PluginSQLConn GetSqlNotifyConn(int nCmdTimeout) { return null; }
	public VaultPluginLib.PluginSQLConn GetSqlVaultConn(int nCmdTimeout) { return null; }
	public int GenerateApplicationNotifications(int nNotificationEventID, int nNotificationEventType, VaultDateTime dtNotificationEventDateTime, int nEventUserID, string strAuthTokenUserXml) { return 0; }
	public int GetCOListIDs(int nNotificationEventID, out List<long> listCOListIDs) { listCOListIDs = default(List<long>); return 0; }
	/// <summary>
	/// Appends every item whatever the user, into the list the caller passes, which must therefore
	/// not be null.
	/// </summary>
	public int GetDigestDetails(int nUserID, ref List<DigestItem> listDigestDetails) { listDigestDetails.AddRange(DigestItems); return 0; }
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so every seeded header needs its own DigestID.
	/// </summary>
	public int GetDigestHeaders(ref Dictionary<int, EmailDigest> hashDigestHeaders) { Calls.Add("GetDigestHeaders"); foreach (EmailDigest d in Digests) hashDigestHeaders.Add(d.DigestID, d); return 0; }
	/// <summary>
	/// Both values come straight from the fields. They stay at the VaultDateTime default if a test
	/// sets neither.
	/// </summary>
	public int GetDigestSendTime(ref VaultDateTime dtDigestSendTime, ref VaultDateTime dtDigestLastSent) { dtDigestSendTime = DigestSendTime; dtDigestLastSent = DigestLastSent; return 0; }
	public int GetEventSubscribers(int nNotificationEventID, int nProjectID, int nItemID, out List<int> listEventSubscribers) { listEventSubscribers = Subscribers; return 0; }
	public int GetNotificationEventDetails(int nNotificationEventID, out string strUserName, out VaultDateTime dtEventDateTime) { strUserName = default(string); dtEventDateTime = default(VaultDateTime); return 0; }
	public int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITItem nwiti) { return 0; }
	public int GetNotificationItemDetails(int nUserID, ref NotifyWITAttachment nwita) { return 0; }
	public int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITAttachment nwita) { return 0; }
	public int GetNotificationItemDetails(int nUserID, bool bCheckLoginAgainstOrig, ref NotifyWITComment nwitc) { return 0; }
	public int GetNotificationItemDetails(int nUserID, int nNotificationEventID, ref NotifyWITComment nwitc) { return 0; }
	/// <summary>
	/// Replaces the caller's object only when a test has set LockChange.
	/// </summary>
	public int GetNotificationItemDetails(long nCOListID, int nNotificationID, bool bForDisplay, int nDetailThreshold, ref NotifySCCLockChange nscclc) { if (LockChange != null) nscclc = LockChange; return 0; }
	public int GetNotificationItems(int nUserID, string strSessionID, string strVaultServerBaseURL, int nDetailThreshold, ref List<NotificationItem> listItems) { return 0; }
	public int GetProjectSubscriptions(int nNotificationEventID, int nProjectID, int nItemTypeID, out Dictionary<int, NotifyProjectSubscription> htProjectSubscriptions) { htProjectSubscriptions = null; return 0; }
	public int GetSubscriptions(long nTxID, ref Dictionary<int, List<int>> hashSubscriptions) { return 0; }
	public int GetTxItemDetail(long nTxID, out int nUserID, out string strLogin, out string strChangeSetComment, out string strRepositoryName, out List<VaultTxDetailHistoryItem> vtdhiItems) { nUserID = default(int); strLogin = default(string); strChangeSetComment = default(string); strRepositoryName = default(string); vtdhiItems = default(List<VaultTxDetailHistoryItem>); return 0; }
	/// <summary>
	/// Keyed by UserID, and Add throws on a repeated ID, so every settings object a test adds needs
	/// its own user ID.
	/// </summary>
	public int GetUserEmailSettings(ref Dictionary<int, EmailSettings> hashEmailSettings) { foreach (EmailSettings es in EmailSettings) hashEmailSettings.Add(es.UserID, es); return 0; }
	/// <summary>
	/// The call is recorded before the callback runs, so tests can count rights reads even when no
	/// callback is set.
	/// </summary>
	public int GetUserSecurityRights(int nRepID, int nUserID, long nTxID, ref VaultUserSecurityRightsBase vusrb) { Calls.Add("GetUserSecurityRights " + nUserID); if (Rights != null) Rights(nUserID, vusrb); return 0; }
	public int GetVaultServerURL(out string strVaultServerURL) { strVaultServerURL = default(string); return 0; }
	public int GetWatchers(int nRepID, int nUserID, ref Dictionary<long, List<VaultWatcher>> hashWatchers) { return 0; }
	public int IsSecurityEnabled(int nRepID, out bool bSecurityEnabled) { bSecurityEnabled = SecurityEnabled; return 0; }
	public int MarkEventProcessed(int nNotificationEventID) { return 0; }
	public int PurgeNotificationData() { return 0; }
	public int SaveEmailForDigest(int nUserID, string strSubject, string strBody, string strBodyHtml) { return 0; }
	/// <summary>
	/// Records the recipient and stores the subject with the body. The HTML flag is not kept.
	/// </summary>
	public int SendEmail(string subject, string to, string body, bool bHtml) { Calls.Add("SendEmail " + to); SentBodies.Add(subject + "\n" + body); return 0; }
	/// <summary>
	/// Records the call only. The date is discarded.
	/// </summary>
	public int UpdateDigestLastSent(VaultDateTime dtDigestLastSent) { Calls.Add("UpdateDigestLastSent"); return 0; }
	public int UserLimitedToPublicAccess(int nProjectID, int nUserID, out bool bPublicAccessOnly) { bPublicAccessOnly = default(bool); return 0; }
}
