using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The selection the menu states check: the repository path of the selected folder (for a file
	/// selection, the folder holding the files) and the selected files.
	/// </summary>
	public class MenuStateSelection
	{
		/// <summary>The selection state of the explorer when the snapshot was taken.</summary>
		public RepositoryExplorer.SelectionStateType SelectionState = RepositoryExplorer.SelectionStateType.None;
		/// <summary>Repository path of the selected folder, or null.</summary>
		public string SelectedFolder;
		/// <summary>The selected files; empty unless files are selected.</summary>
		public VaultClientFile[] SelectedFiles = new VaultClientFile[0];

		/// <summary>
		/// Takes the explorer's selection; a missing selection leaves an empty one.
		/// </summary>
		public MenuStateSelection(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null)
			{
				return;
			}
			SelectionState = selection.SelectionState;
			if (selection.SelectedFolder != null)
			{
				SelectedFolder = selection.SelectedFolder.FullPath;
			}
			else if (selection.SelectedFiles != null && selection.SelectedFiles.Length > 0 && selection.SelectedFiles[0].Parent != null)
			{
				SelectedFolder = selection.SelectedFiles[0].Parent.FullPath;
			}
			if (selection.SelectedFiles != null)
			{
				SelectedFiles = selection.SelectedFiles;
			}
		}
	}
}
