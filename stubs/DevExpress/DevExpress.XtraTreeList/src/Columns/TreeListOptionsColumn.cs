// Stands in for DevExpress.XtraTreeList.Columns.TreeListOptionsColumn (not served): what the user may do with a column.
using System;

namespace DevExpress.XtraTreeList.Columns
{
	/// <summary>
	/// Options of one column: editing its cells, dragging its header, sorting by it.
	/// </summary>
	public class TreeListOptionsColumn : TreeListOptions
	{
		private bool _bAllowEdit = true;
		private bool _bAllowMove = true;
		private bool _bAllowSort = true;

		internal TreeListOptionsColumn(Action onChanged) : base(onChanged)
		{
		}

		/// <summary>Whether a cell of this column opens an in-place editor.</summary>
		public bool AllowEdit
		{
			get { return _bAllowEdit; }
			set { Set(ref _bAllowEdit, value); }
		}

		/// <summary>Whether the column header can be dragged to another position.</summary>
		public bool AllowMove
		{
			get { return _bAllowMove; }
			set { Set(ref _bAllowMove, value); }
		}

		/// <summary>Whether a click on the column header (or its menu) sorts by the column.</summary>
		public bool AllowSort
		{
			get { return _bAllowSort; }
			set { Set(ref _bAllowSort, value); }
		}
	}
}
