using System;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// More of what the Visual Studio source control package (ValroNia.VaultVsipClient) calls on the GUI client instance.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		#region Visual Studio integration (2)

		/// <summary>
		/// Chooses the repository as ChooseRepository(forceDialogShow, profile) does, with the
		/// profile last used (LastProfileName).
		/// </summary>
		public bool ChooseRepository(bool forceDialogShow)
		{
			return ChooseRepository(forceDialogShow, null);
		}

		/// <summary>
		/// True when the file of a pending modification really differs from the version it was
		/// fetched as (length, or time and CRC). A file the client cannot compare (not in the
		/// tree, no working folder, or no baseline) counts as modified, so it is not left out of a
		/// check in by mistake.
		/// </summary>
		public bool IsModifiedItemReallyModified(ChangeSetItem_Modified item)
		{
			if (item == null || _clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return true;
			}
			VaultClientFile file = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(item.RepositoryPath);
			if (file == null)
			{
				return true;
			}
			WorkingFolder wf = _clientInstance.GetWorkingFolder(file);
			if (wf == null || !wf.HasManagedFile(file))
			{
				return true;
			}
			return wf.IsModified(file);
		}

		#endregion
	}
}
