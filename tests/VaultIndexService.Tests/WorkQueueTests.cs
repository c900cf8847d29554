/*
 * Tests for VaultIndexManager's work queue and its worker thread. Events and repository state
 * changes are enqueued. GetNextRunnableWorkRequest hands out a request,
 * ChangeWorkRequestCurrentThread binds it to a worker or releases it, and ProcessWorkRequest runs
 * one step. RecordingStore is an in-memory IVaultIndexDataStore that records status writes and
 * saved buckets, so tests can check what the manager persisted. Some tests need a live server
 * named by an environment variable: they log in, add a repository, commit files, and some read
 * admin web pages backed by a SQL Server index store.
 */
using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;
using VaultClientOperationsLib;
using VaultIndexService;
using VaultLib;
using Xunit;

public class WorkQueueTests
{
	/// <summary>
	/// Records the status changes the manager writes; every other call succeeds with no data.
	/// </summary>
	private class RecordingStore : IVaultIndexDataStore
	{
		/// <summary>
		/// Each entry reads "status &lt;repID&gt; &lt;status&gt;" and is added once per status
		/// write; tests assert the list is empty to show that nothing was written.
		/// </summary>
		public List<string> Calls = new List<string>();
		/// <summary>
		/// Holds the XML of each bucket passed to AddUpdateIndexData, in call order.
		/// </summary>
		public List<string> Saved = new List<string>();
		public RepositoryIndexInfo Settings;
		/// <summary>
		/// When Settings is set, it is returned with 0; otherwise a new info is returned with 1.
		/// RepID is overwritten with the requested id either way, including on Settings itself.
		/// </summary>
		public int GetRepositoryIndexSettings(int nRepID, out RepositoryIndexInfo rii) { rii = Settings ?? new RepositoryIndexInfo(); rii.RepID = nRepID; return (Settings != null) ? 0 : 1; }
		public int UpdateRepositoryIndexStatusMessage(int nRepID, string strStatusMsg, out string strOldStatusMsg) { strOldStatusMsg = null; return 0; }
		public int CreateRepositoryIndexDataStorage(int nRepID, bool bPurgeExistingData) { return 0; }
		public int RepositoryIndexPostBuildAction(int nRepID) { return 0; }
		public int UpdateRepositoryIndexStatus(int nRepID, RepositoryIndexInfo.RepositoryIndexStatus risStatus, bool bPurgeExistingData, string strStatusMsg, long nLastTxID)
		{
			Calls.Add(string.Format("status {0} {1}", nRepID, risStatus));
			return 0;
		}
		public int DeleteRepositoryIndexDataStorage(int nRepID) { return 0; }
		public int UpdateRepositoryLastTxID(int nRepID, long nLastTxID) { return 0; }
		public int ListFilesIndexStatus(int nRepID, IList<VaultClientFile> listFiles, out Dictionary<long, int> hashStatuses) { hashStatuses = null; return 0; }
		public int ListObjVerIDLineHashes(int nRepID, long nObjVerID, out Dictionary<string, byte[]> hashLineHashes) { hashLineHashes = null; return 0; }
		public int AddActivityLogItem(object oTxContext, int nRepID, int nLogType, long nObjID, string strItemPath, string strDescription, DateTime dtLogItem) { return 0; }
		public int UpdateIndexStatus(object oTxContext, int nRepID, long nTxID, List<VaultClientFileIndexStatus> list) { return 0; }
		/// <summary>
		/// Only saved data is kept, as XML; the build test searches it for each file's vid
		/// attribute.
		/// </summary>
		public int AddUpdateIndexData(object oTxContext, int nRepID, long nTxID, ParsedFileBucket pfBucket, bool bProcessUnusedLineHashes) { Saved.Add(pfBucket.ToXml()); return 0; }
		public int DelIndexDataByObjVerIDs(object oTxContext, int nRepID, List<long> listObjVerIDs) { return 0; }
		public int DeleteUnusedLineHashData(object oTxContext, int nRepID, ParsedFileBucket pfBucket) { return 0; }
	}

	/// <summary>
	/// xUnit builds this class once per test, so each test starts with an empty store and queue.
	/// </summary>
	private readonly RecordingStore _store = new RecordingStore();
	private readonly VaultIndexManager _vim;

