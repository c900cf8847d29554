using System;
using System.Collections;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Orders the work item tree: queries by their kind (Open, My Open, the recent additions,
	/// updates and comments, then saved queries), nodes of the same kind and all other nodes
	/// (projects, "Queries" before "Recent") by name.
	/// </summary>
	public class FortressTreeNodeSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			QueryTreeNode qa = x as QueryTreeNode;
			QueryTreeNode qb = y as QueryTreeNode;
			if (qa != null && qb != null && qa.QueryType != qb.QueryType)
			{
				return ((int)qa.QueryType).CompareTo((int)qb.QueryType);
			}
			return String.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
