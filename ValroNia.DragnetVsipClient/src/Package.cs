using System;
using System.Windows.Forms;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Static access to the loaded package (DragnetVsipClient.Package) and to the shell's global
	/// services, for classes that are not part of the package.
	/// </summary>
	static class Package
	{
		/// <summary>
		/// A service of the loaded package; null when no package is loaded.
		/// </summary>
		public static object GetSvc(Type serviceType)
		{
			DragnetVsipClient package = DragnetVsipClient.Package;
			return package == null ? null : package.GetSvc(serviceType);
		}

		/// <summary>
		/// The shell's main window; null when no package is loaded.
		/// </summary>
		public static IWin32Window MainWindow
		{
			get
			{
				DragnetVsipClient package = DragnetVsipClient.Package;
				return package == null ? null : package.MainWindow;
			}
		}

		/// <summary>
		/// A service of the shell, whichever package asks.
		/// </summary>
		public static object GetGlobalService(Type serviceType)
		{
			return Microsoft.VisualStudio.Shell.Package.GetGlobalService(serviceType);
		}
	}
}
