using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The source control package. It is the one loaded instance (Instance) that the commands and
	/// panes reach for the shell's main window, the busy state, the solution's working folder
	/// tree, the output pane and the state of a get latest that spans a solution or project
	/// reload. Work queued for the UI thread (UIThreadTask) runs while the shell is idle.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\9.0")]
	[ProvideOptionPage(typeof(OptionsDialogue), "Source Control", "Vault", 0, 0, true)]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideToolWindow(typeof(PendingChangesPane))]
	[ProvideService(typeof(SccProviderService))]
	[SourceControlRegistration("VaultVsipClient", "Vault")]
	[ProvideSolutionProps(VaultVsipClient.SolutionPropsKey)]
	[Guid(GuidList.guidPkgString)]
	public sealed class VaultVsipClient : Package, IOleComponent, IVsPersistSolutionProps
	{
		/// <summary>
		/// The solution file's section holding the solution's binding (see ProvideSolutionProps).
		/// </summary>
		internal const string SolutionPropsKey = "VaultSourceControl";

		/// <summary>
		/// The section's property: the repository as ControlledProject.FormatSccAuxPath writes it.
		/// </summary>
		private const string SolutionBindingProp = "Repository";

		/// <summary>
		/// Raised with true when the client becomes busy and with false when it is idle again.
		/// </summary>
		public delegate void VsipBusyStateChangedEventDelegate(bool busy);
		public event VsipBusyStateChangedEventDelegate VsipBusyStateChangedEvent;

		private static VaultVsipClient _instance;

		private readonly object _lockBusy = new object();
		private int _nBusyCount;
		private uint _componentId;
		private IVsOutputWindowPane _outputPane;
		private WorkingFolderTree _slnWorkingFolderTree;

		private static readonly Guid guidOutputPane = new Guid("3CF1AC2C-9310-4DC9-B282-5D7B4F84E121");

		/// <summary>
		/// The loaded package; null before the shell has created it.
		/// </summary>
		internal static VaultVsipClient Instance
		{
			get { return _instance; }
		}

		public VaultVsipClient()
		{
			_instance = this;
		}

		protected override void Initialize()
		{
			base.Initialize();
			_instance = this;

			// The provider service answers the shell's glyph and binding calls; registering it
			// makes this client the solution's source control provider.
			((IServiceContainer)this).AddService(typeof(SccProviderService), SccProviderService.Instance, true);
			IVsRegisterScciProvider registerProvider = GetService(typeof(IVsRegisterScciProvider)) as IVsRegisterScciProvider;
			if (registerProvider != null)
				VsipUtility.LogErrorIfFailed(registerProvider.RegisterSourceControlProvider(GuidList.guidPkg), "Registering the source control provider");

			// The idle loop runs the tasks other threads queue for the UI thread.
			IOleComponentManager mgr = GetService(typeof(SOleComponentManager)) as IOleComponentManager;
			if (mgr != null && _componentId == 0)
			{
				OLECRINFO[] crinfo = new OLECRINFO[1];
				crinfo[0].cbSize = (uint)Marshal.SizeOf(typeof(OLECRINFO));
				crinfo[0].grfcrf = (uint)_OLECRF.olecrfNeedIdleTime | (uint)_OLECRF.olecrfNeedPeriodicIdleTime;
				crinfo[0].grfcadvf = (uint)_OLECADVF.olecadvfModal | (uint)_OLECADVF.olecadvfRedrawOff | (uint)_OLECADVF.olecadvfWarningsOff;
				crinfo[0].uIdleTimeInterval = 500;
				VsipUtility.LogErrorIfFailed(mgr.FRegisterComponent(this, crinfo, out _componentId) != 0 ? VSConstants.S_OK : VSConstants.E_FAIL, "Registering for idle time");
			}

			// Each menu command builds its command object when the shell asks for its state and
			// again when it is chosen, so it always sees the current selection.
			OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
			if (mcs != null)
			{
				AddCommand(mcs, PkgCmdIDList.cmdidOpenFromVault, delegate { return new VaultCommandOpen(); });
				AddCommand(mcs, PkgCmdIDList.cmdidAddSolution, delegate { return new VaultCommandAddSolution(); });
				AddCommand(mcs, PkgCmdIDList.cmdidChangeBindings, delegate { return new VaultCommandChangeBindings(); });
				AddCommand(mcs, PkgCmdIDList.cmdidGoOnline, delegate { return new VaultCommandOnline(); });
				AddCommand(mcs, PkgCmdIDList.cmdidGetLatest, delegate { return new VaultCommandGetLatest(); });
				AddCommand(mcs, PkgCmdIDList.cmdidCheckOut, delegate { return new VaultCommandCheckout(); });
				AddCommand(mcs, PkgCmdIDList.cmdidUndoCheckOut, delegate { return new VaultCommandUndoCheckout(); });
				AddCommand(mcs, PkgCmdIDList.cmdidCheckIn, delegate { return new VaultCommandCheckin(); });
				AddCommand(mcs, PkgCmdIDList.cmdidCommitAll, delegate { return new VaultCommandCommitAll(); });
				AddCommand(mcs, PkgCmdIDList.cmdidDiff, delegate { return new VaultCommandDiff(); });
				AddCommand(mcs, PkgCmdIDList.cmdidShowBlame, delegate { return new VaultCommandShowBlame(); });
				AddCommand(mcs, PkgCmdIDList.cmdidRefresh, delegate { return new VaultCommandRefresh(); });
				mcs.AddCommand(new MenuCommand(delegate { ShowPendingChanges(); }, new CommandID(GuidList.guidCmdSet, PkgCmdIDList.cmdidPendingChanges)));
			}
		}

		private delegate VaultCommand CreateCommand();

		private static void AddCommand(OleMenuCommandService mcs, int nID, CreateCommand create)
		{
			OleMenuCommand cmd = new OleMenuCommand(delegate { create().Perform(); }, new CommandID(GuidList.guidCmdSet, nID));
			cmd.BeforeQueryStatus += delegate(object sender, EventArgs e)
			{
				OLECMDF state = create().Availability;
				cmd.Supported = (state & OLECMDF.OLECMDF_SUPPORTED) != 0;
				cmd.Enabled = (state & OLECMDF.OLECMDF_ENABLED) != 0;
				cmd.Visible = (state & OLECMDF.OLECMDF_INVISIBLE) == 0;
			};
			mcs.AddCommand(cmd);
		}

		/// <summary>
		/// Shows the pending changes tool window, creating it the first time.
		/// </summary>
		internal void ShowPendingChanges()
		{
			ToolWindowPane pane = FindToolWindow(typeof(PendingChangesPane), 0, true);
			if (pane != null && pane.Frame != null)
				ErrorHandler.ThrowOnFailure(((IVsWindowFrame)pane.Frame).Show());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _componentId != 0)
			{
				IOleComponentManager mgr = GetService(typeof(SOleComponentManager)) as IOleComponentManager;
				if (mgr != null)
					mgr.FRevokeComponent(_componentId);
				_componentId = 0;
			}
			if (disposing && object.ReferenceEquals(_instance, this))
				_instance = null;
			base.Dispose(disposing);
		}

		#region Main window

		/// <summary>
		/// The shell's main window, as the owner of the client's dialogs; null without a loaded
		/// package or shell.
		/// </summary>
		internal static IWin32Window GetCurrentParentWindow()
		{
			IntPtr hwnd = GetCurrentParentWindowHandle();
			return hwnd == IntPtr.Zero ? null : new VsipLib.Win32Window(hwnd);
		}

		internal static IntPtr GetCurrentParentWindowHandle()
		{
			IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
			IntPtr hwnd;
			if (shell == null || ErrorHandler.Failed(shell.GetDialogOwnerHwnd(out hwnd)))
				return IntPtr.Zero;
			return hwnd;
		}

		#endregion

		#region Busy state

		/// <summary>
		/// True while some operation has called GuiSetBusy without its GuiSetUnBusy.
		/// </summary>
		internal bool Busy
		{
			get
			{
				lock (_lockBusy)
				{
					return _nBusyCount > 0;
				}
			}
		}

		/// <summary>
		/// Marks the client busy (calls nest); the first call shows the wait cursor and raises
		/// VsipBusyStateChangedEvent(true).
		/// </summary>
		internal void GuiSetBusy()
		{
			bool bChanged;
			lock (_lockBusy)
			{
				bChanged = (_nBusyCount++ == 0);
			}
			if (bChanged)
				BusyStateChanged(true);
		}

		/// <summary>
		/// Ends one GuiSetBusy; the last one raises VsipBusyStateChangedEvent(false). Extra calls
		/// are ignored.
		/// </summary>
		internal void GuiSetUnBusy()
		{
			bool bChanged;
			lock (_lockBusy)
			{
				if (_nBusyCount == 0)
					return;
				bChanged = (--_nBusyCount == 0);
			}
			if (bChanged)
				BusyStateChanged(false);
		}

		private void BusyStateChanged(bool busy)
		{
			try
			{
				IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
				if (busy && shell != null)
					shell.SetWaitCursor();
			}
			catch (Exception e)
			{
				Logger.Log.WriteLine_Urgent(e, "Unable to set wait cursor.");
			}
			if (VsipBusyStateChangedEvent != null)
				VsipBusyStateChangedEvent(busy);
		}

		/// <summary>
		/// The client's automatic refresh keeps the client busy while it runs.
		/// </summary>
		internal void AutoRefreshBegin()
		{
			UIThreadTask.Schedule(new UIThreadTask(new UIThreadTask.TaskDelegate(GuiSetBusy)));
		}

		internal void AutoRefreshEnd()
		{
			UIThreadTask.Schedule(new UIThreadTask(new UIThreadTask.TaskDelegate(GuiSetUnBusy)));
		}

		#endregion

		#region Solution state

		/// <summary>
		/// Set when the solution's binding changed and the solution file must be checked in.
		/// </summary>
		internal bool SolutionSccDirty;

		/// <summary>
		/// Set while the solution is being opened again by the client (Solution.Reload).
		/// </summary>
		internal bool ReloadingSolution;

		/// <summary>
		/// The working folder tree of the open solution, built on first use and kept until
		/// SlnWorkingFolderTreeReset.
		/// </summary>
		internal WorkingFolderTree SlnWorkingFolderTree
		{
			get
			{
				if (_slnWorkingFolderTree == null)
					_slnWorkingFolderTree = new WorkingFolderTree();
				return _slnWorkingFolderTree;
			}
		}

		/// <summary>
		/// Drops the working folder tree (the solution's projects or bindings changed); the next
		/// use builds it again.
		/// </summary>
		internal void SlnWorkingFolderTreeReset()
		{
			_slnWorkingFolderTree = null;
		}

		#endregion

		#region Get latest across reloads

		/// <summary>
		/// True from BeginSolutionGetLatest until the get goes on after the solution was opened
		/// again; queued error messages are kept for the end of the whole get.
		/// </summary>
		internal bool GettingLatestSolution;

		/// <summary>
		/// Set when getting a project failed while the project was being reopened.
		/// </summary>
		internal bool ProjectGetErrorOccurred;

		private VaultGetOptions _pendingGetOptions;

		/// <summary>
		/// The options of a get latest that goes on once the reopened solution or project is
		/// loaded; null when none is waiting.
		/// </summary>
		internal VaultGetOptions PendingGetOptions
		{
			get { return _pendingGetOptions; }
		}

		/// <summary>
		/// The solution file changed during a get latest and is about to be reopened: the get
		/// goes on with opts once it is loaded again.
		/// </summary>
		internal void BeginSolutionGetLatest(VaultGetOptions opts)
		{
			GettingLatestSolution = true;
			_pendingGetOptions = opts;
		}

		/// <summary>
		/// A project file changed during a get latest and the project is about to be reopened:
		/// its files are got with opts once it is loaded again.
		/// </summary>
		internal void BeginProjectGetLatest(VaultGetOptions opts)
		{
			ProjectGetErrorOccurred = false;
			_pendingGetOptions = opts;
		}

		/// <summary>
		/// Tells the user that some files could not be got; the details are in the output pane.
		/// </summary>
		internal void ShowGetErrorDialog()
		{
			ProjectGetErrorOccurred = false;
			GettingLatestSolution = false;
			VsShellUtilities.ShowMessageBox(this,
				"Some files could not be retrieved. See the " + Brander.ShortProductName + " output pane for details.",
				Brander.CompanyWithProductName,
				OLEMSGICON.OLEMSGICON_WARNING,
				OLEMSGBUTTON.OLEMSGBUTTON_OK,
				OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
		}

		#endregion

		#region Output pane

		/// <summary>
		/// Writes a line to the client's pane of the Output window, created on first use;
		/// activate brings the pane to the front.
		/// </summary>
		internal void WriteToOutputPane(bool activate, string message)
		{
			try
			{
				if (_outputPane == null)
				{
					IVsOutputWindow outputWindow = GetService(typeof(SVsOutputWindow)) as IVsOutputWindow;
					if (outputWindow == null)
						return;
					Guid paneGuid = guidOutputPane;
					ErrorHandler.ThrowOnFailure(outputWindow.CreatePane(ref paneGuid, Brander.ShortProductName, 1, 1));
					ErrorHandler.ThrowOnFailure(outputWindow.GetPane(ref paneGuid, out _outputPane));
				}
				if (activate)
					_outputPane.Activate();
				ErrorHandler.ThrowOnFailure(_outputPane.OutputStringThreadSafe(message + Environment.NewLine));
			}
			catch (Exception e)
			{
				Logger.Log.WriteLine_Urgent(e, "Unable to write to the output pane: {0}", message);
			}
		}

		#endregion

		#region IVsPersistSolutionProps

		/// <summary>
		/// The solution has a binding to save while it is controlled; it is dirty after its binding
		/// changed (SolutionSccDirty).
		/// </summary>
		public int QuerySaveSolutionProps(IVsHierarchy pHierarchy, VSQUERYSAVESLNPROPS[] pqsspSave)
		{
			if (pHierarchy != null || !ControlledSolution.Exists)
				pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasNoProps;
			else
				pqsspSave[0] = SolutionSccDirty ? VSQUERYSAVESLNPROPS.QSP_HasDirtyProps : VSQUERYSAVESLNPROPS.QSP_HasNoDirtyProps;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Writes the binding into the solution file's pre-load section, so it is read back before
		/// the projects are opened.
		/// </summary>
		public int SaveSolutionProps(IVsHierarchy pHierarchy, IVsSolutionPersistence pPersistence)
		{
			if (pHierarchy != null || !ControlledSolution.Exists)
				return VSConstants.S_OK;
			ErrorHandler.ThrowOnFailure(pPersistence.SavePackageSolutionProps(1, null, this, SolutionPropsKey));
			SolutionSccDirty = false;
			return VSConstants.S_OK;
		}

		public int WriteSolutionProps(IVsHierarchy pHierarchy, string pszKey, IPropertyBag pPropBag)
		{
			if (pHierarchy == null && pszKey == SolutionPropsKey && ControlledSolution.Exists)
			{
				object value = ControlledProject.FormatSccAuxPath(ControlledSolution.Instance.Repository);
				pPropBag.Write(SolutionBindingProp, ref value);
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// A solution file with this client's section is being opened: the solution is bound to its
		/// repository again, and goes live at once when that repository is the one logged into
		/// (as after opening it from the repository); otherwise it stays bound but offline.
		/// </summary>
		public int ReadSolutionProps(IVsHierarchy pHierarchy, string pszProjectName, string pszProjectMk, string pszKey, int fPreLoad, IPropertyBag pPropBag)
		{
			if (pHierarchy != null || pszKey != SolutionPropsKey)
				return VSConstants.S_OK;
			object value;
			pPropBag.Read(SolutionBindingProp, out value, null, 0, null);
			Repository repository = ControlledProject.ParseSccAuxPath(value as string);
			if (repository == null)
				return VSConstants.S_OK;

			ControlledSolution cs = ControlledSolution.Create(repository);
			if (Vault.Instance.IsLoggedInto(repository.Guid))
			{
				try
				{
					cs.GoLive();
				}
				catch (VsipClientException e)
				{
					// The solution stays bound but offline; going online again reports it.
					Logger.Log.WriteLine_Urgent(e, "Binding the solution to {0}", repository.Server);
				}
			}
			return VSConstants.S_OK;
		}

		public int OnProjectLoadFailure(IVsHierarchy pStubHierarchy, string pszProjectName, string pszProjectMk, string pszKey)
		{
			return VSConstants.S_OK;
		}

		// The user options (.suo) stay with the package's own handling.
		int IVsPersistSolutionProps.SaveUserOptions(IVsSolutionPersistence pPersistence)
		{
			return ((IVsPersistSolutionOpts)this).SaveUserOptions(pPersistence);
		}

		int IVsPersistSolutionProps.LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts)
		{
			return ((IVsPersistSolutionOpts)this).LoadUserOptions(pPersistence, grfLoadOpts);
		}

		int IVsPersistSolutionProps.WriteUserOptions(IStream pOptionsStream, string pszKey)
		{
			return ((IVsPersistSolutionOpts)this).WriteUserOptions(pOptionsStream, pszKey);
		}

		int IVsPersistSolutionProps.ReadUserOptions(IStream pOptionsStream, string pszKey)
		{
			return ((IVsPersistSolutionOpts)this).ReadUserOptions(pOptionsStream, pszKey);
		}

		#endregion

		#region IOleComponent

		public int FDoIdle(uint grfidlef)
		{
			return UIThreadTask.DoTasks(grfidlef);
		}

		public int FContinueMessageLoop(uint uReason, IntPtr pvLoopData, MSG[] pMsgPeeked)
		{
			return 1;
		}

		public int FPreTranslateMessage(MSG[] pMsg)
		{
			return 0;
		}

		public int FQueryTerminate(int fPromptUser)
		{
			return 1;
		}

		public int FReserved1(uint dwReserved, uint message, IntPtr wParam, IntPtr lParam)
		{
			return 1;
		}

		public IntPtr HwndGetWindow(uint dwWhich, uint dwReserved)
		{
			return IntPtr.Zero;
		}

		public void OnActivationChange(IOleComponent pic, int fSameComponent, OLECRINFO[] pcrinfo, int fHostIsActivating, OLECHOSTINFO[] pchostinfo, uint dwReserved)
		{
		}

		public void OnAppActivate(int fActive, uint dwOtherThreadID)
		{
		}

		public void OnEnterState(uint uStateID, int fEnter)
		{
		}

		public void OnLoseActivation()
		{
		}

		public void Terminate()
		{
		}

		#endregion
	}
}
