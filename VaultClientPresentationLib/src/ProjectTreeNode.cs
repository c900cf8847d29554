namespace VaultClientPresentationLib
{
	/// <summary>
	/// A project of the work item tree, holding its "Queries" and "Recent" containers. Showing it
	/// runs the project's open items.
	/// </summary>
	public class ProjectTreeNode : FortressTreeNode
	{
		private GUIClientInstance _gci;

		public ProjectTreeNode(string name, GUIClientInstance gci, FortressTreeNode[] children)
			: base(name, name, children)
		{
			_gci = gci;
			_projectName = name;
		}

		/// <summary>
		/// Index 1 (open folder) when expanded, 0 when collapsed.
		/// </summary>
		public override void SetExpandedImage()
		{
			int nImage = base.IsExpanded ? 1 : 0;
			this.ImageIndex = nImage;
			this.SelectedImageIndex = nImage;
		}

		/// <summary>
		/// Shows the open items of the project, as its "Open" query would.
		/// </summary>
		public override void ShowTabPage(object tabMgr)
		{
			QueryTreeNode open = new QueryTreeNode(QueryActionType.Open, _gci, this.Text, _projectName);
			open.Tag = this.Tag;
			open.ShowTabPage(tabMgr);
		}
	}
}
