/*
 * Compares one source-controlled file selected in the solution against the repository, through the
 * Vault client's repository-explorer diff. IsAvailable keeps any base result except ninched.
 * Otherwise the command is only supported, and becomes enabled when the client is idle, at most
 * one node is explicitly selected, and the first selected file is not excluded and has a Vault
 * status. DoPerform wraps that file and its parent folder in a RepositoryExplorerSelection in the
 * file state, calls DiffFromRepExplorer, and shows any exception through ShowCommandException.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using System.Windows.Forms;
using VaultClientOperationsLib;
using System.IO;
using static VaultClientPresentationLib.RepositoryExplorer;

namespace ValroNia.VaultVsipClient
{
	internal class VaultCommandDiff : VaultCommandControlledAndOnline
	{
		public VaultCommandDiff() : base() { }
		public VaultCommandDiff(SolutionNodeSelection selection) : base(selection) { }

		protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF baseResult = base.IsAvailable;
				// Only a ninched base result goes on to the file checks below.
				if (baseResult != OLECMDF.OLECMDF_NINCHED)
					return baseResult;

				OLECMDF result = OLECMDF.OLECMDF_SUPPORTED;

				// We can only handle one file at a time.
				if (!VaultVsipClient.Instance.Busy && _selection.ExplicitNodeSelection.Count <= 1)
				{
					string firstSelectedFile = GetFirstSelectedFile();
					VaultClientOperationsLib.WorkingFolderFileStatus wffs;
					CheckoutStatus cos;
					VaultClientFile vcf;
					if (firstSelectedFile != null
						&& !Solution.Instance.IsFileExcluded(firstSelectedFile)
						&& Vault.Instance.GetFileStatus(firstSelectedFile, out wffs, out cos, out vcf))
					{
						result = OLECMDF.OLECMDF_ENABLED;
					}
				}

				return result;
			}
		}

		protected override void DoPerform()
		{
			GetSelection();

			RepositoryExplorerSelection selection = new RepositoryExplorerSelection();

			VaultClientFile firstSelectedFile = null;
			// If the file is not controlled and online, or no VaultClientFile comes back, the
			// command does nothing.
			if (Vault.Instance.IsFileControlledAndOnline(GetFirstSelectedFile(), out firstSelectedFile) && firstSelectedFile != null)
				selection.SelectedFiles = new VaultClientFile[] { firstSelectedFile };
			else
				return;
			
			selection.SelectedFolder = firstSelectedFile.Parent;
			
			selection.SelectionState = SelectionStateType.File;

			try
			{
				// Whether Shift is held down is passed as the first argument.
				Vault.Instance.GCI.DiffFromRepExplorer(
					ShiftKeyIsDown(),
					selection);
			}
			catch (Exception ex)
			{
				Vault.Instance.GCI.ShowCommandException(ex);
			}
		}
	}
}
