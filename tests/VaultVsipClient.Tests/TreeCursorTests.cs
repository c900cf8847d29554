using ValroNia.VaultVsipClient;
using ValroNia.VaultVsipClient.BasicTree;
using Xunit;

namespace VaultVsipClient.Tests
{
	public class TreeCursorTests
	{
		private class Named : TreeNode
		{
			public readonly string Name;
			public Named(string name) { Name = name; }
		}

		private static string Name(TreeNode node)
		{
			return ((Named)node).Name;
		}

		[Fact]
		public void CursorWalksChildrenInReverseInsertOrderAndBackToRoot()
		{
			Named root = new Named("root");
			root.InsertChild(new Named("b"));
			root.InsertChild(new Named("a"));
			root.FirstChild.InsertChild(new Named("a1"));

			TreeCursor cursor = new TreeCursor(root);
			Assert.True(cursor.MoveFirstChild());
			Assert.Equal("a", Name(cursor.CurrentNode));
			Assert.True(cursor.MoveFirstChild());
			Assert.Equal("a1", Name(cursor.CurrentNode));
			Assert.Equal(2u, cursor.CurrentNode.Depth);
			Assert.False(cursor.MoveFirstChild());
			Assert.False(cursor.MoveNextSibling());
			Assert.True(cursor.MoveParent());
			Assert.True(cursor.MoveNextSibling());
			Assert.Equal("b", Name(cursor.CurrentNode));
			Assert.False(cursor.MoveNextSibling());
			cursor.MoveRoot();
			Assert.Same(root, cursor.CurrentNode);
			Assert.False(cursor.MoveParent());
		}

		[Fact]
		public void ReplaceLinksTheNewNodeInPlaceAndReparentsTheChildren()
		{
			Named root = new Named("root");
			root.InsertChild(new Named("c"));
			root.InsertChild(new Named("b"));
			root.InsertChild(new Named("a"));
			TreeNode b = root.FirstChild.NextSibling;
			b.InsertChild(new Named("b1"));

			Named x = new Named("x");
			b.Replace(x);

			Assert.Same(x, root.FirstChild.NextSibling);
			Assert.Equal("c", Name(x.NextSibling));
			Assert.Same(root, x.Parent);
			Assert.Same(x, x.FirstChild.Parent);
			Assert.Null(b.Parent);
			Assert.Null(b.FirstChild);
		}

		[Fact]
		public void ReplaceRefusesANodeThatIsInATree()
		{
			Named root = new Named("root");
			root.InsertChild(new Named("b"));
			root.InsertChild(new Named("a"));

			Assert.Throws<VsipClientException>(() => root.FirstChild.Replace(root.FirstChild.NextSibling));
		}
	}
}
