namespace VaultClientPresentationLib
{
	/// <summary>
	/// The key of a work item tab (TabManager.ShowTab): a page with the same key is shown again
	/// rather than opened twice.
	/// </summary>
	public class TabDocumentString
	{
		/// <summary>
		/// The key of the page strKey (an item ID, a query ID, "query", ...) opened in mode from
		/// node: project, node and mode take part, so the same item in another mode gets its own
		/// page. A null node stands for no project.
		/// </summary>
		public static string GetDocumentString(FortressTreeNode node, string strKey, FormMode mode)
		{
			string strProject = string.Empty;
			string strNode = string.Empty;
			if (node != null)
			{
				FortressNodeTag tag = node.Tag as FortressNodeTag;
				strProject = (tag != null) ? tag.PID.ToString() : node.ProjectName;
				strNode = node.Text;
			}
			return string.Format("{0}/{1}/{2}/{3}", strProject, strNode, mode, strKey).ToLowerInvariant();
		}
	}
}
