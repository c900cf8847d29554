/*
 * Drives the GUI client's main window, its worker thread, its dialogs and its explorer controls
 * against a live server at VAULT_E2E_URL, and checks what each shows or does after logins, commits
 * and option changes. Most tests start with LoginWithRepository, which logs in as admin, makes a
 * new repository through the AdminProxy call in AddRepository, and commits $/docs/a.txt, so each
 * test begins with one folder holding one file. A modal dialog blocks the call that shows it, so
 * tests answer dialogs from Windows Forms timers whose Tick handlers scan Application.OpenForms
 * and set a DialogResult or click a button. Private fields and protected methods of the forms are
 * reached through reflection. Each test's files live under its own temporary directory, which
 * Dispose removes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultGUIClient;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The GUI client's main window after a login to the server (VAULT_E2E_URL): its toolbar and
	/// menus for a folder, File > Disconnect, and the repository explorer after a commit.
	/// </summary>
	public class MainWindowStateTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so the GUID gives each test its
		/// own caches, working folders and source files under this root.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "mainwnd-" + Guid.NewGuid().ToString( "N" ) );

		/// <summary>
		/// Runs after each test; a failed delete is swallowed, so leftover temporary files never
		/// fail a test.
		/// </summary>
		public void Dispose()
		{
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>
		/// The admin service proxy extended with one SOAP call, AddRepository, sent as a
		/// document/literal wrapped request.
		/// </summary>
		class AdminProxy : VaultClientNetLib.ClientService.VaultAdminService
		{
			/// <summary>
			/// Used both in the SOAP action and as the request and response namespace, which must
			/// all match what the server declares.
			/// </summary>
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// Names the VaultAuthValue member, so the token placed there after the admin Login
			/// goes out as a SOAP header with this call.
			/// </summary>
			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				// Invoke returns the response's values; the first is the status code, where 0
				// means the repository was made, as the callers assert.
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		/// <summary>Logs ci in as admin and makes a new repository, with $/docs/a.txt, its active one; returns its name.</summary>
		string LoginWithRepository( ClientInstance ci )
		{
			// An unset or empty VAULT_E2E_URL fails the test here with that message, before any
			// connection is tried.
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			// Each call gets a fresh GUID folder for its cache, so a second login in the same test
			// does not share a client cache with the first.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, Guid.NewGuid().ToString( "N" ) ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
			// DateTime.Now.Ticks makes the repository name different on every run, so runs against
			// the same server never collide on a name.
			string strRepName = "mw" + DateTime.Now.Ticks;
			// Through the admin service; the client then reads the repository list back, because
			// SetActiveRepositoryID needs the IDs the server gave it.
			AddRepository( ci, strRepName );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			// Array.Find returns null when no repository has the name, and the next line would
			// then throw a NullReferenceException.
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			// From here ci.TreeCache.Repository refers to the new repository, which the commit
			// below and every caller rely on.
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// The field only names the root; this is where it is first created.
			Directory.CreateDirectory( _strDir );
			string strFile = Path.Combine( _strDir, "a.txt" );
			// This "a\n" is the file's first version; later tests compare a fetched version 1
			// against it and use this source file as a working copy.
			File.WriteAllText( strFile, "a\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// The folder item is listed before the file placed in it, and both go into one change
			// set.
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strFile, "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "docs" ) );
			return strRepName;
		}

		/// <summary>Makes the empty repository strRepName through the admin service of ci's server.</summary>
		static void AddRepository( ClientInstance ci, string strRepName )
		{
			// Defaults to "admin" when the variable is unset, the same default LoginWithRepository
			// uses for the client login.
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			AdminProxy adm = new AdminProxy();
			// Points the proxy at the same server the client is logged in to.
			adm.Url = ci.Connection.AdminService.Url;
			// Gives the proxy a cookie store, so cookies the server sets during Login are sent
			// with AddRepository.
			adm.CookieContainer = new System.Net.CookieContainer();
			string strToken = string.Empty;
			// The admin Login hands back its session token through the ref parameter; status 0
			// means it succeeded.
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			// The header value the SoapHeader attribute names; AddRepository is sent with this
			// token.
			adm.VaultAuthValue.Token = strToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
		}

		/// <summary>
		/// Depth-first search of the control tree for the toolbar button whose Tag equals cmd;
		/// returns the first match or null, and a null makes the caller's .Enabled throw.
		/// </summary>
		static ToolBarButton Button( Control parent, VaultGUIClientCommand cmd )
		{
			foreach ( Control c in parent.Controls )
			{
				if ( c is ToolBar )
				{
					foreach ( ToolBarButton b in ( (ToolBar)c ).Buttons )
						if ( cmd.Equals( b.Tag ) )
							return b;
				}
				// Searches every child, toolbars included, so buttons on toolbars nested in panels
				// are found too.
				ToolBarButton found = Button( c, cmd );
				if ( found != null )
					return found;
			}
			return null;
		}

		/// <summary>The status bar's text: the last status message.</summary>
		class StatusText
		{
			/// <summary>
			/// Keeps only the latest message; it stays null until one arrives, which
			/// TimedRefreshOfTheOptionsRunsOnTheWorkerThread uses as its signal.
			/// </summary>
			public string Last;

			/// <summary>
			/// Called by the event engine for each StatusMessageEvent once the object is registered
			/// with addListener for that type.
			/// </summary>
			public void HandleEvent( StatusMessageEvent e )
			{
				Last = e.Message;
			}
		}

		[Fact]
		public void RefusedLoginLeavesTheStatusBarReady()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			// No owner form is passed, so nothing here needs a window.
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			StatusText status = new StatusText();
			// Registered before the login, so every status message the login sends is seen and the
			// last one is kept.
			gci.ClientInstance.EventEngine.addListener( status, typeof( StatusMessageEvent ) );
			gci.BeginQueueingErrorMessages();
			// A user name made unique by the clock cannot exist on the server, so the login must
			// be refused.
			Assert.False( gci.LoginAndChooseRepository( strURL, "nouser" + DateTime.Now.Ticks, "x", null ) );
			// The expected text comes from the same resource the status bar uses, so the check
			// holds in any language the resources provide.
			Assert.Equal( VaultClientOperationsLib.Resources.StatusBarMessages.GetString( "Ready" ), status.Last );
		}

		[Fact]
		public void ToolbarOffersTheFolderCommandsOnceLoggedIn()
		{
			FormSplash splash = null;
			// FormMain takes the splash form by ref; null here, so no splash is shown.
			using ( FormMain form = new FormMain( ref splash ) )
			{
				form.Show();
				// The window's worker is held in a private field, so reflection reads it to reach
				// its GUIClientInstance.
				GUIClientThread thread = (GUIClientThread)typeof( FormMain ).GetField( "_clientThreadClass", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form );
				// Logs in directly on the worker's client instance, with no login dialog shown.
				LoginWithRepository( thread.GUIClientInstance.ClientInstance );
				Assert.Equal( ConnectionStateType.LoggedIn, thread.GUIClientInstance.ClientInstance.ConnectionStateType );
				// the repository's root is selected, as after choosing the repository
				thread.GUIClientInstance.PopulateRepositoryExplorer();
				// Lets the window handle the messages the population queued before the toolbar's
				// state is read.
				Application.DoEvents();
				// With the root selected, the folder commands are enabled and View, a file
				// command, is not.
				Assert.True( Button( form, VaultGUIClientCommand.CreateFolder ).Enabled );
				Assert.True( Button( form, VaultGUIClientCommand.GetLatestVersion ).Enabled );
				Assert.False( Button( form, VaultGUIClientCommand.View ).Enabled );
				// Logs out before the using block disposes the window.
				thread.GUIClientInstance.ClientInstance.Logout();
			}
		}

		[Fact]
		public void MenusOfAFolderHoldItsCommandsAndDisconnect()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			LoginWithRepository( gci.ClientInstance );
			// Each item's Tag holds its command; AreCommandsEnabled is then expected to set each
			// item's Visible and Enabled from that command.
			ContextMenu menu = new ContextMenu();
			foreach ( VaultGUIClientCommand cmd in new VaultGUIClientCommand[] { VaultGUIClientCommand.DisconnectFromServer,
				VaultGUIClientCommand.CreateFolder, VaultGUIClientCommand.Delete, VaultGUIClientCommand.View } )
			{
				menu.MenuItems.Add( new MenuItem( cmd.ToString() ) { Tag = cmd } );
			}
			// Stands in for what the explorer reports when a folder is selected in its tree, here
			// the repository root.
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			sel.SelectionState = RepositoryExplorer.SelectionStateType.Folder;
			sel.SelectedFolder = gci.ClientInstance.TreeCache.Repository.Root;
			// Updates Visible and Enabled of all four items for the root.
			gci.AreCommandsEnabled( menu.MenuItems, sel );
			Assert.True( menu.MenuItems[0].Visible && menu.MenuItems[0].Enabled );
			Assert.True( menu.MenuItems[1].Visible && menu.MenuItems[1].Enabled );
			// the root can't be deleted; View is for files
			Assert.True( menu.MenuItems[2].Visible && !menu.MenuItems[2].Enabled );
			Assert.False( menu.MenuItems[3].Visible );
			// $/docs is not the root, so Delete becomes enabled for it.
			sel.SelectedFolder = gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			gci.AreCommandsEnabled( menu.MenuItems, sel );
			Assert.True( menu.MenuItems[2].Enabled );
			gci.ClientInstance.Logout();
		}

		[Fact]
		public void DatesFollowTheCustomLocaleOfTheOptions()
		{
			FormSplash splash = null;
			using ( FormMain form = new FormMain( ref splash ) )
			{
				form.Show();
				GUIClientThread thread = (GUIClientThread)typeof( FormMain ).GetField( "_clientThreadClass", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form );
				UserOptions uo = thread.GUIClientInstance.ClientInstance.UserOptions;
				// Turns the default locale off and picks a custom one; the event makes the client
				// apply it to the current thread.
				uo.SetBool( "UseDefaultLocale", false );
				uo.SetString( "CustomLocale", "de-DE" );
				thread.GUIClientInstance.EventEngine.fireEvent( new UserOptionsChangedEvent() );
				// DateTime.ToString with no format uses the thread's current culture, so this
				// captures the date as the custom locale formats it.
				string strDate = new DateTime( 2026, 12, 31 ).ToString();
				// Switches back before asserting, so a failed assert does not leave this thread's
				// culture German for later tests.
				uo.SetBool( "UseDefaultLocale", true );
				thread.GUIClientInstance.EventEngine.fireEvent( new UserOptionsChangedEvent() );
				// The German general format: day.month.year and a 24-hour time.
				Assert.Equal( "31.12.2026 00:00:00", strDate );
				// After the switch back the same date formats differently, which holds as long as
				// the default culture is not German.
				Assert.NotEqual( strDate, new DateTime( 2026, 12, 31 ).ToString() );
			}
		}

		[Fact]
		public void ClosingWhileConnectedLogsOutWithoutWaitingOnTheWindow()
		{
			FormSplash splash = null;
			// No using block: Close on a shown, non-modal form also disposes it.
			FormMain form = new FormMain( ref splash );
			form.Show();
			GUIClientThread thread = (GUIClientThread)typeof( FormMain ).GetField( "_clientThreadClass", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form );
			ClientInstance ci = thread.GUIClientInstance.ClientInstance;
			LoginWithRepository( ci );
			// Taken just before the close, to measure how long the close blocks.
			DateTime dtStart = DateTime.Now;
			// File > Exit: the worker's disconnect hands its events to this (the window's) thread
			form.Close();
			// A close that waited for an event until it timed out would take at least
			// BaseEvent.WAIT_TIMEOUT_MS, so staying under that limit shows no wait timed out.
			Assert.True( ( DateTime.Now - dtStart ).TotalMilliseconds < BaseEvent.WAIT_TIMEOUT_MS, "closing waited out an event" );
			// The close still logged the client out.
			Assert.Equal( ConnectionStateType.Disconnected, ci.ConnectionStateType );
		}

		[Fact]
		public void DisconnectCommandLogsOutOnTheWorkerThread()
		{
			Thread thread;
			GUIClientThread threadClass;
			// Makes the worker thread and its command object with no owner form; the thread does
			// not run until Start.
			Assert.True( GUIClientThread.CreateThreadInstance( null, VaultConnection.AccessLevelType.Normal, out thread, out threadClass ) );
			thread.Start();
			LoginWithRepository( threadClass.GUIClientInstance.ClientInstance );
			// The command ID ties BeginCommand to the GetCommandResult that reads its outcome.
			long nCmd = threadClass.MakeNewCommandID();
			threadClass.BeginCommand( new GUIClientThreadCommand( nCmd, GUIClientThreadCommandType.Disconnect, true ) );
			// The result read for this command ID must be true, and the client must then be
			// disconnected.
			Assert.True( threadClass.GetCommandResult( nCmd, true ) );
			Assert.Equal( ConnectionStateType.Disconnected, threadClass.GUIClientInstance.ClientInstance.ConnectionStateType );
			// Ends the worker; no result is read for this command.
			threadClass.BeginCommand( new GUIClientThreadCommand( threadClass.MakeNewCommandID(), GUIClientThreadCommandType.Shutdown, false ) );
		}

		/// <summary>
		/// A worker thread for owner, logged in with a repository, runs Tools > Options while this (the owner's)
		/// thread pumps its loop; answer gets the dialog, in this thread, each time it is seen shown. Returns the worker.
		/// </summary>
		GUIClientThread RunOptionsCommand( Form owner, Action<Form> answer )
		{
			Thread thread;
			GUIClientThread threadClass;
			// Passing the owner is what lets the worker show its dialog in the owner's thread.
			Assert.True( GUIClientThread.CreateThreadInstance( owner, VaultConnection.AccessLevelType.Normal, out thread, out threadClass ) );
			thread.Start();
			LoginWithRepository( threadClass.GUIClientInstance.ClientInstance );
			// The using block disposes the timer when the wait ends, so it stops answering dialogs
			// after this method returns.
			using ( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
			{
				// ticks in this thread's loops, the dialog's own included; the dialog's messages go to the thread running it
				timer.Interval = 100;
				// Runs in whichever loop this thread is pumping, including a modal dialog's loop;
				// it may answer the same dialog on several ticks until it closes.
				timer.Tick += delegate
				{
					foreach ( Form f in Application.OpenForms )
						if ( f is FormOptions && f.Visible && f.IsHandleCreated )
							answer( f );
				};
				timer.Start();
				long nCmd = threadClass.MakeNewCommandID();
				threadClass.BeginCommand( new GUIClientThreadCommand( nCmd, GUIClientThreadCommandType.Options, true ) );
				// Waits for the result on a thread-pool thread, keeping this thread free to pump
				// messages; blocking here would stop the dialog shown in this thread from ever
				// running.
				IAsyncResult ar = new Func<long, bool, bool>( threadClass.GetCommandResult ).BeginInvoke( nCmd, true, null, null );
				// Pumps this thread's loop every 20 ms until the command finishes or 30 seconds
				// pass; on a timeout it returns anyway and the caller's asserts report.
				for ( DateTime dtEnd = DateTime.Now.AddSeconds( 30 ); !ar.IsCompleted && DateTime.Now < dtEnd; Thread.Sleep( 20 ) )
					Application.DoEvents();
			}
			return threadClass;
		}

		[Fact]
		public void OptionsCommandShowsItsDialogOnTheOwnersThread()
		{
			// Tools > Options from the worker: the dialog must run in the loop of the owner's thread (this one)
			Form owner = new Form();
			// Shown so the owner has a window handle for the worker to marshal calls through.
			owner.Show();
			Thread threadDialog = null;
			bool bAnswered = false;
			GUIClientThread threadClass = RunOptionsCommand( owner, delegate( Form dialog )
			{
				// Later ticks can see the dialog again before it closes, so only the first answers
				// it.
				if ( !bAnswered )
				{
					bAnswered = true;
					// Runs on the dialog's thread: records that thread and sets Cancel, which
					// closes the modal dialog.
					dialog.BeginInvoke( new MethodInvoker( delegate { threadDialog = Thread.CurrentThread; dialog.DialogResult = DialogResult.Cancel; } ) );
				}
			} );
			// Stops the worker before the owner is disposed.
			threadClass.BeginCommand( new GUIClientThreadCommand( threadClass.MakeNewCommandID(), GUIClientThreadCommandType.Shutdown, false ) );
			owner.Dispose();
			// The thread the dialog ran on must be this test's thread, the owner's.
			Assert.True( threadDialog == Thread.CurrentThread, "the Options dialog did not run on the owner's thread" );
		}

		[Fact]
		public void TimedRefreshOfTheOptionsRunsOnTheWorkerThread()
		{
			// OK in Tools > Options (run by the worker) starts the General page's timed refresh; its timer must tick in the owner's loop
			Form owner = new Form();
			owner.Show();
			// Clicks the dialog's accept button, OK, on the dialog's own thread, which applies the
			// options.
			GUIClientThread threadClass = RunOptionsCommand( owner, dialog => dialog.BeginInvoke( new MethodInvoker( dialog.AcceptButton.PerformClick ) ) );
			// The private timer must exist once OK is applied.
			System.Windows.Forms.Timer refresh = (System.Windows.Forms.Timer)typeof( GUIClientInstance ).GetField( "_autoRefreshTimer", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( threadClass.GUIClientInstance );
			Assert.NotNull( refresh );
			// Shortened so the test does not wait out the configured refresh interval.
			refresh.Interval = 100;
			StatusText status = new StatusText();
			// Any status message the refresh sends sets status.Last.
			threadClass.GUIClientInstance.ClientInstance.EventEngine.addListener( status, typeof( StatusMessageEvent ) );
			// Pumps this thread's loop, where a Windows Forms timer's ticks are delivered, for up
			// to 5 seconds until a status message arrives.
			for ( DateTime dtEnd = DateTime.Now.AddSeconds( 5 ); status.Last == null && DateTime.Now < dtEnd; Thread.Sleep( 20 ) )
				Application.DoEvents();
			// Stops the worker even when no refresh ran, before the assert can fail.
			threadClass.BeginCommand( new GUIClientThreadCommand( threadClass.MakeNewCommandID(), GUIClientThreadCommandType.Shutdown, false ) );
			owner.Dispose();
			Assert.True( status.Last != null, "the timed refresh never ran" );
		}

		[Fact]
		public void LoginStartsTheTimedRefreshOfTheOptions()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			// Clicks the accept button of the repository chooser, taking whichever repository it
			// offers first.
			using ( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
			{
				// takes the repository the chooser offers first
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach ( Form f in Application.OpenForms )
						if ( f is FormChooseRepository && f.Visible && f.IsHandleCreated )
							f.BeginInvoke( new MethodInvoker( f.AcceptButton.PerformClick ) );
				};
				timer.Start();
				// Blocks while the chooser is shown modally; the timer ticks in the chooser's loop
				// and closes it.
				Assert.True( gci.LoginAndChooseRepository( strURL, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", null ) );
			}
			// After a login through the chooser, the private refresh timer exists.
			Assert.NotNull( typeof( GUIClientInstance ).GetField( "_autoRefreshTimer", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( gci ) );
			gci.ClientInstance.Logout();
		}

		[Fact]
		public void ExplorerShowsADeleteAndANewFolderAtOnce()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			// The explorer stays tied to gci until DestroyManagedViewControl, which is how it
			// hears the commit below.
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );
			Assert.Single( explorer.FileList.Items );

			VaultClientFile file = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Deletes a.txt and creates $/docs/sub in the same change set, so one refresh must
			// show both.
			items.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, string.Empty, string.Empty, file.ID, file.FullPath ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs/sub" ) );
			Assert.True( ci.Commit( items ) );

			// Checked right after the commit with no manual refresh: the deleted file is gone from
			// the list.
			Assert.Empty( explorer.FileList.Items );
			Assert.True( explorer.SelectFolder( "$/docs/sub" ) );
			// Under $/docs there is exactly one node, so the new folder is listed and listed once.
			Assert.Single( explorer.FolderTree.SelectedNode.Parent.Nodes );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>Tools > Options, Cache Location, Reset repository cache: the Clear Client Cache dialog clears the baselines chosen there, and a Get makes them again.</summary>
		[Fact]
		public void ResetRepositoryCacheClearsTheChosenBaselinesAndAGetMakesThemAgain()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			// Kept so the same repository can be made active again after the cache reset.
			int nRepID = ci.ActiveRepositoryID;
			string strUniqueRepID = ci.ActiveUniqueRepID;
			TreeCache tc = ci.TreeCache;
			tc.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "work" ), false, true );
			ci.Get( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ), true, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.SkipFileIfModified, null );
			// The baselines live in the hidden folder under the local storage path; the get above
			// made it.
			string strBaselines = Path.Combine( tc.LocalStoragePath, WorkingFolder.HiddenFolderName );
			Assert.True( Directory.Exists( strBaselines ) );
			using ( FormOptions form = new FormOptions( gci, new UserOptions( null ) ) )
			using ( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
			{
				// the dialog: Baseline Files, OK; its question: Yes
				timer.Interval = 100;
				// Each tick answers at most one dialog and returns.
				timer.Tick += delegate
				{
					foreach ( Form f in Application.OpenForms )
					{
						// Matched first because the clear-cache dialog is itself modal; it ticks
						// the baseline box and clicks OK.
						if ( f is FormClearClientCacheMembers && f.Visible )
						{
							( (CheckBox)f.Controls.Find( "chkBaselineFiles", true )[0] ).Checked = true;
							f.BeginInvoke( new MethodInvoker( ( (Button)f.Controls.Find( "btnOK", true )[0] ).PerformClick ) );
							return;
						}
						// Any other modal dialog, here the clear dialog's question, is answered
						// Yes.
						if ( f.Modal && f.Visible && !( f is FormClearClientCacheMembers ) )
						{
							f.DialogResult = DialogResult.Yes;
							return;
						}
					}
				};
				timer.Start();
				form.Show();
				TreeView tree = (TreeView)form.Controls.Find( "treeViewOptions", true )[0];
				// Reached by position: the first child of the tree's fourth top node, the page
				// holding the reset button.
				tree.SelectedNode = tree.Nodes[3].Nodes[0];
				( (Button)form.Controls.Find( "buttonResetRepositoryCache", true )[0] ).PerformClick();
			}
			// The chosen baselines are gone.
			Assert.False( Directory.Exists( strBaselines ) );
			// The cache files not chosen, the repository tree and the working folder assignments,
			// are kept.
			Assert.True( File.Exists( tc.CacheMember_Repository_Filename ) && File.Exists( tc.CacheMember_WorkingFolderAssignments_Filename ) );

			// Makes the repository active again so its tree is read anew after the reset.
			ci.SetActiveRepositoryID( nRepID, "admin", strUniqueRepID, true, true );
			VaultClientFile file = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			ci.Get( file, false, MakeWritableType.Off, SetFileTimeType.Current, MergeType.SkipFileIfModified, null );
			// The get makes the baseline again, so the working folder manages the file once more.
			Assert.True( ci.GetWorkingFolder( file ).HasManagedFile( file ) );
			ci.Logout();
		}

		/// <summary>Set Working Folder (its dialog given a path) shows the files' statuses at once: Missing, nothing got yet.</summary>
		[Fact]
		public void ExplorerShowsTheStatusesOfANewWorkingFolderAtOnce()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );
			// Not disposed by a using block; the finally stops it whatever SetWorkingFolder does.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 300;
			timer.Tick += ( sender, e ) =>
			{
				foreach ( Form form in Application.OpenForms )
				{
					if ( form is FormSetWorkingFolder && form.Visible )
					{
						// Fills the dialog's path with a folder that does not exist yet and
						// accepts it.
						FindTextBox( form ).Text = Path.Combine( _strDir, "work" );
						form.DialogResult = DialogResult.OK;
						return;
					}
				}
			};
			timer.Start();
			try
			{
				// Shows the dialog modally; the timer answers it from within its loop.
				Assert.True( gci.SetWorkingFolder( explorer.GetRepositoryExplorerSelection() ) );
			}
			finally
			{
				timer.Stop();
			}
			// Column 2 is Status, as ExplorerShowsTheColumnsOfTheOptions shows; the file is listed
			// at once with no get done.
			Assert.Equal( "Missing", explorer.FileList.Items[0].SubItems[2].Text );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>The history explorer's Get of an older version (its Get dialog answered OK) shows the file's status at once: Old, no longer Missing.</summary>
		[Fact]
		public void ExplorerShowsTheStatusOfAnOlderVersionGotAtOnce()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			VaultClientFile file = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// The new content "b\n" is committed as version 2, so version 1 holds "a\n".
			File.WriteAllText( Path.Combine( _strDir, "a.txt" ), "b\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Passes the file's ID and the ObjVerID of its current version with the new content.
			items.Add( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, file.ID, file.ObjVerID, Path.Combine( _strDir, "a.txt" ), "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items ) );
			// A working folder is set, but nothing is fetched into it.
			ci.TreeCache.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "work" ) );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );
			Assert.Equal( "Missing", explorer.FileList.Items[0].SubItems[2].Text );
			// the row of a.txt's first version, as FormHistoryExplorer's Get passes it
			VaultHistoryItem row = Array.Find( FolderExportImportTests.History( ci, ci.ActiveRepositoryID, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ),
				h => h.Type == (ushort)VaultItemType.File && h.Version == 1 );
			// Copies the history row's fields into the type GetHistoricalVersion takes, with Name
			// set to the file's full path.
			VaultHistoryItemBase first = new VaultHistoryItemBase();
			first.ID = row.ID;
			first.Version = row.Version;
			first.ObjVerID = row.ObjVerID;
			first.TxDate = row.TxDate;
			first.Type = row.Type;
			first.Name = file.FullPath;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 300;
			timer.Tick += ( sender, e ) =>
			{
				foreach ( Form form in Application.OpenForms )
				{
					if ( form is FormGetLatestVersion && form.Visible )
					{
						form.DialogResult = DialogResult.OK;
						return;
					}
				}
			};
			timer.Start();
			try
			{
				// Shows FormGetLatestVersion modally; the timer answers it OK.
				Assert.True( gci.GetHistoricalVersion( false, new VaultHistoryGetCheckoutCommand( first, null ) ) );
			}
			finally
			{
				timer.Stop();
			}
			// Version 1 is now local while version 2 is latest, so the status reads Old at once.
			Assert.Equal( "Old", explorer.FileList.Items[0].SubItems[2].Text );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>The history explorer opened on a shared file at either of its places gets an older version into that place's working folder.</summary>
		[Fact]
		public void HistoryExplorerGetsASharedFileAtThePlaceItWasOpenedOn()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			VaultClientFile file = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			File.WriteAllText( Path.Combine( _strDir, "a.txt" ), "b\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, file.ID, file.ObjVerID, Path.Combine( _strDir, "a.txt" ), "$/docs/a.txt" ) );
			// $/sh is created in the same commit as the new version.
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/sh" ) );
			Assert.True( ci.Commit( items ) );
			items = new ChangeSetItemColl();
			// Shares the file, by ID, into $/sh, so it sits at both places.
			items.Add( new ChangeSetItem_Share( VaultDateTime.Now, null, null, file.ID, "$/docs/a.txt", "$/sh" ) );
			Assert.True( ci.Commit( items ) );
			// Each place gets its own working folder, so the two gets land in different
			// directories.
			ci.TreeCache.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "docs" ) );
			ci.TreeCache.SetWorkingFolder( "$/sh", Path.Combine( _strDir, "sh" ) );
			VaultHistoryItem row = Array.Find( FolderExportImportTests.History( ci, ci.ActiveRepositoryID, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ),
				h => h.Type == (ushort)VaultItemType.File && h.Version == 1 );
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 300;
			timer.Tick += ( sender, e ) =>
			{
				foreach ( Form form in Application.OpenForms )
				{
					if ( form is FormGetLatestVersion && form.Visible )
					{
						form.DialogResult = DialogResult.OK;
						return;
					}
				}
			};
			timer.Start();
			try
			{
				// The same file ID in each pass; only TopName tells the history explorer which
				// place it was opened on.
				foreach ( string strPlace in new string[] { "docs", "sh" } )
				{
					VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
					hqr.RepID = ci.ActiveRepositoryID;
					hqr.TopID = file.ID;
					hqr.TopName = "$/" + strPlace + "/a.txt";
					// Opened on the single history row of version 1.
					FormHistoryExplorer explorer = new FormHistoryExplorer( gci, hqr, new VaultHistoryItem[] { row } );
					explorer.Show();
					( (ListView)typeof( FormHistoryExplorer ).GetField( "listViewHistory", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( explorer ) ).Items[0].Selected = true;
					( (Button)typeof( FormHistoryExplorer ).GetField( "buttonGet", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( explorer ) ).PerformClick();
					explorer.Close();
					// Version 1's content, not the latest "b\n", must be in this place's working
					// folder.
					Assert.Equal( "a\n", File.ReadAllText( Path.Combine( _strDir, strPlace, "a.txt" ) ) );
				}
			}
			finally
			{
				timer.Stop();
			}
			ci.Logout();
		}

		/// <summary>A double-click on a file runs the double-click action of the options: Edit, whose dialog is answered Cancel.</summary>
		[Fact]
		public void DoubleClickOnAFileRunsTheActionOfTheOptions()
		{
			bool bAsked = false;
			Exception failure = null;
			// a thread of its own: Mono keeps the closed dialog as its thread's window, which the next main window would take
			Thread ui = new Thread( () =>
			{
				try
				{
					FormSplash splash = null;
					using ( FormMain form = new FormMain( ref splash ) )
					{
						form.Show();
						GUIClientThread thread = (GUIClientThread)typeof( FormMain ).GetField( "_clientThreadClass", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form );
						LoginWithRepository( thread.GUIClientInstance.ClientInstance );
						// Sets the double-click option; the timer below looks for FormEdit to show
						// which action ran.
						thread.GUIClientInstance.ClientInstance.UserOptions.SetString( "DoubleClickAction", "1" );
						// _strDir already holds a.txt, the source file LoginWithRepository
						// committed.
						thread.GUIClientInstance.ClientInstance.TreeCache.SetWorkingFolder( "$/docs", _strDir );
						RepositoryExplorer explorer = thread.GUIClientInstance.Repository_Explorer;
						Assert.True( explorer.SelectFolder( "$/docs" ) );
						explorer.FileList.Items[0].Selected = true;
						using ( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
						{
							// ticks in the dialog's own loop too
							timer.Interval = 100;
							timer.Tick += delegate
							{
								foreach ( Form f in Application.OpenForms )
									if ( f is FormEdit && f.Visible )
									{
										bAsked = true;
										f.DialogResult = DialogResult.Cancel;
									}
							};
							timer.Start();
							// Calls the protected OnDoubleClick through reflection, raising
							// DoubleClick on the file list as a user's double-click would.
							typeof( Control ).GetMethod( "OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( explorer.FileList, new object[] { EventArgs.Empty } );
							// Pumps for up to 20 seconds until the timer sees FormEdit and cancels
							// it.
							for ( DateTime dtEnd = DateTime.Now.AddSeconds( 20 ); !bAsked && DateTime.Now < dtEnd; Thread.Sleep( 20 ) )
								Application.DoEvents();
						}
						thread.GUIClientInstance.ClientInstance.Logout();
					}
				}
				catch ( Exception e )
				{
					// An exception on this thread would not fail the test, so it is stored and
					// checked after Join.
					failure = e;
				}
			} );
			// Windows Forms needs a single-threaded apartment thread.
			ui.SetApartmentState( ApartmentState.STA );
			ui.Start();
			ui.Join();
			Assert.Null( failure );
			Assert.True( bAsked, "Edit did not run" );
		}

		/// <summary>The dialog's first text box (FormSetWorkingFolder's folder path).</summary>
		static TextBox FindTextBox( Control parent )
		{
			foreach ( Control c in parent.Controls )
			{
				if ( c is TextBox )
				{
					return (TextBox)c;
				}
			}
			return null;
		}

		/// <summary>Cloaked and snapshot folders are listed (never saved, as Tools - Options shows), not with Show cloaked folders and Show snapshot folders off.</summary>
		[Fact]
		public void ExplorerListsCloakedAndSnapshotFoldersAsTheOptionsSay()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Snapshots $/docs, at its current ObjVerID, to $/snap.
			items.Add( new ChangeSetItem_Snapshot( VaultDateTime.Now, null, null, "$/docs", "$/snap", ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ).ObjVerID, false ) );
			Assert.True( ci.Commit( items ) );
			ci.TreeCache.SetCloakedPaths( new string[] { "$/docs" } );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			// With the options never saved, both the cloaked folder and the snapshot folder can be
			// selected.
			Assert.True( explorer.SelectFolder( "$/docs" ) && explorer.SelectFolder( "$/snap" ) );
			ci.UserOptions.SetBool( "DisplayCloakedFolders", false );
			ci.UserOptions.SetBool( "DisplayVirtualFolders", false );
			// Rebuilds the tree under the options just changed.
			explorer.Populate();
			Assert.False( explorer.SelectFolder( "$/docs" ) || explorer.SelectFolder( "$/snap" ) );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>With Show folders and Show files that exist only in the working folder on, the main window lists a folder and a file made there (greyed); off, it doesn't.</summary>
		[Fact]
		public void MainWindowShowsTheWorkingFoldersOwnItemsAsTheOptionsSay()
		{
			FormSplash splash = null;
			using ( FormMain form = new FormMain( ref splash ) )
			{
				form.Show();
				GUIClientInstance gci = ( (GUIClientThread)typeof( FormMain ).GetField( "_clientThreadClass", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form ) ).GUIClientInstance;
				ClientInstance ci = gci.ClientInstance;
				LoginWithRepository( ci );
				ci.TreeCache.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "work" ) );
				// A folder and a file that exist only in the working folder, not in the
				// repository.
				Directory.CreateDirectory( Path.Combine( _strDir, "work", "mine" ) );
				File.WriteAllText( Path.Combine( _strDir, "work", "mine.txt" ), "m\n" );
				// First on, then off, checking the same folder and file both times.
				foreach ( bool bShow in new bool[] { true, false } )
				{
					ci.UserOptions.SetBool( "ShowGhostFolders", bShow );
					ci.UserOptions.SetBool( "ShowGhostFiles", bShow );
					gci.EventEngine.fireEvent( new UserOptionsChangedEvent() );
					Assert.Equal( bShow, gci.Repository_Explorer.SelectFolder( "$/docs/mine" ) );
					Assert.True( gci.Repository_Explorer.SelectFolder( "$/docs" ) );
					ListViewItem mine = gci.Repository_Explorer.FileList.FindItemWithText( "mine.txt" );
					// mine.txt is listed, in the grey text colour, only when the options are on.
					Assert.Equal( bShow, mine != null && mine.ForeColor == System.Drawing.SystemColors.GrayText );
				}
				ci.Logout();
			}
		}

		/// <summary>
		/// A right-click on a folder of the main window's tree opens its menu: Get Latest Version (Ctrl+G) on $/docs; Add This Folder
		/// and Delete on a folder only in the working folder, whose Add This Folder commits it with its file (automatic commit mode).
		/// </summary>
		[Fact]
		public void RightClickOnAFolderOnlyInTheWorkingFolderOffersToAddIt()
		{
			FormSplash splash = null;
			using ( FormMain form = new FormMain( ref splash ) )
			{
				form.Show();
				GUIClientInstance gci = ( (GUIClientThread)typeof( FormMain ).GetField( "_clientThreadClass", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form ) ).GUIClientInstance;
				ClientInstance ci = gci.ClientInstance;
				LoginWithRepository( ci );
				ci.TreeCache.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "work" ) );
				Directory.CreateDirectory( Path.Combine( _strDir, "work", "mine" ) );
				// The file Add This Folder must commit along with its folder.
				File.WriteAllText( Path.Combine( _strDir, "work", "mine", "m.txt" ), "m\n" );
				// Shows the working-folder-only folder in the tree so it can be right-clicked.
				ci.UserOptions.SetBool( "ShowGhostFolders", true );
				gci.EventEngine.fireEvent( new UserOptionsChangedEvent() );
				TreeView tree = gci.Repository_Explorer.FolderTree;
				string strMenus = string.Empty;
				foreach ( string strPath in new string[] { "$/docs", "$/docs/mine" } )
				{
					// a right-click on its node, $ selected
					Assert.True( gci.Repository_Explorer.SelectFolder( strPath ) );
					// The node's bounds are read while it is selected; the right-click below lands
					// inside them.
					System.Drawing.Rectangle r = tree.SelectedNode.Bounds;
					// Selects $ first, so only the right-click can select the target node.
					gci.Repository_Explorer.SelectFolder( "$" );
					typeof( Control ).GetMethod( "OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( tree, new object[] { new MouseEventArgs( MouseButtons.Right, 1, r.X + 2, r.Y + 2, 0 ) } );
					// OnPopup fills the menu for the current selection.
					typeof( ContextMenu ).GetMethod( "OnPopup", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( tree.ContextMenu, new object[] { EventArgs.Empty } );
					// The right-click moved the selection to the clicked node.
					Assert.Equal( strPath, gci.Repository_Explorer.GetSelectedFolder().FullPath );
					MenuItem first = tree.ContextMenu.MenuItems[0];
					strMenus += first.Text + " " + first.Enabled + " " + first.Shortcut + "|" + tree.ContextMenu.MenuItems[1].Text + "|";
				}
				// The "&" marks each item's access key; $/docs offers Get Latest Version with
				// Ctrl+G, and mine offers Add This Folder with no shortcut.
				Assert.Equal( "&Get Latest Version... True CtrlG|Check &Out...|&Add This Folder True None|De&lete...|", strMenus );
				// After the loop the menu is mine's, so its first item is Add This Folder.
				tree.ContextMenu.MenuItems[0].PerformClick();
				// Pumps for up to 20 seconds until the committed m.txt appears in the tree cache.
				for ( DateTime dtEnd = DateTime.Now.AddSeconds( 20 ); ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/mine/m.txt" ) == null && DateTime.Now < dtEnd; Thread.Sleep( 20 ) )
					Application.DoEvents();
				Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/mine/m.txt" ) );
				ci.Logout();
			}
		}

		[Fact]
		public void ExplorerKeepsShowingTheFolderItRenamed()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );
			VaultClientFolder docs = explorer.GetSelectedFolder();
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Renames $/docs to papers, by its ID.
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, string.Empty, string.Empty, docs.ID, docs.FullPath, "papers" ) );
			Assert.True( ci.Commit( items ) );

			// The selection follows the folder to its new path, and its file is still listed.
			Assert.Equal( "$/papers", explorer.GetSelectedFolder().FullPath );
			Assert.Single( explorer.FileList.Items );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		[Fact]
		public void ExplorerShowsTheChosenRepositoryAtOnce()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			string strFirst = LoginWithRepository( ci );
			// An empty second repository, named after the first plus "b".
			AddRepository( ci, strFirst + "b" );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			// as File > Choose Repository sets the chosen one (GUIClientInstance.ChooseRepository)
			foreach ( string strRepName in new string[] { strFirst + "b", strFirst } )
			{
				VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
				// Activates each repository as File > Choose Repository does, the empty one first.
				ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, rep.RepName, true, false );
				// $/docs is found only in the first repository; ending on it leaves its file
				// shown.
				Assert.Equal( strRepName == strFirst, explorer.SelectFolder( "$/docs" ) );
			}
			Assert.Single( explorer.FileList.Items );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>By default (the options never saved) the file list selects by check boxes; turned off it has none.</summary>
		[Fact]
		public void ExplorerSelectsByCheckBoxesAsTheOptionsSay()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );
			// With check boxes on, selecting the row also checks it.
			explorer.FileList.Items[0].Selected = true;
			Assert.True( explorer.FileList.CheckBoxes && explorer.FileList.Items[0].Checked );
			ci.UserOptions.SetBool( "UseCheckBoxForSelect", false );
			// The event makes the explorer apply the changed option and drop its check boxes.
			ci.EventEngine.fireEvent( new UserOptionsChangedEvent() );
			Assert.False( explorer.FileList.CheckBoxes );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>The file list shows the Display Columns of the options: by default the versions, status and check outs; Check Out Location when chosen.</summary>
		[Fact]
		public void ExplorerShowsTheColumnsOfTheOptions()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			LoginWithRepository( ci );
			ci.TreeCache.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "work" ) );
			// Checks the file out so the check-out columns have values; status 0 means it
			// succeeded.
			Assert.Equal( 0, Assert.Single( ci.CheckOut( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), VaultCheckOutTypes.CheckOut, null ) ).Status );
			// Set before the explorer is made, so it builds the Check Out Locations column.
			ci.UserOptions.SetBool( "ShowColumn_CheckoutLocation", true );
			RepositoryExplorer explorer = (RepositoryExplorer)gci.CreateManagedViewControl( ViewControlType.RepositoryExplorer );
			Assert.True( explorer.SelectFolder( "$/docs" ) );
			string strHeaders = string.Empty;
			foreach ( ColumnHeader h in explorer.FileList.Columns )
				strHeaders += h.Text + ";";
			Assert.Equal( "Name;Remote Version;Status;Local Version;Check Out Users;Check Out Locations;", strHeaders );
			// Column 4 is Check Out Users and column 5 Check Out Locations, the working copy's
			// path with the machine name in parentheses.
			Assert.Equal( "admin", explorer.FileList.Items[0].SubItems[4].Text );
			Assert.Equal( Path.Combine( _strDir, "work", "a.txt" ) + " (" + Environment.MachineName + ")", explorer.FileList.Items[0].SubItems[5].Text );
			gci.DestroyManagedViewControl( explorer );
			ci.Logout();
		}

		/// <summary>
		/// Logs a new client in with $/docs/a.txt, whose edit a get kept as a backup in the working folder, under the local
		/// settings of a user who never saved them; before changes the repository, then test gets $/docs' Properties (shown), and the
		/// settings come back.
		/// </summary>
		void WithFolderPropertiesOfABackup( Action<ClientInstance> before, Action<FormFolderProperties> test )
		{
			// Kept to be restored in the finally.
			string strOldConfigHome = Environment.GetEnvironmentVariable( "XDG_CONFIG_HOME" );
			// Points the user's local settings at an empty folder under the test directory, so
			// they start never saved.
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", Path.Combine( _strDir, "config" ) );
			// Re-read so the new location takes effect.
			LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			try
			{
				GUIClientInstance gci = new GUIClientInstance();
				gci.Init( null, VaultConnection.AccessLevelType.Normal );
				ClientInstance ci = gci.ClientInstance;
				LoginWithRepository( ci );
				string strWork = Path.Combine( _strDir, "work" );
				ci.TreeCache.SetWorkingFolder( "$/docs", strWork );
				VaultClientFile file = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
				// The first get puts the file in the working folder.
				ci.Get( file, true, MakeWritableType.CleanOnly, SetFileTimeType.Current, MergeType.OverWrite, null );
				File.WriteAllText( Path.Combine( strWork, "a.txt" ), "edited\n" );
				// the get over the edit keeps it as a backup
				ci.Get( file, true, MakeWritableType.CleanOnly, SetFileTimeType.Current, MergeType.OverWrite, null );
				before( ci );
				VaultClientFolder docs = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
				// The Properties form is built from the folder's properties read from the server
				// for its path and version.
				using ( FormFolderProperties form = new FormFolderProperties( gci, ci.GetFolderProperties( docs.FullPath, docs.ObjVerID ), docs ) )
				{
					form.Show();
					test( form );
				}
				ci.Logout();
			}
			finally
			{
				// Restored even when the test fails, so later tests read their usual settings.
				Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", strOldConfigHome );
				LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			}
		}

		/// <summary>
		/// Reads a private field of the Properties form by name and casts it to T.
		/// </summary>
		static T FormField<T>( FormFolderProperties form, string strName )
		{
			return (T)typeof( FormFolderProperties ).GetField( strName, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( form );
		}

		/// <summary>A folder's Properties list the backup a get made of an edited file, for a user who never saved the local options.</summary>
		[Fact]
		public void FolderPropertiesListTheBackupsWithoutSavedLocalSettings()
		{
			// The backups tree has one top node.
			WithFolderPropertiesOfABackup( ci => { }, form => Assert.Equal( 1, FormField<TreeView>( form, "treeViewBackups" ).Nodes.Count ) );
		}

		/// <summary>Diff on a backup in a folder's Properties runs the diff program on the backup and the working file.</summary>
		[Fact]
		public void FolderPropertiesDiffABackupWithTheWorkingFile()
		{
			// The diff command below writes here, named after the working file's path.
			string strLeft = Path.Combine( _strDir, "work", "a.txt.left" );
			WithFolderPropertiesOfABackup( ci => { }, form =>
			{
				// The diff program is /bin/sh, whose -c script copies its $0 argument, %1, to its
				// $1 argument, %2, plus ".left".
				LocalSettings.SetString( "DiffApp", "/bin/sh" );
				LocalSettings.SetString( "DiffArgs", "-c 'cp \"$0\" \"$1.left\"' \"%1\" \"%2\"" );
				TreeView tree = FormField<TreeView>( form, "treeViewBackups" );
				// Selects the third-level node, the backup entry itself.
				tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
				FormField<MenuItem>( form, "menuItemDiff" ).PerformClick();
				// The diff runs as its own process, so this polls up to 100 times, 100 ms apart,
				// for the copy.
				for ( int i = 0; i < 100 && !File.Exists( strLeft ); i++ )
					Thread.Sleep( 100 );
				// The copy holds the overwritten edit, so %1 was the backup and %2, the place of
				// the copy, the working file.
				Assert.Equal( "edited\n", File.ReadAllText( strLeft ) );
			} );
		}

		/// <summary>An undelete in a folder's Properties reads the folder again: its backups and its share links are listed once still, and the backup tree it replaced stops watching.</summary>
		[Fact]
		public void FolderPropertiesListTheBackupsAndLinksOnceAfterAnUndelete()
		{
			WithFolderPropertiesOfABackup( ci =>
			{
				// $/docs shared to $/sh, and a deleted $/docs/b.txt
				ChangeSetItemColl items = new ChangeSetItemColl();
				// Shares $/docs to $/sh, giving the folder one share link.
				items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/sh" ) );
				items.Add( new ChangeSetItem_Share( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ).ID, "$/docs", "$/sh" ) );
				// b.txt is added from the source file and then deleted, so it shows in the deleted
				// objects list.
				items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "a.txt" ), "$/docs/b.txt" ) );
				Assert.True( ci.Commit( items ) );
				items = new ChangeSetItemColl();
				items.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, string.Empty, string.Empty, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ).ID, "$/docs/b.txt" ) );
				Assert.True( ci.Commit( items ) );
			}, form =>
			{
				FieldInfo watcher = typeof( BackupDirectory ).GetField( "_watcher", BindingFlags.NonPublic | BindingFlags.Instance );
				// The backup directory object of the first tree, kept to check after the form
				// reads the folder again.
				BackupDirectory oldDir = (BackupDirectory)FormField<TreeView>( form, "treeViewBackups" ).Nodes[0].Nodes[0].Tag;
				Assert.NotNull( watcher.GetValue( oldDir ) );
				// Tab 1 holds the deleted objects list.
				FormField<TabControl>( form, "tabControlProperties" ).SelectedIndex = 1;
				FormField<ListView>( form, "listViewDeletedObjects" ).Items[0].Selected = true;
				// Undeletes b.txt, after which the form reads the folder again.
				FormField<Button>( form, "buttonUndelete" ).PerformClick();
				// The backups and share links are each listed once still.
				Assert.Equal( 1, FormField<TreeView>( form, "treeViewBackups" ).Nodes.Count );
				Assert.Equal( 1, FormField<ListBox>( form, "listBoxShareLinks" ).Items.Count );
				// The backup directory the new read replaced stops watching.
				Assert.Null( watcher.GetValue( oldDir ) );
			} );
		}
	}
}
