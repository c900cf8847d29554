/*
 * Streams stored file content into caller-supplied streams and opens a transaction by pre-checking
 * a batch of change requests. Each method opens a SQL connection through
 * VaultServiceAPISystem.GetOpenSqlConn, throws VaultDbException if that fails, and otherwise
 * closes the connection before returning an integer status in which 0 means success. GetVaultFile
 * resolves the target object version when the item does not carry one, then has VaultDelta build
 * the content, optionally tracking a running CRC32. BeginTx checks repository access, loads the
 * current tree and the user's rights, and runs each request in order through a pre-check against
 * one shared VaultTransactionContainer. It stores a response on every request it checks, then
 * compares Pin requests against their neighbours.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Management;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
/// <summary>
/// The core API that is exposed and consumed for accessing the Vault service to perform
/// any partcular action against the system.
/// </summary>
/// <python>none</python>
public partial class VaultServiceAPI
	{
    // \remarks Note that you MUST provide a non-null stream for return of the specified revision of 
    // the item identified.  Also note that the Stream object is NOT closed by the caller but that you
    // may seek to the beginning of the stream using s.Seek(0, SeekOrigin.Begin).
/// <python>none</python>
public static int GetVaultFile(int nRepID, ref VaultIntDnldItem vidi, string strFileToken, Stream s, bool bSeekToOrigin)
	{
        // Delegates to the full overload with CRC calculation turned off, so the CRC output is
        // produced but discarded.
        uint nCRC32Unused = 0;
	    return GetVaultFile(nRepID, ref vidi, strFileToken, s, bSeekToOrigin, false, out nCRC32Unused);
    }

/// <python>none</python>
public static int GetVaultFile(int nRepID, ref VaultIntDnldItem vidi, string strFileToken, Stream s, bool bSeekToOrigin, bool bFolderExportCalcCRC, out uint nCRC)
	{
        VaultSqlConn sqlConn = null;
        int retVal = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
        // The CRC output is set to 0 before any other step, so callers that did not ask for a CRC
        // still get a defined value of 0.
        nCRC = 0;
        if (retVal == 0)
        {
            // A TargetObjVerID of 0 means the version row is not known yet; it is looked up from
            // ObjID and Version and written back into vidi, which is why vidi is passed by ref.
            if (vidi.TargetObjVerID == 0)
            {
                long objVerID = 0;
                try
                {
                    retVal = VaultSqlSCC.GetObjVerID(sqlConn, vidi.ObjID, vidi.Version, ref objVerID);
                    if (retVal == 0)
                    {
                        vidi.TargetObjVerID = objVerID;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the lookup becomes status 1203, which skips the content
                    // step below but still lets the connection close normally.
                    retVal = 1203;
                }
            }

            // crc stays null unless a CRC was requested, and DeltaCreate then receives null for
            // it.
            VaultLib.RunningCRC32 crc = null;
            if (bFolderExportCalcCRC)
            {
                crc = new VaultLib.RunningCRC32();
                // Begin seeds nCRC, DeltaCreate updates it as data is written, and End at the
                // bottom finalises it; End runs whenever the flag is set, whatever the status.
                crc.Begin(ref nCRC);
            }

            if (retVal == 0)
            {
                // Builds the content of the target version, relative to BaseObjVerID, into s under
                // the given file token, feeding crc and nCRC as it goes.
                retVal = VaultDelta.DeltaCreate(sqlConn, nRepID, vidi.BaseObjVerID, vidi.TargetObjVerID, strFileToken, s, crc, ref nCRC);
                // Here the stream is rewound whether or not DeltaCreate succeeded; non-seekable
                // streams are left where writing stopped.
                if (bSeekToOrigin)
                {
                    if (s.CanSeek) s.Seek(0, SeekOrigin.Begin);
                }
            }

            if (bFolderExportCalcCRC)
            {
                crc.End(ref nCRC);
            }

            sqlConn.CloseConn();
        }
        else
        {
            // A failed connection is raised as an exception rather than returned, so a nonzero
            // return value only comes from the lookup or content steps.
            throw new VaultDbException(retVal);
        }
        return retVal;
    }

/// <python>none</python>
public static int GetShelvedFile(int nRepID, ref VaultIntDnldShelvedItem vidsi, string strFileToken, Stream s, bool bSeekToOrigin, out uint nCRC)
    {
        VaultSqlConn sqlConn = null;
        int retVal = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
        nCRC = 0;
        if (retVal == 0)
        {
            if (retVal == 0)
            {
                // CreateShelvedFile writes the shelved content into s and computes nCRC itself;
                // vidsi is passed by ref so it can update the item.
                retVal = VaultDelta.CreateShelvedFile(sqlConn, nRepID, ref vidsi, strFileToken, s, ref nCRC);
                if (retVal == 0)
                {
                    // Unlike GetVaultFile, the stream is rewound only when the shelved content was
                    // written successfully.
                    if (bSeekToOrigin)
                    {
                        if (s.CanSeek) s.Seek(0, SeekOrigin.Begin);
                    }
                }
            }

            sqlConn.CloseConn();
        }
        else
        {
            throw new VaultDbException(retVal);
        }
        return retVal;
    }

/// <python>none</python>
public static int BeginTx(int nTxUserID, int nRepID, VaultDateTime dtBeginTx, string strComment, ref VaultRequestItem[] requests, out string strTxID, out VaultIntTx vit)  //IMPORT, EXPORT
	{
        // The logged-in user drives the access and rights checks, while nTxUserID is only recorded
        // as the user of the transaction.
        VaultLoginInfo loginInfo = VaultLoginInfo.Current;
        // Status 1007 is returned unchanged when requests is null or empty, and no connection is
        // opened in that case.
        int retVal = 1007;
        int nValidateCount = requests == null ? 0 : requests.Length;
        VaultRepository repCurrent = null;
        strTxID = null;
        vit = null;

        if (nValidateCount > 0)
        {
            VaultSqlConn sqlConn = null;

                retVal = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
                if (retVal == 0)
                {
                    try
                    {
                        // The login user's access to the repository is checked before anything is
                        // loaded; a nonzero result skips all remaining work and goes to the
                        // finally block.
                        retVal = CheckUserRepositoryAccess(sqlConn, nRepID, loginInfo.LoginVaultUser.UserID, false);
                        if (retVal == 0)
                        {
                            try
                            {
                                // Failures while building the tree or reading the database are
                                // both turned into a null tree, which the else branch below turns
                                // into a VaultTreeException.
                                VaultServiceAPISystem.GetCurrentTree(sqlConn, nRepID, ref repCurrent);
                            }
                            catch (VaultBuildTreeException)
                            {
                                repCurrent = null;
                            }
                            catch (VaultDbException)
                            {
                                repCurrent = null;
                            }

                            if (repCurrent != null)
                            {
                                // Rights are built for the login user and loaded against the
                                // current tree, and the container hands them to every pre-check.
                                VaultUserSecurityRights userRights = new VaultUserSecurityRights(loginInfo.LoginVaultUser.UserID, true);
                                retVal = userRights.LoadPermissions(sqlConn, repCurrent);
                                if (retVal == 0)
                                {
                                    VaultRequestItem req = null;
                                    int i = 0;
                                    int nCount = requests.Length;

                                    // vit.Items refers to the same array as requests, so each
                                    // response stored on a request is also visible through vit;
                                    // strTxID takes the session id vit generates.
                                    vit = new VaultIntTx();
                                    vit.RepID = nRepID;
                                    vit.Comment = strComment;
                                    vit.Items = requests;
                                    strTxID = vit.TxSessionID;

                                    VaultTransactionContainer container = new VaultTransactionContainer();
                                    // A supplied begin date marks an import: that date and
                                    // nTxUserID are also stored as vit's import values. Otherwise
                                    // the current UTC time is used and vit's import fields are
                                    // left untouched.
                                    if (!VaultDate.IsEmptyDate(dtBeginTx))
                                    {
                                        container.dtBeginTx = vit.ImportTxBegin = dtBeginTx;
                                        container.UserID = vit.ImportUserID = nTxUserID;
                                    }
                                    else
                                    {
                                        container.dtBeginTx = VaultDateTime.UtcNow;
                                        container.UserID = nTxUserID;
                                    }
                                    container.IntermediateTx = vit;
                                    container.SQLConn = sqlConn;
                                    // The transaction works against a copy of the tree taken at
                                    // the current revision id; TxItem counts processed requests
                                    // from 0.
                                    container.TxID = repCurrent.RevID;
                                    container.TxItem = 0;
                                    container.Hostname = loginInfo.LoginHostname;
                                    container.UserRights = userRights;
                                    //we make the copy here so that we can have all of the parent ID's set for the copy
                                    container.Rep = repCurrent.ReferenceCopy(container.TxID, container.NewParentPaths);

                                    // Starts from TxItem, which is 0 here, so every entry is
                                    // visited; TxItem is incremented before each pre-check, making
                                    // it the 1-based position of the request being checked (3
                                    // while requests[2] is checked).
                                    for (i = container.TxItem; i < nCount; ++i)
                                    {
                                        //we increment the current checkin item
                                        container.TxItem++;
                                        req = requests[i];
                                        // Null entries get no response and no pre-check, but they
                                        // still advance TxItem.
                                        if (req != null)
                                        {
                                            // The path is normalised before logging and before any
                                            // pre-check reads it.
                                            req.ItemPath = VaultServiceSQLSystem.MakeCheckedPath(req.ItemPath);
                                            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "BeginTx: Applying " + VaultRequestType.GetRequestTypeName(req.Type) + " to " + req.ItemPath);

                                            // Each pre-check receives the current status as its
                                            // first argument and its result replaces retVal, so
                                            // after the loop retVal is the status returned by the
                                            // last non-null request's pre-check.
                                            switch (req.Type)
                                            {
                                                case VaultRequestType.CheckIn:
                                                    VaultResponseCheckIn ci = new VaultResponseCheckIn();
                                                    // The response's file token is handed to the
                                                    // pre-check and cleared when the status is nonzero,
                                                    // so a failed check-in gives the client no token.
                                                    retVal = ci.Status = VaultTransaction.PreCheckCheckIn(retVal, (VaultRequestCheckIn)req, ci.FileToken, ci, container);
                                                    if (ci.Status != 0) ci.FileToken = null;
                                                    req.Response = ci;
                                                    break;

                                                case VaultRequestType.AddFile:
                                                    VaultResponseAddFile af = new VaultResponseAddFile();
                                                    // As with check-in, a failed add returns no file
                                                    // token.
                                                    retVal = af.Status = VaultTransaction.PreCheckAddFile(retVal, (VaultRequestAddFile)req, af.FileToken, container);
                                                    if (af.Status != 0) af.FileToken = null;
                                                    req.Response = af;
                                                    break;

                                                case VaultRequestType.AddFolder:
                                                    VaultResponseAddFolder afd = new VaultResponseAddFolder();
                                                    retVal = afd.Status = VaultTransaction.PreCheckProcessAddFolder(retVal, (VaultRequestAddFolder)req, false, null, container);
                                                    req.Response = afd;
                                                    break;

                                                case VaultRequestType.ChangeProperty:
                                                    VaultResponseChangeProperty chp = new VaultResponseChangeProperty();
                                                    retVal = chp.Status = VaultTransaction.PreCheckProcessChangeProperty(retVal, (VaultRequestChangeProperty)req, chp, false, container);
                                                    req.Response = chp;
                                                    break;

                                                case VaultRequestType.ChangeExtProperty:
                                                    VaultResponseChangeExtProperty chep = new VaultResponseChangeExtProperty();
                                                    retVal = chep.Status = VaultTransaction.PreCheckProcessSetExtProperties(retVal, (VaultRequestChangeExtProperty)req, false, container);
                                                    req.Response = chep;
                                                    break;
                                                    
                                                case VaultRequestType.Pin:
                                                    VaultResponseItem p = new VaultResponseItem();
                                                    retVal = p.Status = VaultTransaction.PreCheckProcessPin(retVal, (VaultRequestPin)req, false, container);
                                                    req.Response = p;
                                                    break;

                                                case VaultRequestType.Unpin:
                                                    VaultResponseItem up = new VaultResponseItem();
                                                    retVal = up.Status = VaultTransaction.PreCheckProcessUnpin(retVal, (VaultRequestUnpin)req, false, container);
                                                    req.Response = up;
                                                    break;

                                                case VaultRequestType.Share:
                                                    VaultResponseItem sh = new VaultResponseItem();
                                                    retVal = sh.Status = VaultTransaction.PreCheckProcessShare(retVal, (VaultRequestShare)req, false, container);
                                                    req.Response = sh;
                                                    break;

                                                case VaultRequestType.Branch:
                                                case VaultRequestType.CreateFolderBranch:
                                                case VaultRequestType.CopyBranch:
                                                case VaultRequestType.Snapshot:
                                                    VaultResponseItem b = new VaultResponseItem();
                                                    // All four branch-like request types are cast to
                                                    // VaultRequestBranch and share one pre-check, which
                                                    // also receives the current session id.
                                                    retVal = b.Status = VaultTransaction.PreCheckProcessBranchOrSnapshot(retVal, VaultLoginInfo.Current.SessionID, (VaultRequestBranch)req, false, container);
                                                    req.Response = b;
                                                    break;

                                                case VaultRequestType.Rollback:
                                                    VaultResponseRollback rb = new VaultResponseRollback();
                                                    retVal = rb.Status = VaultTransaction.PreCheckProcessRollback(retVal, (VaultRequestRollback)req, false, container);
                                                    req.Response = rb;
                                                    break;

                                                case VaultRequestType.Move:
                                                    VaultResponseItem m = new VaultResponseItem();
                                                    retVal = m.Status = VaultTransaction.PreCheckProcessMove(retVal, (VaultRequestMove)req, false, container);
                                                    req.Response = m;
                                                    break;

                                                case VaultRequestType.Rename:
                                                    VaultResponseItem rn = new VaultResponseItem();
                                                    retVal = rn.Status = VaultTransaction.PreCheckProcessRename(retVal, (VaultRequestRename)req, false, container);
                                                    req.Response = rn;
                                                    break;

                                                case VaultRequestType.Delete:
                                                // Delete and PurgeDelete share one pre-check and
                                                // response type.
                                                case VaultRequestType.PurgeDelete:
                                                    VaultResponseDelete d = new VaultResponseDelete();
                                                    retVal = d.Status = VaultTransaction.PreCheckProcessDelete(retVal, (VaultRequestDelete)req, d, false, container);
                                                    req.Response = d;
                                                    break;

                                                case VaultRequestType.Undelete:
                                                    VaultResponseItem ud = new VaultResponseItem();
                                                    retVal = ud.Status = VaultTransaction.PreCheckProcessUndelete(retVal, (VaultRequestUndelete)req, false, container);
                                                    req.Response = ud;
                                                    break;

                                                case VaultRequestType.Obliterate:
                                                    VaultResponseObliterate obr = new VaultResponseObliterate();
                                                    VaultStringColl branchedConflicts = new VaultStringColl();
                                                    VaultStringColl obliteratedObjects = new VaultStringColl();
                                                    // The pre-check fills both collections by ref, and
                                                    // they are then copied into string arrays on the
                                                    // response.
                                                    retVal = obr.Status = VaultTransaction.PreCheckProcessObliterate(retVal, (VaultRequestObliterate)req, ref obliteratedObjects, ref branchedConflicts, false, container);
                                                    obr.BranchedConflicts = (string[])branchedConflicts.ToArray(typeof(string));
                                                    obr.ObliteratedObjects = (string[])obliteratedObjects.ToArray(typeof(string));
                                                    req.Response = obr;
                                                    break;

                                                default:
                                                    // Any request type not listed gets status 2 and a
                                                    // plain response carrying that status.
                                                    retVal = 2;
                                                    req.Response = new VaultResponseItem(retVal);
                                                    break;
                                            }

                                            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, "BeginTx: Finished Applying " + VaultRequestType.GetRequestTypeName(req.Type) + " to " + req.ItemPath);
                                            // Logs the whole request, including the response just
                                            // attached, after its pre-check.
                                            VaultServiceAPISystem.LogMessage(VaultLogEntryType.Debug, req);
                                        }
                                    }

                                    // Pin requests are compared with the other requests only when
                                    // the status after the loop is 0.
                                    if (retVal == 0)
                                    {
                                        //clear out all pins that follow a path that will be removed
                                        for (i = 0; i < nCount; ++i)
                                        {
                                            req = requests[i];
                                            // Only Pin requests are examined, and only while the
                                            // status is still 0; once a comparison sets 1213,
                                            // later pins are skipped.
                                            if (req != null && req.Type == VaultRequestType.Pin && retVal == 0)
                                            {
                                                //we start at the beginning of the request stack and move twoards the end
                                                for (int j = 0; j < nCount; ++j)
                                                {
                                                    VaultRequestItem req2 = requests[j];
                                                    if (req2 != null)
                                                    {
                                                        // Requests before the pin are compared by
                                                        // SearchItemPath while the status is 0; after the
                                                        // status turns nonzero, each further earlier request
                                                        // sets the pin's own status to 1.
                                                        if (j < i)
                                                        {
                                                            if (retVal == 0)
                                                            {
                                                        if (req2.SearchItemPath.Length < req.SearchItemPath.Length)
                                                        { 
                                                            if (req2.SearchItemPath.StartsWith(req.SearchItemPath))
                                                            {
                                                                retVal = 1213;
                                                            }
                                                        }
                                                    }
                                                            else
                                                            {
                                                                // This writes to the pin's response (req), not to
                                                                // the earlier request being compared.
                                                                req.Response.Status = 1;
                                                            }
                                                        }
                                                        else if (j == i)
                                                        {
                                                            // On reaching the pin itself with status 0 the inner
                                                            // scan stops, so later requests are not visited; if
                                                            // an earlier comparison set a code, the pin's status
                                                            // takes that code.
                                                            if (retVal == 0)
                                                            {
                                                                break; //we cannot pin down anything further updward it would be canceled out
                                                            }
                                                            else
                                                            {
                                                                req.Response.Status = retVal; //this pin gets neutralized
                                                            }
                                                        }
                                                        else if (j > i) //don't worry about canceled items
                                                        {
                                                            // Reached only when the scan did not stop at the
                                                            // pin; each later non-null request then sets the
                                                            // pin's status to 1.
                                                            req.Response.Status = 1;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The container is disposed here, while the SQL connection it
                                    // refers to is closed separately in the finally block.
                                    container.Dispose();

                                    if (retVal != 0)
                                    {
                                        // On a nonzero status the session's pending transaction
                                        // state is cleaned up and a begin-transaction trigger
                                        // event is raised with the checked requests.
                                        PostTransactionCleanup(VaultLoginInfo.Current.SessionID);
                                        VaultServiceAPISystem.GenerateEventTriggerPlugins(new VaultTriggerEventBeginTx(requests));
                                    }
                                }
                            }
                            else
                            {
                                sqlConn.CloseConn(); //since we are throwing an exception still make sure we clean up properly
                                sqlConn = null; //clear out this reference since we are throwing
                                retVal = 1110;
                                // sqlConn was closed and nulled just above, so the finally block
                                // does not close it a second time.
                                throw new VaultTreeException();
                            }
                        }
                    }
                    finally
                    {
                        // Runs on every path out of the try, including exceptions from a
                        // pre-check, so the connection is closed once before BeginTx returns or
                        // throws.
                        if (sqlConn != null)
                        {
                            sqlConn.CloseConn();
                        }
                        sqlConn = null;
                    }
                }
                else
                {
                    // As in the file methods, failing to open the connection is raised as
                    // VaultDbException instead of being returned.
                    throw new VaultDbException(retVal);
                }
        }

        // 0 means every request passed its pre-check and the pin comparison set no code; strTxID
        // and vit are set whenever the user's rights loaded, even when the status is nonzero.
        return retVal;
    }
}
}
