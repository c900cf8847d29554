using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using VaultLib;
using VaultPluginLib;
using VCDiff;
using VaultServiceBase;

using VaultServiceSQLSys = VaultServiceSQL.VaultServiceSQLSystem;


namespace VaultServiceAPILib
{
    /// <summary>
    ///     The VaultServiceAPI is just a wrapper around some Vault functions.
    ///     
    ///     This is where the Web Service interface to Vault should be defined. 
    ///     To keep with consistency of all other Vaults, the method names defined
    ///     here as Web Service functions should not have the word "VaultService"
    ///     prefixed to them. This wrapper is really just a function call
    ///     to the main function in the VaultService Class. Any error messages
    ///     thrown from the VaultService will be translated from an error code into
    ///     an error message here.
    /// </summary>
    public partial class VaultServiceAPI
    {
        /// <summary>
        /// Access the versions only through this property, not the arrays directly, so the result
        /// matches the current product brand.
        /// </summary>
        private static int[] _supportedServiceVersions
        {
            get
            {
                // when accessing the versions, do not
                // access the static arrays directly, rather, access them via this
                // property to allow the server module to return correct data for a
                // specific product.
                if (VaultLib.Brander.IsVaultPro())
                    return _vaultProServerSupportedServiceVersions;
                return _vaultStdServerSupportedServiceVersions;
            }
        }

		#region Public Web Service Methods

        /// <summary>
        /// ValidateServiceVersions
        /// 
        /// The client supports that list of services (given as an array of ints) that was
        /// passed into this function.  We determine if we support any of those and throw
        /// a Fault back to the client if not.
        /// 
        /// Just a wrapper to expose it as a small web service sub-interface
        /// </summary>
        /// <param name="clientSupportedVersions"></param>
        /// <returns></returns>
        public static int[] ValidateServiceVersions(int[] clientSupportedVersions)
        {
            bool found = false;
            int maxSupported = 0;
            int maxRequest = 0;

            // if client didn't support any version
            if (clientSupportedVersions.Length == 0)
                throw new VaultSoapException(1021);

            // look for a supported version in the request, return at first match
            foreach (int requestVersion in clientSupportedVersions)
            {
                if (requestVersion > maxRequest)
                    maxRequest = requestVersion;

                // This inner loop is also where maxSupported is computed, but that value is never
                // read. The outer loop does not stop at the first match, because maxRequest needs
                // every client version.
                foreach (int supportedVersion in _supportedServiceVersions)
                {
                    if (supportedVersion > maxSupported)
                        maxSupported = supportedVersion;

                    if (requestVersion == supportedVersion)
                    {
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                // error is worded different on server and client
                // error: the client requested a newer service version than this server has
                if ((maxRequest > 500) && (Brander.IsVaultStd()))
                    throw new VaultSoapException(1026);

                // error: the client didn't request a 500 version, we can't do less
                if ((maxRequest < 500) && (Brander.IsVaultPro()))
                    throw new VaultSoapException(1025);
                
                // all others fail here
                throw new VaultSoapException(1021);
            }

            // return the supported versions to the client
            return _supportedServiceVersions;
        }

        #endregion


		#region Private Methods
        

        /// <summary>
        /// PostTransactionCleanup
        /// perfoms cleanup after a transaction is complete or canceled on the server.
        /// </summary>
        private static void PostTransactionCleanup(string strSessionID)
        {
            VaultServiceSQL.VaultSqlConn conn = null;

            try
            {
                if (0 == VaultServiceAPISystem.GetOpenSqlConn(out conn))
                {
                    try
                    {
                        bool bSuccess = ((VaultServiceSQL.VaultSqlSCC.DeleteSessionBranchSandbox(conn, strSessionID) == 0));
                        if (bSuccess)
                            conn.CommitTransaction();
                        else
                            conn.RollbackTransaction();
                    }
                    catch
                    {
                    }
                }
            }
            catch   // unhandled exceptions go here
            {
            }
            finally
            {
                if (conn != null)
                    try { conn.CloseConn(); }
                    catch { }

            }
        }


        /// <summary>
        /// DeleteOldCheckoutLists
        /// 
        /// This method will delete the contents of all check out list records that are
        /// older than the server setting defining the number of days to store check out
        /// lists.
        /// </summary>
        /// <param name="nRepID">The repository that we are poking from</param>
        private static void DeleteOldCheckoutLists(int nRepID)
        {

            // get the server options, which hold the last check out list deletion time.
            VaultServerOptions vso = VaultServiceAPISystem.GetServerOptions();
            lock (vso.CheckoutSync)
            {
                VaultDateTime currentTime = VaultDateTime.Now;
                TimeSpan span = currentTime.Subtract(vso.LastCheckoutDeletion);

                // only clean out checkout lists every 8 hours
                if (span.TotalHours > 8)
                {
                    // cleanup!
                    vso.LastCheckoutDeletion = currentTime;

                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.Optimize, "Cleaning up old checkout lists.");
                    VaultServiceSQL.VaultSqlConn conn = null;
                    VaultServiceAPISystem.GetOpenSqlConn(out conn);
                    if (conn != null)
                    {
                        // The connection is handed to the pool thread along with the work and is
                        // not closed here. The parameter array order is connection, repository ID,
                        // then days to expire.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(DeleteCheckoutList.DeleteCheckoutListThread), new object[] { conn, nRepID, vso.CheckoutListDaysToExpire });
                    }
                    else
                        VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, String.Format(VaultServiceAPISystem.GetResourceString("DeleteCheckoutListThreadDBConnectionFailure"), VaultServiceAPISystem.GetErrorString(1101)));
                }
            }
        }


        
        /// <summary>
        /// Recursively walks up and down a tree and creates a string that represents
        /// an Xml item in the "processlabeldelta.sql" file
        /// </summary>
        private static void CreateLabelPromotionDelta(int nDeltaType, string strObjIDParentPath, int nParentTreeLevel,
                                                            VaultFSObject fsoItem, string strFmt, ref StringBuilder sbXml)
        {
            int nObjTreeLevel = nParentTreeLevel + 1;
            byte[] baObjParentPath_CI_MD5 = null;
            byte[] baObjPath_CI_MD5 = null;
            Int64 nObjParentPath_CI_MD5_High = 0;
            Int64 nObjParentPath_CI_MD5_Low = 0;
            Int64 nObjPath_CI_MD5_High = 0;
            Int64 nObjPath_CI_MD5_Low = 0;
            string strObjIDPath = null;
            if (strObjIDParentPath != null)
            {
                baObjParentPath_CI_MD5 = Misc.GetStringMD5HashCode(strObjIDParentPath);
                Misc.ConvertMD5BufferToSqlInt64s(baObjParentPath_CI_MD5, out nObjParentPath_CI_MD5_High, out nObjParentPath_CI_MD5_Low);
                strObjIDPath = VaultServiceSQLSys.CombinePath(strObjIDParentPath, fsoItem.ID.ToString(), false);
            }
            else
            {
                strObjIDPath = System.Convert.ToString(fsoItem.ID);
            }
            if (fsoItem.IsFolder())
            {
                baObjPath_CI_MD5 = Misc.GetStringMD5HashCode(strObjIDPath);
                Misc.ConvertMD5BufferToSqlInt64s(baObjPath_CI_MD5, out nObjPath_CI_MD5_High, out nObjPath_CI_MD5_Low);
            }
            sbXml.AppendFormat(strFmt,
                nDeltaType, nObjTreeLevel, nObjParentPath_CI_MD5_High, nObjParentPath_CI_MD5_Low, nObjPath_CI_MD5_High, nObjPath_CI_MD5_Low,
                fsoItem.ID, fsoItem.Version, fsoItem.ObjVerID, HttpUtility.HtmlEncode(fsoItem.Name));
            if (fsoItem.IsFolder())
            {
                VaultFolder vfObjFolder = (VaultFolder)fsoItem;
                if (vfObjFolder.FolderEntries != null)
                {
                    foreach (VaultFSObject fsoChild in vfObjFolder.FolderEntries.Values)
                    {
                        CreateLabelPromotionDelta(nDeltaType, strObjIDPath, nObjTreeLevel, fsoChild, strFmt, ref sbXml);
                    }
                }
            }
        }


