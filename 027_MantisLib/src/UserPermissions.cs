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
		private System.Collections.Hashtable _projectPermissions = new System.Collections.Hashtable();

		/// <summary>
		/// Creates an empty UserPermissions (XML serialization needs it).
		/// </summary>
		public UserPermissions()
		{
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
	}
}
