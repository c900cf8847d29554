/*
 * Static data-access helpers on VaultSqlSCC that each wrap one stored procedure: releasing locks,
 * sharing objects, testing version ownership, branching, and creating, deleting or checking
 * per-session branch sandboxes. The procedure and parameter names are looked up through
 * conn.GetDbResource. Each method builds a SqlCommand, binds typed parameters and usually a
 * return-value parameter, runs it, and turns the procedure's integer result into a VAULT_ERROR
 * code. All share one shape: the result is VAULTDB_E_INTERNAL when conn is null, then a connection
 * or failure default, and start/finish messages are logged only at log level 1. They differ in
 * whether a database failure is thrown as VaultDbException or only logged and returned as a code,
 * while DecodeDBBranchCode maps branch error numbers without the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Collections.Specialized;

using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	public partial class VaultSqlSCC : VaultSqlBase
	{

		#region Check-in utilities

		/// <summary>
		/// Runs the ReleaseLocks procedure for one user, host and repository with strXml bound as
		/// NText, and returns a VAULT_ERROR code; on success nCOListID receives the procedure's
		/// output list ID, otherwise it stays -1.
		/// </summary>
		public static int ReleaseLocks( VaultSqlConn conn, int nUserID, string strHostname, int nRepID, string strXml, bool bUseUserID, out int nCOListID )
		{
			// Set before anything else so the out parameter has a value even when conn is null.
			nCOListID = -1;

			// A null conn leaves this internal-error code as the result; otherwise it is replaced
			// by NOCONNECTION below, which stays if execution fails before a result is set.
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOCONNECTION;
				string strThisFunctionName = null;
				// Only at log level 1 is the method name captured; its being non-null later is
				// what triggers the matching finished message.
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}

				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ReleaseLocks" ) );
				SqlParameter dbParam;

				dbParam = new SqlParameter( conn.GetDbResource( "UserIDParam" ), SqlDbType.Int ); dbParam.Value = nUserID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "HostnameParam" ), SqlDbType.NVarChar, 256 ); dbParam.Value = strHostname;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "RepIDParam" ), SqlDbType.Int ); dbParam.Value = nRepID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "XmlParam" ), SqlDbType.NText ); dbParam.Value = strXml;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "JoinOnUserIDParam" ), SqlDbType.Bit ); dbParam.Value = bUseUserID;
				cmd.Parameters.Add( dbParam );
				// Output parameter, read back only after a zero return value.
				SqlParameter dbRetIDParam = new SqlParameter( conn.GetDbResource( "RetCoListID" ), SqlDbType.Int );
				dbRetIDParam.Direction = ParameterDirection.Output; cmd.Parameters.Add( dbRetIDParam );

				SqlParameter DBResultVal = new SqlParameter( conn.GetDbResource( "ErrValParam" ), SqlDbType.Int );
				DBResultVal.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( DBResultVal );
				
				try{
					cmd.ExecuteNonQuery();
					// Zero is success; any nonzero return value is reported as
					// VAULTDB_E_BADOBJECTID, whatever the value was.
					if( (int)DBResultVal.Value == 0 )
					{
						try
						{
							// The empty catch keeps a null or DBNull output from turning success
							// into an error; nCOListID then remains -1.
							nCOListID = (int)dbRetIDParam.Value;
						}
						catch
						{
						}

						nDBErr = (int)VAULT_ERROR.VAULT_OK;
					}
					else
					{
						nDBErr = (int)VAULT_ERROR.VAULTDB_E_BADOBJECTID;
					}
					// The exception thrown here is caught by the handler just below and only
					// logged, so callers of ReleaseLocks receive the error as a return value, not
					// as an exception.
					if( nDBErr != (int) VAULT_ERROR.VAULT_OK){throw new VaultDbException( nDBErr );}
				}
				catch( Exception e )
				{
					// Any failure, including a SQL error from ExecuteNonQuery, is swallowed after
					// logging; the result is then NOCONNECTION or BADOBJECTID depending on how far
					// execution got.
					conn.LogException( e );
				}
				if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			}
			return nDBErr;
		}

		/// <summary>
		/// Runs ShareFSObject for the objects described by strXml. When nObjVerID is nonzero it
		/// also binds the version, folder version, modification date, transaction, item path and
		/// comment; with nObjVerID 0 only the repository and XML are sent. Unlike ReleaseLocks,
		/// failures reach the caller as VaultDbException.
		/// </summary>
		public static int AddFSObjectShares( VaultSqlConn conn, int nRepID, string strXml, long nObjVerID,
			long nFolderObjVerID, long nTxID, int nTxItem, string strItemPath, string strComment,
			VaultDateTime dtMod )
		{
			string strThisFunctionName = null;
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOCONNECTION;
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}
			
				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ShareFSObject" ) );

				SqlParameter dbRepIDParam = new SqlParameter( conn.GetDbResource( "RepIDParam" ), SqlDbType.Int ); 
				dbRepIDParam.Value = nRepID;
				cmd.Parameters.Add( dbRepIDParam );

				SqlParameter dbXMLParam = new SqlParameter( conn.GetDbResource( "XmlParam" ), SqlDbType.NText );
				dbXMLParam.Value = strXml;
				cmd.Parameters.Add( dbXMLParam );

				// Zero is what the three-argument overload passes, so in that case the procedure
				// is called with all of these parameters absent.
				if( nObjVerID != 0 )
				{
					SqlParameter dbObjVerIDParam = new SqlParameter( conn.GetDbResource( "ObjVerIDParam" ), SqlDbType.BigInt );
					dbObjVerIDParam.Value = nObjVerID;
					cmd.Parameters.Add( dbObjVerIDParam );

					SqlParameter dbFolderObjVerIDParam = new SqlParameter( conn.GetDbResource( "FolderObjVerIDParam" ), SqlDbType.BigInt );
					dbFolderObjVerIDParam.Value = nFolderObjVerID;
					cmd.Parameters.Add( dbFolderObjVerIDParam );

					SqlParameter dbModDateParam = new SqlParameter( conn.GetDbResource( "ModDateParam" ), SqlDbType.DateTime );
					dbModDateParam.Value = dtMod.ToUniversalDateTime();
					cmd.Parameters.Add( dbModDateParam );

					SqlParameter dbTxIDParam = new SqlParameter( conn.GetDbResource( "TxIDParam" ), SqlDbType.BigInt );
					dbTxIDParam.Value = nTxID;
					cmd.Parameters.Add( dbTxIDParam );

					SqlParameter dbTxItemParam = new SqlParameter( conn.GetDbResource( "TxItemParam" ), SqlDbType.Int );
					dbTxItemParam.Value = nTxItem;
					cmd.Parameters.Add( dbTxItemParam );

					SqlParameter dbItemPathParam = new SqlParameter( conn.GetDbResource( "ItemPathParam" ), SqlDbType.NVarChar, 1024 );
					dbItemPathParam.Value = strItemPath;
					cmd.Parameters.Add( dbItemPathParam );

					// A null or empty comment is left out entirely rather than sent as an empty
					// string.
					if( strComment != null && strComment.Length > 0 )
					{
						SqlParameter dbCommentParam = new SqlParameter( conn.GetDbResource( "TxCommentParam" ), SqlDbType.NVarChar, 2304 );
						// Truncated to the 2304-character parameter size; a 3000-character
						// comment, for example, is cut to its first 2304 characters.
						dbCommentParam.Value = strComment.Length <= 2304 ? strComment : strComment.Substring( 0, 2304 );
						cmd.Parameters.Add( dbCommentParam );
					}
				}

				SqlParameter dbErrValParam = new SqlParameter( conn.GetDbResource( "ErrValReturn" ), SqlDbType.Int );
				dbErrValParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( dbErrValParam );

				try
				{
					cmd.ExecuteNonQuery();
					// A nonzero return value throws a VaultDbException carrying the current code,
					// which is VAULTDB_E_NOCONNECTION at this point.
					if( (int)dbErrValParam.Value == 0 )
					{
						nDBErr = (int)VAULT_ERROR.VAULT_OK;
					}
					else
					{
						throw new VaultDbException( nDBErr );
					}
				}
				catch( VaultDbException )
				{
					// rethrow the vault exception, because it already is them.
					// this just avoids the generic 'catch' code below.
					throw;
				}
				catch( Exception e )
				{
					conn.LogException( e );
					// Other failures are logged and converted into a VaultDbException with the
					// same code.
					throw new VaultDbException( nDBErr );
				}
			}
			// strThisFunctionName is only set inside the conn != null block, so this line does not
			// touch a null conn.
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		/// <summary>
		/// Shares without transaction bookkeeping: passing nObjVerID 0 makes the full overload bind
		/// only repository and XML, so the remaining arguments are never sent.
		/// </summary>
		public static int AddFSObjectShares( VaultSqlConn conn, int nRepID, string strXml )
		{
			return AddFSObjectShares( conn, nRepID, strXml, 0, 0, 0, 0, String.Empty, null, VaultDate.EmptyDate() );
		}

		/// <summary>
		/// Asks ObjOwnsObjVerID whether nObjVerID belongs to object nObjID in the given
		/// transaction, optionally also checking the trunk when the object is a branch, and reports
		/// the answer through bOwns. The procedure's return value is the answer itself, not an
		/// error code.
		/// </summary>
		public static int ObjectOwnsObjVerID( VaultSqlConn conn, int nRepID, long nTxID, long nObjID, long nObjVerID, bool checkTrunkIfObjectIsBranch, ref bool bOwns )
		{
			// Reset first so a null conn or a thrown failure leaves the answer false.
			bOwns = false;
			string strThisFunctionName = null;
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOCONNECTION;
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}
				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ObjOwnsObjVerID" ) ); 
				SqlParameter dbParam;

				dbParam = new SqlParameter( conn.GetDbResource( "RepIDParam" ), SqlDbType.Int ); 
				dbParam.Value = nRepID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "TxIDParam" ), SqlDbType.BigInt ); 
				dbParam.Value = nTxID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "ObjIDParam" ), SqlDbType.BigInt );
				dbParam.Value = nObjID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "ObjVerIDParam" ), SqlDbType.BigInt );
				dbParam.Value = nObjVerID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "CheckTrunkParam" ), SqlDbType.Bit );
				// The bit parameter is given as 1 or 0.
				dbParam.Value = checkTrunkIfObjectIsBranch ? 1 : 0;
				cmd.Parameters.Add( dbParam );

				SqlParameter dbErrValParam = new SqlParameter( conn.GetDbResource( "ErrValReturn" ), SqlDbType.Int );
				dbErrValParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( dbErrValParam );
				try
				{
					cmd.ExecuteNonQuery();
					// Exactly 1 means owned; any other return value means not owned, and the
					// method still returns VAULT_OK.
					bOwns = ( (int)dbErrValParam.Value == 1 );
					nDBErr = (int)VAULT_ERROR.VAULT_OK;
				}
				catch( Exception e )
				{
					conn.LogException( e );
					throw new VaultDbException( nDBErr );
				}
			}
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		/// <summary>
		/// Runs BranchFSObjects on the tree rooted at nRootObjVerID, reads one row per created
		/// object, builds VaultFolder and VaultFile objects from those rows, and hands the root one
		/// back through fsoOut. strMiscInfo and strDestParentPath must be non-null, since their
		/// Length is read unconditionally. The result code comes from the rows' error column, or
		/// from the procedure's return value when every row was clean.
		/// </summary>
		public static int BranchObject( VaultSqlConn conn, int nRepID, long nRootObjVerID, VaultDateTime dtModDate,
			long nTxID, int nTxItem, string strItemPath, byte nTxType, string strComment, string strMiscInfo,
			string strXml, string strDestParentPath, HybridDictionary htTxModifiedItems, out VaultFSObject fsoOut )
		{
			fsoOut = null;
			string strThisFunctionName = null;
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOCONNECTION;
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}
				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "BranchFSObjects" ) ); 

				SqlParameter dbParam;

				dbParam = new SqlParameter( conn.GetDbResource("RepIDParam"), SqlDbType.Int ); dbParam.Value = nRepID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource("RootObjVerIDParam"), SqlDbType.BigInt ); dbParam.Value = nRootObjVerID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource("XmlParam"), SqlDbType.NText ); dbParam.Value = strXml;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource("MiscInfo1Param"), SqlDbType.NVarChar, 768 );
				// Both this string and the parent path are truncated to the 768-character
				// parameter size.
				dbParam.Value = ( strMiscInfo.Length <= 768 ? strMiscInfo : strMiscInfo.Substring( 0, 768 ) );
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource("ParentPathParam"), SqlDbType.NVarChar, 768 );
				dbParam.Value = ( strDestParentPath.Length <= 768 ? strDestParentPath : strDestParentPath.Substring( 0, 768 ) );
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "ModDateParam" ), SqlDbType.DateTime );
				// Clamped into the range SQL DateTime can hold before conversion; the clamped
				// value is also the date stamped on every returned object below.
				if( dtModDate < VaultDateTime.MinSQLValue )
				{
					dtModDate = VaultDateTime.MinSQLValue;
				}
				else if( dtModDate > VaultDateTime.MaxSQLValue )
				{
					dtModDate = VaultDateTime.MaxSQLValue;
				}
				dbParam.Value = dtModDate.ToUniversalDateTime();
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "TxIDParam" ), SqlDbType.BigInt );
				dbParam.Value = nTxID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "TxItemParam" ), SqlDbType.Int );
				dbParam.Value = nTxItem;
				cmd.Parameters.Add( dbParam );

				dbParam = new SqlParameter( conn.GetDbResource( "ItemPathParam" ), SqlDbType.NVarChar, 1024 );
				dbParam.Value = strItemPath;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "TxTypeParam" ), SqlDbType.TinyInt ); dbParam.Value = nTxType;
				cmd.Parameters.Add( dbParam );
				if( strComment != null && strComment.Length > 0 )
				{
					dbParam = new SqlParameter( conn.GetDbResource( "TxCommentParam" ), SqlDbType.NVarChar, 2304 );
					dbParam.Value = strComment.Length <= 2304 ? strComment : strComment.Substring( 0, 2304 );
					cmd.Parameters.Add( dbParam );
				}

				SqlParameter dbErrValParam = new SqlParameter( conn.GetDbResource( "ErrValReturn" ), SqlDbType.Int );
				dbErrValParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( dbErrValParam );

				SqlDataReader dbRead = null;
				try
				{
					// SequentialAccess requires each row's columns to be read in increasing
					// ordinal order, which the loop below follows; SingleResult limits reading to
					// the first result set.
					dbRead = cmd.ExecuteReader( CommandBehavior.SingleResult | CommandBehavior.SequentialAccess );
				}
				catch( Exception e )
				{
					if( dbRead != null )
					{
						if( !dbRead.IsClosed ) {dbRead.Close();}
						cmd.Cancel();
					}
					conn.LogException( e );
					// A failure to start the reader is rethrown as VaultDbException with code
					// NOCONNECTION.
					throw new VaultDbException( nDBErr );
				}

				VaultFSObject fso = null;
				VaultFile fsoFile = null;
				VaultFolder fsoFolder = null;
				// nErrRow starts at -1, so an empty result set skips the return-value read below
				// and cancels the command instead.
				int nErrRow = -1, nItem = 0;
				short nType = 0;
				try
				{
					while( dbRead.Read() )
					{
						nItem = dbRead.GetInt32( 0 );
						nErrRow = dbRead.GetInt32( 1 );
						// A nonzero error column ends reading at that row; fsoOut keeps whatever
						// root was already found.
						if( nErrRow != 0 )
						{
							break;
						}
						
						// Column 2 is a bit set: 1 marks a folder, 4 branched, 8 snapshot, 16
						// virtual. For example, 5 yields a branched folder, and 24 a file that is
						// both a snapshot and virtual.
						nType = dbRead.GetInt16( 2 );
						if( ( nType & 1 ) == 1 )
						{
							fsoFolder = new VaultFolder();
							fsoFolder.ID = dbRead.GetInt64( 3 );
							fsoFolder.ObjVerID = dbRead.GetInt64( 4 );
							fsoFolder.Version = dbRead.GetInt64( 5 );
							fsoFolder.Name = dbRead.GetString( 6 );
							fsoFolder.PinnedParentObjVerID = dbRead.GetInt64( 12 );

							fso = fsoFolder;
						}
						else
						{
							fsoFile = new VaultFile();
							fsoFile.ID = dbRead.GetInt64( 3 );
							fsoFile.ObjVerID = dbRead.GetInt64( 4 );
							fsoFile.Version = dbRead.GetInt64( 5 );
							fsoFile.Name = dbRead.GetString( 6 );
							fsoFile.Mergeable = (int)dbRead.GetInt16( 7 );
							fsoFile.EOL = (int)dbRead.GetInt16( 8 );
							fsoFile.FileLength = (long)dbRead.GetInt64( 9 );
							// The CRC arrives as a signed int and is cast to uint.
							fsoFile.FileCRC = (uint)dbRead.GetInt32( 10 );
							fsoFile.FileDeltaLength = (long)dbRead.GetInt64( 11 );
							fsoFile.PinnedParentObjVerID = dbRead.GetInt64( 12 );
							// The row's item number is kept in ItemData only on files.
							fsoFile.ItemData = ( object )nItem;
							// Each file is attached to the most recently read folder, so the
							// procedure's row order decides nesting; files read before any folder
							// stay unattached.
							fso = fsoFile;

							// see if this is an object within a folder
							if( fsoFolder != null ) { fsoFolder.AddFolderEntry( null, fsoFile ); }
						}

						// Every object gets the clamped dtModDate as both its transaction date and
						// its modification date.
						fso.TxDate = fso.ModifiedDate = dtModDate;
						fso.SetTxDirectModified( true, htTxModifiedItems );
						fso.Branched = ( ( nType & 4 ) == 4 );
						fso.Snapshot = ( ( nType & 8 ) == 8 );
                        fso.Virtual = ( ( nType & 16 ) == 16 );
						// Any nTxType other than MasterOfBranch is labelled as a snapshot
						// creation.
						fso.TxAction = (nTxType == (byte)VaultSqlBase.OBJ_TYPE.MasterOfBranch) ? (int)TX_ACTION.CreatedBranch : (int)TX_ACTION.CreatedSnapshot;

						// If several rows carry the Root item type, the last one wins; with none,
						// fsoOut stays null even on success.
						if( nItem == (int)VaultSqlBase.ITEM_TYPE.Root )
						{
							fsoOut = fso;
						}
					}
				}
				catch( Exception e )
				{
					// Read errors are only logged; the rows already read and nErrRow's last value
					// still decide the result.
					conn.LogException( e );
				}
				finally
				{
					if( dbRead != null )
					{
						if( !dbRead.IsClosed ) {dbRead.Close();}
					}
				}
				// Return-value parameters are filled only after the reader is closed, which the
				// finally block has done; when a row reported an error, the return value is not
				// consulted and the command is cancelled instead.
				if( nErrRow == 0 )
				{
					nErrRow = (int)dbErrValParam.Value;
				}
				else
				{
					cmd.Cancel();
				}

				// CommonError, ExclusionCommonError, PinMissingError and any unlisted value keep
				// NOCONNECTION as the result; only NoError yields VAULT_OK.
				switch( nErrRow )
				{
					case (int)TX_BRANCH_ERROR.CommonError:
					case (int)TX_BRANCH_ERROR.ExclusionCommonError:
					case (int)TX_BRANCH_ERROR.PinMissingError:
						break;
					case (int)TX_BRANCH_ERROR.NoError:
						nDBErr = (int)VAULT_ERROR.VAULT_OK;
						break;
					case (int)TX_BRANCH_ERROR.PrivilegeError:
						nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOPRIVILEGE;
						break;
					case (int)TX_BRANCH_ERROR.DatabaseError:
						nDBErr = (int)VAULT_ERROR.VAULT_E_DBAPI;
						break;
					case (int)TX_BRANCH_ERROR.DeletedOriginalError:
						nDBErr = (int)VAULT_ERROR.ERROR_BRANCH_DELETED_ORIGINAL;
						break;
					case (int)TX_BRANCH_ERROR.ObjectError:
					case (int)TX_BRANCH_ERROR.PathError:
					case (int)TX_BRANCH_ERROR.UnknownError:
						nDBErr = (int)VAULT_ERROR.VAULTDB_E_COMMONERROR;
						break;
					default:
						break;
				}
			}
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		/// <summary>
		/// Runs CreateSessionBranchSandbox for the session, repository, item, type and object
		/// version, mapping the procedure's ConstErrs return value to a VAULT_ERROR code. A return
		/// value not listed in the switch leaves VAULT_E_FAIL; database failures are thrown as
		/// VaultDbException carrying VAULT_E_FAIL.
		/// </summary>
		public static int CreateSessionBranchSandbox( VaultSqlConn conn, string strSessionID, int nRepID, int nTxItem, byte nTxType, long nObjVerID )
		{
			string strThisFunctionName = null;
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULT_E_FAIL;
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}

				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "CreateSessionBranchSandbox" ) );
				SqlParameter dbParam = new SqlParameter( conn.GetDbResource( "SessionIDParam" ), SqlDbType.NVarChar, 128 ); 
				dbParam.Value = strSessionID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "RepIDParam" ), SqlDbType.Int ); 
				dbParam.Value = nRepID;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "TxItemParam" ), SqlDbType.Int ); 
				dbParam.Value = nTxItem;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "TxTypeParam" ), SqlDbType.TinyInt ); 
				dbParam.Value = nTxType;
				cmd.Parameters.Add( dbParam );
				dbParam = new SqlParameter( conn.GetDbResource( "ObjVerIDParam" ), SqlDbType.BigInt );
				dbParam.Value = nObjVerID;
				cmd.Parameters.Add( dbParam );

				SqlParameter dbErrValParam = new SqlParameter( conn.GetDbResource( "ErrValParam" ), SqlDbType.Int );
				dbErrValParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( dbErrValParam );

				try
				{
					cmd.ExecuteNonQuery();

					// The mapping is not name-for-name: E_NOTEXIST becomes NOPRIVILEGE and E_FAIL
					// becomes ALREADYEXISTS.
					switch( (int)dbErrValParam.Value )
					{
						case (int)ConstErrs.S_OK:
							nDBErr = (int)VAULT_ERROR.VAULT_OK;
							break;
						case (int)ConstErrs.E_NOTEXIST:
							nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOPRIVILEGE;
							break;
						case (int)ConstErrs.E_FAIL:
							nDBErr = (int)VAULT_ERROR.VAULTDB_E_ALREADYEXISTS;
							break;
						case (int)ConstErrs.E_OUTOFMEMORY:
							nDBErr = (int)VAULT_ERROR.VAULTDB_E_OUTOFMEMORY;
							break;
					}
				}
				catch( Exception e )
				{
					conn.LogException( e );
					throw new VaultDbException( nDBErr );
				}
			}
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		/// <summary>
		/// Runs DeleteSessionBranchSandbox for one session ID. It succeeds whenever execution
		/// raises no exception and reads no return value; failures are logged and returned as
		/// VAULT_E_FAIL instead of thrown.
		/// </summary>
		public static int DeleteSessionBranchSandbox( VaultSqlConn conn, string strSessionID )
		{
			string strThisFunctionName = null;
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULT_E_FAIL;
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}

				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "DeleteSessionBranchSandbox" ) );
				SqlParameter dbParam = new SqlParameter( conn.GetDbResource( "SessionIDParam" ), SqlDbType.NVarChar, 128 ); 
				dbParam.Value = strSessionID;
				cmd.Parameters.Add( dbParam );

				try
				{
					cmd.ExecuteNonQuery();
					nDBErr = (int)VAULT_ERROR.VAULT_OK;
				}
				catch( Exception e )
				{
					conn.LogException( e );
				}
			}
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		/// <summary>
		/// Runs CheckSessionBranchSandboxForObliteration for one session ID and, like
		/// DeleteSessionBranchSandbox, reports only whether execution raised an exception: VAULT_OK
		/// if not, VAULT_E_FAIL after logging if so.
		/// </summary>
		public static int CheckSessionBranchSandboxForObliteration( VaultSqlConn conn, string strSessionID )
		{
			string strThisFunctionName = null;
			int nDBErr = (int)VAULT_ERROR.VAULTDB_E_INTERNAL;
			if( conn != null )
			{
				nDBErr = (int)VAULT_ERROR.VAULT_E_FAIL;
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}

				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "CheckSessionBranchSandboxForObliteration" ) );
				SqlParameter dbParam = new SqlParameter( conn.GetDbResource( "SessionIDParam" ), SqlDbType.NVarChar, 128 ); 
				dbParam.Value = strSessionID;
				cmd.Parameters.Add( dbParam );

				SqlParameter dbRetErr = new SqlParameter( conn.GetDbResource( "RetValParam" ), SqlDbType.Int );
				dbRetErr.Direction = ParameterDirection.Output;

				try
				{
					cmd.ExecuteNonQuery();
					nDBErr = (int)VAULT_ERROR.VAULT_OK;
				}
				catch( Exception e )
				{
					conn.LogException( e );
				}
			}
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		/// <summary>
		/// Maps a TX_BRANCH_ERROR number to a VAULT_ERROR code without touching the database; conn
		/// is used only for logging and may be null. Any result other than VAULT_OK is logged as an
		/// error together with the raw number.
		/// </summary>
		public static int DecodeDBBranchCode( VaultSqlConn conn, int nErrVal )
		{
			string strThisFunctionName = null;
			// Starts at VAULT_E_FAIL, which ExclusionCommonError and PinMissingError keep because
			// their case only breaks.
			int nDBErr = (int)VAULT_ERROR.VAULT_E_FAIL;
			if( conn != null )
			{
				if( conn.GetLogLevel() == 1 )
				{
					strThisFunctionName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
					conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} started.", strThisFunctionName ) );
				}
			}

			// For example, IncompleteDirectoryError gives VAULTDB_E_INCOMPLETEDIRECTORY, while a
			// number outside the listed values falls to the default and gives VAULT_E_FAIL.
			switch( nErrVal )
			{
				case (int)TX_BRANCH_ERROR.NoError:
					nDBErr = (int)VAULT_ERROR.VAULT_OK;
					break;
				case (int)TX_BRANCH_ERROR.PrivilegeError:
					nDBErr = (int)VAULT_ERROR.VAULTDB_E_NOPRIVILEGE;
					break;
				case (int)TX_BRANCH_ERROR.ObjectError:
				case (int)TX_BRANCH_ERROR.CommonError:
				case (int)TX_BRANCH_ERROR.PathError:
				case (int)TX_BRANCH_ERROR.ExclusionPathError:
				case (int)TX_BRANCH_ERROR.NameError:
				case (int)TX_BRANCH_ERROR.ExclusionNameError:
				case (int)TX_BRANCH_ERROR.UnknownError:
				case (int)TX_BRANCH_ERROR.ExclusionUnknownError:
					nDBErr = (int)VAULT_ERROR.VAULTDB_E_COMMONERROR;
					break;
				case (int)TX_BRANCH_ERROR.DatabaseError:
					nDBErr = (int)VAULT_ERROR.VAULT_E_DBAPI;
					break;
				case (int)TX_BRANCH_ERROR.BadParameterError:
					nDBErr = (int)VAULT_ERROR.VAULTDB_E_BADPARAMETER;
					break;
				case (int)TX_BRANCH_ERROR.IncompleteDirectoryError:
					nDBErr = (int)VAULT_ERROR.VAULTDB_E_INCOMPLETEDIRECTORY;
					break;
				case (int)TX_BRANCH_ERROR.DeletedOriginalError:
					nDBErr = (int)VAULT_ERROR.ERROR_BRANCH_DELETED_ORIGINAL;
					break;
				case (int)TX_BRANCH_ERROR.ExclusionCommonError:
				case (int)TX_BRANCH_ERROR.PinMissingError:
					break;
				default:
					nDBErr = (int)VAULT_ERROR.VAULT_E_FAIL;
					break;
			}
			// The conn check lets callers pass null and still get the mapping.
			if( nDBErr != (int)VAULT_ERROR.VAULT_OK && conn != null )
			{
				conn.LogMessage( VaultLogEntryType.VAULTLOG_ERROR, "Got an error code from branch.  Error number: " + nErrVal );
			}

			// The finished message appears only when the started message did, which also requires
			// a non-null conn.
			if( strThisFunctionName != null ){conn.LogMessage(VaultLogEntryType.VAULTLOG_DEBUG, String.Format( "DB: {0} finished.", strThisFunctionName ) );}
			return nDBErr;
		}

		#endregion Check-in utilities
	}
}
