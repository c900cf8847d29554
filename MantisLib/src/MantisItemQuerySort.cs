using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A sort column of an item query.
	/// </summary>
	[Serializable]
	public class MantisItemQuerySort
	{
		private string _column;
		private bool _sortAscending;

		/// <summary>
		/// Creates an empty MantisItemQuerySort (XML serialization needs it).
		/// </summary>
		public MantisItemQuerySort()
		{
		}

		/// <summary>
		/// Creates an ascending sort on the column.
		/// </summary>
		public MantisItemQuerySort(string column) : this(column, true)
		{
		}

		/// <summary>
		/// Creates a MantisItemQuerySort from the given values.
		/// </summary>
		public MantisItemQuerySort(string column, bool sortAscending)
		{
			_column = column;
			_sortAscending = sortAscending;
		}

		/// <summary>
		/// Column name.
		/// </summary>
		public string Column
		{
			get { return _column; }
			set { _column = value; }
		}

		/// <summary>
		/// Ascending when true.
		/// </summary>
		public bool SortAscending
		{
			get { return _sortAscending; }
			set { _sortAscending = value; }
		}
	}
}
