/*
 * Checks the work item browser: GUIClientInstance makes it once through FortressBrowserCreator,
 * shows it as a form owned by the given window, and disposes it when that owner closes. It also
 * checks that a right click in the project tree of BrowseForFotressItems selects the node under
 * the pointer.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using VaultClientPresentationLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class FortressBrowserTests
	{
		[Fact]
		public void WorkItemBrowserIsMadeOnceAndClosesWithItsOwner()
		{
			GUIClientInstance gci = new GUIClientInstance();
			int nMade = 0;
			// Counting calls to the creator shows that the second ShowFortressBrowser call shows
			// the hidden browser again instead of making another.
			gci.FortressBrowserCreator = delegate(GUIClientInstance g) { nMade++; return new Form(); };

			Form owner = new Form();
			owner.Show();
			gci.ShowFortressBrowser(owner);
			Form browser = owner.OwnedForms[0];
			browser.Hide();
			gci.ShowFortressBrowser(owner);

			Assert.Equal(1, nMade);
			Assert.True(browser.Visible);
			owner.Close();
			Assert.True(browser.IsDisposed);
		}

		/// <summary>A right click on a node of the work item tree selects it, as the node's menu (Add Item, Query, Edit, Delete) acts on the selected node.</summary>
		[Fact]
		public void RightClickSelectsTheNodeWhoseMenuOpens()
		{
			BrowseForFotressItems browse = new BrowseForFotressItems();
			TreeView tree = (TreeView)browse.Controls.Find("treeViewProjects", true)[0];
			tree.Nodes.Add(new ProjectTreeNode("p1", null, new FortressTreeNode[0]));
			tree.Nodes.Add(new ProjectTreeNode("p2", null, new FortressTreeNode[0]));
			Form form = new Form();
			form.Controls.Add(browse);
			form.Show();
			tree.SelectedNode = tree.Nodes[0];

			Rectangle r = tree.Nodes[1].Bounds;
			// OnMouseDown is protected, so reflection raises the right click directly, two pixels
			// inside the second node's bounds.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree,
				new object[] { new MouseEventArgs(MouseButtons.Right, 1, r.X + 2, r.Y + 2, 0) });
			Assert.Same(tree.Nodes[1], tree.SelectedNode);
			form.Close();
		}
	}
}
