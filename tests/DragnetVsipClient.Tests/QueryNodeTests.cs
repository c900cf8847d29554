/*
 * Builds a recent-queries folder under a fresh manager root with no server behind it, and checks
 * how it turns saved queries into child nodes. The tests cover the node's caption, IDs, action,
 * parent, document moniker and map lookup, and the name order of siblings. They also check the
 * answers that the shell's hierarchy property reads give about the folder.
 */
using MantisLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using ValroNia.DragnetVsipClient;
using Xunit;

namespace DragnetVsipClient.Tests
{
	public class QueryNodeTests
	{
		// A folder that loads nothing from the server, so no connection is needed.
		private static DragnetRecentFolder NewFolder(int nProjID)
		{
			DragnetMgrNode root = new DragnetMgrNode();
			// The folder gets the root both as object and by ID before it is added as the root's
			// child, so Parent and ProjectMgr lookups in the tests resolve through that root.
			DragnetRecentFolder folder = new DragnetRecentFolder(root, root.ID, nProjID);
			root.AddChild(folder);
			return folder;
		}

		[Fact]
		public void SavedQueryBecomesCustomQueryNodeWithItsDocumentName()
		{
			DragnetRecentFolder folder = NewFolder(7);

			// Project 7 comes from the folder and query ID 42 from the saved query; the asserts
			// below check that both reach the node unchanged.
			DragnetActionQueryNode node = folder.AddQueryNode(new SavedQuery(42, "My bugs"));

			Assert.Equal("My bugs", node.Caption);
			Assert.Equal(42, node.QueryID);
			Assert.Equal(7, node.ProjID);
			Assert.Equal(QueryAction.CustomQuery, node.Action);
			Assert.Same(folder, node.Parent);
			// The node must also be registered in the manager's map under its own ID, which is how
			// the shell finds it by item ID later.
			Assert.Same(node, folder.ProjectMgr.FindNodeInMap(node.ID));
			// The moniker joins the folder's name with the query's caption, so two saved queries
			// with the same name in one folder would share a moniker.
			Assert.Equal("dragnet://Recent/My bugs", node.MkDocument);
		}

		[Fact]
		public void SavedQueriesAreKeptInNameOrder()
		{
			DragnetRecentFolder folder = NewFolder(7);

			// Added out of order on purpose (Gamma, Alpha, Beta), so the walk below shows that
			// insertion sorts by caption rather than appending.
			folder.AddQueryNode(new SavedQuery(1, "Gamma"));
			folder.AddQueryNode(new SavedQuery(2, "Alpha"));
			folder.AddQueryNode(new SavedQuery(3, "Beta"));

			// Only custom-query children are collected, since the folder may also hold children
			// with other actions; the trailing semicolon on each caption gives
			// "Alpha;Beta;Gamma;".
			string captions = "";
			for (DragnetNode n = folder.FirstChild; n != null; n = n.NextSibling)
				if (n.Action == QueryAction.CustomQuery)
					captions += n.Caption + ";";
			Assert.Equal("Alpha;Beta;Gamma;", captions);
		}

		/// <summary>The shell walks a folder's nodes by their item IDs.</summary>
		[Fact]
		public void TheShellWalksAFolderByItemIDs()
		{
			DragnetRecentFolder folder = NewFolder(7);
			folder.AddQueryNode(new SavedQuery(1, "Alpha"));

			object first, visible, parent, hidden;
			// GetProperty returns 0 (S_OK) on success and hands back item IDs as boxed values; the
			// first child's ID is compared straight against the node's ID.
			Assert.Equal(0, folder.GetProperty(folder.ID, (int)__VSHPROPID.VSHPROPID_FirstChild, out first));
			Assert.Equal(folder.FirstChild.ID, first);
			Assert.Equal(0, folder.GetProperty(folder.ID, (int)__VSHPROPID.VSHPROPID_FirstVisibleChild, out visible));
			// The first visible child need not be the first child, so it is looked up by ID and
			// checked only to be a visible child of this folder.
			DragnetNode shown = folder.ProjectMgr.FindNodeInMap((uint)visible);
			Assert.Same(folder, shown.Parent);
			Assert.True(shown.Visible);
			Assert.Equal(0, folder.GetProperty(folder.ID, (int)__VSHPROPID.VSHPROPID_Parent, out parent));
			Assert.Equal(folder.Parent.ID, parent);
			Assert.Equal(0, folder.GetProperty(folder.ID, (int)__VSHPROPID.VSHPROPID_IsHiddenItem, out hidden));
			// The expected false is boxed before comparison, so the check also requires the
			// property to come back as a bool rather than as a number.
			Assert.Equal(false, hidden);
		}
	}
}
