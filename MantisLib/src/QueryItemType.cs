using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// The item fields that query filters and clouds work on.
	/// </summary>
	public enum QueryItemType
	{
		Project = 0,
		Type = 1,
		Status = 2,
		Assignee = 3,
		Resolver = 4,
		Reporter = 5,
		Category = 6,
		Milestone = 7,
		Priority = 8,
		Platform = 9
	}
}
