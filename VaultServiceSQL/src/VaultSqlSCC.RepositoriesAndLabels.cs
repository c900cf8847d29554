using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
    public partial class VaultSqlSCC : VaultSqlBase
	{
        /// <summary>
        /// Builds a VaultRepositoryDelta for repository nRepID between two revisions from the
        /// GetRepositoryDelta procedure, handing the reader and htSharedItems to
        /// VaultRepUtil.BuildTreeDelta. rep is null when conn is null, when no transaction could be
        /// had, when no reader was obtained or when building the tree throws; a nonzero procedure
        /// return leaves rep set but returns eReadingDb.
        /// </summary>
        public static int GetRepositoryTreeDelta(VaultSqlConn conn, int nRepID, System.Collections.Hashtable htSharedItems, 
            long nBaseRevID, long nTargetRevID, out VaultRepositoryDelta rep)
        {
            // rep is an out parameter, so it must be assigned before any early path; null is what
            // callers see for a null conn or a failed BeginTransaction.
            rep = null;

            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                // strMethod is filled only when tracing is on; it then doubles as the flag that
                // makes the matching "finished" message be written at the end.
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                err = VaultError.eGenDbRepositoryTree;
                // If conn already has an open transaction the read joins it; otherwise this call
                // starts its own, and only a transaction started here is committed below.
                bool bExecuteTransaction = !conn.TransactionStarted;
                bool bTransactionStarted = false;
                if (bExecuteTransaction)
                {
                    bTransactionStarted = conn.BeginTransaction();
                }
                // Runs the query when the caller already had a transaction or ours started; if
                // BeginTransaction failed, err stays eGenDbRepositoryTree and nothing executes.
                if (bExecuteTransaction == false || bTransactionStarted == true)
                {
                    err = VaultError.eReadingDb;
                    SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetRepositoryDelta"));
                    SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                    paramRepID.Value = nRepID;
                    cmd.Parameters.Add(paramRepID);

                    SqlParameter paramBaseRevID = new SqlParameter(conn.GetDbResource("BaseRevIDParam"), SqlDbType.BigInt);
                    paramBaseRevID.Value = nBaseRevID;
                    cmd.Parameters.Add(paramBaseRevID);

                    SqlParameter paramTargetRevID = new SqlParameter(conn.GetDbResource("TargetRevIDParam"), SqlDbType.BigInt);
                    paramTargetRevID.Value = nTargetRevID;
                    cmd.Parameters.Add(paramTargetRevID);

                    // The ReturnValue parameter receives the procedure's RETURN code; it is
                    // checked only after the reader has been closed in the finally block.
                    SqlParameter paramReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                    paramReturn.Direction = ParameterDirection.ReturnValue;
                    cmd.Parameters.Add(paramReturn);

                    SqlDataReader r = null;
                    try
                    {
                        // SingleResult reads only the first result set; SequentialAccess requires
                        // columns to be read in increasing ordinal order, which BuildTreeDelta's
                        // reading of r must respect.
                        r = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    }
                    catch (Exception e)
                    {
                        conn.LogException(e);
                        err = VaultError.eExecutingDbCommand;
                        if (r != null)
                        {
                            if (r.IsClosed == false)
                            {
                                r.Close();
                            }
                            r = null;
                        }
                    }
                    // A failed ExecuteReader leaves r null, so execution failure ends in the else
                    // branch below with err set to eReadingDb.
                    if (r != null)
                    {
                        try
                        {
                            // Revision numbers are stored on the delta only after BuildTreeDelta
                            // returns; if it throws, the partly built rep is dropped and err
                            // becomes eCreatingFromDb.
                            rep = new VaultRepositoryDelta();
                            rep.Root = VaultRepUtil.BuildTreeDelta(r, nBaseRevID, nTargetRevID, htSharedItems);
                            rep.BaseRevision = nBaseRevID;
                            rep.TargetRevision = nTargetRevID;
                        }
                        catch (Exception e)
                        {
                            conn.LogException(e);
                            err = VaultError.eCreatingFromDb;
                            rep = null;
                        }
                        finally
                        {
                            // Closing the reader here is also what makes paramReturn.Value
                            // available for the check that follows.
                            if (r.IsClosed == false)
                            {
                                r.Close();
                            }
                        }
                    }
                    else
                    {
                        err = VaultError.eReadingDb;
                        rep = null;
                    }
                    if (rep != null)
                    {
                        // A built tree alone is not success: the procedure must also have returned
                        // 0, otherwise err becomes eReadingDb while rep stays set.
                        if ((int)paramReturn.Value == 0)
                        {
                            err = (int)VaultError.eSucceeded;
                        }
                        else
                        {
                            err = (int)VaultError.eReadingDb;
                        }
                    }
                }
                // Commits only a transaction this call began, leaving a caller's transaction for
                // the caller. Commit exceptions are swallowed, so the returned code reflects the
                // read, not the commit.
                if (bExecuteTransaction)
                {
                    if (bTransactionStarted)
                    {
                        try
                        {
                            conn.CommitTransaction();
                        }
                        catch
                        { }
                    }
                }
            }
            // strMethod stays null when conn is null or tracing was off at the start, so conn is
            // not touched here in the null case.
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Creates a repository through the AddRepository procedure, passing the name, the creating
        /// user, the root name VaultConstItemPath.cnRoot and the security flag. A null conn returns
        /// eGenericDbError; an execution failure is logged and rethrown as
        /// VaultDbException(eExecutingDbCommand); otherwise the result is eSucceeded.
        /// </summary>
        public static int AddRepository(VaultSqlConn conn, string strRepName, int nUserID, bool bSecEnabled)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                err = 1;
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddRepository"));
                SqlParameter paramRepName = new SqlParameter(conn.GetDbResource("RepositoryNameParam"), SqlDbType.NVarChar, VaultValidators.cnMaxRepositoryNameLength);
                paramRepName.Value = strRepName;
                cmd.Parameters.Add(paramRepName);

                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);

                // The size is exactly the root name's length, so the whole cnRoot string fits the
                // parameter.
                SqlParameter paramRoot = new SqlParameter(conn.GetDbResource("RootNameParam"), SqlDbType.NVarChar, VaultConstItemPath.cnRoot.Length);
                paramRoot.Value = VaultConstItemPath.cnRoot;
                cmd.Parameters.Add(paramRoot);

                SqlParameter paramSecEnabled = new SqlParameter(conn.GetDbResource("SecEnabledParam"), SqlDbType.Bit);
                paramSecEnabled.Value = bSecEnabled;
                cmd.Parameters.Add(paramSecEnabled);

                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramRepID);

                SqlDataReader r = null;
                try
                {
                    // Success is recorded before execution because every exception leaves through
                    // the throw in the catch, so reaching the return means ExecuteReader did not
                    // fail.
                    err = VaultError.eSucceeded;
                    r = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    throw new VaultDbException(VaultError.eExecutingDbCommand);
                }
                finally
                {
                    // Runs whether or not an exception is propagating; r is null when
                    // ExecuteReader itself threw.
                    if (r != null)
                    {
                        if (r.IsClosed == false)
                        {
                            r.Close();
                        }
                    }
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Deletes repository nRepID on behalf of nUserID. Only a procedure return of -1 counts as
        /// failure and maps to 1009; any other return value gives eSucceeded. Execution exceptions
        /// are logged and rethrown as VaultDbException(eExecutingDbCommand).
        /// </summary>
        static public int DeleteRepository(VaultSqlConn conn, int nRepID, int nUserID)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                err = 1100;
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteRepository"));

                // CommandTimeout is in seconds and defaults to 30; this fixed large value lifts
                // that limit for the delete.
                cmd.CommandTimeout = 2147483547;
                
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);

                SqlParameter paramRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramRet.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRet);

                try
                {
                    cmd.ExecuteNonQuery();
                    // Example: a return of 0 or 5 both give eSucceeded, a return of -1 gives 1009.
                    err = ((int)paramRet.Value != -1) ? VaultError.eSucceeded : 1009;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    throw new VaultDbException(VaultError.eExecutingDbCommand);
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Renames repository nRepID and sets its folder security flag. The procedure's return
        /// value is not requested, so any execution that does not throw gives eSucceeded;
        /// exceptions are logged and rethrown as VaultDbException(eExecutingDbCommand).
        /// </summary>
        static public int EditRepository(VaultSqlConn conn, int nRepID, int nUserID, string strRepNameChange, bool bFolderSecurityEnabled)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                err = 1100;
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("EditRepository"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);

                SqlParameter paramRepChange = new SqlParameter(conn.GetDbResource("RepositoryNameParam"), SqlDbType.NVarChar, VaultValidators.cnMaxRepositoryNameLength);
                // Names longer than cnMaxRepositoryNameLength are cut to their first
                // cnMaxRepositoryNameLength characters instead of being rejected. A null name
                // throws NullReferenceException here, before the try, so it is not wrapped in
                // VaultDbException.
                paramRepChange.Value = strRepNameChange.Length <= VaultValidators.cnMaxRepositoryNameLength ? 
                    strRepNameChange : strRepNameChange.Substring(0, VaultValidators.cnMaxRepositoryNameLength);
                cmd.Parameters.Add(paramRepChange);

                SqlParameter paramSecEnabled = new SqlParameter(conn.GetDbResource("SecEnabledParam"), SqlDbType.Bit);
                // The bit parameter is given an Int32 1 or 0, which ADO.NET converts to the SQL
                // bit value.
                if (bFolderSecurityEnabled == true)
                {
                    paramSecEnabled.Value = (Int32) 1;
                }
                else
                {
                    paramSecEnabled.Value = (Int32) 0;
                }
                cmd.Parameters.Add(paramSecEnabled);

                try
                {
                    cmd.ExecuteNonQuery();
                    err = VaultError.eSucceeded;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    throw new VaultDbException(VaultError.eExecutingDbCommand);
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
	    /// <summary>
	    /// Reads the summary row for nRepID into vrInfo, which is replaced only when a row is read.
	    /// Returns eSucceeded with a row, 1110 with no row and eExecutingDbCommand when execution
	    /// or reading fails; such exceptions are logged, not thrown.
	    /// </summary>
	    public static int GetLatestRepositoryInfo(VaultSqlConn conn, int nRepID, ref VaultRepositoryInfo vrInfo)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                err = 1100;
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLatestRepositoryInfo"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramReturn = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramReturn.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramReturn);

                SqlDataReader r = null;
                try
                {
                    r = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = VaultError.eExecutingDbCommand;
                }

                // From here err is eExecutingDbCommand unless the read below succeeds or finds no
                // row, so both a null reader and an exception while reading end with that code.
                err = VaultError.eExecutingDbCommand;
                if (r != null)
                {
                    try
                    {
                        if (r.Read())
                        {
                            // Reads ordinals 0, 6, 1, 2, 3, 4 and 5, passes 0L as the eighth
                            // argument and parses column 6 again for the access value. A NULL in
                            // any of these columns makes the typed getter throw, which the catch
                            // below logs.
                            vrInfo = new VaultRepositoryInfo(r.GetInt32(0), r.GetString(6), r.GetString(1), r.GetInt64(2), r.GetBoolean(3), r.GetBoolean(4), r.GetBoolean(5), 0L, VaultLib.Misc.ParseRepositoryAccess(r.GetString(6)));
                            err = VaultError.eSucceeded;
                        }
                        else
                        {
                            err = 1110;
                        }
                    }
                    catch (Exception e)
                    {
                        conn.LogException(e);
                    }
                    finally
                    {
                        if (r.IsClosed == false)
                        {
                            r.Close();
                        }
                    }
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Reads the full information row for nRepID into vrInfo. No row returns 1110 and leaves
        /// vrInfo unchanged; any failure to execute, a null reader or an error while reading is
        /// logged and thrown as VaultDbException(eExecutingDbCommand).
        /// </summary>
        public static int GetRepositoryInfoAll(VaultSqlConn conn, int nRepID, ref VaultRepositoryInfo vrInfo)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                err = 1;
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetRepositoryInfoAll"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramReturn = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramReturn.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramReturn);

                SqlDataReader r = null;
                try
                {
                    r = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = VaultError.eExecutingDbCommand;
                    if (r != null)
                    {
                        if (r.IsClosed == false)
                        {
                            r.Close();
                        }
                        r = null;
                    }
                    throw new VaultDbException(err);
                }
                    
                if (r != null)
                {
                    try
                    {
                        if (r.Read())
                        {
                            // Column ordinals do not follow argument order: 0, 14, 1, 3, 4, 5, 6,
                            // 7, 16, 17, 9, 10, 11, 13, 15, then 18 parsed for access; ordinals 2,
                            // 8 and 12 are not read. Any change to the procedure's column order
                            // has to be matched here.
                            vrInfo = new VaultRepositoryInfo(r.GetInt32(0), r.GetString(14), r.GetString(1),
                                r.GetInt64(3), r.GetInt32(4), r.GetInt32(5), r.GetInt64(6), r.GetInt64(7),
                                r.GetInt32(16), r.GetInt32(17), r.GetBoolean(9), r.GetBoolean(10), r.GetBoolean(11), 
                                r.GetInt32(13), r.GetInt64(15), VaultLib.Misc.ParseRepositoryAccess(r.GetString(18)));
                            err = VaultError.eSucceeded;
                        }
                        else
                        {
                            // An empty result is not an exception: the method returns normally
                            // with 1110.
                            err = 1110;
                        }
                    }
                    catch (Exception e)
                    {
                        conn.LogException(e);
                        err = VaultError.eExecutingDbCommand;
                        // The exception is thrown from the catch, and the finally block still
                        // closes the reader before it propagates.
                        throw new VaultDbException(err);
                    }
                    finally
                    {
                        if (r.IsClosed == false)
                        {
                            r.Close();
                        }
                    }
                }
                else
                {
                    err = VaultError.eExecutingDbCommand;
                    throw new VaultDbException(err);
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Changes the comment of label nLabelID inside a transaction this call starts. Procedure
        /// return mapping: success then commit gives eSucceeded, or 1100 if the commit fails; 1
        /// gives 1904; 2 gives 1009; any other value gives 1109; an execution exception rolls back
        /// and returns 1109.
        /// </summary>
        public static int UpdateLabelComment(VaultSqlConn conn, int nRepID, long nLabelID, int nUserID, string newComment)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                // Each path after this ends in CommitTransaction or RollbackTransaction.
                conn.BeginTransaction();
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("UpdateLabelComment"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramLabelID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelID.Value = nLabelID;
                cmd.Parameters.Add(paramLabelID);

                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);

                // A null or empty comment leaves the parameter off the command entirely rather
                // than sending an empty string or DBNull.
                if (newComment != null && newComment.Length > 0)
                {
                    SqlParameter paramLabelComment = new SqlParameter(conn.GetDbResource("LabelCommentParam"), SqlDbType.NVarChar, 2304);
                    paramLabelComment.Value = newComment;
                    cmd.Parameters.Add(paramLabelComment);
                }

                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRetVal);

                int nRetVal;

                try
                {
                    cmd.ExecuteNonQuery();
                    // ExecuteNonQuery opens no reader, so the return value can be read straight
                    // away.
                    nRetVal = (int)paramRetVal.Value;
                }
                catch (Exception e)
                {
                    conn.RollbackTransaction();
                    conn.LogException(e);
                    // This early return bypasses the shared trace line at the end, so the
                    // "finished" message is written here instead.
                    if (strMethod != null)
                    {
                        conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
                    }
                    return 1109;
                }
                bool bRes;
                if (nRetVal == (int)VaultError.eSucceeded)
                {
                    // CommitTransaction reports failure as false rather than by throwing; that
                    // maps to 1100 although the procedure itself succeeded.
                    bRes = conn.CommitTransaction();
                    if (bRes == true)
                    {
                        err = VaultError.eSucceeded;
                    }
                    else
                    {
                        err = 1100;
                    }
                }
                else
                {
                    conn.RollbackTransaction();
                    // Example: a procedure return of 2 rolls back and gives 1009, while 7 rolls
                    // back and gives 1109.
                    if (nRetVal == 1)
                    {
                        err = 1904;
                    }
                    else if (nRetVal == 2)
                    {
                        err = 1009;
                    }
                    else
                    {
                        err = 1109;
                    }
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Adds label vLabel to object version vLabel.ObjVerID in repository nRepID. On success
        /// only nLabelID is filled; on procedure return 1 the result is 1901 and nLabelID, nObjID
        /// and, when not NULL, strExistingRootPath come from output parameters; any other return or
        /// any exception gives 1103. The outs start as 0, 0 and null so failed calls leave them at
        /// those values.
        /// </summary>
        public static int AddLabel(VaultSqlConn conn, int nRepID, int nUserID, VaultLabelItem vLabel, out long nLabelID,
            out long nObjID, out string strExistingRootPath)
        {
            nLabelID = 0;
            nObjID = 0;
            strExistingRootPath = null;
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                err = 1;
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddObjectLabel"));

                // CommandTimeout is in seconds and defaults to 30; this fixed large value lifts
                // that limit, since a recursive label may cover many items.
                cmd.CommandTimeout = 2147483547;

                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                paramObjVerID.Value = vLabel.ObjVerID;
                cmd.Parameters.Add(paramObjVerID);
                
                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);

                SqlParameter paramLabelDate = new SqlParameter(conn.GetDbResource("LabelDateParam"), SqlDbType.DateTime);
                // An empty LabelDate is replaced by the current time; either value is converted to
                // universal time before it is sent.
                if (VaultDate.IsEmptyDate(vLabel.LabelDate) == false)
                {
                    paramLabelDate.Value = vLabel.LabelDate.ToUniversalDateTime();
                }
                else
                {
                    paramLabelDate.Value = VaultDateTime.Now.ToUniversalDateTime();
                }
                cmd.Parameters.Add(paramLabelDate);
                
                SqlParameter paramLabel = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 256);
                paramLabel.Value = vLabel.Label;
                cmd.Parameters.Add(paramLabel);

                SqlParameter paramFullPath = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, VaultValidators.cnMaxFullPathLength);
                // Example: an import label with ImportItemPath "$/a/b" sends "$/a/b"; an import
                // label with an empty or null ImportItemPath, or any non-import label, sends
                // ItemPath.
                paramFullPath.Value = vLabel.IsImportLabel && vLabel.ImportItemPath != null && vLabel.ImportItemPath.Length > 0 ? vLabel.ImportItemPath : vLabel.ItemPath;
                cmd.Parameters.Add(paramFullPath);

                // As in UpdateLabelComment, a null or empty comment leaves the parameter off
                // instead of sending an empty value.
                if (vLabel.Comment != null && vLabel.Comment.Length > 0)
                {
                    SqlParameter paramComment = new SqlParameter(conn.GetDbResource("CommentParam"), SqlDbType.NVarChar, 1024);
                    paramComment.Value = vLabel.Comment;
                    cmd.Parameters.Add(paramComment);
                }

                SqlParameter paramRecursive = new SqlParameter(conn.GetDbResource("RecursiveParam"), SqlDbType.Bit);
                paramRecursive.Value = vLabel.Recursive;
                cmd.Parameters.Add(paramRecursive);

                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRetVal);
                
                // Output parameters are filled only after ExecuteNonQuery completes; each one is
                // read only in the branch that needs it.
                SqlParameter paramLabelID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelID.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramLabelID);

                SqlParameter paramRootPath = new SqlParameter(conn.GetDbResource("RootPathParam"), SqlDbType.NVarChar, VaultValidators.cnMaxFullPathLength);
                paramRootPath.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramRootPath);

                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramObjID);

                SqlParameter paramObjectProperties = new SqlParameter(conn.GetDbResource("ObjectPropertiesParam"), SqlDbType.SmallInt);
                paramObjectProperties.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramObjectProperties);

                try
                {
                    cmd.ExecuteNonQuery();
                    int nRetVal = (int)paramRetVal.Value;

                    if (nRetVal == (int)VaultError.eSucceeded)
                    {
                        err = (int)VaultError.eSucceeded;
                        // On this path nObjID stays 0 and strExistingRootPath stays null.
                        nLabelID = (long)paramLabelID.Value;
                    }
                    else if (nRetVal == 1)
                    {
                        err = 1901;
                        // These casts need non-NULL LabelID and ObjID outputs; a DBNull throws
                        // InvalidCastException, which the catch below turns into 1103.
                        nLabelID = (long)paramLabelID.Value;
                        nObjID = (long)paramObjID.Value;
                        // The root path output may be NULL, in which case strExistingRootPath
                        // keeps its initial null.
                        if (paramRootPath.Value != System.DBNull.Value)
                        {
                            strExistingRootPath = (string)paramRootPath.Value;
                        }
                    }
                    else
                    {
                        err = 1103;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    // Exceptions, including failed casts of outputs, give the same 1103 as an
                    // unexpected return value, so callers can tell them apart only from the log.
                    err = 1103;
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Removes label nLabelID from object nObjID in repository nRepID. Procedure return
        /// mapping: success gives eSucceeded, 2 gives 1902, 3 gives 1904, any other value or an
        /// execution exception gives eDeletingLabel; nothing is thrown.
        /// </summary>
        public static int DeleteLabel(VaultSqlConn conn, int nRepID, long nLabelID, long nObjID)
        {
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteObjectLabel"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);                

                SqlParameter paramLabelID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelID.Value = nLabelID;
                cmd.Parameters.Add(paramLabelID);

                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                cmd.Parameters.Add(paramObjID);

                SqlParameter paramRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramRet.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRet);

                try
                {
                    cmd.ExecuteNonQuery();
                    int nRetVal = (int)paramRet.Value;
                    switch (nRetVal)
                    {
                        case (int)VaultError.eSucceeded:
                            err = VaultError.eSucceeded;
                            break;

                        case 2:
                            err = 1902;
                            break;

                        case 3:
                            err = 1904;
                            break;

                        default:
                            err = VaultError.eDeletingLabel;
                            break;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = VaultError.eDeletingLabel;
                }
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
        /// <summary>
        /// Reads the checkout-list changes between two checkout list revisions, returning new
        /// checkouts grouped per object version in coAddList, releases in coRelList and the
        /// procedure's refresh flag in bRefreshList. A null conn throws
        /// VaultDbException(eGenericDbError); any other failure returns an error code with all
        /// three outs reset to null, null and false.
        /// </summary>
        public static int GetFSLockChanges(VaultSqlConn conn, bool bGetCheckoutListWithSecurity, int nRepID, long nBaseCheckoutListRevision, long nTargetCheckoutListRevision, 
            long nTxID, int nUserID, out bool bRefreshList,
            out VaultCheckOutItemColl coAddList, out VaultCheckOutReleaseColl coRelList)
        {
            coAddList = null;
            coRelList = null;
            bRefreshList = false;
            string strMethod = null;
            int err = VaultError.eGenericDbError;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultServiceBase.VaultLogLevel.Trace)
                {
                    strMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} started.", strMethod));
                }
                SqlCommand cmd = null;
                // The security variant of the procedure also takes the transaction ID and user ID,
                // so those parameters are added only in that branch.
                if (bGetCheckoutListWithSecurity == false)
                {
                    cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLockedFileChanges"));
                }
                else
                {
                    cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLockedFileChangesWithSecurity"));
                    SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                    paramTxID.Value = nTxID;
                    cmd.Parameters.Add(paramTxID);

                    SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                    paramUserID.Value = nUserID;
                    cmd.Parameters.Add(paramUserID);
                }
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);

                SqlParameter paramBaseCheckoutListRevision = new SqlParameter(conn.GetDbResource("BaseCheckoutListIDParam"), SqlDbType.BigInt);
                paramBaseCheckoutListRevision.Value = nBaseCheckoutListRevision;
                cmd.Parameters.Add(paramBaseCheckoutListRevision);

                SqlParameter paramTargetCheckoutListRevision = new SqlParameter(conn.GetDbResource("TargetCheckoutListIDParam"), SqlDbType.BigInt);
                paramTargetCheckoutListRevision.Value = nTargetCheckoutListRevision;
                cmd.Parameters.Add(paramTargetCheckoutListRevision);

                SqlParameter paramRefreshList = new SqlParameter(conn.GetDbResource("RefreshListParam"), SqlDbType.Bit);
                paramRefreshList.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramRefreshList);

                SqlParameter paramReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramReturn.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramReturn);

                SqlDataReader r = null;
                try
                {
                    // Without SequentialAccess, columns may be read in any order, which the row
                    // handling below relies on, for example reading ordinal 10 before ordinal 2.
                    r = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    if (r != null)
                    {
                        int nStatus = 0;
                        long nLastObjVerID;
                        // nObjVerID holds the object version of the item being assembled; starting
                        // at -1 makes the first status-1 row open an item unless its ObjVerID is
                        // itself -1.
                        long nObjVerID = -1;
                        string strCreateUser;
                        string strComment;
                        string strModUser;
                        string strModComment;
                        VaultCheckOutUserColl vcoUColl = null;
                        err = 1;
                        VaultCheckOutItem vcoItem = null;
                        coAddList = new VaultCheckOutItemColl();
                        coRelList = new VaultCheckOutReleaseColl();
                        while (r.Read())
                        {
                            // Row layout: 0 status, 1 object version ID, 6 comment, 7 to 9
                            // modifying user, modifying comment and creating user, 12 repository
                            // path, plus ordinals 2, 3, 4, 5, 10 and 11 passed to the constructors
                            // below.
                            nStatus = r.GetInt32(0);
                            nLastObjVerID = r.GetInt64(1);
                            strComment = (r.IsDBNull(6) == false ? r.GetString(6) : null);

                            // Status 1 rows add a checkout user; rows with any other status become
                            // releases.
                            if (nStatus == 1)
                            {
                                strModUser = (r.IsDBNull(7) == false ? r.GetString(7) : null);
                                strModComment = (r.IsDBNull(8) == false ? r.GetString(8) : null);
                                strCreateUser = (r.IsDBNull(9) == false ? r.GetString(9) : null);

                                // Grouping works only on runs of rows: rows with status 1 for A,
                                // A, B give item A with two users and item B with one. If rows for
                                // A are not adjacent, A appears as two separate items.
                                if (nLastObjVerID != nObjVerID)
                                {
                                    if (vcoItem != null)
                                    {
                                        // Finishes the previous item by attaching its collected
                                        // users before a new one starts.
                                        vcoItem.CheckOutUsers = (VaultCheckOutUser[])vcoUColl.ToArray(typeof(VaultCheckOutUser));
                                        coAddList.Add(vcoItem);
                                    }
                                    // The item is built from the same row data as its first user.
                                    // DateTime.ToLocalTime treats the Unspecified kind that
                                    // SqlDataReader returns as UTC, so stored times are taken to
                                    // be universal.
                                    vcoItem = new VaultCheckOutItem(nLastObjVerID, r.GetString(10), r.GetByte(3), new VaultDateTime(r.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind), r.GetInt64(4), r.GetInt64(11), strComment, strModUser, r.GetString(2), strModComment, strCreateUser);
                                    vcoUColl = new VaultCheckOutUserColl();
                                    nObjVerID = nLastObjVerID;
                                }
                                // Each status-1 row, including the one that opened the item, adds
                                // one user to the current item's collection.
                                vcoUColl.Add(new VaultCheckOutUser(r.GetString(10), r.GetByte(3), new VaultDateTime(r.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind), r.GetInt64(4),
                                    r.GetInt64(11), strComment, strModUser, r.GetString(2), strModComment, strCreateUser));
                                // The repository path the file is checked out at, by which EndTx finds it in the new tree.
                                vcoUColl[vcoUColl.Count - 1].RepPath = (r.IsDBNull(12) == false ? r.GetString(12) : null);
                            }
                            else
                            {
                                // Release rows change neither vcoItem nor nObjVerID, so a release
                                // between two status-1 rows for the same object version does not
                                // split that group.
                                coRelList.Add(new VaultCheckOutRelease(nLastObjVerID, new VaultDateTime(r.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind), r.GetString(10), r.GetString(2), strComment));
                            }
                        }
                        // The last item has no following row to trigger its completion, so it is
                        // completed here.
                        if (vcoItem != null)
                        {
                            vcoItem.CheckOutUsers = (VaultCheckOutUser[])vcoUColl.ToArray(typeof(VaultCheckOutUser));
                            coAddList.Add(vcoItem);
                        }
                        // This marks only that all rows were read; the procedure's own return code
                        // is checked after the reader is closed.
                        err = VaultError.eSucceeded;
                    }
                    else
                    {
                        err = VaultError.eExecutingDbCommand;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    err = VaultError.eExecutingDbCommand;
                }
                finally
                {
                    if (r != null)
                    {
                        if (r.IsClosed == false)
                        {
                            r.Close();
                        }
                    }
                }
                if (err == VaultError.eSucceeded)
                {
                    // The return code and the refresh flag become readable only once the reader is
                    // closed in the finally block above; a nonzero return gives eReadingDb and
                    // leaves bRefreshList false.
                    if ((int)paramReturn.Value == VaultError.eSucceeded)
                    {
                        bRefreshList = (bool)paramRefreshList.Value;
                    }
                    else
                    {
                        err = VaultError.eReadingDb;
                    }
                }
            }
            else
            {
                // Unlike the other routines here, a null conn throws instead of returning
                // eGenericDbError.
                throw new VaultDbException(err);
            }
            // On any failure the partly filled lists are dropped, so callers get either complete
            // results or null collections.
            if (err != (int)VaultError.eSucceeded)
            {
                coAddList = null;
                coRelList = null;
                bRefreshList = false;
            }
            if (strMethod != null)
            {
                conn.LogMessage(VaultLogEntryType.Trace, string.Format("DB: {0} finished.", strMethod));
            }
            return err;
        }
    }
}
