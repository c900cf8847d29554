using System;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Options of the shell folder browser (the BIF_ values of the shell's folder dialog).
	/// </summary>
	[Flags]
	public enum BrowseFlags
	{
		/// <summary>Only file system folders can be chosen.</summary>
		BIF_RETURNONLYFSDIRS = 0x0001,
		/// <summary>A box for typing the folder's path.</summary>
		BIF_EDITBOX = 0x0010,
		/// <summary>The resizable dialog with a New Folder button.</summary>
		BIF_NEWDIALOGSTYLE = 0x0040
	}
}
