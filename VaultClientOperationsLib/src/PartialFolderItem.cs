using System;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// One file or folder of a folder being added in part: whether it is included, whether
	/// it is a folder, its size and its local path.
	/// </summary>
	[Serializable]
	public class PartialFolderItem
	{
		public bool bInclude;
		public bool bIsFolder;
		public long lFileSize;
		public string strDiskPath;

		public PartialFolderItem( bool bIncludeItem, bool bFolder, long lSize, string strPath )
		{
			bInclude = bIncludeItem;
			bIsFolder = bFolder;
			lFileSize = lSize;
			strDiskPath = strPath;
		}
	}
}
