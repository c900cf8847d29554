using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisCategory objects.
	/// </summary>
	[Serializable]
	public class MantisCategoryColl : List<MantisCategory>
	{
	}
}
