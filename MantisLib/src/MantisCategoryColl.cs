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
		/// <summary>
		/// The category with the ID; null when the list has none.
		/// </summary>
		public MantisCategory Find(int nID)
		{
			return Find(delegate(MantisCategory x) { return x.ID == nID; });
		}
	}
}
