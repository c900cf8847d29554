using System;
using MantisLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Values for MantisItemQueryFilter.DateItemAreas, which is an int: the MantisItemDateAreas
	/// bits of the item date that DateFrom/DateTo filter on.
	/// </summary>
	static class MantisItemDateAreaFlag
	{
		public const int DateCreated = (int)MantisItemDateAreas.DateCreated;
		public const int DateModified = (int)MantisItemDateAreas.DateModified;
		public const int DateCommented = (int)MantisItemDateAreas.LastCommented;
	}
}
