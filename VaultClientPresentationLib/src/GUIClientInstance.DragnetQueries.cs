using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using MantisLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The saved work item queries and query runs of the GUI client instance. A call the service
	/// refuses throws an IssueTrackingException with its status.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		private static void CheckDragnetStatus(int nStatus, string strWhat)
		{
			if (nStatus != EnumFuncRetVal.SUCCESS)
			{
				throw new IssueTrackingException(string.Format("{0} failed (error {1}).", strWhat, nStatus), nStatus);
			}
		}

		/// <summary>
		/// The saved queries of the project nProjectID (queries is null when there are none).
		/// </summary>
		public void ListSavedDragnetQueries(int nProjectID, ref SavedQuery[] queries)
		{
			CheckDragnetStatus(Connection.DragnetServiceInstance.ListSavedQueries(nProjectID, ref queries), "Listing the saved queries");
		}

		/// <summary>
		/// The saved query nQueryID.
		/// </summary>
		public void GetDragnetSavedQuery(int nQueryID, ref SavedQuery query)
		{
			CheckDragnetStatus(Connection.DragnetServiceInstance.GetSavedQuery(nQueryID, ref query), "Loading the saved query");
		}

		/// <summary>
		/// Saves qf as a new query named strName; sq is the query the server stored.
		/// </summary>
		public bool SaveDragnetQuery(string strName, MantisItemQueryFilter qf, ref SavedQuery sq)
		{
			CheckDragnetStatus(Connection.DragnetServiceInstance.SaveQuery(strName, qf, ref sq), "Saving the query");
			return sq != null;
		}

		/// <summary>
		/// Stores the changed filter (and name) of the saved query sq.
		/// </summary>
		public bool ModifyDragnetQuery(SavedQuery sq)
		{
			CheckDragnetStatus(Connection.DragnetServiceInstance.ModifyQuery(sq), "Saving the query");
			return true;
		}

		/// <summary>
		/// Deletes the saved query nQueryID after the user confirms it; false when the user
		/// declines or the server refuses (the reason is shown).
		/// </summary>
		public bool DeleteQuery(int nQueryID)
		{
			if (MessageBox.Show(_dialogOwner, "Delete this query?", Brander.CompanyWithProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return false;
			}
			try
			{
				CheckDragnetStatus(Connection.DragnetServiceInstance.DeleteQuery(nQueryID), "Deleting the query");
				return true;
			}
			catch (Exception e)
			{
				ShowIssueTrackingCommandException(e, _dialogOwner);
				return false;
			}
		}

		/// <summary>
		/// The items qf finds (an empty array when none).
		/// </summary>
		public MantisItemExpanded[] QueryDragnetItems(MantisItemQueryFilter qf, bool bSendDetails)
		{
			MantisItemExpanded[] items;
			CloudColl clouds;
			CheckDragnetStatus(Connection.DragnetServiceInstance.QueryItems(qf, bSendDetails, out items, out clouds), "The query");
			return (items != null) ? items : new MantisItemExpanded[0];
		}

		/// <summary>
		/// The IDs of the statuses that mean open (from the project's cached lists, loading them
		/// when needed); an empty array when they cannot be read.
		/// </summary>
		public int[] GetOpenStatusValues(int nProjectID)
		{
			Hashtable table = (Hashtable)_dragnetCache[nProjectID];
			if (table == null && LoadAndUpdateDragnetCache(nProjectID))
			{
				table = (Hashtable)_dragnetCache[nProjectID];
			}
			List<int> ids = new List<int>();
			MantisStatus[] statusVals = (table != null) ? table[DragnetCacheStatusValues] as MantisStatus[] : null;
			if (statusVals != null)
			{
				foreach (MantisStatus s in statusVals)
				{
					if (s.StatusMeaning == ItemStatusType.Open)
					{
						ids.Add(s.ID);
					}
				}
			}
			return ids.ToArray();
		}

		/// <summary>
		/// The work item user ID of the logged-in user.
		/// </summary>
		public int GetDragnetLoggedInUser()
		{
			return Connection.DragnetServiceInstance.GetLoggedInUserID();
		}

		/// <summary>
		/// The work item nItemID with its comments and attachments; item is null when it does not
		/// exist, the user may not see it, or the call failed (logged).
		/// </summary>
		public int ListDragnetItemFullDetails(int nItemID, out MantisItemFullDetail item)
		{
			item = null;
			try
			{
				return Connection.DragnetServiceInstance.ListItemFullDetails(nItemID, out item);
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
				return -1;
			}
		}

		/// <summary>
		/// The work item projects the user may see, read anew: the cached choice lists are dropped
		/// so they are read again too. False, with the reason shown, when the list was not read.
		/// </summary>
		public bool GetDragnetProjectsAndRefresh(IWin32Window owner, out MantisProject[] projects)
		{
			projects = null;
			try
			{
				CheckDragnetStatus(Connection.DragnetServiceInstance.ListProjects(out projects), "Listing the work item projects");
				lock (_dragnetCache.SyncRoot)
				{
					_dragnetCache.Clear();
				}
				if (projects == null)
				{
					projects = new MantisProject[0];
				}
				return true;
			}
			catch (Exception e)
			{
				ShowIssueTrackingCommandException(e, owner);
				return false;
			}
		}

		/// <summary>
		/// Shows an error message, owned by owner.
		/// </summary>
		public void ShowErrorMessage(string strMessage, IWin32Window owner)
		{
			ShowMessageBox(owner, strMessage, Brander.CompanyWithProductName);
		}

		/// <summary>
		/// Shows why a work item command failed, owned by owner.
		/// </summary>
		public void ShowIssueTrackingCommandException(Exception e, IWin32Window owner)
		{
			SimpleLogger.Log.WriteLine_Urgent(e);
			string strMessage = e.Message;
			if (e is System.Net.WebException || e is System.Web.Services.Protocols.SoapException)
			{
				strMessage = "The work item tracking service could not be reached: " + e.Message;
			}
			ShowMessageBox(owner, strMessage, Brander.CompanyWithProductName);
		}
	}
}
