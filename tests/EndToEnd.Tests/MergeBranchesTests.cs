/*
 * Drives the GUI client's merge branches wizard end to end against a live server. Each test logs
 * in through the admin proxy, creates a fresh repository, builds history on $/main, branches it to
 * $/dev and changes the origin file. It then walks the wizard by clicking its buttons and finding
 * its controls by name. A WinForms timer runs alongside and answers modal dialogs with Yes,
 * recording their captions, so that a dialog cannot stall the walk. The first test checks that the
 * merged text lands in the empty working folder and commits with the wizard's comment; the second
 * checks that a change to an origin file renamed since still reaches the target's a.txt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The GUI client's merge branches wizard (FormMergeBranchWizard) against the server under the web host
	/// (VAULT_E2E_URL): a change on the origin goes into a branch whose working folder is empty, and is committed.
	/// </summary>
	public class MergeBranchesTests : IDisposable
	{
		/// <summary>
		/// Unique per class instance; xUnit builds a new instance for each test, so each test gets
		/// its own folder holding the client cache and the main and dev working folders.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2emb-" + Guid.NewGuid().ToString( "N" ) );
		/// <summary>
		/// Captions of the modal forms answered by AnswerYes, in the order they were seen.
		/// </summary>
		readonly List<string> _messageBoxes = new List<string>();

		public void Dispose()
		{
			// Cleanup is best effort: a locked or already missing folder must not fail a test
			// after its asserts have run.
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>
		/// Answers only the first modal form it finds on each tick; setting DialogResult closes a
		/// modal form, so two stacked dialogs take two ticks of 200 ms.
		/// </summary>
		void AnswerYes( object sender, EventArgs e )
		{
			foreach ( Form form in Application.OpenForms )
			{
				if ( form.Modal )
				{
					_messageBoxes.Add( form.Text );
					form.DialogResult = DialogResult.Yes;
					return;
				}
			}
		}

		/// <summary>
		/// Searches only the children of the form's first control, the wizard, and matches the text
		/// exactly, including the &amp; mnemonic. Every match is clicked.
		/// </summary>
		static void Click( Form form, string strText )
		{
			foreach ( Control c in form.Controls[0].Controls )
			{
				if ( c is Button && c.Text == strText )
					( (Button)c ).PerformClick();
			}
			// Pumps messages because the form runs without Application.Run. This lets the page
			// change and any posted events finish before the caller reads the next page.
			for ( int i = 0; i < 20; i++ )
				Application.DoEvents();
		}

		[Fact]
		public void WizardMergesIntoAnEmptyWorkingFolderAndTheCommitCarriesItsComment()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			// Fails at once, rather than skipping, when no server URL is given.
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			// Ticks make the repository name unique, so reruns against the same server do not
			// collide.
			string strRepName = "e2emb" + DateTime.Now.Ticks;
			ShareBranchTests.AdminProxy adm = new ShareBranchTests.AdminProxy();
			adm.Url = strURL.TrimEnd( '/' ) + "/" + VaultConnection.ADMIN_SERVICE_PAGE;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			// Zero is the success code expected from Login and AddRepository. The token it returns
			// is attached as auth for the later admin call.
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );

			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			// The client cache goes under the test's temporary folder, which keeps its state apart
			// from other runs.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			// Array.Find returns null if the new repository is not listed, and the next line would
			// then throw.
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// $/main/a.txt (added as z.txt and renamed), branched to $/dev, then changed on $/main; $/dev's working folder stays empty
			string strMain = Directory.CreateDirectory( Path.Combine( _strDir, "main" ) ).FullName;
			File.WriteAllText( Path.Combine( strMain, "a.txt" ), "one\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/main" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( strMain, "a.txt" ), "$/main/z.txt" ) );
			Assert.True( ci.Commit( items, "added" ) );
			// renamed before the branch: the branched file's first version is a rename's, which holds no content of its own
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/main/z.txt" ).ID, "$/main/z.txt", "a.txt" ) );
			Assert.True( ci.Commit( items, "renamed" ) );
			VaultClientFolder main = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/main" );
			items = new ChangeSetItemColl();
			// Branches from main's current object version, so $/dev starts with a.txt at its
			// renamed version.
			items.Add( new ChangeSetItem_CopyBranch( VaultDateTime.Now, string.Empty, string.Empty, main.FullPath, "$/dev", main.ObjVerID, false ) );
			Assert.True( ci.Commit( items, "branched" ) );
			ci.TreeCache.SetWorkingFolder( "$/main", strMain );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/main/a.txt" );
			// Gets the file before checking it out, so the edit that follows shows up as a pending
			// change to commit.
			ci.Get( f, true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null );
			ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null );
			File.WriteAllText( Path.Combine( strMain, "a.txt" ), "one\ntwo\n" );
			// The comment "origin change" is the text later searched for in the wizard's change
			// list.
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "origin change" ) );
			string strDev = Directory.CreateDirectory( Path.Combine( _strDir, "dev" ) ).FullName;
			// A working folder is set for $/dev but nothing is fetched into it, so the merge
			// target folder on disk is empty.
			ci.TreeCache.SetWorkingFolder( "$/dev", strDev );

			// A Windows Forms timer ticks on the UI thread whenever messages are pumped. Dialogs
			// raised during a button click are therefore dismissed from inside their own modal
			// loops.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerYes;
			timer.Start();
			using ( FormMergeBranchWizard form = new FormMergeBranchWizard( gci, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/main" ) ) )
			{
				form.Show();
				Click( form, "&Next >" );
				Click( form, "&Next >" );
				// Two Nexts reach the target folder page. The tree is the first child of the named
				// panel, and only the root's direct children are searched for "dev".
				TreeView target = (TreeView)form.Controls.Find( "panel_TargetFolderTree", true )[0].Controls[0];
				foreach ( TreeNode node in target.Nodes[0].Nodes )
					if ( node.Text == "dev" )
						target.SelectedNode = node;
				Click( form, "&Next >" );
				( (Button)form.Controls.Find( "btnRetrieve", true )[0] ).PerformClick();
				foreach ( ListViewItem lvi in ( (ListView)form.Controls.Find( "listView_SelectChanges", true )[0] ).Items )
					if ( lvi.SubItems[4].Text == "origin change" )
						lvi.Selected = true;
				ActiproSoftware.Wizard.Wizard wizard = (ActiproSoftware.Wizard.Wizard)form.Controls[0];
				// Clicks Next at most 12 more times until the Summary page appears, so the loop
				// ends even if that page is never reached.
				for ( int i = 0; i < 12 && wizard.SelectedPage.PageCaption != "Summary"; i++ )
					Click( form, "&Next >" );
				Click( form, "&Finish" );
			}
			timer.Stop();
			// Exactly one modal dialog was answered during the whole walk.
			Assert.Single( _messageBoxes );

			// the target file was fetched before its check out, so the merged text is a change and is committed with the wizard's comment
			Assert.Equal( "one\ntwo\n", File.ReadAllText( Path.Combine( strDev, "a.txt" ) ) );
			// The merge leaves a single pending Modified item. It is committed without a comment
			// of its own, and the detail below shows the wizard's comment.
			ChangeSetItemColl pending = ci.InternalChangeSet_GetItems( true );
			Assert.IsType<ChangeSetItem_Modified>( Assert.Single( pending ) );
			Assert.True( ci.Commit( pending ) );
			// The repository's latest revision is this commit; its detail holds one item, the dev
			// file.
			VaultTxDetail detail = ci.GetTxDetail( ci.TreeCache.Repository.RevID );
			Assert.Equal( "$/dev/a.txt", Assert.Single( detail.Items ).ItemPath1 );
			Assert.StartsWith( "Merge Branches: $/main to $/dev", detail.Comment );
			ci.Logout();
		}

		/// <summary>A change of an origin file renamed since is merged into the target's file: the origin file is found by its ID.</summary>
		[Fact]
		public void WizardMergesTheChangeOfAnOriginFileRenamedSince()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			string strRepName = "e2emb" + DateTime.Now.Ticks;
			ShareBranchTests.AdminProxy adm = new ShareBranchTests.AdminProxy();
			adm.Url = strURL.TrimEnd( '/' ) + "/" + VaultConnection.ADMIN_SERVICE_PAGE;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// $/main/a.txt branched to $/dev, changed on $/main, then renamed there to b.txt
			string strMain = Directory.CreateDirectory( Path.Combine( _strDir, "main" ) ).FullName;
			File.WriteAllText( Path.Combine( strMain, "a.txt" ), "one\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/main" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( strMain, "a.txt" ), "$/main/a.txt" ) );
			Assert.True( ci.Commit( items, "added" ) );
			VaultClientFolder main = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/main" );
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CopyBranch( VaultDateTime.Now, string.Empty, string.Empty, main.FullPath, "$/dev", main.ObjVerID, false ) );
			Assert.True( ci.Commit( items, "branched" ) );
			ci.TreeCache.SetWorkingFolder( "$/main", strMain );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/main/a.txt" );
			ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null );
			File.WriteAllText( Path.Combine( strMain, "a.txt" ), "one\ntwo\n" );
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "origin change" ) );
			items = new ChangeSetItemColl();
			// The rename comes after the change, so on $/main the file is now b.txt while $/dev
			// still holds a.txt.
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, f.ID, "$/main/a.txt", "b.txt" ) );
			Assert.True( ci.Commit( items, "renamed" ) );
			string strDev = Directory.CreateDirectory( Path.Combine( _strDir, "dev" ) ).FullName;
			ci.TreeCache.SetWorkingFolder( "$/dev", strDev );

			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerYes;
			timer.Start();
			// Passes the folder object fetched before the later commits, not a fresh lookup of
			// $/main.
			using ( FormMergeBranchWizard form = new FormMergeBranchWizard( gci, main ) )
			{
				form.Show();
				Click( form, "&Next >" );
				Click( form, "&Next >" );
				TreeView target = (TreeView)form.Controls.Find( "panel_TargetFolderTree", true )[0].Controls[0];
				foreach ( TreeNode node in target.Nodes[0].Nodes )
					if ( node.Text == "dev" )
						target.SelectedNode = node;
				Click( form, "&Next >" );
				( (Button)form.Controls.Find( "btnRetrieve", true )[0] ).PerformClick();
				foreach ( ListViewItem lvi in ( (ListView)form.Controls.Find( "listView_SelectChanges", true )[0] ).Items )
					if ( lvi.SubItems[4].Text == "origin change" )
						lvi.Selected = true;
				ActiproSoftware.Wizard.Wizard wizard = (ActiproSoftware.Wizard.Wizard)form.Controls[0];
				for ( int i = 0; i < 12 && wizard.SelectedPage.PageCaption != "Summary"; i++ )
					Click( form, "&Next >" );
				Click( form, "&Finish" );
			}
			timer.Stop();
			// Only the merged text is checked here: the change made to the origin file, now b.txt,
			// reached the target's a.txt.
			Assert.Equal( "one\ntwo\n", File.ReadAllText( Path.Combine( strDev, "a.txt" ) ) );
			ci.Logout();
		}
	}
}
