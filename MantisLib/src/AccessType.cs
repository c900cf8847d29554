using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Who may see an item: everyone with project access, or only its participants.
	/// </summary>
	public enum AccessType
	{
		/// <summary>No access filter (the default of a query filter).</summary>
		Any = -1,
		Private = 0,
		Public = 1
	}
}