	public WorkQueueTests()
	{
		// The extension list mixes a leading dot, a space and a missing dot; the last test checks
		// that both entries become dotted keys matched without case.
		_vim = new VaultIndexManager(_store, System.IO.Path.GetTempPath(), 1024, ".exe; dll");
	}

	/// <summary>
	/// Builds the state-change message the manager gets from the admin side; bPurge sets
	/// PurgeExistingData.
	/// </summary>
	private static RepositoryIndexStateChange Change(int nRepID, RepositoryIndexInfo.RepositoryIndexStatus ris, bool bPurge)
	{
		RepositoryIndexStateChange risc = new RepositoryIndexStateChange();
		risc.RepID = nRepID;
		risc.IndexStatus = ris;
		risc.PurgeExistingData = bPurge;
		return risc;
	}

	[Fact]
	public void EndTxEventsOfARepositoryCollapseIntoOneQueuedUpdateToTheNewestTransaction()
	{
		// TxIDs arrive out of order (10, 12, 11). The test expects one request for repository 3 at
		// 12, the largest ID, not the last one enqueued.
		_vim.EnqueueEndTxEvent(3, 10);
		_vim.EnqueueEndTxEvent(3, 12);
		_vim.EnqueueEndTxEvent(3, 11);
		_vim.EnqueueEndTxEvent(4, 2);

		List<IndexServiceProcessWorkRequestBase> list = _vim.GetWorkRequests();
		// One request for each repository, with repository 3's request first.
		Assert.Equal(2, list.Count);
		IndexServiceUpdateIndexData upd = Assert.IsType<IndexServiceUpdateIndexData>(list[0]);
		Assert.Equal(3, upd.RepID);
		Assert.Equal(12L, upd.TxID);
		Assert.Equal(IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX, upd.Operation);
		Assert.Equal(IndexServiceProcessWorkRequestBase.RequestState.QUEUED, upd.State);
	}

	[Fact]
	public void BuildRequestKeepsTheStoredStateAndOnlyOneRequestPerRepositoryRunsAtATime()
	{
		// the admin page's On; the worker builds only from the stored Off, so the request leaves it
		_vim.EnqueueChgRepoStateItem(Change(5, RepositoryIndexInfo.RepositoryIndexStatus.On, true));
		// Repository 5 now has a build and an update queued; repository 6 has only an update.
		_vim.EnqueueEndTxEvent(5, 9);
		_vim.EnqueueEndTxEvent(6, 1);

		// Enqueueing alone writes no status to the store.
		Assert.Empty(_store.Calls);
		// The build comes before the update queued after it, and carries PurgeData from the purge
		// flag of the change.
		IndexServiceChangeState create = Assert.IsType<IndexServiceChangeState>(_vim.GetNextRunnableWorkRequest());
		Assert.True(create.PurgeData);

		// while the build runs, the repository's update waits and the other repository goes next
		_vim.ChangeWorkRequestCurrentThread(create, new IndexServiceProcessWorkerThread(), true);
		// While repository 5's build is bound to a thread, its update is not runnable, so
		// repository 6's update is handed out.
		Assert.Equal(6, _vim.GetNextRunnableWorkRequest().RepID);

		// the build step ends with more to do: it is run again before the update
		_vim.ChangeWorkRequestCurrentThread(create, null, true);
		// Releasing with true (more to do) keeps the build first in line.
		Assert.Same(create, _vim.GetNextRunnableWorkRequest());

		// a step ending without more work leaves the queue
		_vim.ChangeWorkRequestCurrentThread(create, null, false);
		Assert.Equal(IndexServiceProcessWorkRequestBase.RequestState.COMPLETE, create.State);
		// With the build complete, repository 5's update becomes runnable.
		Assert.IsType<IndexServiceUpdateIndexData>(_vim.GetNextRunnableWorkRequest());
	}

