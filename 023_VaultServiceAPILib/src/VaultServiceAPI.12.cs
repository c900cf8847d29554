using System;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
    public partial class VaultServiceAPI
    {
        #region Watchers

        /// <summary>
        /// Makes user nUserID watch the item at strPath of repository nRepID. The user needs access
        /// to the repository and read rights on the item; a path not in the current tree gives
        /// ERROR_OBJECT_DOES_NOT_EXIST.
        /// </summary>
        public static int SubscribeWatcher(int nRepID, int nUserID, string strPath, VaultWatcherType watcherType)
        {
            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
            if (conn == null)
                return ret;
            try
            {
                ret = CheckUserRepositoryAccess(conn, nRepID, nUserID, false);
                if (ret != VaultError.Success)
                    return ret;
                VaultRepository rep = null;
                VaultServiceAPISystem.GetCurrentTree(conn, nRepID, ref rep);
                VaultFindFolderEntry ffe = (rep == null) ? null : rep.GetFFEObjectByPath(VaultServiceSQLSystem.MakeCheckedPath(strPath));
                if (ffe == null || ffe.FSObject == null)
                    return VaultError.ERROR_OBJECT_DOES_NOT_EXIST;
                ret = CheckPermissions(conn, rep, strPath, VaultUserPermissions.READ, nUserID);
                if (ret != VaultError.Success)
                    return ret;
                ret = VaultSqlSCC.SubscribeWatcher(conn, nUserID, ffe.FSObject.ID, watcherType);
            }
            finally
            {
                conn.CloseConn();
            }
            return ret;
        }

        /// <summary>
        /// Ends user nUserID's watch of object nObjID.
        /// </summary>
        public static int UnsubscribeWatcher(int nUserID, long nObjID, VaultWatcherType watcherType)
        {
            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
            if (conn == null)
                return ret;
            try
            {
                ret = VaultSqlSCC.UnsubscribeWatcher(conn, nUserID, nObjID, watcherType);
            }
            finally
            {
                conn.CloseConn();
            }
            return ret;
        }

        /// <summary>
        /// The items of repository nRepID that user nUserID watches, with their current paths.
        /// </summary>
        public static int ListWatchers(int nRepID, int nUserID, ref VaultWatcher[] watchers)
        {
            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
            if (conn == null)
                return ret;
            try
            {
                ret = CheckUserRepositoryAccess(conn, nRepID, nUserID, false);
                if (ret != VaultError.Success)
                    return ret;
                VaultRepository rep = null;
                VaultServiceAPISystem.GetCurrentTree(conn, nRepID, ref rep);
                ret = VaultSqlSCC.ListWatchers(conn, rep, nUserID, ref watchers);
            }
            finally
            {
                conn.CloseConn();
            }
            return ret;
        }

        #endregion
    }
}
