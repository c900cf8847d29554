using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// How a query filters on item tags.
	/// </summary>
	public enum MantisItemQueryTagFilterType
	{
		SearchItemsHavingAnyTag = 0,
		SearchItemsHavingAllTags = 1,
		SearchItemsWitNoTags = 2
	}
}
