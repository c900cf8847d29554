/*
 * Checks how a client's Get behaves against a live server whose URL comes from VAULT_E2E_URL.
 * Start is called first by every test. It makes a new repository through a small SOAP admin proxy,
 * commits $/docs/a.txt and gets it into a temporary working folder. The tests then commit more
 * versions, edit the working copy, or drive a second GUI client against the same repository, and
 * compare the working file's text with what each Get should bring. Everything written to disk
 * stays under one per-instance temp directory, which Dispose removes.
 */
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
	/// Get into a working folder whose baseline is not older than the version asked for (ClientInstance.Get, as the GUI's
	/// Get Latest and History's Get call it) against the server under the web host (VAULT_E2E_URL).
	/// </summary>
	public class GetVersionTests : IDisposable
	{
		/// <summary>
		/// One directory per test instance, since xUnit makes a new instance for each test. A GUID
		/// keeps parallel or repeated runs apart. Caches, working folders and the source files for
		/// commits all go under it.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2egv-" + Guid.NewGuid().ToString( "N" ) );

		public void Dispose()
		{
			// Cleanup is best effort. Any exception is swallowed, for example a file still held
			// open, so that cleanup never turns a passing test into a failure.
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>
		/// Adds an AddRepository SOAP call to the admin service proxy. The tests need it to make a
		/// fresh repository for each run.
		/// </summary>
		class AdminProxy : VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// The SoapHeader attribute ties the VaultAuthValue member to the request header.
			/// Whatever token is stored there before the call is sent with it.
			/// </summary>
			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				// Invoke returns the response's values as an object array, with the return value
				// first. The callers treat 0 as success.
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		/// <summary>A new repository with $/docs/a.txt ("one\n") got into the working folder work; returns a.txt's path there.</summary>
		ClientInstance Start( out string strLocal )
		{
			// Without the server URL nothing here can run, so the assert fails with a message that
			// says which variable is missing. The admin password falls back to "admin" when it is
			// not set.
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = new ClientInstance();
			// The client's cache lives under the test's temp directory, so a run never reads or
			// changes another run's cached tree.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			// Ticks make the repository name unique, so repeated runs against one server never
			// collide on a name.
			string strRepName = "e2egv" + DateTime.Now.Ticks;
			// The admin proxy gets the client's admin service URL and a cookie container of its
			// own. The token from its login is then set into the header that AddRepository sends.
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
			// Array.Find gives null if the new repository is not listed, and the next line would
			// then throw on rep.RepID.
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// The source file for the first commit is written here; CreateDirectory does nothing
			// if the directory already exists.
			Directory.CreateDirectory( _strDir );
			string strSrc = Path.Combine( _strDir, "a.txt" );
			File.WriteAllText( strSrc, "one\n" );
			// The folder and the file go in one change set, so the file's first version has the
			// text "one\n".
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "added a.txt" ) );
			string strWork = Path.Combine( _strDir, "work" );
			Directory.CreateDirectory( strWork );
			// The working folder must be assigned before the Get, or the Get would have no local
			// path to write a.txt to.
			ci.TreeCache.SetWorkingFolder( "$/docs", strWork );
			// This first Get puts a.txt into work and leaves the client's baseline at version 1.
			// The tests start from that state.
			Get( ci, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), MergeType.OverWrite );
			strLocal = Path.Combine( strWork, "a.txt" );
			return ci;
		}

		/// <summary>
		/// All Gets in this class share the same options: files made writable only when clean, and
		/// the file time set to now. Only the merge type differs between calls.
		/// </summary>
		static void Get( ClientInstance ci, VaultClientFile f, MergeType mt )
		{
			ci.Get( f, true, MakeWritableType.CleanOnly, SetFileTimeType.Current, mt, null );
		}

		[Fact]
		public void GetOfAnOlderVersionUnderANewerBaselineBringsItAndGetLatestBringsTheLatestBack()
		{
			string strLocal;
			ClientInstance ci = Start( out strLocal );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// The object version ID of version 1, saved before later commits replace the file
			// record in the tree.
			long nObjVerID1 = f.ObjVerID;
			// Two rounds of check out, write and commit, one per text. They make version 2
			// ("two\n") and version 3 ("three\n").
			foreach ( string strText in new string[] { "two\n", "three\n" } )
			{
				Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, strText ) ).Status );
				File.WriteAllText( strLocal, strText );
				Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), strText ) );
			}
			// The file is looked up again after the commits; the test expects this lookup to
			// report version 3.
			f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 3, f.Version );

			// History's Get of version 1: the tree's file with the history row's version
			VaultClientFile v1 = new VaultClientFile( f );
			v1.Version = 1;
			v1.ObjVerID = nObjVerID1;
			// OverWrite must bring version 1's text even though the client's baseline is newer.
			Get( ci, v1, MergeType.OverWrite );
			Assert.Equal( "one\n", File.ReadAllText( strLocal ) );
			// The tree's own record, still at version 3, then brings the latest text back.
			Get( ci, f, MergeType.OverWrite );
			Assert.Equal( "three\n", File.ReadAllText( strLocal ) );
		}

		[Fact]
		public void GetLatestOverwritesAnEditedFileAtTheLatestVersionAndDoNotOverwriteKeepsIt()
		{
			string strLocal;
			ClientInstance ci = Start( out strLocal );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// The working copy is edited locally without a check out.
			File.WriteAllText( strLocal, "edited\n" );
			// SkipFileIfModified must leave the edited working copy as it is.
			Get( ci, f, MergeType.SkipFileIfModified );
			Assert.Equal( "edited\n", File.ReadAllText( strLocal ) );
			// OverWrite replaces the edit with the repository text.
			Get( ci, f, MergeType.OverWrite );
			Assert.Equal( "one\n", File.ReadAllText( strLocal ) );
			// The replaced edit must be kept as exactly one file in the backup folder next to the
			// working file. Assert.Single fails on zero files and on more than one.
			string strBackup = Assert.Single( Directory.GetFiles( Path.Combine( Path.GetDirectoryName( strLocal ), WorkingFolder.BackupFolderName ) ) );
			Assert.Equal( "edited\n", File.ReadAllText( strBackup ) );
		}

		[Fact]
		public void GuiGetLatestOfAFileAndOfItsFolderBringsWhatAnotherClientCommittedSinceTheLastRefresh()
		{
			string strLocal;
			ClientInstance ci = Start( out strLocal );
			// A second client, A, driven through the GUI client instance. It has its own cache
			// (cacheA) and its own working folder (workA) for the same repository, which ci
			// commits to.
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ciA = gci.ClientInstance;
			ciA.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cacheA" ) );
			Assert.Equal( 0, ciA.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
			// The repository is set by ID alone; a null unique ID is passed here.
			ciA.SetActiveRepositoryID( ci.ActiveRepositoryID, "admin", null, true, true );
			// Both options are set off before any Get. No timer in this test answers dialogs.
			ciA.UserOptions.SetBool( "ShowGetLatestFile", false );
			ciA.UserOptions.SetBool( "ShowGetLatestFolder", false );
			string strWorkA = Directory.CreateDirectory( Path.Combine( _strDir, "workA" ) ).FullName;
			ciA.TreeCache.SetWorkingFolder( "$/docs", strWorkA );
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			sel.SelectedFolder = ciA.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			// In the first round the selection holds the file, so the Get Latest is of the file.
			sel.SelectedFiles = new VaultClientFile[] { ciA.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ) };
			// the other client commits; A's Get Latest of the file, then of the folder, comes without F5
			foreach ( string strText in new string[] { "two\n", "three\n" } )
			{
				Assert.Equal( 0, Assert.Single( ci.CheckOut( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), VaultCheckOutTypes.CheckOut, strText ) ).Status );
				File.WriteAllText( strLocal, strText );
				Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), strText ) );
				// A's Get Latest runs right after ci's commit, with no refresh of A's tree in
				// between, and must still bring the text just committed.
				Assert.True( gci.GetLatestVersion( sel, false ) );
				Assert.Equal( strText, File.ReadAllText( Path.Combine( strWorkA, "a.txt" ) ) );
				// The file is dropped from the selection, so the second round's Get Latest is of
				// $/docs alone.
				sel.SelectedFiles = new VaultClientFile[0];
			}
		}

		[Fact]
		public void AFreshCacheOfARepositoryOfAThousandFilesGetsItsTreeFromTheServersDownload()
		{
			string strLocal;
			ClientInstance ci = Start( out strLocal );
			// a tree delta of 1000 nodes or more (the server's default threshold) comes as a download
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/big" ) );
			// 1000 files plus their folder make a tree delta at or above the threshold named in
			// the comment above.
			for ( int i = 1; i <= 1000; i++ )
			{
				string strSrc = Path.Combine( _strDir, "f" + i + ".txt" );
				File.WriteAllText( strSrc, i + "\n" );
				items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/big/f" + i + ".txt" ) );
			}
			Assert.True( ci.Commit( items, "1000 files" ) );
			// A new client with an empty cache (cacheFresh) has to load the whole tree. That
			// includes the 1000 new files.
			ClientInstance ciFresh = new ClientInstance();
			ciFresh.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cacheFresh" ) );
			Assert.Equal( 0, ciFresh.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
			ciFresh.SetActiveRepositoryID( ci.ActiveRepositoryID, "admin", null, true, true );
			string strWork = Directory.CreateDirectory( Path.Combine( _strDir, "workFresh" ) ).FullName;
			ciFresh.TreeCache.SetWorkingFolder( "$/big", strWork );
			// The last file added must be in the fresh client's tree before it can be got.
			VaultClientFile f = ciFresh.TreeCache.Repository.Root.FindFileRecursive( "$/big/f1000.txt" );
			Assert.NotNull( f );
			Get( ciFresh, f, MergeType.OverWrite );
			// Each file's text is its number and a newline, so f1000.txt holds "1000\n".
			Assert.Equal( "1000\n", File.ReadAllText( Path.Combine( strWork, "f1000.txt" ) ) );
		}

		/// <summary>The GUI's Get Latest of a folder removes the working copy of a file another client deleted since, as the options (Local Files: Remove working copy) say.</summary>
		[Fact]
		public void GuiGetLatestOfAFolderRemovesTheWorkingCopyOfADeletedFileAsTheOptionsSay()
		{
			string strLocal;
			ClientInstance ci = Start( out strLocal );
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ciA = gci.ClientInstance;
			ciA.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cacheA" ) );
			Assert.Equal( 0, ciA.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
			ciA.SetActiveRepositoryID( ci.ActiveRepositoryID, "admin", null, true, true );
			ciA.UserOptions.SetBool( "ShowGetLatestFolder", false );
			// The option holds the enum value as a decimal string; RemoveWorkingCopy is the choice
			// under test.
			ciA.UserOptions.SetString( "DeleteLocally", ( (int)PerformDeletionsType.RemoveWorkingCopy ).ToString() );
			string strWorkA = Directory.CreateDirectory( Path.Combine( _strDir, "workA" ) ).FullName;
			ciA.TreeCache.SetWorkingFolder( "$/docs", strWorkA );
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			sel.SelectedFolder = ciA.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			// A first Get Latest of the folder puts a.txt into workA, so there is a working copy
			// to remove later.
			Assert.True( gci.GetLatestVersion( sel, false ) );
			Assert.True( File.Exists( Path.Combine( strWorkA, "a.txt" ) ) );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// ci deletes the file by its ID and full path; A's tree does not know of the delete
			// yet.
			items.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, string.Empty, string.Empty, f.ID, f.FullPath ) );
			Assert.True( ci.Commit( items ) );
			// A second Get Latest of the same folder selection must remove A's working copy.
			Assert.True( gci.GetLatestVersion( sel, false ) );
			Assert.False( File.Exists( Path.Combine( strWorkA, "a.txt" ) ) );
		}

		/// <summary>The GUI's Get Latest of a folder moves the working copy of a file another client renamed since to its new name.</summary>
		[Fact]
		public void GuiGetLatestOfAFolderMovesTheWorkingCopyOfARenamedFile()
		{
			string strLocal;
			ClientInstance ci = Start( out strLocal );
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ciA = gci.ClientInstance;
			ciA.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cacheA" ) );
			Assert.Equal( 0, ciA.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
			ciA.SetActiveRepositoryID( ci.ActiveRepositoryID, "admin", null, true, true );
			ciA.UserOptions.SetBool( "ShowGetLatestFolder", false );
			string strWorkA = Directory.CreateDirectory( Path.Combine( _strDir, "workA" ) ).FullName;
			ciA.TreeCache.SetWorkingFolder( "$/docs", strWorkA );
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			sel.SelectedFolder = ciA.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			Assert.True( gci.GetLatestVersion( sel, false ) );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// ci renames $/docs/a.txt to b.txt by its ID; A's working copy is still named a.txt.
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ID, "$/docs/a.txt", "b.txt" ) );
			Assert.True( ci.Commit( items ) );
			Assert.True( gci.GetLatestVersion( sel, false ) );
			// workA must hold b.txt and nothing else: a.txt moved, not copied, and no new download
			// beside it.
			Assert.Equal( new string[] { Path.Combine( strWorkA, "b.txt" ) }, Directory.GetFiles( strWorkA ) );
			// The moved file keeps the text of version 1.
			Assert.Equal( "one\n", File.ReadAllText( Path.Combine( strWorkA, "b.txt" ) ) );
		}
	}
}
