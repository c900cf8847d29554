using System;
using System.Collections;
using System.IO;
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

        #region Blame

        /// <summary>
        /// For each line of version endVersion of the file at strPath, the version between
        /// startVersion and endVersion that last changed it, as runs of lines (VaultBlameNode,
        /// in line order) added to blameOut. Lines already in startVersion count as changed there
        /// when it is the first version, else as older (OriginatingVersion 0). A version of -1 or
        /// beyond the last means the last; the versions used are returned in the ref parameters.
        /// A path not in the current tree gives ERROR_OBJECT_DOES_NOT_EXIST, a folder 1205.
        /// </summary>
        public static int Blame(int nRepID, int nUserID, string strPath, ref long startVersion, ref long endVersion, ref ArrayList blameOut)
        {
            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
            if (conn == null)
                return ret;
            long nObjID = 0;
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
                if (!(ffe.FSObject is VaultFile))
                    return 1205; // a folder: blame is only for files
                ret = CheckPermissions(conn, rep, strPath, VaultUserPermissions.READ, nUserID);
                if (ret != VaultError.Success)
                    return ret;
                nObjID = ffe.FSObject.ID;
            }
            finally
            {
                conn.CloseConn();
            }

            VaultObjectVersionInfoColl versions = null;
            ret = GetObjectVersionList(nUserID, nObjID, 1, false, 0, ref versions);
            if (ret != VaultError.Success)
                return ret;
            SortedList slVersions = new SortedList();
            foreach (VaultObjectVersionInfo ovi in versions)
                slVersions[ovi.Version] = ovi;
            if (slVersions.Count == 0)
                return VaultError.ERROR_OBJECT_DOES_NOT_EXIST;
            long nLast = (long)slVersions.GetKey(slVersions.Count - 1);
            long nFirst = (long)slVersions.GetKey(0);
            if (endVersion < 0 || endVersion > nLast)
                endVersion = nLast;
            if (startVersion < nFirst)
                startVersion = nFirst;
            if (startVersion > endVersion)
                return VaultError.ERROR_INVALID_ARGUMENT;

            // Origin of every line of the version last read, carried from version to version
            // through the line differences.
            long[] arOrigin = null;
            string strPrevFile = null;
            Hashtable htUsers = new Hashtable();
            try
            {
                for (int i = slVersions.IndexOfKey(startVersion); i < slVersions.Count && (long)slVersions.GetKey(i) <= endVersion; i++)
                {
                    VaultObjectVersionInfo ovi = (VaultObjectVersionInfo)slVersions.GetByIndex(i);
                    htUsers[ovi.Version] = ovi.UserLogin;
                    string strFile = VaultServiceAPISystem.GetTempFileName();
                    ret = WriteFullFileVersion(nRepID, ovi.ObjVerID, strFile);
                    if (ret != VaultError.Success)
                    {
                        File.Delete(strFile);
                        return ret;
                    }
                    if (strPrevFile == null)
                    {
                        arOrigin = new long[new FileOfLines(strFile).m_lines.Length];
                        long nOrigin = (ovi.Version == nFirst) ? ovi.Version : 0;
                        for (int n = 0; n < arOrigin.Length; n++)
                            arOrigin[n] = nOrigin;
                    }
                    else
                    {
                        arOrigin = CarryLineOrigins(new DiffList(strPrevFile, strFile), arOrigin, ovi.Version);
                        File.Delete(strPrevFile);
                    }
                    strPrevFile = strFile;
                }
            }
            finally
            {
                if (strPrevFile != null && File.Exists(strPrevFile))
                    File.Delete(strPrevFile);
            }

            for (int n = 0; n < arOrigin.Length; )
            {
                VaultBlameNode node = new VaultBlameNode();
                node.FirstLine = n;
                node.OriginatingVersion = arOrigin[n];
                node.UserName = (string)htUsers[arOrigin[n]];
                while (n < arOrigin.Length && arOrigin[n] == node.OriginatingVersion)
                    n++;
                node.CountLines = n - node.FirstLine;
                blameOut.Add(node);
            }
            return VaultError.Success;
        }

        /// <summary>
        /// The origins of the right file's lines: lines the differences leave equal keep the
        /// origin of their left line, changed lines get nVersion.
        /// </summary>
        private static long[] CarryLineOrigins(DiffList dl, long[] arLeftOrigin, long nVersion)
        {
            long[] arRight = new long[dl.m_right_file.m_lines.Length];
            int nLeft = 0, nRight = 0;
            foreach (DiffNode d in dl)
            {
                while (nRight < d.m_right_firstLine)
                    arRight[nRight++] = arLeftOrigin[nLeft++];
                for (int k = 0; k < d.m_right_countLines; k++)
                    arRight[nRight++] = nVersion;
                nLeft += d.m_left_countLines;
            }
            while (nRight < arRight.Length)
                arRight[nRight++] = arLeftOrigin[nLeft++];
            return arRight;
        }

        /// <summary>
        /// Writes the full content of object version nObjVerID to strFile.
        /// </summary>
        private static int WriteFullFileVersion(int nRepID, long nObjVerID, string strFile)
        {
            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
            if (conn == null)
                return ret;
            try
            {
                using (FileStream fs = new FileStream(strFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    bool bDeltaIfAvailable = false;
                    ret = VaultDelta.CreateFullFile(conn, nRepID, nObjVerID, null, ref bDeltaIfAvailable, fs);
                }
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
