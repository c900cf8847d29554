/*
 * Runs stored procedures for change-set items, audit trails, email notification settings,
 * passwords, permissions, serial numbers, admin checks and plugin lookups. Each method takes an
 * already opened MantisSqlConn, builds a stored procedure command whose procedure and parameter
 * names come from the connection's resource table, and maps the outcome to an int result code, 0
 * meaning success. Where a method reads both rows and a return or output parameter, the reader is
 * closed first, because SqlClient fills those parameters only after the reader is closed.
 * Collections passed in by the caller are filled in place rather than replaced. Most failures
 * propagate as exceptions; the admin checks instead turn any failure into false.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Security;

using System.Resources;
using System.Data;
using System.Data.SqlClient;

using MantisLib;

using VaultPluginLib;

namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{
		/// <summary>
		/// Sends the change set's items as one XML string built from a resource format with four
		/// arguments per item (ID, Version, ObjVerID, FullPath), wrapped in resource root tags. A
		/// null connection returns 1101; a null or empty change set returns success without any
		/// database call. Procedure status 51009 maps to 1009, 51403 to 1403, and any other nonzero
		/// status to 1102.
		/// </summary>
		public static int AddVaultChangeSetItems( MantisSqlConn conn,
												   int nAuthUID,
												   int nMsgID,
													VaultChangeSet cs )
		{
			int retError = 1101;

			if( conn != null )
			{
				if( cs != null
					&& cs.VaultChangeSetItems != null
					&& cs.VaultChangeSetItems.Length > 0 )
				{
					SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "AddVaultChangeSetItems" ) );

					SqlParameter paramAuthUID = new SqlParameter( conn.GetDbResource( "AuthUIDParam" ), SqlDbType.Int );
					paramAuthUID.Value = nAuthUID;
					cmd.Parameters.Add( paramAuthUID );

					SqlParameter paramMsgID = new SqlParameter( conn.GetDbResource( "MsgIDParam" ), SqlDbType.Int );
					paramMsgID.Value = nMsgID;
					cmd.Parameters.Add( paramMsgID );

					SqlParameter paramRepID = new SqlParameter( conn.GetDbResource( "RepIDParam" ), SqlDbType.Int );
					paramRepID.Value = cs.RepID;
					cmd.Parameters.Add( paramRepID );
					
					SqlParameter paramTxID = new SqlParameter( conn.GetDbResource( "TxIDParam" ), SqlDbType.BigInt );
					paramTxID.Value = cs.TxID;
					cmd.Parameters.Add( paramTxID );

					StringBuilder sb = new StringBuilder();
					string fmt = conn.GetDbResource( "XmlFmtVaultChangeSet" );
					VaultChangeSetItem item = null;

					sb.Append( conn.GetDbResource( "XmlRootOpen" ) );
					for( int i = 0; i < cs.VaultChangeSetItems.Length; ++i )
					{
						item = cs.VaultChangeSetItems[i];

						sb.AppendFormat( fmt, item.ID, item.Version, item.ObjVerID, item.FullPath );
					}
					sb.Append( conn.GetDbResource( "XmlRootClose" ) );

					SqlParameter paramXML = new SqlParameter( conn.GetDbResource( "XmlParam" ), SqlDbType.NText );
					paramXML.Value = sb.ToString();
					cmd.Parameters.Add( paramXML );

					SqlParameter paramRetVal = new SqlParameter( conn.GetDbResource( "ErrValParam" ), SqlDbType.Int );
					paramRetVal.Direction = ParameterDirection.ReturnValue;
					cmd.Parameters.Add( paramRetVal );

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch( System.Exception )
					{
						throw;
					}

					// The return value is read only after ExecuteNonQuery has completed, which is
					// when SqlClient populates ReturnValue parameters.
					switch( (int) paramRetVal.Value )
					{
						case DbStatusCode.DbSuccess:
							retError = DbStatusCode.DbSuccess;
							break;

						case DbStatusCode.DbProjectPermissionDenied:
							retError = 1009;
							break;
							
						case DbStatusCode.DbMsgIDNotFound:
							retError = 1403;
							break;

						default:
							retError = 1102;
							break;
					}
				}
				else
				{
					retError = DbStatusCode.DbSuccess;
				}
			}

			return( retError );
		}

		/// <summary>
		/// Appends one AuditTrail per row to the caller's collection, converting the column 3
		/// timestamp to local time. Status 51009 gives 1009, 51402 gives 1402, and any other
		/// nonzero status gives 1105.
		/// </summary>
		public static int ListAuditTrail( MantisSqlConn conn,
											int nAuthUID,
											int nItemID,
											ref AuditTrailColl atColl )
		{
			int retError = 1101;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ListAuditTrail" ) );

			SqlParameter paramAuthUID = new SqlParameter( conn.GetDbResource( "AuthUIDParam" ), SqlDbType.Int );
			paramAuthUID.Value = nAuthUID;
			cmd.Parameters.Add( paramAuthUID );

			SqlParameter paramItemID = new SqlParameter( conn.GetDbResource( "ItemIDParam" ), SqlDbType.Int );
			paramItemID.Value = nItemID;
			cmd.Parameters.Add( paramItemID );

			SqlParameter paramRetVal = new SqlParameter(  conn.GetDbResource( "ErrvalParam" ) , SqlDbType.Int );
			paramRetVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add( paramRetVal );

			SqlDataReader reader = null;

			try
			{
				reader = cmd.ExecuteReader( CommandBehavior.SingleResult );

				while( reader.Read() )
				{
					string strKeyword = reader.GetString( 4 );

					// Rows whose keyword equals DETAILS, ignoring case, are stored with empty
					// strings in place of columns 5 and 6, so those columns are never read for
					// them.
					if( string.Compare( strKeyword, "DETAILS", true ) != 0 )
					{
						atColl.Add( new AuditTrail( reader.GetInt32( 0 ),
													reader.GetInt32( 1 ),
													reader.GetString( 2 ),
													reader.GetDateTime( 3 ).ToLocalTime(),
													strKeyword,
													reader.GetString( 5 ),
													reader.GetString( 6 ) ) );
					}
					else
					{
						atColl.Add( new AuditTrail( reader.GetInt32( 0 ),
													reader.GetInt32( 1 ),
													reader.GetString( 2 ),
													reader.GetDateTime( 3 ).ToLocalTime(),
													strKeyword,
													string.Empty,
													string.Empty ) );
					}
				}
			}
			catch( System.Exception )
			{
				throw;
			}
			finally
			{
				// The reader must be closed before paramRetVal is read below, since the return
				// value is only available once the reader is closed.
				if( reader != null && reader.IsClosed == false )
					reader.Close();
			}

			switch( (int) paramRetVal.Value )
			{
				case DbStatusCode.DbSuccess:
					retError = DbStatusCode.DbSuccess;
					break;

				case DbStatusCode.DbProjectPermissionDenied:
					retError = 1009;
					break;

				case DbStatusCode.DbItemIDNotFound:
					retError = 1402;
					break;

				default:
					retError = 1105;
					break;
			}

			return( retError );
		}

		/// <summary>
		/// Saves the HTML flag, then the per-project and global notification lists as separate XML
		/// parameters. A list that is null or empty adds no parameter at all, leaving the
		/// procedure's own default for it. Each entry becomes one formatted element holding its
		/// item type ID and its EmailAction as an int. A null connection returns 1101.
		/// </summary>
		public static int UpdateEmailNotification( MantisSqlConn conn,
													int nUID,
													int nProjectID,
													bool bHtmlEmail,
													EmailNotificationColl enProjects,
													EmailNotificationColl enGlobal )
		{
			int retError = 1101;

			if( conn != null )
			{
				bool bProjectsSpecified = ( enProjects != null && enProjects.Count > 0 );
				bool bGlobalSpecified = ( enGlobal != null && enGlobal.Count > 0 );

				SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "UpdateEmailNotification" ) );

				SqlParameter paramUID = new SqlParameter( conn.GetDbResource( "UIDParam" ), SqlDbType.Int );
				paramUID.Value = nUID;
				cmd.Parameters.Add( paramUID );

				SqlParameter paramHtmlEmail = new SqlParameter( conn.GetDbResource( "HtmlEmailParam" ), SqlDbType.Int );
				paramHtmlEmail.Value = BitAndIntConverter.ConvertToInt( bHtmlEmail );
				cmd.Parameters.Add( paramHtmlEmail );

				string strXMLOpen = conn.GetDbResource( "XmlRootOpen" );
				string fmtXml = conn.GetDbResource( "XmlFmtUpdateEmailNotification" );
				string strXMLClose = conn.GetDbResource( "XmlRootClose" );

				StringBuilder sb = null;
				int i;

				if( bProjectsSpecified == true )
				{
					sb = new StringBuilder();

					sb.Append( strXMLOpen );
					for( i = 0; i < enProjects.Count; ++i )
					{
						EmailNotification en = ((EmailNotification)enProjects[i]);
						sb.AppendFormat( fmtXml, en.ItemTypeID, (int)en.EmailAction );
					}
					sb.Append( strXMLClose );

					// Each XML string is declared with a size of FilterListLength (3072
					// characters).
					SqlParameter paramXmlProject = new SqlParameter( conn.GetDbResource( "XmlProjectParam" ), SqlDbType.NVarChar, MantisSqlDefines.FilterListLength );
					paramXmlProject.Value = sb.ToString();
					cmd.Parameters.Add( paramXmlProject );
				}

				if( bGlobalSpecified == true )
				{
					sb = new StringBuilder();

					sb.Append( strXMLOpen );
					for( i = 0; i < enGlobal.Count; ++i )
					{
						EmailNotification en = ((EmailNotification)enGlobal[i]);
						sb.AppendFormat( fmtXml, en.ItemTypeID, (int)en.EmailAction );
					}
					sb.Append( strXMLClose );

					SqlParameter paramXmlGlobal = new SqlParameter( conn.GetDbResource( "XmlGlobalParam" ), SqlDbType.NVarChar, MantisSqlDefines.FilterListLength );
					paramXmlGlobal.Value = sb.ToString();
					cmd.Parameters.Add( paramXmlGlobal );
				}

				SqlParameter paramProjectID = new SqlParameter( conn.GetDbResource( "ProjectIDParam" ), SqlDbType.Int );
				paramProjectID.Value = nProjectID;
				cmd.Parameters.Add( paramProjectID );

				try
				{
					cmd.ExecuteNonQuery();

					retError = DbStatusCode.DbSuccess;
				}
				catch( System.Exception )
				{					
					throw;
				}
			}

			return( retError );
		}

		/// <summary>
		/// The project ID list always contains the requested project and 0; for project 7 it is "7,
		/// 0". The first result set holds one row with the HTML flag. In the second set, a type of
		/// 0 in column 0 sends the notification to the global collection and any other value sends
		/// it to the project collection. If the first set is empty, the flag stays false, the
		/// second set is not read, and the method still returns success.
		/// </summary>
		public static int ListUserEmailNotifications( MantisSqlConn conn,
														int nUID,
														int nProjectID,
														out bool bHtmlEmail,
														EmailNotificationColl enProjColl,
														EmailNotificationColl enGlobalColl )
		{
			int retError = 1101;
			bHtmlEmail = false;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ListUserEmailNotifications" ) );

			SqlParameter paramUID = new SqlParameter(  conn.GetDbResource( "UIDParam" ), SqlDbType.Int );
			paramUID.Value = nUID;
			cmd.Parameters.Add( paramUID );

			SqlParameter paramProjectIDList = new SqlParameter( conn.GetDbResource( "ProjectIDListParam" ), SqlDbType.NVarChar, 256 );
			paramProjectIDList.Value = nProjectID.ToString() + ", " + 0.ToString();
			cmd.Parameters.Add( paramProjectIDList );

			SqlDataReader reader = null;

			try
			{
				reader = cmd.ExecuteReader( CommandBehavior.Default );

				if( reader.Read() == true )
				{
					bHtmlEmail = BitAndIntConverter.ConvertToBool( reader.GetInt32( 0 ) );

					if( reader.NextResult() == true )
					{
						EmailNotificationColl enColl = null;

						while( reader.Read() == true )
						{
							int nType = reader.GetInt32( 0 );

							if( nType == 0 )
							{
								enColl = enGlobalColl;
							}
							else
							{
								enColl = enProjColl;
							}

							enColl.Add( new EmailNotification( reader.GetInt32( 1 ), (EmailAction) reader.GetInt32( 2 ) ) );
						}
					}
				}

				retError = DbStatusCode.DbSuccess;
			}
			catch( System.Exception )
			{
				throw;
			}
			finally
			{
				if( reader != null && reader.IsClosed == false )
				{
					reader.Close();
				}
			}

			return( retError );
		}

		/// <summary>
		/// Builds a table keyed by user ID from rows of triggering project, user, label, email and
		/// preferences, followed by four more notification columns. Rows with null or empty
		/// preferences are skipped.
		/// </summary>
		public static int ListProjectEmailNotifications( MantisSqlConn conn,
															int nProjectID,
															int nItemTypeID,
															out Hashtable htUserNotifications )
		{
			int retError = 1101;
			htUserNotifications = new Hashtable();

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ListProjectEmailNotifications" ) );

			SqlParameter paramProjectID = new SqlParameter( conn.GetDbResource( "ProjectIDParam" ), SqlDbType.Int );
			paramProjectID.Value = nProjectID;
			cmd.Parameters.Add( paramProjectID );

			SqlParameter paramItemTypeID = new SqlParameter( conn.GetDbResource( "ItemTypeIDParam" ), SqlDbType.Int );
			paramItemTypeID.Value = nItemTypeID;
			cmd.Parameters.Add( paramItemTypeID );

			SqlDataReader reader = null;

			try
			{
				retError = DbStatusCode.DbFailure;

				reader = cmd.ExecuteReader( CommandBehavior.SingleResult );

				while( reader.Read() == true )
				{
					int nFieldCounter = 0;
					int nTriggeringPID = reader.GetInt32( nFieldCounter++ );
					int nUID = reader.GetInt32( nFieldCounter++ );
					string strLabel = reader.GetString( nFieldCounter++ );
					string strEmail = reader.GetString( nFieldCounter++ );
					string strPrefs = reader.IsDBNull( nFieldCounter ) == true ? string.Empty : reader.GetString( nFieldCounter );
					nFieldCounter++;

					// user with no preferences...no notification
					if( strPrefs.Length > 0 )
					{
						// the triggering user is a member of the project where the event took place
						// or this is the first time we are seeing this user
						if( nTriggeringPID == nProjectID || htUserNotifications.ContainsKey( nUID ) == false )
						{							
							// The last four columns are read only for rows that are kept, so
							// nFieldCounter continues from 5 here.
							EmailUserAction eua = new EmailUserAction( nUID, 
																	   nTriggeringPID,
																	   strLabel, 
																	   strEmail, 
																	   strPrefs, 
																	   BitAndIntConverter.ConvertToBool( reader.GetInt32( nFieldCounter++ ) ),
																	   reader.GetInt32( nFieldCounter++ ),
																	   (EmailAction) reader.GetInt32( nFieldCounter++ ),
																	   BitAndIntConverter.ConvertToBool( reader.GetInt32( nFieldCounter++ ) ) );

							htUserNotifications[ nUID ] = eua;
						}
					}
				}

				retError = DbStatusCode.DbSuccess;
			}
			catch( System.Exception )
			{
				throw;
			}
			finally
			{
				if( reader != null && reader.IsClosed == false )
				{
					reader.Close();
				}
			}

			return( retError );
		}

		/// <summary>
		/// Reads the stored hash for the login from column 1 of the GetLoginInfo row and changes
		/// the password only when it equals strOldHashedPwd, an ordinal string comparison of the
		/// hashes. No matching login row and a mismatched old hash both return 1008.
		/// </summary>
		public static int ModifyPassword(	MantisSqlConn conn,
												 int nUID,
												 string strLogin,
												 string strOldHashedPwd,
												 string strNewHashedPwd )
		{
			int  retError = 1101;

			// The lookup is by login name, while the update below is by nUID, so the two must
			// refer to the same user.
			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "GetLoginInfo" ) );

			SqlParameter paramLogin = new SqlParameter(  conn.GetDbResource( "LoginParam" ), SqlDbType.NVarChar,
				MantisSqlDefines.LoginLength );
			paramLogin.Value = strLogin;
			cmd.Parameters.Add( paramLogin );

			SqlDataReader reader = null;
			string entry_pwd = null;

			try
			{
				reader = cmd.ExecuteReader( CommandBehavior.SingleResult
											| CommandBehavior.SingleRow );

				if ( reader.Read() )
				{
					retError = DbStatusCode.DbSuccess;

					entry_pwd = reader.GetString(1);
				}
				else
				{
					retError = 1008;
				}
			}
			catch( System.Exception )
			{
				throw;
			}
			finally
			{
				if( reader != null && reader.IsClosed == false )
					reader.Close();
			}

			if( retError == DbStatusCode.DbSuccess )
			{
				if ( entry_pwd == strOldHashedPwd )
				{
					cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ModifyPassword" ) );

					SqlParameter paramUserID
						= new SqlParameter(  conn.GetDbResource( "UserIDParam" ), SqlDbType.Int );
					paramUserID.Value = nUID;
					cmd.Parameters.Add( paramUserID );

					SqlParameter paramHashedPwd = new SqlParameter(  conn.GetDbResource( "PasswordParam" ), SqlDbType.NVarChar,
						MantisSqlDefines.PasswordLength );
					paramHashedPwd.Value = strNewHashedPwd;
					cmd.Parameters.Add( paramHashedPwd );

					try
					{
						cmd.ExecuteNonQuery();
						retError = DbStatusCode.DbSuccess;
					}
					catch( System.Exception )
					{
						throw;
					}
				}
				else
				{
					retError = 1008;
				}
			}

			return( retError );
		}

		/// <summary>
		/// The first result set gives rows of project ID and permission value; a new
		/// UserProjectPermissions is made whenever the project ID changes from the previous row.
		/// Rows for the same project must therefore be consecutive, and the last row of a run sets
		/// its effective permission: rows (5,1), (5,3), (8,2) give project 5 the value 3 and
		/// project 8 the value 2.
		/// </summary>
		public static int ListUserPermissions( MantisSqlConn conn,
											   int nUID,
												UserPermissions up )
		{
			int nLastProjectID = -1;
			int nCurrProjectID = -1;

			UserProjectPermissions upProject = null;
			PermissionVal pValue = 0;

			int retError = 1101;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ListUserPermissions" ) );

			SqlParameter paramUID = new SqlParameter(  conn.GetDbResource( "UIDParam" ), SqlDbType.Int );
			paramUID.Value = nUID;
			cmd.Parameters.Add( paramUID );

			// out parameter
			SqlParameter paramAdminCheck = new SqlParameter(  conn.GetDbResource( "AdminGroupParam" ), SqlDbType.Int );
			paramAdminCheck.Value = 0;
			paramAdminCheck.Direction = ParameterDirection.Output;
			cmd.Parameters.Add( paramAdminCheck );
			
			SqlDataReader reader = null;

			try
			{
				reader = cmd.ExecuteReader( CommandBehavior.Default );

				while( reader.Read() == true )
				{
					nCurrProjectID = reader.GetInt32(  0 );
					if( nCurrProjectID != nLastProjectID )
					{
						nLastProjectID = nCurrProjectID;

						upProject = new UserProjectPermissions( nLastProjectID );
						up.ProjectPermissions[ nLastProjectID ] = upProject;
					}

					pValue = (PermissionVal) reader.GetInt32( 1 );
					upProject.EffectivePermission = pValue;
				}

				// Each project ID in the second result set must already have been added from the
				// first set, since the cast indexes the table built above.
				if( reader.NextResult() == true )
				{
					while( reader.Read() == true )
					{
						( (UserProjectPermissions) up.ProjectPermissions[ reader.GetInt32( 0 ) ] ).PublicAccessOnly = false;
					}
				}

				retError = DbStatusCode.DbSuccess;
			}
			catch( System.Exception )
			{
			}
			finally
			{
				if( reader != null && reader.IsClosed == false )
				{
					reader.Close();
				}
			}

			// The output parameter is read only after the reader is closed in the finally block,
			// which is when SqlClient fills it.
			if( retError == DbStatusCode.DbSuccess )
			{
				// get admin group membership
				up.AdminGroupMember = BitAndIntConverter.ConvertToBool( (int) paramAdminCheck.Value );
			}

			return( retError );
		}
		
		/// <summary>
		/// Status 51009 maps to 1009; any other nonzero status maps to 1102.
		/// </summary>
		public static int AddSerialNumber(	MantisSqlConn conn,
												 int nAuthUID,
												 string strSerialNumber )
		{
			int  retError = 1101;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "AddSerialNumber" ) );

			SqlParameter paramAuthUID = new SqlParameter(  conn.GetDbResource( "AuthUIDParam" ), SqlDbType.Int );
			paramAuthUID.Value = nAuthUID;
			cmd.Parameters.Add( paramAuthUID );
			
			SqlParameter paramSerialNumber = new SqlParameter(  conn.GetDbResource( "SerialNumberParam" ), SqlDbType.NVarChar,
				MantisSqlDefines.SerialNumberLength );
			paramSerialNumber.Value = strSerialNumber;
			cmd.Parameters.Add( paramSerialNumber );

			SqlParameter retVal = new SqlParameter(  conn.GetDbResource( "ErrvalParam" ), SqlDbType.Int );
			retVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add( retVal );

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch( System.Exception )
			{
				throw;
			}

			switch( (int) retVal.Value )
			{
				case DbStatusCode.DbSuccess:
					retError = DbStatusCode.DbSuccess;
					break;

				case DbStatusCode.DbProjectPermissionDenied:
					retError = 1009;
					break;

				default:
					retError = 1102;
					break;
			}

			return( retError );
		}

		/// <summary>
		/// Status 51009 maps to 1009; any other nonzero status maps to 1103.
		/// </summary>
		public static int DeleteSerialNumber(	MantisSqlConn conn,
													int nAuthUID,
													string strSerialNumber )
		{
			int  retError = 1101;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "DeleteSerialNumber" ) );

			SqlParameter paramAuthUID = new SqlParameter(  conn.GetDbResource( "AuthUIDParam" ), SqlDbType.Int );
			paramAuthUID.Value = nAuthUID;
			cmd.Parameters.Add( paramAuthUID );
			
			SqlParameter paramSerialNumber = new SqlParameter(  conn.GetDbResource( "SerialNumberParam" ), SqlDbType.NVarChar, MantisSqlDefines.SerialNumberLength );
			paramSerialNumber.Value = strSerialNumber;
			cmd.Parameters.Add( paramSerialNumber );

			SqlParameter retVal = new SqlParameter(  conn.GetDbResource( "ErrvalParam" ), SqlDbType.Int );
			retVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add( retVal );

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch( System.Exception )
			{
				throw;
			}

			switch( (int) retVal.Value )
			{
				case DbStatusCode.DbSuccess:
					retError = DbStatusCode.DbSuccess;
					break;

				case DbStatusCode.DbProjectPermissionDenied:
					retError = 1009;
					break;

				default:
					retError = 1103;
					break;
			}

			return( retError );
		}

		/// <summary>
		/// Adds to the caller's collection the trimmed column 1 of rows whose byte in column 0 is
		/// 4; all other rows are skipped. Status 51009 maps to 1009, and any other nonzero status
		/// maps to 1105.
		/// </summary>
		public static int ListSerialNumbers( MantisSqlConn conn,
											   int nAuthUID,
												ref StringCollection scSerialNumbers )
		{
			int retError = 1101;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "ListSerialNumbers" ) );

			SqlParameter paramRetVal = new SqlParameter(  conn.GetDbResource( "ErrvalParam" ), SqlDbType.Int );
			paramRetVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add( paramRetVal );

			SqlDataReader reader = null;

			try
			{
				reader = cmd.ExecuteReader( CommandBehavior.SingleResult );

				while( reader.Read() == true )
				{
					byte typeID = reader.GetByte( 0 );

					if( typeID == 4 )
					{
						scSerialNumbers.Add( reader.GetString( 1 ).Trim() );
					}
				}
			}
			catch( System.Exception )
			{
				throw;
			}
			finally
			{
				if( reader != null && reader.IsClosed == false )
				{
					reader.Close();
				}
			}

			switch( (int) paramRetVal.Value )
			{
				case DbStatusCode.DbSuccess:
					retError = DbStatusCode.DbSuccess;
					break;

				case DbStatusCode.DbProjectPermissionDenied:
					retError = 1009;
					break;

				default:
					retError = 1105;
					break;
			}

			return( retError );
		}

		/// <summary>
		/// Returns true only when the procedure returns a nonzero value; a null connection or any
		/// exception gives false.
		/// </summary>
		public static bool IsUserGlobalAdmin( MantisSqlConn conn, int userid )
		{
			bool retVal = false;

			if( conn != null )
			{
				SqlCommand cmd = conn.CreateSqlStoredProc( "[sgvault].dbo.spisuserglobaladmin" );
				AddParam( cmd, "@userid", userid );
				AddReturnParam( cmd );

				try
				{
					cmd.ExecuteNonQuery();

					retVal = (int) GetReturnValue( cmd ) == 0 ? false : true;
				}
				catch
				{
				}
			}

			return( retVal );
		}

		/// <summary>
		/// Passes -1 as the repository ID.
		/// </summary>
		public static bool IsUserRepositoryAdmin( MantisSqlConn conn, int userid )
		{
			return( IsUserRepositoryAdmin( conn, userid, -1 ) );
		}

		/// <summary>
		/// A nonzero return value gives true; a null connection or any exception gives false.
		/// </summary>
		public static bool IsUserRepositoryAdmin( MantisSqlConn conn, int userid, int repid )
		{
			bool retVal = false;

			if( conn != null )
			{
				SqlCommand cmd = conn.CreateSqlStoredProc( "[sgvault].dbo.spisuserrepositoryadmin" );
				AddParam( cmd, "@userid", userid );
				AddParam( cmd, "@repid", repid );
				AddReturnParam( cmd );

				try
				{
					cmd.ExecuteNonQuery();

					retVal = (int) GetReturnValue( cmd ) == 0 ? false : true;
				}
				catch
				{
				}
			}

			return( retVal );
		}

		/// <summary>
		/// Unlike the two checks above, the project parameter name comes from the resource table
		/// while the user parameter is a literal. A null connection or any exception gives false.
		/// </summary>
		public static bool IsUserProjectAdmin( MantisSqlConn conn,
												int userid,
												int projid )
		{
			bool retVal = false;

			if( conn != null )
			{
				SqlCommand cmd = conn.CreateSqlStoredProc( "[sgdragnet].dbo.spisuserprojectadmin" );
				AddParam( cmd, "@userid", userid );
				AddParam( cmd, conn.GetDbResource( "ProjectIDParam" ), projid );
				AddReturnParam( cmd );

				try
				{
					cmd.ExecuteNonQuery();

					retVal = (int) GetReturnValue( cmd ) == 0 ? false : true;
				}
				catch
				{
				}
			}

			return( retVal );
		}

		/// <summary>
		/// On success pluginInfo is a new list, which is empty when no rows come back; it stays
		/// null if ExecuteReader throws.
		/// </summary>
		public static int GetPluginInfo( MantisSqlConn conn,
										  UInt64 nEvent,
										  out List<VaultPluginInfo> pluginInfo )
		{
			int retError = 1101;
			pluginInfo = null;

			SqlCommand cmd = conn.CreateSqlStoredProc( conn.GetDbResource( "GetPluginInfo" ) );

			SqlParameter paramEvent
				= new SqlParameter(  conn.GetDbResource( "TriggerEventParam" ), SqlDbType.BigInt );
			// In the default unchecked context, event masks above Int64.MaxValue become negative,
			// so 0x8000000000000000 is sent as Int64.MinValue.
			paramEvent.Value = (Int64) nEvent;
			cmd.Parameters.Add( paramEvent );

			SqlDataReader reader = null;

			try
			{
				reader = cmd.ExecuteReader( CommandBehavior.SingleResult );

				retError = ( reader != null ? DbStatusCode.DbSuccess : 1105 );

				if( retError == DbStatusCode.DbSuccess )
				{
					pluginInfo = new List<VaultPluginInfo>();

					while( reader.Read() == true )
					{
						for( int i = 0; i < reader.FieldCount; i += 2 )
						{
							VaultPluginInfo info = new VaultPluginInfo();

							info.URL = reader.GetString( 0 );
							info.Type = reader.GetString( 1 );

							pluginInfo.Add( info );
						}
					}

					// No need to call retError = DbStatusCode.DbSuccess; 
					// because it's the entry condition to the block
				}
			}
			finally
			{	// always call reader.Close()
				if( reader != null ) reader.Close();
			}

			return( retError );
		}

		/// <summary>
		/// Returns 1100 with pluginInfo left null when there is no connection. Each row fills URL,
		/// Type, the event mask as an unsigned 64-bit value, and the active flag.
		/// </summary>
		public static int GetPluginsByName( MantisSqlConn conn,
											  string strName,
											  out List<VaultPluginInfo> pluginInfo )
		{
			int retError = 1100;
			pluginInfo = null;

			if( conn != null )
			{
				SqlCommand cmd =
					conn.CreateSqlStoredProc( conn.GetDbResource( "GetPluginsByName" ) );

				SqlParameter sqlParamName

					= new SqlParameter(  conn.GetDbResource( "NameParam" ), SqlDbType.NVarChar,
											MantisSqlDefines.NameLength );

				// Start with default null (DBNull.Value) -> get everything
				if( string.IsNullOrEmpty( strName ) == true )
				{
					sqlParamName.Value = DBNull.Value;
				}
				else
				{	// we got something to look for
					sqlParamName.Value = strName;
				}

				cmd.Parameters.Add( sqlParamName );

				SqlDataReader reader = null;

				try
				{
					reader = cmd.ExecuteReader( CommandBehavior.SingleResult );

					retError = ( reader != null ? DbStatusCode.DbSuccess : 1104 );

					if( retError == DbStatusCode.DbSuccess )
					{
						pluginInfo = new List<VaultPluginInfo>();

						while( reader.Read() == true )
						{
							VaultPluginInfo info = new VaultPluginInfo();

							info.URL = reader.GetString( 0 );
							info.Type = reader.GetString( 1 );
							info.Events = (UInt64) reader.GetInt64( 2 );
							info.Active = reader.GetBoolean( 3 );

							pluginInfo.Add( info );
						}

						// No need to call retError = DbStatusCode.DbSuccess; 
						// because it's the entry condition to the block
					}
				}
				catch( System.Exception )
				{
					throw;
				}
				finally
				{	// always call reader.Close()
					if( reader != null && reader.IsClosed == false ) reader.Close();
				}
			}

			return( retError );
		}

    } // *** EOF: MantisSQLService.cs *** //
}
