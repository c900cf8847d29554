/*
 * End-to-end xUnit tests that drive the GUI client against a live server whose URL comes from
 * VAULT_E2E_URL. Start builds a fresh repository per test through a separate admin session. A
 * Windows Forms timer calling AnswerDialogs (or a lambda) answers the modal dialogs that History
 * and CheckOut open while they block. HistoryWindow reads and closes the resulting history
 * explorer window. Results are checked by the window title's row count, the working folder on
 * disk, check-out state, and the MessageEvent text gathered in _messages.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The GUI client's History Filter - Add Favorite and its Check Out of refused and of not yet got files (GUIClientInstance)
	/// against the server under the web host (VAULT_E2E_URL). Dialogs are answered by a timer.
	/// </summary>
	public class FavoriteCheckOutTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own temp folder, which
		/// Dispose deletes recursively.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2efc-" + Guid.NewGuid().ToString( "N" ) );
		readonly StringBuilder _messages = new StringBuilder();
		/// <summary>
		/// Set before a history run and read once by AnswerDialogs, which clears it so the filter
		/// dialog is edited and favorited only once per run.
		/// </summary>
		Func<VaultHistoryQueryRequest, VaultHistoryQueryRequest> _filter;
		string _strFavorite;
		string _strURL;
		VaultRepositoryInfo _rep;

		public void Dispose()
		{
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>
		/// Receives MessageEvents after Start registers this instance as a listener; the text is
		/// used as assertion messages and is searched for refusal reasons.
		/// </summary>
		public void HandleEvent( MessageEvent e )
		{
			_messages.AppendLine( e.Message.ToString() );
		}

		/// <summary>A logged-in client on a new repository holding $/docs/a.txt, b.txt, d.txt (two commits) and $/pinned/c.txt.</summary>
		GUIClientInstance Start()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			_strURL = strURL;
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			ClientInstance ci = gci.ClientInstance;
			// Keeps the shadow-folder cache under this test's temp folder, so client state is not
			// shared between tests.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			ci.EventEngine.addListener( this, typeof( MessageEvent ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			// The tick count makes the repository name unique per run, so every test starts from
			// the same four files with no earlier history.
			string strRepName = "e2efc" + DateTime.Now.Ticks;
			// A separate admin proxy with its own cookie container logs in, and its token is
			// placed in VaultAuthValue before AddRepository is called.
			ShareBranchTests.AdminProxy adm = new ShareBranchTests.AdminProxy();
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
			_rep = rep;

			Directory.CreateDirectory( _strDir );
			string strSrc = Path.Combine( _strDir, "a.txt" );
			// One source file feeds every add, so all four repository files hold "text\n", which
			// the check-out test later reads back.
			File.WriteAllText( strSrc, "text\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/a.txt" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/pinned" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/pinned/c.txt" ) );
			Assert.True( ci.Commit( items, "first" ), _messages.ToString() );
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/b.txt" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/d.txt" ) );
			Assert.True( ci.Commit( items, "second" ), _messages.ToString() );
			// The working folder is set only after both commits, so none of the files exist yet
			// under work.
			ci.TreeCache.SetWorkingFolder( "$/", Path.Combine( _strDir, "work" ) );
			return gci;
		}

		static RepositoryExplorer.RepositoryExplorerSelection Select( VaultClientFolder folder, params VaultClientFile[] files )
		{
			RepositoryExplorer.RepositoryExplorerSelection sel = new RepositoryExplorer.RepositoryExplorerSelection();
			// Any file makes this a file selection; with none, the folder itself is the selection.
			sel.SelectionState = ( files.Length > 0 ) ? RepositoryExplorer.SelectionStateType.File : RepositoryExplorer.SelectionStateType.Folder;
			sel.SelectedFolder = folder;
			sel.SelectedFiles = files;
			return sel;
		}

		/// <summary>History Filter: _filter changes its query, then Favorites - Add Favorite named _strFavorite; other modal dialogs OK.</summary>
		void AnswerDialogs( object sender, EventArgs e )
		{
			// Reversed so the most recently opened form is tried first; at most one form is
			// handled per tick because of the return below.
			foreach ( Form form in Application.OpenForms.Cast<Form>().Reverse() )
			{
				if ( form.Text == "Favorite name" )
				{
					form.Controls.OfType<TextBox>().First().Text = _strFavorite;
					form.DialogResult = DialogResult.OK;
				}
				else if ( form is HistoryFilter && _filter != null )
				{
					HistoryFilter dlg = (HistoryFilter)form;
					dlg.FormData = _filter( dlg.FormData );
					_filter = null;
					// The Add Favorite menu item is private, so it is read by reflection.
					// BeginInvoke runs its click after this tick returns, and the "Favorite name"
					// dialog it opens is answered on a later tick.
					MenuItem add = (MenuItem)typeof( HistoryFilter ).GetField( "menuItemAddFavorite", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( dlg );
					dlg.BeginInvoke( new MethodInvoker( add.PerformClick ) );
				}
				else if ( form.Modal && !( form is HistoryFilter ) )
				{
					form.DialogResult = DialogResult.OK;
				}
				else
				{
					continue;
				}
				return;
			}
		}

		/// <summary>The title (with its row count) of the history explorer window that run opens; the window is closed.</summary>
		static string HistoryWindow( Action run )
		{
			// run blocks while its dialogs are answered by the timer. Afterwards exactly one
			// FormHistoryExplorer must be open, or Single throws. Closing it keeps the next call's
			// Single valid.
			run();
			Form form = Application.OpenForms.OfType<FormHistoryExplorer>().Single();
			string strTitle = form.Text;
			form.Close();
			return strTitle;
		}

		[Fact]
		public void FavoriteFromHistoryFilterIsSavedAndListsTheFiltersRows()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			VaultClientFolder docs = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			VaultUser admin = ci.GetUserList().Single( u => u.Login == "admin" );
			// A Windows Forms timer ticks on the UI thread, so it runs inside the modal loops that
			// History and CheckOut enter.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				// no users, names or actions chosen; then the user admin and the action Add
				foreach ( bool bSome in new bool[] { false, true } )
				{
					// Appending bSome ("False" or "True") keeps the two favorite names distinct
					// even when the ticks match.
					_strFavorite = "e2efc" + DateTime.Now.Ticks + bSome;
					// With bSome false, the query is returned unchanged, so the favorite holds the
					// unfiltered query.
					_filter = q => { if ( bSome ) { q.Users = new VaultUser[] { admin }; q.Actions = new long[] { (long)HistoryAction.Add }; } return q; };
					string strFiltered = HistoryWindow( () => gci.History( Select( docs ) ) );
					VaultHistoryFavorite fav = ci.HistoryFavorites.SingleOrDefault( f => f.Name == _strFavorite );
					Assert.True( fav != null, _messages.ToString() );
					// Equal titles, row counts included, show that the saved favorite reproduces
					// the rows of the filter it came from.
					Assert.Equal( strFiltered, HistoryWindow( () => gci.HistoryFavoriteQuery( Select( docs ), fav ) ) );
				}
			}
			finally
			{
				timer.Stop();
			}
			// Removes every favorite that has this test's name prefix, so the shared favorites
			// list does not grow across runs.
			ci.DeleteHistoryFavorites( ci.HistoryFavorites.Where( f => f.Name.StartsWith( "e2efc" ) ).Select( f => f.ID ).ToArray() );
			ci.Logout();
		}

		[Fact]
		public void NameFiltersAndTheirFavoritesListTheRowsOfTheirFiles()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			VaultClientFolder docs = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" );
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				// names containing "b.tx": b.txt's add; extension "txt": the adds of a.txt, b.txt and d.txt
				foreach ( int[] kind in new int[][] { new int[] { VaultEnums.FilterRestrictions.SUBSTRING, 1 }, new int[] { VaultEnums.FilterRestrictions.INCONTAIN, 3 } } )
				{
					_strFavorite = "e2efn" + DateTime.Now.Ticks;
					_filter = q => { q.SubstringType = kind[0]; q.Substrings = new string[] { ( kind[1] == 1 ) ? "b.tx" : "txt" }; return q; };
					string strFiltered = HistoryWindow( () => gci.History( Select( docs ) ) );
					// The title ends in the row count, for example "(1 items)" for the "b.tx"
					// substring.
					Assert.EndsWith( "(" + kind[1] + " items)", strFiltered );
					VaultHistoryFavorite fav = ci.HistoryFavorites.Single( f => f.Name == _strFavorite );
					Assert.Equal( strFiltered, HistoryWindow( () => gci.HistoryFavoriteQuery( Select( docs ), fav ) ) );
				}
			}
			finally
			{
				timer.Stop();
			}
			ci.DeleteHistoryFavorites( ci.HistoryFavorites.Where( f => f.Name.StartsWith( "e2efn" ) ).Select( f => f.ID ).ToArray() );
			ci.Logout();
		}

		[Fact]
		public void FolderHistoryListsItsFilesRowsOnlyWhenQueryRecursivelyIsOn()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			VaultClientFolder root = ci.TreeCache.Repository.Root;
			// With the filter dialog turned off, History opens the explorer directly, so no timer
			// is needed.
			ci.UserOptions.SetBool( "ShowHistoryFilterFolder", false );
			// the General option "Recursive" is not the history's
			ci.UserOptions.SetBool( "Recursive", false );
			string strOn = HistoryWindow( () => gci.History( Select( root ) ) );
			ci.UserOptions.SetBool( "Recursive", true );
			ci.UserOptions.SetBool( "QueryRecursively", false );
			string strOff = HistoryWindow( () => gci.History( Select( root ) ) );
			// Turning off only the general Recursive option leaves the history at 12 rows, while
			// QueryRecursively off drops it to 8.
			Assert.EndsWith( "(12 items)", strOn );
			Assert.EndsWith( "(8 items)", strOff );
			ci.Logout();
		}

		[Fact]
		public void HistoryStopsAtTheMostRowsOfTheOptions()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			ci.UserOptions.SetBool( "ShowHistoryFilterFolder", false );
			// The expected count of 3 with a fetch size of 2 shows the cap holds even when it is
			// not a multiple of the fetch size.
			ci.UserOptions.SetString( "HistoryMaxRows", "3" );
			ci.UserOptions.SetString( "HistoryFetchRows", "2" );
			Assert.EndsWith( "(3 items)", HistoryWindow( () => gci.History( Select( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ) ) ) );
			ci.Logout();
		}

		[Fact]
		public void CheckOutGetsAFileNotYetInTheWorkingFolder()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			VaultClientFolder root = ci.TreeCache.Repository.Root;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				// a.txt is not yet under the working folder; the check-out must still get it
				// there.
				gci.CheckOut( Select( root.FindFolderRecursive( "$/docs" ), root.FindFileRecursive( "$/docs/a.txt" ) ) );
			}
			finally
			{
				timer.Stop();
			}
			// The content matches what Start committed, so the file came from the server.
			Assert.Equal( "text\n", File.ReadAllText( Path.Combine( _strDir, "work", "docs", "a.txt" ) ) );
			ci.Logout();
		}

		/// <summary>Check Out of a folder with "Warn before checking out a folder" set gives the warning; Cancel checks out nothing.</summary>
		[Fact]
		public void FolderCheckOutWarnsAndCancelChecksOutNothing()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			ci.UserOptions.SetBool( "WarnCheckOutFolder", true );
			Form shown = null;
			Timer timer = new Timer();
			timer.Interval = 200;
			// Cancels every modal form and remembers the last one, so the test can check which
			// dialog appeared.
			timer.Tick += ( s, e ) => { foreach ( Form form in Application.OpenForms.Cast<Form>().Where( f => f.Modal ).ToList() ) { shown = form; form.DialogResult = DialogResult.Cancel; } };
			timer.Start();
			try
			{
				// CheckOut returns false once the warning is cancelled.
				Assert.False( gci.CheckOut( Select( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/docs" ) ) ) );
			}
			finally
			{
				timer.Stop();
			}
			Assert.IsType<WarningDialog>( shown );
			Assert.False( ci.IsCheckedOutByMeOnThisMachine( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ) ) );
			ci.Logout();
		}

		[Fact]
		public void RefusedCheckOutsAreToldInTheMessages()
		{
			GUIClientInstance gci = Start();
			ClientInstance ci = gci.ClientInstance;
			VaultClientFolder root = ci.TreeCache.Repository.Root;
			ChangeSetItemColl pins = new ChangeSetItemColl();
			foreach ( VaultClientTreeObject obj in new VaultClientTreeObject[] { root.FindFileRecursive( "$/docs/b.txt" ), root.FindFolderRecursive( "$/pinned" ) } )
			{
				// Pinning the folder $/pinned covers c.txt inside it; b.txt is pinned directly.
				pins.Add( new ChangeSetItem_Pin( VaultDateTime.Now, string.Empty, string.Empty, obj.ObjVerID, obj.FullPath ) );
			}
			Assert.True( ci.Commit( pins, "pins" ), _messages.ToString() );
			// d.txt held exclusively by admin's session on another host
			VaultClientNetLib.ClientService.VaultService other = new VaultClientNetLib.ClientService.VaultService();
			other.Url = _strURL + "/VaultService.asmx";
			other.CookieContainer = new System.Net.CookieContainer();
			string strToken = string.Empty;
			Assert.Equal( 0, other.Login( "e2efc-other-host", false, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", null, ref strToken ) );
			other.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			other.VaultAuthValue.Token = strToken;
			VaultRequestCheckOut req = new VaultRequestCheckOut();
			req.ItemPath = "$/docs/d.txt";
			req.CheckOutType = VaultCheckOutTypes.Exclusive;
			VaultRequestCheckOut[] reqs = new VaultRequestCheckOut[] { req };
			// Both the call and the per-request response must report status 0, or d.txt is not
			// actually held.
			Assert.Equal( 0, other.CheckOutFiles( _rep.RepID, ref reqs ) );
			Assert.Equal( 0, reqs[0].Response.Status );
			// Refresh brings the pins and the other session's check-out into the tree cache; the
			// root is re-read before and after the check-out because of this.
			ci.Refresh();

			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += AnswerDialogs;
			timer.Start();
			try
			{
				root = ci.TreeCache.Repository.Root;
				// Clearing the messages leaves only the check-out messages to be searched.
				_messages.Length = 0;
				gci.CheckOut( Select( root.FindFolderRecursive( "$/docs" ), root.FindFileRecursive( "$/docs/a.txt" ), root.FindFileRecursive( "$/docs/b.txt" ), root.FindFileRecursive( "$/docs/d.txt" ) ) );
				gci.CheckOut( Select( root.FindFolderRecursive( "$/pinned" ) ) );
			}
			finally
			{
				timer.Stop();
			}
			root = ci.TreeCache.Repository.Root;
			Assert.True( ci.IsCheckedOutByMeOnThisMachine( root.FindFileRecursive( "$/docs/a.txt" ) ) );
			// which file, and why
			string[] lines = _messages.ToString().Split( '\n' );
			// Each pair holds a refused path and a word that must appear on the same message line
			// as that path, naming the reason.
			foreach ( string[] refused in new string[][] { new string[] { "$/docs/b.txt", "pinned" }, new string[] { "$/docs/d.txt", "exclusively" }, new string[] { "$/pinned/c.txt", "pinned" } } )
			{
				Assert.False( ci.IsCheckedOutByMeOnThisMachine( root.FindFileRecursive( refused[0] ) ), refused[0] );
				Assert.True( lines.Any( l => l.Contains( refused[0] ) && l.Contains( refused[1] ) ), refused[0] + " is not in the messages: " + _messages );
			}
			ci.Logout();
		}
	}
}
