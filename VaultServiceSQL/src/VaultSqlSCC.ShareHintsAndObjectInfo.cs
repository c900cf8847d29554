/*
 * Wraps stored procedures for a SQL-backed repository: share hints, share branch removal, file
 * system object lookup, moved folder paths, share owners, copying object rights, plugin lookup and
 * starting a label query. Each method follows the same pattern. It returns FTE_NOT_SUPPORTED when
 * conn is null and can write paired start and finish log lines at debug level. It builds a stored
 * procedure command whose procedure and parameter names come from conn.GetDbResource, runs it, and
 * maps the outcome or the procedure's return value to a VaultError code. Failure handling differs
 * by method: some rethrow as VaultDbException, others log and return a code. Some out collections
 * come back null when empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using VaultLib;
using VaultPluginLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	public partial class VaultSqlSCC : VaultSqlBase
	{
		/// <summary>
		/// Runs the share hints procedure for a repository and an XML list of object IDs, and fills
		/// vshHints with one VaultShareHint per returned row. vshHints is always a new, non-null
		/// collection. It is left empty when conn is null or when any step fails, so an error code
		/// never comes with a partial list. Returns SUCCESS, FTE_GENERIC on any exception, or
		/// FTE_NOT_SUPPORTED with no connection.
		/// </summary>
		public static int GetObjIDSortedShareHints(VaultSqlConn conn, int nRepID, string strXmlObjIDs, out VaultShareHints vshHints)
		{
			vshHints = new VaultShareHints();

			string strMethod = null;
			// FTE_NOT_SUPPORTED survives only when conn is null; every path inside the connection
			// check replaces it.
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;

			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				// strMethod stays null unless debug logging is on, and the finish message at the
				// end tests it, so start and finish lines are always logged together or not at
				// all.
				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				// Procedure and parameter names are looked up through GetDbResource, so each key
				// used here must exist in the connection's resource set.
				SqlCommand cmdShareHints = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjIDSortedShareHints"));
				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdShareHints.Parameters.Add(parm);

				parm = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				parm.Value = strXmlObjIDs;
				cmdShareHints.Parameters.Add(parm);

				SqlDataReader sdrHints = null;
				try
				{
					// SequentialAccess streams each row and requires columns to be read in
					// ascending ordinal order. If the nSHARE_HINTS column constants are reordered,
					// the GetBytes and Get calls below must be reordered to match, or the reader
					// throws for a column it has already passed.
					sdrHints = cmdShareHints.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult);
					// A single buffer of NUM_BYTES_IN_GUID bytes serves every row and is refilled
					// by GetBytes before each hint is built.
					byte[] buffer = new byte[VaultStrings.NUM_BYTES_IN_GUID];

					while (sdrHints.Read())
					{
						sdrHints.GetBytes(VaultSqlConn.nSHARE_HINTS_GUID_COL, 0, buffer, 0, VaultStrings.NUM_BYTES_IN_GUID);
						// The share date is converted with ToLocalTime and tagged LocalKind, the
						// same way the object readers below present database dates.
						vshHints.Add(new VaultShareHint(
							sdrHints.GetInt64(VaultSqlConn.nSHARE_HINTS_ID_COL),
							sdrHints.GetInt64(VaultSqlConn.nSHARE_HINTS_FLAGS_COL),
							sdrHints.GetInt64(VaultSqlConn.nSHARE_HINTS_OWNER_ID_COL),
							sdrHints.GetInt64(VaultSqlConn.nSHARE_HINTS_FILE_VER_ID_COL),
							buffer,
							sdrHints.GetString(VaultSqlConn.nSHARE_HINTS_NAME_COL),
							new VaultDateTime(sdrHints.GetDateTime(VaultSqlConn.nSHARE_HINTS_SHARE_DATE_COL).ToLocalTime(), VaultDateTime.LocalKind),
							sdrHints.GetInt64(VaultSqlConn.nSHARE_HINTS_SOURCE_VER_ID_COL)));
					}
                    // Reached only when every row was read. An exception partway through the loop
                    // skips this line and goes to the catch.
                    nResultCode = VaultError.SUCCESS;
                }
				catch (Exception e)
				{
					conn.LogException(e);
					nResultCode = VaultError.FTE_GENERIC;
				}
				finally
				{
					// Closes the reader on both success and failure. The null check covers
					// ExecuteReader throwing before the reader was assigned.
					if (sdrHints != null && !sdrHints.IsClosed)
					{
						sdrHints.Close();
					}
				}
			}

			// Discards any rows read before a failure, so an error result always comes with an
			// empty collection.
			if (nResultCode != VaultError.SUCCESS && vshHints.Count > 0)
			{
				vshHints.Clear();
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Calls the share branch share removal procedure for an object in a folder, with XML
		/// parent paths, and collects the first column of each returned row into vlc. A return
		/// value equal to SUCCESS maps to SUCCESS, and any other value maps to FTE_TXID_MISMATCH.
		/// Exceptions are logged and turned into FTE_GENERIC rather than thrown. vlc is set to null
		/// whenever no rows came back, even on success.
		/// </summary>
		public static int ShareBranchShareRemoval(VaultSqlConn conn, int nRepID, long nFolderObjID, long nObjID, string strXmlParentPaths, out VaultLongColl vlc)
		{
			string strMethod = null;
			vlc = new VaultLongColl();
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;
			
			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				SqlCommand cmdSBSRemoval = conn.CreateSqlStoredProc(conn.GetDbResource("ShareBranchShareRemoval"));

				// Source Repository ID
				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdSBSRemoval.Parameters.Add(parm);

				// Object ID
				parm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				parm.Value = nObjID;
				cmdSBSRemoval.Parameters.Add(parm);

				// Folder Object ID
				parm = new SqlParameter(conn.GetDbResource("FolderObjIDParam"), SqlDbType.BigInt);
				parm.Value = nFolderObjID;
				cmdSBSRemoval.Parameters.Add(parm);

				// XML Parent paths
				parm = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
				parm.Value = strXmlParentPaths;
				cmdSBSRemoval.Parameters.Add(parm);

				// Return value (i.e. error code)
				SqlParameter parmErrCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				// A ReturnValue parameter receives the procedure's RETURN value, not a column from
				// a result set.
				parmErrCode.Direction = ParameterDirection.ReturnValue;
				cmdSBSRemoval.Parameters.Add(parmErrCode);

				SqlDataReader sdrSenders = null;
				try
				{
					sdrSenders = cmdSBSRemoval.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nResultCode = VaultError.FTE_GENERIC;
				}

				// The result stays FTE_GENERIC unless the rows are read and the return value is
				// checked below.
				nResultCode = VaultError.FTE_GENERIC;
				if (sdrSenders != null)
				{
					try
					{
						while (sdrSenders.Read())
						{
							vlc.Add(sdrSenders.GetInt64(0));
						}
						// The reader is closed before parmErrCode is read because SqlClient fills
						// output and return parameters only after the reader is closed. Reading
						// the value earlier would find it unset.
						if (!sdrSenders.IsClosed)
						{
							sdrSenders.Close();
						}
						nResultCode = ((int)parmErrCode.Value == VaultError.SUCCESS) ? VaultError.SUCCESS : VaultError.FTE_TXID_MISMATCH;

					}
					catch (Exception e)
					{
						conn.LogException(e);
					}
					finally
					{
						// Closes the reader when an exception was thrown before the close above.
						// After a normal pass IsClosed is already true, so nothing happens here.
						if (!sdrSenders.IsClosed)
						{
							sdrSenders.Close();
						}
					}
				}
			}

			// An empty result is reported as null, so callers must test vlc for null rather than
			// for a zero count.
			if (vlc.Count == 0)
			{
				vlc = null;
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Looks up an object as it stood at a given date and builds a VaultFile or VaultFolder
		/// from it. The procedure returns two result sets: the first holds the object version ID
		/// and the second the object's properties. A failed ExecuteReader is logged and rethrown as
		/// VaultDbException, while failures during reading are only logged. The result is SUCCESS
		/// only when fso was built, otherwise ERROR_OBJECT_DOES_NOT_EXIST, or FTE_NOT_SUPPORTED
		/// with no connection.
		/// </summary>
		public static int GetObjectInfoByDate(VaultSqlConn conn, int nRepID, long nObjID, VaultDateTime date, out VaultFSObject fso)
		{
			fso = null;
			string strMethod = null;
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;

			if (conn != null)
			{
				nResultCode = 1;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				SqlCommand cmdGetFSObject = conn.CreateSqlStoredProc(conn.GetDbResource("GetFSObjectInfoByDate"));

				// Repository ID
				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdGetFSObject.Parameters.Add(parm);

				// Object ID
				parm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				parm.Value = nObjID;
				cmdGetFSObject.Parameters.Add(parm);

				// Date
				parm = new SqlParameter(conn.GetDbResource("ModDateParam"), SqlDbType.DateTime);
				// The date is sent in UTC and dates read back are converted to local time, so each
				// direction crosses the UTC boundary once.
				parm.Value = (DateTime)date.ToUniversalDateTime();
				cmdGetFSObject.Parameters.Add(parm);

				SqlParameter parmErrCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				parmErrCode.Direction = ParameterDirection.ReturnValue;
				cmdGetFSObject.Parameters.Add(parmErrCode);

				SqlDataReader sdrFSORs = null;
				try
				{
					// No SingleResult flag is used here, unlike GetObjectInfo, because the version
					// ID and the properties arrive in separate result sets.
					sdrFSORs = cmdGetFSObject.ExecuteReader();
				}
				catch (Exception e)
				{
					conn.LogException(e);
					if (sdrFSORs != null && !sdrFSORs.IsClosed)
					{
						sdrFSORs.Close();
					}
					throw new VaultDbException(1102);
				}

				nResultCode = VaultError.ERROR_OBJECT_DOES_NOT_EXIST;
				long nObjVerID = 0;
				if (sdrFSORs != null)
				{
					try
					{
						// NextResult is called only if the first set had a row. If the first set
						// was empty, the Read below runs against that exhausted set and returns
						// false, so fso stays null and the result is ERROR_OBJECT_DOES_NOT_EXIST.
						if (sdrFSORs.Read())
						{
							nObjVerID = sdrFSORs.GetInt64(0);
							sdrFSORs.NextResult();
						}

						if (sdrFSORs.Read())
						{
							short nFlags = sdrFSORs.GetInt16(0);
							// The file bit in column 0 decides the type. When it is set, columns 1
							// and 2 are read as Mergeable and EOL. When it is clear, a folder is
							// built and those columns are not read. Columns 3 to 6 are read the
							// same way for both types.
							if ((nFlags & VaultSqlConn.OBJECT_TYPE_FLAG_FILE) == VaultSqlConn.OBJECT_TYPE_FLAG_FILE)
							{
								fso = new VaultFile();
								((VaultFile)fso).Mergeable = (int)sdrFSORs.GetInt16(1);
								((VaultFile)fso).EOL = (int)sdrFSORs.GetInt16(2);
							}
							else
							{
								fso = new VaultFolder();
							}
							// ObjVerID comes from the first result set, not from this row.
							fso.ObjVerID = nObjVerID;
							fso.ID = sdrFSORs.GetInt64(3);
							fso.Version = sdrFSORs.GetInt64(4);
							fso.ModifiedDate = new VaultDateTime(sdrFSORs.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind);
							fso.Name = sdrFSORs.GetString(6);
						}
					}
					catch (Exception e)
					{
						conn.LogException(e);
					}
					finally
					{
						if (!sdrFSORs.IsClosed)
						{
							sdrFSORs.Close();
						}
					}
				}
			}

			// Success is decided only by whether fso was built.
			if (fso != null)
			{
				nResultCode = VaultError.SUCCESS;
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Builds the object the same way as GetObjectInfoByDate, but keyed by an object version ID
		/// and read from one row of one result set. The given nObjVerID is copied into fso
		/// unchanged. ExecuteReader failures are rethrown as VaultDbException, and a missing row
		/// gives ERROR_OBJECT_DOES_NOT_EXIST.
		/// </summary>
		public static int GetObjectInfo(VaultSqlConn conn, int nRepID, long nObjVerID, out VaultFSObject fso)
		{
			fso = null;
			string strMethod = null;
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;

			if (conn != null)
			{
				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				SqlCommand cmdGetFSObject = conn.CreateSqlStoredProc(conn.GetDbResource("GetFSObjectInfo"));

				// Repository ID
				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdGetFSObject.Parameters.Add(parm);

				// Object ID
				parm = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), SqlDbType.BigInt);
				parm.Value = nObjVerID;
				cmdGetFSObject.Parameters.Add(parm);

				SqlParameter parmErrCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
				parmErrCode.Direction = ParameterDirection.ReturnValue;
				cmdGetFSObject.Parameters.Add(parmErrCode);

				SqlDataReader sdrFSORs = null;
				try
				{
					// SingleResult and SingleRow let the provider stop after the first row, so any
					// further rows are never read.
					sdrFSORs = cmdGetFSObject.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
				}
				catch (Exception e)
				{
					conn.LogException(e);
					if (sdrFSORs != null && !sdrFSORs.IsClosed)
					{
						sdrFSORs.Close();
					}
					throw new VaultDbException(1102);
				}

				nResultCode = VaultError.ERROR_OBJECT_DOES_NOT_EXIST;
				if (sdrFSORs != null)
				{
					try
					{
						if (sdrFSORs.Read())
						{
							short nFlags = sdrFSORs.GetInt16(0);
							// The column layout matches the second result set in
							// GetObjectInfoByDate: 0 flags, 1 Mergeable, 2 EOL, 3 ID, 4 Version, 5
							// modified date, 6 Name.
							if ((nFlags & VaultSqlConn.OBJECT_TYPE_FLAG_FILE) == VaultSqlConn.OBJECT_TYPE_FLAG_FILE)
							{
								fso = new VaultFile();
								((VaultFile)fso).Mergeable = (int)sdrFSORs.GetInt16(1);
								((VaultFile)fso).EOL = (int)sdrFSORs.GetInt16(2);
							}
							else
							{
								fso = new VaultFolder();
							}
							fso.ObjVerID = nObjVerID;
							fso.ID = sdrFSORs.GetInt64(3);
							fso.Version = sdrFSORs.GetInt64(4);
							fso.ModifiedDate = new VaultDateTime(sdrFSORs.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind);
							fso.Name = sdrFSORs.GetString(6);
						}
					}
					catch (Exception e)
					{
						conn.LogException(e);
					}
					finally
					{
						if (!sdrFSORs.IsClosed)
						{
							sdrFSORs.Close();
						}
					}
				}
			}

			if (fso != null)
			{
				nResultCode = VaultError.SUCCESS;
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}
		
		/// <summary>
		/// Runs the moved folder path procedure for a transaction, passing cloak, object rights and
		/// share XML only when they are supplied. It never returns an error code for a database
		/// failure. An execution exception and a return value other than SUCCESS both throw
		/// VaultDbException with ERROR_QUERY_EXECUTION, and in those cases the finish log line is
		/// not written. Otherwise it returns SUCCESS, or FTE_NOT_SUPPORTED with no connection.
		/// </summary>
		public static int UpdateMovedFolderPath(VaultSqlConn conn, int nRepID, long nTxID, string strXmlCloaks, string strXmlObjectRights, string strXmlShares)
		{
			string strMethod = null;
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;
			
			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				SqlCommand cmdUpdateMove = conn.CreateSqlStoredProc(conn.GetDbResource("MovedFolderPath"));
				
				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdUpdateMove.Parameters.Add(parm);

				parm = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				parm.Value = nTxID;
				cmdUpdateMove.Parameters.Add(parm);

				// Null or empty XML leaves the parameter out of the call entirely instead of
				// passing an empty string or NULL.
				if (strXmlCloaks != null && strXmlCloaks.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("XmlCloaksParam"), SqlDbType.NText);
					parm.Value = strXmlCloaks;
					cmdUpdateMove.Parameters.Add(parm);
				}

				if (strXmlObjectRights != null && strXmlObjectRights.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("XmlObjectRightsParam"), SqlDbType.NText);
					parm.Value = strXmlObjectRights;
					cmdUpdateMove.Parameters.Add(parm);
				}

				if (strXmlShares != null && strXmlShares.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("XmlSharesParam"), SqlDbType.NText);
					parm.Value = strXmlShares;
					cmdUpdateMove.Parameters.Add(parm);
				}

				// This procedure's return parameter uses the ErrorReturn resource key, while the
				// other methods here use ErrValReturn, so both keys must resolve.
				SqlParameter parmErrCode = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
				parmErrCode.Direction = ParameterDirection.ReturnValue;
				cmdUpdateMove.Parameters.Add(parmErrCode);

				try
				{
					cmdUpdateMove.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					conn.LogException(e);
					throw new VaultDbException(VaultError.ERROR_QUERY_EXECUTION);
				}

				// The return value can be read right after ExecuteNonQuery because no reader is
				// open.
				if ((int)parmErrCode.Value == VaultError.SUCCESS)
				{
					nResultCode = VaultError.SUCCESS;
				}
				else
				{
					throw new VaultDbException(VaultError.ERROR_QUERY_EXECUTION);
				}
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Collects the first column of each row returned for an object into vlc. An ExecuteReader
		/// failure is rethrown as VaultDbException with FTE_GENERIC, while a failure during reading
		/// is logged and returned as FTE_GENERIC. vlc is null whenever no IDs were read.
		/// </summary>
		public static int GetObjectShareOwnerIDs(VaultSqlConn conn, int nRepID, long nObjID, out VaultLongColl vlc)
		{
			vlc = new VaultLongColl();
			string strMethod = null;
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;

			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				SqlCommand cmdShareCountAndLC = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjectShareOwnerIDs"));

				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdShareCountAndLC.Parameters.Add(parm);

				parm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				parm.Value = nObjID;
				cmdShareCountAndLC.Parameters.Add(parm);

				SqlDataReader sdrOwnerIDs = null;
				try
				{
					sdrOwnerIDs = cmdShareCountAndLC.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch (Exception e)
				{
					conn.LogException(e);
					if (sdrOwnerIDs != null && !sdrOwnerIDs.IsClosed)
					{
						sdrOwnerIDs.Close();
					}
					throw new VaultDbException(VaultError.FTE_GENERIC);
				}

				// Remains FTE_GENERIC unless every row is read without an exception.
				nResultCode = VaultError.FTE_GENERIC;
				if (sdrOwnerIDs != null)
				{
					try
					{
						while (sdrOwnerIDs.Read())
						{
							vlc.Add(sdrOwnerIDs.GetInt64(0));
						}

						nResultCode = VaultError.SUCCESS;
					}
					catch (Exception e)
					{
						conn.LogException(e);
					}
					finally
					{
						if (!sdrOwnerIDs.IsClosed)
						{
							sdrOwnerIDs.Close();
						}
					}
				}
			}

			if (vlc.Count == 0)
			{
				vlc = null;
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Asks the database to copy the rights of nObjID to nNewObjID under transaction nTxID. No
		/// return value is read, so success means only that ExecuteNonQuery did not throw. Any
		/// exception is logged and returned as ERROR_COPY_OBJECT_RIGHTS rather than thrown.
		/// </summary>
		public static int CopyObjectRights(VaultSqlConn conn, int nRepID, long nTxID, long nObjID, long nNewObjID)
		{
			string strMethod = null;
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;

			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}

				SqlCommand cmdCopyRights = conn.CreateSqlStoredProc(conn.GetDbResource("CopyObjectRights"));

				SqlParameter parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
				parm.Value = nRepID;
				cmdCopyRights.Parameters.Add(parm);

				parm = new SqlParameter(conn.GetDbResource("TxIDParam"), SqlDbType.BigInt);
				parm.Value = nTxID;
				cmdCopyRights.Parameters.Add(parm);

				// Object ID
				parm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
				parm.Value = nObjID;
				cmdCopyRights.Parameters.Add(parm);

				// New Object ID
				parm = new SqlParameter(conn.GetDbResource("NewObjIDParam"), SqlDbType.BigInt);
				parm.Value = nNewObjID;
				cmdCopyRights.Parameters.Add(parm);

				try
				{
					cmdCopyRights.ExecuteNonQuery();
					nResultCode = VaultError.SUCCESS;
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nResultCode = VaultError.ERROR_COPY_OBJECT_RIGHTS;
				}
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Reads the plugin URL and type entries registered for an event into a new list.
		/// pluginInfo stays null when conn is null or when ExecuteReader throws. The list is
		/// created only once the reader exists.
		/// </summary>
		public static int GetPluginInfo(VaultSqlConn conn, ulong nEvent, out List<VaultPluginInfo> pluginInfo)
		{
			pluginInfo = null;
			string strMethod = null;
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;

			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}
				SqlCommand sqlCommand = conn.CreateSqlStoredProc(conn.GetDbResource("GetPluginInfo"));
				SqlParameter parm = new SqlParameter(conn.GetDbResource("TriggerEventParam"), SqlDbType.BigInt);
				// The unsigned event mask is cast to long for the BigInt parameter. In the default
				// unchecked context the bits are kept, so a mask with the top bit set, such as
				// 0x8000000000000000, is sent as long.MinValue.
				parm.Value = (long)nEvent;
				sqlCommand.Parameters.Add(parm);
				// Set before executing so that any exception leaves FTE_GENERIC. Only finishing
				// the read loop changes the result to SUCCESS.
				nResultCode = VaultError.FTE_GENERIC;

				SqlDataReader sqlReader = null;
				try
				{
					sqlReader = sqlCommand.ExecuteReader(CommandBehavior.SingleResult);

					if (sqlReader != null)
					{
						pluginInfo = new List<VaultPluginInfo>();
						while (sqlReader.Read())
						{
							// The following code iterates two columns at a time, creating an object
							// to pass back to the Vault with the info about the plugin.
							for (int i = 0; i < sqlReader.FieldCount; i += 2)
							{
								VaultPluginInfo vpi = new VaultPluginInfo();
								vpi.URL = sqlReader.GetString(VaultSqlConn.nPLUGIN_RECORD_URL_COL);
								vpi.Type = sqlReader.GetString(VaultSqlConn.nPLUGIN_RECORD_TYPE_COL);
								pluginInfo.Add(vpi);
							}
						}
						nResultCode = VaultError.SUCCESS;
					}
				}
				catch (Exception e)
				{
					conn.LogException(e);
				}
				finally
				{
					if (sqlReader != null && !sqlReader.IsClosed)
					{
						sqlReader.Close();
					}
				}
			}
			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}

		/// <summary>
		/// Lists plugins with URL, type, event mask and active flag, filtered by name.
		/// bThrowOnException chooses between rethrowing the original exception after logging it and
		/// swallowing it. In both cases the finally block closes the reader and writes the finish
		/// log line.
		/// </summary>
		public static int GetPluginsByName(VaultSqlConn conn, string strName, bool bThrowOnException, out List<VaultPluginInfo> pluginInfo)
		{
			int nResultCode = VaultError.FTE_NOT_SUPPORTED;
			pluginInfo = null;

			if (conn != null)
			{
				nResultCode = VaultError.ERROR;

				string strMethod = null;

				if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
				{
					strMethod = MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
				}
				SqlCommand sqlCommand = conn.CreateSqlStoredProc(conn.GetDbResource("GetPluginsByName"));
				// MAX_PLUGIN_NAME_SIZE sets the size of the NVarChar parameter. A null or empty
				// name is sent as NULL below.
				SqlParameter parm = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, VaultStrings.MAX_PLUGIN_NAME_SIZE);
				if (string.IsNullOrEmpty(strName))
				{
					parm.Value = DBNull.Value;
				}
				else
				{
					parm.Value = strName;
				}
				sqlCommand.Parameters.Add(parm);

				SqlDataReader sqlReader = null;
				try
				{
					sqlReader = sqlCommand.ExecuteReader(CommandBehavior.SingleResult);
					nResultCode = (sqlReader != null) ? VaultError.SUCCESS : VaultError.FTE_GENERIC;
					if (nResultCode == VaultError.SUCCESS)
					{
						pluginInfo = new List<VaultPluginInfo>();
						while (sqlReader.Read())
						{
							VaultPluginInfo vpi = new VaultPluginInfo();
							vpi.URL = sqlReader.GetString(VaultSqlConn.nPLUGIN_RECORD_URL_COL);
							vpi.Type = sqlReader.GetString(VaultSqlConn.nPLUGIN_RECORD_TYPE_COL);
							// GetInt64 followed by a cast to ulong reverses the cast in
							// GetPluginInfo, so a stored long.MinValue comes back as
							// 0x8000000000000000.
							vpi.Events = (ulong)sqlReader.GetInt64(VaultSqlConn.nPLUGIN_RECORD_EVENTS_COL);
							vpi.Active = sqlReader.GetBoolean(VaultSqlConn.nPLUGIN_RECORD_ACTIVE_COL);
							pluginInfo.Add(vpi);
						}
					}
				}
				catch (Exception e)
				{
					conn.LogException(e);
					if (bThrowOnException)
					{
						// throw without an operand rethrows the caught exception and keeps its
						// original stack trace.
						throw;
					}
				}
				finally
				{
					if (sqlReader != null && !sqlReader.IsClosed) 
					{
						sqlReader.Close();
					}
					if (strMethod != null)
					{
						conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
					}
				}
			}
			return nResultCode;
		}

		/// <summary>
		/// Starts a label query for a session and item path, and returns the query token and row
		/// counts the procedure reports. Argument checks run before any logging or database work. A
		/// failed ExecuteNonQuery throws VaultDbException with ERROR_LABEL_QUERY_CREATION.
		/// Otherwise the procedure's return value is mapped to a result code, and the out values
		/// are filled only on SUCCESS.
		/// </summary>
		public static int BeginLabelQuery(
			VaultSqlConn conn, 
			string strSessionID, 
			int nRepID,
			int nUserID,
			short nLabelTreeType,
			string strLCItemPath,
			long nObjID, 
			ushort nObjType,
			bool bGetRecursive,
			bool bGetInherited,
			ushort nObjTypeFlags,
			long nLabelVersionFloor,
			long nRowLimit,
			out long nRowsRetrieved, 
			out long nRowsRetrievedRecursive,
			out string strQryToken)
		{
			// Out values are set first, so every early return leaves them at null and zero.
			strQryToken = null;
			nRowsRetrievedRecursive = nRowsRetrieved = 0;
			if (conn == null)
			{
				return VaultError.FTE_NOT_SUPPORTED;
			}			
			
            // Lengths are checked against the same limits used as the NVarChar sizes below. An
            // over-long value is rejected here with ERROR_INVALID_ARGUMENT instead of being cut
            // short by the parameter size.
            if (strSessionID == null || strSessionID.Length > VaultStrings.MAX_SESSIONID_SIZE ||
                strLCItemPath == null || strLCItemPath.Length > VaultStrings.MAX_LCITEM_PATH_LENGTH)
            {
                return VaultError.ERROR_INVALID_ARGUMENT;
            }
			
            int nResultCode = VaultError.ERROR;

			string strMethod = null;
			if (conn.GetLogLevel() == VaultSqlConn.LOG_LEVEL_DEBUG)
			{
				strMethod = MethodBase.GetCurrentMethod().Name;
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} started.", strMethod));
			}

			SqlCommand cmdBeginQuery = conn.CreateSqlStoredProc(conn.GetDbResource("BeginLabelQuery"));

			// Session ID
			SqlParameter parm = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, VaultStrings.MAX_SESSIONID_SIZE);
			parm.Value = strSessionID;
			cmdBeginQuery.Parameters.Add(parm);
			
			// Repository ID
			parm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
			parm.Value = nRepID;
			cmdBeginQuery.Parameters.Add(parm);

			// Label Tree Type
			parm = new SqlParameter(conn.GetDbResource("LabelTreeTypeParam"), SqlDbType.SmallInt);
			parm.Value = nLabelTreeType;
			cmdBeginQuery.Parameters.Add(parm);

			// User Id
			parm = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
			parm.Value = nUserID;
			cmdBeginQuery.Parameters.Add(parm);

			// Label Folder
			parm = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, VaultStrings.MAX_LCITEM_PATH_LENGTH);
			parm.Value = strLCItemPath;
			cmdBeginQuery.Parameters.Add(parm);

			// Object ID
			parm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
			parm.Value = nObjID;
			cmdBeginQuery.Parameters.Add(parm);
			
			// Object Type
			parm = new SqlParameter(conn.GetDbResource("ObjPropsParam"), SqlDbType.SmallInt);
			parm.Value = nObjType;
			cmdBeginQuery.Parameters.Add(parm);

			// Recursive				
			parm = new SqlParameter(conn.GetDbResource("RecursiveParam"), SqlDbType.Bit);
			parm.Value = bGetRecursive;
			cmdBeginQuery.Parameters.Add(parm);

			// Inherited
			parm = new SqlParameter(conn.GetDbResource("InheritedParam"), SqlDbType.Bit);
			parm.Value = bGetInherited;
			cmdBeginQuery.Parameters.Add(parm);

			// Object Type Flags
			parm = new SqlParameter(conn.GetDbResource("ObjTypeFlagsParam"), SqlDbType.SmallInt);
			parm.Value = nObjTypeFlags;
			cmdBeginQuery.Parameters.Add(parm);

			// Row Limit
			parm = new SqlParameter(conn.GetDbResource("RowLimitParam"), SqlDbType.BigInt);
			parm.Value = nRowLimit;
			cmdBeginQuery.Parameters.Add(parm);

			// Start Version
			parm = new SqlParameter(conn.GetDbResource("StartVersionParam"), SqlDbType.BigInt);
			// A floor of zero or less is sent as NULL. For example, 0 or -1 give NULL, and 5 is
			// sent as 5.
			if (nLabelVersionFloor <= 0)
			{
				parm.Value = DBNull.Value;
			}
			else
			{
				parm.Value = nLabelVersionFloor;
			}
			cmdBeginQuery.Parameters.Add(parm);

			// Out Parameters...
			// Query Token
			SqlParameter parmToken = new SqlParameter(conn.GetDbResource("LabelQueryIDParam"), SqlDbType.UniqueIdentifier);
			// The three output parameters are read only after ExecuteNonQuery returns and only in
			// the SUCCESS case.
			parmToken.Direction = ParameterDirection.Output;
			cmdBeginQuery.Parameters.Add(parmToken);

			// Rows Retrieved
			SqlParameter parmRetrieved = new SqlParameter(conn.GetDbResource("RowsRetrievedParam"), SqlDbType.BigInt);
			parmRetrieved.Direction = ParameterDirection.Output;
			cmdBeginQuery.Parameters.Add(parmRetrieved);

			// Rows Retrieved Recursive
			SqlParameter parmRecursive = new SqlParameter(conn.GetDbResource("RowsRetrievedRecursiveParam"), SqlDbType.BigInt);
			parmRecursive.Direction = ParameterDirection.Output;
			cmdBeginQuery.Parameters.Add(parmRecursive);

			// Error Code
			SqlParameter parmErrCode = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
			parmErrCode.Direction = ParameterDirection.ReturnValue;
			cmdBeginQuery.Parameters.Add(parmErrCode);

			try
			{
				cmdBeginQuery.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				conn.LogException(e);
				throw new VaultDbException(VaultError.ERROR_LABEL_QUERY_CREATION);
			}

			switch ((int)parmErrCode.Value)
			{
				case VaultError.SUCCESS:
					nResultCode = VaultError.SUCCESS;
					// The GUID token is returned in its string form. These casts expect the
					// procedure to set all three output values whenever it returns SUCCESS.
					strQryToken = ((Guid)parmToken.Value).ToString();
					nRowsRetrieved = (long)parmRetrieved.Value;
					nRowsRetrievedRecursive = (long)parmRecursive.Value;
					break;
				// A return value of 100 is reported as ERROR_NO_RECORDS_INDEXED, and any other
				// non-success value as ERROR_LABEL_QUERY_CREATION. In both cases the out values
				// keep their defaults.
				case 100:
					nResultCode = VaultError.ERROR_NO_RECORDS_INDEXED;
					break;
				default:
					nResultCode = VaultError.ERROR_LABEL_QUERY_CREATION;
					break;
			}

			if (strMethod != null)
			{
				conn.LogMessage(VaultLogEntryType.INFO, String.Format("DB: {0} finished.", strMethod));
			}

			return nResultCode;
		}
	}
}
