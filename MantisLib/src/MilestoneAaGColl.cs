using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MilestoneAaG objects.
	/// </summary>
	[Serializable]
	public class MilestoneAaGColl : List<MilestoneAaG>
	{
	}
}
