/*
 * Wraps the SQL Server stored procedures that edit and list projects, check logins and session
 * tokens, and page through stored query results. Each public static method takes a MantisSqlConn
 * and asks it for procedure and parameter names by resource key. It then binds parameters,
 * executes, and turns the procedure's return value or result rows into an EnumFuncRetVal code or
 * filled objects. Execution exceptions are rethrown to the caller, except in DeleteSession and
 * GetAllDomains, which turn them into a failure result. CheckLogin holds the branching logic: it
 * verifies a password hash, or hands the login to Active Directory with a domain list drawn from
 * the user row and the master database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using MantisLib;
using VaultLib;
using VaultPluginLib;
using System.Xml.Serialization;

namespace MantisSQLService 
{
	public sealed partial class MantisSQLService
	{
		/// <summary>
		/// Updates an existing project by ID and maps the procedure's return value to a result
		/// code. Description and public group IDs are bound only when present, so an empty
		/// description or an empty group list sends no parameter at all.
		/// </summary>
		public static int ModifyProject(MantisSqlConn conn, int nAuthUID, MantisProject mProject)
		{
			int	nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.MODIFYPROJECT));

			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.PROJECTIDPARAM), SqlDbType.Int);
			sqlParam.Value = mProject.ID;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.NAMEPARAM), SqlDbType.NVarChar, Constants.PROJECTNAMEMAXLEN);
			sqlParam.Value = mProject.Name;
			objSQLCommand.Parameters.Add(sqlParam);

			if(mProject.Description != null && mProject.Description.Length > 0)
			{
				sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.DESCRIPTIONPARAM), SqlDbType.NVarChar, Constants.PROJECTDESCRIPTIONMAXLEN);
				sqlParam.Value = mProject.Description;
				objSQLCommand.Parameters.Add(sqlParam);
			}

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ACTIVEPARAM), SqlDbType.Int);
			// Booleans travel as Int parameters through BitAndIntConverter, the same converter
			// ListProjects uses in reverse when it reads columns 4 to 6.
			sqlParam.Value = BitAndIntConverter.ConvertToInt(mProject.Active);
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ALLOWEXTERNALSUBMISSIONPARAM), SqlDbType.Int);
			sqlParam.Value = BitAndIntConverter.ConvertToInt(mProject.AllowExternalSubmission);
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ALLOWPUBLICITEMSPARAM), SqlDbType.Int);
			sqlParam.Value = BitAndIntConverter.ConvertToInt(mProject.AllowPublicItems);
			objSQLCommand.Parameters.Add(sqlParam);

			if (mProject.PublicGroups != null && mProject.PublicGroups.Count > 0)
			{
				// Only the group IDs are sent: for two groups with IDs 3 and 7 the array is {3,
				// 7}, which ToCSV flattens into a single VarChar value of up to 8000 characters.
				int[] arrIntParams = new int[mProject.PublicGroups.Count];

				for (int i = 0; i < mProject.PublicGroups.Count; i++)
				{
					arrIntParams[i] = mProject.PublicGroups[i].ID;
				}
			
				sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.PUBLICGROUPIDSPARAM), SqlDbType.VarChar, 8000);
				sqlParam.Value = ToCSV(arrIntParams);
				objSQLCommand.Parameters.Add(sqlParam);
			}

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHUIDPARAM), SqlDbType.Int);
			sqlParam.Value = nAuthUID;
			objSQLCommand.Parameters.Add(sqlParam);

			// The return-value parameter is added last and sqlParam is left pointing at it, which
			// is what the switch after execution reads; adding another parameter after this one
			// would make the switch read the wrong parameter.
			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ERRVALPARAM), SqlDbType.Int);
			sqlParam.Direction = ParameterDirection.ReturnValue;
			objSQLCommand.Parameters.Add(sqlParam);

			try
			{
				objSQLCommand.ExecuteNonQuery();
			}
			catch(Exception)
			{
				throw;
			}

			// Codes not listed, including any unexpected procedure error, fall to
			// PROJECTEDITFAILED; the two literal cases map specific procedure errors, one to
			// PROJECTNOTEXIST and one to the value 1108 returned as it stands.
			switch ((int)sqlParam.Value)
			{
				case Constants.ERROR_SUCCESS:
					nRetVal = EnumFuncRetVal.SUCCESS;
					break;
				case 51407:
					nRetVal = EnumFuncRetVal.PROJECTNOTEXIST;
					break;
				case 51108:
					nRetVal = 1108;
					break;
				case Constants.ERROR_DB_INTEGRITY_CONSTRAINT_ERROR:
					nRetVal = EnumFuncRetVal.INVALIDPARAM;
					break;
				default:
					nRetVal = EnumFuncRetVal.PROJECTEDITFAILED;
					break;
			}

			return nRetVal;
		}

		/// <summary>
		/// Appends every project returned for nAuthUID to the caller's collection, which is not
		/// cleared first, and returns SUCCESS once the reader is exhausted. Rows whose ID is 0 are
		/// skipped. No return-value parameter is bound, so procedure-level error codes are not
		/// inspected here.
		/// </summary>
		public static int ListProjects(MantisSqlConn conn, int nAuthUID, MantisProjectColl mProjects)
		{
			int nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.LISTPROJECTS));

			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHUIDPARAM), SqlDbType.Int);
			sqlParam.Value = nAuthUID;
			objSQLCommand.Parameters.Add(sqlParam);

			SqlDataReader objSQLRdr = null;

			try 
			{
				objSQLRdr = objSQLCommand.ExecuteReader(CommandBehavior.SingleResult);

				while (objSQLRdr.Read())
				{		
					if(objSQLRdr.GetInt32(0) != 0)
					{
						// Columns read: 0 ID, 1 name, 3 description (NULL becomes an empty
						// string), and 4 to 6 integer flags converted to bool; column 2 is not
						// passed to this constructor.
						MantisProject mpNew = new MantisProject(objSQLRdr.GetInt32(0), objSQLRdr.GetString(1),
							objSQLRdr[3] != DBNull.Value ? objSQLRdr.GetString(3) : string.Empty,
							BitAndIntConverter.ConvertToBool(objSQLRdr.GetInt32(4)),
							BitAndIntConverter.ConvertToBool(objSQLRdr.GetInt32(5)),
							BitAndIntConverter.ConvertToBool(objSQLRdr.GetInt32(6)));

						mProjects.Add(mpNew);
					}
				}

				nRetVal = EnumFuncRetVal.SUCCESS;
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if ((objSQLRdr != null) && (!objSQLRdr.IsClosed)) 
				{
					objSQLRdr.Close();
				}
			}

			return nRetVal;
		}

		/// <summary>
		/// Loads one project plus its public groups from two result sets. mProject stays null if
		/// the first set is empty, and in that case the ERROR_SUCCESS branch reports
		/// PROJECTNOTEXIST instead of SUCCESS.
		/// </summary>
		public static int ListProject(MantisSqlConn conn, int nAuthUID, int nProjectID, out MantisProject mProject)
		{
			int nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			mProject = null;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.LISTPROJECT));

			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.PROJECTIDPARAM), SqlDbType.Int);
			sqlParam.Value = nProjectID;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHUIDPARAM), SqlDbType.Int);
			sqlParam.Value = nAuthUID;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ERRVALPARAM), SqlDbType.Int);
			sqlParam.Direction = ParameterDirection.ReturnValue;
			objSQLCommand.Parameters.Add(sqlParam);

			SqlDataReader objSQLRdr = null;

			try 
			{
				objSQLRdr = objSQLCommand.ExecuteReader();

				if(objSQLRdr.Read() && objSQLRdr.HasRows)
				{
					mProject = new MantisProject(objSQLRdr.GetInt32(0), objSQLRdr.GetString(1),
						objSQLRdr[3] != DBNull.Value ? objSQLRdr.GetString(3) : string.Empty,
						BitAndIntConverter.ConvertToBool(objSQLRdr.GetInt32(4)),
						BitAndIntConverter.ConvertToBool(objSQLRdr.GetInt32(5)),
						BitAndIntConverter.ConvertToBool(objSQLRdr.GetInt32(6)));
				}

				// The second result set lists public groups; each MantisGroup takes columns 0 ID,
				// 1 name, 2 nullable description and 3 status, plus the parent project's ID and
				// name. PublicGroups is assigned only when at least one group row exists.
				if(objSQLRdr.NextResult() && objSQLRdr.Read())
				{
					mProject.PublicGroups = new MantisGroupColl();

					do
					{
						mProject.PublicGroups.Add(new MantisGroup(objSQLRdr.GetInt32(0), objSQLRdr.GetString(1),
							objSQLRdr[2] != DBNull.Value ? objSQLRdr.GetString(2) : string.Empty, mProject.ID, mProject.Name, (DbStatus)objSQLRdr.GetInt32(3)));
					}while(objSQLRdr.Read());
				}

			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if ((objSQLRdr != null) && (!objSQLRdr.IsClosed)) 
				{
					objSQLRdr.Close();
				}
			}

			// This switch runs after the reader is closed because SqlClient fills return-value
			// parameters only once the data reader is closed; reading it inside the try block
			// would find no value yet.
			switch ((int)sqlParam.Value)
			{
				case Constants.ERROR_SUCCESS:
					nRetVal = mProject != null ? EnumFuncRetVal.SUCCESS : EnumFuncRetVal.PROJECTNOTEXIST;
					break;
				case Constants.ERROR_DB_INTEGRITY_CONSTRAINT_ERROR:
					nRetVal = EnumFuncRetVal.INVALIDPARAM;
					break;
				default:
					nRetVal = EnumFuncRetVal.PROJECTLISTFAILED;
					break;
			}

			return nRetVal;
		}

		/// <summary>
		/// Inserts a project on behalf of nAuthUID and maps the procedure's return value. Unlike
		/// ModifyProject it sends no Active flag and no public group list.
		/// </summary>
		public static int AddProject(MantisSqlConn conn, int nAuthUID, MantisProject mProject, string strAdminGroupPrefix, string strDevGroupPrefix)
		{
			int	nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.ADDPROJECT));

			// insert authenticating uid
			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHUIDPARAM), SqlDbType.Int);
			sqlParam.Value = nAuthUID;
			objSQLCommand.Parameters.Add(sqlParam);

			// insert query parameters
			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.NAMEPARAM), SqlDbType.NVarChar, Constants.PROJECTNAMEMAXLEN);
			sqlParam.Value = mProject.Name;
			objSQLCommand.Parameters.Add(sqlParam);

			if(mProject.Description != null && mProject.Description.Length > 0)
			{
				sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.DESCRIPTIONPARAM), SqlDbType.NVarChar, Constants.PROJECTDESCRIPTIONMAXLEN);
				sqlParam.Value = mProject.Description;
				objSQLCommand.Parameters.Add(sqlParam);
			}

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ALLOWEXTERNALSUBMISSIONPARAM), SqlDbType.Int);
			sqlParam.Value = BitAndIntConverter.ConvertToInt(mProject.AllowExternalSubmission);
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ALLOWPUBLICITEMSPARAM), SqlDbType.Int);
			sqlParam.Value = BitAndIntConverter.ConvertToInt(mProject.AllowPublicItems);
			objSQLCommand.Parameters.Add(sqlParam);

			// add project id output parameter
			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.PROJECTIDPARAM), SqlDbType.Int);
			sqlParam.Direction = ParameterDirection.Output;
			objSQLCommand.Parameters.Add(sqlParam);

			// insert errval output parameter
			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ERRVALPARAM), SqlDbType.Int);
			sqlParam.Direction = ParameterDirection.ReturnValue;
			objSQLCommand.Parameters.Add(sqlParam);

			try
			{
				objSQLCommand.ExecuteNonQuery();

				// sqlParam here is the return-value parameter added last, and ExecuteNonQuery has
				// completed, so its value is already populated.
				switch ((int)sqlParam.Value)
				{
					case Constants.ERROR_SUCCESS:
						nRetVal = EnumFuncRetVal.SUCCESS;
						break;
					case Constants.ERROR_DB_INTEGRITY_CONSTRAINT_ERROR:
						nRetVal = EnumFuncRetVal.INVALIDPARAM;
						break;
					default:
						nRetVal = EnumFuncRetVal.PROJECTADDFAILED;
						break;
				}
			}
			catch(Exception)
			{
				throw;
			}

			return nRetVal;
		}

		/// <summary>
		/// Resolves a session token to its login through the procedure's output parameter. It
		/// returns the procedure's raw return value without mapping it to EnumFuncRetVal, so
		/// callers get the database code directly.
		/// </summary>
		public static int CheckAuth(MantisSqlConn conn, string authToken, out string login)
		{
			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.CHECKAUTH));

			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHTOKENPARAM), SqlDbType.NVarChar, Constants.AUTHTOKENMAXLEN);
			sqlParam.Value = authToken;
			objSQLCommand.Parameters.Add(sqlParam);

			// @login is a literal name rather than a resource lookup, and its 64-character size
			// caps the login text the output parameter can carry back.
			SqlParameter sqlLoginOutput = new SqlParameter("@login", SqlDbType.NVarChar, 64);
			sqlLoginOutput.Direction = ParameterDirection.Output;
			objSQLCommand.Parameters.Add(sqlLoginOutput);

			SqlParameter sqlErrvalReturnValue = AddReturnParam(objSQLCommand);

			try
			{
				objSQLCommand.ExecuteNonQuery();

				login = (string)sqlLoginOutput.Value;
				return (int)sqlErrvalReturnValue.Value;
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Authenticates either plain credentials or an encrypted LoginToken and returns SUCCESS,
		/// USERINACTIVE, AUTHFAILED or AUTHTICKETINVALID. nUID is set from the user row even when
		/// the password or directory check later fails, and stays -1 when no row is found.
		/// </summary>
		public static int CheckLogin(MantisSqlConn conn, string strLogin, string strPassword, LoginToken ltToken, string logfilelocation, out int nUID)
		{
			int nRetVal = EnumFuncRetVal.AUTHFAILED;
			string dbPassword = null;
			bool fActive = false;
			nUID = -1;
			MantisUserAuthType authType;

			// A token overrides both strLogin and strPassword; an empty or null decrypted login
			// rejects the ticket before any database call is made.
			if(null != ltToken)
			{
				VaultCrypto crypt = new VaultServiceCrypt();
				strLogin = crypt.Decrypt(ltToken.Login);
				if( (string.Empty == strLogin) || (null == strLogin) )
				{
					return EnumFuncRetVal.AUTHTICKETINVALID;
				}

				strPassword = crypt.Decrypt(ltToken.Password);
			}

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.GETLOGININFO));

			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.LOGINPARAM), SqlDbType.NVarChar, 128);
			sqlParam.Value = strLogin;
			objSQLCommand.Parameters.Add(sqlParam);

			SqlDataReader objSQLRdr = null;

			authType = MantisUserAuthType.Default;
			string adDomain = "";

			try 
			{
				// Columns read from the single row: 0 user ID, 1 stored password hash, 6 auth type
				// as a 16-bit integer, 7 Active Directory domain, and 8 active flag.
				objSQLRdr = objSQLCommand.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);

				if (objSQLRdr.Read()) 
				{

					if (objSQLRdr.HasRows)
					{
						nUID = objSQLRdr.GetInt32(0);					
						dbPassword = objSQLRdr.GetString(1);
						fActive = objSQLRdr.GetBoolean(8);

						authType = (MantisUserAuthType)objSQLRdr.GetInt16(6);
						adDomain= objSQLRdr.GetString(7);  /* For active directory */

						nRetVal = EnumFuncRetVal.SUCCESS;
					} 
					else
					{
						nRetVal = EnumFuncRetVal.AUTHFAILED;
					}										  
				} 
				else
				{
					nRetVal = EnumFuncRetVal.AUTHFAILED;
				}
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if ((objSQLRdr != null) && (!objSQLRdr.IsClosed)) 
				{
					objSQLRdr.Close();
				}
			}

			if (nRetVal == EnumFuncRetVal.SUCCESS)
			{
				// Inactive users are rejected before any password or directory check, so a correct
				// password for an inactive account still yields USERINACTIVE.
				if (fActive == false)
				{
					nRetVal = EnumFuncRetVal.USERINACTIVE;
				}
				else if (authType != MantisUserAuthType.ActiveDirectory)
				{
					// The stored value is compared with two hash schemes in turn, HashPassword and
					// then HashPasswordCollab; a match with either one succeeds.
					if(dbPassword == VaultUserCrypt.HashPassword(strLogin, strPassword))
					{
						nRetVal = EnumFuncRetVal.SUCCESS;
					}
					else if(dbPassword == VaultUserCrypt.HashPasswordCollab(strLogin, strPassword))
					{
						nRetVal = EnumFuncRetVal.SUCCESS;
					}
					else
					{
						nRetVal = EnumFuncRetVal.AUTHFAILED;
					}
				}
				else
				{
					// First we need to get the domain for the user.  If it doesn't exist in the
					// user record then we need to get the domaini(s) from the master db and then use them.
					// if it does exists then we need to verify that the domain is in the list of acceptable
					// domains and if not use the list from the master database.

					GalviLio.GalviLio.LogFileLocation  = logfilelocation;

					// This variable holds the domain (or ";"-separated domain
					// list) passed to AuthorizeActiveDirectory.
					string strDomains = adDomain;   // Start with the domain specified for the user.
					// GetAllDomains returns null on any error, and the check below treats that the
					// same as an empty list, failing the login.
					string adDomains =  GetAllDomains(conn.SqlConn, conn.CurrentTransaction);  // This gives a ";" delimited list of domains.

					if (adDomains == null || adDomains == string.Empty)
					{
						// There are no domains in the master database.  This is a problem because
						// there must be at leaset one entry in that table.  So fail the function.
						return EnumFuncRetVal.AUTHFAILED;
					}

					if ((strDomains == null) || (strDomains == string.Empty))
					{
						// The user doesn't haev a specific domain in the users record so just use
						// the list that is in the master database.
						strDomains = adDomains;
					}
					else
					{
						// The user does have a specific domain saved so we need to verify
						// that the domain is in the accepted list/
						
						bool foundDomain = false;
						
						// Now check to see if the users domain is in the list.
						string[] ads = adDomains.Split(new char[] {';'});
						
						// Example: a master list of "corp; lab" splits into "corp" and " lab".
						// Trimming plus a case-insensitive compare lets a user domain of "LAB"
						// match, so only that one domain is passed on. A user domain of "test"
						// matches nothing, so the whole string "corp; lab" is used instead.
						foreach (string ad in ads)
						{
							if (string.Compare(strDomains, ad.Trim(), true) == 0)
							{
								foundDomain = true;
								break;
							}
						}

						// If the users domain isn't in the list then use the list from the master DB instead.
						if (!foundDomain)
						{
							strDomains = adDomains;
						}

					}
					
					// strDomains now holds either the user's single validated domain or the full
					// semicolon-delimited master list. The result of AuthorizeActiveDirectory
					// alone decides between SUCCESS and AUTHFAILED.
					if(GalviLio.GalviLio.AuthorizeActiveDirectory(strLogin, strPassword, strDomains))
					{
						nRetVal = EnumFuncRetVal.SUCCESS;
					}
					else
					{
						nRetVal = EnumFuncRetVal.AUTHFAILED;
					}
				}
			}

			return nRetVal;
		}


		/// <summary>
		/// Reads the first column of the first row returned by the master database's domain
		/// procedure, a ';'-delimited list. Any exception, including there being no row to read,
		/// yields null instead of propagating.
		/// </summary>
		private static string GetAllDomains(SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand command;
            
			// The command carries the connection's current transaction when there is one, because
			// SqlClient refuses to run a command on a connection with a pending local transaction
			// unless the command is given that transaction.
			if (transaction == null)
			{
				command = new SqlCommand("sgmaster.dbo.spgetactivedirectorydomains", connection);
			}
			else
			{
				command = new SqlCommand("sgmaster.dbo.spgetactivedirectorydomains", connection, transaction);
			}

			command.CommandType = CommandType.StoredProcedure;

			try
			{
				SqlDataReader sqlDataReader;

				sqlDataReader = command.ExecuteReader();

				sqlDataReader.Read();

				string retString = (string) sqlDataReader.GetString(0);

				sqlDataReader.Close();
				return retString;
			}
			catch (Exception)
			{
				return null;
			}

		}

		/// <summary>
		/// Stores strSessionID as the auth token for nUID. No return-value parameter is bound, so
		/// SUCCESS means only that the procedure ran without raising an exception.
		/// </summary>
		public static int CreateSession(MantisSqlConn conn, int nUID, string strSessionID)
		{
			int	nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.CREATESESSION));
				
			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.USERIDPARAM), SqlDbType.Int);
			sqlParam.Value = nUID;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHTOKENPARAM), SqlDbType.NVarChar, Constants.AUTHTOKENMAXLEN);
			sqlParam.Value = strSessionID;
			objSQLCommand.Parameters.Add(sqlParam);

			try
			{
				objSQLCommand.ExecuteNonQuery();
				
				nRetVal = EnumFuncRetVal.SUCCESS;

			}
			catch(Exception)
			{
				throw;
			}

			return nRetVal;
		}

		/// <summary>
		/// Removes a session token and reports SUCCESS only when the return value is present and
		/// equals ERROR_SUCCESS. Exceptions are swallowed, so any failure, a database error
		/// included, comes back as SESSIONDELETIONFAILED.
		/// </summary>
		public static int DeleteSession(MantisSqlConn conn, string strSessionID)
		{
			int	nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.DELETESESSION));
				
			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHTOKENPARAM), SqlDbType.NVarChar, Constants.AUTHTOKENMAXLEN);
			sqlParam.Value = strSessionID;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ERRVALPARAM), SqlDbType.Int);
			sqlParam.Direction = ParameterDirection.ReturnValue;
			objSQLCommand.Parameters.Add(sqlParam);

			try
			{
				// Set before executing so that a swallowed exception leaves SESSIONDELETIONFAILED
				// rather than the initial SERVICE_FUNC_FAILED.
				nRetVal = EnumFuncRetVal.SESSIONDELETIONFAILED;

				objSQLCommand.ExecuteNonQuery();

				// The DBNull test guards the int cast for the case where no return value came
				// back.
				if (sqlParam.Value != DBNull.Value && (int)sqlParam.Value == Constants.ERROR_SUCCESS)
				{
					nRetVal = EnumFuncRetVal.SUCCESS;
				}
			}
			catch(Exception)
			{
				//Eat the error
			}

			return nRetVal;
		}

		/// <summary>
		/// Deletes the stored results for a query token under an auth token; as with CreateSession,
		/// SUCCESS means only that no exception was raised.
		/// </summary>
		public static int DeleteQueriedItems(MantisSqlConn conn, string strAuthToken, string strQueryToken)
		{
			int	nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.DELETEQUERIEDITEMS));
				
			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHTOKENPARAM), SqlDbType.NVarChar, Constants.AUTHTOKENMAXLEN);
			sqlParam.Value = strAuthToken;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.QUERYTOKENPARAM), SqlDbType.NVarChar, Constants.QUERYTOKENMAXLEN);
			sqlParam.Value = strQueryToken;
			objSQLCommand.Parameters.Add(sqlParam);

			try
			{
				objSQLCommand.ExecuteNonQuery();

				nRetVal = EnumFuncRetVal.SUCCESS;
			}
			catch(Exception)
			{
				throw;
			}

			return nRetVal;
		}


		/// <summary>
		/// Fetches one page of a stored query's items, bounded by nStartRow and nEndRow, optionally
		/// with their contents. meiColl is created only after the reader opens, so it stays null if
		/// execution throws. Row-to-object conversion is left to RetrieveQueriedItems, which
		/// receives the reader by reference along with the "none" resource string.
		/// </summary>
		public static int ListQueriedItems(MantisSqlConn conn, string strAuthToken, string strQueryToken, bool bRetrieveContents, int nStartRow, int nEndRow, out MantisItemExpandedColl meiColl)
		{
			int nRetVal = EnumFuncRetVal.SERVICE_FUNC_FAILED;

			meiColl = null;

			SqlCommand objSQLCommand = conn.CreateSqlStoredProc(conn.GetDbResource(ResourceStrings.LISTQUERIEDITEMS));
				
			// insert authentication token
			SqlParameter sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.AUTHTOKENPARAM), SqlDbType.NVarChar, Constants.AUTHTOKENMAXLEN);
			sqlParam.Value = strAuthToken;
			objSQLCommand.Parameters.Add(sqlParam);

			// insert query parameters
			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.QUERYTOKENPARAM), SqlDbType.NVarChar, Constants.QUERYTOKENMAXLEN);
			sqlParam.Value = strQueryToken;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.RETRIEVECONTENTSPARAM), SqlDbType.Int);
			sqlParam.Value = BitAndIntConverter.ConvertToInt(bRetrieveContents);
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.STARTROWPARAM), SqlDbType.Int);
			sqlParam.Value = nStartRow;
			objSQLCommand.Parameters.Add(sqlParam);

			sqlParam = new SqlParameter(conn.GetDbResource(ResourceStrings.ENDROWPARAM), SqlDbType.Int);
			sqlParam.Value = nEndRow;
			objSQLCommand.Parameters.Add(sqlParam);

			SqlDataReader objSQLRdr = null;

			try 
			{
				objSQLRdr = objSQLCommand.ExecuteReader(CommandBehavior.SingleResult);

				if (objSQLRdr != null)
				{
					meiColl = new MantisItemExpandedColl();

					// The reader is passed by ref, and the finally block below still closes it if
					// RetrieveQueriedItems leaves it open.
					RetrieveQueriedItems(conn.GetDbResource(ResourceStrings.NONESTRING), ref objSQLRdr, ref meiColl);
					
					nRetVal = EnumFuncRetVal.SUCCESS;
				}

				nRetVal = EnumFuncRetVal.SUCCESS;
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				if ((objSQLRdr != null) && (!objSQLRdr.IsClosed)) 
				{
					objSQLRdr.Close();
				}
			}
			
			return nRetVal;
		}
	}
}
