using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisItemComment objects.
	/// </summary>
	[Serializable]
	public class MantisItemCommentColl : List<MantisItemComment>
	{
	}
}
