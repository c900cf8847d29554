using System;

namespace MantisLib
{
	/// <summary>
	/// Reads and writes the one-letter codes the database keeps for work-item project access:
	/// levels N (no access), R (read only), M (modify), F (full access); sources U (user),
	/// G (group), D (project default), A (global administrator).
	/// </summary>
	public sealed class WorkItemProjectAccessInfo
	{
		private WorkItemProjectAccessInfo() {}

		/// <summary>
		/// The access level of a stored letter; anything unknown is NoAccess.
		/// </summary>
		public static PermissionVal ParseProjectAccess(string strAccess)
		{
			switch ((strAccess ?? string.Empty).Trim().ToUpperInvariant())
			{
				case "R": return PermissionVal.ReadOnly;
				case "M": return PermissionVal.Modify;
				case "F": return PermissionVal.FullAccess;
				default: return PermissionVal.NoAccess;
			}
		}

		/// <summary>
		/// The letter stored for an access level.
		/// </summary>
		public static string MapProjectAccess(PermissionVal pv)
		{
			switch (pv)
			{
				case PermissionVal.ReadOnly: return "R";
				case PermissionVal.Modify: return "M";
				case PermissionVal.FullAccess: return "F";
				default: return "N";
			}
		}

		/// <summary>
		/// Where the access of a stored letter comes from; anything unknown is the project default.
		/// </summary>
		public static PermissionType ParseAccessType(string strType)
		{
			switch ((strType ?? string.Empty).Trim().ToUpperInvariant())
			{
				case "U": return PermissionType.USER;
				case "G": return PermissionType.GROUP;
				case "A": return PermissionType.GLOBAL;
				default: return PermissionType.DEFAULT;
			}
		}
	}
}
