/*
 * Runs a set of repository stored procedures: creating a snapshot tree, reading a user's default
 * rights, listing deleted items under a folder, recording history items, undeleting an item, and
 * running a filtered history query. The methods are static and share no state. Each one follows
 * the same pattern: status starts as ERROR, is moved to a method-specific failure code once a
 * connection is present, stored-procedure and parameter names are looked up through
 * conn.GetDbResource, and status becomes 0 only after the database work succeeds. When the
 * connection's log level is 1, each method writes a timed "started" entry and, if it returns
 * normally, a matching "finished" entry. QueryHistory is the one method that hands its open
 * SqlDataReader back to the caller, who must read and close it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using VaultLib;
using VaultServiceBase;


#pragma warning disable 1591

namespace VaultServiceSQL
{
    public partial class VaultSqlSCC : VaultSqlBase
    {
        /// <summary>
        /// Runs the snapshot procedure and reads two result sets. The first holds share hints and
        /// goes into htShareHints. The second is passed to VaultRepUtil.BuildTree to build
        /// vfSnapshot, with htShares filled along the way. If the command itself fails, the method
        /// returns FILE_SNAPSHOT_FAIL + 4 without throwing. Once a reader is obtained, any nonzero
        /// outcome throws VaultBuildTreeException carrying the status, so a caller that gets a
        /// return value of 0 has a named, pinned snapshot folder.
        /// </summary>
        public static int CreateSnapshot(VaultSqlConn conn, int nRepID, long nObjID, long nObjVerID, VaultDateTime dtMod, 
            string strSnapshotName, long nTxID, int nTxItem, 
            string strItemPath, string strComment, string strMiscInfo, HybridDictionary htTxModifiedItems,
            out VaultFolder vfSnapshot, out Hashtable htShares, out Hashtable htShareHints
            )
        {
            string methodName = null;

            // The out values are set before any early exit. With a null conn, the caller still
            // gets a null folder, two empty tables and ERROR.
            vfSnapshot = null;
            htShares = new Hashtable();
            htShareHints = new Hashtable();

            int status = (int)VaultServerErrors.ERROR;

            if (conn != null)
            {
                // This is the fallback code for the case where a reader is obtained but no second
                // result set follows, or the procedure's return value is nonzero.
                status = (int)(VaultServerErrors.FILE_SNAPSHOT_FAIL);

                // methodName is set only here. The "finished" entry near the end is written only
                // when this branch ran, so start and finish entries always pair up.
                if (conn.GetLogLevel() == 1)
                {
                    /// timed logging
                    methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} started.", methodName));
                }

                SqlCommand sqlCreateSnapshotProc = conn.CreateSqlStoredProc(conn.GetDbResource("CreateSnapshot"));

                /// params
                SqlParameter sqlRepIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                sqlRepIDParam.Value = nRepID;
                sqlCreateSnapshotProc.Parameters.Add(sqlRepIDParam);

                SqlParameter sqlObjIDParam = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                sqlObjIDParam.Value = nObjID;
                sqlCreateSnapshotProc.Parameters.Add(sqlObjIDParam);

                SqlParameter sqlObjVerIDParam = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                sqlObjVerIDParam.Value = nObjVerID;
                sqlCreateSnapshotProc.Parameters.Add(sqlObjVerIDParam);

                SqlParameter sqlModDateParam = new SqlParameter(conn.GetDbResource("ModDateParam"), SqlDbType.DateTime);
                // The modification date is clamped into the range a SQL DateTime column accepts
                // before it is sent. A date earlier than VaultDateTime.MinSQLValue is sent as that
                // minimum, and a later one is sent as MaxSQLValue.
                if (dtMod < VaultDateTime.MinSQLValue)
                    dtMod = VaultDateTime.MinSQLValue;
                else if (dtMod > VaultDateTime.MaxSQLValue)
                    dtMod = VaultDateTime.MaxSQLValue;

                // Dates go to the database in universal time. This matches the reads in
                // ListDeletedObjects, which convert the stored values back to local time.
                sqlModDateParam.Value = dtMod.ToUniversalDateTime();
                sqlCreateSnapshotProc.Parameters.Add(sqlModDateParam);

                SqlParameter sqlLabelNameParam = new SqlParameter(conn.GetDbResource("LabelNameParam"),
                    SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_NAME);
                // A snapshot name longer than MAX_LEN_NAME is cut to its first MAX_LEN_NAME
                // characters. strSnapshotName must be non-null because its Length is read. The
                // untruncated name is still the one assigned to vfSnapshot.Name later.
                sqlLabelNameParam.Value = (strSnapshotName.Length <= (int)(VaultDBLenInfo.MAX_LEN_NAME)) ? strSnapshotName : strSnapshotName.Substring(0, (int)(VaultDBLenInfo.MAX_LEN_NAME));
                sqlCreateSnapshotProc.Parameters.Add(sqlLabelNameParam);

                SqlParameter sqlTxIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                sqlTxIDParam.Value = nTxID;
                sqlCreateSnapshotProc.Parameters.Add(sqlTxIDParam);

                SqlParameter sqlTxItemParam = new SqlParameter(conn.GetDbResource("TxItemParam"), SqlDbType.Int);
                sqlTxItemParam.Value = nTxItem;
                sqlCreateSnapshotProc.Parameters.Add(sqlTxItemParam);

                SqlParameter sqlItemPathParam = new SqlParameter(conn.GetDbResource("ItemPathParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_TXITEM_PATH);
                sqlItemPathParam.Value = strItemPath;
                sqlCreateSnapshotProc.Parameters.Add(sqlItemPathParam);

                // The comment parameter is added only for a non-empty comment. A null or empty
                // comment leaves the parameter off the command entirely.
                if (strComment != null && strComment.Length > 0)
                {
                    SqlParameter sqlTxCommentParam = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar,
                        (int)VaultDBLenInfo.MAX_LEN_TX_COMMENT);
                    sqlTxCommentParam.Value = (strComment.Length <= (int)(VaultDBLenInfo.MAX_LEN_TX_COMMENT)) ? strComment : strComment.Substring(0, (int)(VaultDBLenInfo.MAX_LEN_TX_COMMENT));
                    sqlCreateSnapshotProc.Parameters.Add(sqlTxCommentParam);

                }

                SqlParameter sqlMiscInfoParam = new SqlParameter(conn.GetDbResource("MiscInfo1Param"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_OBJECT_VERSION_MISCINFO);
                // strMiscInfo must be non-null because its Length is read. Text past
                // MAX_LEN_OBJECT_VERSION_MISCINFO characters is dropped.
                sqlMiscInfoParam.Value = (strMiscInfo.Length <= (int)(VaultDBLenInfo.MAX_LEN_OBJECT_VERSION_MISCINFO)) ? strMiscInfo : strMiscInfo.Substring(0,
                    (int)(VaultDBLenInfo.MAX_LEN_OBJECT_VERSION_MISCINFO));
                sqlCreateSnapshotProc.Parameters.Add(sqlMiscInfoParam);

                // In ADO.NET, a ReturnValue parameter is filled only after the reader is closed.
                // That is why its Value is checked only after the Close call further down.
                SqlParameter sqlErrorReturnCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                sqlErrorReturnCode.Direction = ParameterDirection.ReturnValue;
                sqlCreateSnapshotProc.Parameters.Add(sqlErrorReturnCode);

                SqlDataReader sqlDataReader = null;

                try
                {
                    sqlDataReader = sqlCreateSnapshotProc.ExecuteReader();
                }
                catch (System.Exception exc)
                {
                    conn.LogException(exc);
                    // The +4 offset marks a failure while executing the procedure. It differs from
                    // the bare FILE_SNAPSHOT_FAIL (missing result set or nonzero return value) and
                    // the +8 used for an unexpected tree-building error. This path returns the
                    // code rather than throwing.
                    status = (int)(VaultServerErrors.FILE_SNAPSHOT_FAIL + 4);
                    
                    if (sqlDataReader != null)
                    {
                        if (!sqlDataReader.IsClosed)
                            sqlDataReader.Close();

                        sqlDataReader = null;
                    }
                }

                /// there should be 2 record sets for this to return; first is the share hints, then
                /// we switch to using our standard form of newline datarows
                if (sqlDataReader != null)
                {
                    /// share hint
                    long nShareObjID = 0;
                    long nShareTXID = 0;
                    byte[] shareData = new byte[16];

                    // Each row of the first result set is one share hint. nObjID and nObjVerID are
                    // reused as loop variables here; their original values were already copied
                    // into the command parameters above, so overwriting them does not change what
                    // was sent.
                    while (sqlDataReader.Read())
                    {
                        nObjID = sqlDataReader.GetInt64(0);
                        nObjVerID = sqlDataReader.GetInt64(1);
                        nShareObjID = sqlDataReader.GetInt64(2);
                        nShareTXID = sqlDataReader.GetInt64(3);
                        // Column 4 is read as exactly 16 bytes into the same shareData buffer on
                        // every row.
                        sqlDataReader.GetBytes(4, 0, shareData, 0, 16);

                        // Hints are keyed by VaultShareHint.GetHashKey over the 16 bytes and the
                        // object ID. The indexer assignment means a later row with the same key
                        // replaces the earlier hint rather than failing.
                        htShareHints[VaultShareHint.GetHashKey(shareData, nObjID)] = new VaultShareHint(nObjID, nObjVerID, nShareObjID, nShareTXID, shareData);

                    }

                    // NextResult moves the reader to the second result set, which BuildTree
                    // consumes. If no second set exists, status stays FILE_SNAPSHOT_FAIL and the
                    // throw below is reached.
                    if (sqlDataReader.NextResult())
                    {
                        status = 0;

                        /// build the folder/file tree
                        try
                        {
                            // BuildTree walks the reader's remaining rows to build vfSnapshot. It
                            // uses the share hints gathered above and adds to htShares.
                            VaultRepUtil.BuildTree(sqlDataReader, 0, nTxID, htShareHints,
                                htShares, htTxModifiedItems, (int)VaultBuildTreeType.Snapshot, true, 0, ref vfSnapshot);
                        }
                        catch (VaultDbTreeException e)
                        {
                            vfSnapshot = null;
                            conn.LogException(e);
                            // Tree-building exceptions carry their own status code, which is kept
                            // so the throw below passes it on unchanged.
                            status = e.StatusCode;
                        }
                        catch (VaultBuildTreeException e)
                        {
                            vfSnapshot = null;
                            conn.LogException(e);
                            status = e.StatusCode;
                        }
                        catch (System.Exception exc)
                        {
                            vfSnapshot = null;
                            conn.LogException(exc);
                            // Any other exception during tree building is reported as
                            // FILE_SNAPSHOT_FAIL + 8.
                            status = (int)(VaultServerErrors.FILE_SNAPSHOT_FAIL + 8);
                        }
                    }

                    // The reader is closed before sqlErrorReturnCode.Value is read, because the
                    // procedure's return value only becomes available after the close.
                    if (!sqlDataReader.IsClosed)
                        sqlDataReader.Close();

                    if (status == 0)
                    {
                        // The tree can be built successfully while the procedure still reports a
                        // nonzero return value. That case is turned back into FILE_SNAPSHOT_FAIL.
                        if ((int)sqlErrorReturnCode.Value == 0)
                        {
                            vfSnapshot.Name = strSnapshotName;
                            // The snapshot folder is pinned to its own object version, and its
                            // TxAction is set to the Snapshot request type.
                            vfSnapshot.PinFromObjVerID = vfSnapshot.ObjVerID;
                            vfSnapshot.TxAction = (int)VaultRequestType.Snapshot;
                        }
                        else
                            status = (int)(VaultServerErrors.FILE_SNAPSHOT_FAIL);
                    }

                    // Every failure after a reader was obtained ends in this throw, and vfSnapshot
                    // is cleared first. The return statement below is therefore reached only with
                    // 0, or with the codes from the null-conn and execute-failure paths.
                    if (status != 0)
                    {
                        vfSnapshot = null;
                        throw new VaultBuildTreeException(status);
                    }
                }
            }

            // When the method exits by exception, this "finished" entry is not written.
            if (methodName != null)
            {
                conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} finished.", methodName));
            }
	        
            // Possible results: 0 on success, ERROR when conn is null, and FILE_SNAPSHOT_FAIL + 4
            // when execution failed.
            return status;

        }



        /// <summary>
        /// Reads a single integer of default rights for nUserID into nDefaultRights. Database
        /// failures throw VaultDbException(GET_RIGHTS_FAIL) rather than being returned.
        /// nDefaultRights is left untouched unless a value is read.
        /// </summary>
        public static int GetDefaultRightsForUser(ref VaultSqlConn conn, int nUserID, ref uint nDefaultRights)
        {
            string methodName = null;
            int status = (int)VaultServerErrors.ERROR;;

            if (conn != null)
            {
                // ACCESS_DENIED is the result only if conn is present but no reader comes back. A
                // null conn still returns ERROR.
                status = (int)VaultServerErrors.ACCESS_DENIED;

                if (conn.GetLogLevel() == 1)
                {
                    /// timed logging
                    methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} started.", methodName));
                }

                SqlCommand getUsersRightsForUserProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListDefaultRightsForUser"));

                SqlParameter userIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                userIDParam.Value = nUserID;
                getUsersRightsForUserProc.Parameters.Add(userIDParam);

                SqlDataReader sqlDataReader = null;

                try
                {
                    // SingleResult | SingleRow tells the provider that only the first row of the
                    // first result set will be used.
                    sqlDataReader = getUsersRightsForUserProc.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                }
                catch (System.Exception exc)
                {
                    conn.LogException(exc);
                    status = (int)VaultServerErrors.GET_RIGHTS_FAIL;

                    if (sqlDataReader != null)
                    {
                        if (!sqlDataReader.IsClosed)
                            sqlDataReader.Close();
                    }
                    // An execute failure is logged and then rethrown as VaultDbException. No
                    // "finished" log entry follows in this case.
                    throw new VaultDbException(status);
                }

                if (sqlDataReader != null)
                {
                    try
                    {
                        // The return value of Read is ignored. If the procedure returns no row,
                        // GetInt32 throws, and the catch below turns that into GET_RIGHTS_FAIL.
                        sqlDataReader.Read();
                        // The signed column value is cast to uint with its bits kept. For example,
                        // -1 would become 4294967295 under the default unchecked arithmetic.
                        nDefaultRights = (uint)sqlDataReader.GetInt32(0);
                        status = 0;
                    }
                    catch (System.Exception exc)
                    {
                        conn.LogException(exc);
                        status = (int)VaultServerErrors.GET_RIGHTS_FAIL;
                        throw new VaultDbException(status);
                    }
                    finally
                    {
                        // The reader is closed in finally, so it is closed both on success and
                        // when the catch rethrows.
                        if (!sqlDataReader.IsClosed)
                            sqlDataReader.Close();
                    }
                }
            }

            if (methodName != null)
            {
                conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} finished.", methodName));
            }

            // When the method returns, the value is 0 on success, or ERROR when conn is null.
            return status;

        }




        /// <summary>
        /// Lists the deleted items directly under folderID and appends one VaultDeletedObject per
        /// row to deletedlist. Failures are logged and reported through the return code, never
        /// thrown. The caller must pass a non-null collection.
        /// </summary>
        public static int ListDeletedObjects(VaultSqlConn conn, int repID, long folderID, string folderPath, ref VaultDeletedObjectColl deletedlist)
        {
            string methodName = null;
            int status = (int)VaultServerErrors.ERROR;

            if (conn != null)
            {
                // QRY_FOLDER_FAIL + 4 remains the result if execution fails or any row cannot be
                // read.
                status = (int)(VaultServerErrors.QRY_FOLDER_FAIL + 4);

                if (conn.GetLogLevel() == 1)
                {
                    /// timed logging
                    methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} started.", methodName));
                }

                SqlCommand listDeletedObjectsProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListDeletedObjects"));

                SqlParameter sqlRepIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                sqlRepIDParam.Value = repID;
                listDeletedObjectsProc.Parameters.Add(sqlRepIDParam);

                SqlParameter sqlFolderIDParam = new SqlParameter(conn.GetDbResource("OwnerFolderIDParam"), SqlDbType.BigInt);
                sqlFolderIDParam.Value = folderID;
                listDeletedObjectsProc.Parameters.Add(sqlFolderIDParam);

                SqlDataReader sqlDataReader = null;

                try
                {
                    // Only the first result set is read.
                    sqlDataReader = listDeletedObjectsProc.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (System.Exception e)
                {
                    // Execution errors are logged and not rethrown. The reader stays null, so the
                    // row loop is skipped and the failure code is returned.
                    conn.LogException(e);
                    
                    if (sqlDataReader != null)
                    {
                        if (!sqlDataReader.IsClosed)
                            sqlDataReader.Close();

                        sqlDataReader = null;
                    }
                }

                if (sqlDataReader != null)
                {
                    try
                    {
                        while (sqlDataReader.Read())
                        {
                            // Column layout as read here: 0 object ID (Int64), 1 an Int16 passed
                            // as the first constructor argument, 2 the name, 3 and 6 dates, 4 and
                            // 5 further Int64 values.
                            string name = sqlDataReader.GetString(2);

                            // The full path is the caller's folderPath, a '/', and the name; for
                            // example "$/src" and "a.cs" give "$/src/a.cs". Both dates are
                            // converted with ToLocalTime. A DateTime read from SQL has an
                            // unspecified Kind, and ToLocalTime treats that as UTC, which matches
                            // the universal-time writes elsewhere.
                            VaultDeletedObject obj = new VaultDeletedObject((int)sqlDataReader.GetInt16(1), (long)sqlDataReader.GetInt64(0), name,
                                String.Format("{0}{1}{2}", folderPath, '/', name),
                                new VaultDateTime(sqlDataReader.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind),
                                (long)sqlDataReader.GetInt64(4),
                                (long)sqlDataReader.GetInt64(5),
                                 new VaultDateTime(sqlDataReader.GetDateTime(6).ToLocalTime(), VaultDateTime.LocalKind));

                            // Items are added as they are read. If a later row throws, the items
                            // already added stay in deletedlist even though the method returns a
                            // failure code.
                            deletedlist.Add(obj);
                        }

                        // Status becomes 0 only after every row has been read without error.
                        status = 0;
                    }
                    catch (System.Exception exc)
                    {
                        conn.LogException(exc);
                    }
                    finally
                    {
                        if (!sqlDataReader.IsClosed)
                            sqlDataReader.Close();
                    }
                }

                // This "finished" entry sits inside the conn check. A null conn skips it, just as
                // it skips the "started" entry.
                if (methodName != null)
                {
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} finished.", methodName));
                }

            }

            return status;

        }


        /// <summary>
        /// Passes a transaction ID and an XML document to the history-item procedure. Returns 0
        /// only when the procedure's return value is 0. A nonzero return value comes back as
        /// HISTORY_SET_FAIL, while an exception is logged and thrown as
        /// VaultDbException(HISTORY_SET_FAIL).
        /// </summary>
        public static int CreateHistoryItems(VaultSqlConn conn, long nTxID, string strXml)
        {
            string methodName = null;
            int status = (int)VaultServerErrors.ERROR;

            if (conn != null)
            {
                status = (int)VaultServerErrors.HISTORY_SET_FAIL;

                if (conn.GetLogLevel() == 1)
                {
                    /// timed logging
                    methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} started.", methodName));
                }

                SqlCommand SetHistoryProc = conn.CreateSqlStoredProc(conn.GetDbResource("CreateHistoryItems"));

                /// VERY IMPORTANT CODE -- it is expected that this will be a long
                /// running process
                SetHistoryProc.CommandTimeout = Int32.MaxValue - 100;

                // Despite the variable's name, this parameter carries the transaction ID, bound
                // under the TxIDParam resource name.
                SqlParameter sqlRepIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                sqlRepIDParam.Value = nTxID;
                SetHistoryProc.Parameters.Add(sqlRepIDParam);

                // NText has no fixed length, so the whole XML string is sent without truncation.
                SqlParameter sqlXMLParam = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
                sqlXMLParam.Value = strXml;
                SetHistoryProc.Parameters.Add(sqlXMLParam);

                SqlParameter sqlErrorReturnCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                sqlErrorReturnCode.Direction = ParameterDirection.ReturnValue;
                SetHistoryProc.Parameters.Add(sqlErrorReturnCode);

                try
                {
                    // ExecuteNonQuery reads no rows, so the ReturnValue parameter is filled as
                    // soon as the call completes and can be checked on the next line.
                    SetHistoryProc.ExecuteNonQuery();

                    if ((int)sqlErrorReturnCode.Value == 0)
                    {
                        status = 0;
                    }
                }
                catch (System.Exception e)
                {
                    conn.LogException(e);
                    // status is still HISTORY_SET_FAIL here, because it is set to 0 only after a
                    // successful return value check.
                    throw new VaultDbException(status);
                }
            }

            if (methodName != null)
            {
                conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} finished.", methodName));
            }

            return status;
        }

        /// <summary>
        /// Restores a deleted item through the undelete procedure. The first result set fills hash
        /// with one VaultUndeletedObjectInfo per object ID, and the second adds owner folder IDs to
        /// those entries. After that, the ref arguments are overwritten from the output parameters.
        /// The caller must pass a non-null hash, and entries are added to the caller's table.
        /// </summary>
        public static int UndeleteFSObject(VaultSqlConn conn, string name,
            int nRepID, long folderID, long deletionID,
            long nTxID, int nTxItem, string strItemPath, string strTxComment,
            ref long objid, ref long objverid, ref long pinnedFromObjVerId, ref ushort objproperties, ref Hashtable hash)
        {
            string methodName = null;
            int status = (int)VaultServerErrors.ERROR;

            if (conn != null)
            {
                // Starts at OK. Any exception along the way replaces it with FILE_UNDEL_FAIL + 4.
                // The procedure's own return value is collected in a parameter but does not affect
                // status.
                status = (int)VaultServerErrors.OK;

                if (conn.GetLogLevel() == 1)
                {
                    /// timed logging
                    methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} started.", methodName));
                }

                SqlCommand undeleteFSObjectProc = conn.CreateSqlStoredProc(conn.GetDbResource("UndeleteFSObject"));

                SqlParameter sqlNameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_NAME);
                sqlNameParam.Value = name;
                undeleteFSObjectProc.Parameters.Add(sqlNameParam);

                SqlParameter sqlDeletionIDParam = new SqlParameter(conn.GetDbResource("DeletionIDParam"), SqlDbType.BigInt);
                sqlDeletionIDParam.Value = deletionID;
                undeleteFSObjectProc.Parameters.Add(sqlDeletionIDParam);

                SqlParameter sqlRepIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                sqlRepIDParam.Value = nRepID;
                undeleteFSObjectProc.Parameters.Add(sqlRepIDParam);

                SqlParameter sqlFolderIDParam = new SqlParameter(conn.GetDbResource("OwnerFolderIDParam"), SqlDbType.BigInt);
                sqlFolderIDParam.Value = folderID;
                undeleteFSObjectProc.Parameters.Add(sqlFolderIDParam);

                /// attempt to restore the original IDs whenever possible. We don't
                /// pass pinnedfrom ID because we always recreate pins.
                SqlParameter sqlObjIDParam = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                // The object ID goes in as the requested ID and comes back, through InputOutput,
                // as the ID actually used. It is copied to objid after the readers are done.
                sqlObjIDParam.Value = objid;
                sqlObjIDParam.Direction = ParameterDirection.InputOutput;
                undeleteFSObjectProc.Parameters.Add(sqlObjIDParam);

                SqlParameter sqlTxIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                sqlTxIDParam.Value = nTxID;
                undeleteFSObjectProc.Parameters.Add(sqlTxIDParam);

                SqlParameter sqlTxItemParam = new SqlParameter(conn.GetDbResource("TxItemParam"), SqlDbType.Int);
                sqlTxItemParam.Value = nTxItem;
                undeleteFSObjectProc.Parameters.Add(sqlTxItemParam);

                SqlParameter sqlItemPathParam = new SqlParameter(conn.GetDbResource("ItemPathParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_TXITEM_PATH);
                sqlItemPathParam.Value = strItemPath;
                undeleteFSObjectProc.Parameters.Add(sqlItemPathParam);

                // As in CreateSnapshot, the comment parameter is sent only when non-empty and is
                // cut to MAX_LEN_TX_COMMENT characters.
                if (strTxComment != null && strTxComment.Length > 0)
                {
                    SqlParameter sqlTxCommentParam = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar,
                        (int)VaultDBLenInfo.MAX_LEN_TX_COMMENT);
                    sqlTxCommentParam.Value = (strTxComment.Length <= (int)(VaultDBLenInfo.MAX_LEN_TX_COMMENT)) ? strTxComment : strTxComment.Substring(0, (int)(VaultDBLenInfo.MAX_LEN_TX_COMMENT));
                    undeleteFSObjectProc.Parameters.Add(sqlTxCommentParam);
                }

                // These three outputs have no input value. They are read only after the reader is
                // closed, because ADO.NET fills output parameters only at that point.
                SqlParameter sqlObjVerIDParam = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                sqlObjVerIDParam.Direction = ParameterDirection.Output;
                undeleteFSObjectProc.Parameters.Add(sqlObjVerIDParam);

                SqlParameter sqlObjPropertiesParam = new SqlParameter(conn.GetDbResource("ObjectPropertiesParam"), SqlDbType.SmallInt);
                sqlObjPropertiesParam.Direction = ParameterDirection.Output;
                undeleteFSObjectProc.Parameters.Add(sqlObjPropertiesParam);

                SqlParameter sqlPinnedFromObjVerIDParam = new SqlParameter(conn.GetDbResource("PinnedFromObjVerIDParam"), SqlDbType.BigInt);
                sqlPinnedFromObjVerIDParam.Direction = ParameterDirection.Output;
                undeleteFSObjectProc.Parameters.Add(sqlPinnedFromObjVerIDParam);

                SqlParameter sqlErrorReturnCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                sqlErrorReturnCode.Direction = ParameterDirection.ReturnValue;
                undeleteFSObjectProc.Parameters.Add(sqlErrorReturnCode);

                SqlDataReader sqlDataReader = null;

                try
                {
                    // The procedure returns two result sets: object ID with its most recent
                    // version ID, then object ID with an owner folder ID.
                    sqlDataReader = undeleteFSObjectProc.ExecuteReader();
                    
                    if (sqlDataReader != null)
                    {
                        long thisObjID = 0;

                        /// we're collecting objectids and theoretically there would be a 1-100
                        /// relationship between ID's and objverID; however we need the latest
                        /// in-case of a dupe which will be incremented on
                        while (sqlDataReader.Read())
                        {
                            VaultUndeletedObjectInfo info = new VaultUndeletedObjectInfo();

                            // Column 1 is read before the key check, so an info object is built
                            // even for rows whose ID is already in hash.
                            info.MostRecentObjVerID = (long)sqlDataReader.GetInt64(1);

                            try
                            {
                                thisObjID = (long)sqlDataReader.GetInt64(0);

                                // Only the first row seen for each object ID is stored. Later rows
                                // with the same ID are skipped, and an entry the caller already
                                // put in hash is kept.
                                if (!hash.ContainsKey(thisObjID))
                                    hash.Add(thisObjID, info);
                            }
                            catch (System.ArgumentException)
                            {
                                /// end of events
                            }

                        }

                        /// get the history events
                        sqlDataReader.NextResult();

                        if (sqlDataReader != null)
                        {
                            while (sqlDataReader.Read())
                            {
                                try
                                {
                                    // Owner rows must name an object ID that is already in hash.
                                    // An unknown ID makes the lookup return null, and the
                                    // resulting exception goes to the outer catch, giving
                                    // FILE_UNDEL_FAIL + 4.
                                    thisObjID = (long)sqlDataReader.GetInt64(0);
                                    long ownerFolderID = (long)sqlDataReader.GetInt64(1);

                                    ((VaultUndeletedObjectInfo)hash[thisObjID]).AddOwner(ownerFolderID);
                                }
                                catch (System.ArgumentException)
                                {
                                    /// end of events
                                }
                            }

                            // The reader is closed and set to null here so that the output
                            // parameters below can be read and the finally block does no second
                            // close.
                            if (!sqlDataReader.IsClosed)
                                sqlDataReader.Close();
                            sqlDataReader = null;

                            status = 0;
                        }
                        else
                        {
                            status = (int)(VaultServerErrors.FILE_UNDEL_FAIL + 4);
                        }

                        // If any output came back as DBNull, these casts throw, and the method
                        // ends with FILE_UNDEL_FAIL + 4.
                        objid = (long)sqlObjIDParam.Value;
                        pinnedFromObjVerId = (long)sqlPinnedFromObjVerIDParam.Value;
                        objverid = (long)sqlObjVerIDParam.Value;
                        // The SmallInt output is boxed as a short, and unboxing requires that
                        // exact type, so it is unboxed to short first and then reinterpreted as
                        // ushort. For example, -1 becomes 65535.
                        objproperties = (ushort)(short)sqlObjPropertiesParam.Value;
                    }
                }
                catch (System.Exception e)
                {
                    conn.LogException(e);
                    // When this catch runs, ref values assigned before the exception keep their
                    // new values, and entries already added to hash stay there.
                    status = (int)(VaultServerErrors.FILE_UNDEL_FAIL + 4);
                }
                finally
                {
                    // This closes the reader only when the main path did not already close it,
                    // such as after an exception partway through reading.
                    if (sqlDataReader != null)
                    {
                        if (!sqlDataReader.IsClosed)
                            sqlDataReader.Close();
                    }
                }
            }

            if (methodName != null)
            {
                conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} finished.", methodName));
            }

            return status;
        }

        /// <summary>
        /// Translates a VaultHistoryQueryRequest into parameters for the history procedure and
        /// returns the open reader through dr. The caller owns dr and must close it. Optional
        /// filters are sent only when the request sets them, so an unset filter means the parameter
        /// is absent. The request object can be modified: with INCLUDE_PAST, its EndDate is
        /// overwritten.
        /// </summary>
        public static int QueryHistory(VaultSqlConn conn, int nUserID, int nRowLimit, long nTxID, VaultHistoryQueryRequest hqr, ref SqlDataReader dr)
        {
            string methodName = null;
            int status = (int)VaultServerErrors.ERROR;

            if (conn != null)
            {
                /// qryshow defaults to true if the filters call for it to be false, it'll be overridden
                bool qryShowDefault = true;
                // QRY_FOLDER_FAIL is the code thrown if execution fails. Any other outcome with a
                // conn returns 0.
                status = (int)(VaultServerErrors.QRY_FOLDER_FAIL);

                if (conn.GetLogLevel() == 1)
                {
                    /// timed logging
                    methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} started.", methodName));
                }

                string paramList;
                SqlCommand queryHistoryProc = conn.CreateSqlStoredProc(conn.GetDbResource("QueryHistory"));

                /// query specific params
                SqlParameter sqlUserIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                sqlUserIDParam.Value = nUserID;
                queryHistoryProc.Parameters.Add(sqlUserIDParam);

                /// our main objects
                SqlParameter sqlRepIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                sqlRepIDParam.Value = hqr.RepID;
                queryHistoryProc.Parameters.Add(sqlRepIDParam);

                SqlParameter sqlTxIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                sqlTxIDParam.Value = nTxID;
                queryHistoryProc.Parameters.Add(sqlTxIDParam);

                SqlParameter sqlObjIDParam = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                // TopID and TopName identify the item whose history is queried. Recursive, sent a
                // few parameters later, controls whether items beneath it are included.
                sqlObjIDParam.Value = hqr.TopID;
                queryHistoryProc.Parameters.Add(sqlObjIDParam);

                SqlParameter sqlObjTypeParam = new SqlParameter(conn.GetDbResource("ObjPropsParam"), SqlDbType.SmallInt);
                sqlObjTypeParam.Value = hqr.Type;
                queryHistoryProc.Parameters.Add(sqlObjTypeParam);

                SqlParameter sqlObjNameParam = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_TXITEM_PATH);
                sqlObjNameParam.Value = hqr.TopName;
                queryHistoryProc.Parameters.Add(sqlObjNameParam);

                SqlParameter sqlRecursiveParam = new SqlParameter(conn.GetDbResource("RecursiveParam"), SqlDbType.Bit);
                sqlRecursiveParam.Value = hqr.Recursive;
                queryHistoryProc.Parameters.Add(sqlRecursiveParam);

                SqlParameter sqlFolderSeparatorChar = new SqlParameter(conn.GetDbResource("SeparatorParam"), SqlDbType.NVarChar, 1);
                // The separator '/' and the comma are sent as parameters; the comma is the
                // delimiter for every list built below.
                sqlFolderSeparatorChar.Value = '/';
                queryHistoryProc.Parameters.Add(sqlFolderSeparatorChar);

                SqlParameter sqlComaSeparatorChar = new SqlParameter(conn.GetDbResource("SplitCharParam"), SqlDbType.NChar, 1);
                sqlComaSeparatorChar.Value = ","; //For IN clause
                queryHistoryProc.Parameters.Add(sqlComaSeparatorChar);

                /// optionals
                if (hqr.SubstringType != (int)VaultHistoryQueryRequest.ENUM_SUBSTRINGTYPE.NONE && hqr.Substrings != null && hqr.Substrings.Length > 0)
                {
                    // The name filter is sent only when a substring type is chosen and at least
                    // one substring is given. The type and the list are always sent together.
                    SqlParameter sqlNameFilterType = new SqlParameter(conn.GetDbResource("NameFilterTypeParam"), SqlDbType.TinyInt);
                    sqlNameFilterType.Value = hqr.SubstringType;
                    queryHistoryProc.Parameters.Add(sqlNameFilterType);

                    string sExtDelimitter = "";
                    if (hqr.SubstringType == (int)VaultHistoryQueryRequest.ENUM_SUBSTRINGTYPE.FILE_EXT)
                    {
                        // Only extension filters use the delimiter resource. For other types it
                        // stays empty and nothing is prepended.
                        sExtDelimitter = conn.GetDbResource("FileExtDelimitter");
                    }

                    ///create a comma seperated list
                    StringBuilder csb = new StringBuilder();
                    foreach (string ss in hqr.Substrings)
                    {
                        string sTempSubstring = ss;
                        string sSubStringOld;
                        // Runs of asterisks are collapsed until nothing changes. A single Replace
                        // pass halves a run, so "****.txt" becomes "**.txt" and then "*.txt".
                        do
                        {
                            sSubStringOld = sTempSubstring;
                            sTempSubstring = sTempSubstring.Replace("**", "*"); //In case they passed in "*.*,aaaa*.*"
                        } while (sSubStringOld != sTempSubstring);

                        // An extension that lacks the delimiter gets it prepended, so "txt" and a
                        // delimited form of "txt" produce the same filter entry.
                        if (hqr.SubstringType == (int)VaultHistoryQueryRequest.ENUM_SUBSTRINGTYPE.FILE_EXT
                            && !sTempSubstring.StartsWith(sExtDelimitter))
                        {
                            sTempSubstring = sExtDelimitter + sTempSubstring;
                        }
                        csb.AppendFormat("{0}{1}", sTempSubstring, ",");
                    }
                    // Each item was added with a trailing comma, and the last one is removed here.
                    // For example, "*.cs,*.txt," becomes "*.cs,*.txt".
                    paramList = csb.Remove(csb.Length - 1, ",".Length).ToString();
                    SqlParameter sqlNameFilterList = new SqlParameter(conn.GetDbResource("NameFilterListParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_TXITEM_PATH_LIST);
                    sqlNameFilterList.Value = paramList;
                    queryHistoryProc.Parameters.Add(sqlNameFilterList);
                }

                if (hqr.Users != null && hqr.Users.Length > 0)
                {
                    StringBuilder csb = new StringBuilder();
                    foreach (VaultUser userTmp in hqr.Users)
                    {
                        // User filters are sent as a comma-separated list of numeric user IDs. For
                        // example, users 3 and 7 give "3,7".
                        csb.AppendFormat("{0}{1}", userTmp.UserID, ",");
                    }
                    paramList = csb.Remove(csb.Length - 1, ",".Length).ToString();
                    SqlParameter sqlUserFilterList = new SqlParameter(conn.GetDbResource("UserFilterListParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_USERIDS_LIST);
                    sqlUserFilterList.Value = paramList;
                    queryHistoryProc.Parameters.Add(sqlUserFilterList);
                }

                if (hqr.Actions != null && hqr.Actions.Length > 0)
                {
                    qryShowDefault = false; //If they are looking for specific transaction types, assume they don't want the pins

                    StringBuilder csb = new StringBuilder();
                    foreach (long actionTmp in hqr.Actions)
                    {
                        // Each requested type maps to one or more TX_ACTIONS codes written as
                        // bytes, so one request type can match several stored actions. Requesting
                        // both ADD and SHARE puts both of their codes in the list twice.
                        switch (actionTmp)
                        {
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.CHECKIN:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.CHECKIN), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.ADD:
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.SHARE:
                                // ADD and SHARE both expand to the same pair of codes, ADD
                                // followed by SHARE.
                                csb.AppendFormat("{0}{1}{2}{1}", (byte)(TX_ACTIONS.ADD), ",", (byte)(TX_ACTIONS.SHARE));
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.PROMOTE:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.PROMOTE), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.CREATE_LABEL:
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.REPLACE_LABEL:
                                // CREATE_LABEL and REPLACE_LABEL both expand to four label codes:
                                // create, destroy, rename and label property set.
                                csb.AppendFormat("{0}{1}{2}{1}{3}{1}{4}{1}",
                                        (byte)(TX_ACTIONS.CREATE_LABEL), ",",
                                        (byte)(TX_ACTIONS.DESTROY_LABEL), (byte)(TX_ACTIONS.RENAME_LABEL), (byte)(TX_ACTIONS.LABEL_PROPERTY_SET));
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.DELETE:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.DELETE), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.DESTROY:
                                // Once DESTROY appears anywhere in Actions, the flag stays true,
                                // because no other case sets it back to false. For example,
                                // {CHECKIN} sends false, while {CHECKIN, DESTROY} or {DESTROY,
                                // CHECKIN} sends true.
                                qryShowDefault = true; //They might be looking for the pins, with the destroy we want them
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.DESTROY), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UPDATE:
                                csb.AppendFormat("{0}{1}{2}{1}", (byte)(TX_ACTIONS.OBJVER_PROPERTY_SET), ",", (byte)(TX_ACTIONS.COPIED));
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UNSHARE:
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.BRANCH:
                                csb.AppendFormat("{0}{1}{2}{1}", (byte)(TX_ACTIONS.UNSHARE), ",", (byte)(TX_ACTIONS.DELINK));
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.RENAME:
                                csb.AppendFormat("{0}{1}{2}{1}", (byte)(TX_ACTIONS.RENAME), ",", (byte)(TX_ACTIONS.MOVE));
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UNPIN:
                                csb.AppendFormat("{0}{1}{2}{1}{3}{1}", (byte)(TX_ACTIONS.UNPIN), ",", (byte)(TX_ACTIONS.UNPIN_OTHER), (byte)(TX_ACTIONS.UNPIN_RECURSIVE));
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.PIN:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.PIN), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.LATEST:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.LATEST), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UNDELETE:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.UNDELETE), ",");
                                break;
                            case (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.OBLITERATE:
                                csb.AppendFormat("{0}{1}", (byte)(TX_ACTIONS.OBLITERATE), ",");
                                break;
                        }
                    }

                    // The action list is trimmed in the same way and sent under the
                    // transaction-type list limit.
                    paramList = csb.Remove(csb.Length - 1, ",".Length).ToString();
                    SqlParameter sqlItemTypeFilterList = new SqlParameter(conn.GetDbResource("ItemTypeListParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_TX_TYPE_LIST);
                    sqlItemTypeFilterList.Value = paramList;
                    queryHistoryProc.Parameters.Add(sqlItemTypeFilterList);
                }

                // A label date filter takes over from the ordinary date filter. When
                // LabelFilterType is set, BeginDate, EndDate and DateFilterType are not read.
                if (hqr.LabelFilterType != (int)VaultHistoryQueryRequest.ENUM_DATEFILTERMODE.NONE)
                {
                    // Each date bound is sent on its own. An empty date leaves that bound off the
                    // command.
                    if (!VaultDate.IsEmptyDate(hqr.LabelBeginDate))
                    {
                        SqlParameter sqlBeginDateParam = new SqlParameter(conn.GetDbResource("BeginDateParam"), SqlDbType.DateTime);
                        sqlBeginDateParam.Value = hqr.LabelBeginDate.ToUniversalDateTime();
                        queryHistoryProc.Parameters.Add(sqlBeginDateParam);
                    }
                    if (!VaultDate.IsEmptyDate(hqr.LabelEndDate))
                    {
                        SqlParameter sqlEndDateParam = new SqlParameter(conn.GetDbResource("EndDateParam"), SqlDbType.DateTime);
                        sqlEndDateParam.Value = hqr.LabelEndDate.ToUniversalDateTime();
                        queryHistoryProc.Parameters.Add(sqlEndDateParam);
                    }
                }
                else
                {
                    ///convert to a day based search
                    if (hqr.DateFilterType == (int)VaultHistoryQueryRequest.ENUM_DATEFILTERMODE.INCLUDE_PAST)
                        hqr.EndDate = VaultDateTime.Today.AddDays(-hqr.IncludePastDays);

                    // With INCLUDE_PAST, EndDate has just been set to today minus IncludePastDays,
                    // so 7 gives a date one week before today. That value is then sent like any
                    // other end date.
                    if (!VaultDate.IsEmptyDate(hqr.BeginDate))
                    {
                        SqlParameter sqlBeginDateParam = new SqlParameter(conn.GetDbResource("BeginDateParam"), SqlDbType.DateTime);
                        sqlBeginDateParam.Value = hqr.BeginDate.ToUniversalDateTime();
                        queryHistoryProc.Parameters.Add(sqlBeginDateParam);
                    }
                    if (!VaultDate.IsEmptyDate(hqr.EndDate))
                    {
                        SqlParameter sqlEndDateParam = new SqlParameter(conn.GetDbResource("EndDateParam"), SqlDbType.DateTime);
                        sqlEndDateParam.Value = hqr.EndDate.ToUniversalDateTime();
                        queryHistoryProc.Parameters.Add(sqlEndDateParam);
                    }
                }

                // HAS_COMMENT sends only the must-have-comment flag. Any other non-NONE mode sends
                // the comment substring instead, and only if it is non-empty.
                if (hqr.CommentFilter != (int)VaultHistoryQueryRequest.ENUM_TXCOMMENTFILTERMODE.NONE)
                {
                    if (hqr.CommentFilter == (int)VaultHistoryQueryRequest.ENUM_TXCOMMENTFILTERMODE.HAS_COMMENT)
                    {
                        SqlParameter sqlMustHaveCommentParam = new SqlParameter(conn.GetDbResource("MustHaveCommentParam"), SqlDbType.Bit);
                        sqlMustHaveCommentParam.Value = 1;
                        queryHistoryProc.Parameters.Add(sqlMustHaveCommentParam);
                    }
                    else
                    {
                        // The comment substring is sent in full, declared with the path length
                        // limit rather than the comment limit.
                        if (hqr.CommentSubstring != null && hqr.CommentSubstring.Length > 0)
                        {
                            SqlParameter sqlTxCommentParam = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_TXITEM_PATH);
                            sqlTxCommentParam.Value = hqr.CommentSubstring;
                            queryHistoryProc.Parameters.Add(sqlTxCommentParam);
                        }
                    }
                }

                // Sort keys are sent as a comma-separated list of their numeric values, in the
                // order they appear in the request.
                if (hqr.Sorts != null && hqr.Sorts.Length > 0)
                {
                    StringBuilder csb = new StringBuilder();
                    foreach (long actionTmp in hqr.Sorts)
                    {
                        csb.AppendFormat("{0}{1}", actionTmp, ",");
                    }
                    paramList = csb.Remove(csb.Length - 1, ",".Length).ToString();
                    SqlParameter sqlSortListParam = new SqlParameter(conn.GetDbResource("SortListParam"), SqlDbType.NVarChar, (int)VaultDBLenInfo.MAX_LEN_COMMAND_LIST);
                    sqlSortListParam.Value = paramList;
                    queryHistoryProc.Parameters.Add(sqlSortListParam);
                }

                // The row limit and the show flag are always sent. The flag is true unless an
                // action filter turned it off without including DESTROY.
                SqlParameter sqlRowLimitParam = new SqlParameter(conn.GetDbResource("RowLimitParam"), SqlDbType.Int);
                sqlRowLimitParam.Value = nRowLimit;
                queryHistoryProc.Parameters.Add(sqlRowLimitParam);

                SqlParameter sqlShowLabelsParam = new SqlParameter(conn.GetDbResource("ShowLabelsParam"), SqlDbType.Bit);
                sqlShowLabelsParam.Value = qryShowDefault;
                queryHistoryProc.Parameters.Add(sqlShowLabelsParam);

                try
                {
                    // SingleResult limits the reader to the first result set. dr is left open and
                    // is not closed anywhere in this method on success.
                    dr = queryHistoryProc.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (System.Exception e)
                {
                    conn.LogException(e);

                    // If ExecuteReader throws, dr still holds whatever the caller passed in; if
                    // that reader is open, it is closed here before the exception is thrown.
                    if (dr != null)
                    {
                        if (!dr.IsClosed)
                            dr.Close();
                    }

                    throw new VaultDbException(status);
                }

                // Reaching this line means dr holds a live reader, which the caller must close.
                status = 0;
            }

            if (methodName != null)
            {
                conn.LogMessage(VaultLogEntryType.TIME, System.String.Format("DB: {0} finished.", methodName));
            }

            return status;
        }
	}
}
