using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The client's source control provider service: the shell asks it for the glyph of each
	/// file in Solution Explorer and hands it every project whose file carries a binding
	/// (RegisterSccProject), which is then controlled again (ControlledProject.Manager). Its guid
	/// is the package's, as the provider's registration says.
	/// </summary>
	[Guid(GuidList.guidPkgString)]
	internal sealed class SccProviderService : IVsSccProvider, IVsSccManager2
	{
		private static readonly SccProviderService _instance = new SccProviderService();

		private bool _bActive;

		/// <summary>
		/// Files the client itself is renaming or moving back (undoing a pending rename or move),
		/// so that the rename is not recorded as a new pending change.
		/// </summary>
		private readonly List<string> _undoPaths = new List<string>();

		public static SccProviderService Instance
		{
			get { return _instance; }
		}

		private SccProviderService()
		{
		}

		/// <summary>
		/// True while this client is the shell's active source control provider.
		/// </summary>
		public bool Active
		{
			get { return _bActive; }
		}

		#region IVsSccProvider

		public int SetActive()
		{
			_bActive = true;
			SolutionNodeManager.RefreshAllNodes();
			return VSConstants.S_OK;
		}

		public int SetInactive()
		{
			_bActive = false;
			SolutionNodeManager.RefreshAllNodes();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// pfResult is 1 when the solution or any project is bound to a repository.
		/// </summary>
		public int AnyItemsUnderSourceControl(out int pfResult)
		{
			pfResult = (ControlledSolution.Exists || ControlledProject.Manager.ControlledProjects.Count > 0) ? 1 : 0;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsSccManager2

		/// <summary>
		/// A project whose file carries a binding of this client (see
		/// ControlledProject.FormatSccAuxPath) is controlled again; other bindings are left
		/// alone.
		/// </summary>
		public int RegisterSccProject(IVsSccProject2 pscp2Project, string pszSccProjectName, string pszSccAuxPath, string pszSccLocalPath, string pszProvider)
		{
			IVsHierarchy hierarchy = pscp2Project as IVsHierarchy;
			Repository repository = ControlledProject.ParseSccAuxPath(pszSccAuxPath);
			if (hierarchy == null || repository == null)
				return VSConstants.S_OK;

			Project project = Project.CreateWithUIThreadHierarchy(hierarchy);
			if (!ControlledProject.Manager.IsControlled(hierarchy))
			{
				WorkingFolderTree tree = VaultVsipClient.Instance.SlnWorkingFolderTree;
				tree.AddProject(project);
				ControlledProject cp = ControlledProject.Manager.Create(project, tree, repository);
				if (Vault.Instance.IsLoggedInto(repository.Guid))
				{
					try
					{
						cp.GoLive();
					}
					catch (VsipClientException e)
					{
						// The project stays bound but offline; going online again reports it.
						Logger.Log.WriteLine_Urgent(e, "Binding {0} to {1}", project.FilePath, repository.Server);
					}
				}
			}
			VsipUtility.LogErrorIfFailed(pscp2Project.SccGlyphChanged(0, null, null, null));
			return VSConstants.S_OK;
		}

		public int UnregisterSccProject(IVsSccProject2 pscp2Project)
		{
			ControlledProject cp = ControlledProject.Manager.Get(pscp2Project as IVsHierarchy);
			if (cp != null)
			{
				// The project is closing: only the binding in memory goes, the project file keeps
				// its binding.
				ControlledProject.Manager.Destroy(ref cp);
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The glyph and source control status of each file: checked out by me (exclusively or
		/// not), checked out by someone else, in the repository, pending add, or blank when the
		/// file is not controlled or this client is not the active provider.
		/// </summary>
		public int GetSccGlyph(int cFiles, string[] rgpszFullPaths, VsStateIcon[] rgsiGlyphs, uint[] rgdwSccStatus)
		{
			for (int i = 0; i < cFiles; i++)
			{
				uint status;
				rgsiGlyphs[i] = GetGlyph(rgpszFullPaths[i], out status);
				if (rgdwSccStatus != null && i < rgdwSccStatus.Length)
					rgdwSccStatus[i] = status;
			}
			return VSConstants.S_OK;
		}

		public int GetSccGlyphFromStatus(uint dwSccStatus, VsStateIcon[] psiGlyph)
		{
			if ((dwSccStatus & (uint)__SccStatus.SCC_STATUS_CHECKEDOUT) != 0)
				psiGlyph[0] = (dwSccStatus & (uint)__SccStatus.SCC_STATUS_OUTEXCLUSIVE) != 0 ? VsStateIcon.STATEICON_CHECKEDOUTEXCLUSIVE : VsStateIcon.STATEICON_CHECKEDOUT;
			else if ((dwSccStatus & (uint)__SccStatus.SCC_STATUS_OUTOTHER) != 0)
				psiGlyph[0] = VsStateIcon.STATEICON_CHECKEDOUTSHAREDOTHER;
			else if ((dwSccStatus & (uint)__SccStatus.SCC_STATUS_CONTROLLED) != 0)
				psiGlyph[0] = VsStateIcon.STATEICON_CHECKEDIN;
			else
				psiGlyph[0] = VsStateIcon.STATEICON_BLANK;
			return VSConstants.S_OK;
		}

		public int IsInstalled(out int pbInstalled)
		{
			pbInstalled = 1;
			return VSConstants.S_OK;
		}

		public int BrowseForProject(out string pbstrDirectory, out int pfOK)
		{
			pbstrDirectory = null;
			pfOK = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int CancelAfterBrowseForProject()
		{
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		private VsStateIcon GetGlyph(string path, out uint sccStatus)
		{
			sccStatus = (uint)__SccStatus.SCC_STATUS_NOTCONTROLLED;
			if (!_bActive || VaultLib.Misc.stringIsBlank(path) || Directory.Exists(path))
				return VsStateIcon.STATEICON_BLANK;

			if (ControlledProject.IsFilePendingAdd(path))
			{
				sccStatus = (uint)__SccStatus.SCC_STATUS_CHECKEDOUT;
				return VsStateIcon.STATEICON_CHECKEDOUT;
			}

			WorkingFolderFileStatus fileStatus;
			CheckoutStatus checkoutStatus;
			VaultClientFile file;
			if (!Vault.Instance.GetFileStatus(path, out fileStatus, out checkoutStatus, out file))
				return VsStateIcon.STATEICON_BLANK;

			sccStatus = (uint)__SccStatus.SCC_STATUS_CONTROLLED;
			if (checkoutStatus.IsCheckedOutExclusivelyByMe)
			{
				sccStatus |= (uint)(__SccStatus.SCC_STATUS_CHECKEDOUT | __SccStatus.SCC_STATUS_OUTEXCLUSIVE);
				return VsStateIcon.STATEICON_CHECKEDOUTEXCLUSIVE;
			}
			if (checkoutStatus.IsCheckedOutByMeOnThisMachine)
			{
				sccStatus |= (uint)__SccStatus.SCC_STATUS_CHECKEDOUT;
				if (checkoutStatus.IsCheckedOutByAnyoneButMe)
					sccStatus |= (uint)__SccStatus.SCC_STATUS_OUTOTHER;
				return VsStateIcon.STATEICON_CHECKEDOUT;
			}
			if (checkoutStatus.IsCheckedOutExclusivelyByAnyoneButMe)
			{
				sccStatus |= (uint)(__SccStatus.SCC_STATUS_OUTOTHER | __SccStatus.SCC_STATUS_OUTEXCLUSIVE);
				return VsStateIcon.STATEICON_CHECKEDOUTEXCLUSIVEOTHER;
			}
			if (checkoutStatus.IsCheckedOutByAnyoneButMe || checkoutStatus.IsCheckedOutByMeOnAnotherMachine)
			{
				sccStatus |= (uint)__SccStatus.SCC_STATUS_OUTOTHER;
				return VsStateIcon.STATEICON_CHECKEDOUTSHAREDOTHER;
			}
			return VsStateIcon.STATEICON_CHECKEDIN;
		}

		#region Glyph and document helpers

		/// <summary>
		/// Shows the checked-out glyph on the file's node in every controlled project holding it
		/// (exclusive when the check-out took an exclusive lock).
		/// </summary>
		public static void SetCheckedOutGlyph(string diskPath, bool exclusive)
		{
			VsStateIcon[] glyph = new VsStateIcon[] { exclusive ? VsStateIcon.STATEICON_CHECKEDOUTEXCLUSIVE : VsStateIcon.STATEICON_CHECKEDOUT };
			uint[] status = new uint[] { (uint)(__SccStatus.SCC_STATUS_CONTROLLED | __SccStatus.SCC_STATUS_CHECKEDOUT | (exclusive ? __SccStatus.SCC_STATUS_OUTEXCLUSIVE : 0)) };
			foreach (ControlledSolutionOrProject csop in ControlledProject.Manager.GetControlledProjectsContainingFile(diskPath))
			{
				ControlledProject cp = csop as ControlledProject;
				if (cp == null || cp.SccProject2 == null)
					continue;
				VSITEMSELECTION node = cp.Project.GetFileNode(diskPath);
				if (node.itemid != 0u)
					VsipUtility.LogErrorIfFailed(cp.SccProject2.SccGlyphChanged(1, new uint[] { node.itemid }, glyph, status));
			}
		}

		/// <summary>
		/// Whether the file is open in the shell (bRunning), and if so whether its document takes
		/// part in file change control (bChangeControlled), so that a change on disk can be taken
		/// without the shell asking to reload it.
		/// </summary>
		public static void GetRunningDocAndFileChgCtrlStateInfo(IVsRunningDocumentTable rdt, string diskPath, out bool bRunning, out bool bChangeControlled)
		{
			bRunning = false;
			bChangeControlled = false;
			if (rdt == null || VaultLib.Misc.stringIsBlank(diskPath))
				return;

			IVsHierarchy hier;
			uint itemid;
			IntPtr docData = IntPtr.Zero;
			uint cookie;
			try
			{
				if (ErrorHandler.Failed(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, diskPath, out hier, out itemid, out docData, out cookie)) || cookie == 0)
					return;
				bRunning = true;
				if (docData != IntPtr.Zero)
					bChangeControlled = Marshal.GetObjectForIUnknown(docData) is IVsDocDataFileChangeControl;
			}
			finally
			{
				if (docData != IntPtr.Zero)
					Marshal.Release(docData);
			}
		}

		#endregion

		#region Renames and moves made by the client

		/// <summary>
		/// The client is about to rename the file at diskPath back to its name before a pending
		/// rename (by relabelling its node).
		/// </summary>
		public void NotifyUndoRename(string diskPath)
		{
			AddUndoPath(diskPath);
		}

		/// <summary>
		/// The client is about to move the file at oldDestPath back to oldSourcePath.
		/// </summary>
		public void NotifyUndoMove(string oldDestPath, string oldSourcePath)
		{
			AddUndoPath(oldDestPath);
			AddUndoPath(oldSourcePath);
		}

		private void AddUndoPath(string diskPath)
		{
			if (VaultLib.Misc.stringIsBlank(diskPath))
				return;
			lock (_undoPaths)
			{
				_undoPaths.Add(diskPath);
			}
		}

		/// <summary>
		/// True (once) when the rename or move of diskPath was announced by NotifyUndoRename or
		/// NotifyUndoMove, so the project document events record no new pending change for it.
		/// </summary>
		public bool TakeUndoPath(string diskPath)
		{
			lock (_undoPaths)
			{
				for (int i = 0; i < _undoPaths.Count; i++)
				{
					if (VaultLib.FilePathUtil.AreEqual(_undoPaths[i], diskPath))
					{
						_undoPaths.RemoveAt(i);
						return true;
					}
				}
			}
			return false;
		}

		#endregion
	}
}
