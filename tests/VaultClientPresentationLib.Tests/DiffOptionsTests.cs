/*
 * Checks how GUIClientInstance.GetDiffOptions turns a stored diff choice into the comparison to
 * run and when it shows FormDiffDlg. It also checks how the external diff program is picked by
 * file extension and how its argument placeholders are filled. Client stores a choice under a
 * named option and turns off all four general Show*Diff* options, so no dialog is shown unless a
 * test turns one back on. Choose reads the resulting comparison, and Asks only detects whether a
 * dialog opened, cancelling it through a timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class DiffOptionsTests
	{
		private static GUIClientInstance Client(string strChoiceOption, DiffAgainstType stored)
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			// The choice is stored as the enum's integer in text form, the form the options keep.
			gci.ClientInstance.UserOptions.SetString(strChoiceOption, ((int)stored).ToString());
			foreach (string strShow in new string[] { "ShowHistoryDiffFile", "ShowHistoryDiffFolder", "ShowDiffFile", "ShowDiffFolder" })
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
			// A null owner lets the main window's Show options decide whether to ask. Client has
			// turned these off, so the call must finish without a dialog and return true.
			Assert.True(gci.GetDiffOptions(false, style, ref choice, ref bTakeLatest, ref strItem, null, null, null, ref label));
			return choice;
		}

		/// <summary>Whether the diff of an item of style, with dialogs owned by owner, shows the diff dialog (cancelled).</summary>
		private static bool Asks(GUIClientInstance gci, FormDiffDlg.DiffDlgStyle style, IWin32Window owner)
		{
			bool bAsked = false;
			Timer timer = new Timer();
			timer.Interval = 200;
			// Any diff dialog that opens is cancelled at once. The result only tells whether one
			// was shown, and the return value of GetDiffOptions is ignored.
			timer.Tick += (s, e) => { foreach (FormDiffDlg f in Application.OpenForms.OfType<FormDiffDlg>().ToList()) { bAsked = true; f.DialogResult = DialogResult.Cancel; } };
			timer.Start();
			DiffAgainstType choice = DiffAgainstType.PreviousVersion;
			bool bTakeLatest = true;
			string strItem = null;
			object label = null;
			gci.GetDiffOptions(false, style, ref choice, ref bTakeLatest, ref strItem, owner, null, null, ref label);
			timer.Stop();
			return bAsked;
		}

		[Fact]
		public void StoredDiffStylesBecomeTheComparisonTheyMean()
		{
			// Stored styles map onto comparisons: the contextual previous version gives
			// PreviousVersion, last checked-in gives LatestVersion, and the current version gives
			// WorkingFolder.
			Assert.Equal(DiffAgainstType.PreviousVersion, Choose(Client("HistoryDiff", DiffAgainstType.ds_Contextual_Prev_Version), FormDiffDlg.DiffDlgStyle.DiffRepFile, null));
			Assert.Equal(DiffAgainstType.LatestVersion, Choose(Client("WorkingDiff", DiffAgainstType.ds_LastCheckedIn), FormDiffDlg.DiffDlgStyle.DiffVSSFile, null));
			Assert.Equal(DiffAgainstType.WorkingFolder, Choose(Client("WorkingDiff", DiffAgainstType.ds_Current_version), FormDiffDlg.DiffDlgStyle.DiffVSSFile, null));
		}

		[Fact]
		public void FolderGetsTheFolderFormOfAFileChoice()
		{
			// A file choice used for a folder takes its folder form, and the reverse: ExternalFile
			// becomes ExternalFolder for a folder diff, and FolderInVault becomes FileInVault for
			// a file diff.
			Assert.Equal(DiffAgainstType.ExternalFolder, Choose(Client("HistoryDiff", DiffAgainstType.ExternalFile), FormDiffDlg.DiffDlgStyle.DiffRepFolder, "/tmp"));
			Assert.Equal(DiffAgainstType.FileInVault, Choose(Client("HistoryDiff", DiffAgainstType.FolderInVault), FormDiffDlg.DiffDlgStyle.DiffRepFile, "$/a.txt"));
		}

		[Fact]
		public void ALabelDiffTakesTheLabelDiffChoiceAndShowsItsDialogAsChosen()
		{
			// "any other version" for the history diff would always ask
			GUIClientInstance gci = Client("HistoryDiff", DiffAgainstType.ds_AnyOtherVersion);
			// A FormShowLabels owner makes this a label diff, so the HistoryDiff choice is not
			// used. With ShowLabelDiffFile off the file diff stays silent, while the folder diff
			// still asks.
			using (FormShowLabels labels = new FormShowLabels(gci, new VaultClientFile()))
			{
				gci.ClientInstance.UserOptions.SetBool("ShowLabelDiffFile", false);
				Assert.False(Asks(gci, FormDiffDlg.DiffDlgStyle.DiffRepFile, labels));
				Assert.True(Asks(gci, FormDiffDlg.DiffDlgStyle.DiffRepFolder, labels));
			}
		}

		[Fact]
		public void AFolderDiffOfTheMainWindowShowsItsDialogAsShowDiffFolderSays()
		{
			GUIClientInstance gci = Client("HistoryDiff", DiffAgainstType.ds_Net_Prev_Version);
			// the main window owns its Diff's dialogs (here the client was given no owner)
			gci.ClientInstance.UserOptions.SetBool("ShowDiffFolder", true);
			// With no owner, a folder diff follows ShowDiffFolder; turning on
			// ShowHistoryDiffFolder instead does not make it ask.
			Assert.True(Asks(gci, FormDiffDlg.DiffDlgStyle.DiffRepFolder, null));
			gci.ClientInstance.UserOptions.SetBool("ShowDiffFolder", false);
			gci.ClientInstance.UserOptions.SetBool("ShowHistoryDiffFolder", true);
			Assert.False(Asks(gci, FormDiffDlg.DiffDlgStyle.DiffRepFolder, null));
		}

		[Fact]
		public void AFileDiffOfTheMainWindowShowsItsDialogAsShowDiffFileSays()
		{
			GUIClientInstance gci = Client("HistoryDiff", DiffAgainstType.ds_Net_Prev_Version);
			// A file diff likewise ignores ShowHistoryDiffFile and asks only once ShowDiffFile is
			// on.
			gci.ClientInstance.UserOptions.SetBool("ShowHistoryDiffFile", true);
			Assert.False(Asks(gci, FormDiffDlg.DiffDlgStyle.DiffRepFile, null));
			gci.ClientInstance.UserOptions.SetBool("ShowDiffFile", true);
			Assert.True(Asks(gci, FormDiffDlg.DiffDlgStyle.DiffRepFile, null));
		}

		[Fact]
		public void AFileIsDiffedWithTheExternalProgramOfItsExtension()
		{
			string strOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string strDir = Path.Combine(Path.GetTempPath(), "diffapp-" + Guid.NewGuid().ToString("N"));
			// Pointing XDG_CONFIG_HOME at a fresh directory and reinitialising LocalSettings keeps
			// these settings apart. The finally block restores the variable and reloads before
			// deleting the directory.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strDir);
			LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
			try
			{
				// Tools - Options: the diff program, and an external program diffing *.xml files
				string[] arKeys = { "DiffApp", "CustomExternalApps", "CustomExternalApps.0.Name", "CustomExternalApps.0.Extensions", "CustomExternalApps.0.DiffEnabled", "CustomExternalApps.0.DiffApp" };
				string[] arValues = { "diff", "1", "xml", "*.xml", "True", "xmldiff" };
				// Keys and values pair by index. One custom program named xml handles *.xml with
				// diffing enabled and runs xmldiff; every other file falls back to the DiffApp
				// setting.
				for (int i = 0; i < arKeys.Length; i++)
				{
					LocalSettings.SetString(arKeys[i], arValues[i]);
				}
				string strApp, strArgs;
				Assert.True(new GUIClientInstance().GetDiffApp("a.xml", out strApp, out strArgs, null));
				Assert.Equal("xmldiff", strApp);
				Assert.True(new GUIClientInstance().GetDiffApp("a.txt", out strApp, out strArgs, null));
				Assert.Equal("diff", strApp);
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strOldConfigHome);
				LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
				Directory.Delete(strDir, true);
			}
		}

		[Fact]
		public void TheCustomProgramsDefaultDiffArgumentsAndTitlesBecomeTheFilesAndTheirCaptions()
		{
			// %1 and %2 become the paths inside the quotes already in the template, and %t1 and
			// %t2 become the captions, giving "/a" "/b" A B.
			Assert.Equal("\"/a\" \"/b\" A B", new ClientInstance().ReplaceDiffArgs("\"%1\" \"%2\" %t1 %t2", "/a", "A", "/b", "B"));
		}
	}
}
