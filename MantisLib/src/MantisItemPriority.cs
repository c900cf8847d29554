using System;

namespace MantisLib
{
	/// <summary>
	/// IDs of the item priorities a new item gets when none is chosen.
	/// </summary>
	public enum MantisItemPriority
	{
		Normal = 1
	}
}
