using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemTimeLogEntryFullDetail objects.
	/// </summary>
	[Serializable]
	public class MantisItemTimeLogEntryFullDetailColl : List<MantisItemTimeLogEntryFullDetail>
	{
	}
}
