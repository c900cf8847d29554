/*
 * Checks two status texts in the explorer's file list. A file whose latest version is not in the
 * working folder reads "Old", and one that is changed but not latest reads "Needs Merge".
 */
using VaultClientOperationsLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	/// <summary>
	/// The file list's status texts (RepositoryExplorer.GetWorkingFolderFileStatusAsString).
	/// </summary>
	public class RepositoryExplorerStatusTests
	{
		[Fact]
		public void AnOlderFileIsOldUnmodifiedAndNeedsMergeModified()
		{
			Assert.Equal("Old", RepositoryExplorer.GetWorkingFolderFileStatusAsString(WorkingFolderFileStatus.LatestNotInWorkingFolder));
			Assert.Equal("Needs Merge", RepositoryExplorer.GetWorkingFolderFileStatusAsString(WorkingFolderFileStatus.NotLatestChanged));
		}
	}
}
