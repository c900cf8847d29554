using System;
using System.Collections;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Implements the IComparer interface for a column-sorted
	/// ordering of listview items.
	/// </summary>
	public class SortedListViewExComparer : IComparer
	{
		#region Constants
		public const int SORTTYPE_TEXT = 1;
		public const int SORTTYPE_NUMERIC = 2;
		public const int SORTTYPE_DATE = 3;
		public const int SORTTYPE_FILESIZE = 4;
		public const int SORTTYPE_DETAILS = 5;
		#endregion
		protected CaseInsensitiveComparer _caseInsensitiveComparer = new CaseInsensitiveComparer();

		/// <summary>
		/// The only constructor.  Will use the relevant accessor methods to handle
		/// the sort direction within the custom comparer.
		/// </summary>
		public SortedListViewExComparer()
		{
		}

		/// <summary>
		/// Descending swaps the operands instead of negating the result. SortOrder.None yields 0,
		/// so that column never decides the order.
		/// </summary>
		protected virtual int CompareBySortedListViewExSortType(int nColIdx, SortOrder so, int nSortedListViewSortType, ListViewItem lviX, ListViewItem lviY)
		{
			int nCompareResult = 0;

			if (so != SortOrder.None) // if we actually need to sort...
			{
				String subitemX = null;
				String subitemY = null;

				// get the text from the items to compare for the column to sort by
				if (so == SortOrder.Ascending)
				{
					// A missing subitem throws here. Compare catches it and treats the pair as
					// equal.
					subitemX = (lviX.SubItems[nColIdx].Text);
					subitemY = (lviY.SubItems[nColIdx].Text);
				}
				else // must be SortOrder.Descending
				{
					subitemX = (lviY.SubItems[nColIdx].Text);
					subitemY = (lviX.SubItems[nColIdx].Text);
				}

				switch (nSortedListViewSortType)
				{
					case SORTTYPE_TEXT:
						// CaseInsensitiveComparer uses the current culture.
						nCompareResult = _caseInsensitiveComparer.Compare(subitemX, subitemY);
						break;
					
					case SORTTYPE_NUMERIC:
						if (String.IsNullOrEmpty(subitemX))
						{
							// Empty numbers compare as 0. Text that is not a number throws, and
							// Compare makes the pair equal.
							subitemX = "0";
						}
						
						if (String.IsNullOrEmpty(subitemY))
						{
							subitemY = "0";
						}
						
						long x = long.Parse(subitemX);
						nCompareResult = x.CompareTo(long.Parse(subitemY));
						break;

					case SORTTYPE_DATE:

						DateTime d1;
						DateTime d2;
						if (!String.IsNullOrEmpty(subitemX))
						{
							// Parsing uses the current culture. Empty dates sort as
							// DateTime.MinValue, so they come first when ascending.
							d1 = DateTime.Parse(subitemX);
						}
						else
						{
							d1 = DateTime.MinValue;
						}

						if (!String.IsNullOrEmpty(subitemY))
						{
							d2 = DateTime.Parse(subitemY);
						}
						else
						{
							d2 = DateTime.MinValue;
						}

						nCompareResult = d1.CompareTo(d2);
						break;

					case SORTTYPE_FILESIZE:

						// bEmptyX and bEmptyY are true when the text is present. An empty value
						// sorts before a present one.
						bool bEmptyX = !String.IsNullOrEmpty(subitemX), bEmptyY = !String.IsNullOrEmpty(subitemY);

						if (bEmptyX && bEmptyY) // not empty
						{

							long lSizeX = VaultLib.Misc.GetSizeFromPretty(subitemX);
							long lSizeY = VaultLib.Misc.GetSizeFromPretty(subitemY);
							nCompareResult = lSizeX.CompareTo(lSizeY);
						}
						else if (!bEmptyX)
						{ // empty first
							nCompareResult = bEmptyY ? -1 : 0;
						}
						else // empty second
						{
							nCompareResult = 1;
						}
						break;


					case SORTTYPE_DETAILS:

						// hack some stuff:
						// extract the file size, detect zero or empty
						// if 0 do a case insensitive text comparison (just compare subitemX and subitemY)
						// if not zero or not empty, grab file size from the pretty string and do a numeric compare
						long lFileSize1 = VaultLib.Misc.GetSizeFromPretty(subitemX);
						long lFileSize2 = VaultLib.Misc.GetSizeFromPretty(subitemY);

						// If either size reads as 0, the whole strings are compared as text.
						if ((lFileSize1 == 0) || (lFileSize2 == 0))
						{
							// use text comparison
							nCompareResult = _caseInsensitiveComparer.Compare(subitemX, subitemY);
						}
						else
						{
							if (String.IsNullOrEmpty(subitemX))
							{
								nCompareResult = -1;
							}
							else if (String.IsNullOrEmpty(subitemY))
							{
								nCompareResult = 1;
							}
							else
							{

								// This is reached only when both sizes are non-zero.
								nCompareResult = lFileSize1.CompareTo(lFileSize2);
							}
						}
						break;
				}
			}

			return nCompareResult;
		}

		#region IComparer Members

		/// <remarks>
		/// IComparer.Compare method that implements the sort.
		/// </remarks>
		public virtual int Compare(object x, object y)
		{
			int compareResult = 0;
			
			// Any exception, such as a failed cast or parse, leaves the pair equal.
			try
			{
				// create the specific types, and fill in SortedListView type and
				// related stuff...
				SortedListViewEx slv = null;
				ListViewItem lviX = null;
				ListViewItem lviY = null;
				
				if (x != null)
				{
					lviX = (ListViewItem) x;
					if (lviX.ListView is SortedListViewEx)
					{
						slv = (SortedListViewEx) lviX.ListView;
					}
				}
				
				if (y != null)
				{
					lviY = (ListViewItem) y;
					// If we didn't get a reference to the SortedListViewEx from first type
					if (slv == null)
					{
						// But we can get one from this type
						if (lviY.ListView is SortedListViewEx)
						{
							slv = (SortedListViewEx) lviY.ListView;
						}
					}
				}
				
				if (slv != null)
				{
					if (slv.SortedColumns.Count > 0)
					{
						// Iterate through all the sorted columns, since we may be multisorted at this point.
						foreach (SortedListViewExSortColumn slvSortCol in slv.SortedColumns)
						{
							ColumnHeader ch = slvSortCol.ColHeader;
							if (ch != null)
							{
								compareResult = CompareBySortedListViewExSortType(ch.Index,
									slvSortCol.ColSortOrder,
									slv.GetColumnSortType(ch),
									lviX, lviY);
							}
							
							if (compareResult != 0)
							{
								break; // break out of the foreach as we have result already
							}
						}
					}
					
					// The default sort column is the last tiebreaker, used only when every listed
					// column ties.
					if (compareResult == 0)
					{ // try default sort criteria, if any
						if (slv.DefaultSortColumn != null)
						{
							SortedListViewExSortColumn slvSortCol = slv.DefaultSortColumn;
							ColumnHeader chCol = slvSortCol.ColHeader;
							
							if (chCol != null)
							{
								compareResult = CompareBySortedListViewExSortType(chCol.Index,
									slvSortCol.ColSortOrder,
									slv.GetColumnSortType(chCol),
									lviX, lviY);
							}
						}
					}
				}
			}
			catch
			{
			}
			
			return compareResult;
		}
		#endregion
	}
}
