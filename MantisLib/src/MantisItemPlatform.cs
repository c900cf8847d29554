using System;

namespace MantisLib
{
	/// <summary>
	/// IDs of the platforms a new item gets when none is chosen.
	/// </summary>
	public enum MantisItemPlatform
	{
		PC = 1
	}
}
