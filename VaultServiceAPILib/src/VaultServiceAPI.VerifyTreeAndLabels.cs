/*
 * Implements server-side repository operations that share one pattern: open a SQL connection,
 * check the user's repository access, load the current tree and the user's permissions, then call
 * into VaultSqlSCC and report the outcome as an integer VaultStatusCode. VerifyTree reloads the
 * tree just written for a new revision and compares it against the in-memory tree, rolling back
 * the transaction and rethrowing when the shared-item structure disagrees. UndoCheckOut drives
 * ReleaseLocks, which packs every unlock into a single XML packet and applies it under a
 * checkout-list lock, optionally inside its own transaction. The label methods, ListDeletedObjects
 * and BeginHistoryFavoriteQuery gate their database calls behind the same access, tree and
 * permission checks, and each closes only the connection it opened itself.
 */
using System;
using System.Collections;
using System.Text;
using System.Resources;

using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using VaultPluginLib;

namespace VaultServiceAPILib
{
    public partial class VaultServiceAPI
    {
        /// <summary>
        /// Reloads the tree for nNewRevision from the database and checks it against repNew. The
        /// checks run in order: root versions, then the count of shared items, then each shared
        /// entry's owner folders and pinned owner folders, and finally a recursive comparison of
        /// the whole tree starting at both roots. A mismatch throws an exception, and in the first
        /// two try blocks the transaction is rolled back before the rethrow.
        /// </summary>
        private static int VerifyTree(VaultIntTx vit, VaultServiceSQL.VaultSqlConn vsConnTx, VaultServiceBase.VaultRepository repNew, long nNewRevision, VaultServiceBase.VaultLogManager vlmLogger)
        {
            // A normal return yields either 0 or BuildTreeError. BuildTreeError only comes back
            // when the load threw but still left repDB with a usable root.
            int nStatus = 0;
            VaultServiceBase.VaultRepository repDB = null;

            try
            {
                // repDB is filled through the ref argument, so it can stay null when the load
                // throws.
                VaultServiceSQL.VaultSqlSCC.GetRepositoryTree(vsConnTx, vit.RepID, nNewRevision, true, ref repDB);
            }
            catch (Exception e)
            {
                // The exception is logged as fatal and then swallowed here. If repDB was left
                // null, the null test in the next block turns this into a thrown exception.
                nStatus = (int)VaultStatusCode.BuildTreeError;
                vlmLogger.LogException(e);
                string strMessage = String.Format("VaultServiceAPI.EndTx() - The tree for revision {0} was not built.", nNewRevision);
                vlmLogger.LogMessage(VaultLogEntryType.Fatal, strMessage);
            }

            try
            {
                // Both version fields must agree: the root folder's Version and the repository's
                // RootVersion.
                if (repDB == null || repDB.Root == null)
                {
                    throw new Exception("VerifyTree:  The repository that was written to the database could not be reloaded.");
                }
                else if (repDB.Root.Version != repNew.Root.Version || repDB.RootVersion != repNew.RootVersion)
                {
                    throw new Exception("VerifyTree:  The memory and database repositories have different versions.");
                }
            }
            catch
            {
                // Setting Failure has no effect on the caller, because the exception is always
                // rethrown after the rollback.
                nStatus = (int)VaultStatusCode.Failure;
                vsConnTx.RollbackTransaction();
                throw;
            }

            // A difference in shared-item counts is tolerated only when every excess entry is
            // explained by pinning. For example, memory holds 5 entries and the database holds 4.
            // If the extra entry has one owner folder and its entry in a pinned owner folder has
            // PinnedParentObjVerID 7, it passes; if that value is 0, the method throws.
            if (repDB.SharedItems.Values.Count != repNew.SharedItems.Values.Count)
            {
                Hashtable htWithMoreItems = null;
                Hashtable htWithLessItems = null;
                // The larger table is walked so that every entry missing from the smaller one is
                // found, whichever side is larger.
                if (repNew.SharedItems.Values.Count > repDB.SharedItems.Values.Count)
                {
                    htWithMoreItems = repNew.SharedItems;
                    htWithLessItems = repDB.SharedItems;
                }
                else
                {
                    htWithMoreItems = repDB.SharedItems;
                    htWithLessItems = repNew.SharedItems;
                }
                foreach (VaultServiceBase.VaultShareFolderEntry sfe in htWithMoreItems.Values)
                {
                    if (!htWithLessItems.ContainsKey(sfe.ID))
                    {
                        bool bError = true;
                        // An entry with two or more owner folders is always treated as an error.
                        // Only an entry with zero or one owner folder can be excused.
                        if (sfe.OwnerFolders.Count == 0 || sfe.OwnerFolders.Count == 1)
                        {
                            bool bFoundPinnedParent = false;
                            // The entry is excused only when none of its pinned owner folders
                            // holds it with a PinnedParentObjVerID of 0.
                            foreach (VaultServiceBase.VaultFolder folder in sfe.PinnedOwnerFolders)
                            {
                                if (folder.GetFolderEntry(sfe.ID) != null)
                                {
                                    VaultServiceBase.VaultFSObject pinnedFSObj = folder.GetFolderEntry(sfe.ID);
                                    if (pinnedFSObj.PinnedParentObjVerID == 0)
                                    {
                                        bFoundPinnedParent = true;
                                        break;
                                    }
                                }
                            }
                            if (bFoundPinnedParent == true)
                            {
                                bError = true;
                            }
                            else
                            {
                                bError = false;
                            }
                        }
                        if (bError)
                        {
                            throw new Exception(string.Format("VerifyTree:  The repository retrieved from the database did not have a share count matching the cached, memory tree. Database: {0} - Memory: {1}.  The excess sfe has ID: {2}", repDB.SharedItems.Values.Count, repNew.SharedItems.Values.Count, sfe.ID));
                        }
                    }
                }
            }

            try
            {
                // The second pass walks every in-memory shared entry and pairs it with the
                // database entry that has the same ID.
                Hashtable htNewShareFolderEntries = repNew.SharedItems;
                Hashtable htDatabaseShareFolderEntries = repDB.SharedItems;
                foreach (VaultServiceBase.VaultShareFolderEntry sfeNew in htNewShareFolderEntries.Values)
                {
                    // strErrorHeader names the object, plus its name and version when FSObject is
                    // set, for use in the messages below.
                    string strErrorHeader = string.Format("Object {0}", sfeNew.ID);
                    if (sfeNew.FSObject != null)
                    {
                        strErrorHeader += string.Format(" Name {0} Version{1}", sfeNew.FSObject.Name, sfeNew.FSObject.Version);
                    }
                    // The Hashtable indexer returns null for a missing key, so sfeDatabase is null
                    // when the database tree lacks this ID.
                    VaultServiceBase.VaultShareFolderEntry sfeDatabase = (VaultServiceBase.VaultShareFolderEntry)htDatabaseShareFolderEntries[sfeNew.ID];

                    // When the memory entry has an object, each owner folder must hold it under
                    // its name. Holding it only by ID is accepted when one side is pinned.
                    if (sfeNew.FSObject != null)
                    {
                        foreach (VaultServiceBase.VaultFolder folderParent in sfeNew.OwnerFolders)
                        {
                            // If the name lookup fails, the code falls back to an ID lookup. Found
                            // by ID with neither side pinned means the entry has the wrong name;
                            // not found by ID either means it is missing from the folder.
                            if (folderParent.GetFolderEntry(sfeNew.FSObject.Name) == null)
                            {
                                if (folderParent.GetFolderEntry(sfeNew.FSObject.ID) != null)
                                {
                                    VaultServiceBase.VaultFSObject fsBad = folderParent.GetFolderEntry(sfeNew.FSObject.ID);
                                    if (fsBad.PinFromObjVerID == 0 && sfeNew.FSObject.PinnedParentObjVerID == 0)
                                    {
                                        throw new Exception("VerifyTree:  The memory share for " + sfeNew.FSObject.Name + " had the wrong name, but was not pinned in: " + folderParent.Name);
                                    }
                                }
                                else
                                {
                                    throw new Exception("VerifyTree:  The memory share for " + sfeNew.FSObject.Name + " could not be found in the owner folder: " + folderParent.Name);
                                }
                            }
                            else if (folderParent.GetFolderEntry(sfeNew.FSObject.Name).PinFromObjVerID == 0 && sfeNew.FSObject.PinnedParentObjVerID == 0)
                            {
                                if (folderParent.GetFolderEntry(sfeNew.FSObject.Name).GetHashCode() != sfeNew.FSObject.GetHashCode())
                                {
                                    throw new Exception("VerifyTree:  The memory share for " + sfeNew.FSObject.Name + " had the wrong object in " + folderParent.Name);
                                }
                            }
                        }
                    }
                    else if (sfeDatabase == null)
                    {
                        throw new Exception(string.Format("VerifyTree:  The repository retrieved from the database did not contain a share found in the cached, memory tree. {0}", sfeNew.ID));
                    }
                    else if (sfeDatabase.FSObject != null)
                    {
                        throw new Exception(string.Format("VerifyTree:  A mismatch of shares was encountered where one tree had all shared items pinned, but the other tree did not. {0}", sfeNew.ID));
                    }

                    // This is reached with a null sfeDatabase only when sfeNew.FSObject is set,
                    // because the other case threw above. The remaining checks then have nothing
                    // to compare against.
                    if (sfeDatabase == null)
                    {
                        continue;
                    }

                    // The two owner-folder lists must both be null, or both be non-null with equal
                    // counts.
                    if ((sfeNew.OwnerFolders != null && sfeDatabase.OwnerFolders == null) || (sfeNew.OwnerFolders == null && sfeDatabase.OwnerFolders != null))
                    {
                        throw new Exception(string.Format("VerifyTree:  The owner folders in one share was null, but the other was not. {0}", strErrorHeader));
                    }
                    else if (sfeNew.OwnerFolders != null && sfeDatabase.OwnerFolders != null)
                    {
                        if (sfeNew.OwnerFolders.Count != sfeDatabase.OwnerFolders.Count)
                        {
                            throw new Exception(string.Format("VerifyTree:  The owner folders counts did not match. {0} ", strErrorHeader));
                        }
                    }

                    // Only the nullness of the pinned owner-folder lists is compared here; their
                    // counts are not.
                    if ((sfeNew.PinnedOwnerFolders != null && sfeDatabase.PinnedOwnerFolders == null) || (sfeNew.PinnedOwnerFolders == null && sfeDatabase.PinnedOwnerFolders != null))
                    {
                        throw new Exception(string.Format("VerifyTree:  The pinned owner folders in one share was null, but the other was not. {0}", strErrorHeader));
                    }


                    // Each owner folder must have entries and must hold the shared item by ID. An
                    // unpinned entry must be the very same instance as sfeNew.FSObject, which is
                    // stricter than the hash-code test above.
                    foreach (VaultServiceBase.VaultFolder folderOwner in sfeNew.OwnerFolders)
                    {
                        if (folderOwner.FolderEntries == null || folderOwner.FolderEntries.Count == 0)
                        {
                            throw new Exception(string.Format("VerifyTree:  The share folder entry links to a parent that does not contain any items. {0}", strErrorHeader));
                        }

                        VaultServiceBase.VaultFSObject fsRoot = folderOwner.GetFolderEntry(sfeNew.ID);
                        if (fsRoot == null)
                        {
                            throw new Exception(string.Format("VerifyTree:  The share folder entry links to a parent that does not contain the shared item. {0}", strErrorHeader));
                        }
                        else
                        {
                            if (fsRoot.PinFromObjVerID == 0 &&
                                fsRoot.PinnedParentObjVerID == 0 &&
                                !object.ReferenceEquals(fsRoot, sfeNew.FSObject))
                            {
                                throw new Exception(string.Format("VerifyTree:  The share folder entry links to a parent that does not point to the correct reference of the object. {0}", strErrorHeader));
                            }
                        }
                    }
                    bool bFound = false;
                    // Owner folders are matched by ID. Every memory owner folder needs a database
                    // counterpart or the method throws, and each matched pair is passed to
                    // VerifyTreeSharedOwnerFolders with a message prefix naming the parent.
                    foreach (VaultServiceBase.VaultFolder folderOwnerNew in sfeNew.OwnerFolders)
                    {
                        bFound = false;
                        foreach (VaultServiceBase.VaultFolder folderOwnerDatabase in sfeDatabase.OwnerFolders)
                        {
                            if (folderOwnerDatabase.ID == folderOwnerNew.ID)
                            {
                                bFound = true;
                                VerifyTreeSharedOwnerFolders(nNewRevision, folderOwnerNew, folderOwnerDatabase, strErrorHeader + " parent " + folderOwnerDatabase.Name);
                                break;
                            }
                        }
                        if (bFound == false)
                        {
                            throw new Exception(string.Format("VerifyTree:  The shared entry in the database could not be located. {0}", strErrorHeader));
                        }
                    }

                    // Pinned owner folders whose GetParentFolders for this revision returns null
                    // are skipped. The rest are matched on ID, PinFromObjVerID and Version
                    // together, and an unmatched one raises no error in this loop.
                    foreach (VaultServiceBase.VaultFolder folderOwnerNew in sfeNew.PinnedOwnerFolders)
                    {
                        if (folderOwnerNew.GetParentFolders(nNewRevision) == null)
                        {
                            continue;
                        }
                        bFound = false;
                        foreach (VaultServiceBase.VaultFolder folderOwnerDatabase in sfeDatabase.PinnedOwnerFolders)
                        {
                            if (folderOwnerDatabase.ID == folderOwnerNew.ID &&
                                folderOwnerDatabase.PinFromObjVerID == folderOwnerNew.PinFromObjVerID &&
                                folderOwnerDatabase.Version == folderOwnerNew.Version)
                            {
                                bFound = true;
                                VerifyTreeSharedOwnerFolders(nNewRevision, folderOwnerNew, folderOwnerDatabase, strErrorHeader + " parent " + folderOwnerDatabase.Name);
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception from the per-entry checks rolls back the transaction before it
                // propagates.
                vsConnTx.RollbackTransaction();
                throw;
            }

            // This runs outside both try blocks, after all shared-item checks pass. The empty
            // string is the starting path argument.
            CompareObjectsRecursive(nNewRevision, repNew.Root, repDB.Root, "");
            
            return nStatus;
        }

        #region WebServiceApi
        /// <summary>
        /// Takes the user from the current login and forwards to the overload that accepts an
        /// explicit user ID.
        /// </summary>
        public static int BeginTx(int nRepID, VaultDateTime dtBeginTx, string strComment, ref VaultRequestItem[] requests, out string strTxID, out VaultIntTx vit)
        {
            int nUserID = VaultLoginInfo.Current.LoginVaultUser.UserID;
            return BeginTx(nUserID, nRepID, dtBeginTx, strComment, ref requests, out strTxID, out vit);
        }

        /// <summary>
        /// Takes the user from the current login and forwards to the EndTx overload that accepts an
        /// explicit user ID.
        /// </summary>
        public static int EndTx(string strTxID, int nTxAction, VaultIntTx vit, out VaultDateTime dtTxBegin, out long nNewRevision, out VaultResponseItem[] responses, out VaultRepository repNew)
        {
            int nUserID = VaultLoginInfo.Current.LoginVaultUser.UserID;
            return EndTx(nUserID, strTxID, nTxAction, vit, out dtTxBegin, out nNewRevision, out responses, out repNew);
        }

        /// <summary>
        /// Undoes check-outs for the logged-in user. ReleaseLocks is called with bRollback and
        /// bUseUserID set, so it manages its own transaction. A connection failure is thrown as
        /// VaultDbException rather than returned.
        /// </summary>
        public static int UndoCheckOut(int nRepID, ref VaultRequestUndoCheckOut[] requests)
        {
            int nUserID = VaultLoginInfo.Current.LoginVaultUser.UserID;
            VaultServiceSQL.VaultUserSecurityRights vusr = new VaultServiceSQL.VaultUserSecurityRights(nUserID, true);
            VaultServiceSQL.VaultSqlConn vsConn = null;
            int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vsConn);

            if (nStatus == 0)
            {
                nStatus = CheckUserRepositoryAccess(vsConn, nRepID, nUserID, false);

                if (nStatus == 0)
                {
                    // ReleaseLocks takes an ArrayList and sets a Response on each request item it
                    // packs.
                    ArrayList alRequests = new ArrayList(requests);
                    int nCOListID = -1;
                    nStatus = ReleaseLocks(vsConn, VaultLoginInfo.Current.LoginHostname, nRepID, nUserID, alRequests, true, true, out nCOListID);
                    
                    // Send notifications to anyone listening that a file or files have been checked in.
                    if (nStatus == (int)VaultStatusCode.Ok && nCOListID != -1)
                    {
                        // nCOListID stays -1 unless the database release reports a checkout list,
                        // so the trigger fires only when a list ID came back.
                        VaultTriggerEventCheckOutChange teventCOChange = new VaultTriggerEventCheckOutChange(nCOListID, nUserID);
                        VaultServiceAPISystem.GenerateEventTriggerPlugins(teventCOChange);
                    }
                }
                vsConn.CloseConn();
            }
            else
            {
                throw new VaultDbException(nStatus);
            }
            if (nStatus == (int)VaultStatusCode.Ok)
            {
                // Old checkout lists are pruned only on success, and only after this method's
                // connection has been closed.
                DeleteOldCheckoutLists(nRepID);
            }
            return nStatus;
        }

        /// <summary>
        /// Builds one XML packet from resource templates, then applies it to the database. Only
        /// check-in and undo-check-out requests become elements; other items are skipped and get no
        /// response set. When bRollback is true, this method owns the transaction, and an exception
        /// rolls it back, closes the connection and rethrows. Otherwise failures are turned into
        /// status codes.
        /// </summary>
        public static int ReleaseLocks(VaultServiceSQL.VaultSqlConn vsConn, string strLoginHostname, int nRepID, int nUserID, ArrayList alVri, bool bRollback, bool bUseUserID, out int nCOListID)
        {
            int nStatus = (int)VaultStatusCode.Ok;
            VaultServerReleaseLock relLock = null;
            nCOListID = -1;
            //Put all our unlocks into one XML packet.
            string strUnlockItemXML = VaultServiceAPISystem.GetResourceString("SqlXmlUnlockItems");
            long nSearchItemHashPH1 = 0;
            long nSearchItemHashPH2 = 0;
            string strUnlockXMLPackets = "";
            StringBuilder sb = new StringBuilder();
            sb.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
            for (int i = 0; i < alVri.Count; i++)
            {
                // Check-in requests also carry the login hostname into the release lock, while
                // undo-check-out requests are built from the request alone.
                if (alVri[i] is VaultRequestCheckIn)
                    relLock = new VaultServerReleaseLock((VaultRequestCheckIn)alVri[i], strLoginHostname);
                else if (alVri[i] is VaultRequestUndoCheckOut)
                    relLock = new VaultServerReleaseLock((VaultRequestUndoCheckOut)alVri[i]);
                else
                    continue;
                // The search path is turned into two 64-bit values that are written into the
                // template beside the object ID.
                Misc.ConvertStringToMD5BufferSqlInt64s(relLock.SearchItemPath, out nSearchItemHashPH1, out nSearchItemHashPH2);
                string strRelLockHostname;
                // A null hostname is replaced with an empty string so the template always receives
                // a string.
                if (relLock.Hostname == null)
                    strRelLockHostname = String.Empty;
                else
                    strRelLockHostname = relLock.Hostname;
                // The index i is the position in alVri, so skipped items leave gaps. For example,
                // [check-in, other, undo] writes elements numbered 0 and 2.
                sb.AppendFormat(strUnlockItemXML, i, relLock.ID, nUserID, nSearchItemHashPH1, nSearchItemHashPH2, strRelLockHostname);
                ((VaultRequestItem)alVri[i]).Response = new VaultResponseItem((int)VaultStatusCode.Ok);
            }
            sb.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));
            strUnlockXMLPackets = sb.ToString();
            
            // nStatus is always Ok at this point. No database work happens when the packet equals
            // the connection's EmptyXml resource, and the method then returns Ok.
            if (nStatus == (int)VaultStatusCode.Ok && strUnlockXMLPackets != vsConn.GetDbResource("EmptyXml"))
            {
                bool bSuccess = false;
                if (bRollback)
                {
                    bSuccess = vsConn.BeginTransaction();
                }
                // Without bRollback, the calls run on whatever transaction state the caller's
                // connection already has.
                if (bRollback == false || bSuccess)
                {
                    //Don't continue if another server is tying to do the checkout
                    try
                    {
                        nStatus = VaultSqlSCC.LockCheckoutList(vsConn, nRepID, AppLockType.LockListCheckout);
                    }
                    catch
                    {
                        // When this method owns the transaction, a failure to take the lock rolls
                        // back, closes the connection and rethrows. Otherwise the failure becomes
                        // LockCheckoutListError and the release is skipped.
                        if (bRollback)
                        {
                            vsConn.RollbackTransaction();
                            vsConn.CloseConn();
                            throw;
                        }
                        else
                        {
                            nStatus = (int)VaultStatusCode.LockCheckoutListError;
                        }
                    }
                    if (nStatus == (int)VaultStatusCode.Ok)
                    {
                        try
                        {
                            // On success this can set nCOListID, which UndoCheckOut uses to raise
                            // its trigger event.
                            nStatus = VaultSqlSCC.ReleaseLocks(vsConn, nUserID, strLoginHostname, nRepID, strUnlockXMLPackets, bUseUserID, out nCOListID);
                        }
                        catch
                        {
                            if (bRollback)
                            {
                                vsConn.RollbackTransaction();
                                vsConn.CloseConn();
                                throw;
                            }
                            else
                            {
                                nStatus = (int)VaultStatusCode.CheckInError;
                            }
                        }
                        finally
                        {
                            // Under bRollback, a failure overwrites every response still marked Ok
                            // with the failing status, so callers can see it per item. This runs
                            // before the commit or rollback below.
                            if (bRollback && nStatus != (int)VaultStatusCode.Ok)
                            {
                                foreach (VaultRequestItem vri in alVri)
                                {
                                    if (vri.Response.Status == (int)VaultStatusCode.Ok)
                                        vri.Response.Status = nStatus;
                                }
                            }
                        }
                        if (bRollback)
                        {
                            if (nStatus == (int)VaultStatusCode.Ok)
                            {
                                // A failed commit is reported as SqlCommitTransactionError.
                                if (vsConn.CommitTransaction() == false)
                                    nStatus = (int)VaultStatusCode.SqlCommitTransactionError;
                            }
                            else
                            {
                                vsConn.RollbackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when bRollback was set and BeginTransaction returned false.
                    nStatus = (int)VaultStatusCode.SqlBeginTransactionError;
                }
            }
            return nStatus;
        }

        /// <summary>
        /// Fills dateBegin and dateEnd for the two labels on the object. Any exception from the
        /// query is reported as Failure.
        /// </summary>
        public static int GetLabelDates(long nObjID, string strLabelBegin, string strLabelEnd,
                                        ref VaultDateTime dateBegin, ref VaultDateTime dateEnd)
        {
            VaultServiceSQL.VaultSqlConn vsConn = null;
            int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vsConn);
            if (nStatus == (int)VaultStatusCode.Ok)
            {
                try
                {
                    nStatus = VaultServiceSQL.VaultSqlSCC.GetLabelDates(vsConn, nObjID, strLabelBegin,
                                                                        strLabelEnd, ref dateBegin, ref dateEnd);
                }
                catch (Exception)
                {
                    nStatus = (int)VaultStatusCode.Failure;
                }
            }
            // CloseConn is called whichever status GetOpenSqlConn returned.
            vsConn.CloseConn();
            return nStatus;
        }

        /// <summary>
        /// Applies vLabel after several gates: repository access for the logged-in user, loading
        /// the current tree and permissions, finding the item by path, the DestroyVersion
        /// permission, and confirming the object owns the version. The label itself is written with
        /// the nUserID argument.
        /// </summary>
        public static int AddLabel(int nUserID, int nRepID, ref VaultLabelItem vLabel)
        {
            VaultServiceSQL.VaultSqlConn vsConn = null;
            int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vsConn);
            if (nStatus == (int)VaultStatusCode.Ok)
            {
                VaultRepository trTree = null;
                // Access and permissions are checked for the logged-in user, not for nUserID.
                nStatus = CheckUserRepositoryAccess(vsConn, nRepID, VaultLoginInfo.Current.LoginVaultUser.UserID, false);
                if (nStatus == (int)VaultStatusCode.Ok)
                {
                    try
                    {
                        VaultServiceAPISystem.GetCurrentTree(vsConn, nRepID, ref trTree);
                    }
                    catch (VaultBuildTreeException e)
                    {
                        // Tree-build and database exceptions are converted into their status codes
                        // instead of propagating.
                        nStatus = e.StatusCode;
                    }
                    catch (VaultDbException e)
                    {
                        nStatus = e.StatusCode;
                    }
                }
                if (nStatus == (int)VaultStatusCode.Ok)
                {
                    //Create UserSecurityRights and LoadPermissions
                    VaultServiceSQL.VaultUserSecurityRights vusr = new VaultServiceSQL.VaultUserSecurityRights(VaultLoginInfo.Current.LoginVaultUser.UserID, false);
                    nStatus = vusr.LoadPermissions(vsConn, trTree);
                    if (nStatus == (int)VaultStatusCode.Ok)
                    {
                        //SearchInVaultRepositoryTreeResult
                        VaultFindFolderEntry sirtr = trTree.GetFFEObjectByPath(vLabel.SearchItemPath);
                        if (sirtr == null)
                        {
                            nStatus = (int)VaultStatusCode.ObjectNotFound;
                        }
                        else if (CheckPermissions(trTree, vLabel.SearchItemPath,
                                                  (int)VaultUserSecurityPermissionType.DestroyVersion,
                                                  vusr) == false)
                        {
                            nStatus = (int)VaultStatusCode.PermissionDenied;
                        }
                        else
                        {
                            // The status is preset to LabelNonexistant, so if ObjectOwnsObjVerID
                            // throws a VaultDbException, which the empty catch swallows, the label
                            // is reported as nonexistent.
                            nStatus = (int)VaultStatusCode.LabelNonexistant;
                            //Flag if the specified version exists
                            try
                            {
                                // The status returned by ObjectOwnsObjVerID is replaced by the
                                // bVersionFound flag.
                                bool bVersionFound = true;
                                nStatus = VaultSqlSCC.ObjectOwnsObjVerID(vsConn, trTree.RepID, trTree.RevID,
                                                                         sirtr.FSObject.ID, vLabel.ObjVerID, true, ref bVersionFound);
                                if (bVersionFound)
                                    nStatus = (int)VaultStatusCode.Ok;
                                else
                                    nStatus = (int)VaultStatusCode.LabelNonexistant;
                            }
                            catch (VaultDbException) { }
                            if (nStatus == (int)VaultStatusCode.Ok)
                            {
                                // The label is written inside its own transaction. The finally
                                // block commits on Ok and rolls back on any other status,
                                // including LabelNameExists.
                                if (vsConn.BeginTransaction() == true)
                                {
                                    long nResultCode = 0;
                                    long nOtherObjVerID = 0;
                                    string strOtherObjName = null;
                                    try
                                    {
                                        nStatus = VaultSqlSCC.AddLabel(vsConn, nRepID, nUserID, vLabel, out nResultCode, out nOtherObjVerID, out strOtherObjName);
                                        // On Ok, vLabel receives the result code. On
                                        // LabelNameExists, it receives the conflicting version ID
                                        // and object name so the caller can report the clash.
                                        if (nStatus == (int)VaultStatusCode.Ok)
                                            vLabel.SetLabelResult(nResultCode);
                                        else if (nStatus == (int)VaultStatusCode.LabelNameExists)
                                            vLabel.SetLabelResult(nOtherObjVerID, strOtherObjName);
                                    }
                                    catch (VaultDbException e)
                                    {
                                        // A database exception is turned into its status code,
                                        // which makes the finally block roll back.
                                        nStatus = e.StatusCode;
                                    }
                                    finally
                                    {
                                        if (nStatus == (int)VaultStatusCode.Ok)
                                        {
                                            if (vsConn.CommitTransaction() == false)
                                                nStatus = (int)VaultStatusCode.SqlCommitTransactionError;
                                        }
                                        else
                                        {
                                            vsConn.RollbackTransaction();
                                        }
                                    }
                                }
                                else
                                {
                                    nStatus = (int)VaultStatusCode.SqlBeginTransactionError;
                                }
                            }
                        }
                    }
                }
                vsConn.CloseConn();
            }

            return nStatus;
        }

        /// <summary>
        /// Follows the same access, tree, permission and lookup gates as AddLabel, but checks
        /// access for nUserID and deletes without an explicit transaction.
        /// </summary>
        public static int DeleteLabel(int nUserID, int nRepID, long nLabelID, string strItemPath)
        {
            VaultServiceSQL.VaultSqlConn vsConn = null;
            int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vsConn);
            if (nStatus == (int)VaultStatusCode.Ok)
            {
                VaultRepository trTree = null;
                nStatus = CheckUserRepositoryAccess(vsConn, nRepID, nUserID, false);
                if (nStatus == (int)VaultStatusCode.Ok)
                {
                    try
                    {
                        VaultServiceAPISystem.GetCurrentTree(vsConn, nRepID, ref trTree);
                    }
                    catch (VaultBuildTreeException e)
                    {
                        nStatus = e.StatusCode;
                    }
                    catch (VaultDbException e)
                    {
                        nStatus = e.StatusCode;
                    }
                }
                if (nStatus == (int)VaultStatusCode.Ok)
                {
                    //Create UserSecurityRights and LoadPermissions
                    VaultServiceSQL.VaultUserSecurityRights vusr = new VaultServiceSQL.VaultUserSecurityRights(nUserID, false);
                    nStatus = vusr.LoadPermissions(vsConn, trTree);
                    if (nStatus == (int)VaultStatusCode.Ok)
                    {
                        //SearchInVaultRepositoryTreeResult 
                        VaultFindFolderEntry sirtr = trTree.GetFFEObjectByPath(VaultServiceSQLSystem.MakeCheckedPath(strItemPath));
                        if (sirtr == null)
                        {
                            nStatus = (int)VaultStatusCode.ObjectNotFound;
                        }
                        else if (CheckPermissions(trTree, strItemPath,
                                                  (int)VaultUserSecurityPermissionType.DestroyVersion,
                                                  vusr) == false)
                        {
                            nStatus = (int)VaultStatusCode.PermissionDenied;
                        }
                        else
                        {
                            // The label is deleted for the object ID found in the tree, not for
                            // the path.
                            nStatus = VaultSqlSCC.DeleteLabel(vsConn, nRepID, nLabelID, sirtr.FSObject.ID);
                        }
                    }
                }
                vsConn.CloseConn();
            }
            return nStatus;
        }

        //This is a recursive function.
        //To call it from within VaultAPI, set the connection object null,
        //and populate the repTree and vusr objects.
        //To start and complete the search within VaultService, pass all arguments in.
        //deletedlist must be many seperate alist objects.
        //To populate the repTree and vusr objects, call GetCurrentTree, then LoadPermissions,
        //then pass in those objects.
        public static int ListDeletedObjects(VaultServiceSQL.VaultSqlConn conn, VaultRepository repTree,
            VaultUserSecurityRights vusr, int nRepID, int nUserID, string directoryPath, bool recursive,
            ref VaultDeletedObjectColl deletedlist)
        {
            // Gathers deleted objects for directoryPath by building whatever it is not given: the
            // connection, the tree and the security rights. Recursive calls pass all three along,
            // so they are built once. The path must name a folder.
            int nStatus = 0;

            //If the connection is null, create a connection
            bool bConn = false;
            // bConn records that the connection was opened here, so only the call that opened it
            // closes it. Recursive calls reuse it and leave it open.
            if (conn == null)
            {
                //Open the SQL connection
                nStatus = VaultServiceAPISystem.GetOpenSqlConn(out conn);
                if (nStatus == (int)VaultStatusCode.Ok)
                {
                    bConn = true;
                }
                else
                {
                    // Whatever code GetOpenSqlConn returned, a connection failure is reported as
                    // SqlException.
                    if (conn != null)
                    {
                        conn.CloseConn();
                    }
                    return (int)VaultStatusCode.SqlException;
                }
            }
            //If Repository is null, fill it by the directoryPath
            nStatus = CheckUserRepositoryAccess(conn, nRepID, nUserID, false);
            // The path is normalized only when the tree is loaded here. When repTree is supplied,
            // as in recursive calls, directoryPath is used as given.
            if (nStatus == (int)VaultStatusCode.Ok && repTree == null)
            {
                directoryPath = VaultServiceSQLSystem.MakeCheckedPath(directoryPath);
                try
                {
                    VaultServiceAPISystem.GetCurrentTree(conn, nRepID, ref repTree);
                }
                catch (VaultBuildTreeException e)
                {
                    nStatus = e.StatusCode;
                }
                catch (VaultDbException e)
                {
                    nStatus = e.StatusCode;
                }
                // A tree that is still null after loading is reported as InvalidRepositoryID,
                // replacing any exception status set above.
                if (repTree == null)
                {
                    nStatus = (int)VaultStatusCode.InvalidRepositoryID;
                }
            }
            //If UserSecurityRights are null, fill it based conneciton to DB
            if (nStatus == (int)VaultStatusCode.Ok && vusr == null && conn != null)
            {
                //Create UserSecurityRights and LoadPermissions
                vusr = new VaultUserSecurityRights(nUserID, true);
                // The rights built here are passed to every recursive call, so permissions are
                // loaded once per top-level call.
                nStatus = vusr.LoadPermissions(conn, repTree);
            }

            //Check permissions
            if (nStatus == (int)VaultStatusCode.Ok)
            {
                // A user ID of 1 bypasses the Read permission check.
                if (nUserID != 1 && CheckPermissions(repTree, directoryPath, (int)VaultUserSecurityPermissionType.Read, vusr) == false)
                {
                    nStatus = (int)VaultStatusCode.PermissionDenied;
                }
                else
                {
                    VaultFindFolderEntry sirtr = repTree.GetFFEObjectByPath(directoryPath);
                    if (sirtr == null)
                    {
                        nStatus = (int)VaultStatusCode.ObjectNotFound;
                    }
                    else if (sirtr.FSObject.Type != (int)VaultFileStoreObjectType.Folder)
                    {
                        nStatus = (int)VaultStatusCode.InvalidArguments;
                    }
                    else
                    {
                        try
                        {
                            // The SQL call adds the deleted objects of this folder into
                            // deletedlist.
                            VaultSqlSCC.ListDeletedObjects(conn, nRepID, sirtr.FSObject.ID, VaultServiceSQLSystem.MakeCheckedPath(directoryPath), ref deletedlist);
                        }
                        catch (VaultDbException e)
                        {
                            nStatus = e.StatusCode;
                        }
                    }

                    //If the call is recursive,recursively call the module over each sub-directory,
                    //and attach each to the deleted object collection
                    if (nStatus == (int)VaultStatusCode.Ok)
                    {
                        // Each subfolder gets a fresh collection that is added to deletedlist as
                        // one nested element. For example, a folder with subfolders b and c yields
                        // its own entries followed by two nested collections. The status codes of
                        // the recursive calls are not checked.
                        if (recursive && ((VaultFolder)sirtr.FSObject).FolderEntries != null)
                        {
                            foreach (VaultFSObject vo in ((VaultFolder)sirtr.FSObject).FolderEntries.Values)
                            {
                                if (vo != null && vo.Type == (int)VaultFileStoreObjectType.Folder)
                                {
                                    VaultDeletedObjectColl newlist = new VaultDeletedObjectColl();
                                    ListDeletedObjects(conn, repTree, vusr, nRepID, nUserID, VaultServiceSQLSystem.CombinePath(directoryPath, vo.Name), true, ref newlist);
                                    deletedlist.Add(newlist);
                                }
                            }
                        }
                    }
                }
            }
            // This closes only a connection this call opened, never one passed in by the caller.
            if (bConn)
            {
                conn.CloseConn();
            }
            return nStatus;
        }

        // Creates a new history query handle.
        public static int BeginHistoryFavoriteQuery(ref VaultHistoryFavorite vhFav, int nUserID,
                                                    int nRowLimit, ref int nRowsRetrieved,
                                                    ref VaultIntHistoryQuery vihq)
        {
            // The out-style values are reset first, so vihq stays null and nRowsRetrieved stays 0
            // on any failure.
            nRowsRetrieved = 0;
            vihq = null;
            int nStatus = (int)VaultStatusCode.Failure;
            try
            {
                // vhFav is reloaded by its ID, replacing the caller's copy with the stored
                // favourite before its query is used.
                GetHistoryFavoriteItem(vhFav.ID, ref vhFav);
                // A query on a non-folder is forced to be non-recursive and has its substring
                // filter cleared.
                if (vhFav.QueryRequest.IsFolder == false)
                {
                    vhFav.QueryRequest.Recursive = false;
                    vhFav.QueryRequest.Substrings = null;
                }
                if (vhFav != null)
                {
                    // The query itself is run by BeginHistoryQuery, which sets vihq and
                    // nRowsRetrieved.
                    nStatus = BeginHistoryQuery(nUserID, nRowLimit, vhFav.QueryRequest,
                                                    ref nRowsRetrieved, ref vihq);
                }

            }
            catch
            {
                // Any exception, from loading the favourite or from starting the query, is
                // reported as Failure.
                nStatus = (int)VaultStatusCode.Failure;
            }
            return nStatus;
        }

        #endregion
    }
}
