using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisUser objects.
	/// </summary>
	[Serializable]
	public class MantisUserColl : List<MantisUser>
	{
	}
}