        /// <summary>
        /// Granted whenever security is off for the repository. Otherwise rights are compared
        /// numerically, so any rights value at or above the one needed passes.
        /// </summary>
        public static bool CheckPermissions(VaultRepository vRep, string strObjPath, uint nPermissionNeeded, VaultServiceSQL.VaultUserSecurityRights vusr)
        {
            bool bReturnFlag = false;
            if (!vRep.SecurityEnabled)
            {
                bReturnFlag = true;
            }
            else
            {
                uint nUserPermissions = vusr.GetRights(strObjPath);
                bReturnFlag = (nUserPermissions >= nPermissionNeeded);
            }

            return bReturnFlag;
        }


        /// <summary>
        /// Returns the SQL error when loading permissions fails, 1009 when security is on and the
        /// rights are too low, and 0 otherwise. Permissions are loaded even when security is off,
        /// so a load failure still gets reported then.
        /// </summary>
        public static int CheckPermissions(VaultServiceSQL.VaultSqlConn conn, VaultRepository rep, string strObjPath, uint nPermissionNeeded, int nUserID)
        {
            VaultServiceSQL.VaultUserSecurityRights vusr = new VaultServiceSQL.VaultUserSecurityRights(nUserID, false);
            int nSqlRetval = vusr.LoadPermissions(conn, rep);
            if (nSqlRetval == 0)
            {
                if (rep.SecurityEnabled)
                {
                    uint nUserPermissions = vusr.GetRights(strObjPath);
                    if (nUserPermissions >= nPermissionNeeded)
                    {
                        nSqlRetval = 0;
                    }
                    else
                    {
                        nSqlRetval = 1009;
                    }
                }
            }

            return nSqlRetval;
        }


