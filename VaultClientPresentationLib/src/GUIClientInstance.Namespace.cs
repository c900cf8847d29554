using System;
using System.Collections;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's namespace commands that GUIClientThread runs: rename and move (pended
	/// like delete), detecting new files in working folders, and item properties.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		#region Rename / move

		/// <summary>
		/// Asks for a new name for the selected file (the first one) or folder and pends the
		/// rename; with automatic commit mode it is committed at once. The root cannot be renamed.
		/// </summary>
		public bool Rename(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientTreeObject item = GetNamespaceItem(selection);
			if (item == null)
			{
				return false;
			}
			string strNewName = null;
			using (FormTextInput window = new FormTextInput("Rename", "New name for " + item.FullPath + ":", true))
			{
				window.Input = item.Name;
				if (ShowModalDialog(window) != DialogResult.OK)
				{
					return false;
				}
				strNewName = window.Input;
			}
			if (strNewName == item.Name)
			{
				return false;
			}
			if (!RepositoryPath.IsValid(RepositoryPath.Combine(RepositoryPath.GetFolder(item.FullPath), strNewName)) || strNewName.IndexOf('/') >= 0)
			{
				ShowMessageBox(String.Format("\"{0}\" is not a valid name.", strNewName), Brander.CompanyWithProductName);
				return false;
			}
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_Rename(VaultDateTime.Now, string.Empty, string.Empty, item.ID, item.FullPath, strNewName));
			return AppendPendingItems(items);
		}

		/// <summary>
		/// Asks for the repository folder to move the selected files or folder to, and pends the
		/// moves; with automatic commit mode they are committed at once.
		/// </summary>
		public bool Move(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientTreeObject item = GetNamespaceItem(selection);
			if (item == null)
			{
				return false;
			}
			string strTarget = null;
			using (FormTextInput window = new FormTextInput("Move", "Move " + ((selection.SelectedFiles.Length > 1) ? "the selected files" : item.FullPath) + " to the repository folder:", true))
			{
				window.Input = item.Parent.FullPath;
				if (ShowModalDialog(window) != DialogResult.OK)
				{
					return false;
				}
				strTarget = RepositoryPath.NormalizeFolder(window.Input);
			}
			VaultClientFolder target = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(strTarget);
			if (target == null)
			{
				ShowMessageBox(String.Format("The folder {0} does not exist.", strTarget), Brander.CompanyWithProductName);
				return false;
			}
			if (item is VaultClientFolder && RepositoryPath.IsAncestorOf(item.FullPath, target.FullPath, true))
			{
				ShowMessageBox(String.Format("{0} cannot be moved into itself.", item.FullPath), Brander.CompanyWithProductName);
				return false;
			}
			ChangeSetItemColl items = new ChangeSetItemColl();
			IList list = (item is VaultClientFolder) ? (IList)new VaultClientTreeObject[] { item } : selection.SelectedFiles;
			foreach (VaultClientTreeObject obj in list)
			{
				if (obj.Parent.ID != target.ID)
				{
					items.Add(new ChangeSetItem_Move(VaultDateTime.Now, string.Empty, string.Empty, obj.ID, obj.FullPath, target.FullPath));
				}
			}
			return (items.Count > 0) && AppendPendingItems(items);
		}

		/// <summary>
		/// The first selected file or else the selected folder; null (after telling the user for
		/// the root) when there is nothing to rename or move.
		/// </summary>
		private VaultClientTreeObject GetNamespaceItem(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return null;
			}
			if (selection.SelectedFiles.Length > 0)
			{
				return selection.SelectedFiles[0];
			}
			VaultClientFolder folder = selection.SelectedFolder;
			if (folder != null && folder.Parent == null)
			{
				ShowMessageBox("The root folder cannot be renamed or moved.", Brander.CompanyWithProductName);
				return null;
			}
			return folder;
		}

		#endregion

		#region Detect new files

		/// <summary>
		/// Shows the files in the selected folder's working folders that the repository lacks
		/// (FormDetectNewFiles); the ones the user checks are pended as adds, committed at once in
		/// automatic commit mode. A folder without a working folder asks for one first.
		/// </summary>
		public bool DetectFiles(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFolder == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			VaultClientFolder folder = selection.SelectedFolder;
			if (_clientInstance.TreeCache.GetBestWorkingFolder(folder) == null)
			{
				SetWorkingFolder(folder, _dialogOwner);
				if (_clientInstance.TreeCache.GetBestWorkingFolder(folder) == null)
				{
					return false;
				}
			}
			ChangeSetItemColl items = null;
			using (FormDetectNewFiles window = new FormDetectNewFiles(_clientInstance, folder))
			{
				if (ShowModalDialog(window) != DialogResult.OK)
				{
					return false;
				}
				items = window.PendingItems;
			}
			if (items.Count == 0)
			{
				return false;
			}
			if (!_clientInstance.InternalChangeSet_Append(items))
			{
				return false;
			}
			if (CommitMode == CommitModeType.Automatic)
			{
				return CommitItems(items);
			}
			PopulateRepositoryExplorer();
			return true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Shows the properties of the selection: for a folder FormFolderProperties (deleted items to
		/// undelete, share links, cloaking, local backups), for a file its properties sheet.
		/// </summary>
		public bool ShowProperties(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			if (selection.SelectedFiles.Length > 0)
			{
				RepositoryExplorerFileProperties sheet = new RepositoryExplorerFileProperties();
				sheet.SetProperties(_clientInstance, selection.SelectedFiles[0]);
				ShowPropertySheet(selection.SelectedFiles[0].Name, sheet);
				return true;
			}
			VaultClientFolder folder = selection.SelectedFolder;
			if (folder == null)
			{
				return false;
			}
			VaultFolderProperties props;
			SetBusy();
			try
			{
				props = _clientInstance.GetFolderProperties(folder.FullPath, folder.ObjVerID);
			}
			finally
			{
				SetUnBusy();
			}
			Hashtable inputs = new Hashtable();
			Hashtable outputs;
			inputs[FormFolderProperties.Properties.GUIClientInstance] = this;
			inputs[FormFolderProperties.Properties.VaultFolderProperties] = props;
			inputs[FormFolderProperties.Properties.VaultClientFolder] = folder;
			InvokeDialog(typeof(FormFolderProperties), inputs, out outputs);
			// Undeletes and cloaking made in the dialog show in the explorer.
			PopulateRepositoryExplorer();
			return true;
		}

		private void ShowPropertySheet(string strName, object sheet)
		{
			using (Form window = new Form())
			{
				PropertyGrid grid = new PropertyGrid();
				Button buttonClose = new Button();
				grid.SelectedObject = sheet;
				grid.ToolbarVisible = false;
				grid.HelpVisible = true;
				grid.SetBounds(8, 8, 384, 352);
				grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				buttonClose.Text = Resources.DialogStrings.GetString("buttonClose");
				buttonClose.DialogResult = DialogResult.Cancel;
				buttonClose.SetBounds(317, 368, 75, 23);
				buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				window.Text = strName + " Properties";
				window.ClientSize = new System.Drawing.Size(400, 399);
				window.MinimizeBox = false;
				window.ShowInTaskbar = false;
				window.StartPosition = FormStartPosition.CenterParent;
				window.CancelButton = buttonClose;
				window.Controls.AddRange(new Control[] { grid, buttonClose });
				ShowModalDialog(window);
			}
		}

		#endregion
	}
}
