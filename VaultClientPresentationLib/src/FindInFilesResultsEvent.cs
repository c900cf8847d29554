using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The results of a find in files job: one entry per matching file, with its matching lines.
	/// </summary>
	public class FindInFilesResultsEvent : BaseEvent
	{
		/// <summary>The query that was run.</summary>
		public FindInFilesQuery Query;
		/// <summary>The matching files.</summary>
		public FindInFilesData[] Results;

		public FindInFilesResultsEvent(FindInFilesQuery q, FindInFilesData[] arResults)
		{
			Query = q;
			Results = arResults;
		}
	}
}
