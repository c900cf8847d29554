using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// How the GUI client instance chooses what an item is diffed against, and its built-in
	/// folder comparison.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		/// <summary>
		/// The diff choice a stored option value stands for: the diff styles (ds_*) of the
		/// options dialog become the comparison they mean, plain choices stay, and a folder gets
		/// the folder form of a file choice. ds_AnyOtherVersion keeps current (the user must pick).
		/// </summary>
		public static DiffAgainstType MapStoredDiffChoice(int nStored, bool bFolder, DiffAgainstType current)
		{
			DiffAgainstType choice = (DiffAgainstType)nStored;
			switch (choice)
			{
				case DiffAgainstType.ds_Net_Prev_Version:
				case DiffAgainstType.ds_Contextual_Prev_Version:
					return DiffAgainstType.PreviousVersion;
				case DiffAgainstType.ds_Current_version:
					return DiffAgainstType.WorkingFolder;
				case DiffAgainstType.ds_LastCheckedIn:
					return DiffAgainstType.LatestVersion;
				case DiffAgainstType.ds_AnyOtherVersion:
					return current;
				case DiffAgainstType.FileInVault:
				case DiffAgainstType.FolderInVault:
					return bFolder ? DiffAgainstType.FolderInVault : DiffAgainstType.FileInVault;
				case DiffAgainstType.ExternalFile:
				case DiffAgainstType.ExternalFolder:
					return bFolder ? DiffAgainstType.ExternalFolder : DiffAgainstType.ExternalFile;
				default:
					return Enum.IsDefined(typeof(DiffAgainstType), choice) ? choice : current;
			}
		}

		/// <summary>
		/// Decides what the item is compared with. The stored choice ("HistoryDiff" for repository
		/// items, "LabelDiff" for a diff from the labels window, "WorkingDiff" for an item at a
		/// local path) is used as it is unless the dialog is forced, the "show" option of the
		/// command (the Diff when owner is the main window) and kind of item is on, Shift
		/// is down, or the choice still needs an item (a label, another item or a local path) or
		/// is "any other version"; then the diff dialog asks. False when the user cancels.
		/// </summary>
		public bool GetDiffOptions(bool forceDialogShow, FormDiffDlg.DiffDlgStyle style, ref DiffAgainstType diffAgainstType, ref bool takeLatest,
			ref string externalItem, IWin32Window owner, VaultClientFile file, VaultClientFolder folder, ref object resultedLabel)
		{
			bool bFolder = (style == FormDiffDlg.DiffDlgStyle.DiffRepFolder);
			bool bLabel = owner is FormShowLabels;
			string strChoiceOption = (style == FormDiffDlg.DiffDlgStyle.DiffVSSFile) ? "WorkingDiff" : bLabel ? "LabelDiff" : "HistoryDiff";
			string strShowOption = bLabel ? (bFolder ? "ShowLabelDiffFolder" : "ShowLabelDiffFile")
				: (style == FormDiffDlg.DiffDlgStyle.DiffRepFolder) ? ((owner == _dialogOwner) ? "ShowDiffFolder" : "ShowHistoryDiffFolder")
				: (style == FormDiffDlg.DiffDlgStyle.DiffRepFile && owner != _dialogOwner) ? "ShowHistoryDiffFile" : "ShowDiffFile";
			int nStored = _clientInstance.UserOptions.GetInt(strChoiceOption);
			diffAgainstType = MapStoredDiffChoice(nStored, bFolder, diffAgainstType);

			bool bAsk = forceDialogShow || _clientInstance.UserOptions.GetBool(strShowOption) || ParentWindowReportsShiftKeyIsDown(owner)
				|| nStored == (int)DiffAgainstType.ds_AnyOtherVersion
				|| (FormDiffDlg.NeedsItem(diffAgainstType) && string.IsNullOrEmpty(externalItem));
			if (!bAsk)
			{
				return true;
			}
			using (FormDiffDlg dlg = new FormDiffDlg(style, diffAgainstType, takeLatest, externalItem))
			{
				if (ShowModalDialog(dlg, owner) != DialogResult.OK)
				{
					return false;
				}
				diffAgainstType = dlg.DiffAgainst;
				takeLatest = dlg.TakeLatest;
				externalItem = dlg.ExternalItem;
				resultedLabel = null;
				return true;
			}
		}

		/// <summary>
		/// The folder as labeled strLabel: the label's files are got below a temporary folder and
		/// result describes them (path strLabelFolderPath, when given, names the labeled folder).
		/// False when the label cannot be got.
		/// </summary>
		public bool GetVaultFolderFromLabelName(string strLabel, VaultClientFolder folder, string strLabelFolderPath, ref VaultClientFolder result)
		{
			try
			{
				string strPath = MakeTempPath();
				_clientInstance.GetLabeledFolderToNonWorkingFolder(folder, strLabel, null, ref strPath, true);
				if (!Directory.Exists(strPath))
				{
					return false;
				}
				result = FolderFromDisk(strPath, folder.Parent);
				result.Name = string.IsNullOrEmpty(strLabelFolderPath) ? folder.Name : RepositoryPath.GetLeafName(strLabelFolderPath);
				return true;
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
				return false;
			}
		}

		private static VaultClientFolder FolderFromDisk(string strPath, VaultClientFolder parent)
		{
			VaultClientFolder folder = new VaultClientFolder(strPath, parent);
			foreach (string strFile in Directory.GetFiles(strPath))
			{
				folder.Files.Add(new VaultClientFile(strFile, folder));
			}
			foreach (string strDir in Directory.GetDirectories(strPath))
			{
				folder.Folders.Add(FolderFromDisk(strDir, folder));
			}
			return folder;
		}

		/// <summary>
		/// Shows the built-in comparison of the repository folders left and right (bRecursive:
		/// with their subfolders); files differ when their versions' contents (CRC) differ.
		/// </summary>
		public void DisplayBuiltInFolderDiff(VaultClientFolder left, string strLeftLabel, VaultClientFolder right, string strRightLabel, DiffAgainstType diffAgainst, bool bRecursive)
		{
			Hashtable leftFiles = new Hashtable(StringComparer.OrdinalIgnoreCase);
			Hashtable rightFiles = new Hashtable(StringComparer.OrdinalIgnoreCase);
			CollectFiles(left, string.Empty, bRecursive, leftFiles);
			CollectFiles(right, string.Empty, bRecursive, rightFiles);
			string strLeftCaption = left.Name + " " + (string.IsNullOrEmpty(strLeftLabel) ? "v" + left.Version : strLeftLabel);
			string strRightCaption = (diffAgainst == DiffAgainstType.Labeled && !string.IsNullOrEmpty(strRightLabel)) ? "Label: " + strRightLabel
				: right.Name + " " + (string.IsNullOrEmpty(strRightLabel) ? "v" + right.Version : strRightLabel);
			ShowFolderDiff(strLeftCaption, strRightCaption, leftFiles, rightFiles);
		}

		/// <summary>
		/// Shows the built-in comparison of the repository folder folder with a local folder: the
		/// folder strExternalPath, or else the folder's working folder (whose files are compared
		/// through their working folder status).
		/// </summary>
		public void DisplayBuiltInWorkingFolderDiff(VaultClientFolder folder, VaultClientFolder other, bool takeLatest, DiffAgainstType diffAgainst, string strExternalPath, string strCaption)
		{
			string strLocal = !string.IsNullOrEmpty(strExternalPath) ? strExternalPath : _clientInstance.TreeCache.GetBestWorkingFolder(folder);
			if (string.IsNullOrEmpty(strLocal) || !Directory.Exists(strLocal))
			{
				ShowMessageBox(string.Format(Resources.Strings.GetString("FolderNotFound"), strLocal), Brander.CompanyWithProductName);
				return;
			}
			Hashtable repoFiles = new Hashtable(StringComparer.OrdinalIgnoreCase);
			Hashtable localFiles = new Hashtable(StringComparer.OrdinalIgnoreCase);
			CollectFiles(folder, string.Empty, true, repoFiles);
			CollectFiles(FolderFromDisk(strLocal, null), string.Empty, true, localFiles);
			ShowFolderDiff(folder.FullPath + " v" + folder.Version, string.IsNullOrEmpty(strCaption) ? strLocal : strCaption, repoFiles, localFiles);
		}

		private static void CollectFiles(VaultClientFolder folder, string strPrefix, bool bRecursive, Hashtable files)
		{
			foreach (VaultClientFile file in folder.Files)
			{
				files[strPrefix + file.Name] = file;
			}
			if (bRecursive)
			{
				foreach (VaultClientFolder sub in folder.Folders)
				{
					CollectFiles(sub, strPrefix + sub.Name + "/", true, files);
				}
			}
		}

		private static uint ContentCRC(VaultClientFile file)
		{
			return file.IsGhost ? new FileCRC32().GetCRC(file.GhostFileDiskPath) : file.FileCRC;
		}

		private void ShowFolderDiff(string strLeftCaption, string strRightCaption, Hashtable leftFiles, Hashtable rightFiles)
		{
			ArrayList names = new ArrayList(leftFiles.Keys);
			foreach (string strName in rightFiles.Keys)
			{
				if (!leftFiles.ContainsKey(strName))
				{
					names.Add(strName);
				}
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);
			ArrayList rows = new ArrayList();
			foreach (string strName in names)
			{
				VaultClientFile l = (VaultClientFile)leftFiles[strName];
				VaultClientFile r = (VaultClientFile)rightFiles[strName];
				string strStatus;
				if (l == null)
				{
					strStatus = "Only right";
				}
				else if (r == null)
				{
					strStatus = "Only left";
				}
				else
				{
					strStatus = (ContentCRC(l) == ContentCRC(r)) ? string.Empty : "Different";
				}
				rows.Add(new string[] { strName, (l == null) ? string.Empty : (l.IsGhost ? "local" : "v" + l.Version),
					(r == null) ? string.Empty : (r.IsGhost ? "local" : "v" + r.Version), strStatus });
			}
			using (FormFolderDiff dlg = new FormFolderDiff(strLeftCaption, strRightCaption, rows))
			{
				ShowModalDialog(dlg);
			}
		}
	}
}
