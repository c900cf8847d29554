/*
 * Checks how the notify manager decides who hears about a change. WalkRepositoryDelta gets a small
 * folder delta, watchers keyed by object ID, subscriptions keyed by change type and change
 * descriptions keyed by file ID. It fills hashChangeUsers, which maps a user ID to a repository
 * path to that user's changes. With security on, it reads each user's rights through the store and
 * keeps them in hashRights. Other tests check ProcessEmailNotifications, which filters a commit
 * mail by each user's chosen change types and a check-out mail by repository access, and
 * CheckPermissions on its own.
 */
using System.Collections.Generic;
using VaultClientOperationsLib;
using VaultLib;
using VaultNotifyService;
using VaultPluginLib;
using Xunit;

/// <summary>
/// Who is told about a committed transaction: watchers of the changed objects or of a folder
/// above them, subscribers of the change's request type, each only where they may read.
/// </summary>
public class RecipientTests
{
	private readonly FakeNotifyStore _store = new FakeNotifyStore();

	/// <summary>
	/// A file delta with only its ID and name set, which is all the walk needs here to build paths
	/// and look up watchers and descriptions.
	/// </summary>
	private static VaultFileDelta File(long nID, string strName)
	{
		VaultFileDelta fd = new VaultFileDelta();
		fd.ID = nID;
		fd.Name = strName;
		return fd;
	}

	/// <summary>
	/// Watches object nID, the same ID used as the key in hashWatchers.
	/// </summary>
	private static VaultWatcher Watcher(int nUserID, long nID)
	{
		VaultWatcher w = new VaultWatcher();
		w.UserID = nUserID;
		w.ID = nID;
		return w;
	}

	/// <summary>
	/// TxType 1 is the type that hashSubscriptions[1] matches. TxItemID lets a test tell which
	/// description reached a user.
	/// </summary>
	private static TxChangeDescription CheckIn(int nTxItemID)
	{
		TxChangeDescription tcd = new TxChangeDescription();
		tcd.TxItemID = nTxItemID;
		tcd.TxType = 1;
		tcd.ChangeDescription = "Checked in";
		return tcd;
	}

	/// <summary>
	/// $ (1) / src (2) / a.cs (3), b.cs (4), both checked in; user 10 watches src, user 11 watches
	/// b.cs, user 12 subscribes to check-ins.
	/// </summary>
	private Dictionary<int, Dictionary<string, List<UserChange>>> Walk()
	{
		VaultFolderDelta src = new VaultFolderDelta();
		src.ID = 2;
		src.Name = "src";
		src.Files = new VaultFileDelta[] { File(3, "a.cs"), File(4, "b.cs") };
		VaultFolderDelta root = new VaultFolderDelta();
		root.ID = 1;
		root.Name = "$";
		root.Folders = new VaultFolderDelta[] { src };

		// Starts empty, and the test checks it is empty again after the walk, so the walk leaves
		// no ancestors behind.
		List<long> listAncestorIDs = new List<long>();
		Dictionary<long, List<VaultWatcher>> hashWatchers = new Dictionary<long, List<VaultWatcher>>();
		// Watchers are keyed by object ID: folder 2 is src and file 4 is b.cs.
		hashWatchers[2] = new List<VaultWatcher> { Watcher(10, 2) };
		hashWatchers[4] = new List<VaultWatcher> { Watcher(11, 4) };
		Dictionary<int, List<int>> hashSubscriptions = new Dictionary<int, List<int>>();
		// Subscriptions are keyed by change type: type 1 goes to user 12.
		hashSubscriptions[1] = new List<int> { 12 };
		VaultTxDetail txDetails = new VaultTxDetail();
		Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions = new Dictionary<long, List<TxChangeDescription>>();
		// Descriptions are keyed by file ID, so a.cs gets item 100 and b.cs gets item 101.
		hashChangeDescriptions[3] = new List<TxChangeDescription> { CheckIn(100) };
		hashChangeDescriptions[4] = new List<TxChangeDescription> { CheckIn(101) };
		Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = new Dictionary<int, Dictionary<string, List<UserChange>>>();
		Dictionary<int, VaultUserSecurityRightsBase> hashRights = new Dictionary<int, VaultUserSecurityRightsBase>();

		int nStatus = new VaultNotifyManager(_store).WalkRepositoryDelta(7, 55, root, "$", ref listAncestorIDs, ref hashWatchers, ref hashSubscriptions,
		                                                                 ref txDetails, ref hashChangeDescriptions, ref hashChangeUsers, ref hashRights);
		Assert.Equal(0, nStatus);
		Assert.Empty(listAncestorIDs);
		return hashChangeUsers;
	}

