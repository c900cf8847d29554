using System;
using System.IO;
using System.Web.Services.Protocols;

using VaultClientNetLib;
using VaultClientNetLib.ClientService;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The GUI client's Merge and Label commands (GUIClientInstance) against the server under the web host
	/// (VAULT_E2E_URL): a file changed here and on the server is merged by the merge program set for its
	/// extension, then its folder is labelled.
	/// </summary>
	public class MergeLabelTests : IDisposable
	{
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2eml-" + Guid.NewGuid().ToString( "N" ) );
		static readonly string[] s_arAppKeys = { "CustomExternalApps", "CustomExternalApps.0.Name", "CustomExternalApps.0.Extensions", "CustomExternalApps.0.MergeEnabled",
			"CustomExternalApps.0.MergeApp", "CustomExternalApps.0.MergeArgs", "CustomExternalApps.0.MergeAutoResolve", "CustomExternalApps.0.MergeAppReturnCode" };

		public void Dispose()
		{
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		class AdminProxy : VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		/// <summary>ci logged in, with its own cache and the repository strRepName active.</summary>
		static ClientInstance Open( ClientInstance ci, string strURL, string strPassword, string strRepName, string strCache )
		{
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, strCache );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			return ci;
		}

		/// <summary>
		/// A new repository with $/docs/a.txt ("one".."four") fetched by gci's client; another client commits
		/// "FOUR" as its last line and this one edits its first line to "ONE" without a check out. Returns
		/// gci's refreshed client.
		/// </summary>
		ClientInstance EditedHereAndOnServer( GUIClientInstance gci )
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";

			string strRepName = "e2eml" + DateTime.Now.Ticks;
			AdminProxy adm = new AdminProxy();
			adm.Url = strURL.TrimEnd( '/' ) + "/" + VaultConnection.ADMIN_SERVICE_PAGE;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );

			ClientInstance ci = Open( gci.ClientInstance, strURL, strPassword, strRepName, Path.Combine( _strDir, "cache" ) );
			Directory.CreateDirectory( Path.Combine( _strDir, "src" ) );
			File.WriteAllText( Path.Combine( _strDir, "src", "a.txt" ), "one\ntwo\nthree\nfour\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "src", "a.txt" ), "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "added" ) );
			ci.TreeCache.SetWorkingFolder( "$/docs", Directory.CreateDirectory( Path.Combine( _strDir, "work" ) ).FullName );
			ci.Get( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), true, MakeWritableType.MakeWritable, SetFileTimeType.Current, MergeType.OverWrite, null );

			// another client changes the last line on the server; this one the first line, without a check out
			ClientInstance ci2 = Open( new ClientInstance(), strURL, strPassword, strRepName, Path.Combine( _strDir, "cache2" ) );
			ci2.TreeCache.SetWorkingFolder( "$/docs", Directory.CreateDirectory( Path.Combine( _strDir, "work2" ) ).FullName );
			VaultClientFile f2 = ci2.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			ci2.Get( f2, true, MakeWritableType.MakeWritable, SetFileTimeType.Current, MergeType.OverWrite, null );
			ci2.CheckOut( f2, VaultCheckOutTypes.CheckOut, null );
			File.WriteAllText( Path.Combine( _strDir, "work2", "a.txt" ), "one\ntwo\nthree\nFOUR\n" );
			Assert.True( ci2.Commit( ci2.InternalChangeSet_GetItems( true ), "server edit" ) );
			ci2.Logout();
			File.WriteAllText( Path.Combine( _strDir, "work", "a.txt" ), "ONE\ntwo\nthree\nfour\n" );
			ci.Refresh();
			return ci;
		}

		/// <summary>Runs Merge on f with diff3 as the merge program of .txt files, resolving the merge status on its success or not (strAutoResolve).</summary>
		static bool MergeWithDiff3( GUIClientInstance gci, VaultClientFile f, string strAutoResolve )
		{
			string[] arSaved = Array.ConvertAll( s_arAppKeys, LocalSettings.GetString );
			try
			{
				string[] arApp = { "1", "diff3", "*.txt", "True", "/bin/sh", "-c 'diff3 -m \"$0\" \"$1\" \"$2\" > \"$3.m\" && mv \"$3.m\" \"$3\"' \"%1\" \"%3\" \"%2\" \"%4\"", strAutoResolve, "0" };
				for ( int i = 0; i < s_arAppKeys.Length; i++ )
					LocalSettings.SetString( s_arAppKeys[i], arApp[i] );
				return gci.Merge( f );
			}
			finally
			{
				for ( int i = 0; i < s_arAppKeys.Length; i++ )
					LocalSettings.SetString( s_arAppKeys[i], arSaved[i] );
			}
		}

		/// <summary>Whether Merge and Resolve Merge Status are both offered for the file f alone.</summary>
		static bool MergeAndResolveOffered( GUIClientInstance gci, VaultClientFile f )
		{
			System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();
			menu.MenuItems.Add( new System.Windows.Forms.MenuItem( "Merge" ) { Tag = VaultGUIClientCommand.Merge } );
			menu.MenuItems.Add( new System.Windows.Forms.MenuItem( "Resolve" ) { Tag = VaultGUIClientCommand.ResolveMergeStatus } );
			gci.AreCommandsEnabled( menu.MenuItems, new RepositoryExplorer.RepositoryExplorerSelection { SelectionState = RepositoryExplorer.SelectionStateType.File, SelectedFolder = f.Parent, SelectedFiles = new VaultClientFile[] { f } } );
			return menu.MenuItems[0].Enabled && menu.MenuItems[1].Enabled;
		}

		[Fact]
		public void MergeTakesBothChangesAndLabelIsListedOnce()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = EditedHereAndOnServer( gci );
			string strLocal = Path.Combine( _strDir, "work", "a.txt" );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( WorkingFolderFileStatus.NotLatestChanged, ci.GetWorkingFolder( f ).GetStatus( f ) );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );

			// Merge, with diff3 as the merge program of .txt files that resolves the merge status on success
			Assert.True( MergeWithDiff3( gci, f, "True" ) );
			Assert.Equal( "ONE\ntwo\nthree\nFOUR\n", File.ReadAllText( strLocal ) );
			Assert.Equal( WorkingFolderFileStatus.NotLatestRenegade, ci.GetWorkingFolder( f ).GetStatus( f ) );
			Assert.Equal( "Renegade", explorer.FileList.Items[0].SubItems[2].Text );

			// Label the folder; the same name again is refused
			VaultClientFolder docs = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			Assert.True( gci.Label( docs, "rel1", "first release" ) );
			Assert.Throws<VaultClientException>( () => ci.AddLabel( "$/docs", docs.ObjVerID, "REL1", null ) );
			// and so is a version that is not the folder's
			Assert.Throws<VaultClientException>( () => ci.AddLabel( "$/docs", f.ObjVerID, "rel2", null ) );
			long nRows, nRowsBelow;
			string strToken;
			ci.BeginLabelQuery( "$/docs", docs.ID, false, false, 100, out nRows, out nRowsBelow, out strToken );
			VaultLabelItemX[] labels;
			ci.GetLabelQueryItems_Main( strToken, 0, nRows - 1, out labels );
			ci.Connection.EndLabelQuery( strToken );
			VaultLabelItemX label = Assert.Single( labels );
			Assert.Equal( "rel1", label.Label );
			Assert.Equal( "first release", label.Comment );
			// getting by a label that does not exist answers the label-not-found status with its text
			string strOut = Path.Combine( _strDir, "bylabel" );
			Assert.Contains( "1751 : The label does not exist.", Assert.ThrowsAny<Exception>( () => ci.GetLabeledFolderToNonWorkingFolder( docs, "nosuch", null, ref strOut, true ) ).Message );
			ci.Logout();
		}

		[Fact]
		public void LabelOfTheFolderIsListedForItsFileAndGetsTheFile()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = EditedHereAndOnServer( gci );
			Assert.True( gci.Label( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ), "rel1", null ) );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );

			// the file's labels with the inherited ones hold its folder's label, and the file is got as that label has it
			long nRows, nRowsBelow;
			string strToken;
			ci.BeginLabelQuery( f.FullPath, f.ID, false, true, 100, out nRows, out nRowsBelow, out strToken );
			VaultLabelItemX[] labels;
			ci.GetLabelQueryItems_Main( strToken, 0, nRows - 1, out labels );
			ci.Connection.EndLabelQuery( strToken );
			VaultLabelItemX label = Assert.Single( labels );
			Assert.Equal( "rel1", label.Label );
			Assert.Equal( f.ID, label.ID );
			string strOut = Path.Combine( _strDir, "bylabel" );
			ci.GetLabeledFileToNonWorkingFolder( f, "rel1", null, ref strOut );
			Assert.Equal( "one\ntwo\nthree\nFOUR\n", File.ReadAllText( strOut ) );
			ci.Logout();
		}

		[Fact]
		public void FileEditedOnAnOlderVersionIsMergedResolvedAndCommittedWithBothEdits()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = EditedHereAndOnServer( gci );
			string strLocal = Path.Combine( _strDir, "work", "a.txt" );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );

			// it needs a merge without a check out, and Merge and Resolve Merge Status are offered; with one it is in Conflict
			Assert.Equal( "Needs Merge", RepositoryExplorer.GetWorkingFolderFileStatusAsString( ci.GetWorkingFolder( f ).GetStatus( f ) ) );
			Assert.True( MergeAndResolveOffered( gci, f ) );
			ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null );
			Assert.Equal( WorkingFolderFileStatus.Conflict, ci.GetWorkingFolder( f ).GetStatus( f ) );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );

			// a merge program that leaves the merge status to the user: Merged, and both commands still offered
			Assert.True( MergeWithDiff3( gci, f, "False" ) );
			for ( int i = 0; i < 100 && File.ReadAllText( strLocal ) != "ONE\ntwo\nthree\nFOUR\n"; i++ )
				System.Threading.Thread.Sleep( 100 );
			Assert.Equal( WorkingFolderFileStatus.Merged, ci.GetWorkingFolder( f ).GetStatus( f ) );
			Assert.True( MergeAndResolveOffered( gci, f ) );

			// resolving makes the latest version the baseline, so the commit's new version holds both edits
			ci.UserOptions.SetBool( "WarnResolveMergeStatus", false );
			gci.ResolveMergeStatus( f );
			Assert.Equal( WorkingFolderFileStatus.FileModified, ci.GetWorkingFolder( f ).GetStatus( f ) );
			Assert.Equal( "Edited", explorer.FileList.Items[0].SubItems[2].Text );
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "merged" ) );
			string strOther = Path.Combine( _strDir, "other" );
			ci.GetToNonWorkingFolder( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), true, true, MakeWritableType.Off, SetFileTimeType.Current, "$/docs", strOther, null );
			Assert.Equal( "ONE\ntwo\nthree\nFOUR\n", File.ReadAllText( Path.Combine( strOther, "a.txt" ) ) );
			ci.Logout();
		}
	}
}
