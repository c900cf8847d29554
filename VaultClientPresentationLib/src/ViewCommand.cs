namespace VaultClientPresentationLib
{
	/// <summary>
	/// The argument of the View command: the repository explorer selection whose file is shown.
	/// </summary>
	public class ViewCommand
	{
		private RepositoryExplorer.RepositoryExplorerSelection _selection;

		/// <summary>
		/// View the file selected in selection.
		/// </summary>
		public ViewCommand(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			_selection = selection;
		}

		/// <summary>
		/// The selection to view.
		/// </summary>
		public RepositoryExplorer.RepositoryExplorerSelection Selection
		{
			get { return _selection; }
		}
	}
}
