using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// The work item tracking package. The shell creates it; the nodes, panes and the shared
	/// connection (Vault) reach the loaded instance through the static Package property, and
	/// through it the shell's services and main window.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\9.0")]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideToolWindow(typeof(GotoToolWindow))]
	[Guid(GuidList.guidDragnetVsipClientPkgString)]
	public sealed class DragnetVsipClient : Microsoft.VisualStudio.Shell.Package
	{
		private static DragnetVsipClient _package;

		/// <summary>
		/// The package the shell has loaded, or null before it is initialized.
		/// </summary>
		public static DragnetVsipClient Package
		{
			get { return _package; }
		}

		protected override void Initialize()
		{
			base.Initialize();
			_package = this;

			// Connect opens the work item explorer; once it is open, its hierarchy handles the
			// commands of its nodes and context menus (DragnetHierarchy.ExecCommand).
			OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
			if (mcs != null)
				mcs.AddCommand(new MenuCommand(delegate { ShowExplorer(); }, new CommandID(GuidList.guidDragnetVsipClientCmdSet, (int)VsipCustomConstants.cmdIConnect)));
		}

		/// <summary>
		/// Shows the work item explorer: the shell's hierarchy window in the tool window of
		/// GuidList.guidToolWindowPersistance, over a DragnetHierarchy that logs in and loads the
		/// projects when it is created. An explorer left without a connection connects again.
		/// </summary>
		internal void ShowExplorer()
		{
			IVsUIShell shell = GetService(typeof(SVsUIShell)) as IVsUIShell;
			if (shell == null)
				return;
			Guid slot = GuidList.guidToolWindowPersistance;
			IVsWindowFrame frame;
			if (ErrorHandler.Failed(shell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref slot, out frame)) || frame == null)
			{
				// The hierarchy answers GetSite with the shell's service provider.
				DragnetHierarchy.vsServiceProvider = GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
				Guid clsid = VSConstants.CLSID_VsUIHierarchyWindow;
				Guid autoActivate = Guid.Empty;
				ErrorHandler.ThrowOnFailure(shell.CreateToolWindow((uint)__VSCREATETOOLWIN.CTW_fInitNew, 0, null, ref clsid, ref slot, ref autoActivate,
					null, VaultLib.Brander.ProductName, null, out frame));
				object docView;
				ErrorHandler.ThrowOnFailure(frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out docView));
				IVsUIHierarchyWindow hierWin = docView as IVsUIHierarchyWindow;
				if (hierWin == null)
					throw new COMException(Resources.CanNotCreateWindow);
				object unkOut;
				ErrorHandler.ThrowOnFailure(hierWin.Init(new DragnetHierarchy(hierWin),
					(uint)(__UIHWINFLAGS.UIHWF_ForceSingleSelect | __UIHWINFLAGS.UIHWF_HandlesCmdsAsActiveHierarchy | __UIHWINFLAGS.UIHWF_NoStateIcon), out unkOut));
			}
			else if (!Vault.Instance.IsConnectedToServer && DragnetHierarchy.Hierarchy != null)
			{
				DragnetHierarchy.Hierarchy.ReconnectAndReload();
			}
			ErrorHandler.ThrowOnFailure(frame.Show());
		}

		protected override void Dispose(bool disposing)
		{
			// A later lookup must not reach a package the shell has closed.
			if (disposing && object.ReferenceEquals(_package, this))
				_package = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets a service from the package's site. Asking for System.IServiceProvider gives the
		/// package itself, which the editor panes take as their service provider.
		/// </summary>
		public object GetSvc(Type serviceType)
		{
			if (serviceType == typeof(System.IServiceProvider))
				return this;
			return GetService(serviceType);
		}

		/// <summary>
		/// The shell's main window, as the owner of dialogs; null when the shell gives no
		/// window.
		/// </summary>
		public IWin32Window MainWindow
		{
			get
			{
				IVsUIShell shell = GetService(typeof(SVsUIShell)) as IVsUIShell;
				IntPtr hwnd;
				if (shell == null || ErrorHandler.Failed(shell.GetDialogOwnerHwnd(out hwnd)) || hwnd == IntPtr.Zero)
					return null;
				return new VsipLib.Win32Window(hwnd);
			}
		}
	}
}
