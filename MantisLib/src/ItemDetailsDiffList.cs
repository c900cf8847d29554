using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of ItemDetailsDiffItem objects.
	/// </summary>
	[Serializable]
	public class ItemDetailsDiffList : List<ItemDetailsDiffItem>
	{
	}
}
