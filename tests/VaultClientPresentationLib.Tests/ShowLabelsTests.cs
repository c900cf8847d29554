/*
 * Checks how ItemOf picks the item whose labels are shown. In file state, exactly one selected
 * file gives that file and two give null. In folder state, the folder is returned even with files
 * still set; with no selection state, the result is null.
 */
using VaultClientOperationsLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class ShowLabelsTests
	{
		[Fact]
		public void LabelsAreShownForOneFileOrTheFolderOnly()
		{
			VaultClientFolder folder = new VaultClientFolder();
			VaultClientFile file = new VaultClientFile();
			RepositoryExplorer.RepositoryExplorerSelection selection = new RepositoryExplorer.RepositoryExplorerSelection();
			selection.SelectedFolder = folder;
			selection.SelectionState = RepositoryExplorer.SelectionStateType.File;
			selection.SelectedFiles = new VaultClientFile[] { file };
			Assert.Same(file, FormShowLabels.ItemOf(selection));
			selection.SelectedFiles = new VaultClientFile[] { file, new VaultClientFile() };
			Assert.Null(FormShowLabels.ItemOf(selection));
			selection.SelectionState = RepositoryExplorer.SelectionStateType.Folder;
			Assert.Same(folder, FormShowLabels.ItemOf(selection));
			selection.SelectionState = RepositoryExplorer.SelectionStateType.None;
			Assert.Null(FormShowLabels.ItemOf(selection));
		}
	}
}
