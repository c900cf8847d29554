// Stands in for DevExpress.XtraTreeList.Nodes.TreeListNodes (not served): the child nodes of a node or the root
// nodes of a tree list.
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>
	/// The child nodes of one node (or the tree's root nodes), in the order they were appended.
	/// </summary>
	public class TreeListNodes : IEnumerable
	{
		private readonly TreeList _treeList;
		private readonly TreeListNode _parentNode;
		private readonly List<TreeListNode> _listNodes = new List<TreeListNode>();

		internal TreeListNodes(TreeList treeList, TreeListNode parentNode)
		{
			_treeList = treeList;
			_parentNode = parentNode;
		}

		/// <summary>The number of nodes.</summary>
		public int Count
		{
			get { return _listNodes.Count; }
		}

		/// <summary>The node at the given position.</summary>
		public TreeListNode this[int nIndex]
		{
			get { return _listNodes[nIndex]; }
		}

		/// <summary>The node that owns these nodes, or null for the root nodes.</summary>
		public TreeListNode ParentNode
		{
			get { return _parentNode; }
		}

		/// <summary>The tree the nodes belong to.</summary>
		public TreeList TreeList
		{
			get { return _treeList; }
		}

		/// <summary>The enumerator over the nodes.</summary>
		public IEnumerator GetEnumerator()
		{
			return _listNodes.GetEnumerator();
		}

		internal void Add(TreeListNode node)
		{
			_listNodes.Add(node);
		}

		internal List<TreeListNode> ToList()
		{
			return new List<TreeListNode>(_listNodes);
		}
	}
}
