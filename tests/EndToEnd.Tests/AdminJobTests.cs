/*
 * Runs end-to-end tests against the server at VAULT_E2E_URL and, for the notify checks, directly
 * against its SQL Server databases. Each test first calls Start, which logs a client core (_ci)
 * and an admin-service proxy (_adm) in as admin, adds a fresh repository (_rep) and gets
 * $/docs/a.txt into a temp working folder. CheckIn and AddUserAndGroup rely on those three fields,
 * so they must run after Start. AdminProxy and ServiceProxy declare SOAP calls by hand: each
 * unpacks Invoke's result array, which holds the return code first and any out or ref values after
 * it. Dispose removes the instance's temp folder.
 */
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
	/// Rollback, watchers, e-mail options, shelved file checks (the client core) and folder rights, repository access,
	/// repository IDs and error texts (the admin service) against the server under the web host (VAULT_E2E_URL).
	/// </summary>
	public class AdminJobTests : IDisposable
	{
		/// <summary>
		/// One folder per test instance, since xUnit makes a new instance for each test. It holds
		/// the cache and work folders that Start creates, and the "other", "root" and "usercache"
		/// folders that some tests add.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2ead-" + Guid.NewGuid().ToString( "N" ) );
		/// <summary>
		/// The admin's client core, set by Start; it is null until then, so CheckIn,
		/// AddUserAndGroup and every test body need Start to have run first.
		/// </summary>
		ClientInstance _ci;
		/// <summary>
		/// A second admin session on the admin service, with its own cookie container and token;
		/// the tests use it for users, groups, rights, repository access and repository options.
		/// </summary>
		AdminProxy _adm;
		/// <summary>
		/// The repository that Start added, found by name in the client's repository list; its
		/// RepID is passed to most service and store calls.
		/// </summary>
		VaultRepositoryInfo _rep;

		public void Dispose()
		{
			// Any exception from the delete is swallowed, so a leftover file doesn't turn a passed
			// test into a failure during cleanup.
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>The admin service's calls as the admin tool sends them.</summary>
		class AdminProxy : VaultAdminService
		{
			/// <summary>
			/// Each method below builds its SOAP action from this namespace plus its own name, and
			/// uses the same namespace for its request and response elements.
			/// </summary>
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// The SoapHeader attribute sends the proxy's VaultAuthValue, which holds the token
			/// that Start sets, with each call. Invoke returns the response's values with the
			/// return code at index 0.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS )]
			public int AddRepository( string strRepName, bool bSecEnabled ) { return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0]; }

			/// <summary>
			/// For the ref parameter, the response carries the updated user at index 1. It is
			/// copied back so that the caller gets the UserID the server assigned; AddUserAndGroup
			/// asserts that this ID is above 0.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/AddUser", RequestNamespace = NS, ResponseNamespace = NS )]
			public int AddUser( ref VaultUser vUser ) { object[] r = Invoke( "AddUser", new object[] { vUser } ); vUser = (VaultUser)r[1]; return (int)r[0]; }

			/// <summary>
			/// AddGroup returns only a status; the new group's ID is found afterwards by listing
			/// the groups.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/AddGroup", RequestNamespace = NS, ResponseNamespace = NS )]
			public int AddGroup( int repid, string strName, string strDescription, VaultUser[] vGroupMembers, VaultGroupShare[] groupShares )
			{
				return (int)Invoke( "AddGroup", new object[] { repid, strName, strDescription, vGroupMembers, groupShares } )[0];
			}

			/// <summary>
			/// Out parameters come back after the return code, so r[1] holds the groups; the list
			/// and rights calls below follow the same pattern.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/ListGroups", RequestNamespace = NS, ResponseNamespace = NS )]
			public int ListGroups( out VaultGroup[] vGroups ) { object[] r = Invoke( "ListGroups", new object[0] ); vGroups = (VaultGroup[])r[1]; return (int)r[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/AddRights", RequestNamespace = NS, ResponseNamespace = NS )]
			public int AddRights( VaultFolderRightsItem[] vRights ) { return (int)Invoke( "AddRights", new object[] { vRights } )[0]; }

			/// <summary>
			/// Lists the rights on one folder path of one repository; the tests find there both the
			/// rights given to a user directly and the rows that a group assignment gives each of
			/// its members.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/ListRightsByFolder", RequestNamespace = NS, ResponseNamespace = NS )]
			public int ListRightsByFolder( int nRepID, string strPath, out VaultFolderRightsItem[] vRights ) { object[] r = Invoke( "ListRightsByFolder", new object[] { nRepID, strPath } ); vRights = (VaultFolderRightsItem[])r[1]; return (int)r[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/ListRightsByUser", RequestNamespace = NS, ResponseNamespace = NS )]
			public int ListRightsByUser( int nUserIDToList, out VaultFolderRightsItem[] vRights ) { object[] r = Invoke( "ListRightsByUser", new object[] { nUserIDToList } ); vRights = (VaultFolderRightsItem[])r[1]; return (int)r[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/ListRightsByGroup", RequestNamespace = NS, ResponseNamespace = NS )]
			public int ListRightsByGroup( int nGroupID, out VaultFolderRightsItem[] vRights ) { object[] r = Invoke( "ListRightsByGroup", new object[] { nGroupID } ); vRights = (VaultFolderRightsItem[])r[1]; return (int)r[0]; }

			/// <summary>
			/// isGroup tells whether the second argument is a group ID or a user ID.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/AddRepositoryAccess", RequestNamespace = NS, ResponseNamespace = NS )]
			public int AddRepositoryAccess( int nRepID, int nUserIDorGroupID, bool isGroup, VaultRepositoryAccess accessLevel )
			{
				return (int)Invoke( "AddRepositoryAccess", new object[] { nRepID, nUserIDorGroupID, isGroup, accessLevel } )[0];
			}

			/// <summary>
			/// Removes the user's or group's own entry without setting a new level; the
			/// access-check test uses it to take back a user's own NoAccess.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/RemoveRepositoryAccess", RequestNamespace = NS, ResponseNamespace = NS )]
			public int RemoveRepositoryAccess( int nRepID, int nUserIDorGroupID, bool isGroup ) { return (int)Invoke( "RemoveRepositoryAccess", new object[] { nRepID, nUserIDorGroupID, isGroup } )[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/EditUser", RequestNamespace = NS, ResponseNamespace = NS )]
			public int EditUser( VaultUser vUser ) { return (int)Invoke( "EditUser", new object[] { vUser } )[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/ListUsers", RequestNamespace = NS, ResponseNamespace = NS )]
			public int ListUsers( out VaultUser[] vUsers ) { object[] r = Invoke( "ListUsers", new object[0] ); vUsers = (VaultUser[])r[1]; return (int)r[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/GetUserRepositoriesAccessList", RequestNamespace = NS, ResponseNamespace = NS )]
			public int GetUserRepositoriesAccessList( int nUserID, out VaultRepositoryInfo[] vriArray ) { object[] r = Invoke( "GetUserRepositoriesAccessList", new object[] { nUserID } ); vriArray = (VaultRepositoryInfo[])r[1]; return (int)r[0]; }

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/GetRepositoryUserAccessList", RequestNamespace = NS, ResponseNamespace = NS )]
			public int GetRepositoryUserAccessList( int nRepID, bool bActiveUsersOnly, out VaultUser[] vUsers )
			{
				object[] r = Invoke( "GetRepositoryUserAccessList", new object[] { nRepID, bActiveUsersOnly } );
				vUsers = (VaultUser[])r[1];
				return (int)r[0];
			}

			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/SetRepositoryOptions", RequestNamespace = NS, ResponseNamespace = NS )]
			public int SetRepositoryOptions( VaultRepositoryOptions vOptions ) { return (int)Invoke( "SetRepositoryOptions", new object[] { vOptions } )[0]; }

			/// <summary>
			/// The tests call this only to provoke a SoapException: given an empty callback URL,
			/// the server refuses the registration and the error text is checked.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/RegisterPluginNotification", RequestNamespace = NS, ResponseNamespace = NS )]
			public int RegisterPluginNotification( string strPluginServerCallbackURL, string strName, ulong[] arTriggerEvents )
			{
				return (int)Invoke( "RegisterPluginNotification", new object[] { strPluginServerCallbackURL, strName, arTriggerEvents } )[0];
			}
		}

		/// <summary>The service's calls that the client core makes otherwise: a folder's entries by its ID (the index service's), the get of an imported item from its source.</summary>
		class ServiceProxy : VaultService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// Lists one folder's entries by the folder's ID and version, as the index service asks
			/// for them; the folder delta comes back at index 1.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/GetFolderEntries", RequestNamespace = NS, ResponseNamespace = NS )]
			public int GetFolderEntries( int nRepID, long nID, long nVersion, out VaultFolderDelta vfdFolder ) { object[] r = Invoke( "GetFolderEntries", new object[] { nRepID, nID, nVersion } ); vfdFolder = (VaultFolderDelta)r[1]; return (int)r[0]; }

			/// <summary>
			/// Both ref arguments come back after the return code, in the order they were passed.
			/// </summary>
			[SoapHeader( "VaultAuthValue" ), SoapDocumentMethod( NS + "/BeginDownloadExternalFiles", RequestNamespace = NS, ResponseNamespace = NS )]
			public int BeginDownloadExternalFiles( int repid, ref VaultRequestGetExternalFile[] requests, ref string strDownloadID )
			{
				object[] r = Invoke( "BeginDownloadExternalFiles", new object[] { repid, requests, strDownloadID } );
				// The server's copy of the requests replaces the caller's array; each request
				// carries a Response whose Status the tests read.
				requests = (VaultRequestGetExternalFile[])r[1];
				// The download ID is passed in as null by the tests and comes back as whatever the
				// server sends.
				strDownloadID = (string)r[2];
				return (int)r[0];
			}
		}

		/// <summary>The service logged in as admin in a session of its own.</summary>
		ServiceProxy Service()
		{
			// Each call makes a new proxy and a new cookie container, so each returned service is
			// a logged-in session of its own, apart from _ci's and _adm's.
			ServiceProxy svc = new ServiceProxy();
			svc.Url = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ) + "/VaultService.asmx";
			svc.CookieContainer = new System.Net.CookieContainer();
			// Login fills in the token through the ref argument; the token is then sent in the
			// VaultAuth header of every later call.
			string strToken = string.Empty;
			Assert.Equal( 0, svc.Login( Environment.MachineName, false, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", null, ref strToken ) );
			svc.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			svc.VaultAuthValue.Token = strToken;
			return svc;
		}

		/// <summary>The notify service's store (a singleton: the first call's databases stay) on its four databases, as its web.config names them.</summary>
		static VaultNotifyService.VaultNotifyServiceSQL NotifyStore()
		{
			// SQLSERVER_PORT defaults to 1433. The connection string names the sgvault database,
			// and the Replace calls below swap that name to reach the other databases.
			string strConn = "Server=127.0.0.1," + ( Environment.GetEnvironmentVariable( "SQLSERVER_PORT" ) ?? "1433" ) + ";Database=sgvault;User ID=sa;Password=x";
			// The four strings are passed in the order notify, vault, work item (sgdragnet),
			// master.
			return VaultNotifyService.VaultNotifyServiceSQL.CreateVaultNotifyServiceSQL(
				strConn.Replace( "sgvault", "sgnotify" ), strConn, strConn.Replace( "sgvault", "sgdragnet" ), strConn.Replace( "sgvault", "sgmaster" ), 30 );
		}

		/// <summary>Logs the client core and the admin service in, adds a repository (with folder security when bSecured) holding $/docs/a.txt ("v1\n") and gets it into a working folder.</summary>
		string Start( bool bSecured = false )
		{
			// Without the URL every test stops here, with a message that names the script which
			// sets it.
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			_ci = new ClientInstance();
			// The cache lives under _strDir, so no two tests share a client cache.
			_ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, _ci.Login( strURL, "admin", strPassword ) );
			_adm = new AdminProxy();
			// The admin proxy takes its URL from the client connection's admin service but logs in
			// on its own, so its session is separate from _ci's.
			_adm.Url = _ci.Connection.AdminService.Url;
			_adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, _adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			_adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			_adm.VaultAuthValue.Token = strAdminToken;
			// Ticks make the name unique per run. AddRepository returns only a status, so the
			// repository is then found by this name in the client's list.
			string strRepName = "e2ead" + DateTime.Now.Ticks;
			Assert.Equal( 0, _adm.AddRepository( strRepName, bSecured ) );
			VaultRepositoryInfo[] reps = null;
			_ci.ListRepositories( ref reps );
			// Array.Find gives null if the name isn't listed, and the next line then throws.
			_rep = Array.Find( reps, r => r.RepName == strRepName );
			_ci.SetActiveRepositoryID( _rep.RepID, "admin", _rep.UniqueRepID, true, true );

			string strWork = Path.Combine( _strDir, "work" );
			Directory.CreateDirectory( strWork );
			// "v1\n" is three bytes; the tests later compare file contents with literal strings
			// like this one.
			File.WriteAllText( Path.Combine( strWork, "a.txt" ), "v1\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// The folder and the file go into one change set and one commit, with the folder
			// listed first.
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( strWork, "a.txt" ), "$/docs/a.txt" ) );
			Assert.True( _ci.Commit( items, "added" ) );
			// Mapping $/docs to the work folder lets the Get below write a.txt into it, over the
			// file written above.
			_ci.TreeCache.SetWorkingFolder( "$/docs", strWork );
			_ci.Get( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null );
			// The returned path is the working copy that CheckIn and several tests write to.
			return Path.Combine( strWork, "a.txt" );
		}

		/// <summary>Checks $/docs/a.txt out, writes strText into its working copy strLocal and checks it in.</summary>
		void CheckIn( string strLocal, string strText )
		{
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// Single requires exactly one check-out response, and that response's Status must be
			// 0.
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			// Clearing the attributes lets the write succeed if the file that was got or checked
			// out is read-only.
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, strText );
			// InternalChangeSet_GetItems(true) gives the pending changes, here the edited a.txt,
			// which are committed with the new text as the comment. Each call adds one version, so
			// Start followed by two CheckIns leaves version 3.
			Assert.True( _ci.Commit( _ci.InternalChangeSet_GetItems( true ), strText ) );
		}

		/// <summary>A new user and a new group of the repository holding that user (inactive: the server allows one active user without serials).</summary>
		void AddUserAndGroup( out VaultUser user, out VaultGroup group )
		{
			// Ticks give a fresh login; the group is named with the login plus "g".
			string strName = "e2eu" + DateTime.Now.Ticks;
			user = new VaultUser( 0, strName, strName, "secret", strName + "@example.invalid", string.Empty, false, 1, 0, new VaultFolderRightsItem[0], new VaultGroup[0],
				UserAuthType.AuthVault, string.Empty, VaultUserType.FullClientUser );
			// Success is judged by the ID the server filled in, not by the returned status.
			_adm.AddUser( ref user );
			Assert.True( user.UserID > 0 );
			// The group belongs to _rep and has the new user as its only member; no shares are
			// passed.
			Assert.Equal( 0, _adm.AddGroup( _rep.RepID, strName + "g", string.Empty, new VaultUser[] { user }, null ) );
			VaultGroup[] groups;
			// All groups are listed, and exactly one must carry the new name; that match gives the
			// group's ID.
			Assert.Equal( 0, _adm.ListGroups( out groups ) );
			group = Assert.Single( groups, g => g.Name == strName + "g" );
		}

		[Fact]
		public void RollbackRestoresTheChosenVersion()
		{
			string strLocal = Start();
			// The object version of version 1 is read before any check-in, and the rollback
			// targets it.
			long nVersion1 = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ObjVerID;
			CheckIn( strLocal, "v2\n" );
			CheckIn( strLocal, "v3\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// The rollback item names the target object version and the file's path.
			items.Add( new ChangeSetItem_Rollback( VaultDateTime.Now, null, null, nVersion1, "$/docs/a.txt" ) );
			Assert.True( _ci.Commit( items, "rolled back" ) );

			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// Version 4 is made up as follows: 1 from the add, 2 and 3 from the check-ins, and 4
			// from the rollback itself. A rollback therefore adds a version rather than removing
			// any.
			Assert.Equal( 4, f.Version );
			string strOther = Path.Combine( _strDir, "other" );
			Directory.CreateDirectory( strOther );
			// Getting the file into a separate folder reads the server's content rather than the
			// working copy, which still holds "v3\n".
			_ci.GetToNonWorkingFolder( f, true, true, MakeWritableType.Off, SetFileTimeType.Current, "$/docs", strOther, null );
			Assert.Equal( "v1\n", File.ReadAllText( Path.Combine( strOther, "a.txt" ) ) );
		}

		[Fact]
		public void RollbackToAVersionOfAnotherKindOfItemIsRefused()
		{
			CheckIn( Start(), "v2\n" );
			VaultRequestRollback req = new VaultRequestRollback();
			req.ItemPath = "$/docs/a.txt";
			// The target is the $/docs folder's object version, while the item being rolled back
			// is a file.
			req.RollbackToObjVerID = _ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ).ObjVerID;
			VaultRequestItem[] requests = new VaultRequestItem[] { req };
			string strTxID;
			// The transaction is begun directly, so that the per-request status can be read
			// instead of a Commit's bool.
			_ci.Connection.BeginTx( _rep.RepID, "rolled back", ref requests, out strTxID );
			// Only the first request's status is checked; it must be 1209.
			Assert.Equal( 1209, requests[0].Response.Status );
		}

		[Fact]
		public void EditUserWithoutGroupsKeepsTheUsersGroups()
		{
			Start();
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			user.Name = user.Login + " renamed";
			// Null groups and rights stand for an admin tool that sends neither; the user's
			// memberships must survive the edit.
			user.BelongToGroups = null;
			user.FolderRights = null;
			Assert.Equal( 0, _adm.EditUser( user ) );
			VaultUser[] users;
			Assert.Equal( 0, _adm.ListUsers( out users ) );
			// The renamed user still belongs to exactly one group, the one that AddUserAndGroup
			// made.
			Assert.Equal( group.GroupID, Assert.Single( Assert.Single( users, u => u.UserID == user.UserID ).BelongToGroups ).GroupID );
		}

		[Fact]
		public void FolderPropertiesGiveTheFoldersVersionCommentAndSize()
		{
			string strLocal = Start();
			// "v22\n" is four bytes, which is the Size expected below; it is also the check-in's
			// comment.
			CheckIn( strLocal, "v22\n" );
			VaultClientFolder folder = _ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			// The properties are asked for by the folder's path and its current object version.
			VaultFolderProperties props = _ci.GetFolderProperties( folder.FullPath, folder.ObjVerID );
			Assert.Equal( folder.Version, props.LatestVersion );
			// The folder's comment is that of the latest change below it, which is the check-in.
			Assert.Equal( "v22\n", props.Comment );
			Assert.Equal( 4, props.Size );
		}

		[Fact]
		public void WatchersSubscribeListAndUnsubscribe()
		{
			Start();
			// The file's ID is what the watcher list reports and what the unsubscribe call takes.
			long nID = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ID;
			// This watches the single file for check-outs, through the connection directly.
			Assert.Equal( 0, _ci.Connection.SubscribeWatcher( _rep.RepID, "$/docs/a.txt", VaultWatcherType.Checkout ) );
			// The client's SubscribedWatchers is reloaded after each change and before it is read.
			_ci.RefreshWatchers();
			Assert.Equal( "$/docs/a.txt", Assert.Single( _ci.SubscribedWatchers, w => w.ID == nID ).FullPath );
			Assert.Equal( 0, _ci.Connection.UnsubscribeWatcher( nID, VaultWatcherType.Checkout ) );
			_ci.RefreshWatchers();
			Assert.Empty( _ci.SubscribedWatchers );
			// an e-mail watch lists as one, and the Notifications view's Stop Watching (its own type sent back) removes it
			_ci.SubscribeWatcher( "$/docs", VaultWatcherType.EmailWatcher );
			_ci.RefreshWatchers();
			VaultWatcher watcher = Assert.Single( _ci.SubscribedWatchers );
			Assert.Equal( VaultWatcherType.EmailWatcher, watcher.WatcherType );
			// The watcher's own ID and type are sent back, as the Notifications view does.
			_ci.UnsubscribeWatcher( watcher.ID, watcher.WatcherType );
			_ci.RefreshWatchers();
			Assert.Empty( _ci.SubscribedWatchers );
		}

		[Fact]
		public void FolderRightsListByFolderUserAndGroup()
		{
			// Passing true turns folder security on for the new repository, so that the rights set
			// below take effect.
			Start( true );
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			// Both IDs come from the tree cache: one for $ and one for $/docs.
			long nRootID = _ci.TreeCache.Repository.Root.ID, nFolderID = _ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ).ID;
			// Each item reads (folder ID, user ID, group ID, rights, path). The user gets 1 on $
			// directly, and the group gets 3 on $/docs with user ID 0.
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( nRootID, user.UserID, 0, 1, "$" ),
				new VaultFolderRightsItem( nFolderID, 0, group.GroupID, 3, "$/docs" ) } ) );

			VaultFolderRightsItem[] byFolder, byUser, byGroup;
			Assert.Equal( 0, _adm.ListRightsByFolder( _rep.RepID, "$/docs", out byFolder ) );
			// The user's rights on $ show up in the list for $/docs, so a parent folder's rights
			// are listed for a folder below it.
			Assert.Contains( byFolder, r => r.UserID == user.UserID && r.FolderRights == 1 );
			// A group's own row has user ID 0.
			Assert.Contains( byFolder, r => r.GroupID == group.GroupID && r.UserID == 0 && r.FolderRights == 3 );
			// the user's own rights on $ and, through the group, those on $/docs
			Assert.Equal( 0, _adm.ListRightsByUser( user.UserID, out byUser ) );
			// In this repository, the user's own row has group ID 0 and the rights 1 that were
			// given on $.
			Assert.Equal( 1u, Assert.Single( byUser, r => r.RepID == _rep.RepID && r.GroupID == 0 ).FolderRights );
			// The row for $/docs reaches the user through the group and names that group.
			Assert.Equal( group.Name, Assert.Single( byUser, r => r.RepID == _rep.RepID && r.Path == "$/docs" ).GroupName );
			Assert.Equal( 0, _adm.ListRightsByGroup( group.GroupID, out byGroup ) );
			// The group has rights on $/docs only.
			Assert.Equal( "$/docs", Assert.Single( byGroup ).Path );

			// the rights hold at commit: the admin (user 1), given read only on $/docs, is refused an add there
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( nFolderID, 1, 0, 1, "$/docs" ) } ) );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs/sub" ) );
			// Commit returns false rather than throwing when the server refuses the add.
			Assert.False( _ci.Commit( items, "refused" ) );
		}

		[Fact]
		public void FolderRightsShowAMembersRightsFromTheNearestGroupAssignment()
		{
			Start( true );
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			long nRootID = _ci.TreeCache.Repository.Root.ID, nFolderID = _ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ).ID;
			// The same group gets 1 on $ and 3 on $/docs.
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( nRootID, 0, group.GroupID, 1, "$" ),
				new VaultFolderRightsItem( nFolderID, 0, group.GroupID, 3, "$/docs" ) } ) );

			VaultFolderRightsItem[] byFolder;
			Assert.Equal( 0, _adm.ListRightsByFolder( _rep.RepID, "$/docs", out byFolder ) );
			// The member gets exactly one row for $/docs, not one row per assignment.
			VaultFolderRightsItem member = Assert.Single( byFolder, r => r.UserID == user.UserID );
			Assert.Equal( group.GroupID, member.GroupID );
			// The rights are 3 rather than 1, because the assignment on $/docs is nearer than the
			// one on $.
			Assert.Equal( 3u, member.FolderRights );
		}

		[Fact]
		public void HistoryLeavesOutTheItemsTheUserMayNotRead()
		{
			Start( true );
			VaultClientFolder root = _ci.TreeCache.Repository.Root;
			// Gives user 1 the rights 0 on $/docs.
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( root.FindFolderRecursive( "$/docs" ).ID, 1, 0, 0, "$/docs" ) } ) );
			// The history helper is shared with FolderExportImportTests; here it is run from the
			// root folder.
			VaultHistoryItem[] hist = FolderExportImportTests.History( _ci, _rep.RepID, root );
			// the root's own rows stay; none of $/docs or a.txt below it
			Assert.Contains( hist, h => h.ID == root.ID );
			Assert.DoesNotContain( hist, h => h.Name == "a.txt" || h.Name == "docs" );
			// nor the history of a merge into $/docs
			VaultMergeBranchesHistoryQueryRequest mbhqr = new VaultMergeBranchesHistoryQueryRequest();
			mbhqr.OriginItemPath = "$";
			mbhqr.DestinationItemPath = "$/docs";
			long nGenesis;
			MergeMarker[] markers;
			VaultLabelItemX[] labels;
			// The merge-history query into $/docs is refused as a whole, with a SoapException.
			Assert.Throws<SoapException>( () => _ci.BeginMergeBranchesHistoryQuery( mbhqr, -1, out nGenesis, out markers, out labels ) );
		}

		[Fact]
		public void NoVersionOfAFileComesToAUserWhoMayNotReadItsFolder()
		{
			string strLocal = Start( true );
			// A copy taken before the check-in keeps version 1, so the Get at the end asks for
			// that version rather than the latest.
			VaultClientFile v1 = new VaultClientFile( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ) );
			CheckIn( strLocal, "v2\n" );
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			// The path parameter is $/docs/a.txt in URL-encoded form, and version=1 asks for the
			// older version.
			string strGetFile = "VaultWeb/GetFile.aspx?repid=" + _rep.RepID + "&path=%24%2fdocs%2fa.txt&version=1";
			// WebGet, shared with ServerJobTests, returns the page body; with full rights, that
			// body is the file's first content.
			Assert.Equal( "v1\n", ServerJobTests.WebGet( strURL, strPassword, strGetFile ) );
			// Gives user 1 the rights 0 on a.txt's parent folder, $/docs.
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( v1.Parent.ID, 1, 0, 0, "$/docs" ) } ) );
			// neither VaultWeb's download of the older version nor the client core's get of it (a get by version) gives it
			Assert.Contains( "Permission Denied", ServerJobTests.WebGet( strURL, strPassword, strGetFile ) );
			// Instead of the file, the get gives one response, with status 1009.
			Assert.Equal( 1009, Assert.Single( _ci.Get( v1, true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null ) ).Response.Status );
		}

		[Fact]
		public void NoExternalGetOfAFileComesToAUserWhoMayNotReadItsFolder()
		{
			Start( true );
			VaultClientFile file = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// A single request, by path; the server fills in its Response.
			VaultRequestGetExternalFile[] requests = { new VaultRequestGetExternalFile() };
			requests[0].ItemPath = "$/docs/a.txt";
			string strDownloadID = null;
			// With full rights the call succeeds.
			Assert.Equal( 0, Service().BeginDownloadExternalFiles( _rep.RepID, ref requests, ref strDownloadID ) );
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( file.Parent.ID, 1, 0, 0, "$/docs" ) } ) );
			// A fresh request array is built, because the first call replaced the array through
			// ref.
			requests = new VaultRequestGetExternalFile[] { new VaultRequestGetExternalFile() };
			requests[0].ItemPath = "$/docs/a.txt";
			// Both the call's return code and the request's own status are 1009.
			Assert.Equal( 1009, Service().BeginDownloadExternalFiles( _rep.RepID, ref requests, ref strDownloadID ) );
			Assert.Equal( 1009, requests[0].Response.Status );
		}

		[Fact]
		public void AnExternalGetOfAMissingItemFailsThoughALaterItemIsFound()
		{
			Start();
			// The missing item comes first and the found item second.
			VaultRequestGetExternalFile[] requests = { new VaultRequestGetExternalFile(), new VaultRequestGetExternalFile() };
			requests[0].ItemPath = "$/docs/gone.txt";
			requests[1].ItemPath = "$/docs/a.txt";
			string strDownloadID = null;
			// The call fails with the missing item's status, even though the second request could
			// be met.
			Assert.Equal( 1206, Service().BeginDownloadExternalFiles( _rep.RepID, ref requests, ref strDownloadID ) );
			Assert.Equal( 1206, requests[0].Response.Status );
		}

		[Fact]
		public void ACheckOutWhoseLastRequestIsEmptyChecksOutTheOthers()
		{
			Start();
			VaultRequestCheckOut req = new VaultRequestCheckOut();
			req.ItemPath = "$/docs/a.txt";
			req.CheckOutType = VaultCheckOutTypes.CheckOut;
			// The request array ends with a null entry.
			VaultRequestCheckOut[] reqs = { req, null };
			// The call succeeds, and the non-null request is checked out.
			Assert.Equal( 0, Service().CheckOutFiles( _rep.RepID, ref reqs ) );
			Assert.Equal( 0, reqs[0].Response.Status );
		}

		[Fact]
		public void AFoldersEntriesByItsIDLeaveOutWhatTheUserMayNotRead()
		{
			Start( true );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// A subfolder is added so that $/docs has a folder entry that can be hidden.
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs/sub" ) );
			Assert.True( _ci.Commit( items, "sub" ) );
			VaultClientFolder root = _ci.TreeCache.Repository.Root;
			VaultClientFolder docs = root.FindFolderRecursive( "$/docs" );
			VaultFolderDelta fd;
			// Before any rights change, $/docs lists exactly one folder, sub.
			Assert.Equal( 0, Service().GetFolderEntries( _rep.RepID, docs.ID, docs.Version, out fd ) );
			Assert.Equal( "sub", Assert.Single( fd.Folders ).Name );
			// no rights on $/docs/sub: $/docs comes without it; none on $/docs: it is refused
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( root.FindFolderRecursive( "$/docs/sub" ).ID, 1, 0, 0, "$/docs/sub" ) } ) );
			Assert.Equal( 0, Service().GetFolderEntries( _rep.RepID, docs.ID, docs.Version, out fd ) );
			Assert.Equal( "a.txt", Assert.Single( fd.Files ).Name );
			// With its only folder hidden, Folders is null rather than an empty array.
			Assert.Null( fd.Folders );
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( docs.ID, 1, 0, 0, "$/docs" ) } ) );
			// The rights 0 on $/docs itself make the query throw.
			Assert.Throws<SoapException>( () => Service().GetFolderEntries( _rep.RepID, docs.ID, docs.Version, out fd ) );
		}

		[Fact]
		public void LabelsBelowAFolderLeaveOutTheItemsTheUserMayNotRead()
		{
			Start( true );
			VaultClientFolder root = _ci.TreeCache.Repository.Root;
			VaultClientFile file = root.FindFileRecursive( "$/docs/a.txt" );
			// AddLabel returns a positive value on success; the label name includes ticks so it
			// stays unique.
			Assert.True( _ci.AddLabel( file.FullPath, file.ObjVerID, "lbl" + DateTime.Now.Ticks, null ) > 0 );
			long nLabels, nBelow;
			string strToken;
			// The label query from $ reports in nBelow how many labels lie below the root; the one
			// label on a.txt gives 1.
			_ci.BeginLabelQuery( "$", root.ID, true, false, 100, out nLabels, out nBelow, out strToken );
			Assert.Equal( 1, nBelow );
			Assert.Equal( 0, _adm.AddRights( new VaultFolderRightsItem[] { new VaultFolderRightsItem( root.FindFolderRecursive( "$/docs" ).ID, 1, 0, 0, "$/docs" ) } ) );
			_ci.BeginLabelQuery( "$", root.ID, true, false, 100, out nLabels, out nBelow, out strToken );
			// After the rights 0 on $/docs, the label on a.txt is no longer counted.
			Assert.Equal( 0, nBelow );
		}

		[Fact]
		public void AccessListNamesThoseGivenAccess()
		{
			Start();
			VaultUser user, member;
			VaultGroup group;
			// The second call overwrites group, so from here on group is the member's group, and
			// the first user's own group is not used.
			AddUserAndGroup( out user, out group );
			AddUserAndGroup( out member, out group );
			// The first user gets access directly; the member gets it only through its group.
			Assert.Equal( 0, _adm.AddRepositoryAccess( _rep.RepID, user.UserID, false, VaultRepositoryAccess.Access ) );
			Assert.Equal( 0, _adm.AddRepositoryAccess( _rep.RepID, group.GroupID, true, VaultRepositoryAccess.Access ) );

			VaultUser[] users;
			Assert.Equal( 0, _adm.GetRepositoryUserAccessList( _rep.RepID, false, out users ) );
			// The admin is listed as well.
			Assert.Contains( users, u => u.Login == "admin" );
			// A direct grant shows as AllowedByUser.
			Assert.Equal( VaultAccessType.AllowedByUser, Assert.Single( users, u => u.UserID == user.UserID ).AccessInfo.AccessType );
			// A grant through a group records that group's ID.
			Assert.Equal( group.GroupID, Assert.Single( users, u => u.UserID == member.UserID ).AccessInfo.GroupID );
		}

		[Fact]
		public void AccessListGivesAMemberTheMostAccessItsGroupsGive()
		{
			Start();
			VaultUser user;
			VaultGroup denied;
			// denied is the user's first group; a second group, allowed, is then added with the
			// same member.
			AddUserAndGroup( out user, out denied );
			Assert.Equal( 0, _adm.AddGroup( _rep.RepID, user.Login + "a", string.Empty, new VaultUser[] { user }, null ) );
			VaultGroup[] groups;
			Assert.Equal( 0, _adm.ListGroups( out groups ) );
			VaultGroup allowed = Assert.Single( groups, g => g.Name == user.Login + "a" );
			// One of the user's groups denies access, and the other allows it.
			Assert.Equal( 0, _adm.AddRepositoryAccess( _rep.RepID, denied.GroupID, true, VaultRepositoryAccess.NoAccess ) );
			Assert.Equal( 0, _adm.AddRepositoryAccess( _rep.RepID, allowed.GroupID, true, VaultRepositoryAccess.Access ) );

			// the member may use the repository (its repository list names it): the list names it, with the group that gives the access
			VaultUser[] users;
			Assert.Equal( 0, _adm.GetRepositoryUserAccessList( _rep.RepID, false, out users ) );
			VaultAccessInfo access = Assert.Single( users, u => u.UserID == user.UserID ).AccessInfo;
			// The member ends up with Access, and the entry names allowed as its source, so among
			// groups Access wins over NoAccess.
			Assert.Equal( VaultRepositoryAccess.Access, access.AccessLevel );
			Assert.Equal( allowed.GroupID, access.GroupID );
		}

		[Fact]
		public void ACheckOutInAWatchedFolderReachesTheWatcher()
		{
			Start();
			// An address is set for the admin's e-mail; the second argument is the include-diffs
			// flag, which EmailOptionsKeepEveryOption reads back.
			Assert.Equal( 0, _ci.Connection.SetUserEmailOptions( "watcher@example.invalid", false ) );
			_ci.SubscribeWatcher( "$/docs", VaultWatcherType.EmailWatcher );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), VaultCheckOutTypes.CheckOut, null ) ).Status );
			// Refresh brings the tree cache's CheckOutListRevision up to date with the check-out
			// just made.
			_ci.Refresh();

			// what the notify service (VaultNotifyService) reads for the check-out change event, in the server's databases
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			// The test uses that revision as the check-out list ID that the event names.
			int nCOListID = (int)_ci.TreeCache.CheckOutListRevision, nEventID;
			// The event is added to the store in the way the notify service adds it.
			Assert.Equal( 0, store.AddNotificationEvent( (int)VaultTriggerEventType.CheckOutChange, new int[] { nCOListID }, VaultDateTime.Now, out nEventID ) );
			System.Collections.Generic.List<int> listSubscribers;
			Assert.Equal( 0, store.GetEventSubscribers( nEventID, -1, -1, out listSubscribers ) );
			// User 1, the admin, is a subscriber through the folder watch.
			Assert.Contains( 1, listSubscribers );
			VaultNotifyService.NotifySCCLockChange lc = new VaultNotifyService.NotifySCCLockChange( new VaultDateTime() );
			// The details name the repository and exactly one locked file.
			Assert.Equal( 0, store.GetNotificationItemDetails( (long)nCOListID, 0, false, int.MaxValue, ref lc ) );
			Assert.Equal( _rep.RepID, lc.RepID );
			VaultNotifyService.NotifySCCLockChangeDetailItem item = Assert.Single( lc.SCCLockDetails );
			Assert.Equal( "$/docs/a.txt", item.RepositoryPath );
			Assert.Equal( (byte)VaultNotifyService.NotifySCCLockChangeDetailItem.ChangeType.ct_Locked, item.LockChangeType );

			// an event over many check-out lists keeps them all
			int[] aCOListIDs = new int[] { nCOListID }.Concat( Enumerable.Range( 100000, 40 ) ).ToArray();
			Assert.Equal( 0, store.AddNotificationEvent( (int)VaultTriggerEventType.CheckOutChange, aCOListIDs, VaultDateTime.Now, out nEventID ) );
			System.Collections.Generic.List<long> listCOListIDs;
			Assert.Equal( 0, store.GetCOListIDs( nEventID, out listCOListIDs ) );
			// The IDs come back as longs, all 41 of them, in the same order.
			Assert.Equal( aCOListIDs.Select( n => (long)n ), listCOListIDs );
		}

		[Fact]
		public void ACheckOutCheckedInBeforeTheNotifyServiceReadsItStillNamesTheLockedFile()
		{
			string strLocal = Start();
			// The watch is set before the check-out, as in the test above.
			_ci.SubscribeWatcher( "$/docs", VaultWatcherType.EmailWatcher );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), VaultCheckOutTypes.CheckOut, null ) ).Status );
			_ci.Refresh();
			// The revision is read right after the check-out, before the check-in changes it.
			int nCOListID = (int)_ci.TreeCache.CheckOutListRevision, nEventID;
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "v2\n" );
			// The check-in releases the check-out before the event is read.
			Assert.True( _ci.Commit( _ci.InternalChangeSet_GetItems( true ), "v2" ) );

			// the notify service reads the check-out's event only after the check-in
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			Assert.Equal( 0, store.AddNotificationEvent( (int)VaultTriggerEventType.CheckOutChange, new int[] { nCOListID }, VaultDateTime.Now, out nEventID ) );
			System.Collections.Generic.List<int> listSubscribers;
			Assert.Equal( 0, store.GetEventSubscribers( nEventID, -1, -1, out listSubscribers ) );
			Assert.Contains( 1, listSubscribers );
			VaultNotifyService.NotifySCCLockChange lc = new VaultNotifyService.NotifySCCLockChange( new VaultDateTime() );
			Assert.Equal( 0, store.GetNotificationItemDetails( (long)nCOListID, 0, false, int.MaxValue, ref lc ) );
			Assert.Equal( _rep.RepID, lc.RepID );
			// The details still name the file as locked, not as released.
			VaultNotifyService.NotifySCCLockChangeDetailItem item = Assert.Single( lc.SCCLockDetails );
			Assert.Equal( "$/docs/a.txt", item.RepositoryPath );
			Assert.Equal( (byte)VaultNotifyService.NotifySCCLockChangeDetailItem.ChangeType.ct_Locked, item.LockChangeType );
		}

		[Fact]
		public void TheNotifyServiceSeesWhichUsersMayUseARepository()
		{
			// the check before a check-out's in-client notification goes to a user
			Start();
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			// Sets the user's own NoAccess on the repository.
			Assert.Equal( 0, _adm.AddRepositoryAccess( _rep.RepID, user.UserID, false, VaultRepositoryAccess.NoAccess ) );
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			bool bAdmin, bUser;
			Assert.Equal( 0, store.CheckUserRepository( _rep.RepID, 1, out bAdmin ) );
			Assert.Equal( 0, store.CheckUserRepository( _rep.RepID, user.UserID, out bUser ) );
			// Both answers are put in one string, so a failure shows them together: the admin may
			// use the repository and the user may not.
			Assert.Equal( "True False", bAdmin + " " + bUser );
		}

		[Fact]
		public void TheUsersRepositoryListsAndTheNotifyCheckAnswerAsTheServersAccessCheck()
		{
			Start();
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			// The password is stored hashed with the login, so the user can log in with "secret"
			// below.
			user.Password = VaultUserCrypt.HashPassword( user.Login, "secret" );
			// The user is active for this test only; the finally block makes it inactive again.
			user.isActive = true;
			user.BelongToGroups = new VaultGroup[] { group };
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			// A second client core, with its own cache, that logs in as the user.
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "usercache" ) );
			string strAnswers = string.Empty;
			try
			{
				Assert.Equal( 0, _adm.EditUser( user ) );
				Assert.Equal( 0, ci.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), user.Login, "secret" ) );
				// the repository's default is Access: the user's own No Access; that with a group giving Access; only the group's No
				// Access; the user's own Access given back. Each: the server's check, the user's list, the admin's list, the notify check.
				foreach ( Action change in new Action[] {
					() => _adm.AddRepositoryAccess( _rep.RepID, user.UserID, false, VaultRepositoryAccess.NoAccess ),
					() => _adm.AddRepositoryAccess( _rep.RepID, group.GroupID, true, VaultRepositoryAccess.Access ),
					() => { _adm.RemoveRepositoryAccess( _rep.RepID, user.UserID, false ); _adm.AddRepositoryAccess( _rep.RepID, group.GroupID, true, VaultRepositoryAccess.NoAccess ); },
					() => _adm.AddRepositoryAccess( _rep.RepID, user.UserID, false, VaultRepositoryAccess.Access ) } )
				{
					// The changes build on each other: after the second change, both the user's
					// own NoAccess and the group's Access are in place.
					change();
					VaultUser[] users;
					VaultRepositoryInfo[] reps = null, userReps;
					bool bNotify;
					// The admin's list of those the repository lets in.
					Assert.Equal( 0, _adm.GetRepositoryUserAccessList( _rep.RepID, false, out users ) ); // those it lets in
					// The user's own repository list, read through the user's session.
					ci.ListRepositories( ref reps );
					Assert.Equal( 0, _adm.GetUserRepositoriesAccessList( user.UserID, out userReps ) );
					Assert.Equal( 0, store.CheckUserRepository( _rep.RepID, user.UserID, out bNotify ) );
					// Four answers per step, in this order: in the admin's access list, in the
					// user's own list, in the admin's list of the user's repositories (null counts
					// as empty), and the notify check.
					strAnswers += Array.Exists( users, u => u.UserID == user.UserID ) + " "
						+ Array.Exists( reps, r => r.RepID == _rep.RepID ) + " " + Array.Exists( userReps ?? new VaultRepositoryInfo[0], r => r.RepID == _rep.RepID ) + " " + bNotify + "; ";
				}
			}
			finally
			{
				// This runs even if an assertion failed, so the user does not stay active.
				user.isActive = false;
				_adm.EditUser( user );
			}
			// Only the fourth step lets the user in on all four views. Step 1, the user's own
			// NoAccess: all False. Step 2, the group's Access added: still False, so the user's
			// own entry wins. Step 3, the user's entry removed and the group set to NoAccess:
			// False. Step 4, the user's own Access: all True.
			Assert.Equal( "False False False False; False False False False; False False False False; True True True True; ", strAnswers );
		}

		/// <summary>Tools - Options, work item events page: the events and the project a user chooses are sent on OK and shown
		/// again when the dialog opens next (from the server's criteria).</summary>
		[Fact]
		public void OptionsSavesTheChosenWorkItemEventsAndProjectAndShowsThemAgain()
		{
			Start();
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			user.Password = VaultUserCrypt.HashPassword( user.Login, "secret" );
			user.isActive = true;
			user.BelongToGroups = new VaultGroup[] { group };
			// A GUI client, whose Options call shows the dialog that the timer answers.
			VaultClientPresentationLib.GUIClientInstance gci = new VaultClientPresentationLib.GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			gci.ClientInstance.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "usercache" ) );
			// Reads a private FormOptions field by name through reflection; the strings passed in
			// are the dialog's field names.
			Func<System.Windows.Forms.Form, string, object> field = ( f, strName ) => typeof( VaultClientPresentationLib.FormOptions ).GetField( strName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( f );
			string strSeen = null;
			// A Windows Forms timer ticks on the UI thread while the modal dialog runs its message
			// loop, here every 300 ms.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 300;
			timer.Tick += ( sender, e ) =>
			{
				foreach ( System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms )
				{
					// Checking strSeen == null makes the tick act once per opening; the test
					// resets it before opening the dialog again.
					if ( f is VaultClientPresentationLib.FormOptions && f.Visible && strSeen == null )
					{
						// what the page starts from; then Add item, Modify item and the Default Project (1) chosen, OK
						DevExpress.XtraTreeList.Nodes.TreeListNode node = ( (DevExpress.XtraTreeList.TreeList)field( f, "tlvNotifyWITProjects" ) ).Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().First( n => (int)n.Tag == 1 );
						// Records the state before any change: Add item, Delete item and project
						// 1's node, as three bools.
						strSeen = ( (System.Windows.Forms.CheckBox)field( f, "chkNotifyWITAddItem" ) ).Checked + " " + ( (System.Windows.Forms.CheckBox)field( f, "chkNotifyWITDeleteItem" ) ).Checked + " " + node.Checked;
						( (System.Windows.Forms.CheckBox)field( f, "chkNotifyWITAddItem" ) ).Checked = ( (System.Windows.Forms.CheckBox)field( f, "chkNotifyWITModifyItem" ) ).Checked = true;
						node.Checked = true;
						( (System.Windows.Forms.Button)field( f, "buttonOK" ) ).PerformClick();
						return;
					}
				}
			};
			// the user may read the Default Project (as the admin site's Project Access page gives it)
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection( "Server=127.0.0.1," + ( Environment.GetEnvironmentVariable( "SQLSERVER_PORT" ) ?? "1433" ) + ";Database=sgdragnet;User ID=sa;Password=x" );
			conn.Open();
			// Calls a project-access stored procedure for project 1, this user and join type "U".
			// The level is passed only when one is given, because the removal procedure takes
			// none.
			Action<string, string> access = ( strProc, strLevel ) =>
			{
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand( strProc, conn ) { CommandType = System.Data.CommandType.StoredProcedure };
				cmd.Parameters.AddWithValue( "@projid", 1 );
				cmd.Parameters.AddWithValue( "@xid", user.UserID );
				cmd.Parameters.AddWithValue( "@jointype", "U" );
				if ( strLevel != null )
					cmd.Parameters.AddWithValue( "@accesslevel", strLevel );
				cmd.ExecuteNonQuery();
			};
			// Gives "R" access to project 1; the finally block removes it again.
			access( "[sgdragnet].dbo.spaddprojectaccess", "R" );
			try
			{
				Assert.Equal( 0, _adm.EditUser( user ) );
				Assert.Equal( 0, gci.ClientInstance.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), user.Login, "secret" ) );
				// An active repository is set, because the options being saved are per repository.
				gci.ClientInstance.SetActiveRepositoryID( _rep.RepID, user.Login, _rep.UniqueRepID, true, true );
				timer.Start();
				// Options returns true once OK was clicked.
				Assert.True( gci.Options( VaultClientPresentationLib.FormOptions.OptionsOrigin.fromVaultInstance ) );
				// A new user starts with nothing chosen.
				Assert.Equal( "False False False", strSeen );
				NotificationCriteriaOptions nco;
				Assert.Equal( 0, gci.ClientInstance.Connection.GetNotificationCriteriaOptions( _rep.RepID, out nco ) );
				// The chosen events come back as one bit mask: AddWorkItem OR ModifyWorkItem.
				Assert.Equal( (uint)( VaultTriggerEventType.AddWorkItem | VaultTriggerEventType.ModifyWorkItem ), nco.WITEvents );
				Assert.Equal( 1, Assert.Single( nco.WITProjects ).ProjectID );
				// Reset so that the tick acts again on the second opening.
				strSeen = null;
				Assert.True( gci.Options( VaultClientPresentationLib.FormOptions.OptionsOrigin.fromVaultInstance ) );
				// Add item and project 1 come back checked, while Delete item, which was never
				// chosen, stays unchecked.
				Assert.Equal( "True False True", strSeen );
			}
			finally
			{
				// Stops the timer first, then undoes the user's activation and project access
				// before closing the connection.
				timer.Stop();
				user.isActive = false;
				_adm.EditUser( user );
				access( "[sgdragnet].dbo.spremoveprojectaccess", null );
				conn.Close();
			}
		}

		[Fact]
		public void ACheckOutOrALoginReachesTheUserWhoseCriteriaChooseIt()
		{
			Start();
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), VaultCheckOutTypes.CheckOut, null ) ).Status );
			_ci.Refresh();
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			int nEventID, nLoginEventID;
			// A check-out change event that names the current check-out list revision.
			Assert.Equal( 0, store.AddNotificationEvent( (int)VaultTriggerEventType.CheckOutChange, new int[] { (int)_ci.TreeCache.CheckOutListRevision }, VaultDateTime.Now, out nEventID ) );
			Assert.Equal( 0, store.AddNotificationEvent( (int)VaultTriggerEventType.login, 1L, VaultDateTime.Now, out nLoginEventID ) );
			System.Collections.Generic.List<int> listSubscribers;
			// Two criteria sets are tried in turn, each replacing the last: login with logout,
			// then CheckOutChange alone.
			foreach ( ulong nEvents in new ulong[] { VaultTriggerEventType.login | VaultTriggerEventType.logout, VaultTriggerEventType.CheckOutChange } )
			{
				UpdateNotificationCriteriaOptions unco = new UpdateNotificationCriteriaOptions();
				// The flag makes the server take SCCEvents; both string arrays are empty.
				unco.SCCCriteriaUpdated = true;
				unco.SCCEvents = nEvents;
				Assert.Equal( 0, _ci.Connection.SetUserOptionsAndNotificationCriteria( _rep.RepID, UserOptions.CATEGORY_CLIENT, new string[0], new string[0], unco ) );
				Assert.Equal( 0, store.GetEventSubscribers( nEventID, -1, -1, out listSubscribers ) );
				// On the first pass the admin is not a subscriber to the check-out event, and on
				// the second it is. No folder is watched, so only the criteria can bring the admin
				// in.
				Assert.Equal( nEvents == VaultTriggerEventType.CheckOutChange, listSubscribers.Contains( 1 ) ); // no folder watched in the new repository
				Assert.Equal( 0, store.GetEventSubscribers( nLoginEventID, -1, -1, out listSubscribers ) );
				// The reverse holds for the login event: True on the first pass and False on the
				// second.
				Assert.Equal( nEvents != VaultTriggerEventType.CheckOutChange, listSubscribers.Contains( 1 ) );
			}
			// the user who caused each event (the login e-mail names it): the admin (user 1)
			foreach ( int nID in new int[] { nEventID, nLoginEventID } )
			{
				string strUserName;
				VaultDateTime dtEvent;
				Assert.Equal( 0, store.GetNotificationEventDetails( nID, out strUserName, out dtEvent ) );
				// Both events were caused by the admin, whose name the store gives as
				// "Administrator".
				Assert.Equal( "Administrator", strUserName );
			}
		}

		/// <summary>The notify service's project subscribers of a work-item event: those of the event's item's project whose
		/// work-item criteria choose the event.</summary>
		[Fact]
		public void AWorkItemEventReachesTheProjectSubscribersWhoChoseIt()
		{
			Start();
			VaultUser user;
			VaultGroup group;
			AddUserAndGroup( out user, out group );
			user.Password = VaultUserCrypt.HashPassword( user.Login, "secret" );
			user.isActive = true;
			user.BelongToGroups = new VaultGroup[] { group };
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "usercache" ) );
			string strAnswers = string.Empty;
			try
			{
				Assert.Equal( 0, _adm.EditUser( user ) );
				Assert.Equal( 0, ci.Login( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), user.Login, "secret" ) );
				// the user chooses Add item in the Default Project (1)
				UpdateNotificationCriteriaOptions unco = new UpdateNotificationCriteriaOptions();
				// Both flags are set, so the server takes both the events and the project list.
				unco.WITEventCriteriaUpdated = unco.WITProjectsSubscribedItemsUpdated = true;
				unco.WITEvents = (uint)VaultTriggerEventType.AddWorkItem;
				// Subscribes to project 1 only, with the subscription enabled.
				unco.WITProjects = new WITProjectNotification[] { new WITProjectNotification { ProjectID = 1, Enabled = true, AssignmentCriteria = 1 } };
				Assert.Equal( 0, ci.Connection.SetUserOptionsAndNotificationCriteria( _rep.RepID, UserOptions.CATEGORY_CLIENT, new string[0], new string[0], unco ) );
				// the admin adds an item to each project (and to another one, made as the admin site makes it); the events as the
				// notify service records them (item events name the item)
				int nOther;
				// A second project, made through the stored procedure; its ID is read from the
				// output parameter.
				using ( System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection( "Server=127.0.0.1," + ( Environment.GetEnvironmentVariable( "SQLSERVER_PORT" ) ?? "1433" ) + ";Database=sgdragnet;User ID=sa;Password=x" ) )
				{
					conn.Open();
					System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand( "[sgdragnet].dbo.spaddproject", conn ) { CommandType = System.Data.CommandType.StoredProcedure };
					cmd.Parameters.AddWithValue( "@authuid", 1 );
					cmd.Parameters.AddWithValue( "@name", "e2e other " + Guid.NewGuid().ToString( "N" ) );
					cmd.Parameters.AddWithValue( "@description", "" );
					cmd.Parameters.AddWithValue( "@allowexternalsubmission", 0 );
					cmd.Parameters.AddWithValue( "@allowpublicitems", 0 );
					cmd.Parameters.Add( "@projectid", System.Data.SqlDbType.Int ).Direction = System.Data.ParameterDirection.Output;
					cmd.ExecuteNonQuery();
					nOther = (int)cmd.Parameters["@projectid"].Value;
				}
				// Project 1 first, then the other project; for each, an item is added and then
				// events of both kinds are raised on it.
				foreach ( int nProject in new int[] { 1, nOther } )
				{
					MantisLib.MantisItem mi = new MantisLib.MantisItem();
					mi.ProjectID = nProject;
					mi.Description = "e2e notify " + nProject;
					// The admin adds the item, and AddItem2 fills in mi.ID, which the events name.
					Assert.Equal( 0, _ci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );
					foreach ( ulong nEvent in new ulong[] { VaultTriggerEventType.AddWorkItem, VaultTriggerEventType.ModifyWorkItem } )
					{
						int nEventID;
						System.Collections.Generic.Dictionary<int, VaultNotifyService.NotifyProjectSubscription> subscribers;
						Assert.Equal( 0, store.AddNotificationEvent( (int)nEvent, (long)mi.ID, VaultDateTime.Now, out nEventID ) );
						Assert.Equal( 0, store.GetProjectSubscriptions( nEventID, -1, 0, out subscribers ) );
						// One bool per event: whether the user is among its project subscribers.
						strAnswers += subscribers.ContainsKey( user.UserID ) + " ";
					}
				}
			}
			finally
			{
				user.isActive = false;
				_adm.EditUser( user );
			}
			// Only the Add event in project 1 reaches the user: Modify was not chosen, and the
			// other project was not subscribed to.
			Assert.Equal( "True False False False ", strAnswers );
		}

		/// <summary>What the notify service reads of a work item's comment from the work-item database (the comment, its item
		/// and project) and whether a user may be told of the project's private items.</summary>
		[Fact]
		public void TheNotifyServiceReadsAWorkItemsCommentAndWhoMayBeToldOfIt()
		{
			Start();
			MantisLib.MantisItem mi = new MantisLib.MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e notify comment";
			Assert.Equal( 0, _ci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );
			MantisLib.MantisItemFullDetail full;
			Assert.Equal( 0, _ci.Connection.DragnetServiceInstance.ListItemFullDetails( mi.ID, out full ) );
			// The comment is added by modifying the item from source control, with the full
			// details just read.
			Assert.Equal( 0, _ci.Connection.DragnetServiceInstance.ModifyItemFromSCC( full, new MantisLib.MantisItemComment { ID = mi.ID, Content = "e2e comment told" } ) );
			// Read again, so that the new comment and its MsgID are in Comments.
			Assert.Equal( 0, _ci.Connection.DragnetServiceInstance.ListItemFullDetails( mi.ID, out full ) );
			VaultNotifyService.VaultNotifyServiceSQL store = NotifyStore();
			VaultNotifyService.NotifyWITComment comment = new VaultNotifyService.NotifyWITComment( (long)VaultTriggerEventType.AddWorkItemComment, new VaultDateTime() );
			// The last comment is the one just added.
			comment.MsgID = full.Comments.Cast<MantisLib.MantisItemComment>().Last().MsgID;
			bool bPublicOnly;
			// From the MsgID, the store fills in the item ID, project, description, message and
			// login.
			Assert.Equal( 0, store.GetNotificationItemDetails( 1, false, ref comment ) );
			Assert.Equal( 0, store.UserLimitedToPublicAccess( 1, 1, out bPublicOnly ) );
			// One string compares every field: project 1 is "Default Project", the comment's
			// author is admin, and bPublicOnly is False.
			Assert.Equal( mi.ID + " Default Project e2e notify comment: e2e comment told by admin False",
				comment.ItemID + " " + comment.Project + " " + comment.ItemDescription + ": " + comment.Msg + " by " + comment.UserLogin + " " + bPublicOnly );
		}

		[Fact]
		public void RenamingACheckedOutFileKeepsItCheckedOut()
		{
			Start();
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// The rename takes the file's ID, its old path and the new name only.
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, f.ID, "$/docs/a.txt", "b.txt" ) );
			Assert.True( _ci.Commit( items, "renamed" ) );
			// Refresh reloads the check-out list from the server.
			_ci.Refresh();
			VaultClientCheckOutItem co = _ci.TreeCache.CheckOuts.FindByID( f.ID );
			Assert.NotNull( co );
			// The check-out is kept, and its repository path now shows the new name.
			Assert.Equal( "$/docs/b.txt", Assert.Single( co.CheckOutUsers ).RepPath );
		}

		[Fact]
		public void ACheckInThatAlsoRenamesTheFileReleasesItsCheckOutOnce()
		{
			string strLocal = Start();
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			_ci.Refresh();
			// The revision before the commit; the changes below are asked for starting from it.
			long nRevision = _ci.TreeCache.CheckOutListRevision;
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "v2\n" );
			// The pending check-in and a rename of the same file go into one commit.
			ChangeSetItemColl items = _ci.InternalChangeSet_GetItems( true );
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, f.ID, "$/docs/a.txt", "b.txt" ) );
			Assert.True( _ci.Commit( items, "checked in and renamed" ) );
			// each release is a check-out list change of its own, and the notify service mails each
			VaultDateTime dtLock = VaultDateTime.Now;
			bool bRefresh;
			VaultCheckOutItem[] cos;
			VaultCheckOutRelease[] released;
			// nRevision and dtLock go in as the starting point.
			Assert.Equal( 0, _ci.Connection.GetCheckOutListChanges( _rep.RepID, ref nRevision, ref dtLock, out bRefresh, out cos, out released ) );
			// Exactly one release for the file, not one for each of the commit's items.
			Assert.Single( released, r => r.FileID == f.ID );
		}

		[Fact]
		public void AFileCheckedInAndRenamedInOneCommitCanBeCheckedInAgain()
		{
			string strLocal = Start();
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "v2\n" );
			ChangeSetItemColl items = _ci.InternalChangeSet_GetItems( true );
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, f.ID, "$/docs/a.txt", "b.txt" ) );
			Assert.True( _ci.Commit( items, "checked in and renamed" ) );
			// The file is found under its new name after the commit.
			f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			// The local copy now has the new name in the same folder, so the new content is
			// written there.
			File.WriteAllText( Path.Combine( Path.GetDirectoryName( strLocal ), "b.txt" ), "v3\n" );
			// A second check-in of the renamed file succeeds.
			Assert.True( _ci.Commit( _ci.InternalChangeSet_GetItems( true ), "v3" ) );
		}

		[Fact]
		public void ASharedFileEditedAtThePlaceTheTreeListsSecondGetsANewVersion()
		{
			string strLocal = Start();
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Sharing a.txt into $ gives the file a second place, $/a.txt.
			items.Add( new ChangeSetItem_Share( VaultDateTime.Now, null, null, _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ID, "$/docs/a.txt", "$" ) );
			Assert.True( _ci.Commit( items, "shared" ) );
			// the tree finds the share's place in $ itself ($/a.txt) before the one checked out here
			_ci.TreeCache.SetWorkingFolder( "$", Path.Combine( _strDir, "root" ) );
			CheckIn( strLocal, "v2\n" );
			// Getting the other place after the check-in gives the new content, so both places
			// share one version.
			_ci.Get( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" ), true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null );
			Assert.Equal( "v2\n", File.ReadAllText( Path.Combine( _strDir, "root", "a.txt" ) ) );
		}

		[Fact]
		public void ASharedFileCommittedKeepingItCheckedOutStaysCheckedOutAtItsPlace()
		{
			string strLocal = Start();
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Share( VaultDateTime.Now, null, null, _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ID, "$/docs/a.txt", "$" ) );
			Assert.True( _ci.Commit( items, "shared" ) );
			// the tree finds the share's place in $ itself ($/a.txt) before the one checked out here
			_ci.TreeCache.SetWorkingFolder( "$", Path.Combine( _strDir, "root" ) );
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "v2\n" );
			long nRevision = 0;
			// This Commit overload takes two flags and a revision by ref; with these values the
			// check-out is kept.
			Assert.True( _ci.Commit( _ci.InternalChangeSet_GetItems( true ), "v2\n", true, false, ref nRevision ) );
			// The check-out stays at the $/docs place, strLocal, and not at $/a.txt under root.
			Assert.Equal( strLocal, Assert.Single( _ci.TreeCache.CheckOuts.FindByID( f.ID ).CheckOutUsers ).LocalPath );
			// The file is left writable, so the next write needs no change to its attributes.
			Assert.Equal( (FileAttributes)0, File.GetAttributes( strLocal ) & FileAttributes.ReadOnly );
			File.WriteAllText( strLocal, "v3\n" );
			Assert.True( _ci.Commit( _ci.InternalChangeSet_GetItems( true ), "v3\n" ) );
			// Version 3 is made up as 1 from the add and 2 and 3 from the two check-ins; the share
			// adds no version.
			Assert.Equal( 3, _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).Version );
		}

		[Fact]
		public void ASharedFileCheckedInAndRenamedKeepingItCheckedOutIsRenamedOnDiskAndStaysCheckedOut()
		{
			string strLocal = Start();
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Share( VaultDateTime.Now, null, null, _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).ID, "$/docs/a.txt", "$" ) );
			Assert.True( _ci.Commit( items, "shared" ) );
			_ci.TreeCache.SetWorkingFolder( "$", Path.Combine( _strDir, "root" ) );
			// $/a.txt is got into root, so both places have a local copy.
			_ci.Get( _ci.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" ), true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null );
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "v2\n" );
			items = _ci.InternalChangeSet_GetItems( true );
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, f.ID, "$/docs/a.txt", "b.txt" ) );
			long nRevision = 0;
			// Committed with the check-out kept, with the rename in the same change set.
			Assert.True( _ci.Commit( items, "checked in and renamed", true, false, ref nRevision ) );
			// The renamed file's path: b.txt, next to the old copy.
			string strNew = Path.Combine( Path.GetDirectoryName( strLocal ), "b.txt" );
			Assert.Equal( "v2\n", File.ReadAllText( strNew ) );
			// The check-out follows the file to its new local path.
			Assert.Equal( strNew, Assert.Single( _ci.TreeCache.CheckOuts.FindByID( f.ID ).CheckOutUsers ).LocalPath );
		}

		[Fact]
		public void EmailOptionsKeepEveryOption()
		{
			Start();
			// Passing true asks for diffs to be included.
			Assert.Equal( 0, _ci.Connection.SetUserEmailOptions( "watcher@example.invalid", true ) );
			string strAddress = null;
			bool bIncludeDiffs = false;
			// Both values come back through ref.
			Assert.Equal( 0, _ci.Connection.GetUserEmailOptions( ref strAddress, ref bIncludeDiffs ) );
			Assert.Equal( "watcher@example.invalid", strAddress );
			Assert.True( bIncludeDiffs );
		}

		[Fact]
		public void EveryRepositoryCarriesItsUniqueID()
		{
			Start();
			// A second repository, so there are at least two IDs to compare.
			Assert.Equal( 0, _adm.AddRepository( "e2ead2" + DateTime.Now.Ticks, false ) );
			VaultRepositoryInfo[] reps = null;
			_ci.ListRepositories( ref reps );
			Assert.True( reps.Length >= 2 );
			// new Guid throws on a string that isn't a GUID, so each repository's ID must parse.
			Assert.All( reps, r => new Guid( r.UniqueRepID ) );
			// No two repositories share an ID.
			Assert.Equal( reps.Length, reps.Select( r => r.UniqueRepID ).Distinct().Count() );
		}

		[Fact]
		public void RepositoryOptionsSentWithoutTheKeywordListKeepIt()
		{
			Start();
			VaultRepositoryOptions vro = _ci.RefreshRepositoryOptions();
			// One keyword file, for the txt extension.
			vro.KeywordExpansionInfo = new KeywordFile[] { new KeywordFile( "txt", "#", string.Empty ) };
			Assert.Equal( 0, _adm.SetRepositoryOptions( vro ) );
			// an admin tool that does not carry the list
			vro.KeywordExpansionInfo = null;
			vro.CheckInCommentReq = true;
			Assert.Equal( 0, _adm.SetRepositoryOptions( vro ) );
			// The list set first is still there, with its one txt entry.
			Assert.Equal( "txt", Assert.Single( _ci.RefreshRepositoryOptions().KeywordExpansionInfo ).Extension );
		}

		[Fact]
		public void ErrorTextSaysWhatItsCodeMeans()
		{
			Start();
			// An empty callback URL makes the server refuse the registration.
			SoapException e = Assert.Throws<SoapException>( () => _adm.RegisterPluginNotification( string.Empty, "e2e", new ulong[] { 8 } ) );
			Assert.Contains( "1208 : The request could not be made: a label query could not be created, or a plugin's URL", e.Message );
			VaultUser[] users;
			// int.MaxValue is used as the ID of a repository that does not exist.
			e = Assert.Throws<SoapException>( () => _adm.GetRepositoryUserAccessList( int.MaxValue, false, out users ) );
			Assert.Contains( "1110 : The repository does not exist.", e.Message );
			// the client core's choice of a repository that is not there
			Assert.Contains( "1110 : The repository does not exist.", Assert.ThrowsAny<Exception>( () => _ci.SetActiveRepositoryID( int.MaxValue, "admin", Guid.NewGuid().ToString(), true, true ) ).Message );
		}

		[Fact]
		public void AnAdminStatusCodeHasItsText()
		{
			Start();
			// A login that contains a slash is not valid.
			VaultUser user = new VaultUser( 0, "bad/login", "bad", "secret", string.Empty, string.Empty, false, 1, 0, new VaultFolderRightsItem[0], new VaultGroup[0],
				UserAuthType.AuthVault, string.Empty, VaultUserType.FullClientUser );
			SoapException e = Assert.Throws<SoapException>( () => _adm.AddUser( ref user ) );
			Assert.Contains( "1664 : The user account is not valid", e.Message );
		}

		[Fact]
		public void UnshelveChecksLengthAndCRC()
		{
			string strLocal = Start();
			VaultClientFile f = _ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( _ci.CheckOut( f, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, "shelved\n" );
			// The edited a.txt is shelved under the name e2ead.
			_ci.Shelve( "e2ead", null, _ci.InternalChangeSet_GetItems( true ), false );
			ShelvesetSummary[] summaries = null;
			Assert.Equal( 0, _ci.Connection.GetShelvesetList( -1, _rep.RepID, ref summaries ) );
			ShelvesetDetails ss = null;
			// The repository is new, so its first summary is the shelveset made above.
			Assert.Equal( 0, _ci.Connection.GetShelvesetDetails( summaries[0].CreatorId, _rep.RepID, "e2ead", ref ss ) );
			ShelvesetItem si = Assert.Single( ss.Items );
			// The shelveset records a nonzero length and CRC for the item.
			Assert.True( si.FileLength > 0 && si.FileCRC != 0 );

			// The working copy is changed, so the unshelve has to overwrite it.
			File.WriteAllText( strLocal, "changed since\n" );
			UnshelveItem ui = Assert.Single( _ci.AnalyzeItemsForUnshelve( null, ss.Items, false ) );
			// OverWrite puts the shelved content back.
			_ci.Unshelve( ui, true, MakeWritableType.FileGetReadWrite, SetFileTimeType.Current, MergeType.OverWrite );
			Assert.Equal( "shelved\n", File.ReadAllText( strLocal ) );
			// Makes the CRC one off from the shelved content.
			si.FileCRC++;
			// The mismatch makes the unshelve throw, which shows that the CRC is checked.
			Assert.Throws<GetLatestVersionFailedException>( () => _ci.Unshelve( ui, true, MakeWritableType.FileGetReadWrite, SetFileTimeType.Current, MergeType.OverWrite ) );
		}
	}
}
