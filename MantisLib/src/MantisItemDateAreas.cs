using System;

namespace MantisLib
{
	/// <summary>
	/// Bit flags for MantisItemQueryFilter.DateItemAreas: which item dates DateFrom/DateTo filter
	/// (and which date QueryMyRecentItems orders by).
	/// </summary>
	[Flags]
	public enum MantisItemDateAreas : byte
	{
		DateCreated = 1,
		DateModified = 2,
		LastCommented = 4
	}
}
