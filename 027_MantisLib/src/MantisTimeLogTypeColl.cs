using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisTimeLogType objects.
	/// </summary>
	[Serializable]
	public class MantisTimeLogTypeColl : List<MantisTimeLogType>
	{
	}
}
