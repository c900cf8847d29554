/*
 * Checks the tree's linking rules. InsertChild puts each new child at the head of its parent's
 * child list. A TreeCursor follows parent, first-child and next-sibling links and returns false
 * without moving when a link is missing. Replace splices a detached node into another node's
 * place.
 */
using ValroNia.VaultVsipClient;
using ValroNia.VaultVsipClient.BasicTree;
using Xunit;

namespace VaultVsipClient.Tests
{
	public class BasicTreeTests
	{
		[Fact]
		public void ChildrenAreWalkedFromTheNewestAndTheCursorStopsAtTheEnds()
		{
			TreeNode root = new TreeNode();
			TreeNode first = new TreeNode(), second = new TreeNode(), grandChild = new TreeNode();
			// Each insert goes to the front, so root's children are walked as second, then first.
			root.InsertChild(first);
			root.InsertChild(second);
			second.InsertChild(grandChild);

			TreeCursor cursor = new TreeCursor(grandChild);
			// Depth counts the links up to the root: root is 0, second is 1 and grandChild is 2.
			Assert.Equal(2u, grandChild.Depth);
			cursor.MoveRoot();
			Assert.Same(root, cursor.CurrentNode);
			Assert.False(cursor.MoveParent());
			Assert.True(cursor.MoveFirstChild());
			Assert.Same(second, cursor.CurrentNode);
			Assert.True(cursor.MoveNextSibling());
			Assert.Same(first, cursor.CurrentNode);
			Assert.False(cursor.MoveNextSibling());
			// A failed move leaves the cursor where it was, as the next assert shows.
			Assert.False(cursor.MoveFirstChild());
			Assert.Same(first, cursor.CurrentNode);
		}

		[Fact]
		public void ReplacingASiblingRelinksItsNeighboursAndReparentsItsChildren()
		{
			TreeNode root = new TreeNode();
			TreeNode last = new TreeNode(), middle = new TreeNode(), head = new TreeNode();
			root.InsertChild(last);
			root.InsertChild(middle);
			root.InsertChild(head);
			TreeNode child = new TreeNode();
			// The walk order under root is head, middle, last, so middle has a neighbour on each
			// side.
			middle.InsertChild(child);

			TreeNode replacement = new TreeNode();
			middle.Replace(replacement);

			Assert.Same(replacement, head.NextSibling);
			Assert.Same(last, replacement.NextSibling);
			Assert.Same(root, replacement.Parent);
			Assert.Same(child, replacement.FirstChild);
			Assert.Same(replacement, child.Parent);
			Assert.Null(middle.Parent);
			Assert.Null(middle.FirstChild);
			Assert.Null(middle.NextSibling);
		}

		[Fact]
		public void ANodeStillInATreeCannotReplaceAnother()
		{
			TreeNode root = new TreeNode(), child = new TreeNode();
			root.InsertChild(child);

			// Here child is the node taking the fresh node's place, and it still has a parent, so
			// Replace throws.
			Assert.Throws<VsipClientException>(() => new TreeNode().Replace(child));
		}
	}
}
