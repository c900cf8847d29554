using System;
using System.Windows.Forms;

namespace VsipLib
{
	/// <summary>
	/// Wraps a native window handle (the Visual Studio main window) so that WinForms dialogs
	/// can take it as their owner.
	/// </summary>
	public class Win32Window : IWin32Window
	{
		private readonly IntPtr _hwnd;

		/// <summary>
		/// Wraps hwnd; a zero handle is refused, since a dialog cannot be owned by it.
		/// </summary>
		public Win32Window(IntPtr hwnd)
		{
			if (hwnd == IntPtr.Zero)
				throw new ArgumentException("A window handle is required.", "hwnd");
			_hwnd = hwnd;
		}

		/// <summary>
		/// The wrapped native handle.
		/// </summary>
		public IntPtr Handle
		{
			get { return _hwnd; }
		}
	}
}
