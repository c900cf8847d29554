/*
 * Runs history queries for the service layer and manages history favorites, user options,
 * notification subscriptions, folder deltas and comment edits. The two Begin methods run a SQL
 * query and stream each row into a pair of files named by a new VaultIntHistoryQuery: an index
 * file of 8-byte start offsets and a query file of serialized items. The matching Get...Items
 * methods later page through that stored result by record number, so a Begin call must succeed
 * first. Every method opens its own SQL connection through VaultServiceAPISystem, closes it before
 * returning and reports its outcome as a VaultService status code. Favorites are saved by
 * flattening their filter lists into an XML document built from resource-string templates.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using VaultPluginLib;
using VaultServiceSQL;
using VaultLib;
using VaultServiceBase;

namespace VaultServiceAPILib
{
	/// <summary>
	/// An API to access Vault via the service layer.
	/// </summary>
	public partial class VaultServiceAPI
	{
		//----------------History request--------------------------
		//---------------------------------------------------------
		/// <summary>
		/// Queries transaction history with Path and Date filter
		/// </summary>
		/// <param name="nUserID">The ID of the user</param>
		/// <param name="nRowLimit">The upper limit of the number of rows to return</param>
		/// <param name="reqHQ">The history query specification, including the path of the tree and the date and label filters</param>
		/// <param name="nRowsRetrieved">The number of rows in the query result on output</param>
		/// <param name="vihq">Populated with the query result on output</param>
		/// <returns>
		/// A status code indicating success or the reason for failure
		/// </returns>
		/// <remarks>
		/// The client code will call this method to retrieve history query 
		/// information from the Vault server.
		/// </remarks>
		public static int BeginHistoryQuery(
			int						nUserID,
			int						nRowLimit,
			VaultHistoryQueryRequest	reqHQ,
			ref int					nRowsRetrieved,
			ref VaultIntHistoryQuery	vihq)
		{
			// Output parameters are reset first, so every early return, including the
			// LabelNotFound returns, leaves the caller with zero rows and a null result.
			nRowsRetrieved = 0;
			vihq = null;

			VaultSqlConn	SC = null;
			int	err = VaultServiceAPISystem.GetOpenSqlConn(out SC);

			if (err == VaultService.NoError)
			{
				VaultRepository tr = null;
				
				// Repository access is checked before the tree is built. A failure here skips the
				// tree load, and the later err test skips all remaining work, so only the
				// connection close and the return run.
				err = CheckUserRepositoryAccess(SC, reqHQ.RepID, nUserID, false);
				if (err == VaultService.NoError)
				{
					//-------------------------------------------
					//Get the working tree
					try 
					{
						// The current tree supplies the folder entry for the requested path and
						// the RevID later passed to QueryHistory, so the query runs against the
						// same tree that permissions were checked on.
						VaultServiceAPISystem.GetCurrentTree(SC, reqHQ.RepID, ref tr);
					}
					catch (VaultBuildTreeException) 
					{
						// The connection is closed before rethrowing because these exceptions
						// leave the method without reaching the CloseConn at the end of the outer
						// block.
						SC.CloseConn();
						throw;
					}
					catch (VaultDbException)
					{
						SC.CloseConn();
						throw;
					}
				}

				if (err == VaultService.NoError)
				{
					// Any failing status from the permission check, whatever its code, is reported
					// to the client as UserNotAuthorized.
					err = CheckPermissions(SC, tr, reqHQ.TopName, VaultUserPermissions.READ, nUserID);
					if (err != VaultService.NoError)
					{
						err = VaultService.UserNotAuthorized;
					}
					else
					{
						// The path is resolved in the same tree. A TopID of zero means the client
						// named no object ID, so the ID match below is only enforced when TopID is
						// nonzero.
						VaultFindFolderEntry ffe = tr.GetFFEObjectByPath(reqHQ.TopName);
						if (ffe == null)
						{
							//server error -- path doesn't match Security structure
							err = VaultService.NameDoesntExist;
						}
						else if ((ffe.FSObject.ID != reqHQ.TopID) && (reqHQ.TopID != 0))
						{
							//client/server discrepancy -- item(s) deleted and/or replaced
							err = VaultService.ItemNoLongerInTree;
						}
						//check filter values
						else if((reqHQ.DateFilterMask & VaultDateFilterPart.BEGIN) == VaultDateFilterPart.BEGIN
							&& (reqHQ.DateFilterMask & VaultDateFilterPart.END) == VaultDateFilterPart.END
							&& reqHQ.BeginDate > reqHQ.EndDate
							)
						{
							// The order check needs both the BEGIN and END bits in the mask; with
							// only one bit set, for example BEGIN alone with BeginDate after
							// EndDate, the request is still accepted.
							err = VaultService.InvalidArgument;
						}

						//check label filter
						//the label begin date and end date will be populated 
						//with values looked up for this query.
						//if no database version exists, there would
						//be an empty dateset
						//if only one label exists, the two labels could be the same
						if(err == VaultService.NoError && reqHQ.LabelFilterType != VaultHistoryQueryRequest.LABEL_FILTER_TYPE_NONE)
						{
							VaultDateTime beginDate = VaultDate.EmptyDate();
							VaultDateTime endDate = VaultDate.EmptyDate();
							string beginName = reqHQ.LabelBeginName;
							string endName = reqHQ.LabelEndName;
							// Label dates are looked up by the request's TopID as sent by the
							// client; the tree's object ID is copied into the request only after
							// this block.
							err = GetLabelDates(reqHQ.TopID, beginName, endName, ref beginDate, ref endDate);

							// Only the case where both lookups come back empty ends the call here,
							// so a single-label filter can go on with one empty date.
							if(VaultDate.IsEmptyDate(beginDate) && VaultDate.IsEmptyDate(endDate))
							{
								SC.CloseConn();
								return VaultService.LabelNotFound;
							}

							//Update the request with the values that we looked up

							reqHQ.LabelBeginDate = beginDate;
							reqHQ.LabelEndDate = endDate;
							reqHQ.LabelBeginName = beginName;
							reqHQ.LabelEndName = endName;
			
							if(reqHQ.LabelFilterType == VaultHistoryQueryRequest.LABEL_FILTER_TYPE_RANGE)
							{
								// Names are compared case-insensitively, so a range from a label
								// to itself, such as "Beta" to "beta", collapses to the begin
								// label's date on both ends.
								if(reqHQ.LabelBeginName.ToLower() == reqHQ.LabelEndName.ToLower())
								{
									reqHQ.LabelBeginDate = beginDate;
									reqHQ.LabelEndDate = beginDate;
								}
								else if(beginDate > endDate)
								{
									//if the labels in the label range are reversed, then swap
									//the labels
									reqHQ.LabelBeginDate = endDate;
									reqHQ.LabelEndDate = beginDate;
									reqHQ.LabelBeginName = endName;
									reqHQ.LabelEndName = beginName;
								}

								// This runs after the swap, so it tests the final begin and end
								// dates rather than the order in which they were looked up.
								if(VaultDate.IsEmptyDate(reqHQ.LabelBeginDate) || VaultDate.IsEmptyDate(reqHQ.LabelEndDate))
								{
									//for a range, there shouldn't be any empty labels
									SC.CloseConn();
									return VaultService.LabelNotFound;
								}
							}
						}

						// The request is completed with the object ID and type found in the tree,
						// replacing a zero TopID, so the SQL query always filters on the server's
						// resolved object.
						if (err == VaultService.NoError)
						{
							//set the information from the tree
							reqHQ.TopID = ffe.FSObject.ID;
							reqHQ.Type = ffe.FSObject.Type;

							SqlDataReader	dr = null;
							try
							{
								// A VaultDbException is turned into its status code rather than
								// rethrown, so the reader cleanup and the connection close below
								// still run.
								err = VaultSqlSCC.QueryHistory(SC, nUserID, nRowLimit, tr.RevID, reqHQ, ref dr);
							}
							catch (VaultDbException e)
							{
								err = e.StatusCode;
							}

							//successful call
							try
							{
								if (dr != null && err == VaultService.NoError) 
								{
									// Creating the result object is what provides the index and
									// query file names written below; on error or with no reader,
									// vihq keeps the null set at the start.
									vihq = new VaultIntHistoryQuery();

									// The two files are written in step: the query file holds
									// serialized items back to back, and the index file holds one
									// long per item giving that item's start offset in the query
									// file.
									using (FileStream
										fsIndx = File.OpenWrite(vihq.IndexFile),
										fsQry = File.OpenWrite(vihq.QueryFile))
									{
										VaultHistoryItem vhi = new VaultHistoryItem();
										BinaryWriter bwIndx = new BinaryWriter(fsIndx);
										BinaryWriter bwQry = new BinaryWriter(fsQry);
										byte bType = 0;
										long lQryPos = 0;

										while (dr.Read())
										{
											vhi.Clear();

											vhi.ID = dr.GetInt64(0);
											vhi.Version = dr.GetInt64(1);
											vhi.ObjVerID = dr.GetInt64(2);
											// Only the folder bit of the stored type is kept, so
											// other flag bits in column 3 never reach the client.
											vhi.Type = (ushort) (dr.GetInt16(3) & VaultIntHistoryConst.BIT_FOLDER);
											vhi.Name = dr.GetString(4);
											vhi.HistoricName = dr.GetString(5);
											vhi.UserLogin = dr.GetString(6);
											vhi.UserName = dr.GetString(7);
											vhi.TxID = dr.GetInt64(8);
											bType = dr.GetByte(10);
											// Branch rows get their own history item type and take
											// their date from column 14 instead of column 9;
											// either date is converted with ToLocalTime before
											// being stored.
											if (bType == VaultChangeType.BRANCH) 
											{
												bType = VaultIntHistoryConst.HISTITEM_BRANCH;
												vhi.TxDate = new VaultDateTime(dr.GetDateTime(14).ToLocalTime(), VaultDateTime.LocalKind); 
											}
											else
											{
												vhi.TxDate = new VaultDateTime(dr.GetDateTime(9).ToLocalTime(), VaultDateTime.LocalKind);
											}
											vhi.HistItemType = (int) bType;
											// Columns 11 to 13 may be NULL; a NULL leaves the
											// field as Clear set it, so values from the previous
											// row never carry over into the reused item.
											if (!dr.IsDBNull(11))
												vhi.MiscInfo1 = dr.GetString(11);
											if (!dr.IsDBNull(12))
												vhi.MiscInfo2 = dr.GetString(12);
											if (!dr.IsDBNull(13))
												vhi.Comment = dr.GetString(13);

											// The offset written is where this item starts: 0 for
											// the first row, then the query file length after each
											// write. For example, if the first two items serialize
											// to 40 and 52 bytes, the index holds 0, 40 and 92 for
											// three rows.
											bwIndx.Write(lQryPos);
											vhi.Write(bwQry);
											lQryPos = fsQry.Length;
											++nRowsRetrieved;

											// A row limit of zero means no limit; otherwise
											// reading stops as soon as the count reaches the
											// limit, even when the reader has more rows.
											if (nRowLimit != 0 && nRowsRetrieved >= nRowLimit) 
												break;
										}
										// RowsRetrieved is the bound GetHistoryQueryItems uses to
										// accept or reject a requested range.
										vihq.RowsRetrieved = nRowsRetrieved;
										bwIndx.Close();
										bwQry.Close();
									}
								}
							}
							catch 
							{
								// Any exception while creating or writing the files, or while
								// reading rows, is reported as FileIOFailure regardless of its
								// type.
								err = VaultService.FileIOFailure;
							}
							finally
							{
								// The reader is closed here on every path; the connection itself
								// is closed once at the end of the outer block.
								if (dr != null && !dr.IsClosed) 
									dr.Close();
							}
						}
					}
				}

				SC.CloseConn();
			}

			return err;
		} //end query history

		/// <summary>
		/// Gets a range of VaultHistoryItems among the VaultIntHistoryQuery
		/// object specified by ID
		/// </summary>
		/// <param name="vihq">The object representing the query result</param>
		/// <param name="nStart">The record number of the first item to retrieve</param>
		/// <param name="nEnd">The record number of the last item to retrieve</param>
		/// <param name="vhiItems">A location to copy the items in.  This should be allocated to be, at minimum,
		/// nEnd - nStart + 1 in length</param>
		/// <returns></returns>
		public static int GetHistoryQueryItems(VaultIntHistoryQuery vihq, long nStart, long nEnd, ref VaultHistoryItem[] vhiItems)
		{
			int	err = VaultService.NoError;

			// The range is inclusive and must lie within the stored rows: with 10 rows, nStart 0
			// and nEnd 9 is accepted, while nEnd 10 or nStart greater than nEnd returns
			// InvalidArgument.
			if (nStart >= 0 && nEnd < vihq.RowsRetrieved && nStart <= nEnd)
			{
				FileStream fsIndx = null;
				FileStream fsQry = null;

				try
				{
					fsIndx = File.OpenRead(vihq.IndexFile);
					fsQry = File.OpenRead(vihq.QueryFile);
				}
				catch
				{
					// If the second open fails, the first stream is closed here so no file handle
					// stays open after the FileIOFailure status.
					if (fsIndx != null)
						fsIndx.Close();
					if (fsQry != null)
						fsQry.Close();
					err = VaultService.FileIOFailure;
				}

				if (err == VaultService.NoError) 
				{
					BinaryReader brIndx = new BinaryReader(fsIndx);
					BinaryReader	brQry = new BinaryReader(fsQry);
					// Each index entry is one 8-byte long, so record n's entry sits at n times 8;
					// for nStart 3 the reader seeks to byte 24 and reads where item 3 begins in
					// the query file.
					brIndx.BaseStream.Seek(nStart * Marshal.SizeOf(typeof(long)), SeekOrigin.Begin);
					// Only the first item is located through the index; the rest are read in
					// sequence, which relies on items having been written back to back in record
					// order.
					fsQry.Seek(brIndx.ReadInt64(), SeekOrigin.Begin);
					// The array is allocated here, replacing whatever the caller passed, and sized
					// for the inclusive range, so nStart 3 and nEnd 7 gives 5 items.
					vhiItems = new VaultHistoryItem[(nEnd - nStart) + 1];
					for (int n=0; n < vhiItems.Length; ++n)
					{
						vhiItems[n] = VaultHistoryItem.Read(brQry);
					}
					brIndx.Close();
					brQry.Close();
					fsIndx.Close();
					fsQry.Close();
				}
			}
			else
			{
				//Server error
				err = VaultService.InvalidArgument;
			}
			return err;
		}



		//History Favorites and "Remember History Query Options" were formerly coded in
		//a way that basically ignored the VaultHistoryQueryRequest struct -- turning it into a string.
		//That was dumb.  They now properly use the VaultHistoryQueryRequest struct.


		public static int BeginVersionHistoryFavoriteQuery(
			ref VaultHistoryFavorite	hfav,
			int							nRepID,
			int							nUserID,
			int							nRowLimit,
			long						nStartVersion,
			ref int						nRowsRetrieved,
			ref VaultIntHistoryQuery		vihq)
		{
			nRowsRetrieved = 0;
			vihq = null;

			int		err = VaultService.UnknownError;
			
			try
			{
				// The favorite is reloaded from the database by its ID, replacing the caller's
				// object, so the stored query request is what gets run. Only a null favorite skips
				// the query, in which case UnknownError is returned.
				GetHistoryFavoriteItem(hfav.ID, ref hfav);
				if(hfav != null)
				{
					VaultTxHistoryItem firstItem = null;
					long nLongRowsRetrieved;
					// firstItem is null, which tells BeginVersionHistoryQuery not to copy out the
					// last row it wrote.
					err = VaultServiceAPI.BeginVersionHistoryQuery(
						nRepID,
						nUserID,
						nRowLimit,
						nStartVersion,
						hfav.QueryRequest,
						out nLongRowsRetrieved,
						out vihq,
						ref firstItem);
					// The long row count is narrowed to int for this method's caller.
					nRowsRetrieved = (int)nLongRowsRetrieved;
				}
			}
			catch
			{
				// Any exception, from the favorite reload or from the query, is collapsed into
				// UnknownError.
				err = VaultService.UnknownError;
			}
			return err;
		}


		/// <summary>
		/// Begins a transaction (labeled and user) history query
		/// </summary>
		/// <param name="nRepID">The ID for the repository</param>
		/// <param name="nUserID">The ID for the user requesting the operation</param>
		/// <param name="nRowLimit">The limit to the returned rows in the query</param>
		/// <param name="nStartVersion">The version to start from on a tip-down ("continue") query</param>
		/// <param name="hqr">The tx history query specification as obtained from the client</param>
		/// <param name="nRowsRetrieved">The number of rows pre-filtered by <paramref name="nStartVersion"/></param>
		/// <param name="vihq">The holder of the transaction history query results</param>
		/// <param name="vthiFirstItem">The last row of history retrieved in the query, which in the default newest-first order is the 
		/// oldest one.  The merge branches history lists merge markers from its version.</param>
		/// <returns></returns>
		public static int BeginVersionHistoryQuery(
			int						nRepID,
			int						nUserID,
			long					nRowLimit,
			long					nStartVersion,
			VaultHistoryQueryRequest	hqr,
			out long				nRowsRetrieved,
			out VaultIntHistoryQuery	vihq,
			ref VaultTxHistoryItem 	vthiFirstItem)
		{
			// Unlike BeginHistoryQuery, the request is validated before any connection is opened,
			// so the early returns below need no cleanup.
			nRowsRetrieved = 0;
			vihq = null;

			//---validate parameters---

			if(hqr==null)
			{
				return VaultService.UnknownError;
			}

			//check filter values
			if(!VaultDate.IsEmptyDate(hqr.BeginDate)
				&& !VaultDate.IsEmptyDate(hqr.EndDate)
				)
			{
				// The order check applies only when both dates are set, judged by emptiness rather
				// than by a filter mask.
				if(hqr.BeginDate > hqr.EndDate)
				{
					return VaultService.InvalidArgument;
				}
			}

			//check label filter
			//the label begin date and end date will be populated 
			//with values looked up for this query.
			//if no database version exists, there would
			//be an empty dateset
			//if only one label exists, the two labels could be the same
			if(hqr.LabelFilterType != VaultHistoryQueryRequest.LABEL_FILTER_TYPE_NONE)
			{
				VaultDateTime beginDate = VaultDate.EmptyDate();
				VaultDateTime endDate = VaultDate.EmptyDate();
				// The lookup's status is held in labelErr and acted on only after the range
				// handling, so the looked-up dates are written into the request even when the
				// lookup reports an error.
				int	labelErr = GetLabelDates(hqr.TopID, hqr.LabelBeginName, hqr.LabelEndName, ref beginDate, ref endDate);
				hqr.LabelBeginDate = beginDate;
				hqr.LabelEndDate = endDate;

				if(hqr.LabelFilterType == VaultHistoryQueryRequest.LABEL_FILTER_TYPE_RANGE)
				{
					if(hqr.LabelBeginName.ToLower() == hqr.LabelEndName.ToLower())
					{
						// Same-named labels, compared case-insensitively, give a zero-width range
						// at the begin label's date.
						hqr.LabelBeginDate = hqr.LabelEndDate = beginDate;
					}
					else if(beginDate > endDate)
					{
						//if the labels in the label range are reversed, then swap
						//the labels
						hqr.LabelBeginDate = endDate;
						hqr.LabelEndDate = beginDate;
						string beginName = hqr.LabelBeginName;
						hqr.LabelBeginName = hqr.LabelEndName;
						hqr.LabelEndName = beginName;
					}
	
					if(VaultDate.IsEmptyDate(hqr.LabelBeginDate) || VaultDate.IsEmptyDate(hqr.LabelEndDate))
					{
						//for a range, there shouldn't be any empty labels
						return VaultService.LabelNotFound;
					}
				}
				// For a single-label filter this is the only failure check, since empty dates are
				// rejected only in the range case above.
				if(labelErr != VaultService.NoError)
				{
					return VaultService.LabelNotFound;
				}
			}

			//---Do query---

			//Get the connection
			VaultSqlConn	SC = null;
			int	err = VaultServiceAPISystem.GetOpenSqlConn(out SC);

			if (err == VaultService.NoError)
			{
				// Only repository access is checked here; all query filters come from hqr, with
				// nStartVersion and the row limit passed to GetTxHistory.
				err = CheckUserRepositoryAccess(SC, nRepID, nUserID, false);
				if (err == VaultService.NoError)
				{
					SqlDataReader	dr = null;
					try
					{
						err = VaultSqlSCC.GetTxHistory(SC, nRowLimit, nStartVersion, hqr, out dr);
					}
					catch (VaultDbException e)
					{
						// Database errors become their status code, so the reader cleanup and the
						// connection close below still run.
						err = e.StatusCode;
					}

					//Done with the query.  Dump results to temp files.
					try
					{
						if (dr != null && err == VaultService.NoError)
						{
							vihq = new VaultIntHistoryQuery();
							using (FileStream fsIndx = File.OpenWrite(vihq.IndexFile))
							using (FileStream fsQry = File.OpenWrite(vihq.QueryFile))
							{
								BinaryWriter bwIndx = new BinaryWriter(fsIndx);
								BinaryWriter bwQry = new BinaryWriter(fsQry);
								long lQryPos = 0;
								VaultTxHistoryItem vhi = new VaultTxHistoryItem();

								// A row limit of zero or less means no limit. The limit is tested
								// after dr.Read, so when it is reached the loop ends without
								// writing the row just read.
								while (dr.Read() && (nRowLimit <= 0 || nRowsRetrieved < nRowLimit))
								{
									vhi.Clear();

									vhi.ID = dr.GetInt64(0);
									vhi.Version = dr.GetInt64(1);
									vhi.ObjVerID = dr.GetInt64(2);
									vhi.Type = (ushort)(dr.GetInt16(3) & VaultIntHistoryConst.BIT_FOLDER);
									vhi.TxID = dr.GetInt64(4);
									// SQL stores UTC times, so we'll convert back before sending to clients.
									vhi.TxDate = new VaultDateTime(dr.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind);
									vhi.UserLogin = dr.GetString(6);
									vhi.UserName = dr.GetString(7);
									if (!dr.IsDBNull(8))
										vhi.Comment = dr.GetString(8);

									// Same two-file layout as BeginHistoryQuery: one 8-byte start
									// offset per item in the index file, items back to back in the
									// query file.
									bwIndx.Write(lQryPos);
									vhi.Write(bwQry);
									lQryPos = fsQry.Length;
									++nRowsRetrieved;
								}
								
								vihq.RowsRetrieved = nRowsRetrieved;
								bwIndx.Close();
								bwQry.Close();

								// Because vhi is reused for every row, after the loop it still
								// holds the last row written, which is what gets copied; the date
								// goes through Clone rather than being assigned.
								if (vthiFirstItem != null && nRowsRetrieved > 0)
								{
									vthiFirstItem.ID = vhi.ID;
									vthiFirstItem.Version = vhi.Version;
									vthiFirstItem.ObjVerID = vhi.ObjVerID;
									vthiFirstItem.Type = vhi.Type;
									vthiFirstItem.TxID = vhi.TxID;
									vthiFirstItem.TxDate = vhi.TxDate.Clone();
									vthiFirstItem.UserLogin = vhi.UserLogin;
									vthiFirstItem.UserName = vhi.UserName;
									vthiFirstItem.Comment = vhi.Comment;
								}
							}
						}
					}
					catch (System.Exception e)
					{
						// Unlike BeginHistoryQuery, the exception is logged on the connection
						// before being reported as FileIOFailure.
						if (SC != null)
							SC.LogException(e);
						err = VaultService.FileIOFailure;
					}
					finally
					{
						if (dr != null && !dr.IsClosed)
							dr.Close();
					}
				}
				SC.CloseConn();
			}
			return err;
		} //end BeginVersionHistoryQuery


		/// <summary>
		/// Gets a range of details for a timewarp browse history result
		/// retrieved from BeginVersionHistoryQuery.
		/// </summary>
		/// <param name="vihq"></param>
		/// <param name="nStart"></param>
		/// <param name="nEnd"></param>
		/// <param name="vthiItems"></param>
		/// <returns></returns>
		public static int GetVersionHistoryQueryItems(VaultIntHistoryQuery vihq, long nStart, long nEnd, ref VaultTxHistoryItem[] vthiItems)
		{
			int	err = VaultService.NoError;

			// Same inclusive range rule and file layout as GetHistoryQueryItems, but items are
			// read back as VaultTxHistoryItem, so vihq must come from BeginVersionHistoryQuery.
			if (nStart >= 0 && nEnd < vihq.RowsRetrieved && nStart <= nEnd)
			{
				FileStream fsIndx = null;
				FileStream fsQry = null;

				try
				{
					fsIndx = File.OpenRead(vihq.IndexFile);
					fsQry = File.OpenRead(vihq.QueryFile);
				}
				catch
				{
					if (fsIndx != null)
						fsIndx.Close();
					if (fsQry != null)
						fsQry.Close();
					err = VaultService.FileIOFailure;
				}

				if (err == VaultService.NoError) 
				{
					BinaryReader brIndx = new BinaryReader(fsIndx);
					BinaryReader brQry = new BinaryReader(fsQry);
					// Seeks to nStart times 8 in the index, for example byte 40 for record 5, to
					// find where that item starts in the query file.
					brIndx.BaseStream.Seek(nStart * Marshal.SizeOf(typeof(long)), SeekOrigin.Begin);
					fsQry.Seek(brIndx.ReadInt64(), SeekOrigin.Begin);
					vthiItems = new VaultTxHistoryItem[(nEnd - nStart) + 1];
					for (int n=0; n < vthiItems.Length; ++n)
					{
						vthiItems[n] = VaultTxHistoryItem.Read(brQry);
					}
					brIndx.Close();
					brQry.Close();
					fsIndx.Close();
					fsQry.Close();
				}
			}
			else
			{
				//Server error
				err = VaultService.InvalidArgument;
			}
			return err;
		}

		/// <summary>
		/// Get a history favorites object for specified favorite.
		/// </summary>
		/// <param name="nFavID"></param>
		/// <param name="vhFav"></param>
		/// <returns></returns>
		public static int GetHistoryFavoriteItem(int nFavID, ref VaultHistoryFavorite vhFav)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			// The connection is closed in finally, so it is released even when the SQL call
			// throws; any exception becomes UnknownError.
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				try
				{
					err = VaultSqlSystem.GetHistoryFavoriteItem(sc, nFavID, ref vhFav);
				}
				catch 
				{
					err = VaultService.UnknownError;
				}
				finally 
				{
					sc.CloseConn();
				}
			};	
			return err;
		}


		/// <summary>
		/// Get all of the history favorites for specified user.
		/// </summary>
		/// <param name="nUserID"></param>
		/// <param name="vhFavColl"></param>
		/// <returns></returns>
		public static int GetHistoryFavorites(int nUserID, ref VaultHistoryFavoriteColl vhFavColl, bool bSendDetails)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				try
				{
					// bSendDetails chooses between the details query and the plain list; both fill
					// vhFavColl.
					if(bSendDetails)
					{
						err = VaultSqlSystem.GetHistoryFavoritesDetails(sc, nUserID, ref vhFavColl);
					}
					else
					{
						err = VaultSqlSystem.GetHistoryFavorites(sc, nUserID, ref vhFavColl);
					}
				}
				catch 
				{
					err = VaultService.UnknownError;
				}
				finally 
				{
					sc.CloseConn();
				}
			};	
			return err;
		}
		/// <summary>
		/// Delete a fave
		/// </summary>
		/// <param name="nFavIDs"></param>
		/// <returns></returns>
		public static int DeleteHistoryFavorite(int[] nFavIDs)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				try
				{
					// The IDs are sent as one XML document built from resource strings: an opening
					// root, one formatted item per favorite ID, then the closing root. An empty
					// array still sends the root with no items.
					StringBuilder strXML = new StringBuilder();
					strXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
					string strDeleteHistoryFavoriteItem = VaultServiceAPISystem.GetResourceString("SqlXmlDeleteHistoryFavoriteItem");
					foreach(int nFavID in nFavIDs)
					{
						strXML.AppendFormat(strDeleteHistoryFavoriteItem, nFavID.ToString());
					}
					strXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));

					err = VaultSqlSystem.DeleteHistoryFavorite( sc, strXML.ToString());
				}
				catch 
				{
					err = VaultService.UnknownError;
				}
				finally 
				{
					sc.CloseConn();
				}
			};	
			return err;
		}
		/// <summary>
		/// Modify a history favorite.
		/// </summary>
		/// <param name="hfv"></param>
		/// <returns></returns>
		public static int ModifyHistoryFavorite(int nUserID, VaultHistoryFavorite hfv)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				try
				{
					// The favorite's filter lists are flattened into XML items, each tagged with
					// its filter type: user IDs, substrings, change types, and the past-days count
					// when it is nonzero.
					StringBuilder strXML = new StringBuilder();
					strXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
					string strSetHistoryFavoriteItem = VaultServiceAPISystem.GetResourceString("SqlXmlSetHistoryFavoriteItem");

					//queryRequest.Users is an ArrayList of VaultUser.
					foreach(VaultUser user in hfv.QueryRequest.Users)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistoryUser.ToString(),
							user.UserID.ToString());
					}

					//queryRequest.Substrings is an ArrayList of strings.
					foreach(string path in hfv.QueryRequest.Substrings)
					{
						// Substrings are HTML-encoded before being formatted into the XML; user
						// IDs, change types and the day count are numbers and are inserted as they
						// are.
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistorySubstring.ToString(),
							HttpUtility.HtmlEncode(path));
					}

					//queryRequest.Actions is an ArrayList of longs.
					foreach(long chgType in hfv.QueryRequest.Actions)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistoryChangeType.ToString(),
							chgType.ToString());
					}

					if(hfv.QueryRequest.IncludePastDays != 0)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistoryDays.ToString(),
							hfv.QueryRequest.IncludePastDays.ToString());
					}
					strXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));

					// The XML carries only the list filters; the rest of the favorite is passed to
					// the SQL layer as hfv.
					err = VaultSqlSystem.ModifyHistoryFavorite(sc, nUserID, hfv, strXML.ToString());
				}
				catch (VaultDbException e)
				{
					// Only VaultDbException is turned into a status here; other exceptions leave
					// the method after finally closes the connection.
					err = e.StatusCode;
				}
				finally 
				{
					sc.CloseConn();
				}
			};	
			return err;
		}
		/// <summary>
		/// Add a history favorite.
		/// </summary>
		/// <param name="hfv"></param>
		/// <returns></returns>
		public static int AddHistoryFavorite(int nUserID, VaultHistoryFavorite hfv)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				try
				{
					// Builds the same filter XML as ModifyHistoryFavorite, so a change to the item
					// format has to be made in both methods.
					StringBuilder strXML = new StringBuilder();
					strXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
					string strSetHistoryFavoriteItem = VaultServiceAPISystem.GetResourceString("SqlXmlSetHistoryFavoriteItem");

					//queryRequest.Users is an ArrayList of VaultUser.
					foreach(VaultUser user in hfv.QueryRequest.Users)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistoryUser.ToString(),
							user.UserID.ToString());
					}

					//queryRequest.Substrings is an ArrayList of strings.
					foreach(string path in hfv.QueryRequest.Substrings)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistorySubstring.ToString(),
							HttpUtility.HtmlEncode(path));
					}

					//queryRequest.Actions is an ArrayList of longs.
					foreach(long chgType in hfv.QueryRequest.Actions)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistoryChangeType.ToString(),
							chgType.ToString());
					}

					if(hfv.QueryRequest.IncludePastDays != 0)
					{
						strXML.AppendFormat(
							strSetHistoryFavoriteItem,
							VaultIntFilterType.VaultIntHistoryDays.ToString(),
							hfv.QueryRequest.IncludePastDays.ToString());
					}

					strXML.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));

					err = VaultSqlSystem.AddHistoryFavorite(sc, nUserID, hfv, strXML.ToString());
				}
				catch (VaultDbException e)
				{
					err = e.StatusCode;
				}
				finally 
				{
					sc.CloseConn();
				}
			};	
			return err;
		}

		//-----------------------------------------------------------------
		//-----------------end History request-------------------------------

		public static int GetRepositoryFolderDelta(
			int nUserID,
			int nRepID,
			string strItemPath,
			long nObjID,
			long nObjVersion,
			bool bWithCurrentName,
			out VaultFolderDelta vfTreeBranchDelta)
		{
			vfTreeBranchDelta = null;
			int err = VaultService.NoError;
			
			VaultSqlConn	sc;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				VaultRepository tr = null;
				if(VaultService.NoError == (err = VaultServiceAPI.CheckUserRepositoryAccess(sc, nRepID, nUserID, false)))
				{
					try 
					{
						VaultServiceAPISystem.GetCurrentTree(sc, nRepID, ref tr);
					}
					catch (VaultBuildTreeException ex) 
					{
						// Unlike BeginHistoryQuery, tree-building and database errors are turned
						// into status codes here instead of being rethrown.
						err = ex.StatusCode;
					}
					catch (VaultDbException ex)
					{
						err = ex.StatusCode;
					}
				}

				if(err == VaultService.NoError)
				{
					//-------------------------------------------
					strItemPath = VaultServiceSQLSystem.MakeCheckedPath(strItemPath);
					// Permissions are loaded once into vUSR and reused for the path check and for
					// the subfolder diff.
					VaultUserSecurityRights vUSR = new VaultUserSecurityRights(nUserID, true);
					err = vUSR.LoadPermissions(sc, tr);
					if(err == VaultService.NoError)
					{
						// Existence is checked before permission and the object ID match last, so
						// NameDoesntExist takes precedence over UserNotAuthorized, which takes
						// precedence over ItemNoLongerInTree.
						VaultFindFolderEntry ffe = tr.GetFFEObjectByPath(strItemPath);
						if(ffe == null)
						{
							//then the item doesn't exist anywhere.  Server error
							err = VaultService.NameDoesntExist;
						}
						else if(!CheckPermissions(tr, strItemPath, VaultUserPermissions.READ, vUSR))
						{
							err = VaultService.UserNotAuthorized;
						}
						else if(ffe.FSObject.ID != nObjID)
						{
							//client/server discrepancy -- item(s) deleted and/or replaced
							err = VaultService.ItemNoLongerInTree;
						}

					}

					//-------------------------------------------
					if(err == VaultService.NoError)
					{
						long objVerId = 0;
						try
						{
							// The object ID and version are resolved to an object-version ID,
							// which selects the folder structure loaded next.
							err = VaultSqlSCC.GetObjVerID(sc, nObjID, nObjVersion, ref objVerId);
						}
						catch(System.Exception)
						{
							err = VaultService.InvalidID; //pick an error code
						}

						if(err == VaultService.NoError)
						{
							VaultFolder baseFolder = null;
							try
							{
								// The folder structure for that object version is loaded into
								// baseFolder, with bWithCurrentName passed through unchanged.
								err = VaultSqlSCC.GetRepositoryTreeFolderStructure(
									sc, 
									tr.RepID, 
									tr.RevID,
									objVerId,
									VaultChangeType.DELETE, 
									false,
									bWithCurrentName,
									null, 
									ref baseFolder);
							}
							catch(VaultDbException e)
							{
								err = e.StatusCode;
							}
							catch(VaultDbTreeException e)
							{
								err = e.StatusCode;
							}

							if(err == VaultService.NoError)
							{
								// Only the final segment is trimmed and the trailing slash kept,
								// so "$/a/b" becomes "$/a/"; a path whose only slash is at index 0
								// is left as it is.
								int last = strItemPath.LastIndexOf('/');
								if(last > 0)
								{
									//strip off the last folder
									strItemPath = strItemPath.Substring(0, last + 1);
								}

								try
								{
									// When the repository has security disabled, vUSR is set to
									// null, so the diff receives no rights object.
									if(!tr.SecurityEnabled)
										vUSR = null;
									int unused = 0;
									vfTreeBranchDelta = VaultRepUtil.DiffSubFolders(
										vUSR,
										null,
										strItemPath,
										null,
										baseFolder,
										ref unused);
								}
								catch(System.Exception)
								{
									err = 1008;
								}
							}

						}
					}
				}
				sc.CloseConn();
			}
			return err;
		}

		/// <summary>
		/// Retrieves the user options.
		/// </summary>
		public static int GetUserOptions(int nUserID, int nCategoryID, ref VaultUserOptions vuoOptions)
		{
			// A failed open returns its own status; otherwise the SQL layer's status is returned.
			int	err = VaultService.NoError;

			VaultSqlConn	SC;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out SC))) 
			{
				err = VaultSqlSystem.GetUserOptions(SC, nUserID, nCategoryID, ref vuoOptions);
				SC.CloseConn();
			}

			return err;
		}
		
		/// <summary>
		/// Sets the e-mail notification criteria options.
		/// </summary>
		public static int SetUserEmailOptions(int nUserID, string emailAddress, bool includeDiffs)
		{
			int	err = VaultService.NoError;

			VaultSqlConn	sc;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				// The address and the diff flag are stored for the user in one SQL call between
				// open and close.
				err = VaultSqlSystem.SetUserEmailOptions(sc, nUserID, emailAddress, includeDiffs);
				sc.CloseConn();
			}

			return err;
		}

		/// <summary>
		/// Gets the e-mail notification criteria options.
		/// </summary>
		public static int GetUserEmailOptions(int nUserID, ref string emailAddress, ref bool includeDiffs)
		{
			int		err = VaultService.NoError;

			VaultSqlConn sc;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				// Both ref parameters are filled by the SQL layer; on a failed open they are left
				// as the caller passed them.
				err = VaultSqlSystem.GetUserEmailOptions(sc, nUserID, ref emailAddress, ref includeDiffs);
				sc.CloseConn();
			}

			return err;
		}
		
		/// <summary>
		/// Sets the user options.
		/// </summary>
		public static int SetUserOptions(int nUserID, int nCategoryID, string[] names, string[] values)
		{
			int	err = VaultService.NoError;

			VaultSqlConn	SC;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out SC))) 
			{
				// names and values are passed to the SQL layer as parallel arrays for one
				// category.
				err = VaultSqlSystem.SetUserOptions(SC, nUserID, nCategoryID, names, values);
				SC.CloseConn();
			}

			return err;
		}

		public static int SetUserOptionsAndNotificationCriteria(int nUserID, int nRepID, int nCategoryID, string[] names, string[] values, UpdateNotificationCriteriaOptions unco)
		{
			int	err = VaultService.NoError;

			//Set user options
			VaultSqlConn sc;
			// User options go to the main database on one connection, which is closed before a
			// second connection to the notification database is opened.
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				err = VaultSqlSystem.SetUserOptions(sc, nUserID, nCategoryID, names, values);
				sc.CloseConn();
			}

			//Set notification criteria options
			if(err == VaultService.NoError && unco != null)
			{
				//Get the notify DB connection
				if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.NOTIFY_DB_TYPE, out sc))) 
				{
					// The user and repository IDs from the parameters override whatever the client
					// put in the criteria object before it is saved.
					unco.UserID = nUserID;
					unco.SCCRepID = nRepID;

					//One-time configuration of notification criteria options to SQL and web path subscriptions.
					err = VaultSqlSystem.SaveNotificationCriteriaOptions(sc, unco);

					// The removal of deleted SCC watched paths needs to always happen, even if
					// the SCC repID wasn't supplied.  (That can happen if the user removes
					// paths that are for a repo they no longer have access to.)
					if (err == VaultService.NoError && unco.SCCWatchedPathsDeleted != null)
					{
						foreach(VaultWatcher watcher in unco.SCCWatchedPathsDeleted)
						{
							// Unsubscribing stops at the first failure, and that status also skips
							// the additions and WIT updates below.
							err = UnsubscribeWatcher(nUserID, watcher.ID, watcher.WatcherType);
							if (err != VaultService.NoError)
								break;
						}
					}

					if(err == VaultService.NoError)
					{
						// Additions, unlike deletions, need a positive repository ID because each
						// watcher is subscribed under nRepID.
						if (unco.SCCWatchedPathsAdded != null && unco.SCCRepID > 0)
						{
							foreach(VaultWatcher watcher in unco.SCCWatchedPathsAdded)
							{
								err = SubscribeWatcher(nRepID, nUserID, watcher.FullPath, watcher.WatcherType);
								if (err != VaultService.NoError)
									break;
							}
						}
					}

					//Update WIT project notification filters
					if(unco.WITProjectsSubscribedItemsUpdated)
					{
						// WIT project filters are updated only when the client flagged them as
						// changed and no earlier step failed; updating stops at the first failure.
						if(err == VaultService.NoError)
						{
							foreach(WITProjectNotification witFilter in unco.WITProjects)
							{
								err = VaultSqlSystem.UpdateWITProjectSubscription(sc, nUserID, witFilter);
								if(err != VaultService.NoError)
								{
									break;
								}
							}
						}
					}
					// The notification connection is closed after all steps, whatever their
					// status.
					sc.CloseConn();
				}
			}

			return err;
		}




		/// <summary>
		/// Updates the comment on a label
		/// </summary>
		public static int UpdateLabelComment(int nRepID, long nLabelID, int nUserID, string newComment)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				// Repository access is checked before the comment is changed; database errors
				// become their status codes.
				err = CheckUserRepositoryAccess(sc, nRepID, nUserID, false);
				if (err == VaultService.NoError)
				{
					try
					{
						err = VaultSqlSCC.UpdateLabelComment(sc, nRepID, nLabelID, nUserID, newComment);
					}
					catch (VaultDbException e)
					{
						err =e.StatusCode;
					}
				}
				sc.CloseConn();
			}
			return err;
		}

		/// <summary>
		/// Updates the comment for specified transation
		/// </summary>
		public static int UpdateTxComment(int nRepID, long nTxID, int nUserID, long nObjVerID, string newComment)
		{
			int err = VaultService.NoError;
			VaultSqlConn sc = null;
			if (VaultService.NoError == (err = VaultServiceAPISystem.GetOpenSqlConn(out sc))) 
			{
				err = CheckUserRepositoryAccess(sc, nRepID, nUserID, false);
				if (err == VaultService.NoError)
				{
					try
					{
						// nObjVerID is passed along with the transaction ID so the SQL update can
						// target a specific object version.
						err = VaultSqlSCC.UpdateTxComment(sc, nRepID, nTxID, nUserID, nObjVerID, newComment);
					}
					catch (VaultDbException e)
					{
						err =e.StatusCode;
					}
				}
				sc.CloseConn();
			}
			return err;
		}




	} //end class VaultServiceAPI
} //end namespace VaultServiceAPILib
