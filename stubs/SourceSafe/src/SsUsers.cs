// Stand-in for the SourceSafe automation users collection (IVSSUsers).
using System.Collections;
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// The database's users, in the order they were added.
	/// </summary>
	internal class SsUsers : IVSSUsers
	{
		private readonly ArrayList _alUsers = new ArrayList();

		public SsUsers(VSSDatabaseClass db)
		{
			foreach (SsStore.User user in db.Store.Users)
			{
				_alUsers.Add(new SsUser(db, user));
			}
		}

		public int Count
		{
			get { return _alUsers.Count; }
		}

		/// <summary>
		/// A user by 1-based index or by name.
		/// </summary>
		public VSSUser this[object sItem]
		{
			get
			{
				if (sItem is int)
				{
					return (VSSUser)_alUsers[(int)sItem - 1];
				}
				foreach (VSSUser user in _alUsers)
				{
					if (string.Compare(user.Name, sItem as string, true) == 0)
					{
						return user;
					}
				}
				throw SsError.Raise(SsError.USER_NOT_FOUND, "User \"" + sItem + "\" not found");
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _alUsers.GetEnumerator();
		}
	}
}
