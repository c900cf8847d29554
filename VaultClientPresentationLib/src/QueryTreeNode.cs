using System;
using MantisLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// A query of the work item tree (Open, My Open, a saved query, recent additions, updates or
	/// comments of a project). Showing it runs its query on a results page.
	/// </summary>
	public class QueryTreeNode : FortressTreeNode
	{
		/// <summary>The number of items a "recent" node shows.</summary>
		public const int RecentRowLimit = 20;
		private const int LEAF_IMAGE = 2;

		private GUIClientInstance _gci;

		public QueryTreeNode(QueryActionType type, GUIClientInstance gci, string name, string projName)
			: base(name, projName)
		{
			_type = type;
			_gci = gci;
			_projectName = projName;
			this.ImageIndex = LEAF_IMAGE;
			this.SelectedImageIndex = LEAF_IMAGE;
		}

		/// <summary>A query has no children: its icon stays.</summary>
		public override void SetExpandedImage()
		{
			this.ImageIndex = LEAF_IMAGE;
			this.SelectedImageIndex = LEAF_IMAGE;
		}

		/// <summary>
		/// The filter of the node for the project nProjectID: open items (statuses meaning open,
		/// newest first), those of the user nUserID, or the 20 newest additions, updates or
		/// comments; null for a saved query (its filter is on the server) and any other type.
		/// </summary>
		public static MantisItemQueryFilter BuildQueryFilter(QueryActionType type, int nProjectID, int[] openStatuses, int nUserID)
		{
			MantisItemQueryFilter qf = new MantisItemQueryFilter();
			qf.ProjectLevelFilterID = nProjectID;
			switch (type)
			{
				case QueryActionType.Open:
				case QueryActionType.MyOpen:
					qf.Statuses = openStatuses;
					if (type == QueryActionType.MyOpen)
					{
						qf.Assignees = new int[] { nUserID };
					}
					qf.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort("Date Created", false) };
					return qf;
				case QueryActionType.RecentAdds:
					return Recent(qf, MantisItemDateAreas.DateCreated, "Date Created");
				case QueryActionType.RecentUpdates:
					return Recent(qf, MantisItemDateAreas.DateModified, "Date Modified");
				case QueryActionType.RecentComments:
					return Recent(qf, MantisItemDateAreas.LastCommented, "Date Commented");
				default:
					return null;
			}
		}

		private static MantisItemQueryFilter Recent(MantisItemQueryFilter qf, MantisItemDateAreas area, string strSortColumn)
		{
			qf.DateItemAreas = (int)area;
			qf.RowLimit = RecentRowLimit;
			qf.DateTo = DateTime.Now;
			qf.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort(strSortColumn, false) };
			return qf;
		}

		/// <summary>
		/// Runs the node's query on a results page of tabMgr (a TabManager). A saved query is read
		/// from the server first; a failure is shown.
		/// </summary>
		public override void ShowTabPage(object tabMgr)
		{
			TabManager tm = tabMgr as TabManager;
			FortressNodeTag tag = this.Tag as FortressNodeTag;
			if (tm == null || tag == null || _gci == null)
				return;

			try
			{
				MantisItemQueryFilter qf;
				if (_type == QueryActionType.SavedQuery)
				{
					SavedQuery sq = null;
					_gci.GetDragnetSavedQuery(tag.QID, ref sq);
					qf = (sq != null) ? sq.QueryFilter : null;
				}
				else
				{
					int nUserID = (_type == QueryActionType.MyOpen) ? _gci.GetDragnetLoggedInUser() : 0;
					int[] openStatuses = (_type == QueryActionType.Open || _type == QueryActionType.MyOpen) ? _gci.GetOpenStatusValues(tag.PID) : null;
					qf = BuildQueryFilter(_type, tag.PID, openStatuses, nUserID);
				}
				if (qf == null)
					return;

				tag.QueryFilter = qf;
				GUIClientQueryResults qr = new GUIClientQueryResults(_gci, qf, tm, this, _type);
				// under Query: the Results key of the same node and number is the goto box's item ID
				tm.ShowTab(this.Text, _projectName, qr, TabDocumentString.GetDocumentString(this, tag.QID.ToString(), FormMode.Query));
			}
			catch (Exception e)
			{
				_gci.ShowIssueTrackingCommandException(e, this.TreeView);
			}
		}
	}
}
