using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's labels window (View > Show Labels).
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// The labels applied to the selected item (FormShowLabels); one file or a folder must be
		/// selected.
		/// </summary>
		public void ShowLabels(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultClientTreeObject item = FormShowLabels.ItemOf(selection);
			if (item == null)
			{
				ShowMessageBox("Select one file or a folder to see its labels.", Brander.CompanyWithProductName);
				return;
			}
			using (FormShowLabels form = new FormShowLabels(this, item))
			{
				if (_dialogOwner == null)
				{
					form.StartPosition = FormStartPosition.CenterScreen;
				}
				ShowModalDialog(form);
			}
		}
	}
}
