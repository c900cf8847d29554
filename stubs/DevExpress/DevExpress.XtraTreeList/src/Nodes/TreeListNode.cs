// Stands in for DevExpress.XtraTreeList.Nodes.TreeListNode (not served): one node (row) of the tree list.
using System;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>
	/// One node of a TreeList: a value per column, child nodes, a check mark and image indexes into the
	/// tree's SelectImageList and StateImageList (-1 for none). Created by TreeList.AppendNode.
	/// </summary>
	public class TreeListNode
	{
		private readonly TreeList _treeList;
		private readonly TreeListNode _parentNode;
		private readonly TreeListNodes _nodes;
		private object[] _values;
		private bool _bExpanded = false;
		private bool _bChecked = false;
		private int _nSelectImageIndex = -1;
		private int _nStateImageIndex = -1;
		private object _tag = null;

		internal TreeListNode(TreeList treeList, TreeListNode parentNode, object[] values)
		{
			_treeList = treeList;
			_parentNode = parentNode;
			_values = values ?? new object[0];
			_nodes = new TreeListNodes(treeList, this);
		}

		/// <summary>The tree the node belongs to.</summary>
		public TreeList TreeList
		{
			get { return _treeList; }
		}

		/// <summary>The parent node, or null for a root node.</summary>
		public TreeListNode ParentNode
		{
			get { return _parentNode; }
		}

		/// <summary>The child nodes.</summary>
		public TreeListNodes Nodes
		{
			get { return _nodes; }
		}

		/// <summary>Whether the node has child nodes.</summary>
		public bool HasChildren
		{
			get { return _nodes.Count > 0; }
		}

		/// <summary>The nesting depth: 0 for a root node.</summary>
		public int Level
		{
			get { return (_parentNode == null) ? 0 : _parentNode.Level + 1; }
		}

		/// <summary>Whether the child nodes are shown.</summary>
		public bool Expanded
		{
			get { return _bExpanded; }
			set
			{
				if (_bExpanded != value)
				{
					_bExpanded = value;
					_treeList.OnNodeExpandedChanged(this);
				}
			}
		}

		/// <summary>The node's check mark (shown when OptionsView.ShowCheckBoxes is on).</summary>
		public bool Checked
		{
			get { return _bChecked; }
			set
			{
				if (_bChecked != value)
				{
					_bChecked = value;
					_treeList.Invalidate();
				}
			}
		}

		/// <summary>The index of the node's image in the tree's SelectImageList; -1 for none.</summary>
		public int SelectImageIndex
		{
			get { return _nSelectImageIndex; }
			set { _nSelectImageIndex = value; _treeList.LayoutChanged(); }
		}

		/// <summary>The index of the node's image in the tree's StateImageList; -1 for none.</summary>
		public int StateImageIndex
		{
			get { return _nStateImageIndex; }
			set { _nStateImageIndex = value; _treeList.LayoutChanged(); }
		}

		/// <summary>Data the owner keeps with the node.</summary>
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// The node's value in a column, given as the TreeListColumn, its AbsoluteIndex (int) or its
		/// FieldName (string). Null when the column is unknown or the node has no value for it.
		/// </summary>
		public object GetValue(object columnID)
		{
			int nIndex = ColumnIndexOf(columnID);
			return (nIndex >= 0 && nIndex < _values.Length) ? _values[nIndex] : null;
		}

		/// <summary>
		/// Sets the node's value in a column (given as for GetValue) and repaints. An unknown column is
		/// refused.
		/// </summary>
		public void SetValue(object columnID, object value)
		{
			int nIndex = ColumnIndexOf(columnID);
			if (nIndex < 0)
			{
				throw new ArgumentException("No such column: " + columnID, "columnID");
			}
			if (nIndex >= _values.Length)
			{
				Array.Resize(ref _values, nIndex + 1);
			}
			_values[nIndex] = value;
			_treeList.OnNodeValueChanged(this);
		}

		private int ColumnIndexOf(object columnID)
		{
			TreeListColumn column = columnID as TreeListColumn;
			if (column != null)
			{
				return (column.TreeList == _treeList) ? column.AbsoluteIndex : -1;
			}
			if (columnID is int)
			{
				int nIndex = (int)columnID;
				return (nIndex >= 0 && nIndex < _treeList.Columns.Count) ? nIndex : -1;
			}
			string strFieldName = columnID as string;
			if (strFieldName != null)
			{
				column = _treeList.Columns[strFieldName];
				return (column != null) ? column.AbsoluteIndex : -1;
			}
			return -1;
		}
	}
}
