using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisStatus objects.
	/// </summary>
	[Serializable]
	public class MantisStatusColl : List<MantisStatus>
	{
	}
}
