/*
 * End-to-end tests that drive the GUI client's commands against a live server, whose address comes
 * from VAULT_E2E_URL. Each test makes a fresh repository through a small admin SOAP proxy, so runs
 * never share server state. Tests log in, commit content under $/docs and then call GUI commands
 * while a WinForms timer answers any modal dialog that opens. The timer is started before the
 * command and stopped in a finally block, so it never outlives its test. Results are checked
 * through the client's pending change set, the working-folder files and queries back to the
 * server.
 */
using System;
using System.IO;
using System.Linq;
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
	/// The GUI client's View, Edit, Shelve All and Find in Files commands (GUIClientInstance) against
	/// the server under the web host (VAULT_E2E_URL). Each dialog is answered with OK (a name typed, the first row chosen).
	/// </summary>
	public class ViewFindTests : IDisposable
	{
		/// <summary>
		/// Every test instance gets its own folder under the temp path, unique by GUID. Caches,
		/// working folders and helper scripts from repeated or parallel runs therefore never
		/// collide.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2evf-" + Guid.NewGuid().ToString( "N" ) );

		/// <summary>
		/// xUnit calls this after each test. It removes the whole per-test folder recursively.
		/// </summary>
		public void Dispose()
		{
			// Any failure to delete is swallowed, for example when a test failed before the folder
			// was created, so cleanup cannot hide the test's own result.
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>
		/// Extends the admin service with an AddRepository call. Callers must Login first and put
		/// the returned token into VaultAuthValue, because that member travels as the SOAP header
		/// of the call.
		/// </summary>
		class AdminProxy : VaultAdminService
		{
			/// <summary>
			/// The SOAP action and the wrapped request and response elements all use this
			/// namespace, so it has to match the server's or the call is not recognised.
			/// </summary>
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// The header attribute names the VaultAuthValue member, so whatever token is stored
			/// there is sent with each AddRepository request.
			/// </summary>
			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				// Invoke returns the response values as an array, and element 0 is the method's
				// return status. The tests expect 0 there.
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		/// <summary>Answers the topmost dialog: types a name into empty text boxes, picks the first row of lists, presses OK.</summary>
		static void AnswerDialogs( object sender, EventArgs e )
		{
			// Runs on each timer tick on the UI thread; the message loop of a modal dialog keeps
			// those ticks coming. The loop keeps the last qualifying form in OpenForms and treats
			// it as the topmost dialog.
			Form top = null;
			foreach ( Form form in Application.OpenForms )
			{
				// Only modal forms that are shown and have a handle count. Ticks that come while
				// no dialog is open do nothing.
				if ( form.Modal && form.Visible && form.IsHandleCreated )
				{
					top = form;
				}
			}
			if ( top != null )
			{
				// Fields are filled before DialogResult is set, because setting DialogResult on a
				// modal form ends its ShowDialog. Filling afterwards would come too late for the
				// dialog's OK handling.
				Answer( top );
				top.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// A depth-first walk over the whole control tree, so fields nested inside panels, tabs and
		/// group boxes are reached too.
		/// </summary>
		static void Answer( Control parent )
		{
			foreach ( Control c in parent.Controls )
			{
				// Only empty, editable text boxes get a name, so prefilled or read-only fields
				// keep their values. "vf-shelf" is the shelveset name the first test later looks
				// for.
				if ( c is TextBox && c.Text.Length == 0 && !( (TextBox)c ).ReadOnly )
				{
					c.Text = "vf-shelf";
				}
				else if ( c is ListView && ( (ListView)c ).Items.Count > 0 )
				{
					( (ListView)c ).Items[0].Selected = true;
				}
				// Recursion happens for every control, not just containers, and stops at controls
				// without children.
				Answer( c );
			}
		}

		/// <summary>
		/// Gathers every MessageEvent the client raises, so a test can search the reported messages
		/// after a command returns.
		/// </summary>
		class Messages
		{
			public readonly System.Text.StringBuilder Text = new System.Text.StringBuilder();

			public void HandleEvent( MessageEvent e )
			{
				// Each message goes on its own line, and Contains on the combined text finds a
				// phrase in any of them.
				Text.AppendLine( e.Message.ToString() );
			}
		}

		/// <summary>
		/// Polls up to 100 times, 100 ms apart (about 10 seconds), for the file a helper script
		/// writes. The viewer or editor runs as a separate process and may start after the command
		/// has already returned.
		/// </summary>
		static string WaitForFile( string strPath )
		{
			for ( int i = 0; i < 100 && !File.Exists( strPath ); i++ )
			{
				System.Threading.Thread.Sleep( 100 );
			}
			// The extra 200 ms lets the script finish, since the fake xdg-open writes the file and
			// then appends to it. If the file never appears, ReadAllText throws
			// FileNotFoundException and the test fails.
			System.Threading.Thread.Sleep( 200 );
			return File.ReadAllText( strPath );
		}

		/// <summary>
		/// The steps below run in a fixed order and each relies on the state the previous one left.
		/// Edit's check out, for example, is the pending change that Shelve All shelves.
		/// </summary>
		[Fact]
		public void ViewEditShelveAllAndFindInFiles()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			// Without VAULT_ADMIN_PASSWORD the password defaults to "admin".
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";

			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			// The client's cache goes under the per-test folder, so it is removed on Dispose.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Messages msgs = new Messages();
			// The listener is registered before any command, so the message from Find in Files
			// near the end is captured.
			ci.EventEngine.addListener( msgs, typeof( MessageEvent ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			// Repositories are never deleted, so the current tick count keeps the name unique
			// across runs against the same server.
			string strRepName = "e2evf" + DateTime.Now.Ticks;
			AdminProxy adm = new AdminProxy();
			// The admin proxy reuses the URL of the logged-in connection's admin service. Its own
			// cookie container keeps the session between Login and AddRepository.
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			// Login fills strAdminToken by ref; that token then goes into the auth header that
			// AddRepository requires.
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			// Array.Find returns null when the name is missing, and the next line would then throw
			// NullReferenceException.
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			// Makes the new repository active, so the tree cache, commits and shelvesets below all
			// target it.
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			Directory.CreateDirectory( _strDir );
			string strSrc = Path.Combine( _strDir, "a.txt" );
			File.WriteAllText( strSrc, "hello find\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// A single commit both creates $/docs and adds a.txt. Its content "hello find\n" is
			// what the viewer and editor script must hand back.
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "added a.txt" ) );

			// the viewer and editor: a script that copies the file it is given
			string strSeen = Path.Combine( _strDir, "seen.txt" );
			string strProgram = Path.Combine( _strDir, "program.sh" );
			// The script copies its first argument to seen.txt. The test then reads exactly the
			// file the client gave to the program.
			File.WriteAllText( strProgram, "#!/bin/sh\ncp \"$1\" \"" + strSeen + "\"\n" );
			// chmod runs to completion before the script is used, so the execute bit is set when
			// the client starts it.
			System.Diagnostics.Process.Start( "chmod", "+x " + strProgram ).WaitForExit();
			// Showing the View and Edit dialogs exercises FormView and FormEdit, which the timer
			// answers. The custom program replaces the default viewer and editor.
			ci.UserOptions.SetBool( "ShowView", true );
			ci.UserOptions.SetBool( "UseDefaultViewer", false );
			ci.UserOptions.SetString( "CustomViewer", strProgram );
			ci.UserOptions.SetBool( "ShowEdit", true );
			ci.UserOptions.SetBool( "UseDefaultEditor", false );
			ci.UserOptions.SetString( "CustomEditor", strProgram );

			// This is the WinForms timer, which ticks on the UI thread's message loop, the loop a
			// modal ShowDialog keeps pumping. Every 300 ms it looks for a dialog to answer.
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			// The finally block stops the timer even after a failed assertion, so it cannot keep
			// answering dialogs after the test.
			try
			{
				// View without a working folder (FormView answered): the latest version is fetched to a temporary folder
				RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
				// The selection is built the way the repository explorer fills it: the file
				// together with its parent folder.
				VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
				sel.SelectedFolder = (VaultClientFolder)f.Parent;
				sel.SelectedFiles = new VaultClientFile[] { f };
				// No working folder is set yet. The script therefore receives a temporary copy of
				// the latest version, whose content must equal the committed text.
				Assert.True( gci.View( new ViewCommand( sel ) ) );
				Assert.Equal( "hello find\n", WaitForFile( strSeen ) );
				// The copy is deleted so the next WaitForFile waits for the Edit's copy instead of
				// finding this one.
				File.Delete( strSeen );

				// Edit (FormEdit answered, check out ticked) checks the file out and fetches its working copy first
				string strWork = Path.Combine( _strDir, "work" );
				Directory.CreateDirectory( strWork );
				// The working folder is set before Edit so the check out has a place to fetch the
				// working copy to.
				ci.TreeCache.SetWorkingFolder( "$/docs", strWork );
				Assert.True( gci.Edit( sel ) );
				Assert.Equal( "hello find\n", WaitForFile( strSeen ) );
				// The box ticked in FormEdit means the file must now be checked out by this user
				// on this machine.
				Assert.True( ci.GetWorkingFolder( f ).IsCheckedOutByMeOnThisMachine( f ) );

				// Shelve All: the pending change goes to a shelveset under the name typed
				string strLocal = Path.Combine( strWork, "a.txt" );
				// Setting Normal clears any read-only attribute on the working copy, so the
				// following write cannot fail.
				File.SetAttributes( strLocal, FileAttributes.Normal );
				File.WriteAllText( strLocal, "shelved edit\n" );
				// The Shelve All dialog's empty name box receives "vf-shelf" from Answer.
				Assert.True( gci.ShelveAll() );
				ShelvesetSummary[] summaries = null;
				ci.Connection.GetShelvesetList( -1, rep.RepID, ref summaries ); // -1: all users, as FindShelvesetControl asks
				Assert.Contains( summaries, s => s.Name == "vf-shelf" );
				// Opening the shelved-changes view must succeed once a shelveset exists.
				Assert.True( gci.ViewShelvedChanges() );

				// Unshelve (the shelveset picked, the conflicting check out released): the shelved content comes back
				Assert.True( gci.Unshelve() );
				// Unshelve must restore the content that was on disk when it was shelved.
				Assert.Equal( "shelved edit\n", File.ReadAllText( strLocal ) );
				Assert.True( gci.TechSupport() );

				// no index service here: find in files says it isn't available
				Assert.False( gci.FindInFiles( sel ) );
				Assert.Contains( "Find in files is not available", msgs.Text.ToString() );

				// the index service's client: logged in, its repository set without a tree; a folder's entries still come back
				ClientInstance ciIndex = new ClientInstance();
				ciIndex.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache2" ) );
				Assert.Equal( 0, ciIndex.Login( strURL, "admin", strPassword ) );
				ciIndex.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, false, false );
				// The folder's ID and version come from the first client's tree, because the
				// second one has none.
				VaultClientFolder docs = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
				VaultFolderDelta fd;
				Assert.Equal( 0, ciIndex.GetFolderEntries( docs.ID, docs.Version, out fd ) );
				// Assert.Single also fails if the folder returns more than one file.
				Assert.Equal( "a.txt", Assert.Single( fd.Files ).Name );
				ciIndex.Logout();
			}
			finally
			{
				// Stopping the timer ends the automatic answers.
				timer.Stop();
			}
		}

		/// <summary>Tools - Options: the notification pages send digest, address, a watched folder and source-control events, and start from them again.</summary>
		[Fact]
		public void OptionsNotificationCriteriaRoundTrip()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			// strSeen stays null until the handler has recorded an opening of the options form.
			// Basing the address on the repository name keeps it unique per run.
			string strAdminToken = string.Empty, strRepName = "e2eopt" + DateTime.Now.Ticks, strSeen = null, strAddress = strRepName + "@example.com";
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// Reads a private instance field of FormOptions by reflection. A wrong name makes
			// GetField return null, and GetValue then throws NullReferenceException.
			Func<Form, string, object> field = ( f, strName ) => typeof( FormOptions ).GetField( strName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( f );
			Timer timer = new Timer();
			timer.Interval = 300;
			// The handler acts only on a visible FormOptions, and only while strSeen is null, so
			// each opening is handled once.
			timer.Tick += ( sender, e ) =>
			{
				foreach ( Form f in Application.OpenForms )
				{
					if ( f is FormOptions && f.Visible && strSeen == null )
					{
						// the first opening sets the pages and presses OK; the second records what they start from
						strSeen = ( (CheckBox)field( f, "chkNotifyEmailDigest" ) ).Checked + " " + ( (TextBox)field( f, "txtNotifyEmailAddress" ) ).Text
							+ " " + ( (ListView)field( f, "lvNotifySCCPaths" ) ).Items.Count + " " + ( (CheckBox)field( f, "chkNotifySCCCheckoutUndo" ) ).Checked;
						( (CheckBox)field( f, "chkNotifyEnableEmail" ) ).Checked = ( (CheckBox)field( f, "chkNotifyEmailDigest" ) ).Checked = true;
						( (CheckBox)field( f, "chkNotifySCCCheckoutUndo" ) ).Checked = ( (CheckBox)field( f, "chkNotifySCCRename" ) ).Checked = true;
						( (TextBox)field( f, "txtNotifyEmailAddress" ) ).Text = strAddress;
						// The root "$" is added only when no path is listed. The second opening
						// therefore adds no duplicate, which the final Assert.Single confirms.
						if ( ( (ListView)field( f, "lvNotifySCCPaths" ) ).Items.Count == 0 )
						{
							( (ListView)field( f, "lvNotifySCCPaths" ) ).Items.Add( "$" );
						}
						( (Button)field( f, "buttonOK" ) ).PerformClick();
						// Returning ends this tick after the one form is handled.
						return;
					}
				}
			};
			timer.Start();
			try
			{
				// The first opening: the timer sets the pages and clicks OK, and Options returns
				// true.
				Assert.True( gci.Options( FormOptions.OptionsOrigin.fromVaultInstance ) );
				// A new repository has no watched folder, so the recorded list count is 0.
				Assert.Contains( " 0 ", strSeen ); // no folder watched in the new repository
				NotificationCriteriaOptions nco;
				Assert.Equal( 0, ci.Connection.GetNotificationCriteriaOptions( rep.RepID, out nco ) );
				Assert.True( nco.EmailNotificationEnabled && nco.SendEmailAsDigest );
				Assert.Equal( strAddress, nco.EmailAddress );
				Assert.Equal( "$", Assert.Single( nco.SCCWatchedPathsAdded ).FullPath );
				// The two ticked boxes come back as the CheckOutChange and ENDTX flags, with
				// Rename as the only end-of-transaction request type.
				Assert.Equal( VaultTriggerEventType.CheckOutChange | VaultTriggerEventType.ENDTX, nco.SCCEvents );
				Assert.Equal( new int[] { VaultRequestType.Rename }, nco.SCCEndTxRequestTypes );
				// strSeen is reset so the handler records the second opening as well.
				strSeen = null;
				Assert.True( gci.Options( FormOptions.OptionsOrigin.fromVaultInstance ) );
				// The second opening must start from what was saved. With the digest on, the
				// address, one watched path and check out undo ticked, that reads as "True
				// e2eopt<ticks>@example.com 1 True".
				Assert.Equal( "True " + strAddress + " 1 True", strSeen );
				Assert.Equal( 0, ci.Connection.GetNotificationCriteriaOptions( rep.RepID, out nco ) );
				// Pressing OK a second time must not add a second watched path.
				Assert.Single( nco.SCCWatchedPathsAdded );
			}
			finally
			{
				timer.Stop();
			}
		}

		/// <summary>
		/// Logs gci's client in (its cache below the test folder), adds a repository holding $/docs/a.txt and
		/// b.txt and gets them into the working folder "work".
		/// </summary>
		ClientInstance StartWithDocs( GUIClientInstance gci )
		{
			// Repeats the first test's set-up: login, a new repository through the admin proxy,
			// and making it active.
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			ClientInstance ci = gci.ClientInstance;
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			// The "e2eps" prefix plus ticks gives each call its own repository.
			string strAdminToken = string.Empty, strRepName = "e2eps" + DateTime.Now.Ticks;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			// The src folder holds the source files for the add. Each file's content is its own
			// name plus a newline, so a.txt holds "a.txt\n", which later assertions compare
			// against.
			Directory.CreateDirectory( Path.Combine( _strDir, "src" ) );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			foreach ( string strName in new string[] { "a.txt", "b.txt" } )
			{
				File.WriteAllText( Path.Combine( _strDir, "src", strName ), strName + "\n" );
				items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "src", strName ), "$/docs/" + strName ) );
			}
			// One commit makes $/docs, a.txt and b.txt, all at version 1.
			Assert.True( ci.Commit( items, "docs" ) );
			ci.TreeCache.SetWorkingFolder( "$/docs", Path.Combine( _strDir, "work" ) );
			// Get fetches the latest $/docs into work with overwrite merging, so every test starts
			// with current working copies.
			ci.Get( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ), true, true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null );
			return ci;
		}

		/// <summary>
		/// With no program of their own set, View (of a working copy), the attachments' and pending change set's
		/// ViewLocalFile and the history explorer's View of version 1 start xdg-open (here a script first in PATH) with the file's path.
		/// </summary>
		[Fact]
		public void ViewWithNoProgramSetStartsXdgOpenOnTheFile()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			// No View dialog is shown, and the default-viewer path is chosen. That path is what
			// starts xdg-open.
			ci.UserOptions.SetBool( "ShowView", false );
			ci.UserOptions.SetBool( "UseDefaultViewer", true );
			string strBin = Path.Combine( _strDir, "bin" ), strSeen = Path.Combine( _strDir, "seen.txt" ), strPath = Environment.GetEnvironmentVariable( "PATH" );
			Directory.CreateDirectory( strBin );
			// The fake xdg-open copies its argument and then appends the argument's path. For
			// a.txt, seen.txt reads "a.txt\n" followed by the working path and a newline.
			File.WriteAllText( Path.Combine( strBin, "xdg-open" ), "#!/bin/sh\ncp \"$1\" \"" + strSeen + "\"\necho \"$1\" >> \"" + strSeen + "\"\n" );
			System.Diagnostics.Process.Start( "chmod", "+x " + Path.Combine( strBin, "xdg-open" ) ).WaitForExit();
			// The script's folder goes first in PATH, so it is found before any real xdg-open. The
			// old PATH is restored in finally.
			Environment.SetEnvironmentVariable( "PATH", strBin + ":" + strPath );
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
				sel.SelectedFiles = new VaultClientFile[] { ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ) };
				Assert.True( gci.View( new ViewCommand( sel ) ) );
				// A working folder is set, so View hands over the working copy's path rather than
				// a temporary copy.
				Assert.Equal( "a.txt\n" + Path.Combine( _strDir, "work", "a.txt" ) + "\n", WaitForFile( strSeen ) );
				File.Delete( strSeen );
				// ViewLocalFile opens the given path directly, here the source copy of b.txt.
				gci.ViewLocalFile( Path.Combine( _strDir, "src", "b.txt" ) );
				Assert.Equal( "b.txt\n" + Path.Combine( _strDir, "src", "b.txt" ) + "\n", WaitForFile( strSeen ) );
				File.Delete( strSeen );
				// CheckOut returns one result per file, and status 0 means it succeeded.
				Assert.Equal( 0, Assert.Single( ci.CheckOut( sel.SelectedFiles[0], VaultCheckOutTypes.CheckOut, null ) ).Status );
				File.WriteAllText( Path.Combine( _strDir, "work", "a.txt" ), "version 2\n" );
				// LocalRefresh rescans, so the edit is a Modified pending item before the commit
				// makes version 2.
				ci.LocalRefresh();
				Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "v2" ) );
				// Turning this off skips the history filter dialog, so History opens the explorer
				// straight away.
				ci.UserOptions.SetBool( "ShowHistoryFilterFile", false );
				sel.SelectionState = RepositoryExplorer.SelectionStateType.File;
				gci.History( sel );
				// The history explorer is still open after History returns, so it is found in
				// OpenForms; Single also fails if there are two.
				Form form = Application.OpenForms.OfType<FormHistoryExplorer>().Single();
				// The row whose tag has Version 1 is selected, so View fetches the old content.
				form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().First( i => ( (VaultHistoryItem)i.Tag ).Version == 1 ).Selected = true;
				// The View button is found by its text, ampersand included.
				form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single( b => b.Text == "&View" ).PerformClick();
				form.Close();
				string strSeenV1 = WaitForFile( strSeen );
				// Version 1 is fetched under VaultTemp in the temp path. The copied content is the
				// original "a.txt\n", and the path ends with the file's name.
				Assert.StartsWith( "a.txt\n" + Path.Combine( Path.GetTempPath(), "VaultTemp" ), strSeenV1 );
				Assert.EndsWith( "a.txt\n", strSeenV1 );
			}
			finally
			{
				timer.Stop();
				// PATH is restored even if an assertion failed, so later tests use the real
				// xdg-open again.
				Environment.SetEnvironmentVariable( "PATH", strPath );
			}
		}

		/// <summary>
		/// A file checked out through the GUI client is in the pending change set at once, its edit after
		/// Refresh (F5); what the change set view had selected is committed and leaves it (the rescan before
		/// the commit keeps the item).
		/// </summary>
		[Fact]
		public void CheckedOutEditShowsInPendingChangeSetAndCommitsFromIt()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			sel.SelectedFolder = (VaultClientFolder)f.Parent;
			sel.SelectedFiles = new VaultClientFile[] { f };
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				// The GUI check out opens a dialog, which the timer answers.
				Assert.True( gci.CheckOut( sel ) );
			}
			finally
			{
				timer.Stop();
			}
			// Right after the check out, the file is a single Unmodified pending item, without any
			// rescan.
			Assert.Equal( ChangeSetItemType.Unmodified, ( (ChangeSetItem)Assert.Single( ci.InternalChangeSet_GetItems( false ) ) ).Type );
			// A file checked out but not edited shows an empty status string.
			Assert.Equal( string.Empty, RepositoryExplorer.GetWorkingFolderFileStatusAsString( ci.GetWorkingFolder( f ).GetStatus( f ) ) );
			File.WriteAllText( Path.Combine( _strDir, "work", "a.txt" ), "edited\n" );
			// Refresh rescans, so the edit turns the item Modified.
			gci.Refresh();
			ChangeSetItem seen = (ChangeSetItem)Assert.Single( ci.InternalChangeSet_GetItems( false ) );
			Assert.Equal( ChangeSetItemType.Modified, seen.Type );
			// seen comes from the list before the rescan, while the commit list comes from a fresh
			// rescan. ItemsToCommit must still match the two for the edit to be committed.
			Assert.True( ci.Commit( ChangeSetViewWithWorkItems.ItemsToCommit( ci.InternalChangeSet_GetItems( true ), new System.Collections.Generic.List<ChangeSetItem> { seen } ), "edited" ) );
			// After the commit nothing remains pending.
			Assert.Empty( ci.InternalChangeSet_GetItems( true ) );
		}

		/// <summary>A commit from the change set view with a work item checked gives the item the commit comment with its change set.</summary>
		[Fact]
		public void CommitWithACheckedWorkItemCommentsOnIt()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			// Creates a work item in project 1 through the server's item service. AddItem2 fills
			// in its ID by ref.
			MantisLib.MantisItem mi = new MantisLib.MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e committed item";
			Assert.Equal( MantisLib.EnumFuncRetVal.SUCCESS, ci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.WriteAllText( Path.Combine( _strDir, "work", "a.txt" ), "fixed\n" );
			ChangeSetViewWithWorkItems view = new ChangeSetViewWithWorkItems( gci );
			// The browse control is found by name anywhere in the view's tree; [0] throws if it is
			// missing.
			BrowseForFotressItems browse = (BrowseForFotressItems)view.Controls.Find( "browseForFortressItems", true )[0];
			MantisLib.MantisItemExpanded checkedItem = new MantisLib.MantisItemExpanded();
			checkedItem.ID = mi.ID;
			// Marks the new item as checked in the view's update list, so the commit should
			// comment on it.
			browse.AddItemsToUpdateList( new System.Collections.Generic.List<MantisLib.MantisItemExpanded> { checkedItem }, true, true );

			// Commits the view's selected pending items, here the edit to a.txt.
			view.CommitSelectedItems();
			Assert.Empty( ci.InternalChangeSet_GetItems( true ) );
			MantisLib.MantisItemFullDetail full;
			Assert.Equal( MantisLib.EnumFuncRetVal.SUCCESS, ci.Connection.DragnetServiceInstance.ListItemFullDetails( mi.ID, out full ) );
			// The commit must add exactly one comment to the item.
			MantisLib.MantisItemComment comment = Assert.Single( full.Comments );
			// The comment names the work item and links a change set that holds only a.txt.
			Assert.Contains( "Work items: " + mi.ID, comment.Content );
			Assert.Equal( "$/docs/a.txt", Assert.Single( comment.VaultChangeSet.VaultChangeSetItems ).FullPath );
		}

		/// <summary>A commit from the change set view with the option "Keep files checked out after check in" keeps the file checked out, listed in the view at once.</summary>
		[Fact]
		public void CommitFromTheViewKeepsTheFileCheckedOutByTheOption()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			ci.UserOptions.SetBool( "KeepCheckedOut", true );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.WriteAllText( Path.Combine( _strDir, "work", "a.txt" ), "kept\n" );
			ChangeSetViewWithWorkItems view = new ChangeSetViewWithWorkItems( gci );
			view.CommitSelectedItems();
			// Version 2 proves the edit was committed.
			Assert.Equal( 2, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).Version );
			// The view lists the file at once as an Unmodified check out, which is the kept check
			// out.
			Assert.Equal( ChangeSetItemType.Unmodified, ( (ChangeSetItem)( (ListViewItem)Assert.Single( ( (ListView)view.Controls.Find( "listviewChangeSetItems", true )[0] ).Items ) ).Tag ).Type );
		}

		/// <summary>A commit from the change set view with the options Unchanged files on check in = Check in (the list's first item) and "Remove local copy after check in" checks the unchanged file in and removes the working copies.</summary>
		[Fact]
		public void CommitFromTheViewChecksInUnchangedFilesAndRemovesLocalCopiesByTheOptions()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			// "0" selects the list's first choice, Check in.
			ci.UserOptions.SetString( "CheckInUnchangedFiles", "0" );
			ci.UserOptions.SetBool( "RemoveLocalCopy", true );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			// a.txt is checked out but never edited. Committing it is what the unchanged-file
			// option has to handle.
			new ChangeSetViewWithWorkItems( gci ).CommitSelectedItems();
			// Version 2 shows the unchanged file was checked in anyway.
			Assert.Equal( 2, ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ).Version );
			Assert.False( File.Exists( Path.Combine( _strDir, "work", "a.txt" ) ) );
		}

		/// <summary>A pending rename, committed, renames the working file, which stays current (not Missing).</summary>
		[Fact]
		public void CommittedRenameRenamesTheWorkingFile()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			VaultClientFile b = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// The rename is appended to the pending change set directly, without the GUI.
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, string.Empty, string.Empty, b.ID, b.FullPath, "b2.txt" ) );
			ci.InternalChangeSet_Append( items );
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "renamed" ) );
			VaultClientFile b2 = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b2.txt" );
			// The old name must be gone from disk and the new one must hold the original content.
			Assert.False( File.Exists( Path.Combine( _strDir, "work", "b.txt" ) ) );
			Assert.Equal( "b.txt\n", File.ReadAllText( Path.Combine( _strDir, "work", "b2.txt" ) ) );
			// Status Current means the renamed working file is tracked, not reported Missing.
			Assert.Equal( WorkingFolderFileStatus.Current, ci.GetWorkingFolder( b2 ).GetStatus( b2 ) );
		}

		/// <summary>Shelve All of an edit, an add and a rename, then Unshelve (dialogs answered), brings the three back.</summary>
		[Fact]
		public void ShelveAndUnshelveAnEditAnAddAndARename()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			VaultClientFile b = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" );
			// d.txt does not exist in the repository; it becomes a pending add.
			string strA = Path.Combine( _strDir, "work", "a.txt" ), strD = Path.Combine( _strDir, "work", "d.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.WriteAllText( strA, "shelved edit\n" );
			File.WriteAllText( strD, "added\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strD, "$/docs/d.txt" ) );
			items.Add( new ChangeSetItem_Rename( VaultDateTime.Now, string.Empty, string.Empty, b.ID, b.FullPath, "b2.txt" ) );
			ci.InternalChangeSet_Append( items );
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				// After shelving, everything is reverted so Unshelve has to restore all three
				// changes. The check out is undone with the local copy replaced, the rest of the
				// pending items are undone, and d.txt is deleted.
				Assert.True( gci.ShelveAll() );
				ci.UndoCheckOut( new VaultClientFile[] { a }, LocalCopyType.Replace );
				foreach ( ChangeSetItem item in ci.InternalChangeSet_GetItems( false ) )
				{
					ci.InternalChangeSet_Undo( item );
				}
				File.Delete( strD );

				Assert.True( gci.Unshelve() );
			}
			finally
			{
				timer.Stop();
			}
			// A rescanned list of what Unshelve brought back.
			System.Collections.Generic.List<ChangeSetItem> back = new System.Collections.Generic.List<ChangeSetItem>( System.Linq.Enumerable.Cast<ChangeSetItem>( ci.InternalChangeSet_GetItems( true ) ) );
			Assert.Equal( 3, back.Count );
			Assert.Contains( back, i => i.Type == ChangeSetItemType.Modified && i.DisplayRepositoryPath == "$/docs/a.txt" );
			Assert.Contains( back, i => i.Type == ChangeSetItemType.AddFile && i.DisplayRepositoryPath == "$/docs/d.txt" );
			// The rename keeps its old path and shows the new one.
			Assert.Contains( back, i => i.Type == ChangeSetItemType.Rename && ( (ChangeSetItem_Rename)i ).OldRepositoryPath == "$/docs/b.txt" && i.DisplayRepositoryPath == "$/docs/b2.txt" );
			Assert.Equal( "shelved edit\n", File.ReadAllText( strA ) );
			// The added file is recreated on disk with its shelved content.
			Assert.Equal( "added\n", File.ReadAllText( strD ) );
		}

		/// <summary>Shelve All of a snapshot and a branch of $/docs and a share of its a.txt, then Unshelve, pends them from $/docs again; their commit makes them.</summary>
		[Fact]
		public void ShelveAndUnshelveASnapshotABranchAndAShare()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			VaultClientFolder docs = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Snapshot of $/docs to $/snap, branch to $/br, and a share of a.txt into the root.
			// All three are only pending until the commit.
			items.Add( new ChangeSetItem_Snapshot( VaultDateTime.Now, string.Empty, string.Empty, docs.FullPath, "$/snap", docs.ObjVerID, false ) );
			items.Add( new ChangeSetItem_CopyBranch( VaultDateTime.Now, string.Empty, string.Empty, docs.FullPath, "$/br", docs.ObjVerID, false ) );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			items.Add( new ChangeSetItem_Share( VaultDateTime.Now, string.Empty, string.Empty, a.ID, a.FullPath, "$" ) );
			ci.InternalChangeSet_Append( items );
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				Assert.True( gci.ShelveAll() );
				// All pending items are undone, so only Unshelve can bring them back.
				foreach ( ChangeSetItem item in ci.InternalChangeSet_GetItems( false ) )
				{
					ci.InternalChangeSet_Undo( item );
				}
				Assert.True( gci.Unshelve() );
			}
			finally
			{
				timer.Stop();
			}
			ChangeSetItemColl back = ci.InternalChangeSet_GetItems( true );
			Assert.Equal( 3, back.Count );
			// Committing the three restored items creates the shared file, the snapshot and the
			// branch.
			Assert.True( ci.Commit( back, "snapshot, branch and share" ) );
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/a.txt" ) );
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/snap/a.txt" ) );
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/br/b.txt" ) );
		}

		/// <summary>Shelve All of a file checked out but not edited (Unmodified), then Unshelve, checks it out again unchanged.</summary>
		[Fact]
		public void ShelveAndUnshelveAnUnmodifiedCheckOut()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			// the unshelved copy has a new time: only CRCs tell that its content is the baseline's
			ci.UserOptions.SetBool( "DetectModifiedFilesWithCRCs", true );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			// Checked out and left unedited, a.txt is an Unmodified pending item.
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				Assert.True( gci.ShelveAll() );
				// The check out is undone with the local copy replaced, so Unshelve has to check
				// the file out again.
				ci.UndoCheckOut( new VaultClientFile[] { a }, LocalCopyType.Replace );
				Assert.True( gci.Unshelve() );
			}
			finally
			{
				timer.Stop();
			}
			// Exactly one item comes back, still Unmodified, and the file keeps its committed
			// content.
			ChangeSetItem back = (ChangeSetItem)Assert.Single( ci.InternalChangeSet_GetItems( true ) );
			Assert.Equal( ChangeSetItemType.Unmodified, back.Type );
			Assert.Equal( "a.txt\n", File.ReadAllText( Path.Combine( _strDir, "work", "a.txt" ) ) );
		}

		/// <summary>With the option "Undo the changes after shelving" (ShelveUndoChanges), Shelve All undoes the shelved edit's check out.</summary>
		[Fact]
		public void ShelveAllWithUndoChangesUndoesTheCheckOut()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			// With this option Shelve All also undoes the shelved changes.
			ci.UserOptions.SetBool( "ShelveUndoChanges", true );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			string strA = Path.Combine( _strDir, "work", "a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.WriteAllText( strA, "shelved edit\n" );
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				Assert.True( gci.ShelveAll() );
			}
			finally
			{
				timer.Stop();
			}
			// The check out is released, nothing is pending, and the working copy holds the
			// committed "a.txt\n" again.
			Assert.False( ci.IsCheckedOutByMeOnAnyMachine( a ) );
			Assert.Empty( ci.InternalChangeSet_GetItems( true ) );
			Assert.Equal( "a.txt\n", File.ReadAllText( strA ) );
		}

		/// <summary>An edit shelved on version 1, unshelved onto a working copy of version 2, goes onto version 1 and needs a merge (not plain Edited, whose commit would drop version 2).</summary>
		[Fact]
		public void UnshelveOntoANewerVersionNeedsAMerge()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			string strA = Path.Combine( _strDir, "work", "a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.WriteAllText( strA, "shelved edit\n" );
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				Assert.True( gci.ShelveAll() );
				// The file stays checked out after shelving, so this edit is committed as version
				// 2.
				File.WriteAllText( strA, "version 2\n" );
				ci.LocalRefresh();
				Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "v2" ) );
				// The shelved edit was based on version 1 and is now unshelved onto the version 2
				// copy.
				Assert.True( gci.Unshelve() );
			}
			finally
			{
				timer.Stop();
			}
			// The file object is fetched again because the commit changed the tree.
			a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( "shelved edit\n", File.ReadAllText( strA ) );
			// Conflict status marks that a merge is needed before a commit.
			Assert.Equal( WorkingFolderFileStatus.Conflict, ci.GetWorkingFolder( a ).GetStatus( a ) );
		}

		/// <summary>Unshelve onto a working copy edited since asks first (FormGetPrompt): "Keep the local file" keeps the edit.</summary>
		[Fact]
		public void UnshelveOntoALocalEditAsksBeforeOverwriting()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			VaultClientFile a = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			string strA = Path.Combine( _strDir, "work", "a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( a, VaultCheckOutTypes.CheckOut, null ) ).Status );
			File.WriteAllText( strA, "shelved edit\n" );
			Timer timer = new Timer();
			timer.Interval = 300;
			// Selects the radio button at index 2 on any FormGetPrompt, then answers OK as usual.
			// The choice depends on the order of the form's controls.
			timer.Tick += delegate( object sender, EventArgs e )
			{
				foreach ( Form form in Application.OpenForms )
				{
					if ( form is FormGetPrompt )
					{
						( (RadioButton)form.Controls[2] ).Checked = true; // Keep the local file
					}
				}
				AnswerDialogs( sender, e );
			};
			timer.Start();
			try
			{
				Assert.True( gci.ShelveAll() );
				// The check out is undone first. The attribute is then cleared so the local edit
				// can be written over the baseline copy.
				ci.UndoCheckOut( new VaultClientFile[] { a }, LocalCopyType.Replace );
				File.SetAttributes( strA, FileAttributes.Normal );
				File.WriteAllText( strA, "local edit\n" );
				Assert.True( gci.Unshelve() );
			}
			finally
			{
				timer.Stop();
			}
			// The local edit survives the Unshelve because the prompt kept the local file.
			Assert.Equal( "local edit\n", File.ReadAllText( strA ) );
		}

		/// <summary>The GUI client's worker runs StatusSearchQuery in the status search view: Checked Out By finds the file checked out.</summary>
		[Fact]
		public void WorkerStatusSearchFindsCheckedOutFiles()
		{
			System.Threading.Thread thread;
			GUIClientThread worker;
			// Creates the GUI client thread and its worker, and asserts that creation succeeded.
			Assert.True( GUIClientThread.CreateThreadInstance( null, VaultConnection.AccessLevelType.Normal, out thread, out worker ) );
			// The thread has to be running before commands are sent to the worker.
			thread.Start();
			// The set-up goes through the worker's own GUI client instance.
			ClientInstance ci = StartWithDocs( worker.GUIClientInstance );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/b.txt" ), VaultCheckOutTypes.CheckOut, null ) ).Status );
			// The view is created through the client as a managed view, so the search results go
			// to it.
			StatusSearchView view = (StatusSearchView)worker.GUIClientInstance.CreateManagedViewControl( ViewControlType.StatusSearchView );
			long nID = worker.MakeNewCommandID();
			// The query runs with check-out-by settings and command ID nID.
			worker.BeginCommand( new GUIClientThreadCommand( nID, GUIClientThreadCommandType.StatusSearchQuery, true, new StatusSearchSettings( StatusSearchType.CHECKOUTBY ) ) );
			// Fetches nID's result, which must be true, before the view is checked.
			Assert.True( worker.GetCommandResult( nID, true ) );
			// Only b.txt was checked out, so it is the single result.
			Assert.Equal( "$/docs/b.txt", Assert.Single( view.Items ).DisplayRepositoryPath );
			// A JoinThread command is sent to the worker thread.
			worker.BeginCommand( new GUIClientThreadCommand( worker.MakeNewCommandID(), GUIClientThreadCommandType.JoinThread, false ) );
		}

		/// <summary>Find in files takes a folder typed with a trailing slash as the folder: "$/docs/" answers as "$/docs" does (not 1221, path not found).</summary>
		[Fact]
		public void FindInFilesTakesAFolderTypedWithATrailingSlash()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			FindInFilesByFolderQuery q = new FindInFilesByFolderQuery();
			q.RepID = ci.ActiveRepositoryID;
			q.SearchString = "a";
			q.FolderPath = "$/docs";
			FindInFilesData[] arData;
			// The status for "$/docs" is recorded whatever it is, since an index service may be
			// absent.
			int nStatus = ci.Connection.FindInFilesByFolder( q, out arData );
			q.FolderPath = "$/docs/";
			// The folder with a trailing slash must give the same status.
			Assert.Equal( nStatus, ci.Connection.FindInFilesByFolder( q, out arData ) );
		}

		/// <summary>The search view's Filename Search takes * and ? as wildcards: "b*.txt" finds $/docs/b.txt.</summary>
		[Fact]
		public void FilenameSearchTakesWildcards()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = StartWithDocs( gci );
			StatusSearchSettings settings = new StatusSearchSettings( StatusSearchType.FILENAME );
			// The pattern "b*.txt" must match b.txt and not a.txt.
			settings.Filename = "b*.txt";
			// FindItems must return exactly one item, with the path $/docs/b.txt.
			Assert.Equal( "$/docs/b.txt", ( (StatusSearchViewItem)Assert.Single( StatusSearchView.FindItems( ci, settings ) ) ).DisplayRepositoryPath );
		}
	}
}
