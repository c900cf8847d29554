using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemAttachmentFullDetail objects.
	/// </summary>
	[Serializable]
	public class MantisItemAttachmentFullDetailColl : List<MantisItemAttachmentFullDetail>
	{
	}
}
