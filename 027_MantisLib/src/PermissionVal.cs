using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Rights a user holds on a project (or, for Vault, a folder).
	/// </summary>
	public enum PermissionVal
	{
		NoAccess = 0,
		ReadOnly = 1,
		Modify = 2,
		FullAccess = 3
	}
}
