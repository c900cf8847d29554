using System;
using System.Collections;

namespace VaultWebLib
{
	/// <summary>
	/// Base of the admin data sources' comparers: it takes the grid's sort expression ("Field" or
	/// "Field DESC") apart into the field to sort on and the direction. Sorting calls _Compare
	/// unscaled; each comparer applies Ascending where it wants the direction to count.
	/// </summary>
	public abstract class FieldComparer : IComparer
	{
		private string _strField;
		private int _nAscending;

		/// <summary>
		/// Comparer for the sort expression strSortExpression; null or empty sorts on no field, ascending.
		/// </summary>
		protected FieldComparer(string strSortExpression)
		{
			_strField = string.Empty;
			_nAscending = 1;

			if (strSortExpression != null)
			{
				string[] arParts = strSortExpression.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (arParts.Length > 0)
					_strField = arParts[0];
				if (arParts.Length > 1 && string.Compare(arParts[1], "DESC", true) == 0)
					_nAscending = -1;
			}
		}

		/// <summary>
		/// The field to sort on, as the sort expression names it.
		/// </summary>
		public string Field
		{
			get { return _strField; }
		}

		/// <summary>
		/// 1 for an ascending sort, -1 for a descending one ("DESC").
		/// </summary>
		public int Ascending
		{
			get { return _nAscending; }
		}

		int IComparer.Compare(object x, object y)
		{
			return _Compare(x, y);
		}

		/// <summary>
		/// Compares two rows on Field.
		/// </summary>
		protected abstract int _Compare(object x, object y);
	}
}
