using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lets the user pick a local folder (the framework's folder dialog with the options of BrowseFlags).
	/// </summary>
	public class ShellFolderBrowser
	{
		/// <summary>The text above the folder tree.</summary>
		public string Title = string.Empty;
		/// <summary>The folder shown first, and after OK the folder chosen.</summary>
		public string FolderPath = string.Empty;
		/// <summary>The dialog's options.</summary>
		public BrowseFlags BrowseFlags = BrowseFlags.BIF_RETURNONLYFSDIRS;

		/// <summary>
		/// Shows the dialog; true, with FolderPath set, when the user chose a folder.
		/// </summary>
		public bool ShowDialog()
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.Description = Title;
				dlg.SelectedPath = FolderPath;
				dlg.ShowNewFolderButton = (BrowseFlags & BrowseFlags.BIF_NEWDIALOGSTYLE) != 0;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					FolderPath = dlg.SelectedPath;
					return true;
				}
				return false;
			}
		}
	}
}
