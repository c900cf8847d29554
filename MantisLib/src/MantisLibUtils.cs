using System;
using System.Globalization;

namespace MantisLib
{
	/// <summary>
	/// Helpers shared by the Fortress pages.
	/// </summary>
	public sealed class MantisLibUtils
	{
		private MantisLibUtils()
		{
		}

		/// <summary>
		/// Reads a date typed into a page: the pages' own dd-MMM-yyyy form (what the calendar writes),
		/// else any form the current culture reads. Returns false, and MantisDate.EmptyDate(), when the text is no date.
		/// </summary>
		public static bool ParseDate(string strDate, out DateTime dt)
		{
			string strText = (strDate == null) ? string.Empty : strDate.Trim();
			if (DateTime.TryParseExact(strText, "dd-MMM-yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt)
				|| DateTime.TryParseExact(strText, "dd-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
				|| DateTime.TryParse(strText, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
			{
				return true;
			}
			dt = MantisDate.EmptyDate();
			return false;
		}
	}
}
