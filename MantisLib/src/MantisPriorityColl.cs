using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisPriority objects.
	/// </summary>
	[Serializable]
	public class MantisPriorityColl : List<MantisPriority>
	{
	}
}
