using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Utility class to manage the sorting of individual columns.  Uses the SortOrder enum
	/// to manage the column sort order, and provides for the indexed ColumnHeader.
	/// </summary>
	public class SortedListViewExSortColumn
	{
		/// <summary>
		/// Column header pointer for a sortable column.
		/// </summary>
		public readonly ColumnHeader ColHeader;


		/// <summary>
		/// Sort order pointer
		/// </summary>
		public SortOrder ColSortOrder
		{
			get; set;
		}
		
		/// <summary>
		/// ColHeader is fixed for the entry's life and only the sort order changes. Entries are
		/// matched to headers by reference.
		/// </summary>
		public SortedListViewExSortColumn(ColumnHeader ch, SortOrder soCol)
		{
			ColHeader = ch;
			this.ColSortOrder = soCol;
		}
	}
}
