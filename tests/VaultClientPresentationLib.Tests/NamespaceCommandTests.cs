/*
 * Runs the main window's namespace commands through GUIClientInstance against a live server and
 * checks both the local tree cache and what a separate client reads from the server. Each test
 * logs in as admin to a repository it creates through AdminProxy. WithDialogs runs a command while
 * a WinForms timer hands each newly visible form to an answer callback, which plays the user's
 * part. ServerTree reads the server's state with a fresh client that has its own cache. All files
 * the tests create live under a temp folder that Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	/// <summary>
	/// Rename, move, detect new files, add files, folder properties (undelete) and, with Use Change Sets on, the pending
	/// change set as the main window runs them, against the server under the web host (VAULT_E2E_URL, set by
	/// tests/run.sh as root); a timer answers each dialog as the user would.
	/// </summary>
	public class NamespaceCommandTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own folder for
		/// caches, working folders and source trees.
		/// </summary>
		readonly string _strDir = Path.Combine(Path.GetTempPath(), "nscmd-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// Any exception from the delete is ignored, so cleanup cannot throw out of Dispose.
			try { Directory.Delete(_strDir, true); } catch (Exception) { }
		}

		/// <summary>The admin service's Login and AddRepository, for a repository of the test's own.</summary>
		class AdminProxy : VaultClientNetLib.ClientService.VaultAdminService
		{
			/// <summary>
			/// This namespace is used for the SOAP action and for the request and response elements
			/// of both added calls.
			/// </summary>
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// The SoapHeader attribute sends the VaultAuthValue member with the call, so the login
			/// token stored there goes with the request.
			/// </summary>
			[SoapHeader("VaultAuthValue")]
			[SoapDocumentMethod(NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
			public int AddRepository(string strRepName, bool bSecEnabled)
			{
				// Invoke returns the response parts, and the first part is the int result. The
				// tests treat 0 as success.
				return (int)Invoke("AddRepository", new object[] { strRepName, bSecEnabled })[0];
			}

			[SoapHeader("VaultAuthValue")]
			[SoapDocumentMethod(NS + "/SetRepositoryOptions", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
			public int SetRepositoryOptions(VaultRepositoryOptions vOptions)
			{
				return (int)Invoke("SetRepositoryOptions", new object[] { vOptions })[0];
			}
		}

		/// <summary>Runs command while a timer hands each new dialog to answer.</summary>
		static bool WithDialogs(Func<bool> command, Action<Form> answer)
		{
			// Forms that have already been answered. Add returns false for a form seen before, so
			// a dialog still open on a later tick is not answered twice.
			HashSet<Form> seen = new HashSet<Form>();
			using (Timer timer = new Timer())
			{
				// A WinForms Timer ticks on the UI thread's message loop. A modal dialog's
				// ShowDialog pumps that loop, so the ticks still fire while command is blocked
				// inside it.
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
					{
						if (f.Visible && seen.Add(f))
						{
							answer(f);
							// At most one form is answered per tick, so a follow-up dialog is
							// handled on the next tick, 100 ms later.
							return;
						}
					}
				};
				timer.Start();
				// The command runs on this thread. The timer is disposed once the command returns,
				// so only dialogs shown during the command are answered.
				return command();
			}
		}

		/// <summary>
		/// Depth-first search that tests a control before its children and follows Controls order.
		/// It returns the first match, or null when nothing matches.
		/// </summary>
		static T Find<T>(Control parent, Predicate<T> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T t = c as T;
				if (t != null && match(t))
					return t;
				t = Find(c, match);
				if (t != null)
					return t;
			}
			return null;
		}

		/// <summary>
		/// Builds the selection the main window's commands take. It is the given file with its
		/// parent folder when strFile is not null, and otherwise the given folder. The path is
		/// looked up in ci's local tree cache, so a missing item fails here instead of inside the
		/// command.
		/// </summary>
		static RepositoryExplorer.RepositoryExplorerSelection Select(ClientInstance ci, string strFile, string strFolder)
		{
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			if (strFile != null)
			{
				VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive(strFile);
				Assert.NotNull(f);
				sel.SelectedFiles = new VaultClientFile[] { f };
				sel.SelectedFolder = f.Parent;
				sel.SelectionState = RepositoryExplorer.SelectionStateType.File;
			}
			else
			{
				sel.SelectedFolder = ci.TreeCache.Repository.Root.FindFolderRecursive(strFolder);
				Assert.NotNull(sel.SelectedFolder);
				sel.SelectionState = RepositoryExplorer.SelectionStateType.Folder;
			}
			return sel;
		}

		/// <summary>Logs ci in to the server (VAULT_E2E_URL) as admin and into a new repository of the test's own; adm is logged in to its admin service.</summary>
		VaultRepositoryInfo LogInToANewRepository(ClientInstance ci, string strPrefix, out AdminProxy adm)
		{
			string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
			Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
			string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";
			// The client's cache goes under the test's folder, so tests do not share cached state.
			ci.InitFromShadowFolders(VaultConnection.AccessLevelType.Normal, Path.Combine(_strDir, "cache"));
			Assert.Equal(0, ci.Login(strURL, "admin", strPassword));
			// The tick count makes the repository name new on each run, for example "ns" followed
			// by the current ticks.
			string strRepName = strPrefix + DateTime.Now.Ticks;
			adm = new AdminProxy();
			// The admin proxy logs in separately at the admin service URL of ci's connection. The
			// cookie container keeps its session across calls.
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strToken = string.Empty;
			Assert.Equal(0, adm.Login(Environment.MachineName, false, "admin", strPassword, null, ref strToken));
			// The token returned by Login goes into the header that AddRepository and
			// SetRepositoryOptions send.
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strToken;
			Assert.Equal(0, adm.AddRepository(strRepName, false));
			VaultRepositoryInfo[] reps = null;
			// The repository list supplies the new repository's RepID and UniqueRepID. If the name
			// is missing, Array.Find gives null and the next line throws.
			ci.ListRepositories(ref reps);
			VaultRepositoryInfo rep = Array.Find(reps, r => r.RepName == strRepName);
			ci.SetActiveRepositoryID(rep.RepID, "admin", rep.UniqueRepID, true, true);
			return rep;
		}

		/// <summary>The repository's tree as a new client reads it from the server.</summary>
		VaultClientFolder ServerTree(string strURL, string strPassword, VaultRepositoryInfo rep)
		{
			// A fresh client with its own cache folder, so the tree reflects the server and not
			// ci's local changes.
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders(VaultConnection.AccessLevelType.Normal, Path.Combine(_strDir, Guid.NewGuid().ToString("N")));
			Assert.Equal(0, ci.Login(strURL, "admin", strPassword));
			ci.SetActiveRepositoryID(rep.RepID, "admin", rep.UniqueRepID, true, true);
			VaultClientFolder root = ci.TreeCache.Repository.Root;
			// The root is taken before logout and returned as it was read.
			ci.Logout();
			return root;
		}

		[Fact]
		public void RenameMoveDetectNewFilesAndUndeleteFromFolderProperties()
		{
			string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
			Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
			string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";

			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ClientInstance ci = gci.ClientInstance;
			AdminProxy adm;
			VaultRepositoryInfo rep = LogInToANewRepository(ci, "ns", out adm);

			string strSrc = Path.Combine(_strDir, "src");
			Directory.CreateDirectory(strSrc);
			File.WriteAllText(Path.Combine(strSrc, "a.txt"), "a\n");
			// The starting content is committed straight through the client, with no dialogs: two
			// folders and one file.
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/ns"));
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/ns/sub"));
			items.Add(new ChangeSetItem_AddFile(VaultDateTime.Now, null, null, Path.Combine(strSrc, "a.txt"), "$/ns/a.txt"));
			Assert.True(ci.Commit(items), "first commit");

			// rename a.txt to b.txt, then move it into sub
			Assert.True(WithDialogs(() => gci.Rename(Select(ci, "$/ns/a.txt", null)), f => { ((FormTextInput)f).Input = "b.txt"; f.DialogResult = DialogResult.OK; }), "rename");
			// ci's local tree cache already shows the new name.
			Assert.NotNull(ci.TreeCache.Repository.Root.FindFileRecursive("$/ns/b.txt"));
			Assert.True(WithDialogs(() => gci.Move(Select(ci, "$/ns/b.txt", null)), f => { ((FormTextInput)f).Input = "$/ns/sub"; f.DialogResult = DialogResult.OK; }), "move");
			// The server, read by its own client, must show b.txt under sub and no longer directly
			// under $/ns.
			VaultClientFolder server = ServerTree(strURL, strPassword, rep);
			Assert.Null(server.FindFileRecursive("$/ns/b.txt"));
			VaultClientFile moved = server.FindFileRecursive("$/ns/sub/b.txt");
			// moved keeps the file's ID and path, which the later delete uses.
			Assert.NotNull(moved);

			// the file's properties sheet
			string strShown = null;
			// The property grid's selected object carries the file's full path, which is read
			// before the sheet is closed.
			Assert.True(WithDialogs(() => gci.ShowProperties(Select(ci, "$/ns/sub/b.txt", null)), f => { strShown = ((RepositoryExplorerFileProperties)Find<PropertyGrid>(f, g => true).SelectedObject).FullPath; f.Close(); }), "file properties");
			Assert.Equal("$/ns/sub/b.txt", strShown);

			// a file on disk in the working folder that the repository lacks is found and added
			string strWork = Path.Combine(_strDir, "work");
			Directory.CreateDirectory(strWork);
			// With $/ns mapped to strWork, detecting new files scans strWork.
			ci.TreeCache.SetWorkingFolder("$/ns", strWork);
			File.WriteAllText(Path.Combine(strWork, "new.txt"), "new\n");
			Assert.True(WithDialogs(() => gci.DetectFiles(Select(ci, null, "$/ns")), f =>
			{
				// Assert.Single requires new.txt to be the only file listed.
				ListViewItem li = Assert.Single(((FormDetectNewFiles)f).Explorer.ListViewFiles.Items.Cast<ListViewItem>());
				Assert.Equal("new.txt", li.Text);
				li.Checked = true;
				f.DialogResult = DialogResult.OK;
			}), "detect new files");
			Assert.True(ServerTree(strURL, strPassword, rep).FindFileRecursive("$/ns/new.txt") != null, "new.txt was not added");

			// a deleted file comes back through the folder properties' deleted items
			items = new ChangeSetItemColl();
			// The delete is committed directly by ID, so the undelete below has a deleted item to
			// offer.
			items.Add(new ChangeSetItem_DeleteFile(VaultDateTime.Now, null, null, moved.ID, moved.FullPath));
			Assert.True(ci.Commit(items), "delete");
			Assert.Null(ServerTree(strURL, strPassword, rep).FindFileRecursive("$/ns/sub/b.txt"));
			Assert.True(WithDialogs(() => gci.ShowProperties(Select(ci, null, "$/ns/sub")), f =>
			{
				// The folder sheet's second tab holds the deleted items. The list is found as the
				// ListView whose first item is tagged with a VaultDeletedObject.
				Find<TabControl>(f, t => true).SelectedIndex = 1;
				ListView deleted = Find<ListView>(f, l => l.Items.Count > 0 && l.Items[0].Tag is VaultDeletedObject);
				Assert.Equal("b.txt", Assert.Single(deleted.Items.Cast<ListViewItem>()).Text);
				deleted.Items[0].Selected = true;
				Find<Button>(f, b => b.Text == "Undelete").PerformClick();
				f.Close();
			}), "folder properties");
			Assert.True(ServerTree(strURL, strPassword, rep).FindFileRecursive("$/ns/sub/b.txt") != null, "b.txt was not undeleted");

			// with Tools - Options' Use Change Sets a rename and a delete wait in the pending change set; their commit
			// after a refresh (F5) removes the working copy the delete was asked to
			Assert.True(WithDialogs(() => gci.Options(FormOptions.OptionsOrigin.fromVaultInstance), f =>
			{
				// Turning on Use Change Sets makes later commands queue in the pending change set
				// instead of committing at once.
				Find<CheckBox>(f, c => c.Name == "checkBoxUseChangeSets").Checked = true;
				Find<Button>(f, b => b.Name == "buttonOK").PerformClick();
			}), "options");
			Assert.True(WithDialogs(() => gci.Rename(Select(ci, "$/ns/sub/b.txt", null)), f => { ((FormTextInput)f).Input = "c.txt"; f.DialogResult = DialogResult.OK; }), "pending rename");
			// The delete dialog's first check box is ticked, which asks for the working copy to be
			// removed as well.
			Assert.True(WithDialogs(() => gci.Delete(Select(ci, "$/ns/new.txt", null)), f => { Find<CheckBox>(f, c => true).Checked = true; f.DialogResult = DialogResult.OK; }), "pending delete");
			// Both the rename and the delete are waiting in the change set.
			Assert.Equal(2, ci.InternalChangeSet_GetItems(false).Count);
			Assert.True(ServerTree(strURL, strPassword, rep).FindFileRecursive("$/ns/new.txt") != null, "the delete did not wait");
			gci.Refresh();
			// The pending items are committed after the refresh. The checks that follow show the
			// rename on the server and the working copy of new.txt removed.
			Assert.True(ci.Commit(ci.InternalChangeSet_GetItems(false)));
			Assert.NotNull(ServerTree(strURL, strPassword, rep).FindFileRecursive("$/ns/sub/c.txt"));
			Assert.False(File.Exists(Path.Combine(strWork, "new.txt")));
			ci.Logout();
		}

		[Fact]
		public void DetectNewFilesLeavesOutTheFileTypesPagesExclusions()
		{
			// This test needs no main window: FormDetectNewFiles is built directly on a plain
			// client.
			ClientInstance ci = new ClientInstance();
			AdminProxy adm;
			VaultRepositoryInfo rep = LogInToANewRepository(ci, "excl", out adm);

			// the File Types page's file exclusions, as it saves them
			VaultRepositoryOptions vro = ci.RefreshRepositoryOptions();
			vro.FileExclusionList = new string[] { "*.tmp" };
			Assert.Equal(0, adm.SetRepositoryOptions(vro));
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/d"));
			Assert.True(ci.Commit(items));
			// The options are read again after saving, so the client holds the new exclusion list
			// before it scans.
			ci.RefreshRepositoryOptions();
			string strWork = Path.Combine(_strDir, "work");
			Directory.CreateDirectory(strWork);
			ci.TreeCache.SetWorkingFolder("$/d", strWork);
			File.WriteAllText(Path.Combine(strWork, "a.txt"), "a\n");
			File.WriteAllText(Path.Combine(strWork, "a.tmp"), "a\n");
			using (FormDetectNewFiles f = new FormDetectNewFiles(ci, ci.TreeCache.Repository.Root.FindFolderRecursive("$/d")))
			{
				// Show is used instead of ShowDialog so the test keeps control. DoEvents processes
				// the messages the form posted while loading.
				f.Show();
				Application.DoEvents();
				// the folder checked (space on the selected folder): its new files, less the excluded ones, are to be added
				typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(f.Explorer.TreeViewFolders, new object[] { new KeyEventArgs(Keys.Space) });
				// a.tmp matches the exclusion, so only a.txt is pending.
				Assert.Equal("$/d/a.txt", Assert.Single(f.PendingItems.Cast<ChangeSetItem>()).DisplayRepositoryPath);
			}
			ci.Logout();
		}

		[Fact]
		public void DetectNewFilesUncheckingAFolderTakesBackEachOfItsFilesAndNoneOfASiblingWhoseNameItBegins()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ClientInstance ci = gci.ClientInstance;
			AdminProxy adm;
			VaultRepositoryInfo rep = LogInToANewRepository(ci, "ds", out adm);
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/ds"));
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/ds/s"));
			// The name sx begins with s. This checks that unchecking s does not take back items
			// whose paths merely share that prefix.
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/ds/sx"));
			Assert.True(ci.Commit(items));
			string strWork = Path.Combine(_strDir, "work");
			Directory.CreateDirectory(Path.Combine(strWork, "s"));
			Directory.CreateDirectory(Path.Combine(strWork, "sx"));
			ci.TreeCache.SetWorkingFolder("$/ds", strWork);
			File.WriteAllText(Path.Combine(strWork, "s", "a.txt"), "a\n");
			File.WriteAllText(Path.Combine(strWork, "s", "c.txt"), "c\n");
			File.WriteAllText(Path.Combine(strWork, "sx", "b.txt"), "b\n");

			// all checked, then $/ds/s unchecked: both its files go, $/ds/sx/b.txt stays
			int nAfterCheck = -1;
			string[] afterUncheck = null;
			WithDialogs(() => gci.DetectFiles(Select(ci, null, "$/ds")), f =>
			{
				AddFileExplorer explorer = ((FormDetectNewFiles)f).Explorer;
				// Toggle is non-public on TriStateTreeView and is reached through reflection,
				// acting as a mouse click.
				System.Reflection.MethodInfo toggle = typeof(VaultClientUILib.TriStateTreeView).GetMethod("Toggle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				TreeNode root = explorer.TreeViewFolders.Nodes[0];
				// Checking the root checks everything below it, giving three pending files: a.txt
				// and c.txt under s, and b.txt under sx.
				toggle.Invoke(explorer.TreeViewFolders, new object[] { root, TreeViewAction.ByMouse });
				nAfterCheck = ((FormDetectNewFiles)f).PendingItems.Count;
				// Unchecking s must remove both of its files and keep sx/b.txt.
				toggle.Invoke(explorer.TreeViewFolders, new object[] { root.Nodes.Cast<TreeNode>().First(n => n.Text == "s"), TreeViewAction.ByMouse });
				afterUncheck = ((FormDetectNewFiles)f).PendingItems.Cast<ChangeSetItem_AddFile>().Select(i => i.RepositoryPath).ToArray();
				// Cancel closes the window so nothing is committed. The counts taken here are
				// asserted after the command returns.
				f.DialogResult = DialogResult.Cancel;
			});
			ci.Logout();
			Assert.Equal(3, nAfterCheck);
			Assert.Equal(new string[] { "$/ds/sx/b.txt" }, afterUncheck);
		}

		[Fact]
		public void AddFilesCheckingAFolderGoneFromDiskSaysSoOnly()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ClientInstance ci = gci.ClientInstance;
			AdminProxy adm;
			LogInToANewRepository(ci, "ag", out adm);
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/ag"));
			Assert.True(ci.Commit(items));
			string strTree = Path.Combine(_strDir, "tree");
			Directory.CreateDirectory(Path.Combine(strTree, "sub"));

			// the tree's sub folder, shown and then gone from disk, checked: the one message says it is missing
			int nMessages = 0;
			WithDialogs(() => gci.AddFiles(Select(ci, null, "$/ag")), f =>
			{
				// Any form other than the detect window is taken to be a message; it is counted
				// and closed with OK.
				FormDetectNewFiles window = f as FormDetectNewFiles;
				if (window == null)
				{
					nMessages++;
					f.DialogResult = DialogResult.OK;
					return;
				}
				TreeNode node = null;
				TreeNodeCollection nodes = window.Explorer.TreeViewFolders.Nodes;
				// Each part of the path must match a node's text at the next level down. Each node
				// is expanded so its children exist before the walk goes on.
				foreach (string strPart in Path.Combine(strTree, "sub").Split(Path.DirectorySeparatorChar))
				{
					node = nodes.Cast<TreeNode>().First(n => n.Text == strPart);
					node.Expand();
					nodes = node.Nodes;
				}
				// The folder is removed from disk after its node is shown and before it is
				// checked.
				Directory.Delete(Path.Combine(strTree, "sub"));
				// checked from the window's own loop, so that the timer answers the messages it shows
				window.BeginInvoke((Action)delegate
				{
					// Cancel closes the window once the toggle and any message it raised are done.
					typeof(VaultClientUILib.TriStateTreeView).GetMethod("Toggle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(window.Explorer.TreeViewFolders, new object[] { node, TreeViewAction.ByMouse });
					f.DialogResult = DialogResult.Cancel;
				});
			});
			ci.Logout();
			// Exactly one message is expected for the missing folder.
			Assert.Equal(1, nMessages);
		}

		[Fact]
		public void AddFilesAddsAFolderTreeCheckedOnDiskLessTheExcludedFiles()
		{
			string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
			string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ClientInstance ci = gci.ClientInstance;
			AdminProxy adm;
			VaultRepositoryInfo rep = LogInToANewRepository(ci, "af", out adm);
			VaultRepositoryOptions vro = ci.RefreshRepositoryOptions();
			vro.FileExclusionList = new string[] { "*.tmp" };
			Assert.Equal(0, adm.SetRepositoryOptions(vro));
			ci.RefreshRepositoryOptions();
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_CreateFolder(VaultDateTime.Now, null, null, "$/af"));
			Assert.True(ci.Commit(items));
			string strTree = Path.Combine(_strDir, "tree");
			Directory.CreateDirectory(Path.Combine(strTree, "sub"));
			// The binary bytes include CR LF, so the byte comparison after the get shows that the
			// content came back unchanged.
			File.WriteAllBytes(Path.Combine(strTree, "a.bin"), new byte[] { 0, 1, 2, 255, 13, 10 });
			File.WriteAllText(Path.Combine(strTree, "sub", "b.txt"), "b\r\n");
			// c.tmp matches the *.tmp exclusion and must not reach the server.
			File.WriteAllText(Path.Combine(strTree, "sub", "c.tmp"), "c\n");

			// the tree's folder, opened down from its drive, checked: it is to be added with what it holds
			int nPending = -1;
			Assert.True(WithDialogs(() => gci.AddFiles(Select(ci, null, "$/af")), f =>
			{
				FormDetectNewFiles window = f as FormDetectNewFiles;
				if (window != null)
				{
					TreeNode node = null;
					TreeNodeCollection nodes = window.Explorer.TreeViewFolders.Nodes;
					// The walk runs from the first part of strTree down to the tree folder itself,
					// expanding each node along the way.
					foreach (string strPart in strTree.Split(Path.DirectorySeparatorChar))
					{
						node = nodes.Cast<TreeNode>().First(n => n.Text == strPart);
						node.Expand();
						nodes = node.Nodes;
					}
					typeof(VaultClientUILib.TriStateTreeView).GetMethod("Toggle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(window.Explorer.TreeViewFolders, new object[] { node, TreeViewAction.ByMouse });
					// Checking the folder yields one pending item, the folder itself, which
					// carries its contents with it.
					nPending = window.PendingItems.Count;
				}
				// The detect window is accepted, which runs the add. Any other form is cancelled.
				f.DialogResult = (window != null) ? DialogResult.OK : DialogResult.Cancel;
			}), "add files");
			Assert.Equal(1, nPending);
			VaultClientFolder tree = ServerTree(strURL, strPassword, rep).FindFolderRecursive("$/af/tree");
			// The server's tree folder holds only a.bin, and its sub folder holds only b.txt, with
			// c.tmp left out.
			Assert.Equal(new string[] { "a.bin" }, tree.Files.Cast<VaultClientFile>().Select(x => x.Name).ToArray());
			Assert.Equal(new string[] { "b.txt" }, tree.FindFolderRecursive("$/af/tree/sub").Files.Cast<VaultClientFile>().Select(x => x.Name).ToArray());
			string strGet = Path.Combine(_strDir, "get");
			// The folder is fetched to a plain folder so its files can be compared byte for byte
			// with the originals.
			ci.GetToNonWorkingFolder(ci.TreeCache.Repository.Root.FindFolderRecursive("$/af/tree"), true, true, true, MakeWritableType.Off, SetFileTimeType.Current, strGet, null);
			Assert.Equal(File.ReadAllBytes(Path.Combine(strTree, "a.bin")), File.ReadAllBytes(Path.Combine(strGet, "a.bin")));
			Assert.Equal(File.ReadAllBytes(Path.Combine(strTree, "sub", "b.txt")), File.ReadAllBytes(Path.Combine(strGet, "sub", "b.txt")));
			ci.Logout();
		}
	}
}
