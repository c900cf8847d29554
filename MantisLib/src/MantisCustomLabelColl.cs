using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisCustomLabel objects.
	/// </summary>
	[Serializable]
	public class MantisCustomLabelColl : List<MantisCustomLabel>
	{
	}
}
