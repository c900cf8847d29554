using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemAttachment objects.
	/// </summary>
	[Serializable]
	public class MantisItemAttachmentColl : List<MantisItemAttachment>
	{
	}
}
