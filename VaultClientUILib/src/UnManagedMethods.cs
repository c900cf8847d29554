using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VaultClientUILib
{
	/// <summary>
	/// Win32 shell and window-message calls used by the client's controls and main window.
	/// </summary>
	public class UnManagedMethods
	{
		/// <summary>
		/// What ChangeWindowMessageFilter does with a message (the MSGFLT_* values).
		/// </summary>
		public enum ChangeWindowMessageFilterExAction : uint
		{
			Reset = 0,
			Allow = 1,
			DisAllow = 2
		}

		[DllImport("shell32.dll", CharSet = CharSet.Auto, EntryPoint = "SHGetPathFromIDList")]
		private static extern bool SHGetPathFromIDListNative(IntPtr pidl, StringBuilder pszPath);

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "RegisterWindowMessage")]
		private static extern uint RegisterWindowMessageNative(string lpString);

		[DllImport("user32.dll", EntryPoint = "ChangeWindowMessageFilterEx")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool ChangeWindowMessageFilterExNative(IntPtr hWnd, uint msg, ChangeWindowMessageFilterExAction action, IntPtr pChangeFilterStruct);

		private UnManagedMethods()
		{
		}

		/// <summary>
		/// Writes the file system path of a shell item ID list into pszPath (MAX_PATH characters);
		/// false when the item is not a file system folder or the shell is missing.
		/// </summary>
		public static bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath)
		{
			if (pidl == IntPtr.Zero)
			{
				return false;
			}
			try
			{
				return SHGetPathFromIDListNative(pidl, pszPath);
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}

		/// <summary>
		/// Frees memory the shell allocated (such as an item ID list) with the COM task allocator,
		/// which is the shell's allocator. IntPtr.Zero is ignored.
		/// </summary>
		public static void SHMemFree(IntPtr ptr)
		{
			if (ptr != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(ptr);
			}
		}

		/// <summary>
		/// The system-wide message ID for the name lpString; 0 where it can't be registered (no
		/// user32, as under Mono).
		/// </summary>
		public static uint RegisterWindowMessage(string lpString)
		{
			try
			{
				return RegisterWindowMessageNative(lpString);
			}
			catch (DllNotFoundException)
			{
				return 0;
			}
			catch (EntryPointNotFoundException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Lets message msg through (or blocks it from) the window's message filter, so that a
		/// less privileged process can send it to hWnd; false when that fails or the call is
		/// missing (before Windows 7, or under Mono).
		/// </summary>
		public static bool ChangeWindowMessageFilter(IntPtr hWnd, uint msg, ChangeWindowMessageFilterExAction action)
		{
			try
			{
				return ChangeWindowMessageFilterExNative(hWnd, msg, action, IntPtr.Zero);
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}
	}
}
