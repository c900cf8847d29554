using System;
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
