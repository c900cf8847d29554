using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's Source > Merge, the change set's merge of one file, Tools > Merge
	/// Branches and Source > Label.
	/// </summary>
	public partial class GUIClientInstance
	{
		#region Merge

		/// <summary>The merge program's arguments when none are set: working file, baseline, repository file, destination.</summary>
		private const string DEFAULT_MERGE_ARGS = "\"%1\" \"%3\" \"%2\" \"%4\"";

		/// <summary>
		/// Merges each selected file that needs it (see Merge(VaultClientFile)); false when no
		/// file is selected or some merge could not start.
		/// </summary>
		public bool Merge(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFiles == null || selection.SelectedFiles.Length == 0)
			{
				ShowMessageBox("Select the files to merge.", Brander.CompanyWithProductName);
				return false;
			}
			bool bRet = true;
			foreach (VaultClientFile file in selection.SelectedFiles)
			{
				bRet &= Merge(file);
			}
			return bRet;
		}

		/// <summary>
		/// Merges the latest version of file into its modified working copy with the merge
		/// program set in the options (a program set for the file's extension first): the
		/// latest version is fetched when it is not kept yet, then the program gets the working
		/// file (%1, also the destination %4), the repository's latest version (%2) and the
		/// baseline the working copy was edited from (%3). When the extension's program is set
		/// to resolve the merge status and it ends with its success code, the file is no
		/// longer Merged; otherwise the user resolves the merge status afterwards.
		/// </summary>
		public bool Merge(VaultClientFile file)
		{
			if (file == null)
			{
				return false;
			}
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				WorkingFolder wf = _clientInstance.GetWorkingFolder(file);
				if (wf == null || !wf.HasManagedFile(file))
				{
					ShowMessageBox(string.Format(Resources.DialogStrings.GetString("Message_NoLocalVersion"), file.Name), Brander.CompanyWithProductName);
					return false;
				}
				WorkingFolderFileStatus status = wf.GetStatus(file);
				if (status != WorkingFolderFileStatus.Merged && status != WorkingFolderFileStatus.Conflict && status != WorkingFolderFileStatus.NotLatestChanged)
				{
					ShowMessageBox(string.Format("{0} does not need merging: its working copy is not a changed older version.", file.FullPath), Brander.CompanyWithProductName);
					return false;
				}

				string appName, appArgs;
				bool bAutoResolve;
				int nSuccessCode;
				if (!GetMergeApp(file.Name, out appName, out appArgs, out bAutoResolve, out nSuccessCode))
				{
					ShowMessageBox("No merge program is set. Choose one in the options (Diff/Merge).", Brander.CompanyWithProductName);
					return false;
				}

				if (!wf.CanResolveMergeStatus(file.ID, file.ObjVerID))
				{
					_clientInstance.RetrieveLatestVersionForDiffOrMerge(file);
					// The retrieval saved the working folder's state; read it again.
					wf = _clientInstance.GetWorkingFolder(file);
				}
				string strWorking = wf.GetWorkingFilename(file);
				string strLatest = wf.GetBaselineFilename(file.ID, file.ObjVerID);
				string strBaseline = wf.GetBaselineFilename(file.ID, wf.GetBaselineVersion(file));
				appArgs = ReplaceMergeArgs(appArgs, strWorking, strLatest, strBaseline, strWorking,
					"Working: " + strWorking, string.Format("Repository: {0} version {1}", file.FullPath, file.Version));

				using (Process mergeProcess = Process.Start(new ProcessStartInfo(appName, appArgs)))
				{
					if (bAutoResolve && mergeProcess != null)
					{
						mergeProcess.WaitForExit();
						if (mergeProcess.ExitCode == nSuccessCode)
						{
							wf.ResolveMergeStatus(file);
							PopulateRepositoryExplorer();
						}
					}
				}
				return true;
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// The local settings' key ("CustomExternalApps.N.") of the first of the options' external
		/// programs whose strUse ("Diff", "Merge") is on for the extension of strFileName; null
		/// when none is (or no file is named).
		/// </summary>
		private static string GetCustomExternalAppKey(string strFileName, string strUse)
		{
			string strExt = (strFileName != null) ? Path.GetExtension(strFileName).TrimStart('.') : string.Empty;
			int nCount = LocalSettings.GetInt("CustomExternalApps");
			for (int i = 0; i < nCount && strExt.Length > 0; i++)
			{
				string strKey = "CustomExternalApps." + i + ".";
				LocalSettings.CustomExternalApp app = new LocalSettings.CustomExternalApp(LocalSettings.GetString(strKey + "Name"), LocalSettings.GetString(strKey + "Extensions"));
				if (LocalSettings.GetBool(strKey + strUse + "Enabled") && app.HasExtension(strExt, true))
				{
					return strKey;
				}
			}
			return null;
		}

		/// <summary>
		/// The merge program for the file strFileName and its arguments: the first program of
		/// the options' external programs ("CustomExternalApps") that merges files with its
		/// extension (with whether it resolves the merge status, and on which exit code), else
		/// the options' merge program ("MergeApp", "MergeArgs"). The arguments default to
		/// DEFAULT_MERGE_ARGS. False when no program is set.
		/// </summary>
		public bool GetMergeApp(string strFileName, out string appName, out string appArgs, out bool bAutoResolve, out int nSuccessCode)
		{
			appName = LocalSettings.GetString("MergeApp");
			appArgs = LocalSettings.GetString("MergeArgs");
			bAutoResolve = false;
			nSuccessCode = 0;
			string strKey = GetCustomExternalAppKey(strFileName, "Merge");
			if (strKey != null)
			{
				appName = LocalSettings.GetString(strKey + "MergeApp");
				appArgs = LocalSettings.GetString(strKey + "MergeArgs");
				bAutoResolve = LocalSettings.GetBool(strKey + "MergeAutoResolve");
				if (!int.TryParse(LocalSettings.GetString(strKey + "MergeAppReturnCode"), out nSuccessCode))
				{
					nSuccessCode = 0;
				}
			}
			if (string.IsNullOrEmpty(appArgs))
			{
				appArgs = DEFAULT_MERGE_ARGS;
			}
			return !string.IsNullOrEmpty(appName);
		}

		/// <summary>
		/// A merge program's arguments with the placeholders of the options' legend replaced:
		/// %1 the working folder file, %2 the repository file, %3 the baseline (common
		/// ancestor), %4 the destination, %t1 and %t2 the titles of %1 and %2.
		/// </summary>
		public static string ReplaceMergeArgs(string strArgs, string strWorking, string strRepository, string strBaseline, string strDestination,
			string strWorkingTitle, string strRepositoryTitle)
		{
			return strArgs.Replace("%t1", strWorkingTitle).Replace("%t2", strRepositoryTitle)
				.Replace("%1", strWorking).Replace("%2", strRepository).Replace("%3", strBaseline).Replace("%4", strDestination);
		}

		#endregion

		#region Merge Branches

		/// <summary>
		/// Opens the merge branches wizard (FormMergeBranchWizard) with the selected folder as
		/// its origin; the changes it makes go into the pending change set. True when the wizard
		/// made changes.
		/// </summary>
		public bool MergeBranches(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientFolder folderOrigin = (selection != null) ? selection.SelectedFolder : null;
			using (FormMergeBranchWizard wizard = new FormMergeBranchWizard(this, folderOrigin))
			{
				if (_dialogOwner == null)
				{
					wizard.StartPosition = FormStartPosition.CenterScreen;
				}
				return ShowModalDialog(wizard) == DialogResult.OK;
			}
		}

		#endregion

		#region Label

		/// <summary>
		/// Applies a label to the selected item (one file or a folder) at its current version:
		/// asks the label's name and comment, then labels it on the server at once.
		/// </summary>
		public bool Label(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientTreeObject item = FormShowLabels.ItemOf(selection);
			if (item == null)
			{
				ShowMessageBox("Select one file or a folder to label.", Brander.CompanyWithProductName);
				return false;
			}
			string strLabel, strComment;
			using (FormTextInput form = new FormTextInput("Apply Label", "Label " + item.FullPath + " as:", true))
			{
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return false;
				}
				strLabel = form.Input;
			}
			using (FormTextInput form = new FormTextInput("Apply Label", "Comment for the label " + strLabel + " (optional):", false))
			{
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return false;
				}
				strComment = form.Input;
			}
			return Label(item, strLabel, strComment);
		}

		/// <summary>
		/// Applies the label strLabel (with strComment) to item at its current version.
		/// </summary>
		public bool Label(VaultClientTreeObject item, string strLabel, string strComment)
		{
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				_clientInstance.AddLabel(item.FullPath, item.ObjVerID, strLabel, strComment);
				EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Information, string.Format("Applied the label {0} to {1}.", strLabel, item.FullPath)));
				return true;
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		#endregion
	}
}