	[Fact]
	public void WatchersOfAFolderOrFileAndSubscribersGetTheChangesBelowIt()
	{
		Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = Walk();

		// User 10 gets both files through watching src, user 11 only b.cs, and user 12 both files
		// through the check-in subscription.
		Assert.Equal(new[] { 10, 11, 12 }, new SortedSet<int>(hashChangeUsers.Keys));
		Assert.Equal(new[] { "$/src/a.cs", "$/src/b.cs" }, new SortedSet<string>(hashChangeUsers[10].Keys));
		Assert.Equal(new[] { "$/src/b.cs" }, hashChangeUsers[11].Keys);
		// The upper-case key finds the entry stored as "$/src/b.cs", so the per-user path
		// dictionary compares keys without regard to case.
		Assert.Equal(101, hashChangeUsers[11]["$/SRC/B.CS"][0].TxChgDesc.TxItemID);
		Assert.Equal(new[] { "$/src/a.cs", "$/src/b.cs" }, new SortedSet<string>(hashChangeUsers[12].Keys));
		// no rights are read while security is off
		Assert.DoesNotContain(_store.Calls, c => c.StartsWith("GetUserSecurityRights"));
	}

	[Fact]
	public void WithSecurityOnAUserIsNotToldAboutWhatHeMayNotRead()
	{
		_store.SecurityEnabled = true;
		_store.Rights = (nUserID, vusrb) =>
		{
			// Every user starts with read as the default right.
			vusrb.DefaultRight = 1; // read
			if (nUserID == 11)
			{
				// User 11 gets an entry for b.cs, keyed by the MD5 hex string of its path. The
				// test expects this entry to take away read on that file. Since user 11 only
				// watches b.cs, user 11 then drops out of the result entirely.
				vusrb.VaultUserSecurityItems[Misc.GetStringMD5HashCodeHexString("$/src/b.cs")] =
					new VaultUserSecurityRightItem(VaultUserSecurityRightsBase.DBSecurityTypeUser, 4, 11, "$/src/b.cs", 0);
			}
		};

		Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = Walk();

		Assert.False(hashChangeUsers.ContainsKey(11));
		// Users 10 and 12 keep both files, because their reads are unaffected.
		Assert.Equal(2, hashChangeUsers[10].Count);
		Assert.Equal(2, hashChangeUsers[12].Count);
		// rights are read once per user
		Assert.Single(_store.Calls, "GetUserSecurityRights 11");
	}

	[Fact]
	public void ACommitMailHoldsOnlyTheKindsOfChangeTheUserChose()
	{
		// user 5 chose renames (15), user 6 check-ins (1), user 7 has no criteria; the commit added one file and renamed another
		foreach (int[] arChosen in new int[][] { new int[] { 15 }, new int[] { 1 }, null })
		{
			EmailSettings es = new EmailSettings();
			// Count grows with each added entry, so the three users get IDs 5, 6 and 7.
			es.UserID = 5 + _store.EmailSettings.Count;
			es.UserName = "u" + es.UserID;
			es.EmailAddress = es.UserName + "@example.test";
			es.SCCEndTxRequestTypes = arChosen;
			_store.EmailSettings.Add(es);
		}
		TxChangeDescription tcdAdd = new TxChangeDescription(), tcdRename = new TxChangeDescription();
		tcdAdd.TxType = 3;
		tcdAdd.ChangeDescription = "Added";
		tcdRename.TxType = 15;
		tcdRename.ChangeDescription = "Renamed from a.txt";
		Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = new Dictionary<int, Dictionary<string, List<UserChange>>>();
		for (int nUserID = 5; nUserID <= 7; nUserID++)
		{
			hashChangeUsers[nUserID] = new Dictionary<string, List<UserChange>>();
			// Every user has the same two changes queued, so only the chosen request types decide
			// what each mail holds.
			hashChangeUsers[nUserID]["$/src/new.txt"] = new List<UserChange> { new UserChange { TxChgDesc = tcdAdd } };
			hashChangeUsers[nUserID]["$/src/b.txt"] = new List<UserChange> { new UserChange { TxChgDesc = tcdRename } };
		}
		VaultTxDetail txDetails = new VaultTxDetail();
		VaultTxDetailHistoryItem item = new VaultTxDetailHistoryItem();
		item.TxDate = VaultDateTime.Now;
		txDetails.Items = new VaultTxDetailHistoryItem[] { item };

		Assert.Equal(0, new VaultNotifyManager(_store).ProcessEmailNotifications(1, new VaultTriggerEventEndTx(7, 55, 54), txDetails, 7, 0, "rep", hashChangeUsers));

		// User 6 chose check-ins, but the commit held none, so user 6 gets no mail. Mails go to
		// user 5 and then user 7.
		Assert.Equal(new[] { "SendEmail \"u5\" <u5@example.test>", "SendEmail \"u7\" <u7@example.test>" }, _store.Calls);
		// User 5's mail keeps only the rename. User 7, with no criteria, gets both changes.
		Assert.Contains("Renamed", _store.SentBodies[0]);
		Assert.DoesNotContain("Added", _store.SentBodies[0]);
		Assert.Contains("Added", _store.SentBodies[1]);
		Assert.Contains("Renamed", _store.SentBodies[1]);
	}

