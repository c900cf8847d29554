/*
 * Wraps the database stored procedures that add files and folders, check in file changes, drop
 * full deltas, read a file's lock status, lock a repository and delete filesystem objects. Each
 * method checks the connection, optionally logs its start and finish, and builds a
 * stored-procedure command whose procedure and parameter names mostly come from
 * conn.GetDbResource. It then runs the command with ExecuteNonQuery, reads output or return
 * parameters and maps the outcome to a VaultErrCodes value. LockRepository builds its command and
 * hands execution to CreateDBLockObject, which turns sp_getapplock status codes into error codes.
 * Most methods log a database exception and rethrow it as VaultDbException, but GetFileLockStatus
 * returns an error code instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using VaultServiceBase;
using VaultLib;

namespace VaultServiceSQL
{
	public partial class VaultSqlSCC : VaultSqlBase
	{	
		/// <summary>
		/// Reads one object's lock status through the GetFileLockStatus procedure and returns both
		/// a result code and the raw status byte. Unlike the other methods here, a null connection
		/// throws VaultDbException with VAULT_ERR_GENERIC, and a database failure is logged and
		/// returned as VAULT_ERR_DB_SQLEXECUTE rather than thrown.
		/// </summary>
		public static int GetFileLockStatus(VaultSqlConn conn, 
			int nRepID, 
			long nObjID,
			int nCurrentUserID, 
			out byte cbStatus)
		{
			// cbStatus stays 255 (0xFF) on every path except a real lock status, so callers can
			// treat 0xFF as "no usable lock status".
			cbStatus = 255;
			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				// The method name is captured only at function-level logging, and the non-null
				// name is what later triggers the matching "finished" message.
				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetFileLockStatus"));

				SqlParameter curRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				curRepID.Value = nRepID;
				cmd.Parameters.Add(curRepID);

				SqlParameter curObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				curObjID.Value = nObjID;
				cmd.Parameters.Add(curObjID);

				// This parameter name is a literal rather than a resource lookup, so it must match
				// the procedure's declared parameter exactly.
				SqlParameter curUserID = new SqlParameter("@currentuserid", System.Data.SqlDbType.Int);
				curUserID.Value = nCurrentUserID;
				cmd.Parameters.Add(curUserID);

				// The TinyInt output is boxed as a byte by ADO.NET, which is what the (byte)
				// unboxing cast after execution depends on.
				SqlParameter curstatus = new SqlParameter(conn.GetDbResource("RetValParam"), System.Data.SqlDbType.TinyInt);
				curstatus.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(curstatus);

				try 
				{
					cmd.ExecuteNonQuery();
					// A NULL status output is taken to mean the object was not found, giving
					// VAULT_ERR_FILE_DOESNOTEXIST with cbStatus left at 0xFF.
					if (curstatus.Value != System.DBNull.Value)
					{
						cbStatus = (byte)curstatus.Value;
						// Only a status that is neither 0xFF nor NOTLOCKED counts as success, and
						// only in that case does the caller receive the procedure's value in
						// cbStatus.
						if ((cbStatus != 0xFF) && (cbStatus != (byte)VaultLockStatus.NOTLOCKED))
						{
							nRet = (int) VaultErrCodes.VAULT_OK;
						}
						else
						{
							// Example: if the procedure returns 0xFF the result is
							// VAULT_ERR_FILE_IS_LOCKED; if it returns the NOTLOCKED value the
							// result is VAULT_ERR_FILE_NOTLOCKED.
							if (cbStatus == (byte)VaultLockStatus.NOTLOCKED)
								nRet = (int) VaultErrCodes.VAULT_ERR_FILE_NOTLOCKED;
							else
								nRet = (int) VaultErrCodes.VAULT_ERR_FILE_IS_LOCKED;
							
							// Both failure branches reset cbStatus to 0xFF, so a NOTLOCKED byte
							// never reaches the caller through the out parameter.
							cbStatus = 0xFF;
						}
					}
					else
					{
						nRet = (int) VaultErrCodes.VAULT_ERR_FILE_DOESNOTEXIST;
					}
				}
				catch (Exception e)
				{
					// The exception is swallowed after logging, and the SQL error code is
					// returned.
					conn.LogException(e);
					nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTE;
				}
			}
			else
			{
				throw new VaultDbException(nRet);
			}


			// Reached only when conn was non-null, because a null connection has already thrown.
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}

			return nRet;
		}


		/// <summary>
		/// Inserts a new file record through the AddFile procedure. It sends the name, lengths,
		/// CRC, modification date and transaction details, then copies the new ids, version,
		/// mergeable flag, EOL setting and a 16-byte file pointer into the ref arguments. The ref
		/// values change only when the procedure's return value is VAULT_OK. A non-OK return value
		/// gives VAULT_ERR_DB_SQLEXECUTE without throwing. A null connection returns
		/// VAULT_ERR_GENERIC with nothing executed or logged.
		/// </summary>
		public static int AddFileInfo(VaultSqlConn conn, 
			int nRepID,
			string strName, 
			long nFileLength, 
			long nFileDeltaLength,
			uint nFileCRC,
			VaultDateTime dtMod, 
			long nTxID,
			int nTxItem,
			string strItemPath,
			string strComment,
			ref long nObjID,
			ref long nObjVerID,
			ref long nObjVersion,
			ref int nMergeable, 
			ref int nEOL,
			ref byte[] fileptr)
		{
			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				// This becomes the result whenever the procedure runs but its return value is not
				// VAULT_OK, so the procedure's own error code is not passed on.
				nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTE;

				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}


				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddFile"));

				SqlParameter curRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				curRepID.Value = nRepID;
				cmd.Parameters.Add(curRepID);

				SqlParameter name = new SqlParameter(conn.GetDbResource("NameParam"), System.Data.SqlDbType.NVarChar, 256);
				// strName must not be null, because its Length is read here outside the try. Names
				// longer than 256 characters are cut to fit the NVarChar(256) column; for example,
				// a 300-character name sends its first 256.
				name.Value = (strName.Length <= 256) ? strName : strName.Substring(0, 256);
				cmd.Parameters.Add(name);

				SqlParameter filelen = new SqlParameter(conn.GetDbResource("FileLengthParam"), System.Data.SqlDbType.BigInt);
				filelen.Value = nFileLength;
				cmd.Parameters.Add(filelen);

				SqlParameter filedeltalen = new SqlParameter(conn.GetDbResource("FileDeltaLengthParam"), System.Data.SqlDbType.BigInt);
				filedeltalen.Value = nFileDeltaLength;
				cmd.Parameters.Add(filedeltalen);

				SqlParameter filecrc = new SqlParameter(conn.GetDbResource("FileCRCParam"), System.Data.SqlDbType.Int);
				// The unsigned CRC is reinterpreted as a signed Int for SQL, and in the default
				// unchecked context the bits are kept, so 0xFFFFFFFF is stored as -1.
				filecrc.Value = (int) nFileCRC;
				cmd.Parameters.Add(filecrc);

				SqlParameter moddate = new SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);
			
				// The date is clamped to VaultDateTime's SQL bounds before conversion, because the
				// SQL DateTime type covers a narrower range than .NET dates and an out-of-range
				// value would make the command fail.
				if (dtMod < VaultDateTime.MinSQLValue) 
				{
					dtMod = VaultDateTime.MinSQLValue;
				}
				else if (dtMod > VaultDateTime.MaxSQLValue)
				{
					dtMod = VaultDateTime.MaxSQLValue;
				}

				moddate.Value = dtMod.ToUniversalDateTime();
				cmd.Parameters.Add(moddate);

				SqlParameter txid = new SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				txid.Value = nTxID;
				cmd.Parameters.Add(txid);

				SqlParameter itempath = new SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				itempath.Value = strItemPath;
				cmd.Parameters.Add(itempath);

				SqlParameter txitem = new SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				txitem.Value = nTxItem;
				cmd.Parameters.Add(txitem);

				// A null or empty comment leaves the parameter out entirely, so the procedure's
				// own default applies. Longer comments are cut to 2304 characters.
				if ((strComment != null) && (strComment.Length > 0))
				{
					SqlParameter txComment = new SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					txComment.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					cmd.Parameters.Add(txComment);
				}

				SqlParameter objid = new SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				// InputOutput sends the caller's nObjID to the procedure and, on success, replaces
				// it with the id the procedure returns.
				objid.Direction = System.Data.ParameterDirection.InputOutput;
				objid.Value = nObjID;
				cmd.Parameters.Add(objid);

				SqlParameter objverid = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				objverid.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objverid);

				SqlParameter objversion = new SqlParameter(conn.GetDbResource("ObjVersionParam"), System.Data.SqlDbType.BigInt);
				objversion.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objversion);

				// The file pointer comes back as a fixed 16-byte binary value and is passed to the
				// caller as is.
				SqlParameter fileptrparam = new SqlParameter(conn.GetDbResource("FilePtrParam"), System.Data.SqlDbType.Binary, 16);
				fileptrparam.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(fileptrparam);

				SqlParameter eol = new SqlParameter(conn.GetDbResource("EOLIDParam"), System.Data.SqlDbType.SmallInt);
				eol.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(eol);

				SqlParameter mergeable = new SqlParameter(conn.GetDbResource("MergeableParam"), System.Data.SqlDbType.SmallInt);
				mergeable.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(mergeable);
			
				// The procedure's RETURN value is what decides success; the output parameters are
				// read only after it equals VAULT_OK.
				SqlParameter errval = new SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				errval.Direction = System.Data.ParameterDirection.ReturnValue;
				cmd.Parameters.Add(errval);

				try 
				{
					cmd.ExecuteNonQuery();
	
					if ((int) errval.Value == (int) VaultErrCodes.VAULT_OK)
					{
						nRet = (int) VaultErrCodes.VAULT_OK;
						nObjID = (long) objid.Value;
						nObjVerID = (long) objverid.Value;
						nObjVersion = (long) objversion.Value;
						// whether the procedure stored the file as mergeable (by the repository's mergeable file types)
						nMergeable = (short) mergeable.Value;
						// EOL defaults to NONE and takes the procedure's value only when the
						// output is non-null and greater than zero. For example, 0 or NULL gives
						// NONE.
						nEOL = (int)VaultFileEOLStatus.VAULT_EOLSTATUS_NONE;
						if ((eol.Value != System.DBNull.Value) &&
							(((short) eol.Value) > (short) 0))
						{
							nEOL = (short) eol.Value;
						}

						// When the pointer output is NULL, the caller's fileptr array is left as
						// it was passed in.
						if (fileptrparam.Value != System.DBNull.Value)
						{
							fileptr = (byte[]) fileptrparam.Value;
						}
					}
				}
				catch (Exception e)
				{
					// Any failure inside the try, including an unboxing cast of an output value,
					// is logged and rethrown as VaultDbException with
					// VAULT_ERR_DB_SQLEXECUTENONQUERY.
					conn.LogException(e);
					nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTENONQUERY;
					throw new VaultDbException(nRet);
				}
			}
			
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}

			return nRet;
		}




		
		/// <summary>
		/// Records a new version of an existing file (nObjID) through the CheckInFile procedure. It
		/// follows the same pattern as AddFileInfo, but sends forward and full delta lengths plus
		/// an already-modified-in-transaction flag. It returns two 16-byte pointers, one for each
		/// delta. Outputs are copied only when the procedure returns VAULT_OK; otherwise
		/// VAULT_ERR_DB_SQLEXECUTE is returned, and database exceptions are rethrown as
		/// VaultDbException.
		/// </summary>
		public static int CheckInFileInfo(VaultSqlConn conn, 
			int nRepID,
			long nObjID, 
			long nFileLength,
			long nForwardDeltaLength,
			long nFullDeltaLength,
			uint nFileCRC, 
			VaultDateTime dtMod, 
			long nTxID,
			int nTxItem,
			string strItemPath,
			string strComment,
			bool bAlreadyModifiedInTx,
			ref long nObjVerID,
			ref long nObjVersion,
			ref int nMergeable, 
			ref int eol,
			ref byte[] forwardDeltafileptr,
			ref byte[] fullDeltafileptr)
		{
			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTE;

				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}
				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("CheckInFile"));

				SqlParameter curRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				curRepID.Value = nRepID;
				cmd.Parameters.Add(curRepID);

				SqlParameter curObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				curObjID.Value = nObjID;
				cmd.Parameters.Add(curObjID);

				SqlParameter filelen = new SqlParameter(conn.GetDbResource("FileLengthParam"), System.Data.SqlDbType.BigInt);
				filelen.Value = nFileLength;
				cmd.Parameters.Add(filelen);

				SqlParameter forwarddeltalen = new SqlParameter(conn.GetDbResource("ForwardDeltaLengthParam"), System.Data.SqlDbType.BigInt);
				forwarddeltalen.Value = nForwardDeltaLength;
				cmd.Parameters.Add(forwarddeltalen);
			
				SqlParameter fulldeltalen = new SqlParameter(conn.GetDbResource("FullDeltaLengthParam"), System.Data.SqlDbType.BigInt);
				fulldeltalen.Value = nFullDeltaLength;
				cmd.Parameters.Add(fulldeltalen);

				SqlParameter filecrc = new SqlParameter(conn.GetDbResource("FileCRCParam"), System.Data.SqlDbType.Int);
				filecrc.Value = (int) nFileCRC;
				cmd.Parameters.Add(filecrc);

				SqlParameter moddate = new SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);

				if (dtMod < VaultDateTime.MinSQLValue) 
				{
					dtMod = VaultDateTime.MinSQLValue;
				}
				else if (dtMod > VaultDateTime.MaxSQLValue)
				{
					dtMod = VaultDateTime.MaxSQLValue;
				}
				moddate.Value = dtMod.ToUniversalDateTime();
				cmd.Parameters.Add(moddate);

				SqlParameter txid = new SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				txid.Value = nTxID;
				cmd.Parameters.Add(txid);

				SqlParameter txitem = new SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				txitem.Value = nTxItem;
				cmd.Parameters.Add(txitem);

				SqlParameter itempath = new SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				itempath.Value = strItemPath;
				cmd.Parameters.Add(itempath);

				if ((strComment != null) && (strComment.Length > 0))
				{
					SqlParameter txComment = new SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					txComment.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					cmd.Parameters.Add(txComment);
				}

				// Another literal parameter name, sent as a SQL bit from the bool.
				SqlParameter alreadymodified = new SqlParameter("@alreadymodifiedintx", System.Data.SqlDbType.Bit);
				alreadymodified.Value = bAlreadyModifiedInTx;
				cmd.Parameters.Add(alreadymodified);

				SqlParameter objverid = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				objverid.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objverid);

				SqlParameter objversion = new SqlParameter(conn.GetDbResource("ObjVersionParam"), System.Data.SqlDbType.BigInt);
				objversion.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objversion);

				SqlParameter mergeable = new SqlParameter(conn.GetDbResource("MergeableParam"), System.Data.SqlDbType.SmallInt);
				mergeable.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(mergeable);

				SqlParameter eolid = new SqlParameter(conn.GetDbResource("EOLIDParam"), System.Data.SqlDbType.SmallInt);
				eolid.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(eolid);

				SqlParameter forwarddeltaptr = new SqlParameter(conn.GetDbResource("ForwardDeltaFilePtrParam"), System.Data.SqlDbType.Binary, 16);
				forwarddeltaptr.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(forwarddeltaptr);

				SqlParameter fulldeltaptr = new SqlParameter(conn.GetDbResource("FullDeltaFilePtrParam"), System.Data.SqlDbType.Binary, 16);
				fulldeltaptr.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(fulldeltaptr);
			
				SqlParameter errval = new SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				errval.Direction = System.Data.ParameterDirection.ReturnValue;
				cmd.Parameters.Add(errval);

				try 
				{
					cmd.ExecuteNonQuery();
	
					// Any non-OK return value leaves every ref argument untouched.
					if ((int) errval.Value == (int) VaultErrCodes.VAULT_OK)
					{
						nRet = (int) VaultErrCodes.VAULT_OK;
						nObjVerID = (long) objverid.Value;
						nObjVersion = (long) objversion.Value;
						nMergeable = (short) mergeable.Value;
						eol = (int) VaultFileEOLStatus.VAULT_EOLSTATUS_NONE;
						// Only a positive EOL id replaces the NONE default; zero or a negative
						// value keeps NONE.
						if ((short) eolid.Value > (short) 0)
						{
							eol = (short) eolid.Value;
						}

						if (forwarddeltaptr.Value != System.DBNull.Value)
						{
							forwardDeltafileptr = (byte[]) forwarddeltaptr.Value;
						}
						// Each delta pointer is copied independently, so one can be returned while
						// the other keeps the caller's array.
						if (fulldeltaptr.Value != System.DBNull.Value)
						{
							fullDeltafileptr = (byte[]) fulldeltaptr.Value;
						}
					}
				}
				catch (Exception e)
				{
					// Failures are logged and rethrown with VAULT_ERR_DB_SQLEXECUTENONQUERY, the
					// same code AddFileInfo uses.
					conn.LogException(e);
					nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTENONQUERY;
					throw new VaultDbException(nRet);
				}
			}
			
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}

			return nRet;
		}


		/// <summary>
		/// Runs the DeleteFullDelta procedure for one object version id. No return value or output
		/// is read, so success simply means ExecuteNonQuery did not throw.
		/// </summary>
		public static int DeleteFullDelta(VaultSqlConn conn, 
			long nObjVerID)
		{
			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTE;

				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteFullDelta"));

				SqlParameter curObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				curObjVerID.Value = nObjVerID;
				cmd.Parameters.Add(curObjVerID);

				try 
				{
					cmd.ExecuteNonQuery();
	
					// VAULT_OK is set whenever execution completes, whatever the procedure did
					// internally.
					nRet = (int) VaultErrCodes.VAULT_OK;
				}
				catch (Exception e)
				{
					conn.LogException(e);
					// The exception is logged and rethrown as VaultDbException carrying
					// VAULT_ERR_DB_SQLEXECUTEREADER.
					nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTEREADER;
					throw new VaultDbException(nRet);
				}
			}
			
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}
			return nRet;
		}



		/// <summary>
		/// Inserts a folder record through the AddFolder procedure. It sends the same truncated
		/// name, clamped date, transaction fields and optional comment as AddFileInfo, and returns
		/// the new object id, version id and version on success. The object id here is a pure
		/// output, so the incoming nObjID value is never sent.
		/// </summary>
		public static int AddFolder(VaultSqlConn conn, 
			int nRepID,
			string strName, 
			VaultDateTime dtModDate,
			long nTxID,
			int nTxItem,
			string strItemPath,
			string strComment,
			ref long nObjID,
			ref long nObjVerID,
			ref long nObjVersion)
		{
			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTE;

				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddFolder"));

				SqlParameter curRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				curRepID.Value = nRepID;
				cmd.Parameters.Add(curRepID);

				SqlParameter name = new SqlParameter(conn.GetDbResource("NameParam"), System.Data.SqlDbType.NVarChar, 256);
				name.Value = (strName.Length <= 256) ? strName : strName.Substring(0, 256);
				cmd.Parameters.Add(name);

				SqlParameter moddate = new SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);
			
				if (dtModDate < VaultDateTime.MinSQLValue) 
				{
					dtModDate = VaultDateTime.MinSQLValue;
				}
				else if (dtModDate > VaultDateTime.MaxSQLValue)
				{
					dtModDate = VaultDateTime.MaxSQLValue;
				}
				moddate.Value = dtModDate.ToUniversalDateTime();
				cmd.Parameters.Add(moddate);

				SqlParameter txid = new SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				txid.Value = nTxID;
				cmd.Parameters.Add(txid);

				SqlParameter txitem = new SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				txitem.Value = nTxItem;
				cmd.Parameters.Add(txitem);

				SqlParameter itempath = new SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				itempath.Value = strItemPath;
				cmd.Parameters.Add(itempath);

				if ((strComment != null) && (strComment.Length > 0))
				{
					SqlParameter txComment = new SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					txComment.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					cmd.Parameters.Add(txComment);
				}

				// Output only: the caller's nObjID is overwritten on success and unchanged
				// otherwise.
				SqlParameter objid = new SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				objid.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objid);

				SqlParameter objverid = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				objverid.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objverid);

				SqlParameter objversion = new SqlParameter(conn.GetDbResource("ObjVersionParam"), System.Data.SqlDbType.BigInt);
				objversion.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(objversion);
			
				SqlParameter errval = new SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
				errval.Direction = System.Data.ParameterDirection.ReturnValue;
				cmd.Parameters.Add(errval);

				try 
				{
					cmd.ExecuteNonQuery();
	
					// A non-OK return value keeps nRet at VAULT_ERR_DB_SQLEXECUTE and returns it
					// without throwing.
					if ((int) errval.Value == (int) VaultErrCodes.VAULT_OK)
					{
						nRet = (int) VaultErrCodes.VAULT_OK;
						nObjID = (long) objid.Value;
						nObjVerID = (long) objverid.Value;
						nObjVersion = (long) objversion.Value;
					}
				}
				catch (Exception e)
				{
					// The thrown exception carries nRet as it stands, which is
					// VAULT_ERR_DB_SQLEXECUTE when ExecuteNonQuery itself fails.
					conn.LogException(e);
					throw new VaultDbException(nRet);
				}
			}
			
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}
			return nRet;
		}

		/// <summary>
		/// common code to create DB Lock
		/// </summary> 
		public static int CreateDBLockObject(VaultSqlConn conn, SqlCommand cmd, int nDefaultRetVal)
		{
			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				// Callers supply the code that nRet starts from; after a successful execution the
				// switch below overwrites it.
				nRet = nDefaultRetVal;
				
				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}

				//if parameter isn't there then parameter names don't match or error in parameters
				string retvalparmname = conn.GetDbResource("ErrValReturn");
				SqlParameter errval = null;
				// Reuses a return-value parameter the caller already added, looked up by the
				// resource name, or adds one, so the caller does not need to create it.
				if (cmd.Parameters != null)
				{
					if (!cmd.Parameters.Contains(retvalparmname))
					{
						errval = new SqlParameter(conn.GetDbResource("ErrValReturn"), System.Data.SqlDbType.Int);
						errval.Direction = System.Data.ParameterDirection.ReturnValue;
						cmd.Parameters.Add(errval);
					}
					else
					{
						errval = cmd.Parameters[retvalparmname];
					}
				}


				try 
				{
					cmd.ExecuteNonQuery();

					// errval is null if cmd.Parameters was null; the resulting exception is caught
					// below and rethrown as VaultDbException.
					int nResult = (int) errval.Value;

					// The two granted codes map to VAULT_OK. Every other code, including unknown
					// ones, maps to VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT, so only the error log
					// shows which case happened.
					switch (nResult)
					{
						case (int)VaultDbLockStatus.VAULT_DBLOCK_GRANTED_IMMEDIATE:
						case (int)VaultDbLockStatus.VAULT_DBLOCK_GRANTED_AFTER_WAIT:
							nRet = (int) VaultErrCodes.VAULT_OK;
							break;
						case (int)VaultDbLockStatus.VAULT_DBLOCK_TIMEDOUT:
							conn.LogMessage(VaultLogEntryType.ERROR, "Timed out waiting for repository lock.");
							nRet = (int) VaultErrCodes.VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT;
							break;
						case (int)VaultDbLockStatus.VAULT_DBLOCK_CANCELLED:
							conn.LogMessage(VaultLogEntryType.ERROR, "Repository lock request was cancelled.");
							nRet = (int) VaultErrCodes.VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT;
							break;
						case (int)VaultDbLockStatus.VAULT_DBLOCK_DEADLOCK_VICTIM:
							conn.LogMessage(VaultLogEntryType.ERROR, "Repository lock request was chosen as deadlock victim.");
							nRet = (int) VaultErrCodes.VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT;
							break;
						case (int)VaultDbLockStatus.VAULT_DBLOCK_INVALIDPARAM:
							conn.LogMessage(VaultLogEntryType.ERROR, "Invalid call to sp_getapplock when trying to lock repository.");
							nRet = (int) VaultErrCodes.VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT;
							break;
						default:
							conn.LogMessage(VaultLogEntryType.ERROR, "sp_getapplock returned unknown code (" + nResult + ") when trying to lock repository.");
							nRet = (int) VaultErrCodes.VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT;
							break;
					}
				}
				catch (Exception e)
				{
					// Execution failures are logged and rethrown with VAULT_ERR_DB_SQLEXECUTE, not
					// with the caller's default code.
					conn.LogException(e);
					throw new VaultDbException((int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTE);
				}
			}

			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}

			return nRet;
		}

		/// <summary>
		/// Builds the LockRepository procedure call with the repository id and the NORMAL lock
		/// type, then passes it to CreateDBLockObject to execute and interpret. With function-level
		/// logging on, the helper's start and finish messages appear nested inside this method's
		/// own.
		/// </summary>
		public static int LockRepository(VaultSqlConn conn, 
			int nRepID)
		{

			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				// This VAULT_OK is replaced by the helper's result below; only a null connection
				// returns VAULT_ERR_GENERIC without running anything.
				nRet = (int) VaultErrCodes.VAULT_OK;

				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("LockRepository"));

				SqlParameter currepid = new SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				currepid.Value = nRepID;
				cmd.Parameters.Add(currepid);

				SqlParameter curLockType = new SqlParameter(conn.GetDbResource("LockTypeParam"), System.Data.SqlDbType.TinyInt);
				curLockType.Value = (byte)VaultDbLockType.VAULT_DBLOCKTYPE_NORMAL;
				cmd.Parameters.Add(curLockType);

				// The return-value parameter is not added here, because CreateDBLockObject adds it
				// when it is missing.
				nRet = CreateDBLockObject(conn, cmd, (int) VaultErrCodes.VAULT_ERR_REPAPI_LOCKREQUEST_TIMEOUT);
			}
			
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}

			return nRet;
		}



		#region Delete Sections

		/// <summary>
		/// Deletes a filesystem object through the DeleteFSObject procedure and returns the new
		/// deletion id through nDeletionID. It sends the acting user and host, the object, version
		/// and owner-folder ids, the transaction fields, an optional comment, optional share XML
		/// and a system-delete flag. Any execution failure is logged and rethrown as
		/// VaultDbException with VAULT_ERR_DB_SQLEXECUTEREADER_DELETEFILE.
		/// </summary>
		public static int DeleteFromDB(
			int nUserID,
			string strHostname,
			VaultSqlConn conn, 
			int nRepID,
			long nObjID,
			long nObjVerID,
			long nOwnerFolderID,
			long nTxID,
			int nTxItem,
			string strItemPath,
			string strComment,
			VaultDateTime dtMod,
			string strShareObjIDPathXml,
			ushort nSystemDelete,
			out long nDeletionID)
		{
			// nDeletionID is set before anything else, so it is 0 whenever no deletion id is read,
			// including for a null connection.
			nDeletionID = 0;

			string strRetMethodName = null;
			int nRet = (int) VaultErrCodes.VAULT_ERR_GENERIC;

			if (conn != null)
			{
				nRet = (int) VaultErrCodes.VAULT_OK;

				if (conn.GetLogLevel() == (int)VaultDbLogLevel.VAULT_DBLOGLEVEL_FUNCTION)
				{
					strRetMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " started.");
				}

				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteFSObject"));

				SqlParameter userid = new SqlParameter(conn.GetDbResource("UserIDParam"), System.Data.SqlDbType.Int);
				userid.Value = nUserID;
				cmd.Parameters.Add(userid);

				SqlParameter shostname = new SqlParameter(conn.GetDbResource("HostnameParam"), System.Data.SqlDbType.NVarChar, 256);
				shostname.Value = strHostname;
				cmd.Parameters.Add(shostname);

				SqlParameter curRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), System.Data.SqlDbType.Int);
				curRepID.Value = nRepID;
				cmd.Parameters.Add(curRepID);

				SqlParameter objid = new SqlParameter(conn.GetDbResource("ObjIDParam"), System.Data.SqlDbType.BigInt);
				objid.Value = nObjID;
				cmd.Parameters.Add(objid);

				SqlParameter curObjVerID = new SqlParameter(conn.GetDbResource("ObjVerIDParam"), System.Data.SqlDbType.BigInt);
				curObjVerID.Value = nObjVerID;
				cmd.Parameters.Add(curObjVerID);

				SqlParameter ownerfolderid = new SqlParameter(conn.GetDbResource("OwnerFolderIDParam"), System.Data.SqlDbType.BigInt);
				ownerfolderid.Value = nOwnerFolderID;
				cmd.Parameters.Add(ownerfolderid);

				// Unlike the add and check-in methods, dtMod is not clamped here, so it must
				// already be within the SQL DateTime range.
				SqlParameter moddate = new SqlParameter(conn.GetDbResource("ModDateParam"), System.Data.SqlDbType.DateTime);
				moddate.Value = dtMod.ToUniversalDateTime();
				cmd.Parameters.Add(moddate);

				SqlParameter txid = new SqlParameter(conn.GetDbResource("TxIDParam"), System.Data.SqlDbType.BigInt);
				txid.Value = nTxID;
				cmd.Parameters.Add(txid);

				SqlParameter txitem = new SqlParameter(conn.GetDbResource("TxItemParam"), System.Data.SqlDbType.Int);
				txitem.Value = nTxItem;
				cmd.Parameters.Add(txitem);

				SqlParameter itempath = new SqlParameter(conn.GetDbResource("ItemPathParam"), System.Data.SqlDbType.NVarChar, 1024);
				itempath.Value = strItemPath;
				cmd.Parameters.Add(itempath);

				if ((strComment != null) && (strComment.Length > 0))
				{
					SqlParameter txComment = new SqlParameter(conn.GetDbResource("TxCommentParam"), System.Data.SqlDbType.NVarChar, 2304);
					txComment.Value = (strComment.Length <= 2304) ? strComment : strComment.Substring(0, 2304);
					cmd.Parameters.Add(txComment);
				}

				// The XML is sent as NText only when it is non-empty; otherwise the parameter is
				// left out and the procedure's default applies.
				if ((strShareObjIDPathXml != null) && (strShareObjIDPathXml.Length > 0))
				{
					SqlParameter xml = new SqlParameter(conn.GetDbResource("XmlParam"), System.Data.SqlDbType.NText);
					xml.Value = strShareObjIDPathXml;
					cmd.Parameters.Add(xml);
				}

				// The ushort flag goes into a TinyInt column, so it must stay within 0 to 255.
				SqlParameter systemdelete = new SqlParameter(conn.GetDbResource("SystemDeleteParam"), System.Data.SqlDbType.TinyInt);
				systemdelete.Value = nSystemDelete;
				cmd.Parameters.Add(systemdelete);

				SqlParameter deletionID = new SqlParameter(conn.GetDbResource("DeletionIDParam"), System.Data.SqlDbType.BigInt);
				deletionID.Value = (int)0;
				deletionID.Direction = System.Data.ParameterDirection.Output;
				cmd.Parameters.Add(deletionID);

				try 
				{
					cmd.ExecuteNonQuery();
					// The BigInt output unboxes as a long. If the procedure leaves it NULL, this
					// cast throws and the catch turns it into a VaultDbException.
					nDeletionID = (long) deletionID.Value;
					nRet = (int) VaultErrCodes.VAULT_OK;
				}
				catch (Exception e)
				{
					conn.LogException(e);
					nRet = (int) VaultErrCodes.VAULT_ERR_DB_SQLEXECUTEREADER_DELETEFILE;
					throw new VaultDbException(nRet);
				}
			}
			
			if (strRetMethodName != null)
			{
				conn.LogMessage(VaultLogEntryType.INFORMATION, "DB: " + strRetMethodName + " finished.");
			}

			return nRet;
		}

		#endregion
	}
}
