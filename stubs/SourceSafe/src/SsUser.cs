// Stand-in for the SourceSafe automation user object (VSSUser): a user and its project rights.
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// A database user.
	/// </summary>
	internal class SsUser : VSSUser
	{
		/// <summary>Rights of a user with no assignment: read, check out/in, add/rename/delete, destroy.</summary>
		private const int DEFAULT_RIGHTS = 15;

		private readonly VSSDatabaseClass _db;
		private readonly SsStore.User _user;

		public SsUser(VSSDatabaseClass db, SsStore.User user)
		{
			_db = db;
			_user = user;
		}

		public string Name
		{
			get { return _user.Name; }
		}

		public bool ReadOnly
		{
			get { return _user.ReadOnly; }
		}

		public void Delete()
		{
			_db.Store.Users.Remove(_user);
			_db.Store.Save();
		}

		public void RemoveProjectRights(string Project)
		{
			string strSpec = SsStore.CleanSpec(Project);
			_user.Rights.RemoveAll(r => string.Compare(r.Project, strSpec, true) == 0);
			_db.Store.Save();
		}

		/// <summary>
		/// With project rights enforced, the rights assigned on Project or on its nearest parent
		/// project; otherwise (or with none assigned) all rights, read only for a read-only user.
		/// </summary>
		public int get_ProjectRights(string Project = "$/")
		{
			int nDefault = _user.ReadOnly ? 1 : DEFAULT_RIGHTS;
			if (!_db.Store.ProjectRights)
			{
				return nDefault;
			}
			string strSpec = SsStore.CleanSpec(Project);
			while (true)
			{
				SsStore.Right right = _user.Rights.Find(r => string.Compare(r.Project, strSpec, true) == 0);
				if (right != null)
				{
					return _user.ReadOnly ? (right.Value & 1) : right.Value;
				}
				if (strSpec == "$/")
				{
					return nDefault;
				}
				strSpec = SsStore.ParentSpec(strSpec);
			}
		}

		public void set_ProjectRights(string Project, int Rights)
		{
			string strSpec = SsStore.CleanSpec(Project);
			_user.Rights.RemoveAll(r => string.Compare(r.Project, strSpec, true) == 0);
			SsStore.Right right = new SsStore.Right();
			right.Project = strSpec;
			right.Value = Rights;
			_user.Rights.Add(right);
			_db.Store.Save();
		}
	}
}
