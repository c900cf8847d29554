/*
 * Wraps a SourceSafe user for the bridge. Name, ReadOnly and project rights are all read through
 * User, which throws ObjectDisposedException once Dispose has passed the COM object to
 * VSStoSOSDatabase.Release.
 */
using System;
using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The bridge's user over a SourceSafe user.
	/// </summary>
	public class VSStoSOSUser : IVSStoSOSUser
	{
		private VSSUser _user;

		public VSStoSOSUser(VSSUser user)
		{
			_user = user;
		}

		private VSSUser User
		{
			get
			{
				if (_user == null)
				{
					throw new ObjectDisposedException("VSStoSOSUser");
				}
				return _user;
			}
		}

		public string Name
		{
			get { return User.Name; }
		}

		public bool ReadOnly
		{
			get { return User.ReadOnly; }
		}

		public VSStoSOSRights GetProjectRights(string strProject)
		{
			return (VSStoSOSRights)User.get_ProjectRights(strProject);
		}

		public void Dispose()
		{
			if (_user != null)
			{
				VSStoSOSDatabase.Release(_user);
				// Clearing the field makes a second Dispose do nothing, and any later property
				// read throws.
				_user = null;
			}
		}
	}
}
