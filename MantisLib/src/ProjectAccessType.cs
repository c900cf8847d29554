using System;

namespace MantisLib
{
	/// <summary>
	/// Where a group's access to a work-item project comes from, as the admin pages compare it with
	/// VaultAccessInfo.WorkItemProjectAccessType (which holds a PermissionType).
	/// </summary>
	public enum ProjectAccessType
	{
		/// <summary>The project's default access.</summary>
		ProjectDefault = PermissionType.DEFAULT
	}
}
