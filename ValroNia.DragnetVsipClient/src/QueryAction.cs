using System;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// What a query node shows when it is run: the fixed Open and My Open queries, a saved query,
	/// the At-A-Glance summary or one of the three recent-activity lists. None marks a node that
	/// runs nothing.
	/// </summary>
	public enum QueryAction
	{
		None,
		Open,
		MyOpen,
		CustomQuery,
		AtAGlance,
		RecentAdditions,
		RecentUpdates,
		RecentComments
	}
}
