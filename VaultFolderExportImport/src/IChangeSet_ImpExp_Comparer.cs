/*
 * Sorts change-set items by ascending TxItem, then case-insensitively by display repository path.
 */
using System;
using System.Collections;
using VaultClientOperationsLib;

namespace VaultFolderExportImport
{
    class IChangeSet_ImpExp_Comparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            int cx = ((IChangeSet_ImpExp)x).TxItem;
            int cy = ((IChangeSet_ImpExp)y).TxItem;
            int retval = cx.CompareTo(cy);
            if (retval == 0)
                retval = String.Compare(((ChangeSetItem)x).DisplayRepositoryPath, ((ChangeSetItem)y).DisplayRepositoryPath, true);
            return retval;
        }
    }
}
