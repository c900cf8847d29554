using System;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlTypes;

using VaultLib;
using VaultServiceBase;
using VaultPluginLib;

using Vault = VaultServiceBase;

namespace VaultServiceSQL
{
    /// <summary>
    /// Container for shared logic and utility functions in VaultServiceSQL
    /// </summary>
    public class VaultServiceSQLSystem
    {
        /// <summary>
        /// Get a VaultServiceSQL string resource value.
        /// </summary>
        /// <param name="strResource">The name of the resource string to be retrieved.</param>
        public static string GetResourceString(string strResource)
        {
            // A new ResourceManager is built on every call. GetString returns null when no
            // resource has the given name.
            ResourceManager rm = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceSQLErrors", System.Reflection.Assembly.GetExecutingAssembly());
            return rm.GetString(strResource);
        }

        /// <summary>
        /// Combine one path fragment on to the end of another.  The second path fragment will be automatically
        /// separated from the end of the first path fragment with a "/" if one does not already exist on
        /// either end of either string.  There must only be either one or no "/" between the two
        /// components of the path if they are strings are merged.
        /// <para>
        /// There must always be a first path string, but if the second path string is null or zero length, 
        /// it will not be used at all and compared.
        /// </para>
        /// <para>Example internal use only: URL, Path</para>
        /// </summary>
        /// <param name="strPath1">The first path piece.</param>
        /// <param name="strPath2">The second path piece that is optionally merged onto the first path.</param>
        /// <param name="bCleanPath">True if all illegal characters should be removed from the path.</param>
        /// <returns>A string representing the combined path.</returns>
        public static string CombinePath(string strPath1, string strPath2, bool bCleanPath)
        {
            string strReturnPath = null;

            // An empty or null first path is rejected with BadPath rather than returned as empty;
            // only the second piece is optional.
            if (strPath1 != null && strPath1.Length > 0)
            {
                string strPath = null;

                if (strPath2 != null && strPath2.Length > 0)
                {
                    //add the second path on to the end of the first one
                    //if the first path does not already end in "/"
                    if (strPath1[strPath1.Length - 1] != '/')
                    {
                        //if the first char on the second path is not
                        //a '/' then add one, simply add it on
                        if (strPath2[0] != '/')
                        {
                            // Neither side has a separator, so one is inserted; "$/a" + "b" gives
                            // "$/a/b".
                            strPath = String.Format("{0}{1}{2}", strPath1, '/', strPath2);
                        }
                        //otherwise assume that the second path should
                        //be an absolute path starting at the base
                        //and iadd that back.
                        else
                        {
                            // Path2 already starts with '/', so no separator is added; "$/a" +
                            // "/b" gives "$/a/b".
                            strPath = String.Format("{0}{1}", strPath1, strPath2);
                        }
                    }
                        //here, path1 ENDS in / 
                    else
                    {
                        //path1 ends in "/" and path2 does not begin with a "/", so add it on
                        if (strPath2[0] != '/')
                        {
                            strPath = String.Format("{0}{1}", strPath1, strPath2);
                        }
                        //here, path2 begins with a "/", make sure that it does not
                        //require its own "/", so remove it when path1 already has one
                        else
                        {
                            // Drops the leading '/' of path2 so the join keeps exactly one
                            // separator, e.g. "$/a/" + "/b" gives "$/a/b". Only one slash is
                            // removed, so "//b" still leaves "$/a//b" before cleaning.
                            strPath = String.Format("{0}{1}", strPath1, strPath2.Substring(1));
                        }
                    }
                }
                else
                {
                    // With no second piece, the first path is used as is, and cleaned only if
                    // requested.
                    strPath = strPath1;
                }


                // Cleaning runs after the join, so it sees the whole combined path, including any
                // doubled slash left by the steps above.
                if (bCleanPath)
                    strReturnPath = RepositoryPath.CleanPath(strPath);
                else
                    strReturnPath = strPath;
            }
            else
                throw new VaultParseException(ResultCode.BadPath, "");

            return strReturnPath;
        }

        /// <summary>
        /// Combine one path fragment on to the end of another.  The second path fragment will be automatically
        /// separated from the end of the first path fragment with a "/" if one does not already exist on
        /// either end of either string.  There must only be either one or no "/" between the two
        /// components of the path if they are strings are merged.
        /// <para>
        /// There must always be a first path string, but if the second path string is null or zero length, 
        /// it will not be used at all and compared.
        /// </para>
        /// <para>Example internal use only: RepositoryName, Path</para>
        /// </summary>
        /// <param name="strPath1">The first path piece.</param>
        /// <param name="strPath2">The second path piece that is optionally merged onto the first path.</param>
        /// <returns>A string representing the combined path.</returns>
        public static string CombinePath(string strPath1, string strPath2)
        {
            // This overload always cleans the combined path.
            return VaultServiceSQLSystem.CombinePath(strPath1, strPath2, true);
        }

        /// <summary>
        /// Generates a checked out file path based on the passed repository path.
        /// <para>The new path is the cleaned repository path without a trailing '/'.</para>
        /// </summary>
        /// <param name="strFullPath">The full path in the repository.</param>
        /// <returns>The checked-out file path generated from the repository path.</returns>
        public static string MakeCheckedPath(string strFullPath)
        {
            string strReturnFullCheckOutPath = null;

            // A null or empty path is passed straight back as null, not as an empty string and not
            // as an exception.
            if (strFullPath != null && strFullPath.Length > 0)
            {
                // The path is cleaned first, so the trailing-slash check below sees the cleaned
                // form.
                strReturnFullCheckOutPath = RepositoryPath.CleanPath(strFullPath);

                //trim off the "/" on the end of the path (meaning that this is a folder, for
                //which the path is not appropriate to give the client anyway).
                if (strReturnFullCheckOutPath.EndsWith("/"))
                    strReturnFullCheckOutPath = strReturnFullCheckOutPath.Remove(strReturnFullCheckOutPath.Length - 1, 1);
            }

            return strReturnFullCheckOutPath;
        }
    }

