/*
 * Provides a command that logs in to Vault and, only if login succeeds, shows the open-from-Vault
 * dialog owned by the current parent window.
 */
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultClientOperationsLib;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	internal class VaultCommandOpen : VaultCommand
	{
		public VaultCommandOpen()
		{
		}

		public VaultCommandOpen(SolutionNodeSelection selection)
			:
			base(selection)
		{
		}

		protected override OLECMDF IsAvailable
		{
			get
			{
				// Unlike commands that check the solution, this one stays enabled even when no
				// solution is open.
				return OLECMDF.OLECMDF_ENABLED;
			}
		}

        protected override void DoPerform()
        {
			// A failed or cancelled login returns false, so no dialog appears.
			if (Vault.Instance.LogIn(VaultVsipClient.GetCurrentParentWindowHandle()))
			{
				FormOpenFromVault frm = new FormOpenFromVault();
				frm.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			}
		}
	}
}
