/*
 * Stores and reads repository index data in SQL Server for the indexing service. One shared
 * instance holds connection strings for an index database and a source-control database. The data
 * methods obtain a connection, fill a stored-procedure command with typed parameters, run it and
 * return an integer code, 0 on success. Lists of files, object version ids and line hashes reach
 * the procedures as one XML string per call. Status and settings methods open their own
 * connections, while the data-writing methods that take oTxContext can join a caller's connection
 * and transaction. An instance comes only from CreateVaultIndexServiceSQL.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services.Protocols;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Concurrent;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultIndexService
{
    /// <summary>
    /// Implements IVaultIndexDataStore over SQL Server. The private constructor and the static
    /// factory keep a single static instance that every caller shares.
    /// </summary>
    public sealed class VaultIndexServiceSQL : IVaultIndexDataStore
    {
        /// <summary>
        /// Guards the check-and-create in CreateVaultIndexServiceSQL, so two threads making the
        /// first call at the same moment still end up with one instance.
        /// </summary>
        private static object _objInstanceLock = new object();
        /// <summary>
        /// Holds the single instance once created. It is never reset, so later factory calls get
        /// this object back whatever arguments they pass.
        /// </summary>
        private static VaultIndexServiceSQL _instance = null;
        /// <summary>
        /// Default command timeout handed to OpenSqlConnection for ordinary calls. It is in
        /// seconds, matching the 12-hour cap computed in the constructor. Nothing here checks it
        /// for zero or negative values.
        /// </summary>
        private int _nSqlCmdTimeout;
        /// <summary>
        /// Longer timeout used for purges, deletes and bulk index writes. It is derived once in the
        /// constructor.
        /// </summary>
        private int _nBigSqlCmdTimeout;

        /// <summary>
        /// Connection string for the index database. Every method here except GetSqlSccConn reads
        /// it.
        /// </summary>
        private string _strIdxConn = string.Empty;
        /// <summary>
        /// Connection string for the source-control database, which holds tblrepositories. Only
        /// GetSqlSccConn reads it.
        /// </summary>
        private string _strSccConn = string.Empty;

        /// <summary>
        /// Private, so the only route to an instance is CreateVaultIndexServiceSQL. The strings are
        /// stored as given and no connection is opened here.
        /// </summary>
        private VaultIndexServiceSQL(string strIdxConnection, string strSccConnection, int nCmdTimeout)
        {
            _strIdxConn = strIdxConnection;
            _strSccConn = strSccConnection;
            _nSqlCmdTimeout = nCmdTimeout;
            // The multiply is done in long so a large nCmdTimeout cannot overflow before the cap
            // is applied. A timeout of 600 gives 1800, while 20000 gives 60000, which is capped to
            // 43200.
            _nBigSqlCmdTimeout = (int)Math.Min((long)nCmdTimeout * 3L, 12L * 60L * 60L); // three times timeout, up to 12 hours
        }

        /// <summary>
        /// Exposes the two timeouts so callers have a value to pass to GetSqlIndexConn.
        /// </summary>
        public int SqlCmdTimeout { get { return _nSqlCmdTimeout; } }
        public int BigSqlCmdTimeout { get { return _nBigSqlCmdTimeout; } }

        /// <summary>
        /// Opens a connection to the source-control database with the default timeout and returns
        /// it as OpenSqlConnection produced it. CreateRepositoryIndexDataStorage tests the result
        /// for null before use and closes it itself, so whoever calls this owns the returned
        /// connection.
        /// </summary>
        public VaultPluginLib.PluginSQLConn GetSqlSccConn()
        {
            VaultPluginLib.PluginSQLConn oIndexDB;

            VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strSccConn, _nSqlCmdTimeout, null, out oIndexDB);

            return oIndexDB;
        }

        /// <summary>
        /// Opens an index-database connection. A negative nCmdTimeout selects the default: -1
        /// yields SqlCmdTimeout, while 0 or any positive value is passed through unchanged. The
        /// caller is responsible for closing the result. The methods here treat a null result as a
        /// failed open.
        /// </summary>
        public VaultPluginLib.PluginSQLConn GetSqlIndexConn(int nCmdTimeout)
        {
            VaultPluginLib.PluginSQLConn oIndexDB;

            VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, nCmdTimeout < 0 ? _nSqlCmdTimeout : nCmdTimeout, null, out oIndexDB);

            return oIndexDB;
        }

        /// <summary>
        /// Returns the shared instance and builds it on the first call only. The arguments of every
        /// later call are ignored, so this method cannot change the connection strings or the
        /// timeout after the first call.
        /// </summary>
        public static VaultIndexServiceSQL CreateVaultIndexServiceSQL(string strIdxConnection, string strSccConnection, int nCmdTimeout)
        {
            lock (_objInstanceLock)
            {
                if (_instance == null)
                {
                    _instance = new VaultIndexServiceSQL(strIdxConnection, strSccConnection, nCmdTimeout);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reads one repository's index settings through spgetrepositoryindexinfo inside a short
        /// transaction. It returns 0 when a row was found, 1 when the procedure returned no row,
        /// and 1104 when the query threw. A failed connection open throws VaultDbException with
        /// code 1101 instead of returning.
        /// </summary>
        public int GetRepositoryIndexSettings(int nRepID, out RepositoryIndexInfo rii)
        {
            // rii is created before any database work, so the out parameter is set even on the
            // throw path. RepID already holds the requested id if no row comes back.
            rii = new RepositoryIndexInfo();
            rii.RepID = nRepID;

            const int ciErrValGeneric = 1101;
            int nErrVal = ciErrValGeneric;


            {
                VaultPluginLib.PluginSQLConn dbConnIndex = null;

                VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

                if (dbConnIndex != null)
                {
                    // The finally block commits this transaction on success and rolls it back on
                    // any other outcome. A read that finds no row is therefore rolled back as
                    // well.
                    dbConnIndex.BeginTransaction();
                    SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spgetrepositoryindexinfo");

                    {
                        SqlParameter sp;

                        {
                            sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                            sp.Value = nRepID;
                            sqlCmd.Parameters.Add(sp);
                        }

                        {
                            sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                            // Registered as the procedure's return value. This method takes its
                            // result from the returned row, not from this parameter.
                            sp.Direction = System.Data.ParameterDirection.ReturnValue;
                            sqlCmd.Parameters.Add(sp);
                        }

                        SqlDataReader dr = null;

                        try
                        {
                            // Set to 1 before running so that, if Read finds no row, the method
                            // reports 1 rather than the generic 1101. The 1101 value is used only
                            // for the open-failure exception.
                            nErrVal = 1;

                            // SingleRow tells the provider that only the first row of the first
                            // result set is wanted. The method reads at most that one row.
                            dr = sqlCmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SingleRow);

                            if (dr.Read())
                            {
                                // Columns are read by position, so the procedure's select list
                                // must keep this order: repid, status, error status, data-exists
                                // flag, last transaction id as bigint, percent complete, update
                                // time, message. The status integer is cast straight to the enum.
                                rii.RepID = dr.GetInt32(0);
                                rii.IndexStatus = (RepositoryIndexInfo.RepositoryIndexStatus)dr.GetInt32(1);
                                rii.ErrorStatus = dr.GetInt32(2);
                                rii.DBDataExists = dr.GetInt32(3) != 0;
                                rii.LastTxID = dr.GetInt64(4);
                                rii.PercentComplete = dr.GetInt32(5);
                                // The update time and message may be NULL. In that case those
                                // fields keep whatever defaults RepositoryIndexInfo gives them.
                                // The time is stored as DateTime ticks, not as a DateTime.
                                if (!dr.IsDBNull(6))
                                {
                                    rii.LastUpdateTicks = dr.GetDateTime(6).Ticks;
                                }
                                if (!dr.IsDBNull(7))
                                {
                                    rii.LastStatusMessage = dr.GetString(7);
                                }

                                nErrVal = 0;
                            }

                        }
                        catch (System.Exception exSql)
                        {
                            SimpleLogger.Log.WriteLine(null, String.Format("Failed to retrieve the Repository Index Settings for repository {0}.", nRepID), exSql);
                            // Any exception while reading is logged and turned into 1104. The
                            // finally block still runs, so the reader is closed and the
                            // transaction is rolled back.
                            nErrVal = 1104;
                        }
                        finally
                        {
                            // The reader is closed first because the transaction is then ended on
                            // the same connection.
                            if (dr != null && (!dr.IsClosed))
                            {
                                dr.Close();
                            }

                            // Only code 0 commits; codes 1 and 1104 roll back. The connection is
                            // closed afterwards on every path that got this far.
                            if (nErrVal == 0)
                            {
                                dbConnIndex.CommitTransaction();
                            }
                            else
                            {
                                dbConnIndex.RollbackTransaction();
                            }

                            dbConnIndex.CloseConn();
                            dbConnIndex = null;
                        }
                    }
                }
                else
                {
                    throw new VaultDbException(nErrVal);
                }
            }

            return nErrVal;
        }

        /// <summary>
        /// Replaces a repository's status message via spupdaterepositoryindexmessage and returns
        /// the previous message through strOldStatusMsg. The codes are 0 when the procedure
        /// returned a row, 1 when it returned none, and 1104 on an exception. A failed open throws
        /// VaultDbException(1101). Only code 0 commits, so when no row comes back the update is
        /// rolled back.
        /// </summary>
        public int UpdateRepositoryIndexStatusMessage(int nRepID, string strStatusMsg, out string strOldStatusMsg)
        {
            // Set first so the out value is defined even when an exception is thrown. It stays
            // empty unless the procedure returns a row.
            strOldStatusMsg = string.Empty;

            const int ciErrValGeneric = 1101;
            int nErrVal = ciErrValGeneric;


            {
                VaultPluginLib.PluginSQLConn dbConnIndex = null;

                VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

                if (dbConnIndex != null)
                {
                    dbConnIndex.BeginTransaction();
                    SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spupdaterepositoryindexmessage");

                    {
                        SqlParameter sp;

                        {
                            sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                            sp.Value = nRepID;
                            sqlCmd.Parameters.Add(sp);
                        }
                        {
                            sp = new SqlParameter("@statusmsg", System.Data.SqlDbType.NVarChar, 512);
                            // A null message becomes SQL NULL, while an empty string is sent as an
                            // empty string, so the two reach the procedure as different values.
                            if (strStatusMsg != null)
                            {
                                sp.Value = strStatusMsg;
                            }
                            else
                            {
                                sp.Value = DBNull.Value;
                            }
                            sqlCmd.Parameters.Add(sp);
                        }

                        {
                            sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                            sp.Direction = System.Data.ParameterDirection.ReturnValue;
                            sqlCmd.Parameters.Add(sp);
                        }

                        SqlDataReader dr = null;

                        try
                        {
                            // As in GetRepositoryIndexSettings, 1 marks the case where the
                            // procedure returns no row.
                            nErrVal = 1;

                            dr = sqlCmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SingleRow);

                            if (dr.Read())
                            {
                                // The first column of the single row is the old message. A NULL
                                // there is reported as an empty string, so callers see no
                                // difference between a NULL old message and an empty one.
                                strOldStatusMsg = (!dr.IsDBNull(0)) ? dr.GetString(0) : string.Empty;
                                nErrVal = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            SimpleLogger.Log.WriteLine(null, String.Format("Failed to update the status message for repository {0}.", nRepID), ex);
                            nErrVal = 1104;
                        }
                        finally
                        {
                            if (dr != null && (!dr.IsClosed))
                            {
                                dr.Close();
                            }

                            if (nErrVal == 0)
                            {
                                dbConnIndex.CommitTransaction();
                            }
                            else
                            {
                                dbConnIndex.RollbackTransaction();
                            }

                            dbConnIndex.CloseConn();
                            dbConnIndex = null;
                        }
                    }
                }
                else
                {
                    throw new VaultDbException(nErrVal);
                }
            }

            return nErrVal;
        }

        // Look up the repository's unique id.
        // Create all the repository data tables for indexing and other operations.
        public int CreateRepositoryIndexDataStorage(int nRepID, bool bPurgeExistingData)
        {
            // Returns 0 when spcreaterepositorydatatables returns 0, 1101 when it returns any
            // other value, and 1103 when the call throws. A failed index-database connection
            // throws VaultDbException(1101). The source-control lookup before it never affects the
            // code.
            const int ciErrValGeneric = 1101;
            int nErrVal = ciErrValGeneric;

            // Stays empty when the source-control connection cannot be opened, when no row
            // matches, or when the lookup throws. In each case the method goes on and passes the
            // empty string to the procedure.
            string strUniqueRepID = string.Empty;

            {
                VaultPluginLib.PluginSQLConn dbConnScc = GetSqlSccConn();
                if (dbConnScc != null)
                {
                    SqlDataReader dr = null;

                    try
                    {
                        SqlCommand dbCmd;

                        // This is a plain text query, not a stored procedure. Only the first
                        // column of the first row is read, and GetString requires uniquerepid to
                        // be a character column.
                        dbCmd = dbConnScc.CreateSqlCommand(String.Format("SELECT uniquerepid FROM tblrepositories WHERE repid = {0}", nRepID));

                        dr = dbCmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SingleRow);

                        if (dr.Read())
                        {
                            strUniqueRepID = dr.GetString(0);
                        }
                    }
                    catch
                    {
                        /* IGNORE */
                    }
                    finally
                    {
                        if (dr != null && (!dr.IsClosed))
                        {
                            dr.Close();
                        }
                        dbConnScc.CloseConn();
                        dbConnScc = null;
                    }
                }
            }

            {
                VaultPluginLib.PluginSQLConn dbConnIndex = null;

                VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

                if (dbConnIndex != null)
                {
                    // No transaction is opened for this call. The timeout line below caps the base
                    // at 1073741823 before doubling, because 1073741823 * 2 = 2147483646 still
                    // fits in an int. A default of 30 becomes 60.
                    SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spcreaterepositorydatatables");

                    // this can take a while
                    sqlCmd.CommandTimeout = Math.Min(1073741823, sqlCmd.CommandTimeout) * 2;

                    SqlParameter spErrVal;
                    {
                        SqlParameter sp;

                        {
                            sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                            sp.Value = nRepID;
                            sqlCmd.Parameters.Add(sp);
                        }

                        {
                            sp = new SqlParameter("@uniquerepid", System.Data.SqlDbType.NVarChar, 64);
                            sp.Value = strUniqueRepID;
                            sqlCmd.Parameters.Add(sp);
                        }

                        {
                            sp = new SqlParameter("@dropexistingtables", System.Data.SqlDbType.Int);
                            sp.Value = (bPurgeExistingData ? 1 : 0);
                            sqlCmd.Parameters.Add(sp);
                        }

                        {
                            sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                            sp.Direction = System.Data.ParameterDirection.ReturnValue;
                            sqlCmd.Parameters.Add(sp);
                            spErrVal = sp;
                        }

                        try
                        {
                            sqlCmd.ExecuteNonQuery();
                            // Only a procedure return of exactly 0 counts as success. A DBNull
                            // return value would make this cast throw, and the catch would report
                            // that as 1103.
                            if ((int)(spErrVal.Value) == 0)
                            {
                                nErrVal = 0;
                            }
                            else
                            {
                                // A nonzero procedure code leaves nErrVal at the generic 1101. The
                                // procedure's own code reaches only the log, not the caller.
                                SimpleLogger.Log.WriteLine(null, "Failed to create the data tables for storing index data for repository {0}.  Error Code {1}.", nRepID, (spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");
                            }
                        }
                        catch (System.Exception exSql)
                        {
                            SimpleLogger.Log.WriteLine(null, String.Format("Failed to create the data tables for storing index data for repository {0}.", nRepID), exSql);
                            nErrVal = 1103;
                        }
                        finally
                        {
                            dbConnIndex.CloseConn();
                            dbConnIndex = null;
                        }
                    }
                }
                else
                {
                    throw new VaultDbException(nErrVal);
                }
            }

            return nErrVal;
        }

        /// <summary>
        /// Runs spupdatestatisticsforindexedrepository for one repository. Unlike most methods
        /// here, it registers no return-value parameter and does not throw when the connection
        /// cannot be opened; it logs and returns 1101 instead. A completed call returns 0 whatever
        /// the procedure did inside, and an exception returns 1.
        /// </summary>
        public int RepositoryIndexPostBuildAction(int nRepID)
        {
            int nErrVal = 1101;

            VaultPluginLib.PluginSQLConn dbConnIndex = null;

            VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

            if (dbConnIndex != null)
            {
                // The timeout set below is Int32.MaxValue - 100 seconds, far longer than any real
                // run, so the call waits until the procedure finishes or the connection fails.
                SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spupdatestatisticsforindexedrepository");

                // allow a really long time to wait for this to finish.
                sqlCmd.CommandTimeout = Int32.MaxValue - 100;

                {
                    SqlParameter sp;

                    {
                        sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                        sp.Value = nRepID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    try
                    {
                        sqlCmd.ExecuteNonQuery();
                        nErrVal = 0;
                    }
                    catch (System.Exception exSql)
                    {
                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to update the indexed database statistics for repository {0}.", nRepID), exSql);
                        nErrVal = 1;
                    }
                    finally
                    {
                        dbConnIndex.CloseConn();
                        dbConnIndex = null;
                    }
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine(null, "Failed to update the indexed database statistics for repository {0}.", nRepID);
            }

            return nErrVal;
        }

        // Updates the status record for the repository.
        private int UpdateIndexedRepositoryStatus(int nRepID, bool bUpdateLastTxIDOnly, long nLastTxID, RepositoryIndexInfo.RepositoryIndexStatus risStatus, bool bPurgeExistingData, string strStatusMsg)
        {
            // Shared body behind UpdateRepositoryIndexStatus and UpdateRepositoryLastTxID. It
            // returns 0 when spupdateindexedrepositorystatus returns 0, 1101 for any other return
            // value, and 1106 when the call throws. A failed open throws VaultDbException(1101).
            // No transaction is begun here.
            const int ciErrValGeneric = 1101;
            int nErrVal = ciErrValGeneric;

            VaultPluginLib.PluginSQLConn dbConnIndex = null;

            // When bPurgeExistingData is set, the connection gets the longer timeout (for example
            // 1800 instead of 600). Otherwise it gets the default.
            VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, bPurgeExistingData ? _nBigSqlCmdTimeout : _nSqlCmdTimeout, null, out dbConnIndex);

            if (dbConnIndex != null)
            {
                SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spupdateindexedrepositorystatus");

                SqlParameter spErrVal;
                {
                    SqlParameter sp;

                    {
                        sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                        sp.Value = nRepID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@status", System.Data.SqlDbType.Int);
                        // When only the transaction id is being updated, @status is sent as NULL
                        // and risStatus is ignored. The Idle value that UpdateRepositoryLastTxID
                        // passes therefore never reaches the database.
                        if (!bUpdateLastTxIDOnly)
                        {
                            sp.Value = (int)risStatus;
                        }
                        else
                        {
                            sp.Value = DBNull.Value;
                        }
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@purgeindexdata", System.Data.SqlDbType.Int);
                        // This is a fixed nonzero value when bUpdateLastTxIDOnly or
                        // bPurgeExistingData is true, and 0 otherwise. UpdateRepositoryLastTxID
                        // always sends the nonzero value, while UpdateRepositoryIndexStatus sends
                        // it only when asked to purge.
                        sp.Value = ((bUpdateLastTxIDOnly || bPurgeExistingData) ? 20380119 : 0); // new Date(2038, 01, 19); or 0
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@lasttxid", System.Data.SqlDbType.BigInt);
                        // A negative id, for example -1, goes out as NULL. A value of 0 or more is
                        // sent unchanged.
                        if (nLastTxID >= 0)
                        {
                            sp.Value = nLastTxID;
                        }
                        else
                        {
                            sp.Value = DBNull.Value;
                        }
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@statusmsg", System.Data.SqlDbType.NVarChar, 512);
                        // UpdateRepositoryLastTxID passes null here, so its calls always send a
                        // NULL message.
                        if (strStatusMsg != null)
                        {
                            sp.Value = strStatusMsg;
                        }
                        else
                        {
                            sp.Value = DBNull.Value;
                        }
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                        sp.Direction = System.Data.ParameterDirection.ReturnValue;
                        sqlCmd.Parameters.Add(sp);
                        spErrVal = sp;
                    }

                    try
                    {
                        sqlCmd.ExecuteNonQuery();
                        if ((int)(spErrVal.Value) == 0)
                        {
                            nErrVal = 0;
                        }
                        else
                        {
                            SimpleLogger.Log.WriteLine(null, "Failed to update the status for repository {0}.  Error Code {1}.", nRepID, (spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to update the status for storing index data for repository {0}.", nRepID), exSql);
                        nErrVal = 1106;
                    }
                    finally
                    {
                        dbConnIndex.CloseConn();
                        dbConnIndex = null;
                    }
                }
            }
            else
            {
                throw new VaultDbException(nErrVal);
            }

            return nErrVal;
        }

        public int UpdateRepositoryIndexStatus(int nRepID, RepositoryIndexInfo.RepositoryIndexStatus risStatus, bool bPurgeExistingData, string strStatusMsg, long nLastTxID)
        {
            return UpdateIndexedRepositoryStatus(nRepID, false, nLastTxID, risStatus, bPurgeExistingData, strStatusMsg);
        }

        public int UpdateRepositoryLastTxID(int nRepID, long nLastTxID)
        {
            return UpdateIndexedRepositoryStatus(nRepID, true, nLastTxID, RepositoryIndexInfo.RepositoryIndexStatus.Idle, false, null);
        }

        // Deletes the repository's index data tables.
        public int DeleteRepositoryIndexDataStorage(int nRepID)
        {
            // Runs spdeleteindexedrepositorydata on a connection opened with the longer timeout
            // and no transaction. It returns 0 on a procedure return of 0, 1101 on any other
            // return, and 1106 on an exception. A failed open throws VaultDbException(1101).
            const int ciErrValGeneric = 1101;
            int nErrVal = ciErrValGeneric;

            VaultPluginLib.PluginSQLConn dbConnIndex = null;

            VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nBigSqlCmdTimeout, null, out dbConnIndex);

            if (dbConnIndex != null)
            {
                SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spdeleteindexedrepositorydata");

                SqlParameter spErrVal;
                {
                    SqlParameter sp;

                    {
                        sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                        sp.Value = nRepID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                        sp.Direction = System.Data.ParameterDirection.ReturnValue;
                        sqlCmd.Parameters.Add(sp);
                        spErrVal = sp;
                    }

                    try
                    {
                        sqlCmd.ExecuteNonQuery();
                        if ((int)(spErrVal.Value) == 0)
                        {
                            nErrVal = 0;
                        }
                        else
                        {
                            SimpleLogger.Log.WriteLine(null, "Failed to delete the repository data tables for repository {0}.  Error Code {1}.", nRepID, (spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to delete the repository data tables for repository {0}.", nRepID), exSql);
                        nErrVal = 1106;
                    }
                    finally
                    {
                        dbConnIndex.CloseConn();
                        dbConnIndex = null;
                    }
                }
            }
            else
            {
                throw new VaultDbException(nErrVal);
            }

            return nErrVal;
        }

        /// <summary>
        /// Looks up the index status of each file's object version id in one call to
        /// splistobjveridsindexstatus. A null list returns 0 with hashStatuses null. An empty list
        /// returns 0 with an empty dictionary and no database work. Otherwise the result is 0 on
        /// success, 1104 on an exception, or 1101 when the connection cannot be opened; here that
        /// failure is returned, not thrown.
        /// </summary>
        public int ListFilesIndexStatus(int nRepID, IList<VaultClientFile> listFiles, out Dictionary<Int64, int> hashStatuses)
        {
            hashStatuses = null;
            int nErr = 0;
            if (listFiles != null)
            {
                // Created for any non-null list, even an empty one, so a caller that passes a list
                // always gets a dictionary back.
                hashStatuses = new Dictionary<long, int>(listFiles.Count);

                if (listFiles.Count > 0)
                {
                    nErr = 1101;

                    VaultPluginLib.PluginSQLConn dbConnIndex = null;

                    VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

                    if (dbConnIndex != null)
                    {
                        SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("splistobjveridsindexstatus");

                        {
                            SqlParameter sp;
                            {
                                sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                                sp.Value = nRepID;
                                sqlCmd.Parameters.Add(sp);
                            }

                            {
                                // Size -1 maps to nvarchar(max), so the XML is not limited to 4000
                                // characters.
                                sp = new SqlParameter("@xml", System.Data.SqlDbType.NVarChar, -1);

                                StringBuilder sb = new StringBuilder();
                                sb.Append("<ROOT>");
                                foreach (VaultClientFile vcObj in listFiles)
                                {
                                    // Each file contributes one f element with an ovid attribute,
                                    // and duplicate ids are sent twice. For object version ids 10
                                    // and 12, the value is <ROOT><f ovid="10"/> <f ovid="12"/>
                                    // </ROOT>.
                                    sb.AppendFormat(@"<f ovid=""{0}""/> ", vcObj.ObjVerID);
                                }
                                sb.Append("</ROOT>");

                                sp.Value = sb.ToString();
                                sqlCmd.Parameters.Add(sp);
                            }

                            {
                                sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                                sp.Direction = System.Data.ParameterDirection.ReturnValue;
                                sqlCmd.Parameters.Add(sp);
                            }

                            SqlDataReader dr = null;

                            try
                            {
                                nErr = 1;

                                // No SingleRow here, because every row of the first result set is
                                // read.
                                dr = sqlCmd.ExecuteReader(System.Data.CommandBehavior.SingleResult);

                                while (dr.Read())
                                {
                                    long nxRepID = dr.GetInt64(0); // not used
                                    long nObjVerID = dr.GetInt64(1);
                                    // Column 1 is the object version id and column 2 the status;
                                    // column 0 is read but discarded. A repeated id overwrites the
                                    // earlier status. Files with no returned row are absent from
                                    // the dictionary, so looking them up needs TryGetValue or
                                    // ContainsKey.
                                    hashStatuses[nObjVerID] = dr.GetInt32(2);
                                }

                                nErr = 0;
                            }
                            catch (System.Exception exSql)
                            {
                                SimpleLogger.Log.WriteLine(null, "Failed to get the list of phrase delimiters.", exSql);
                                // On failure the code is 1104, and the dictionary keeps any rows
                                // read before the exception.
                                nErr = 1104;
                            }
                            finally
                            {
                                if (dr != null && (!dr.IsClosed))
                                {
                                    dr.Close();
                                }
                                dbConnIndex.CloseConn();
                                dbConnIndex = null;
                            }
                        }
                    }
                }
            }

            return nErr;
        }

        /// <summary>
        /// Returns every distinct line hash stored for one object version id via
        /// splistobjveridlinehashes, keyed by its hex string. The codes are 0 on success and 1104
        /// on an exception. When the connection cannot be opened, 1101 is returned, not thrown.
        /// </summary>
        public int ListObjVerIDLineHashes(int nRepID, long nObjVerID, out Dictionary<string, byte[]> hashLineHashes)
        {
            const int ciErrValGeneric = 1101;
            int nErrVal = ciErrValGeneric;

            // Created before the open so the out parameter is always a dictionary, which stays
            // empty on failure.
            hashLineHashes = new Dictionary<string, byte[]>();

            VaultPluginLib.PluginSQLConn dbConnIndex = null;

            VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

            if (dbConnIndex != null)
            {
                SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("splistobjveridlinehashes");

                {
                    SqlParameter sp;

                    {
                        sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                        sp.Value = nRepID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@objverid", System.Data.SqlDbType.BigInt);
                        sp.Value = nObjVerID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                        sp.Direction = System.Data.ParameterDirection.ReturnValue;
                        sqlCmd.Parameters.Add(sp);
                    }

                    SqlDataReader dr = null;

                    try
                    {
                        nErrVal = 1;

                        // SequentialAccess streams each row's columns in order. Column 0 must
                        // therefore be read before column 1, and reading an earlier column after a
                        // later one would throw.
                        dr = sqlCmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                        while (dr.Read())
                        {
                            long nxRepID = dr.GetInt64(0); // not used
                            // Each hash is taken as exactly 32 bytes, the size of a SHA-256
                            // digest. A shorter stored value leaves the tail of the fresh buffer
                            // as zeros, and bytes beyond 32 are not read.
                            byte[] hashLineHash = new byte[32];
                            dr.GetBytes(1, 0, hashLineHash, 0, 32);

                            // The hex string serves as the key because byte arrays compare by
                            // reference in a Dictionary. When a hash repeats, the first copy is
                            // kept.
                            string strHash = Misc.GetHexString(hashLineHash);

                            if (!hashLineHashes.ContainsKey(strHash))
                            {
                                hashLineHashes[strHash] = hashLineHash;
                            }
                        }

                        nErrVal = 0;
                    }
                    catch (System.Exception exSql)
                    {
                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to get the list of line hashes in repository {0} for objverid {1}.", nRepID, nObjVerID), exSql);
                        nErrVal = 1104;
                    }
                    finally
                    {
                        if (dr != null && (!dr.IsClosed))
                        {
                            dr.Close();
                        }
                        dbConnIndex.CloseConn();
                        dbConnIndex = null;
                    }
                }
            }

            return nErrVal;
        }

        /// <summary>
        /// Sends one ParsedFileBucket to spaddupdateindexdata as XML, then can remove line hashes
        /// the bucket reports as unused. With oTxContext null, it opens its own connection on the
        /// longer timeout and begins and ends its own transaction. With a connection passed in, it
        /// never commits, rolls back or closes it. A null bucket returns 0 without database work.
        /// Otherwise it returns 0, 1103 for a failed or throwing call, or 1101 when its own
        /// connection cannot be opened.
        /// </summary>
        public int AddUpdateIndexData(object oTxContext, int nRepID, long nTxID, ParsedFileBucket pfBucket, bool bProcessUnusedLineHashes)
        {
            int nError = 0;

            if (pfBucket != null)
            {
                nError = 1101;

                VaultPluginLib.PluginSQLConn dbConnIndex = null;

                // A null context means this call owns its connection. It opens one and begins a
                // transaction right away, so all the work below runs inside it.
                if (oTxContext == null)
                {
                    VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nBigSqlCmdTimeout, null, out dbConnIndex);

                    if (dbConnIndex != null)
                    {
                        dbConnIndex.BeginTransaction();
                    }
                }
                else
                {
                    // The context must be a VaultPluginLib.PluginSQLConn. Any other object type
                    // makes this cast throw InvalidCastException out of the method.
                    dbConnIndex = (VaultPluginLib.PluginSQLConn)oTxContext;
                }

                if (dbConnIndex != null)
                {
                    try
                    {
                        // The command is created inside the try, so a failure to create it is
                        // logged and reported like any other. The timeout line below caps the base
                        // at 715827882 before tripling, since 715827882 * 3 = 2147483646 fits in
                        // an int. A base of 1800 becomes 5400.
                        SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spaddupdateindexdata");

                        // this can take a little while
                        sqlCmd.CommandTimeout = Math.Min(715827882, sqlCmd.CommandTimeout) * 3;

                        SqlParameter spErrVal;
                        {
                            SqlParameter sp;

                            {
                                sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                                sp.Value = nRepID;
                                sqlCmd.Parameters.Add(sp);
                            }

                            {
                                sp = new SqlParameter("@txid", System.Data.SqlDbType.BigInt);
                                sp.Value = nTxID;
                                sqlCmd.Parameters.Add(sp);
                            }

                            {
                                sp = new SqlParameter("@xml", System.Data.SqlDbType.NVarChar, -1);
                                // ToXml turns the whole bucket into one nvarchar(max) string, so
                                // the bucket's full content is held in memory as text for the
                                // duration of the call.
                                sp.Value = pfBucket.ToXml();
                                sqlCmd.Parameters.Add(sp);
                            }

                            {
                                sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                                sp.Direction = System.Data.ParameterDirection.ReturnValue;
                                sqlCmd.Parameters.Add(sp);
                                spErrVal = sp;
                            }

                            sqlCmd.ExecuteNonQuery();
                            if ((int)(spErrVal.Value) == 0)
                            {
                                nError = 0;
                            }
                            else
                            {
                                nError = 1103;

                                SimpleLogger.Log.WriteLine(null, "Failed to add indexing data for repository {0} for {1}.  Error Code {2}.", nRepID, pfBucket.GetBucketRepositoryPaths(), (spErrVal != null && spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");

                                if (oTxContext == null)
                                {
                                    dbConnIndex.RollbackTransaction();
                                }
                            }
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        nError = 1103;

                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to update add indexing data for repository {0} for {1}.", nRepID, pfBucket.GetBucketRepositoryPaths()), exSql);

                        if (oTxContext == null)
                        {
                            dbConnIndex.RollbackTransaction();
                        }
                    }
                    finally
                    {
                        // When the connection is this method's own, it is closed and set to null
                        // here on every path. DeleteUnusedLineHashData below therefore receives a
                        // null context and opens its own connection and transaction.
                        if (oTxContext == null)
                        {
                            dbConnIndex.CommitTransaction();
                            dbConnIndex.CloseConn();
                            dbConnIndex = null;
                        }
                    }

                    // process any unused line hash data
                    if (nError == 0)
                    {
                        // The unused-hash cleanup runs only after a successful add and only when
                        // asked for. Its return code and any exception are discarded, so a cleanup
                        // failure never changes the 0 returned here.
                        if (bProcessUnusedLineHashes)
                        {
                            try
                            {
                                DeleteUnusedLineHashData(oTxContext, nRepID, pfBucket);
                            }
                            catch
                            {
                                /* IGNORE */
                            }
                        }
                    }

                    if (dbConnIndex != null && oTxContext == null)
                    {
                        dbConnIndex.CloseConn();
                    }
                }
            }

            return nError;
        }

        /// <summary>
        /// Deletes index data for the given object version ids with one call to
        /// spdelindexdatabyobjverids. Transaction ownership follows oTxContext as in
        /// AddUpdateIndexData. It returns 0 on a procedure return of 0, 1101 on any other return or
        /// when its own connection cannot be opened, and 1103 on an exception.
        /// </summary>
        public int DelIndexDataByObjVerIDs(object oTxContext, int nRepID, List<long> listObjVerIDs)
        {
            // 0 stays the result when there is nothing to delete. It becomes 1101 only once
            // database work begins.
            int nError = 0;

            if (listObjVerIDs != null && listObjVerIDs.Count > 0)
            {
                nError = 1101;

                VaultPluginLib.PluginSQLConn dbConnIndex = null;

                if (oTxContext == null)
                {
                    VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nBigSqlCmdTimeout, null, out dbConnIndex);

                    if (dbConnIndex != null)
                    {
                        dbConnIndex.BeginTransaction();
                    }
                }
                else
                {
                    dbConnIndex = (VaultPluginLib.PluginSQLConn)oTxContext;
                }

                if (dbConnIndex != null)
                {
                    SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spdelindexdatabyobjverids");

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                        sp.Value = nRepID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    {
                        StringBuilder sbXml = new StringBuilder();
                        foreach (long nObjVerID in listObjVerIDs)
                        {
                            // Ids go out as f elements with a v attribute, wrapped in ROOT; ids 7
                            // and 9 give <ROOT><f v="7"/><f v="9"/></ROOT>. The attribute name
                            // differs from the ovid used by ListFilesIndexStatus, so each
                            // procedure's XML reader has to match its own method.
                            sbXml.AppendFormat(@"<f v=""{0}""/>", nObjVerID);
                        }

                        SqlParameter spXml = new SqlParameter("@xml", System.Data.SqlDbType.NVarChar, -1);
                        spXml.Value = string.Format(@"<ROOT>{0}</ROOT>", sbXml.ToString());
                        sqlCmd.Parameters.Add(spXml);
                    }

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                        sp.Direction = System.Data.ParameterDirection.ReturnValue;
                        sqlCmd.Parameters.Add(sp);
                    }

                    try
                    {
                        sqlCmd.ExecuteNonQuery();
                        // The return value is fetched back by name from the parameter collection.
                        // It is the same object added above under @errval.
                        SqlParameter spErrVal = sqlCmd.Parameters["@errval"];
                        if ((int)(spErrVal.Value) == 0)
                        {
                            nError = 0;
                        }
                        else
                        {
                            SimpleLogger.Log.WriteLine(null, "Failed to delete indexing data for repository {0}.  Error Code {1}.", nRepID, (spErrVal != null && spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");

                            if (oTxContext == null)
                            {
                                dbConnIndex.RollbackTransaction();
                            }
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to delete indexing data for repository {0}.", nRepID), exSql);
                        nError = 1103;

                        if (oTxContext == null)
                        {
                            dbConnIndex.RollbackTransaction();
                        }
                    }
                    finally
                    {
                        if (oTxContext == null)
                        {
                            dbConnIndex.CommitTransaction();
                            dbConnIndex.CloseConn();
                            dbConnIndex = null;
                        }
                    }
                }
            }

            return nError;
        }

        /// <summary>
        /// Asks the bucket for line hashes left unused by completed files and removes them with
        /// spdelunusedlinehashes. A null bucket or no unused hashes returns 0 with no database
        /// work. Otherwise it returns 0 on success, 1106 on a nonzero return or an exception, and
        /// 1101 if its own connection cannot be opened. Transaction ownership follows oTxContext as
        /// in AddUpdateIndexData.
        /// </summary>
        public int DeleteUnusedLineHashData(object oTxContext, int nRepID, ParsedFileBucket pfBucket)
        {
            int nError = 0;

            if (pfBucket != null)
            {
                List<byte[]> unusedLineHashes = pfBucket.GetUnusedHashesFromCompletedFiles();

                if (unusedLineHashes != null && unusedLineHashes.Count > 0)
                {
                    nError = 1101;

                    VaultPluginLib.PluginSQLConn dbConnIndex = null;

                    if (oTxContext == null)
                    {
                        VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nBigSqlCmdTimeout, null, out dbConnIndex);

                        if (dbConnIndex != null)
                        {
                            dbConnIndex.BeginTransaction();
                        }
                    }
                    else
                    {
                        dbConnIndex = (VaultPluginLib.PluginSQLConn)oTxContext;
                    }

                    if (dbConnIndex != null)
                    {
                        try
                        {
                            SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spdelunusedlinehashes");

                            { // sql parameter
                                SqlParameter sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                                sp.Value = nRepID;
                                sqlCmd.Parameters.Add(sp);
                            }

                            {
                                // One four-element array is reused for every hash.
                                // ConvertSHA256BufferInSqlInt64s refills it on each pass before
                                // its values are written out.
                                long[] nLongs = new long[4];
                                StringBuilder sbXml = new StringBuilder();

                                foreach (byte[] hashLineHash in unusedLineHashes)
                                {
                                    // Each 32-byte hash is sent as four 64-bit integers in
                                    // attributes a to d of one h element, not as a hex string or
                                    // raw bytes.
                                    Misc.ConvertSHA256BufferInSqlInt64s(hashLineHash, ref nLongs);
                                    sbXml.AppendFormat(@"<h a=""{0}"" b=""{1}"" c=""{2}"" d=""{3}""/>", nLongs[0], nLongs[1], nLongs[2], nLongs[3]);
                                }

                                SqlParameter spXml = new SqlParameter("@xml", System.Data.SqlDbType.NVarChar, -1);
                                spXml.Value = string.Format(@"<ROOT>{0}</ROOT>", sbXml.ToString());
                                sqlCmd.Parameters.Add(spXml);

                                // free memory...
                                sbXml.Clear();
                            }

                            { // sql parameter
                                SqlParameter sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                                sp.Direction = System.Data.ParameterDirection.ReturnValue;
                                sqlCmd.Parameters.Add(sp);

                                sqlCmd.ExecuteNonQuery();
                                // The return-value parameter is read right after the call, in the
                                // same block. A nonzero value gives 1106, plus a rollback when
                                // this method owns the transaction.
                                if ((int)(sp.Value) == 0)
                                {
                                    nError = 0;
                                }
                                else
                                {
                                    nError = 1106;
                                    SimpleLogger.Log.WriteLine(null, "Failed to delete UNUSED indexing data for repository {0}.  Error Code {1}.  The index is operational, but may contain unused data affecting performance.", nRepID, (sp.Value != DBNull.Value) ? ((int)(sp.Value)).ToString() : "[null]");
                                    if (oTxContext == null)
                                    {
                                        dbConnIndex.RollbackTransaction();
                                    }
                                }
                            }
                        }
                        catch (System.Exception exSql)
                        {
                            nError = 1106;
                            SimpleLogger.Log.WriteLine(null, String.Format("Failed to delete UNUSED indexing data for repository {0}.  The index is operational, but may contain unused data affecting performance.", nRepID), exSql);
                            if (oTxContext == null)
                            {
                                dbConnIndex.RollbackTransaction();
                            }
                        }
                        finally
                        {
                            if (oTxContext == null)
                            {
                                dbConnIndex.CommitTransaction();
                                dbConnIndex.CloseConn();
                                dbConnIndex = null;
                            }
                        }
                    }
                }
            }

            return nError;
        }

        // db method (no status update)
        public int AddActivityLogItem(object oTxContext, int nRepID, int nLogType, long nObjID, string strItemPath, string strDescription, System.DateTime dtLogItem)
        {
            // Records one activity-log row through spaddactivitylogitem. A null or empty
            // strItemPath returns this initial 1 with no database work. Otherwise it returns 0
            // when the procedure returns 0, 1101 for any other return or when its own connection
            // cannot be opened, and 1103 on an exception. Transaction ownership follows oTxContext
            // as in AddUpdateIndexData.
            int nError = 1;

            if (!String.IsNullOrEmpty(strItemPath))
            {
                nError = 1101;

                VaultPluginLib.PluginSQLConn dbConnIndex = null;

                if (oTxContext == null)
                {
                    VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

                    if (dbConnIndex != null)
                    {
                        dbConnIndex.BeginTransaction();
                    }
                }
                else
                {
                    dbConnIndex = (VaultPluginLib.PluginSQLConn)oTxContext;
                }

                if (dbConnIndex != null)
                {
                    // The path is normalised by GetCheckedPath, lowercased, then cut to 1024
                    // characters before it is hashed. The MD5 in @fullpathhash is therefore
                    // computed over exactly the text sent in the nvarchar(1024) @fullpath. A
                    // 1500-character path is stored and hashed as its first 1024 characters.
                    string strPathChecked = VaultIndexDataStoreHelper.GetCheckedPath(strItemPath).ToLower();
                    if (strPathChecked.Length > 1024)
                    {
                        strPathChecked = strPathChecked.Substring(0, 1024);
                    }

                    SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spaddactivitylogitem");

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                        sp.Value = nRepID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@logtype", System.Data.SqlDbType.Int);
                        sp.Value = nLogType;
                        sqlCmd.Parameters.Add(sp);
                    }

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@objid", System.Data.SqlDbType.BigInt);
                        sp.Value = nObjID;
                        sqlCmd.Parameters.Add(sp);
                    }

                    { // sql parameter
                        // The 16-byte binary size matches an MD5 digest. Two paths that differ
                        // only in letter case hash the same because of the lowercasing above.
                        SqlParameter sp = new SqlParameter("@fullpathhash", System.Data.SqlDbType.Binary, 16);
                        sp.Value = Misc.GetStringMD5HashCode(strPathChecked);
                        sqlCmd.Parameters.Add(sp);
                    }

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@fullpath", System.Data.SqlDbType.NVarChar, 1024);
                        sp.Value = strPathChecked;
                        sqlCmd.Parameters.Add(sp);
                    }

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@description", System.Data.SqlDbType.NVarChar, 4000); // ntext as nvarchar(4000)
                        // A null description is sent as an empty string, so this parameter never
                        // carries NULL.
                        sp.Value = (strDescription != null) ? strDescription : string.Empty;
                        sqlCmd.Parameters.Add(sp);
                    }

                    // DateTime.MinValue means no date was given. In that case @logdate is left off
                    // the command entirely, and the value is left to the stored procedure.
                    if (dtLogItem != System.DateTime.MinValue)
                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@logdate", System.Data.SqlDbType.DateTime);
                        sp.Value = dtLogItem;
                        sqlCmd.Parameters.Add(sp);
                    }

                    { // sql parameter
                        SqlParameter sp = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                        sp.Direction = System.Data.ParameterDirection.ReturnValue;
                        sqlCmd.Parameters.Add(sp);
                    }

                    try
                    {
                        sqlCmd.ExecuteNonQuery();
                        SqlParameter spErrVal = sqlCmd.Parameters["@errval"];
                        if ((int)(spErrVal.Value) == 0)
                        {
                            nError = 0;
                        }
                        else
                        {
                            SimpleLogger.Log.WriteLine(null, "Failed to add the activity log item in repository {0} for {1}.  Error Code {2}.", nRepID, strPathChecked, (spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        SimpleLogger.Log.WriteLine(null, String.Format("Failed to add the activity log item in repository {0} for {1}.", nRepID, strPathChecked), exSql);
                        nError = 1103;

                        if (oTxContext == null)
                        {
                            dbConnIndex.RollbackTransaction();
                        }
                    }
                    finally
                    {
                        if (oTxContext == null)
                        {
                            dbConnIndex.CommitTransaction();
                            dbConnIndex.CloseConn();
                            dbConnIndex = null;
                        }
                    }
                }
            }

            return nError;
        }

        /// <summary>
        /// Sends index-status entries for a batch of files to spupdateobjveridsindexstatus. An
        /// empty list returns 0 without touching the database. Otherwise it returns 0 when the
        /// procedure returns 0, 1101 for any other return or when its own connection cannot be
        /// opened, and 1103 on an exception. Transaction ownership follows oTxContext as in
        /// AddUpdateIndexData.
        /// </summary>
        public int UpdateIndexStatus(object oTxContext, int nRepID, long nTxID, List<VaultClientFileIndexStatus> list)
        {
            // Starts at 1 so that a null list is reported as 1, distinct from the 0 returned for
            // an empty list.
            int nError = 1;

            if (list != null)
            {
                if (list.Count > 0)
                {
                    nError = 1101;

                    VaultPluginLib.PluginSQLConn dbConnIndex = null;

                    if (oTxContext == null)
                    {
                        VaultPluginLib.PluginSQLConn.OpenSqlConnection(_strIdxConn, _nSqlCmdTimeout, null, out dbConnIndex);

                        if (dbConnIndex != null)
                        {
                            dbConnIndex.BeginTransaction();
                        }
                    }
                    else
                    {
                        dbConnIndex = (VaultPluginLib.PluginSQLConn)oTxContext;
                    }

                    if (dbConnIndex != null)
                    {
                        SqlCommand sqlCmd = dbConnIndex.CreateSqlStoredProc("spupdateobjveridsindexstatus");

                        { // sql parameter
                            SqlParameter sp = new SqlParameter("@repid", System.Data.SqlDbType.Int);
                            sp.Value = nRepID;
                            sqlCmd.Parameters.Add(sp);
                        }

                        { // sql parameter
                            SqlParameter sp = new SqlParameter("@txid", System.Data.SqlDbType.BigInt);
                            sp.Value = nTxID;
                            sqlCmd.Parameters.Add(sp);
                        }

                        {
                            SqlParameter sp = new SqlParameter("@xml", System.Data.SqlDbType.NVarChar, -1);

                            StringBuilder sb = new StringBuilder();
                            sb.Append("<ROOT>");
                            foreach (VaultClientFileIndexStatus vc in list)
                            {
                                // Entries whose File is null are skipped. If every entry is null,
                                // the procedure still runs with an empty ROOT element.
                                if (vc.File != null)
                                {
                                    // Each element carries the object version id, object id,
                                    // version and status, for example <f vid="5" id="2" v="3"
                                    // t="..."/>. The t attribute is the default string form of
                                    // IndexStatus.
                                    sb.AppendFormat(@"<f vid=""{0}"" id=""{1}"" v=""{2}"" t=""{3}""/>", vc.File.ObjVerID, vc.File.ID, vc.File.Version, vc.IndexStatus);
                                }
                            }
                            sb.Append("</ROOT>");

                            sp.Value = sb.ToString();
                            sqlCmd.Parameters.Add(sp);
                        }

                        { // sql parameter
                            SqlParameter spErrVal = new SqlParameter("@errval", System.Data.SqlDbType.Int);
                            spErrVal.Direction = System.Data.ParameterDirection.ReturnValue;
                            sqlCmd.Parameters.Add(spErrVal);

                            try
                            {
                                // A nonzero procedure result is logged with its code, and the
                                // method then returns 1101.
                                sqlCmd.ExecuteNonQuery();
                                if ((int)(spErrVal.Value) == 0)
                                {
                                    nError = 0;
                                }
                                else
                                {
                                    SimpleLogger.Log.WriteLine(null, "Failed to update the index status in repository {0}.  Error Code {1}.", nRepID, (spErrVal.Value != DBNull.Value) ? ((int)(spErrVal.Value)).ToString() : "[null]");
                                }
                            }
                            catch (System.Exception exSql)
                            {
                                SimpleLogger.Log.WriteLine(null, String.Format("Failed to update the index status in repository {0}.", nRepID), exSql);
                                nError = 1103;

                                if (oTxContext == null)
                                {
                                    dbConnIndex.RollbackTransaction();
                                }
                            }
                            finally
                            {
                                if (oTxContext == null)
                                {
                                    dbConnIndex.CommitTransaction();
                                    dbConnIndex.CloseConn();
                                    dbConnIndex = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // note: no-op
                    nError = 0;
                }
            }

            return nError;
        }
    }
}
