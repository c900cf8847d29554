using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisMilestone objects.
	/// </summary>
	[Serializable]
	public class MantisMilestoneColl : List<MantisMilestone>
	{
	}
}
