using System.Data;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The work items of an integrated tracker shown beside the pending change set.
	/// </summary>
	public interface IChangeSetWorkItems
	{
		/// <summary>The table of work items.</summary>
		DataTable GetDataTable();
		/// <summary>Adds the work items to the data set.</summary>
		void AddRows(DataSet ds);
	}
}
