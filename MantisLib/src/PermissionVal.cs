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
		FullAccess = 3,
		/// <summary>The admin pages' names of the four rights.</summary>
		NOACCESS = NoAccess,
		READONLY = ReadOnly,
		MODIFY = Modify,
		FULLACCESS = FullAccess,
		NoAccessPermission = NoAccess,
		ReadOnlyPermission = ReadOnly,
		ModifyPermission = Modify,
		FullAdminPermission = FullAccess,
		/// <summary>The rights as the Vault admin pages show them (Read Only, Modify, Full Admin).</summary>
		VRead = ReadOnly,
		VModify = Modify,
		VAdmin = FullAccess,
		/// <summary>The project-access page's names, by the order of its rights list (No Access, Read Only, Modify, Full Admin).</summary>
		PermissionInherit = NoAccess,
		PermissionReadOnly = ReadOnly,
		PermissionDeny = Modify,
		PermissionAccess = FullAccess
	}
}
