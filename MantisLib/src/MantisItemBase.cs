using System;
using System.Collections;
using System.Collections.Specialized;

namespace MantisLib
{
	/// <summary>
	/// The item columns the web pages offer: for showing and sorting item lists, and for
	/// summarising items by a field.
	/// </summary>
	public class MantisItemBase
	{
		/// <summary>
		/// Names of the item columns a list can show and be sorted by, in display order.
		/// </summary>
		private static readonly string[] _arSortColumns = new string[] {
			"Item ID", "Project", "Description", "Type", "Status", "Priority", "Platform", "Category",
			"Milestone", "Assignee", "Resolver", "Reporter", "Version", "Custom1", "Custom2", "Due Date",
			"Date Created", "Date Modified", "Modified By", "Last Commented", "Time Estimate", "Tags" };

		/// <summary>
		/// Names of the item fields the summaries count items by; each is a field that has its own
		/// list of values (and ID) in the work-item database.
		/// </summary>
		private static readonly string[] _arSummaryColumns = new string[] {
			"Type", "Status", "Priority", "Platform", "Category", "Assignee", "Resolver", "Reporter" };

		private MantisItemBase()
		{
		}

		/// <summary>
		/// A new collection of the column names a list can show and be sorted by.
		/// </summary>
		public static StringCollection GetSortColumns()
		{
			StringCollection cols = new StringCollection();
			cols.AddRange(_arSortColumns);
			return cols;
		}

		/// <summary>
		/// A new table of the summary columns: the key is the name shown on the summary tab, the value
		/// the item field summarised (passed to ListSummary).
		/// </summary>
		public static Hashtable GetSummaryColumnHash()
		{
			Hashtable hash = new Hashtable();
			foreach (string strCol in _arSummaryColumns)
			{
				hash[strCol] = strCol;
			}
			return hash;
		}
	}
}
