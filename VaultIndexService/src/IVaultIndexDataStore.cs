/*
 * Declares the per-repository storage operations for a file index. They cover index settings and
 * status, creation and deletion of the index storage, the last transaction ID, per-file index
 * status, line hashes for object versions, activity logging, and adding or deleting parsed index
 * data. Every method returns an int and hands back any other data through out parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VaultClientOperationsLib;
using VaultLib;
using VaultPluginLib;

namespace VaultIndexService
{
    interface IVaultIndexDataStore
    {
        int GetRepositoryIndexSettings(int nRepID, out RepositoryIndexInfo rii);
        int UpdateRepositoryIndexStatusMessage(int nRepID, string strStatusMsg, out string strOldStatusMsg);
        int CreateRepositoryIndexDataStorage(int nRepID, bool bPurgeExistingData);
        int RepositoryIndexPostBuildAction(int nRepID);
        /// <summary>
        /// Sets the status, the purge flag, the status message and the last transaction ID in one
        /// call.
        /// </summary>
        int UpdateRepositoryIndexStatus(int nRepID, RepositoryIndexInfo.RepositoryIndexStatus risStatus, bool bPurgeExistingData, string strStatusMsg, long nLastTxID);
        int DeleteRepositoryIndexDataStorage(int nRepID);

        int UpdateRepositoryLastTxID(int nRepID, long nLastTxID);

        /// <summary>
        /// Returns the statuses in a dictionary keyed by long with int values, not as a list that
        /// matches the order of listFiles.
        /// </summary>
        int ListFilesIndexStatus(int nRepID, IList<VaultClientFile> listFiles, out Dictionary<long, int> hashStatuses);

        int ListObjVerIDLineHashes(int nRepID, long nObjVerID, out Dictionary<string, byte[]> hashLineHashes);

        /// <summary>
        /// The transaction context is typed as object, so callers never see the store's concrete
        /// transaction type. The same oTxContext parameter appears on each of the data-changing
        /// methods below.
        /// </summary>
        int AddActivityLogItem(object oTxContext, int nRepID, int nLogType, long nObjID, string strItemPath, string strDescription, DateTime dtLogItem);

        int UpdateIndexStatus(object oTxContext, int nRepID, long nTxID, List<VaultClientFileIndexStatus> list);

        int AddUpdateIndexData(object oTxContext, int nRepID, long nTxID, ParsedFileBucket pfBucket, bool bProcessUnusedLineHashes);

        int DelIndexDataByObjVerIDs(object oTxContext, int nRepID, List<long> listObjVerIDs);
                
        int DeleteUnusedLineHashData(object oTxContext, int nRepID, ParsedFileBucket pfBucket);
    }
}
