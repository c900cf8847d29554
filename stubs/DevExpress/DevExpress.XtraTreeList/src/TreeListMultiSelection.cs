// Stands in for DevExpress.XtraTreeList.TreeListMultiSelection (not served): the selected nodes of a tree list.
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// The selected nodes of a TreeList in the order they were selected. Without
	/// OptionsSelection.MultiSelect it holds at most the focused node.
	/// </summary>
	public class TreeListMultiSelection : IEnumerable
	{
		private readonly List<TreeListNode> _listNodes = new List<TreeListNode>();

		internal TreeListMultiSelection()
		{
		}

		/// <summary>The number of selected nodes.</summary>
		public int Count
		{
			get { return _listNodes.Count; }
		}

		/// <summary>The selected node at the given position.</summary>
		public TreeListNode this[int nIndex]
		{
			get { return _listNodes[nIndex]; }
		}

		/// <summary>The enumerator over the selected nodes.</summary>
		public IEnumerator GetEnumerator()
		{
			return _listNodes.GetEnumerator();
		}

		internal bool Contains(TreeListNode node)
		{
			return _listNodes.Contains(node);
		}

		internal void Set(IEnumerable<TreeListNode> nodes)
		{
			_listNodes.Clear();
			foreach (TreeListNode node in nodes)
			{
				if (node != null && !_listNodes.Contains(node))
				{
					_listNodes.Add(node);
				}
			}
		}

		internal void Toggle(TreeListNode node)
		{
			if (!_listNodes.Remove(node))
			{
				_listNodes.Add(node);
			}
		}
	}
}
