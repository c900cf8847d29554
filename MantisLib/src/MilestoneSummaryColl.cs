using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MilestoneSummary objects.
	/// </summary>
	[Serializable]
	public class MilestoneSummaryColl : List<MilestoneSummary>
	{
	}
}
