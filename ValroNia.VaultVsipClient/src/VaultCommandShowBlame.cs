/*
 * Runs Blame on one selected file that is under source control and reachable online, and reports
 * errors through the client's exception display. The availability check refines the base status
 * only when the base returns NINCHED.
 */
using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;
using VaultClientNetLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;

namespace ValroNia.VaultVsipClient
{
	internal class VaultCommandShowBlame : VaultCommandControlledAndOnline
	{
		public VaultCommandShowBlame()
		{

		}

		public VaultCommandShowBlame(SolutionNodeSelection selection)
			: base(selection)
		{
		}

		protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF baseCommandStatus = base.IsAvailable;
				if (baseCommandStatus != OLECMDF.OLECMDF_NINCHED)
				{
					return baseCommandStatus;
				}
				// Selecting several nodes or a project root leaves the command visible but
				// disabled.
				if (_selection.ExplicitNodeSelection.Count > 1)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				VSITEMSELECTION item = _selection.ExplicitNodeSelection[0];
				if (item.itemid == VSConstants.VSITEMID_ROOT)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				string file = GetFirstSelectedFile();
				if (file == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				if (Vault.Instance.IsFileControlledAndOnline(file))
				{
					return OLECMDF.OLECMDF_ENABLED;
				}

				return OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		protected override void DoPerform()
		{
			// The selection is refreshed before the first selected file is read again and checked,
			// since the file can change between the availability check and the click.
			this.GetSelection();
			VaultClientFile file;
			if (Vault.Instance.IsFileControlledAndOnline(GetFirstSelectedFile(), out file))
			{
				try
				{
					Vault.Instance.GCI.Blame(file.FullPath);
				}
				catch (Exception ex)
				{
					Vault.Instance.GCI.ShowCommandException(ex);
				}
			}
		}
	}
}
