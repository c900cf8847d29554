// Stands in for DevExpress.XtraTreeList.Columns.TreeListColumnCollection (not served): the columns of a tree list.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraTreeList.Columns
{
	/// <summary>
	/// The columns of a TreeList, in the order they were added (AbsoluteIndex). Display order is by
	/// VisibleIndex.
	/// </summary>
	public class TreeListColumnCollection : IEnumerable
	{
		private readonly TreeList _treeList;
		private readonly List<TreeListColumn> _listColumns = new List<TreeListColumn>();

		internal TreeListColumnCollection(TreeList treeList)
		{
			_treeList = treeList;
		}

		/// <summary>The number of columns.</summary>
		public int Count
		{
			get { return _listColumns.Count; }
		}

		/// <summary>The column at the given AbsoluteIndex.</summary>
		public TreeListColumn this[int nIndex]
		{
			get { return _listColumns[nIndex]; }
		}

		/// <summary>The column with the given field name, or null.</summary>
		public TreeListColumn this[string strFieldName]
		{
			get { return _listColumns.Find(delegate(TreeListColumn c) { return string.Equals(c.FieldName, strFieldName, StringComparison.OrdinalIgnoreCase); }); }
		}

		/// <summary>
		/// Adds the columns at the end. A column that already belongs to a tree is refused.
		/// </summary>
		public void AddRange(TreeListColumn[] columns)
		{
			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}
			foreach (TreeListColumn column in columns)
			{
				if (column == null)
				{
					throw new ArgumentNullException("columns", "The array holds a null column.");
				}
				if (column.TreeList != null)
				{
					throw new ArgumentException("The column " + column + " already belongs to a tree list.", "columns");
				}
			}
			foreach (TreeListColumn column in columns)
			{
				column.SetOwner(_treeList, _listColumns.Count);
				_listColumns.Add(column);
			}
			NormalizeVisibleIndexes(null);
			_treeList.LayoutChanged();
		}

		/// <summary>The enumerator over the columns in AbsoluteIndex order.</summary>
		public IEnumerator GetEnumerator()
		{
			return _listColumns.GetEnumerator();
		}

		/// <summary>The number of visible columns.</summary>
		internal int VisibleCount
		{
			get { return _listColumns.FindAll(delegate(TreeListColumn c) { return c.Visible; }).Count; }
		}

		/// <summary>The visible columns, left to right.</summary>
		internal List<TreeListColumn> GetVisibleColumns()
		{
			List<TreeListColumn> listVisible = _listColumns.FindAll(delegate(TreeListColumn c) { return c.Visible; });
			// Stable order: by VisibleIndex, ties by AbsoluteIndex.
			listVisible.Sort(delegate(TreeListColumn a, TreeListColumn b)
			{
				int nRet = a.VisibleIndex.CompareTo(b.VisibleIndex);
				return (nRet != 0) ? nRet : a.AbsoluteIndex.CompareTo(b.AbsoluteIndex);
			});
			return listVisible;
		}

		/// <summary>
		/// Renumbers the visible columns 0..n-1 in VisibleIndex order. The column just given a
		/// VisibleIndex (moved) is taken out first and put back at that position, so the others make
		/// room for it.
		/// </summary>
		internal void NormalizeVisibleIndexes(TreeListColumn moved)
		{
			List<TreeListColumn> listVisible = _listColumns.FindAll(delegate(TreeListColumn c) { return c.Visible && c != moved; });
			listVisible.Sort(delegate(TreeListColumn a, TreeListColumn b)
			{
				int nRet = a.VisibleIndex.CompareTo(b.VisibleIndex);
				return (nRet != 0) ? nRet : a.AbsoluteIndex.CompareTo(b.AbsoluteIndex);
			});
			if (moved != null && moved.Visible)
			{
				listVisible.Insert(Math.Min(moved.VisibleIndex, listVisible.Count), moved);
			}
			for (int i = 0; i < listVisible.Count; i++)
			{
				listVisible[i].SetVisibleIndexQuietly(i);
			}
		}
	}
}
