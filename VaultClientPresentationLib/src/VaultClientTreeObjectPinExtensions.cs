using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The pin rule the menu states check on files and folders.
	/// </summary>
	public static class VaultClientTreeObjectPinExtensions
	{
		/// <summary>
		/// True when obj can be pinned: neither obj nor a folder above it is pinned (a pin fixes
		/// everything below it). When false, strPinnedPath and nPinnedVersion name the pinned object
		/// that stands in the way and the version it is pinned at.
		/// </summary>
		public static bool IsPinnable(this VaultClientTreeObject obj, ref string strPinnedPath, ref long nPinnedVersion)
		{
			for (VaultClientTreeObject o = obj; o != null; o = o.Parent)
			{
				if (o.IsPinned)
				{
					strPinnedPath = o.FullPath;
					nPinnedVersion = o.PinFromObjVerID;
					return false;
				}
			}
			return true;
		}
	}
}
