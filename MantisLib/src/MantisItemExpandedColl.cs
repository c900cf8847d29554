using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemExpanded objects.
	/// </summary>
	[Serializable]
	public class MantisItemExpandedColl : List<MantisItemExpanded>
	{
	}
}
