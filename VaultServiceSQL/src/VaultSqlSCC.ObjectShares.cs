/*
 * Wraps SQL Server stored procedures for security timestamps, folder path and security refreshes,
 * extended properties, origin transactions, virtual properties, share hints and path-change data,
 * as static methods of a partial class. Each public method binds typed parameters to a procedure
 * whose name and parameter names come from the connection's GetDbResource, then turns the scalar,
 * status or reader rows into its return code and ref or out values. Most methods start from
 * ERROR_CONNECT, which is what they return when given no connection, and move the code forward as
 * stages succeed. Failures are logged through the connection and then either thrown as
 * VaultDbException or returned as a code, which differs from method to method. At debug log level
 * each method logs a start and a finish message, and the two public branch-ID methods differ only
 * in the procedure name they pass to one private helper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace VaultServiceSQL
{
	public partial class VaultSqlSCC : VaultSqlBase
	{
		/// <summary>
		/// Retrieves the timestamp of the last change to security (=tree structure) for this user.
		/// </summary>
		/// <param name="dtLastChange">Timestamp, converted to local time.</param>
		public static int GetLastTreeSecurityChange(
			VaultSqlConn conn,
			int nRepID,
			int nUserID,
			ref VaultLib.VaultDateTime dtLastChange)
		{
			string sPerfMethodName = null;
			// The code starts at ERROR_CONNECT and becomes ERROR_DB_ACCESS once a connection
			// exists, so the exception thrown from the catch block below carries ERROR_DB_ACCESS
			// rather than a read-specific code.
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_ACCESS;
				// The method name is captured only at debug level; a non-null sPerfMethodName at
				// the end is the signal that the matching finish message must be written.
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				// Procedure and parameter names are looked up as resources rather than written as
				// literals, so renaming one on the database side means changing the resource
				// entry.
				SqlCommand cmdLastLog = conn.CreateSqlStoredProc(conn.GetDbResource("GetLastTreeSecurityChange"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdLastLog.Parameters.Add(paramRepID);
				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = nUserID;
				cmdLastLog.Parameters.Add(paramUserID);
				SqlParameter paramRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				paramRet.Direction = ParameterDirection.ReturnValue;
				cmdLastLog.Parameters.Add(paramRet);

				try {
					// ExecuteScalar yields the first column of the first row; with no row or a SQL
					// NULL the ref argument keeps whatever the caller passed in, and the method
					// still reports NOERROR.
					object res = cmdLastLog.ExecuteScalar();
					if(res != null && res != System.DBNull.Value) {
						// ToLocalTime treats a DateTime of Unspecified kind, as read from SQL, as
						// UTC, so the stored value is read as UTC and converted to local time.
						dtLastChange = new VaultLib.VaultDateTime(((System.DateTime)res).ToLocalTime(), VaultLib.VaultDateTime.LocalKind);
					}
					nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				}
				catch(System.Exception e) {
					conn.LogException(e);
					throw new VaultLib.VaultDbException((int)nErrVal);
				}
			}
			// Only reached with a logged start message when a connection existed, since
			// sPerfMethodName is set inside the conn check, so conn is not null whenever this
			// logs.
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Refreshes cached effective path names, if needed.
		/// </summary>
		public static int UpdateChangedFolderPath(
			VaultSqlConn conn,
			int nRepID,
			long nTxID,
			string strXml)
		{
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				// Unlike the getter above, the code is NOERROR before the call; failures below are
				// thrown, so a returned value other than NOERROR only comes from a null
				// connection.
				nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdChangedFolderPath = conn.CreateSqlStoredProc(conn.GetDbResource("ChangedFolderPath"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdChangedFolderPath.Parameters.Add(paramRepID);
				SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramTxID.Value = nTxID;
				cmdChangedFolderPath.Parameters.Add(paramTxID);

				// Both the resource text and the input are lower-cased, so the comparison ignores
				// letter case; input that is null, empty or equal to this empty-XML marker skips
				// the procedure entirely and returns NOERROR without touching the database.
				string strEmptyXml = conn.GetDbResource("EmptyXml").ToLower();
				
				if(strXml != null && strXml.Length > 0 && !strXml.ToLower().Equals(strEmptyXml)) {
					SqlParameter paramXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
					paramXml.Value = strXml;
					cmdChangedFolderPath.Parameters.Add(paramXml);
  				
					SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
					paramErrValReturn.Direction = ParameterDirection.ReturnValue;
					cmdChangedFolderPath.Parameters.Add(paramErrValReturn);

					try {
						// An execution failure is logged and rethrown as ERROR_DB_WRITE without
						// the original exception attached.
						cmdChangedFolderPath.ExecuteNonQuery();
					}
					catch(System.Exception e) {
						conn.LogException(e);
						throw new VaultLib.VaultDbException((int)VaultLib.VaultErrorCodes.ERROR_DB_WRITE);
					}
					// A procedure that runs but returns a non-zero status is also thrown as a
					// write failure, so callers see one exception type for both cases.
					if((int)paramErrValReturn.Value != (int)VaultLib.VaultErrorCodes.NOERROR) {
						throw new VaultLib.VaultDbException((int)VaultLib.VaultErrorCodes.ERROR_DB_WRITE);
					}
				}
				else {
					nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Gets the extended properties of this file version from a
		/// connected file data system as name/value pairs.
		/// </summary>
		public static int GetExtObjectProperties(VaultSqlConn conn,
			long nObjVerID,
			ref VaultLib.VaultNameValueCollection nvc)
		{
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdExtProperties = conn.CreateSqlStoredProc(conn.GetDbResource("GetExtObjectVersionProperties"));
				SqlParameter paramObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
				paramObjVerID.Value = nObjVerID;
				cmdExtProperties.Parameters.Add(paramObjVerID);

				SqlDataReader sr = null;

				try {
					// If opening the reader fails, sr is still null in the catch, so only the log
					// entry and the thrown ERROR_DB_READ take effect.
					sr = cmdExtProperties.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch(System.Exception e) {
					conn.LogException(e);
					nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
					if(sr != null && !sr.IsClosed)
						sr.Close();
					throw new VaultLib.VaultDbException(nErrVal);
				}
				// Set to ERROR_DB_READ before reading so any failure inside the loop leaves that
				// code as the result; the reading catch logs but does not rethrow.
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				if(sr != null) {
					try {
						// The ref collection is replaced with a new one even when the caller
						// passed an existing collection, so earlier entries are dropped.
						nvc = new VaultLib.VaultNameValueCollection();
						while(sr.Read()) {
							// Column 0 is the name and column 1 the value; a SQL NULL value
							// becomes an empty string, while the name is read with GetString and
							// so must not be NULL.
							string strVal = sr.IsDBNull(1) ? string.Empty : sr.GetString(1);
							nvc[sr.GetString(0)] = strVal;
						}
						nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
					}
					catch(System.Exception e) {
						conn.LogException(e);
					}
					finally {
						if(!sr.IsClosed) {
							sr.Close();
						}
					}
					// An empty result is handed back as a null collection with NOERROR; if reading
					// failed part way, the rows read so far stay in nvc and ERROR_DB_READ is
					// returned.
					if(nvc.Count == 0) {
						nvc = null;
					}
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Returns the current checkout list ID and the time of the last security change.
		/// </summary>
		public static int GetCurrentCheckoutInfo(VaultSqlConn conn, int nRepID, int nUserID, out long nCurrentCheckoutListID, out VaultLib.VaultDateTime dtLastSecurityChange)
		{
			// The out values get defaults first so they are defined on every path, including a
			// null connection or a failed query.
			dtLastSecurityChange = VaultLib.VaultDate.EmptyDate();
			nCurrentCheckoutListID = 0;
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdCurrentCheckoutInfo = conn.CreateSqlStoredProc(conn.GetDbResource("GetCurrentCheckoutInfo"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdCurrentCheckoutInfo.Parameters.Add(paramRepID);
				SqlParameter paramUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
				paramUserID.Value = nUserID;
				cmdCurrentCheckoutInfo.Parameters.Add(paramUserID);

				SqlDataReader sr = null;
				try {
					// SingleRow asks for at most one row; only that row's first two columns are
					// used.
					sr = cmdCurrentCheckoutInfo.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
					if(sr.Read()) {
						// Column 0 is a bigint list ID and column 1 a datetime; NULLs map to 0 and
						// the empty date, and with no row at all both defaults stay and the result
						// is still NOERROR.
						nCurrentCheckoutListID = sr.IsDBNull(0) ? 0 : sr.GetInt64(0);
						dtLastSecurityChange = sr.IsDBNull(1) ? VaultLib.VaultDate.EmptyDate() : new VaultLib.VaultDateTime(sr.GetDateTime(1).ToLocalTime(), VaultLib.VaultDateTime.LocalKind);
					}
					nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				}
				catch(System.Exception e) {
					conn.LogException(e);
					// Errors here are returned, not thrown, so callers must check the code; if
					// reading column 1 fails, the list ID from column 0 has already been assigned.
					nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				}
				finally {
					if(sr != null && !sr.IsClosed) {
						sr.Close();
					}
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Refreshes cached security assignments, if needed.
		/// </summary>
		public static int RefreshSecurityAssignments(
			VaultSqlConn conn,
			int nRepID,
			long nTxID,
			long nLastTxID)
		{
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdRefreshSecurityAssignments = conn.CreateSqlStoredProc(conn.GetDbResource("RefreshSecurityAssignments"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdRefreshSecurityAssignments.Parameters.Add(paramRepID);
				SqlParameter paramTxID = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				paramTxID.Value = nTxID;
				cmdRefreshSecurityAssignments.Parameters.Add(paramTxID);
				// Both the current transaction ID and the last one are passed; the procedure
				// itself decides whether a refresh is needed.
				SqlParameter paramLastTxID = new SqlParameter(conn.GetDbResource("LastTxIDParam"), SqlDbType.BigInt);
				paramLastTxID.Value = nLastTxID;
				cmdRefreshSecurityAssignments.Parameters.Add(paramLastTxID);
				SqlParameter paramErrValReturn = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				paramErrValReturn.Direction = ParameterDirection.ReturnValue;
				cmdRefreshSecurityAssignments.Parameters.Add(paramErrValReturn);

				try {
					cmdRefreshSecurityAssignments.ExecuteNonQuery();
					// Any non-zero status from the procedure becomes ERROR_SECURITY_REFRESH, so
					// the procedure's own code is not passed on to the caller.
					nErrVal = ((int)paramErrValReturn.Value == (int)VaultLib.VaultErrorCodes.NOERROR) ? (int)VaultLib.VaultErrorCodes.NOERROR : (int)VaultLib.VaultErrorCodes.ERROR_SECURITY_REFRESH;
				}
				catch(System.Exception e) {
					conn.LogException(e);
					// Failures here are returned rather than thrown, unlike
					// UpdateChangedFolderPath, which throws on a bad status.
					nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_SECURITY_REFRESH;
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Determine latest transaction that has an effect on a group of records.
		/// </summary>
		/// <param name="conn">Connection object.</param>
		/// <param name="nObjVerIDs">Array containing the file objects' version id.</param>
		/// <param name="nOriginTxIDs">Will be filled with the result values.</param>
		/// <returns>Returns 0 for success, otherwise an error code.</returns>
		public static int GetOriginTxID(
			VaultSqlConn conn,
			long[] nObjVerIDs,
			ref long[] nOriginTxIDs)
		{
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				// A null input array leaves the ref array untouched and returns NOERROR; an empty
				// one yields a new empty array and no database call.
				if(nObjVerIDs != null) {
					if(conn != null) {
						// The result array has the input's length, so nOriginTxIDs[i] always pairs
						// with nObjVerIDs[i].
						nOriginTxIDs = new long[nObjVerIDs.Length];
						if(nOriginTxIDs.Length > 0) {
							// One command is built and reused: only the parameter value changes,
							// and the procedure runs once per version ID.
							SqlCommand cmdChangeInfo = conn.CreateSqlStoredProc(conn.GetDbResource("GetOriginTxID"));
						
							SqlParameter paramObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
							cmdChangeInfo.Parameters.Add(paramObjVerID);

							object result = null;
							int i = 0;
							int nCount = 0;
							try {
								for(i = 0, nCount = nObjVerIDs.Length; i < nCount; i++) {
									paramObjVerID.Value = nObjVerIDs[i];
									// The value is unboxed straight to long, so the procedure must
									// return a bigint; NULL or no row is stored as -1.
									result = cmdChangeInfo.ExecuteScalar();
									if(result != null && result != System.DBNull.Value) {
										nOriginTxIDs[i] = (long)result;
									}
									else {
										nOriginTxIDs[i] = (long)-1;
									}
								}
							}
							catch(System.Exception e) {
								// On the first failure the failing index and every later one are
								// set to -1 and the loop ends; the method still returns NOERROR.
								// Example: five IDs with a failure at index 2 give results at 0
								// and 1 and -1 at 2, 3 and 4.
								conn.LogException(e);
								while(i < nCount) {
									nOriginTxIDs[i] = (long)-1;
									i++;
								}
							}
						}
					}
					else {
						nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;
					}
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Sets virtual properties for this object.
		/// </summary>
		public static int SetVirtualProperty(VaultSqlConn conn,
			long nObjID,
			ushort nObjectProperties)
		{
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdSetVirtualProp = conn.CreateSqlStoredProc(conn.GetDbResource("SetVirtualProp"));

				SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				paramObjID.Value = nObjID;
				cmdSetVirtualProp.Parameters.Add(paramObjID);
				// The ushort value is widened into an Int parameter, so values 0 to 65535 pass
				// unchanged.
				SqlParameter paramObjectProperties = new SqlParameter(conn.GetDbResource("ObjectPropertiesParam"), SqlDbType.Int);
				paramObjectProperties.Value = nObjectProperties;
				cmdSetVirtualProp.Parameters.Add(paramObjectProperties);

				try {
					// A failure is logged and thrown as ERROR_DB_WRITE; no return status is read,
					// so NOERROR comes back whenever the call does not throw.
					cmdSetVirtualProp.ExecuteNonQuery();
				}
				catch(System.Exception e) {
					conn.LogException(e);
					throw new VaultLib.VaultDbException((int)VaultLib.VaultErrorCodes.ERROR_DB_WRITE);
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Gets all shared files and folders below repID's rep root folder.
		/// </summary>
		public static int GetObjectShares(VaultSqlConn conn, int nRepID, out VaultServiceBase.VaultShareHints vsh)
		{
			// The collection is created up front so every path, including a null connection,
			// reaches the Count check at the end without a null test.
			vsh = new VaultServiceBase.VaultShareHints();
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_ACCESS;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdGetObjectShares = conn.CreateSqlStoredProc(conn.GetDbResource("GetFSObjectShares"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdGetObjectShares.Parameters.Add(paramRepID);

				SqlDataReader sr = null;
				try {
					// A failure opening the reader is logged, sr stays null, and the method falls
					// through to return ERROR_DB_READ with vsh null.
					sr = cmdGetObjectShares.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch(System.Exception e) {
					conn.LogException(e);
					nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				}
				// set it again in case someone edited this
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				if(sr != null) {
					try {
						// One 16-byte buffer is refilled from column 4 for each row, and the same
						// array instance is passed to every VaultShareHint built in the loop.
						System.Byte[] bHash = new System.Byte[16];
						while(sr.Read()) {
							sr.GetBytes(4, 0, bHash, 0, 16);
							// Columns 0 to 3 are bigints, 4 the 16-byte hash, 5 the path and 6 a
							// datetime read as UTC; there is no key ID column here, so the
							// seven-argument constructor is used.
							vsh.Add(new VaultServiceBase.VaultShareHint(
								sr.GetInt64(0), //objID
								sr.GetInt64(1), //ownerID
								sr.GetInt64(2), //ownerVersion
								sr.GetInt64(3), //shareFlags
								bHash,
								sr.GetString(5), //path
								new VaultLib.VaultDateTime(sr.GetDateTime(6).ToLocalTime(), VaultLib.VaultDateTime.LocalKind)));
						}
						nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
					}
					catch(System.Exception e) {
						// A failure while reading is logged, not thrown; rows read before it stay
						// in vsh and ERROR_DB_READ is returned.
						conn.LogException(e);
					}
					finally {
						if(!sr.IsClosed) {
							sr.Close();
						}
					}
				}
			}
			// Count is read through the ArrayList cast; an empty result is handed back as null, so
			// callers must test vsh for null even when the code is NOERROR.
			if(((System.Collections.ArrayList)vsh).Count == 0) {
				vsh = null;
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Gets all shared files and folders below repID's rep root folder including the deleted ones.
		/// </summary>
		public static int GetObjectSharesIncludingDeleted(VaultSqlConn conn, int nRepID, out VaultServiceBase.VaultShareHints vsh)
		{
			vsh = new VaultServiceBase.VaultShareHints();
			string sPerfMethodName = null;
			int nErrVal = (int) VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_ACCESS;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdGetObjectShares = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjectSharesIncludingDeleted"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdGetObjectShares.Parameters.Add(paramRepID);

				SqlDataReader sr = null;
				try {
					System.Byte[] bHash = new System.Byte[16];
					// Opening and reading share one try block here, so either failure gives
					// ERROR_DB_READ, logged and returned rather than thrown.
					sr = cmdGetObjectShares.ExecuteReader(CommandBehavior.SingleResult);
					while(sr.Read()) {
						sr.GetBytes(4, 0, bHash, 0, 16);
						// Same column layout as GetObjectShares plus a bigint key ID in column 7,
						// which selects the eight-argument constructor.
						vsh.Add(new VaultServiceBase.VaultShareHint(
							sr.GetInt64(0), //objID
							sr.GetInt64(1), //ownerID
							sr.GetInt64(2), //ownerVersion
							sr.GetInt64(3), //shareFlags
							bHash,
							sr.GetString(5), //path
							new VaultLib.VaultDateTime(sr.GetDateTime(6).ToLocalTime(), VaultLib.VaultDateTime.LocalKind),
							sr.GetInt64(7))); // KeyID
					}
					nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
				}
				catch(System.Exception e) {
					conn.LogException(e);
					nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				}
				finally {
					if(sr != null && !sr.IsClosed) {
						sr.Close();
					}
				}
			}
			if(((System.Collections.ArrayList)vsh).Count == 0) {
				vsh = null;
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Runs the stored procedure named by the caller for a repository and folder object and
		/// collects the object IDs from column 4, dropping repeats while keeping first-seen order.
		/// Example: rows with IDs 7, 3, 7, 9 give the list 7, 3, 9. Failures are logged and
		/// rethrown as VaultDbException with ERROR_DB_READ and the original exception attached; a
		/// null connection returns ERROR_CONNECT with an empty list.
		/// </summary>
		private static int GetUnpinnedUndeletedBranchObjIDs(VaultSqlConn conn, string strStoredProc, int nRepID, long nFolderObjID, out System.Collections.Generic.List<long> alObjIDs)
		{
			alObjIDs = new System.Collections.Generic.List<long>();
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_ACCESS;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}

				SqlCommand cmdGetUnpinnedBranch = conn.CreateSqlStoredProc(strStoredProc);
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdGetUnpinnedBranch.Parameters.Add(paramRepID);
				SqlParameter paramObjectID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				paramObjectID.Value = nFolderObjID;
				cmdGetUnpinnedBranch.Parameters.Add(paramObjectID);

				SqlDataReader sr = null;
				// Set before the try so an exception anywhere inside it is thrown with
				// ERROR_DB_READ.
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				try {
					// SequentialAccess requires the columns of a row to be read in ascending
					// order, which is why columns 1, 3 and 4 are read in that order; reading a
					// lower column after a higher one would throw.
					sr = cmdGetUnpinnedBranch.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					if(sr != null) {
						// To ensure uniqueness we create a hashtable (o(1) lookup time)
						// containing the gathered object IDs and filter out possible
						// duplicates. Should be rather quick - and scale easier than
						// a situation were we build the ID-filtering logic on the client
						// (for we need upper bounds on the number of results then).
						System.Collections.Specialized.HybridDictionary htObjID = new System.Collections.Specialized.HybridDictionary();

						long longObjID;
						byte[] arrMasterHash = new byte[16];
						while(sr.Read()) {
							sr.GetBytes(1, 0, arrMasterHash, 0, 16);
							sr.GetInt64(3);
							longObjID = sr.GetInt64(4);

							// The dictionary only answers whether an ID was already seen; the List
							// keeps the output order.
							if(!htObjID.Contains(longObjID)) {
								htObjID[longObjID] = longObjID;
								alObjIDs.Add(longObjID);
							}
						}
						nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
					}
				}
				catch(System.Exception e) {
					conn.LogException(e);
					throw new VaultLib.VaultDbException(nErrVal, e);
				}
				finally {
					if(sr != null && !sr.IsClosed) {
						sr.Close();
					}
				}
			}

			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Returns all unpinned object IDs of a repository's folder branch (start folder included)
		/// </summary>
		public static int GetUnpinnedBranchObjIDs(VaultSqlConn conn, int nRepID, long nFolderObjID, out long[] arObjIDs)
		{
			arObjIDs = null;
			string sPerfMethodName = null;

			if(conn != null && conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
				sPerfMethodName = MethodBase.GetCurrentMethod().Name;
				conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
			}

			System.Collections.Generic.List<long> alObjIDs = null;
			// The shared helper runs whichever stored procedure name it receives; this wrapper
			// only chooses the procedure of the current tree.
			int nErrVal = GetUnpinnedUndeletedBranchObjIDs(conn, conn.GetDbResource("GetLatestUnpinnedBranchStructure"), nRepID, nFolderObjID, out alObjIDs);
			// The helper assigns a list before any database call, so an empty branch gives an
			// empty array here, not null; if the helper throws, this line is not reached and
			// arObjIDs stays null.
			arObjIDs = alObjIDs.ToArray();

			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Returns all unpinned object IDs of a repository's folder branch (start folder included), with
		/// the objects deleted from it that an undelete could bring back
		/// </summary>
		public static int GetUnpinnedUndeletedBranchObjIDs(VaultSqlConn conn, int nRepID, long nFolderObjID, out long[] arObjIDs)
		{
			arObjIDs = null;
			string sPerfMethodName = null;

			if(conn != null && conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
				sPerfMethodName = MethodBase.GetCurrentMethod().Name;
				conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
			}

			System.Collections.Generic.List<long> alObjIDs = null;
			// Same helper as above, with the procedure that adds the deleted objects to the
			// branch.
			int nErrVal = GetUnpinnedUndeletedBranchObjIDs(conn, conn.GetDbResource("GetLatestUnpinnedUndeletedBranchStructure"), nRepID, nFolderObjID, out alObjIDs);
			// Same result rules as GetUnpinnedBranchObjIDs: an empty array when no rows come back,
			// null only when the helper throws.
			arObjIDs = alObjIDs.ToArray();

			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Returns cloaked folder, access right, and share items of those folders and files that are affected by
		/// an upcoming path change.
		/// </summary>
		public static int GetItemsForPathChange(VaultSqlConn conn,
			int nRepID,
			long nObjID,
			long nOwnerFolderObjID,
			string strXml,
			string strXmlShares,
			out VaultLib.VaultCloakedFolder[] vcf,
			out VaultLib.VaultFolderRightsItem[] vfri,
			out VaultServiceBase.VaultShareHint[] vsh)
		{
			vcf = null;
			vfri = null;
			vsh = null;

			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_ACCESS;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}

				SqlCommand cmdPCItems = conn.CreateSqlStoredProc(conn.GetDbResource("GetPathChangeAffectedItems"));

				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdPCItems.Parameters.Add(paramRepID);

				SqlParameter paramObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				paramObjID.Value = nObjID;
				cmdPCItems.Parameters.Add(paramObjID);

				SqlParameter paramOwnerFolderID = new SqlParameter(conn.GetDbResource("OwnerFolderIDParam"), SqlDbType.BigInt);
				paramOwnerFolderID.Value = nOwnerFolderObjID;
				cmdPCItems.Parameters.Add(paramOwnerFolderID);

				// Both XML arguments are optional: a null or empty string leaves that parameter
				// off the command entirely.
				if(strXml != null && strXml.Length > 0) {
					SqlParameter paramProcArg = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
					paramProcArg.Value = strXml;
					cmdPCItems.Parameters.Add(paramProcArg);
				}

				if(strXmlShares != null && strXmlShares.Length > 0) {
					SqlParameter paramProcArg = new SqlParameter(conn.GetDbResource("XmlSharesParam"), SqlDbType.NText);
					paramProcArg.Value = strXmlShares;
					cmdPCItems.Parameters.Add(paramProcArg);
				}

				SqlDataReader sr = null;
				try {
					// Default behavior allows several result sets, which this method reads in a
					// fixed order: cloaked folders, then access rights, then share hints.
					sr = cmdPCItems.ExecuteReader(CommandBehavior.Default);
				}
				catch(System.Exception e) {
					conn.LogException(e);
					nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
					// When ExecuteReader throws, sr is still null, so the method goes on to return
					// ERROR_DB_READ with all three outputs null.
					if(sr != null) {
						if(!sr.IsClosed) {
							sr.Close();
						}
						sr = null;
					}
				}
				// set it again in case someone edited this
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				if(sr != null) {
					try {
						byte[] bHash = new byte[16];
						System.Collections.Generic.List<VaultLib.VaultCloakedFolder> alVCF = new System.Collections.Generic.List<VaultLib.VaultCloakedFolder>();
						while(sr.Read()) {
							// In the first set column 3 is the 16-byte hash and column 4 the path;
							// columns 0 to 2 are read as int, int and bigint and must have those
							// types.
							sr.GetBytes(3, 0, bHash, 0, 16);
							alVCF.Add(new VaultLib.VaultCloakedFolder(
								sr.GetInt32(0),//int objREAL_ID - unused
								sr.GetInt32(1),//int objTYPE_ID - unused
								sr.GetInt64(2),//long objMasterID - unused
								bHash, //byte[] arMasterHash - unused
								sr.GetString(4))); //string path
						}

						// Each output array is set only when its set has rows, so an empty set
						// leaves that output null.
						if(alVCF.Count > 0) {
							vcf = alVCF.ToArray();
							alVCF.Clear();
						}

						// next result - access rights
						bool bOK = sr.NextResult();

						// A missing second result set skips both remaining sets and leads to the
						// reset at the end.
						if(bOK) {
							System.Collections.Generic.List<VaultLib.VaultFolderRightsItem> alAccess = new System.Collections.Generic.List<VaultLib.VaultFolderRightsItem>();
							while(sr.Read()) {
								// Rights sit in column 4 and the path in column 3; rights are read
								// as int and cast to uint, so in an unchecked context -1 becomes
								// 4294967295 with its bits unchanged.
								alAccess.Add(new VaultLib.VaultFolderRightsItem(
									sr.GetInt64(0), //objID
									sr.GetInt32(1), //userID
									sr.GetInt32(2), //groupID
									(uint)sr.GetInt32(4), //rights
									sr.GetString(3))); //path
							}
							if(alAccess.Count > 0) {
								vfri = alAccess.ToArray();
								alAccess.Clear();
							}
						}
						// next result - share hints
						if(bOK) {
							bOK = sr.NextResult();
						}
						if(bOK) {
							System.Collections.Generic.List<VaultServiceBase.VaultShareHint> alShares = new System.Collections.Generic.List<VaultServiceBase.VaultShareHint>();
							while(sr.Read()) {
								// The hash buffer from the first set is reused; here the hash is
								// column 2, the owner ID column 6, flags column 7 and the key ID
								// column 4, an order unlike GetObjectShares.
								sr.GetBytes(2, 0, bHash, 0, 16);
								alShares.Add(new VaultServiceBase.VaultShareHint(
									sr.GetInt64(0), //objID
									sr.GetInt64(6), //ownerID
									sr.GetInt64(1), //ownerVersion
									sr.GetInt64(7), // flags
									bHash, //hash of path
									sr.GetString(3), //path
									new VaultLib.VaultDateTime(sr.GetDateTime(5).ToLocalTime(), VaultLib.VaultDateTime.LocalKind),
									sr.GetInt64(4))); // KeyID
							}
							if(alShares.Count > 0) {
								vsh = alShares.ToArray();
								alShares.Clear();
							}
						}

						// All three result sets must be present for NOERROR; if the second or
						// third is missing, outputs already filled are cleared before
						// ERROR_DB_READ is returned.
						if(bOK) {
							nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
						}
						else {
							vcf = null;
							vfri = null;
							vsh = null;
						}
					}
					catch(System.Exception e) {
						// An exception while reading is only logged: ERROR_DB_READ is returned,
						// but outputs filled before the failure stay assigned.
						conn.LogException(e);
					}
					finally {
						if(!sr.IsClosed) {
							sr.Close();
						}
					}
				}
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}

		/// <summary>
		/// Gets all shared items below a given path + item.
		/// </summary>
		public static int GetObjectSharesForPath(VaultSqlConn conn, int nRepID, string strFolderPath, out VaultServiceBase.VaultShareHints vsh)
		{
			vsh = new VaultServiceBase.VaultShareHints();
			string sPerfMethodName = null;
			int nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_CONNECT;

			if(conn != null) {
				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_ACCESS;
				if(conn.GetLogLevel() == VaultServiceBase.VaultTracing.Debug) {
					sPerfMethodName = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} started.", sPerfMethodName));
				}
				SqlCommand cmdGetObjectShares = conn.CreateSqlStoredProc(conn.GetDbResource("GetFSObjectSharesForPath"));
				SqlParameter paramRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				paramRepID.Value = nRepID;
				cmdGetObjectShares.Parameters.Add(paramRepID);

				// The 16-byte binary parameter matches the size of an MD5 hash, computed from the
				// lower-cased path, so paths differing only in letter case give the same hash
				// while the path itself is sent unchanged.
				SqlParameter paramFullPathHash = new SqlParameter(conn.GetDbResource("FullPathHashParam"), SqlDbType.Binary, 16);
				paramFullPathHash.Value = VaultLib.Misc.GetStringMD5HashCode(strFolderPath.ToLower());
				cmdGetObjectShares.Parameters.Add(paramFullPathHash);
				SqlParameter paramFullPath = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, 1024);
				paramFullPath.Value = strFolderPath;
				cmdGetObjectShares.Parameters.Add(paramFullPath);

				nErrVal = (int)VaultLib.VaultErrorCodes.ERROR_DB_READ;
				SqlDataReader sr = null;
				try {
					// A failure here leaves sr null; the code is already ERROR_DB_READ and is
					// returned with vsh null.
					sr = cmdGetObjectShares.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch(System.Exception e) {
					conn.LogException(e);
					if(sr != null) {
						if(!sr.IsClosed) {
							sr.Close();
						}
						sr = null;
					}
				}
				if(sr != null) {
					try {
						byte[] bHash = new byte[16];
						while(sr.Read()) {
							// This procedure's column order differs again: hash at 2, date at 3,
							// owner ID at 4, flags at 5, path at 6 and key ID at 7.
							sr.GetBytes(2, 0, bHash, 0, 16);
							vsh.Add(new VaultServiceBase.VaultShareHint(
								sr.GetInt64(0), //objID
								sr.GetInt64(4), //ownerID
								sr.GetInt64(1), //ownerVersion
								sr.GetInt64(5), //flags
								bHash, //hash of path
								sr.GetString(6), //path
								new VaultLib.VaultDateTime(sr.GetDateTime(3).ToLocalTime(), VaultLib.VaultDateTime.LocalKind),
								sr.GetInt64(7))); // KeyID
						}
						nErrVal = (int)VaultLib.VaultErrorCodes.NOERROR;
					}
					catch(System.Exception e) {
						// A failure while reading is logged, not thrown; rows read so far stay in
						// vsh and ERROR_DB_READ is returned.
						conn.LogException(e);
					}
					finally {
						if(!sr.IsClosed) {
							sr.Close();
						}
					}
				}
			}
			// As in the other share readers, an empty collection is returned as null, whatever the
			// code.
			if(((System.Collections.ArrayList)vsh).Count == 0) {
				vsh = null;
			}
			if(sPerfMethodName != null) conn.LogMessage(VaultServiceBase.VaultLogEntryType.ProcMethod, string.Format("DB: {0} finished.", sPerfMethodName));
			return nErrVal;
		}
	}
}