        /// <summary>
        /// Leaves dlOut null when compression is turned off (threshold 0), when the delta is
        /// smaller than the threshold, or when writing the temp file fails. In those cases rd is
        /// left as it was. Otherwise rd.Root is replaced by a stub folder named after the download
        /// ID, and the real delta goes out as a VCDiff file.
        /// </summary>
        private static void PrepareTreeDeltaForTransport(int nNumDeltaNodes, ref VaultRepositoryDelta rd, out VaultIntDnld dlOut)
        {
            VaultLogManager logger = VaultLogManager.Instance;
            dlOut = null;

            // Setting name as configured: default 1000, limits 0 to 1000000. A negative
            // nNumDeltaNodes means the caller did not count the nodes.
            int nDeltaNodesThreshold = VaultServiceAPISystem.GetApplicationSettingInt( "TreeDeltaCompresionThreshold", false, 1000, true, 0, 1000000 );
            if (nDeltaNodesThreshold > 0)
            {
                if (nNumDeltaNodes < 0)
                {
                    // if not already passed, count the number of nodes.
                    nNumDeltaNodes = VaultServiceSQL.VaultRepUtil.CountNodesInDelta(rd);
                }

                // we are transporting a delta > a given size.
                if (nNumDeltaNodes >= nDeltaNodesThreshold)
                {
                    // download a delta compressed version of the delta
                    bool bEarlyExit = false;

                    // create a download for this revision : <base revision>-<target revision>
                    VaultIntDnld vd = new VaultIntDnld();
                    VaultIntDnldItem vii = new VaultIntDnldItem();
                    vii.ItemPath = rd.TargetName + " " + rd.BaseRevision + "-" + rd.TargetRevision;

                    // serialize the Xml into a temp file
                    string strRegDeltaFileName = VaultServiceAPISystem.GetTempFileName(null);
                    try
                    {
                        logger.LogMessage(VaultLogEntryType.Optimize, "VaultServiceAPI::PrepareTreeDeltaForTransport() nNumDeltaNodes:" + nNumDeltaNodes + " Base:" + rd.BaseRevision + " Target:" + rd.TargetRevision);
                        VaultServiceSQL.VaultRepUtil.WriteFolderDeltaToDisk(rd.Root, strRegDeltaFileName);
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                            logger.LogException(ex);
                        // If writing fails, the plain temp file is not deleted on this path.
                        bEarlyExit = true;
                    }

                    if (!bEarlyExit)
                    {
                        string strTransDeltaFileName = VaultServiceAPISystem.GetTempFileName(null);
                        FileStream fsTransDeltaFileName = null;
                        FileStream fsRegDeltaFileName = null;
                        try
                        {
                                fsTransDeltaFileName = new FileStream(strTransDeltaFileName, FileMode.OpenOrCreate);
                                fsRegDeltaFileName = new FileStream(strRegDeltaFileName, FileMode.OpenOrCreate);

                                // encode the file using VCDiff
                                VCDiff.VCDiff vcd = new VCDiff.VCDiff();
                                // SetSource with no argument encodes against an empty source, so
                                // the whole serialized delta is compressed on its own. The plain
                                // file is deleted in finally even if encoding fails. The encoded
                                // temp file is left for the download to serve.
                                vcd.SetSource();
                                vcd.SetDelta(fsTransDeltaFileName);
                                vcd.SetTarget(fsRegDeltaFileName);
                                vcd.Create();
                        }
                        finally
                        {
                            if (fsTransDeltaFileName != null)
                                fsTransDeltaFileName.Close();
                            if (fsRegDeltaFileName != null)
                                fsRegDeltaFileName.Close();
                            File.Delete(strRegDeltaFileName);
                        }

                        // reset the root node, and write it with the download id
                        rd.Root = new VaultFolderDelta();
                        rd.Root.Name = vd.DownloadID;

                        // modify the delta download action
                        string token = Guid.NewGuid().ToString();
                        vii.FileName = strTransDeltaFileName;
                        vii.IsRepositoryDelta = true;
                        vd.Items[token] = vii;
                        vd.FileTokens.Add(token);
                        dlOut = vd;
                    }
                }
            }
        }


