using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Opens the bindings dialog, first warning when any project in the solution is unloaded.
	/// </summary>
	internal class VaultCommandChangeBindings : VaultCommand
	{
		public VaultCommandChangeBindings()
		{
		}

		public VaultCommandChangeBindings(SolutionNodeSelection selection)
			:
			base(selection)
		{
		}

		protected override OLECMDF IsAvailable
		{
			get
			{
				if (Solution.Instance.Exists)
					return OLECMDF.OLECMDF_ENABLED;
				else
					return OLECMDF.OLECMDF_SUPPORTED;
			}
		}

        protected override void DoPerform()
        {
			// We need to know if everything in the solution is loaded,
			// because if a project is unloaded we can't guarantee that
			// we are able to change project bindings correctly.
			bool doShow = true;
			Guid g = Guid.Empty;
			IEnumHierarchies unloaded;
			// An empty GUID together with the unloaded flag enumerates every unloaded project,
			// whatever its type.
			int hr = Solution.Instance.Service.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_UNLOADEDINSOLUTION, ref g, out unloaded);
			bool err = VsipUtility.LogErrorIfFailed(hr, "Calling GetProjectEnum.");

			if (!err && unloaded != null)
			{
				IVsHierarchy[] stupidArray = new IVsHierarchy[1];
				uint ignored;
				// Fetching one hierarchy is enough to tell whether any unloaded project exists; a
				// fetched count of zero means none.
				hr = unloaded.Next(1, stupidArray, out ignored);
				err = VsipUtility.LogErrorIfFailed(hr, "Calling IVsHierarchy.Next().");
				if (!err && ignored > 0)
				{
					FormWarnUnloadedProjects frm = new FormWarnUnloadedProjects();
					DialogResult dr = frm.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
					// Dismissing the warning without OK cancels the whole command.
					if (dr != DialogResult.OK)
						doShow = false;
				}
			}

			if (doShow)
			{
				// We need to save the solution because the bindings information is stored
				// in the sln.vspscc file, and will overwrite whatever is in there otherwise.
				if (false == Solution.SilentSaveChanges())
					return;

				IWin32Window owner = VaultVsipClient.GetCurrentParentWindow();
				FormChangeBindings frm = new FormChangeBindings(owner.Handle);
				frm.ShowDialog(owner);
			}
		}
	}
}
