using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemType objects.
	/// </summary>
	[Serializable]
	public class MantisItemTypeColl : List<MantisItemType>
	{
	}
}
