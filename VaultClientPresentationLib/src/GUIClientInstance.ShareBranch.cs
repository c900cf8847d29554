using System;
using System.Collections;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The Source menu's Share, Branch, Snapshot, Pin, Unpin, Cloak and Uncloak commands that
	/// GUIClientThread runs on the repository explorer's selection. Shares, branches, snapshots
	/// and pins go into the pending change set (committed at once in automatic commit mode);
	/// cloaks are the user's own setting and are stored on the server at once.
	/// </summary>
	public partial class GUIClientInstance
	{
		#region Share, branch, snapshot

		/// <summary>
		/// Shares the selected files, or the selected folder, into a repository folder the user
		/// names: the same objects then also appear in that folder.
		/// </summary>
		public bool Share(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientTreeObject[] items = SelectedTreeObjects(selection);
			if (items.Length == 0)
			{
				return false;
			}
			string strTarget = PromptRepositoryPath("Share",
				String.Format("Share {0} into the repository folder ($/...):", DescribeItems(items)), items[0].Parent.FullPath);
			if (strTarget == null)
			{
				return false;
			}
			VaultClientFolder target = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(strTarget);
			if (target == null)
			{
				ShowMessageBox(String.Format("The folder {0} does not exist in the repository.", strTarget), Brander.CompanyWithProductName);
				return false;
			}

			ChangeSetItemColl coll = new ChangeSetItemColl();
			foreach (VaultClientTreeObject obj in items)
			{
				string strError = null;
				if (obj.Parent.ID == target.ID)
					strError = String.Format("{0} is already in {1}.", obj.FullPath, target.FullPath);
				else if (obj is VaultClientFolder && RepositoryPath.IsAncestorOf(obj.FullPath, target.FullPath, true))
					strError = String.Format("{0} cannot be shared into itself.", obj.FullPath);
				else if (_clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(RepositoryPath.Combine(target.FullPath, obj.Name)) != null)
					strError = String.Format("{0} already holds an item named {1}.", target.FullPath, obj.Name);
				if (strError != null)
				{
					ShowMessageBox(strError, Brander.CompanyWithProductName);
					return false;
				}
				coll.Add(new ChangeSetItem_Share(VaultDateTime.Now, string.Empty, string.Empty, obj.ID, obj.FullPath, target.FullPath));
			}
			return AppendPendingItems(coll);
		}

		/// <summary>
		/// Branches the selected files or folder. A shared item becomes a branch where it is (its
		/// own copy, no longer shared); any other item is branched as a copy to a new path the
		/// user names (for several files, the folder the copies go into). The branch's files keep
		/// their sources' modification time unless the user option BranchModificationTime says
		/// Current.
		/// </summary>
		public bool Branch(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientTreeObject[] items = SelectedTreeObjects(selection);
			if (items.Length == 0)
			{
				return false;
			}
			ChangeSetItemColl coll = new ChangeSetItemColl();
			ArrayList copies = new ArrayList();
			bool bOrigModTime = _clientInstance.UserOptions.GetString("BranchModificationTime") != "Current";
			foreach (VaultClientTreeObject obj in items)
			{
				if (_clientInstance.TreeCache.IsShared(obj.ID))
					coll.Add(new ChangeSetItem_ShareBranch(VaultDateTime.Now, string.Empty, string.Empty, obj.FullPath, obj.FullPath, obj.ObjVerID, bOrigModTime));
				else
					copies.Add(obj);
			}

			if (copies.Count == 1)
			{
				VaultClientTreeObject obj = (VaultClientTreeObject)copies[0];
				string strBranch = PromptNewRepositoryPath("Branch", String.Format("Path of the new branch of {0} ($/...):", obj.FullPath), obj.FullPath);
				if (strBranch == null)
				{
					return false;
				}
				coll.Add(new ChangeSetItem_CopyBranch(VaultDateTime.Now, string.Empty, string.Empty, obj.FullPath, strBranch, obj.ObjVerID, bOrigModTime));
			}
			else if (copies.Count > 1)
			{
				VaultClientTreeObject[] arCopies = (VaultClientTreeObject[])copies.ToArray(typeof(VaultClientTreeObject));
				string strFolder = PromptRepositoryPath("Branch",
					String.Format("Branch {0} into the repository folder ($/...):", DescribeItems(arCopies)), arCopies[0].Parent.FullPath);
				if (strFolder == null)
				{
					return false;
				}
				foreach (VaultClientTreeObject obj in arCopies)
				{
					string strBranch = RepositoryPath.Combine(strFolder, obj.Name);
					if (!CheckNewRepositoryPath(strBranch))
					{
						return false;
					}
					coll.Add(new ChangeSetItem_CopyBranch(VaultDateTime.Now, string.Empty, string.Empty, obj.FullPath, strBranch, obj.ObjVerID, bOrigModTime));
				}
			}
			return AppendPendingItems(coll);
		}

		/// <summary>
		/// Takes a snapshot (a read-only branch) of the selected folder at its current version,
		/// to a new path the user names.
		/// </summary>
		public bool Snapshot(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectionState == RepositoryExplorer.SelectionStateType.File || selection.SelectedFolder == null
				|| !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			VaultClientFolder folder = selection.SelectedFolder;
			if (folder.Parent == null)
			{
				ShowMessageBox("A snapshot of the repository root cannot be taken.", Brander.CompanyWithProductName);
				return false;
			}
			string strSnapshot = PromptNewRepositoryPath("Snapshot", String.Format("Path of the snapshot of {0} ($/...):", folder.FullPath), folder.FullPath);
			if (strSnapshot == null)
			{
				return false;
			}
			ChangeSetItemColl coll = new ChangeSetItemColl();
			coll.Add(new ChangeSetItem_Snapshot(VaultDateTime.Now, string.Empty, string.Empty, folder.FullPath, strSnapshot, folder.ObjVerID, false));
			return AppendPendingItems(coll);
		}

		#endregion

		#region Pin, unpin

		/// <summary>
		/// Pins the selected files, or the selected folder, at their current version. Items that
		/// are pinned, or lie below a pinned folder, are left out and named in the messages.
		/// </summary>
		public bool Pin(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			ChangeSetItemColl coll = new ChangeSetItemColl();
			foreach (VaultClientTreeObject obj in SelectedTreeObjects(selection))
			{
				string strPinnedPath = null;
				long nPinnedVersion = 0;
				if (obj.IsPinnable(ref strPinnedPath, ref nPinnedVersion))
					coll.Add(new ChangeSetItem_Pin(VaultDateTime.Now, string.Empty, string.Empty, obj.ObjVerID, obj.FullPath));
				else
					EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Warning,
						String.Format("{0} is not pinned: {1} is pinned (version {2}).", obj.FullPath, strPinnedPath, nPinnedVersion)));
			}
			return coll.Count > 0 && AppendPendingItems(coll);
		}

		/// <summary>
		/// Unpins the selected files, or the selected folder; items that are not pinned are left
		/// out and named in the messages.
		/// </summary>
		public bool UnPin(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			ChangeSetItemColl coll = new ChangeSetItemColl();
			foreach (VaultClientTreeObject obj in SelectedTreeObjects(selection))
			{
				if (obj.IsPinned)
					coll.Add(new ChangeSetItem_Unpin(VaultDateTime.Now, string.Empty, string.Empty, obj.ObjVerID, obj.FullPath));
				else
					EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Warning, String.Format("{0} is not pinned.", obj.FullPath)));
			}
			return coll.Count > 0 && AppendPendingItems(coll);
		}

		#endregion

		#region Cloak, uncloak

		/// <summary>
		/// Cloaks the selected folder (with files selected, their folder) for this user: a get of
		/// a folder above it then leaves it out.
		/// </summary>
		public bool Cloak(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFolder == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			string strPath = selection.SelectedFolder.FullPath;
			if (selection.SelectedFolder.Parent == null)
			{
				ShowMessageBox("The repository root cannot be cloaked.", Brander.CompanyWithProductName);
				return false;
			}
			return CloakOrUnCloak(strPath, true);
		}

		/// <summary>
		/// Uncloaks the selected folder (with files selected, their folder): the cloaked folder
		/// that hides it, itself or one above it, is uncloaked until it is no longer cloaked.
		/// </summary>
		public bool UnCloak(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFolder == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			TreeCache cache = _clientInstance.TreeCache;
			VaultClientFolder folder = selection.SelectedFolder;
			if (!cache.IsFolderCloaked(folder.FullPath))
			{
				EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Warning, String.Format("{0} is not cloaked.", folder.FullPath)));
				return false;
			}
			// each round uncloaks the top-most cloaked folder above (or at) the selection
			int nRounds = RepositoryPath.GetPathDepthBySlashes(folder.FullPath) + 1;
			while (cache.IsFolderCloaked(folder.FullPath) && nRounds-- > 0)
			{
				VaultClientFolder top = folder;
				while (top.Parent != null && cache.IsFolderCloaked(top.Parent.FullPath))
				{
					top = top.Parent;
				}
				if (!CloakOrUnCloak(top.FullPath, false))
				{
					return false;
				}
			}
			return !cache.IsFolderCloaked(folder.FullPath);
		}

		/// <summary>
		/// Cloaks or uncloaks strPath on the server and redraws the explorer; a cloak is true when
		/// the server's list of cloaked folders afterwards holds strPath.
		/// </summary>
		private bool CloakOrUnCloak(string strPath, bool bCloak)
		{
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				_clientInstance.CloakOrUnCloak(strPath, bCloak);
				bool bOK = !bCloak || _clientInstance.TreeCache.IsFolderCloaked(strPath);
				EmitMessage(bOK
					? new ProgressMessage(ProgressMessage.MessageLevel.Information, String.Format(bCloak ? "Cloaked {0}." : "Uncloaked {0}.", strPath))
					: new ProgressMessage(ProgressMessage.MessageLevel.Error, String.Format("The server did not cloak {0}.", strPath)));
				PopulateRepositoryExplorer();
				return bOK;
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

		#region Helpers

		/// <summary>
		/// The selected files, or else the selected folder (not the root); none without an active
		/// repository.
		/// </summary>
		private VaultClientTreeObject[] SelectedTreeObjects(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return new VaultClientTreeObject[0];
			}
			if (selection.SelectionState == RepositoryExplorer.SelectionStateType.File)
			{
				return Array.ConvertAll(selection.SelectedFiles, f => (VaultClientTreeObject)f);
			}
			if (selection.SelectedFolder != null && selection.SelectedFolder.Parent != null)
			{
				return new VaultClientTreeObject[] { selection.SelectedFolder };
			}
			return new VaultClientTreeObject[0];
		}

		private static string DescribeItems(VaultClientTreeObject[] items)
		{
			return (items.Length == 1) ? items[0].FullPath : String.Format("{0} items", items.Length);
		}

		/// <summary>
		/// Asks for a repository path under strPrompt; null when cancelled or not a valid path
		/// (then said so). The path comes back without a trailing "/".
		/// </summary>
		private string PromptRepositoryPath(string strTitle, string strPrompt, string strDefault)
		{
			string strPath;
			using (FormTextInput form = new FormTextInput(strTitle, strPrompt, true))
			{
				form.Input = strDefault;
				if (null == _dialogOwner)
					form.StartPosition = FormStartPosition.CenterScreen;
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return null;
				}
				strPath = form.Input;
			}
			if (!RepositoryPath.IsValid(strPath))
			{
				ShowMessageBox(String.Format("{0} is not a valid repository path.", strPath), Brander.CompanyWithProductName);
				return null;
			}
			return RepositoryPath.NormalizeFolder(strPath);
		}

		/// <summary>
		/// Asks for the path of a new item: its folder must exist and the path must be free.
		/// </summary>
		private string PromptNewRepositoryPath(string strTitle, string strPrompt, string strDefault)
		{
			string strPath = PromptRepositoryPath(strTitle, strPrompt, strDefault);
			return (strPath != null && CheckNewRepositoryPath(strPath)) ? strPath : null;
		}

		private bool CheckNewRepositoryPath(string strPath)
		{
			VaultClientFolder root = _clientInstance.TreeCache.Repository.Root;
			string strError = null;
			if (RepositoryPath.IsRootPath(strPath))
				strError = "The repository root cannot be the new path.";
			else if (root.FindTreeObjectRecursive(strPath) != null)
				strError = String.Format("{0} already exists.", strPath);
			else if (root.FindFolderRecursive(RepositoryPath.GetFolder(strPath)) == null)
				strError = String.Format("The folder {0} does not exist in the repository.", RepositoryPath.GetFolder(strPath));
			if (strError != null)
			{
				ShowMessageBox(strError, Brander.CompanyWithProductName);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds coll to the pending change set, commits it at once in automatic commit mode, and
		/// shows the repository tree again.
		/// </summary>
		private bool AppendPendingItems(ChangeSetItemColl coll)
		{
			if (coll.Count == 0)
			{
				return false;
			}
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				bool result = _clientInstance.InternalChangeSet_Append(coll);
				if (result && (this.CommitMode == CommitModeType.Automatic))
					result = _clientInstance.Commit(coll);
				PopulateRepositoryExplorer();
				return result;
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