	[Fact]
	public void ABuildRequestForARepositoryWhoseIndexFailedIsIgnoredAndDoesNotMarkItReady()
	{
		// The stored status is Failure with data present. The build request below must not change
		// it or write any status.
		_store.Settings = new RepositoryIndexInfo();
		_store.Settings.IndexStatus = RepositoryIndexInfo.RepositoryIndexStatus.Failure;
		_store.Settings.DBDataExists = true;
		string strDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idxwq-" + Guid.NewGuid().ToString("N"));
		ClientInstance ci = new ClientInstance();
		// A client cache in a new temp folder, never logged in; this test needs no server.
		ci.InitFromShadowFolders(VaultClientNetLib.VaultConnection.AccessLevelType.Normal, strDir);
		PluginRepositoryConnection repConn = new PluginRepositoryConnection(ci, 3, "r", new VaultIndexCacheRepository(strDir, "3"));
		_vim.EnqueueChgRepoStateItem(Change(3, RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingCreation, false));
		IndexServiceProcessWorkRequestBase create = _vim.GetNextRunnableWorkRequest();
		IndexServiceProcessWorkerThread worker = new IndexServiceProcessWorkerThread();
		_vim.ChangeWorkRequestCurrentThread(create, worker, true);

		// ProcessWorkRequest takes one object array: the manager, the request and the repository
		// connection.
		worker.ProcessWorkRequest(new object[] { _vim, create, repConn });

		Assert.Empty(_store.Calls);
		// The ignored request also leaves the queue.
		Assert.Empty(_vim.GetWorkRequests());
	}

	[Fact]
	public void RemovalStopsARunningBuildAndDropsQueuedWork()
	{
		_vim.EnqueueChgRepoStateItem(Change(5, RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingCreation, false));
		IndexServiceProcessWorkRequestBase create = _vim.GetNextRunnableWorkRequest();
		_vim.ChangeWorkRequestCurrentThread(create, new IndexServiceProcessWorkerThread(), true);
		// The build is now bound to a thread and marked PROCESSING, and an update for the same
		// repository is queued behind it.
		_vim.ChangeStateWorkRequest(create, IndexServiceProcessWorkRequestBase.RequestState.PROCESSING);
		_vim.EnqueueEndTxEvent(5, 20);

		RepositoryIndexStateChange remove = Change(5, RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingDeletion, true);
		_vim.EnqueueChgRepoStateItem(remove);

		// The removal is attached to the running build instead of being queued, so the build can
		// stop itself.
		Assert.Same(remove, create.DeleteStateChangeRequest);
		// The queued update is dropped; only the running build is left.
		Assert.Single(_vim.GetWorkRequests());
	}

	[Fact]
	public void RemovalOfAnIdleRepositoryIsQueuedAndStatesWithoutWorkAreIgnored()
	{
		// A change to Failure for a repository with no queued work is ignored: nothing is queued
		// and no status is written.
		_vim.EnqueueChgRepoStateItem(Change(8, RepositoryIndexInfo.RepositoryIndexStatus.Failure, false));
		Assert.Empty(_vim.GetWorkRequests());
		Assert.Empty(_store.Calls);

		// the admin page's Off
		_vim.EnqueueChgRepoStateItem(Change(8, RepositoryIndexInfo.RepositoryIndexStatus.Off, true));
		// Off with purge is queued as a single DELETE_INDEX request that carries PurgeData.
		IndexServiceChangeState del = Assert.IsType<IndexServiceChangeState>(Assert.Single(_vim.GetWorkRequests()));
		Assert.Equal(IndexServiceProcessWorkRequestBase.ChangeStateOperation.DELETE_INDEX, del.Operation);
		Assert.True(del.PurgeData);
	}

