/*
 * Runs the label stored procedures for the SQL-backed service as static methods on the partial
 * VaultSqlSCC class, and turns their rows, output parameters and return values into Vault objects
 * and integer status codes. Each method follows the same pattern: it returns ERR_DATABASE when
 * conn is null, resolves the procedure and parameter names through conn.GetDbResource, adds typed
 * parameters, executes, and then maps the procedure's return value to a status.
 * GetLabelQueryResults and EndLabelQuery share a session ID and query token, one reading a range
 * of stored query results and the other ending the query. GetLabelStructure and GetFolderEntries
 * build folder trees with VaultRepUtil.BuildTree. PromoteLabelItems, ConvertLabelFormat and
 * ObjIDInLabel update a label or check what it contains. At full log level each method writes a
 * started message and a finished message around its work.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data;
using System.Reflection;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	public partial class VaultSqlSCC : VaultServiceSQL.VaultSqlBase
    {
       /// <summary>
        /// Retrieves and makes persist the query results specified by a given session ID, query id, and range
        /// <param name="conn"> Database conenction</param>
        /// <param name="strSessionID">Session id</param>
        /// <param name="strQryToken">Query id</param>
        /// <param name="nQueryResultSetType">0 = Current Labels, 1 = Current Branches, 2 = Current All, 
        /// 3 = History</param>
        /// <param name="nBegin">Start range</param>
        /// <param name="nEnd">End range</param>
        /// <param name="vliColl">Output. Collection of label objects</param>
        /// <returns>Status code where 0 = success, positive numbers = exceptions, negative numbers = invalid args as determined
        /// by the web service so as to no bubble up the exception from the database.</returns>
        public static int GetLabelQueryResults(VaultSqlConn conn, string strSessionID, string strQryToken, int nQueryResultSet, long nBegin, long nEnd, out VaultLabelItemCollX vliColl)
        {
            // Cleared first so every early return, including the bad-argument one below, leaves
            // the caller with null; the collection is only created once a reader has been
            // obtained.
            vliColl = null;

            // Both strings are dereferenced later (Length and the Guid parse), so nulls are
            // rejected before any database work; a null conn instead falls through to the
            // ERR_DATABASE default.
            if (strSessionID == null || strQryToken == null)
                return (int)VaultLib.VaultExceptionTypesCommon.ERR_BAD_ARGUMENT;

            string strTraceFunction = null;
            int nRetVal = (int)eVaultException.ERR_DATABASE;
            if (conn != null)
            {
                // The method name is captured only at full log level; a non-null strTraceFunction
                // then serves as the flag for the matching finished message at the end, which is
                // written whatever the outcome.
                if (conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
                {
                    strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
                }

                // Procedure and parameter names are resource keys resolved through
                // conn.GetDbResource, not literal SQL names, so each key used here must exist in
                // the connection's resources.
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLabelQueryResults"));

                SqlParameter paramSessionId = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, VaultConstants.VAULT_SESSION_ID_LEN);
                // Session IDs longer than VAULT_SESSION_ID_LEN are cut to their first
                // VAULT_SESSION_ID_LEN characters to fit the declared NVarChar size; shorter ones
                // pass unchanged.
                paramSessionId.Value = (strSessionID.Length <= VaultConstants.VAULT_SESSION_ID_LEN)? strSessionID : strSessionID.Substring(0, VaultConstants.VAULT_SESSION_ID_LEN);
                cmd.Parameters.Add(paramSessionId);

                SqlParameter paramQryId = new SqlParameter(conn.GetDbResource("LabelQueryIDParam"), SqlDbType.UniqueIdentifier);
                try
                {
                    // The token must parse as a Guid to match the UniqueIdentifier type; if the
                    // constructor throws, the empty catch swallows it and the parameter is simply
                    // left off the command.
                    paramQryId.Value = new Guid(strQryToken);
                    cmd.Parameters.Add(paramQryId);
                }
                catch { }

                // nQueryResultSet is passed through unchecked; the summary lists 0 to 3 as the
                // meaningful values.
                SqlParameter paramResultSet = new SqlParameter(conn.GetDbResource("QueryResultSetParam"), SqlDbType.Int);
                paramResultSet.Value = nQueryResultSet;
                cmd.Parameters.Add(paramResultSet);

                // nBegin and nEnd pick the slice of the stored query to return; no ordering or
                // range between them is checked here.
                SqlParameter paramBegin = new SqlParameter(conn.GetDbResource("BeginRangeParam"), SqlDbType.BigInt);
                paramBegin.Value = nBegin;
                cmd.Parameters.Add(paramBegin);

                SqlParameter paramEnd = new SqlParameter(conn.GetDbResource("EndRangeParam"), SqlDbType.BigInt);
                paramEnd.Value = nEnd;
                cmd.Parameters.Add(paramEnd);

                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRetVal);

                SqlDataReader dr = null;
                try
                {
                    // SingleResult asks for one result set, and SequentialAccess requires columns
                    // to be read in increasing ordinal order, which is why the row mapping below
                    // reads columns 0 through 18 strictly in sequence.
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                }
                catch (Exception e)
                {
                    // A failed execute is logged rather than rethrown, which leaves dr null so the
                    // reading block is skipped.
                    conn.LogException(e);
                    nRetVal = (int)eVaultException.ERR_SELECT;

                    if (dr != null)
                    {
                        if (!dr.IsClosed)
                            dr.Close();
                        dr = null;
                    }
                }

                // Set to ERR_SELECT before reading so that only a loop that runs to completion can
                // turn the result into VAULT_OK; an exception during the read keeps ERR_SELECT but
                // still hands back the partly filled collection.
                nRetVal = (int)eVaultException.ERR_SELECT;
                if (dr != null)
                {
                    try
                    {
                        VaultLabelItemX vli = null;
						// Created before the first Read, so a range with no rows yields an empty
						// collection and VAULT_OK rather than null.
						vliColl = new VaultLabelItemCollX();

						while (dr.Read())
						{
                            vli = new VaultLabelItemX();
							vli.LabelType = (ushort) dr.GetInt16(0);
							// A NULL label ID column is mapped to -1 instead of being passed to
							// GetInt64, which would throw on it.
							vli.LabelID = (!dr.IsDBNull(1)) ? dr.GetInt64(1) : -1;
							vli.RootID = dr.GetInt64(2);
							vli.TxID = (long) dr.GetInt64(3);
							vli.ID = (long) dr.GetInt64(4);
							// Only the folder bit of column 5 matters: a value with that bit set
							// plus other flag bits still maps to VAULT_OBJ_FOLDER, and any value
							// without it maps to VAULT_OBJ_FILE.
							vli.Type = ((dr.GetInt16(5) & (short) VaultRepUtil.OBJ_FLAG_FOLDER) == (short) VaultRepUtil.OBJ_FLAG_FOLDER) ? (ushort) VaultObjectType.VAULT_OBJ_FOLDER : (ushort) VaultObjectType.VAULT_OBJ_FILE;
							vli.Version = (long) dr.GetInt64(6);
							vli.ObjVerID = (long) dr.GetInt64(7);
							// SqlDataReader returns DateTime with Kind Unspecified, which
							// ToLocalTime treats as UTC, so stored times are converted from UTC to
							// server local time before wrapping.
							vli.LabelDate = new VaultDateTime(dr.GetDateTime(8).ToLocalTime(), VaultDateTime.LocalKind);
							vli.UserID = (int) dr.GetInt32(9);
							vli.UserName = dr.GetString(10);
							vli.UserLogin = dr.GetString(11);
							vli.Label = dr.GetString(12);
							vli.LabelCreationPath = dr.GetString(13);
							vli.LabelPath = dr.GetString(14);
							vli.CurrentPath = dr.GetString(15);
							vli.NumberChanges = dr.GetInt32(16);
							vli.LastChange = new VaultDateTime(dr.GetDateTime(17).ToLocalTime(), VaultDateTime.LocalKind);

							// Comment is the only string column checked for NULL; when it is NULL
							// the item's Comment keeps whatever VaultLabelItemX starts it with.
							if (!dr.IsDBNull(18))
								vli.Comment = dr.GetString(18);

							vliColl.Add(vli);
						}
                        // Reached only when Read returns false after the last row, meaning every
                        // row mapped without throwing.
                        nRetVal = (int)eVaultException.VAULT_OK;
                    }
                    catch (Exception e)
                    {
                        // Mapping errors such as an invalid cast or an unexpected NULL are logged
                        // and swallowed, so the caller sees ERR_SELECT instead of an exception.
                        conn.LogException(e);
                    }
                    finally
                    {
                        // The finally closes the reader on both the success and failure paths, so
                        // the connection is free for the next command.
                        if (!dr.IsClosed)
                            dr.Close();
                    }
                }// if data != null
            }// if conn

            // The finished message is logged even when nRetVal reports a failure; it only marks
            // that the method ran at full log level.
            if (strTraceFunction != null)
                conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

            return nRetVal;
        }


        /// <summary>
        /// Ends the query session.
        /// <param name="conn"> Database conenction</param>
        /// <param name="strSessionID">Session id</param>
        /// <param name="strQryToken">Query id</param>
        /// </summary>
        public static int EndLabelQuery(VaultSqlConn conn, string strSessionID, string strQryToken)
        {
            // Same null guard as GetLabelQueryResults: both strings must be non-null before the
            // database is touched.
            if (strSessionID == null || strQryToken == null)
                return (int) VaultExceptionTypesCommon.ERR_BAD_ARGUMENT;

            string strTraceFunction = null;
            int nRetVal = (int)eVaultException.ERR_DATABASE;
            if (conn != null)
            {
                // With a connection present the default becomes ERR_UPDATE, but every path below
                // either replaces it or throws.
                nRetVal = (int)eVaultException.ERR_UPDATE;
                if (conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
                {
                    strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("EndLabelQuery"));

                SqlParameter paramSessionId = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, VaultConstants.VAULT_SESSION_ID_LEN);
                // Unlike GetLabelQueryResults, the session ID is not truncated here, and the query
                // token is sent as NVarChar of VAULT_QRY_ID_LEN rather than as a parsed Guid.
                paramSessionId.Value = strSessionID;  
                cmd.Parameters.Add(paramSessionId);

                SqlParameter paramQryId = new SqlParameter(conn.GetDbResource("LabelQueryIDParam"), SqlDbType.NVarChar, VaultConstants.VAULT_QRY_ID_LEN);
                paramQryId.Value = strQryToken;
                cmd.Parameters.Add(paramQryId);          

                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRetVal);

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // Unlike most methods here, a failure is not returned as a code: it is logged
                    // and rethrown as a VaultDbException carrying ERR_SQL_DELETE, so callers must
                    // catch it, and the finished trace message is skipped on this path.
                    conn.LogException(e);
                    throw new VaultDbException((int) eVaultExceptionSQLService.ERR_SQL_DELETE);
                }

                // The return value can be read once ExecuteNonQuery has completed; any status
                // other than VAULT_SQL_OK is reported as ERR_SQL_QRY_ID.
                if ((int)paramRetVal.Value == (int)eVaultExceptionSQLService.VAULT_SQL_OK)
                {
                    nRetVal = (int)eVaultException.VAULT_OK;
                }
                else
                {
                    nRetVal = (int) eVaultExceptionSQLService.ERR_SQL_QRY_ID;
                }

            }// if conn

            if(strTraceFunction != null)
				conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

			return nRetVal;
        }

        /// <summary>
        /// Get the labels for a given object
        /// <param name="conn"> Database conenction</param>
        /// <param name="nUserID">The user requesting the info</param>
        /// <param name="nRepID">The rep id</param>
        /// <param name="nLabelID">Output. LabelItemID</param>
        /// <param name="strLabel">Output. Label name</param>
        /// <param name="strItemPath">item path</param>
        /// <param name="nObjID">Item object id</param>
        /// <param name="nObjType">Item object type</param>
        /// <param name="strLabelSubPath"></param>
        /// <param name="nRootObjID">Output.Item root id</param>
        /// <param name="dtLastChg">Output. Last changed date</param>
        /// <param name="scLabelPaths">Out. List of pathnames as generated by the label</param>
        /// <param name="scObjLabelPaths">Out. List of original paths of the objects stored in the label</param>
        /// <param name="vfLabel">Output. VaultFolder that represents the label (including all files and folders in the label)</param>
        /// <param name="vfFile">Output. VaultFile that represents the label (empty folder label case)</param>
        /// <returns>Status code where VAULT_OK = success, positive numbers = exceptions, negative numbers = invalid args as determined
        /// by the web service so as to no bubble up the exception from the database.</returns>
        public static int GetLabelStructure(VaultSqlConn conn, int nUserID, int nRepID, ref long nLabelID, ref string strLabel,
                                            string strItemPath, long nObjID, ushort nObjType, string strLabelSubPath,
											out long nRootObjID, out VaultDateTime dtLastChg,
											out StringCollection scLabelPaths, out StringCollection scObjLabelPaths,
                                            out VaultFolder vfLabel, out VaultFile vfFile)
        {
            // Every output gets a default first, so each failure path returns defined values;
            // nLabelID and strLabel are ref and keep the caller's values unless the status switch
            // below overwrites them.
            nRootObjID = 0;
            dtLastChg = VaultDate.EmptyDate();
			vfLabel = null;
			vfFile = null;
			scObjLabelPaths = scLabelPaths = null;

            string strTraceFunction = null;
            int nRetVal = (int)eVaultException.ERR_DATABASE;
            if (conn != null)
            {
                if (conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
                {
                    strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
                }

                // Get Stored Procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLabelStructure"));

                SqlParameter paramUserId = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserId.Value = nUserID;
                cmd.Parameters.Add(paramUserId);

                SqlParameter paramRepId = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepId.Value = nRepID;
                cmd.Parameters.Add(paramRepId);

                // The path and the object ID are both sent as given, with no null or range check
                // here.
                SqlParameter paramStrItemPath = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, (int) VaultViewConstants.VAULT_MAX_STRING_LEN);
                paramStrItemPath.Value = strItemPath;
                cmd.Parameters.Add(paramStrItemPath);

                SqlParameter paramItemObjId = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramItemObjId.Value = nObjID;
                cmd.Parameters.Add(paramItemObjId);

                // The sub-path parameter is added only for a non-empty string, so null and an
                // empty string both leave it off the command.
                if (strLabelSubPath != null && strLabelSubPath.Length > 0)
                {
                    SqlParameter paramLabelSubPath = new SqlParameter(conn.GetDbResource("LabelSubPathParam"), SqlDbType.NVarChar, (int) VaultViewConstants.VAULT_MAX_STRING_LEN);
                    paramLabelSubPath.Value = strLabelSubPath;
                    cmd.Parameters.Add(paramLabelSubPath);
                }

                SqlParameter paramItemLabelId = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);            
                // nLabelID is InputOutput: the caller's value goes in, and only the VAULT_SQL_OK
                // and VAULT_SQL_LABEL_CONVERTED cases copy the procedure's value back.
                paramItemLabelId.Direction = ParameterDirection.InputOutput;
                paramItemLabelId.Value = nLabelID;
                cmd.Parameters.Add(paramItemLabelId);

                SqlParameter paramStrLabel = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, VaultConstants.VAULT_MAX_STRING_LEN);
                // The label name starts as output only and becomes InputOutput only when the
                // caller passed a non-empty name; otherwise no value is sent and one is only
                // received.
                paramStrLabel.Direction = ParameterDirection.Output;
                if (strLabel != null && strLabel.Length > 0)
                {
                    paramStrLabel.Direction = ParameterDirection.InputOutput;
                    paramStrLabel.Value = strLabel;
                }
                cmd.Parameters.Add(paramStrLabel);

                SqlParameter paramItemRootId = new SqlParameter(conn.GetDbResource("RootObjIDParam"), SqlDbType.BigInt);
                paramItemRootId.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramItemRootId);
				
				SqlParameter paramDtLastChg = new SqlParameter(conn.GetDbResource("LastChangeParam"), SqlDbType.DateTime);
                paramDtLastChg.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramDtLastChg);

                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramRetVal);

                SqlDataReader dr = null;
                try
                {
                    // This reader does not request SingleResult because a second result set is
                    // read after the label paths; SequentialAccess still forces in-order column
                    // reads.
                    dr = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    // On execute failure dr stays null, so reading is skipped, and the status
                    // switch is skipped too because nRetVal is no longer VAULT_OK.
                    nRetVal = (int)eVaultException.ERR_SELECT;
                }

                if (dr != null)
                {
                    // Set before any reading; a tree-build error, a missing file row or the status
                    // switch may replace it later.
                    nRetVal = (int)eVaultException.VAULT_OK;

                    // loop through label path(s)
                    scLabelPaths = new StringCollection();
					scObjLabelPaths = new StringCollection();
                    // The first result set holds pairs of label path and original object path,
                    // kept index-aligned so entry i of both collections comes from the same row;
                    // read errors here are not caught and propagate to the caller.
                    while (dr.Read())
                    {
						scLabelPaths.Add(dr.GetString(0));
						scObjLabelPaths.Add(dr.GetString(1));
                    }

					// get folder tree for item or file info
					if(dr.NextResult())
					{
						// The caller's nObjType, not database data, decides how the second result
						// set is read: with the folder flag it is a tree for BuildTree, otherwise
						// a single file row; with no second set both vfLabel and vfFile stay null
						// and the status stays VAULT_OK.
						if( (nObjType & VaultRepUtil.OBJ_FLAG_FOLDER) == VaultRepUtil.OBJ_FLAG_FOLDER )
						{
							HybridDictionary hd = new HybridDictionary();
							try
							{
								// BuildTree fills vfLabel through its ref parameter from the
								// remaining rows, with hd as its working dictionary; each catch
								// below resets vfLabel to null so a half-built tree is never
								// returned.
								VaultRepUtil.BuildTree(dr, 0, 0, null, null, hd, 0, false, 0, ref vfLabel);
							}
							catch(VaultDbTreeException e)
							{
								conn.LogException(e);
								// Tree exceptions carry their own status code, which replaces
								// VAULT_OK and so also skips the status switch.
								nRetVal = e.StatusCode;
								vfLabel = null;
							}
							catch(VaultBuildTreeException e)
							{
								conn.LogException(e);
								nRetVal = e.StatusCode;
								vfLabel = null;
							}
							catch(Exception e)
							{
								conn.LogException(e);
								// Any other exception during the build is reported as
								// ERR_DATA_INTEGRITY.
								nRetVal = (int)eVaultException.ERR_DATA_INTEGRITY;
								vfLabel = null;
							}					
						}
						else
						{
							if( dr.Read() )
							{
								// Columns are read in increasing ordinal order, as
								// SequentialAccess requires; skipping forward past a column is
								// allowed but going back is not.
								vfFile = new VaultFile();

								byte[] rgBinaryID = new byte[VaultConstants.SIZEOF_GUIDv2];
								dr.GetBytes(1,0,rgBinaryID,0,VaultConstants.SIZEOF_GUIDv2);
                                
								// The typed getters must match the column types exactly because
								// SqlDataReader does not widen values, so a type change in the
								// procedure makes these reads throw InvalidCastException.
								vfFile.ObjVerID = (long) dr.GetInt64(3); 
                                vfFile.ID = (long) dr.GetInt64(4);
                                vfFile.Version = (long) dr.GetInt64(5);
                                vfFile.Name = (string) dr.GetString(6);
                                vfFile.Name2 = (string) dr.GetString(7);
                                vfFile.Type = (ushort) dr.GetInt16(8);
                                vfFile.PinFromObjVerID = (long) dr.GetInt64(9);
                                vfFile.ModifiedDate = new VaultDateTime(dr.GetDateTime(10).ToLocalTime(), VaultDateTime.LocalKind);
                                vfFile.TxDate = new VaultDateTime(dr.GetDateTime(11).ToLocalTime(), VaultDateTime.LocalKind);
                                vfFile.FileLength = dr.GetInt64(12);
                                // The CRC arrives as a signed Int32 and is reinterpreted as uint,
                                // so in the default unchecked context a stored -1 becomes
                                // 4294967295.
                                vfFile.FileCRC = (uint) dr.GetInt32(13);
                                vfFile.FileDeltaLength = dr.GetInt64(14);
                                vfFile.Mergeable = (int) dr.GetInt16(15);
                                vfFile.EOL =  (int) dr.GetInt16(16);
                                // An EOL of zero or below, for example 0, is replaced by EOL_UNIX.
                                if(vfFile.EOL <= 0)
                                    vfFile.EOL = VaultFile.EOL_UNIX;

                                // Branched, Snapshot and Virtual each come from a single flag bit
                                // of Type, so more than one can be true at once.
                                vfFile.Branched = ( (vfFile.Type & VaultRepUtil.OBJ_FLAG_BRANCHED) == VaultRepUtil.OBJ_FLAG_BRANCHED);
                                vfFile.Snapshot = ( (vfFile.Type & VaultRepUtil.OBJ_FLAG_SNAPSHOT) == VaultRepUtil.OBJ_FLAG_SNAPSHOT);
                                vfFile.Virtual = ( (vfFile.Type & VaultRepUtil.OBJ_FLAG_VIRTUAL) == VaultRepUtil.OBJ_FLAG_VIRTUAL);
							}
							else
							{
								// A file object with no row in the second result set returns the
								// literal status 1902, and vfFile stays null.
								nRetVal = 1902;
							}
						}
					}
                    // The reader must be closed before the output and return parameters are read
                    // below, because SqlClient only fills them in once the reader is closed.
                    dr.Close();
                }


                // The switch runs only if reading succeeded; a status set by the tree build or by
                // the missing file row is kept as it is.
                if(nRetVal == (int)eVaultException.VAULT_OK)
                {
                    int nStatusCode = -1;
                    // The procedure's return value decides which outputs are copied back; a code
                    // with no matching case leaves nRetVal at VAULT_OK and the outputs at their
                    // defaults, with nLabelID and strLabel still holding the caller's input.
                    nStatusCode = (int) paramRetVal.Value;
                    switch (nStatusCode)
                    {
                        case (int) eVaultExceptionSQLService.VAULT_SQL_OK:
                            // These casts require the procedure to set all four outputs to
                            // non-NULL values; a DBNull makes a cast throw, and nothing in this
                            // method catches it.
                            nRootObjID = (long) paramItemRootId.Value;
                            nLabelID = (long) paramItemLabelId.Value;
                            strLabel = (string) paramStrLabel.Value;
                            dtLastChg = new VaultDateTime(((System.DateTime)paramDtLastChg.Value).ToLocalTime(), VaultDateTime.LocalKind);
                            break;
                        // A missing label is not an error: the status stays VAULT_OK and the
                        // outputs are zeroed, so a caller sees it as nLabelID 0 with an empty
                        // strLabel.
                        case (int) eVaultExceptionSQLService.ERR_SQL_LABEL_NOT_FOUND:
                            nRootObjID = 0;
                            nLabelID = 0;
                            strLabel = string.Empty;
                            dtLastChg = VaultDate.EmptyDate();
                            break;
                        // The ownership and missing-root results map to the literal statuses 1908
                        // and 1904, and the outputs keep their defaults.
                        case (int) eVaultExceptionSQLService.ERR_SQL_OBJ_NOT_OWNED: 
                            nRetVal = 1908;
                            break;
                        case (int) eVaultExceptionSQLService.ERR_SQL_ROOT_NOT_FOUND:
                            nRetVal = 1904;
                            break;
                        // A converted label copies the same outputs as success but returns
                        // VAULT_OK_LABEL_CONVERTED, so a caller that treats only VAULT_OK as
                        // success must handle this status separately.
                        case (int) eVaultExceptionSQLService.VAULT_SQL_LABEL_CONVERTED: // when getting label structure, the label could have been converted
                            nRootObjID = (long) paramItemRootId.Value;
                            nLabelID = (long) paramItemLabelId.Value;
                            strLabel = (string) paramStrLabel.Value;
                            dtLastChg = new VaultDateTime(((System.DateTime)paramDtLastChg.Value).ToLocalTime(), VaultDateTime.LocalKind);
                            nRetVal = (int)eVaultException.VAULT_OK_LABEL_CONVERTED;
                            break;
                        // Return value 5 is matched by its raw number and mapped to 1102.
                        case 5:
                            nRetVal = 1102;
                            break;
                    }	
                }


            }
            if (strTraceFunction != null)
                conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

            return nRetVal;
        }

		/// <summary>
		/// Get the folder tree for the label
		/// </summary>
		/// <param name="conn">Database conenction</param>
		/// <param name="nRepID">The rep id</param>
		/// <param name="nObjID">Label object id</param>
        /// <param name="nObjVersion">Label version</param>
		/// <param name="vfFolder">Output. VaultFolder that represents the label (including all files and folders in the label)</param>
		/// <returns>Status code where 0 = success, positive numbers = exceptions, negative numbers = invalid args as determined
		/// by the web service so as to no bubble up the exception from the database.</returns>
		public static int GetFolderEntries(VaultSqlConn conn, int nRepID, long nObjID, long nObjVersion, out VaultFolder vfFolder)
		{
			// vfFolder is non-null only after a successful build; it is reset to null whenever
			// BuildTree throws.
			vfFolder = null;

			string strTraceFunction = null;
			int nRetVal = (int)eVaultException.ERR_DATABASE;
			if(conn != null)
			{
				if(conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
				{
					strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
				}

				// Get Stored Procedure
				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetFolderEntries"));

				SqlParameter paramRepId = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepId.Value = nRepID;
				cmd.Parameters.Add(paramRepId);

				SqlParameter paramObjId = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				paramObjId.Value = nObjID;
				cmd.Parameters.Add(paramObjId);

                // The version parameter is sent only for a positive nObjVersion, so 0 or a
                // negative value leaves it off the command.
                if (nObjVersion > 0)
                {
                    SqlParameter paramObjVersion = new SqlParameter(conn.GetDbResource("ObjVersionParam"), SqlDbType.BigInt);
                    paramObjVersion.Value = nObjVersion;
                    cmd.Parameters.Add(paramObjVersion);
                }

				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(paramRetVal);

				SqlDataReader dr = null;
				try
				{
					// SingleResult fits here because the whole tree comes from one result set,
					// which is passed straight to BuildTree.
					dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				}
				catch(Exception e)
				{
					conn.LogException(e);
					nRetVal = (int)eVaultException.ERR_SELECT;

					if(dr != null)
					{
						if(!dr.IsClosed)
							dr.Close();
						dr = null;
					}
				}

				if(dr != null)
				{
					HybridDictionary hd = new HybridDictionary();
					try
					{
						// build tree
						VaultRepUtil.BuildTree(dr, 0, 0, null, null, hd, 0, false, 0, ref vfFolder);
						// VAULT_OK here only means the tree was built; the procedure's return
						// value is checked afterwards and can still turn it into
						// ERR_SQL_OBJ_NOT_FOUND.
						nRetVal = (int)eVaultException.VAULT_OK;
					}
					catch(VaultDbTreeException e)
					{
						conn.LogException(e);
						nRetVal = e.StatusCode;
						vfFolder = null;
					}
					catch(VaultBuildTreeException e)
					{
						conn.LogException(e);
						nRetVal = e.StatusCode;
						vfFolder = null;
					}
					catch(Exception e)
					{
						conn.LogException(e);
						nRetVal = (int)eVaultException.ERR_DATA_INTEGRITY;
						vfFolder = null;
					}				
					finally
					{
						// Closing in finally also makes the return value readable, because
						// SqlClient sets return parameters only after the reader closes; the check
						// below depends on this order.
						if(!dr.IsClosed)
							dr.Close();
					}

					// check return value
					if(nRetVal == (int)eVaultException.VAULT_OK)
					{
						// return status
						if((int)paramRetVal.Value == (int)eVaultExceptionSQLService.VAULT_SQL_OK)
						{
							nRetVal = (int)eVaultException.VAULT_OK;
						}
						else
						{
							// Any procedure status other than VAULT_SQL_OK becomes
							// ERR_SQL_OBJ_NOT_FOUND, while vfFolder keeps the tree that was
							// already built.
							nRetVal = (int)eVaultExceptionSQLService.ERR_SQL_OBJ_NOT_FOUND;
						}
					}
				}
			}

			if(strTraceFunction != null)
				conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

			return nRetVal;
		}


        /// <summary>
        /// Update the given label name with the new parameters
        /// <param name="conn"> Database conenction</param>
        /// <param name="nUserID">Id of the user associated with the label</param>
        /// <param name="nRepID">The rep id</param>
        /// <param name="nLabelID">The id of the label being used</param>
        /// <param name="nObjID">The id of the object in the label no longer in the view</param>
        /// <param name="strLabelName">The new label name</param>
        /// <param name="strOldLabelName">The old label name</param>
        /// <param name="bTrackChanges">Whether or not to track changes made on promotions</param>
        /// <param name="strXml">The xml passed in that determines what to do in the case that changes occurred on in view objects</param>
        /// <param name="LabelDate">Label date of label. Used when re-using ids.</param>
        /// <param name="dtLastChg">The current last change date on the label. Used for concurrency checks.</param>
        /// <param name="strRootPathConflict">Out. conflict path in tree if cannot compute path from item to root as a result of moving items in.</param>
        /// <returns>Status code where 0 = success, positive numbers = exceptions, negative numbers = invalid args as determined
        /// by the web service so as to no bubble up the exception from the database.</returns>
        public static int PromoteLabelItems(VaultSqlConn conn, int nUserID, int nRepID, long nLabelID, long nObjID, string strLabelName, string strOldLabelName, bool bTrackChanges, string strXml, VaultDateTime LabelDate, ref VaultDateTime dtLastChg, out string strRootPathConflict)
        {
            // The conflict path defaults to empty and is set only for a root-conflict status that
            // comes back with a non-NULL path.
            strRootPathConflict = string.Empty;
            string strTraceFunction = null;
            int nRetVal = (int)eVaultException.ERR_DATABASE;
            if (conn != null)
            {
                // With a connection, the starting status is the literal 1103, which is what comes
                // back if execution throws or the procedure returns a code not handled below.
                nRetVal = 1103;
                if (conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
                {
                    strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
                }

                // no diff
                if (strLabelName == null || strLabelName.Length == 0)
                    strLabelName = strOldLabelName;

                // Get Stored Procedure
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("PromoteLabel"));

                SqlParameter paramUserId = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                paramUserId.Value = nUserID;
                cmd.Parameters.Add(paramUserId);

                SqlParameter paramRepId = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepId.Value = nRepID;
                cmd.Parameters.Add(paramRepId);

                SqlParameter paramLabelId = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelId.Value = nLabelID;
                cmd.Parameters.Add(paramLabelId);

                SqlParameter paramObjId = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjId.Value = nObjID;
                cmd.Parameters.Add(paramObjId);

                SqlParameter paramLabelName = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, VaultConstants.VAULT_MAX_STRING_LEN);
                paramLabelName.Value = strLabelName;
                cmd.Parameters.Add(paramLabelName);

                SqlParameter paramOldLabelName = null;
                // The old name is sent only when it differs from the new one ignoring case, so
                // renaming Release to release sends no old-name parameter; strLabelName is
                // non-null here whenever strOldLabelName is, because an empty new name was
                // replaced by the old one above.
                if (strOldLabelName != null && strOldLabelName.ToLower() != strLabelName.ToLower())
                {
                    paramOldLabelName = new SqlParameter(conn.GetDbResource("OldLabelParam"), SqlDbType.NVarChar, VaultConstants.VAULT_MAX_STRING_LEN);
                    paramOldLabelName.Value = strOldLabelName;
                    cmd.Parameters.Add(paramOldLabelName);
                }

                SqlParameter paramTrackChanges = new SqlParameter(conn.GetDbResource("TrackChangesParam"), SqlDbType.Bit);
                paramTrackChanges.Value = bTrackChanges;
                cmd.Parameters.Add(paramTrackChanges);

                SqlParameter paramXml = null;
                // The XML is sent only when it is non-empty and not equal, ignoring case, to the
                // EmptyXml resource string, so a payload equal to that resource counts as no XML.
                string EmptyXml = conn.GetDbResource("EmptyXml").ToLower();
                if (strXml != null && strXml.Length > 0 && !strXml.ToLower().Equals(EmptyXml))
                {
                    paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
                    paramXml.Value = strXml;
                    cmd.Parameters.Add(paramXml);
                }

                // LabelDate is sent, converted to UTC, only when it is not the empty date.
                if (LabelDate != VaultDate.EmptyDate())
                {
                    SqlParameter paramLabelDate = new SqlParameter(conn.GetDbResource("LabelDateParam"), SqlDbType.DateTime);
                    paramLabelDate.Value = LabelDate.ToUniversalDateTime();
                    cmd.Parameters.Add(paramLabelDate);
                }

                // The procedure runs only when there is a rename or XML to apply; with neither,
                // the method returns VAULT_OK without touching the database and dtLastChg stays
                // unchanged, even if LabelDate or bTrackChanges was given.
                if (paramOldLabelName != null || paramXml != null)
                {
                    SqlParameter paramLastChg = new SqlParameter(conn.GetDbResource("LastChangeParam"), SqlDbType.DateTime);
                    // dtLastChg goes in as UTC and is InputOutput; on VAULT_OK the returned value
                    // replaces the caller's, so the next call passes the updated time.
                    paramLastChg.Value = dtLastChg.ToUniversalDateTime();
                    paramLastChg.Direction = ParameterDirection.InputOutput;
                    cmd.Parameters.Add(paramLastChg);

                    SqlParameter paramRootPath = new SqlParameter(conn.GetDbResource("RootPathParam"), SqlDbType.NVarChar, (int) VaultViewConstants.VAULT_MAX_STRING_LEN);
                    paramRootPath.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(paramRootPath);

                    SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                    paramRetVal.Direction = ParameterDirection.ReturnValue;
                    cmd.Parameters.Add(paramRetVal);

                    try
                    {
                        cmd.ExecuteNonQuery();
                        // Output and return parameters are filled once ExecuteNonQuery returns;
                        // the status is compared with eVaultException.VAULT_OK and then with the
                        // SQL service error codes.
                        int nStatusCode = (int)paramRetVal.Value;
                        if (nStatusCode == (int)eVaultException.VAULT_OK)
                        {
                            nRetVal = (int)eVaultException.VAULT_OK;
                            dtLastChg = new VaultDateTime(((System.DateTime)paramLastChg.Value).ToLocalTime(), VaultDateTime.LocalKind);
                        }
                        else if (nStatusCode == (int)eVaultExceptionSQLService.ERR_SQL_LABEL_ID)
                        {
                            // The label-ID and retry statuses become the literal codes 1902 and
                            // 1903; any other unmatched code leaves the starting 1103.
                            nRetVal = 1902;
                        }
                        else if (nStatusCode == (int)eVaultExceptionSQLService.ERR_SQL_RETRY)
                        {
                            nRetVal = 1903;
                        }
                        else if (nStatusCode == (int)eVaultExceptionSQLService.ERR_SQL_ROOT_CONFLICT)
                        {
                            nRetVal = 1901;
                            // The conflict path is copied only when the procedure set it, because
                            // a NULL output comes back as DBNull.Value and would fail the string
                            // cast.
                            if((object)paramRootPath.Value != (object)System.DBNull.Value)
                                strRootPathConflict = (string)paramRootPath.Value;
                        }
                    }
                    catch (Exception e)
                    {
                        // An execution error is logged and nRetVal stays 1103; dtLastChg is not
                        // updated.
                        conn.LogException(e);
                    }
                }
                else
                {
                    nRetVal = (int)eVaultException.VAULT_OK;
                }
            }

            if (strTraceFunction != null)
                conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

            return nRetVal;
        }

        /// <summary>
        /// Converts the label format from physical to virtual or vice versa.
        /// </summary>
        /// <param name="conn">Database conenction</param>
        /// <param name="nLabelID">the label id</param>
        /// <returns>Status code where 0 = success, positive numbers = exceptions, negative numbers = invalid args as determined
        /// by the web service so as to no bubble up the exception from the database.</returns>
        public static int ConvertLabelFormat(VaultSqlConn conn, long nLabelID)
        {
            string strTraceFunction = null;
            int nRetVal = (int)eVaultException.ERR_DATABASE;
            if (conn != null)
            {
                // With a connection, an exception from the procedure becomes ERR_LABEL_TYPE and a
                // run without an exception becomes VAULT_OK.
                nRetVal = (int)eVaultException.ERR_UPDATE;
                if (conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
                {
                    strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ConvertLabelFormat"));

                SqlParameter paramID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt); 
                paramID.Value = nLabelID;
                cmd.Parameters.Add(paramID);

                try
                {
                    // No return-value parameter is registered, so success means only that
                    // ExecuteNonQuery did not throw; a status returned by the procedure is not
                    // seen here.
                    cmd.ExecuteNonQuery();
                    nRetVal = (int)eVaultException.VAULT_OK;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nRetVal = (int)eVaultException.ERR_LABEL_TYPE;
                }
            }

            if (strTraceFunction != null)
                conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

            return nRetVal;
        }

        /// <summary>
        /// Determines if object id is in the provided label or a parent of root.
        /// </summary>
        /// <param name="conn">Database connection</param>
        /// <param name="nRepID">rep id</param>
        /// <param name="nObjID">object id</param>
        /// <param name="nLabelID">label id</param>
        /// <param name="nLabelFormat">phys or virt</param>
        /// <param name="bOwns">true if label owns object id, false if label does not contain object id.</param>
        /// <returns>0 on success, else non-zero.</returns>
        public static int ObjIDInLabel(VaultSqlConn conn, int nRepID, long nObjID, long nLabelID, out LabelFormat nLabelFormat, out bool bOwns)        
        {
            // The outputs default to not owned and VAULT_LBLFMT_DEF, which is what a non-OK return
            // value leaves in place.
            bOwns = false;
            nLabelFormat = LabelFormat.VAULT_LBLFMT_DEF;
            string strTraceFunction = null;
            int nRetVal = (int)eVaultException.ERR_DATABASE;
            if (conn != null)
            {
                // ERR_UPDATE is both the status for a non-OK procedure result and the code carried
                // by the exception thrown below.
                nRetVal = (int)eVaultException.ERR_UPDATE;
                if (conn.GetLogLevel() == (int)VaultLogLevel.VAULT_LOG_FULL)
                {
                    strTraceFunction = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_ENTRY, string.Format("DB: {0} started.", strTraceFunction));
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ObjIDInLabel"));

                SqlParameter paramRepId = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                paramRepId.Value = nRepID;
                cmd.Parameters.Add(paramRepId);

                SqlParameter paramObjId = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                paramObjId.Value = nObjID;
                cmd.Parameters.Add(paramObjId);

                SqlParameter paramLabelId = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
                paramLabelId.Value = nLabelID;
                cmd.Parameters.Add(paramLabelId);

                // Ownership comes back through this output parameter, separate from the
                // procedure's return value, which is registered below as ErrValReturn.
                SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("RetValParam"), SqlDbType.Int);
                paramRetVal.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramRetVal);

                SqlParameter paramLabelFormat = new SqlParameter(conn.GetDbResource("LabelFormatParam"), SqlDbType.Int);
                paramLabelFormat.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramLabelFormat);
                
                SqlParameter paramErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                paramErrVal.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramErrVal);

                try
                {
                    cmd.ExecuteNonQuery();
                    // The outputs are read only when the return value equals VAULT_OK; otherwise
                    // the method returns ERR_UPDATE with the default outputs.
                    if ((int)paramErrVal.Value == (int)eVaultException.VAULT_OK)
                    {
                        // Only exactly 1 counts as owned; 0, 2 or any other value gives false.
                        bOwns = ((int)paramRetVal.Value == 1);
                        // A NULL label-format output would make this cast throw, and the catch
                        // below turns that into a VaultDbException.
                        nLabelFormat = (LabelFormat)paramLabelFormat.Value;
                        nRetVal = (int)eVaultException.VAULT_OK;
                    }
                }
                catch (Exception e)
                {
                    // Any error, including a failed cast of an output, is logged and rethrown as a
                    // VaultDbException with ERR_UPDATE, so no status is returned and the finished
                    // trace message is skipped.
                    conn.LogException(e);
                    throw new VaultDbException(nRetVal);
                }
            }

            if (strTraceFunction != null)
                conn.LogMessage(VaultLogEntryType.VAULT_DB_EXE_SUCCESS, string.Format("DB: {0} finished.", strTraceFunction));

            return nRetVal;
        }

    }// class



}
