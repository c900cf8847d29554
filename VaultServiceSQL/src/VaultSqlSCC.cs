/*
 * Stores file contents and reads version-control data from a SQL Server datastore through static
 * helpers that each take a VaultSqlConn. Every method follows the same steps: optionally log a
 * verbose "started" message, build a command whose procedure and parameter names come from
 * conn.GetDbResource, run it, map the rows by column position into VaultLib objects, close the
 * reader, and then either return an int status code or throw VaultDbException or
 * VaultBuildTreeException. The two public version-list methods wrap a private Do* worker in a loop
 * of up to three attempts that retries only when SQL Server reports deadlock error 1205. The tree
 * methods pass a reader to VaultRepUtil.BuildTree, and they read the stored procedure's return
 * value only after that reader is closed. The methods share no state, so they can be called in any
 * order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using VaultLib;
using VaultServiceBase;
using System.Collections;
using System.Collections.Specialized;

namespace VaultServiceSQL
{
	/// <summary>
	/// Source code control data operations for Vault SQL Server datastore
	/// </summary>
	public partial class VaultSqlSCC : VaultSqlBase
	{
		/// <summary>
		/// Has nothing to initialise, because every method of this class shown here is static and
		/// receives its connection as an argument.
		/// </summary>
		public VaultSqlSCC()
		{
		}

        #region StoreFileContentsInDB

        /// <summary>
        /// Streams a file from disk into the datastore one chunk at a time, running the
        /// UpdateFileData command (or UpdateShelveData when bShelve is set) once per chunk with the
        /// 16-byte fileptr, the current byte offset and the chunk bytes. For example, a
        /// 250,000-byte file with nBufLen 100,000 gives three executions at offsets 0, 100,000 and
        /// 200,000, and the last chunk holds 50,000 bytes. Returns S_Ok on success, 1101 when conn
        /// is null, 1502 when the file cannot be opened or measured, and 1503 when reading or any
        /// execution fails.
        /// </summary>
        public static int StoreFileContentsInDB(VaultSqlConn conn, String strFile, long nFileLen, byte[] fileptr, int nBufLen, bool bShelve)
        {
            // This starting code is returned unchanged when conn is null, because none of the work
            // below runs.
            int nErr = 1101;

            if (conn != null)
            {
                // This is an interim value. On every path past this point it is replaced by 1502,
                // 1503 or S_Ok.
                nErr = 1;

                String strFunction = null;
                // Logging happens only at the verbose level. A non-null strFunction later tells
                // the method to write the matching "finished" message.
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                FileStream fs = null;
                try
                {
                    fs = new FileStream(strFile, FileMode.Open, FileAccess.Read);

                    // BUG 2131: verify the file length matches the size of the file we are about to put back in the db
                    // some badly behaved apps write the file while Vault is trying to add it
                    // we can't stop them appending to the file while we are in the middle of doing this
                    // so we need to read the length of the file from the file system

                    FileInfo fi = new FileInfo(strFile);
                    // The caller's nFileLen is overwritten with the length on disk at open time,
                    // so the chunk-size cap below uses the real length and not the value the
                    // caller passed.
                    nFileLen = fi.Length;
                }
                catch (Exception x)
                {
                    // Opening or measuring the file failed. The stream is closed if it was opened,
                    // and it is then set to null so the upload block is skipped and 1502 is
                    // returned.
                    conn.LogException(x);
                    nErr = 1502;
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    fs = null;
                }

                if (fs != null)
                {
                    // Shrinks the chunk to the file size when the whole file fits in one chunk.
                    // For example, a 4,000-byte file with nBufLen 65,536 sends a single 4,000-byte
                    // chunk. A zero-length file keeps nBufLen, ReadBytes returns an empty array,
                    // the loop never runs and S_Ok is returned with nothing sent.
                    if (nFileLen < nBufLen && nFileLen > 0)
                    {
                        nBufLen = (int)nFileLen;
                    }

                    SqlCommand command = null;
                    // Both commands receive the same three parameters. Only the resource key of
                    // the command text differs.
                    if (!bShelve)
                    {
                        // Uses CreateSqlCommand, while every other method here uses
                        // CreateSqlStoredProc.
                        command = conn.CreateSqlCommand(conn.GetDbResource("UpdateFileData"));
                    }
                    else
                    {
                        command = conn.CreateSqlCommand(conn.GetDbResource("UpdateShelveData"));
                    }

                    // The same 16-byte pointer value is sent with every chunk, so all chunks are
                    // written to the one target it identifies.
                    SqlParameter paramFilePtr = new SqlParameter(conn.GetDbResource("FilePtrParam"), SqlDbType.Binary, 16);
                    paramFilePtr.Value = fileptr;
                    command.Parameters.Add(paramFilePtr);

                    // The value is left unset here and assigned on each pass of the loop.
                    SqlParameter paramOffset = new SqlParameter(conn.GetDbResource("OffsetParam"), SqlDbType.Int);
                    command.Parameters.Add(paramOffset);

                    // The declared binary size is the chunk size, after the cap above has been
                    // applied.
                    SqlParameter paramBuffer = new SqlParameter(conn.GetDbResource("BufferParam"), SqlDbType.Binary, nBufLen);
                    command.Parameters.Add(paramBuffer);

                    BinaryReader br = null;
                    try
                    {
                        // Closing this reader in the finally block also closes the underlying
                        // FileStream, so that one Close releases the file.
                        br = new BinaryReader(fs);
                        int nCurOffset = 0;
                        // ReadBytes returns fewer than nBufLen bytes near the end of the stream
                        // and an empty array at end of stream, which ends the loop. The loop stops
                        // at end of stream, not at nFileLen.
                        byte[] buffer = br.ReadBytes(nBufLen);
                        int nBytesRead = buffer.Length;
                        while (nBytesRead > 0)
                        {
                            // The offset equals the number of bytes already sent, so consecutive
                            // chunks land next to each other. For example, after chunks of 100,000
                            // and 100,000 bytes the third chunk goes at 200,000.
                            paramOffset.Value = nCurOffset;
                            paramBuffer.Value = buffer;

                            // There is one round trip per chunk. An exception here stops the loop,
                            // and the chunks already executed are not undone by this method.
                            command.ExecuteNonQuery();

                            // write most recently written length
                            nCurOffset += nBytesRead;

                            // read next buffer
                            buffer = br.ReadBytes(nBufLen);
                            nBytesRead = buffer.Length;
                        }

                        // Reached only after every chunk has executed without an exception.
                        nErr = VaultErrCodes.S_Ok;
                    }
                    catch (Exception x)
                    {
                        conn.LogException(x);
                        // Covers failures from both reading the file and executing a chunk.
                        nErr = 1503;
                    }
                    finally
                    {
                        // br is null only if the BinaryReader constructor failed.
                        if (br != null)
                        {
                            br.Close();
                        }
                    }
                }

                // Writes "finished" only if "started" was written, so the log messages always come
                // in pairs.
                if (strFunction != null)
                {
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
                }
            }

            // Returns the status code described above; this method never throws for a null conn.
            return nErr;
        }

        #endregion StoreFileContentsInDB

        #region GetRepositories


        /// <summary>
        /// Get a list of all repositories in the db and organize in an array... may be cached somewhere else
        /// </summary>
        /// <param name="nUserID"></param>
        /// <param name="nRepID"></param>
        /// <param name="bAdminMode"></param>
        /// <param name="vrArray"></param>
        /// <returns></returns>
        public static int GetRepositories(VaultSqlConn conn, int nUserID, int nRepID, bool bAdminMode, ref VaultRepositoryInfoColl vrArray)
        {
            // Runs the GetRepositories stored procedure with the user ID, repository ID and admin
            // flag, and turns each row into a VaultRepositoryInfo. A null conn is not returned as
            // a code here; 1101 is thrown as a VaultDbException instead. vrArray is replaced only
            // when at least one row comes back, so with zero rows the caller's collection is left
            // as it was and S_Ok is still returned.
            int nErr = 1101;

            if (conn != null)
            {
                String strFunction = null;
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // Both the procedure name and the parameter names are looked up from connection
                // resources and are not written in the code.
                SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetRepositories"));

                SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserID.Value = nUserID;
                command.Parameters.Add(paramUserID);

                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                command.Parameters.Add(paramRepID);

                SqlParameter paramAdminMode = new SqlParameter(conn.GetDbResource("AdminModeParam"), SqlDbType.Bit);
                paramAdminMode.Value = bAdminMode;
                command.Parameters.Add(paramAdminMode);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);

                SqlDataReader reader = null;
                try
                {
                    // SingleResult limits the reader to the first result set.
                    reader = command.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                    // When execution fails, reader stays null, so the mapping block is skipped and
                    // 1104 is returned.
                    nErr = 1104;
                }

                if (reader != null)
                {
                    VaultRepositoryInfo repinfo = null;
                    try
                    {
                        // The first Read decides whether a new collection is created. The do-while
                        // then processes that first row before reading again.
                        if (reader.Read())
                        {
                            // A fresh collection replaces whatever the caller passed in, so
                            // earlier contents are dropped.
                            vrArray = new VaultRepositoryInfoColl();

                            do
                            {
                                // extract into Rep info... 
                                repinfo = new VaultRepositoryInfo(
                                    reader.GetInt32(0),
                                    reader.GetString(1),
                                    reader.GetString(2),
                                    reader.GetInt64(3),
                                    reader.GetInt32(4),
                                    reader.GetInt32(5),
                                    reader.GetInt64(6),
                                    reader.GetBoolean(8),
                                    reader.GetBoolean(9),
                                    reader.GetBoolean(10),
                                    reader.GetInt32(11),
                                    reader.GetInt64(12),
                                    Misc.ParseRepositoryAccess(reader.GetString(13))
                                    );

                                // The constructor takes columns 0 to 6 and 8 to 13 by position,
                                // and column 7 is assigned here separately. The procedure's column
                                // order therefore has to match these indexes exactly.
                                repinfo.UniqueRepID = reader.GetString(7);
                                vrArray.Add(repinfo);

                            } while (reader.Read());

                        }
                        // Also reached when the procedure returns no rows.
                        nErr = VaultErrCodes.S_Ok;
                    }
                    catch (Exception x)
                    {
                        conn.LogException(x);
                        // When a row fails to map, the collection keeps the rows added before it,
                        // and 1104 is returned.
                        nErr = 1104;
                    }
                    finally
                    {
                        // always close the reader and the connection
                        if (reader.IsClosed == false)
                        {
                            // The reader is closed on every path once it has been obtained.
                            reader.Close();
                        }
                    }
                }

                if (strFunction != null)
                {
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
                }
            }
            else
            {
                // Unlike StoreFileContentsInDB, a null conn throws instead of returning 1101.
                throw (new VaultDbException(nErr));
            }
            return nErr;
        }


        #endregion GetRepositories

        #region GetObjectVersionIncludingTrunk

        /// <summary>
        /// Runs the GetObjectVersionsIncludingTrunk procedure for one object and version and builds
        /// a Hashtable that maps column 0 to column 1, both read as Int64. Returns S_Ok when at
        /// least one row arrives, 1209 with hash set to null when none do, and 1104 when execution
        /// or reading throws. A null conn throws VaultDbException(1101). nUserID is not sent to the
        /// procedure.
        /// </summary>
        public static int GetObjectVersionsIncludingTrunk(VaultSqlConn conn, int nUserID, long nObjID, long nVersion, out Hashtable hash)
        {
            // Assigned at the start because an out parameter must be set on every path. After an
            // exception the caller gets this table holding whatever rows were read before the
            // failure.
            hash = new Hashtable();

            String strFunction = null;
            int nErr = 1101;

            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjectVersionsIncludingTrunk"));

                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                command.Parameters.Add(paramObjID);

                SqlParameter paramVersion = new SqlParameter(conn.GetDbResource("VersionParam"), SqlDbType.BigInt);
                paramVersion.Value = nVersion;
                command.Parameters.Add(paramVersion);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);

                SqlDataReader reader = null;
                try
                {
                    // Set before executing so that any exception in the try leaves 1104, because
                    // the catch block does not assign a code.
                    nErr = 1104;

                    // BUG 3628: allow SequentialAccess; we never use .Item[x] indexers
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    // SequentialAccess requires the columns to be read in ascending order, and the
                    // loop below reads column 0 and then column 1.
                    if (reader != null)
                    {
                        if (reader.Read())
                        {
                            // Rows with the same key overwrite each other. For example, rows (10,
                            // 3) then (10, 5) leave hash[10] = 5.
                            do
                            {
                                // store em in the hashtable, since it is ok to just update the version, we know where we are working with a unique ID...
                                hash[reader.GetInt64(0)] = reader.GetInt64(1);

                            } while (reader.Read());
                        }

                        // An empty result is not treated as success: the table is dropped to null
                        // and 1209 is returned.
                        if (hash.Count > 0)
                        {
                            nErr = VaultErrCodes.S_Ok;
                        }
                        else
                        {
                            conn.LogMessage(VaultLogEntryType.WARNING, "GetObjectVersionsIncludingTrunk found no object versions.");
                            hash = null;
                            nErr = 1209;
                        }
                    }
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                }
                finally
                {
                    // reader can still be null here if ExecuteReader threw.
                    if (reader != null)
                    {
                        if (reader.IsClosed == false)
                        {
                            reader.Close();
                        }
                    }
                }
            }
            else
            {
                // A null conn throws, and the "finished" message below is then never reached.
                throw (new VaultDbException(nErr));
            }

            // The "finished" message is also written on the 1104 and 1209 paths, since those
            // return rather than throw.
            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }

            return nErr;
        }

        #endregion GetObjectVersionIncludingTrunk

        #region GetObjectVersionList

        /// <summary>
        /// Calls DoGetObjectVersionList up to three times. A SqlException carrying SQL Server error
        /// 1205 (chosen as deadlock victim) is logged and the call is tried again. Any other
        /// SqlException, and any other exception, is logged and replaced with
        /// VaultDbException(1104). Status codes the worker returns, such as 1209, are passed back
        /// without a retry. If all three attempts hit a deadlock, nErr was never assigned and 1101
        /// is returned. A null conn also returns 1101 without throwing.
        /// </summary>
        public static int GetObjectVersionList(VaultSqlConn conn, int nUserID, long nObjID, long nStartVersion, uint nSortFlag, ref VaultObjectVersionInfoColl vrArray)
        {
            String strFunction = null;
            int nErr = 1101;
            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // The loop counter caps the method at three attempts in total.
                for (ushort retry = 0; retry < 3; retry++)
                {
                    try
                    {
                        // The worker rethrows its exceptions unchanged, which is why the
                        // SqlException type is still visible to the catch below.
                        nErr = DoGetObjectVersionList(conn, nUserID, nObjID, nStartVersion, nSortFlag, ref vrArray);
                    }
                    catch (SqlException x)
                    {
                        conn.LogException(x);

                        bool bDeadlockVictim = false;
                        // Every error in the exception is checked, and any one with number 1205
                        // marks the failure as a deadlock.
                        foreach (SqlError err in x.Errors)
                        {
                            if (err.Number == 1205)
                            {
                                bDeadlockVictim = true;
                            }
                        }

                        // A deadlock is logged and retried. Any other SQL error is turned into a
                        // VaultDbException, and the original SqlException is kept only in the log.
                        if (bDeadlockVictim == true && retry < 3)
                        {
                            conn.LogMessage(VaultLogEntryType.ERROR, "GetObjectVersionList was deadlock victim.  Retrying.");
                        }
                        else
                        {
                            throw (new VaultDbException(1104));
                        }
                        // Starts the next attempt without reaching the break below.
                        continue;
                    }
                    catch (Exception e)
                    {
                        // Catches exceptions other than SqlException, including a VaultDbException
                        // thrown by the worker.
                        conn.LogException(e);
                        nErr = 1104;
                        throw (new VaultDbException(nErr));
                    }
                    // Any attempt that returns normally ends the loop, whatever status code it
                    // returned.
                    break;
                }
            }

            // The "finished" message is skipped when the method exits by throwing.
            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }

            // Returns the worker's status code, or 1101 when no attempt completed or conn was
            // null.
            return nErr;
        }

        /// <summary>
        /// Runs the GetObjectVersionList procedure with the object ID, start version and sort flag,
        /// and builds one VaultObjectVersionInfo per row. Returns S_Ok with a new collection when
        /// rows arrive. With no rows it returns 1209 and sets vrArray to null, unless the caller's
        /// vrArray already held items; in that case it returns 1104 and leaves the collection
        /// untouched. Exceptions are logged and rethrown unchanged so the retry wrapper can inspect
        /// them. A null conn throws VaultDbException(1101).
        /// </summary>
        static private int DoGetObjectVersionList(VaultSqlConn conn, int nUserID, long nObjID, long nStartVersion, uint nSortFlag, ref VaultObjectVersionInfoColl vrArray)
        {
            String strFunction = null;
            int nErr = 1101;
            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // nUserID is not added as a parameter; the procedure gets only the object ID, the
                // start version and the sort flag.
                SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjectVersionList"));

                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                command.Parameters.Add(paramObjID);

                SqlParameter paramStartVersion = new SqlParameter(conn.GetDbResource("startversion"), SqlDbType.BigInt);
                paramStartVersion.Value = nStartVersion;
                command.Parameters.Add(paramStartVersion);

                SqlParameter paramSortFlag = new SqlParameter(conn.GetDbResource("SortListParam"), SqlDbType.Int);
                // The unsigned sort flag is sent as an Int parameter.
                paramSortFlag.Value = nSortFlag;
                command.Parameters.Add(paramSortFlag);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);

                SqlDataReader reader = null;
                try
                {
                    // SequentialAccess requires the columns to be read in ascending order. The
                    // constructor arguments below read columns 0 to 6 in that order, and
                    // IsDBNull(6) comes before GetInt32(6), so reordering these reads would make
                    // the reader throw.
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    if (reader != null)
                    {
                        VaultObjectVersionInfo vobjinfo = null;
                        // Preset to success, then lowered below when no rows come back.
                        nErr = VaultErrCodes.S_Ok;
                        if (reader.Read())
                        {
                            vrArray = new VaultObjectVersionInfoColl();
                            // The object ID is taken from the parameter, not from a column.
                            // Columns 2 and 5 are converted from UTC to client local time. A null
                            // column 6 becomes uint.MinValue, which is 0, and any other value is
                            // cast from Int32.
                            do
                            {
                                // extract into a Object Version info array... 
                                vobjinfo = new VaultObjectVersionInfo(
                                    reader.GetInt64(0),
                                    nObjID,
                                    reader.GetInt64(1),
                                    VaultDateTime.ConvertUtcToClientLocal(reader.GetDateTime(2)),
                                    reader.GetInt64(3),
                                    reader.GetString(4), 
                                    VaultDateTime.ConvertUtcToClientLocal(reader.GetDateTime(5)),
                                    reader.IsDBNull(6) ? uint.MinValue : (uint)reader.GetInt32(6));

                                vrArray.Add(vobjinfo);

                            } while (reader.Read());

                        }
                        else
                        {
                            // This code survives only when the caller passed a non-empty vrArray;
                            // otherwise the check below replaces it with 1209.
                            nErr = 1104;
                        }

                        // The null test covers a caller that passed null and received no rows.
                        if (vrArray == null || vrArray.Count == 0)
                        {
                            conn.LogMessage(VaultLogEntryType.WARNING, "GetObjectVersionList found no object versions.");
                            vrArray = null; // if we found 0 rows, wipe it out
                            nErr = 1209;
                        }
                    }
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                    // The plain throw keeps the original exception type, so the wrapper can still
                    // recognise a SqlException deadlock.
                    throw;
                }
                finally
                {
                    // always close the reader and the connection
                    if (reader != null)
                    {
                        // reader can be null here if ExecuteReader threw.
                        if (reader.IsClosed == false)
                        {
                            reader.Close();
                        }
                    }
                }
            }
            else
            {
                // The public wrapper checks conn before calling, so this branch is reached only by
                // other callers.
                throw (new VaultDbException(nErr));
            }

            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }

            // Returns S_Ok, 1104 or 1209 as traced above.
            return nErr;
        }
        #endregion GetObjectVersionList

        #region GetObjectVersionListIncludingTrunk

        /// <summary>
        /// Works like GetObjectVersionList: up to three attempts, retrying only on SQL error 1205,
        /// with other failures turned into VaultDbException(1104) and 1101 returned after three
        /// deadlocks or for a null conn. The worker it calls is
        /// DoGetObjectVersionListIncludingTrunk.
        /// </summary>
        public static int GetObjectVersionListIncludingTrunk(VaultSqlConn conn, int nUserID, long nObjID, long nStartVersion, uint nSortFlag, ref VaultObjectVersionInfoColl vrArray)
        {
            String strFunction = null;
            int nErr = 1101;
            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // The loop counter caps the method at three attempts in total.
                for (ushort retry = 0; retry < 3; retry++)
                {
                    try
                    {
                        nErr = DoGetObjectVersionListIncludingTrunk(conn, nUserID, nObjID, nStartVersion, nSortFlag, ref vrArray);
                    }
                    catch (SqlException x)
                    {
                        conn.LogException(x);

                        bool bDeadlockVictim = false;
                        // Any error in the collection with number 1205 marks the failure as a
                        // deadlock.
                        foreach (SqlError err in x.Errors)
                        {
                            if (err.Number == 1205)
                            {
                                bDeadlockVictim = true;
                            }
                        }

                        // The retry message names GetObjectVersionList, so log entries from both
                        // wrappers read the same.
                        if (bDeadlockVictim == true && retry < 3)
                        {
                            conn.LogMessage(VaultLogEntryType.ERROR, "GetObjectVersionList was deadlock victim.  Retrying.");
                        }
                        else
                        {
                            throw (new VaultDbException(1104));
                        }
                        // Starts the next attempt without reaching the break below.
                        continue;
                    }
                    catch (Exception e)
                    {
                        // Exceptions other than SqlException are not retried.
                        conn.LogException(e);
                        nErr = 1104;
                        throw (new VaultDbException(nErr));
                    }
                    // Any status the worker returns ends the loop without a retry.
                    break;
                }
            }

            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }

            return nErr;
        }

        /// <summary>
        /// Same row mapping, status rules and rethrow behaviour as DoGetObjectVersionList, but it
        /// calls a different stored procedure. The procedure must return the same seven-column
        /// layout in the same order, because the reader uses SequentialAccess and fixed column
        /// indexes.
        /// </summary>
        static private int DoGetObjectVersionListIncludingTrunk(VaultSqlConn conn, int nUserID, long nObjID, long nStartVersion, uint nSortFlag, ref VaultObjectVersionInfoColl vrArray)
        {
            String strFunction = null;
            int nErr = 1101;
            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // The procedure name is written in the code instead of being read from a
                // connection resource, so renaming it means changing this string.
                SqlCommand command = conn.CreateSqlStoredProc("spgetobjectversionlistincludingtrunk");
                SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjID.Value = nObjID;
                command.Parameters.Add(paramObjID);

                SqlParameter paramStartVersion = new SqlParameter(conn.GetDbResource("startversion"), SqlDbType.BigInt);
                paramStartVersion.Value = nStartVersion;
                command.Parameters.Add(paramStartVersion);

                SqlParameter paramSortFlag = new SqlParameter(conn.GetDbResource("SortListParam"), SqlDbType.Int);
                paramSortFlag.Value = nSortFlag;
                command.Parameters.Add(paramSortFlag);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);



                SqlDataReader reader = null;
                try
                {
                    // SingleResult reads only the first result set. SequentialAccess requires the
                    // reads below to stay in ascending column order.
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                    if (reader != null)
                    {
                        VaultObjectVersionInfo vobjinfo = null;
                        nErr = VaultErrCodes.S_Ok;
                        if (reader.Read())
                        {
                            // A fresh collection replaces the caller's only when at least one row
                            // is present.
                            vrArray = new VaultObjectVersionInfoColl();
                            do
                            {
                                // extract into a Object Version info array... 
                                vobjinfo = new VaultObjectVersionInfo(
                                    reader.GetInt64(0),
                                    nObjID,
                                    reader.GetInt64(1),
                                    VaultDateTime.ConvertUtcToClientLocal(reader.GetDateTime(2)),
                                    reader.GetInt64(3),
                                    reader.GetString(4), 
                                    VaultDateTime.ConvertUtcToClientLocal(reader.GetDateTime(5)),
                                    reader.IsDBNull(6) ? uint.MinValue : (uint)reader.GetInt32(6));

                                vrArray.Add(vobjinfo);

                            } while (reader.Read());

                        }
                        else
                        {
                            // Replaced by 1209 below unless the caller passed a non-empty
                            // collection.
                            nErr = 1104;
                        }

                        // With no rows, a null or empty collection ends as null with code 1209.
                        if (vrArray == null || vrArray.Count == 0)
                        {
                            conn.LogMessage(VaultLogEntryType.WARNING, "GetObjectVersionList found no object versions.");
                            vrArray = null; // if we found 0 rows, wipe it out
                            nErr = 1209;
                        }

                    }
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                    // Rethrown unchanged so the wrapper's deadlock check can see the SqlException.
                    throw;
                }
                finally
                {
                    // always close the reader and the connection
                    if (reader != null)
                    {
                        if (reader.IsClosed == false)
                        {
                            reader.Close();
                        }
                    }

                }

            }
            else
            {
                // A null conn throws VaultDbException(1101).
                throw (new VaultDbException(nErr));
            }

            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }
            return nErr;
        }
        
            #endregion GetObjectVersionListIncludingTrunk

        #region ListAllBranchPoints
        /// <summary>
        /// Get the branching information for all objects in a repository
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="nUserID"></param>
        /// <param name="nRepID"></param>
        /// <param name="vrArray"></param>
        /// <returns></returns>
        public static int ListAllBranchPoints(VaultSqlConn conn, int nUserID, int nRepID, ref VaultBranchPointInfoColl vrArray)
        {
            // Runs the GetAllBranchPoints procedure for one repository and builds a
            // VaultBranchPointInfo for each row from columns 0 to 5, where column 1 is read as
            // Int16 and the others as Int64. Once a reader is obtained, vrArray is always
            // replaced, even when no rows come back, and an empty result returns S_Ok. Returns
            // 1104 when execution or mapping fails, and throws VaultDbException(1101) for a null
            // conn. nUserID is not sent.
            String strFunction = null;
            int nErr = 1101;
            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // The procedure and parameter names are read from connection resources.
                SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetAllBranchPoints"));

                // set params
                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                command.Parameters.Add(paramRepID);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);


                SqlDataReader reader = null;

                try
                {
                    // SingleResult limits the reader to the first result set.
                    reader = command.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                    // reader stays null, so the mapping block below is skipped and 1104 is
                    // returned.
                    nErr = 1104;

                }

                if (reader != null)
                {
                    VaultBranchPointInfo vbranfo = null;
                    // Preset to success, and lowered only if mapping throws.
                    nErr = VaultErrCodes.S_Ok;

                    try
                    {
                        // Created before the first Read, so a repository with no branch points
                        // still gets an empty, non-null collection.
                        vrArray = new VaultBranchPointInfoColl();
                        if (reader.Read())
                        {
                            do
                            {
                                // extract into Version Info
                                vbranfo = new VaultBranchPointInfo(
                                    reader.GetInt64(0),
                                    reader.GetInt16(1),
                                    reader.GetInt64(2),
                                    reader.GetInt64(3),
                                    reader.GetInt64(4),
                                    reader.GetInt64(5));

                                vrArray.Add(vbranfo);

                            } while (reader.Read());

                        }
                    }
                    catch (Exception x)
                    {
                        conn.LogException(x);
                        // When a row fails to map, the collection keeps the rows added before it.
                        nErr = 1104;
                    }
                    finally
                    {
                        // always close reader
                        if (reader.IsClosed == false)
                        {
                            // Closes the reader whether mapping succeeded or failed.
                            reader.Close();
                        }
                    }
                }

            }
            else
            {
                // A null conn throws instead of returning a code.
                throw (new VaultDbException(nErr));
            }

            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }
            return nErr;
        }

        #endregion ListAllBranchPoints

        #region GetRepositoryTree

        /// <summary>
        /// Loads a complete repository snapshot at transaction nTxID into rep, and signals success
        /// by returning without throwing: any status other than S_Ok ends in
        /// VaultBuildTreeException with that code. The procedure's three result sets are read in
        /// order: one header row describing the repository, then shared-item hints, then the tree
        /// rows, which VaultRepUtil.BuildTree consumes. The procedure's return value is checked
        /// only after the reader is closed. On the failure paths traced below, rep is set to null
        /// before the throw.
        /// </summary>
        public static void GetRepositoryTree(VaultSqlConn conn, int nRepID, long nTxID, bool bNeedCurrentHashes, ref VaultRepository rep)
        {
            String strFunction = null;
            int nErr = 1101;

            if (conn != null)
            {
                // Interim code, kept whenever no later step assigns another. For example, it stays
                // when the procedure's return value is not S_Ok.
                nErr = 1013;
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                // CommandBehavior is SequentialAccess only, without SingleResult, because the
                // method needs all three result sets.
                SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetRepositoryTree"));

                // params here

                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                command.Parameters.Add(paramRepID);

                SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                paramTxID.Value = nTxID;
                command.Parameters.Add(paramTxID);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);

                SqlDataReader reader = null;
                try
                {
                    // BUG 3628: allow SequentialAccess; we never use .Item[x] indexers
                    reader = command.ExecuteReader(CommandBehavior.SequentialAccess);
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                    nErr = 1104;
                    // Execution failed, so reader is discarded and the method goes on to throw
                    // VaultBuildTreeException(1104).
                    if (reader != null)
                    {
                        if (reader.IsClosed == false)
                        {
                            reader.Close();
                        }
                        reader = null;
                    }
                }

                // The three result sets must be read in this exact order. Each NextResult moves
                // forward, and an earlier set cannot be revisited.
                if (reader != null)
                {
                    // get repository rep id, description and version id...
                    if (reader.Read())
                    {
                        // Column 0 is not read, and the columns that are read (1, then 3 to 7)
                        // follow ascending order as SequentialAccess requires.
                        String strRepDesc = reader.GetString(1);
                        // Always 0 here; the repository is given this value, not one from the
                        // datastore.
                        long nRepLastTxID = 0;

                        bool bRepMD5Enabled = reader.GetBoolean(3);
                        bool bRepPegEnabled = reader.GetBoolean(4);
                        bool bRepShareEnabled = reader.GetBoolean(5);
                        String strRepName = reader.GetString(6);
                        VaultRepositoryAccess vRepAccess = Misc.ParseRepositoryAccess(reader.GetString(7));

                        // The revision used for the tree is nTxID from the caller, not a value
                        // from the header row.
                        rep = new VaultRepository(
                            nRepID,
                            strRepName,
                            strRepDesc,
                            nTxID,
                            bRepMD5Enabled, bRepPegEnabled, bRepShareEnabled, nRepLastTxID, bNeedCurrentHashes,
                            vRepAccess
                            );

                        // Second result set: one row per shared item, collected as hints for
                        // BuildTree.
                        if (reader.NextResult())
                        {
                            long nShareID = 0;
                            long nFileID = 0;
                            long nSourceID = 0;
                            long nSourceVersion = 0;
                            // GetBytes copies exactly 16 bytes from column 4 into this buffer for
                            // each row.
                            byte[] introid = new byte[16];

                            Hashtable hash = new Hashtable();
                            while (reader.Read())
                            {
                                // get all the shared items...
                                nShareID = reader.GetInt64(0);
                                nFileID = reader.GetInt64(1);
                                nSourceID = reader.GetInt64(2);
                                nSourceVersion = reader.GetInt64(3);
                                reader.GetBytes(4, 0, introid, 0, 16);

                                // The key combines the 16-byte value and the share ID, and a later
                                // row with the same key replaces the earlier hint.
                                hash[VaultShareHint.GetHashKey(introid, nShareID)] = new VaultShareHint(nShareID, nFileID, nSourceID, nSourceVersion, introid);
                            }

                            // Third result set: the folder and file rows that BuildTree reads from
                            // the same reader.
                            if (reader.NextResult())
                            {
                                VaultFolder vf = null;
                                try
                                {
                                    // BuildTree fills rep.SharedItems using the hints and returns
                                    // the root folder through vf.
                                    VaultRepUtil.BuildTree(reader, 0, rep.RevID, hash, rep.SharedItems, null, 0, false, ref vf);

                                    // Assigned only when BuildTree returns normally.
                                    rep.Root = vf;

                                }
                                catch (VaultDbTreeException x)
                                {
                                    conn.LogException(x);
                                    // The status code carried by the tree exception becomes the
                                    // code of the VaultBuildTreeException thrown at the end.
                                    nErr = x.StatusCode;
                                    rep = null;
                                }
                                catch (VaultBuildTreeException x)
                                {
                                    conn.LogException(x);
                                    // Handled the same way as the database tree exception: log it,
                                    // keep its status code, drop rep.
                                    nErr = x.StatusCode;
                                    rep = null;
                                }
                                catch (Exception x)
                                {
                                    // relay exception and set up the correct error code
                                    // all database functions will throw since they need to be wrapped in a transaction
                                    conn.LogException(x);
                                    // Any other failure while building the tree is reported as
                                    // 1108.
                                    nErr = 1108;
                                    rep = null;
                                }
                            }
                            else
                            {
                                // No tree result set was returned, so the snapshot is reported as
                                // failed with 1008.
                                nErr = 1008;
                                rep = null;
                            }
                        }
                    }

                    // The reader must be closed before paramErrVal is read, because ADO.NET fills
                    // a command's return value only after its reader has been closed.
                    if (reader.IsClosed == false)
                    {
                        reader.Close();
                    }

                    if (rep != null)
                    {
                        // Checked only when no earlier step set rep to null. A success value here
                        // replaces the interim 1013.
                        if ((int)paramErrVal.Value == VaultErrCodes.S_Ok)
                        {
                            nErr = VaultErrCodes.S_Ok;
                            // finish symmetric entries...
                            if (rep.Root != null)
                            {
                                // Copies the root folder's version into the repository info so the
                                // two stay in step.
                                rep.RepInfo.RootVersion = rep.Root.Version;
                            }
                        }
                        else
                        {
                            // no export transaction... fail
                            nErr = 1013;
                            // The procedure reported failure, so the partly built repository is
                            // discarded and 1013 is thrown.
                            rep = null;
                        }
                    }
                }
            }

            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }

            // Throws for every status except S_Ok, including 1101 when conn is null.
            if (nErr != VaultErrCodes.S_Ok)
            {
                throw (new VaultBuildTreeException(nErr));
            }
        }
        #endregion GetRepositoryTree

        #region GetRepositoryTreeFolderStructure

        /// <summary>
        /// Builds the folder tree of one branch. It calls GetBranchStructure with the repository
        /// ID, the object version ID and the current-names flag, then passes its single result set
        /// to BuildTree with nRevID, the modified-items dictionary, the transaction action, the
        /// direct-modified flag and nPinFromObjVerID; no share hints are used. vfBranch is cleared
        /// first and is set to null again on failure. Any status other than S_Ok, including 1101
        /// for a null conn, is thrown as VaultBuildTreeException. So whenever the method returns
        /// normally, the value is S_Ok.
        /// </summary>
        public static int GetRepositoryTreeFolderStructure(VaultSqlConn conn, int nRepID, long nRevID, long nObjVerID, int nTxAction, bool bTxDirectModified, bool bWithCurrentName, long nPinFromObjVerID, HybridDictionary htTxModifiedItems, ref VaultFolder vfBranch)
        {
            // Cleared first, so a failed call never leaves a tree from an earlier call in the
            // caller's variable.
            vfBranch = null;
            String strFunction = null;
            int nErr = 1101;

            if (conn != null)
            {
                if (conn.GetLogLevel() == VaultServiceBase.VaultConnLogLevel.VAULT_SVCLOG_VERBOSE_OPERATIONS)
                {
                    strFunction = MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} started.", strFunction));
                }

                SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetBranchStructure"));

                SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepID.Value = nRepID;
                command.Parameters.Add(paramRepID);

                SqlParameter paramObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                paramObjVerID.Value = nObjVerID;
                // nRevID is not sent to the procedure; it is used only by BuildTree.
                command.Parameters.Add(paramObjVerID);

                SqlParameter paramWithCurrentNames = new SqlParameter(conn.GetDbResource("WithCurrentNamesParam"), SqlDbType.Bit);
                paramWithCurrentNames.Value = bWithCurrentName;
                command.Parameters.Add(paramWithCurrentNames);

                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(paramErrVal);

                SqlDataReader reader = null;
                try
                {
                    // SingleResult and SequentialAccess: BuildTree must read the columns in
                    // ascending order and sees only this one result set.
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                }
                catch (Exception x)
                {
                    conn.LogException(x);
                    // reader is discarded, so the tree step is skipped and
                    // VaultBuildTreeException(1104) is thrown below.
                    nErr = 1104;
                    if (reader != null)
                    {
                        if (reader.IsClosed == false)
                        {
                            reader.Close();
                        }
                        reader = null;
                    }
                }

                if (reader != null)
                {
                    // Preset to success. The catch blocks and the return-value check below can
                    // lower it.
                    nErr = VaultErrCodes.S_Ok;

                    // get repository rep id, description and version id...
                    try
                    {
                        // This BuildTree overload also takes nPinFromObjVerID, and null is passed
                        // for both the share-hint table and the shared-item collection.
                        VaultRepUtil.BuildTree(reader, 0, nRevID, null, null, htTxModifiedItems, nTxAction, bTxDirectModified, nPinFromObjVerID, ref vfBranch);
                    }
                    catch (VaultDbTreeException x)
                    {
                        conn.LogException(x);
                        // The tree exception's status code becomes the code of the exception
                        // thrown at the end.
                        nErr = x.StatusCode;
                        vfBranch = null;
                    }
                    catch (VaultBuildTreeException x)
                    {
                        conn.LogException(x);
                        nErr = x.StatusCode;
                        vfBranch = null;
                    }
                    catch (Exception x)
                    {
                        // relay exception and set up the correct error code
                        // all database functions will throw since they need to be wrapped in a transaction
                        conn.LogException(x);
                        // Any other failure while building the tree is reported as 1108.
                        nErr = 1108;
                        vfBranch = null;
                    }
                    finally
                    {
                        // always close the reader and the connection
                        if (reader.IsClosed == false)
                        {
                            // The reader is closed here, before the return value is read below,
                            // because ADO.NET fills that value only after the reader closes.
                            reader.Close();
                        }
                    }

                    // The procedure's return value is consulted only when the tree was built
                    // without an exception.
                    if (nErr == VaultErrCodes.S_Ok)
                    {
                        if ((int)paramErrVal.Value == VaultErrCodes.S_Ok)
                        {
                            nErr = VaultErrCodes.S_Ok;
                        }
                        else
                        {
                            // no export transaction... fail
                            nErr = 1013;
                        }
                    }
                }
            }

            if (strFunction != null)
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION, String.Format("DB: {0} finished.", strFunction));
            }

            // Every failure leaves this method as a throw, not as a returned code.
            if (nErr != VaultErrCodes.S_Ok)
            {
                throw (new VaultBuildTreeException(nErr));
            }

            // Always S_Ok when reached, because every other code was thrown above.
            return nErr;
        }

        /// <summary>
        /// Overload that calls the full version with nPinFromObjVerID set to 0.
        /// </summary>
        public static int GetRepositoryTreeFolderStructure(VaultSqlConn conn, int nRepID, long nRevID, long nObjVerID, int nTxAction, bool bTxDirectModified, bool bWithCurrentName, HybridDictionary htTxModifiedItems, ref VaultFolder vfBranch)
        {
            // Forwards every argument unchanged, with 0 placed between bWithCurrentName and
            // htTxModifiedItems.
            return GetRepositoryTreeFolderStructure(conn, nRepID, nRevID, nObjVerID, nTxAction, bTxDirectModified, bWithCurrentName, 0, htTxModifiedItems, ref vfBranch);
        }

        #endregion GetRepositoryTreeFolderStructure
    }
}
