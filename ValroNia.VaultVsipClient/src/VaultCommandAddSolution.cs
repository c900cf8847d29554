/*
 * Adds the open solution to the repository. The command is hidden when no solution is open, and is
 * shown as enabled when the base check reports it ninched. When run, it saves the solution, logs
 * in, asks for a target folder tree in a dialog and passes that tree to
 * Vault.Instance.AddSolution. A failed save ends the command early, and a refused login or
 * cancelled dialog logs out again.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
	class VaultCommandAddSolution : VaultCommandUncontrolled
	{
		public VaultCommandAddSolution()
		{ }

		public VaultCommandAddSolution(SolutionNodeSelection selection)
			:
			base(selection)
		{ }

		protected override Microsoft.VisualStudio.OLE.Interop.OLECMDF IsAvailable
		{
			get
			{
				if (!Solution.Instance.Exists)
					return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_INVISIBLE;

                Microsoft.VisualStudio.OLE.Interop.OLECMDF flags = base.IsAvailable;
                // A ninched base state is turned into enabled here; every other base state is
                // passed through unchanged.
                if (flags != Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_NINCHED)
                    return flags;
                else
                    return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
			}
		}

		protected override void DoPerform()
		{
			VsipUtility.Assert(!ControlledSolution.Exists);

			if (Solution.Instance.Exists && (Solution.Instance.Hierarchy is IVsSolution3))
			{
				IVsSolution3 solution3 = Solution.Instance.Hierarchy as IVsSolution3;
				// A deferred-save solution has no file on disk yet, so the user is asked to save
				// it first; a failing HRESULT ends the command.
				int hr = solution3.CheckForAndSaveDeferredSaveSolution(0, string.Format("You must save this solution before it can be added to {0}.", VaultLib.Brander.ShortProductName), "Save Solution", 1);
				if (!Microsoft.VisualStudio.ErrorHandler.Succeeded(hr))
					return;
			}

			if (!Solution.SilentSaveChanges())
				return;

			// Save changes effects its filename, make sure that change get applied.
			Solution.Instance.InvalidateFilePath();

			WorkingFolderTree workingFolderTree;

			if (!PromptForRepositoryAddPath(out workingFolderTree))
			{
				Vault.Instance.LogOut(false);
				return;
			}

			Vault.Instance.AddSolution(workingFolderTree);
		}

		public bool PromptForRepositoryAddPath(out WorkingFolderTree workingFolderTree)
		{
			workingFolderTree = null;

			try
			{
				if (!Vault.Instance.LogIn(VaultVsipClient.GetCurrentParentWindowHandle()))
					return false;

				workingFolderTree = new WorkingFolderTree();
				FormAddSolutionToVault dlg = new FormAddSolutionToVault(workingFolderTree);
				System.Windows.Forms.DialogResult dr = dlg.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
				if (dr != System.Windows.Forms.DialogResult.OK)
					return false;

				// The dialog's own tree replaces the empty one created above.
				workingFolderTree = dlg.WorkingFolderTreeForAdd;

				return true;
			}
			catch (System.Exception ex)
			{
				Logger.Log.WriteLine_Urgent(ex);
				// The exception is logged and then rethrown, so the caller still sees it.
				throw;
			}
		}
	}
}
