/*
 * Builds the tree of nodes that a Visual Studio hierarchy shows for the item tracker.
 * DragnetMgrNode is the single root. It keeps the host hierarchy, a map of nodes, a table of
 * projects and a record of which menus have been wired. Each DragnetProjectNode builds its own
 * fixed subtree when it is constructed: a Queries folder with Open and My Open, a Recent folder
 * with Additions, Updates and Comments, and a Summaries folder with At-A-Glance. Each leaf is a
 * DragnetActionQueryNode, and its DoAction turns the stored QueryAction into a server query or
 * display call for the project ID the node carries. DragnetItemNode saves a single tracked item
 * back to the server.
 */
using System;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VsipLib;
using FortressServiceInterfaces;
using MantisLib;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;

using System.Collections;		// hashtable


namespace ValroNia.DragnetVsipClient
{
	// This class is our root node in the tree.  There is only one of these.
	public class DragnetMgrNode : DragnetNode
	{
		IVsUIHierarchy			_parentHierarchy;
		/// <summary>
		/// Wraps the hierarchy's OLE site in a managed ServiceProvider. It yields null when no
		/// hierarchy was supplied, when GetSite fails or when the site is null, so callers must
		/// check the result.
		/// </summary>
		public IServiceProvider Site
		{
			get
			{
				Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = null;
				if (_parentHierarchy == null || _parentHierarchy.GetSite(out sp) != VSConstants.S_OK || sp == null)
					return null;
				return new Microsoft.VisualStudio.Shell.ServiceProvider(sp);
			}
		}
		public IVsUIHierarchy ParentHeirarchy
		{
			get { return _parentHierarchy; }
			set { _parentHierarchy = value; }
		}

