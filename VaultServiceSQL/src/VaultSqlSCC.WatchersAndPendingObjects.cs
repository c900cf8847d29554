/*
 * Runs named stored procedures through a VaultSqlConn and turns their results into Vault objects,
 * flags and status codes, as static members of the partial VaultSqlSCC class. Each method has the
 * same shape: the status starts at 1101, so a null connection returns it untouched, and trace
 * messages are written only when the connection's log level is 1. Procedure and parameter names
 * are looked up with GetDbResource, and the command runs inside a try/catch that logs and maps
 * failures. Results go back through out or ref arguments, and some are written into
 * caller-supplied objects in place. Some methods rethrow failures as VaultDbException while others
 * only return a failure status, so callers must handle both.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
    public partial class VaultSqlSCC : VaultSqlBase
    {
        /// <summary>
        /// Runs the label file check for one label and returns 0 with one VaultFile per result row
        /// in fsoFiles. fsoFiles stays null when conn is null or no reader is returned. When
        /// reading fails partway it can hold a partial list while the status is 1104.
        /// </summary>
        public static int CheckLabelFiles(VaultSqlConn conn, int nRepID, long nLabelID, string strXml, out VaultFSObjects fsoFiles)
        {
            fsoFiles = null;
            // Stays 1101 only when conn is null; every path with a connection overwrites it with
            // 1100 and then a result code.
            int nStatus = 1101;
            string strProcName = null;
            if (conn != null)
            {
                nStatus = 1100;

                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    // The method name is fetched only at log level 1, and a non-null strProcName
                    // later doubles as the flag that writes the finished message.
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("CheckLabelFiles"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramLabelID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelID.Value = nLabelID;
                cmd.Parameters.Add(paramLabelID);
                SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
                paramXml.Value = strXml;
                cmd.Parameters.Add(paramXml);
                // The procedure's return value is read after the loop and turns an otherwise
                // successful read into 1102 when it is non-zero.
                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramErrVal);
                SqlDataReader rdr = null;
                try
                {
                    // SequentialAccess requires columns to be read in ascending ordinal order,
                    // which the loop below keeps from 0 to 11; reading them out of order would
                    // throw.
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    if (rdr != null)
                    {
                        VaultFile fileInfo;
                        int nFileType = 0;
                        fsoFiles = new VaultFSObjects();
                        while (rdr.Read())
                        {
                            fileInfo = new VaultFile();
                            // ItemData carries the first two integer columns as a two-element
                            // array, in column order.
                            fileInfo.ItemData = new int[] { rdr.GetInt32(0), rdr.GetInt32(1) };
                            fileInfo.ID = rdr.GetInt64(2);
                            fileInfo.PinFromObjVerID = rdr.GetInt64(3);
                            fileInfo.ObjVerID = rdr.GetInt64(4);
                            fileInfo.Version = rdr.GetInt64(5);
                            fileInfo.FileLength = rdr.GetInt64(6);
                            // The signed column is cast to UInt32 in the default unchecked
                            // context, so a stored -1 becomes 4294967295 and the CRC keeps its
                            // full 32-bit range.
                            fileInfo.FileCRC = (UInt32)rdr.GetInt32(7);
                            // SqlClient returns datetime values with an unspecified kind, which
                            // ToLocalTime treats as UTC, so stored times are taken as UTC and
                            // converted to local before being tagged LocalKind.
                            fileInfo.ModifiedDate = new VaultDateTime(rdr.GetDateTime(8).ToLocalTime(), VaultDateTime.LocalKind);
                            fileInfo.TxDate = new VaultDateTime(rdr.GetDateTime(9).ToLocalTime(), VaultDateTime.LocalKind);
                            nFileType = rdr.GetInt16(10);

                            // A file type of zero or below falls back to 1: a stored 0 gives EOL
                            // 1, while a stored 3 stays 3.
                            fileInfo.EOL = nFileType > 0 ? nFileType : 1;
                            fileInfo.FileDeltaLength = rdr.GetInt64(11);

                            fsoFiles.Add(fileInfo);
                        }
                        nStatus = 0;
                    }
                    else
                    {
                        nStatus = 1104;
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and not rethrown, so the caller sees only 1104 and
                    // whatever rows had already been added to fsoFiles.
                    conn.LogException(e);
                    nStatus = 1104;
                }
                finally
                {
                    // The reader must be closed before the return value parameter is read, because
                    // SqlClient fills output and return parameters only after the reader closes.
                    if (rdr != null)
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                }
                // The return value is checked only after a clean read; a failed read keeps 1104
                // whatever the procedure returned.
                if ((nStatus == 0) && (((int)paramErrVal.Value) != 0))
                {
                    nStatus = 1102;
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Looks up versions by object ID and CRC and writes each match into the caller's request
        /// objects. A failure to start the procedure is rethrown as VaultDbException with 1104,
        /// while a failure during reading is only logged and returns 1104.
        /// </summary>
        public static int FindVersionsByCRCs(VaultSqlConn conn, int nRepID, string strXml, ref VaultVersionByCRCRequest[] requests)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                nStatus = 1100;

                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("FindVersionsByCRCs"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
                paramXml.Value = strXml;
                cmd.Parameters.Add(paramXml);
                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramErrVal);
                SqlDataReader rdr = null;
                try
                {
                    // Columns 0 to 3 are read in ascending order below, as SequentialAccess
                    // requires.
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1104;
                    if (rdr != null)
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                    // A procedure that cannot be started surfaces as an exception here rather than
                    // as a returned status.
                    throw new VaultDbException(nStatus);
                }
                // Preset so that any exception while reading leaves 1104; only the assignment
                // after the loop can produce 0 or 1102.
                nStatus = 1104;
                if (rdr != null)
                {
                    try
                    {
                        while (rdr.Read())
                        {
                            long nObjID = rdr.GetInt64(0);
                            // Cast the same way as in CheckLabelFiles, so the comparison with the
                            // unsigned request CRC matches bit for bit.
                            UInt32 nCRC = (UInt32)rdr.GetInt32(1);
                            long nFoundObjVerID = rdr.GetInt64(2);
                            long nFoundVersion = rdr.GetInt64(3);

                            // Every row is compared with every request, so the cost grows with
                            // rows times requests. All requests sharing an object ID and CRC
                            // receive the same result, and a later matching row overwrites an
                            // earlier one. Requests with no matching row keep their prior
                            // FoundObjVerID and FoundVersion.
                            foreach (VaultVersionByCRCRequest request in requests)
                            {
                                if (nObjID == request.ObjID && nCRC == request.CRC)
                                {
                                    // These writes change the request objects in place, so the
                                    // caller sees them even though the array itself is never
                                    // replaced.
                                    request.FoundObjVerID = nFoundObjVerID;
                                    request.FoundVersion = nFoundVersion;
                                }
                            }
                        }

                        // Closing here, before the return value is read, is required because the
                        // return parameter is filled only once the reader is closed; the finally
                        // block closes it only if this line was skipped.
                        if (!rdr.IsClosed)
                            rdr.Close();

                        // Any non-zero procedure return gives 1102; for example a return of 5
                        // yields 1102 and a return of 0 yields 0.
                        nStatus = (((int)paramErrVal.Value) == 0 ? 0 : 1102);
                    }
                    catch (Exception e)
                    {
                        // Logged without rethrowing, so the method returns 1104, and requests
                        // matched before the failure keep their results.
                        conn.LogException(e);
                    }
                    finally
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Decides historical read access for one object and user by whether the procedure fills
        /// the path output. A non-empty path gives 0 and an empty one 1009; a null conn gives 1101,
        /// and any failure is thrown as VaultDbException with 1100.
        /// </summary>
        public static int CheckHistoricalReadAccess(VaultSqlConn conn, long nObjID, int nUserID)
        {
            bool bReadFile = false;
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("CheckHistoricalReadAccess"));
                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                cmd.Parameters.Add(paramObjID);
                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);
                SqlParameter objFullPath = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, 1024);
                // Sent as an empty string and overwritten by the procedure; the declared size of
                // 1024 bounds the returned path.
                objFullPath.Direction = ParameterDirection.InputOutput;
                objFullPath.Value = "";
                cmd.Parameters.Add(objFullPath);
                try
                {
                    // ExecuteNonQuery has finished by the next lines, so the output parameter
                    // already holds the procedure's value when it is read.
                    cmd.ExecuteNonQuery();
                    nStatus = 0;

                    // A DBNull output would fail this cast and land in the catch, so the procedure
                    // has to return a string, even an empty one, for this method to return
                    // normally.
                    string strFullPath = (String)objFullPath.Value;
                    bReadFile = (strFullPath != null && strFullPath != String.Empty);
                    if (bReadFile)
                    { 
                        nStatus = 0;
                        // The grant is logged with the path only at log level 1, since strProcName
                        // is set only then.
                        if (strProcName != null)
                            conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("Allowing read access because the user has read rights to {0}", strFullPath));
                    }
                    else
                        nStatus = 1009;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1100;
                    throw new VaultDbException(nStatus);
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Reports whether the user belongs to the repository, returning true only when the output
        /// parameter equals 1. A null conn gives false, and a failed call throws VaultDbException
        /// with 1100 instead of returning false.
        /// </summary>
        public static bool CheckUserRepository(VaultSqlConn conn, int nRepID, int nUserID)
        {
            bool bVal = false;
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("CheckUserRepository"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);
                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("RetValParam"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramRetVal);
                try
                {
                    cmd.ExecuteNonQuery();
                    nStatus = 0;
                    // Any value other than 1, for example 0 or 2, yields false; a DBNull output
                    // fails the unboxing cast and takes the exception path.
                    bVal = ((int)paramRetVal.Value == 1);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1100;
                    throw new VaultDbException(nStatus);
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return bVal;
        }

        /// <summary>
        /// Fetches the repository's last change time into dtLastChg, which stays the empty date
        /// unless the first column of the first row holds a value. Failures return 1100 instead of
        /// throwing.
        /// </summary>
        public static int GetUserRepositoryLastChange(VaultSqlConn conn, int nRepID, out VaultDateTime dtLastChg)
        {
            dtLastChg = VaultDate.EmptyDate();
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserRepositoryLastChange"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramErrorVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramErrorVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramErrorVal);
                try
                {
                    // ExecuteScalar reads only the first column of the first row and ignores
                    // everything else in the result.
                    object result = cmd.ExecuteScalar();
                    if (!(result is System.DBNull))
                        dtLastChg = new VaultDateTime((System.DateTime)result, VaultDateTime.UtcKind);
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1100;
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;            
        }

        /// <summary>
        /// Fills the user name, comment, object version ID and transaction date for one object
        /// version from the first result row. Returns true only when that row was read in full;
        /// with no row the ref arguments keep their values and false is returned.
        /// </summary>
        public static bool GetUserNameAndCommentForObjVersion(VaultSqlConn conn, int nRepID, long nTxID, long nObjID, long nObjVersion,
            ref long nObjVerID, ref string strUserName, ref string strComment, ref VaultDateTime txDate)
        {
            bool bResult = false;
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserNameAndCommentForObjVersion"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                paramTxID.Value = nTxID;
                cmd.Parameters.Add(paramTxID);
                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                cmd.Parameters.Add(paramObjID);
                SqlParameter paramObjVersion = new SqlParameter(conn.GetDbResource("ObjVersionParam"), SqlDbType.BigInt);
                paramObjVersion.Value = nObjVersion;
                cmd.Parameters.Add(paramObjVersion);
                SqlDataReader rdr = null;
                try
                {
                    // A failure to start the procedure is rethrown as VaultDbException with 1100;
                    // failures while reading are only logged and give false.
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1100;
                    if (rdr != null)
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                    throw new VaultDbException(nStatus);
                }
                if (rdr != null)
                {
                    try
                    {
                        // Only the first row is used; any further rows are ignored.
                        if (rdr.Read())
                        {
                            // The ref arguments are written one by one, so an exception partway,
                            // such as GetString meeting a null name, leaves the earlier ones
                            // changed while false is still returned.
                            nStatus = 1104;
                            strUserName = rdr.GetString(0);
                            strComment = rdr.GetString(1);
                            nObjVerID = rdr.GetInt64(2);
                            // As in CheckLabelFiles, the stored time is treated as UTC and
                            // converted to local.
                            txDate = new VaultDateTime(rdr.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind);
                            nStatus = 0;
                            bResult = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logged without rethrowing, so a read failure shows up only as a false
                        // result.
                        conn.LogException(e);
                    }
                    finally
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return bResult;
        }

        /// <summary>
        /// Adds a watch of the given type for the user on one object; returns 0 on success, 1103
        /// after a logged failure, or 1101 for a null conn.
        /// </summary>
        public static int SubscribeWatcher(VaultSqlConn conn, int nUserID, long nObjID, VaultWatcherType watcherType)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("SubscribeWatcher"));
                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);
                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                cmd.Parameters.Add(paramObjID);
                SqlParameter paramWatcherType = new SqlParameter(conn.GetDbResource("WatcherTypeParam"), SqlDbType.Int);
                paramWatcherType.Value = watcherType;
                cmd.Parameters.Add(paramWatcherType);
                try
                {
                    // No return value or output parameter is checked, so success means only that
                    // the procedure ran without an exception.
                    cmd.ExecuteNonQuery();
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1103;
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Removes the matching watch, with the same codes as SubscribeWatcher: 0, 1103 after a
        /// logged failure, or 1101 for a null conn.
        /// </summary>
        public static int UnsubscribeWatcher(VaultSqlConn conn, int nUserID, long nObjID, VaultWatcherType watcherType)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("UnsubscribeWatcher"));
                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);
                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                cmd.Parameters.Add(paramObjID);
                SqlParameter paramWatcherType = new SqlParameter(conn.GetDbResource("WatcherTypeParam"), SqlDbType.Int);
                paramWatcherType.Value = watcherType;
                cmd.Parameters.Add(paramWatcherType);
                try
                {
                    // As in SubscribeWatcher, only the absence of an exception is checked.
                    cmd.ExecuteNonQuery();
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1103;
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Lists the user's watches in one repository and expands each watched object into one
        /// VaultWatcher per path at which it appears in repTree. watchers is replaced only on
        /// success and keeps its old value on any failure.
        /// </summary>
        public static int ListWatchers(VaultSqlConn conn, VaultRepository repTree, int nUserID, ref VaultWatcher[] watchers)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListWatchers"));
                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                cmd.Parameters.Add(paramUserID);
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                // The repository ID comes from repTree, so repTree and its Root must be non-null
                // here and in the path lookup below.
                paramRepID.Value = repTree.RepID;
                cmd.Parameters.Add(paramRepID);
                SqlDataReader rdr = null;
                try
                {
                    // A failure here is only logged: rdr stays null, the block below is skipped
                    // and 1104 is returned without an exception.
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStatus = 1104;
                    if (rdr != null)
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                        rdr = null;
                    }
                }
                // Overwrites the value set in the catch as well, so every path that reaches here
                // starts from 1104 and only a complete read gives 0.
                nStatus = 1104;
                if (rdr != null)
                {
                    try
                    {
                        List<VaultWatcher> watchersList = new List<VaultWatcher>();
                        while (rdr.Read())
                        {
                            int nUser = rdr.GetInt32(0);
                            long nID = rdr.GetInt64(1);
                            int nWatcherType = rdr.GetInt32(2);
                            int nFSOType = rdr.GetInt16(3);

                            VaultFSObject fso = null;
                            // The bit with value 2 in the type column selects a file: 3 (binary
                            // 11) gives a VaultFile, while 1 or 4 gives a VaultFolder.
                            if ((nFSOType & 2) == 2)
                            {
                                fso = new VaultFile();
                            }
                            else
                            {
                                fso = new VaultFolder();
                            }
                            // Only the ID is set, because the object serves as the search key for
                            // FindAllPathsByID, which collects the paths for that ID into the
                            // collection.
                            fso.ID = nID;
                            //return all paths for the shared object
                            StringCollection paths = new StringCollection();
                            repTree.Root.FindAllPathsByID(fso, ref paths);

                            // An object found at three paths yields three watchers with the same
                            // ID, and one found at no path yields no watcher at all.
                            foreach (String fullPath in paths)
                            {
                                VaultWatcher watcher = new VaultWatcher();
                                watcher.ID = nID;
                                watcher.FullPath = fullPath;
                                watcher.UserID = nUser;

                                // A stored type of 0 maps to Checkout, 2 to EmailWatcher. Every other value
                                // maps to Shared.
                                if (nWatcherType == 0)
                                {
                                    watcher.WatcherType = VaultWatcherType.Checkout;
                                }
                                else if (nWatcherType == (int)VaultWatcherType.EmailWatcher)
                                {
                                    watcher.WatcherType = VaultWatcherType.EmailWatcher;
                                }
                                else
                                {
                                    watcher.WatcherType = VaultWatcherType.Shared;
                                }
                                watchersList.Add(watcher);
                            }
                        }
                        // The array is built only after every row is read, so a failure midway
                        // leaves the caller's array untouched.
                        watchers = watchersList.ToArray();
                        watchersList.Clear();
                        nStatus = 0;
                    }
                    catch (Exception e)
                    {
                        // Logged without rethrowing; the caller gets 1104 and its original array.
                        conn.LogException(e);
                        nStatus = 1104;
                    }
                    finally
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Takes an application lock on the repository's checkout list by preparing the procedure
        /// and handing it to CreateDBLockObject with 1226, whose result is returned as is; a null
        /// conn gives 1101.
        /// </summary>
        public static int LockCheckoutList(VaultSqlConn conn, int nRepID, AppLockType altLockType)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("LockCheckoutList"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramLockType = new SqlParameter(conn.GetDbResource("LockTypeParam"), SqlDbType.TinyInt);
                // The enum is narrowed to a byte for the TinyInt parameter; the unchecked cast
                // keeps only the low 8 bits, so for example 257 would become 1.
                paramLockType.Value = (byte)altLockType;
                cmd.Parameters.Add(paramLockType);

                nStatus = CreateDBLockObject(conn, cmd, 1226);
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Removes checkout lists older than nExpirationDays for the repository and returns 0 only
        /// when the procedure returns 0. Any other return value or an exception gives 1106 and an
        /// error log entry.
        /// </summary>
        public static int DeleteCheckoutLists(VaultSqlConn conn, int nRepID, int nExpirationDays)
        {
            string strProcName = null;
            Exception eExpDelErr = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteCheckoutLists"));
                // CommandTimeout is counted in seconds, so this near-maximum value lets a long
                // cleanup run without the client timing out.
                cmd.CommandTimeout = Int32.MaxValue - 100;
                SqlParameter paramRepositoryID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepositoryID.Value = nRepID;
                cmd.Parameters.Add(paramRepositoryID);
                SqlParameter paramLockExpDays = new SqlParameter(conn.GetDbResource("DaysOldParam"), SqlDbType.Int);
                paramLockExpDays.Value = nExpirationDays;
                cmd.Parameters.Add(paramLockExpDays);
                SqlParameter paramRC = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramRC.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRC);
                try
                {
                    // The return value parameter is read right after ExecuteNonQuery completes,
                    // when SqlClient has filled it.
                    cmd.ExecuteNonQuery();
                    if ((int)paramRC.Value == 0)
                    {
                        nStatus = 0;
                    }
                    else
                    {
                        nStatus = 1106;
                    }
                }
                catch (Exception ex)
                {
                    nStatus = 1106;
                    // The exception is kept rather than passed to LogException, so its message can
                    // fill the resource error text below.
                    eExpDelErr = ex;
                }
            }
            // This error entry is written at any log level. When the procedure returned non-zero
            // without an exception, the format receives an empty string, and a null conn returns
            // 1101 with nothing logged.
            if (nStatus != 0 && conn != null)
            {
                string formatString = VaultServiceSQLSystem.GetResourceString("CleanCheckoutListsError");
                string strErrMsg = string.Format(formatString, eExpDelErr == null ? string.Empty : eExpDelErr.Message);
                conn.LogMessage(VaultLogEntryType.ERROR, strErrMsg);
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Fills ObjIDPath on the caller's requests from rows of index and path; for example a row
        /// (2, p) sets requests[2].ObjIDPath to p, and requests with no row keep their path.
        /// </summary>
        public static int ConvertLabelPathsToObjIDPaths(VaultSqlConn conn, int nRepID, long nLabelID, string strXml, ref VaultRequestGetFile[] requests)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ConvertLabelPathsToObjIDPaths"));
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                cmd.Parameters.Add(paramRepID);
                SqlParameter paramLabelID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelID.Value = nLabelID;
                cmd.Parameters.Add(paramLabelID);
                SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
                paramXml.Value = strXml;
                cmd.Parameters.Add(paramXml);
                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    while (rdr.Read())
                    {
                        // Column 0 is used directly as an array index, so an index outside
                        // requests throws IndexOutOfRangeException; the catch then returns 1104,
                        // and rows already applied stay applied.
                        requests[rdr.GetInt32(0)].ObjIDPath = rdr.GetString(1);
                    }
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    nStatus = 1104;
                    conn.LogException(e);
                }
                finally
                {
                    if (rdr != null)
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Collects pending transaction object IDs for the repository and nLastTxID into hdObjIDs.
        /// The dictionary is always newly created, stays empty when conn is null, and may be partly
        /// filled when a failure returns 1104.
        /// </summary>
        public static int GetPendingTransactionObjects(VaultSqlConn conn, int nRepID, long nLastTxID, out HybridDictionary hdObjIDs)
        {
            hdObjIDs = new HybridDictionary();
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetPendingTransactionObjects"));
                SqlParameter paramRepository = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepository.Value = nRepID;
                cmd.Parameters.Add(paramRepository);
                SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                paramTxID.Value = nLastTxID;
                cmd.Parameters.Add(paramTxID);
                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    while (rdr.Read())
                    {
                        // Keys are boxed longs, so a lookup must also use a long: Contains(5) with
                        // an int does not match the key 5L. A repeated ID makes Add throw
                        // ArgumentException, which ends the read with 1104.
                        hdObjIDs.Add(rdr.GetInt64(0), 1);   //the value here is not important; we just need a collection of distinct keys
                    }
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    nStatus = 1104;
                    conn.LogException(e);
                }
                finally
                {
                    if (rdr != null)
                    {
                        if (!rdr.IsClosed)
                            rdr.Close();
                    }
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }

        /// <summary>
        /// Passes a list of object IDs for one transaction to the procedure as a single string
        /// parameter declared with a size of 4000 characters; returns 0 on success, 1103 after a
        /// logged failure, or 1101 for a null conn.
        /// </summary>
        public static int AddPendingTransactionObjects(VaultSqlConn conn, int nRepID, long nTxID, string strObjIDs)
        {
            string strProcName = null;
            int nStatus = 1101;
            if (conn != null)
            {
                /*
                    * Get the current method name for error message logging
                    */
                if (conn.GetLogLevel() == 1)
                {
                    strProcName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} started.", strProcName));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddPendingTransactionObjects"));
                SqlParameter paramRepositoryID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepositoryID.Value = nRepID;
                cmd.Parameters.Add(paramRepositoryID);
                SqlParameter paramTransactionID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                paramTransactionID.Value = nTxID;
                cmd.Parameters.Add(paramTransactionID);
                SqlParameter paramIDs = new SqlParameter(conn.GetDbResource("ObjIDListParam"), SqlDbType.NVarChar, 4000);
                paramIDs.Value = strObjIDs;
                cmd.Parameters.Add(paramIDs);
                try
                {
                    // As with the watcher methods, success means only that no exception was
                    // raised; no return value is checked.
                    cmd.ExecuteNonQuery();
                    nStatus = 0;
                }
                catch (Exception e)
                {
                    nStatus = 1103;
                    conn.LogException(e);
                }
            }

            if (strProcName != null)
                conn.LogMessage(VaultLogEntryType.TRACE_INFO, String.Format("DB: {0} finished.", strProcName));

            return nStatus;
        }
    }
}
