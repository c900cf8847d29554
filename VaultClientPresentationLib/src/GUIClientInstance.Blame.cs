using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's (and the IDE's) Blame and Line History of a file: the blame window and
	/// the line history window.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// The blame window (FormBlame) of the file at the repository path strPath; a path that
		/// names no file of the active repository is reported.
		/// </summary>
		private void ShowBlame(string strPath)
		{
			VaultClientFile file = FindBlameFile(strPath);
			if (file == null)
			{
				return;
			}
			using (FormBlame form = new FormBlame(this, file))
			{
				if (_dialogOwner == null)
				{
					form.StartPosition = FormStartPosition.CenterScreen;
				}
				ShowModalDialog(form);
			}
		}

		/// <summary>
		/// The line history window (FormLineHistory) of the selection's file, over all its lines
		/// (the window asks the range again).
		/// </summary>
		public void LineHistory(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientFile file = FindBlameFile((selection != null && selection.SelectedFiles != null && selection.SelectedFiles.Length > 0) ? selection.SelectedFiles[0].FullPath : null);
			if (file == null)
			{
				return;
			}
			int nLines = 0;
			try
			{
				foreach (VaultBlameNode node in _clientInstance.Blame(file.FullPath, 0, file.Version))
				{
					nLines += node.CountLines;
				}
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return;
			}
			using (FormLineHistory form = new FormLineHistory(this, file, 0, nLines - 1, nLines))
			{
				if (_dialogOwner == null)
				{
					form.StartPosition = FormStartPosition.CenterScreen;
				}
				ShowModalDialog(form);
			}
		}

		/// <summary>
		/// The file of the active repository at strPath; null, after telling the user, when there
		/// is none.
		/// </summary>
		private VaultClientFile FindBlameFile(string strPath)
		{
			VaultClientFile file = null;
			if (strPath != null && _clientInstance != null && _clientInstance.HasActiveRepository)
			{
				file = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(strPath);
			}
			if (file == null)
			{
				ShowMessageBox("Select one file of the repository to see who changed its lines.", Brander.CompanyWithProductName);
			}
			return file;
		}
	}
}