	[Fact]
	public void AnUpdateWhoseServerSessionIsGoneLogsOutAndIsQueuedAgain()
	{
		string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
		// Without the URL the test fails rather than being skipped.
		Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
		string strDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idxwq-" + Guid.NewGuid().ToString("N"));
		ClientInstance ci = new ClientInstance();
		ci.InitFromShadowFolders(VaultClientNetLib.VaultConnection.AccessLevelType.Normal, strDir);
		Assert.Equal(0, ci.Login(strURL, "admin", Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin"));
		// the server restarted: the session its cookie named is gone
		ci.Connection.Service.CookieContainer = new System.Net.CookieContainer();
		// The connection uses the client whose session is gone.
		PluginRepositoryConnection repConn = new PluginRepositoryConnection(ci, 3, "r", new VaultIndexCacheRepository(strDir, "3"));
		// The tree is at 5 and the stored LastTxID is 5, so transaction 6 is new work that needs
		// the server.
		repConn.Repository.RevID = 5;
		_store.Settings = new RepositoryIndexInfo();
		_store.Settings.IndexStatus = RepositoryIndexInfo.RepositoryIndexStatus.On;
		_store.Settings.LastTxID = 5;
		_vim.EnqueueEndTxEvent(3, 6);
		IndexServiceProcessWorkRequestBase upd = _vim.GetNextRunnableWorkRequest();
		IndexServiceProcessWorkerThread worker = new IndexServiceProcessWorkerThread();
		_vim.ChangeWorkRequestCurrentThread(upd, worker, true);

		// The step fails on the server call; the test expects the client to log out and the
		// request to go back on the queue.
		worker.ProcessWorkRequest(new object[] { _vim, upd, repConn });

		// the dead connection leaves the depot and the update waits for a new login
		Assert.NotEqual(ConnectionStateType.LoggedIn, ci.ConnectionStateType);
		IndexServiceUpdateIndexData again = Assert.IsType<IndexServiceUpdateIndexData>(Assert.Single(_vim.GetWorkRequests()));
		Assert.Equal(6L, again.TxID);
		// The same TxID is back in QUEUED state, waiting to be handed out again.
		Assert.Equal(IndexServiceProcessWorkRequestBase.RequestState.QUEUED, again.State);
	}

	/// <summary>The admin service's AddRepository, as the admin tool sends it.</summary>
	private class AdminProxy : VaultClientNetLib.ClientService.VaultAdminService
	{
		/// <summary>
		/// The header and SOAP attributes make Invoke send the call with the VaultAuthValue header;
		/// element 0 of the result array is the returned int.
		/// </summary>
		[SoapHeader("VaultAuthValue"), SoapDocumentMethod("http://www.dorlaren.com/schemas/vault/AddRepository", RequestNamespace = "http://www.dorlaren.com/schemas/vault", ResponseNamespace = "http://www.dorlaren.com/schemas/vault")]
		public int AddRepository(string strRepName, bool bSecEnabled) { return (int)Invoke("AddRepository", new object[] { strRepName, bSecEnabled })[0]; }
	}

	/// <summary>Logs a client in (its cache in strDir) and adds a repository, made its active one.</summary>
	private static VaultRepositoryInfo AddRepository(string strURL, string strPassword, string strDir, out ClientInstance ci)
	{
		ci = new ClientInstance();
		ci.InitFromShadowFolders(VaultClientNetLib.VaultConnection.AccessLevelType.Normal, strDir);
		Assert.Equal(0, ci.Login(strURL, "admin", strPassword));
		AdminProxy adm = new AdminProxy();
		// The proxy targets the same admin service as the logged-in client, but its own cookie
		// container gives it a separate session.
		adm.Url = ci.Connection.AdminService.Url;
		adm.CookieContainer = new System.Net.CookieContainer();
		// The ticks make the repository name unique across runs against the same server.
		string strToken = string.Empty, strRepName = "idxwq" + DateTime.Now.Ticks;
		// The token from this login goes into the VaultAuth header, which AddRepository needs.
		Assert.Equal(0, adm.Login(Environment.MachineName, false, "admin", strPassword, null, ref strToken));
		adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
		adm.VaultAuthValue.Token = strToken;
		Assert.Equal(0, adm.AddRepository(strRepName, false));
		VaultRepositoryInfo[] reps = null;
		ci.ListRepositories(ref reps);
		VaultRepositoryInfo rep = Array.Find(reps, r => r.RepName == strRepName);
		// Makes the new repository the client's active one, so the commits that follow go into it.
		ci.SetActiveRepositoryID(rep.RepID, "admin", rep.UniqueRepID, true, true);
		return rep;
	}

	[Fact]
	public void ABuildIndexesTheFileThatOverflowsABundleAndAFileLargerThanABundle()
	{
		string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
		Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
		string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";
		string strDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idxwq-" + Guid.NewGuid().ToString("N"));
		ClientInstance ci;
		VaultRepositoryInfo rep = AddRepository(strURL, strPassword, strDir, out ci);
		// with bundles of 10 bytes: a.txt fills the first, b.txt overflows it, c.txt is larger than a bundle
		ChangeSetItemColl items = new ChangeSetItemColl();
		// a.txt is 6 bytes and b.txt is 7, so 6 + 7 = 13 passes the 10-byte bundle. c.txt is
		// longer than a whole bundle.
		foreach (string strText in new string[] { "aaaaa\n", "bbbbbb\n", "ccccccccccccccccccc\n" })
		{
			// Each file is named after the first letter of its text and is added at the repository
			// root.
			string strFile = System.IO.Path.Combine(strDir, strText[0] + ".txt");
			System.IO.File.WriteAllText(strFile, strText);
			items.Add(new ChangeSetItem_AddFile(VaultDateTime.Now, null, null, strFile, "$/" + strText[0] + ".txt"));
		}
		Assert.True(ci.Commit(items, "three sizes"));

		// A 10-byte bundle size and no excluded extensions; strDir also serves as the temp
		// location.
		VaultIndexManager vim = new VaultIndexManager(_store, strDir, 10, null);
		PluginRepositoryConnection repConn = new PluginRepositoryConnection(ci, rep.RepID, rep.RepName, new VaultIndexCacheRepository(System.IO.Path.Combine(strDir, "idx"), rep.RepID.ToString()));
		long nTxID;
		// This fills the connection's cached tree, which the build reads.
		Assert.Equal(0, repConn.UpdateTreeStructure(-1, true, true, true, out nTxID));
		vim.EnqueueChgRepoStateItem(Change(rep.RepID, RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingCreation, true));
		IndexServiceProcessWorkRequestBase build = vim.GetNextRunnableWorkRequest();
		IndexServiceProcessWorkerThread worker = new IndexServiceProcessWorkerThread();
		// A step can end with more to do, so the worker is bound again and run up to 5 times until
		// the build reports COMPLETE.
		for (int i = 0; i < 5 && build.State != IndexServiceProcessWorkRequestBase.RequestState.COMPLETE; i++)
		{
			vim.ChangeWorkRequestCurrentThread(build, worker, true);
			worker.ProcessWorkRequest(new object[] { vim, build, repConn });
		}

		Assert.Equal(IndexServiceProcessWorkRequestBase.RequestState.COMPLETE, build.State);
		string strSaved = string.Join(string.Empty, _store.Saved);
		foreach (string strName in new string[] { "$/a.txt", "$/b.txt", "$/c.txt" })
		{
			// Each file counts as indexed when its current ObjVerID appears as a vid attribute in
			// some saved bucket.
			Assert.Contains("vid=\"" + ci.TreeCache.Repository.Root.FindFileRecursive(strName).ObjVerID + "\"", strSaved);
		}
		ci.Logout();
	}

	[Fact]
	public void ABuildWhoseTempFolderCannotBeMadeGoesOnInsteadOfHanging()
	{
		string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
		Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
		string strDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idxwq-" + Guid.NewGuid().ToString("N"));
		ClientInstance ci;
		VaultRepositoryInfo rep = AddRepository(strURL, Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin", strDir, out ci);
		string strFile = System.IO.Path.Combine(strDir, "a.txt");
		System.IO.File.WriteAllText(strFile, "a\n");
		ChangeSetItemColl items = new ChangeSetItemColl();
		items.Add(new ChangeSetItem_AddFile(VaultDateTime.Now, null, null, strFile, "$/a.txt"));
		Assert.True(ci.Commit(items, "one file"));

		// the temp location names a file, so no folder can be made below it
		VaultIndexManager vim = new VaultIndexManager(_store, strFile, 1024, null);
		// The build's temp location is strFile, an existing file, so creating a folder under it
		// fails.
		PluginRepositoryConnection repConn = new PluginRepositoryConnection(ci, rep.RepID, rep.RepName, new VaultIndexCacheRepository(System.IO.Path.Combine(strDir, "idx"), rep.RepID.ToString()));
		long nTxID;
		Assert.Equal(0, repConn.UpdateTreeStructure(-1, true, true, true, out nTxID));
		vim.EnqueueChgRepoStateItem(Change(rep.RepID, RepositoryIndexInfo.RepositoryIndexStatus.IndexPendingCreation, true));
		IndexServiceProcessWorkRequestBase build = vim.GetNextRunnableWorkRequest();
		IndexServiceProcessWorkerThread worker = new IndexServiceProcessWorkerThread();
		vim.ChangeWorkRequestCurrentThread(build, worker, true);
		// Running the step on a background thread lets a hang fail the Join below instead of
		// blocking the test run or keeping the process alive.
		System.Threading.Thread t = new System.Threading.Thread(() => worker.ProcessWorkRequest(new object[] { vim, build, repConn }));
		t.IsBackground = true;
		t.Start();

		Assert.True(t.Join(60000), "the build step did not end");
		ci.Logout();
	}

	/// <summary>
	/// Sends a GET when strForm is null, and otherwise a URL-encoded form POST. Sharing one cookie
	/// container keeps the web login session across calls.
	/// </summary>
	private static string Http(System.Net.CookieContainer cookies, string strUrl, string strForm)
	{
		System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strUrl);
		req.CookieContainer = cookies;
		if (strForm != null)
		{
			req.Method = "POST";
			req.ContentType = "application/x-www-form-urlencoded";
			byte[] buf = System.Text.Encoding.UTF8.GetBytes(strForm);
			using (System.IO.Stream st = req.GetRequestStream())
				st.Write(buf, 0, buf.Length);
		}
		using (System.Net.WebResponse resp = req.GetResponse())
		using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream()))
			return sr.ReadToEnd();
	}

