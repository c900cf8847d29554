namespace VaultService.UserControls {
	using System;
	using System.Web.UI;

	/// <summary>
	/// The repository folder tree of a VaultWeb page; SelectedPath is the folder chosen in it.
	/// </summary>
	public partial class RepExplorer : UserControl {
		protected VaultWebLib.RepositoryTree RepositoryTree1;

		/// <summary>The repository path of the selected folder; setting it opens the tree to it.</summary>
		public string SelectedPath {
			get { return RepositoryTree1.SelectedPath; }
			set { RepositoryTree1.OpenToPath(value); }
		}
	}
}
