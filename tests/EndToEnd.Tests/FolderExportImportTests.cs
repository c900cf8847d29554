/*
 * Drives the folder export and import windows end to end against a live server. Each test makes a
 * fresh repository through NewRepository and commits a history shaped to one case: versions,
 * labels, deletes, pins, shares, branches or moves. It then runs the export window through
 * RunWindow to write a file under _strDir, runs the import window on that file with a target path
 * typed in, and checks the resulting tree, file contents, labels or History rows. RunWindow owns
 * the message loop for each window, so every window step blocks until its timer closes that
 * window. The client cache, working folders and export files all live under one per-instance
 * directory that Dispose removes.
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
using VaultFolderExportImport;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The folder export/import tool (VaultFolderExportImport) against the server: its export window writes a folder's
	/// history (two files, two versions of one, a label, a deleted file) to a file and its import
	/// window replays that file into another folder. Both run only as windows (their work is driven
	/// by the window's messages), so this runs them under the X display tests/run.sh gives, and a
	/// timer answers their message boxes as a user would.
	/// </summary>
	public class FolderExportImportTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance per test, so each test gets its own directory and no test's
		/// cache, working folders or export files meet another's; the "N" format gives 32 hex
		/// digits with no dashes.
		/// </summary>
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2efx-" + Guid.NewGuid().ToString( "N" ) );

		public void Dispose()
		{
			// Errors from the recursive delete are swallowed, so a leftover file that cannot be
			// removed does not turn a finished test into a failure.
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		/// <summary>
		/// Adds the AddRepository call to the admin service proxy; the call is made by method name
		/// through the base proxy's Invoke, and the attributes give the SOAP action and the
		/// literal, wrapped encoding.
		/// </summary>
		class AdminProxy : VaultAdminService
		{
			/// <summary>
			/// Namespace shared by the request and response elements; the SOAP action is this value
			/// followed by "/AddRepository".
			/// </summary>
			const string NS = "http://www.dorlaren.com/schemas/vault";

			/// <summary>
			/// The header is taken from the VaultAuthValue member, which NewRepository copies from
			/// the logged-in connection, so the call carries that login's session.
			/// </summary>
			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				// Invoke returns the response's values in an array whose element 0 is the method's
				// return value; every caller requires it to be 0.
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		/// <summary>
		/// Runs f until it shows a message box (closed as a user would), bDone says so or two
		/// minutes pass; the message box's caption.
		/// </summary>
		static string RunWindow( Form f, Func<Form, bool> bDone )
		{
			// Gets one line per closed modal window, then a final "closed" or "still open" line;
			// tests compare the whole string, e.g. "Folder Export Complete\nclosed\n" for a window
			// that showed one box and then closed.
			string strCaptions = string.Empty;
			// Deadline after which the window is closed even if bDone never says so.
			DateTime dtEnd = DateTime.Now.AddMinutes( 2 );
			// A Windows Forms timer ticks on the UI thread inside Application.Run, so the handler
			// can read and close forms directly.
			Timer tm = new Timer();
			tm.Interval = 200;
			tm.Tick += delegate
			{
				// Every modal form other than f counts as a message box; f itself is not modal
				// because Application.Run shows it.
				Form[] boxes = Application.OpenForms.Cast<Form>().Where( o => o != f && o.Modal ).ToArray();
				foreach ( Form o in boxes )
				{
					strCaptions += o.Text + "\n";
					// Closing the box returns from the window's own ShowDialog call, so the
					// window's code carries on as if a user had dismissed it.
					o.Close();
				}
				// Ending waits for a tick with no open box: a tick that closed a box records its
				// caption, and the next tick then ends the run, giving the box's caller one
				// interval to go on. Once a caption is recorded, bDone is no longer called,
				// because the condition short-circuits.
				if ( boxes.Length == 0 && ( strCaptions.Length > 0 || bDone( f ) || DateTime.Now > dtEnd ) )
				{
					// Stopped first so no later tick re-enters while the window is being closed.
					tm.Stop();
					// as a user would: the window's Cancel/Close button (Esc)
					( (IButtonControl)f.CancelButton ).PerformClick();
					// Records whether the cancel click alone closed the window; tests expect
					// "closed".
					strCaptions += f.Visible ? "still open\n" : "closed\n";
					if ( f.Visible )
					{
						// Closing the main form ends Application.Run below, so RunWindow always
						// returns.
						f.Close();
					}
				}
			};
			tm.Start();
			// Blocks until f closes; Application.Run ends its loop when its main form closes.
			Application.Run( f );
			return strCaptions;
		}

		/// <summary>The history rows of folder f and the items below it.</summary>
		internal static VaultHistoryItem[] History( ClientInstance ci, int nRepID, VaultClientFolder f )
		{
			// Asks for every history row of the folder and of everything below it.
			VaultHistoryQueryRequest req = new VaultHistoryQueryRequest();
			req.RepID = nRepID;
			req.TopID = f.ID;
			req.TopName = f.FullPath;
			req.IsFolder = true;
			req.Recursive = true;
			// A date range wide enough to take in every transaction these tests make.
			req.BeginDate = new VaultDateTime( 2000, 1, 1 );
			req.EndDate = new VaultDateTime( 2100, 1, 1 );
			req.Sorts = new long[] { 0 };
			int nRows = 0;
			string strToken = null;
			// The begin call returns the row count and a token; rows are then fetched by index
			// from 0 to nRows - 1, and the token is released.
			Assert.Equal( 0, ci.Connection.BeginHistoryQuery( req, 100, ref nRows, ref strToken ) );
			VaultHistoryItem[] hist = null;
			Assert.Equal( 0, ci.Connection.GetHistoryQueryItems( strToken, 0, nRows - 1, ref hist ) );
			// Releases the server-side query named by the token once its rows are read.
			ci.Connection.EndHistoryQuery( strToken );
			return hist;
		}

		/// <summary>A client logged in as admin with a new repository open.</summary>
		GUIClientInstance NewRepository( string strURL, string strPassword, out VaultRepositoryInfo rep )
		{
			GUIClientInstance gci = new GUIClientInstance();
			// Full access level, the same one given to the shadow folder setup below.
			gci.Init( null, VaultConnection.AccessLevelType.All );
			ClientInstance ci = gci.ClientInstance;
			// The client's cache goes under this test's directory, so Dispose removes it with
			// everything else.
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.All, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			// The proxy reuses the connection's URL, cookies and auth header, so the server sees
			// the admin session logged in above.
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = ci.Connection.Cookies;
			adm.VaultAuthValue = ci.Connection.AdminService.VaultAuthValue;
			// The tick count keeps names apart across runs against the same server, e.g. "e2efx"
			// followed by an 18-digit number.
			string strRepName = "e2efx" + DateTime.Now.Ticks;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			// The list is read after the add so that the new repository's ID and unique ID, which
			// SetActiveRepositoryID needs, can be found by name.
			ci.ListRepositories( ref reps );
			rep = Array.Find( reps, r => r.RepName == strRepName );
			// Later commits, queries and both windows act on this repository through gci.
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			return gci;
		}

		[Fact]
		public void ExportedFolderHistoryImportsIntoAnotherFolder()
		{
			// The server URL is taken from the environment; the test fails at once with that
			// message when it is missing.
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			// Falls back to "admin" when no password is given.
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";

			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( strURL, strPassword, out rep );
			ClientInstance ci = gci.ClientInstance;

			// a folder with a, b, c and sub/s; a and s changed, a labelled and sub at the version that change made, c deleted
			string strSrc = Directory.CreateDirectory( Path.Combine( _strDir, "src", "sub" ) ).Parent.FullName;
			// Both folders and all four files go into one commit, so they share the comment "added
			// a, b, c".
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/src" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/src/sub" ) );
			foreach ( string strName in new string[] { "a.txt", "b.txt", "c.txt", "sub/s.txt" } )
			{
				// Each file's text names the file and its version, e.g. "a.txt version 1\n", so
				// later reads tell versions apart.
				File.WriteAllText( Path.Combine( strSrc, strName ), strName + " version 1\n" );
				items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( strSrc, strName ), "$/src/" + strName ) );
			}
			Assert.True( ci.Commit( items, "added a, b, c" ) );
			// b's first object version, which the rollback below names.
			long nB1 = ci.TreeCache.Repository.Root.FindFileRecursive( "$/src/b.txt" ).ObjVerID;
			// A working folder lets Get, CheckOut and the edits below become pending changes;
			// "sub/s.txt" resolves to work/sub/s.txt.
			ci.TreeCache.SetWorkingFolder( "$/src", Directory.CreateDirectory( Path.Combine( _strDir, "work" ) ).FullName );
			// a, b and s are all edited, so the "changed a" transaction gives each of them a
			// second version.
			foreach ( string strName in new string[] { "a.txt", "b.txt", "sub/s.txt" } )
			{
				VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/src/" + strName );
				ci.Get( f, true, MakeWritableType.MakeWritable, SetFileTimeType.Current, MergeType.OverWrite, null );
				ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing" );
				File.WriteAllText( Path.Combine( _strDir, "work", strName ), strName + " version 2\n" );
			}
			// Commits every pending change (the three edits) as one transaction.
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "changed a" ) );
			VaultClientFile fa = ci.TreeCache.Repository.Root.FindFileRecursive( "$/src/a.txt" );
			// Labels a at its second version, the one just committed.
			ci.AddLabel( fa.FullPath, fa.ObjVerID, "rel1", "first release" );
			VaultClientFolder fsub = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/src/sub" );
			// Labels sub at the folder version that s's change made.
			ci.AddLabel( fsub.FullPath, fsub.ObjVerID, "sub1", "sub as a changed" );
			ChangeSetItemColl del = new ChangeSetItemColl();
			del.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/src/c.txt" ).ID, "$/src/c.txt" ) );
			// b rolled back to its first version (the one its add made)
			del.Add( new ChangeSetItem_Rollback( VaultDateTime.Now, null, null, nB1, "$/src/b.txt" ) );
			Assert.True( ci.Commit( del, "deleted c" ) );

			// export $/src as the tool's start does, then import it into $/imported
			string strFile = Path.Combine( _strDir, "src.vfe" );
			// bDone is always false: the export runs by itself and ends with its completion box,
			// and the run stops on the tick after that box closes.
			string strMessages = RunWindow( new frmExport( gci, "$/src", strFile, true, string.Empty ), f => false );
			Assert.Equal( "Folder Export Complete\nclosed\n", strMessages );
			bool bClicked = false;
			// Taken before the import, so any imported transaction dated earlier must carry a
			// copied date.
			VaultDateTime dtImport = VaultDateTime.Now;
			// On the first tick, types the target into the only editable text box and clicks the
			// accept button; the window is done once a text box shows the completion text. No box
			// is expected, so the captions end as just "closed".
			strMessages = RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/imported";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} );
			Assert.Equal( "closed\n", strMessages );

			// the target folder holds the history: versions, the label, the deleted file
			ci.Refresh();
			VaultClientFolder imp = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/imported" );
			// Only a and b remain: c is deleted and sub is a folder, not a file.
			Assert.Equal( new string[] { "a.txt", "b.txt" }, imp.Files.Cast<VaultClientFile>().Select( x => x.Name ).OrderBy( x => x ).ToArray() );
			VaultClientFile ia = ci.TreeCache.Repository.Root.FindFileRecursive( "$/imported/a.txt" );
			// Two versions: the add and the edit; the label adds no version.
			Assert.Equal( 2, ia.Version );
			// Exactly one deleted object below the target, and it must be c.
			VaultDeletedObject vdo = Assert.Single( ci.ListDeletedObjects( "$/imported", true ) );
			Assert.Equal( "c.txt", vdo.Name );
			VaultHistoryItem[] hist = History( ci, rep.RepID, imp );
			// Distinct is needed because a commit's comment repeats on every row it touched;
			// sorting makes the order fixed.
			Assert.Equal( new string[] { "added a, b, c", "changed a", "deleted c", "first release", "sub as a changed" }, hist.Select( h => h.Comment ).Distinct().OrderBy( x => x ).ToArray() );
			// the imported transactions carry the exported ones' dates, not the import's
			VaultHistoryItem[] src = History( ci, rep.RepID, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/src" ) );
			// Each replayed transaction is compared with the source row of the same comment, to
			// within 10 ms.
			foreach ( string strComment in new string[] { "added a, b, c", "changed a", "deleted c" } )
			{
				VaultDateTime dtImported = hist.First( h => h.Comment == strComment ).TxDate;
				Assert.True( dtImported < dtImport, strComment + " imported at " + dtImported );
				Assert.InRange( dtImported.Subtract( src.First( h => h.Comment == strComment ).TxDate ).TotalSeconds, -0.01, 0.01 );
			}
			// The imported deletion carries the source delete transaction's date as well.
			Assert.InRange( vdo.DeletionDate.Subtract( src.First( h => h.Comment == "deleted c" ).TxDate ).TotalSeconds, -0.01, 0.01 );
			string strToken;
			long nLabels, nBelow;
			// Label query on a alone; labels are fetched by index 0 to nLabels - 1, and the token
			// is then released.
			ci.BeginLabelQuery( ia.FullPath, ia.ID, false, false, 100, out nLabels, out nBelow, out strToken );
			VaultLabelItemX[] labels;
			ci.GetLabelQueryItems_Main( strToken, 0, nLabels - 1, out labels );
			ci.Connection.EndLabelQuery( strToken );
			Assert.Equal( "rel1", Assert.Single( labels ).Label );
			VaultClientFolder isub = imp.FindFolderRecursive( "$/imported/sub" );
			ci.BeginLabelQuery( isub.FullPath, isub.ID, false, false, 100, out nLabels, out nBelow, out strToken );
			ci.GetLabelQueryItems_Main( strToken, 0, nLabels - 1, out labels );
			ci.Connection.EndLabelQuery( strToken );
			Assert.Equal( "sub1", Assert.Single( labels ).Label );
			// The imported sub's label names the same folder version number the source sub had
			// when it was labelled.
			Assert.Equal( fsub.Version, labels[0].Version );
			string strGet = Directory.CreateDirectory( Path.Combine( _strDir, "get" ) ).FullName;
			// Fetches a's latest version into a plain folder, which needs no working folder
			// mapping.
			ci.GetToNonWorkingFolder( ia, true, true, MakeWritableType.Off, SetFileTimeType.Current, "$/imported", strGet, null );
			Assert.Equal( "a.txt version 2\n", File.ReadAllText( Path.Combine( strGet, "a.txt" ) ) );
			ci.GetToNonWorkingFolder( ci.TreeCache.Repository.Root.FindFileRecursive( "$/imported/b.txt" ), true, true, MakeWritableType.Off, SetFileTimeType.Current, "$/imported", strGet, null );
			// The replayed rollback leaves b with its first version's text.
			Assert.Equal( "b.txt version 1\n", File.ReadAllText( Path.Combine( strGet, "b.txt" ) ) );
		}

		[Fact]
		public void FolderImportsIntoANewFolderOfANewParent()
		{
			VaultRepositoryInfo rep;
			// Same server settings as the first test, without its check for a missing URL.
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;
			// One local file serves as the content of both adds.
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "n.txt" ), "new\n" );
			// Two commits, the first also creating $/two, so the export holds two transactions.
			foreach ( string strName in new string[] { "n.txt", "o.txt" } )
			{
				ChangeSetItemColl items = new ChangeSetItemColl();
				if ( strName == "n.txt" )
				{
					items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/two" ) );
				}
				items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "n.txt" ), "$/two/" + strName ) );
				Assert.True( ci.Commit( items, "added " + strName ) );
			}
			string strFile = Path.Combine( _strDir, "two.vfe" );
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$/two", strFile, true, string.Empty ), f => false ) );
			// neither $/np nor $/np/inner exists: the last step makes both with the moves into them
			bool bClicked = false;
			// The target is two levels below the root, and neither level exists yet.
			Assert.Equal( "closed\n", RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/np/inner";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} ) );
			ci.Refresh();
			Assert.Equal( new string[] { "n.txt", "o.txt" }, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/np/inner" ).Files.Cast<VaultClientFile>().Select( x => x.Name ).OrderBy( x => x ).ToArray() );
			// The root holds only np and two, so the import leaves no other folder behind at the
			// root.
			Assert.Equal( new string[] { "np", "two" }, ci.TreeCache.Repository.Root.Folders.Cast<VaultClientFolder>().Select( x => x.Name ).OrderBy( x => x ).ToArray() );
		}

		[Fact]
		public void FolderWithAPinImportsIntoANewFolder()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;

			// a pin below the exported folder: the import keeps the folder as a subfolder of a new "Import into" folder
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "p.txt" ), "pinned\n" );
			// One commit adds p, q and sub/r, all with the same text.
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/pin" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "p.txt" ), "$/pin/p.txt" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "p.txt" ), "$/pin/q.txt" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/pin/sub" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "p.txt" ), "$/pin/sub/r.txt" ) );
			Assert.True( ci.Commit( items, "added p" ) );
			items = new ChangeSetItemColl();
			// Pins p at its current object version.
			items.Add( new ChangeSetItem_Pin( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/pin/p.txt" ).ObjVerID, "$/pin/p.txt" ) );
			Assert.True( ci.Commit( items, "pinned p" ) );
			// and a snapshot of its subfolder
			items = new ChangeSetItemColl();
			// Snapshots sub at its current version into $/pin/snap, inside the exported folder.
			items.Add( new ChangeSetItem_Snapshot( VaultDateTime.Now, null, null, "$/pin/sub", "$/pin/snap", ci.TreeCache.Repository.Root.FindFolderRecursive( "$/pin/sub" ).ObjVerID, false ) );
			Assert.True( ci.Commit( items, "snapshot" ) );
			string strFile = Path.Combine( _strDir, "pin.vfe" );
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$/pin", strFile, true, string.Empty ), f => false ) );
			bool bClicked = false;
			Assert.Equal( "closed\n", RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/pinned";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} ) );
			ci.Refresh();
			// The exported folder lands as "pin" under the typed target.
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/pinned/pin/q.txt" ) );
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/pinned/pin/p.txt" ) );
			// The snapshot's copy of r comes through the import as well.
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/pinned/pin/snap/r.txt" ) );

			// closed while it imports: the import waits for the answer to its question, then stops
			frmImport fc = new frmImport( gci, strFile );
			bool bCompleteWhileAsked = false;
			// Checks every 3 seconds for a box asking the user a question.
			Timer tc = new Timer();
			tc.Interval = 3000;
			tc.Tick += delegate
			{
				// The first modal form other than the import window is taken as that question.
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault( o => o != fc && o.Modal );
				if ( box != null )
				{
					tc.Stop();
					// While the question is open, the completion text must not have appeared yet;
					// the test asserts this is false.
					bCompleteWhileAsked = fc.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
					box.Close();
				}
			};
			// Shown fires once the window is visible: the handler types the target, clicks the
			// accept button, starts the watcher and queues the close.
			fc.Shown += delegate
			{
				fc.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/cancelled";
				( (IButtonControl)fc.AcceptButton ).PerformClick();
				tc.Start();
				// BeginInvoke queues Close behind the current message, so the import started by
				// the click is already running when the close is asked for.
				fc.BeginInvoke( new MethodInvoker( fc.Close ) );
			};
			// Runs until fc closes; the watcher's answer to the box is what allows it to close.
			Application.Run( fc );
			Assert.False( bCompleteWhileAsked );
			ci.Refresh();
			// The stopped import left nothing at its target.
			Assert.Null( ci.TreeCache.Repository.Root.FindFolderRecursive( "$/cancelled" ) );
		}

		[Fact]
		public void SnapshotAndCopyBranchCopyTheFolderVersionTheyName()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;

			// a.txt v1, the folder's version then noted, a.txt v2
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "a.txt" ), "v1\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/s" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "a.txt" ), "$/s/a.txt" ) );
			Assert.True( ci.Commit( items, "v1" ) );
			// The folder's object version after v1, named later by the snapshot and the branch.
			long nV1 = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/s" ).ObjVerID;
			ci.TreeCache.SetWorkingFolder( "$/s", Directory.CreateDirectory( Path.Combine( _strDir, "work" ) ).FullName );
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/s/a.txt" );
			ci.Get( f, true, MakeWritableType.MakeWritable, SetFileTimeType.Current, MergeType.OverWrite, null );
			ci.CheckOut( f, VaultCheckOutTypes.CheckOut, "editing" );
			File.WriteAllText( Path.Combine( _strDir, "work", "a.txt" ), "v2\n" );
			// Commits a's edit, making v2 the latest version.
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), "v2" ) );
			// a snapshot and a copy branch of the older folder version (as unshelved or imported ones name it) hold a.txt v1
			foreach ( ChangeSetItem item in new ChangeSetItem[] { new ChangeSetItem_Snapshot( VaultDateTime.Now, null, null, "$/s", "$/snap", nV1, false ),
				new ChangeSetItem_CopyBranch( VaultDateTime.Now, null, null, "$/s", "$/br", nV1, false ) } )
			{
				items = new ChangeSetItemColl();
				items.Add( item );
				// Each item is committed alone, with its type string as the comment.
				Assert.True( ci.Commit( items, item.TypeString ) );
				// Gets each copy into a folder named by its leaf, e.g. "snap" or "br".
				string strGet = Directory.CreateDirectory( Path.Combine( _strDir, "get", RepositoryPath.GetLeafName( item.DisplayRepositoryPath ) ) ).FullName;
				ci.GetToNonWorkingFolder( ci.TreeCache.Repository.Root.FindFileRecursive( item.DisplayRepositoryPath + "/a.txt" ), true, true, MakeWritableType.Off, SetFileTimeType.Current, item.DisplayRepositoryPath, strGet, null );
				// v1 text shows that the copy took the folder version nV1, not the latest one.
				Assert.Equal( "v1\n", File.ReadAllText( Path.Combine( strGet, "a.txt" ) ) );
			}
		}

		[Fact]
		public void FolderWithAFilePinnedAfterItsUndeleteExports()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "u.txt" ), "u\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/und" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "u.txt" ), "$/und/u.txt" ) );
			Assert.True( ci.Commit( items, "added u" ) );
			items = new ChangeSetItemColl();
			// Deletes u by its ID.
			items.Add( new ChangeSetItem_DeleteFile( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/und/u.txt" ).ID, "$/und/u.txt" ) );
			Assert.True( ci.Commit( items, "deleted u" ) );
			// The delete must leave exactly one deleted object, whose ID, path and deletion ID the
			// undelete needs.
			VaultDeletedObject vdo = Assert.Single( ci.ListDeletedObjects( "$/und", true ) );
			items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_Undelete( VaultDateTime.Now, null, null, vdo.ID, vdo.FullPath, vdo.DeletionID ) );
			Assert.True( ci.Commit( items, "undeleted u" ) );
			// the pin ties u's version to a transaction; the export walks back through the delete
			items = new ChangeSetItemColl();
			// Pins the undeleted u at its current object version.
			items.Add( new ChangeSetItem_Pin( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/und/u.txt" ).ObjVerID, "$/und/u.txt" ) );
			Assert.True( ci.Commit( items, "pinned u" ) );
			// Only the export's completion is checked; nothing is imported here.
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$/und", Path.Combine( _strDir, "und.vfe" ), true, string.Empty ), f => false ) );
		}

		[Fact]
		public void BranchOfAFolderChangedThroughItsSharedFileImports()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "b.txt" ), "b1\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/sb" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/sb/sub" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "b.txt" ), "$/sb/sub/b.txt" ) );
			Assert.True( ci.Commit( items, "added b" ) );
			VaultClientFile fb = ci.TreeCache.Repository.Root.FindFileRecursive( "$/sb/sub/b.txt" );
			items = new ChangeSetItemColl();
			// Shares b into $/sb, so $/sb/b.txt is the same object as $/sb/sub/b.txt.
			items.Add( new ChangeSetItem_Share( VaultDateTime.Now, null, null, fb.ID, fb.FullPath, "$/sb" ) );
			Assert.True( ci.Commit( items, "shared b" ) );
			// b changed at its other place makes the version of sub that is branched
			File.WriteAllText( Path.Combine( _strDir, "b.txt" ), "b2\n" );
			items = new ChangeSetItemColl();
			// Commits the new text through the shared path, using the ID and object version read
			// before the share.
			items.Add( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, fb.ID, fb.ObjVerID, Path.Combine( _strDir, "b.txt" ), "$/sb/b.txt" ) );
			Assert.True( ci.Commit( items, "changed b" ) );
			VaultClientFolder sub = ci.TreeCache.Repository.Root.FindFolderRecursive( "$/sb/sub" );
			items = new ChangeSetItemColl();
			// Branches sub at the folder version that the change through the share made.
			items.Add( new ChangeSetItem_CopyBranch( VaultDateTime.Now, null, null, sub.FullPath, "$/sb/br", sub.ObjVerID, false ) );
			Assert.True( ci.Commit( items, "branched sub" ) );
			string strFile = Path.Combine( _strDir, "sb.vfe" );
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$/sb", strFile, true, string.Empty ), f => false ) );
			bool bClicked = false;
			Assert.Equal( "closed\n", RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/sbi";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} ) );
			ci.Refresh();
			string strGet = Directory.CreateDirectory( Path.Combine( _strDir, "get" ) ).FullName;
			ci.GetToNonWorkingFolder( ci.TreeCache.Repository.Root.FindFileRecursive( "$/sbi/br/b.txt" ), true, true, MakeWritableType.Off, SetFileTimeType.Current, "$/sbi/br", strGet, null );
			// The imported branch's b holds the changed text, so the branch took sub's later
			// version.
			Assert.Equal( "b2\n", File.ReadAllText( Path.Combine( strGet, "b.txt" ) ) );
		}

		[Fact]
		public void FilesMovedOutOfTheFolderKeepTheirHistoryInTheImport()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "b.txt" ), "b\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			// Creates $/out beside $/mo, to receive the moves.
			foreach ( string strPath in new string[] { "$/out", "$/mo", "$/mo/sub" } )
			{
				items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, strPath ) );
			}
			foreach ( string strPath in new string[] { "$/mo/a.txt", "$/mo/b.txt", "$/mo/sub/s.txt" } )
			{
				// Every file gets the same text; only history is compared here.
				items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "b.txt" ), strPath ) );
			}
			Assert.True( ci.Commit( items, "added" ) );
			// b and sub (with s) moved out of $/mo: their history in $/mo stays in the export
			items = new ChangeSetItemColl();
			// Both moves share one transaction, "moved out".
			items.Add( new ChangeSetItem_Move( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFileRecursive( "$/mo/b.txt" ).ID, "$/mo/b.txt", "$/out" ) );
			items.Add( new ChangeSetItem_Move( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/mo/sub" ).ID, "$/mo/sub", "$/out" ) );
			Assert.True( ci.Commit( items, "moved out" ) );
			string strFile = Path.Combine( _strDir, "mo.vfe" );
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$/mo", strFile, true, string.Empty ), f => false ) );
			bool bClicked = false;
			Assert.Equal( "closed\n", RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/moi";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} ) );
			ci.Refresh();
			// Each row becomes its type, comment and first misc field, and the rows are sorted, so
			// the source and imported histories compare as plain lists.
			Func<string, string[]> rows = strPath => History( ci, rep.RepID, ci.TreeCache.Repository.Root.FindFolderRecursive( strPath ) )
				.Select( h => h.HistItemType + " " + h.Comment + " " + h.MiscInfo1 ).OrderBy( x => x ).ToArray();
			Assert.Equal( rows( "$/mo" ), rows( "$/moi" ) );
		}

		[Fact]
		public void MovedFolderImportsWithItsHistory()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "m.txt" ), "m1\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/src2" ) );
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/parent" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "m.txt" ), "$/src2/m.txt" ) );
			Assert.True( ci.Commit( items, "added m" ) );
			items = new ChangeSetItemColl();
			// Moves $/src2 under $/parent, giving it the path $/parent/src2.
			items.Add( new ChangeSetItem_Move( VaultDateTime.Now, null, null, ci.TreeCache.Repository.Root.FindFolderRecursive( "$/src2" ).ID, "$/src2", "$/parent" ) );
			Assert.True( ci.Commit( items, "moved src2" ) );
			// changed after the move: the export holds the add, the move (in which src2 itself gets no version) and the change
			VaultClientFile fm = ci.TreeCache.Repository.Root.FindFileRecursive( "$/parent/src2/m.txt" );
			File.WriteAllText( Path.Combine( _strDir, "m.txt" ), "m2\n" );
			items = new ChangeSetItemColl();
			// Edits m at its path after the move, making m's second version.
			items.Add( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, fm.ID, fm.ObjVerID, Path.Combine( _strDir, "m.txt" ), fm.FullPath ) );
			Assert.True( ci.Commit( items, "changed m" ) );
			string strFile = Path.Combine( _strDir, "src2.vfe" );
			// Exports the folder from its moved location.
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$/parent/src2", strFile, true, string.Empty ), f => false ) );
			bool bClicked = false;
			Assert.Equal( "closed\n", RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/src2i";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} ) );
			ci.Refresh();
			// Two versions arrive: the add and the change after the move.
			Assert.Equal( 2, ci.TreeCache.Repository.Root.FindFileRecursive( "$/src2i/m.txt" ).Version );
		}

		[Fact]
		public void RepositoryRootImportsIntoAFolder()
		{
			VaultRepositoryInfo rep;
			GUIClientInstance gci = NewRepository( Environment.GetEnvironmentVariable( "VAULT_E2E_URL" ), Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", out rep );
			ClientInstance ci = gci.ClientInstance;
			File.WriteAllText( Path.Combine( Directory.CreateDirectory( _strDir ).FullName, "a.txt" ), "a\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/ra" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, Path.Combine( _strDir, "a.txt" ), "$/ra/a.txt" ) );
			Assert.True( ci.Commit( items, "added a" ) );
			// $ is exported with the repository's objects and imported with the staging folder standing for it
			string strFile = Path.Combine( _strDir, "root.vfe" );
			// Exports the repository root itself.
			Assert.Equal( "Folder Export Complete\nclosed\n", RunWindow( new frmExport( gci, "$", strFile, true, string.Empty ), f => false ) );
			bool bClicked = false;
			Assert.Equal( "closed\n", RunWindow( new frmImport( gci, strFile ), f =>
			{
				if ( !bClicked )
				{
					f.Controls.OfType<TextBox>().First( t => !t.ReadOnly ).Text = "$/rooti";
					( (IButtonControl)f.AcceptButton ).PerformClick();
					bClicked = true;
				}
				return f.Controls.OfType<TextBox>().Any( t => t.Text == "The import is complete." );
			} ) );
			ci.Refresh();
			// The root's folders arrive under the typed target, e.g. $/ra/a.txt at
			// $/rooti/ra/a.txt.
			Assert.NotNull( ci.TreeCache.Repository.Root.FindFileRecursive( "$/rooti/ra/a.txt" ) );
		}
	}
}
