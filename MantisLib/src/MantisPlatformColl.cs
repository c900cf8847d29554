using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisPlatform objects.
	/// </summary>
	[Serializable]
	public class MantisPlatformColl : List<MantisPlatform>
	{
	}
}
