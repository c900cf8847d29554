/*
 * Static data-access routines that each build a SQL Server stored-procedure command on a
 * VaultSqlConn, fill in its parameters, run it, and turn the result into a Vault error code plus
 * output data. The routines cover transaction history, a user's effective rights, branch object
 * ids, obliteration, transaction comment edits, transaction item detail, password changes,
 * object-version lookup and path cloaking. Procedure and parameter names are always looked up
 * through conn.GetDbResource. Every method follows the same pattern: a null connection yields
 * kNotConnected, method-level logging brackets the call with started and finished timing messages,
 * and readers are closed before returning. ObliterateFSObject calls GetAllBranchObjids when a
 * branch conflict is reported, while GetTxHistory leaves its reader open for the caller.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;

using VaultLib;
using VaultPluginLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
    public partial class VaultSqlSCC : VaultSqlBase
    {
        /*********************************************
         * History
         *********************************************/

        public static int GetTxHistory(VaultSqlConn conn, long nRowLimit, long nObjVersion, VaultHistoryQueryRequest hqr, out SqlDataReader dr)
        {
            // dr is set to null first so the out parameter is assigned on every return path,
            // including the early kNotConnected return.
            dr = null;

            if (conn == null)
            {
                return (int)VaultErr.kNotConnected;
            }

            // err starts as kOperationFailed, which is the code carried by the VaultDbException
            // thrown if execution fails; it becomes kOK only after ExecuteReader returns.
            int err = (int)VaultErr.kOperationFailed;
            // strMethodName stays null unless method logging is on, and the finished message at
            // the end checks it, so the finished entry is written only when the start entry was; a
            // thrown exception skips the finished entry.
            string strMethodName = null;
            if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
            {
                strMethodName = MethodBase.GetCurrentMethod().Name;
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
            }

            // get stored procedure
            SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetTxHistory"));

            // top id
            SqlParameter spTopId = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
            // The top id is sent under the shared ObjIDParam name as a BigInt.
            spTopId.Value = hqr.TopID;
            cmd.Parameters.Add(spTopId);

            // row limit
            SqlParameter spRowLimit = new SqlParameter(conn.GetDbResource("RowLimitParam"), SqlDbType.Int);
            // The limit arrives as a long but the parameter is Int, so values above int.MaxValue
            // are clamped rather than cast with overflow; for example 5,000,000,000 becomes
            // 2,147,483,647, while 500 passes through unchanged.
            spRowLimit.Value = ((nRowLimit <= int.MaxValue) ? (int)nRowLimit : int.MaxValue);
            cmd.Parameters.Add(spRowLimit);

            // set the dates
            if (hqr.LabelFilterType != (int)VaultHistoryFilterType.kHistoryFilter_None)
            {
                // label name filtering
                if (!VaultDate.IsEmptyDate(hqr.LabelBeginDate))
                {
                    // With a label filter active, the label dates fill the same BeginDateParam and
                    // EndDateParam slots that the plain transaction dates use otherwise, so only
                    // one pair ever reaches the procedure; an empty date leaves its parameter off
                    // the command.
                    SqlParameter spBeginDate = new SqlParameter(conn.GetDbResource("BeginDateParam"), SqlDbType.DateTime);
                    // Dates are converted with ToUniversalDateTime before being sent as DateTime
                    // parameters.
                    spBeginDate.Value = hqr.LabelBeginDate.ToUniversalDateTime();
                    cmd.Parameters.Add(spBeginDate);
                }

                if (!VaultDate.IsEmptyDate(hqr.LabelEndDate))
                {
                    SqlParameter spEndDate = new SqlParameter(conn.GetDbResource("EndDateParam"), SqlDbType.DateTime);
                    spEndDate.Value = hqr.LabelEndDate.ToUniversalDateTime();
                    cmd.Parameters.Add(spEndDate);
                }
            }
            else
            {
                // normal tx date filtering
                if (!VaultDate.IsEmptyDate(hqr.BeginDate))
                {
                    // Without a label filter, the ordinary BeginDate and EndDate bounds are used,
                    // and each is added only when it is not an empty date.
                    SqlParameter spBeginDate = new SqlParameter(conn.GetDbResource("BeginDateParam"), SqlDbType.DateTime);
                    spBeginDate.Value = hqr.BeginDate.ToUniversalDateTime();
                    cmd.Parameters.Add(spBeginDate);
                }

                if (!VaultDate.IsEmptyDate(hqr.EndDate))
                {
                    SqlParameter spEndDate = new SqlParameter(conn.GetDbResource("EndDateParam"), SqlDbType.DateTime);
                    spEndDate.Value = hqr.EndDate.ToUniversalDateTime();
                    cmd.Parameters.Add(spEndDate);
                }
            }

            // object filter
            SqlParameter spStartVersion = new SqlParameter(conn.GetDbResource("StartVersionParam"), SqlDbType.BigInt);
            // The version passed in by the caller is sent under StartVersionParam on every call,
            // unlike the optional filters around it.
            spStartVersion.Value = nObjVersion;
            cmd.Parameters.Add(spStartVersion);

            // users
            if (hqr.Users != null && hqr.Users.Length > 0)
            {
                // User ids are joined into one comma-separated string; for example ids 3, 12 and
                // 40 give "3,12,40". The guard above ensures at least one user, so a trailing
                // comma always exists to be removed.
                StringBuilder sbUserfilter = new StringBuilder();
                foreach (VaultUser usr in hqr.Users)
                {
                    sbUserfilter.AppendFormat("{0}{1}", usr.UserID, ",");
                }
                // Remove strips the single trailing comma left by the last pass of the loop.
                string strUserfilter = sbUserfilter.Remove(sbUserfilter.Length - ",".Length, ",".Length).ToString();
                SqlParameter spUserfilter = new SqlParameter(conn.GetDbResource("UserFilterListParam"), SqlDbType.NVarChar, 4000);
                spUserfilter.Value = strUserfilter;
                cmd.Parameters.Add(spUserfilter);
            }

            // sorting
            if (hqr.Sorts != null && hqr.Sorts.Length > 0)
            {
                // Sort keys are joined the same way, so 2 and 5 give "2,5", and the result is sent
                // in a 64-character NVarChar parameter.
                StringBuilder sbSortList = new StringBuilder();
                foreach (long sla in hqr.Sorts)
                {
                    sbSortList.AppendFormat("{0}{1}", sla, ",");
                }
                string strSortList = sbSortList.Remove(sbSortList.Length - ",".Length, ",".Length).ToString();
                SqlParameter spSortList = new SqlParameter(conn.GetDbResource("SortListParam"), SqlDbType.NVarChar, 64);
                spSortList.Value = strSortList;
                cmd.Parameters.Add(spSortList);
            }

            // comment filters
            if (hqr.CommentFilter != (int)VaultHistoryFilterType.kHistoryFilter_None)
            {
                // HasComment sends only the must-have-comment bit. Any other non-None filter type
                // sends the substring instead, and only when it is non-empty, so an empty
                // substring adds no comment parameter at all.
                if (hqr.CommentFilter == (int)VaultHistoryFilterType.kHistoryFilter_HasComment)
                {
                    SqlParameter spMustHaveComment = new SqlParameter(conn.GetDbResource("MustHaveCommentParam"), SqlDbType.Bit);
                    spMustHaveComment.Value = 1;
                    cmd.Parameters.Add(spMustHaveComment);
                }
                else if (hqr.CommentSubstring != null && hqr.CommentSubstring.Length > 0)
                {
                    SqlParameter spCommentSubstring = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 1024);
                    spCommentSubstring.Value = hqr.CommentSubstring;
                    cmd.Parameters.Add(spCommentSubstring);
                }
            }

            try
            {
                // SingleResult limits the reader to the first result set. On success the open
                // reader is handed back through dr, so the caller owns it and must close it; this
                // method never reads from it.
                dr = cmd.ExecuteReader(CommandBehavior.SingleResult);
            }
            catch (Exception e)
            {
                // A failure is logged and rethrown as VaultDbException carrying kOperationFailed,
                // so callers see an exception rather than an error return.
                conn.LogException(e);

                // Ensure the reader is not in use when we return.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
                throw new VaultDbException(err);
            }
            // kOK is reached only when ExecuteReader did not throw.
            err = (int)VaultErr.kOK;

            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }

        /// <summary>
        /// Gets the effective rights of a user in a given context.
        /// </summary>
        public static int GetUserSecurityRights(VaultSqlConn conn, VaultUserSecurityRights vusr, int nRepID, long nTxID)
        {
            string strMethodName = null;
            // err begins as kNotConnected and is returned unchanged when conn is null.
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                err = (int)VaultErr.kOperationFailed;
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserSecurityRights"));

                // repository
                SqlParameter spRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                spRepID.Value = nRepID;
                cmd.Parameters.Add(spRepID);

                // user id
                SqlParameter spUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                spUserID.Value = vusr.UserID;
                cmd.Parameters.Add(spUserID);

                // transaction
                SqlParameter spTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                spTxID.Value = nTxID;
                cmd.Parameters.Add(spTxID);

                SqlDataReader dr = null;
                try
                {
                    // A failure to execute is logged and thrown as VaultDbException with
                    // kQueryError. A failure while reading rows below is only logged, and
                    // kQueryError is returned.
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = (int)VaultErr.kQueryError;

                    // Ensure the reader is not in use when we return.
                    if (dr != null && !dr.IsClosed)
                    {
                        dr.Close();
                    }
                    throw new VaultDbException(err);
                }

                // err is preset to kQueryError so that a read failure leaves that code; it becomes
                // kOK only after every row has been read.
                err = (int)VaultErr.kQueryError;
                if (dr != null)
                {
                    try
                    {
                        while (dr.Read())
                        {
                            // Column 0 is a path type. The value "D" marks the default-right row,
                            // whose column 4 becomes DefaultRight, and every other row becomes a
                            // per-path entry.
                            string path_type = dr.GetString(0);
                            if (path_type != "D")    // default
                            {
                                // The path in column 3 is lowercased before hashing, so paths that
                                // differ only in case map to the same key, and a later row
                                // replaces an earlier one.
                                string hash_path = dr.GetString(3).ToLower();

                                // Entries are keyed by the MD5 hex string of the lowercased path.
                                // Column 1 is read as Int64 and column 2 as Int32, and the rights
                                // in column 4 are reinterpreted from a signed Int32 to uint.
                                vusr.VaultUserSecurityItems[Misc.GetStringMD5HashCodeHexString(hash_path)] =
                                    new VaultUserSecurityRightItem(path_type,
                                                                   dr.GetInt64(1),
                                                                   dr.GetInt32(2),
                                                                   hash_path,
                                                                   (uint)dr.GetInt32(4));
                            }
                            else
                            {
                                vusr.DefaultRight = (uint)dr.GetInt32(4);
                            }
                        }
                        err = (int)VaultErr.kOK;
                    }
                    catch (Exception e)
                    {
                        conn.LogException(e);
                    }
                    finally
                    {
                        // The finally block closes the reader whether the loop finished or threw,
                        // so nothing stays open on the connection.
                        if (!dr.IsClosed)
                        {
                            dr.Close();
                        }
                    }

                }
            }
            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }

        /// <summary>
        /// Appends every object id that the procedure returns for objid to arrayOfObjids without
        /// clearing the list first, so ids accumulate across calls on the same list. Execution and
        /// read errors are logged and returned as kQueryError rather than thrown, and any ids
        /// already added stay in the list.
        /// </summary>
        public static int GetAllBranchObjids(VaultSqlConn conn, long objid, ref ArrayList arrayOfObjids)
        {
            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                err = (int)VaultErr.kOK;
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetAllBranchObjids"));

                // object id
                SqlParameter spObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                spObjID.Value = objid;
                cmd.Parameters.Add(spObjID);

                SqlDataReader dr = null;
                try
                {
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            // Column 0 is read as Int64 and boxed into the ArrayList.
                            arrayOfObjids.Add(dr.GetInt64(0));
                        }
                    }

                    err = (int)VaultErr.kOK;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = (int)VaultErr.kQueryError;
                }
                finally
                {
                    // Ensure the reader is not in use when we return.
                    if (dr != null && !dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }

        /// <summary>
        /// Runs the obliterate procedure for one object and collects the strings from column 0 of
        /// its result into ObliteratedObjects. The outcome comes from two values the procedure
        /// sets. A nonzero branch-conflict object id yields kLogicalJournalWriteFailed and fills
        /// branchConflictArray. A return value of 2 yields kDestroyWouldCauseBranchConflicts.
        /// Errors are logged and returned, not thrown.
        /// </summary>
        public static int ObliterateFSObject(VaultSqlConn conn, long deletionid, long folderID, long objid, bool reallyObliterate, char separator, ref VaultServiceBase.VaultStringColl ObliteratedObjects, ref ArrayList branchConflictArray)
        {
            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                err = (int)VaultErr.kOK;
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ObliterateFSObject"));
                // The command timeout is set just below int.MaxValue seconds, which lets a
                // long-running obliterate continue without hitting the usual limit.
                cmd.CommandTimeout = int.MaxValue - 100;

                // deletion id
                SqlParameter spDeletionID = new SqlParameter(conn.GetDbResource("DeletionIDParam"), SqlDbType.BigInt);
                spDeletionID.Value = deletionid;
                cmd.Parameters.Add(spDeletionID);

                // folder id
                SqlParameter spFolderID = new SqlParameter(conn.GetDbResource("OwnerFolderIDParam"), SqlDbType.BigInt);
                spFolderID.Value = folderID;
                cmd.Parameters.Add(spFolderID);

                // object id
                SqlParameter spObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                spObjID.Value = objid;
                cmd.Parameters.Add(spObjID);

                // really obliterate
                SqlParameter spReallyObliterate = new SqlParameter(conn.GetDbResource("ReallyObliterateParam"), SqlDbType.BigInt);
                // The flag is passed as a BigInt holding 1 or 0 rather than as a Bit.
                spReallyObliterate.Value = reallyObliterate ? 1 : 0;
                cmd.Parameters.Add(spReallyObliterate);

                // separator
                SqlParameter spSeparator = new SqlParameter(conn.GetDbResource("SeparatorParam"), SqlDbType.NVarChar, 1);
                // The separator char is sent as a single-character NVarChar(1) value.
                spSeparator.Value = separator;
                cmd.Parameters.Add(spSeparator);

                // 0 obliterated objid if no branch conflict found, non-zero obliterated objid to put into the resolution queue
                SqlParameter spBranchConflict = new SqlParameter(conn.GetDbResource("BranchConflictParam"), SqlDbType.BigInt);
                // The parameter is seeded with 0 and marked InputOutput so the procedure can
                // overwrite it; a value still 0 after the call means no conflict.
                spBranchConflict.Value = 0;
                spBranchConflict.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(spBranchConflict);

                // check error state
                SqlParameter spErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                spErrVal.Value = -1;
                // The procedure's return value is captured here and compared with 2 after the
                // reader is closed.
                spErrVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(spErrVal);

                SqlDataReader dr = null;
                try
                {
                    err = (int)VaultErr.kObliterateFSFolderFailed;
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            // Each row contributes its column 0 string, and rows are added in the
                            // order the procedure returns them.
                            ObliteratedObjects.Add(dr.GetString(0));
                        }
                        // The reader is closed before the output and return-value parameters are
                        // read, because SqlClient fills them only once the reader is closed. dr is
                        // then set to null so the finally block does not touch it again.
                        if (!dr.IsClosed)
                        {
                            dr.Close();
                        }
                        dr = null;
                        err = (int)VaultErr.kOK;

                        // A nonzero branch-conflict id takes precedence over the return-value
                        // check. For example, a returned id of 812 sets kLogicalJournalWriteFailed
                        // and loads every branch objid for 812 into branchConflictArray; the
                        // result code of that inner call is not used.
                        if (((long)spBranchConflict.Value) != 0)
                        {
                            err = (int)VaultErr.kLogicalJournalWriteFailed;
                            GetAllBranchObjids(conn, (long)spBranchConflict.Value, ref branchConflictArray);
                        }
                        else if ((spErrVal.Value != null) && (((int)spErrVal.Value) == 2))
                        {
                            // There is at least one deleted file version that could not be destroyed, because it has rejected merges.
                            err = (int)VaultErr.kDestroyWouldCauseBranchConflicts;
                        }
                    }
                    else
                    {
                        // A null reader from ExecuteReader is reported as kQueryError.
                        err = (int)VaultErr.kQueryError;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = (int)VaultErr.kQueryError;
                }
                finally
                {
                    // Ensure the reader is not in use when we return.
                    if (dr != null && !dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }
            return err;
        }

        /*********************************************
         * Version Comment Changes
         *********************************************/

        public static int UpdateTxComment(VaultSqlConn conn, int nRepID, long nTxID, int nUserID, long nObjVerID, string newComment)
        {
            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // A transaction is opened before the command is built. Each outcome of the
                // procedure call below ends in a commit or a rollback, and the exception path
                // rolls back before logging and rethrowing.
                conn.BeginTransaction();

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("UpdateTxComment"));

                // repository ID
                SqlParameter spRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                spRepID.Value = nRepID;
                cmd.Parameters.Add(spRepID);

                // transaction ID
                SqlParameter spTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                spTxID.Value = nTxID;
                cmd.Parameters.Add(spTxID);

                // user ID
                SqlParameter spUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                spUserID.Value = nUserID;
                cmd.Parameters.Add(spUserID);

                // objects version id
                SqlParameter spObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                spObjVerID.Value = nObjVerID;
                cmd.Parameters.Add(spObjVerID);

                // comment length will be validated in server
                if (newComment != null && newComment.Length > 0)
                {
                    SqlParameter spTxComment = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 2304);
                    spTxComment.Value = newComment;
                    cmd.Parameters.Add(spTxComment);
                }

                // check error state
                SqlParameter spErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
                // The procedure's return value is what decides between commit and rollback.
                spErrVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(spErrVal);

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    conn.RollbackTransaction();
                    conn.LogException(e);
                    err = (int)VaultErr.kUpdateFailed;
                    throw new VaultDbException(err);
                }

                // Only a return of kOK commits, and a commit that reports failure is returned as
                // kOperationFailed.
                if ((int)spErrVal.Value == (int)VaultErr.kOK)
                {
                    if (conn.CommitTransaction())
                    {
                        err = (int)VaultErr.kOK;
                    }
                    else
                    {
                        err = (int)VaultErr.kOperationFailed;
                    }
                }
                else
                {
                    conn.RollbackTransaction();
                    // On rollback, kItemNotFound from the procedure is mapped to kTxNoChange and
                    // any other code to kTxInvalid, so the procedure's own code is never passed
                    // through directly.
                    err = ((int)spErrVal.Value == (int)VaultErr.kItemNotFound) ? (int)VaultErr.kTxNoChange : (int)VaultErr.kTxInvalid;
                }
            }

            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }
            return err;
        }

        // get all items in the transaction.
        public static int GetTxItemDetail(VaultSqlConn conn, int nRepID, long nTxID,
            out int nUserID, out string strLogin, out VaultDateTime dtTxBegin,
            out VaultDateTime dtTxEnd, out string strChangeSetComment,
            out VaultTxDetailHistoryItemColl vtdhiItems)
        {
            // Every out value gets a default first so it is assigned on every path, including the
            // null-connection return with kNotConnected.
            nUserID = -1;
            strLogin = strChangeSetComment = null;
            dtTxBegin = dtTxEnd = VaultDate.EmptyDate();
            vtdhiItems = new VaultTxDetailHistoryItemColl();

            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetTxItems"));

                // repository ID
                SqlParameter spRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                spRepID.Value = nRepID;
                cmd.Parameters.Add(spRepID);

                // transaction ID
                SqlParameter spTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                spTxID.Value = nTxID;
                cmd.Parameters.Add(spTxID);

                // check error state
                SqlParameter spErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
                spErrVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(spErrVal);

                SqlDataReader dr = null;
                // txItemDict maps each TxItem number to a two-element array: the detail item, and
                // an ArrayList that collects that item's history rows from the third result set.
                HybridDictionary txItemDict = new HybridDictionary();
                try
                {
                    // get all items in a tx
                    // first query returns the user information
                    dr = cmd.ExecuteReader(CommandBehavior.Default);

                    // err is preset to kQueryError and set to kOK only when the third result set
                    // is reached. A missing first row or a missing later result set therefore
                    // returns kQueryError, and the out values are reset below.
                    err = (int)VaultErr.kQueryError;
                    if (dr != null && dr.Read())    // is row bound
                    {
                        // initial user information
                        // dates are stored in the db as utc, we need to convert them to local
                        dtTxBegin = new VaultDateTime(dr.GetDateTime(0).ToLocalTime(), VaultDateTime.LocalKind);
                        dtTxEnd   = new VaultDateTime(dr.GetDateTime(1).ToLocalTime(), VaultDateTime.LocalKind);
                        // First result set layout: begin and end dates in columns 0 and 1, then
                        // user id, login and user name in columns 2 to 4.
                        nUserID   = dr.GetInt32(2);
                        strLogin  = dr.GetString(3);
                        string strUserName = dr.GetString(4);
                        // The change-set comment may be NULL, in which case strChangeSetComment
                        // stays null.
                        if (!dr.IsDBNull(5))
                        {
                            strChangeSetComment = dr.GetString(5);
                        }

                        // second result returns the tx items
                        if (dr.NextResult())
                        {
                            VaultTxDetailHistoryItem vthi = null;
                            while (dr.Read())
                            {
                                vthi = new VaultTxDetailHistoryItem();

                                vthi.TxItem           = dr.GetInt32(0);
                                vthi.ID               = dr.GetInt64(1);
                                vthi.Version          = dr.GetInt64(2);
                                vthi.ObjVerID         = dr.GetInt64(3);

                                // type information
                                vthi.ObjectType       = (ushort)dr.GetInt16(4);
                                // Type keeps only the low two bits of ObjectType; for example, an
                                // ObjectType of 6 gives a Type of 2.
                                vthi.Type             = (ushort)(vthi.ObjectType & 3);
                                vthi.RequestType      = (int)dr.GetByte(5);

                                // path information
                                vthi.ItemPath1        = dr.GetString(6);
                                // Both path columns are read with GetString without a null check.
                                vthi.ItemPath2        = dr.GetString(7);

                                // item information
                                if (!dr.IsDBNull(8))
                                {
                                    vthi.Comment      = dr.GetString(8);
                                }
                                vthi.Name             = dr.GetString(9);

                                // advanced information
                                if (!dr.IsDBNull(10))
                                {
                                    // OtherObjVerID, OtherID and OtherVersion are set only when
                                    // their columns are not NULL, so those fields otherwise keep
                                    // whatever the new item starts with.
                                    vthi.OtherObjVerID = dr.GetInt64(10);
                                }

                                // stored as utc, we need to convert it to local
                                vthi.ModDate          = new VaultDateTime(dr.GetDateTime(11).ToLocalTime(), VaultDateTime.LocalKind);

                                vthi.Mergeable        = dr.GetInt16(12);
                                // EOL defaults to kEolDefault and is replaced only by a positive
                                // column 13 value, so a stored 0 or negative value falls back to
                                // the default.
                                vthi.EOL              = (int)VtmEolMask.kEolDefault;
                                if (dr.GetInt16(13) > 0)
                                {
                                    vthi.EOL = dr.GetInt16(13);
                                }

                                if (!dr.IsDBNull(14))
                                {
                                    vthi.OtherID      = dr.GetInt64(14);
                                }
                                if (!dr.IsDBNull(15))
                                {
                                    vthi.OtherVersion = dr.GetInt64(15);
                                }

                                // Every item shares the transaction begin date, login and user
                                // name read from the first result set.
                                vthi.TxDate           = dtTxBegin;
                                vthi.UserLogin        = strLogin;
                                vthi.UserName         = strUserName;

                                vtdhiItems.Add(vthi);
                                // Indexer assignment means a repeated TxItem number replaces the
                                // earlier dictionary entry, while both items stay in vtdhiItems.
                                txItemDict[vthi.TxItem] = new object[] { vthi, new ArrayList() };
                            }
                        }

                        // third result returns the additional history info
                        if (dr.NextResult())
                        {
                            VaultTransactionHistoryItem vthi = null;
                            ArrayList histItems = null;
                            while (dr.Read())
                            {
                                // Column 0 of each history row is the TxItem number used to find
                                // the owning item's list in txItemDict.
                                histItems = (ArrayList)(((object[])(txItemDict[dr.GetInt32(0)]))[1]);
                                vthi = new VaultTransactionHistoryItem();
                                vthi.ID = dr.GetInt64(1);
                                vthi.Version = dr.GetInt64(2);
                                vthi.HistItemType = dr.GetByte(3);
                                vthi.ObjVerID = dr.GetInt64(4);
                                if (!dr.IsDBNull(5))
                                {
                                    vthi.Misc1 = dr.GetString(5);
                                }
                                if (!dr.IsDBNull(6))
                                {
                                    vthi.Misc2 = dr.GetString(6);
                                }
                                histItems.Add(vthi);
                            }
                            err = (int)VaultErr.kOK;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A warning that names the repository and transaction is logged before the
                    // exception itself, and the failure is rethrown as VaultDbException with
                    // kQueryError.
                    conn.LogMessage(VaultLogEntryType.kWarning, "GetTxItemDetail() RepID: " + nRepID.ToString() + " TxID: " + nTxID.ToString() + ".");
                    conn.LogException(e);
                    err = (int)VaultErr.kQueryError;
                    throw new VaultDbException(err);
                }
                finally
                {
                    // Ensure the reader is not in use when we return.
                    if (dr != null && !dr.IsClosed)
                    {
                        dr.Close();
                    }
                }

                // Only on success are the collected lists copied into typed arrays on each item;
                // an item with no history rows gets an empty array.
                if (err == (int)VaultErr.kOK)
                {
                    foreach (object[] txie in txItemDict.Values)
                    {
                        VaultTxDetailHistoryItem thisVaultTxDetailHistoryItem = (VaultTxDetailHistoryItem)txie[0];
                        ArrayList list = (ArrayList)txie[1];
                        thisVaultTxDetailHistoryItem.HistoryItems = (VaultTransactionHistoryItem[])list.ToArray(typeof(VaultTransactionHistoryItem));
                    }
                }
                else
                {
                    // On any non-OK result the out values are reset. strLogin becomes an empty
                    // string, and vtdhiItems becomes null rather than an empty collection.
                    nUserID = -1;
                    strLogin = string.Empty;
                    dtTxBegin = dtTxEnd = VaultDate.EmptyDate();
                    strChangeSetComment = null;
                    vtdhiItems = null;
                }
            }

            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }

        /*********************************************
         * User Security Methods
         *********************************************/

        public static int ChangePassword(VaultSqlConn conn, int nUserID, string strLogin, string strOldPass, string strNewPass, bool bFromAdminTool)
        {
            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                // err starts as kItemNotFound, but the login lookup below replaces it with kOK or
                // kUserNotAuthenticated unless it throws.
                err = (int)VaultErr.kItemNotFound;
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLoginInfo"));

                // login
                SqlParameter spLogin = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, 64);
                spLogin.Value = strLogin;
                cmd.Parameters.Add(spLogin);

                SqlDataReader dr = null;
                string strPassword = null;
                try
                {
                    // SingleRow requests at most one row for the login.
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);

                    // Do we have any rows?
                    if (dr.Read())
                    {
                        // Column 1 of the login row holds the stored password value that is
                        // compared with strOldPass below.
                        strPassword = dr.GetString(1);
                        err = (int)VaultErr.kOK;
                    }
                    else
                    {
                        // A login with no row returns kUserNotAuthenticated and no update is
                        // attempted.
                        err = (int)VaultErr.kUserNotAuthenticated;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    throw new VaultDbException((int)VaultErr.kOperationFailed);
                }
                finally
                {
                    // Ensure the reader is not in use when we return.
                    if (dr != null && !dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
                if (err == (int)VaultErr.kOK)
                {
                    // The stored value must equal strOldPass under the ordinal, case-sensitive
                    // string equality operator. Setting bFromAdminTool skips this comparison
                    // entirely.
                    if ((strPassword == strOldPass) || bFromAdminTool)
                    {
                        // get stored procedure
                        cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ChangePassword"));

                        // user ID
                        SqlParameter spUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                        spUserID.Value = nUserID;
                        cmd.Parameters.Add(spUserID);

                        // password
                        SqlParameter spPassword = new SqlParameter(conn.GetDbResource("PasswordParam"), SqlDbType.NVarChar, 512);
                        spPassword.Value = strNewPass;
                        cmd.Parameters.Add(spPassword);
                        try
                        {
                            cmd.ExecuteNonQuery();
                            err = (int)VaultErr.kOK;
                        }
                        catch (Exception e)
                        {
                            conn.LogException(e);
                            // Errors from either procedure are logged and thrown as
                            // VaultDbException with kOperationFailed.
                            throw new VaultDbException((int)VaultErr.kOperationFailed);
                        }
                    }
                    else
                    {
                        // A mismatch without the admin-tool flag returns kInvalidLogin and leaves
                        // the password unchanged.
                        err = (int)VaultErr.kInvalidLogin;
                    }
                }
            }
            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }

        /*********************************************
         * File Methods
         *********************************************/

        /// <summary>
        /// kItemNotFound if object does not exist.
        /// </summary>
        /// <returns>Err code.</returns>
        public static int GetObjVerID(VaultSqlConn conn, long nObjID, long nVersion, ref long nObjVerID)
        {
            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                err = (int)VaultErr.kItemNotFound;
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjVerIDByVersion"));

                // object id
                SqlParameter spObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                spObjID.Value = nObjID;
                cmd.Parameters.Add(spObjID);

                // version
                SqlParameter spVersion = new SqlParameter(conn.GetDbResource("VersionParam"), SqlDbType.BigInt);
                spVersion.Value = nVersion;
                cmd.Parameters.Add(spVersion);

                // objver id
                SqlParameter spObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                // ObjVerIDParam is output-only, and its value is read after ExecuteNonQuery
                // returns.
                spObjVerID.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(spObjVerID);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    // Execution failures are logged and thrown with kSQLOperationFailed.
                    throw new VaultDbException((int)VaultErr.kSQLOperationFailed);
                }

                // Get the output value. Check to see try we got a valid value.
                if (spObjVerID.Value != DBNull.Value)
                {
                    err = (int)VaultErr.kOK;
                    // The output arrives boxed as a long because the parameter is BigInt.
                    nObjVerID = (long)spObjVerID.Value;
                }
                else
                {
                    // A DBNull output means no row matched. This is reported by throwing
                    // VaultDbException with kObjectDoesNotExist, and nObjVerID keeps the value the
                    // caller passed in.
                    throw new VaultDbException((int)VaultErr.kObjectDoesNotExist);
                }
            }
            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }

        /*
         * Extensions.
         */

        public static int CloakObject(VaultSqlConn conn, int nUserID, int nRepID, long nObjID, string strPath)
        {
            string strMethodName = null;
            int err = (int)VaultErr.kNotConnected;
            if (conn != null)
            {
                err = (int)VaultErr.kOK;
                if (conn.GetLogLevel() == (int)VaultLogLevel.kMethodLogging)
                {
                    strMethodName = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} started.", strMethodName));
                }

                // sanitize input path
                string localKey = VaultServiceSQLSystem.MakeCheckedPath(strPath).ToLower();
                // The checked path is lowercased and cut to at most 1024 characters to fit the
                // NVarChar(1024) parameter. For example, a 1500-character path keeps its first
                // 1024 characters, and the hash below is taken over that same truncated key.
                localKey = (localKey.Length <= 1024) ? localKey : localKey.Substring(0, 1024);

                // get stored procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("CloakPath"));

                // user id
                SqlParameter spUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                spUserID.Value = nUserID;
                cmd.Parameters.Add(spUserID);

                // repository id
                SqlParameter spRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                spRepID.Value = nRepID;
                cmd.Parameters.Add(spRepID);

                // object id
                SqlParameter spObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                spObjID.Value = nObjID;
                cmd.Parameters.Add(spObjID);

                // cloak hash
                SqlParameter spStrMD5 = new SqlParameter(conn.GetDbResource("CloakHashParam"), SqlDbType.Binary, 16);
                // The 16-byte MD5 of the lowercased, truncated path goes in a Binary(16) parameter
                // alongside the path text itself.
                spStrMD5.Value = Misc.GetStringMD5HashCode(localKey);
                cmd.Parameters.Add(spStrMD5);

                // checked path
                SqlParameter spFileName = new SqlParameter(conn.GetDbResource("AbsolutePathParam"), SqlDbType.NVarChar, 1024);
                spFileName.Value = localKey;
                cmd.Parameters.Add(spFileName);
                try
                {
                    cmd.ExecuteNonQuery();
                    err = (int)VaultErr.kOK;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    // Failures are logged and returned as kCloakFolderFailed rather than thrown.
                    err = (int)VaultErr.kCloakFolderFailed;
                }
            }
            if (strMethodName != null)
            {
                conn.LogMessage(VaultLogEntryType.kTimings, string.Format("DB: {0} finished.", strMethodName));
            }

            return err;
        }
    }
}
