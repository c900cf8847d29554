using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Services.Protocols;
using System.Windows.Forms;

using VaultClientNetLib;
using VaultClientNetLib.ClientService;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The GUI client's Share, Branch, Pin, Cloak and Uncloak commands (GUIClientInstance, automatic commit mode)
	/// against the server under the web host (VAULT_E2E_URL). Path prompts get the queued answers; message boxes OK.
	/// </summary>
	public class ShareBranchTests : IDisposable
	{
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2esb-" + Guid.NewGuid().ToString( "N" ) );
		readonly Queue<string> _answers = new Queue<string>();
		readonly List<string> _messageBoxes = new List<string>();

		public void Dispose()
		{
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		internal class AdminProxy : VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		void AnswerDialogs( object sender, EventArgs e )
		{
			foreach ( Form form in Application.OpenForms )
			{
				if ( form is FormTextInput )
				{
					( (FormTextInput)form ).Input = _answers.Dequeue();
				}
				else if ( form.Modal )
				{
					_messageBoxes.Add( form.Text );
				}
				else
				{
					continue;
				}
				form.DialogResult = DialogResult.OK;
				return;
			}
		}

		static RepositoryExplorer.RepositoryExplorerSelection Select( VaultClientFolder folder, params VaultClientFile[] files )
		{
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			sel.SelectionState = ( files.Length > 0 ) ? RepositoryExplorer.SelectionStateType.File : RepositoryExplorer.SelectionStateType.Folder;
			sel.SelectedFolder = folder;
			sel.SelectedFiles = files;
			return sel;
		}

		[Fact]
		public void ShareBranchPinAndCloakReachTheServer()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";

			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			string strRepName = "e2esb" + DateTime.Now.Ticks;
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			Directory.CreateDirectory( _strDir );
			string strSrc = Path.Combine( _strDir, "a.txt" );
			File.WriteAllText( strSrc, "shared text\n" );
			File.SetLastWriteTimeUtc( strSrc, new DateTime( 2001, 2, 3, 4, 5, 6, DateTimeKind.Utc ) );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/other" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/a.txt" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/b.txt" ) );
			Assert.True( ci.Commit( items, "setup" ) );
			VaultClientFolder root = ci.TreeCache.Repository.Root;
			VaultClientFolder docs = root.FindFolderRecursive( "$/docs" );

			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				// Share: the same object in both folders
				_answers.Enqueue( "$/other" );
				Assert.True( gci.Share( Select( docs, root.FindFileRecursive( "$/docs/a.txt" ) ) ) );
				VaultClientFile shared = ci.TreeCache.Repository.Root.FindFileRecursive( "$/other/a.txt" );
				Assert.NotNull( shared );
				Assert.True( ci.TreeCache.IsShared( shared.ID ) );
				// $'s recursive history lists the shared file's changes once, not once per folder holding it
				VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
				hqr.RepID = ci.ActiveRepositoryID;
				hqr.TopID = root.ID;
				hqr.TopName = "$";
				hqr.IsFolder = hqr.Recursive = true;
				int nRows = 0;
				string strToken = null;
				Assert.Equal( 0, ci.Connection.BeginHistoryQuery( GUIClientInstance.MakeServerQuery( hqr ), 0, ref nRows, ref strToken ) );
				VaultHistoryItem[] rows = null;
				Assert.Equal( 0, ci.Connection.GetHistoryQueryItems( strToken, 0, nRows - 1, ref rows ) );
				ci.Connection.EndHistoryQuery( strToken );
				Assert.Single( rows, h => h.ID == shared.ID && h.HistItemType == 70 );
				// its share row (190) names the shared path, then where it was shared to ("Share $/docs/a.txt as $/other/a.txt")
				Assert.Single( rows, h => h.ID == shared.ID && h.HistItemType == 190 && h.MiscInfo1 == "$/docs/a.txt" && h.MiscInfo2 == "$/other/a.txt" );

				// a branch to a path that is taken is refused before anything is pended
				_answers.Enqueue( "$/other/a.txt" );
				Assert.False( gci.Branch( Select( docs, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ) ) ) );
				Assert.Single( _messageBoxes );
				Assert.Empty( ci.InternalChangeSet_GetItems( false ) );

				// Branch of the share: the server now holds two objects, the cached tree only the branch in $/other
				Assert.True( gci.Branch( Select( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/other" ), shared ) ) );
				VaultClientFolder other = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/other" );
				Assert.Single( other.Files );
				Assert.NotEqual( shared.ID, ( (VaultClientFile)other.Files[0] ).ID );
				Assert.False( ci.TreeCache.IsShared( shared.ID ) );
				// its item as 017's export reads it: branched from the shared object, the folder's history item (40) naming the branch
				var itBranch = ci.GetTxDetail( ci.TreeCache.Repository.RevID ).Items[0];
				Assert.Equal( VaultRequestType.Branch, itBranch.RequestType );
				Assert.Equal( shared.ID, itBranch.OtherID );
				Assert.Contains( itBranch.HistoryItems, h => h.HistItemType == 40 && h.Misc1 == "$/other/a.txt" );

				// Branch of an unshared file to a new path, snapshot of a folder to a new path
				// (the branch's files keep the source's modification time, or with BranchModificationTime Current take the branch's)
				_answers.Enqueue( "$/other/b2.txt" );
				Assert.True( gci.Branch( Select( docs, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ) ) ) );
				Assert.Equal( 2001, ci.TreeCache.Repository.Root.FindFileRecursive( "$/other/b2.txt" ).ModifiedDate.GetDateTime().Year );
				ci.UserOptions.SetString( "BranchModificationTime", "Current" );
				_answers.Enqueue( "$/docs-branch" );
				Assert.True( gci.Branch( Select( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ) ) );
				Assert.Equal( DateTime.Now.Year, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs-branch/b.txt" ).ModifiedDate.GetDateTime().Year );
				Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs-branch/b.txt" ) );
				// a copy branch as 017's export reads it: the folder's item (20: source, branch) and the new folder's "branched from" (30)
				var itCopy = ci.GetTxDetail( ci.TreeCache.Repository.RevID ).Items[0];
				Assert.Equal( VaultRequestType.CopyBranch, itCopy.RequestType );
				Assert.Contains( itCopy.HistoryItems, h => h.HistItemType == 20 && h.Misc1 == "$/docs" && h.Misc2 == "$/docs-branch" );
				Assert.Contains( itCopy.HistoryItems, h => h.HistItemType == 30 && h.ID == ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs-branch" ).ID );
				_answers.Enqueue( "$/snap" );
				Assert.True( gci.Snapshot( Select( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ) ) );
				// the snapshot's folder history item (201): the source's path, then the snapshot's
				var itSnap = ci.GetTxDetail( ci.TreeCache.Repository.RevID ).Items[0];
				Assert.Equal( VaultRequestType.Snapshot, itSnap.RequestType );
				Assert.Contains( itSnap.HistoryItems, h => h.HistItemType == 201 && h.Misc1 == "$/docs" && h.Misc2 == "$/snap" );
				// and each object in it "snapshot from" (202), which maps its id
				Assert.Contains( itSnap.HistoryItems, h => h.HistItemType == 202 && h.ID == ci.TreeCache.Repository.Root.FindFileRecursive( "$/snap/a.txt" ).ID );
				// the snapshot is pinned, its items with it: their changes in the same server run are refused as pinned, not as missing
				items = new ChangeSetItemColl();
				items.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/snap/a.txt" ).ID, "$/snap/a.txt" ) );
				items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/snap/b.txt" ).ID, "$/snap/b.txt", "c.txt" ) );
				Assert.False( ci.Commit( items, "change the snapshot" ) );
				foreach ( ChangeSetItem item in items )
					Assert.Contains( "pinned", VaultConnection.GetSoapExceptionMessage( item.Request.Response.Status ) );

				// Pin, then unpin
				Assert.True( gci.Pin( Select( docs, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ) ) ) );
				Assert.True( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ).IsPinned );
				Assert.True( gci.Pin( Select( docs, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ) ) ) );
				Assert.True( gci.UnPin( Select( docs, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ) ) ) );

				// Cloak the folder, uncloak it from a file selection inside it
				Assert.True( gci.Cloak( Select( docs ) ) );
				Assert.True( ci.TreeCache.IsFolderCloaked( "$/docs" ) );
				Assert.True( gci.UnCloak( Select( docs, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ) ) ) );
				Assert.False( ci.TreeCache.IsFolderCloaked( "$/docs" ) );
			}
			finally
			{
				timer.Stop();
			}

			// what the server holds, through a second login
			ClientInstance ci2 = new ClientInstance();
			ci2.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache2" ) );
			Assert.Equal( 0, ci2.Login( strURL, "admin", strPassword ) );
			ci2.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			VaultClientFolder root2 = ci2.TreeCache.Repository.Root;
			Assert.NotEqual( root2.FindFileRecursive( "$/docs/a.txt" ).ID, root2.FindFileRecursive( "$/other/a.txt" ).ID );
			Assert.True( root2.FindFileRecursive( "$/docs/b.txt" ).IsPinned );
			Assert.False( root2.FindFileRecursive( "$/docs/a.txt" ).IsPinned );
			Assert.NotEqual( root2.FindFileRecursive( "$/docs/b.txt" ).ID, root2.FindFileRecursive( "$/other/b2.txt" ).ID );
			Assert.NotEqual( root2.FindFolderRecursive( "$/docs" ).ID, root2.FindFolderRecursive( "$/snap" ).ID );
			Assert.NotNull( root2.FindFileRecursive( "$/snap/b.txt" ) );
			ci2.Logout();
			ci.Logout();
		}
	}
}
