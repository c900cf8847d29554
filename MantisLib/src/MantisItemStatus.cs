using System;

namespace MantisLib
{
	/// <summary>
	/// IDs of the item statuses a new item gets (the first status row of the work-item database).
	/// </summary>
	public enum MantisItemStatus
	{
		New = 1
	}
}
