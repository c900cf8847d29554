using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Whether a list value (type, status, priority, ...) is offered for new items.
	/// </summary>
	public enum DbStatus
	{
		Disabled = 0,
		Enabled = 1
	}
}
