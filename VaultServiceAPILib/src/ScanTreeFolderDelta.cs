using System;
using VaultServiceBase;

namespace VaultServiceAPILib
{
    /// <summary>
    /// One pair of folders (the same folder in the base and in the target tree) waiting in the
    /// breadth-first walk of ScanTreesForSaveData; either folder may be null.
    /// </summary>
    public class ScanTreeFolderDelta
    {
        /// <summary>Depth of the folders below the root.</summary>
        public int Treelevel;
        /// <summary>The folder or one of its ancestors is pinned.</summary>
        public bool PathIsPinned;
        /// <summary>MD5 hash of the base folder's parent path.</summary>
        public byte[] BaseParentPathHash;
        /// <summary>The folder in the base tree.</summary>
        public VaultFolder BaseFolder;
        /// <summary>Path of object ids down to the base folder.</summary>
        public string BasePathName;
        /// <summary>MD5 hash of the target folder's parent path.</summary>
        public byte[] TargetParentPathHash;
        /// <summary>The folder in the target tree.</summary>
        public VaultFolder TargetFolder;
        /// <summary>Path of object ids down to the target folder.</summary>
        public string TargetPathName;

        public ScanTreeFolderDelta(int nTreeLevel, bool bPathIsPinned,
                                   byte[] baBaseParentPathHash, VaultFolder vfBase, string strBasePathName,
                                   byte[] baTargetParentPathHash, VaultFolder vfTarget, string strTargetPathName)
        {
            Treelevel = nTreeLevel;
            PathIsPinned = bPathIsPinned;
            BaseParentPathHash = baBaseParentPathHash;
            BaseFolder = vfBase;
            BasePathName = strBasePathName;
            TargetParentPathHash = baTargetParentPathHash;
            TargetFolder = vfTarget;
            TargetPathName = strTargetPathName;
        }
    }
}
