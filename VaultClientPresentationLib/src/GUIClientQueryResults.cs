using System;
using System.Windows.Forms;
using MantisLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The query results page of the GUI client: the query runs when the page is made, and a
	/// double-clicked row opens the item's page; the row shown for an item ID opens the item's
	/// details (the query runs again when it was changed).
	/// </summary>
	public class GUIClientQueryResults : QueryResults
	{
		private TabManager _tabMgr;
		private FortressTreeNode _node;

		public GUIClientQueryResults(GUIClientInstance gci, MantisItemQueryFilter qf, TabManager tabMgr, FortressTreeNode node, QueryActionType type)
			: base(gci, qf, type)
		{
			_tabMgr = tabMgr;
			_node = node;
			this.Name = "GUIClientQueryResults";
			this.Dock = DockStyle.Fill;
			ReloadItems();
		}

		/// <summary>
		/// The single item nItemID (none when it does not exist or may not be seen).
		/// </summary>
		public GUIClientQueryResults(GUIClientInstance gci, int nItemID, TabManager tabMgr, FortressTreeNode node, QueryActionType type)
			: base(gci, null, type)
		{
			_tabMgr = tabMgr;
			_node = node;
			this.Name = "GUIClientQueryResults";
			this.Dock = DockStyle.Fill;
			MantisItemFullDetail item = null;
			if (gci != null)
			{
				gci.ListDragnetItemFullDetails(nItemID, out item);
			}
			Items = (item != null) ? new MantisItemExpanded[] { item } : null;
		}

		/// <summary>The tree node the query was run from (may be null).</summary>
		public FortressTreeNode Node
		{
			get { return _node; }
		}

		protected override void ItemDoubleClicked(int projid, int itemid)
		{
			// the row shown for an item ID keeps the details dialog: resolver, custom fields, reporter and dates are not on the page
			if (QueryType != QueryActionType.ItemID && _tabMgr != null && _tabMgr.GotoItem(itemid))
				return;
			using (FormBugDetails f = new FormBugDetails(GCI, projid, itemid))
			{
				f.ShowDialog(this);
				if (f.ItemUpdated)
				{
					ReloadItems();
				}
			}
		}
	}
}
