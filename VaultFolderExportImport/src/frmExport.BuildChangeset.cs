/*
 * Turns one Vault transaction's history items into a ChangeSet_Transaction of import/export
 * change-set items, adding zero or more items for each history item that passes the inclusion
 * tests. For each item it first decides whether the item belongs to the export from the export ID
 * set, the indirect-export ID sets, the branched-object table and the special-operation table. It
 * then switches on the request type, finds the item's delta summary entry and its object in the
 * export repository tree, and converts paths through the PathConverter. From these it builds the
 * matching ChangeSetItem. Along the way it updates form-level state that later items and later
 * calls read: main-folder flags, the indirect-export ID table, the special-operation table and the
 * per-object version lists. Missing tree or history data raises VaultFolderExportImportException,
 * and any exception from the loop is logged together with the partial transaction and then
 * rethrown.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.Reflection;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientUILib;

namespace VaultFolderExportImport
{
    public partial class frmExport : FormShiftQuery
    {
        /// <summary>
        /// Returns the filled ChangeSet_Transaction for tx. The delta object path is passed both
        /// bare and with a trailing slash. The slashed form is the search text in every prefix
        /// Replace below, where it is swapped for _strMainFolderObjPathWithSlash.
        /// hdObjectIDsToExport is read here for inclusion and is also handed to AddSubItemsForMove,
        /// the FoundMatching helpers and CreateAddChangeSetItemsFromTreeObject. summary supplies
        /// the per-ID delta summary items and the repository delta that the fallbacks search.
        /// </summary>
        private ChangeSet_Transaction BuildChangesetForTransaction (
            string strCalleePrefix, string strDeltaObjPath,
            string strDeltaObjPathWithSlash,
            HybridDictionary hdObjectIDsToExport,
            VaultFolderExportTxInfo tx,
            VaultTxDetail txDetail,
            VaultRepositoryDeltaSummary summary,
            PathConverter pc)
        {
            // vbTrue and vbFalse are the literals true and false under a name; every flag
            // assignment below uses them.
            bool vbTrue = true;
            bool vbFalse = false;

            // cst starts as null so the catch block can still pass it to GetTransactionAsString if
            // the constructor itself throws.
            ChangeSet_Transaction cst = null;

            // The working variables are declared once, outside the loop, and shared by every
            // switch case. Only the object, index, list and summary-item references are reset at
            // the top of each included item. The path strings therefore keep the previous item's
            // values until the current case assigns them.
            string strDestFolderPath = null;
            string strRepositoryPath = null;
            string destRp = null;
            string strFolderName = null;
            string strMisc1 = null;
            string strMisc2 = null;
            string strMisc3 = null;

            // Positions in vthi.HistoryItems returned by FindVaultHistoryType, where -1 means no
            // entry of the requested type was found. The per-item reset sets both to -1.
            int iShareBranchIndex = 0;
            int iMoveOriginIndex = -1;
            ArrayList vhis = null;
            SortedList sorted_objs = null;
            ChangeSetItem change_set = null;
            VaultClientTreeObject vcto = null;
            VaultClientTreeObject vctoDest = null;
            VaultClientFile vcfile = null;
            VaultClientFolder vfolder = null;
            // Per-item inclusion flags computed before the switch. The item-ID flag decides
            // whether the item is processed at all. The other-ID flag records whether vthi.OtherID
            // is in the export set. The branched flag marks an object branched by this same
            // transaction. The parent-share flag starts from item-ID membership and is widened for
            // request type 21.
            bool bObjectIDsToExportContainsItemId = false;
            bool bObjectBranchedInTx = false;
            bool bIsItemParentAnonymousShare = false;
            bool bObjectIDsToExportContainsOtherId = false;
            VaultRepositoryDeltaSummaryItem siItem = null;

            try
            {
                // Each call builds one transaction, stamped with the transaction's ID, user, begin
                // and end times and the detail comment. Items are appended in history order, with
                // one exception: branch-share and folder-expansion cases add their own items
                // directly to cst before the current item would be added.
                cst = new ChangeSet_Transaction (
                    tx.TxID,
                    tx.UserID,
                    tx.TxBegin,
                    tx.TxEnd,
                    txDetail.Comment);
                // Records the login for this transaction's user ID under that ID, so a user who
                // appears in several transactions is written again with each one.
                _hdTxLblUsers[tx.UserID] = txDetail.UserLogin;

                VaultTxDetailHistoryItem[] vthis = txDetail.Items;
                // History items are handled strictly in the server's order. The order matters in
                // two places: the pin case inspects the last item already added to cst, and the
                // branch-share case adds its delete ahead of the add.
                foreach (VaultTxDetailHistoryItem vthi in vthis)
                {
                    // Reset for every item because only request types 20, 21 and 11 whose object
                    // was branched in this same transaction set it again.
                    bObjectBranchedInTx = vbFalse;
                    // Key for this history item in _hdSpecialTxOperations, built as transaction
                    // ID, colon, item number; for example TxID 1500 and TxItem 3 give "1500:3".
                    // The key marks items already handled through a move or a folder expansion, so
                    // a later call for the same transaction can skip or leave them alone.
                    string transaction_item = tx.TxID.ToString () + ":" + vthi.TxItem.ToString ();
                    // Request type 12 (move) is not tested against the ID sets here. Its inclusion
                    // comes only from the special-operation table, and the move case does its own
                    // export checks.
                    if (vthi.RequestType != 12)
                    {
                        // OtherID membership is kept separately; the snapshot, copy-branch and
                        // branch-share cases read it later to choose between their two branches.
                        bObjectIDsToExportContainsOtherId = hdObjectIDsToExport.Contains (vthi.OtherID);
                        // Both flags start from the item ID's membership in the export set. The
                        // second flag can only grow afterward, and only for request type 21.
                        bObjectIDsToExportContainsItemId = bIsItemParentAnonymousShare = hdObjectIDsToExport.Contains (vthi.ID);
                        // For request type 21 the parent-share flag is widened to the all-indirect
                        // and next-indirect ID sets. Each set is consulted only if it is non-null
                        // and only while the flag is still false. The item is also included when
                        // its OtherID is exported even though its own ID is not.
                        if (vthi.RequestType == 21)
                        {
                            if (_hdAllIndirectExportedObjectIDs != null)
                            {
                                if (!bIsItemParentAnonymousShare)
                                {
                                    bIsItemParentAnonymousShare = _hdAllIndirectExportedObjectIDs.Contains (vthi.ID);
                                }
                            }

                            if (_hdNextIndirectExportedObjectIDs != null)
                            {
                                if (!bIsItemParentAnonymousShare)
                                {
                                    bIsItemParentAnonymousShare = _hdNextIndirectExportedObjectIDs.Contains (vthi.ID);
                                }
                            }
                            if (!bObjectIDsToExportContainsItemId)
                            {
                                bObjectIDsToExportContainsItemId = bObjectIDsToExportContainsOtherId;
                            }
                        }

                        // Request types 20, 21 and 11 are forced into the export when
                        // _hdBranchedObjIDsTxIDs maps the item ID to this transaction's ID. For
                        // example, an entry 77→1500 includes object 77 in transaction 1500 and
                        // sets the branched flag. In transaction 1600 the same entry changes
                        // nothing.
                        if ((vthi.RequestType == 20 || vthi.RequestType == 21 || vthi.RequestType == 11)
                            && _hdBranchedObjIDsTxIDs.Contains (vthi.ID))
                        {
                            // The table's values must be boxed long values, because unboxing to
                            // long throws InvalidCastException for any other boxed type.
                            if ((long)_hdBranchedObjIDsTxIDs[vthi.ID] == tx.TxID)
                            {
                                bObjectIDsToExportContainsItemId = bObjectBranchedInTx = vbTrue;
                            }
                        }
                    }
                    else
                    {
                        // A move is included only while its transaction-item key is absent from
                        // _hdSpecialTxOperations. The move case adds that key when it emits a Move
                        // item, so the same move is not emitted twice across calls.
                        bObjectIDsToExportContainsItemId = !_hdSpecialTxOperations.Contains (transaction_item);
                    }

                    // Items that fail every inclusion test are skipped without touching the shared
                    // flags or cst.
                    if (!bObjectIDsToExportContainsItemId)
                    {
                        continue;
                    }

                    // Per-item reset. change_set must start as null so that cases which emit
                    // nothing add nothing after the switch. siItem must start as null because the
                    // branch-share search loop only assigns it on a match and tests for null
                    // afterward.
                    vcto = null;
                    vctoDest = null;
                    vfolder = null;
                    vcfile = null;
                    change_set = null;
                    iShareBranchIndex = iMoveOriginIndex = -1;
                    sorted_objs = null;
                    siItem = null;

                    // Every delta summary item recorded for this object ID; most cases pass the
                    // list to PickDeltaSummaryItem to find the entry for this history item.
                    vhis = summary.GetSummaryItems (vthi.ID);
                    SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                        strCalleePrefix + " RequestType = " + vthi.RequestType.ToString ());

                    // Request types without a case fall through with change_set still null, so
                    // they add nothing to cst.
                    switch (vthi.RequestType)
                    {
                    case 1: // checkin

                        // A checkin that cannot be matched to a delta summary item for the item's
                        // path and new ObjVerID aborts the whole transaction with a
                        // VaultFolderExportImportException.
                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            5,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The checkin for " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        strDestFolderPath = siItem.ObjPath;

                        // The object path is first converted with PostTxObjectPath and looked up
                        // in the export tree. The result is cast to VaultClientFile, so a match
                        // that is not a file throws InvalidCastException rather than yielding
                        // null.
                        vcfile = (VaultClientFile)_vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                            pc.PostTxObjectPath (strDestFolderPath));

                        if (vcfile == null)
                        {
                            // Fallback lookup that swaps the delta folder's object-path prefix for
                            // the main folder's prefix. For example, with "$/12/40/" as the delta
                            // prefix and "$/12/55/" as the main one, "$/12/40/77" becomes
                            // "$/12/55/77". String.Replace swaps every occurrence, not just the
                            // leading one.
                            strDestFolderPath = siItem.ObjPath.Replace (
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcfile = (VaultClientFile)_vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                                strDestFolderPath);
                        }

                        // When the file is still in the export tree, its length, CRC and EOL
                        // setting come from the tree object. Otherwise they must come from the
                        // repository delta.
                        if (vcfile != null)
                        {
                            // The repository path is the file's current FullPath converted with
                            // PreTxItemPath. The folder name passed on is the file's own object
                            // path, and only its folder part goes to the indirect-parent check.
                            strRepositoryPath = pc.PreTxItemPath (vcfile.FullPath);

                            strFolderName = strDestFolderPath;
                            CheckObjPathForIndirectParentObjectIDs (
                                RepositoryPath.GetFolder (strFolderName));

                            // The second argument is the ObjVerID of the summary item's parent
                            // delta node, so the matched summary item must have a parent. The
                            // remaining arguments carry the history item's versions followed by
                            // the tree file's length, CRC and EOL.
                            change_set = new ChangeSetItem_Modified_ImpExp (
                                    vthi.TxItem,
                                    siItem.Parent.DeltaNode.ObjVerID,
                                    vthi.ModDate,
                                    vthi.Comment,
                                    null,
                                    vthi.ID,
                                    vthi.Version,
                                    vthi.ObjVerID,
                                    vthi.OtherVersion,
                                    vthi.OtherObjVerID,
                                    vcfile.FileLength,
                                    vcfile.FileCRC,
                                    0,
                                    0,
                                    0,
                                    0,
                                    null,
                                    strRepositoryPath,
                                    strFolderName,
                                    vbFalse,
                                    vcfile.EOL);

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + strCalleePrefix +
                                " RequestType Checkin: Parent ObjVerID = " + siItem.Parent.DeltaNode.ObjVerID.ToString () +
                                ", ModDate = " + vthi.ModDate?.ToString () +
                                ", ID = " + vthi.ID.ToString () + ", Version = " + vthi.Version.ToString () +
                                ", ObjVerID = " + vthi.ObjVerID.ToString () +
                                ", Version = " + vthi.OtherVersion.ToString () + ", ObjVerID = " + vthi.OtherObjVerID.ToString () +
                                ", FileLength = " + vcfile.FileLength.ToString () +
                                ", Path = " + strRepositoryPath +
                                ", EOL = " + vcfile.EOL.ToString ());

                        }
                        else
                        {
                            // Fallback when the file is not in the export tree: it searches the
                            // summary's repository delta by the summary item's object path, which
                            // also returns the repository path through the out parameter.
                            VaultFileDelta vfdelta = null;

                            strDestFolderPath = siItem.ObjPath;
                            VaultFSObjectDelta objdelta = summary.RepositoryDelta.FindDeltaItemByObjPath (
                                siItem.ObjPath, out strRepositoryPath);
                            // The delta node is used only when its ObjVerID equals the history
                            // item's OtherObjVerID and its Change value is 1. Only then is the
                            // repository path converted and a second summary item looked up by the
                            // new ObjVerID.
                            if (objdelta != null && objdelta.ObjVerID == vthi.OtherObjVerID
                                && objdelta.Change == 1)
                            {
                                strRepositoryPath = pc.PreTxItemPath (strRepositoryPath);
                                VaultRepositoryDeltaSummaryItem item = PickDeltaSummaryItem (
                                    vhis, vthi.ObjVerID,
                                    2,
                                    2);
                                // That second summary item's delta node is cast to VaultFileDelta
                                // to supply length, CRC and EOL. If any step finds nothing,
                                // vfdelta stays null.
                                if (item != null)
                                {
                                    vfdelta = (VaultFileDelta)item.DeltaNode;
                                }
                            }

                            strFolderName = strDestFolderPath;
                            // The indirect-parent check runs on the file's folder before the null
                            // test, so its effect on shared state is applied even when the method
                            // then throws.
                            CheckObjPathForIndirectParentObjectIDs (RepositoryPath.GetFolder (strFolderName));

                            if (vfdelta == null)
                            {
                                // This is the same error as the first lookup failure: neither the
                                // export tree nor the repository delta yields file data for the
                                // checkin.
                                throw new VaultFolderExportImportException (
                                    "The checkin for " + vthi.Name +
                                    " was not found in the tree.",
                                    1206);
                            }

                            // Same layout as the tree-based Modified item, but length, CRC and EOL
                            // come from the delta node, and the repository path is the converted
                            // out value from the delta search.
                            change_set = new ChangeSetItem_Modified_ImpExp (
                                    vthi.TxItem,
                                    siItem.Parent.DeltaNode.ObjVerID,
                                    vthi.ModDate,
                                    vthi.Comment,
                                    null,
                                    vthi.ID,
                                    vthi.Version,
                                    vthi.ObjVerID,
                                    vthi.OtherVersion,
                                    vthi.OtherObjVerID,
                                    vfdelta.FileLength,
                                    vfdelta.FileCRC,
                                    0,
                                    0,
                                    0,
                                    0,
                                    null,
                                    strRepositoryPath,
                                    strFolderName,
                                    vbFalse,
                                    vfdelta.EOL);

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + strCalleePrefix +
                                " RequestType Checkin: Parent ObjVerID = " + siItem.Parent.DeltaNode.ObjVerID.ToString () +
                                ", ModDate = " + vthi.ModDate?.ToString () +
                                ", ID = " + vthi.ID.ToString () + ", Version = " + vthi.Version.ToString () +
                                ", ObjVerID = " + vthi.ObjVerID.ToString () +
                                ", Version = " + vthi.OtherVersion.ToString () + ", ObjVerID = " + vthi.OtherObjVerID.ToString () +
                                ", FileLength = " + vfdelta.FileLength.ToString () +
                                ", Path = " + strRepositoryPath +
                                ", EOL = " + vfdelta.EOL.ToString ());

                        }
                        break;

                    case 3: // addfile

                        // An added file must match a summary item for its path and new ObjVerID.
                        // The delta node of that item is later cast to VaultFileDelta, so a match
                        // that is not a file throws there.
                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            2,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The addfile for " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        // A history entry of type 10 must exist for an added file. Only its
                        // presence is checked; the index itself is not read again in this case.
                        iShareBranchIndex = FindVaultHistoryType (
                            vthi, (byte)10);
                        if (iShareBranchIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the addfile " + vthi.Name +
                                " was not found in the information from the server.",
                                1301);
                        }

                        VaultFileDelta fdelta = (VaultFileDelta)siItem.DeltaNode;

                        // Paths for an added file come straight from the summary item, converted
                        // with PreTxItemPath and PreTxObjectPath. The indirect-parent check is run
                        // on the folder part of the object path.
                        strRepositoryPath = pc.PreTxItemPath (siItem.Path);
                        strFolderName = pc.PreTxObjectPath (siItem.ObjPath);
                        CheckObjPathForIndirectParentObjectIDs (
                            RepositoryPath.GetFolder (strFolderName));
                        // The ID, version, ObjVerID, length and CRC all come from the file delta,
                        // not from the history item. Only the item number, date and comment come
                        // from vthi.
                        change_set = new ChangeSetItem_AddFile_ImpExp (
                            vthi.TxItem,
                            vthi.ModDate,
                            fdelta.ID,
                            fdelta.Version,
                            fdelta.ObjVerID,
                            fdelta.FileLength,
                            fdelta.FileCRC,
                            vthi.Comment,
                            null,
                            strRepositoryPath,
                            strFolderName);

                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                            strCalleePrefix + " RequestType AddFile: ModDate = " + vthi.ModDate?.ToString () +
                            ", ID = " + fdelta.ID.ToString () + ", Version = " + fdelta.Version.ToString () +
                            ", ObjVerID = " + fdelta.ObjVerID.ToString () +
                            ", FileLength = " + fdelta.FileLength.ToString () + ", FileCRC = " + fdelta.FileCRC.ToString () +
                            ", Path = " + siItem.Path);

                        break;

                    case 5: // addfolder

                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            2,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The addfolder for " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }
                        // Adding the export repository's root folder yields no change-set item;
                        // change_set stays null for it.
                        if (siItem.DeltaNode.ID != _vcrExportRepository.Root.ID)
                        {
                            // A folder with a parent in the summary needs a type-10 history entry,
                            // and its repository path is rebuilt from where that parent now sits
                            // in the export tree. A folder without a parent keeps the summary
                            // item's path unchanged.
                            if (siItem.Parent != null)
                            {
                                iShareBranchIndex = FindVaultHistoryType (
                                    vthi, (byte)10);
                                if (iShareBranchIndex == -1)
                                {
                                    throw new VaultFolderExportImportException (
                                        "The history for the addfolder " + vthi.Name +
                                        " was not found in the information from the server.",
                                        1301);
                                }

                                // The parent's object path is first converted with
                                // PreTxObjectPath, then with PostTxObjectPath for the tree lookup.
                                // If that fails, the fallback swaps the delta prefix for the
                                // main-folder prefix in the parent's summary path.
                                strFolderName = RepositoryPath.GetFolder (
                                    pc.PreTxObjectPath (siItem.ObjPath));
                                vfolder = (VaultClientFolder)_vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                                    pc.PostTxObjectPath (strFolderName));
                                if (vfolder == null)
                                {
                                    strFolderName = siItem.Parent.ObjPath.Replace (
                                        strDeltaObjPathWithSlash,
                                        _strMainFolderObjPathWithSlash);
                                    vfolder = (VaultClientFolder)_vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                                        strFolderName);
                                }

                                // The new folder's path is the found parent's FullPath, converted
                                // with PreTxItemPath, plus the leaf name from the summary path.
                                // vfolder must therefore have been found by one of the two
                                // lookups.
                                strRepositoryPath = RepositoryPath.Combine (
                                        pc.PreTxItemPath (vfolder.FullPath),
                                        RepositoryPath.GetFile (siItem.Path));
                            }
                            else
                            {
                                strRepositoryPath = siItem.Path;
                            }

                            // For a folder, the indirect-parent check takes the folder's own
                            // converted object path, not its parent's.
                            strFolderName = pc.PreTxObjectPath (siItem.ObjPath);
                            CheckObjPathForIndirectParentObjectIDs (strFolderName);

                            // The folder's ID comes from the summary delta node; the history item
                            // supplies only the item number, date and comment.
                            change_set = new ChangeSetItem_CreateFolder_ImpExp (
                                    vthi.TxItem,
                                    vthi.ModDate,
                                    siItem.DeltaNode.ID,
                                    vthi.Comment,
                                    null,
                                    strRepositoryPath,
                                    strFolderName);

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                " RequestType AddFolder: ModDate = " + vthi.ModDate?.ToString () +
                                ", ID = " + siItem.DeltaNode.ID.ToString () + ", Path = " + siItem.Path);
                        }
                        break;

                    case 6: // share

                        // The flag only accumulates: once any share, delete, snapshot, move, pin,
                        // unpin, rename, undelete or copy branch touches the main folder, it stays
                        // set.
                        _bMainFolderHadNonRootOperation |=
                                (vthi.ID == _vcfMainFolder.ID);
                        // A share on the main folder switches later import to subfolder-only mode,
                        // and so does any earlier main-folder operation. In the indirect-folder
                        // pass, sharing an object that the client's tree cache lists as a share
                        // does the same. Both of these flags are form fields kept across items.
                        if (_bMainFolderHadNonRootOperation
                            || (_esCurrentState == ExportState.ProcessIndirectFolderTransaction
                                && _gci.ClientInstance.TreeCache.Repository.Shares.Contains (vthi.ID)))
                        {
                            _bTryImportDirectToFolder = vbFalse;
                            _bImportOnlyToSubFolder = vbTrue;
                        }

                        // Check dest (the share)
                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.HistoryItems[0].Misc2,
                            2,
                            PinStatus.DontCare,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        // The summary entry for the share's destination path only has to exist; it
                        // is not read further. The destination path comes from
                        // HistoryItems[0].Misc2, so the history item must carry at least one
                        // entry.
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The dest share for " + vthi.HistoryItems[0].Misc2 +
                                " was not found in the tree.",
                                1206);
                        }

                        // Check source
                        strRepositoryPath = vthi.HistoryItems[0].Misc1;
                        // The share source is found by its repository path, Misc1 of the first
                        // history entry. Its object path becomes destRp.
                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursive (strRepositoryPath);
                        if (vcto == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The source share for " + vthi.HistoryItems[0].Misc1 +
                                " was not found in the tree.",
                                1206);
                        }
                        destRp = vcto.ObjFullPath;
                        // For a shared file the indirect-parent check uses the folder holding it;
                        // for a shared folder it uses the folder itself.
                        CheckObjPathForIndirectParentObjectIDs (
                            vcto is VaultClientFile
                            ? ((VaultClientTreeObject)vcto.Parent).ObjFullPath
                            : vcto.ObjFullPath);

                        // Check dest (the share's parent folder)
                        strFolderName = RepositoryPath.GetFolder (vthi.HistoryItems[0].Misc2);
                        // The share's parent folder is looked up by the folder part of Misc2. Its
                        // object path is the destination folder path given to the Share item.
                        vctoDest = _vcrExportRepository.Root.FindTreeObjectRecursive (strFolderName);
                        strDestFolderPath = vctoDest.ObjFullPath;
                        CheckObjPathForIndirectParentObjectIDs (strDestFolderPath);

                        // When the source or the share's parent is the root folder,
                        // the entire export is indirect.
                        if (string.Compare (_strOrigExportFolderPath, "$") != 0)
                        {
                            // This applies only when the export did not start at "$". If the
                            // source's folder or the share's parent is "$", the main folder's ID
                            // is entered in _hdAllIndirectExportedObjectIDs, keyed and valued by
                            // itself.
                            if (string.Compare (RepositoryPath.GetFolder(strRepositoryPath), "$") == 0
                                || string.Compare (strFolderName, "$") == 0)
                            {
                                _hdAllIndirectExportedObjectIDs[_vcfMainFolder.ID] = _vcfMainFolder.ID;
                            }
                        }

                        // The Share item carries the source repository path and the source object
                        // path, then the destination parent's repository and object paths.
                        change_set = new ChangeSetItem_Share_ImpExp (
                            vthi.TxItem,
                            vthi.ModDate,
                            vthi.ID,
                            vthi.Comment,
                            null,
                            strRepositoryPath,
                            destRp,
                            strFolderName,
                            strDestFolderPath);

                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " RequestType Share: ID = " + vthi.ID.ToString () + ", Misc1 = " + vthi.HistoryItems[0].Misc1 +
                            ", RepositoryPath = " + RepositoryPath.GetFolder (vthi.HistoryItems[0].Misc2));

                        break;

                    case 9: // delete

                        // Deleting the main folder itself marks a main-folder operation. Deleting
                        // an item whose OtherID is the main folder marks a deleted sub-item, but
                        // only when the main folder is not the repository root. The rename case
                        // reads that second flag later.
                        _bMainFolderHadNonRootOperation |=
                            (vthi.ID == _vcfMainFolder.ID);
                        _bMainFolderSubItemDeleted |= (vthi.OtherID == _vcfMainFolder.ID
                            && !(_vcfMainFolder.ID == _vcrExportRepository.Root.ID));

                        // A deletion is matched without regard to pin status. The parent of the
                        // matched summary item is required later, both for the tree lookup and for
                        // the parent version fields.
                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            1,
                            PinStatus.DontCare,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The deletion for " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        // The deleted item's parent is located in the export tree by its object
                        // path. The repository path is then that parent's current FullPath plus
                        // the leaf name from the summary path.
                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                            siItem.Parent.ObjPath);
                        strRepositoryPath = RepositoryPath.Combine (vcto.FullPath, RepositoryPath.GetFile (siItem.Path));
                        strFolderName = siItem.ObjPath;
                        // Files are checked through their parent's object path and folders through
                        // their own, the same split the other cases use.
                        CheckObjPathForIndirectParentObjectIDs (
                            siItem.DeltaNode is VaultFileDelta
                            ? siItem.Parent.ObjPath
                            : siItem.ObjPath);

                        // The second argument is 2 for a file delta and 1 for anything else.
                        // Version and pin data come from the deleted delta node, and the last
                        // three values identify the parent node's ID, version and ObjVerID.
                        change_set = new ChangeSetItem_Delete_ImpExp (
                            vthi.TxItem,
                            (siItem.DeltaNode is VaultFileDelta
                                ? (ushort)2
                                : (ushort)1),
                            vthi.ModDate,
                            siItem.DeltaNode.ID,
                            vthi.Comment,
                            null,
                            strRepositoryPath,
                            strFolderName,
                            siItem.DeltaNode.Version,
                            siItem.DeltaNode.ObjVerID,
                            siItem.DeltaNode.PinFromObjVerID,
                            siItem.Parent.DeltaNode.ID,
                            siItem.Parent.DeltaNode.Version,
                            siItem.Parent.DeltaNode.ObjVerID);
                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " Delete: ModDate = " + vthi.ModDate.ToString () +
                            ", ID = " + siItem.DeltaNode.ID.ToString () + ", Path = " + siItem.Path +
                            ", Version = " + siItem.DeltaNode.Version.ToString () +
                            ", ObjVerID = " + siItem.DeltaNode.ObjVerID.ToString () +
                            ", PinFromObjVerID = " + siItem.DeltaNode.PinFromObjVerID.ToString () +
                            ", ParentID = " + siItem.Parent.DeltaNode.ID.ToString () +
                            ", Parent Version = " + siItem.Parent.DeltaNode.Version.ToString () +
                            ", Parent ObjVerID = " + siItem.Parent.DeltaNode.ObjVerID.ToString ());
                        break;

                    case 11: // snapshot

                        // For a snapshot the main-folder test uses OtherID rather than ID.
                        _bMainFolderHadNonRootOperation |=
                            (vthi.OtherID == _vcfMainFolder.ID);

                        // The snapshot's history must contain an entry of type 201. Its Misc1 and
                        // Misc2 paths locate the source and destination, and its ID becomes the
                        // snapshot's ID.
                        iShareBranchIndex = FindVaultHistoryType (vthi, (byte)201);
                        if (iShareBranchIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the snapshot " + vthi.Name +
                                " was not found in the information from the server.",
                                1301);
                        }

                        // The destination must already exist in the export tree under Misc2;
                        // otherwise the whole transaction fails.
                        vctoDest = _vcrExportRepository.Root.FindTreeObjectRecursive (vthi.HistoryItems[iShareBranchIndex].Misc2);
                        if (vctoDest == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The dest snapshot for " + vthi.HistoryItems[iShareBranchIndex].Misc2 +
                                " was not found in the tree.",
                                1206);
                        }
                        // If the OtherID is exported and this is the direct transaction pass, a
                        // full Snapshot item is built from source and destination. Otherwise the
                        // destination is re-created as plain additions.
                        if (bObjectIDsToExportContainsOtherId && _esCurrentState == ExportState.ProcessTransaction)
                        {
                            vcto = _vcrExportRepository.Root.FindTreeObjectRecursive (vthi.HistoryItems[iShareBranchIndex].Misc1);
                            if (vcto == null)
                            {
                                throw new VaultFolderExportImportException (
                                    "The source snapshot for " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                    " was not found in the tree.",
                                    1206);
                            }

                            strRepositoryPath = vthi.HistoryItems[iShareBranchIndex].Misc1;
                            destRp = vcto.ObjFullPath;
                            strMisc2 = vthi.HistoryItems[iShareBranchIndex].Misc2;
                            strFolderName = vctoDest.ObjFullPath;
                            // For a file, both indirect-parent checks use the parent folders of
                            // source and destination; for a folder, they use the folders
                            // themselves.
                            if (vcto is VaultClientFile)
                            {
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)vcto.Parent).ObjFullPath);
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)vctoDest.Parent).ObjFullPath);
                            }
                            else
                            {
                                CheckObjPathForIndirectParentObjectIDs (vcto.ObjFullPath);
                                CheckObjPathForIndirectParentObjectIDs (vctoDest.ObjFullPath);
                            }

                            // This is the same root rule as for shares: outside a "$" export, a
                            // snapshot whose destination parent is "$" marks the main folder as
                            // indirectly exported.
                            if (string.Compare (_strOrigExportFolderPath, "$") != 0)
                            {
                                if (string.Compare (RepositoryPath.GetFolder (strMisc2), "$") == 0)
                                {
                                    _hdAllIndirectExportedObjectIDs[_vcfMainFolder.ID] = _vcfMainFolder.ID;
                                }
                            }

                            // The destination side takes -1000 followed by the destination's
                            // current version and ObjVerID. The base side takes the source
                            // object's ID, version and ObjVerID.
                            ChangeSetItem_Snapshot_ImpExp snapshot = new ChangeSetItem_Snapshot_ImpExp (
                                vthi.TxItem,
                                vthi.ModDate,
                                vthi.HistoryItems[iShareBranchIndex].ID,
                                vthi.Comment,
                                null,
                                strRepositoryPath,
                                destRp,
                                strMisc2,
                                strFolderName,
                                -1000,
                                vctoDest.Version,
                                vctoDest.ObjVerID,
                                vcto.ID,
                                vcto.Version,
                                vcto.ObjVerID,
                                vbFalse);

                            // History entries of type 202 are used, together with the destination
                            // tree object, to fill the snapshot's path-to-object-ID collection.
                            FillPathAndObjIDNameValueCollection (vthi, 202, vctoDest, snapshot.PathsAndObjIDs);

                            change_set = snapshot;

                            // _hdObjectOriginalTxIDs maps a base object ID to a SortedList of
                            // versions, each with the value 0L. A new list is seeded with
                            // long.MaxValue as its last key. For example, a first snapshot of
                            // object 77 at base version 4 leaves {4:0, MaxValue:0}.
                            sorted_objs = (SortedList)_hdObjectOriginalTxIDs[snapshot.BaseObjID];
                            if (sorted_objs == null)
                            {
                                _hdObjectOriginalTxIDs[snapshot.BaseObjID] = sorted_objs = new SortedList ();
                                sorted_objs.Add (long.MaxValue, 0L);
                            }
                            // SortedList.Add throws ArgumentException on a duplicate key, so a
                            // version already recorded for the object is not added again.
                            if (!sorted_objs.Contains (snapshot.BaseVersion))
                            {
                                sorted_objs.Add (snapshot.BaseVersion, 0L);
                            }
                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                strCalleePrefix + " RequestType Snapshot_ImpExp: ModDate = " + vthi.ModDate.ToString () +
                                ", Misc1 = " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                ", Misc2 = " + vthi.HistoryItems[iShareBranchIndex].Misc2 +
                                ", Version = " + vcto.Version.ToString () +
                                ", ObjVerID = " + vcto.ObjVerID.ToString ());
                        }
                        else
                        {
                            // Fallback branch: the destination alone is reproduced, with Misc2 as
                            // its repository path and the destination's object path as the folder
                            // name.
                            strRepositoryPath = vthi.HistoryItems[iShareBranchIndex].Misc2;
                            strFolderName = vctoDest.ObjFullPath;
                            if (vctoDest is VaultClientFile)
                            {
                                VaultClientFile vclient_file = (VaultClientFile)vctoDest;
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)((VaultClientTreeObject)vclient_file).Parent).ObjFullPath);

                                // A snapshot of a file becomes a plain AddFile using the
                                // destination file's current ID, version, ObjVerID, length and
                                // CRC.
                                change_set = new ChangeSetItem_AddFile_ImpExp (
                                        vthi.TxItem,
                                        vthi.ModDate,
                                        vclient_file.ID,
                                        vclient_file.Version,
                                        vclient_file.ObjVerID,
                                        vclient_file.FileLength,
                                        vclient_file.FileCRC,
                                        vthi.Comment,
                                        null,
                                        strRepositoryPath,
                                        strFolderName);
                                SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                    VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                    " RequestType SnapShot AddFile_ImpExp: ModDate = " +
                                    vthi.ModDate.ToString () + ", ID = " + vclient_file.ID.ToString () +
                                    ", Version = " + vclient_file.Version.ToString () +
                                    ", ObjVerID = " + vclient_file.ObjVerID.ToString () +
                                    ", FileLength = " + vclient_file.FileLength.ToString () +
                                    ", FileCRC = " + vclient_file.FileCRC.ToString () +
                                    ", Misc2 = " + vthi.HistoryItems[iShareBranchIndex].Misc2);
                            }
                            else
                            {
                                CheckObjPathForIndirectParentObjectIDs (strFolderName);
                                // A folder is expanded only once per transaction item. Expansion
                                // runs in the direct pass for an object that was not branched in
                                // this transaction, or whose parent-share flag is set. It also
                                // runs whenever this is the indirect-folder pass.
                                if (!_hdSpecialTxOperations.Contains (transaction_item))
                                {
                                    if ((_esCurrentState == ExportState.ProcessTransaction
                                            && (!bObjectBranchedInTx || bIsItemParentAnonymousShare))
                                        || _esCurrentState == ExportState.ProcessIndirectFolderTransaction)
                                    {
                                        // The key is stored before the expansion. The helper is
                                        // handed cst itself along with the containing repository
                                        // and object folders.
                                        _hdSpecialTxOperations[transaction_item] = vbTrue;
                                        CreateAddChangeSetItemsFromTreeObject (
                                            bObjectBranchedInTx,
                                            cst,
                                            vthi,
                                            RepositoryPath.GetFolder (strRepositoryPath),
                                            RepositoryPath.GetFolder (strFolderName),
                                            (VaultClientFolder)vctoDest,
                                            hdObjectIDsToExport);
                                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                            " RequestType SnapShot folder that will hold snapshot RepositoryPath: " +
                                            RepositoryPath.GetFolder (vthi.HistoryItems[iShareBranchIndex].Misc2));
                                    }
                                }
                                // The folder case clears change_set so the shared add after the
                                // switch adds nothing for this item.
                                change_set = null;
                            }
                        }

                        break;

                    case 12: // move

                        // A move needs both a type-120 and a type-130 history entry; either one
                        // missing aborts the transaction.
                        iShareBranchIndex = FindVaultHistoryType (vthi, (byte)120);
                        iMoveOriginIndex = FindVaultHistoryType (vthi, (byte)130);

                        if (iShareBranchIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the move's source was not found in the information from the server.",
                                1301);
                        }

                        if (iMoveOriginIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the move's destination was not found in the information from the server.",
                                1301);
                        }

                        VaultRepositoryDeltaSummaryItem donneeSourceItem = null;
                        VaultRepositoryDeltaSummaryItem donneeDestItem = null;
                        VaultFSObjectDelta[] donneeSourceObjDeltas = null;

                        // strMisc1 is the moved item's source path (Misc2 of the 120 entry), and
                        // strRepositoryPath is the folder containing it. strMisc2 is the folder
                        // part of the 130 entry's Misc2, the destination parent.
                        strMisc1 = vthi.HistoryItems[iShareBranchIndex].Misc2;
                        strRepositoryPath = RepositoryPath.GetFolder (strMisc1);
                        strMisc2 = RepositoryPath.GetFolder (vthi.HistoryItems[iMoveOriginIndex].Misc2);

                        // A missing source folder is only logged as a warning. The move is then
                        // dropped by the checks below instead of failing.
                        vfolder = _vcrExportRepository.Root.FindFolderRecursive (
                                pc.PostTxItemPath (strRepositoryPath));
                        if (vfolder == null)
                        {
                            SimpleLogger.Log.WriteLine (null,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                " OBLITERATION WARNING for " + strRepositoryPath +
                                " - RequestType Move (within): TxID: " + tx.TxID.ToString () +
                                " ModDate = " + vthi.ModDate.ToString () +
                                ", TxItem = " + vthi.TxItem.ToString () + ", Source Item = " + strMisc1 +
                                " Dest Folder = " + strMisc2);
                        }

                        // The moved object is looked up at its destination path. Failing that, it
                        // is taken from the destination folder by the ID of the first
                        // repository-delta object found at the source path.
                        vctoDest = _vcrExportRepository.Root.FindTreeObjectRecursive (
                                pc.PostTxItemPath (vthi.HistoryItems[iMoveOriginIndex].Misc2));
                        if (vctoDest == null)
                        {
                            VaultClientTreeObject vcto_root = _vcrExportRepository.Root.FindTreeObjectRecursive (
                                    pc.PostTxItemPath (strMisc2));
                            if (vcto_root is VaultClientFolder)
                            {
                                donneeSourceObjDeltas = VaultRepositoryDeltaHelper.FindDeltaObjectsRecursiveByPath (
                                    summary.RepositoryDelta, strMisc1);
                                if (donneeSourceObjDeltas != null && donneeSourceObjDeltas.Length > 0)
                                {
                                    vctoDest = ((VaultClientFolder)vcto_root).GetObjectByID (
                                        donneeSourceObjDeltas[0].ID);
                                }
                            }
                        }
                        if (vctoDest == null)
                        {
                            SimpleLogger.Log.WriteLine (null,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                " OBLITERATION WARNING for " + vthi.HistoryItems[iMoveOriginIndex].Misc2 +
                                " - RequestType Move (within): TxID: " + tx.TxID.ToString () +
                                " ModDate = " + vthi.ModDate.ToString () +
                                ", TxItem = " + vthi.TxItem.ToString () + ", Source Item = " + strMisc1 +
                                " Dest Folder = " + strMisc2);
                        }

                        // An object moved out of an exported folder is exported from here on back,
                        // so the import carries its history up to the move out.
                        if (vfolder != null && vctoDest != null && _esCurrentState == ExportState.ProcessTransaction
                                && hdObjectIDsToExport.Contains (vfolder.ID))
                        {
                            AddSubItemsForMove (vctoDest, hdObjectIDsToExport);
                        }

                        // The coarse test requires both objects to exist. In the indirect pass it
                        // also requires the moved object to be a folder.
                        bObjectIDsToExportContainsItemId = vfolder != null
                                && vctoDest != null
                                && (_esCurrentState == ExportState.ProcessTransaction
                                    || vctoDest is VaultClientFolder);

                        if (bObjectIDsToExportContainsItemId)
                        {
                            // strFolderName is the source folder's object path plus the moved
                            // object's ID, i.e. the item's object path before the move.
                            // strDestFolderPath is its current parent's object path, converted
                            // with PreTxObjectPath.
                            strFolderName = RepositoryPath.Combine (((VaultClientTreeObject)vfolder).ObjFullPath, vctoDest.ID.ToString ());
                            strDestFolderPath = pc.PreTxObjectPath (((VaultClientTreeObject)vctoDest.Parent).ObjFullPath);
                            // Deeper error checking...
                            bObjectIDsToExportContainsItemId = vbFalse;
                            // The coarse result is replaced by a stricter one. An exported object
                            // counts, in the direct pass, if FoundMatchingParentForMove accepts
                            // its parent. Otherwise it counts if FoundMatchingSubItemsForMove
                            // accepts its sub-items.
                            if (_esCurrentState == ExportState.ProcessTransaction
                                   && hdObjectIDsToExport.Contains (vctoDest.ID))
                            {
                                bObjectIDsToExportContainsItemId = FoundMatchingParentForMove (
                                        vctoDest.Parent, hdObjectIDsToExport);
                            }
                            if (!bObjectIDsToExportContainsItemId)
                            {
                                bObjectIDsToExportContainsItemId = FoundMatchingSubItemsForMove (vctoDest, hdObjectIDsToExport);
                            }
                        }

                        if (bObjectIDsToExportContainsItemId)
                        {
                            _bMainFolderHadNonRootOperation |=
                                    (vctoDest.ID == _vcfMainFolder.ID);

                            // The moved object's own summary items are searched with the source
                            // path. The source parent is matched from the history item's list, and
                            // the destination parent from the OtherID's list.
                            ArrayList vhis_item_id = summary.GetSummaryItems (vctoDest.ID);

                            // Check source (the moved item)
                            donneeSourceItem = PickDeltaSummaryItem (vhis_item_id, strMisc1,
                                1,
                                PinStatus.DontCare,
                                strDeltaObjPath,
                                strDeltaObjPathWithSlash);

                            // Check the source parent folder
                            siItem = PickDeltaSummaryItem (vhis,
                                strRepositoryPath,
                                5,
                                PinStatus.Unpinned,
                                strDeltaObjPath,
                                strDeltaObjPathWithSlash);

                            // Check dest (the destination parent folder)
                            donneeDestItem = PickDeltaSummaryItem (summary.GetSummaryItems (vthi.OtherID),
                                strMisc2,
                                5,
                                PinStatus.Unpinned,
                                strDeltaObjPath,
                                strDeltaObjPathWithSlash);

                            // The key is stored so that this move is not emitted again when the
                            // same transaction is processed later.
                            _hdSpecialTxOperations[transaction_item] = vbTrue;
                            CheckObjPathForIndirectParentObjectIDs (
                                donneeSourceItem.DeltaNode is VaultFileDelta ? donneeSourceItem.Parent.ObjPath : donneeSourceItem.ObjPath);

                            if (donneeDestItem == null)
                            {
                                donneeDestItem = PickDeltaSummaryItem (summary.GetSummaryItems (vthi.OtherID),
                                    strMisc2,
                                    5,
                                    PinStatus.Unpinned,
                                    strDeltaObjPath,
                                    strDeltaObjPathWithSlash);
                            }
                            // The destination parent's object path is checked both as found and
                            // after PostTxObjectPath conversion.
                            CheckObjPathForIndirectParentObjectIDs (donneeDestItem.ObjPath);

                            CheckObjPathForIndirectParentObjectIDs (pc.PostTxObjectPath (donneeDestItem.ObjPath));

                            // When the export does not start at "$", a move into a folder whose
                            // path is "$" marks the main folder as indirectly exported.
                            if (string.Compare (_strOrigExportFolderPath, "$") != 0)
                            {
                                if (string.Compare (strMisc2, "$") == 0)
                                {
                                    _hdAllIndirectExportedObjectIDs[_vcfMainFolder.ID] = _vcfMainFolder.ID;
                                }
                            }

                            // The detection runs until the flag has been set once. It compares
                            // path segments against the main folder's ID. With main ID 55, a
                            // source "$/12/40/77" contains neither "/55/" nor a trailing "/55",
                            // while a destination "$/12/55" ends in "/55", so the flag is set.
                            if (!_bMovedIntoMainFolderPath)
                            {
                                // Detect a move from outside into the main folder's path.
                                strMisc3 = _vcfMainFolder.ID.ToString ();
                                if (donneeSourceItem.ObjPath.IndexOf ("/" + strMisc3 + "/") < 0
                                        && !donneeSourceItem.ObjPath.EndsWith ("/" + strMisc3))
                                {
                                    if (donneeDestItem.ObjPath.IndexOf ("/" + strMisc3 + "/") >= 0
                                            || donneeDestItem.ObjPath.EndsWith ("/" + strMisc3))
                                    {
                                        _bMovedIntoMainFolderPath = vbTrue;
                                    }
                                }
                            }

                            // The Move item takes the source item's ID and two pairs of paths: the
                            // source path with the pre-move object path, then the destination
                            // folder with the converted current parent object path.
                            change_set = new ChangeSetItem_Move_ImpExp (
                                vthi.TxItem,
                                vthi.ModDate,
                                donneeSourceItem.DeltaNode.ID,
                                vthi.Comment,
                                null,
                                strMisc1,
                                strFolderName,
                                strMisc2,
                                strDestFolderPath);

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                " RequestType Move (within): ModDate = " + vthi.ModDate.ToString () +
                                ", ID = " + donneeSourceItem.DeltaNode.ID.ToString () +
                                ", Source Item = " + strMisc1 + " Dest Folder = " + strMisc2);
                        }

                        break;

                    case 13: // pin

                        _bMainFolderHadNonRootOperation |=
                            (vthi.ID == _vcfMainFolder.ID);

                        // A pin that directly follows a Share item in this transaction may belong
                        // to that share, so the last item already in cst is kept for the tests
                        // below.
                        ChangeSetItem_Share_ImpExp cs_share_impexp = null;

                        if (cst.Count > 0
                            && cst[cst.Count - 1] is ChangeSetItem_Share_ImpExp)
                        {
                            cs_share_impexp = (ChangeSetItem_Share_ImpExp)
                                cst[cst.Count - 1];
                        }

                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            5,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        // If the unpinned-status lookup fails and the previous item is a Share,
                        // the lookup is retried without regard to pin status and with different
                        // arguments.
                        if (siItem == null && cs_share_impexp != null)
                        {
                            siItem = PickDeltaSummaryItem (
                                vhis,
                                vthi.ItemPath1,
                                2,
                                PinStatus.DontCare,
                                vthi.ObjVerID,
                                strDeltaObjPath,
                                strDeltaObjPathWithSlash);
                        }
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The pinned item " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        strDestFolderPath = siItem.ObjPath;

                        // This lookup uses the raw object path without PostTx conversion and then
                        // falls back to the main-folder prefix swap. The object's parent FullPath
                        // plus the summary leaf name gives the repository path.
                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (strDestFolderPath);

                        if (vcto == null)
                        {
                            strDestFolderPath = siItem.ObjPath.Replace(
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                                strDestFolderPath);
                        }

                        strRepositoryPath = RepositoryPath.Combine (
                            ((VaultClientTreeObject)vcto.Parent).FullPath, RepositoryPath.GetFile (siItem.Path));

                        if (cs_share_impexp != null)
                        {
                            // When the pinned object's path equals the share's new object path
                            // plus this object's ID, the repository path keeps its folder but
                            // takes its leaf name from the Share item's RepositoryPath.
                            if (RepositoryPath.Combine(cs_share_impexp.NewShareObjPath, vthi.ID.ToString ()) == siItem.ObjPath)
                            {
                                // The pinned item is the one just shared: use the share's name.
                                strRepositoryPath = RepositoryPath.Combine (
                                    RepositoryPath.GetFolder (strRepositoryPath),
                                    RepositoryPath.GetFile (cs_share_impexp.RepositoryPath));
                            }
                        }

                        strFolderName = siItem.ObjPath;
                        CheckObjPathForIndirectParentObjectIDs (
                            siItem.DeltaNode is VaultFileDelta ? siItem.Parent.ObjPath : siItem.ObjPath);

                        // The pin records -1000 followed by the pinned version and ObjVerID from
                        // the history item.
                        ChangeSetItem_Pin_ImpExp change_set_pin = new ChangeSetItem_Pin_ImpExp (
                                vthi.TxItem,
                                vthi.ModDate,
                                vthi.ID,
                                vthi.Comment,
                                null,
                                -1000,
                                vthi.Version,
                                vthi.ObjVerID,
                                strRepositoryPath,
                                strFolderName);

                        change_set = change_set_pin;

                        // The pinned version is registered in the object's version list, under the
                        // same long.MaxValue seeding and duplicate guard as for snapshots.
                        sorted_objs = (SortedList)_hdObjectOriginalTxIDs[change_set_pin.ObjID];
                        if (sorted_objs == null)
                        {
                            _hdObjectOriginalTxIDs[change_set_pin.ObjID] = sorted_objs = new SortedList ();
                            sorted_objs.Add (long.MaxValue, 0L);
                        }
                        if (!sorted_objs.Contains (change_set_pin.Version))
                        {
                            sorted_objs.Add (change_set_pin.Version, 0L);
                        }
                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " RequestType Pin: ModDate = " + vthi.ModDate.ToString () + ", ID = " +
                            vthi.ID.ToString () + ", Version = " + vthi.Version.ToString () +
                            ", ObjVerID = " + vthi.ObjVerID.ToString () +
                            ", Path = " + siItem.Path);
                        break;

                    case 14: // unpin

                        _bMainFolderHadNonRootOperation |=
                            (vthi.ID == _vcfMainFolder.ID);

                        // An unpin must match a summary entry whose status is Pinned; no ObjVerID
                        // is given for this lookup.
                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            5,
                            PinStatus.Pinned,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The unpinned item " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }
                        strDestFolderPath = siItem.ObjPath;

                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                            strDestFolderPath);
                        if (vcto == null)
                        {
                            strDestFolderPath = siItem.ObjPath.Replace(
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                                strDestFolderPath);
                        }
                        // The repository path is built in three tiers. First the object's parent
                        // FullPath is tried, then the FullPath of the folder found at the object
                        // path's folder part, and last the summary item's path unchanged.
                        if (vcto != null)
                        {
                            strRepositoryPath = RepositoryPath.Combine (
                                    ((VaultClientTreeObject)vcto.Parent).FullPath,
                                    RepositoryPath.GetFile (siItem.Path));
                        }
                        else
                        {
                            vctoDest = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                                            RepositoryPath.GetFolder (strDestFolderPath));
                            if (vctoDest != null)
                            {
                                strRepositoryPath = RepositoryPath.Combine (
                                        vctoDest.FullPath, RepositoryPath.GetFile (siItem.Path));
                            }
                            else
                            {
                                strRepositoryPath = siItem.Path;
                            }
                        }
                        strFolderName = siItem.ObjPath;
                        CheckObjPathForIndirectParentObjectIDs (
                            siItem.DeltaNode is VaultFileDelta ? siItem.Parent.ObjPath : siItem.ObjPath);

                        // Version and ObjVerID come from the history item, and the folder name is
                        // the summary item's object path.
                        change_set = new ChangeSetItem_Unpin_ImpExp (
                            vthi.TxItem,
                            vthi.ModDate,
                            vthi.ID,
                            vthi.Comment,
                            null,
                            vthi.Version,
                            vthi.ObjVerID,
                            strRepositoryPath,
                            strFolderName);
                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " RequestType UnPin: ModDate = " + vthi.ModDate.ToString () +
                            ", ID = " + vthi.ID.ToString () + ", Version = " + vthi.Version.ToString () +
                            ", ObjVerID = " + vthi.ObjVerID.ToString () + ", Path = " + siItem.Path);
                        break;

                    case 15: // Rename

                        _bMainFolderHadNonRootOperation |=
                            (vthi.ID == _vcfMainFolder.ID);
                        // In the indirect-folder pass, a rename after a main-folder sub-item was
                        // deleted turns on subfolder-only import; the flag is never cleared here.
                        _bImportOnlyToSubFolder |= (_esCurrentState == ExportState.ProcessIndirectFolderTransaction
                                                    && _bMainFolderSubItemDeleted);

                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            4,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The renamed item " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        strDestFolderPath = siItem.ObjPath;

                        // The tree lookup converts the object path with PostTxObjectPath and falls
                        // back to the main-folder prefix swap. The new repository path is the
                        // folder of the object's converted FullPath plus the summary leaf name.
                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                            pc.PostTxObjectPath (strDestFolderPath));
                        if (vcto == null)
                        {
                            strDestFolderPath = siItem.ObjPath.Replace(
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (strDestFolderPath);
                        }

                        if (vcto != null)
                        {
                            strRepositoryPath = RepositoryPath.Combine (RepositoryPath.GetFolder (
                                    pc.PreTxItemPath (vcto.FullPath)),
                                    RepositoryPath.GetFile (siItem.Path));
                        }
                        else
                        {
                            // If the renamed object is not in the export tree, the repository
                            // delta is searched instead. The path is rebuilt only when the node's
                            // ObjVerID equals OtherObjVerID and its Change is 1; otherwise the out
                            // path from the search is kept.
                            strDestFolderPath = siItem.ObjPath;

                            VaultFSObjectDelta objdelta = summary.RepositoryDelta.FindDeltaItemByObjPath (
                                strDestFolderPath, out strRepositoryPath);
                            if (objdelta != null && objdelta.ObjVerID == vthi.OtherObjVerID
                                && objdelta.Change == 1)
                            {
                                strRepositoryPath = RepositoryPath.Combine (
                                        RepositoryPath.GetFolder (pc.PreTxItemPath (strRepositoryPath)),
                                        RepositoryPath.GetFile (siItem.Path));
                            }
                        }

                        strFolderName = strDestFolderPath;
                        // For a file, only the folder part of the object path is checked; for a
                        // folder, the path itself is.
                        CheckObjPathForIndirectParentObjectIDs (
                            siItem.DeltaNode is VaultFileDelta ? RepositoryPath.GetFolder (strFolderName) : strFolderName);

                        // Misc1 of the first history entry is passed as the last argument, so a
                        // rename needs at least one history entry.
                        change_set = new ChangeSetItem_Rename_ImpExp (
                            vthi.TxItem,
                            vthi.ModDate,
                            siItem.DeltaNode.ID,
                            vthi.Comment,
                            null,
                            strRepositoryPath,
                            strFolderName,
                            vthi.HistoryItems[0].Misc1);
                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " RequestType Rename: ModDate = " + vthi.ModDate.ToString () +
                            ", ID = " + siItem.DeltaNode.ID.ToString () +
                            ", RepositoryPath = " + RepositoryPath.Combine (siItem.Path, vthi.HistoryItems[0].Misc2) +
                            ", Misc1 = " + vthi.HistoryItems[0].Misc1);
                        // Renaming the main folder itself also sets _bMovedIntoMainFolderPath.
                        if (siItem.DeltaNode.ID == _vcfMainFolder.ID)
                        {
                            _bMovedIntoMainFolderPath = vbTrue;
                        }
                        break;

                    case 16: // undelete

                        _bMainFolderHadNonRootOperation |=
                            (vthi.ID == _vcfMainFolder.ID);

                        // An undelete is matched without regard to pin status, and the matched
                        // summary item must have a parent for the version fields.
                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            2,
                            PinStatus.DontCare,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The undeleted item " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        strDestFolderPath = siItem.ObjPath;

                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                            strDestFolderPath);
                        if (vcto == null)
                        {
                            strDestFolderPath = siItem.ObjPath.Replace(
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (strDestFolderPath);
                        }

                        // The repository path is the found object's parent FullPath plus the
                        // summary leaf name; the object itself must be present in the export tree.
                        strRepositoryPath = RepositoryPath.Combine (((VaultClientTreeObject)vcto.Parent).FullPath,
                            RepositoryPath.GetFile (siItem.Path));
                        strFolderName = siItem.ObjPath;
                        CheckObjPathForIndirectParentObjectIDs (
                            siItem.DeltaNode is VaultFileDelta ? siItem.Parent.ObjPath : siItem.ObjPath);

                        // The argument layout is the same as the Delete item's, minus the
                        // file-or-folder code.
                        change_set = new ChangeSetItem_Undelete_ImpExp (
                            vthi.TxItem,
                            vthi.ModDate,
                            siItem.DeltaNode.ID,
                            vthi.Comment,
                            null,
                            strRepositoryPath,
                            strFolderName,
                            siItem.DeltaNode.Version,
                            siItem.DeltaNode.ObjVerID,
                            siItem.DeltaNode.PinFromObjVerID,
                            siItem.Parent.DeltaNode.ID,
                            siItem.Parent.DeltaNode.Version,
                            siItem.Parent.DeltaNode.ObjVerID);
                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " RequestType UnDelete: ModDate = " + vthi.ModDate.ToString () +
                            ", ID = " + siItem.DeltaNode.ID.ToString () + ", siItem.Path = " + siItem.Path +
                            ", Version = " + siItem.DeltaNode.Version.ToString () +
                            ", ObjVerID = " + siItem.DeltaNode.ObjVerID.ToString () +
                            ", PinFromObjVerID = " + siItem.DeltaNode.PinFromObjVerID.ToString () +
                            ", Parent ID = " + siItem.Parent.DeltaNode.ID.ToString () +
                            ", Version = " + siItem.Parent.DeltaNode.Version.ToString () +
                            ", ObjVerID = " + siItem.Parent.DeltaNode.ObjVerID.ToString ());
                        break;

                    case 20: // copy branch

                        _bMainFolderHadNonRootOperation |=
                            (vthi.OtherID == _vcfMainFolder.ID);

                        // A copy branch needs a type-20 entry for its paths and a type-30 entry
                        // for the new branch's ID, version and ObjVerID.
                        iShareBranchIndex = FindVaultHistoryType(vthi, (byte)20);
                        iMoveOriginIndex = FindVaultHistoryType(vthi, (byte)30);
                        if (iShareBranchIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the branch's source was not found in the information from the server.",
                                1301);
                        }
                        if (iMoveOriginIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the branch was not found in the information from the server.",
                                1301);
                        }

                        // The branch source must exist in the export tree under Misc1 even when
                        // the fallback branch does not use it.
                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursive (vthi.HistoryItems[iShareBranchIndex].Misc1);
                        if (vcto == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The branch source " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                " was not found in the tree.",
                                1206);
                        }

                        // In the direct pass with an exported OtherID, a full CopyBranch item
                        // links the new branch to its base object. Otherwise the branch is
                        // reproduced as plain additions.
                        if (bObjectIDsToExportContainsOtherId && _esCurrentState == ExportState.ProcessTransaction)
                        {
                            strRepositoryPath = vthi.HistoryItems[iShareBranchIndex].Misc1;
                            strFolderName = vcto.ObjFullPath;
                            strMisc2 = vthi.HistoryItems[iShareBranchIndex].Misc2;
                            vctoDest = _vcrExportRepository.Root.FindTreeObjectRecursive (strMisc2);
                            if (vctoDest == null)
                            {
                                throw new VaultFolderExportImportException (
                                    "The branch " + strMisc2 + " was not found in the tree.",
                                    1206);
                            }

                            destRp = vctoDest.ObjFullPath;
                            if (vcto is VaultClientFile)
                            {
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)vcto.Parent).ObjFullPath);
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)vctoDest.Parent).ObjFullPath);
                            }
                            else
                            {
                                CheckObjPathForIndirectParentObjectIDs (vcto.ObjFullPath);
                                CheckObjPathForIndirectParentObjectIDs (vctoDest.ObjFullPath);
                            }

                            if (string.Compare (_strOrigExportFolderPath, "$") != 0)
                            {
                                if (string.Compare (
                                        RepositoryPath.GetFolder (strMisc2), "$") == 0)
                                {
                                    _hdAllIndirectExportedObjectIDs[_vcfMainFolder.ID] = _vcfMainFolder.ID;
                                }
                            }

                            // The branch side takes -1000 and the 30 entry's version data. The
                            // base side takes OtherID, OtherVersion and OtherObjVerID from the
                            // history item.
                            ChangeSetItem_CopyBranch_ImpExp branch = new ChangeSetItem_CopyBranch_ImpExp (
                                vthi.TxItem,
                                vthi.ModDate,
                                vthi.HistoryItems[iMoveOriginIndex].ID,
                                vthi.Comment,
                                null,
                                strRepositoryPath,
                                strFolderName,
                                strMisc2,
                                destRp,
                                -1000,
                                vthi.HistoryItems[iMoveOriginIndex].Version,
                                vthi.HistoryItems[iMoveOriginIndex].ObjVerID,
                                vthi.OtherID,
                                vthi.OtherVersion,
                                vthi.OtherObjVerID,
                                vbFalse);

                            // Type-30 history entries and the destination tree object fill the
                            // branch's path-to-object-ID collection.
                            FillPathAndObjIDNameValueCollection (vthi, 30, vctoDest, branch.PathsAndObjIDs);

                            change_set = branch;

                            // The branch's base version joins its object's version list under the
                            // same seeding and duplicate rules used for snapshots and pins.
                            sorted_objs = (SortedList)_hdObjectOriginalTxIDs[branch.BaseObjID];
                            if (sorted_objs == null)
                            {
                                _hdObjectOriginalTxIDs[branch.BaseObjID] = sorted_objs = new SortedList ();
                                sorted_objs.Add (long.MaxValue, 0L);
                            }
                            if (!sorted_objs.Contains (branch.BaseVersion))
                            {
                                sorted_objs.Add (branch.BaseVersion, 0L);
                            }

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                strCalleePrefix + " RequestType ChangeSetItem_CopyBranch_ImpExp: ModDate = " +
                                vthi.ModDate.ToString () + ", ID = " + vthi.HistoryItems[iMoveOriginIndex].ID.ToString () +
                                ", Misc1 = " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                ", Misc2 = " + vthi.HistoryItems[iShareBranchIndex].Misc2 +
                                ", Version = " + vthi.HistoryItems[iMoveOriginIndex].Version.ToString () +
                                ", ObjVerID = " + vthi.HistoryItems[iMoveOriginIndex].ObjVerID.ToString ());
                        }
                        else
                        {
                            // Fallback branch: the new branch at Misc2 is looked up and reproduced
                            // as an AddFile for a file or as a one-time expansion for a folder.
                            strMisc2 = vthi.HistoryItems[iShareBranchIndex].Misc2;
                            vctoDest = _vcrExportRepository.Root.FindTreeObjectRecursive (strMisc2);
                            strFolderName = vctoDest.ObjFullPath;
                            if (vctoDest is VaultClientFile)
                            {
                                VaultClientFile vclient_file = (VaultClientFile)vctoDest;
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)((VaultClientTreeObject)vclient_file).Parent).ObjFullPath);

                                // Unlike the snapshot fallback, strMisc2 is passed here as the
                                // repository path.
                                change_set = new ChangeSetItem_AddFile_ImpExp (
                                        vthi.TxItem,
                                        vthi.ModDate,
                                        vclient_file.ID,
                                        vclient_file.Version,
                                        vclient_file.ObjVerID,
                                        vclient_file.FileLength,
                                        vclient_file.FileCRC,
                                        vthi.Comment,
                                        null,
                                        strMisc2,
                                        strFolderName);
                                SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                    VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                    strCalleePrefix + " RequestType Copy Branch ChangeSetItem_AddFile_ImpExp: ModDate = " +
                                    vthi.ModDate.ToString () + ", ID = " + vclient_file.ID.ToString () + ", Version = " +
                                    vclient_file.Version.ToString () + ", ObjVerID = " + vclient_file.ObjVerID.ToString () +
                                    ", FileLength = " + vclient_file.FileLength.ToString () +
                                    ", CRC = " + vclient_file.FileCRC.ToString () +
                                    ", Misc2 = " + vthi.HistoryItems[iShareBranchIndex].Misc2);
                            }
                            else
                            {
                                CheckObjPathForIndirectParentObjectIDs (strFolderName);
                                // The same once-per-item expansion guard and pass conditions as
                                // the snapshot folder case apply here.
                                if (!_hdSpecialTxOperations.Contains (transaction_item))
                                {
                                    if ((_esCurrentState == ExportState.ProcessTransaction
                                            && (!bObjectBranchedInTx || bIsItemParentAnonymousShare))
                                        || _esCurrentState == ExportState.ProcessIndirectFolderTransaction)
                                    {
                                        _hdSpecialTxOperations[transaction_item] = vbTrue;
                                        CreateAddChangeSetItemsFromTreeObject (
                                            bObjectBranchedInTx,
                                            cst,
                                            vthi,
                                            RepositoryPath.GetFolder (strMisc2),
                                            RepositoryPath.GetFolder (strFolderName),
                                            (VaultClientFolder)vctoDest,
                                            hdObjectIDsToExport);
                                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                            strCalleePrefix + " RequestType CopyBranch folder that will hold the branched RepositoryPath: " +
                                            RepositoryPath.GetFolder (vthi.HistoryItems[iShareBranchIndex].Misc2));
                                    }
                                }
                                // Cleared because any items for the folder were handed to the
                                // expansion helper via cst.
                                change_set = null;
                            }
                        }
                        break;

                    case 21: // branch share

                        // A branch share needs a type-40 entry. Its Misc1 names the resulting
                        // branched object, which must exist in the export tree.
                        iShareBranchIndex = FindVaultHistoryType (
                            vthi, (byte)40);
                        if (iShareBranchIndex == -1)
                        {
                            throw new VaultFolderExportImportException (
                                "The history for the share branch was not found in the information from the server.",
                                1301);
                        }

                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursive (vthi.HistoryItems[iShareBranchIndex].Misc1);
                        if (vcto == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The resulting share branch " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                " was not found in the tree.",
                                1206);
                        }

                        // The full ShareBranch item is built only in the direct pass, when the
                        // parent-share flag is set and OtherID is exported.
                        if (bIsItemParentAnonymousShare && _esCurrentState == ExportState.ProcessTransaction && bObjectIDsToExportContainsOtherId)
                        {
                            // Look for the object that was branched out of the share.
                            ArrayList vhis_othid = summary.GetSummaryItems (vthi.OtherID);
                            // The expected object path is the branch's parent object path plus
                            // OtherID. It is matched case-insensitively against the OtherID's
                            // summary items, first as is and then with the main-folder prefix
                            // swapped in.
                            strRepositoryPath = RepositoryPath.Combine (
                                ((VaultClientTreeObject)vcto.Parent).ObjFullPath,
                                vthi.OtherID.ToString ());

                            foreach (VaultRepositoryDeltaSummaryItem item in vhis_othid)
                            {
                                if (string.Compare (item.ObjPath, strRepositoryPath, true) == 0)
                                {
                                    siItem = item;
                                    break;
                                }
                            }

                            if (siItem == null)
                            {
                                strRepositoryPath = RepositoryPath.Combine (
                                    ((VaultClientTreeObject)vcto.Parent).ObjFullPath.Replace(
                                        strDeltaObjPathWithSlash,
                                        _strMainFolderObjPathWithSlash),
                                    vthi.OtherID.ToString ());

                                foreach (VaultRepositoryDeltaSummaryItem item in vhis_othid)
                                {
                                    if (string.Compare (item.ObjPath, strRepositoryPath, true) == 0)
                                    {
                                        siItem = item;
                                        break;
                                    }
                                }
                            }

                            if (siItem == null)
                            {
                                throw new VaultFolderExportImportException (
                                    "The source share branch " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                    " was not found in the tree.",
                                    1206);
                            }
                            // Both paths are Misc1 of the 40 entry. The object path is that of the
                            // matched summary item, and the destination path is that of the
                            // branched tree object.
                            strMisc1 = strMisc2 = vthi.HistoryItems[iShareBranchIndex].Misc1;
                            strFolderName = siItem.ObjPath;
                            strDestFolderPath = vcto.ObjFullPath;

                            if (siItem.DeltaNode is VaultFileDelta)
                            {
                                CheckObjPathForIndirectParentObjectIDs (
                                    siItem.Parent.ObjPath);
                                CheckObjPathForIndirectParentObjectIDs (
                                    ((VaultClientTreeObject)vcto.Parent).ObjFullPath);
                            }
                            else
                            {
                                CheckObjPathForIndirectParentObjectIDs (siItem.ObjPath);
                                CheckObjPathForIndirectParentObjectIDs (vcto.ObjFullPath);
                            }

                            if (string.Compare (_strOrigExportFolderPath, "$") != 0)
                            {
                                if (string.Compare (
                                        RepositoryPath.GetFolder (strMisc2), "$") == 0)
                                {
                                    _hdAllIndirectExportedObjectIDs[_vcfMainFolder.ID] = _vcfMainFolder.ID;
                                }
                            }

                            // The ID, version and ObjVerID come from the matched summary delta
                            // node; type-50 history entries fill its path-to-object-ID collection.
                            ChangeSetItem_ShareBranch_ImpExp branch = new ChangeSetItem_ShareBranch_ImpExp (
                                vthi.TxItem,
                                vthi.ModDate,
                                siItem.DeltaNode.ID,
                                vthi.Comment,
                                null,
                                strMisc1,
                                strFolderName,
                                strMisc2,
                                strDestFolderPath,
                                siItem.DeltaNode.Version,
                                siItem.DeltaNode.ObjVerID,
                                vbFalse);

                            FillPathAndObjIDNameValueCollection (vthi, 50, vcto, branch.PathsAndObjIDs);

                            change_set = branch;

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                strCalleePrefix + " RequestType ShareBranch ChangeSetItem_ShareBranch_ImpExp: ModDate = " +
                                vthi.ModDate.ToString () + ", ID = " +
                                siItem.DeltaNode.ID.ToString () + ", Misc1 = " + vthi.HistoryItems[iShareBranchIndex].Misc1 +
                                ", Misc2 = " + vthi.HistoryItems[iShareBranchIndex].Misc2 +
                                ", Version = " + siItem.DeltaNode.Version.ToString () +
                                ", ObjVerID = " + siItem.DeltaNode.ObjVerID.ToString ());
                        }
                        else
                        {
                            // The delete must come before the add.
                            if (!bObjectBranchedInTx || vthi.ID == vcto.ID)
                            {
                                // This delete is added straight to cst with -1 in the item-number
                                // position. The kind is 1 for a folder and 2 otherwise. The flag
                                // is true when OtherID is not in _hdObjectDeltasToExport. Its path
                                // is the branch's parent object path plus OtherID, and the parent
                                // fields come from the branch's tree parent.
                                change_set = new ChangeSetItem_Delete_ImpExp (
                                    -1,
                                    (vcto is VaultClientFolder
                                        ? (ushort)1
                                        : (ushort)2),
                                    !_hdObjectDeltasToExport.Contains (vthi.OtherID),
                                    vthi.ModDate,
                                    vthi.OtherID,
                                    null,
                                    null,
                                    vthi.HistoryItems[iShareBranchIndex].Misc1,
                                    RepositoryPath.Combine (((VaultClientTreeObject)vcto.Parent).ObjFullPath, vthi.OtherID.ToString ()),
                                    vthi.OtherVersion,
                                    vthi.OtherObjVerID,
                                    0,
                                    ((VaultClientTreeObject)vcto.Parent).ID,
                                    ((VaultClientTreeObject)vcto.Parent).Version,
                                    ((VaultClientTreeObject)vcto.Parent).ObjVerID);
                                cst.Add (change_set);
                            }

                            // Additions follow the delete only when the parent-share flag is set,
                            // or when this is the direct pass and the object was branched in this
                            // transaction.
                            if (bIsItemParentAnonymousShare || (_esCurrentState == ExportState.ProcessTransaction && bObjectBranchedInTx))
                            {
                                strRepositoryPath = vthi.HistoryItems[iShareBranchIndex].Misc1;
                                strFolderName = vcto.ObjFullPath;

                                // A file gets an AddFile only when the parent-share flag is set,
                                // and it is added to cst right away so it follows the delete.
                                if (vcto is VaultClientFile && bIsItemParentAnonymousShare)
                                {
                                    VaultClientFile vclient_file = (VaultClientFile)vcto;
                                    CheckObjPathForIndirectParentObjectIDs (
                                        ((VaultClientTreeObject)((VaultClientTreeObject)vclient_file).Parent).ObjFullPath);

                                    change_set = new ChangeSetItem_AddFile_ImpExp (
                                            vthi.TxItem,
                                            vthi.ModDate,
                                            vclient_file.ID,
                                            vclient_file.Version,
                                            vclient_file.ObjVerID,
                                            vclient_file.FileLength,
                                            vclient_file.FileCRC,
                                            vthi.Comment,
                                            null,
                                            strRepositoryPath,
                                            strFolderName);

                                    cst.Add (change_set);

                                    SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                        VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                        strCalleePrefix + " RequestType ShareBranch ChangeSetItem_AddFile_ImpExp: ModDate = " +
                                        vthi.ModDate.ToString () + ", ID = " + vclient_file.ID.ToString () + ", Version = " +
                                        vclient_file.Version.ToString () + ", ObjVerID = " + vclient_file.ObjVerID.ToString () +
                                        ", FileLength = " + vclient_file.FileLength.ToString () +
                                        ", CRC = " + vclient_file.FileCRC.ToString () + ", Misc1 = " +
                                        vthi.HistoryItems[iShareBranchIndex].Misc1);
                                }
                                else if (vcto is VaultClientFolder)
                                {
                                    CheckObjPathForIndirectParentObjectIDs (vcto.ObjFullPath);
                                    // A folder goes through the same once-per-item expansion guard
                                    // used for snapshots and copy branches.
                                    if (!_hdSpecialTxOperations.Contains (transaction_item))
                                    {
                                        if ((_esCurrentState == ExportState.ProcessTransaction
                                                && (!bObjectBranchedInTx || bIsItemParentAnonymousShare))
                                            || _esCurrentState == ExportState.ProcessIndirectFolderTransaction)
                                        {
                                            _hdSpecialTxOperations[transaction_item] = vbTrue;
                                            CreateAddChangeSetItemsFromTreeObject (
                                                bObjectBranchedInTx,
                                                cst,
                                                vthi,
                                                RepositoryPath.GetFolder (strRepositoryPath),
                                                RepositoryPath.GetFolder (strFolderName),
                                                (VaultClientFolder)vcto,
                                                hdObjectIDsToExport);
                                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                                                strCalleePrefix + " RequestType ShareBranch folder that will hold the branched RepositoryPath: " +
                                                RepositoryPath.GetFolder (vthi.HistoryItems[iShareBranchIndex].Misc1));
                                        }
                                    }
                                }
                            }
                            // Every item of this branch was added directly to cst, so change_set
                            // is cleared to avoid adding the last one twice.
                            change_set = null;
                        }

                        break;

                    case 22: // Property changed

                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            5,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The property change for " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        strDestFolderPath = siItem.ObjPath;

                        // Unlike the checkin lookup, the object path is not converted with
                        // PostTxObjectPath first. The cast to VaultClientFile again requires the
                        // match to be a file.
                        vcfile = (VaultClientFile)_vcrExportRepository.
                            Root.FindTreeObjectRecursiveByObjPath (
                            strDestFolderPath);
                        if (vcfile == null)
                        {
                            strDestFolderPath = siItem.ObjPath.Replace(
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcfile = (VaultClientFile)_vcrExportRepository.
                                Root.FindTreeObjectRecursiveByObjPath (
                                strDestFolderPath);
                        }

                        if (vcfile != null)
                        {
                            strRepositoryPath = pc.PreTxItemPath (vcfile.FullPath);

                            strFolderName = strDestFolderPath;
                            CheckObjPathForIndirectParentObjectIDs (
                                RepositoryPath.GetFolder (strFolderName));

                            // Mergeable and EOL come from the tree file, and ObjVerID from the
                            // summary delta node.
                            change_set = new ChangeSetItem_ChangeFileProperties_ImpExp (
                                    vthi.TxItem,
                                    vthi.ModDate,
                                    vthi.ID,
                                    vthi.Comment,
                                    null,
                                    siItem.DeltaNode.ObjVerID,
                                    strRepositoryPath,
                                    strFolderName,
                                    vcfile.Mergable,
                                    vcfile.EOL);

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                " RequestType PropertyChanged: ModDate = " + vthi.ModDate.ToString () +
                                ", ID = " + vthi.ID.ToString () +
                                ", ObjVerID = " + siItem.DeltaNode.ObjVerID.ToString () +
                                ", Path = " + strRepositoryPath +
                                ", Mergeable = " + vcfile.Mergable.ToString () +
                                ", EOL = " + vcfile.EOL.ToString ());

                        }
                        else
                        {
                            VaultFileDelta vfdelta = null;

                            strDestFolderPath = siItem.ObjPath;
                            // The repository-delta fallback follows the checkin case: the node
                            // must match OtherObjVerID with Change 1, and the properties then come
                            // from the file delta found by the new ObjVerID.
                            VaultFSObjectDelta objdelta = summary.RepositoryDelta.FindDeltaItemByObjPath (
                                strDestFolderPath, out strRepositoryPath);
                            if (objdelta != null && objdelta.ObjVerID == vthi.OtherObjVerID
                                && objdelta.Change == 1)
                            {
                                strRepositoryPath = pc.PreTxItemPath (strRepositoryPath);
                                VaultRepositoryDeltaSummaryItem item = PickDeltaSummaryItem (
                                    vhis, vthi.ObjVerID,
                                    2,
                                    2);
                                if (item != null)
                                {
                                    vfdelta = (VaultFileDelta)item.DeltaNode;
                                }
                            }

                            strFolderName = strDestFolderPath;
                            CheckObjPathForIndirectParentObjectIDs (RepositoryPath.GetFolder (strFolderName));

                            if (vfdelta == null)
                            {
                                throw new VaultFolderExportImportException (
                                    "The property change for " + vthi.Name +
                                    " was not found in the tree.",
                                    1206);
                            }

                            change_set = new ChangeSetItem_ChangeFileProperties_ImpExp (
                                    vthi.TxItem,
                                    vthi.ModDate,
                                    vthi.ID,
                                    vthi.Comment,
                                    null,
                                    siItem.DeltaNode.ObjVerID,
                                    strRepositoryPath,
                                    strFolderName,
                                    vfdelta.Mergeable,
                                    vfdelta.EOL);

                            SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                                VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                                " RequestType PropertyChanged: ModDate = " + vthi.ModDate.ToString () +
                                ", ID = " + vthi.ID.ToString () +
                                ", ObjVerID = " + siItem.DeltaNode.ObjVerID.ToString () +
                                ", Path = " + strRepositoryPath +
                                ", Mergeable = " + vfdelta.Mergeable.ToString () +
                                ", EOL = " + vfdelta.EOL.ToString ());
                        }
                        break;

                    case 23: // Rollback

                        siItem = PickDeltaSummaryItem (
                            vhis,
                            vthi.ItemPath1,
                            5,
                            PinStatus.Unpinned,
                            vthi.ObjVerID,
                            strDeltaObjPath,
                            strDeltaObjPathWithSlash);
                        if (siItem == null)
                        {
                            throw new VaultFolderExportImportException (
                                "The rollback for " + vthi.Name +
                                " was not found in the tree.",
                                1206);
                        }

                        strDestFolderPath = siItem.ObjPath;

                        vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (
                            strDestFolderPath);
                        if (vcto == null)
                        {
                            strDestFolderPath = siItem.ObjPath.Replace(
                                strDeltaObjPathWithSlash,
                                _strMainFolderObjPathWithSlash);
                            vcto = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath (strDestFolderPath);
                        }

                        // The rolled-back object must be found in the export tree, since its
                        // parent FullPath builds the repository path. Only the summary parent's
                        // object path is checked for indirect parents.
                        strRepositoryPath = RepositoryPath.Combine (((VaultClientTreeObject)vcto.Parent).FullPath,
                            RepositoryPath.GetFile (siItem.Path));
                        strFolderName = siItem.ObjPath;
                        CheckObjPathForIndirectParentObjectIDs (siItem.Parent.ObjPath);

                        // A rollback names OtherID with -1000 followed by OtherVersion and
                        // OtherObjVerID, not the history item's own ID and version.
                        ChangeSetItem_Rollback_ImpExp change_set_rollback = new ChangeSetItem_Rollback_ImpExp (
                                vthi.TxItem,
                                vthi.ModDate,
                                vthi.OtherID,
                                vthi.Comment,
                                null,
                                strRepositoryPath,
                                strFolderName,
                                -1000,
                                vthi.OtherVersion,
                                vthi.OtherObjVerID);

                        change_set = change_set_rollback;

                        // The rolled-back version joins the object's version list under the same
                        // seeding and duplicate guard.
                        sorted_objs = (SortedList)_hdObjectOriginalTxIDs[change_set_rollback.ObjID];
                        if (sorted_objs == null)
                        {
                            _hdObjectOriginalTxIDs[change_set_rollback.ObjID] = sorted_objs = new SortedList ();
                            sorted_objs.Add (long.MaxValue, 0L);
                        }
                        if (!sorted_objs.Contains (change_set_rollback.Version))
                        {
                            sorted_objs.Add (change_set_rollback.Version, 0L);
                        }

                        SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
                            VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + strCalleePrefix +
                            " RequestType Rollback: ModDate = " + vthi.ModDate.ToString () +
                            ", OtherID = " + vthi.OtherID.ToString () +
                            ", Path = " + siItem.Path +
                            ", OtherVersion = " + vthi.OtherVersion.ToString () +
                            ", OtherObjVerID = " + vthi.OtherObjVerID.ToString ());
                        break;

                    } // end of switch ()

                    // Cases that emit exactly one item leave it in change_set, and it is appended
                    // here in history order.
                    if (change_set != null)
                    {
                        cst.Add (change_set);
                    }
                }

            }
            catch (Exception e)
            {
                // The log holds the transaction ID and the transaction as built so far, including
                // items added before the failing one.
                SimpleLogger.Log.WriteLine (null,
                    VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
                    "An exception occurred in " + strCalleePrefix + "_BuildChangesetForTransaction().  Tx: " +
                    tx.TxID.ToString () + " Transaction before exception: " +
                    frmMain.GetTransactionAsString (cst) + ".  " +
                    frmMain.GetExceptionMessage (e), e);
                // A bare throw rethrows the same exception with its original stack trace intact.
                throw;
            }
            finally
            {
                // Runs on success and on failure; GetCurrentMethod supplies this method's own name
                // for the log line.
                SimpleLogger.Log.WriteLine (VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format (
                    "{0} {1} finished.",
                    VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
                    MethodInfo.GetCurrentMethod ().Name));
            }
            // Reached only when no exception escaped the loop.
            return cst;
        }
    }
}
