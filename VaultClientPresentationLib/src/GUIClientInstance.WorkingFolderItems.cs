using System.Collections;
using System.IO;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The repository explorer's commands on the folders and files shown only in the working
	/// folder (ghosts): Add This Folder / Add This File and their Delete.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// Pends the add of the selected ghost folder, with its files and subfolders, or of the
		/// selected ghost files, under the folder the explorer shows them in; in automatic commit
		/// mode they are committed at once.
		/// </summary>
		public bool AddThisFolderOrFiles(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			ChangeSetItemColl items = new ChangeSetItemColl();
			if (selection.SelectionState == RepositoryExplorer.SelectionStateType.Folder && selection.SelectedFolder.IsGhost)
			{
				items.Add(new ChangeSetItem_AddFolder(VaultDateTime.Now, null, null, selection.SelectedFolder.GhostFolderDiskPath, selection.SelectedFolder.FullPath));
			}
			foreach (VaultClientFile file in selection.SelectedFiles)
			{
				if (file.IsGhost)
				{
					items.Add(new ChangeSetItem_AddFile(VaultDateTime.Now, null, null, file.GhostFileDiskPath, file.FullPath));
				}
			}
			if (items.Count == 0 || !_clientInstance.InternalChangeSet_Append(items))
			{
				return false;
			}
			return (CommitMode != CommitModeType.Automatic) || CommitItems(items);
		}

		/// <summary>
		/// Removes the selected ghost folder or ghost files from disk once the user confirms it in
		/// the dialog of the other deletes (FormDelete); the explorer then shows their folder.
		/// </summary>
		public bool DeleteGhostFolderOrFiles(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			bool bFolder = (selection.SelectionState == RepositoryExplorer.SelectionStateType.Folder);
			ArrayList alPaths = new ArrayList();
			if (bFolder && selection.SelectedFolder.IsGhost)
			{
				alPaths.Add(selection.SelectedFolder.GhostFolderDiskPath);
			}
			foreach (VaultClientFile file in selection.SelectedFiles)
			{
				if (file.IsGhost)
				{
					alPaths.Add(file.GhostFileDiskPath);
				}
			}
			Hashtable properties = new Hashtable();
			properties.Add(FormDelete.Properties.Message, Resources.DialogStrings.GetString(bFolder ? "FormDelete_DeleteFolderMessage" : "FormDelete_DeleteFileMessage"));
			properties.Add(FormDelete.Properties.Files, (string[])alPaths.ToArray(typeof(string)));
			Hashtable outputs;
			if (alPaths.Count == 0 || InvokeDialog(typeof(FormDelete), properties, out outputs) != DialogResult.OK)
			{
				return false;
			}
			foreach (string strPath in alPaths)
			{
				if (bFolder)
				{
					Directory.Delete(strPath, true);
				}
				else
				{
					File.Delete(strPath);
				}
			}
			SelectFolderInRepositoryExplorers((bFolder ? selection.SelectedFolder.Parent : selection.SelectedFolder).FullPath);
			return true;
		}
	}
}
