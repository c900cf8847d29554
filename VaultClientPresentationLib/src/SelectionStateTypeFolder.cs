using System;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The state checked when a folder is selected in the repository explorer: every command but
	/// those that act on files alone is shown; those acting on the repository need an active one.
	/// </summary>
	public class SelectionStateTypeFolder : SelectionStateTypeState
	{
		public SelectionStateTypeFolder()
		{
			_states.Add(RepositoryExplorer.SelectionStateType.Folder);
			foreach (VaultGUIClientCommand cmd in Enum.GetValues(typeof(VaultGUIClientCommand)))
			{
				switch (cmd)
				{
					case VaultGUIClientCommand.View:
					case VaultGUIClientCommand.Edit:
					case VaultGUIClientCommand.Merge:
					case VaultGUIClientCommand.ResolveMergeStatus:
					case VaultGUIClientCommand.LineHistory:
					case VaultGUIClientCommand.Blame:
					case VaultGUIClientCommand.AddThisFile:
					case VaultGUIClientCommand.DeleteGhostFile:
					case VaultGUIClientCommand.CommitAll:
					case VaultGUIClientCommand.CommitChangeSetItemSet:
						break;
					default:
						_myAcceptableCommands.Add(cmd);
						_myVisibleCommands.Add(cmd);
						break;
				}
			}
		}

		/// <summary>
		/// The selected folder in the active repository's tree, or null (also when logged out).
		/// </summary>
		private static VaultClientFolder SelectedFolder
		{
			get
			{
				ClientInstance instance = MenuState._gci.ClientInstance;
				if (!SelectionStateTypeNone.IsLoggedIn(instance) || !instance.HasActiveRepository || MenuState._selection.SelectedFolder == null || instance.TreeCache.Repository.Root == null)
				{
					return null;
				}
				return instance.TreeCache.Repository.Root.FindFolderRecursive(MenuState._selection.SelectedFolder);
			}
		}

		/// <summary>
		/// Cloak shows for a folder that is not cloaked and UnCloak for one that is; Pin for a
		/// folder that is not pinned and UnPin for one that is.
		/// </summary>
		protected override bool PassesVisibilityContextCheck(VaultGUIClientCommand cmd)
		{
			if (cmd != VaultGUIClientCommand.Cloak && cmd != VaultGUIClientCommand.UnCloak
				&& cmd != VaultGUIClientCommand.Pin && cmd != VaultGUIClientCommand.UnPin)
			{
				return true;
			}
			VaultClientFolder folder = SelectedFolder;
			if (folder == null)
			{
				return false;
			}
			if (cmd == VaultGUIClientCommand.Pin || cmd == VaultGUIClientCommand.UnPin)
			{
				return folder.IsPinned == (cmd == VaultGUIClientCommand.UnPin);
			}
			return MenuState._gci.ClientInstance.TreeCache.IsFolderCloaked(folder.FullPath) == (cmd == VaultGUIClientCommand.UnCloak);
		}

		/// <summary>
		/// The commands that need no selection follow SelectionStateTypeNone, the rest need the
		/// folder in the active repository; the root can't be deleted, renamed, moved or cloaked,
		/// and the commands on local files need the folder's working folder.
		/// </summary>
		protected override bool PassesContextCheck(VaultGUIClientCommand cmd)
		{
			switch (cmd)
			{
				case VaultGUIClientCommand.ConnectToServer:
				case VaultGUIClientCommand.Exit:
				case VaultGUIClientCommand.Abort:
				case VaultGUIClientCommand.HelpContents:
				case VaultGUIClientCommand.HelpSearch:
				case VaultGUIClientCommand.HelpVSS:
				case VaultGUIClientCommand.HelpTechSupport:
				case VaultGUIClientCommand.HelpAbout:
				case VaultGUIClientCommand.DisconnectFromServer:
				case VaultGUIClientCommand.ChooseRepository:
				case VaultGUIClientCommand.ChangePassword:
				case VaultGUIClientCommand.Options:
					return SelectionStateTypeNone.PassesWithoutSelection(cmd);
			}
			VaultClientFolder folder = SelectedFolder;
			if (folder == null)
			{
				return false;
			}
			switch (cmd)
			{
				case VaultGUIClientCommand.Delete:
				case VaultGUIClientCommand.Rename:
				case VaultGUIClientCommand.Move:
				case VaultGUIClientCommand.Cloak:
					return folder.Parent != null;
				case VaultGUIClientCommand.DetectFiles:
				case VaultGUIClientCommand.ExploreWorkingFolder:
				case VaultGUIClientCommand.Diff:
					return MenuState._gci.ClientInstance.GetWorkingFolder(folder) != null;
				case VaultGUIClientCommand.Pin:
					string strPinnedPath = null;
					long nPinnedVersion = 0;
					return folder.IsPinnable(ref strPinnedPath, ref nPinnedVersion);
			}
			return true;
		}
	}
}
