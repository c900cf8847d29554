/*
 * Wraps repository stored procedures for cloaking paths, reading and changing object-version
 * properties, updating a branched file's full delta length, resolving label dates and rolling a
 * file back. Each method looks up the procedure and parameter names through conn.GetDbResource,
 * binds typed SqlParameters, runs the command, turns the outcome into an int VaultErr code and
 * writes results into ref arguments. Every method returns ErrGeneric without touching the database
 * when conn is null, and writes start and finish log messages only at log level 1. UnCloakObject
 * and UpdateBranchedFileFullDeltaLength return execution errors as codes, while the other methods
 * throw VaultDbException when the command fails to run, which also skips the finish log message.
 * Dates sent to the database are clamped to the SQL range and converted to universal time, and
 * dates read back are converted to local time.
 */
using System;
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
		/// Removes the user's cloak on a path in a repository by calling UnCloakPath with the user
		/// ID, repository ID and a 16-byte hash of the path. It returns ErrGeneric when conn is
		/// null, ErrNotCloaked when the procedure throws, and Success otherwise, without looking at
		/// any value the procedure returns.
		/// </summary>
		public static int UnCloakObject (VaultSqlConn conn, int nUserID, int nRepID, string strPath)
		{
			// Stays null unless the log level is 1, so the closing "finished" message is written
			// only when a "started" message was. The null check at the end also keeps a null conn
			// from being dereferenced there.
			string strMethodName = null;
			// Overwritten with Success once conn is known to be non-null, so ErrGeneric survives
			// only for a null connection.
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{
				nRetVal = (int) VaultErr.Success;

				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				// get hashcode for path
				string strPathHash = VaultServiceSQLSystem.MakeCheckedPath(strPath).ToLower();

				// The path has already gone through MakeCheckedPath and been lowercased, so paths
				// that differ only in case hash alike. It is then cut to 1024 characters: a
				// 1500-character path keeps its first 1024, so two long paths sharing that prefix
				// give the same hash.
				if (strPathHash.Length > 1024)
					strPathHash = strPathHash.Substring(0, 1024);

				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("UnCloakPath"));

				SqlParameter aSqlParamUserID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("UserIDParam"), System.Data.SqlDbType.Int);
				aSqlParamUserID.Value = nUserID;
				aSqlCmd.Parameters.Add(aSqlParamUserID);

				SqlParameter aSqlParamRepID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				aSqlParamRepID.Value = nRepID;
				aSqlCmd.Parameters.Add(aSqlParamRepID);

				// The cloak is matched by the hash value in a 16-byte Binary parameter, not by the
				// path text, so a stored cloak is found only if its hash was built with the same
				// MakeCheckedPath, lowercase and 1024-character steps.
				SqlParameter aSqlParamCloakHash = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("CloakHashParam"), System.Data.SqlDbType.Binary, 16);
				aSqlParamCloakHash.Value = VaultLib.Misc.GetStringMD5HashCode(strPathHash);
				aSqlCmd.Parameters.Add(aSqlParamCloakHash);

				try
				{
					aSqlCmd.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					// Any exception from execution, including a lost connection, is logged and
					// reported as ErrNotCloaked instead of being thrown.
					conn.LogException(e);
					nRetVal = (int) VaultErr.ErrNotCloaked;
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}

		/// <summary>
		/// Lists the paths the user has cloaked in the repository.
		/// </summary>
		/// <param name="conn">Database connection to use for interaction with Sql.</param>
		/// <param name="nUserID">User whose cloaked paths are listed.</param>
		/// <param name="nRepID">User's current repository ID.</param>
		/// <param name="nvc">Receives the cloaked paths.</param>
		/// <returns>
		/// S_OK success.
		/// </returns>
		public static int ListCloakedObjects (VaultSqlConn conn, int nUserID, int nRepID, ref VaultNameValueCollection nvc)
		{
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{
				nRetVal = (int) VaultErr.Success;

				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				// GetCloakedPaths takes only the user and repository, so the list covers every
				// cloak that user has in that repository.
				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetCloakedPaths"));

				SqlParameter aSqlParamUserID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("UserIDParam"), System.Data.SqlDbType.Int);
				aSqlParamUserID.Value = nUserID;
				aSqlCmd.Parameters.Add(aSqlParamUserID);

				SqlParameter aSqlParamRepID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				aSqlParamRepID.Value = nRepID;
				aSqlCmd.Parameters.Add(aSqlParamRepID);
			
				SqlDataReader reader = null;
				try
				{
					// SingleResult reads only the first result set the procedure returns; further
					// sets are ignored.
					reader = aSqlCmd.ExecuteReader(CommandBehavior.SingleResult);

					// The caller's collection is replaced only after ExecuteReader succeeds, so if
					// the command throws, nvc keeps whatever it held before.
					nvc = new VaultNameValueCollection();

					while (reader.Read())
					{
						// Column 0 is the path, lowercased to match how UnCloakObject hashes
						// paths, and column 1 is an Int64 stored as a decimal string; a row
						// ("Src/App", 42) adds "src/app" with value "42".
						nvc.Add(reader.GetString(0).ToLower(), Convert.ToString(reader.GetInt64(1)));
					}

					nRetVal = (int) VaultErr.Success; // all done
				}
				catch (Exception e)
				{
					// Errors here are thrown as VaultDbException with ErrListingUnloadedObjs
					// instead of being returned, so the "finished" log message is skipped on
					// failure.
					conn.LogException(e);
					throw new VaultDbException((int) VaultErr.ErrListingUnloadedObjs);
				}
				finally
				{
					// Runs on both success and failure, so the reader is closed before the
					// connection is used again.
					if (reader != null && reader.IsClosed == false) reader.Close();
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}

		/// <summary>
		/// Sets the full delta length of an object version through UpdateBranchFullDeltaLength. It
		/// returns ErrGeneric for a null conn, ErrOperationFailed when the procedure throws, and
		/// Success otherwise; any return value from the procedure is not read.
		/// </summary>
		public static int UpdateBranchedFileFullDeltaLength (VaultSqlConn conn, long nObjVerID, long nFullFileDeltaLength)
		{
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{				
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("UpdateBranchFullDeltaLength"));

				SqlParameter aSqlParamObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjVerID.Value = nObjVerID;
				aSqlCmd.Parameters.Add(aSqlParamObjVerID);

				SqlParameter aSqlParamFullFileDeltaLength = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("FullFileDeltaLengthParam"), System.Data.SqlDbType.BigInt);
				aSqlParamFullFileDeltaLength.Value = nFullFileDeltaLength;
				aSqlCmd.Parameters.Add(aSqlParamFullFileDeltaLength);

				try
				{
					aSqlCmd.ExecuteNonQuery();

					// Success is set only after ExecuteNonQuery returns, so a throw leaves the
					// code to the catch block below.
					nRetVal = (int) VaultErr.Success; // all done
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nRetVal = (int) VaultErr.ErrOperationFailed;
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}

		/// <summary>
		/// Gets the properties of the object version
		/// </summary>
		/// <param name="conn">Database connection to use</param>
		/// <param name="nRepID">the user's current repository</param>
		/// <param name="nObjID">object id</param>
		/// <param name="nObjVerID">object version id</param>
		/// <param name="vProperties">receives the properties of the object version.</param>
		/// <param name="bIsFolder">true if the object is a folder.</param>
		/// <returns>0 if successful; else error code</returns>
		public static int GetObjectProperties (VaultSqlConn conn, int nRepID, long nObjID, long nObjVerID, ref VaultObjectProperties vProperties, bool bIsFolder)
		{
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{				
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				// The procedure receives only the repository and version IDs; nObjID is not sent
				// and is copied unchanged into the result object.
				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetObjectVersionProperties"));

				SqlParameter aSqlParamRepID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				aSqlParamRepID.Value = nRepID;
				aSqlCmd.Parameters.Add(aSqlParamRepID);

				SqlParameter aSqlParamObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjVerID.Value = nObjVerID;
				aSqlCmd.Parameters.Add(aSqlParamObjVerID);

				SqlDataReader reader = null;
				try
				{
					// SingleRow asks for one row only, so any further rows the procedure might
					// return are not read.
					reader = aSqlCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nRetVal = (int) VaultErr.ErrGettingProperties;
					if (reader != null && reader.IsClosed == false) reader.Close();
					throw new VaultDbException(nRetVal);
				}
				// ExecuteReader either returns a reader or throws into the catch above, so this
				// null test guards the final else branch.
				if (reader != null)
				{
					try
					{
						// When no row comes back, vProperties is left as the caller passed it,
						// nothing throws, and the method returns ErrGeneric.
						if (reader.Read())
						{
							// Folder and file rows are read with different column layouts: folders
							// take the string from column 5, the Int64 from column 2 and Int32
							// values from columns 0 and 1, while files take the string from column
							// 2, the Int64 from column 5 and Int16 values from columns 0 and 1.
							// SqlDataReader's typed getters need the exact SQL type, so a mismatch
							// throws and becomes ErrGettingProperties.
							if (bIsFolder)
							{
								// Columns 3 and 4 come back from SQL without a DateTime kind;
								// ToLocalTime treats such values as UTC, which matches the
								// universal times the write methods store.
								vProperties = new VaultFolderProperties(
									nObjID,
									nObjVerID,
									reader.GetString(5),
									new VaultDateTime(reader.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind),
									new VaultDateTime(reader.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind),
									reader.GetInt64(2),
									reader.GetInt32(0),
									reader.GetInt32(1),
									reader.GetInt64(6),
									reader.GetString(7));
							}
							else
							{
								vProperties = new VaultFileProperties(
									nObjID,
									nObjVerID,
									reader.GetString(2),
									new VaultDateTime(reader.GetDateTime(3).ToLocalTime(), VaultDateTime.LocalKind),
									new VaultDateTime(reader.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind),
									reader.GetInt64(5),
									reader.GetInt16(0),
									reader.GetInt16(1),
									reader.GetInt64(6),
									reader.GetString(7));
							}
							nRetVal = (int) VaultErr.Success; // all done
						}
					}
					catch (Exception e)
					{
						// A failure while reading or building the properties is logged and thrown
						// as ErrGettingProperties; the finally block still closes the reader
						// first.
						conn.LogException(e);
						nRetVal = (int) VaultErr.ErrGettingProperties;
						throw new VaultDbException(nRetVal);
					}
					finally
					{
						if (reader.IsClosed == false)
							reader.Close();
					}
				}
				else
				{
					// Reached only when no reader was returned, and treated the same as a read
					// failure.
					nRetVal = (int) VaultErr.ErrGettingProperties;
					throw new VaultDbException(nRetVal);
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}

		/// <summary>
		/// Creates a new object version with changed EOL and mergeable settings through
		/// SetObjectVersionProperties, recorded under the given transaction ID, item number, path
		/// and comment. On Success the new version ID and version number go to the ref arguments;
		/// other outcomes are mapped from the procedure's return value, and an execution error is
		/// thrown as ErrSettingProperties.
		/// </summary>
		public static int ChangeProperty (VaultSqlConn conn, int nRepID, long nObjID, int nEOL, int nMergeable, VaultDateTime dtModDate, long nTxID, int nTxItem, string strItemPath, string strTxComment, ref long nNewObjVerID, ref long nNewObjVersion)
		{
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{
				// Failure is the default for any return value the switch below does not list, and
				// in that case the ref arguments are left unchanged.
				nRetVal = (int) VaultErr.Failure;

				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("SetObjectVersionProperties"));

				SqlParameter aSqlParamRepID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				aSqlParamRepID.Value = nRepID;
				aSqlCmd.Parameters.Add(aSqlParamRepID);

				SqlParameter aSqlParamObjID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjID.Value = nObjID;
				aSqlCmd.Parameters.Add(aSqlParamObjID);

				// -1 means "no change": the parameter is left out so the procedure uses its own
				// default for EOL.
				if (nEOL != -1)
				{ // DB default is undefined, send only if needed.
					SqlParameter aSqlParamEOL = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("EOLIDParam"), System.Data.SqlDbType.SmallInt);
					// The int is narrowed to short to fit SmallInt; a value outside the short
					// range would wrap in this cast.
					aSqlParamEOL.Value = (short) nEOL;
					aSqlCmd.Parameters.Add(aSqlParamEOL);
				}

				SqlParameter aSqlParamMergeable = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("MergeableParam"), System.Data.SqlDbType.SmallInt);
				aSqlParamMergeable.Value = (short) nMergeable;
				aSqlCmd.Parameters.Add(aSqlParamMergeable);
			
				SqlParameter aSqlParamModDate = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);
				// Dates outside what SQL DateTime can hold are clamped to the nearest bound, so a
				// date before MinSQLValue is sent as MinSQLValue instead of failing the call.
				if (dtModDate < VaultDateTime.MinSQLValue) dtModDate = VaultDateTime.MinSQLValue;
				else if (dtModDate > VaultDateTime.MaxSQLValue) dtModDate = VaultDateTime.MaxSQLValue;
				// Stored as universal time; the read methods convert back with ToLocalTime.
				aSqlParamModDate.Value = dtModDate.ToUniversalDateTime();
				aSqlCmd.Parameters.Add(aSqlParamModDate);

				SqlParameter aSqlParamTxID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamTxID.Value = nTxID;
				aSqlCmd.Parameters.Add(aSqlParamTxID);
			
				SqlParameter aSqlParamTxItem = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				aSqlParamTxItem.Value = nTxItem;
				aSqlCmd.Parameters.Add(aSqlParamTxItem);

				SqlParameter aSqlParamItemPath = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				aSqlParamItemPath.Value = strItemPath;
				aSqlCmd.Parameters.Add(aSqlParamItemPath);

				// An empty or null comment is not sent at all, leaving the procedure's default for
				// the comment.
				if (strTxComment != null && strTxComment.Length > 0)
				{
					SqlParameter aSqlParamTxComment = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					// Longer comments are cut to the 2304-character column size, so a
					// 3000-character comment is stored as its first 2304 characters.
					aSqlParamTxComment.Value = (strTxComment.Length <= 2304) ? strTxComment : strTxComment.Substring(0, 2304);
					aSqlCmd.Parameters.Add(aSqlParamTxComment);
				}

				// Filled by the procedure only on success; the switch below reads these two
				// outputs only in the Success case.
				SqlParameter aSqlParamNewObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("NewObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamNewObjVerID.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamNewObjVerID);

				SqlParameter aSqlParamNewObjVersion = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("NewObjVersionParam"), System.Data.SqlDbType.BigInt);
				aSqlParamNewObjVersion.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamNewObjVersion);

				// The procedure's RETURN value carries the outcome code that the switch below maps
				// to VaultErr values.
				SqlParameter aSqlParamRetVal = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				aSqlParamRetVal.Direction = ParameterDirection.ReturnValue;
				aSqlCmd.Parameters.Add(aSqlParamRetVal);

				try
				{
					aSqlCmd.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					conn.LogException(e);
					// Only an execution error is thrown; a non-zero return from the procedure is
					// turned into a code below.
					throw new VaultDbException((int) VaultErr.ErrSettingProperties);
				}

				// Return values are the procedure's own codes, read after ExecuteNonQuery: 0
				// copies the new version ID and number, 1 gives ErrNameExists, 3 gives
				// ErrNoChangeToStore, and any code not listed leaves Failure.
				switch ((int) aSqlParamRetVal.Value)
				{
					case (int) VaultErr.Success: // Set new properties
						nRetVal = (int) VaultErr.Success;
						// The long casts assume both outputs are non-null whenever the procedure
						// returns 0.
						nNewObjVerID = ((long)aSqlParamNewObjVerID.Value);
						nNewObjVersion = ((long)aSqlParamNewObjVersion.Value);
						break;
					case 1: // DB_DUPLICATE_NAME
						nRetVal = (int) VaultErr.ErrNameExists;
						break;
					case 2: // DB_ITEM_NOT_FOUND
						nRetVal = (int) VaultErr.ErrNameExists;
						break;
					case 3: // DB_NO_CHANGE_TO_STORE
						nRetVal = (int) VaultErr.ErrNoChangeToStore;
						break;
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}

		/// <summary>
		/// Stores extended properties, given as XML, on a new version of the object through
		/// SetExtObjectVersionProperties, taking the comment and two misc-info strings from req. On
		/// success the new version ID and number go both to the ref arguments and to req.Response;
		/// an execution error is thrown as ErrSettingProperties.
		/// </summary>
		public static int SetExtObjectProperties (VaultSqlConn conn, int nRepID, long nObjID, string strXml, VaultRequestChangeExtProperty req, VaultDateTime dtModDate, long nTxID, int nTxItem, string strItemPath, long nCurrentObjVerID, ref long nNewObjVerID, ref long nNewObjVersion)
		{
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{
				// Failure is returned for any return code that the switch below does not list.
				nRetVal = (int) VaultErr.Failure;

				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("SetExtObjectVersionProperties"));

				SqlParameter aSqlParamRepID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				aSqlParamRepID.Value = nRepID;
				aSqlCmd.Parameters.Add(aSqlParamRepID);
				
				SqlParameter aSqlParamObjID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjID.Value = nObjID;
				aSqlCmd.Parameters.Add(aSqlParamObjID);

				// NText has no size limit here, so the XML is sent without truncation.
				SqlParameter aSqlParamXml = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("XmlParam"), System.Data.SqlDbType.NText);
				aSqlParamXml.Value = strXml;
				aSqlCmd.Parameters.Add(aSqlParamXml);

				SqlParameter aSqlParamModDate = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);
				if (dtModDate < VaultDateTime.MinSQLValue) dtModDate = VaultDateTime.MinSQLValue;
				else if (dtModDate > VaultDateTime.MaxSQLValue) dtModDate = VaultDateTime.MaxSQLValue;
				aSqlParamModDate.Value = dtModDate.ToUniversalDateTime();
				aSqlCmd.Parameters.Add(aSqlParamModDate);

				SqlParameter aSqlParamTxID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamTxID.Value = nTxID;
				aSqlCmd.Parameters.Add(aSqlParamTxID);
			
				SqlParameter aSqlParamTxItem = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				aSqlParamTxItem.Value = nTxItem;
				aSqlCmd.Parameters.Add(aSqlParamTxItem);

				SqlParameter aSqlParamItemPath = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				aSqlParamItemPath.Value = strItemPath;
				aSqlCmd.Parameters.Add(aSqlParamItemPath);

				// Comment and misc-info fields are sent only when non-empty and are cut to their
				// column sizes: 2304 characters for the comment and 768 for each misc field.
				if (req.Comment != null && req.Comment.Length > 0)
				{
					SqlParameter aSqlParamTxComment = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					aSqlParamTxComment.Value = (req.Comment.Length <= 2304) ? req.Comment : req.Comment.Substring(0, 2304);
					aSqlCmd.Parameters.Add(aSqlParamTxComment);
				}

				if (req.MiscInfo1 != null && req.MiscInfo1.Length > 0)
				{
					SqlParameter aSqlParamMiscInfo1 = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("MiscInfo1Param"), System.Data.SqlDbType.NVarChar, 768);
					aSqlParamMiscInfo1.Value = (req.MiscInfo1.Length <= 768) ? req.MiscInfo1 : req.MiscInfo1.Substring(0, 768);
					aSqlCmd.Parameters.Add(aSqlParamMiscInfo1);
				}

				if (req.MiscInfo2 != null && req.MiscInfo2.Length > 0)
				{
					SqlParameter aSqlParamMiscInfo2 = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("MiscInfo2Param"), System.Data.SqlDbType.NVarChar, 768);
					aSqlParamMiscInfo2.Value = (req.MiscInfo2.Length <= 768) ? req.MiscInfo2 : req.MiscInfo2.Substring(0, 768);
					aSqlCmd.Parameters.Add(aSqlParamMiscInfo2);
				}

				// The caller's current version ID is sent as plain input, while the two parameters
				// below are InputOutput, so the caller's values go in and the procedure's values
				// come back.
				SqlParameter aSqlParamObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjVerID.Direction = ParameterDirection.Input;
				aSqlParamObjVerID.Value = nCurrentObjVerID;
				aSqlCmd.Parameters.Add(aSqlParamObjVerID);

				SqlParameter aSqlParamNewObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("NewObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamNewObjVerID.Direction = ParameterDirection.InputOutput;
				aSqlParamNewObjVerID.Value = nNewObjVerID;
				aSqlCmd.Parameters.Add(aSqlParamNewObjVerID);

				SqlParameter aSqlParamNewObjVersion = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("NewObjVersionParam"), System.Data.SqlDbType.BigInt);
				aSqlParamNewObjVersion.Direction = ParameterDirection.InputOutput;
				aSqlParamNewObjVersion.Value = nNewObjVersion;
				aSqlCmd.Parameters.Add(aSqlParamNewObjVersion);

				SqlParameter aSqlParamRetVal = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				aSqlParamRetVal.Direction = ParameterDirection.ReturnValue;
				aSqlCmd.Parameters.Add(aSqlParamRetVal);

				try
				{
					aSqlCmd.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					conn.LogException(e);
					throw new VaultDbException((int) VaultErr.ErrSettingProperties);
				}

				// Codes from this procedure differ from ChangeProperty's: here 1 means no change
				// and is reported as ErrDataAlreadyExists.
				switch ((int) aSqlParamRetVal.Value)
				{
					case 0: // DB_SUCCESS
						nRetVal = (int) VaultErr.Success;
						nNewObjVerID = ((long)aSqlParamNewObjVerID.Value);
						nNewObjVersion = ((long)aSqlParamNewObjVersion.Value);
						// req.Response is cast to the extended-property response type and filled
						// with the object ID, new version ID and version number so the reply
						// carries the result.
						VaultResponseChangeExtProperty response = (VaultResponseChangeExtProperty) req.Response;
						response.ID = nObjID;
						response.ObjVerID = nNewObjVerID;
						response.Version = nNewObjVersion;
						break;
					case 1: // DB_NO_CHANGE_TO_STORE
						nRetVal = (int) VaultErr.ErrDataAlreadyExists;
						break;
					// Five different procedure codes are mapped to one result, so the caller
					// cannot tell them apart from the return value.
					case 2: // DB_NO_PROPERTY
					case 20: // DB_NO_PROPERTY_OS
					case 21: // DB_NO_PROPERTY_PS
					case 30: // DB_NO_PROPERTY_OS_PROP_IN_USE
					case 31: // DB_NO_PROPERTY_PS_PROP_IN_USE
						nRetVal = (int) VaultErr.ErrNameExists;
						break;
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}

		/// <summary>
		/// Looks up the dates of up to two labels on an object through GetLabelDates, matching
		/// label names without regard to case and writing the matches into dateBegin and dateEnd.
		/// It returns Success when the procedure returns 0, ErrNoSuchLabel for any other return
		/// value, and ErrGettingLabelDates when reading fails.
		/// </summary>
		public static int GetLabelDates (VaultSqlConn conn, long nObjID, string strLabelBegin, string strLabelEnd, ref VaultDateTime dateBegin, ref VaultDateTime dateEnd)
		{
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{
				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetLabelDates"));

				SqlParameter aSqlParamObjID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjID.Value = nObjID;
				aSqlCmd.Parameters.Add(aSqlParamObjID);

				// Each label name is sent only when non-empty, so a caller can ask for just one of
				// the two dates.
				if (strLabelBegin != null && strLabelBegin.Length > 0)
				{
					SqlParameter aSqlParamLabelName1 = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("LabelName1Param"), System.Data.SqlDbType.NVarChar);
					aSqlParamLabelName1.Value = strLabelBegin;
					aSqlCmd.Parameters.Add(aSqlParamLabelName1);
				}

				if (strLabelEnd != null && strLabelEnd.Length > 0)
				{
					SqlParameter aSqlParamLabelName2 = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("LabelName2Param"), System.Data.SqlDbType.NVarChar);
					aSqlParamLabelName2.Value = strLabelEnd;
					aSqlCmd.Parameters.Add(aSqlParamLabelName2);
				}

				SqlParameter aSqlParamRetVal = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				aSqlParamRetVal.Direction = ParameterDirection.ReturnValue;
				aSqlCmd.Parameters.Add(aSqlParamRetVal);

				SqlDataReader reader = null;

				try
				{
					// A failure to start the command is thrown as ErrGettingLabelDates; failures
					// while reading rows are caught below and returned instead.
					reader = aSqlCmd.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch (Exception e)
				{
					conn.LogException(e);
					if (reader != null && reader.IsClosed == false) reader.Close();
					throw new VaultDbException((int) VaultErr.ErrGettingLabelDates);
				}
			
				// Stays in place if reading throws, so a read failure returns ErrGettingLabelDates
				// without an exception.
				nRetVal = (int) VaultErr.ErrGettingLabelDates;

				if (reader != null)
				{
					try 
					{
						while (reader.Read())
						{
							// Each row holds a label name in column 0 and its date in column 1.
							string curLabelName = reader.GetString(0);

							if (curLabelName != null)
							{
								// A row that matches strLabelBegin is never tested against
								// strLabelEnd, so when both names are the same only dateBegin is
								// set. A date is left unchanged when no row matches its label.
								if( string.Compare(curLabelName, strLabelBegin, true) == 0 ) 
								{
									dateBegin = new VaultDateTime(reader.GetDateTime(1).ToLocalTime(), VaultDateTime.LocalKind);
								} 
								else if( string.Compare(curLabelName, strLabelEnd, true) == 0 ) 
								{
									dateEnd = new VaultDateTime(reader.GetDateTime(1).ToLocalTime(), VaultDateTime.LocalKind);
								}
							}
						}

						// The reader must be closed before the return value is read, because
						// ADO.NET fills ReturnValue and output parameters only after the reader is
						// closed.
						if (reader.IsClosed == false)
							reader.Close();
						// Set to null so the finally block does not close it a second time.
						reader = null;

						// Procedure return 0 becomes Success, and any other value becomes
						// ErrNoSuchLabel, whatever dates were filled.
						nRetVal = ((int) aSqlParamRetVal.Value == 0) ? (int) VaultErr.Success : (int) VaultErr.ErrNoSuchLabel; // all done
					}
					catch (Exception e)
					{
						// The exception is logged and swallowed, leaving ErrGettingLabelDates as
						// the result.
						conn.LogException(e);
					}
					finally
					{
						if (reader != null && (reader.IsClosed == false) )
							reader.Close();
					}
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}


		/********************************************************************************
		* Rollback the latest version
		********************************************************************************/
		public static int RollbackFile (VaultSqlConn conn, int nRepID, long nObjID, 
			long nRollbackObjVerID, long nRollbackObjVersion, 
			long nFwdDeltaLen, long nFullDeltaLen, VaultDateTime dtMod,
			long nTxID, int nTxItem, string strItemPath, string strComment,
			ref long nObjVerID, ref long nObjVersion, ref int nMergeable, ref int nEOL,
			ref byte[] bufFwdDeltaFilePtr, ref byte[] bufFullDeltaFilePtr)
		{
			// Rolls a file back to the version given by nRollbackObjVerID and nRollbackObjVersion
			// through the RollbackFile procedure, sending the delta lengths and transaction
			// details. On success the new version ID, version number, mergeable flag, EOL and two
			// 16-byte delta pointers come back through the ref arguments; any exception is thrown
			// as ErrRollback.
			string strMethodName = null;
			int nRetVal = (int) VaultErr.ErrGeneric;

			if (conn != null)
			{				
				// Kept when the procedure returns a non-zero code, so such a result is reported
				// without an exception and without touching the ref arguments.
				nRetVal = (int) VaultErr.ErrOperationFailed;

				if (conn.GetLogLevel() == 1)
				{
					strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} started.", strMethodName));
				}

				SqlCommand aSqlCmd = conn.CreateSqlStoredProc(conn.GetDbResource("RollbackFile"));

				SqlParameter aSqlParamRepID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				aSqlParamRepID.Value = nRepID;
				aSqlCmd.Parameters.Add(aSqlParamRepID);

				SqlParameter aSqlParamObjID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjID.Value = nObjID;
				aSqlCmd.Parameters.Add(aSqlParamObjID);

				// The rollback target is sent through the RootObjVerID and RootObjVersion
				// parameters.
				SqlParameter aSqlParamRootObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RootObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamRootObjVerID.Value = nRollbackObjVerID;
				aSqlCmd.Parameters.Add(aSqlParamRootObjVerID);

				SqlParameter aSqlParamRootObjVersion = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("RootObjVersionParam"), System.Data.SqlDbType.BigInt);
				aSqlParamRootObjVersion.Value = nRollbackObjVersion;
				aSqlCmd.Parameters.Add(aSqlParamRootObjVersion);

				SqlParameter aSqlParamModDate = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);
				// Clamped to the SQL DateTime range and sent as universal time, as in the other
				// write methods.
				if (dtMod < VaultDateTime.MinSQLValue) dtMod = VaultDateTime.MinSQLValue;
				else if (dtMod > VaultDateTime.MaxSQLValue) dtMod = VaultDateTime.MaxSQLValue;
				aSqlParamModDate.Value = dtMod.ToUniversalDateTime();
				aSqlCmd.Parameters.Add(aSqlParamModDate);
			
				SqlParameter aSqlParamTxID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamTxID.Value = nTxID;
				aSqlCmd.Parameters.Add(aSqlParamTxID);

				SqlParameter aSqlParamTxItem = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				aSqlParamTxItem.Value = nTxItem;
				aSqlCmd.Parameters.Add(aSqlParamTxItem);

				SqlParameter aSqlParamItemPath = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				aSqlParamItemPath.Value = strItemPath;
				aSqlCmd.Parameters.Add(aSqlParamItemPath);

				// Sent only when non-empty and cut to 2304 characters, as in ChangeProperty.
				if (strComment != null && strComment.Length > 0)
				{
					SqlParameter aSqlParamTxComment = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					aSqlParamTxComment.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					aSqlCmd.Parameters.Add(aSqlParamTxComment);
				}
			
				SqlParameter aSqlParam_FwdDeltaLen = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ForwardDeltaLengthParam"), System.Data.SqlDbType.BigInt);
				aSqlParam_FwdDeltaLen.Value = nFwdDeltaLen;
				aSqlCmd.Parameters.Add(aSqlParam_FwdDeltaLen);

				SqlParameter aSqlParam_FullDeltaLen = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("FullDeltaLengthParam"), System.Data.SqlDbType.BigInt);
				aSqlParam_FullDeltaLen.Value = nFullDeltaLen;
				aSqlCmd.Parameters.Add(aSqlParam_FullDeltaLen);

				SqlParameter aSqlParamObjVerID = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjVerID.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamObjVerID);
			
				SqlParameter aSqlParamObjVersion = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ObjVersionParam"), System.Data.SqlDbType.BigInt);
				aSqlParamObjVersion.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamObjVersion);

				SqlParameter aSqlParamMergeable = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("MergeableParam"), System.Data.SqlDbType.SmallInt);
				aSqlParamMergeable.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamMergeable);
		
				SqlParameter aSqlParamEOL = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("EOLIDParam"), System.Data.SqlDbType.SmallInt);
				aSqlParamEOL.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamEOL);

				// Binary outputs sized to 16 bytes, the length of the pointer buffers returned to
				// the caller.
				SqlParameter aSqlParamFwdDeltaFilePtr = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ForwardDeltaFilePtrParam"), System.Data.SqlDbType.Binary, 16);
				aSqlParamFwdDeltaFilePtr.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamFwdDeltaFilePtr);

				SqlParameter aSqlParamFullDeltaFilePtr = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("FullDeltaFilePtrParam"), System.Data.SqlDbType.Binary, 16);
				aSqlParamFullDeltaFilePtr.Direction = ParameterDirection.Output;
				aSqlCmd.Parameters.Add(aSqlParamFullDeltaFilePtr);

				SqlParameter aSqlParamRetVal = new System.Data.SqlClient.SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				aSqlParamRetVal.Direction = ParameterDirection.ReturnValue;
				aSqlCmd.Parameters.Add(aSqlParamRetVal);

				try
				{
					aSqlCmd.ExecuteNonQuery();
					// The return value is read after ExecuteNonQuery completes, when the output
					// parameters have been filled.
					int nSqlRetVal = (int) aSqlParamRetVal.Value;
					if (nSqlRetVal == (int) VaultErr.Success)
					{
						nRetVal = (int) VaultErr.Success;
				
						nObjVerID = ((long) aSqlParamObjVerID.Value);
						nObjVersion = ((long) aSqlParamObjVersion.Value);
						// The caller's nMergeable is overwritten only when the procedure returns a
						// non-null value.
						if (aSqlParamMergeable.Value != System.DBNull.Value)
							nMergeable = ((short) aSqlParamMergeable.Value);
						// EOL defaults to Unchanged and is replaced only by a non-null value above
						// Undefined, so a returned Undefined still reports Unchanged.
						nEOL = (int) VaultUtils.EOLID.Unchanged;
						if (aSqlParamEOL.Value != System.DBNull.Value && (((short) aSqlParamEOL.Value) > (int) VaultUtils.EOLID.Undefined)) // DB_EOL_UNDEFINED
							nEOL = (int) ((short) aSqlParamEOL.Value);
						// Each pointer buffer is replaced only when the procedure returns a value;
						// otherwise the caller's array is kept.
						if (aSqlParamFwdDeltaFilePtr.Value != System.DBNull.Value)
							bufFwdDeltaFilePtr = (byte[]) aSqlParamFwdDeltaFilePtr.Value;
						if (aSqlParamFullDeltaFilePtr.Value != System.DBNull.Value)
							bufFullDeltaFilePtr = (byte[]) aSqlParamFullDeltaFilePtr.Value;
					}
				}
				catch (Exception e)
				{
					// Covers both execution errors and cast errors while reading outputs, which
					// all become ErrRollback and skip the finish log message.
					conn.LogException(e);
					nRetVal = (int) VaultErr.ErrRollback;
					throw new VaultDbException(nRetVal);
				}
			}

			if (strMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.FunctionCall, string.Format("DB: {0} finished.", strMethodName));
			}

			return nRetVal;
		}
	}
}
