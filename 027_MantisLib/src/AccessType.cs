using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Who may see an item: everyone with project access, or only its participants.
	/// </summary>
	public enum AccessType
	{
		Private = 0,
		Public = 1
	}
}
