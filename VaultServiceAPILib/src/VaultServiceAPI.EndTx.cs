/*
 * Finishes a client transaction and returns a status code. On commit it opens a SQL connection and
 * transaction, locks the repository, and loads the current tree. It then opens a source-control
 * transaction and records objects that renames, deletes, moves and pins will touch. Each request
 * is applied to a new tree through a VaultTransaction method that shares one
 * VaultTransactionContainer. Check-outs affected by namespace changes are reconciled, and the new
 * tree is saved, checked, committed, announced to plugins and cached. Abort only logs, and both
 * paths end with session cleanup and the begin time converted to local time.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.SessionState;
using System.Web.Caching;
using System.Management;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using VaultPluginLib;

namespace VaultServiceAPILib
{ 
    public partial class VaultServiceAPI
    {
        /// <summary>
        /// Ends the transaction described by vit for user nTxUserID, and nTxAction chooses commit
        /// or abort. The out parameters return the begin time, the new revision, one response per
        /// request (same index as vit.Items) and the new tree. Inside the body a status of 0 means
        /// success, and every stage checks it before running.
        /// </summary>
        public static int EndTx(int nTxUserID, string strTxID, int nTxAction, VaultIntTx vit, out VaultDateTime dtTxBegin, out Int64 nNewRevision, out VaultResponseItem[] responses, out VaultRepository repNew)
        {
            // Captured once so the container and both ReleaseLocks calls use the same host name.
            // Later lines still read VaultLoginInfo.Current directly for the session ID and the
            // login name.
            VaultLoginInfo loginInfo = VaultLoginInfo.Current;
            // vit and vit.Items must not be null. This count sizes the responses array and bounds
            // the fill loop in the finally block.
            int nRequestCount = vit.Items.Length;
            // Declared outside the request loop so the finally block can see where processing
            // stopped and fill the remaining response slots from there.
            int i = 0;
            Int64 nTxID = 0;
            VaultRepository repCurrent = null;
            VaultLogManager txLogMgr;
            // Collects the handles returned by ReleaseLocks and CheckOutItems. A check-out-change
            // trigger is raised after commit only when this list is not empty.
            List<int> checkOutChangeTypes = new List<int>();

            txLogMgr = VaultServiceAPISystem.GetVaultLogManager();

            // Default out values: empty date, revision 0, null responses, null tree. Abort, any
            // other action value and early failures return these, with the status still at its
            // initial Success value unless a stage changed it.
            dtTxBegin = VaultDate.EmptyDate();
            nNewRevision = 0;
            responses = null;
            repNew = null;
            // The single status threaded through every stage. Each step runs only while it is 0,
            // so the first nonzero value is the one returned.
            int nStatus = (int)VaultStatusCode.Success;

            if ( nTxAction == (int)VaultTxAction.Commit )
            {
                // -1 means that no handle was produced, which is why it is reset before each call
                // that can set it.
                int handleUndoCO = -1;
                VaultSqlConn sqlConn = null;
                // A nonzero result here skips all work and leads to the VaultDbException thrown in
                // the outer else branch.
                nStatus = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
                if ( nStatus == 0 )
                {
                    // Shared state handed to every request processor: connection, transaction ID,
                    // new tree, and lists such as NamespaceChangeList and UndoCheckouts that the
                    // processors fill. The finally block disposes it.
                    VaultTransactionContainer containerTrans = new VaultTransactionContainer();
                    // Taken from application state. It brackets the work with
                    // StartingRepositoryTransaction and EndingRepositoryTransaction and receives
                    // the new tree after a successful commit.
                    VaultTreeManager treeMgr = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
                    // Stays 0 if the repository lock is never acquired. The finally block still
                    // passes it to EndingRepositoryTransaction.
                    int txRepoID = 0;
                    try
                    {
                        // Everything from the repository lock to the tree save runs in this one
                        // SQL transaction. It is committed or rolled back as a whole near the end,
                        // and a false return skips straight to ErrorDbBeginTransaction.
                        if( sqlConn.BeginTransaction() )
                        {
                            // Receives the pre-transaction tree's RevID and is passed to the
                            // end-of-transaction trigger. It stays -1 if opening the
                            // source-control transaction throws, but in that case no trigger is
                            // raised.
                            Int64 iRepIDOld = -1;
                            try
                            {
                                sqlConn.LogMessage( VaultLogEntryType.Trace, "Attempting to acquire repository lock." );
                                // Any exception from taking the lock is turned into
                                // ErrorDbDeadLock rather than rethrown, so the normal failure path
                                // (rollback and cleanup) still runs.
                                nStatus = VaultSqlSCC.LockRepository(sqlConn, vit.RepID);
                            }
                            catch (Exception e)
                            {
                                sqlConn.LogMessage(VaultLogEntryType.Error, "Failed to acquire repository lock: "+e.Message);
                                nStatus = (int)VaultStatusCode.ErrorDbDeadLock;
                            }

                            if ( nStatus == 0 )
                            {
                                sqlConn.LogMessage( VaultLogEntryType.Trace, "Acquired repository lock." );

                                // Registers the start of a repository transaction with the tree
                                // manager. The returned handle is later tied to the transaction ID
                                // and released in finally.
                                txRepoID = treeMgr.StartingRepositoryTransaction(vit.RepID);
                                try
                                {
                                    // Fills repCurrent by reference. Tree-build and database
                                    // exceptions leave it null, which becomes ErrorNoTreeBuilt
                                    // further down instead of an exception.
                                    VaultServiceAPISystem.GetCurrentTree(sqlConn, vit.RepID, ref repCurrent);
                                }
                                catch ( VaultBuildTreeException )
                                {
                                    repCurrent = null;
                                }
                                catch ( VaultDbException )
                                {
                                    repCurrent = null;
                                }

                                if ( repCurrent != null )
                                {
                                    // Uses the imported begin time when one is supplied, otherwise
                                    // the current time. The value is passed by reference to
                                    // OpenSCCTransaction, which may replace it before it is stored
                                    // in the container.
                                    dtTxBegin = VaultDate.IsEmptyDate(vit.ImportTxBegin) ? VaultDateTime.Now : vit.ImportTxBegin;
                                    try
                                    {
                                        // The boolean argument is true whenever vit.ImportUserID
                                        // is nonzero. nTxID is filled by reference and becomes the
                                        // new revision number if the whole commit succeeds.
                                        nStatus = VaultSqlSCC.OpenSCCTransaction(sqlConn, nTxUserID, vit.RepID, vit.Comment, (vit.ImportUserID != 0), ref nTxID, ref dtTxBegin);
                                        iRepIDOld = repCurrent.RevID;
                                        // Tells the tree manager which transaction ID now belongs
                                        // to the handle obtained when the lock was taken. It runs
                                        // only if OpenSCCTransaction did not throw.
                                        treeMgr.SetPendingRepositoryTxID(vit.RepID, txRepoID, nTxID);
                                    }
                                    catch ( VaultDbException )
                                    {
                                        nStatus = (int)VaultStatusCode.ErrorDbOpenTransaction;
                                    }

                                    if ( nStatus == 0 )
                                    {
                                        // Allocated only after the source-control transaction is
                                        // open. Earlier failures therefore return null responses,
                                        // and the finally block's fill loop is skipped.
                                        responses = new VaultResponseItem[nRequestCount];
                                        
                                        //pre-check to see if there are any branch or snapshot operations going on
                                        //so we can clean the branch sandbox before working
                                        bool bFoundBranchingReq = false;
                                        // Holds a comma-separated ID list with a trailing comma.
                                        // For example, two request paths resolving to objects 12
                                        // and 40 give "12,40,".
                                        StringBuilder sbDeletedFolders = new StringBuilder();
                                        VaultFindFolderEntry ffeDelFolder = null;
                                        foreach ( VaultRequestItem item in vit.Items )
                                        {
                                            //check for items that may delete something from the sandbox before we start
                                            //processing the transactions
                                            if (item.Type == (int)VaultRequestType.Rename || item.Type == (int)VaultRequestType.Delete || item.Type == (int)VaultRequestType.Move || item.Type == (int)VaultRequestType.Pin)
                                            {
                                                // The lookup runs against the tree as it was before
                                                // this transaction. A path that does not resolve
                                                // there adds nothing to the list.
                                                ffeDelFolder = repCurrent.GetFFEObjectByPath(item.ItemPath);
                                                if (ffeDelFolder != null)
                                                {
                                                    sbDeletedFolders.Append(ffeDelFolder.FSObject.ID.ToString() + ",");
                                                }
                                            }
                                            else if (item.Type == (int)VaultRequestType.BranchFolder || item.Type == (int)VaultRequestType.CreateSnapShot || item.Type == (int)VaultRequestType.RollbackVersion)
                                            {
                                                bFoundBranchingReq = true;
                                            }
                                        }

                                        // Runs once for the current session, no matter how many
                                        // BranchFolder, CreateSnapShot or RollbackVersion requests
                                        // were found.
                                        if (bFoundBranchingReq)
                                        {
                                            VaultSqlSCC.CheckSessionBranchSandboxForObliteration(sqlConn, VaultLoginInfo.Current.SessionID);
                                        }

                                        if (sbDeletedFolders.Length > 0)
                                        {
                                            // A second connection with its own transaction. Its
                                            // lock and pending-object rows commit or roll back
                                            // independently of the main transaction and before any
                                            // request is applied. They are removed again after the
                                            // main commit or rollback.
                                            VaultSqlConn reqLockSqlConn = null;
                                            nStatus = VaultServiceAPISystem.GetOpenSqlConn(out reqLockSqlConn);
                                            if (nStatus == 0)
                                            { 
                                                if(reqLockSqlConn.BeginTransaction())
                                                {
                                                    try
                                                    {
                                                        // Locks the check-out request list for this
                                                        // repository on the side connection. A database
                                                        // exception becomes ErrorDbRequestListLock.
                                                        nStatus = VaultSqlSCC.LockCheckoutList(reqLockSqlConn, repCurrent.RepID, AppLockType.SourceControlRequest);
                                                    }
                                                    catch (VaultDbException e)
                                                    {
                                                        nStatus = (int)VaultStatusCode.ErrorDbRequestListLock;
                                                    }

                                                    if (nStatus == 0)
                                                    {
                                                        // A nonzero result from recording the pending
                                                        // objects under nTxID is reported as
                                                        // ErrorDbRequestListLock as well.
                                                        if( VaultSqlSCC.AddPendingTransactionObjects(reqLockSqlConn, repCurrent.RepID, nTxID, sbDeletedFolders.ToString()) != 0)
                                                        {   //Intermediate transactions for this repository are not working
                                                            nStatus = (int)VaultStatusCode.ErrorDbRequestListLock;
                                                        }
                                                    }

                                                    if (nStatus == 0)
                                                    {
                                                        // Commits the side transaction only when both the
                                                        // lock and the insert succeeded. A failed commit
                                                        // gives ErrorDbTransaction, and any earlier failure
                                                        // rolls the side transaction back instead.
                                                        bool bCommit = reqLockSqlConn.CommitTransaction();
                                                        if (!bCommit)
                                                        {
                                                            nStatus = (int)VaultStatusCode.ErrorDbTransaction;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        reqLockSqlConn.RollbackTransaction();
                                                    }
                                                }
                                                else
                                                {   //SQL Transaction problems
                                                    nStatus = (int)VaultStatusCode.ErrorDbBeginTransaction;
                                                }
                                                // The side connection is closed whether or not its
                                                // transaction could begin.
                                                reqLockSqlConn.CloseConn();
                                            }
                                            else
                                            {
                                                // A side connection that cannot be opened replaces
                                                // the status from GetOpenSqlConn with
                                                // ErrorDbRequestListLock.
                                                nStatus = (int)VaultStatusCode.ErrorDbRequestListLock;
                                            }
                                        }
                                    }

                                    // Request processing, check-out reconciliation and the save
                                    // all require that the source-control transaction opened and
                                    // the pending-object step succeeded.
                                    if ( nStatus == 0 )
                                    {
                                        // The processors read these container fields, so they must
                                        // be set before the first request is handled.
                                        containerTrans.dtBeginTx = dtTxBegin;
                                        containerTrans.IntermediateTx = vit;
                                        containerTrans.SQLConn = sqlConn;
                                        containerTrans.TxID = nTxID;
                                        containerTrans.TxItem = 0;
                                        containerTrans.UserID = nTxUserID;
                                        containerTrans.Hostname = loginInfo.LoginHostname;

                                        ArrayList arrayCurrentTreeMoveRenames = new ArrayList();

                                        //begin the new reposity change list based on the old non-destructively
                                        repNew = containerTrans.Rep 
                                            = repCurrent.ReferenceCopy(containerTrans.TxID, containerTrans.NewParentPaths);

                                        VaultRequestItem vitReqI = null;
                                        // Starts from the container's TxItem (just set to 0).
                                        // TxItem is advanced before each request is processed, so
                                        // while a request runs it is one past i: the third request
                                        // has i = 2 and TxItem = 3.
                                        for ( i = containerTrans.TxItem; i < vit.Items.Length; i++ )
                                        {
                                            containerTrans.TxItem++;
                                            vitReqI = vit.Items[i];
                                            // A null entry gets no response and leaves the status
                                            // unchanged. The finally block fills only the slots
                                            // from the stopping index onward.
                                            if ( vitReqI != null )
                                            {
                                                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Trace, "EndTx: Applying " + VaultRequestType.GetRequestTypeName(vitReqI.Type)+ " to " + vitReqI.ItemPath);
                                                // Each case creates a response, casts the request to
                                                // its concrete type and passes the current status
                                                // and the container to a VaultTransaction method.
                                                // The result goes into both the response and
                                                // nStatus, and the response is stored at the
                                                // request's index. Types not listed leave their slot
                                                // null and the status as it was.
                                                switch ( vitReqI.Type )
                                                {
                                                    case ( int )VaultRequestType.CheckIn:
                                                        VaultResponseCheckIn vResponseCIn = new VaultResponseCheckIn();
                                                        // CheckIn and AddFile use the Process methods. Every
                                                        // other case calls a PreCheckProcess method with its
                                                        // boolean flag set to true.
                                                        vResponseCIn.Status = nStatus = VaultTransaction.ProcessCheckIn(nStatus, (VaultRequestCheckIn)vitReqI, vResponseCIn, containerTrans);
                                                        responses[i] = vResponseCIn;
                                                        break;
                                                    case ( int )VaultRequestType.AddFile:
                                                        VaultResponseAddFile vResponseAddFile = new VaultResponseAddFile();
                                                        vResponseAddFile.Status = nStatus = VaultTransaction.ProcessAddFile(nStatus, (VaultRequestAddFile)vitReqI, vResponseAddFile, containerTrans);
                                                        responses[i] = vResponseAddFile;
                                                        break;
                                                    case ( int )VaultRequestType.AddFolder:
                                                        VaultResponseAddFolder vResponseAddFolder = new VaultResponseAddFolder();
                                                        vResponseAddFolder.Status = nStatus = VaultTransaction.PreCheckProcessAddFolder(nStatus, (VaultRequestAddFolder)vitReqI, true, vResponseAddFolder, containerTrans);
                                                        responses[i] = vResponseAddFolder;
                                                        break;
                                                    case ( int )VaultRequestType.ChangeFileProperty:
                                                        VaultResponseChangeProperty vResponseFileChgProperty = new VaultResponseChangeProperty();
                                                        vResponseFileChgProperty.Status = nStatus = VaultTransaction.PreCheckProcessChangeProperty(nStatus, (VaultRequestChangeProperty)vitReqI, vResponseFileChgProperty, true, containerTrans);
                                                        responses[i] = vResponseFileChgProperty;
                                                        break;
                                                    case ( int )VaultRequestType.ChangeFileExtendedProperties:
                                                        VaultResponseChangeExtProperty vResponseExtChgProperty = new VaultResponseChangeExtProperty();
                                                        vResponseExtChgProperty.Status = nStatus = VaultTransaction.PreCheckProcessSetExtProperties(nStatus, (VaultRequestChangeExtProperty)vitReqI, true, containerTrans);
                                                        responses[i] = vResponseExtChgProperty;
                                                        break;
                                                    case ( int )VaultRequestType.Pin:
                                                        VaultResponseItem vResponsePin = new VaultResponseItem();
                                                        vResponsePin.Status = nStatus = VaultTransaction.PreCheckProcessPin(nStatus, (VaultRequestPin)vitReqI, true, containerTrans);
                                                        responses[i] = vResponsePin;
                                                        break;
                                                    case ( int )VaultRequestType.Unpin:
                                                        VaultResponseItem vResponseUnpin = new VaultResponseItem();
                                                        vResponseUnpin.Status = nStatus = VaultTransaction.PreCheckProcessUnpin(nStatus, (VaultRequestUnpin)vitReqI, true, containerTrans);
                                                        responses[i] = vResponseUnpin;
                                                        break;
                                                    case ( int )VaultRequestType.ShareFolder:
                                                        VaultResponseItem vResponseShare = new VaultResponseItem();
                                                        vResponseShare.Status = nStatus = VaultTransaction.PreCheckProcessShare(nStatus, (VaultRequestShare)vitReqI, true, containerTrans);
                                                        responses[i] = vResponseShare;
                                                        break;
                                                    case ( int )VaultRequestType.CreateSnapShot:
                                                    case ( int )VaultRequestType.BranchFolder:
                                                    case ( int )VaultRequestType.CopyBranch:
                                                    case ( int )VaultRequestType.RollbackVersion:
                                                        VaultResponseItem vResponseBranchType = new VaultResponseItem();
                                                        // Four request types share this processor, which
                                                        // also receives the current session ID and a
                                                        // VaultRequestBranch cast of the request.
                                                        vResponseBranchType.Status = nStatus = VaultTransaction.PreCheckProcessBranchOrSnapshot(nStatus, VaultLoginInfo.Current.SessionID, (VaultRequestBranch)vitReqI, true, containerTrans);
                                                        responses[i] = vResponseBranchType;
                                                        break;
                                                    case ( int )VaultRequestType.Rollback:
                                                        VaultResponseRollback vResponseRpBk = new VaultResponseRollback();
                                                        vResponseRpBk.Status = nStatus = VaultTransaction.PreCheckProcessRollback( nStatus, (VaultRequestRollback)vitReqI, true, containerTrans);
                                                        responses[i] =  vResponseRpBk;
                                                        break;
                                                    case ( int )VaultRequestType.Move:
                                                        VaultResponseItem vResponseMove = new VaultResponseItem();
                                                        vResponseMove.Status = nStatus = VaultTransaction.PreCheckProcessMove(nStatus, (VaultRequestMove)vitReqI, true, containerTrans);
                                                        responses[i] =  vResponseMove;
                                                        arrayCurrentTreeMoveRenames.Add(vitReqI);
                                                        break;
                                                    case ( int )VaultRequestType.Rename:
                                                        VaultResponseItem vResponseRename = new VaultResponseItem();
                                                        vResponseRename.Status = nStatus = VaultTransaction.PreCheckProcessRename(nStatus, (VaultRequestRename)vitReqI, true, containerTrans);
                                                        responses[i] =  vResponseRename;
                                                        arrayCurrentTreeMoveRenames.Add(vitReqI);
                                                        break;
                                                    case ( int )VaultRequestType.Delete:
                                                    case ( int )VaultRequestType.DeleteWithPin:
                                                        VaultResponseDelete vResponseDelete = new VaultResponseDelete();
                                                        vResponseDelete.Status = nStatus = VaultTransaction.PreCheckProcessDelete(nStatus, (VaultRequestDelete)vitReqI, vResponseDelete, true, containerTrans);
                                                        responses[i] =  vResponseDelete;
                                                        arrayCurrentTreeMoveRenames.Add(vitReqI);
                                                        break;
                                                    case ( int )VaultRequestType.Undelete:
                                                        VaultResponseItem vResponseUndelete = new VaultResponseItem();
                                                        vResponseUndelete.Status = nStatus = VaultTransaction.PreCheckProcessUndelete(nStatus, (VaultRequestUndelete)vitReqI, true, containerTrans);
                                                        responses[i] =  vResponseUndelete;
                                                        break;
                                                    case ( int )VaultRequestType.Obliterate:
                                                        VaultResponseObliterate vResponseObl = new VaultResponseObliterate();
                                                        VaultStringColl obliteratedObjects = new VaultStringColl();
                                                        VaultStringColl branchConflicts = new VaultStringColl();
                                                        // Both string collections are filled by reference
                                                        // during processing and copied onto the response as
                                                        // string arrays below, even when the status is
                                                        // nonzero.
                                                        vResponseObl.Status = nStatus = VaultTransaction.PreCheckProcessObliterate(nStatus, (VaultRequestObliterate)vitReqI, ref obliteratedObjects, ref branchConflicts, true, containerTrans);
                                                        vResponseObl.BranchedConflicts = (string[])branchConflicts.ToArray(typeof(string));
                                                        vResponseObl.ObliteratedObjects = (string[])obliteratedObjects.ToArray(typeof(string));
                                                        responses[i] = vResponseObl;
                                                        break;
                                                }
                                                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Trace, "EndTx: Finished Applying " + VaultRequestType.GetRequestTypeName(vitReqI.Type)+ " to " + vitReqI.ItemPath);
                                            }
                                            
                                            // The first nonzero status stops the loop without
                                            // incrementing i. The failing request keeps its own
                                            // response, and the later slots are filled in finally.
                                            if ( nStatus != 0 )
                                                break;
                                        }

                                        // Check-out reconciliation runs only when the processed
                                        // requests recorded at least one path change in
                                        // NamespaceChangeList.
                                        if ( nStatus == 0 && containerTrans.NamespaceChangeList.Count > 0 )
                                        {
                                            int nObjIndex = 0;
                                            VaultFSObjects vFSObjects = new VaultFSObjects();
                                            //only get the update list if it is a delete user relationship end trans, 
                                            //otherwise that operation already built up the list
                                            if ( containerTrans.CheckOuts == null )
                                            {
                                                // Loads the repository's check-outs as of the new
                                                // tree's RevID. A nonzero return or any exception
                                                // becomes ErrorDbQueryGeneric, and the exception is
                                                // logged.
                                                try
                                                {
                                                    bool bFullList = false;
                                                    VaultCheckOutItemColl vCOR = null;
                                                    VaultCheckOutReleaseColl vCR = null;

                                                    nStatus = VaultSqlSCC.GetFSLockChanges(containerTrans.SQLConn, false, 
                                                        containerTrans.Rep.RepID, 0, -1, containerTrans.Rep.RevID, 
                                                        AppServerType.App_VaultService, out bFullList, out vCOR, out vCR);
                                                
                                                    if(nStatus == 0)
                                                    {
                                                        containerTrans.CheckOuts = vCOR;
                                                    }
                                                    else
                                                    {
                                                        nStatus = (int)VaultStatusCode.ErrorDbQueryGeneric;
                                                    }
                                                }
                                                catch ( Exception e )
                                                {
                                                    containerTrans.SQLConn.LogException(e);
                                                    nStatus = (int)VaultStatusCode.ErrorDbQueryGeneric;
                                                }
                                            }
                                            
                                            // With no check-outs there is nothing to undo or move,
                                            // and processing continues with the save.
                                            if ( nStatus == 0 && containerTrans.CheckOuts != null && containerTrans.CheckOuts.Count > 0 )
                                            {
                                                //first build a list of all files checked out by the current user
                                                ArrayList arrayAllCheckOutForUser = new ArrayList();
                                                List<VaultNamespaceChangeCheckOut> listMoveDeleteErrors = 
                                                    new List<VaultNamespaceChangeCheckOut>();

                                                // CheckOuts is cast to an ArrayList of items, and
                                                // each item lists the users holding it. A separate
                                                // decision is made for each user.
                                                foreach ( VaultCheckOutItem vCOItem in (ArrayList)containerTrans.CheckOuts )
                                                {
                                                    foreach ( VaultCheckOutUser vCOUser in vCOItem.CheckOutUsers )
                                                    {
                                                        bool bAdd = false;
                                                        bool bMoveRenameChange = false;
                                                        string newRepPath = String.Empty;

                                                        //if the repository check out does not appear in the updated repository (under its path after this transaction's renames and moves)
                                                        if ( containerTrans.Rep.GetObjectsByPath(containerTrans.NamespaceChangeList.GetNewPath(vCOUser.RepPath), out vFSObjects, out nObjIndex) != 0 )
                                                        {
                                                            // The check-out's path, after this transaction's
                                                            // path changes, no longer resolves in the new tree,
                                                            // so it is queued for undo. This branch applies to
                                                            // every user holding the item, not just the caller.
                                                            bAdd = true;
                                                        }

                                                        //a check out this transaction releases anyway (the caller's check-in of the object) is not moved as well:
                                                        //that would release it twice
                                                        bool bReleased = false;
                                                        foreach ( VaultRequestUndoCheckOut vUndo in containerTrans.UndoCheckouts )
                                                        {
                                                            // Matches on file ID and a case-insensitive host
                                                            // name comparison. Any single match marks the
                                                            // check-out as already released.
                                                            bReleased |= ( vUndo.ID == vCOItem.FileID && String.Compare(vUndo.Hostname, vCOUser.Hostname, true) == 0 );
                                                        }

                                                        //Move or rename only applies to the caller who checked out the object being moved or renamed
                                                        //this must check the appropriate value for multi-object requests
                                                        if ( !bAdd && !bReleased && String.Compare(vCOUser.Name, VaultLoginInfo.Current.LoginVaultUser.Login, true) == 0 )
                                                        {
                                                            // Path comparison is case-insensitive. Only a real
                                                            // change sets both flags, which undoes the old
                                                            // check-out and queues a new one. For example,
                                                            // $/a/x.txt renamed to $/a/y.txt gives newRepPath
                                                            // $/a/y.txt.
                                                            newRepPath = containerTrans.NamespaceChangeList.GetNewPath(vCOUser.RepPath);
                                                            bAdd = bMoveRenameChange = (String.Compare(newRepPath, vCOUser.RepPath, true) != 0);
                                                        }

                                                        if ( bAdd )
                                                        {
                                                            // The undo request uses the file ID, the holder's
                                                            // host name and the check-out's old repository path.
                                                            VaultRequestUndoCheckOut vUndoReq = new VaultRequestUndoCheckOut();
                                                            vUndoReq.Hostname = vCOUser.Hostname;
                                                            vUndoReq.ID = vCOItem.FileID;
                                                            vUndoReq.ItemPath = vCOUser.RepPath;
                                                            arrayAllCheckOutForUser.Add(vUndoReq);
                                                        }

                                                        if ( bMoveRenameChange )
                                                        {
                                                            VaultNamespaceChangeCheckOut vChgErr = new VaultNamespaceChangeCheckOut();
                                                            vChgErr.ObjID = vCOItem.FileID;
                                                            // This takes the folder and the last object found on the
                                                            // item's new path. Because bAdd was false for this
                                                            // entry, the path lookup above succeeded, so
                                                            // vFSObjects is filled.
                                                            vChgErr.FolderObjID = vFSObjects[vFSObjects.Count-2].ID;
                                                            vChgErr.TargetObjVerID = vFSObjects[vFSObjects.Count-1].ObjVerID;
                                                            // The new check-out keeps the original lock type,
                                                            // comment, host name and misc info, but uses the new
                                                            // repository path.
                                                            vChgErr.CheckOutType = vCOUser.LockType;
                                                            vChgErr.Comment = vCOUser.Comment;
                                                            vChgErr.Hostname = vCOUser.Hostname;
                                                            vChgErr.ItemPath = newRepPath;
                                                            string localPathErr = String.Empty;
                                                            // The local path is carried over only when the
                                                            // folder did not change. For example, $/a/x.txt →
                                                            // $/a/y.txt with local C:\w\x.txt gives C:\w\y.txt,
                                                            // while a move to $/b/x.txt leaves the local path
                                                            // empty.
                                                            if ( String.Compare(VaultLib.RepositoryPath.GetFolder(vCOUser.RepPath), 
                                                                VaultLib.RepositoryPath.GetFolder(newRepPath), true) == 0 )
                                                            {
                                                                localPathErr = Path.Combine(Path.GetDirectoryName(vCOUser.LocalPath), 
                                                                    VaultLib.RepositoryPath.GetLeafName(newRepPath));
                                                            }
                                                            vChgErr.LocalPath = localPathErr;
                                                            vChgErr.MiscInfo = vCOUser.MiscInfo;
                                                            listMoveDeleteErrors.Add(vChgErr);
                                                        }
                                                    }
                                                }

                                                // Every entry with bMoveRenameChange also had bAdd
                                                // set. So whenever a re-check-out is queued, this
                                                // list is non-empty and the old check-out is
                                                // released first.
                                                if ( arrayAllCheckOutForUser.Count > 0 )
                                                {
                                                    /////////////////////////////////////////////////////////////
                                                    //Lock Check Out Requests
                                                    /////////////////////////////////////////////////////////////
                                                    try
                                                    {
                                                        // This time the check-out request list is locked on
                                                        // the main connection, inside the main transaction.
                                                        nStatus=VaultSqlSCC.LockCheckoutList(sqlConn, repCurrent.RepID, AppLockType.SourceControlRequest);
                                                    }
                                                    catch ( VaultDbException e )
                                                    {
                                                        nStatus = (int)VaultStatusCode.ErrorDbRequestListLock;
                                                    }

                                                    if ( nStatus == 0)
                                                    {
                                                        handleUndoCO = -1;
                                                        // Releases the queued check-outs for this user and
                                                        // host. A handle is recorded only when the release
                                                        // succeeded and returned one.
                                                        nStatus = ReleaseLocks(sqlConn, loginInfo.LoginHostname, vit.RepID, nTxUserID, 
                                                            arrayAllCheckOutForUser, false, false, out handleUndoCO);
                                                        if ( nStatus == 0 && handleUndoCO != -1 )
                                                        {
                                                            checkOutChangeTypes.Add(handleUndoCO);
                                                        }
                                                    }

                                                    // New check-outs at moved or renamed paths are
                                                    // created only after the release succeeded.
                                                    if ( nStatus == 0 && listMoveDeleteErrors.Count > 0 )
                                                    {
                                                        //Build the check out XML
                                                        string xmlFmt = VaultServiceAPISystem.GetResourceString("SqlXmlLockItems");
                                                        StringBuilder sbCheckOutXML = new StringBuilder();
                                                        sbCheckOutXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
                                                        for ( int cnt = 0; cnt < listMoveDeleteErrors.Count; cnt++ )
                                                        {
                                                            VaultNamespaceChangeCheckOut vChkOut = listMoveDeleteErrors[cnt];
                                                            Int64 srchPath1 = 0;
                                                            Int64 srchPath2 = 0;
                                                            // The library helper turns SearchItemPath into two
                                                            // 64-bit values, which are written into the entry as
                                                            // srchPath1 and srchPath2.
                                                            VaultLib.Misc.ConvertStringToMD5BufferSqlInt64s(vChkOut.SearchItemPath, out srchPath1, out srchPath2);

                                                            sbCheckOutXML.AppendFormat(xmlFmt, cnt, 
                                                                vChkOut.ObjID, vChkOut.TargetObjVerID, vChkOut.FolderObjID, vChkOut.CheckOutType,
                                                                HttpUtility.HtmlEncode(vChkOut.ItemPath),
                                                                HttpUtility.HtmlEncode(vChkOut.LocalPath), srchPath1, srchPath2);
                                                        }
                                                        sbCheckOutXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));
                                                        //=== Build the check out XML

                                                        try
                                                        {
                                                            handleUndoCO=-1;
                                                            HybridDictionary htResults;

                                                            //This method ignores branch questions since the parent caller verified this fact.
                                                            nStatus = VaultSqlSCC.CheckOutItems(sqlConn, nTxUserID, vit.RepID, VaultLoginInfo.Current.LoginHostname,
                                                                sbCheckOutXML.ToString(),
                                                                vit.Comment, listMoveDeleteErrors[0].MiscInfo, out handleUndoCO, out htResults);
                                                            
                                                            if (nStatus == 0 && handleUndoCO != -1)
                                                            {
                                                                checkOutChangeTypes.Add(handleUndoCO);
                                                            }
                                                            if (nStatus == 0)
                                                            {
                                                                // The per-item results are scanned even when the
                                                                // call returned 0. The first nonzero item value
                                                                // becomes the overall status.
                                                                foreach (DictionaryEntry dicItem in htResults)
                                                                {
                                                                    if ((int)dicItem.Value != 0)
                                                                    {
                                                                        nStatus = (int)dicItem.Value;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch ( VaultDbException e )
                                                        {
                                                            // Database exceptions carry their own status code.
                                                            // Other exceptions are logged and reported as
                                                            // ErrorDbGeneric.
                                                            nStatus = (int)e.StatusCode;
                                                        }
                                                        catch ( Exception e )
                                                        {
                                                            sqlConn.LogException(e);
                                                            nStatus = (int)VaultStatusCode.ErrorDbGeneric;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if ( nStatus == 0 )
                                        {
                                            // Saves the new tree using both the old and the new
                                            // repository objects, still inside the main SQL
                                            // transaction.
                                            nStatus = SaveRepository(containerTrans, repCurrent, repNew);
                                            // After the save, the check-outs the processors placed
                                            // in UndoCheckouts are released. The final flag is
                                            // true here, whereas the earlier reconciliation
                                            // release passes false.
                                            if ( nStatus == 0 && containerTrans.UndoCheckouts.Count > 0)
                                            {
                                                handleUndoCO = -1;
                                                nStatus = ReleaseLocks(sqlConn, loginInfo.LoginHostname, vit.RepID, nTxUserID, 
                                                    containerTrans.UndoCheckouts, false, true, out handleUndoCO);
                                                if ( nStatus == 0 && handleUndoCO != -1 )
                                                {
                                                    checkOutChangeTypes.Add(handleUndoCO);
                                                }
                                            }

                                            if ( nStatus == 0 )
                                            {
                                                try
                                                {
                                                    // Closes the source-control transaction. A database
                                                    // exception replaces the status with its own code.
                                                    nStatus = VaultSqlSCC.CloseSCCTransaction(sqlConn, nTxUserID, vit.RepID, containerTrans.TxID);

                                                    if ( nStatus == 0 )
                                                    {
                                                        // The new revision number is the transaction ID
                                                        // assigned when the source-control transaction
                                                        // opened.
                                                        nNewRevision = containerTrans.TxID;

                                                        //clean the share list by folder id and update all visible share folder names
                                                        repNew.CleanShareFolderEntries();
                                                        //now tell the closed out root folders to fix their parent entries to the new revision
                                                        foreach (VaultFolder vFld in (ArrayList)containerTrans.ClosedOutRootFolders)
                                                        {
                                                            // Each closed-out root folder is updated from the
                                                            // old revision to the new one using the new tree's
                                                            // shared items. This runs after
                                                            // CleanShareFolderEntries.
                                                            vFld.CloseOutParentFolder(repCurrent.RevID, nNewRevision, repNew.SharedItems);
                                                        }

                                                        // Security assignments are refreshed only when a
                                                        // processor requested it. A nonzero result is only
                                                        // logged as a warning and leaves the status at 0.
                                                        if (containerTrans.RefreshSecurityAssignments &&
                                                            VaultSqlSCC.RefreshSecurityAssignments(sqlConn, repCurrent.RepID, containerTrans.TxID, repCurrent.RevID) != 0)
                                                        {
                                                            sqlConn.LogMessage(VaultLogEntryType.Warning,
                                                                String.Format(VaultServiceAPISystem.GetResourceString("FailRefreshSecurityRights"), repNew.RepName));
                                                        }
                                                    }
                                                }
                                                catch ( VaultDbException e )
                                                {
                                                    nStatus = (int)e.StatusCode;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The current tree could not be built, so nothing was opened
                                    // or applied and the transaction is rolled back below.
                                    nStatus = (int)VaultStatusCode.ErrorNoTreeBuilt;
                                }
                            }

                            //if every thing worked but we were asked to verify the new tree do it now while the sql conn is valid.
                            if (nStatus == 0 && VaultServiceAPISystem.GetVerifyTreeIntegrity())
                            {
                                // The verification result replaces the status, so a failed check
                                // rolls back the whole transaction.
                                nStatus = VerifyTree(vit, sqlConn, repNew, nNewRevision, txLogMgr);
                            }
                            
                            if ( nStatus == 0 )
                            {
                                // Committing the main transaction also releases the repository
                                // lock taken at the start, as the log text states.
                                txLogMgr.LogMessage(VaultLogEntryType.Trace, "EndTx():  Begin commit changes for TxID " + containerTrans.TxID+ ", which will release repository lock.");
                                bool bCommit = sqlConn.CommitTransaction();
                                if ( !bCommit )
                                {
                                    // When the commit fails a rollback is attempted. A successful
                                    // rollback leaves bCommit false, which takes the error branch.
                                    bCommit = !sqlConn.RollbackTransaction();
                                }

                                // Plugin triggers and tree caching happen only after the commit
                                // has succeeded.
                                if ( bCommit )
                                {
                                    //even if there are no check in changes we can still check for side effects noted above
                                    VaultServiceAPISystem.GenerateEventTriggerPlugins(new VaultTriggerEventEndTx(vit.RepID, nTxID, iRepIDOld, nTxUserID));

                                    //do not trigger a checkout change message unless there is something worth noting on the change
                                    if (checkOutChangeTypes.Count > 0)
                                    {
                                        // One trigger carries every handle collected from the
                                        // release and check-out calls, together with the user ID.
                                        VaultServiceAPISystem.GenerateEventTriggerPlugins(new VaultTriggerEventCheckOutChange(checkOutChangeTypes.ToArray(), nTxUserID));
                                    }

                                    txLogMgr.LogMessage(VaultLogEntryType.Trace, "Released repository lock for TxID " + containerTrans.TxID);
                                    txLogMgr.LogMessage(VaultLogEntryType.Trace, "EndTx():    End commit changes for TxID " + containerTrans.TxID);

                                    txLogMgr.LogMessage(VaultLogEntryType.Trace, "EndTx(): Begin cache tree changes for TxID " + containerTrans.TxID);
                                    // Only after a successful commit does repNew become the cached
                                    // current tree. On every failure path the cached tree is not
                                    // replaced here.
                                    treeMgr.CacheNewCurrentTree(repNew);
                                    txLogMgr.LogMessage(VaultLogEntryType.Trace, "EndTx():   End cache tree changes for TxID " + containerTrans.TxID);
                                }
                                else
                                {
                                    //on commit failure return an error to the caller
                                    nStatus = (int)VaultStatusCode.ErrorDbTransaction;
                                    txLogMgr.LogMessage(VaultLogEntryType.Error, "EndTx():  SQL transaction (for Vault TxID " + containerTrans.TxID+ " failed to commit and has been successfully rolled back.");
                                }
                            }
                            else
                            {
                                txLogMgr.LogMessage(VaultLogEntryType.Trace, "EndTx(): Failed commit changes for TxID " + containerTrans.TxID);
                                // Rolling back undoes every change made on the main connection,
                                // including the repository lock, the check-out changes and the
                                // saved tree.
                                sqlConn.RollbackTransaction();
                            }

                            // Runs after both commit and rollback. It removes the pending-object
                            // rows for nTxID in a fresh transaction, and failures here are only
                            // logged and do not change the returned status.
                            if ( sqlConn.BeginTransaction() )
                            {
                                if ( VaultSqlSCC.DeletePendingTransactionObjects(sqlConn, vit.RepID, nTxID) == 0)
                                {
                                    if ( !sqlConn.CommitTransaction())
                                    {
                                        sqlConn.LogMessage(VaultLogEntryType.Error, "Failed to commit transaction deleting pending transaction objects for TxID " + containerTrans.TxID);
                                    }
                                }
                                else
                                {
                                    sqlConn.RollbackTransaction();
                                }
                            }
                            else
                            {
                                sqlConn.LogMessage(VaultLogEntryType.Error, "Unable to begin SQL transaction for deleting pending transaction objects for TxID " + containerTrans.TxID);
                            }
                        }
                        else
                        {
                            // The main SQL transaction could not begin, so no lock was taken. The
                            // finally block still ends the tree-manager transaction and closes the
                            // connection.
                            nStatus = (int)VaultStatusCode.ErrorDbBeginTransaction;
                        }
                    }
                    finally
                    {
                        // Runs for every outcome of the commit path, including exceptions thrown
                        // by the calls above.
                        treeMgr.EndingRepositoryTransaction(txRepoID, vit.RepID);
                        containerTrans.Dispose();
                        sqlConn.CloseConn();

                        if ( responses != null )
                        {
                            // Resumes at i, the index where processing stopped (0 if no request
                            // was processed). Every empty slot from there on gets a
                            // VaultResponseItem constructed with 1.
                            for ( ;i < nRequestCount; i++ )
                            {
                                if ( responses[i] == null )
                                {
                                    responses[i] = new VaultResponseItem(1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No usable connection was obtained. Any connection object is closed and the
                    // status is thrown as a VaultDbException, so the cleanup below is not reached.
                    if ( sqlConn != null )
                    {
                        sqlConn.CloseConn();
                    }
                    throw new VaultDbException(nStatus);
                }
            }
            else if ( nTxAction == (int)VaultTxAction.Abort )
            {
                // Abort only writes a trace entry. No database work is done, and the out
                // parameters keep their defaults.
                txLogMgr.LogMessage(VaultLogEntryType.Trace, "EndTx():    Client aborted the transaction.");
            }

            //remove tempcred
            PostTransactionCleanup(VaultLoginInfo.Current.SessionID);

            //convert UTC time back to local time
            dtTxBegin = dtTxBegin.ToLocalTime();
            
            // On commit, this is 0 only if every stage including the SQL commit succeeded.
            // Exceptions that escape the commit path propagate after finally and skip the session
            // cleanup and time conversion.
            return ( nStatus );
        }
    }
}
