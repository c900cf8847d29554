// Stand-in for the SourceSafe automation coclass VSSDatabase (ProgID "SourceSafe"): the database opened on
// a srcsafe.ini, here a folder kept by SsStore.
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// The database object: Open logs a user in, then items and users are reached through it.
	/// </summary>
	public class VSSDatabaseClass : IVSSDatabase
	{
		private SsStore _store;
		private string _strUser;

		internal SsStore Store
		{
			get
			{
				if (_store == null)
				{
					throw SsError.Raise(SsError.NOT_OPEN, "The database is not open.");
				}
				return _store;
			}
		}

		internal string UserName
		{
			get { return _strUser; }
		}

		/// <summary>
		/// Loads the database beside SrcSafeIni and logs Username in; an unknown user or a wrong
		/// password raises the COM server's errors.
		/// </summary>
		public void Open(string SrcSafeIni = "", string Username = "", string Password = "")
		{
			SsStore store = SsStore.Load(SrcSafeIni);
			SsStore.User user = store.FindUser(Username);
			if (user == null)
			{
				throw SsError.Raise(SsError.USER_NOT_FOUND, "User \"" + Username + "\" not found");
			}
			if (user.Password != (Password ?? ""))
			{
				throw SsError.Raise(SsError.INVALID_PASSWORD, "Invalid password");
			}
			_store = store;
			_strUser = user.Name;
		}

		/// <summary>
		/// The project or file at Spec, or its deleted namesake when Deleted is true.
		/// </summary>
		public VSSItem get_VSSItem(string Spec, bool Deleted = false)
		{
			string strSpec = SsStore.CleanSpec(Spec);
			SsStore.Project project = Store.FindProject(strSpec);
			if (project != null && project.Deleted == Deleted)
			{
				return new SsItem(this, project, null, 0);
			}
			if (strSpec != "$/")
			{
				SsStore.Project parent = Store.FindProject(SsStore.ParentSpec(strSpec));
				string strName = strSpec.Substring(strSpec.LastIndexOf('/') + 1);
				if (parent != null && !parent.Deleted)
				{
					SsStore.Entry entry = parent.Entries.Find(e => e.Deleted == Deleted && string.Compare(e.Name, strName, true) == 0);
					if (entry != null)
					{
						return new SsItem(this, parent, entry, 0);
					}
				}
			}
			throw SsError.Raise(SsError.NOT_FOUND, "File or project not found: " + Spec);
		}

		public VSSUser AddUser(string User, string Password, bool ReadOnly)
		{
			if (Store.FindUser(User) != null)
			{
				throw SsError.Raise(SsError.ALREADY_EXISTS, "User \"" + User + "\" already exists");
			}
			SsStore.User user = new SsStore.User();
			user.Name = User;
			user.Password = Password ?? "";
			user.ReadOnly = ReadOnly;
			Store.Users.Add(user);
			Store.Save();
			return new SsUser(this, user);
		}

		public VSSUser get_User(string Name)
		{
			SsStore.User user = Store.FindUser(Name);
			if (user == null)
			{
				throw SsError.Raise(SsError.USER_NOT_FOUND, "User \"" + Name + "\" not found");
			}
			return new SsUser(this, user);
		}

		public IVSSUsers Users
		{
			get { return new SsUsers(this); }
		}

		public bool ProjectRightsEnabled
		{
			get { return Store.ProjectRights; }
			set
			{
				Store.ProjectRights = value;
				Store.Save();
			}
		}

		/// <summary>
		/// Closes the database; the object must be opened again before further use.
		/// </summary>
		public void Close()
		{
			_store = null;
			_strUser = null;
		}
	}
}
