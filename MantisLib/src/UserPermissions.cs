using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A user's rights on every project.
	/// </summary>
	[Serializable]
	public class UserPermissions
	{
		private bool _adminGroupMember;
		private int _userID;
		private System.Collections.Hashtable _projectPermissions = new System.Collections.Hashtable();

		/// <summary>
		/// Creates an empty UserPermissions (XML serialization needs it).
		/// </summary>
		public UserPermissions()
		{
		}

		/// <summary>
		/// Creates the (still empty) permissions of user nUserID, for the server to fill in.
		/// </summary>
		public UserPermissions(int nUserID)
		{
			_userID = nUserID;
		}

		/// <summary>
		/// The user the permissions belong to.
		/// </summary>
		public int UserID
		{
			get { return _userID; }
			set { _userID = value; }
		}

		/// <summary>
		/// Whether the user is in the admin group.
		/// </summary>
		public bool AdminGroupMember
		{
			get { return _adminGroupMember; }
			set { _adminGroupMember = value; }
		}

		/// <summary>
		/// Project ID to UserProjectPermissions.
		/// </summary>
		public System.Collections.Hashtable ProjectPermissions
		{
			get { return _projectPermissions; }
			set { _projectPermissions = value; }
		}

		/// <summary>
		/// True for a member of the admin group and for a user with full access to some project (a
		/// project administrator).
		/// </summary>
		public bool HasAdminRights
		{
			get
			{
				if (_adminGroupMember)
					return true;
				foreach (UserProjectPermissions upp in _projectPermissions.Values)
				{
					if (upp != null && upp.EffectivePermission == PermissionVal.FullAccess)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// True when the user may add and change items of the project: a member of the admin group,
		/// or a user whose permission on the project is Modify or more.
		/// </summary>
		public bool HasModifyAccess(int nProjectID)
		{
			if (_adminGroupMember)
				return true;
			UserProjectPermissions upp = _projectPermissions[nProjectID] as UserProjectPermissions;
			return upp != null && upp.EffectivePermission >= PermissionVal.Modify;
		}
	}
}