	[Fact]
	public void CheckOutMailGoesOnlyToUsersWithAccessToTheRepository()
	{
		// users 5 and 6 chose check-outs; only user 5 has access to repository 7, where b.cs was checked out
		for (int nUserID = 5; nUserID <= 6; nUserID++)
		{
			EmailSettings es = new EmailSettings();
			es.UserID = nUserID;
			es.UserName = "u" + nUserID;
			es.EmailAddress = es.UserName + "@example.test";
			_store.EmailSettings.Add(es);
		}
		// Both users are subscribers, so only the repository check can tell them apart.
		_store.Subscribers = new List<int> { 5, 6 };
		_store.RepositoryUsers.Add(5);
		NotifySCCLockChangeDetailItem item = new NotifySCCLockChangeDetailItem();
		item.RepositoryPath = "$/src/b.cs";
		item.LockChangeType = (byte)NotifySCCLockChangeDetailItem.ChangeType.ct_Locked;
		_store.LockChange = new NotifySCCLockChange(VaultDateTime.Now);
		// The lock change's repository is the one the access check is made against, and only user
		// 5 is listed for access.
		_store.LockChange.RepID = 7;
		_store.LockChange.SCCLockDetails = new NotifySCCLockChangeDetailItem[] { item };

		Assert.Equal(0, new VaultNotifyManager(_store).ProcessEmailNotifications(1, new VaultTriggerEventCheckOutChange(30, 8), null, 7, 0, "rep",
		                                                                          new Dictionary<int, Dictionary<string, List<UserChange>>>()));

		// User 6 is dropped because CheckUserRepository reports no access.
		Assert.Equal(new[] { "SendEmail \"u5\" <u5@example.test>" }, _store.Calls);
	}

	[Fact]
	public void CheckPermissionsNeedsReadOnlyWhenSecurityIsOn()
	{
		VaultUserSecurityRightsBase vusrb = new VaultUserSecurityRightsBase(5, false);
		vusrb.DefaultRight = 0;
		uint nRead = (uint)PermissionsUtils.enumRepositoryRight.enumRepositoryRightRead;
		// With security off, the rights are not consulted. With security on, a default right of 0
		// gives no read.
		Assert.True(VaultNotifyManager.CheckPermissions(false, "$/a", nRead, vusrb));
		Assert.False(VaultNotifyManager.CheckPermissions(true, "$/a", nRead, vusrb));
		vusrb.DefaultRight = 6; // check in and add: includes read
		Assert.True(VaultNotifyManager.CheckPermissions(true, "$/a", nRead, vusrb));
	}

