using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using MantisLib;
using VaultClientNetLib;
using VaultClientNetLib.DragnetService;
using VaultClientPresentationLib;
using VaultClientUILib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// Work items of the Default Project through the GUI client's work item pages and the work item service.
	/// </summary>
	public class WorkItemTests
	{
		static GUIClientInstance LoggedIn()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init( null, VaultConnection.AccessLevelType.Normal );
			Assert.Equal( 0, gci.ClientInstance.Login( strURL, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
			return gci;
		}

		/// <summary>A comment reads back with its text and its user (not the user as text, the subject as user).</summary>
		[Fact]
		public void CommentReadsBackWithItsTextAndUser()
		{
			DragnetWebService svc = LoggedIn().Connection.DragnetServiceInstance;
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e commented item";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
			MantisItemFullDetail full;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ListItemFullDetails( mi.ID, out full ) );
			MantisItemComment comment = new MantisItemComment();
			comment.ID = mi.ID;
			comment.Content = "e2e comment text";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ModifyItemFromSCC( full, comment ) );

			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ListItemFullDetails( mi.ID, out full ) );
			MantisItemComment read = Assert.Single( full.Comments );
			Assert.Equal( "e2e comment text", read.Content );
			Assert.NotEqual( "e2e comment text", read.UserLogin );
			Assert.Equal( "e2e commented item", full.Description );
		}

		/// <summary>A new item page, once saved, edits the item: Add Item then opens a new page, not the saved one.</summary>
		[Fact]
		public void SavedNewItemPageLeavesAddItemToANewPage()
		{
			GUIClientInstance gci = LoggedIn();
			TabManager tm = new TabManager( new VsTabStrip(), gci, false, null );
			AddEditItemControl2 page = new AddEditItemControl2( FormMode.Add, 1, gci );
			tm.ShowTab( "New Item", "Default Project", page, "1/default project/add/additem" );
			page.Controls.OfType<TextBox>().First().Text = "e2e new item page";

			Assert.True( page.Save() );
			Assert.Null( tm.FindTab( "1/default project/add/additem" ) );
		}

		/// <summary>Two files added with a description on a stored item's page are stored with its Save, byte for byte, and listed again.</summary>
		[Fact]
		public void FilesAddedOnAnItemPageAreStoredWithItsSave()
		{
			GUIClientInstance gci = LoggedIn();
			DragnetWebService svc = gci.Connection.DragnetServiceInstance;
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e attachments item";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
			MantisItemFullDetail full;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ListItemFullDetails( mi.ID, out full ) );
			string strDir = gci.MakeTempPath();
			byte[] arBig = new byte[300000];
			new Random( 87 ).NextBytes( arBig );
			File.WriteAllBytes( Path.Combine( strDir, "big.bin" ), arBig );
			File.WriteAllText( Path.Combine( strDir, "small.txt" ), "e2e small" );
			AddEditItemControl2 page = new AddEditItemControl2( FormMode.Edit, full, 1, gci );
			Form form = new Form();
			form.Controls.Add( page );
			form.Show();
			AttachmentControl control = page.Controls.OfType<AttachmentControl>().Single();
			typeof( AttachmentControl ).GetMethod( "AddFiles", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof( string[] ), typeof( string ) }, null )
				.Invoke( control, new object[] { new string[] { Path.Combine( strDir, "big.bin" ), Path.Combine( strDir, "small.txt" ) }, "e2e two files" } );
			Assert.True( page.IsDirty );
			Assert.Equal( "big.bin", control.Controls.OfType<DataGridView>().Single().Rows[0].Cells["FileName"].Value );

			Assert.True( page.Save() );
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ListItemFullDetails( mi.ID, out full ) );
			Assert.Equal( new string[] { "big.bin", "small.txt" }, full.Attachments.Select( a => a.FileName + ( a.Description == "e2e two files" ? "" : "?" ) ).OrderBy( n => n ) );
			byte[] arRead;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.GetAttachment( full.MsgID, full.Attachments.Single( a => a.FileName == "big.bin" ).AttID, out arRead ) );
			Assert.Equal( arBig, arRead );
			form.Close();
		}

		/// <summary>A stored item's row double-clicked in the tree's Additions list opens the item's page, whose attachment grid and buttons are seen in it.</summary>
		[Fact]
		public void DoubleClickedAdditionOpensItsPageWithTheAttachmentsSeen()
		{
			GUIClientInstance gci = LoggedIn();
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e double-clicked item";
			Assert.Equal( EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );
			BrowseForFotressItems browse = new BrowseForFotressItems( null, gci, false );
			browse.Dock = DockStyle.Fill;
			bool bTreeLoaded = false;
			browse.NotifyProjectTreeCreated += delegate { bTreeLoaded = true; };
			Form form = new Form();
			form.ClientSize = new System.Drawing.Size( 1000, 800 );
			form.Controls.Add( browse );
			form.Show();
			for ( DateTime dtEnd = DateTime.Now.AddSeconds( 60 ); !bTreeLoaded && DateTime.Now < dtEnd; )
				Application.DoEvents();
			TreeView tree = (TreeView)browse.Controls.Find( "treeViewProjects", true )[0];
			TreeNode project = tree.Nodes.Cast<TreeNode>().First( n => n.Text == "Default Project" );
			tree.SelectedNode = project.Nodes.Cast<TreeNode>().SelectMany( n => n.Nodes.Cast<TreeNode>() ).First( n => n.Text == "Additions" );
			VsTabStrip tabs = (VsTabStrip)browse.Controls.Find( "vsTabStrip1", true )[0];
			QueryResults results = (QueryResults)tabs.SelectedItem.Controls[0];
			ListView list = (ListView)results.Controls.Find( "listViewItems", true )[0];
			list.Items.Cast<ListViewItem>().Single( i => ( (MantisItemExpanded)i.Tag ).ID == mi.ID ).Selected = true;
			// the old details dialog is closed, so that the test goes on
			EventHandler close = delegate { foreach ( Form f in Application.OpenForms.OfType<FormBugDetails>().ToArray() ) f.Close(); };
			Application.Idle += close;
			typeof( QueryResults ).GetMethod( "listViewItems_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( results, new object[] { list, EventArgs.Empty } );
			Application.Idle -= close;

			AttachmentControl control = Assert.IsType<AddEditItemControl2>( tabs.SelectedItem.Controls[0] ).Controls.OfType<AttachmentControl>().Single();
			foreach ( string strName in new string[] { "dataGridViewAttachments", "buttonAdd", "buttonAddFromClipboard", "buttonDelete" } )
			{
				Control c = control.Controls.Find( strName, true )[0];
				System.Drawing.Rectangle rc = control.RectangleToClient( c.Parent.RectangleToScreen( c.Bounds ) );
				Assert.True( c.Height > 10 && c.Parent.ClientRectangle.Contains( c.Bounds ) && control.ClientRectangle.Contains( rc ), strName + " at " + rc );
			}
			form.Close();
		}

		/// <summary>With a saved query selected, an item ID equal to the query's ID typed in the goto box opens its own results page, not the query's.</summary>
		[Fact]
		public void GotoItemIDEqualToTheSelectedQueryIDOpensItsResults()
		{
			GUIClientInstance gci = LoggedIn();
			SavedQuery sq = null;
			MantisItemQueryFilter qf = new MantisItemQueryFilter();
			qf.ProjectLevelFilterID = 1;
			Assert.Equal( EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.SaveQuery( "e2e goto query " + DateTime.Now.Ticks, qf, ref sq ) );
			BrowseForFotressItems browse = new BrowseForFotressItems( null, gci, false );
			QueryTreeNode node = new QueryTreeNode( QueryActionType.SavedQuery, gci, sq.Name, "Default Project" );
			node.Tag = new FortressNodeTag( sq.QueryID, 1, "Default Project" );
			TreeView tree = (TreeView)browse.Controls.Find( "treeViewProjects", true )[0];
			bool bTreeLoaded = false;
			browse.NotifyProjectTreeCreated += delegate { bTreeLoaded = true; };
			Form form = new Form();
			form.Controls.Add( browse );
			form.Show();
			// the project tree that the window loads in the background is built before the test's node goes in, and before the form closes
			for ( DateTime dtEnd = DateTime.Now.AddSeconds( 60 ); !bTreeLoaded && DateTime.Now < dtEnd; )
				Application.DoEvents();
			Assert.True( bTreeLoaded );
			// with no node selected, a keyword search opens its results as well
			tree.SelectedNode = null;
			browse.ShowGotoItemOrKeywordResults( "e2e goto keyword" );
			Assert.Equal( "Query Results", ( (VsTabStrip)browse.Controls.Find( "vsTabStrip1", true )[0] ).SelectedItem.Text );
			tree.Nodes.Add( node );
			tree.SelectedNode = node;
			VsTabStrip tabs = (VsTabStrip)browse.Controls.Find( "vsTabStrip1", true )[0];
			int nTabs = tabs.Items.Count;

			browse.ShowGotoItemOrKeywordResults( sq.QueryID.ToString() );
			Assert.Equal( nTabs + 1, tabs.Items.Count );
			Assert.Equal( "Query Results (Default Project)", tabs.SelectedItem.Text );
			form.Close();
		}

		/// <summary>The item details dialog shows an item's custom fields and saves what is typed in them.</summary>
		[Fact]
		public void DetailsDialogShowsAndSavesCustomFields()
		{
			GUIClientInstance gci = LoggedIn();
			DragnetWebService svc = gci.Connection.DragnetServiceInstance;
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e custom fields item";
			mi.Custom1 = "first";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
			using ( FormBugDetails f = new FormBugDetails( gci, 1, mi.ID ) )
			{
				f.Show();
				TextBox custom1 = (TextBox)f.Controls.Find( "textBoxCustom1", true )[0];
				Assert.Equal( "first", custom1.Text );
				custom1.Text = "second";
				((Button)f.Controls.Find( "buttonUpdate", true )[0]).PerformClick();
			}

			MantisItemFullDetail full;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ListItemFullDetails( mi.ID, out full ) );
			Assert.Equal( "second", full.Custom1 );
		}

		/// <summary>The tree's Updates query lists the item modified last first: its sort, named by the column's title, reaches the server's query.</summary>
		[Fact]
		public void UpdatesListTheItemModifiedLastFirst()
		{
			DragnetWebService svc = LoggedIn().Connection.DragnetServiceInstance;
			MantisItem older = new MantisItem();
			older.ProjectID = 1;
			older.Description = "e2e updated last";
			MantisItem newer = new MantisItem();
			newer.ProjectID = 1;
			newer.Description = "e2e updated first";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref older ) );
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref newer ) );
			newer.Version = "2";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ModifyItem( newer ) );
			older.Version = "2";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ModifyItem( older ) );

			MantisItemExpanded[] items;
			CloudColl clouds;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.QueryItems( QueryTreeNode.BuildQueryFilter( QueryActionType.RecentUpdates, 1, null, 0 ), false, out items, out clouds ) );
			Assert.Equal( older.ID, items[0].ID );
		}

		/// <summary>The tree's Updates list, refreshed, shows first an item modified after it was opened: its date range ends when it runs.</summary>
		[Fact]
		public void RefreshedUpdatesListShowsTheItemModifiedSinceItOpened()
		{
			GUIClientInstance gci = LoggedIn();
			DragnetWebService svc = gci.Connection.DragnetServiceInstance;
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e modified after the list opened";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
			TabManager tm = new TabManager( new VsTabStrip(), gci, false, null );
			QueryTreeNode node = new QueryTreeNode( QueryActionType.RecentUpdates, gci, "Updates", "Default Project" );
			node.Tag = new FortressNodeTag( -1, 1, "Default Project" );
			node.ShowTabPage( tm );
			mi.Version = "2";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ModifyItem( mi ) );

			tm.RefreshQuery();
			QueryResults page = (QueryResults)tm.TabStrip.SelectedItem.Controls[0];
			Assert.Equal( mi.ID, page.Items.Select( i => i.ID ).FirstOrDefault() );
		}

		/// <summary>A saved query's results page, refreshed after the query was edited, runs the query as it now stands.</summary>
		[Fact]
		public void RefreshedSavedQueryResultsFollowTheEditedQuery()
		{
			GUIClientInstance gci = LoggedIn();
			DragnetWebService svc = gci.Connection.DragnetServiceInstance;
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e edited query item";
			mi.Version = "e2e edited " + DateTime.Now.Ticks;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
			SavedQuery sq = null;
			MantisItemQueryFilter qf = new MantisItemQueryFilter();
			qf.Version = mi.Version + " before";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.SaveQuery( mi.Version, qf, ref sq ) );
			TabManager tm = new TabManager( new VsTabStrip(), gci, false, null );
			QueryTreeNode node = new QueryTreeNode( QueryActionType.SavedQuery, gci, sq.Name, "Default Project" );
			node.Tag = new FortressNodeTag( sq.QueryID, 1, "Default Project" );
			node.ShowTabPage( tm );
			qf.Version = mi.Version;
			sq.QueryFilter = qf;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ModifyQuery( sq ) );

			tm.RefreshQuery();
			QueryResults page = (QueryResults)tm.TabStrip.SelectedItem.Controls[0];
			Assert.Equal( new int[] { mi.ID }, page.Items.Select( i => i.ID ) );
		}

		/// <summary>The Query page's default sort, Priority descending, lists the items by the priority's rank (Urgent, High, Normal, Low), not by its name.</summary>
		[Fact]
		public void QueryPageSortsByThePrioritysRank()
		{
			GUIClientInstance gci = LoggedIn();
			DragnetWebService svc = gci.Connection.DragnetServiceInstance;
			string strVersion = "e2e rank " + DateTime.Now.Ticks;
			int[] priorities = { 2, 3, 1, 4 };	// Low, High, Normal, Urgent
			int[] ids = new int[priorities.Length];
			for ( int i = 0; i < priorities.Length; i++ )
			{
				MantisItem mi = new MantisItem();
				mi.ProjectID = 1;
				mi.Description = "e2e priority " + priorities[i];
				mi.PriorityID = priorities[i];
				mi.Version = strVersion;
				Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
				ids[i] = mi.ID;
			}
			TabManager tm = new TabManager( new VsTabStrip(), gci, false, null );
			GuiClientQueryControl page = new GuiClientQueryControl( null, 1, FormMode.New, tm, gci, null, null );
			MantisItemQueryFilter qf = new MantisItemQueryFilter();
			qf.Version = strVersion;
			page.QueryFilter = qf;
			page.RunQuery( page.QueryFilter, false );

			QueryResults results = (QueryResults)tm.TabStrip.SelectedItem.Controls[0];
			Assert.Equal( new int[] { ids[3], ids[1], ids[2], ids[0] }, results.Items.Select( i => i.ID ) );
		}

		/// <summary>A list sorted by Due Date descending lists the items with no due date last, as SQL Server sorts empty values.</summary>
		[Fact]
		public void DueDateDescendingListsItemsWithoutADueDateLast()
		{
			DragnetWebService svc = LoggedIn().Connection.DragnetServiceInstance;
			MantisItem undated = new MantisItem();
			undated.ProjectID = 1;
			undated.Description = "e2e no due date";
			undated.Version = "e2e due " + DateTime.Now.Ticks;
			MantisItem dated = new MantisItem();
			dated.ProjectID = 1;
			dated.Description = "e2e due date";
			dated.Version = undated.Version;
			dated.DueDate = DateTime.Today.AddDays( 7 );
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref dated ) );
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref undated ) );
			MantisItemQueryFilter qf = new MantisItemQueryFilter();
			qf.Version = undated.Version;
			qf.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort( "Due Date", false ) };

			MantisItemExpanded[] items;
			CloudColl clouds;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.QueryItems( qf, false, out items, out clouds ) );
			Assert.Equal( new int[] { dated.ID, undated.ID }, items.Select( i => i.ID ) );
		}

		/// <summary>The admin site's proxy of the work item service, under the Vault login of gci.</summary>
		static VaultWebLib.DragnetService.DragnetWebService AdminProxy( GUIClientInstance gci )
		{
			VaultWebLib.DragnetService.DragnetWebService admin = new VaultWebLib.DragnetService.DragnetWebService();
			admin.Url = gci.Connection.DragnetServiceInstance.Url;
			admin.VaultAuthValue = gci.Connection.DragnetServiceInstance.VaultAuthValue;
			return admin;
		}

		/// <summary>An item's audit trail names the item in each of its rows (not the row's own number).</summary>
		[Fact]
		public void AuditTrailRowsNameTheirItem()
		{
			GUIClientInstance gci = LoggedIn();
			DragnetWebService svc = gci.Connection.DragnetServiceInstance;
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e audited item";
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.AddItem2( ref mi ) );
			mi.Version = "2";
			mi.PriorityID = 3;
			Assert.Equal( EnumFuncRetVal.SUCCESS, svc.ModifyItem( mi ) );

			AuditTrail[] rows;
			Assert.Equal( EnumFuncRetVal.SUCCESS, AdminProxy( gci ).ListItemAudit( mi.ID, out rows ) );
			Assert.Equal( 2, rows.Length );
			Assert.All( rows, r => Assert.Equal( mi.ID, r.ItemID ) );
		}

		/// <summary>The summaries count a project's open items by a field (here Status) per milestone.</summary>
		[Fact]
		public void SummariesCountOpenItemsByStatus()
		{
			GUIClientInstance gci = LoggedIn();
			MantisItem mi = new MantisItem();
			mi.ProjectID = 1;
			mi.Description = "e2e summarised item";
			Assert.Equal( EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );

			MilestoneSummary[] summaries;
			Assert.Equal( EnumFuncRetVal.SUCCESS, AdminProxy( gci ).ListSummaries( 1, "Status", out summaries ) );
			Assert.Contains( summaries.SelectMany( m => m.SummaryRows ), r => r.Label == "New" && r.Count > 0 );
		}
	}
}