        /// <summary>
        /// User 1 is always allowed without a database call. Returns 0 when access is granted and
        /// 1009 otherwise, including when no connection could be opened and bThrowException is
        /// false. Only a connection opened here is closed here.
        /// </summary>
        public static int CheckUserRepositoryAccess( VaultServiceSQL.VaultSqlConn conn, int nRepID, int nUserID, bool bThrowException )
        {
            bool bAccess = false;
            bool bCloseConn = false;
            // The admin is always granted access since this function is only call for
            // non-admin type functions..
            if (nUserID != 1)
            {
                // Take a look to see if this user has permissions in the cache                
                if (conn == null)
                {
                    VaultServiceAPISystem.GetOpenSqlConn( out conn );

                    if (conn != null)
                    {
                        bCloseConn = true;
                    }
                    else if (bThrowException)
                        throw (new VaultDbException(1101));

                }
                if (conn != null)
                {
                    // Make sure that we have up-to-date repository user access information in the
                    // application state context.
                    VaultDateTime dtLastChange;
                    int nRetVal = VaultServiceSQL.VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtLastChange);

                    if (nRetVal == 0)
                    {
                        VaultServiceSQL.VaultRepositoryUserAccess rua = null;
                        // The access cache per repository is shared through application state. It
                        // is rebuilt only when the repository's last-change time from SQL differs
                        // from the cached one. A new entry is stamped with the current UTC time,
                        // so it is almost always rebuilt on first use.
                        HybridDictionary hdAccessList = (HybridDictionary)ApplicationState.Instance["UserRepositoryAccess"];
                        rua = (VaultServiceSQL.VaultRepositoryUserAccess)hdAccessList[nRepID];
                        // If not then retrieve it.
                        if (rua == null)
                        {
                            // Two requests can both see null and both create an entry, with the
                            // later one replacing the earlier. This just causes one extra rebuild.
                            lock (hdAccessList)
                            {
                                hdAccessList[nRepID] = rua = new VaultServiceSQL.VaultRepositoryUserAccess(nRepID, VaultDateTime.UtcNow);
                            }
                        }
                        lock (rua)
                        {
                            if (rua.LastChange != dtLastChange)
                            {
                                // The list is cleared and refilled under a lock on the entry, and
                                // LastChange is set only after the refill. A caller that throws
                                // before that point leaves the cache marked as stale.
                                rua.ClearAccessList();
                                VaultUserColl vuc = null;
                                VaultServiceSQL.VaultAdminSQL.GetRepositoryUsers(conn, nRepID, false, true, out vuc);
                                if (vuc != null)
                                foreach (VaultUser user in vuc)
                                    rua.GrantUserAccess(user.UserID);
                                rua.LastChange = dtLastChange;
                            }

                            // Finally check the user id access.                           
                            bAccess = rua.UserHasAccess(nUserID);
                        }
                    }
                    else if (bThrowException)
                    {
                        // The connection is closed before throwing, because the close below would
                        // be skipped.
                        if (bCloseConn)
                            conn.CloseConn();
                        throw (new VaultDbException(nRetVal));
                    }

                    if (bCloseConn)
                        conn.CloseConn();
                }
            }
            else
            {
                // Admin always has access, don't bother to go through all the work
                // if the misinformed caller calls into here with the admin user id.
                bAccess = true;
            }

            // Now for some error handling.
            if( !bAccess )
            {
                return 1009;
            }
            else
            {
                return 0;
            }

        }


        /// <summary>
        /// Opens and closes its own connection.
        /// </summary>
        public static int CheckUserRepositoryAccess(int nRepID, int nUserID, bool bThrowException)
        {
            return CheckUserRepositoryAccess( null, nRepID, nUserID, bThrowException );
        }
        
		#endregion


