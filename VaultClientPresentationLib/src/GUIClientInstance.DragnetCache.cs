using System;
using System.Collections;
using System.Windows.Forms;
using MantisLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The work item connection check and the per-project cache of the choice lists that the item
	/// dialogs offer.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		/// <summary>
		/// The keys of a project's table in DragnetCache.
		/// </summary>
		public const string DragnetCacheStatusValues = "statusvals";
		public const string DragnetCacheTypeValues = "typevals";
		public const string DragnetCacheAssigneeValues = "assigneevals";
		public const string DragnetCacheResolverValues = "resolvervals";
		public const string DragnetCachePriorityValues = "priorityvals";
		public const string DragnetCacheCategoryValues = "categoryvals";
		public const string DragnetCacheMilestoneValues = "milestonevals";
		public const string DragnetCachePlatformValues = "platformvals";

		private Hashtable _dragnetCache = new Hashtable();

		/// <summary>
		/// The choice lists of each project, keyed by project ID: a Hashtable from the
		/// DragnetCache* keys to the arrays the server returned. Filled by LoadAndUpdateDragnetCache.
		/// </summary>
		public Hashtable DragnetCache
		{
			get { return _dragnetCache; }
		}

		/// <summary>
		/// Checks the connection to the work item service, showing an error when it is not there.
		/// </summary>
		public bool CheckDragnetConnection(IWin32Window owner)
		{
			return CheckDragnetConnection(owner, true);
		}

		/// <summary>
		/// True when the client is logged in and the work item service of its server accepts the
		/// login. bShowError shows the reason of a failure, owned by owner.
		/// </summary>
		public bool CheckDragnetConnection(IWin32Window owner, bool bShowError)
		{
			string strError = null;
			if (_clientInstance == null || !IsLoggedIn())
			{
				strError = "You are not connected to the server.";
			}
			else
			{
				try
				{
					if (!Connection.DragnetServiceInstance.CheckLoggedIn())
					{
						strError = "Unable to log in to the work item tracking service.";
					}
				}
				catch (Exception e)
				{
					SimpleLogger.Log.WriteLine_Urgent(e);
					strError = "Unable to reach the work item tracking service: " + e.Message;
				}
			}

			if (strError == null)
			{
				return true;
			}
			if (bShowError)
			{
				ShowMessageBox(owner, strError, Brander.CompanyWithProductName);
			}
			return false;
		}

		/// <summary>
		/// Reads the choice lists of the project nProjectID from the server into DragnetCache.
		/// True when every list was read; otherwise the project's previous table (if any) stays.
		/// </summary>
		public bool LoadAndUpdateDragnetCache(int nProjectID)
		{
			try
			{
				VaultClientNetLib.DragnetService.DragnetWebService svc = Connection.DragnetServiceInstance;
				MantisStatus[] statusVals;
				MantisItemType[] typeVals;
				MantisUser[] users;
				MantisPriority[] priorities;
				MantisCategory[] categories;
				MantisMilestone[] milestones;
				MantisPlatform[] platforms;

				if (svc.ListStatusValues(out statusVals) != EnumFuncRetVal.SUCCESS
					|| svc.ListTypes(out typeVals) != EnumFuncRetVal.SUCCESS
					|| svc.ListUsers(nProjectID, out users) != EnumFuncRetVal.SUCCESS
					|| svc.ListPriorities(out priorities) != EnumFuncRetVal.SUCCESS
					|| svc.ListCategories(nProjectID, out categories) != EnumFuncRetVal.SUCCESS
					|| svc.ListMilestones(nProjectID, out milestones) != EnumFuncRetVal.SUCCESS
					|| svc.ListPlatforms(out platforms) != EnumFuncRetVal.SUCCESS)
				{
					return false;
				}

				Hashtable table = new Hashtable();
				table[DragnetCacheStatusValues] = statusVals ?? new MantisStatus[0];
				table[DragnetCacheTypeValues] = typeVals ?? new MantisItemType[0];
				// Any user of the project may be assigned an item or resolve it.
				table[DragnetCacheAssigneeValues] = users ?? new MantisUser[0];
				table[DragnetCacheResolverValues] = users ?? new MantisUser[0];
				table[DragnetCachePriorityValues] = priorities ?? new MantisPriority[0];
				table[DragnetCacheCategoryValues] = categories ?? new MantisCategory[0];
				table[DragnetCacheMilestoneValues] = milestones ?? new MantisMilestone[0];
				table[DragnetCachePlatformValues] = platforms ?? new MantisPlatform[0];
				lock (_dragnetCache.SyncRoot)
				{
					_dragnetCache[nProjectID] = table;
				}
				return true;
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
				return false;
			}
		}
	}
}
