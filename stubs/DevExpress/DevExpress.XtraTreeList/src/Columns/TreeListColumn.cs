// Stands in for DevExpress.XtraTreeList.Columns.TreeListColumn (not served): one column of the tree list.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.Columns
{
	/// <summary>
	/// One column of a TreeList. A new column is hidden (VisibleIndex -1) until Visible or VisibleIndex
	/// is set. Nodes keep their values by the column's position in TreeList.Columns (AbsoluteIndex).
	/// </summary>
	public class TreeListColumn
	{
		private TreeList _treeList;
		private int _nAbsoluteIndex = -1;
		private string _strCaption = string.Empty;
		private string _strFieldName = string.Empty;
		private string _strName = string.Empty;
		private int _nVisibleIndex = -1;
		private int _nWidth = 75;
		private SortOrder _sortOrder = SortOrder.None;
		private readonly TreeListOptionsColumn _optionsColumn;

		/// <summary>Creates a hidden column that belongs to no tree yet.</summary>
		public TreeListColumn()
		{
			_optionsColumn = new TreeListOptionsColumn(Changed);
		}

		/// <summary>The header text.</summary>
		public string Caption
		{
			get { return _strCaption; }
			set { _strCaption = (value ?? string.Empty); Changed(); }
		}

		/// <summary>The name of the field the column shows; TreeListNode.GetValue also takes it.</summary>
		public string FieldName
		{
			get { return _strFieldName; }
			set { _strFieldName = (value ?? string.Empty); }
		}

		/// <summary>The column's name (as the designer gives it).</summary>
		public string Name
		{
			get { return _strName; }
			set { _strName = (value ?? string.Empty); }
		}

		/// <summary>What the user may do with the column.</summary>
		public TreeListOptionsColumn OptionsColumn
		{
			get { return _optionsColumn; }
		}

		/// <summary>
		/// Whether the column is shown. Showing a hidden column puts it after the visible ones; hiding
		/// it sets VisibleIndex to -1.
		/// </summary>
		public bool Visible
		{
			get { return _nVisibleIndex >= 0; }
			set
			{
				if (value == Visible)
				{
					return;
				}
				VisibleIndex = value ? ((_treeList != null) ? _treeList.Columns.VisibleCount : int.MaxValue) : -1;
			}
		}

		/// <summary>The column's place among the visible columns, left to right; -1 hides it.</summary>
		public int VisibleIndex
		{
			get { return _nVisibleIndex; }
			set
			{
				_nVisibleIndex = (value < 0) ? -1 : value;
				if (_treeList != null)
				{
					_treeList.Columns.NormalizeVisibleIndexes(this);
				}
				Changed();
			}
		}

		/// <summary>
		/// The column's width in pixels. The tree stretches or shrinks all visible columns in
		/// proportion to their widths so that together they fill the tree's width.
		/// </summary>
		public int Width
		{
			get { return _nWidth; }
			set { _nWidth = Math.Max(value, 1); Changed(); }
		}

		/// <summary>The direction the tree sorts its nodes by this column; None when it doesn't.</summary>
		public SortOrder SortOrder
		{
			get { return _sortOrder; }
			set
			{
				_sortOrder = value;
				if (_treeList != null)
				{
					_treeList.OnColumnSortChanged(this);
				}
			}
		}

		/// <summary>The column's position in TreeList.Columns; -1 while it belongs to no tree.</summary>
		public int AbsoluteIndex
		{
			get { return _nAbsoluteIndex; }
		}

		/// <summary>The tree the column belongs to, or null.</summary>
		public TreeList TreeList
		{
			get { return _treeList; }
		}

		internal void SetOwner(TreeList treeList, int nAbsoluteIndex)
		{
			_treeList = treeList;
			_nAbsoluteIndex = nAbsoluteIndex;
		}

		internal void SetVisibleIndexQuietly(int nVisibleIndex)
		{
			_nVisibleIndex = nVisibleIndex;
		}

		internal void SetSortOrderQuietly(SortOrder sortOrder)
		{
			_sortOrder = sortOrder;
		}

		private void Changed()
		{
			if (_treeList != null)
			{
				_treeList.LayoutChanged();
			}
		}

		/// <summary>Returns the caption, or the field name when there is no caption.</summary>
		public override string ToString()
		{
			return (_strCaption.Length > 0) ? _strCaption : _strFieldName;
		}
	}
}
