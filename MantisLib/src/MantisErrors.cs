using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Result codes of the query and tag calls.
	/// </summary>
	public enum MantisErrors
	{
		ERR_NO_ERROR = 0
	}
}
