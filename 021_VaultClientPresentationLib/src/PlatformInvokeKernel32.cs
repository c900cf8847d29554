using System.Runtime.InteropServices;

namespace VaultClientPresentationLib
{
	internal class PlatformInvokeKernel32
	{
		/// <summary>
		/// Values follow the order of the Win32 GetDriveType return codes, starting at 0.
		/// </summary>
		public enum DriveTypes : int
		{
			DRIVE_UNKNOWN,
			DRIVE_NO_ROOT_DIR,
			DRIVE_REMOVABLE,
			DRIVE_FIXED,
			DRIVE_REMOTE,
			DRIVE_CDROM,
			DRIVE_RAMDISK
		}

		/// <summary>
		/// CharSet.Auto picks the ANSI or Unicode export to match the platform.
		/// </summary>
		[DllImport("KERNEL32", CharSet=CharSet.Auto)]
		public static extern DriveTypes GetDriveType(string lpRootPathName);
	}
}