    /// <summary>
    /// For use internally inside VaultServiceSQL, represents a set of permissions for a particular user.
    /// <para>This class derives from VaultUserSecurityRightsBase.</para>
    /// </summary>
    public sealed class VaultUserSecurityRights : VaultUserSecurityRightsBase
    {
        /// <summary>
        /// Internal constructor for VaultUserSecurityRights.
        /// </summary>
        /// <param name="nUserID">The ID of the user represented by this instance.</param>
        /// <param name="bCacheSecurityChecks">True if the caching of security checks should be enabled.</param>
        public VaultUserSecurityRights(int nUserID, bool bCacheSecurityChecks)
            : base(nUserID, bCacheSecurityChecks)
        {
        }

        #region IPrivateSecurityInfo Members

        /// <summary>
        /// Loads the user's permissions for the repository from the database.
        /// </summary>
        /// <param name="vsConn">The database connection.</param>
        /// <param name="rep">The repository.</param>
        /// <param name="nTxID">The transaction ID.</param>
        /// <returns>The result code.</returns>
        public int LoadPermissions(VaultSqlConn vsConn,
            Vault.VaultRepository rep,
            long nTxID)
        {
            int nReturnCode = 0;

            // With security disabled on the repository, nothing is loaded and 0 is returned.
            if (rep.SecurityEnabled)
            {
                if (vsConn != null)
                {
                    try
                    {
                        //this gets called by the security cache when reloading items
                        VaultSqlSCC.GetUserSecurityRights(vsConn, this, rep.RepID, nTxID);
                        // Success is set only after the rights load without throwing.
                        nReturnCode = (int)ResultCode.Success;
                    }
                    catch (VaultDbException vdbEx)
                    {
                        // Only database exceptions are turned into a result code; any other
                        // exception reaches the caller.
                        nReturnCode = vdbEx.StatusCode;
                    }
                }
                else
                    nReturnCode = (int)ResultCode.InvalidDatabase;
            }

            return nReturnCode;
        }

        public int LoadPermissions(VaultSqlConn vsConn,
            Vault.VaultRepository rep)
        {
            // Passes -1 as the transaction ID when the caller has none.
            return LoadPermissions(vsConn, rep, -1);
        }

        #endregion
    }

    /// <summary>
    /// Keeps information about access to a repository for various users.
    /// </summary>
    public class VaultRepositoryUserAccess
    {
        protected int _nRepID;
        /// <summary>
        /// Keys are user IDs and only their presence counts; HybridDictionary stays a small list
        /// until it grows, then switches to a hashtable.
        /// </summary>
        protected HybridDictionary _hdUsers = new HybridDictionary(); //isn't serialized, so don't mark [NonSerialized]
        protected VaultDateTime _dtLastChg = VaultDate.EmptyDate();

        public VaultRepositoryUserAccess(int nRepID, VaultDateTime dtLastChg)
        {
            _nRepID = nRepID;
            _dtLastChg = dtLastChg;
        }

        public int RepID { get { return _nRepID; } }

        public VaultDateTime LastChange
        {
            get { return _dtLastChg; }
            set { _dtLastChg = value; }
        }

        public void GrantUserAccess(int nUserID)
        {
            // Indexer assignment, so granting the same user twice leaves a single entry and does
            // not throw.
            _hdUsers[nUserID] = 1; //doesn't matter, we just need the key present
        }

        /// <summary>
        /// Clears all user access, but doesn't update the last change.
        /// </summary>
        public void ClearAccessList()
        {
            // LastChange is left as it is, so callers that rebuild the list must set it
            // themselves.
            _hdUsers.Clear();
        }

        public bool UserHasAccess(int nUserID)
        {
            return _hdUsers.Contains(nUserID);
        }
    }

    /// <summary>
    /// Keeps information about an undeleted object, including information about all owner folders.
    /// </summary>
    public class VaultUndeletedObjectInfo
    {
        protected long _nMostRecentObjVerID;
        protected ArrayList _arrOwnerFolderObjIDs;


        public VaultUndeletedObjectInfo()
        {
            _arrOwnerFolderObjIDs = new ArrayList();
        }

        /// <summary>
        /// Generates a new VaultUndeletedObjectInfo object.
        /// </summary>
        /// <param name="nMostRecentObjVerID">The most recent object version ID for the undeleted object.</param>
        /// <param name="arrOwnerFolderObjVerIDs">An ArrayList of Int64 object IDs of its owners.</param>
        public VaultUndeletedObjectInfo(long nMostRecentObjVerID, ArrayList arrOwnerFolderObjVerIDs)
        {
            _nMostRecentObjVerID = nMostRecentObjVerID;
            // The caller's list is stored by reference, so later changes to it by either side are
            // seen by both. A null list makes AddOwner throw.
            _arrOwnerFolderObjIDs = arrOwnerFolderObjVerIDs;
        }

        public long MostRecentObjVerID
        {
            get { return _nMostRecentObjVerID; }
            set { _nMostRecentObjVerID = value; }
        }

        public ArrayList OwnerFolderObjIDs
        {
            get { return _arrOwnerFolderObjIDs; }
            set { _arrOwnerFolderObjIDs = value; }
        }

        public int AddOwner(long OwnerFolderObjID)
        {
            // Returns the index at which the ID was added. Duplicate owner IDs are not filtered
            // out.
            return _arrOwnerFolderObjIDs.Add(OwnerFolderObjID);
        }
    }
}