		/// <summary>
		/// Node lookup table shared by the whole tree; FindNodeInMap casts whatever is stored under
		/// the key to DragnetNode.
		/// </summary>
		private EventSinkCollection					_nodeMap = new EventSinkCollection();
		public DragnetNode FindNodeInMap(uint id)
		{
			return (DragnetNode)_nodeMap[id];
		}
		public EventSinkCollection NodeIDMap { get { return _nodeMap; } }
		public void Map(uint id, DragnetNode node) { _nodeMap.Add(node); }
		public void RemoveFromMap(uint id) { 
			// damn VS package won't release this thing if we don't remove it
			try
			{
				// Any exception from Remove is swallowed, so removing an ID that was never mapped,
				// or was already removed, is a no-op.
				_nodeMap.Remove(id);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Cleared together with the child nodes in RemoveAllNodes, so after a disconnect it starts
		/// empty for the next login.
		/// </summary>
		private System.Collections.Hashtable _projectsHash = new System.Collections.Hashtable();
		public System.Collections.Hashtable ProjectsHash { get { return _projectsHash; } set { _projectsHash = value; } }

		private System.Collections.Hashtable MenuItemsConnected = new System.Collections.Hashtable();
		/// <summary>
		/// Records the menu on the first query and reports it as not yet connected. For example,
		/// the first call with 517 returns false and stores the key, and every later call with 517
		/// returns true, so wiring code runs once per menu ID.
		/// </summary>
		public bool AreMenuItemsConnected(int menuid) 
		{
			if (MenuItemsConnected.ContainsKey(menuid))
			{
				return true;
			}
			MenuItemsConnected[menuid] = true;
			return false;
		}

		/// <summary>
		/// With this constructor the parent hierarchy stays null until ParentHeirarchy is set, and
		/// until then Site returns null.
		/// </summary>
		public DragnetMgrNode() : base(VaultLib.Brander.ProductName)
		{
			MenuID = 517;
		}

		public DragnetMgrNode(IVsUIHierarchy heir) : base(VaultLib.Brander.ProductName) 
		{
			_parentHierarchy = heir;
			MenuID = 517;
		}

		public override void DoAction() { throw new Exception("The method or operation is not implemented."); }
	
		// when we disconnect from the server for instance we need to remove the old row information and refresh on login
		internal void RemoveAllNodes()
		{
			// reset the projects
			DragnetNode oChild = FirstChild;
			// NextSibling is read only after Remove(false) has run on the child, so this walk
			// depends on Remove leaving the sibling link readable.
			while(oChild != null)
			{
				oChild.Remove(false);
				oChild = oChild.NextSibling;
			}

			// remove the projects hash
			_projectsHash.Clear();
		}
	}

	public class DragnetProjectNode : DragnetNode
	{
		/// <summary>
		/// The project node is parented at VSITEMID_ROOT and builds its whole subtree at once, so
		/// the folders exist as soon as it is constructed.
		/// </summary>
		public DragnetProjectNode(DragnetNode root, string caption, int pid) 
			: base(root, caption, VSConstants.VSITEMID_ROOT, 512, (int)__VSHIERARCHYITEMSTATE.HIS_Expanded)
		{
			ProjID = pid;
			AddNodes();
		}
		/// <summary>
		/// Each folder is created with this node's ID as its parent and with the same project ID.
		/// Each call adds a new set of three folders in the order Queries, Recent, Summaries.
		/// </summary>
		public void AddNodes() 
		{
			DragnetQueriesFolder oQFolder = new DragnetQueriesFolder(_mgr, this.ID, ProjID);
			AddChild(oQFolder);
			DragnetRecentFolder oRFolder = new DragnetRecentFolder(_mgr, this.ID, ProjID);
			AddChild(oRFolder);
			DragnetSummariesFolder oSFolder = new DragnetSummariesFolder(_mgr, this.ID, ProjID);
			AddChild(oSFolder);
		}
		public override void DoAction() { throw new Exception("The method or operation is not implemented."); }
	}

	public class DragnetQueriesFolder : DragnetNode
	{
		public DragnetQueriesFolder(DragnetNode root, uint parent, int projid) 
			: base(root, "Queries", parent, 513, (int)__VSHIERARCHYITEMSTATE.HIS_Expanded)
		{
			ProjID = projid;
			AddNodes();
			// Runs after AddNodes, so the two fixed query nodes are already children when the
			// query nodes are updated.
			UpdateQueryNodes();
		}

		public void AddQueryNode()
		{
		}

		private void AddNodes()
		{
			// Both children use menu 516 and differ only in caption and QueryAction; DoAction
			// later uses that action to choose the query to run.
			DragnetActionQueryNode oNode = new DragnetActionQueryNode(_mgr, "Open", base.ID, QueryAction.Open, ProjID, 516);
			oNode.ProjID = ProjID;
			AddChild(oNode);
			oNode = new DragnetActionQueryNode(_mgr, "My Open", base.ID, QueryAction.MyOpen, ProjID, 516);
			oNode.ProjID = ProjID;
			AddChild(oNode);
		}

		public override void DoAction() { throw new Exception("The method or operation is not implemented."); }
	}

	public class DragnetRecentFolder : DragnetNode
	{
		public DragnetRecentFolder(DragnetNode root, uint parent, int projid) 
			: base(root, "Recent", parent, 0, (int)__VSHIERARCHYITEMSTATE.HIS_Expanded)
		{
			ProjID = projid;
			AddNodes();
		}

		private void AddNodes()
		{
			// The three Recent children are told apart only by their QueryAction, which DoAction
			// maps to the matching DisplayRecent call.
			DragnetActionQueryNode oNode = new DragnetActionQueryNode(_mgr, "Additions", base.ID, QueryAction.RecentAdditions, ProjID, 516);
			oNode.ProjID = ProjID;
			AddChild(oNode);
			oNode = new DragnetActionQueryNode(_mgr, "Updates", base.ID, QueryAction.RecentUpdates, ProjID, 516);
			oNode.ProjID = ProjID;
			AddChild(oNode);
			oNode = new DragnetActionQueryNode(_mgr, "Comments", base.ID, QueryAction.RecentComments, ProjID, 516);
			oNode.ProjID = ProjID;
			AddChild(oNode);
		}

		public override void DoAction() { throw new Exception("The method or operation is not implemented."); }

	}

	public class DragnetSummariesFolder : DragnetNode
	{
		public DragnetSummariesFolder(DragnetNode root, uint parent, int projid) 
			: base(root, "Summaries", parent, 0, (int)__VSHIERARCHYITEMSTATE.HIS_Expanded)
		{
			ProjID = projid;
			AddNodes();
		}
		private void AddNodes()
		{
			DragnetActionQueryNode oNode = new DragnetActionQueryNode(_mgr, "At-A-Glance", base.ID, QueryAction.AtAGlance, ProjID, 516);
			oNode.ProjID = ProjID;
			AddChild(oNode);
		}
		public override void DoAction() { throw new Exception("The method or operation is not implemented."); }

	}

	public class DragnetItemNode : DragnetNode
	{
		public DragnetItemNode(DragnetNode root, string caption, uint parent, int projid, int menuID)
			: base(root, caption, parent, 0, (int)(__VSHIERARCHYITEMSTATE.HIS_Selected | __VSHIERARCHYITEMSTATE.HIS_Expanded))
		{
			ProjID = projid;
		}
		private void AddNodes()
		{
		}

		/// <summary>
		/// Call the server to save the new or updated detail item.  
		/// </summary>
		/// <param name="item">The item to save; receives the saved item's full detail.</param>
		/// <returns>S_OK if successful.  Errors are reported via message</returns>
		public override int SaveItem(ref object item)
		{
			// A zero ID marks an item the server has not stored yet; any other ID is treated as an
			// update to an existing item.
			MantisItem Item = (MantisItem)item;
			bool ret = false;

			if (Item.ID == 0)
			{
				// new item, save it and retrieve retrieve detail back into the item
				ret = Vault.Instance.GCI.AddItem(ref Item);
				if (ret)
				{
					MantisItemFullDetail FullDetail = null;

					Vault.Instance.GCI.ListDragnetItemFullDetails(Item.ID, out FullDetail);
					// The caller's reference is replaced by the MantisItemFullDetail object, so
					// after a successful save it no longer holds the MantisItem it passed in.
					item = FullDetail;

					// For example, a new item with ID 42 gets the caption " Item: 42".
					this.EditorCaption = string.Format(" Item: {0}", FullDetail.ID);

					string mkdoc = string.Empty;
					_ddm.GetDocName(this, ref mkdoc, (FullDetail.ID).ToString());

					// rename the doc			
					DragnetDocumentManager.RenameDocument(this.MkDocument, mkdoc, ID, null, EditorCaption);
					MkDocument = mkdoc;
				}
			}
			else
			{
				ret = Vault.Instance.GCI.ModifyItem(Item);
				if (ret)
				{
					MantisItemFullDetail FullDetail = null;

					Vault.Instance.GCI.ListDragnetItemFullDetails(Item.ID, out FullDetail);
					item = FullDetail;
				}
			}
			// S_OK is returned on both paths whatever ret holds. When the add or modify fails,
			// item is left as the caller passed it.
			return VSConstants.S_OK;
		}
		public override void DoAction() { throw new Exception("The method or operation is not implemented."); }
	}

	public class DragnetActionQueryNode : DragnetNode
	{
		public DragnetActionQueryNode(DragnetNode root, string caption, uint parent, QueryAction action, int projid, int menuID)
			: base(root, caption, parent, 0, (int)(__VSHIERARCHYITEMSTATE.HIS_Selected | __VSHIERARCHYITEMSTATE.HIS_Expanded))
		{
			ProjID = projid;
			MenuID = menuID;
			Action = action;
		}

		private void AddNodes()
		{
		}

		/// <summary>
		/// Matches the EventHandler signature so the node can be attached to a menu or click event;
		/// sender and e are ignored.
		/// </summary>
		public void DoActionHandler(object sender, EventArgs e)
		{
			DoAction();
		}
		public override void DoAction()
		{
			switch (Action)
			{
				case QueryAction.Open:
					// Filters to this project's open statuses and sorts by "Date Created" with the
					// flag false.
					MantisItemQueryFilter oqf = new MantisItemQueryFilter();
					oqf.ProjectLevelFilterID = ProjID;
					oqf.Statuses = Vault.Instance.GCI.GetOpenStatusValues(ProjID);
					MantisItemQuerySort oqs = new MantisItemQuerySort("Date Created", false);
					oqf.Sorts = new MantisItemQuerySort[] { oqs };

					DisplayQueryResults(oqf, "Open Items", QueryActionType.OpenCustomQuery);

					break;
				case QueryAction.MyOpen:
					MantisItemQueryFilter moqf = new MantisItemQueryFilter();
					moqf.ProjectLevelFilterID = ProjID;
					moqf.Statuses = Vault.Instance.GCI.GetOpenStatusValues(ProjID);
					// Identical to the Open filter apart from this assignee restriction to the
					// logged-in user, plus its own title and action type.
					moqf.Assignees = new int[] { Vault.Instance.GCI.GetDragnetLoggedInUser() };
					MantisItemQuerySort moqs = new MantisItemQuerySort("Date Created", false);
					moqf.Sorts = new MantisItemQuerySort[] { moqs };

					DisplayQueryResults(moqf, "My Open", QueryActionType.MyOpen);

					break;

				case QueryAction.CustomQuery:
					SavedQuery Query = null;
					MantisItemExpanded[] expandedList = null;
					// Runs the saved query identified by QueryID. Results are displayed only when
					// the server fills in Query; any QueryAction not listed in this switch does
					// nothing.
					Vault.Instance.GCI.RunSavedDragnetQuery(QueryID, false, ref Query, out expandedList);
					if(Query != null)
					{
						DisplaySavedQueryResults(expandedList, Query.QueryFilter, Query.Name);
					}
					break;
				
				case QueryAction.AtAGlance:
					DisplayAtAGlance();
					break;

				case QueryAction.RecentAdditions:
					DisplayRecentAdditions();
					break;

				case QueryAction.RecentUpdates:
					DisplayRecentUpdates();
					break;

				case QueryAction.RecentComments:
					DisplayRecentComments();
					break;
			}
		}
	}

	/// <summary>
	/// Carries one child node to handlers of hierarchy events.
	/// </summary>
	internal class HierarchyNodeEventArgs : EventArgs
	{
		private DragnetNode child;

		internal HierarchyNodeEventArgs(DragnetNode child) { this.child = child; }

		public DragnetNode Child { get { return child; } }
}
}
