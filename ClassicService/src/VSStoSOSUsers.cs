using System.Collections;
using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The database's users, read from SourceSafe at once and enumerated as IVSStoSOSUser.
	/// </summary>
	public class VSStoSOSUsers : IVSStoSOSUsers
	{
		private readonly ArrayList _alUsers = new ArrayList();

		public VSStoSOSUsers(IVSSUsers users)
		{
			foreach (VSSUser user in users)
			{
				_alUsers.Add(new VSStoSOSUser(user));
			}
			VSStoSOSDatabase.Release(users);
		}

		public IEnumerator GetEnumerator()
		{
			return _alUsers.GetEnumerator();
		}
	}
}
