/*
 * Wraps stored procedures for folder export, label promotion history and shelvesets, and turns
 * their results into Vault objects and integer return codes. Each public method looks up the
 * procedure and parameter names through conn.GetDbResource, binds typed parameters, runs the
 * command and closes any reader in a finally block. Each public method returns 1101 when conn is
 * null. When the log level is 1, each also logs a start and a finish message. GetObjectTxIDs,
 * GetRepTXIDsObjIDs and GetIndirectFoldersTxIDs pass their first result set to the private
 * GetObjectOrRepTxIDs, which groups rows by transaction and object, and they rethrow database
 * failures as VaultDbException. The remaining methods log failures and report them only through
 * their return code, and the delta methods build their trees with VaultRepUtil.BuildTreeDelta.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Security.Cryptography;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	/// <summary>
	/// Sustained Consistency Feature related Plugin.
	/// </summary>
	public partial class VaultSqlSCC : VaultSqlBase
	{
		#region PUBLIC METHODS

		/// <summary>
		/// Deletes FSObjects and associated file revisions from the pending FSObjects and PendingFileRevision table.
		/// </summary>
		/// <param name="conn">DB connection.</param>
		/// <param name="nRepID">ID of the repository.</param>
		/// <param name="nTxID">ID of the transaction.</param>
		/// <returns>Return code to indicate success/failure.</returns>
		public static int DeletePendingTransactionObjects( VaultSqlConn conn, int nRepID, long nTxID)
		{
			// strMethodName stays null unless the log level is 1, and the closing "finished"
			// message is written only when it was set, so start and finish messages always come as
			// a pair.
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				// The procedure name and every parameter name are resource keys resolved by the
				// connection, so a renamed key here must also exist in the connection's resources.
				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource(
					"DeletePendingTransactionObjects"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);
				SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramTxID.Value = nTxID;
				cmdDB.Parameters.Add(paramTxID);
				// No return-value parameter is bound, so success means only that ExecuteNonQuery
				// did not throw; any exception is logged and becomes 1106 instead of propagating.
				try
				{
					cmdDB.ExecuteNonQuery();
					nRet = VaultServiceRc.API_SUCCESS;
				}
				catch (Exception e)
				{
					nRet = 1106;
					conn.LogException(e);
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}


		/// <summary>
		/// Gets the object revision transaction IDs based on window lower bounds.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="nRepID">Repository ID.</param>
		/// <param name="nCeilingTxID">Candidate TXID.</param>
		/// <param name="strXml">Native path of the folder.</param>
		/// <param name="vfeTxInfos">FolderDeltaTxInfo[].</param>
		/// <param name="nvcBranchObjIDsTxIDs">Object ID - TxID mappings for branch objects</param>
		/// <returns>Result of the method call.</returns>
		public static int GetObjectTxIDs( VaultSqlConn conn,
			int nRepID, long nCeilingTxID, string strXml,
			out VaultFolderExportTxInfos vfeTxInfos, out VaultNameValueCollection nvcBranchObjIDsTxIDs)
		{
			// The out values are created before the null check, so callers receive empty
			// collections rather than null even when 1101 is returned.
			vfeTxInfos = new VaultFolderExportTxInfos();
			nvcBranchObjIDsTxIDs = new VaultNameValueCollection();
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource(
					"GetFSObjectTXIDs"));

				// Scales whatever timeout CreateSqlStoredProc set by four, so a 30-second default
				// becomes 120 seconds for this potentially large query.
				cmdDB.CommandTimeout *= 4;

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);
				
				SqlParameter paramCeilingTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramCeilingTxID.Value = nCeilingTxID;
				cmdDB.Parameters.Add(paramCeilingTxID);

				SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				paramXml.Value = strXml;
				cmdDB.Parameters.Add(paramXml);
				
				// The ReturnValue parameter receives the procedure's RETURN status; ADO.NET fills
				// it only after the reader is closed, which is why it is read after the finally
				// block.
				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmdDB.Parameters.Add(paramRetVal);
				
				SqlDataReader dr = null;
				try
				{
					// SequentialAccess forces columns to be read in rising ordinal order, and
					// GetObjectOrRepTxIDs reads columns 0 to 8 in that order; SingleResult fits
					// because only one result set is consumed.
					dr = cmdDB.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					GetObjectOrRepTxIDs(dr, ref vfeTxInfos, ref nvcBranchObjIDsTxIDs);

					nRet = VaultServiceRc.API_SUCCESS;
				}
				catch (Exception e)
				{
					// Unlike the code-returning methods below, this path rethrows as
					// VaultDbException carrying 1104; the finally block still closes the reader,
					// but the finish log line and the return statement are skipped.
					conn.LogException(e);
					nRet = 1104;
					throw new VaultDbException(nRet, e);
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}

				// Once the reader is closed, the procedure's own return status becomes the
				// method's result, so a nonzero code from the procedure reaches the caller
				// unchanged.
				nRet = (nRet == VaultServiceRc.API_SUCCESS) ? 
					(int) (paramRetVal.Value) : 1104;

			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}


		/// <summary>
		/// Gets object identifiers and revision transaction IDs more recent than the lower bound.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="nRepID">Repository ID.</param>
		/// <param name="nCeilingTxID">candidate txid.</param>
		/// <param name="arObjIDs">Object IDs in the repository.</param>
		/// <param name="vfeTxInfos">FolderDeltaTxInfo[].</param>
		/// <param name="nvcBranchObjIDsTxIDs">Object ID - TxID mappings for branch objects</param>
		/// <returns>Result of the method call.</returns>
		public static int GetRepTXIDsObjIDs( VaultSqlConn conn, 
			int nRepID, long nCeilingTxID, out long[] arObjIDs, 
			out VaultFolderExportTxInfos vfeTxInfos, out VaultNameValueCollection nvcBranchObjIDsTxIDs)
		{
			// Starts as a zero-length array so callers can enumerate it without a null check when
			// conn is null.
			arObjIDs = new long[0];
			vfeTxInfos = new VaultFolderExportTxInfos();
			nvcBranchObjIDsTxIDs = new VaultNameValueCollection();
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource(
					 "GetRepTXIDsObjIDs"));

				cmdDB.CommandTimeout *= 4;

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);
				
				SqlParameter paramCeilingTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramCeilingTxID.Value = nCeilingTxID;
				cmdDB.Parameters.Add(paramCeilingTxID);

				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmdDB.Parameters.Add(paramRetVal);
				
				SqlDataReader dr = null;
				try
				{
					// SingleResult is left out here because two result sets are consumed:
					// transaction rows first, then object IDs.
					dr = cmdDB.ExecuteReader(CommandBehavior.SequentialAccess);

					GetObjectOrRepTxIDs(dr, ref vfeTxInfos, ref nvcBranchObjIDsTxIDs);

					ArrayList alObjIDs = new ArrayList();
					// Moves to the second result set, whose rows carry one bigint object ID in
					// column 0.
					dr.NextResult();
					while (dr.Read())
					{
						alObjIDs.Add(dr.GetInt64(0));
					}

					// ToArray with typeof(long) unboxes the ArrayList entries into a typed long
					// array; an empty second set gives a zero-length array.
					arObjIDs = (long[]) (alObjIDs.ToArray(typeof(long)));

					nRet = VaultServiceRc.API_SUCCESS;
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nRet = 1104;
					throw new VaultDbException(nRet, e);
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}

				// As in GetObjectTxIDs, the procedure's return status is the final result once the
				// reader has been closed.
				nRet = (nRet == VaultServiceRc.API_SUCCESS) ? 
					(int) (paramRetVal.Value) : 1104;

			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}


		/// <summary>
		/// Gets FolderTxIDs for the indirect folders whose revisions need 
		/// to be exported.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="nRepID">Repository ID.</param>
		/// <param name="nCeilingTxID">candidate txid.</param>
		/// <param name="strXml">native path of the folder.</param>
		/// <param name="vfeTxInfos">FolderDeltaTxInfo[].</param>
		/// <param name="nvcBranchObjIDsTxIDs">Object ID - TxID mappings for branch objects</param>
		/// <returns>Result of the method call.</returns>
		public static int GetIndirectFoldersTxIDs( VaultSqlConn conn,
			int nRepID, long nCeilingTxID, string strXml,
			out VaultFolderExportTxInfos vfeTxInfos, out VaultNameValueCollection nvcBranchObjIDsTxIDs )
		{
			// Same contract as GetObjectTxIDs, but with a different procedure; empty out values
			// are set before anything else.
			vfeTxInfos = new VaultFolderExportTxInfos();
			nvcBranchObjIDsTxIDs = new VaultNameValueCollection();
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource(
					"GetIndirectFoldersTxIDs"));

				cmdDB.CommandTimeout *= 4;

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);
				
				SqlParameter paramCeilingTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramCeilingTxID.Value = nCeilingTxID;
				cmdDB.Parameters.Add(paramCeilingTxID);

				SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				paramXml.Value = strXml;
				cmdDB.Parameters.Add(paramXml);

				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmdDB.Parameters.Add(paramRetVal);
				
				SqlDataReader dr = null;
				try
				{
					// Only the first result set is read, and its layout must match what
					// GetObjectOrRepTxIDs expects.
					dr = cmdDB.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					GetObjectOrRepTxIDs(dr, ref vfeTxInfos, ref nvcBranchObjIDsTxIDs);

					nRet = VaultServiceRc.API_SUCCESS;
				}
				catch (Exception e)
				{
					// Failures are logged and rethrown as VaultDbException with code 1104, so
					// callers must catch rather than test the return code.
					conn.LogException(e);
					nRet = 1104;
					throw new VaultDbException(nRet, e);
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}

				nRet = (nRet == VaultServiceRc.API_SUCCESS) ? 
					(int) (paramRetVal.Value) : 1104;

			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}

		/// <summary>
		/// Gets folder delta for folder export.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="nRepID">Repository ID.</param>
		/// <param name="nBaseRevID">TxID of the folder.</param>
		/// <param name="nTargetRevID">Candidate txid.</param>
		/// <returns>Result of the method call.</returns>
		public static int GetFolderExportRepositoryDelta( VaultSqlConn conn, string strSessionID, int nRepID, 
			long nBaseRevID, long nTargetRevID,
			out VaultRepositoryDelta rep)
		{
			rep = null;
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				// Once conn is known, the default becomes 1013; that code survives when the reader
				// is null or when the procedure's return status is nonzero.
				nRet = 1013;
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				// The timeout is quadrupled here as well, because the delta query can span a wide
				// revision range.
				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource("GetFolderExportDelta"));
				cmdDB.CommandTimeout *= 4;
				SqlParameter paramSessionID = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, 128);
				paramSessionID.Value = strSessionID;
				cmdDB.Parameters.Add(paramSessionID);

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);
				
				SqlParameter paramBaseRevID = new SqlParameter(conn.GetDbResource("BaseRevIDParam"), SqlDbType.BigInt);
				paramBaseRevID.Value = nBaseRevID;
				cmdDB.Parameters.Add(paramBaseRevID);

				SqlParameter paramTargetRevID = new SqlParameter(conn.GetDbResource("TargetRevIDParam"), SqlDbType.BigInt);
				paramTargetRevID.Value = nTargetRevID;
				cmdDB.Parameters.Add(paramTargetRevID);

				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmdDB.Parameters.Add(paramRetVal);
				
				SqlDataReader dr = null;
				try
				{
					dr = cmdDB.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					if (dr != null)
					{
						rep = new VaultRepositoryDelta();
						try
						{
							// BuildTreeDelta turns the result rows into a folder delta tree
							// between nBaseRevID and nTargetRevID; no further argument is given.
							rep.Root = VaultRepUtil.BuildTreeDelta( dr, nBaseRevID, nTargetRevID, null);
							nRet = VaultServiceRc.API_SUCCESS;
						}
						catch (Exception e)
						{
							// A failure while building the tree yields 1108 and clears rep, so the
							// return-status check below is skipped and 1108 stands.
							conn.LogException(e);
							nRet = 1108;
							rep = null;
						}
					}
					else
					{
						nRet = 1013;
					}
				}
				catch (Exception e)
				{
					// Execution failures are logged and turned into 1104 without rethrowing; rep
					// is still null at that point, so 1104 is what the caller sees.
					conn.LogException(e);
					nRet = 1104;
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}

				// Only after a tree was built does the procedure's status decide the code: 0 gives
				// success, and any other value gives 1013, while rep is still handed back.
				if (rep != null)
				{
					nRet = ((int)paramRetVal.Value == VaultServiceRc.API_SUCCESS) ?
						VaultServiceRc.API_SUCCESS : 1013;
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}

		/// <summary>
		/// Gets a Label promotions history for a label specified.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="nRepID">Repository ID.</param>
		/// <param name="nLabelID">ID of the label.</param>
		/// <param name="alPromotions">List of promotions.</param>
		/// <returns>Result of the method call.</returns>
		public static int GetLabelPromotions( VaultSqlConn conn, int nRepID, 
			long nLabelID, out ArrayList alPromotions)
		{
			// The out list exists before any checks; on the missing-second-result path below it is
			// replaced by null.
			alPromotions = new ArrayList();
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource(
					"GetLabelPromotions"));

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);
				
				SqlParameter paramLabelID = new SqlParameter(conn.GetDbResource("LabelIDParam"), SqlDbType.BigInt);
				paramLabelID.Value = nLabelID;
				cmdDB.Parameters.Add(paramLabelID);

				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmdDB.Parameters.Add(paramRetVal);
				
                SqlDataReader dr = null;
				try
				{
					// Default behavior allows random column access, unlike the sequential readers
					// above.
					dr = cmdDB.ExecuteReader(CommandBehavior.Default);
					if (dr != null)
					{
                        // Promotions are indexed by "userID:ticks" so the item rows of the second
                        // result set can be attached to them; for example, user 5 whose local
                        // ModDate has 638000000000000000 ticks gets the key
                        // "5:638000000000000000". Two promotions with the same user and instant
                        // share a key, and the later one wins in the dictionary, although both
                        // stay in alPromotions.
                        HybridDictionary hdPromotions = new HybridDictionary();
                        while (dr.Read())
                        {
                            // DateTime.ToLocalTime treats the Unspecified value returned by
                            // SqlClient as UTC; item rows below convert their dates the same way,
                            // so both sides produce matching tick keys.
                            VaultLabelPromotion lp = new VaultLabelPromotion(nLabelID, dr.GetInt32(0), 
                                dr.GetString(1), new VaultDateTime(dr.GetDateTime(2).ToLocalTime(), VaultDateTime.LocalKind),
                                dr.GetString(3), !dr.IsDBNull(4) ? dr.GetString(4) : null);
                            alPromotions.Add(lp);
                            hdPromotions[lp.UserID.ToString() + ":" + lp.ModDate.Ticks.ToString()] = lp;
                        }

						// With no promotion rows, the method returns 1902 and the item result set
						// is never read.
						if (alPromotions.Count > 0)
						{
							// A missing second result set counts as an error: the list is
							// discarded and 1904 is returned.
							if (dr.NextResult())
							{
								ArrayList alPromotionItems = null;
								// alPromotionItems starts null, so no group is flushed before the
								// first row has opened one.
								int nUserID = 0, nLastUserID = 0, nItemType = 0;
								VaultDateTime vdModDate = VaultDate.EmptyDate(), vdLastModDate = VaultDate.EmptyDate();
								byte[] arFileFolderRevDiff = new byte[32],
                                    arLastFileFolderRevDiff = new byte[16],
                                    arLabelPromoteDiff = new byte[16];
								
                                HybridDictionary hdLabelPromoteDiff = new HybridDictionary();

								while (dr.Read())
								{
									nUserID = dr.GetInt32(0);
									vdModDate = new VaultDateTime(dr.GetDateTime(1).ToLocalTime(), VaultDateTime.LocalKind);
									nItemType = dr.GetInt32(2);

									// Item rows must arrive grouped by user and date. When the
									// pair changes, the finished group's items are stored on the
									// matching promotion; for rows (5,t1), (5,t1), (7,t2), two
									// items go to "5:t1" before a new list starts for 7. A group
									// that has no matching promotion makes the cast yield null,
									// and the assignment then throws, which the outer catch turns
									// into 1104.
									if ((nUserID != nLastUserID) || (vdModDate != vdLastModDate))
									{
										if (alPromotionItems != null)
										{
											((VaultLabelPromotion) (hdPromotions[nLastUserID.ToString() + ":" + vdLastModDate.Ticks.ToString()])).PromotionItems =
												(VaultLabelPromotionItem[]) (alPromotionItems.ToArray(typeof(VaultLabelPromotionItem)));
										}
										alPromotionItems = new ArrayList();
                                        // The set used to skip duplicate type 2 rows is cleared
                                        // for each group, so this filtering never crosses
                                        // promotion boundaries.
                                        hdLabelPromoteDiff.Clear();
										nLastUserID = nUserID;
										vdLastModDate = vdModDate;
									}
									
									// The same buffers are reused for every row: column 4 fills
									// arFileFolderRevDiff and column 5 fills arLabelPromoteDiff,
									// and column 3 is never read.
									dr.GetBytes(4, 0, arFileFolderRevDiff, 0, arFileFolderRevDiff.Length);
                                    dr.GetBytes(5, 0, arLabelPromoteDiff, 0, arLabelPromoteDiff.Length);

									// Only type 2 items go through hdLabelPromoteDiff. Such a row
									// is skipped when its column-4 buffer is already a key;
									// otherwise the column-5 buffer is added as a key, unless
									// object.Equals finds it equal to arLastFileFolderRevDiff.
									if (nItemType == 2)
									{
                                        if (hdLabelPromoteDiff.Contains(arFileFolderRevDiff))
                                        {
                                            continue;
                                        }

                                        if (!object.Equals(arLabelPromoteDiff, arLastFileFolderRevDiff))
                                        {
                                            hdLabelPromoteDiff[arLabelPromoteDiff] = 1;
                                        }
									}

									// The item takes the column-6 string, the three IDs from
									// columns 7 to 9, the type from column 2 and the column-10
									// string.
									VaultLabelPromotionItem item = new VaultLabelPromotionItem(dr.GetString(6),
										dr.GetInt64(7), dr.GetInt64(8), dr.GetInt64(9),
										nItemType, dr.GetString(10));

									alPromotionItems.Add(item);
								}

								// The last group has no following key change to trigger its flush,
								// so it is attached here after the loop.
								if (alPromotionItems != null)
								{
									((VaultLabelPromotion) (hdPromotions[nLastUserID.ToString() + ":" + vdLastModDate.Ticks.ToString()])).PromotionItems =
										(VaultLabelPromotionItem[]) (alPromotionItems.ToArray(typeof(VaultLabelPromotionItem)));
								}
                                // Success here is provisional: the check after the finally block
                                // can still turn it into 1904 if the procedure returned a nonzero
                                // status.
                                nRet = VaultServiceRc.API_SUCCESS;
							}	
							else
							{
								alPromotions = null;
								nRet = 1904;
							}	
						}
						else
						{
							nRet = 1902;
						}
					}
					else
					{
						nRet = 1902;
					}
				}
				catch (Exception e)
				{
					// Any exception while reading or attaching items yields 1104 without
					// rethrowing; alPromotions may then hold promotions whose PromotionItems were
					// never set.
					conn.LogException(e);
					nRet = 1104;
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}

				// When the reads above succeeded, the procedure's return value decides the final
				// code: a nonzero value gives 1904.
				if (nRet == VaultServiceRc.API_SUCCESS)
				{
					nRet = ((int)paramRetVal.Value == VaultServiceRc.API_SUCCESS) ? 
						VaultServiceRc.API_SUCCESS : 1904;
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}
        

		/// <summary>
		/// Finds all the parent folders of a FSObject in the latest version.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="nRepID">ID of the repository.</param>
		/// <param name="nObjID">ID of the FSObject.</param>
		/// <param name="nObjVerID">Version of object.</param>
		/// <param name="nTxID">Transaction ID of the object.</param>
		/// <param name="vfDeltas">List of all the parent folders.</param>
		/// <returns>Return code to indicate success/failure.</returns>
		public static int GetParentPathsFromFolderEntries( VaultSqlConn conn, int nRepID, long nObjID,
			long nObjVerID, long nTxID, out VaultFolderDelta[] vfDeltas )
		{
			vfDeltas = null;
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				// nRet is only a placeholder here; it is overwritten on every path below.
				nRet = 1;
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				// No return-value parameter is bound, so the outcome rests only on whether reading
				// and tree building succeed.
				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource("GetParentPathsFromFolderEntries"));
				
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdDB.Parameters.Add(paramRepID);

				SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				paramObjID.Value = nObjID;
				cmdDB.Parameters.Add(paramObjID);

				SqlParameter paramObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
				paramObjVerID.Value = nObjVerID;
				cmdDB.Parameters.Add(paramObjVerID);

				SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramTxID.Value = nTxID;
				cmdDB.Parameters.Add(paramTxID);

				vfDeltas = null;
				SqlDataReader dr = null;
				try
				{
					dr = cmdDB.ExecuteReader(CommandBehavior.SequentialAccess);
				}
				catch ( Exception e )
				{
					// When ExecuteReader throws, dr stays null, so the tree-building block below
					// is skipped and the method returns 1104 with vfDeltas null.
					conn.LogException(e);
					nRet = 1104;
					if (dr != null)
					{
						if (!dr.IsClosed)
						{
							dr.Close();
						}
						dr = null;
					}
				}
				// Sets the default result to 1104, so only a completed build below can turn it
				// into success.
				nRet = 1104;

				if (dr != null)
				{
					// If the DataReader is not null
					try
					{
						List<VaultFolderDelta> vfdList = new List<VaultFolderDelta>();
						// The do-while passes the first result set to BuildTreeDelta
						// unconditionally and then one per extra set, with base 0 and target
						// nTxID; three result sets give a three-element array in result-set order.
						do
						{
							vfdList.Add(VaultRepUtil.BuildTreeDelta(dr, 0, nTxID, null));
						} while (dr.NextResult());

						vfDeltas = vfdList.ToArray();					
						nRet = VaultServiceRc.API_SUCCESS;

					}
					catch (Exception e)
					{
						// A build failure gives 1108; vfDeltas stays null because the array is
						// assigned only after every result set was processed.
						conn.LogException(e);
						nRet = 1108;
					}
					finally
					{
						if (!dr.IsClosed)
						{
							dr.Close();
						}
					}
				}

			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}

		#region Shelvesets related methods

		/// <summary>
		/// Checks if there's an existing shelveset.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="userid">User ID.</param>
		/// <param name="repid">Repository ID.</param>
		/// <param name="strShelvesetName">Shelveset name.</param>
		/// <param name="ssid">Shelveset ID.</param>
		/// <returns>Return code to indicate success/failure.</returns>
		public static int ShelveSetExists( VaultSqlConn conn, int userid, int repid, 
			string strShelvesetName, out long ssid )
		{
			ssid = 0;
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				// 1231 is the result when a row is read but holds no positive ID, or when no row
				// comes back at all; for example, a returned 0 leaves ssid at 0 and the code at
				// 1231.
				nRet = 1231;
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource("ShelveSetExists"));
				
				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = userid;
				cmdDB.Parameters.Add(paramUserID);

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = repid;
				cmdDB.Parameters.Add(paramRepID);

				SqlParameter paramSSName = new SqlParameter(conn.GetDbResource("SSNameParam"),
					SqlDbType.NVarChar, 256);
				paramSSName.Value = strShelvesetName;
				cmdDB.Parameters.Add(paramSSName);

				SqlParameter paramRetVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramRetVal.Direction = ParameterDirection.ReturnValue;
				cmdDB.Parameters.Add(paramRetVal);

				SqlDataReader dr = null;
				try
				{
					dr = cmdDB.ExecuteReader(CommandBehavior.SingleResult);
					if (dr != null)
					{
						try
						{
							if (dr.Read())
							{
								// ssid keeps whatever value was read, even when it is 0 or
								// negative and the code stays 1231.
								ssid = dr.GetInt64(0);
								if (ssid > 0)
								{
									nRet = VaultServiceRc.API_SUCCESS;
								}
							}
						}
						catch (Exception e)
						{
							// Reading or converting the row failed; the code becomes 1232 while
							// ssid keeps its last value.
							conn.LogException(e);
							nRet = 1232;
						}
					}
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nRet = 1104;
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}

			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}

		/// <summary>
		/// Saves a shelveset.
		/// </summary>
		/// <param name="conn">DB connection to the Vault.</param>
		/// <param name="ss">Shelveset details.</param>
		/// <param name="nUserID">User ID.</param>
		/// <param name="strXml">Native folder path.</param>
		/// <param name="ssid">Shelveset ID.</param>
		/// <returns>Return code to indicate success/failure.</returns>
		public static int SaveShelveSet( VaultSqlConn conn, ShelvesetDetails ss,
			int nUserID, string strXml, out long ssid )
		{
			// -1 is both the value reported when nothing is saved and the ID sent to the procedure
			// for a shelveset whose ShelvesetId is 0.
			ssid = -1;
			string strMethodName = null;
			int nRet = 1101;
			if (conn != null)
			{
				// ss is dereferenced below outside any try block, so it must not be null whenever
				// conn is non-null.
				nRet = 1;
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand cmdDB = conn.CreateSqlStoredProc(conn.GetDbResource("SaveShelveSet"));

				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = nUserID;
				cmdDB.Parameters.Add(paramUserID);

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = ss.RepositoryId;
				cmdDB.Parameters.Add(paramRepID);

				SqlParameter paramSSID = new SqlParameter(conn.GetDbResource("SSIDParam"), SqlDbType.BigInt);

				// A nonzero ShelvesetId is passed through unchanged; a zero ID is sent as -1.
				if ( ss.ShelvesetId != 0 )
				{
					paramSSID.Value = ss.ShelvesetId;
				}
				else
				{
					paramSSID.Value = ssid;
				}
				cmdDB.Parameters.Add(paramSSID);

				SqlParameter paramSSName = new SqlParameter(conn.GetDbResource("SSNameParam"),
					SqlDbType.NVarChar, 256);
				paramSSName.Value = ss.Name;
				cmdDB.Parameters.Add(paramSSName);

				SqlParameter paramSSDate = new SqlParameter(conn.GetDbResource("ShelveDateParam"), SqlDbType.DateTime);
				// The shelve date is taken now on this server and stored as UTC.
				paramSSDate.Value = VaultDateTime.Now.ToUniversalDateTime();
				cmdDB.Parameters.Add(paramSSDate);

				SqlParameter paramAncestorPath = new SqlParameter(conn.GetDbResource("AncestorFullPathParam"),
					SqlDbType.NVarChar, 256);
				paramAncestorPath.Value = ss.CommonAncestorPath;
				cmdDB.Parameters.Add(paramAncestorPath);

				SqlParameter paramAncestorObjPath = new SqlParameter(conn.GetDbResource("AncestorObjPathParam"),
					SqlDbType.NVarChar, 2560);
				paramAncestorObjPath.Value = ss.CommonAncestorObjPath;
				cmdDB.Parameters.Add(paramAncestorObjPath);

				SqlParameter paramComment = new SqlParameter(conn.GetDbResource("CommentParam"),
					SqlDbType.NVarChar, 2304);
				paramComment.Value = ss.Comment;
				cmdDB.Parameters.Add(paramComment);

				SqlParameter paramWorkItemIDs = new SqlParameter(conn.GetDbResource("WorkItemIDsParam"),
					SqlDbType.NVarChar, 768);
				// Bug IDs are joined with commas and no spaces: {12, 40, 7} becomes "12,40,7", and
				// a null or empty array sends an empty string.
				StringBuilder sbWorkItemIDs = new StringBuilder();
				if (ss.BugIds != null && ss.BugIds.Length > 0)
				{
					for ( int nIndex = 0; nIndex < ss.BugIds.Length; nIndex++ )
					{
						if (sbWorkItemIDs.Length > 0)
						{
							sbWorkItemIDs.Append(",");
						}
						sbWorkItemIDs.AppendFormat( "{0}", ss.BugIds[nIndex].ToString());
					}
				}
				paramWorkItemIDs.Value = sbWorkItemIDs.ToString();
				cmdDB.Parameters.Add(paramWorkItemIDs);

				SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				paramXml.Value = strXml;
				cmdDB.Parameters.Add(paramXml);

				SqlDataReader dr = null;
				try
				{
					dr = cmdDB.ExecuteReader(CommandBehavior.SingleResult);
					if (dr != null)
					{
						try
						{
							// Success requires a row carrying the saved ID; with no row, the
							// method returns 1 and ssid remains -1.
							if (dr.Read())
							{
								ssid = dr.GetInt64(0);
								nRet = VaultServiceRc.API_SUCCESS;
							}
						}
						catch (Exception e)
						{
							conn.LogException(e);
							// A failure while reading the ID gives 1229, and ssid keeps -1 unless
							// column 0 was already read.
							nRet = 1229;
						}
					}
				}
				catch (Exception e)
				{
					conn.LogException(e);
					// A failure to execute the procedure gives 1104; nothing is rethrown.
					nRet = 1104;
				}
				finally
				{
					if ((dr != null) && (!dr.IsClosed))
					{
						dr.Close();
					}
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.ConsoleOut, String.Format("DB: {0} finished.", strMethodName));
			}

			return (nRet);
		}
		#endregion Shelvesets related methods

		#endregion PUBLIC METHODS

		#region PRIVATE METHODS

		/// <summary>
		/// Reads transaction rows and their object identifiers into folder export transaction infos.
		/// </summary>
		/// <param name="dr">Data reader positioned on the transaction result set.</param>
		/// <param name="vfeTxInfos">Collection receiving the transaction infos.</param>
		/// <param name="nvcBranchObjIDsTxIDs">Object ID - TxID mappings for branch objects</param>
		private static void GetObjectOrRepTxIDs(SqlDataReader dr, ref VaultFolderExportTxInfos vfeTxInfos,
			ref VaultNameValueCollection nvcBranchObjIDsTxIDs)
		{
			// Folds the flat rows of one result set into one VaultFolderExportTxInfo per
			// transaction, each listing its distinct objects, and records object-to-transaction
			// pairs for rows of type 2.
			VaultFolderExportTxInfo txInfo = null;
			VaultFSObjectIdentifier objIdentifier = null;
			ArrayList alObjects = null;
			int nRowType = 0;
			long nTxID = -1, nLastTxID = -1, nObjID = -1, nLastObjID = -1;

			// Rows must be ordered so that all rows of one transaction are adjacent, and within
			// it, all rows of one object; a transaction whose rows are split apart yields two
			// infos with the same TxID. For rows (type 1, tx 100, obj 7), (type 2, tx 100, obj 7),
			// (type 1, tx 101, obj 9), the result is info 100 holding object 7, info 101 holding
			// object 9, and the mapping "7" to "100".
			while (dr.Read())
			{
				nRowType = dr.GetInt32(0);
				nTxID = dr.GetInt64(1);
				if (nTxID != nLastTxID)
				{
					if (txInfo != null)
					{
						// A change of transaction closes the previous info: its collected objects
						// become a typed array before it is added.
						txInfo.FSObjects = (VaultFSObjectIdentifier[]) (alObjects.ToArray(typeof(VaultFSObjectIdentifier)));
						vfeTxInfos.Add(txInfo);
					}
					txInfo = new VaultFolderExportTxInfo();
					txInfo.TxID = nLastTxID = nTxID;
					// Columns 2 to 5 are read only on the first row of each transaction, which
					// keeps column access in rising order for SequentialAccess readers.
					txInfo.TxBegin = new VaultDateTime(dr.GetDateTime(2).ToLocalTime(), VaultDateTime.LocalKind);
					txInfo.TxEnd = new VaultDateTime(dr.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind);
					txInfo.UserID = dr.GetInt32(4);
					txInfo.UserLogin = dr.GetString(5);
					alObjects = new ArrayList();
					// Reset per transaction so that an object seen in the previous transaction
					// still gets a new identifier in this one.
					nLastObjID = -1;
				}

				nObjID = dr.GetInt64(6);
				if (nLastObjID != nObjID)
				{
					// The identifier takes the object ID plus the values in columns 7 and 8;
					// repeated rows for the same object reuse it.
					objIdentifier = new VaultFSObjectIdentifier(nObjID, dr.GetInt64(7), dr.GetInt64(8));
					alObjects.Add(objIdentifier);
					nLastObjID = nObjID;
				}

				// For type 2 rows, the current object's ID maps to this transaction's ID as
				// strings; the NameValueCollection indexer replaces any earlier value, so the last
				// transaction seen for an object wins.
				if (nRowType == 2)
				{
					((NameValueCollection) nvcBranchObjIDsTxIDs)[objIdentifier.ID.ToString()] = nTxID.ToString();
				}
			}

			// The final transaction has no following change to flush it, so it is added here; an
			// empty result set adds nothing.
			if (txInfo != null)
			{
				txInfo.FSObjects = (VaultFSObjectIdentifier[]) (alObjects.ToArray(typeof(VaultFSObjectIdentifier)));
				vfeTxInfos.Add(txInfo);
			}
		}

		#endregion PRIVATE METHODS
	}
}
