using System;
using System.Collections;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// What the Visual Studio package asks of its GUI client instance outside a repository
	/// explorer: the options dialog, diff and blame of a file, and undoing check outs and pending
	/// changes of files chosen in the IDE.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		/// <summary>The IDE's client instance (the last one initialized for the IDE).</summary>
		private static GUIClientInstance _ideInstance = null;

		/// <summary>
		/// The client of the IDE's client instance; null outside an IDE or before it is
		/// initialized. The IDE's dialogs that the package makes without a client instance start
		/// from its user and repository options.
		/// </summary>
		public static ClientInstance IdeClientInstance
		{
			get
			{
				GUIClientInstance gci = _ideInstance;
				return (gci != null) ? gci._clientInstance : null;
			}
		}

		/// <summary>
		/// The options dialog for this instance's options, opened from origin; OK writes them (to
		/// the server unless origin is fromParent or the client is not logged in) and applies them.
		/// False when cancelled. Unless origin is fromParent or the client is not logged in, the
		/// notification pages start from the user's stored criteria and OK sends their changes
		/// (nothing is sent when the criteria could not be loaded).
		/// </summary>
		public bool Options(FormOptions.OptionsOrigin origin)
		{
			if (_clientInstance == null)
			{
				return false;
			}
			using (FormOptions form = new FormOptions(this, _clientInstance.UserOptions, origin))
			{
				NotificationCriteriaOptions nco = null;
				bool bServer = origin != FormOptions.OptionsOrigin.fromParent && IsLoggedIn();
				// criteria that could not be loaded are not sent: the pages' defaults would overwrite the stored ones
				bServer = bServer && _clientInstance.Connection.GetNotificationCriteriaOptions(_clientInstance.ActiveRepositoryID, out nco) == (int)VaultStatusCode.Success;
				if (bServer)
				{
					form.NotificationOptions = nco;
				}
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return false;
				}
				if (bServer)
				{
					_clientInstance.Connection.SetUserOptionsAndNotificationCriteria(_clientInstance.ActiveRepositoryID, UserOptions.CATEGORY_CLIENT,
						new string[0], new string[0], (UpdateNotificationCriteriaOptions)form.NotificationOptions);
				}
			}
			ApplyServerSettings();
			return true;
		}

		/// <summary>
		/// Diffs the selected file (or else the selected folder): its current repository version
		/// is compared as the history diff compares an item, against the working copy, the
		/// previous version, a label, another repository item or a local one, as the options or
		/// the diff dialog say (forceDialogShow always asks). False when cancelled or failed.
		/// </summary>
		public bool DiffFromRepExplorer(bool forceDialogShow, RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || _clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			VaultHistoryItemBase item = new VaultHistoryItemBase();
			if (selection.SelectedFiles != null && selection.SelectedFiles.Length > 0)
			{
				VaultClientFile file = selection.SelectedFiles[0];
				item.ID = file.ID;
				item.Name = file.FullPath;
				item.Type = (ushort)VaultItemType.File;
				item.ObjVerID = file.ObjVerID;
				item.Version = file.Version;
				item.TxDate = file.TxDate;
			}
			else if (selection.SelectedFolder != null)
			{
				item.ID = selection.SelectedFolder.ID;
				item.Name = selection.SelectedFolder.FullPath;
				item.Type = (ushort)VaultItemType.Folder;
				item.Version = selection.SelectedFolder.Version;
				item.TxDate = selection.SelectedFolder.TxDate;
			}
			else
			{
				return false;
			}
			return DiffHistorical_SingleItem(forceDialogShow, new VaultHistoryDiffCommand(new VaultHistoryItemBase[] { item }, _dialogOwner));
		}

		/// <summary>
		/// Who changed each line of the file at strPath (a repository path): the blame window.
		/// </summary>
		public void Blame(string strPath)
		{
			ShowBlame(strPath);
		}

		/// <summary>
		/// Undoes the check outs of files (chosen outside a repository explorer), treating their
		/// local copies as the options or the undo check out dialog say (forceDialogShow always
		/// asks). With bRefresh the pending change set is read again from disk afterwards. False
		/// when cancelled or when a check out could not be undone.
		/// </summary>
		public bool UndoCheckOutFromOutsideRepExplorer(bool forceDialogShow, VaultClientFile[] files, bool bRefresh)
		{
			if (files == null || files.Length == 0 || _clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			LocalCopyType mode;
			if (GetUndoCheckoutOptions(forceDialogShow, files, false, out mode) != DialogResult.OK)
			{
				return false;
			}
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				bool bRet = UndoCheckOuts(files, mode);
				if (bRefresh)
				{
					_clientInstance.LocalRefresh();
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
		/// Undoes the pending changes changeSetItems: the files among them checked out by this
		/// user have their check outs undone (their local copies treated as the options or, with
		/// forceDialogShow, the undo check out dialog say); the other changes leave the pending
		/// change set, after the user confirms them when bConfirm. False when cancelled or when a
		/// check out could not be undone.
		/// </summary>
		public bool UndoChangeSetItems(ArrayList changeSetItems, bool forceDialogShow, bool bConfirm)
		{
			if (changeSetItems == null || changeSetItems.Count == 0 || _clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ArrayList alFiles = new ArrayList();
			ArrayList alOthers = new ArrayList();
			foreach (ChangeSetItem item in changeSetItems)
			{
				VaultClientFile file = null;
				if (item.Type == ChangeSetItemType.Modified || item.Type == ChangeSetItemType.Unmodified || item.Type == ChangeSetItemType.CheckedOutMissing)
				{
					file = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(item.DisplayRepositoryPath);
				}
				if (file != null && _clientInstance.IsCheckedOutByMeOnAnyMachine(file))
				{
					alFiles.Add(file);
				}
				else
				{
					alOthers.Add(item);
				}
			}

			VaultClientFile[] files = (VaultClientFile[])alFiles.ToArray(typeof(VaultClientFile));
			LocalCopyType mode = LocalCopyType.Leave;
			if (files.Length > 0 && GetUndoCheckoutOptions(forceDialogShow, files, false, out mode) != DialogResult.OK)
			{
				return false;
			}
			if (bConfirm && alOthers.Count > 0)
			{
				using (FormConfirmChangesetUndoCheckout form = new FormConfirmChangesetUndoCheckout(alOthers))
				{
					if (ShowModalDialog(form) != DialogResult.OK)
					{
						return false;
					}
				}
			}

			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				bool bRet = (files.Length == 0) || UndoCheckOuts(files, mode);
				foreach (ChangeSetItem item in alOthers)
				{
					_clientInstance.InternalChangeSet_Undo(item);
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
		/// Undoes the check outs of files with the local copies treated as mode. False when any
		/// is still checked out to this user on this machine afterwards (the server refused it).
		/// </summary>
		private bool UndoCheckOuts(VaultClientFile[] files, LocalCopyType mode)
		{
			_clientInstance.UndoCheckOut(files, mode);
			foreach (VaultClientFile file in files)
			{
				if (_clientInstance.IsCheckedOutByMeOnThisMachine(file))
				{
					return false;
				}
			}
			return true;
		}
	}
}
