using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisProject objects.
	/// </summary>
	[Serializable]
	public class MantisProjectColl : List<MantisProject>
	{
	}
}
