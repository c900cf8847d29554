using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of AuditTrail objects.
	/// </summary>
	[Serializable]
	public class AuditTrailColl : List<AuditTrail>
	{
	}
}
