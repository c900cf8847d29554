/*
 * Runs SQL Server stored procedures that branch a folder or a file, stream the stored deltas of a
 * file version, list the versions used for a diff, and rename an object. Each method first builds
 * a stored-procedure command whose procedure and parameter names come from conn.GetDbResource,
 * except two literal names in RenameObject. It then executes the command, reads result rows or
 * output values, and turns the procedure's return value into an error code. A null conn makes
 * every method return VAULT_E_UNKNOWN without touching the database. The two delta-chain readers
 * share one streaming loop: for each row they may write a header, then copy blob column 3 to the
 * caller's stream in nBufSize chunks. Along the way they can update a running CRC and keep a
 * per-row MemoryStream copy.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;

using System.Data;
using System.Data.SqlClient;

using System.Reflection;
using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	/// <summary>
	/// Class: VaultSqlSCC implements the SCC portion of the Vault file history storage system specific to 
	/// the Microsoft SQL Server database.
	/// </summary>
	public partial class VaultSqlSCC : VaultSqlBase
	{	
		#region BranchFolder Overloads
		/// <summary>
		/// Runs the BranchFolder procedure and reads three result sets in a fixed order. The first
		/// is a root-info row whose second column is the new root id. The second holds share-hint
		/// rows, collected into a table keyed by hash and hint id. The third holds tree rows that
		/// VaultRepUtil.BuildTree turns into vfOut. The returned code comes from the procedure's
		/// return value. nCopiedSecurityFolderRights is only updated when that decoded code is
		/// no-error.
		/// </summary>
		public static int BranchFolder(VaultSqlConn conn, string strSessionID, int nRepID, Hashtable htSharedItems, HybridDictionary htTxModifiedItems, long nTxID, int nTxItem, byte nTxType, VaultDateTime vdTxBegin, string strItemPath, string strNewBranchName, string strXml, BranchingModTime bmt, VaultFolder vfRoot, string strTxComment, out int nCopiedSecurityFolderRights, out VaultFolder vfOut)
		{
			// Out parameters must be assigned before any return, so with a null conn the caller
			// gets rights 0 and a null vfOut.
			nCopiedSecurityFolderRights = 0;
			vfOut = null;
			string strLogName = null;
			
			int nError = Constants.VAULT_E_UNKNOWN;
			
			if(conn != null)
			{
				// Intermediate code: once conn is non-null, the decoded return value replaces it
				// at the end unless an exception escapes first.
				nError = 1100;
				
				if(conn.GetLogLevel() == Constants.VAULT_LOG_VERBOSE)
				{	   
					// The method name is captured only at verbose level, and a non-null strLogName
					// is what later triggers the matching "finished" message.
					strLogName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} started.", strLogName));
				}
			
				SqlCommand cmdBranchFolder = conn.CreateSqlStoredProc(conn.GetDbResource("BranchFolder"));

				// session id parameter
				SqlParameter sessIDParam = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, 128);
				sessIDParam.Value = strSessionID;
				cmdBranchFolder.Parameters.Add(sessIDParam);

				// rep ID parameter
				SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				repIDParam.Value = nRepID;
				cmdBranchFolder.Parameters.Add(repIDParam); 

				// new tx id parameter
				SqlParameter txIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				txIDParam.Value = nTxID;
				cmdBranchFolder.Parameters.Add(txIDParam); 

				// new tx item parameter
				SqlParameter txItemParam = new SqlParameter(conn.GetDbResource("TxItemParam"), SqlDbType.Int);
				txItemParam.Value = nTxItem;
				cmdBranchFolder.Parameters.Add(txItemParam); 

				// new tx item type parameter
				SqlParameter txTypeParam = new SqlParameter(conn.GetDbResource("TxTypeParam"), SqlDbType.TinyInt);
				txTypeParam.Value = nTxType;
				cmdBranchFolder.Parameters.Add(txTypeParam); 

				// tx begin date parameter
				SqlParameter txBeginParam = new SqlParameter(conn.GetDbResource("TxBeginParam"), SqlDbType.DateTime);
				// Dates go to the database in UTC; values read back, as in BranchFile, are
				// converted to local time.
				txBeginParam.Value = vdTxBegin.ToUniversalDateTime();
				cmdBranchFolder.Parameters.Add(txBeginParam);

				// item path parameter
				SqlParameter pathParam = new SqlParameter(conn.GetDbResource("ItemPathParam"), SqlDbType.NVarChar, 1024);
				pathParam.Value = strItemPath;
				cmdBranchFolder.Parameters.Add(pathParam); 

				// root name parameter
				SqlParameter rootNameParam = new SqlParameter(conn.GetDbResource("RootNameParam"), SqlDbType.NVarChar, 256);
				rootNameParam.Value = strNewBranchName;
				cmdBranchFolder.Parameters.Add(rootNameParam); 

				// xml parameter
				SqlParameter xmlParam = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				xmlParam.Value = strXml;
				cmdBranchFolder.Parameters.Add(xmlParam); 

				// multiple mod times?
				if(bmt == BranchingModTime.Same)
				{
					// This parameter is added only when bmt is Same, so every branched item gets
					// the transaction begin time; for any other value the procedure is called
					// without it.
					SqlParameter modDateParam = new SqlParameter(conn.GetDbResource("ModDateParam"), SqlDbType.DateTime);
					modDateParam.Value = vdTxBegin.ToUniversalDateTime();
					cmdBranchFolder.Parameters.Add(modDateParam);
				}

				if(strTxComment != null && strTxComment.Length > 0)
				{
					SqlParameter txCommentParam = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 2304);
					// Long comments are cut to the 2304-character column size; for example, a
					// 3000-character comment sends its first 2304 characters. A null or empty
					// comment leaves the parameter out entirely.
					txCommentParam.Value = (strTxComment.Length <= 2304) ? strTxComment : strTxComment.Substring(0, 2304);
					cmdBranchFolder.Parameters.Add(txCommentParam);
				}
	    
				// return value parameter
				SqlParameter errVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				// The return value is not readable while the data reader is open; it is read only
				// after the finally block has closed the reader.
				errVal.Direction = ParameterDirection.ReturnValue;
				cmdBranchFolder.Parameters.Add(errVal);

				// copied security folder rights parameter
				SqlParameter copiedSecurityRightsParam = new SqlParameter(conn.GetDbResource("CopiedSecurityRightsParam"), SqlDbType.Int);
				// Filled in by the procedure as an output value and copied to the out parameter
				// only when the decoded return code is no-error.
				copiedSecurityRightsParam.Value = nCopiedSecurityFolderRights;
				copiedSecurityRightsParam.Direction = ParameterDirection.Output;
				cmdBranchFolder.Parameters.Add(copiedSecurityRightsParam);

				SqlDataReader reader = null;
				
				try
				{
					// execute and retrieve the results
					nError = 1;
					// SequentialAccess requires the columns of each row to be read in increasing
					// ordinal order. That is why column 0 is read and discarded before column 1,
					// and why the hash in column 4 is read last.
					reader = cmdBranchFolder.ExecuteReader(CommandBehavior.SequentialAccess);
					
					if(reader != null && reader.Read())
					{
						// get the share hints
						Hashtable htShareHints = new Hashtable();
						
						// legacy modtime is first.
						// legacy newrootid is second.
						reader.GetInt64(0);
						// Only the new root id is kept. It becomes nTxRootID below when the
						// transaction type is VAULT_TX_ADDED_BRANCH_FOLDER.
						long newrootid = reader.GetInt64(1);

						if(reader.NextResult())
						{
							long nHintID;
							long nObjectID;
							long nVersion;
							long nDlBytes;
							// Sized by VaultShareHint.DlMd5Size; GetBytes copies exactly that many
							// bytes from column 4 into it for each hint row.
							byte[] byteDlHash = new byte[VaultShareHint.DlMd5Size];
							string strHashKey;

							while(reader.Read())
							{
								nHintID = reader.GetInt64(0);
								nObjectID = reader.GetInt64(1);
								nVersion = reader.GetInt64(2);
								nDlBytes = reader.GetInt64(3);
								reader.GetBytes(4, 0, byteDlHash, 0, VaultShareHint.DlMd5Size);

								// The key combines the hash bytes with the hint id. A row with an
								// already-seen key replaces the earlier entry because the indexer
								// is used; Add would throw on a duplicate.
								strHashKey = VaultShareHint.GetHashKey(byteDlHash, nHintID);                           
								htShareHints[strHashKey] = new VaultShareHint(nHintID, nObjectID, nVersion, nDlBytes, byteDlHash);
							}
							
							// now fill out the VaultRootDir
							if(reader.NextResult() )
							{
								// By default the items are built as plain branch items with root
								// id 0. Only an added-branch-folder transaction switches to
								// ADDBRANCHROOT and passes the new root id from the first result
								// set.
								int txItemType = Constants.VAULT_TX_ITEM_TYPE_BRANCH;
								long nTxRootID = 0;

								if(nTxType == Constants.VAULT_TX_ADDED_BRANCH_FOLDER)
								{
									txItemType = Constants.VAULT_TX_ITEM_TYPE_ADDBRANCHROOT;
									nTxRootID = newrootid;
								}

                                // BuildTree consumes the third result set and receives the root's
                                // current version and the next one, e.g. 7 and 8. A null vfRoot
                                // throws here, and the catch below converts that into a
                                // VaultDbException.
                                VaultRepUtil.BuildTree(reader, vfRoot.Version, vfRoot.Version + 1, htShareHints, htSharedItems, htTxModifiedItems, txItemType, true, nTxRootID, ref vfOut);
                                
                                nError = Constants.VAULT_E_NOERROR;

							}
							else
							{
								// Reached when the share-hint set exists but no tree set follows
								// it.
								nError = 1104;
								conn.LogMessage(VaultLogEntryType.Medium, VaultServiceSQLSystem.GetResourceString("BranchFolderStructureError"));
							}
						}
						else
						{
							nError = 1104;
							// Reached when the root-info row is present but no share-hint result
							// set follows it.
							conn.LogMessage(VaultLogEntryType.Medium, VaultServiceSQLSystem.GetResourceString("BranchShareHintError"));
						}
					}
					else
					{
						nError = 1104;
						// Reached when the procedure returns no first row at all; vfOut stays
						// null.
						conn.LogMessage(VaultLogEntryType.Medium, VaultServiceSQLSystem.GetResourceString("BranchRootInfoError"));
					}
				}
				catch(Exception e)
				{
					nError = 1104;
					conn.LogException(e);
					// Any failure while executing or reading is logged and rethrown as a
					// VaultDbException carrying 1104, after the finally block has closed the
					// reader.
					throw new VaultDbException(nError);
				}
				finally
				{			
					try
					{
						// The reader has to be closed before errVal and the output parameter can
						// be read.
						if(reader != null && !reader.IsClosed)
						{
							reader.Close();
						}
						
						cmdBranchFolder.Cancel();
					}
					catch
					{
						// Cleanup failures are swallowed so they never hide the original result;
						// in debug builds they raise an assertion.
						Debug.Assert(false, "memory leak?");
					} 
				}
				
				// Must run after the reader is closed in the finally block. The decoded value
				// replaces whatever code the reading logic set above.
				nError = DecodeDBBranchCode(conn, (int)errVal.Value);

				// only change output rights if no error
				if(nError == Constants.VAULT_E_NOERROR)
				{
					try
					{
						// The cast throws if the procedure left the output as DBNull; that case
						// falls back to ADMINISTER_RIGHTS.
						nCopiedSecurityFolderRights = (int)copiedSecurityRightsParam.Value;
					}
					catch
					{
						nCopiedSecurityFolderRights = Constants.ADMINISTER_RIGHTS;	// We should never get here.
					}
				}
			}

			if(strLogName != null)
			{
				conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} finished.", strLogName));
			}
			
			return nError;
		}
		#endregion

		#region BranchFile Overloads
		/// <summary>
		/// Runs the BranchFile procedure and builds vfOut from its single row. The row holds the
		/// new version record of the branched file, followed by the file properties copied from the
		/// source. The returned code is decoded from the procedure's return value.
		/// </summary>
		public static int BranchFile(VaultSqlConn conn, string strSessionID, int nRepID, Hashtable htSharedItems, HybridDictionary htTxModifiedItems, long nTxID, int nTxItem, byte nTxType, VaultDateTime vdTxBegin, string strItemPath, string strNewBranchName, string strXml, BranchingModTime bmt, VaultFile vfRoot, string strTxComment, out VaultFile vfOut)
		{
			vfOut = null;
			string strLogName = null;
			
			int nError = Constants.VAULT_E_UNKNOWN;
			
			if(conn != null)
			{
				nError = 1100;
				
				if(conn.GetLogLevel() == Constants.VAULT_LOG_VERBOSE)
				{	   
					strLogName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} started.", strLogName));
				}
			
				SqlCommand cmdBranchFile = conn.CreateSqlStoredProc(conn.GetDbResource("BranchFile"));

				// session id parameter
				SqlParameter sessIDParam = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, 128);
				sessIDParam.Value = strSessionID;
				cmdBranchFile.Parameters.Add(sessIDParam);

				// rep ID parameter
				SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				repIDParam.Value = nRepID;
				cmdBranchFile.Parameters.Add(repIDParam); 

				// new tx id parameter
				SqlParameter txIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				txIDParam.Value = nTxID;
				cmdBranchFile.Parameters.Add(txIDParam); 

				// new tx item parameter
				SqlParameter txItemParam = new SqlParameter(conn.GetDbResource("TxItemParam"), SqlDbType.Int);
				txItemParam.Value = nTxItem;
				cmdBranchFile.Parameters.Add(txItemParam); 

				// new tx item type parameter
				SqlParameter txTypeParam = new SqlParameter(conn.GetDbResource("TxTypeParam"), SqlDbType.TinyInt);
				txTypeParam.Value = nTxType;
				cmdBranchFile.Parameters.Add(txTypeParam); 

				// tx begin date parameter
				SqlParameter txBeginParam = new SqlParameter(conn.GetDbResource("TxBeginParam"), SqlDbType.DateTime);
				txBeginParam.Value = vdTxBegin.ToUniversalDateTime();
				cmdBranchFile.Parameters.Add(txBeginParam);

				// item path parameter
				SqlParameter pathParam = new SqlParameter(conn.GetDbResource("ItemPathParam"), SqlDbType.NVarChar, 1024);
				pathParam.Value = strItemPath;
				cmdBranchFile.Parameters.Add(pathParam); 

				// root name parameter
				SqlParameter rootNameParam = new SqlParameter(conn.GetDbResource("RootNameParam"), SqlDbType.NVarChar, 256);
				rootNameParam.Value = strNewBranchName;
				cmdBranchFile.Parameters.Add(rootNameParam); 

				// xml parameter
				SqlParameter xmlParam = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				xmlParam.Value = strXml;
				cmdBranchFile.Parameters.Add(xmlParam); 

				// multiple mod times?
				if(bmt == BranchingModTime.Same)
				{
					SqlParameter modDateParam = new SqlParameter(conn.GetDbResource("ModDateParam"), SqlDbType.DateTime);
					modDateParam.Value = vdTxBegin.ToUniversalDateTime();
					cmdBranchFile.Parameters.Add(modDateParam);
				}

				if(strTxComment != null && strTxComment.Length > 0)
				{
					SqlParameter txCommentParam = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 2304);
					txCommentParam.Value = (strTxComment.Length <= 2304) ? strTxComment : strTxComment.Substring(0, 2304);
					cmdBranchFile.Parameters.Add(txCommentParam);
				}
	    
				// return value parameter
				SqlParameter errVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				errVal.Direction = ParameterDirection.ReturnValue;
				cmdBranchFile.Parameters.Add(errVal);

				SqlDataReader reader = null;
				
				try
				{
					// execute and retrieve the results
					nError = 1;
					reader = cmdBranchFile.ExecuteReader(CommandBehavior.SequentialAccess);

					if(reader != null && reader.Read())
					{
						// vfOut is created only when a row exists; with no row it stays null.
						vfOut = new VaultFile();

						// Get the version record that will point to the new head for the branched file...
						vfOut.ObjVerID = reader.GetInt64(0);
						vfOut.ID = reader.GetInt64(1);
						vfOut.Version = reader.GetInt64(2);
						// Both name fields get the same value from column 3.
						vfOut.Name = vfOut.Name2 = reader.GetString(3);
						short nFlags = reader.GetInt16(4);
						// Each flag is tested separately against the column 4 bit mask, so any
						// combination of branched, snapshot and virtual can be set.
						vfOut.Branched = ((nFlags & Constants.OBJVER_BRANCHED_FLAG) == Constants.OBJVER_BRANCHED_FLAG);
						vfOut.Snapshot = ((nFlags & Constants.OBJVER_SNAPSHOT_FLAG) == Constants.OBJVER_SNAPSHOT_FLAG);
						vfOut.Virtual  = ((nFlags & Constants.OBJVER_VIRTUAL_FLAG)  == Constants.OBJVER_VIRTUAL_FLAG);

						// The new version starts with no pin: both pin ids are set to zero.
						vfOut.PinnedParentObjVerID = vfOut.PinFromObjVerID = 0;

						// Database times are converted to local time and tagged LocalKind,
						// matching the UTC conversion used when sending dates.
						vfOut.ModifiedDate = new VaultDateTime(reader.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind);
						vfOut.TxDate = new VaultDateTime(reader.GetDateTime(6).ToLocalTime(), VaultDateTime.LocalKind);
						vfOut.TxAction = Constants.VAULT_TX_ITEM_ADD;
						// Marks the new file as directly modified in this transaction and records
						// it through htTxModifiedItems.
						vfOut.SetTxDirectModified(true, htTxModifiedItems);

						// ... along with the properties of the file.  Since they will exactly the same
						// as the file being Branched from, its a bit silly to create a second query for
						// this information.

						vfOut.Mergeable = reader.GetInt16(7);
						short sEOL = reader.GetInt16(8);
						// EOL values of zero or below are replaced with 1; e.g. 0 becomes 1 while
						// 2 is kept.
						if(sEOL > 0)
							vfOut.EOL = sEOL;
						else
							vfOut.EOL = 1;

						vfOut.FileLength = reader.GetInt64(9);
						// The CRC is stored as a signed int, and the cast keeps its bit pattern in
						// the default unchecked context; e.g. -1 becomes 4294967295.
						vfOut.FileCRC = (uint)reader.GetInt32(10);
						vfOut.FileDeltaLength = reader.GetInt64(11);
						nError = Constants.VAULT_E_NOERROR;
					}
					else
					{
						nError = 1104;
						conn.LogMessage(VaultLogEntryType.Medium, VaultServiceSQLSystem.GetResourceString("BranchRootInfoError"));
					}
				}
				catch(Exception e)
				{
					// The exception carries the current nError, which is 1 unless the whole row
					// had been read.
					conn.LogException(e);
					throw new VaultDbException(nError);
				}
				finally
				{			
					try
					{
						if(reader != null && !reader.IsClosed)
						{
							reader.Close();
						}
						
						cmdBranchFile.Cancel();
					}
					catch
					{
						Debug.Assert(false, "memory leak?");
					}
				}
				
				// Runs after the reader is closed, because only then is the return value
				// populated. The decoded code replaces the one set while reading.
				nError = DecodeDBBranchCode(conn, (int)errVal.Value);
			}

			if(strLogName != null)
			{
				conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} finished.", strLogName));
			}
			
			return nError;
		}
		#endregion

        #region GetVersionsForVCDiff Function
        /// <summary>
        /// Runs GetVersionsForVCDiff for a user and an object version and collects column 0 of
        /// every row as a long. The procedure's return value is not examined. Returns no-error on
        /// success, while any database failure is thrown as a VaultDbException.
        /// </summary>
        public static int GetVersionsForVCDiff(VaultSqlConn conn, int nUserID, long nObjVerID, ref ArrayList versions)
        {
            string strLogName = null;

            int nError = Constants.VAULT_E_UNKNOWN;
            if (conn != null)
            {
                nError = 1;

                if (conn.GetLogLevel() == Constants.VAULT_LOG_VERBOSE)
                {
                    strLogName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} started.", strLogName));
                }

                SqlCommand getChainCommand = conn.CreateSqlStoredProc(conn.GetDbResource("GetVersionsForVCDiff"));

                // user id parameter
                SqlParameter userIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                userIDParam.Value = nUserID;
                getChainCommand.Parameters.Add(userIDParam);

                // object version id parameter
                SqlParameter objverIDParam = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                objverIDParam.Value = nObjVerID;
                getChainCommand.Parameters.Add(objverIDParam);

                SqlDataReader reader = null;
                try
                {
                    // SingleResult limits the reader to the first result set.
                    reader = getChainCommand.ExecuteReader(CommandBehavior.SingleResult);
                    nError = Constants.VAULT_E_NOERROR;
                }
                catch (Exception exception)
                {
                    conn.LogException(exception);
                    nError = 1104;
                    if (reader != null && !reader.IsClosed)
                    {
                        reader.Close();
                    }
                    throw new VaultDbException(nError);
                }

                // Preset so that an exception while reading carries 1104.
                nError = 1104;
                if (reader != null)
                {
                    try
                    {
                        // Any list the caller passed in is replaced, and an empty result yields an
                        // empty list rather than null.
                        versions = new ArrayList();
                        while (reader.Read())
                        {
                            versions.Add(reader.GetInt64(0));
                        }
                        nError = Constants.VAULT_E_NOERROR;
                    }
                    catch (Exception exception2)
                    {
                        conn.LogException(exception2);
                        throw new VaultDbException(nError);
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                        {
                            reader.Close();
                        }
                    }
                }
            }

            if (strLogName != null)
            {
                conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} finished.", strLogName));
            }

            return nError;
        }
        #endregion

		#region GetDeltaChainForFullFile Function
		/// <summary>
		/// Streams every delta row the procedure returns for one object version into stream. For
		/// each row it optionally writes a header, then copies blob column 3 in nBufSize pieces,
		/// feeds them to the CRC, and keeps a MemoryStream copy keyed by delta file id. The loop
		/// stops at the first failing row. The result is no-error only if streaming succeeded and
		/// the procedure returned no-error; a nonzero return maps to 1102.
		/// </summary>
		public static int GetDeltaChainForFullFile(VaultSqlConn conn, long nObjVerID, int nBufSize, string strFileToken, Stream stream, ListDictionary ldDataStreams, RunningCRC32 crc, ref uint nCRC)
		{
			int nErr = Constants.VAULT_E_UNKNOWN;
			
			if(conn != null)
			{
				nErr = 1;
				string strLog = null;

				if(conn.GetLogLevel() == Constants.VAULT_LOG_VERBOSE)
				{	   
					strLog = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} started.", strLog));
				}

				// Stream headers are numbered from 1 in row order; e.g. three rows get indexes 1,
				// 2 and 3.
				int streamIndex = 1;

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetDeltaChainForFullFile"));


				// objver id parameter
				SqlParameter objverParam = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
				objverParam.Value = nObjVerID;
				cmd.Parameters.Add(objverParam);


				// return val
				SqlParameter errVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				errVal.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(errVal);

				SqlDataReader reader = null;
                try
                {
                    reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
                    nErr = Constants.VAULT_E_NOERROR;
                }
                catch (Exception exception)
                {
                    conn.LogException(exception);
                    nErr = 1104;
                    if (reader != null && !reader.IsClosed)
                    {
                        reader.Close();
                    }
                    throw new VaultDbException(nErr);
                }

				if(reader != null)
				{
					// One buffer is reused for every chunk of every row, so at most nBufSize bytes
					// are held at a time.
					byte[] outbuf = new Byte[nBufSize];
					long lDataLen = 0;	// whole row

					// Once nErr is set by a failing row, no further rows are read.
					while((nErr == Constants.VAULT_E_NOERROR) && reader.Read())
					{
						// delta file id
                        long nDeltaFileID = reader.GetInt64(0);

						if(strFileToken != null)
						{
							try
							{
								// Columns 1 and 2 must be read before the blob column under
								// SequentialAccess, so the header is built first. A failure here
								// skips that row's data and ends the loop.
								VaultStreamHeader vsh = new VaultStreamHeader(reader.GetInt64(1), strFileToken, streamIndex, reader.GetInt32(2));
								vsh.WriteToStream(stream);
								streamIndex++;
							}
							catch(Exception exception)
							{
								conn.LogException(exception);
								nErr = 1104;
							}
						}
						
						if(nErr == Constants.VAULT_E_NOERROR)
						{
							try
							{
								long lOff = 0;
								// GetBytes returns the number of bytes copied, and 0 once the
								// offset passes the end. For example, a 10000-byte blob with
								// nBufSize 4096 yields 4096, 4096, 1808 and then 0, at offsets 0,
								// 4096 and 8192.
								lDataLen = reader.GetBytes(3, lOff, outbuf, 0, nBufSize);
								MemoryStream ms = null;

								if(ldDataStreams != null)
								{
									// The initial capacity comes from the first chunk only and the
									// stream grows as needed. Adding a delta file id that is
									// already present throws ArgumentException, which the catch
									// turns into 1104.
									ms = new MemoryStream((int)lDataLen);

									ldDataStreams.Add(nDeltaFileID, ms);
								}

								while(lDataLen > 0)
								{
									if(crc != null)
									{
										// The CRC is updated chunk by chunk in write order.
										// Because nCRC is passed by ref, it covers every row's
										// bytes end to end and can continue from a value the
										// caller already holds.
										crc.Compute(outbuf, 0, (ulong)lDataLen, ref nCRC);
									}

									stream.Write(outbuf, 0, (int)lDataLen);

									if(ldDataStreams != null)
									{
										ms.Write(outbuf, 0, (int)lDataLen);
									}

									lOff += lDataLen;
									lDataLen = reader.GetBytes(3, lOff, outbuf, 0, nBufSize);
								}
							}
							catch(Exception exception)
							{
								conn.LogException(exception);
								nErr = 1104;
							}
						}
					}

					if(!reader.IsClosed)
					{
						try
						{
							// Closing the reader is what makes errVal readable on the next lines.
							reader.Close();	// Important
						}
						catch
						{
						}
					}
					
					if(nErr == Constants.VAULT_E_NOERROR)
					{
						// Only a zero return keeps success; any other value becomes 1102.
						nErr = ((int)errVal.Value == Constants.VAULT_E_NOERROR) ? Constants.VAULT_E_NOERROR : 1102;
					}
				}
				else
				{
					nErr = 1104;
				}
				
				if(strLog != null)
				{
					conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} finished.", strLog));
				}
			}
			
			return nErr;
		}
		#endregion

		#region GetDeltaChain Function
		// used for getting back a list of deltas in file order
		public static int GetDeltaChain(VaultSqlConn conn, long nStartObjVerID,
									    long nEndObjVerID, int nChainLimit, int nBufSize, 
									    string strFileToken, Stream stream, ref bool failRegetFullFiles,
									    ListDictionary ldDataStreams, RunningCRC32 crc, ref uint nCRC)
		{
			// Streams deltas the same way GetDeltaChainForFullFile does, but between a start and
			// an end version and bounded by nChainLimit. failRegetFullFiles reports when full
			// files should be fetched instead: either the procedure returned 2, or no blob bytes
			// were streamed.
			int nErr = Constants.VAULT_E_UNKNOWN;
			
			if(conn != null)
			{
				string strLog = null;

				if(conn.GetLogLevel() == Constants.VAULT_LOG_VERBOSE)
				{	   
					strLog = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} started.", strLog));
				}

				int streamIndex = 1;

				nErr = 1;
				// Cleared at the start so a true value left by an earlier call does not carry
				// over.
				failRegetFullFiles = false;

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetDeltaChain"));


				// objver id parameter
				SqlParameter objverStartParam = new SqlParameter(conn.GetDbResource("StartObjverIDParam"), SqlDbType.BigInt);
				objverStartParam.Value = nStartObjVerID;
				cmd.Parameters.Add(objverStartParam);

	            SqlParameter objverEndParam = new SqlParameter(conn.GetDbResource("EndObjverIDParam"), SqlDbType.BigInt);
				objverEndParam.Value = nEndObjVerID;
				cmd.Parameters.Add(objverEndParam);

				// The int limit is sent as a BigInt parameter.
				SqlParameter chainLimitParam = new SqlParameter(conn.GetDbResource("ChainLimitParam"), SqlDbType.BigInt);
				chainLimitParam.Value = nChainLimit;
				cmd.Parameters.Add(chainLimitParam);

				// return val
				SqlParameter errVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				errVal.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(errVal);


				SqlDataReader reader = null;
                try
                {
                    reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
                    // While the reader is open the return value is generally not yet populated, so
                    // null counts as success here. The value is checked again after the reader
                    // closes.
                    if (errVal.Value == null || (int)errVal.Value == Constants.VAULT_E_NOERROR)
                    {
                        nErr = Constants.VAULT_E_NOERROR;
                    }
                    else if ((int)errVal.Value == 1)
                    {
                        // With this code the rows are skipped, the reader is still closed below,
                        // and the final check leaves the code unchanged.
                        nErr = Constants.VAULT_E_NOSUITABLEPARENT;
                    }
                    else if ((int)errVal.Value == 2)
                    {
                        // A return of 2 writes nothing and reports success, with only the flag
                        // telling the caller to reget full files.
                        failRegetFullFiles = true;

                        if (reader != null && !reader.IsClosed)
                        {
                            reader.Close();
                        }
                        return Constants.VAULT_E_NOERROR;
                    }
                }
                catch (Exception exception)
                {
                    conn.LogException(exception);
                    nErr = 1104;
                    if (reader != null && !reader.IsClosed)
                    {
                        reader.Close();
                    }
                    throw new VaultDbException(nErr);
                }
				
				if(reader != null)
				{
					if(nErr == Constants.VAULT_E_NOERROR)
					{
						// Despite its name, this counts blob bytes written across all rows; e.g.
						// deltas of 100 and 50 bytes give 150.
						long lRows = 0;
						byte[] outbuf = new Byte[nBufSize];
						long lDataLen = 0;	// whole row

						while((nErr == Constants.VAULT_E_NOERROR) && reader.Read())
						{
							// delta file id
							long nDeltaFileID = reader.GetInt64(0);

							if(strFileToken != null)
							{
								try
								{
									VaultStreamHeader vsh = new VaultStreamHeader(reader.GetInt64(1), strFileToken, streamIndex, reader.GetInt32(2));
									vsh.WriteToStream(stream);
									streamIndex++;
								}
								catch(Exception exception)
								{
									conn.LogException(exception);
									nErr = 1104;
								}
							}

							if(nErr == Constants.VAULT_E_NOERROR)
							{
								try
								{
									long lOff = 0;
									lDataLen = reader.GetBytes(3, lOff, outbuf, 0, nBufSize);
									MemoryStream ms = null;

									if(ldDataStreams != null)
									{
										ms = new MemoryStream((int)lDataLen);

										ldDataStreams.Add(nDeltaFileID, ms);
									}

									while(lDataLen > 0)
									{
										if(crc != null)
										{
											crc.Compute(outbuf, 0, (ulong)lDataLen, ref nCRC);
										}

										stream.Write(outbuf, 0, (int)lDataLen);

										if(ldDataStreams != null)
										{
											ms.Write(outbuf, 0, (int)lDataLen);
										}

										lOff += lDataLen;
										lRows += lDataLen;
										lDataLen = reader.GetBytes(3, lOff, outbuf, 0, nBufSize);
									}
								}
								catch(Exception exception)
								{
									conn.LogException(exception);
									nErr = 1104;
								}
							}
						}

						// Check to see that the stream had something in it... otherwise reget files.
						if(lRows == 0)
						{
							// An empty result set, or rows whose blobs are all empty, sets the
							// flag even though the return code can still be no-error.
							failRegetFullFiles = true;
						}
					}

					if(!reader.IsClosed)
					{
						try
						{
							reader.Close();	// Important
						}
						catch
						{
						}
					}
				
					if(nErr == Constants.VAULT_E_NOERROR)
					{
						// Re-reads the return value after the reader is closed; any nonzero value,
						// including one not caught above, becomes 1102.
						nErr = ((int)errVal.Value == Constants.VAULT_E_NOERROR) ? Constants.VAULT_E_NOERROR : 1102;
					}
				}

				if(strLog != null)
				{
					conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} finished.", strLog));
				}
			}
			
			return nErr;
		}
		#endregion
		
		#region RenameObject Function
        /// <summary>
        /// Runs RenameFSObject with ExecuteNonQuery. On a zero return it writes the new version id
        /// and version number to the ref parameters. A return of 11 gives VAULT_E_NAMEEXISTS and
        /// leaves the refs unchanged. Any other return is logged with the command and thrown as a
        /// VaultDbException carrying 1103.
        /// </summary>
        public static int RenameObject(VaultSqlConn conn, int nRepID, long nObjID, string strOldName, string strNewName, VaultDateTime dtMod,
                                        long nTxID, int nTxItem, string strItemPath, string strComment, int nCurrentUserID,  bool bAlreadyModifiedInTx,
                                        ref long nObjVerID, ref long nObjVersion)
        {
            string strLogName = null;

            int nError = Constants.VAULT_E_UNKNOWN;
            if (conn != null)
            {
                nError = 1100;

                if (conn.GetLogLevel() == Constants.VAULT_LOG_VERBOSE)
                {
                    strLogName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} started.", strLogName));
                }

                SqlCommand cmdRename = conn.CreateSqlStoredProc(conn.GetDbResource("RenameFSObject"));

                // rep ID parameter
                SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                repIDParam.Value = nRepID;
                cmdRename.Parameters.Add(repIDParam);

                // object ID parameter
                SqlParameter pathObjIDParam = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                pathObjIDParam.Value = nObjID;
                cmdRename.Parameters.Add(pathObjIDParam);

                // old name parameter
                SqlParameter oldNameParam = new SqlParameter(conn.GetDbResource("OldNameParam"), SqlDbType.NVarChar, 256);
                // Both names must be non-null, because Length is read here before any try block.
                // Names longer than 256 characters are cut to that size.
                oldNameParam.Value = (strOldName.Length <= 256) ? strOldName : strOldName.Substring(0, 256);
                cmdRename.Parameters.Add(oldNameParam);

                // new name parameter
                SqlParameter newNameParam = new SqlParameter(conn.GetDbResource("NewNameParam"), SqlDbType.NVarChar, 256);
                newNameParam.Value = (strNewName.Length <= 256) ? strNewName : strNewName.Substring(0, 256);
                cmdRename.Parameters.Add(newNameParam);

                // mod date
                SqlParameter modDateParam = new SqlParameter(conn.GetDbResource("ModDateParam"), SqlDbType.DateTime);
                // Dates outside the range that a SQL DateTime can hold are pinned to the nearest
                // end of that range rather than failing at execution.
                if (dtMod < VaultDateTime.MinSQLValue)
                    dtMod = VaultDateTime.MinSQLValue;
                else if (dtMod > VaultDateTime.MaxSQLValue)
                    dtMod = VaultDateTime.MaxSQLValue;
                modDateParam.Value = dtMod.ToUniversalDateTime();
                cmdRename.Parameters.Add(modDateParam);

                // new tx id parameter.
                SqlParameter txIDParam = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
                txIDParam.Value = nTxID;
                cmdRename.Parameters.Add(txIDParam);

                // new tx item parameter.
                SqlParameter txItemParam = new SqlParameter(conn.GetDbResource("TxItemParam"), SqlDbType.Int);
                txItemParam.Value = nTxItem;
                cmdRename.Parameters.Add(txItemParam);

                // item path parameter
                SqlParameter pathParam = new SqlParameter(conn.GetDbResource("ItemPathParam"), SqlDbType.NVarChar, 1024);
                pathParam.Value = strItemPath;
                cmdRename.Parameters.Add(pathParam);

                // change set comment parameter
                if (strComment != null && strComment.Length > 0)
                {
                    SqlParameter txCommentParam = new SqlParameter(conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 2304);
                    txCommentParam.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
                    cmdRename.Parameters.Add(txCommentParam);
                }

                // current user parameter
                SqlParameter currentUserIdParam = new SqlParameter("@currentuserid", SqlDbType.Int);
                currentUserIdParam.Value = nCurrentUserID;
                cmdRename.Parameters.Add(currentUserIdParam);

                SqlParameter alreadyModifiedInTxParam = new SqlParameter("@alreadymodifiedintx", SqlDbType.Bit);
                alreadyModifiedInTxParam.Value = bAlreadyModifiedInTx;
                cmdRename.Parameters.Add(alreadyModifiedInTxParam);

                // object version id and version record return parameters
                SqlParameter nObjVerIDParam = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
                nObjVerIDParam.Direction = ParameterDirection.Output;
                cmdRename.Parameters.Add(nObjVerIDParam);

                SqlParameter nObjVersionParam = new SqlParameter(conn.GetDbResource("ObjVersionParam"), SqlDbType.BigInt);
                nObjVersionParam.Direction = ParameterDirection.Output;
                cmdRename.Parameters.Add(nObjVersionParam);

                // return value parameter
                SqlParameter errVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                errVal.Direction = ParameterDirection.ReturnValue;
                cmdRename.Parameters.Add(errVal);

                try
                {
                    // With no data reader involved, the return value and output parameters are
                    // available as soon as this call returns.
                    cmdRename.ExecuteNonQuery();

                    if ((int)errVal.Value == Constants.VAULT_E_NOERROR)
                    {
                        nError = Constants.VAULT_E_NOERROR;

                        // return verison ID and version number
                        nObjVerID = (long)nObjVerIDParam.Value;
                        nObjVersion = (long)nObjVersionParam.Value;
                    }
                    else if ((int)errVal.Value == 11)
                    {
                        nError = Constants.VAULT_E_NAMEEXISTS;
                    }
                    else
                    {
                        conn.LogMessage(VaultLogEntryType.Medium, conn.GetDbResource("RenameFSObject") + " returned " + (int)errVal.Value);
                        // Logs the whole command so the parameters sent can be inspected alongside
                        // the unexpected return value.
                        conn.LogMessage(VaultLogEntryType.Medium, cmdRename);
                        nError = 1103;
                        throw new VaultDbException(nError);
                    }
                }
                catch (VaultDbException)
                {
                    // Rethrows the 1103 exception unchanged so the general handler below does not
                    // log and wrap it a second time.
                    throw;
                }
                catch (Exception exception)
                {
                    conn.LogException(exception);
                    nError = 1103;
                    throw new VaultDbException(nError);
                }
            }

            if (strLogName != null)
            {
                conn.LogMessage(VaultLogEntryType.Low, String.Format("DB: {0} finished.", strLogName));
            }

            return nError;
        }
        #endregion
	}
}
