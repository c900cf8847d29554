using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Web;

using System.Data;
using System.Data.SqlClient;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultIndexService
{
#if VAULTINDEX_OLD_DATASTORE_INTERFACE // an older copy of IVaultIndexDataStore; IVaultIndexDataStore.cs holds the one built
    internal interface IVaultIndexDataStore
    {
        #region Query Methods

        DataSet GetAllRepositoryStatus();

        RepositoryIndexInfo GetRepositoryStatus(RepositoryIndexInfo ri);

        DataSet GetRepositoriesWithStatus(RepositoryIndexInfo.RepositoryIndexStatus ris);

        Boolean SetRepositoryStatus(RepositoryIndexInfo ri);

        Int64 GetRepositoryTxID(Int32 nRepID);

        Boolean InsertRepository(RepositoryIndexInfo ri);

        Boolean DeleteRepository(RepositoryIndexInfo ri);

        DataSet GetTransactionMinMaxTimeWithID(Int64 nTxID);

        Boolean UpdateSnapshotRange(Int32 nRepID, Int64 nTxID, Int64 nIncompleteTxID);

        Boolean FlagFileForRemove(Int32 nRepID, Int64 nObjVerID);

        Boolean RemovePath(Int32 nRepID, String strPath);

        VaultFolderDelta GetTxRepositoryDelta(Int32 nRepID, Int64 nTxID, Boolean bIncludeMultiEventTxns);

        DataSet GetFilesByObjVerIDs(Int32 nRepID, bool includeDeleted, ObjVerIDToRefCountHash hashObjVerIDs);

        DataSet GetChangeSetSizesAndCounts(Int32 nRepID, List<Int64> lModified, List<Int64> lAdded);

        Boolean CleanObjVerIDRefs(Int32 nRepID, List<Int64> l, Int32 nCnt);

        Boolean CleanObjVerIDRefsAndMarkForDelete(Int32 nRepID, List<Int64> l, Int32 nCnt);

        Boolean UpdateFileRefsFromHash(Int32 nRepID, ObjVerIDToRefCountHash h);
        #endregion
    }
#endif

    internal static class VaultIndexDataStoreHelper
    {
        public const int MaxFullPathLength = 1024;

        /// <summary>
        /// Cleans the path and drops a single trailing '/'. Null or empty input is returned
        /// unchanged. For example, "$/a/b/" becomes "$/a/b".
        /// </summary>
        public static String GetCheckedPath(String strFullPath)
        {
            String strCheckedFullPath = strFullPath;
            if (!String.IsNullOrEmpty(strFullPath))
            {
                strCheckedFullPath = RepositoryPath.CleanPath(strFullPath);
                // The index of the last character. This is safe because the guard above rules out
                // an empty input, provided CleanPath does not itself return an empty string.
                int nLength = strCheckedFullPath.Length - 1;
                if ('/' == strCheckedFullPath[nLength])
                {
                    strCheckedFullPath = strCheckedFullPath.Remove(nLength, 1);
                }
            }
            return strCheckedFullPath;
        }
    }

    internal sealed class VaultIndexDataStoreFactory
    {
        public enum VaultIndexDataStoreType
        {
            SQLServer = 0
        }

        public static IVaultIndexDataStore CreateVaultIndexDataStore(VaultIndexDataStoreType dst, string[] arConnectStrings)
        {
            IVaultIndexDataStore ret = null;

            switch (dst)
            {
                case VaultIndexDataStoreType.SQLServer:
                    // Expects at least three entries: the index connection string, the SCC
                    // connection string, and the command timeout in seconds as an integer string.
                    // A shorter array throws IndexOutOfRangeException, and a non-numeric timeout
                    // throws FormatException.
                    ret = VaultIndexServiceSQL.CreateVaultIndexServiceSQL(arConnectStrings[0], arConnectStrings[1], Convert.ToInt32(arConnectStrings[2]));
                    break;
                // An unrecognised store type returns null, so callers must check the result.
                default:
                    break;
            }

            return ret;
        }
    }

}
