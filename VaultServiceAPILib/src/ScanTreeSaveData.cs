using System;

namespace VaultServiceAPILib
{
    /// <summary>
    /// The three XML fragments ScanTreesForSaveData builds from the old and the new tree of a
    /// transaction, which the database saves with the new revision.
    /// </summary>
    public class ScanTreeSaveData
    {
        /// <summary>Folder history items.</summary>
        public string HistoryXml;
        /// <summary>Folder deltas of the tree revision.</summary>
        public string TreeRevFolderDiffXml;
        /// <summary>Deltas of the folders' entries.</summary>
        public string FolderEntryDiffXml;
    }
}
