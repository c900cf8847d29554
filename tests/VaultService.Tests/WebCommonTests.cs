/*
 * Builds history items with Item and checks the display path that WebCommon.GetPathFromDetails
 * picks for each case.
 */
using VaultLib;
using VaultService.VaultWeb;
using Xunit;

namespace VaultService.Tests
{
	/// <summary>The path VaultWeb's history pages show for a change.</summary>
	public class WebCommonTests
	{
		private static VaultTxDetailHistoryItem Item(int nType, string strPath1, string strPath2, string strName)
		{
			VaultTxDetailHistoryItem dit = new VaultTxDetailHistoryItem();
			dit.RequestType = nType;
			dit.ItemPath1 = strPath1;
			dit.ItemPath2 = strPath2;
			dit.Name = strName;
			return dit;
		}

		[Fact]
		public void MovedFolderIsShownUnderItsOldParent()
		{
			// For an add-move-folder item the path is the parent of ItemPath1 joined with
			// ItemPath2: $/a/b gives $/a, and adding c makes $/a/c.
			Assert.Equal("$/a/c", WebCommon.GetPathFromDetails(Item(VaultRequestType.vrtAddMoveFolder, "$/a/b", "c", null)));
		}

		[Fact]
		public void SecondPathWinsThenFirstThenName()
		{
			// Otherwise a non-empty ItemPath2 wins, an empty one falls back to ItemPath1, and Name
			// is used when both paths are null.
			Assert.Equal("$/new", WebCommon.GetPathFromDetails(Item(VaultRequestType.vrtCheckIn, "$/old", "$/new", "n")));
			Assert.Equal("$/old", WebCommon.GetPathFromDetails(Item(VaultRequestType.vrtCheckIn, "$/old", "", "n")));
			Assert.Equal("n", WebCommon.GetPathFromDetails(Item(VaultRequestType.vrtCheckIn, null, null, "n")));
		}
	}
}
