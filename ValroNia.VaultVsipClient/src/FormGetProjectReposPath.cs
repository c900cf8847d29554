using System;
using System.Windows.Forms;

using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Asks where in the repository a new project's folder goes: the user picks the repository
	/// folder to add it into, and the project's folder name is added below it. Without a choice
	/// the path the working folder tree gives for the project stays.
	/// </summary>
	internal class FormGetProjectReposPath : FormReposFolderBrowser
	{
		private readonly WorkingFolderTreeNode _projectNode;
		private readonly string _defaultReposPath;

		public FormGetProjectReposPath(WorkingFolderTree workingFolderTree, WorkingFolderTreeNode projectNode)
		{
			_projectNode = projectNode;
			_defaultReposPath = workingFolderTree.GetRepositoryPath(projectNode);
			this.StartPosition = FormStartPosition.CenterParent;
			this.labelPrompt.Text = string.Format("Select the repository folder to add the project folder {0} to:", projectNode.DiskPathPart);
		}

		/// <summary>
		/// The repository path of the project's folder: the chosen folder with the project
		/// folder's name below it, or the tree's path when the dialog was cancelled.
		/// </summary>
		public string AddToReposPath
		{
			get
			{
				if (this.DialogResult != DialogResult.OK || SelectedRepositoryPath == null)
					return _defaultReposPath;
				return RepositoryPath.Combine(SelectedRepositoryPath, _projectNode.DiskPathPart);
			}
		}
	}
}