	/// <summary>
	/// A repository suspended by the index service (the admin page's Suspend) shows as suspended on the admin's Find
	/// in Files page, where it is turned on again.
	/// </summary>
	[Fact]
	public void TheAdminPageShowsASuspendedRepositoryAsSuspended()
	{
		string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
		Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
		string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";
		System.Net.CookieContainer cookies = new System.Net.CookieContainer();
		// The login page is fetched first so its hidden fields can be posted back with the
		// credentials.
		string strLogin = strURL + "/VaultWeb/Login.aspx", strForm = Http(cookies, strLogin, null), strFields = string.Empty;
		// Each hidden input's value is HTML-decoded from the page, then URL-escaped for the form
		// body.
		foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(strForm, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			strFields += m.Groups[1].Value + "=" + Uri.EscapeDataString(System.Net.WebUtility.HtmlDecode(m.Groups[2].Value)) + "&";
		// The login text box's name prefix, taken from the page, is reused for every control
		// posted below.
		string strPrefix = Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(strForm, "name=\"([^\"]*)TextBoxLogin\"").Groups[1].Value);
		Http(cookies, strLogin, strFields + strPrefix + "TextBoxLogin=admin&" + strPrefix + "TextBoxPassword=" + Uri.EscapeDataString(strPassword) + "&" + strPrefix + "ButtonLogin=Log+In");
		ClientInstance ci;
		int nRepID = AddRepository(strURL, strPassword, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idxwq-" + Guid.NewGuid().ToString("N")), out ci).RepID;
		// Only the client session is closed; the web session held in cookies stays logged in.
		ci.Logout();

		IVaultIndexDataStore store = VaultIndexDataStoreFactory.CreateVaultIndexDataStore(VaultIndexDataStoreFactory.VaultIndexDataStoreType.SQLServer,
			new string[] { "Server=127.0.0.1,1433;Database=sgvaultindex;User ID=sa;Password=x", "Server=127.0.0.1,1433;Database=sgvault;User ID=sa;Password=x", "360" });
		VaultIndexManager vim = new VaultIndexManager(store, System.IO.Path.GetTempPath(), 1024, null);
		vim.EnqueueChgRepoStateItem(Change(nRepID, RepositoryIndexInfo.RepositoryIndexStatus.IndexSuspended, false));
		IndexServiceProcessWorkRequestBase suspend = vim.GetNextRunnableWorkRequest();
		IndexServiceProcessWorkerThread worker = new IndexServiceProcessWorkerThread();
		vim.ChangeWorkRequestCurrentThread(suspend, worker, true);
		// The test expects a suspend to run with a null repository connection.
		worker.ProcessWorkRequest(new object[] { vim, suspend, null });
		string strPage = Http(cookies, strURL + "/Admin/FindInFiles.aspx?repid=" + nRepID, null);
		// The index storage is cleaned up before the asserts, so the cleanup runs whether they
		// pass or fail.
		store.DeleteRepositoryIndexDataStorage(nRepID);

		Assert.DoesNotContain("An error occurred retrieving Find In Files status information", strPage);
		// The page's Find in Files status radio button is checked with the value the test expects
		// for a suspended repository.
		Assert.Matches("_rbFindInFilesStatus\" value=\"6\" checked=\"checked\"", strPage);
	}

	/// <summary>
	/// The default settings' Find in Files "Apply to Repositories" for On offers a repository turned off without purging
	/// (the index service's Off) and a suspended one, which the index service builds again.
	/// </summary>
	[Fact]
	public void TurningFindInFilesOnOffersARepositoryTurnedOffOrSuspended()
	{
		string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
		Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
		string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";
		System.Net.CookieContainer cookies = new System.Net.CookieContainer();
		// gets the page and posts it back with its hidden fields and the given controls ("@" stands for their name prefix)
		Func<string, string, string> post = (strUrl, strControls) =>
		{
			// Each call fetches the page and posts back its hidden fields, so every post carries
			// that page's current form state.
			string strForm = Http(cookies, strUrl, null), strFields = string.Empty;
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(strForm, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				strFields += m.Groups[1].Value + "=" + Uri.EscapeDataString(System.Net.WebUtility.HtmlDecode(m.Groups[2].Value)) + "&";
			// The prefix is taken from whichever control the page has, either the login box or the
			// Find in Files check box, up to and including its last $.
			return Http(cookies, strUrl, strFields + strControls.Replace("@", Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(strForm, "name=\"([^\"]*\\$)(TextBoxLogin|CheckBoxFindInFiles)\"").Groups[1].Value)));
		};
		post(strURL + "/VaultWeb/Login.aspx", "@TextBoxLogin=admin&@TextBoxPassword=" + Uri.EscapeDataString(strPassword) + "&@ButtonLogin=Log+In");
		ClientInstance ci;
		VaultRepositoryInfo rep = AddRepository(strURL, strPassword, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idxwq-" + Guid.NewGuid().ToString("N")), out ci);
		ci.Logout();

		IVaultIndexDataStore store = VaultIndexDataStoreFactory.CreateVaultIndexDataStore(VaultIndexDataStoreFactory.VaultIndexDataStoreType.SQLServer,
			new string[] { "Server=127.0.0.1,1433;Database=sgvaultindex;User ID=sa;Password=x", "Server=127.0.0.1,1433;Database=sgvault;User ID=sa;Password=x", "360" });
		VaultIndexManager vim = new VaultIndexManager(store, System.IO.Path.GetTempPath(), 1024, null);
		List<string> listPages = new List<string>();
		// The same repository is set to Off without purge and then to suspended; after each
		// change, the default settings page is posted.
		foreach (RepositoryIndexInfo.RepositoryIndexStatus ris in new RepositoryIndexInfo.RepositoryIndexStatus[] { RepositoryIndexInfo.RepositoryIndexStatus.Off, RepositoryIndexInfo.RepositoryIndexStatus.IndexSuspended })
		{
			vim.EnqueueChgRepoStateItem(Change(rep.RepID, ris, false));
			IndexServiceProcessWorkRequestBase req = vim.GetNextRunnableWorkRequest();
			IndexServiceProcessWorkerThread worker = new IndexServiceProcessWorkerThread();
			vim.ChangeWorkRequestCurrentThread(req, worker, true);
			worker.ProcessWorkRequest(new object[] { vim, req, null });
			// Ticks Find in Files on and applies it; the page that comes back lists the
			// repositories offered.
			listPages.Add(post(strURL + "/Repository.aspx?repid=default", "@CheckBoxFindInFiles=on&@ButtonApplyFindInFilesSetting=Apply"));
		}
		store.DeleteRepositoryIndexDataStorage(rep.RepID);

		// Both pages must list the repository's name in a table cell.
		Assert.All(listPages, strPage => Assert.Contains("<td>" + rep.RepName + "</td>", strPage));
	}

	[Fact]
	public void ExcludedExtensionsAreMatchedWithTheirDotAndWithoutCase()
	{
		// ".EXE" matches "exe" from the list without case, and "dll" was given without a dot yet
		// is found as ".dll".
		Assert.True(_vim.ExcludedFileExtensions.ContainsKey(".EXE"));
		Assert.True(_vim.ExcludedFileExtensions.ContainsKey(".dll"));
		Assert.False(_vim.ExcludedFileExtensions.ContainsKey(".cs"));
	}
}
