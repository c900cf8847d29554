using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisTimeUnit objects.
	/// </summary>
	[Serializable]
	public class MantisTimeUnitColl : List<MantisTimeUnit>
	{
	}
}
