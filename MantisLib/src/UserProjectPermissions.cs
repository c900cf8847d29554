using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A user's rights on one project.
	/// </summary>
	[Serializable]
	public class UserProjectPermissions
	{
		private int _projectID;
		private PermissionVal _effectivePermission;
		private bool _publicAccessOnly = true;

		/// <summary>
		/// Creates an empty UserProjectPermissions (XML serialization needs it).
		/// </summary>
		public UserProjectPermissions()
		{
		}

		/// <summary>
		/// Creates a UserProjectPermissions from the given values.
		/// </summary>
		public UserProjectPermissions(int projectID)
		{
			_projectID = projectID;
		}

		/// <summary>
		/// Project.
		/// </summary>
		public int ProjectID
		{
			get { return _projectID; }
			set { _projectID = value; }
		}

		/// <summary>
		/// Rights held.
		/// </summary>
		public PermissionVal EffectivePermission
		{
			get { return _effectivePermission; }
			set { _effectivePermission = value; }
		}

		/// <summary>
		/// Whether the user sees only public items.
		/// </summary>
		public bool PublicAccessOnly
		{
			get { return _publicAccessOnly; }
			set { _publicAccessOnly = value; }
		}
	}
}
