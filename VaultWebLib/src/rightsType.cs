using VaultLib;

namespace VaultWebLib
{
	/// <summary>
	/// Folder security rights the repository tree checks before it shows a folder.
	/// </summary>
	public enum rightsType : uint
	{
		/// <summary>Getting (reading) the folder's items.</summary>
		get = UserRight.READ
	}
}
