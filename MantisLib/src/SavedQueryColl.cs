using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of SavedQuery objects.
	/// </summary>
	[Serializable]
	public class SavedQueryColl : List<SavedQuery>
	{
	}
}