	[Fact]
	public void AWatcherGetsEveryChangeOfAnObjectInOneCommit()
	{
		// $/src/b.cs (4) renamed and checked in by one commit; user 10 watches $ and src
		VaultFolderDelta src = new VaultFolderDelta();
		src.ID = 2;
		src.Name = "src";
		src.Files = new VaultFileDelta[] { File(4, "b.cs") };
		VaultFolderDelta root = new VaultFolderDelta();
		root.ID = 1;
		root.Name = "$";
		root.Folders = new VaultFolderDelta[] { src };
		List<long> listAncestorIDs = new List<long>();
		Dictionary<long, List<VaultWatcher>> hashWatchers = new Dictionary<long, List<VaultWatcher>>();
		// User 10 reaches b.cs through two watched folders, root and src.
		hashWatchers[1] = new List<VaultWatcher> { Watcher(10, 1) };
		hashWatchers[2] = new List<VaultWatcher> { Watcher(10, 2) };
		Dictionary<int, List<int>> hashSubscriptions = new Dictionary<int, List<int>>();
		VaultTxDetail txDetails = new VaultTxDetail();
		TxChangeDescription tcdRename = new TxChangeDescription();
		tcdRename.TxType = 15;
		tcdRename.ChangeDescription = "Renamed from a.cs";
		Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions = new Dictionary<long, List<TxChangeDescription>>();
		// One commit made two changes to the same file, so the walk must add each change for user
		// 10 exactly once, in this order.
		hashChangeDescriptions[4] = new List<TxChangeDescription> { tcdRename, CheckIn(101) };
		Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = new Dictionary<int, Dictionary<string, List<UserChange>>>();
		Dictionary<int, VaultUserSecurityRightsBase> hashRights = new Dictionary<int, VaultUserSecurityRightsBase>();

		Assert.Equal(0, new VaultNotifyManager(_store).WalkRepositoryDelta(7, 55, root, "$", ref listAncestorIDs, ref hashWatchers, ref hashSubscriptions,
		                                                                   ref txDetails, ref hashChangeDescriptions, ref hashChangeUsers, ref hashRights));

		// both changes, each once
		Assert.Equal(new[] { "Renamed from a.cs", "Checked in" }, hashChangeUsers[10]["$/src/b.cs"].ConvertAll(uc => uc.TxChgDesc.ChangeDescription));
	}

	[Fact]
	public void ASubscriberIsToldEveryChangeHeMayReadWhateverTheUserBeforeHimMayRead()
	{
		// $/src/b.cs (4) renamed and checked in by one commit, security on; user 12 subscribes to both kinds, user 11
		// (asked before him for the check-in) to check-ins but may not read b.cs
		_store.SecurityEnabled = true;
		// User 11 has no rights at all, and user 12 can read.
		_store.Rights = (nUserID, vusrb) => vusrb.DefaultRight = nUserID == 11 ? 0u : 1u;
		VaultFolderDelta root = new VaultFolderDelta();
		// The walk starts at src itself, with "$/src" passed as its path.
		root.ID = 2;
		root.Name = "src";
		root.Files = new VaultFileDelta[] { File(4, "b.cs") };
		List<long> listAncestorIDs = new List<long>();
		Dictionary<long, List<VaultWatcher>> hashWatchers = new Dictionary<long, List<VaultWatcher>>();
		Dictionary<int, List<int>> hashSubscriptions = new Dictionary<int, List<int>>();
		hashSubscriptions[15] = new List<int> { 12 };
		// User 11 is listed before user 12 for check-ins. User 11's failed read check must not
		// stop user 12 from getting the check-in.
		hashSubscriptions[1] = new List<int> { 11, 12 };
		VaultTxDetail txDetails = new VaultTxDetail();
		TxChangeDescription tcdRename = new TxChangeDescription();
		tcdRename.TxType = 15;
		tcdRename.ChangeDescription = "Renamed from a.cs";
		Dictionary<long, List<TxChangeDescription>> hashChangeDescriptions = new Dictionary<long, List<TxChangeDescription>>();
		hashChangeDescriptions[4] = new List<TxChangeDescription> { tcdRename, CheckIn(101) };
		Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = new Dictionary<int, Dictionary<string, List<UserChange>>>();
		Dictionary<int, VaultUserSecurityRightsBase> hashRights = new Dictionary<int, VaultUserSecurityRightsBase>();

		Assert.Equal(0, new VaultNotifyManager(_store).WalkRepositoryDelta(7, 55, root, "$/src", ref listAncestorIDs, ref hashWatchers, ref hashSubscriptions,
		                                                                   ref txDetails, ref hashChangeDescriptions, ref hashChangeUsers, ref hashRights));

		// User 11 subscribes to check-ins but cannot read b.cs, so user 11 gets nothing.
		Assert.False(hashChangeUsers.ContainsKey(11));
		// User 12 gets both the rename and the check-in, in description order.
		Assert.Equal(new[] { "Renamed from a.cs", "Checked in" }, hashChangeUsers[12]["$/src/b.cs"].ConvertAll(uc => uc.TxChgDesc.ChangeDescription));
	}
}
