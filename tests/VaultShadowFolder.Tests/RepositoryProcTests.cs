/*
 * Runs a VaultShadowFolderRepository worker thread against a live server at VAULT_E2E_URL and
 * checks on disk that its shadow folders follow commits. Start logs in as admin and creates a
 * fresh repository through a hand-written SOAP AddRepository call. It then commits the given
 * folders and files, writes a web.config with the shadow folder associations, and starts the
 * worker on its own login. Pushing onto the worker's TxStack under its lock is how each test tells
 * the worker to follow. WaitFor then polls the disk for the expected result. Each test stops the
 * worker with SetExitFlag and joins its thread in finally, and Dispose deletes the temp folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Web.Services.Protocols;
using VaultClientNetLib;
using VaultClientNetLib.ClientService;
using VaultClientOperationsLib;
using VaultLib;
using VaultShadowFolder;
using Xunit;

/// <summary>
/// A repository's worker following commits on the server under the web host (VAULT_E2E_URL), logged in as the admin.
/// </summary>
public class RepositoryProcTests : IDisposable
{
	/// <summary>
	/// Each test instance gets its own temp folder, holding the caches, the source file, the web
	/// folder and the shadow folders.
	/// </summary>
	private readonly string _strDir = Path.Combine(Path.GetTempPath(), "vsf-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		// Any failure to delete is swallowed, so a file still in use leaves the folder behind
		// rather than failing the run.
		try { Directory.Delete(_strDir, true); } catch (Exception) { }
	}

	/// <summary>
	/// Adds an AddRepository SOAP call, carrying the VaultAuthValue header, to the admin proxy.
	/// Invoke returns the response parts, and the first one is the int status.
	/// </summary>
	class AdminProxy : VaultAdminService
	{
		const string NS = "http://www.dorlaren.com/schemas/vault";

		[SoapHeader("VaultAuthValue")]
		[SoapDocumentMethod(NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int AddRepository(string strRepName, bool bSecEnabled)
		{
			return (int)Invoke("AddRepository", new object[] { strRepName, bSecEnabled })[0];
		}
	}

	static ClientInstance LogIn(string strURL, string strCache, VaultConnection.AccessLevelType alt)
	{
		ClientInstance ci = new ClientInstance();
		ci.UseUpdateThread = false;
		// Each login gets its own cache folder, so the committing client and the worker's client
		// keep separate cached state.
		ci.InitFromShadowFolders(alt, strCache);
		Assert.Equal(0, ci.Login(strURL, "admin", Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin"));
		return ci;
	}

	static bool WaitFor(string strPath)
	{
		// Checks every 100 ms whether the path exists as a file or a folder. It returns false
		// after 60 seconds, so a missing result fails the assert instead of hanging.
		for (DateTime dtEnd = DateTime.Now.AddSeconds(60); DateTime.Now < dtEnd; Thread.Sleep(100))
		{
			if (File.Exists(strPath) || Directory.Exists(strPath))
				return true;
		}
		return false;
	}

	/// <summary>
	/// A new repository made by a commit of the folders and files given ("$/x/" a folder, "$/x/a.txt" a file), and its
	/// worker, started, for speed-optimized shadow folders of the given repository folders in shadow + the folder's name.
	/// </summary>
	VaultShadowFolderRepository Start(out ClientInstance ci, string[] arItems, params string[] arShadowed)
	{
		string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
		Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
		Environment.SetEnvironmentVariable("VSF_TEST_CACHE", Path.Combine(_strDir, "vsfcache"));
		ci = LogIn(strURL, Path.Combine(_strDir, "cache"), VaultConnection.AccessLevelType.Normal);
		// Ticks make the repository name differ from run to run on the same server.
		string strRepName = "vsf" + DateTime.Now.Ticks;
		AdminProxy adm = new AdminProxy();
		adm.Url = ci.Connection.AdminService.Url;
		adm.CookieContainer = new System.Net.CookieContainer();
		string strAdminToken = string.Empty;
		// The admin proxy logs in on its own with a fresh cookie container. The token it gets back
		// goes into the auth header that AddRepository sends.
		Assert.Equal(0, adm.Login(Environment.MachineName, false, "admin", Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin", null, ref strAdminToken));
		adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
		adm.VaultAuthValue.Token = strAdminToken;
		Assert.Equal(0, adm.AddRepository(strRepName, false));
		VaultRepositoryInfo[] reps = null;
		ci.ListRepositories(ref reps);
		// The new repository is found by name. If it is not listed, rep is null and the next line
		// throws.
		VaultRepositoryInfo rep = Array.Find(reps, r => r.RepName == strRepName);
		ci.SetActiveRepositoryID(rep.RepID, "admin", rep.UniqueRepID, true, true);
		// Every added file is uploaded from this one source file, whose content is "a" followed by
		// a newline.
		File.WriteAllText(Path.Combine(_strDir, "a.txt"), "a\n");
		ChangeSetItemColl items = new ChangeSetItemColl();
		foreach (string strItem in arItems)
		{
			// A trailing slash marks a folder, created at the path without the slash. Any other
			// entry is a file added from a.txt at that repository path.
			if (strItem.EndsWith("/"))
				items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, strItem.TrimEnd('/')));
			else
				items.Add(new ChangeSetItem_AddFile(VaultDateTime.Now, null, null, Path.Combine(_strDir, "a.txt"), strItem));
		}
		Assert.True(ci.Commit(items, "start"));

		string strWeb = Path.Combine(_strDir, "web");
		Directory.CreateDirectory(strWeb);
		File.WriteAllText(Path.Combine(strWeb, "web.config"), "<configuration><appSettings /><WorkingFolderAssociations /></configuration>");
		ArrayList associations = new ArrayList();
		foreach (string strPath in arShadowed)
		{
			ShadowFolderAssociation sfa = new ShadowFolderAssociation();
			sfa.RepID = rep.RepID;
			sfa.RepositoryPath = strPath;
			// The local path is "shadow" plus the repository path without its leading "$/", so
			// $/keep maps to shadowkeep in the temp folder.
			sfa.LocalPath = Path.Combine(_strDir, "shadow" + strPath.Substring(2));
			sfa.SynchRepository = false;
			sfa.InitialGet = true; // as the admin page's Add
			associations.Add(sfa);
		}
		// The associations are saved into the web folder's config before the worker is built from
		// that folder.
		VaultShadowFolderService.UpdateWorkingFolderAssociations(strWeb, rep.RepID, associations);
		VaultShadowFolderRepository vsfr = new VaultShadowFolderRepository(strWeb, null, rep.RepID, WindowsIdentity.GetCurrent());
		// The worker's private _ci is replaced by reflection with a second login at Shadow_Read
		// access, so the worker does not share the committing client.
		typeof(VaultShadowFolderRepository).GetField("_ci", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(vsfr, LogIn(strURL, Path.Combine(_strDir, "shadowcache"), VaultConnection.AccessLevelType.Shadow_Read));
		// The test creates and starts the worker's thread itself, so it must stop and join that
		// thread at the end.
		vsfr.ThreadProc = new Thread(vsfr.VaultShadowFolderRepositoryProc);
		vsfr.ThreadProc.Start();
		return vsfr;
	}

	/// <summary>Commits the changes and has the worker follow.</summary>
	static void Commit(ClientInstance ci, VaultShadowFolderRepository vsfr, params ChangeSetItem[] arItems)
	{
		ChangeSetItemColl items = new ChangeSetItemColl();
		foreach (ChangeSetItem item in arItems)
			items.Add(item);
		Assert.True(ci.Commit(items, "change"));
		// TxStack is locked while pushing because the worker thread reads it concurrently. Every
		// test pushes the value 0.
		lock (vsfr.TxStack)
			vsfr.TxStack.Push(0L);
	}

	[Fact]
	public void ASpeedOptimizedShadowFolderWhoseFolderWasDeletedLeavesTheOtherShadowFoldersFollowing()
	{
		ClientInstance ci;
		// two speed-optimized shadow folders, $/gone's first
		VaultShadowFolderRepository vsfr = Start(out ci, new[] { "$/gone/", "$/gone/a.txt", "$/keep/", "$/keep/a.txt" }, "$/gone", "$/keep");
		try
		{
			lock (vsfr.TxStack)
				vsfr.TxStack.Push(0L);
			// The first push starts the initial get. shadowkeep/a.txt appearing shows that the get
			// reached $/keep, whose association comes after $/gone's.
			Assert.True(WaitFor(Path.Combine(_strDir, "shadowkeep", "a.txt")));

			// $/gone is deleted; a file added to $/keep afterwards still comes
			Commit(ci, vsfr, new ChangeSetItem_DeleteFolder(VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFolderRecursive("$/gone").ID, "$/gone"));
			Commit(ci, vsfr, new ChangeSetItem_AddFile(VaultDateTime.Now, null, null, Path.Combine(_strDir, "a.txt"), "$/keep/b.txt"));
			Assert.True(WaitFor(Path.Combine(_strDir, "shadowkeep", "b.txt")));
		}
		finally
		{
			vsfr.SetExitFlag();
			vsfr.ThreadProc.Join();
		}
	}

	[Fact]
	public void EmptyFoldersThatWereThereBeforeTheShadowFolderWasAddedAreMade()
	{
		ClientInstance ci;
		VaultShadowFolderRepository vsfr = Start(out ci, new[] { "$/src/", "$/src/a.txt", "$/src/empty/", "$/src/p/", "$/src/p/e/" }, "$/src");
		try
		{
			lock (vsfr.TxStack)
				vsfr.TxStack.Push(0L);
			Assert.True(WaitFor(Path.Combine(_strDir, "shadowsrc", "p", "e")));
			// Only p/e is waited for. The empty folder is then checked once, without waiting, on
			// the expectation that the same pass made both.
			Assert.True(Directory.Exists(Path.Combine(_strDir, "shadowsrc", "empty")));
		}
		finally
		{
			vsfr.SetExitFlag();
			vsfr.ThreadProc.Join();
		}
	}

	[Fact]
	public void AFolderAndItsSubfolderRenamedInOneCommitAreBothRenamedInTheShadowFolder()
	{
		ClientInstance ci;
		VaultShadowFolderRepository vsfr = Start(out ci, new[] { "$/src/", "$/src/p/", "$/src/p/c/", "$/src/p/c/a.txt" }, "$/src");
		try
		{
			lock (vsfr.TxStack)
				vsfr.TxStack.Push(0L);
			Assert.True(WaitFor(Path.Combine(_strDir, "shadowsrc", "p", "c", "a.txt")));

			VaultClientFolder root = ci.TreeCache.Repository.Root;
			// Both renames go in one commit, the child c before its parent p. The result must be
			// p2/c2, with no leftover p2/c.
			Commit(ci, vsfr, new ChangeSetItem_Rename(VaultDateTime.Now, null, null, root.FindFolderRecursive("$/src/p/c").ID, "$/src/p/c", "c2"),
				new ChangeSetItem_Rename(VaultDateTime.Now, null, null, root.FindFolderRecursive("$/src/p").ID, "$/src/p", "p2"));
			Assert.True(WaitFor(Path.Combine(_strDir, "shadowsrc", "p2", "c2", "a.txt")));
			Assert.False(Directory.Exists(Path.Combine(_strDir, "shadowsrc", "p2", "c")));
		}
		finally
		{
			vsfr.SetExitFlag();
			vsfr.ThreadProc.Join();
		}
	}
}
