using System;
using MantisLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The work item lists the GUI client instance reads from the server's work item service.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		/// <summary>
		/// The work item status values (the same for every project; nProjectID is kept for the
		/// callers). The service's status is returned; values is null when the call failed.
		/// </summary>
		public int ListDragnetStatusValues(int nProjectID, out MantisStatus[] values)
		{
			values = null;
			try
			{
				return Connection.DragnetServiceInstance.ListStatusValues(out values);
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
				return -1;
			}
		}

		/// <summary>
		/// The work item types (the same for every project). The service's status is returned;
		/// types is null when the call failed.
		/// </summary>
		public int ListDragnetTypes(int nProjectID, out MantisItemType[] types)
		{
			types = null;
			try
			{
				return Connection.DragnetServiceInstance.ListTypes(out types);
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
				return -1;
			}
		}

		/// <summary>
		/// The work item categories of the project nProjectID. The service's status is returned;
		/// categories is null when the call failed.
		/// </summary>
		public int ListDragnetCategories(int nProjectID, out MantisCategory[] categories)
		{
			categories = null;
			try
			{
				return Connection.DragnetServiceInstance.ListCategories(nProjectID, out categories);
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
				return -1;
			}
		}
	}
}
