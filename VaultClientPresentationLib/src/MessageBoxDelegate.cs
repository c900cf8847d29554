using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// MessageBox.Show with owner, text, caption, buttons, icon and default button, for Invoke on the owner's thread.
	/// </summary>
	public delegate DialogResult MessageBoxDelegate(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
}
