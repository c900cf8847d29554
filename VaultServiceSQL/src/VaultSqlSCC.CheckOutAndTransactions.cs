using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	/// <summary>
	/// Summary description for VaultSqlSCC.
	/// </summary>
	public partial class VaultSqlSCC : VaultSqlBase
	{
		#region VaultService Implementation

		/// <summary>
		/// Checks out the provided array of items into the local work area.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nUserID">UserID of user requesting the items.</param>
		/// <param name="nRepID">RepositoryID of the repository the items can be found in.</param>
		/// <param name="strHostname">Host name of the requesting client.</param>
		/// <param name="strXml">Xml document describing the items to check out.</param>
		/// <param name="strComment">Checkout comment.</param>
		/// <param name="strMiscInfo">Miscellaneous checkout information.</param>
		/// <param name="nCOListID">Output.  ID of the Checkout List used for this CheckOut.</param>
		/// <param name="hdResults">Outputs a hybriddictionary with the results.</param>
		/// <returns>0, for success, error code for failure</returns>
		public static int CheckOutItems(VaultSqlConn conn, int nUserID, int nRepID, string strHostname, string strXml, string strComment, string strMiscInfo, out int nCOListID, out HybridDictionary hdResults)
		{
			// hdResults is created before any check so callers always get a non-null dictionary,
			// even when conn is null and 1101 is returned.
			hdResults = new HybridDictionary();
			nCOListID = -1;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				errReturn = 1100;  //Error at the Database

				string methodName=null;
				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("LockItems") );
				// Checking out many items in one call can run long, so the connection's default
				// timeout is multiplied by ten; a default of 30 seconds becomes 300.
				sqlComm.CommandTimeout *= 10;

				//set up parameters
				SqlParameter commParam = new SqlParameter( conn.GetDbResource("UserIDParam"), SqlDbType.Int );
				commParam.Value = nUserID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("HostnameParam"), SqlDbType.NVarChar, 256 );
				commParam.Value = strHostname;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("XmlParam"), SqlDbType.NText );
				commParam.Value = strXml;
				sqlComm.Parameters.Add(commParam);

				// The comment parameter is only added when there is text, so an empty or null
				// comment leaves the procedure to use its own default.
				if( strComment != null && strComment.Length > 0 )
				{
					commParam = new SqlParameter( conn.GetDbResource("CommentParam"), SqlDbType.NVarChar, 512 );
					commParam.Value = strComment;
					sqlComm.Parameters.Add(commParam);
				}

				// The same rule as the comment applies here: no parameter is sent for a null or
				// empty value.
				if( strMiscInfo != null && strMiscInfo.Length > 0 )
				{
					commParam = new SqlParameter( conn.GetDbResource("MiscInfoParam"), SqlDbType.NVarChar, 768 );
					commParam.Value = strMiscInfo;
					sqlComm.Parameters.Add(commParam);
				}

				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				SqlParameter coListIDParam = new SqlParameter( conn.GetDbResource("RetCoListID"), SqlDbType.Int);
				coListIDParam.Direction = ParameterDirection.Output;
				sqlComm.Parameters.Add(coListIDParam);

				SqlDataReader sqlDr = null; //initial
				try
				{
					int nEntID = 0;

					sqlDr = sqlComm.ExecuteReader();
					while(sqlDr.Read())
					{
						// Each row holds the entry ID in column 0 and the procedure's raw status
						// in column 1; the raw status is changed to a service error code before it
						// is stored.
						nEntID = sqlDr.GetInt32(0);
						errReturn = sqlDr.GetInt32(1);
						switch( errReturn ) //map the SQL error code to the remote method
						{
							case 0:
								errReturn = 0;
								break;
							// Raw codes 1 and 3 both become 1203; any raw code not listed becomes
							// the general database error 1100.
							case 1:  //expected item does not exist
							case 3:
								errReturn = 1203;
								break;
							case 6:  //item found is not from desired repID
								errReturn = 1205;
								break;
							case 8:
								errReturn = 1592;
								break;
							case 10:
								errReturn = 1591;
								break;
							case 11:
								errReturn = 1600;
								break;
							default:
								errReturn = 1100;
								break;
						}
						//hdResults contains a map of [EntID] to [error code from mapping]. 
						hdResults[nEntID] = errReturn;
					}

					// Reaching here only means the reader finished without throwing; per-item
					// codes stay in hdResults and the overall result comes from the procedure's
					// return value below.
					errReturn = 0;
				}
				catch ( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					errReturn = 1103;
					throw new VaultDbException(errReturn);
				}
				finally
				{
					if( sqlDr != null && !sqlDr.IsClosed)
					{
						sqlDr.Close();
					}
				}

				// The else branch cannot be reached on the normal path, because errReturn is
				// forced to 0 above and the catch block rethrows.
				if( errReturn == 0 ) //in success, set return to SProc's return
				{
					try
					{
						// The output parameter may come back as DBNull, and the cast then throws;
						// the empty catch keeps nCOListID at -1 in that case.
						nCOListID = (int)coListIDParam.Value;
					}
					catch
					{
						//retains default list of -1 if we can't get the value. 
					}
					// Return and output parameter values are only filled in after the reader is
					// closed, which is why they are read after the finally block rather than
					// inside the loop.
					errReturn = (int)erv.Value;
				}
				else
				{
					// Partial per-item results are dropped so that a failed call never returns a
					// half-filled map.
					if(hdResults.Count>0)
					{
						hdResults.Clear();
					}
					errReturn = 1103; //error at the Dataccess Layer
				}

				if( methodName != null )
				{
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
				}
			}

			return errReturn;
		}

		/// <summary>
		/// Gets the information for a file found at the objectver id.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nUserID">UserID of user requesting the file information</param>
		/// <param name="nRepID">RepositoryID of the user requesting the information</param>
		/// <param name="nObjVerID">ObjectVerID to retrieve the file information for.</param>
		/// <param name="vf">Output.  VaultFile corresponding to the file information.</param>
		/// <returns>0 for sucess, error code for failure.</returns>
		public static int GetFileInfo(VaultSqlConn conn, int nUserID, int nRepID, long nObjVerID, ref VaultFile vf)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				errReturn = 1100;  //Error at the Database

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("GetFileInfo") );

				//set up parameters

				SqlParameter commParam = new SqlParameter( conn.GetDbResource("UserIDParam"), SqlDbType.Int );
				commParam.Value = nUserID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt );
				commParam.Value = nObjVerID;
				sqlComm.Parameters.Add(commParam);
				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);
				SqlDataReader sqlDr = null; //initial
				
				try
				{
					// Only the first row of the first result set is read, so any extra rows the
					// procedure returns are ignored.
					sqlDr = sqlComm.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
				}
				catch ( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					errReturn = 1104;
					if( sqlDr != null && !sqlDr.IsClosed)
					{
						sqlDr.Close();
					}
					throw new VaultDbException(errReturn);
				}
			
				// The code is primed with 1104 so that a reader that throws during reading leaves
				// a read failure as the result.
				errReturn = 1104;
				if( sqlDr != null )
				{
					try
					{
						if(sqlDr.Read())
						{
							// Column 8 is a bit-flag field: bit 2 means the row is a file, bit 4
							// means branched, bit 8 means snapshot. For example, flags 6 give a
							// branched file that is not a snapshot.
							short nFlags = sqlDr.GetInt16(8);
							// When the row is not a file, vf is left untouched, and the result can
							// still be 0 if the procedure returned 0.
							if( (nFlags & 2) == 2)
							{
								vf = new VaultFile();
								vf.ObjVerID = nObjVerID;
								vf.ID =	sqlDr.GetInt64(0);
								vf.Version = sqlDr.GetInt64(1);
								// Stored dates are UTC and are converted to local time before
								// being wrapped as local VaultDateTime values.
								vf.ModifiedDate = new VaultDateTime(sqlDr.GetDateTime(2).ToLocalTime(), VaultDateTime.LocalKind);
								vf.TxDate = new VaultDateTime(sqlDr.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind);
								vf.Name = sqlDr.GetString(4);
								vf.FileLength = sqlDr.GetInt64(5);
								// The CRC is kept as a signed int in the database and
								// reinterpreted as uint, so a stored -1 becomes 4294967295.
								vf.FileCRC = (uint)sqlDr.GetInt32(6);
								vf.FileDeltaLength = sqlDr.GetInt64(7);
								vf.Mergeable = (int)sqlDr.GetInt16(9);
								// An EOL value of 0 or below in the database means unset, and the
								// default of 1 is used instead.
								vf.EOL = 1;
								if( sqlDr.GetInt16(10) > 0 )
								{
									vf.EOL = (int)sqlDr.GetInt16(10);
								}
								vf.DeltaFileInfoIDLength = sqlDr.GetInt64(11);

								vf.Branched = ( nFlags & 4) == 4;
								vf.Snapshot = ( nFlags & 8) == 8;
							}
						}

						// The reader must be closed before erv is read, because ADO.NET only fills
						// return values once the reader is closed.
						if( !sqlDr.IsClosed )
						{
							sqlDr.Close();
						}

						// Any nonzero procedure return is reported as 1102, whether or not a row
						// was read.
						errReturn = ( (int)erv.Value == 0 ) ? 0 : 1102;

					}
					catch
					{
						errReturn = 1104;
					}
					finally
					{
						// The reader may already be closed above; the IsClosed check prevents a
						// second close.
						if( !sqlDr.IsClosed )
						{
							sqlDr.Close();
						}
					}
				}
			}

			// This logging sits outside the null-conn block, but methodName stays null when conn
			// is null, so conn is never used then.
			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}


		/// <summary>
		/// Gets the object verion object ver id of the latest item for an objectid.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nUserID">UserID of user requesting the object version.</param>
		/// <param name="nRepID">RepositoryID for the repository that contains the object.</param>
		/// <param name="nObjID">ObjectID for which object we want to get the latest version.</param>
		/// <param name="nObjVerID">Out parameter.  The current objectverid for the latest version of the object.</param>
		/// <returns>0 for success, error code for failure</returns>
		public static int GetCurrentObjVerID(VaultSqlConn conn, int nUserID, int nRepID, long nObjID, ref long nObjVerID)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				errReturn = 1100;  //Error at the Database

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("GetCurrentObjVerID") );

				//set up parameters

				SqlParameter commParam = new SqlParameter( conn.GetDbResource("UserIDParam"), SqlDbType.Int );
				commParam.Value = nUserID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt );
				commParam.Value = nObjID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt );
				commParam.Direction = ParameterDirection.Output;
				sqlComm.Parameters.Add(commParam);
				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
					// nObjVerID is only written when the procedure returns 0; otherwise the
					// caller's value stays and 1100 is returned.
					if( (int)erv.Value == 0 )
					{
						nObjVerID = (long)commParam.Value;
						errReturn = 0;
					}
				}
				catch( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					// The exception carries the primed code 1100 here, because errReturn has not
					// been changed yet.
					throw new VaultDbException(errReturn);
				}
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}

		/// <summary>
		/// Opens a transaction for the given repository.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nUserID">UserID of user requesting the items.</param>
		/// <param name="nRepID">RepositoryID of the repository the items can be found in.</param>
		/// <param name="strComment">Transaction comment.</param>
		/// <param name="bUseProvidedDate">Use the datetime value passed in through the out parameter.</param>
		/// <param name="nTxID">Out variable.  Transaction id of the transaction.</param>
		/// <param name="dtTxBegin">In/Out parameter, transaction date.  Actual date is passed out if date set in the in parameter is not used.</param>
		/// <returns>0 for success, error code for failure</returns>
		public static int OpenSCCTransaction(VaultSqlConn conn, int nUserID, int nRepID, string strComment, bool bUseProvidedDate, ref long nTxID, ref VaultDateTime dtTxBegin)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				// Transaction calls use their own database error codes: 1302 for open, 1306 for
				// close and 1303 for detail.
				errReturn = 1302;  //Error at the Database

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("OpenTransaction") );

				//set up parameters

				SqlParameter commParam = new SqlParameter( conn.GetDbResource("UserIDParam"), SqlDbType.Int );
				commParam.Value = nUserID;
				sqlComm.Parameters.Add(commParam);

				commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);

				if( strComment != null && strComment.Length > 0 )
				{
					commParam = new SqlParameter( conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 2304 );
					// The comment is cut to the parameter size of 2304 characters so that an
					// over-long comment never causes a truncation error; a 3000-character comment
					// sends only its first 2304.
					commParam.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					sqlComm.Parameters.Add(commParam);
				}

				SqlParameter txIDParam = new SqlParameter( conn.GetDbResource("TxIDParam"), SqlDbType.BigInt );
				txIDParam.Direction = ParameterDirection.Output;
				sqlComm.Parameters.Add(txIDParam);

				// This parameter is both input and output: DBNull lets the procedure choose the
				// begin time, while a provided date is sent as UTC.
				commParam = new SqlParameter( conn.GetDbResource("TxBeginParam"), SqlDbType.DateTime );
				if( bUseProvidedDate == false )
				{
					commParam.Value = DBNull.Value;
				}
				else
				{
					commParam.Value = dtTxBegin.ToUniversalDateTime();
				}
				commParam.Direction = ParameterDirection.InputOutput;
				sqlComm.Parameters.Add(commParam);

				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
					if( (int)erv.Value == 0 )
					{
						// nTxID and dtTxBegin are only updated on a zero return; on failure they
						// keep the values the caller passed in.
						nTxID = (long)txIDParam.Value;
						// The procedure's stored time is UTC and is converted back to local time
						// on the way out, so dtTxBegin always holds the actual stored date on
						// success.
						dtTxBegin = new VaultDateTime(((DateTime)commParam.Value).ToLocalTime(), VaultDateTime.LocalKind);
						errReturn = 0;
					}
				}
				catch( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					throw new VaultDbException(errReturn);
				}
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}

		/// <summary>
		/// Close transaction, commit any non-committed transaction details.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nUserID">UserID of user requesting the items.</param>
		/// <param name="nRepID">RepositoryID of the repository the txID corresponds for.</param>
		/// <param name="nTxID">TxID to close.</param>
		/// <returns>0 for success, error code for failure</returns>
		public static int CloseSCCTransaction(VaultSqlConn conn, int nUserID, int nRepID, long nTxID)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				errReturn = 1306;  //Error at the Database

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("CloseTransaction") );

				//set up parameters

				SqlParameter commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);

				commParam = new SqlParameter( conn.GetDbResource("TxIDParam"), SqlDbType.BigInt );
				commParam.Value = nTxID;
				sqlComm.Parameters.Add(commParam);

				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
					if( (int)erv.Value == 0 )
					{
						errReturn = 0;
					}
				}
				catch ( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					throw new VaultDbException(errReturn);
				}
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}

		/// <summary>
		/// Create a transaction detail for the provided transaction.  The transaction type defines how the next
		/// two objectverid's are interpreted.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nTxID">The ID of the current transaction.</param>
		/// <param name="nTxItem">The transaction item id for this item.</param>
		/// <param name="strItemPath">Full UFPN path relative to project root.</param>
		/// <param name="nTxType">The transaction type.</param>
		/// <param name="nItemObjVerID">The item objverid.</param>
		/// <param name="nOtherObjVerID">Other object version.</param>
		/// <param name="strComment">Transaction comment.</param>
		/// <returns>0 for success, error code for failure.</returns>
		public static int CreateTransactionDetail(VaultSqlConn conn, long nTxID, int nTxItem, String strItemPath, byte nTxType, long nItemObjVerID, long nOtherObjVerID, string strComment)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				errReturn = 1303;  //Error at the Database

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("CreateTransactionDetail") );

				//set up parameters

				SqlParameter commParam = new SqlParameter( conn.GetDbResource("TxIDParam"), SqlDbType.BigInt );
				commParam.Value = nTxID;
				sqlComm.Parameters.Add(commParam);

				commParam = new SqlParameter( conn.GetDbResource("TxItemParam"), SqlDbType.Int );
				commParam.Value = nTxItem;
				sqlComm.Parameters.Add(commParam);

				// Item paths longer than 1024 characters are not cut here, unlike the comment.
				commParam = new SqlParameter( conn.GetDbResource("ItemPathParam"), SqlDbType.NVarChar, 1024 ); //defined for 1024 qualified name parts.
				commParam.Value = strItemPath;
				sqlComm.Parameters.Add(commParam);

				commParam = new SqlParameter( conn.GetDbResource("TxTypeParam"), SqlDbType.TinyInt );
				commParam.Value = nTxType;
				sqlComm.Parameters.Add(commParam);

				commParam = new SqlParameter( conn.GetDbResource("ItemObjVerIDParam"), SqlDbType.BigInt );
				// -1 is the marker for no object version and is sent as SQL NULL; any other value,
				// including 0, is sent as it is.
				if( nItemObjVerID != -1 )
				{
					commParam.Value = nItemObjVerID;
				}
				else
				{
					commParam.Value = DBNull.Value;
				}
				sqlComm.Parameters.Add(commParam);

				commParam = new SqlParameter( conn.GetDbResource("OtherObjVerIDParam"), SqlDbType.BigInt );
				if( nOtherObjVerID != -1 )
				{
					commParam.Value = nOtherObjVerID;
				}
				else
				{
					commParam.Value = DBNull.Value;
				}
				sqlComm.Parameters.Add(commParam);
				
				if( strComment != null && strComment.Length > 0 )
				{
					commParam = new SqlParameter( conn.GetDbResource("TxCommentParam"), SqlDbType.NVarChar, 2304 );
					commParam.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					sqlComm.Parameters.Add(commParam);
				}

				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
					if( (int)erv.Value == 0 )
					{
						errReturn = 0;
					}
				}
				catch( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					throw new VaultDbException(errReturn);
				}
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn; 
		}


		/// <summary>
		/// Creates a list of bubble folders from the folder reference list
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nRepID">RepID for the repository that the referenced folders exist in.</param>
		/// <param name="nTxID">TxID for the transaction that this set of bubbles will be for.</param>
		/// <param name="strXml">XML document containing the list of bubble folders to create.</param>
		/// <param name="hdBubbles">An output parameters.  Returns a mapping from ref id to [nfolderid, nitemid, nobjectid, dticks]</param>
		/// <returns>0 for success, error code for failure.</returns>
		public static int CreateBubbleFolders(VaultSqlConn conn, int nRepID, long nTxID, string strXml, out HybridDictionary hdBubbles)
		{
			hdBubbles = null;
			string methodName=null;
			int errReturn = 1101; //prime with error
			if( conn != null )
			{
				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}
				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("BubbleFolders") );
				// The timeout is effectively unlimited because bubbling large folder trees can run
				// far past any fixed limit; the value stays just below int.MaxValue.
				sqlComm.CommandTimeout = 2147483547;
				//set up parameters
				SqlParameter commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("TxIDParam"), SqlDbType.BigInt );
				commParam.Value = nTxID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("XmlParam"), SqlDbType.NText );
				commParam.Value = strXml;
				sqlComm.Parameters.Add(commParam);
				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				SqlDataReader sqlDr = null; //initial
				try
				{
					long nRowID=0, nFolderID=0, nItemID=0, nObjectID=0;
					VaultDateTime dtLocalDate;
					hdBubbles = new HybridDictionary();

					// SequentialAccess requires the columns to be read in increasing order, so the
					// reads below must keep the order 0 through 4.
					sqlDr = sqlComm.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					while(sqlDr.Read())
					{
						nRowID = sqlDr.GetInt64(0);
						nFolderID = sqlDr.GetInt64(1);
						nItemID = sqlDr.GetInt64(2);
						nObjectID = sqlDr.GetInt64(3);
						dtLocalDate = new VaultDateTime(sqlDr.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind);
						// Each entry maps a row ID to [folderID, itemID, objectID, local date
						// ticks]; the date is passed as ticks so that every value fits in the long
						// array.
						hdBubbles[nRowID] = new long[]{nFolderID, nItemID, nObjectID, dtLocalDate.Ticks};
					}
				}
				catch ( Exception sqlEx)
				{
					// errReturn is still 1101 at this point, so the thrown exception carries 1101
					// rather than a database code.
					conn.LogException( sqlEx );
					throw new VaultDbException(errReturn);
				}
				finally
				{
					if( sqlDr != null && !sqlDr.IsClosed)
					{
						sqlDr.Close();
					}
				}
				// The return value is read only after the finally block has closed the reader,
				// because it is not available before that.
				errReturn = ( (int)erv.Value == 0 ) ? 0 : 1103;
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}


		/// <summary>
		/// Saves the deltas identified in the xml document to the database.
		/// </summary>
		/// <param name="conn">Data base representation</param>
		/// <param name="strXml">Xml document with lists of items to save deltas for.</param>
		/// <returns></returns>
		public static int SaveFoldersEntryDeltas(VaultSqlConn conn, string strXml)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error
			if( conn != null )
			{

				errReturn = 1103;

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("SaveFolderEntryDeltas") );
				// The delta save can be arbitrarily large and uses the same almost unlimited
				// timeout as the other tree operations.
				sqlComm.CommandTimeout = 2147483547;
				//set up parameters
				SqlParameter commParam = new SqlParameter( conn.GetDbResource("XmlParam"), SqlDbType.NText );
				commParam.Value = strXml;
				sqlComm.Parameters.Add(commParam);
				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
                    // Any nonzero procedure return leaves the primed 1103.
                    if ((int)erv.Value == 0)
                    {
                        errReturn = 0;
                    }
				}
                catch (Exception sqlEx)
                {
                    conn.LogException(sqlEx);
                    throw new VaultDbException(errReturn);
                }
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}

		/// <summary>
		/// Saves the current list of ObjVerIDs for the given repository.
		/// </summary>
		/// <param name="conn">Data base representation</param>
		/// <param name="nRepID"></param>
		/// <param name="nTxID"></param>
		/// <param name="nLastTxID"></param>
		/// <param name="strXml"></param>
		/// <returns></returns>
		public static int SaveCurrentTreeFolders(VaultSqlConn conn, int nRepID, long nTxID, long nLastTxID, bool bSaveAsDelta, string strXml)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error
			if( conn != null )
			{
				errReturn = 1103;

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("SaveCurrentTreeFolders") );
				sqlComm.CommandTimeout = 2147483547;
				//set up parameters
				SqlParameter commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("TxIDParam"), SqlDbType.BigInt );
				commParam.Value = nTxID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("LastTxIDParam"), SqlDbType.BigInt );
				commParam.Value = nLastTxID;
				sqlComm.Parameters.Add(commParam);
				// bSaveAsDelta is sent as a SQL bit flag that chooses between a delta save and a
				// full snapshot save.
				commParam = new SqlParameter( conn.GetDbResource("SaveAsDeltaParam"), SqlDbType.Bit);
				commParam.Value = bSaveAsDelta;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("XmlParam"), SqlDbType.NText );
				commParam.Value = strXml;
				sqlComm.Parameters.Add(commParam);
				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
					if( (int)erv.Value == 0 )
					{
						errReturn = 0;
					}
				}
				catch ( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					throw new VaultDbException(errReturn);
				}
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}


		/// <summary>
		/// Determine if a file is safe to update, that is if the user has the exact and most current object.  
		/// If the object id exist then the user has the object, and he can obtain the latest object specified by 
		/// objver id.  If the objver id matches what the client provided then the client has the most current revision.  
		/// If it does not match, then the user is attempting to get an out of date object.  Return an error.
		/// </summary>
		/// <param name="conn">Database Connection class</param>
		/// <param name="nUserID">UserID of user requesting the items.</param>
        /// <param name="nRepID">RepositoryID of the repository that the current item is checked out into</param>
		/// <param name="strHostname">Host name of the requesting client.</param>
		/// <param name="nObjID">Object ID of the object to check.</param>
		/// <param name="nOldObjVerID">The objver id to check against for the latest version.</param>
		/// <param name="nObjVersion">out - latest version value</param>
		/// <param name="bSafeToUpdate">out - True if it is OK to update the file.</param>
		/// <returns>0 for ok, error value if error</returns>
        public static int SafeToUpdateFile(VaultSqlConn conn, int nUserID, int nRepID, string strHostname, long nObjID, long nOldObjVerID, ref long nObjVersion, ref bool bSafeToUpdate)
		{
			string methodName=null;
			int errReturn = 1101; //prime with error

			if( conn != null )
			{
				errReturn = 1100;  //Error at the Database

				if( conn.GetLogLevel() == (int)VaultSqlConn.LoggingLevel.XmlRequest )
				{
					methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} started.", methodName));
				}

				//set up command
				SqlCommand sqlComm = conn.CreateSqlStoredProc( conn.GetDbResource("SafeToUpdateFile") );

				//set up parameters

				SqlParameter commParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int );
				commParam.Value = nRepID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("UserIDParam"), SqlDbType.Int );
				commParam.Value = nUserID;
				sqlComm.Parameters.Add(commParam);
                commParam = new SqlParameter(conn.GetDbResource("HostnameParam"), SqlDbType.NVarChar, 256);
                // Long host names are cut to the 256-character parameter size; a null strHostname
                // throws here, before any database call.
                commParam.Value = (strHostname.Length <= 256) ? strHostname : strHostname.Substring(0, 256);
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt );
				commParam.Value = nObjID;
				sqlComm.Parameters.Add(commParam);
				commParam = new SqlParameter( conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt );
				commParam.Value = nOldObjVerID;
				sqlComm.Parameters.Add(commParam);
				SqlParameter objVersionParam = new SqlParameter( conn.GetDbResource("ObjVersionParam"), SqlDbType.BigInt );
				objVersionParam.Direction = ParameterDirection.Output;
				sqlComm.Parameters.Add(objVersionParam);
				commParam = new SqlParameter( conn.GetDbResource("SafeToUpdateParam"), SqlDbType.Bit );
				commParam.Direction = ParameterDirection.Output;
				sqlComm.Parameters.Add(commParam);
				SqlParameter erv = new SqlParameter( conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				erv.Direction = ParameterDirection.ReturnValue;
				sqlComm.Parameters.Add(erv);

				try
				{
					sqlComm.ExecuteNonQuery();
					// The version output is read before the return code is checked; a DBNull
					// version (left by the error paths) keeps the caller's value.
					if( !(objVersionParam.Value is DBNull) )
						nObjVersion = (long)objVersionParam.Value;
					// Return codes that are not listed leave errReturn at 1100 and bSafeToUpdate
					// unchanged.
					switch( (int)erv.Value )
					{
						case 0:
							errReturn = 0;
							// bSafeToUpdate is only set on a zero return; on every error code the
							// caller's value is kept.
							bSafeToUpdate = (bool)commParam.Value;
							break;
						case 1:		//no such object exists
						case 5:		//item has no current version
							errReturn = 1102;
							break;
						case 2:		//another user has the file locked
							errReturn = 1204;
							break;
						case 3:		//history only, therefore, not safe to update
							errReturn = 1107;
							break;
						// Code 4 means the item sits in another user's branch repository, and is
						// reported as 1602.
						case 4:		//another users curried branch repository contains the item.
							errReturn = 1602;
							break;
					}
				}
				catch( Exception sqlEx)
				{
					conn.LogException( sqlEx );
					throw new VaultDbException(errReturn);
				}
			}

			if( methodName != null )
			{
				conn.LogMessage(VaultLogEntryType.Debug, String.Format("DB: {0} finished.", methodName));
			}

			return errReturn;
		}
		#endregion
	}
}
