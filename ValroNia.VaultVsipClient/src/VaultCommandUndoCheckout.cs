/*
 * Undoes checkouts for files in the current solution selection. When the base result is ninched,
 * IsAvailable enables the command if any explicit node is a multi-selection or a project node with
 * a folder. It is also enabled if an edited or added item in the solution's pending change set
 * lies inside the recursive selection and is checked out by the user on this machine; otherwise it
 * is only supported. DoPerform silently saves changes and gathers each distinct file in the
 * recursive selection that is checked out by the user on this machine. It passes them to
 * UndoCheckOutFromOutsideRepExplorer, or shows a message when none qualify. The client is marked
 * busy during this work, and node glyphs are refreshed afterward.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using VaultClientOperationsLib;
using VaultClientPresentationLib;

namespace ValroNia.VaultVsipClient
{
	internal class VaultCommandUndoCheckout : VaultCommandControlledAndOnline
	{
		public VaultCommandUndoCheckout() : base() { }
		public VaultCommandUndoCheckout(SolutionNodeSelection selection) : base(selection) { }

		protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF baseResult = base.IsAvailable;
				if (baseResult != OLECMDF.OLECMDF_NINCHED)
					return baseResult;

				// True as long as at least one file is eligible.

				foreach (VSITEMSELECTION vsis in _selection.ExplicitNodeSelection)
				{
					// VSITEMID_SELECTION stands for a multiple selection, so the command is
					// enabled without checking the files.
					if (vsis.itemid == VSConstants.VSITEMID_SELECTION)
						return OLECMDF.OLECMDF_ENABLED;

					// Nodes in the solution hierarchy itself skip this check and are handled only
					// by the change-set scan below.
					if (!Solution.IsSolutionHierarchy(vsis.pHier))
					{
						string folderName;
						try
						{
							Project proj = new Project(vsis.pHier);
							folderName = proj.GetNodeFolder(vsis.itemid);
						}
						catch (Exception ex)
						{
							// If reading the node's folder fails, the error is logged and the
							// command is left enabled instead of hidden.
							Logger.Log.WriteLine_Urgent(ex);

							return OLECMDF.OLECMDF_ENABLED;
						}

						if (!string.IsNullOrEmpty(folderName))
						{
							return OLECMDF.OLECMDF_ENABLED;
						}
					}
				}

				// Go through the pending changes and see if the solution folder has a file in it that is checked out by me on this machine.
				ChangeSetItemColl solutionFolderChangeSet = Vault.Instance.GetSolutionSpecificInternalChangeSet();
				foreach (ChangeSetItem changeSetItem in solutionFolderChangeSet)
				{
					// Only edited and added items count; other change types are skipped.
					if (changeSetItem.Type == ChangeSetItemType.Edited || changeSetItem.Type == ChangeSetItemType.Added)
					{
						string filePath = Vault.GetFileName(changeSetItem);
						if (_selection.RecursiveControllableSelectionContainsFilePath(filePath))
						{
							VaultClientFile vcf = Vault.Instance.GetVaultClientFileFromDiskFilePath(filePath);
							// If the file is NCF, this may not get set.
							if (vcf != null)
							{
								CheckoutStatus cos = Vault.Instance.GetCheckoutStatus(vcf);
								if (cos.IsCheckedOutByMeOnThisMachine)
								{
									return OLECMDF.OLECMDF_ENABLED;
								}
							}
						}
					}
				}

				// Not available.
				return OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		protected override void DoPerform()
		{
			GetSelection();

			// If saving fails, the command stops before the client is marked busy, so there is no
			// busy state to clear.
			if (!Solution.SilentSaveChanges())
				return;

			try
			{
				VaultVsipClient.Instance.GuiSetBusy();

				List<VaultClientFile> files = new List<VaultClientFile>();
				foreach (string filePath in _selection.RecursiveControllableFileSelection)
				{
					VaultClientOperationsLib.WorkingFolderFileStatus wffs;
					CheckoutStatus cos;
					VaultClientFile vcf;
					if (Vault.Instance.GetFileStatus(filePath, out wffs, out cos, out vcf))
					{
						if (vcf != null)
						{
							// Only checkouts held by the user on this machine qualify here.
							if (cos.IsCheckedOutByMeOnThisMachine)
							{
								// This prevents the same VaultClientFile from being added twice
								// when several selected nodes lead to it.
								if (!files.Contains(vcf))
								{
									files.Add(vcf);
								}
							}
						}
					}
				}

				if (files.Count > 0)
				{
					// Running documents are registered before the undo, and the finally block
					// clears them even if the undo throws.
					FileChangeManager.Instance.AddAllRunningDocuments(true);
					try
					{
						Vault.Instance.GCI.UndoCheckOutFromOutsideRepExplorer(ShiftKeyIsDown(), files.ToArray(), true);
					}
					finally
					{
						FileChangeManager.Instance.Clear();
					}
				}
				else
				{
					// This is reached when the selection has no checkout held by the user on this
					// machine, for example files changed without a checkout.
					string title = "No eligible files were found for undo checkout.";
					string msg =
						"If you have modifications performed without a checkout, " +
						"they can be undone only from the Pending Changes pane.";
					VsShellUtilities.ShowMessageBox(
						VaultVsipClient.Instance,
						msg,
						title,
						OLEMSGICON.OLEMSGICON_INFO,
						OLEMSGBUTTON.OLEMSGBUTTON_OK,
						OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
				}
			}
			catch (Exception ex)
			{
				Vault.Instance.GCI.ShowCommandException(ex);
			}
			finally
			{
				// This pairs with GuiSetBusy on every path: a successful undo, an exception, or no
				// eligible files.
				VaultVsipClient.Instance.GuiSetUnBusy();
			}

			// Glyphs are refreshed after every path that got past the save, including failures
			// that were reported.
			SolutionNodeManager.RefreshNodesGlyphs(_selection.RecursiveControllableNodeSelection);

			return;
		}
	}
}
