using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemFullDetail objects.
	/// </summary>
	[Serializable]
	public class MantisItemFullDetailColl : List<MantisItemFullDetail>
	{
	}
}
