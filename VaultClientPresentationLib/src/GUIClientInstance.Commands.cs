using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's commands that GUIClientThread runs: connecting, get latest version,
	/// check out / undo check out, adding files and committing pending changes.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		/// <summary>
		/// The service path FormConnect appends to a server given without a path.
		/// </summary>
		public const string ServiceString = "/VaultService";

		private ChangeSetViewWithWorkItems _changeSetView = null;

		/// <summary>
		/// Redraws the repository explorer from the tree cache, on the explorer's own thread.
		/// </summary>
		public void PopulateRepositoryExplorer()
		{
			RepositoryExplorer explorer = _repositoryExplorer;
			if (explorer == null || explorer.IsDisposed)
			{
				return;
			}
			if (explorer.IsHandleCreated && explorer.InvokeRequired)
				explorer.Invoke(new MethodInvoker(explorer.Populate));
			else
				explorer.Populate();
		}

		#region Connect

		/// <summary>
		/// Logs in and chooses the repository. With bAutomatic, the last profile is used without the
		/// connect dialog when automatic login is on and the profile keeps its password; otherwise
		/// FormConnect asks. Returns false when cancelled or refused (the client is then logged out).
		/// </summary>
		public bool Connect(bool bAutomatic)
		{
			string strProfile = LocalSettings.GetString("LastProfileName");
			string strURL = null, strUser = null, strPassword = null;
			bool bAutomaticLogin = LocalSettings.GetBool("AutomaticLogin");

			LoginProfiles.Profile profile = string.IsNullOrEmpty(strProfile) ? null : new LoginProfiles(_clientInstance).GetProfile(strProfile);
			if (bAutomatic && bAutomaticLogin && profile != null && profile.RememberPassword)
			{
				strURL = profile.Server;
				strUser = profile.UserName;
				strPassword = profile.Password;
			}
			else if (bAutomatic)
			{
				// Nothing to log in with: the user connects from the menu.
				return false;
			}
			else
			{
				Hashtable inputs = new Hashtable();
				Hashtable outputs = null;
				inputs[FormConnect.Properties.ServiceString] = ServiceString;
				inputs[FormConnect.Properties.ClientInstance] = _clientInstance;
				inputs[FormConnect.Properties.Profile] = strProfile;
				inputs[FormConnect.Properties.AutomaticLogin] = bAutomaticLogin;
				if (_dialogOwner == null)
				{
					inputs[FormConnect.Properties.StartPosition] = FormStartPosition.CenterScreen;
				}
				if (InvokeDialog(typeof(FormConnect), inputs, out outputs) != DialogResult.OK)
				{
					return false;
				}
				strURL = (string)outputs[FormConnect.Properties.URL];
				strUser = (string)outputs[FormConnect.Properties.Username];
				strPassword = (string)outputs[FormConnect.Properties.Password];
				strProfile = (string)outputs[FormConnect.Properties.Profile];
				_exactServerString = (string)outputs[FormConnect.Properties.ExactServerString];
				LocalSettings.SetString("LastProfileName", strProfile ?? string.Empty);
				LocalSettings.SetBool("AutomaticLogin", (bool)outputs[FormConnect.Properties.AutomaticLogin]);
			}

			return LoginAndChooseRepository(strURL, strUser, strPassword, strProfile);
		}

		/// <summary>
		/// Logs in to strURL as strUser and opens the repository (of strProfile, or the last one);
		/// a refused login or no repository logs out again.
		/// </summary>
		public bool LoginAndChooseRepository(string strURL, string strUser, string strPassword, string strProfile)
		{
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			int nStatus;
			try
			{
				// the proxy and the other network choices of Tools - Options (Network Settings), as the IDE's login takes the proxy
				_clientInstance.Connection.ResetProxy(LocalSettings.GetInt("ProxySetting"), LocalSettings.GetString("ProxyManualServer"), LocalSettings.GetString("ProxyManualPort"));
				_clientInstance.Connection.ResetNetworkSettings(LocalSettings.GetBool("ExpectContinue"), LocalSettings.GetBool("UseHTTP11"), LocalSettings.GetBool("RequestDBRepositoryDelta"));
				nStatus = _clientInstance.Login(strURL, strUser, strPassword);
			}
			catch (Exception e)
			{
				_clientInstance.Logout();
				LocalSettings.SetBool("AutomaticLogin", false);
				ShowCommandException(e);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
			if (nStatus != 0)
			{
				_clientInstance.Logout();
				ShowMessageBox(String.Format("The login to {0} failed (status {1}).", strURL, nStatus), Brander.CompanyWithProductName);
				return false;
			}
			if (string.IsNullOrEmpty(_exactServerString))
			{
				_exactServerString = strURL;
			}
			ApplyCommitMode();
			if (!ChooseRepository(false, strProfile))
			{
				_clientInstance.Logout();
				return false;
			}
			PopulateRepositoryExplorer();
			// the timed refresh of the General options starts with the session
			ApplyServerSettings();
			return true;
		}

		/// <summary>
		/// The hashes of the server certificates accepted for this session in FormCertificatePrompt.
		/// </summary>
		private static System.Collections.Generic.List<string> _listSessionCertificates = new System.Collections.Generic.List<string>();

		/// <summary>
		/// The check of the server certificates of the client's requests (set by Init): one without
		/// problems passes, as does one accepted for this session or always (its hash listed in the
		/// local setting "AcceptedCertificates"); otherwise FormCertificatePrompt asks the user.
		/// </summary>
		private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}
			if (certificate == null)
			{
				return false;
			}
			string strHash = certificate.GetCertHashString();
			if (_listSessionCertificates.Contains(strHash) || LocalSettings.GetString("AcceptedCertificates").Contains(strHash))
			{
				return true;
			}
			Hashtable inputs = new Hashtable();
			Hashtable outputs = null;
			inputs[FormCertificatePrompt.Properties.CertProblem] = sslPolicyErrors;
			inputs[FormCertificatePrompt.Properties.CertChain] = chain;
			inputs[FormCertificatePrompt.Properties.RequestURI] = (sender is WebRequest) ? ((WebRequest)sender).RequestUri.ToString() : null;
			inputs[FormCertificatePrompt.Properties.Issuer] = certificate.Issuer;
			// 1 accept always, 2 accept for this session, 3 reject (as is closing the prompt)
			int nDecision = (InvokeDialog(typeof(FormCertificatePrompt), inputs, out outputs) == DialogResult.OK) ? (int)outputs[FormCertificatePrompt.Properties.Decision] : 3;
			if (nDecision == 1)
			{
				LocalSettings.SetString("AcceptedCertificates", LocalSettings.GetString("AcceptedCertificates") + strHash + ";");
			}
			if (nDecision != 3)
			{
				_listSessionCertificates.Add(strHash);
			}
			return nDecision != 3;
		}

		#endregion

		#region Get latest version

		/// <summary>
		/// Gets the latest version of the selected files, or of the selected folder, into their
		/// working folder, asking for one when none is set. FormGetLatestVersion shows when the
		/// user options ask for it, Shift is held or bForceDialog.
		/// </summary>
		public bool GetLatestVersion(RepositoryExplorer.RepositoryExplorerSelection selection, bool bForceDialog)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			bool bFolder = selection.SelectedFiles.Length == 0;
			VaultClientFolder folder = bFolder ? selection.SelectedFolder : (VaultClientFolder)selection.SelectedFiles[0].Parent;
			if (folder == null)
			{
				return false;
			}
			string strWorkingFolder = _clientInstance.TreeCache.GetBestWorkingFolder(folder);
			if (strWorkingFolder == null)
			{
				SetWorkingFolder(folder, _dialogOwner);
				strWorkingFolder = _clientInstance.TreeCache.GetBestWorkingFolder(folder);
				if (strWorkingFolder == null)
				{
					return false;
				}
			}

			UserOptions opts = _clientInstance.UserOptions;
			bool bDialogNeeded = opts.GetBool(bFolder ? "ShowGetLatestFolder" : "ShowGetLatestFile");
			bool bRecursive = opts.GetBool("Recursive");
			SetFileTimeType sftt = (SetFileTimeType)opts.GetInt("FileTime");
			MergeType mt = (MergeType)opts.GetInt("Merge");
			MakeWritableType mwt = (MakeWritableType)opts.GetInt("MakeWritable");
			bool bPrompt = opts.GetBool("PromptForOverwrite");
			PerformDeletionsType pdt = (PerformDeletionsType)opts.GetInt("DeleteLocally");
			string strDestination = null;

			if (bForceDialog || bDialogNeeded || ParentWindowReportsShiftKeyIsDown())
			{
				Hashtable inprop = new Hashtable();
				Hashtable outprop = null;
				inprop.Add(FormGetLatestVersion.Properties.To, strWorkingFolder);
				inprop.Add(FormGetLatestVersion.Properties.Recursive, bFolder && bRecursive);
				inprop.Add(FormGetLatestVersion.Properties.EnableRecursive, bFolder);
				inprop.Add(FormGetLatestVersion.Properties.OnlyShowWithShift, !bDialogNeeded);
				inprop.Add(FormGetLatestVersion.Properties.SetFileTime, sftt);
				inprop.Add(FormGetLatestVersion.Properties.Merge, mt);
				inprop.Add(FormGetLatestVersion.Properties.DisableMerge, false);
				inprop.Add(FormGetLatestVersion.Properties.MakeWritable, mwt);
				inprop.Add(FormGetLatestVersion.Properties.PromptForOverwrite, bPrompt);
				inprop.Add(FormGetLatestVersion.Properties.PerformDeletions, pdt);
				if (InvokeDialog(typeof(FormGetLatestVersion), inprop, out outprop) != DialogResult.OK)
				{
					return false;
				}
				string strTo = (string)outprop[FormGetLatestVersion.Properties.To];
				if (string.Compare(strTo, strWorkingFolder, true) != 0)
				{
					strDestination = strTo;
				}
				bRecursive = (bool)outprop[FormGetLatestVersion.Properties.Recursive];
				sftt = (SetFileTimeType)outprop[FormGetLatestVersion.Properties.SetFileTime];
				mt = (MergeType)outprop[FormGetLatestVersion.Properties.Merge];
				mwt = (MakeWritableType)outprop[FormGetLatestVersion.Properties.MakeWritable];
				bPrompt = (bool)outprop[FormGetLatestVersion.Properties.PromptForOverwrite];
				pdt = (PerformDeletionsType)outprop[FormGetLatestVersion.Properties.PerformDeletions];
				bool bShow = !(bool)outprop[FormGetLatestVersion.Properties.OnlyShowWithShift];
				if (bShow != bDialogNeeded)
				{
					opts.SetBool(bFolder ? "ShowGetLatestFolder" : "ShowGetLatestFile", bShow);
					opts.SaveToServer();
				}
			}

			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("DeterminingFilesToDownload"));
			try
			{
				// as F5 does: the tree takes what other clients committed since the last refresh
				// (its objects are updated in place, so the selected ones stay current)
				_clientInstance.Refresh();
				GuiOverwritePrompt prompt = bPrompt ? new GuiOverwritePrompt(mt, new GuiPromptForOverwriteCallback(PromptForOverwrite), _dialogOwner) : null;
				VaultGetResponse[] responses = new VaultGetResponse[0];
				if (bFolder)
				{
					if (strDestination == null)
					{
						// the working copies of files renamed or moved in the repository go to their new places first
						_clientInstance.PerformPendingServerNamespaceChanges(folder.FullPath);
						responses = _clientInstance.Get(folder, bRecursive, false, mwt, sftt, mt, prompt);
						// the working copies of files deleted in the repository, as the dialog or the options say
						_clientInstance.PerformPendingLocalDeletions(folder.FullPath, pdt);
					}
					else
						_clientInstance.GetToNonWorkingFolder(folder, bRecursive, false, mt == MergeType.OverWrite, mwt, sftt, strDestination, prompt);
				}
				else
				{
					if (strDestination == null)
						responses = _clientInstance.Get(selection.SelectedFiles, false, mwt, sftt, mt, prompt);
					else
						_clientInstance.GetToNonWorkingFolder(selection.SelectedFiles, false, mt == MergeType.OverWrite, mwt, sftt, folder.FullPath, strDestination, prompt);
				}
				PopulateRepositoryExplorer();
				// a modified working file that could not take the latest version waits for a merge
				foreach (VaultGetResponse r in opts.GetBool("WarnMergeFailedOnGet") ? responses : new VaultGetResponse[0])
				{
					WorkingFolder wf = _clientInstance.GetWorkingFolder(r.File);
					if (wf != null && wf.GetStatus(r.File) == WorkingFolderFileStatus.Merged)
					{
						Warn("WarnMergeFailedOnGet", string.Format(Resources.DialogStrings.GetString("Message_MergeFailedOnGetWarning"), r.File.FullPath));
						break;
					}
				}
				return true;
			}
			catch (GetLatestVersionFailedException)
			{
				ShowMessageBox(Resources.DialogStrings.GetString("GetLatestVersionFailed_Message"), Brander.CompanyWithProductName);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		#endregion

		#region Check out / undo check out

		/// <summary>
		/// Checks out the selected files (or the selected folder's files) with the lock type and
		/// comment from FormCheckOut (shown when the options ask for it or Shift is held), then gets
		/// those checked out with its file time and its choice for modified local files.
		/// </summary>
		public bool CheckOut(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			bool bFolder = selection.SelectedFiles.Length == 0;
			if (bFolder && selection.SelectedFolder == null)
			{
				return false;
			}
			UserOptions opts = _clientInstance.UserOptions;
			bool bDialogNeeded = opts.GetBool(bFolder ? "ShowCheckOutFolder" : "ShowCheckOutFile");
			bool bExclusive = opts.GetBool("ExclusiveLocks");
			bool bRecursive = opts.GetBool("Recursive");
			SetFileTimeType sftt = (SetFileTimeType)opts.GetInt("FileTime");
			MergeType mt = (MergeType)opts.GetInt("Merge");
			string strComment = null;

			// the folder warning, as the history explorer's folder check out gives it
			if (bFolder && opts.GetBool("WarnCheckOutFolder"))
			{
				WarningDialog warnDlg = new WarningDialog(Resources.DialogStrings.GetString("FormCheckOut_FolderCheckOutWarning"));
				DialogResult result = ShowModalDialog(warnDlg);
				bool bDontShowWarningAgain = warnDlg.bDontShowWarning;
				warnDlg.Dispose();
				if (bDontShowWarningAgain)
				{
					opts.SetBool("WarnCheckOutFolder", false);
					opts.SaveToServer();
				}
				if (result == DialogResult.Cancel)
				{
					return false;
				}
			}

			if (bDialogNeeded || ParentWindowReportsShiftKeyIsDown())
			{
				Hashtable inprop = new Hashtable();
				Hashtable outprop = null;
				inprop.Add(FormCheckOut.Properties.OnlyShowWithShift, !bDialogNeeded);
				inprop.Add(FormCheckOut.Properties.EnableExclusiveLock, true);
				inprop.Add(FormCheckOut.Properties.RequestExclusiveLock, bExclusive);
				inprop.Add(FormCheckOut.Properties.EnableRecursive, bFolder);
				inprop.Add(FormCheckOut.Properties.Recursive, bFolder && bRecursive);
				inprop.Add(FormCheckOut.Properties.SetFileTime, (SetFileTimeType)opts.GetInt("FileTime"));
				inprop.Add(FormCheckOut.Properties.Merge, (MergeType)opts.GetInt("Merge"));
				inprop.Add(FormCheckOut.Properties.Comment, string.Empty);
				if (InvokeDialog(typeof(FormCheckOut), inprop, out outprop) != DialogResult.OK)
				{
					return false;
				}
				bExclusive = (bool)outprop[FormCheckOut.Properties.RequestExclusiveLock];
				bRecursive = (bool)outprop[FormCheckOut.Properties.Recursive];
				strComment = (string)outprop[FormCheckOut.Properties.Comment];
				sftt = (SetFileTimeType)outprop[FormCheckOut.Properties.SetFileTime];
				mt = (MergeType)outprop[FormCheckOut.Properties.Merge];
				bool bShow = !(bool)outprop[FormCheckOut.Properties.OnlyShowWithShift];
				if (bShow != bDialogNeeded)
				{
					opts.SetBool(bFolder ? "ShowCheckOutFolder" : "ShowCheckOutFile", bShow);
					opts.SaveToServer();
				}
			}

			byte nLockType = bExclusive ? VaultCheckOutTypes.Exclusive : VaultCheckOutTypes.CheckOut;
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				VaultClientFileColl files = new VaultClientFileColl();
				VaultResponseItem[] ris;
				if (bFolder)
				{
					if (_clientInstance.TreeCache.GetBestWorkingFolder(selection.SelectedFolder) == null)
					{
						SetWorkingFolder(selection.SelectedFolder, _dialogOwner);
					}
					ris = _clientInstance.CheckOut(selection.SelectedFolder, bRecursive, nLockType, strComment, out files);
				}
				else
				{
					if (_clientInstance.TreeCache.GetBestWorkingFolder((VaultClientFolder)selection.SelectedFiles[0].Parent) == null)
					{
						SetWorkingFolder((VaultClientFolder)selection.SelectedFiles[0].Parent, _dialogOwner);
					}
					ris = _clientInstance.CheckOut(selection.SelectedFiles, nLockType, strComment);
					files.AddRange(selection.SelectedFiles);
				}
				ArrayList got = new ArrayList();
				for (int i = 0; i < ris.Length; i++)
				{
					if (ris[i].Status == 0 || ris[i].Status == ClientInstance.STATUS_READY_FOR_DOWNLOAD)
						got.Add(files[i]);
				}
				if (got.Count > 0)
				{
					_clientInstance.Get((VaultClientFile[])got.ToArray(typeof(VaultClientFile)), false, MakeWritableType.If_Not_Exclusive, sftt, mt,
						opts.GetBool("PromptForOverwrite") ? new GuiOverwritePrompt(mt, new GuiPromptForOverwriteCallback(PromptForOverwrite), _dialogOwner) : null);
				}
				_clientInstance.LocalRefresh();
				PopulateRepositoryExplorer();
				return true;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// Releases the check outs of the selected files (or the selected folder's files, recursively),
		/// putting back the local copy as the UndoLocalCopy option or the undo check out dialog says.
		/// </summary>
		public bool UndoCheckOut(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			VaultClientFile[] files = selection.SelectedFiles;
			if (files.Length == 0 && selection.SelectedFolder != null)
			{
				ArrayList al = new ArrayList();
				CollectCheckedOutFiles(selection.SelectedFolder, al);
				files = (VaultClientFile[])al.ToArray(typeof(VaultClientFile));
			}
			if (files.Length == 0)
			{
				return false;
			}
			LocalCopyType mode;
			if (GetUndoCheckoutOptions(false, files, selection.SelectedFiles.Length == 0, out mode) != DialogResult.OK)
			{
				return false;
			}
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				_clientInstance.UndoCheckOut(files, mode);
				PopulateRepositoryExplorer();
				return true;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		private void CollectCheckedOutFiles(VaultClientFolder folder, ArrayList files)
		{
			foreach (VaultClientFile f in folder.Files)
			{
				if (_clientInstance.TreeCache.CheckOuts.FindByID(f.ID) != null)
				{
					files.Add(f);
				}
			}
			foreach (VaultClientFolder sub in folder.Folders)
			{
				CollectCheckedOutFiles(sub, files);
			}
		}

		#endregion

		#region Add files

		/// <summary>
		/// Asks for files and folders on disk (FormDetectNewFiles on the disk's folders) and pends their
		/// adds under the selected folder; with automatic commit mode they are committed at once.
		/// </summary>
		public bool AddFiles(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFolder == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ChangeSetItemColl items = null;
			using (FormDetectNewFiles window = new FormDetectNewFiles(_clientInstance, selection.SelectedFolder, false))
			{
				if (ShowModalDialog(window) != DialogResult.OK)
				{
					return false;
				}
				items = window.PendingItems;
			}
			if (!_clientInstance.InternalChangeSet_Append(items))
			{
				return false;
			}
			if (CommitMode == CommitModeType.Automatic)
			{
				return CommitItems(items);
			}
			return true;
		}

		#endregion

		#region Check in / commit

		/// <summary>
		/// The pending change set view the window shows, if it was made by CreateManagedViewControl.
		/// </summary>
		public ChangeSetViewWithWorkItems ChangeSetView
		{
			get { return _changeSetView; }
		}

		/// <summary>
		/// Commits the pending changes: through the change set view (its selection, comment and
		/// work items) when there is one, else all of them.
		/// </summary>
		public bool Commit()
		{
			if (!_clientInstance.HasActiveRepository)
			{
				return false;
			}
			if (_changeSetView != null && !_changeSetView.IsDisposed)
			{
				if (_changeSetView.InvokeRequired)
					_changeSetView.Invoke(new MethodInvoker(_changeSetView.CommitSelectedItems));
				else
					_changeSetView.CommitSelectedItems();
				PopulateRepositoryExplorer();
				return true;
			}
			return CommitItems(_clientInstance.InternalChangeSet_GetItems(true));
		}

		/// <summary>
		/// Commits the pending changes on the selected files (or anywhere under the selected folder).
		/// </summary>
		public bool CheckIn(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ArrayList alPaths = new ArrayList();
			foreach (VaultClientFile f in selection.SelectedFiles)
			{
				alPaths.Add(f.FullPath);
			}
			string strFolder = (alPaths.Count == 0 && selection.SelectedFolder != null) ? selection.SelectedFolder.FullPath + "/" : null;
			ChangeSetItemColl items = new ChangeSetItemColl();
			foreach (ChangeSetItem item in _clientInstance.InternalChangeSet_GetItems(true))
			{
				string strPath = item.DisplayRepositoryPath;
				if (alPaths.Contains(strPath) || (strFolder != null && strPath != null && (strPath + "/").StartsWith(strFolder, StringComparison.OrdinalIgnoreCase)))
				{
					items.Add(item);
				}
			}
			return CommitItems(items);
		}

		private bool CommitItems(ChangeSetItemColl items)
		{
			if (items.Count == 0)
			{
				ShowMessageBox("There is nothing to commit.", Brander.CompanyWithProductName);
				return false;
			}
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				long nRevision = 0;
				bool bRet = CommitAsTheOptionsSay(items, null, ref nRevision);
				if (bRet)
				{
					_clientInstance.InternalChangeSet_ResetComment();
				}
				PopulateRepositoryExplorer();
				return bRet;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// Commits items as Tools - Options' Check In page says: unchanged check outs are checked in or
		/// released (CheckInUnchangedFiles), the files kept checked out (KeepCheckedOut), and the working
		/// copies of the files no longer checked out removed (RemoveLocalCopy). The Warnings page's
		/// options warn of new files left to add in the items' working folders (WarnFilesToAdd) and
		/// of a failed commit (WarnCommitFailed).
		/// </summary>
		internal bool CommitAsTheOptionsSay(ChangeSetItemColl items, string strComment, ref long nRevision)
		{
			UserOptions opts = _clientInstance.UserOptions;
			string strFilesToAdd = opts.GetBool("WarnFilesToAdd") ? FolderWithFilesToAdd(items) : null;
			if (strFilesToAdd != null && !Warn("WarnFilesToAdd", string.Format(Resources.DialogStrings.GetString("Message_FilesToAddWarning"), strFilesToAdd)))
			{
				return false;
			}
			bool bRet = _clientInstance.Commit(items, strComment, opts.GetBool("KeepCheckedOut"),
				opts.GetInt(OptionKeys.CheckInUnchangedFiles) != (int)CheckInUnchangedOptions.DontCheckIn, ref nRevision);
			if (!bRet)
			{
				Warn("WarnCommitFailed", Resources.DialogStrings.GetString("Message_CommitFailedWarning"));
			}
			foreach (ChangeSetItem item in (bRet && opts.GetBool("RemoveLocalCopy")) ? items : new ChangeSetItemColl())
			{
				VaultClientFile f = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(item.DisplayRepositoryPath);
				WorkingFolder wf = (f != null && !_clientInstance.IsCheckedOutByMeOnAnyMachine(f)) ? _clientInstance.GetWorkingFolder(f) : null;
				if (wf != null && File.Exists(wf.GetWorkingFilename(f)))
				{
					File.SetAttributes(wf.GetWorkingFilename(f), FileAttributes.Normal);
					File.Delete(wf.GetWorkingFilename(f));
					wf.RemoveBaseline(f);
				}
			}
			if (bRet && opts.GetBool("KeepCheckedOut"))
			{
				// the files checked out again come back into the pending change set
				_clientInstance.LocalRefresh();
			}
			return bRet;
		}

		/// <summary>
		/// The first local folder of the items' working folders that holds a file its repository
		/// folder lacks and no pending add names; null when there is none.
		/// </summary>
		private string FolderWithFilesToAdd(ChangeSetItemColl items)
		{
			ArrayList alAdds = new ArrayList();
			foreach (ChangeSetItem item in _clientInstance.InternalChangeSet_GetItems(true))
			{
				if (item is ChangeSetItem_AddFile)
				{
					alAdds.Add(Path.GetFullPath(((ChangeSetItem_AddFile)item).DiskFile));
				}
			}
			foreach (ChangeSetItem item in items)
			{
				VaultClientFolder folder = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(RepositoryPath.GetFolder(item.DisplayRepositoryPath));
				string strLocal = (folder != null) ? _clientInstance.TreeCache.GetBestWorkingFolder(folder) : null;
				foreach (string strFile in (strLocal != null && Directory.Exists(strLocal)) ? Directory.GetFiles(strLocal) : new string[0])
				{
					if (folder.Files.Get(Path.GetFileName(strFile)) == null && !alAdds.Contains(Path.GetFullPath(strFile)))
					{
						return strLocal;
					}
				}
			}
			return null;
		}

		#endregion
	}
}
