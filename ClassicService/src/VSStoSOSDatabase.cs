using System;
using System.Runtime.InteropServices;
using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The bridge's database over SourceSafe's automation database object; VSS6Database and
	/// VSS2005Database differ in how they let go of it.
	/// </summary>
	public abstract class VSStoSOSDatabase : IVSStoSOSDatabase
	{
		private IVSSDatabase _db;

		#region Database object

		/// <summary>
		/// Creates SourceSafe's database object (coclass VSSDatabase, ProgID "SourceSafe"); here
		/// that is the stand-in database's class, as there is no COM.
		/// </summary>
		protected virtual IVSSDatabase CreateDatabase()
		{
			return new SourceSafe.VSSDatabaseClass();
		}

		/// <summary>
		/// Lets go of an open database object.
		/// </summary>
		protected abstract void CloseDatabase(IVSSDatabase db);

		/// <summary>
		/// The open database object; throws when Open has not succeeded.
		/// </summary>
		protected IVSSDatabase Database
		{
			get
			{
				if (_db == null)
				{
					throw new InvalidOperationException("The SourceSafe database is not open.");
				}
				return _db;
			}
		}

		/// <summary>
		/// Releases a COM object handed out by SourceSafe (nothing to do for a managed one).
		/// </summary>
		internal static void Release(object oCom)
		{
			if (oCom != null && Marshal.IsComObject(oCom))
			{
				Marshal.ReleaseComObject(oCom);
			}
		}

		#endregion

		#region IVSStoSOSDatabase

		/// <summary>
		/// Opens the database of the srcsafe.ini at strDatabase; a database opened before is let go.
		/// </summary>
		public void Open(string strDatabase, string strUsername, string strPassword)
		{
			Dispose();
			IVSSDatabase db = CreateDatabase();
			try
			{
				db.Open(strDatabase, strUsername, strPassword);
			}
			catch
			{
				Release(db);
				throw;
			}
			_db = db;
		}

		public IVSStoSOSItem GetVSSItem(string strSpec, bool bDeleted)
		{
			return new VSStoSOSItem(Database.get_VSSItem(strSpec, bDeleted));
		}

		/// <summary>
		/// The item at strSpec; a file pinned to an older version is moved on to its newest.
		/// </summary>
		public IVSStoSOSItem GetCurrentVSSItem(string strSpec)
		{
			VSSItem item = Database.get_VSSItem(strSpec, false);
			if (item.Type == (int)VSStoSOSItemType.VSSITEMTYPE_FILE)
			{
				int nNewest = 0;
				IVSSVersions versions = item.get_Versions(0);
				foreach (IVSSVersion version in versions)
				{
					nNewest = Math.Max(nNewest, version.VersionNumber);
					Release(version);
				}
				Release(versions);
				if (nNewest > item.VersionNumber)
				{
					VSSItem newest = item.get_Version(nNewest);
					Release(item);
					item = newest;
				}
			}
			return new VSStoSOSItem(item);
		}

		public IVSStoSOSUser GetUser(string strName)
		{
			return new VSStoSOSUser(Database.get_User(strName));
		}

		public IVSStoSOSUsers Users()
		{
			return new VSStoSOSUsers(Database.Users);
		}

		public bool ProjectRightsEnabled
		{
			get { return Database.ProjectRightsEnabled; }
		}

		/// <summary>
		/// Lets go of the database object.
		/// </summary>
		public void Dispose()
		{
			if (_db != null)
			{
				IVSSDatabase db = _db;
				_db = null;
				CloseDatabase(db);
			}
		}

		#endregion
	}
}
