using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisGroup objects.
	/// </summary>
	[Serializable]
	public class MantisGroupColl : List<MantisGroup>
	{
	}
}
