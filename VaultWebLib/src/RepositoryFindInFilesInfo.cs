/*
 * Builds the rows of the Find in Files repository selection grid. The data source asks the admin
 * API for the index records whose status is in a set chosen by bGetEnabledIndexReps. It turns each
 * record into a row holding the ID, status, name and last indexer message, then sorts the rows by
 * name and ID. Selected and PurgeIndexData start cleared. A status other than ERR_OK is thrown as
 * an exception carrying the error message.
 */
using System;
using System.Collections.Generic;
using VaultLib;

namespace VaultWebLib
{

    /// <summary>
    ///  Repository info for Find In Files, collected from various APIs.
    /// </summary>
    public class RepositoryFindInFilesInfo
    {

        #region Constructors

        public RepositoryFindInFilesInfo(int nRepID, RepositoryIndexInfo.RepositoryIndexStatus nStatus, string strRepositoryName)
        {
            RepID = nRepID;
            Status = nStatus;
            RepositoryName = strRepositoryName;
            // Both flags start false, so a new row is neither selected nor marked for purge.
            Selected = PurgeIndexData = false;
        }

        #endregion


        #region Properties

        public int RepID { get; set; }
        public string RepositoryName { get; set; }
        public RepositoryIndexInfo.RepositoryIndexStatus Status { get; set; }
        public bool Selected { get; set; }
        public bool PurgeIndexData { get; set; }
        public string LastStatusMessage { get; set; }

        #endregion


        /// <summary>
        /// Compares "name:ID" strings, so equal names are ordered by the ID as text: "Main:12"
        /// sorts before "Main:3" because the character '1' is less than '3'.
        /// </summary>
        public static int Compare(RepositoryFindInFilesInfo x, RepositoryFindInFilesInfo y)
        {
            string strXRepName = String.Format("{0}:{1}", x.RepositoryName, x.RepID);
            string strYRepName = String.Format("{0}:{1}", y.RepositoryName, y.RepID);
            return string.Compare(strXRepName, strYRepName);
        }

    } // END class RepositoryFindInFilesInfo


    /// <summary>
    ///  This static class implements all the Data Source methods for the GridView, 
    ///  which means that it supplies all the data to the GridView in the Find In
    ///  Files Repository selection page.
    /// </summary>
    public static class RepositoryFindInFilesInfoDataSource
    {

        public static List<RepositoryFindInFilesInfo>
            SelectRepositoriesFindInFilesInfo(object objRepCache, bool bGetEnabledIndexReps)
        {
            // The cache arrives as object; if it is not a VaultRepositoryInfoCache, the as cast
            // yields null and null is passed to the API.
            VaultServiceAPILib.VaultRepositoryInfoCache repcache = objRepCache as VaultServiceAPILib.VaultRepositoryInfoCache;
            List<RepositoryFindInFilesInfo> lstRepInfo = new List<RepositoryFindInFilesInfo>();

            RepositoryIndexInfo.RepositoryIndexStatus[] indexStatusses;

            // When false, eight statuses are requested, including Off and DisabledAndSuspended;
            // when true, only READY and READY_DELETING.
            if (!bGetEnabledIndexReps)
                indexStatusses = new RepositoryIndexInfo.RepositoryIndexStatus[]
                    {
                      RepositoryIndexInfo.RepositoryIndexStatus.READY_DELETING,
                      RepositoryIndexInfo.RepositoryIndexStatus.READY,
                      RepositoryIndexInfo.RepositoryIndexStatus.INDEXING,
                      RepositoryIndexInfo.RepositoryIndexStatus.INQUEUE,
                      RepositoryIndexInfo.RepositoryIndexStatus.UNKNOWN,
                      RepositoryIndexInfo.RepositoryIndexStatus.OUT_OF_SYNC,
                      RepositoryIndexInfo.RepositoryIndexStatus.Off,
                      RepositoryIndexInfo.RepositoryIndexStatus.DisabledAndSuspended,
                    };
            else
                indexStatusses = new RepositoryIndexInfo.RepositoryIndexStatus[]
                    {
                      RepositoryIndexInfo.RepositoryIndexStatus.READY,
                      RepositoryIndexInfo.RepositoryIndexStatus.READY_DELETING,
                    };

            Dictionary<int, RepositoryIndexInfo> repIndexInfoSet = null;
            // On success the dictionary is keyed by an int, and one row is built per entry.
            int nStatus = VaultServiceAPILib.VaultAdminServiceAPI.ListRepositoryIndexInfoByStatus(repcache, indexStatusses, out repIndexInfoSet);
            if (nStatus == (int)VaultLib.VaultErrorCodes.ERR_OK)
            {
                foreach (KeyValuePair<int, RepositoryIndexInfo> pair in repIndexInfoSet)
                {
                    RepositoryFindInFilesInfo riffi = new RepositoryFindInFilesInfo(pair.Value.RepID,
                        pair.Value.IndexStatus, pair.Value.Repository);
                    // Save any problem reported by the indexer so that we can show it as a tooltip
                    riffi.LastStatusMessage = pair.Value.LastStatusMessage;
                    lstRepInfo.Add(riffi);
                }

                // Sort them by repository name before returning it
                lstRepInfo.Sort(RepositoryFindInFilesInfo.Compare);
            }
            else
                throw new Exception(Helpers.ErrorMessage(nStatus));

            // Empty when no repository has a requested status.
            return lstRepInfo;
        }

    } // END class RepositoryFindInFilesInfoDataSource

}
