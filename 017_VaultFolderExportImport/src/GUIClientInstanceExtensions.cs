using System;
using System.Windows.Forms;

using VaultClientPresentationLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// GUIClientInstance.ShowCommandException as the export calls it. VaultClientPresentationLib
	/// does not have the member yet; once it does, its instance method is taken in preference to
	/// this one and this class can go.
	/// </summary>
	internal static class GUIClientInstanceExtensions
	{
		/// <summary>
		/// Shows the failure of a command to the user, owned by owner: the exception's messages
		/// (with its inner ones), and logs it.
		/// </summary>
		public static void ShowCommandException(this GUIClientInstance gci, Exception e, IWin32Window owner)
		{
			if (e == null)
			{
				return;
			}
			VaultLib.SimpleLogger.Log.WriteLine(null, "The command failed: " + frmMain.GetExceptionMessage(e), e);
			MessageBox.Show(owner, frmMain.GetExceptionMessage(e), "Command Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
