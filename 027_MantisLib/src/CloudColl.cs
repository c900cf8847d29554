using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// The clouds (facets) of a query, keyed by field name ("assignee", "project", "category", ...).
	/// </summary>
	[Serializable]
	public class CloudColl : Dictionary<string, Cloud>
	{
	}
}
