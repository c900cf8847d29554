using System;

namespace ClassicService
{
	/// <summary>
	/// A SourceSafe database as the server sees it: opened on a srcsafe.ini, it hands out items
	/// and users.
	/// </summary>
	public interface IVSStoSOSDatabase : IDisposable
	{
		/// <summary>
		/// Opens the database of the srcsafe.ini at strDatabase as the given user; SourceSafe's
		/// errors (bad ini, unknown user, wrong password) come back as COMExceptions.
		/// </summary>
		void Open(string strDatabase, string strUsername, string strPassword);

		/// <summary>
		/// The project or file at strSpec (a deleted one when bDeleted); throws when there is none.
		/// </summary>
		IVSStoSOSItem GetVSSItem(string strSpec, bool bDeleted);

		/// <summary>
		/// The item at strSpec at its newest version, even where a project pins it to an older one.
		/// </summary>
		IVSStoSOSItem GetCurrentVSSItem(string strSpec);

		/// <summary>
		/// The user of that name.
		/// </summary>
		IVSStoSOSUser GetUser(string strName);

		/// <summary>
		/// All users of the database.
		/// </summary>
		IVSStoSOSUsers Users();

		/// <summary>
		/// Whether the database enforces project rights.
		/// </summary>
		bool ProjectRightsEnabled { get; }
	}
}