        #region ScanTreesForSaveData
        /// <summary>
        /// Walks both trees breadth-first and pairs folders by ID, building three XML fragments:
        /// folder history items, tree revision folder deltas and folder entry deltas. When either
        /// root is null, no XML is built and the returned object keeps its default fields. Every
        /// fragment is wrapped in strXmlOpen and strXmlClose, so a fragment with no rows still
        /// holds just those two strings.
        /// </summary>
        private static ScanTreeSaveData ScanTreesForSaveData(long nNewRevID, HybridDictionary hdNewParentPaths,
                                                                        VaultFolder vfBaseRoot, VaultFolder vfTargetRoot,
                                                                        string strXmlOpen, string strXmlClose)
        {
                ScanTreeSaveData stsd = new ScanTreeSaveData();
                
                // we're checking in a tree
                if ((vfBaseRoot != null) && (vfTargetRoot != null))
                {
                    string strFmtHistoryItems = VaultServiceAPISystem.GetResourceString("SqlXmlCreateHistoryItems");
                    string strFmtTreeDiffs = VaultServiceAPISystem.GetResourceString("SqlXmlTreeRevisionFolderDeltas");
                    string strFmtFolderEntryDiffs = VaultServiceAPISystem.GetResourceString("SqlXmlSaveFoldersEntryDeltas");

                    string strBasePathName = null;
                    string strTargetPathName = null;

                    // store the Xml in these strings as they're created
                    StringBuilder sbHistoryXml = new StringBuilder();
                    StringBuilder sbFldrEntryDiffXml = new StringBuilder();
                    StringBuilder sbTreeDiffXml = new StringBuilder();

                    // position markers, indexes of the objects in the Folders.FolderEntries hashtables.  
                    // To place the objects in order to create a linear list
                    // in O(n) time.  The objects can be accesse through the 2 hashtables, but the
                    // hashtable cannot be sorted without breaking that access.
                    int nBaseFolderListIndex = 0;                  // position of basefolder listing
                    int nTargetFolderListIndex = 0;
                    int nTargetRowID = 0;                          // row id of folder entries in target that are modified
                    int nCompare = 0;                              // 1: object in base only, 2: object in target only, 3: object in both
                    int nTreeLevel = 0;                            // current tree level (active past root = 0)
                    int nSubTreeLevel = 0;                         // current sub tree level (active past root = 0)
                    int nTargetHashCode = 0;


                    byte[] baBaseParentPathHash = null;
                    byte[] baTargetParentPathHash = null;
                    Int64 nByteParentPath_HashItem1 = 0;
                    Int64 nByteParentPath_HashItem2 = 0;
                    Int64 nBytePath_HashItem1 = 0;
                    Int64 nBytePath_HashItem2 = 0;
                    Int64 nParentPath_HashItem1 = 0;
                    Int64 nParentPath_HashItem2 = 0;
                    Int64 nPath_HashItem1 = 0;
                    Int64 nPath_HashItem2 = 0;

                    VaultFolders vfOldParentFolders = null;
                    Hashtable hashProcessedFolders = new Hashtable();
                    VaultFSObjects fsosBaseFolderContents = new VaultFSObjects();
                    VaultFSObjects fsosTargetFolderContents = new VaultFSObjects();
                    VaultFolder vfBaseFolder = null;
                    VaultFolder vfTargetFolder = null;
                    VaultFSObject fsoBaseFolderEntry = null;
                    VaultFSObject fsoTargetFolderEntry = null;

                    bool bCreatePins = false;

                    // create a tree depth stack setting up the root as the data item to be processed.
                    sbHistoryXml.Append(strXmlOpen);
                    sbFldrEntryDiffXml.Append(strXmlOpen);
                    sbTreeDiffXml.Append(strXmlOpen);

                    Queue depthQ = new Queue();
                    ScanTreeFolderDelta stfdRoot = new ScanTreeFolderDelta(0, false, null, vfBaseRoot, vfBaseRoot.ID.ToString(), null, vfTargetRoot, vfTargetRoot.ID.ToString());
                    depthQ.Enqueue(stfdRoot);

                    ///////////////////////////////////////
                    // Process each sub-tree
                    ///////////////////////////////////////
                    while (depthQ.Count > 0)
                    {
                        // get the next sub-tree
                        ScanTreeFolderDelta stfdItem = (ScanTreeFolderDelta)depthQ.Dequeue();

                        // get the items we're going to step through
                        fsosBaseFolderContents.Clear();
                        fsosTargetFolderContents.Clear();

                        bCreatePins = false;

                        vfBaseFolder = stfdItem.BaseFolder;
                        if (vfBaseFolder != null)
                        {
                            fsosBaseFolderContents = vfBaseFolder.GetFolderEntryArray(true); // sorted
                            strBasePathName = stfdItem.BasePathName;
                            baBaseParentPathHash = Misc.GetStringMD5HashCode(strBasePathName);
                        }
                        else
                        {
                            strBasePathName = String.Empty;
                            baBaseParentPathHash = null;
                        }
                        vfTargetFolder = stfdItem.TargetFolder;
                        if (vfTargetFolder != null)
                        {
                            // Pins are written only for a changed target folder that is not under
                            // a pinned path and has no pinned parent. Once this is false, no
                            // folder entry delta rows are written for this folder at all, except
                            // in the target-only branch below when the folder is being unpinned.
                            bCreatePins = ((!stfdItem.PathIsPinned) && (vfTargetFolder.TxAction != FSOTransactionType.None) && (vfTargetFolder.PinnedParentObjVerID == 0));
                            fsosTargetFolderContents = vfTargetFolder.GetFolderEntryArray(true); // sorted
                            strTargetPathName = stfdItem.TargetPathName;
                            baTargetParentPathHash = Misc.GetStringMD5HashCode(strTargetPathName);

                            // IMPORTANT: prepare 'old' parent folders, 
                            // this must be done in the base folder prior to moving to the target, 
                            // which causes the base folder to be overwritten (and old parents lost).
                            nTargetHashCode = vfTargetFolder.GetHashCode();
                            // hdNewParentPaths is keyed by the boxed hash code of the target
                            // folder, so the lookup has to use GetHashCode of that same instance.
                            // A different folder object with equal contents would fail to match.
                            vfOldParentFolders = (VaultFolders)hdNewParentPaths[(object)nTargetHashCode];
                            if (vfOldParentFolders != null)
                                vfTargetFolder.SetParentFolders(nNewRevID, vfOldParentFolders);
                        }
                        else
                        {
                            strTargetPathName = String.Empty;
                            baTargetParentPathHash = null;
                        }

                        // the folder assignments are no longer volatile, 
                        // so store the history once per distant folder path
                        if (vfTargetFolder != null)
                        {
                            // build the new history data as we process the items
                            if (vfTargetFolder.HistoryItems != null)
                            {
                                foreach (VaultFolderHistoryItem vfhiTxHistoryItem in vfTargetFolder.HistoryItems)
                                {
                                    sbHistoryXml.AppendFormat(strFmtHistoryItems, vfTargetFolder.ID,
                                        vfTargetFolder.Version, vfhiTxHistoryItem.HistItemType, vfhiTxHistoryItem.TxItem,
                                        HttpUtility.HtmlEncode(vfhiTxHistoryItem.MiscInfo1),
                                        HttpUtility.HtmlEncode(vfhiTxHistoryItem.MiscInfo2));
                                }

                                // clear the history items once they are stored
                                vfTargetFolder.HistoryItems = null;
                            }
                        }

                        nSubTreeLevel = stfdItem.Treelevel;
                        nTreeLevel = nSubTreeLevel + 1;

                        // only build the delta if the refcounts are different, or path is different
                        if (vfBaseFolder != null && vfTargetFolder != null)
                        {
                            /////////////////////////////////////////////////////
                            // Determine whether to delta or not
                            /////////////////////////////////////////////////////
                        	
                            // Delta rows, feed in only the changes
                            if ((vfBaseFolder.ObjVerID != vfTargetFolder.ObjVerID) ||
                                !( Misc.ArrayEquality( baBaseParentPathHash, baTargetParentPathHash ) ))
                            {
                                Misc.ConvertMD5BufferToSqlInt64s(baBaseParentPathHash, out nParentPath_HashItem1, out nParentPath_HashItem2);
                                Misc.ConvertMD5BufferToSqlInt64s(stfdItem.BaseParentPathHash, out nByteParentPath_HashItem1, out nByteParentPath_HashItem2);
                                Misc.ConvertMD5BufferToSqlInt64s(baTargetParentPathHash, out nPath_HashItem1, out nPath_HashItem2);
                                Misc.ConvertMD5BufferToSqlInt64s(stfdItem.TargetParentPathHash, out nBytePath_HashItem1, out nBytePath_HashItem2);
                                sbTreeDiffXml.AppendFormat(strFmtTreeDiffs, nSubTreeLevel,
                                    nParentPath_HashItem1, nParentPath_HashItem2,
                                    vfBaseFolder.ObjVerID,
                                    nByteParentPath_HashItem1, nByteParentPath_HashItem2,
                                    nPath_HashItem1, nPath_HashItem2,
                                    vfTargetFolder.ObjVerID,
                                    nBytePath_HashItem1, nBytePath_HashItem2);
                            }

                            // set the start points for each list
                            nTargetRowID = nBaseFolderListIndex = nTargetFolderListIndex =0;

                            // loop the folder items
                            while (nBaseFolderListIndex < fsosBaseFolderContents.Count ||
                                    nTargetFolderListIndex < fsosTargetFolderContents.Count)
                            {
                                // keep the compare result up to date so we can scroll the 
                                // correct collection to the next object.
                                nCompare = 0;

                                // first entity member of list
                                fsoBaseFolderEntry = null;
                                // finish with the list, else there may not be more
                                if (nBaseFolderListIndex < fsosBaseFolderContents.Count)
                                    fsoBaseFolderEntry = (VaultFSObject)fsosBaseFolderContents[nBaseFolderListIndex];

                                // second entity member of list
                                fsoTargetFolderEntry = null;
                                // finish with the list, else there may not be more
                                if (nTargetFolderListIndex < fsosTargetFolderContents.Count)
                                    fsoTargetFolderEntry = (VaultFSObject)fsosTargetFolderContents[nTargetFolderListIndex];

                                // compare to see which object to process
                                if (fsoBaseFolderEntry != null && fsoTargetFolderEntry != null)
                                {
                                    //compare linked list IDs, higher value comes later
                                    if (fsoBaseFolderEntry.ID == fsoTargetFolderEntry.ID)
                                    {
                                        // both contain the same entry
                                        nCompare = 3;
                                    }
                                    else if (fsoBaseFolderEntry.ID < fsoTargetFolderEntry.ID)
                                    {
                                        nCompare = 1; // item in baseFolder only -> delete,
                                    }
                                    else
                                    {
                                        nCompare = 2; // item in targetFolder only -> add
                                    }
                                }
                                else if (fsoBaseFolderEntry != null)
                                {
                                    // item in baseFolder only -> delete
                                    nCompare = 1;
                                }
                                else
                                {
                                    // item in targetFolder only -> add
                                    nCompare = 2;
                                }

                                /////////////////////////////////////
                                // Compare items in the lists
                                /////////////////////////////////////
                                if (nCompare == 3)
                                {
                                    // item exists in both 
                                    // add to queue: objectID of child-folders, 
                                    // to check for subtree changes
                                    if (fsoTargetFolderEntry.Type == (int)FSOType.File)
                                    {
                                        // A file that appears in both trees is not walked any
                                        // further. Its transaction flags are cleared here, because
                                        // only folders reach the cleanup that runs after each
                                        // pass.
                                        fsoTargetFolderEntry.ResetTxDirectModified();
                                        fsoTargetFolderEntry.TxAction = FSOTransactionType.None;
                                    }
                                    else
                                    {
                                        // A child stays under a pin if any ancestor was pinned, or
                                        // if the child has its own pin that this transaction is
                                        // not removing.
                                        depthQ.Enqueue(new ScanTreeFolderDelta(nTreeLevel,
                                                                               stfdItem.PathIsPinned || ((fsoTargetFolderEntry.PinFromObjVerID != 0) && (fsoTargetFolderEntry.TxAction != FSOTransactionType.UnPin)),
                                                                               baBaseParentPathHash, (VaultFolder)fsoBaseFolderEntry, VaultServiceSQLSys.CombinePath(strBasePathName, fsoBaseFolderEntry.ID.ToString(), false), // pass base path for FolderEntryDiffs delta file
                                                                               baTargetParentPathHash, (VaultFolder)fsoTargetFolderEntry, VaultServiceSQLSys.CombinePath(strTargetPathName, fsoTargetFolderEntry.ID.ToString(), false))); // pass target path for FolderEntryDiffs delta file
                                    }

                                    // hashProcessedFolders is filled only at the end of each pass.
                                    // A target folder reached a second time, through another base
                                    // path, gets no second set of entry rows.
                                    if (!(hashProcessedFolders.Contains(vfTargetFolder)))
                                    {
                                        if (bCreatePins)
                                        {
                                            // check for entry reference an object verid updates
                                            if ((fsoBaseFolderEntry.ObjVerID != fsoTargetFolderEntry.ObjVerID) ||
                                                (fsoBaseFolderEntry.PinFromObjVerID != fsoTargetFolderEntry.PinFromObjVerID))
                                            {
                                                // process each folder that needs a pin
                                                nTargetRowID++;
                                                sbFldrEntryDiffXml.AppendFormat(strFmtFolderEntryDiffs,
                                                    vfBaseFolder.ObjVerID,
                                                    fsoBaseFolderEntry.ObjVerID, fsoBaseFolderEntry.PinFromObjVerID,
                                                    vfTargetFolder.ObjVerID,
                                                    fsoTargetFolderEntry.ObjVerID, fsoTargetFolderEntry.PinFromObjVerID);
                                            }
                                        }
                                    }
                                    ++nBaseFolderListIndex;
                                    ++nTargetFolderListIndex;
                                }
                                else if (nCompare == 1)
                                {
                                    if (fsoBaseFolderEntry.Type == (int)FSOType.Folder)
                                    {
                                        // this item has been deleted:
                                        // add to queue: objectID of child-folders
                                        depthQ.Enqueue(new ScanTreeFolderDelta(nTreeLevel, 
                                                                               stfdItem.PathIsPinned,
                                                                               baBaseParentPathHash, (VaultFolder)fsoBaseFolderEntry, VaultServiceSQLSys.CombinePath(strBasePathName, fsoBaseFolderEntry.ID.ToString(), false), // pass base path for FolderEntryDiffs delta file
                                                                               null, null, String.Empty));
                                    }

                                    if (!(hashProcessedFolders.Contains(vfTargetFolder)))
                                    {
                                        if (bCreatePins)
                                        {
                                            // process folder that needs pins
                                            nTargetRowID++;
                                            sbFldrEntryDiffXml.AppendFormat(strFmtFolderEntryDiffs,
                                                vfBaseFolder.ObjVerID,
                                                fsoBaseFolderEntry.ObjVerID, fsoBaseFolderEntry.PinFromObjVerID,
                                                vfTargetFolder.ObjVerID, 0, 0);
                                        }
                                    }
                                    ++nBaseFolderListIndex;
                                }
                                else // nCompare == 2)
                                {
                                    if (fsoTargetFolderEntry.Type == (int)FSOType.File)
                                    {
                                        fsoTargetFolderEntry.ResetTxDirectModified();
                                        fsoTargetFolderEntry.TxAction = FSOTransactionType.None;
                                    }
                                    else
                                    {
                                        depthQ.Enqueue(new ScanTreeFolderDelta(nTreeLevel, 
                                                                           stfdItem.PathIsPinned || ((fsoTargetFolderEntry.PinFromObjVerID != 0) && (fsoTargetFolderEntry.TxAction != FSOTransactionType.UnPin)),
                                                                           null, null, String.Empty,
                                                                           baTargetParentPathHash, (VaultFolder)fsoTargetFolderEntry, VaultServiceSQLSys.CombinePath(strTargetPathName, fsoTargetFolderEntry.ID.ToString(), false)));   // pass target path for FolderEntryDiffs delta file
                                    }


                                    if (!(hashProcessedFolders.Contains(vfTargetFolder)))
                                    {
                                        if (bCreatePins)
                                        {
                                            // process folder that needs pins
                                            nTargetRowID++;
                                            sbFldrEntryDiffXml.AppendFormat(strFmtFolderEntryDiffs,
                                                vfBaseFolder.ObjVerID, 0, 0,
                                                vfTargetFolder.ObjVerID,
                                                fsoTargetFolderEntry.ObjVerID, fsoTargetFolderEntry.PinFromObjVerID);
                                        }
                                    }

                                    ++nTargetFolderListIndex;
                                }
                            }

                            // write an empty entry delta for the target folder if it
                            // doesn't contain any changes
                            if (nTargetRowID == 0)
                            {
                                if (bCreatePins && !(hashProcessedFolders.Contains(vfTargetFolder)))
                                {
                                    sbFldrEntryDiffXml.AppendFormat(strFmtFolderEntryDiffs,
                                        vfBaseFolder.ObjVerID, 0, 0,
                                        vfTargetFolder.ObjVerID, 0, 0);
                                }
                            }
                        }
                        else if (vfBaseFolder != null)
                        {
                            // pretend that it exists in both to get the format back right
                            Misc.ConvertMD5BufferToSqlInt64s(baBaseParentPathHash, out nParentPath_HashItem1, out nParentPath_HashItem2);
                            Misc.ConvertMD5BufferToSqlInt64s(stfdItem.BaseParentPathHash, out nByteParentPath_HashItem1, out nByteParentPath_HashItem2);
                            sbTreeDiffXml.AppendFormat(strFmtTreeDiffs, nSubTreeLevel,
                                nParentPath_HashItem1, nParentPath_HashItem2,
                                vfBaseFolder.ObjVerID,
                                nByteParentPath_HashItem1, nByteParentPath_HashItem2,
                                0,0,0,0,0);

                            // any folders will be added to this tree level
                            for (nBaseFolderListIndex = 0; nBaseFolderListIndex < fsosBaseFolderContents.Count; nBaseFolderListIndex++)
                            {
                                fsoBaseFolderEntry = (VaultFSObject)fsosBaseFolderContents[nBaseFolderListIndex];

                                // add child folders to the queue only
                                if (fsoBaseFolderEntry.Type == (int)FSOType.Folder)
                                {
                                    depthQ.Enqueue(new ScanTreeFolderDelta(nTreeLevel, 
                                                                           stfdItem.PathIsPinned,
                                                                           baBaseParentPathHash, (VaultFolder)fsoBaseFolderEntry, VaultServiceSQLSys.CombinePath(strBasePathName, fsoBaseFolderEntry.ID.ToString(), false), // pass base path for FolderEntryDiffs delta file
                                                                           null, null, String.Empty));
                                }
                            }
                        }
                        else // (vfTargetFolder != null)
                        {
                            // pretend that it exists in both to get the format back right
                            Misc.ConvertMD5BufferToSqlInt64s(baTargetParentPathHash, out nPath_HashItem1, out nPath_HashItem2);
                            Misc.ConvertMD5BufferToSqlInt64s(stfdItem.TargetParentPathHash, out nBytePath_HashItem1, out nBytePath_HashItem2);
                            sbTreeDiffXml.AppendFormat(strFmtTreeDiffs, nSubTreeLevel,
                                0,0,0,0,0,
                                nPath_HashItem1, nPath_HashItem2,
                                vfTargetFolder.ObjVerID,
                                nBytePath_HashItem1, nBytePath_HashItem2);

                            // any folders will be added to this tree level
                            for (nTargetFolderListIndex = 0; nTargetFolderListIndex < fsosTargetFolderContents.Count; nTargetFolderListIndex++)
                            {
                                // process folder that needs pins
                                fsoTargetFolderEntry = (VaultFSObject)fsosTargetFolderContents[nTargetFolderListIndex];

                                // copy the item back if it is an check in a partial tree
                                if (!(hashProcessedFolders.Contains(vfTargetFolder)))
                                {
                                    // A folder that exists only in the target and is being
                                    // unpinned writes its entries even when bCreatePins is false.
                                    if (bCreatePins || (vfTargetFolder.TxAction == FSOTransactionType.UnPin))
                                    {
                                        sbFldrEntryDiffXml.AppendFormat(strFmtFolderEntryDiffs,
                                            0, 0, 0,
                                            vfTargetFolder.ObjVerID,
                                            fsoTargetFolderEntry.ObjVerID, fsoTargetFolderEntry.PinFromObjVerID);
                                    }
                                }

                                if (fsoTargetFolderEntry.Type == (int)FSOType.File)
                                {
                                    fsoTargetFolderEntry.ResetTxDirectModified();
                                    fsoTargetFolderEntry.TxAction = FSOTransactionType.None;
                                }
                                else
                                {
                                    // add to queue for the next level.
                                    depthQ.Enqueue(new ScanTreeFolderDelta(nTreeLevel, 
                                                                       stfdItem.PathIsPinned || ((fsoTargetFolderEntry.PinFromObjVerID != 0) && (fsoTargetFolderEntry.TxAction != FSOTransactionType.UnPin)),
                                                                       null, null, String.Empty,
                                                                       baTargetParentPathHash, (VaultFolder)fsoTargetFolderEntry, VaultServiceSQLSys.CombinePath(strTargetPathName, fsoTargetFolderEntry.ID.ToString(), false)));   // pass target path for FolderEntryDiffs delta file
                                }
                            }
                        }

                        // Clearing TxAction marks this folder as handled. Recording it in
                        // hashProcessedFolders stops entry rows from being written for it again
                        // later in the walk.
                        if (vfTargetFolder != null)
                        {
                            // reset br clone flag and set the transaction state
                            vfTargetFolder.ResetTxDirectModified();
                            vfTargetFolder.TxAction = FSOTransactionType.None;

                            // remember processed targets for entry deltas
                            hashProcessedFolders[vfTargetFolder] = vfTargetFolder;
                        }
                    }

                    sbHistoryXml.Append(strXmlClose);
                    sbFldrEntryDiffXml.Append(strXmlClose);
                    sbTreeDiffXml.Append(strXmlClose);

                    stsd.HistoryXml = sbHistoryXml.ToString();
                    stsd.FolderEntryDiffXml = sbFldrEntryDiffXml.ToString();
                    stsd.TreeRevFolderDiffXml = sbTreeDiffXml.ToString();
                }
                return stsd;
        }
        #endregion // ScanTreesForSaveData - initiated by SaveData
    }
}
