using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The working folder lookup by repository path the menu states (MenuState) use.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// The working folder of the repository folder at strRepFolderPath, its local directory
		/// created when missing; null when the folder is not in the tree or has no working folder.
		/// </summary>
		public WorkingFolder CreateWorkingFolder(string strRepFolderPath)
		{
			if (strRepFolderPath == null || _clientInstance == null || _clientInstance.TreeCache == null)
			{
				return null;
			}
			VaultClientFolder folder = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(strRepFolderPath);
			if (folder == null)
			{
				return null;
			}
			return CreateWorkingFolder(folder);
		}
	}
}
