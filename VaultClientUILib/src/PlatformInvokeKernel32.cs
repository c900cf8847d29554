using System.Runtime.InteropServices;

namespace VaultClientUILib
{
	public class PlatformInvokeKernel32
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
		[DllImport("KERNEL32", CharSet=CharSet.Auto, EntryPoint="GetDriveType")]
		private static extern DriveTypes GetDriveTypeNative(string lpRootPathName);

		/// <summary>
		/// The Win32 drive type of a root path such as "C:\". Where KERNEL32 is missing (Mono on
		/// Linux, whose logical drives are mount points) the type is read from System.IO.DriveInfo.
		/// </summary>
		public static DriveTypes GetDriveType(string lpRootPathName)
		{
			try
			{
				return GetDriveTypeNative(lpRootPathName);
			}
			catch (System.DllNotFoundException)
			{
			}
			catch (System.EntryPointNotFoundException)
			{
			}
			try
			{
				switch (new System.IO.DriveInfo(lpRootPathName).DriveType)
				{
					case System.IO.DriveType.NoRootDirectory:	return DriveTypes.DRIVE_NO_ROOT_DIR;
					case System.IO.DriveType.Removable:			return DriveTypes.DRIVE_REMOVABLE;
					case System.IO.DriveType.Fixed:				return DriveTypes.DRIVE_FIXED;
					case System.IO.DriveType.Network:			return DriveTypes.DRIVE_REMOTE;
					case System.IO.DriveType.CDRom:				return DriveTypes.DRIVE_CDROM;
					case System.IO.DriveType.Ram:				return DriveTypes.DRIVE_RAMDISK;
				}
			}
			catch (System.ArgumentException)
			{
				return DriveTypes.DRIVE_NO_ROOT_DIR;
			}
			return DriveTypes.DRIVE_UNKNOWN;
		}
	}
}
