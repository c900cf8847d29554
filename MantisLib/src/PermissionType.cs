using System;

namespace MantisLib
{
	/// <summary>
	/// Where a user's access to a work-item project comes from.
	/// </summary>
	public enum PermissionType
	{
		/// <summary>The project's default access.</summary>
		DEFAULT = 0,
		/// <summary>Assigned to the user directly.</summary>
		USER = 1,
		/// <summary>Assigned to the user directly.</summary>
		AllowedByUser = USER,
		/// <summary>Through a group the user belongs to.</summary>
		GROUP = 2,
		/// <summary>The user is a global administrator.</summary>
		GLOBAL = 3
	}
}
