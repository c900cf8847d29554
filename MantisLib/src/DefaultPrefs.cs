using System;

namespace MantisLib
{
	/// <summary>
	/// The user preferences that apply while a user has saved none.
	/// </summary>
	public class DefaultPrefs
	{
		private DefaultPrefs()
		{
		}

		/// <summary>
		/// The columns of the query results, comma-separated (the "query_cols" preference).
		/// </summary>
		public static string GetDefaultQueryColumns()
		{
			return "Item ID,Description,Status,Priority,Assignee,Milestone";
		}

		/// <summary>
		/// The columns of the recent-items lists, comma-separated (the "recent_cols" preference).
		/// </summary>
		public static string GetDefaultRecentColumns()
		{
			return "Item ID,Description,Status";
		}
	}
}
