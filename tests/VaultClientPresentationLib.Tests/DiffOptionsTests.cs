using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class DiffOptionsTests
	{
		private static GUIClientInstance Client(string strChoiceOption, DiffAgainstType stored)
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			gci.ClientInstance.UserOptions.SetString(strChoiceOption, ((int)stored).ToString());
			foreach (string strShow in new string[] { "ShowHistoryDiffFile", "ShowHistoryDiffFolder", "ShowDiffFile" })
			{
				gci.ClientInstance.UserOptions.SetBool(strShow, false);
			}
			return gci;
		}

		private static DiffAgainstType Choose(GUIClientInstance gci, FormDiffDlg.DiffDlgStyle style, string strItem)
		{
			DiffAgainstType choice = DiffAgainstType.PreviousVersion;
			bool bTakeLatest = true;
			object label = null;
			Assert.True(gci.GetDiffOptions(false, style, ref choice, ref bTakeLatest, ref strItem, null, null, null, ref label));
			return choice;
		}

		[Fact]
		public void StoredDiffStylesBecomeTheComparisonTheyMean()
		{
			Assert.Equal(DiffAgainstType.PreviousVersion, Choose(Client("HistoryDiff", DiffAgainstType.ds_Contextual_Prev_Version), FormDiffDlg.DiffDlgStyle.DiffRepFile, null));
			Assert.Equal(DiffAgainstType.LatestVersion, Choose(Client("WorkingDiff", DiffAgainstType.ds_LastCheckedIn), FormDiffDlg.DiffDlgStyle.DiffVSSFile, null));
			Assert.Equal(DiffAgainstType.WorkingFolder, Choose(Client("WorkingDiff", DiffAgainstType.ds_Current_version), FormDiffDlg.DiffDlgStyle.DiffVSSFile, null));
		}

		[Fact]
		public void FolderGetsTheFolderFormOfAFileChoice()
		{
			Assert.Equal(DiffAgainstType.ExternalFolder, Choose(Client("HistoryDiff", DiffAgainstType.ExternalFile), FormDiffDlg.DiffDlgStyle.DiffRepFolder, "/tmp"));
			Assert.Equal(DiffAgainstType.FileInVault, Choose(Client("HistoryDiff", DiffAgainstType.FolderInVault), FormDiffDlg.DiffDlgStyle.DiffRepFile, "$/a.txt"));
		}
	}
}
