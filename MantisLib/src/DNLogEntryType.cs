using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Kinds of log entries. Info is the same kind as Informational.
	/// </summary>
	public enum DNLogEntryType
	{
		Error = 0,
		Warning = 1,
		Informational = 2,
		Info = 2,
		Debug = 3,
		Fatal = 4
	}
}
