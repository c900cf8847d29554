using System;
using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's commands whose windows are not in this library yet: the history
	/// explorer (History, history favorites), the labels window and the work item browser. Each
	/// says so in a message box; this file goes when the windows come in.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>History of the selected item (the history explorer).</summary>
		public void History(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			ShowWindowMissing("history explorer");
		}

		/// <summary>Runs the history favorite hf for the selection (the history explorer).</summary>
		public void HistoryFavoriteQuery(RepositoryExplorer.RepositoryExplorerSelection selection, VaultHistoryFavorite hf)
		{
			ShowWindowMissing("history explorer");
		}

		/// <summary>Edits the list of history favorites.</summary>
		public void EditHistoryFavorites()
		{
			ShowWindowMissing("history favorites editor");
		}

		/// <summary>The labels applied to the selected item.</summary>
		public void ShowLabels(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			ShowWindowMissing("labels window");
		}

		/// <summary>The work item browser, owned by owner.</summary>
		public void ShowFortressBrowser(Form owner)
		{
			ShowWindowMissing("work item browser");
		}

		private void ShowWindowMissing(string strWindow)
		{
			ShowMessageBox(String.Format("The {0} is not part of this build.", strWindow), Brander.CompanyWithProductName);
		}
	}
}
