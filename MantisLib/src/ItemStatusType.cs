using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// What a status means for an item: still open, resolved or completed.
	/// </summary>
	public enum ItemStatusType
	{
		Open = 0,
		Resolved = 1,
		Completed = 2
	}
}
