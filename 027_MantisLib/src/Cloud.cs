using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A cloud (facet) of a query: the values of one item field with their item counts.
	/// </summary>
	[Serializable]
	public class Cloud : List<CloudItem>
	{
	}
}
