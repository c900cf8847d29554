using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItem objects.
	/// </summary>
	[Serializable]
	public class MantisItemColl : List<MantisItem>
	{
	}
}
