using System;
using System.IO;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Comparing shelved files with what the user has here.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// Runs the diff program for each shelved file of ss (only those of items, or all when items
		/// is null) that was added or edited: its shelved content (fetched into a temporary folder)
		/// against the baseline it was shelved from (Baseline) or the working copy (WorkingFolder).
		/// Files with no such copy here are listed to the user afterwards. False when nothing was diffed.
		/// </summary>
		public bool DiffShelvesets(ShelvesetDetails ss, ShelvesetItem[] items, DiffShelvedAgainstType against)
		{
			if (ss == null)
			{
				return false;
			}
			if (items == null)
			{
				items = ss.Items;
			}
			if (items == null || items.Length == 0)
			{
				return false;
			}
			string appName;
			string appArgs;
			if (!GetDiffApp(null, out appName, out appArgs, _dialogOwner))
			{
				return false;
			}

			SetBusy();
			System.Text.StringBuilder sbSkipped = new System.Text.StringBuilder();
			int nDiffed = 0;
			try
			{
				UnshelveItem[] uis = _clientInstance.AnalyzeItemsForUnshelve(new ChangeSetItemColl(), items, false);
				foreach (UnshelveItem ui in uis)
				{
					if (ui.TransType != UnshelveItem.TransactionType.Add && ui.TransType != UnshelveItem.TransactionType.Modify)
					{
						continue;
					}
					VaultClientFile file = ui.VaultObject as VaultClientFile;
					WorkingFolder wf = (file != null) ? _clientInstance.GetWorkingFolder(file) : null;
					string strOther = null;
					if (wf != null)
					{
						strOther = (against == DiffShelvedAgainstType.Baseline)
							? wf.GetBaselineFilename(file.ID, ui.SItem.ObjVerId)
							: wf.GetWorkingFilename(file);
					}
					if (strOther == null || !File.Exists(strOther))
					{
						sbSkipped.AppendLine(ui.SItem.RepositoryPath);
						continue;
					}

					// Each shelved file gets its own folder, so files of the same name do not meet.
					ui.NonWorkingFolderPath = Path.Combine(Path.GetTempPath(), "VaultShelveDiff_" + ss.ShelvesetId + "_" + ui.SItem.SSItemID);
					_clientInstance.Unshelve(ui, true, MakeWritableType.Files, SetFileTimeType.Current, MergeType.OverWrite);
					string strShelved = Path.Combine(ui.NonWorkingFolderPath, file.Name);

					string strArgs = _clientInstance.ReplaceDiffArgs(appArgs,
						strOther, ((against == DiffShelvedAgainstType.Baseline) ? "Baseline: " : "Working: ") + ui.SItem.RepositoryPath,
						strShelved, "Shelved (" + ss.Name + "): " + ui.SItem.RepositoryPath);
					System.Diagnostics.Process.Start(appName, strArgs);
					nDiffed++;
				}
			}
			catch (Exception e)
			{
				ShowCommandException(e);
			}
			finally
			{
				SetUnBusy();
			}
			if (sbSkipped.Length > 0)
			{
				ShowMessageBox("These shelved files have no " + ((against == DiffShelvedAgainstType.Baseline) ? "baseline" : "working copy") + " here to compare with:"
					+ Environment.NewLine + sbSkipped.ToString(), Brander.CompanyWithProductName);
			}
			return nDiffed > 0;
		}
	}
}
