using System;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;

using VaultClientNetLib;
using VaultClientNetLib.ClientService;
using VaultClientOperationsLib;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The server jobs as a user runs them: the client core (ClientInstance over VaultConnection) against
	/// 012's VaultService.asmx and upload/download pages under the web host, over the SQL Server stand-in.
	/// tests/run.sh (as root) creates the databases, starts the host and gives its address in VAULT_E2E_URL.
	/// </summary>
	public class ServerJobTests : IDisposable
	{
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2e-" + Guid.NewGuid().ToString( "N" ) );

		public void Dispose()
		{
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>The admin service's Login and AddRepository calls, as the admin tool sends them.</summary>
		class AdminProxy : VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/DeleteRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int DeleteRepository( int nRepID )
			{
				return (int)Invoke( "DeleteRepository", new object[] { nRepID } )[0];
			}

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/SetRepositoryOptions", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int SetRepositoryOptions( VaultRepositoryOptions vOptions )
			{
				return (int)Invoke( "SetRepositoryOptions", new object[] { vOptions } )[0];
			}
		}

		/// <summary>The service's GetExternalProperties call (where an imported item came from).</summary>
		class ExternProxy : VaultService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/GetExternalProperties", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int GetExternalProperties( int nRepID, string path, out VaultItemExternInfo externInfo )
			{
				object[] results = Invoke( "GetExternalProperties", new object[] { nRepID, path } );
				externInfo = (VaultItemExternInfo)results[1];
				return (int)results[0];
			}
		}

		/// <summary>Collects the client's progress messages (the GUI's message pane).</summary>
		class Messages
		{
			public readonly System.Text.StringBuilder Text = new System.Text.StringBuilder();

			public void HandleEvent( MessageEvent e )
			{
				Text.AppendLine( e.Message.ToString() );
			}
		}

		[Fact]
		public void AddCommitGetCheckOutCheckInAndHistoryRoundTrip()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";

			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Messages msgs = new Messages();
			ci.EventEngine.addListener( msgs, typeof( MessageEvent ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );

			// a new repository through the admin service, after the admin tool's own login
			string strRepName = "e2e" + DateTime.Now.Ticks;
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
			Assert.NotNull( rep );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// add a folder and a file, commit
			string strSrc = Path.Combine( _strDir, "src" );
			Directory.CreateDirectory( strSrc );
			File.WriteAllText( Path.Combine( strSrc, "a.txt" ), "first version\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( strSrc, "a.txt" ), "$/docs/a.txt" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/old" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( strSrc, "a.txt" ), "$/old/b.txt" ) );
			Assert.True( ci.Commit( items, "added a.txt" ), msgs.Text.ToString() );

			// a client with an empty cache reads the tree the server builds afresh, as after its start
			// (the admin service's SetRepositoryOptions drops the repository's cached tree)
			Assert.Equal( 0, adm.SetRepositoryOptions( ci.RefreshRepositoryOptions() ) );
			ClientInstance ciNew = new ClientInstance();
			ciNew.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache2" ) );
			Assert.Equal( 0, ciNew.Login( strURL, "admin", strPassword ) );
			ciNew.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			Assert.NotNull( ciNew.TreeCache.Repository.Root );
			Assert.NotNull( ciNew.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) );
			ciNew.Logout();

			// get it into a working folder
			string strWork = Path.Combine( _strDir, "work" );
			Directory.CreateDirectory( strWork );
			ci.TreeCache.SetWorkingFolder( "$/docs", strWork );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.NotNull( f );
			VaultGetResponse gr = Assert.Single( ci.Get( f, true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null ) );
			Assert.True( gr.Response != null && gr.Response.Status == ClientInstance.STATUS_READY_FOR_DOWNLOAD, msgs.Text + ( gr.Response != null ? "status " + gr.Response.Status : "no response" ) );
			string strLocal = Path.Combine( strWork, "a.txt" );
			Assert.Equal( "first version\n", File.ReadAllText( strLocal ) );

			// check out, change, check in
			Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing" ) ).Status );
			// with a.txt checked out, another folder moves and a file is renamed; a.txt stays checked out
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Move( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/old" ).ID, "$/old", "$/docs" ) );
			Assert.True( ci.Commit( items, "moved old" ), msgs.Text.ToString() );
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/old/b.txt" ).ID, "$/docs/old/b.txt", "c.txt" ) );
			Assert.True( ci.Commit( items, "renamed b.txt" ), msgs.Text.ToString() );
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/old/c.txt" ) );
			Assert.Single( ci.TreeCache.CheckOuts.FindByID( f.ID ).CheckOutUsers );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "second version\n" );
			ChangeSetItemColl changes = ci.InternalChangeSet_GetItems( true );
			Assert.IsType<ChangeSetItem_Modified>( Assert.Single( changes ) );
			Assert.True( ci.Commit( changes, "changed a.txt" ), msgs.Text.ToString() );

			// the second version comes back from the server
			f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 2, f.Version );
			string strOther = Path.Combine( _strDir, "other" );
			Directory.CreateDirectory( strOther );
			ci.GetToNonWorkingFolder( f, true, true, MakeWritableType.Off, SetFileTimeType.Current, "$/docs", strOther, null );
			Assert.Equal( "second version\n", File.ReadAllText( Path.Combine( strOther, "a.txt" ) ) );

			// history of the file shows both versions with their comments
			VaultHistoryQueryRequest req = new VaultHistoryQueryRequest();
			req.RepID = rep.RepID;
			req.TopID = f.ID;
			req.TopName = "$/docs/a.txt";
			req.IsFolder = false;
			req.BeginDate = new VaultDateTime( 2000, 1, 1 );
			req.EndDate = new VaultDateTime( 2100, 1, 1 );
			req.Sorts = new long[] { 0 };
			int nRows = 0;
			string strToken = null;
			Assert.Equal( 0, ci.Connection.BeginHistoryQuery( req, 100, ref nRows, ref strToken ) );
			VaultHistoryItem[] hist = null;
			Assert.Equal( 0, ci.Connection.GetHistoryQueryItems( strToken, 0, nRows - 1, ref hist ) );
			ci.Connection.EndHistoryQuery( strToken );
			Assert.Contains( hist, h => h.Version == 1 && h.Comment == "added a.txt" );
			Assert.Contains( hist, h => h.Version == 2 && h.Comment == "changed a.txt" );

			// the history filter's user list: filtering by admin's UserID keeps the rows, by an ID of no user drops them
			VaultUser[] users = ci.GetUserList();
			VaultUser admin = Assert.Single( users, u => u.Login == "admin" );
			Assert.True( admin.UserID > 0 );
			req.Users = new VaultUser[] { admin };
			Assert.Equal( 0, ci.Connection.BeginHistoryQuery( req, 100, ref nRows, ref strToken ) );
			ci.Connection.EndHistoryQuery( strToken );
			Assert.Equal( hist.Length, nRows );
			VaultUser nobody = new VaultUser();
			nobody.UserID = users.Max( u => u.UserID ) + 1;
			req.Users = new VaultUser[] { nobody };
			Assert.Equal( 0, ci.Connection.BeginHistoryQuery( req, 100, ref nRows, ref strToken ) );
			ci.Connection.EndHistoryQuery( strToken );
			Assert.Equal( 0, nRows );

			// the web client hands out the older version too
			Assert.Equal( "first version\n", WebGet( strURL, strPassword, "VaultWeb/GetFile.aspx?repid=" + rep.RepID + "&path=%24%2fdocs%2fa.txt&version=1" ) );

			// an extended property change as the VSS hand-off sends it with each item (the names, then the values) records where the item came from
			ChangeSetItemColl ext = new ChangeSetItemColl();
			ext.Add( new ChangeSetItem_ChangeExtProperties( VaultDateTime.Now, null, null, "$/docs/a.txt", new string[][] { new string[] { "externid", "path", "importrun" }, new string[] { "7", "$/a.txt", "0" } } ) );
			Assert.True( ci.Commit( ext, "properties" ), msgs.Text.ToString() );
			ExternProxy vs = new ExternProxy();
			vs.Url = strURL + "/VaultService.asmx";
			vs.CookieContainer = new System.Net.CookieContainer();
			string strServiceToken = string.Empty;
			Assert.Equal( 0, vs.Login( Environment.MachineName, false, "admin", strPassword, null, ref strServiceToken ) );
			vs.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			vs.VaultAuthValue.Token = strServiceToken;
			VaultItemExternInfo externInfo = null;
			Assert.Equal( 0, vs.GetExternalProperties( rep.RepID, "$/docs/a.txt", out externInfo ) );
			Assert.Equal( 7, externInfo.ExternID );
			Assert.Equal( "$/a.txt", externInfo.ExternPath );

			ci.Logout();
			Assert.Equal( ConnectionStateType.Disconnected, ci.ConnectionStateType );
		}

		/// <summary>
		/// A file checked out with one client cache and committed through a new cache over the same working folder: with
		/// no baseline the client sends the whole file and no base version, and the server takes it as the next version.
		/// </summary>
		[Fact]
		public void CheckInWithNoLocalBaselineCommitsTheWholeFile()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			string strRepName = "e2enb" + DateTime.Now.Ticks;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			string strWork = Path.Combine( _strDir, "work" );
			Directory.CreateDirectory( strWork );
			string strLocal = Path.Combine( strWork, "a.txt" );
			File.WriteAllText( strLocal, "one\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strLocal, "$/a.txt" ) );
			Assert.True( ci.Commit( items, "added" ) );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( ci.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" ), VaultCheckOutTypes.CheckOut, "editing" ) ).Status );
			ci.Logout();
			File.WriteAllText( strLocal, "two\n" );

			ClientInstance ciNew = new ClientInstance();
			ciNew.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache2" ) );
			Messages msgs = new Messages();
			ciNew.EventEngine.addListener( msgs, typeof( MessageEvent ) );
			Assert.Equal( 0, ciNew.Login( strURL, "admin", strPassword ) );
			ciNew.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			ciNew.TreeCache.SetWorkingFolder( "$", strWork );
			long nRevision = 0;
			// its state unknown, the file is listed as modified: even a commit that releases unchanged files sends it
			Assert.True( ciNew.Commit( ciNew.InternalChangeSet_GetItems( true ), "changed", false, false, ref nRevision ), msgs.Text.ToString() );
			VaultClientFile f = ciNew.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" );
			Assert.Equal( 2, f.Version );
			string strOther = Path.Combine( _strDir, "other" );
			Directory.CreateDirectory( strOther );
			ciNew.GetToNonWorkingFolder( f, true, true, MakeWritableType.Off, SetFileTimeType.Current, "$", strOther, null );
			Assert.Equal( "two\n", File.ReadAllText( Path.Combine( strOther, "a.txt" ) ) );
			ciNew.Logout();
		}

		/// <summary>
		/// A file checked out (and the check out list refreshed), its check out undone and checked out again: the next
		/// refresh, which brings the release and the new check out together, leaves it checked out here, so its edit is
		/// listed Modified and a commit that releases unchanged files makes a new version of it.
		/// </summary>
		[Fact]
		public void FileCheckedOutAgainAfterUndoStaysCheckedOutThroughARefresh()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Messages msgs = new Messages();
			ci.EventEngine.addListener( msgs, typeof( MessageEvent ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			string strRepName = "e2eco" + DateTime.Now.Ticks;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			string strWork = Path.Combine( _strDir, "work" );
			Directory.CreateDirectory( strWork );
			ci.TreeCache.SetWorkingFolder( "$", strWork );
			string strLocal = Path.Combine( strWork, "a.txt" );
			File.WriteAllText( strLocal, "one\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strLocal, "$/a.txt" ) );
			Assert.True( ci.Commit( items, "added" ), msgs.Text.ToString() );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing" ) ).Status );
			Assert.True( ci.Refresh() );
			Assert.True( ci.UndoCheckOut( new VaultClientFile[] { f }, LocalCopyType.Replace ), msgs.Text.ToString() );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing again" ) ).Status );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "two\n" );
			Assert.True( ci.Refresh() );
			Assert.True( ci.IsCheckedOutByMeOnThisMachine( f ) );
			ChangeSetItemColl changes = ci.InternalChangeSet_GetItems( true );
			Assert.IsType<ChangeSetItem_Modified>( Assert.Single( changes ) );
			long nRevision = 0;
			Assert.True( ci.Commit( changes, "changed", false, false, ref nRevision ), msgs.Text.ToString() );
			Assert.Equal( 2, ci.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" ).Version );
			ci.Logout();
		}

		/// <summary>
		/// The web client on a folder $/docs (a.txt, sub): a missing path shows the tree once, Up one folder opens the parent,
		/// each row of the folder's history links its own item, the file chosen in the grid is what the menu downloads, a
		/// deleted folder leaves its parent shown, a feed reader gets the RSS with the login in its URL (the repository is secured,
		/// so its creation, a transaction with no item to see, is left out of the feed), a link naming the repository opens it
		/// in a new session, a folder named with '&amp;', '#' and '+' chosen in the tree of the history page opens whole, and
		/// once the repository is deleted the session is asked for another.
		/// </summary>
		[Fact]
		public void WebClientMenuActsOnTheChosenFileAndLinksTheRightItems()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			string strRepName = "web" + DateTime.Now.Ticks;
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, true ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			Directory.CreateDirectory( _strDir );
			File.WriteAllText( Path.Combine( _strDir, "a.txt" ), "web file\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "a.txt" ), "$/docs/a.txt" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs/sub" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/R&D #1+" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "a.txt" ), "$/R&D #1+/a.txt" ) );
			Assert.True( ci.Commit( items, "web" ) );
			ci.Logout();

			System.Net.CookieContainer cookies = WebLogin( strURL, strPassword );
			string strWeb = strURL + "/VaultWeb/";
			WebPost( cookies, strWeb + "Default.aspx", Http( cookies, strWeb + "Default.aspx", null ), "Reps", rep.RepID.ToString() );
			Assert.Single( System.Text.RegularExpressions.Regex.Matches( Http( cookies, strWeb + "Default.aspx?path=%24%2fnosuch", null ), ">&nbsp;docs<" ) );
			Assert.Single( System.Text.RegularExpressions.Regex.Matches( Http( cookies, strWeb + "Default.aspx?path=docs", null ), ">&nbsp;docs<" ) );
			Assert.Contains( "href=\"ShowFolder.aspx?repid=" + rep.RepID + "&amp;path=%24%2fdocs\">Up one folder", Http( cookies, strWeb + "Default.aspx?path=%24%2fdocs%2fsub", null ) );
			string strHistory = Http( cookies, strWeb + "VaultHistory.aspx?File=" + rep.RepID + "%24%2fdocs", null );
			Assert.Contains( "GetFile.aspx?repid=" + rep.RepID + "&amp;path=%24%2fdocs%2fa.txt&amp;version=1", strHistory );
			Assert.DoesNotContain( "&amp;path=%24%2fdocs&amp;version", strHistory );
			string strNode = System.Text.RegularExpressions.Regex.Match( strHistory, "&#39;(sel\\|[0-9_]+)&#39;\\)\">&nbsp;R&amp;D #1\\+<" ).Groups[1].Value;
			Assert.Contains( "VaultHistory.aspx?File=" + rep.RepID + "%24%2fR%26D+%231%2b%2fa.txt", WebPost( cookies, strWeb + "VaultHistory.aspx?File=" + rep.RepID + "%24%2fdocs", strHistory, "RepositoryTree1", null, strNode ) );
			string strPage = WebPost( cookies, strWeb + "ShowFolder.aspx", Http( cookies, strWeb + "ShowFolder.aspx?path=%24%2fdocs", null ), "LinkButtonFile", null );
			Assert.Equal( "web file\n", WebPost( cookies, strWeb + "ShowFolder.aspx", strPage, "WebMenuEntryDownload", null ) );
			strPage = WebPost( cookies, strWeb + "ShowFolder.aspx", Http( cookies, strWeb + "ShowFolder.aspx?path=%24%2fdocs%2fsub", null ), "WebMenuEntryDelete", null );
			Assert.Contains( "LinkButtonFile", strPage );
			Assert.Contains( "<title>Vault Transaction Log: " + strRepName + "</title>", Http( new System.Net.CookieContainer(), strWeb + "rss2.aspx?login=admin&password=" + Uri.EscapeDataString( strPassword ) + "&repository=" + strRepName, null ) );
			// a folder's history row is no link to the page itself; a link naming its repository opens it in a session that chose none
			Assert.DoesNotContain( "href=''", strHistory );
			strPage = Http( WebLogin( strURL, strPassword ), strWeb + "ShowFolder.aspx?repid=" + rep.RepID + "&path=%24%2fdocs", null );
			Assert.Contains( "href=\"RecentCheckins.aspx?repid=" + rep.RepID + "&amp;days=7\"", strPage );
			Assert.Contains( ">a.txt</a>", strPage );
			// the repository deleted while a session shows it: the web client asks for another instead of failing on its tree
			Assert.Equal( 0, adm.DeleteRepository( rep.RepID ) );
			Assert.Contains( "Choose a repository.", Http( cookies, strWeb + "Default.aspx", null ) );
		}

		/// <summary>The web history of a file in a folder branched with it names where it was branched from.</summary>
		[Fact]
		public void WebHistoryOfAFileInABranchedFolderShowsItsBranch()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			string strRepName = "webbr" + DateTime.Now.Ticks;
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
			File.WriteAllText( Path.Combine( _strDir, "b.cs" ), "lib\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/src" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "b.cs" ), "$/src/b.cs" ) );
			Assert.True( ci.Commit( items, "b" ) );
			// the folder made after its file, which is moved into it
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/src/lib" ) );
			Assert.True( ci.Commit( items, "lib" ) );
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Move( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/src/b.cs" ).ID, "$/src/b.cs", "$/src/lib" ) );
			Assert.True( ci.Commit( items, "moved b" ) );
			VaultClientFolder lib = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/src/lib" );
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CopyBranch( VaultDateTime.Now, null, null, lib.FullPath, "$/libbranch", lib.ObjVerID, false ) );
			Assert.True( ci.Commit( items, "branched" ) );
			// the branch's first "branched from" item, the one the folder export takes for the new folder, is the folder's
			VaultHistoryItem branch = FolderExportImportTests.History( ci, rep.RepID, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/libbranch" ) ).First( h => h.Comment == "branched" );
			VaultTxDetailHistoryItem txItem = ci.GetTxDetailForFolderExport( branch.TxID ).Items.First( i => i.HistoryItems != null && i.HistoryItems.Any( h => h.HistItemType == 30 ) );
			Assert.Equal( "$/libbranch", txItem.HistoryItems.First( h => h.HistItemType == 30 ).Misc2 );
			ci.Logout();

			string strHistory = WebGet( strURL, strPassword, "VaultWeb/VaultHistory.aspx?File=" + rep.RepID + "%24%2flibbranch%2fb.cs" );
			Assert.DoesNotContain( "Unable to get the history", strHistory );
			Assert.Contains( "Branched from $/src/lib/b.cs", strHistory );
		}

		/// <summary>A transaction's details offer no version or blame link for a file deleted since: both find the file by its path.</summary>
		[Fact]
		public void WebTransactionDetailsLinkNoFileOrBlameOfADeletedFile()
		{
			string strPage = WebPageAfterADelete( "VaultWeb/TransactionDetails.aspx?repid={0}&txid={1}" );
			Assert.Contains( ">Delete<", strPage );
			Assert.DoesNotContain( "GetFile.aspx", strPage );
			Assert.DoesNotContain( "Blame.aspx", strPage );
		}

		/// <summary>The recent check-ins do not link a file deleted since to its history, which is found by its path.</summary>
		[Fact]
		public void WebRecentCheckinsLinkNoHistoryOfADeletedFile()
		{
			string strPage = WebPageAfterADelete( "VaultWeb/RecentCheckins.aspx?repid={0}&days=7" );
			Assert.Contains( "ShowFolder.aspx?repid=", strPage );
			Assert.DoesNotContain( "VaultHistory.aspx", strPage );
		}

		/// <summary>The RSS feed does not link a file deleted since to its history, which is found by its path.</summary>
		[Fact]
		public void RssLinksNoHistoryOfADeletedFile()
		{
			string strFeed = WebPageAfterADelete( "VaultWeb/rss2.aspx?login=admin&password={3}&repository={2}" );
			Assert.Contains( "%24%2fdocs\"", strFeed );
			Assert.DoesNotContain( "%2fa.txt", strFeed );
		}

		/// <summary>The RSS feed's channel links to the web client, not to the feed's own address with its login and password.</summary>
		[Fact]
		public void RssChannelLinkHoldsNoPassword()
		{
			string strFeed = WebPageAfterADelete( "VaultWeb/rss2.aspx?login=admin&password={3}&repository={2}" );
			Assert.Contains( "VaultWeb/</link>", strFeed );
			Assert.DoesNotContain( "password=", strFeed );
		}

		/// <summary>The diff of a file deleted since links no file or history, which are found by its path; its versions' details are.</summary>
		[Fact]
		public void WebDiffOfADeletedFileLinksNoFileOrHistory()
		{
			string strPage = WebPageAfterADelete( "VaultWeb/VaultDiff.aspx?File={0}%24%2fdocs%2fa.txt&Object={4}&Version=1&Baseline=1" );
			Assert.Contains( "TransactionDetails.aspx", strPage );
			Assert.DoesNotContain( "GetFile.aspx", strPage );
			Assert.DoesNotContain( "VaultHistory.aspx", strPage );
		}

		/// <summary>
		/// Adds $/docs/a.txt to a new repository and deletes it, then reads a web page ({0} the repository, {1} the delete's
		/// transaction, {2} the repository's name, {3} the password, {4} the file's object).
		/// </summary>
		string WebPageAfterADelete( string strPage )
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			string strRepName = "webdel" + DateTime.Now.Ticks;
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = ci.Connection.Cookies;
			adm.VaultAuthValue = ci.Connection.AdminService.VaultAuthValue;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			Directory.CreateDirectory( _strDir );
			File.WriteAllText( Path.Combine( _strDir, "a.txt" ), "one\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "a.txt" ), "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "added" ) );
			long nObjID = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ID;
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, null, null, nObjID, "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "deleted" ) );
			long nTxID = FolderExportImportTests.History( ci, rep.RepID, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ).First( h => h.HistItemType == 80 ).TxID;
			ci.Logout();
			return WebGet( strURL, strPassword, string.Format( strPage, rep.RepID, nTxID, strRepName, Uri.EscapeDataString( strPassword ), nObjID ) );
		}

		/// <summary>Before a repository is chosen the web client asks for one and has no folder of none to go up to.</summary>
		[Fact]
		public void WebClientWithNoRepositoryChosenLinksNoFolder()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPage = WebGet( strURL, Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", "VaultWeb/Default.aspx" );
			Assert.Contains( "Choose a repository.", strPage );
			Assert.DoesNotContain( "Up one folder", strPage );
		}

		/// <summary>The web client's login form shows each field with its name, in the order a user fills them in.</summary>
		[Fact]
		public void WebLoginFormNamesItsFieldsInOrder()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strForm = Http( new System.Net.CookieContainer(), strURL + "/VaultWeb/Login.aspx", null );
			Assert.Matches( new System.Text.RegularExpressions.Regex( "User name: <input[^>]*TextBoxLogin.*Password: <input[^>]*TextBoxPassword.*ButtonLogin", System.Text.RegularExpressions.RegexOptions.Singleline ), strForm );
		}

		/// <summary>The web pages name their charset, so a browser reads and posts non-ASCII names and comments as UTF-8, as they are sent.</summary>
		[Fact]
		public void WebPagesNameTheirCharset()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			using ( System.Net.WebResponse resp = System.Net.WebRequest.Create( strURL + "/VaultWeb/Login.aspx" ).GetResponse() )
			{
				Assert.Equal( "text/html; charset=utf-8", resp.ContentType );
			}
		}

		/// <summary>A wrong password's fault, as the clients show it, is the status code and its text, without the server's stack trace.</summary>
		[Fact]
		public void WrongPasswordFaultIsTheStatusTextAlone()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			SoapException e = Assert.Throws<SoapException>( () => ci.Login( strURL, "admin", "pw_wrong" ) );
			Assert.Equal( "1852 : " + VaultConnection.GetSoapExceptionMessage( 1852 ), e.Message );
		}

		/// <summary>Logs in as admin on the web client's login page, as a browser posts it, and reads one of its pages.</summary>
		internal static string WebGet( string strURL, string strPassword, string strPage )
		{
			return Http( WebLogin( strURL, strPassword ), strURL + "/" + strPage, null );
		}

		/// <summary>Logs in as admin on the web client's login page, as a browser posts it; the cookies hold the login.</summary>
		static System.Net.CookieContainer WebLogin( string strURL, string strPassword )
		{
			System.Net.CookieContainer cookies = new System.Net.CookieContainer();
			string strLogin = strURL + "/VaultWeb/Login.aspx";
			string strForm = Http( cookies, strLogin, null );
			System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
			foreach ( System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches( strForm, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"" ) )
			{
				fields.Add( m.Groups[1].Value + "=" + Uri.EscapeDataString( System.Net.WebUtility.HtmlDecode( m.Groups[2].Value ) ) );
			}
			string strPrefix = Uri.EscapeDataString( System.Text.RegularExpressions.Regex.Match( strForm, "name=\"([^\"]*)TextBoxLogin\"" ).Groups[1].Value );
			fields.Add( strPrefix + "TextBoxLogin=admin" );
			fields.Add( strPrefix + "TextBoxPassword=" + Uri.EscapeDataString( strPassword ) );
			fields.Add( strPrefix + "ButtonLogin=Log+In" );
			Http( cookies, strLogin, string.Join( "&", fields ) );
			return cookies;
		}

		/// <summary>
		/// Posts the page strBody (at strUrl) back as its control whose name ends in strTarget does (a link, strValue null,
		/// or a list with strValue chosen; a tree with the node strArgument names), with the page's hidden fields; redirects are followed.
		/// </summary>
		static string WebPost( System.Net.CookieContainer cookies, string strUrl, string strBody, string strTarget, string strValue, string strArgument = "" )
		{
			string strName = System.Text.RegularExpressions.Regex.Match( strBody, "(\\w+\\$[\\w$]*" + strTarget + ")(&#39;|\")" ).Groups[1].Value;
			Assert.False( strName.Length == 0, strTarget + " is not on " + strUrl );
			System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
			foreach ( System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches( strBody, "<input type=\"hidden\" name=\"(?!__EVENT(?:TARGET|ARGUMENT)\")([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"" ) )
			{
				fields.Add( m.Groups[1].Value + "=" + Uri.EscapeDataString( System.Net.WebUtility.HtmlDecode( m.Groups[2].Value ) ) );
			}
			fields.Add( "__EVENTTARGET=" + Uri.EscapeDataString( strName ) );
			fields.Add( "__EVENTARGUMENT=" + Uri.EscapeDataString( strArgument ) );
			if ( strValue != null )
				fields.Add( Uri.EscapeDataString( strName ) + "=" + strValue );
			return Http( cookies, strUrl, string.Join( "&", fields ), true );
		}

		static string Http( System.Net.CookieContainer cookies, string strUrl, string strPost, bool bFollow = false )
		{
			System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create( strUrl );
			req.CookieContainer = cookies;
			req.AllowAutoRedirect = bFollow;
			if ( strPost != null )
			{
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				byte[] data = System.Text.Encoding.UTF8.GetBytes( strPost );
				using ( Stream st = req.GetRequestStream() )
				{
					st.Write( data, 0, data.Length );
				}
			}
			using ( System.Net.WebResponse resp = req.GetResponse() )
			using ( StreamReader sr = new StreamReader( resp.GetResponseStream() ) )
			{
				return sr.ReadToEnd();
			}
		}
	}
}
