/*
 * Wraps SQL Server stored procedures for milestones, groups, users, project deletion and time
 * lookup lists as static methods that each take a MantisSqlConn. Each method gets its procedure
 * and parameter names from conn.GetDbResource, DBConst keys or a literal, builds typed
 * SqlParameters, executes, and returns an Errors value as int, usually by translating the
 * procedure's integer return value. Read methods fill objects or collections supplied by the
 * caller from a SqlDataReader. They close the reader in finally before reading the return value,
 * because SqlClient fills return and output parameters only once the reader is closed. Group
 * creation and group modification chain further commands that write the membership held in the
 * passed MantisGroup. SqlClient exceptions reach the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml.XPath;
using MantisLib;
using VaultLib;
namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{
		/// <summary>
		/// Sends the caller's user ID and every field of mStone to the ModifyMilestone procedure,
		/// then maps its return code to an Errors value. mStone is only read, never updated. The
		/// initial UnknownError is always overwritten, because every path that returns goes through
		/// the switch.
		/// </summary>
		public static int ModifyMilestone(MantisSqlConn conn, int nAuthUID, MantisMilestone mStone)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdModify = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyMilestone"));
			
			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			sqlUIDParam.Value = nAuthUID;
			sqlCmdModify.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlProjectIDParam = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
			sqlProjectIDParam.Value = mStone.ProjectID;
			sqlCmdModify.Parameters.Add(sqlProjectIDParam);
			
			SqlParameter sqlMilestoneIDParam = new SqlParameter(conn.GetDbResource("MilestoneIDParam"), SqlDbType.Int);
			sqlMilestoneIDParam.Value = mStone.ID;
			sqlCmdModify.Parameters.Add(sqlMilestoneIDParam);
			
			// SqlClient cuts longer string values to the declared Size of 128 characters rather
			// than rejecting them. The same applies to the 256-character description below.
			SqlParameter sqlNameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 128);
			sqlNameParam.Value = mStone.Name;
			sqlCmdModify.Parameters.Add(sqlNameParam);
			
			SqlParameter sqlDescParam = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 256);
			sqlDescParam.Value = mStone.Description;
			sqlCmdModify.Parameters.Add(sqlDescParam);
			
			// An empty goal date leaves the parameter off the command entirely, so the procedure
			// must supply its own default for it.
			if (!MantisDate.IsEmptyDate(mStone.GoalDate))
			{
				SqlParameter sqlGoalDateParam = new SqlParameter(conn.GetDbResource("GoalDateParam"), SqlDbType.DateTime);
				// Stored as UTC. A DateTime whose Kind is Unspecified is treated as local time by
				// ToUniversalTime before conversion.
				sqlGoalDateParam.Value = mStone.GoalDate.ToUniversalTime();
				sqlCmdModify.Parameters.Add(sqlGoalDateParam);
			}
			
			SqlParameter sqlActiveParam = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Int);
			sqlActiveParam.Value = BitAndIntConverter.ConvertToInt(mStone.Active);
			sqlCmdModify.Parameters.Add(sqlActiveParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			// ReturnValue direction captures the procedure's RETURN status. The switch below reads
			// it only after execution has completed.
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdModify.Parameters.Add(sqlErrvalParam);
			
			try
			{
				sqlCmdModify.ExecuteNonQuery();
			}
			catch (Exception)
			{
				// A bare throw rethrows with the original stack trace, so a SQL error never
				// reaches the return-code switch.
				throw;
			}
			
			// Codes 0, 51401, 51108 and 51009 map to named results. Any other code, for example
			// 50000, falls to ModifyFailed.
			switch ((int)sqlErrvalParam.Value)
			{
				case 0:
					nRetVal = Convert.ToInt32(Errors.Success);
					break;
				case 51401:
					nRetVal = Convert.ToInt32(Errors.BadMilestoneName);
					break;
				case 51108:
					nRetVal = Convert.ToInt32(Errors.AuthorityViolation);
					break;
				case 51009:
					nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
					break;
				default:
					nRetVal = Convert.ToInt32(Errors.ModifyFailed);
					break;
			}
			return nRetVal;
		}
		
		/// <summary>
		/// Deletes one milestone of a project. Only 0 and 51009 have their own mapping here, so an
		/// authority failure code such as 51108 is reported as DeleteFailed.
		/// </summary>
		public static int DeleteMilestone(MantisSqlConn conn, int nAuthUID, int nProjectID, int nMilestoneID)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdModify = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteMilestone"));
			SqlParameter sqlProjectIDParam = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
			sqlProjectIDParam.Value = nProjectID;
			sqlCmdModify.Parameters.Add(sqlProjectIDParam);
			
			SqlParameter sqlMilestoneIDParam = new SqlParameter(conn.GetDbResource("MilestoneIDParam"), SqlDbType.Int);
			sqlMilestoneIDParam.Value = nMilestoneID;
			sqlCmdModify.Parameters.Add(sqlMilestoneIDParam);
			
			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			sqlUIDParam.Value = nAuthUID;
			sqlCmdModify.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdModify.Parameters.Add(sqlErrvalParam);
			
			try
			{
				sqlCmdModify.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}
			
			switch ((int)sqlErrvalParam.Value)
			{
				case 0:
					nRetVal = Convert.ToInt32(Errors.Success);
					break;
				case 51009:
					nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
					break;
				default:
					nRetVal = Convert.ToInt32(Errors.DeleteFailed);
					break;
			}
			return nRetVal;
		}
		
		/// <summary>
		/// Updates the group row first. Only if that returns 0 does it rewrite membership, by
		/// calling DeleteGroupMembers and then AddGroupMember once per entry in mGroup.Members.
		/// Each call is a separate command, so an exception part-way leaves earlier calls applied.
		/// </summary>
		public static int ModifyGroup(MantisSqlConn conn, int nAuthUID, MantisGroup mGroup)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdAddModify = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyGroup"));
			
			SqlParameter sqlGroupIDParam = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
			sqlGroupIDParam.Value = mGroup.ID;
			sqlCmdAddModify.Parameters.Add(sqlGroupIDParam);
			
			SqlParameter sqlNameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 128);
			sqlNameParam.Value = mGroup.Name;
			sqlCmdAddModify.Parameters.Add(sqlNameParam);
			
			SqlParameter sqlDescParam = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 512);
			// A null description is sent as an empty string, so the parameter always carries a
			// string value.
			sqlDescParam.Value = (mGroup.Description == null) ? "" : mGroup.Description;
			sqlCmdAddModify.Parameters.Add(sqlDescParam);
			
			// Owner is the group's project, with owner type "P". Shares are passed as an empty
			// ROOT XML element.
			AddParam(sqlCmdAddModify, "@ownerid", mGroup.ProjectID);
			AddParam(sqlCmdAddModify, "@ownertype", 1, "P");
			AddParam(sqlCmdAddModify, "@xmlshares", 7, "<ROOT/>");

			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdAddModify.Parameters.Add(sqlErrvalParam);
			
			try
			{
				sqlCmdAddModify.ExecuteNonQuery();
			
				// 51405 maps to BadGroupID. When any non-zero code is returned, the membership
				// steps below are skipped.
				switch ((int)sqlErrvalParam.Value)
				{
					case 0:
						nRetVal = Convert.ToInt32(Errors.Success);
						break;
					case 51405:
						nRetVal = Convert.ToInt32(Errors.BadGroupID);
						break;
					case 51108:
						nRetVal = Convert.ToInt32(Errors.AuthorityViolation);
						break;
					case 51009:
						nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
						break;
					default:
						nRetVal = Convert.ToInt32(Errors.ModifyFailed);
						break;
				}
				
				if (nRetVal == Convert.ToInt32(Errors.Success))
				{
					// The parameters are cleared first because a SqlParameter can belong to only
					// one parameter collection. Adding sqlGroupIDParam to the next command while
					// it is still attached here would throw ArgumentException.
					sqlCmdAddModify.Parameters.Clear();
					sqlCmdAddModify.Dispose();
					sqlCmdAddModify = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteGroupMembers"));
					sqlCmdAddModify.Parameters.Add(sqlGroupIDParam);
					
					string strUserIDParam = conn.GetDbResource("UserIDParam");
					SqlParameter sqlUserIDParam = new SqlParameter(strUserIDParam, SqlDbType.Int);
					// The delete passes -1 rather than a member's ID. How -1 is handled is decided
					// inside the DeleteGroupMembers procedure.
					sqlUserIDParam.Value = -1; 
						
					sqlCmdAddModify.Parameters.Add(sqlUserIDParam);
					
					try
					{
						sqlCmdAddModify.ExecuteNonQuery();
						// Success is set here, so an empty Members list still returns Success
						// after the delete.
						nRetVal = Convert.ToInt32(Errors.Success);
					}
					catch (Exception)
					{
						throw;
					}
					
					// Detaches the shared group ID parameter again so the AddGroupMember command
					// can take it. Its value, the group's ID, is unchanged.
					sqlCmdAddModify.Parameters.Clear();
					sqlCmdAddModify = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroupMember"));
					sqlCmdAddModify.Parameters.Add(sqlGroupIDParam);
					SqlParameter sqlUserIDParam2 = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
					sqlCmdAddModify.Parameters.Add(sqlUserIDParam2);
					foreach (MantisUser mUser in mGroup.Members)
					{
						// The user ID parameter is found by name and its value replaced for each
						// member, giving one round trip per member. Three members mean three
						// ExecuteNonQuery calls.
						sqlCmdAddModify.Parameters[sqlUserIDParam2.ParameterName].Value = mUser.ID;
						sqlCmdAddModify.ExecuteNonQuery();
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		
			return nRetVal;
		}

		public static int DeleteGroup(MantisSqlConn conn, int nAuthUID, int nGID)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdDel = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteGroup"));
			AddParam(sqlCmdDel, "@userid", nAuthUID);
			AddParam(sqlCmdDel, "@groupid", nGID);
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdDel.Parameters.Add(sqlErrvalParam);
			
			try
			{
				sqlCmdDel.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}
			
			switch ((int)sqlErrvalParam.Value)
			{
				case 0:
					nRetVal = Convert.ToInt32(Errors.Success);
					break;
				case 51107:
					nRetVal = Convert.ToInt32(Errors.AccessDenied);
					break;
				case 51009:
					nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
					break;
				case 51405:
					nRetVal = Convert.ToInt32(Errors.BadGroupID);
					break;
				default:
					nRetVal = Convert.ToInt32(Errors.DeleteFailed);
					break;
			}
			return nRetVal;
		}

		/// <summary>
		/// Fills the caller's mGroup from two result sets: the group row first, then its members.
		/// Members are appended to mGroup.Members, which is not cleared first.
		/// </summary>
		public static int ListGroup(MantisSqlConn conn, int nAuthUID, int nGID, MantisGroup mGroup)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			int nMemberID = 0;
			SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource("ListGroup"));
			
			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			sqlUIDParam.Value = nAuthUID;
			sqlCmdList.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlGIDParam = new SqlParameter(conn.GetDbResource("GIDParam"), SqlDbType.Int);
			sqlGIDParam.Value = nGID;
			sqlCmdList.Parameters.Add(sqlGIDParam);

			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdList.Parameters.Add(sqlErrvalParam);
			
			SqlDataReader rdr = null;
			try
			{
				// CommandBehavior.Default is used rather than SingleResult so that NextResult
				// below can reach the member rows.
				rdr = sqlCmdList.ExecuteReader(CommandBehavior.Default);
				if (rdr.Read())
				{
					// Column order in the first set is ID, name, description (nullable), project
					// ID, project name and status.
					mGroup.ID = rdr.GetInt32(0);
					mGroup.Name = rdr.GetString(1);

					if (!rdr.IsDBNull(2))
					{
						mGroup.Description = rdr.GetString(2);
					}
					else
					{
						mGroup.Description = string.Empty;
					}
					
					mGroup.ProjectID = rdr.GetInt32(3);
					mGroup.ProjectName = rdr.GetString(4);
					// The integer status is cast straight to DbStatus with no range check, so an
					// unknown value becomes an unnamed enum value.
					mGroup.Status = (DbStatus)rdr.GetInt32(5);					
					
					// Member rows give the user ID in column 0 and a name string in column 1,
					// which goes to the MantisUser constructor.
					if (rdr.NextResult())
					{
						while (rdr.Read())
						{
							nMemberID = rdr.GetInt32(0);
							// Only the pairing of group 1 with member 1 is skipped. User 1 in any
							// other group, or another user in group 1, is still added.
							if (nGID == 1 && nMemberID == 1)
							{
								continue; // don't account for predefined admin user #1
							}
							MantisUser member = new MantisUser(nMemberID, rdr.GetString(1));
							mGroup.Members.Add(member);
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// Closing here, before the switch, is what lets sqlErrvalParam.Value hold the
				// return code.
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			
			switch ((int)sqlErrvalParam.Value)
			{
				case 0:
					// A return code of 0 yields Success whenever mGroup is non-null, including
					// when no group row was read and mGroup was left untouched.
					nRetVal = (mGroup != null) ? Convert.ToInt32(Errors.Success) : Convert.ToInt32(Errors.BadGroupID);					
					break;
				case 51009:
					nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);					
					break;
				case 51405:
					nRetVal = Convert.ToInt32(Errors.BadGroupID);
					break;
				default:
					nRetVal = Convert.ToInt32(Errors.ListFailed);
					break;
			}
			return nRetVal;
		}

		/// <summary>
		/// Appends one MantisGroup per row to mGroups without clearing it. No return-value
		/// parameter is added, so Success only means every row was read without an exception.
		/// </summary>
		public static int ListGroups(MantisSqlConn conn, int nAuthUID, int nProjectID, MantisGroupColl mGroups)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource("ListGroups"));
			
			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			sqlUIDParam.Value = nAuthUID;
			sqlCmdList.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlPIDParam = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
			sqlPIDParam.Value = nProjectID;
			sqlCmdList.Parameters.Add(sqlPIDParam);
			
			SqlDataReader rdr = null;
			try
			{
				rdr = sqlCmdList.ExecuteReader(CommandBehavior.SingleResult);
				while (rdr.Read())
				{
					// A NULL description in column 2 becomes an empty string. The other columns
					// are read directly and would throw on NULL.
					MantisGroup group = new MantisGroup(
												rdr.GetInt32(0),
												rdr.GetString(1),
												((rdr[2] != DBNull.Value) ? rdr.GetString(2) : string.Empty),
												rdr.GetInt32(3),
												rdr.GetString(4),
												(DbStatus)rdr.GetInt32(5)
												);
					mGroups.Add(group);
				}

				nRetVal = Convert.ToInt32(Errors.Success);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			return nRetVal;
		}

		/// <summary>
		/// Creates a group and receives its new ID through an output parameter. On code 0 it stores
		/// that ID in mGroup.ID and then adds each member with its own AddGroupMember call.
		/// </summary>
		public static int AddGroup(MantisSqlConn conn, int nAuthUID, MantisGroup mGroup)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdAddGroup = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroup"));
			
			SqlParameter sqlNameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 128);
			sqlNameParam.Value = mGroup.Name;
			sqlCmdAddGroup.Parameters.Add(sqlNameParam);
			
			SqlParameter sqlDescParam = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 512);
			sqlDescParam.Value = (mGroup.Description == null) ? "" : mGroup.Description;
			sqlCmdAddGroup.Parameters.Add(sqlDescParam);

			AddParam(sqlCmdAddGroup, "@ownerid", mGroup.ProjectID);
			AddParam(sqlCmdAddGroup, "@ownertype", 1, "P");
			
			SqlParameter sqlGIDParam = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
			// Output direction makes the procedure's assigned group ID readable after
			// ExecuteNonQuery.
			sqlGIDParam.Direction = ParameterDirection.Output;
			sqlCmdAddGroup.Parameters.Add(sqlGIDParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdAddGroup.Parameters.Add(sqlErrvalParam);
			
			try
			{
				sqlCmdAddGroup.ExecuteNonQuery();
				
				int nErrval = (int)sqlErrvalParam.Value;
				switch (nErrval)
				{
					case 0:
						// mGroup.ID is set before any member is added. If a member insert then
						// throws, the group already exists and the caller's object already carries
						// its ID.
						mGroup.ID = (int)sqlGIDParam.Value;
						// Clearing frees sqlGIDParam from this command's collection so it can be
						// added to sqlCmd2.
						sqlCmdAddGroup.Parameters.Clear();
						
						SqlCommand sqlCmd2 = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroupMember"));
						
						// re-use the GID PARAM
						sqlGIDParam.Direction = ParameterDirection.Input;
						// Switched to Input because the same parameter object now supplies, rather
						// than receives, the group ID.
						sqlCmd2.Parameters.Add(sqlGIDParam);
						
						SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
						sqlCmd2.Parameters.Add(sqlUIDParam);
						
						foreach (MantisUser mUser in mGroup.Members)
						{
							// The group ID is assigned on every iteration. It is the same value
							// each time, so only the user ID actually varies between calls.
							sqlCmd2.Parameters[sqlGIDParam.ParameterName].Value = mGroup.ID;
							sqlCmd2.Parameters[sqlUIDParam.ParameterName].Value = mUser.ID;
							sqlCmd2.ExecuteNonQuery();
						}
						
						nRetVal = Convert.ToInt32(Errors.Success);
						break;
					case 51009:
						nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
						break;
					default:
						// Any non-zero code other than 51009 becomes AddGroupFailed. No member
						// calls are made in that case.
						nRetVal = Convert.ToInt32(Errors.AddGroupFailed);
						break;
				}
			}
			catch (Exception)
			{
				throw;
			}
			return nRetVal;
		}
		
		/// <summary>
		/// Writes user fields, an optional password and optional group membership through the
		/// ModifyUser procedure. The external user, identified by GetExternalUserID, is always
		/// forced to a blank password and an inactive state.
		/// </summary>
		public static int ModifyUser(MantisSqlConn conn, int nAuthUID, MantisUser mUser)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			
			//is this the external user?
			if (mUser.ID == GetExternalUserID(conn))
			{
				// This changes the caller's mUser object as well as the values sent to the
				// procedure.
				mUser.SetBlankPassword();
				mUser.Active = false;
			}
			
			SqlCommand sqlCmdModifyUser = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyUser"));

			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
			sqlUIDParam.Value = mUser.ID;
			sqlCmdModifyUser.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlLoginParam = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, 128);
			sqlLoginParam.Value = mUser.Login;
			sqlCmdModifyUser.Parameters.Add(sqlLoginParam);

			SqlParameter sqlNameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 128);
			sqlNameParam.Value = mUser.Name;
			sqlCmdModifyUser.Parameters.Add(sqlNameParam);

			SqlParameter sqlEmailParam = new SqlParameter(conn.GetDbResource("EmailParam"), SqlDbType.NVarChar, 256);
			sqlEmailParam.Value = mUser.Email;
			sqlCmdModifyUser.Parameters.Add(sqlEmailParam);

			SqlParameter sqlActiveParam = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Int);
			sqlActiveParam.Value = BitAndIntConverter.ConvertToInt(mUser.Active);
			sqlCmdModifyUser.Parameters.Add(sqlActiveParam);
			
			// only add the password if it was passed in (so there's an actual change)
		
			if (((mUser.Password != null) && (mUser.Password.Length > 0)) || (mUser.ID == GetExternalUserID(conn)))
			{
				// Sent only when a non-empty password was supplied or the user is the external
				// user, so the external user always receives its blanked password.
				// GetExternalUserID runs a second query here.
				SqlParameter sqlPasswordParam = new SqlParameter(conn.GetDbResource("PasswordParam"), SqlDbType.NVarChar, 768);
				sqlPasswordParam.Value = mUser.Password;
				sqlCmdModifyUser.Parameters.Add(sqlPasswordParam);
			}

			// AuthType goes in as SmallInt, which matches the GetInt16 reads used when users are
			// loaded.
			SqlParameter sqlAuthTypeParam = new SqlParameter(conn.GetDbResource("AuthTypeParam"), SqlDbType.SmallInt);
			sqlAuthTypeParam.Value = mUser.AuthType;
			sqlCmdModifyUser.Parameters.Add(sqlAuthTypeParam);

			SqlParameter sqlHtmlEmailParam = new SqlParameter(conn.GetDbResource("HtmlEmailParam"), SqlDbType.Int);
			sqlHtmlEmailParam.Value = BitAndIntConverter.ConvertToInt(mUser.HtmlEmail);
			sqlCmdModifyUser.Parameters.Add(sqlHtmlEmailParam);
			
			
			// When Groups is null, no membership parameter is sent. A non-null but empty
			// collection still sends the result of ToCSV on an empty array.
			if (mUser.Groups != null) 
			{
				SqlParameter sqlGroupsParam = new SqlParameter(conn.GetDbResource("GroupMembershipParam"), SqlDbType.VarChar, 8000);
				
				// Copies group IDs in collection order. Groups with IDs 3 and 7 give the array {3,
				// 7}, which ToCSV turns into the single VarChar(8000) value.
				int[] nGroupIDs = new int[mUser.Groups.Count];
				for (int i = 0; i < nGroupIDs.Length; i++ )
				{
					nGroupIDs[i] = mUser.Groups[i].ID;
				}
				
				sqlGroupsParam.Value = ToCSV(nGroupIDs);
				sqlCmdModifyUser.Parameters.Add(sqlGroupsParam);
			}
			
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdModifyUser.Parameters.Add(sqlErrvalParam);

			try
			{
				//execute sql
				sqlCmdModifyUser.ExecuteNonQuery();
				
				// 51406 maps to UserExists. All unlisted codes become ModifyFailed.
				switch ((int)sqlErrvalParam.Value)
				{
					case 0:
						nRetVal = Convert.ToInt32(Errors.Success);
						break;
					case 51406:
						nRetVal = Convert.ToInt32(Errors.UserExists);
						break;
					case 51108:
						nRetVal = Convert.ToInt32(Errors.AuthorityViolation);
						break;
					case 51009:
						nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
						break;
					default:
						nRetVal = Convert.ToInt32(Errors.ModifyFailed);
						break;
				}
			}
			catch (Exception)
			{
				throw;
			}
			
			return nRetVal;
		}
		
		/// <summary>
		/// Uses a literal procedure name instead of a resource lookup. It returns column 0 of the
		/// first row, or 0 when the procedure returns no rows.
		/// </summary>
		public static int GetExternalUserID(MantisSqlConn conn)
		{
			SqlCommand sqlCmd = conn.CreateSqlStoredProc("spgetexternaluserid");
			SqlDataReader rdr = null;
			try
			{
				rdr = sqlCmd.ExecuteReader(CommandBehavior.SingleResult);
				while (rdr.Read())
				{
					// Returning from inside the loop still runs the finally block, so the reader
					// is closed on this path too.
					return rdr.GetInt32(0);
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			return 0;
			
		}
		
		/// <summary>
		/// Fills mUser from rows that repeat the user's columns once per group membership, and
		/// replaces mUser.Groups with the groups found. Column positions come from DBConst.
		/// </summary>
		public static int GetUserInfo(MantisSqlConn conn, int nAuthUID, int nUserID, MantisUser mUser)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			bool bReadOk = false;
			int nMembership = 0;
			MantisGroupColl userGroups = new MantisGroupColl();
			SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource(DBConst.Cmd_GetUserInfo));
			
			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource(DBConst.Param_AuthUID), SqlDbType.Int);
			sqlUIDParam.Value = nAuthUID;
			sqlCmdList.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlUserIDParam = new SqlParameter(conn.GetDbResource(DBConst.Param_UID), SqlDbType.Int);
			sqlUserIDParam.Value = nUserID;
			sqlCmdList.Parameters.Add(sqlUserIDParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource(DBConst.Param_Errval), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdList.Parameters.Add(sqlErrvalParam);

			SqlDataReader rdr = null;
			try
			{
				rdr = sqlCmdList.ExecuteReader(CommandBehavior.SingleResult);
				while (rdr.Read())
				{
					// bReadOk copies the user fields from the first row only. Later rows
					// contribute only their group columns.
					if (!bReadOk)
					{
						mUser.ID = nUserID;
						mUser.Login = rdr.GetString(DBConst.MUserGroupListReader_Login);
						mUser.Name = rdr.GetString(DBConst.MUserGroupListReader_Name);
						mUser.Email = rdr.GetString(DBConst.MUserGroupListReader_Email);
						mUser.Active = rdr.GetBoolean(DBConst.MUserGroupListReader_Active);
						mUser.AuthType = (MantisUserAuthType)rdr.GetInt16(DBConst.MUserGroupListReader_AuthType);
						mUser.AuthDomain = rdr.GetString(DBConst.MUserGroupListReader_AuthDomain);
						mUser.HtmlEmail = BitAndIntConverter.ConvertToBool(rdr.GetInt32(DBConst.MUserGroupListReader_HtmlEmail));
						// Password is cleared rather than read, so a loaded user never carries a
						// stored password.
						mUser.Password = string.Empty;

						bReadOk = true;
					}
					
					// A group ID of 0 or less marks a row with no membership. A user in no groups
					// yields one such row and an empty Groups collection.
					nMembership = rdr.GetInt32(DBConst.MUserGroupListReader_GroupID);
					if (nMembership > 0)
					{
						// don't account for first user group (built-in admin)
						if (mUser.ID == 1 && nMembership == 1)
						{
							// Skips group 1 for user 1 only. For example, rows for user 1 with
							// groups 1 and 4 leave just group 4 in the collection.
							continue;
						}
						else
						{
							// Group descriptions are not part of these rows, so each group gets an
							// empty string.
							MantisGroup group = new MantisGroup(
								rdr.GetInt32(DBConst.MUserGroupListReader_GroupID),
								rdr.GetString(DBConst.MUserGroupListReader_GroupName),
								string.Empty,
								rdr.GetInt32(DBConst.MUserGroupListReader_ProjectID),
								rdr.GetString(DBConst.MUserGroupListReader_ProjectName),
								(DbStatus)rdr.GetInt32(DBConst.MUserGroupListReader_Status)
								);
							userGroups.Add(group);
						}
					}
				}
				// Groups is replaced even when no rows were read, leaving an empty collection on
				// mUser.
				mUser.Groups = userGroups;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			
			switch ((int)sqlErrvalParam.Value)
			{
				case DBConst.Errval_Success:
					// A 0 return with no rows read becomes BadUser. Any code other than the two
					// DBConst values becomes UnknownError.
					nRetVal = (bReadOk) ? Convert.ToInt32(Errors.Success) : Convert.ToInt32(Errors.BadUser);
					break;
				case DBConst.Errval_InvalidAuthUID:
					nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
					break;
				default:
					nRetVal = Convert.ToInt32(Errors.UnknownError);
					break;
			}
			return nRetVal;
		}
		
		/// <summary>
		/// Appends one MantisUser per row for the project to mUsers. Each user gets an empty
		/// password and 0 as the final constructor argument, and no return-value parameter is read.
		/// </summary>
		public static int ListUsers(MantisSqlConn conn, int nProjectID, MantisUserColl mUsers)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource(DBConst.Cmd_ListUsers));
			
			SqlParameter sqlPIDParam = new SqlParameter(conn.GetDbResource(DBConst.Param_ProjectID), SqlDbType.Int);
			sqlPIDParam.Value = nProjectID;
			sqlCmdList.Parameters.Add(sqlPIDParam);
			
			SqlDataReader rdr = null;
			try
			{
				rdr = sqlCmdList.ExecuteReader(CommandBehavior.SingleResult);
				while (rdr.Read())
				{
					MantisUser user = new MantisUser(
													rdr.GetInt32(DBConst.MUserReader_ID),
													rdr.GetString(DBConst.MUserReader_Login),
													rdr.GetString(DBConst.MUserReader_Name),
													rdr.GetString(DBConst.MUserReader_Email),
													"",
													rdr.GetBoolean(DBConst.MUserReader_Active),
													(MantisUserAuthType)rdr.GetInt16(DBConst.MUserReader_AuthType),
													rdr.GetString(DBConst.MUserReader_AuthDomain),
													BitAndIntConverter.ConvertToBool(rdr.GetInt32(DBConst.MUserReader_HtmlEmail)),
													0
													);
					mUsers.Add(user);
				}
				// Success is reached only after the last row. An exception in any row propagates,
				// and the users already added stay in mUsers.
				nRetVal = Convert.ToInt32(Errors.Success);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			return nRetVal;
		}
		
		/// <summary>
		/// With a null conn it returns UnknownError without touching mUser. Otherwise the result
		/// starts as BadUser and becomes Success only if a row is read.
		/// </summary>
		public static int GetBasicUserInfo(MantisSqlConn conn, int nUserID, MantisUser mUser)
		{
			// Only Login, FullName, Email and Active are filled in
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			if (conn != null)
			{
				nRetVal = Convert.ToInt32(Errors.BadUser);
				SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource("GetBasicUserInfo"));
								
				SqlParameter sqlUserIDParam = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
				sqlUserIDParam.Value = nUserID;
				sqlCmdList.Parameters.Add(sqlUserIDParam);
				
				SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
				sqlCmdList.Parameters.Add(sqlErrvalParam);
				
	
				SqlDataReader rdr = null;
				try
				{
					// SingleRow limits the read to at most one row. Column 0 is skipped, and the
					// ID comes from nUserID instead.
					rdr = sqlCmdList.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
					if (rdr.Read())
					{
						mUser.ID = nUserID;
						mUser.Login = rdr.GetString(1);
						mUser.Name = rdr.GetString(2);
						mUser.Email = rdr.GetString(3);
						mUser.Active = rdr.GetBoolean(4);

						nRetVal = Convert.ToInt32(Errors.Success);
					}
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					if (rdr != null)
					{
						if (!rdr.IsClosed) rdr.Close();
					}
				}
				
				int nErrval = (int)sqlErrvalParam.Value;
	
				// A non-zero return code overrides any earlier outcome with ListFailed, even when
				// a row was read and mUser was already filled.
				if (nErrval != 0)  
				{
					nRetVal = Convert.ToInt32(Errors.ListFailed);
				}
			}
			
			return nRetVal;
			
		}
		
		public static int DeleteProject(MantisSqlConn conn, int nAuthUID, int nProjectID)
		{
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdDel = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteProject"));
			// CommandTimeout is in seconds. This value lets the delete run far beyond SqlClient's
			// default of 30 seconds.
			sqlCmdDel.CommandTimeout = Int32.MaxValue - 100;
			
			SqlParameter sqlProjectIDParam = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
			sqlProjectIDParam.Value = nProjectID;
			sqlCmdDel.Parameters.Add(sqlProjectIDParam);
			
			SqlParameter sqlUIDParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			sqlUIDParam.Value = nAuthUID;
			sqlCmdDel.Parameters.Add(sqlUIDParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdDel.Parameters.Add(sqlErrvalParam);

			try
			{
				sqlCmdDel.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			
			// 51107 maps to AccessDenied and 51009 to AuthUIDInvalid. Everything else non-zero
			// becomes DeleteFailed.
			switch ((int)sqlErrvalParam.Value)
			{
				case 0:
					nRetVal = Convert.ToInt32(Errors.Success);
					break;
				case 51107:
					nRetVal = Convert.ToInt32(Errors.AccessDenied);
					break;
				case 51009:
					nRetVal = Convert.ToInt32(Errors.AuthUIDInvalid);
					break;
				default:
					nRetVal = Convert.ToInt32(Errors.DeleteFailed);
					break;
			}
			return nRetVal;
		}
		
		/// <summary>
		/// bShowAll is passed as a Bit, and what it filters is decided by the procedure. Each row
		/// becomes a MantisTimeUnit from an int, a string, an int and a status.
		/// </summary>
		public static int ListTimeUnits(MantisSqlConn conn, bool bShowAll, out List<MantisTimeUnit> listUnits)
		{
			// The out list is assigned before any database call. The capacity of 4 is only an
			// initial allocation, not a limit.
			listUnits = new List<MantisTimeUnit>(4);
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource("ListTimeUnits"));
			
			SqlParameter sqlShowAllParam = new SqlParameter(conn.GetDbResource("ShowAllParam"), SqlDbType.Bit);
			sqlShowAllParam.Value = bShowAll;
			sqlCmdList.Parameters.Add(sqlShowAllParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdList.Parameters.Add(sqlErrvalParam);
			
			SqlDataReader rdr = null;
			try
			{
				rdr = sqlCmdList.ExecuteReader(CommandBehavior.SingleResult);
				while (rdr.Read())
				{
					listUnits.Add(new MantisTimeUnit(
												rdr.GetInt32(0),
												rdr.GetString(1),
												rdr.GetInt32(2),
												(DbStatus)rdr.GetInt32(3)
												));
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			// Read only after the reader is closed in finally. A code of 0 gives Success and any
			// other code gives ListFailed, while rows already added stay in the list.
			int nErrval = (int)sqlErrvalParam.Value;

			if (nErrval == 0)
			{
				nRetVal = Convert.ToInt32(Errors.Success);
			}
			else
			{
				nRetVal = Convert.ToInt32(Errors.ListFailed);
			}
			return nRetVal;
		}
		
		/// <summary>
		/// Works like ListTimeUnits. Here the third column is read as a boolean, and each row
		/// becomes a MantisTimeLogType.
		/// </summary>
		public static int ListTimeLogTypes(MantisSqlConn conn, bool bShowAll, out List<MantisTimeLogType> listTypes)
		{
			// The capacity of 2 only sizes the initial allocation. More rows simply grow the list.
			listTypes = new List<MantisTimeLogType>(2);
			int nRetVal = Convert.ToInt32(Errors.UnknownError);
			SqlCommand sqlCmdList = conn.CreateSqlStoredProc(conn.GetDbResource("ListTimeLogTypes"));
								
			SqlParameter sqlShowAllParam = new SqlParameter(conn.GetDbResource("ShowAllParam"), SqlDbType.Bit);
			sqlShowAllParam.Value = bShowAll;
			sqlCmdList.Parameters.Add(sqlShowAllParam);
			
			SqlParameter sqlErrvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			sqlErrvalParam.Direction = ParameterDirection.ReturnValue;
			sqlCmdList.Parameters.Add(sqlErrvalParam);
			
			SqlDataReader rdr = null;
			try
			{
				rdr = sqlCmdList.ExecuteReader(CommandBehavior.SingleResult);
				while (rdr.Read())
				{
					// Column 2 must be a bit column, since GetBoolean throws on other types or on
					// NULL.
					listTypes.Add(new MantisTimeLogType(
												rdr.GetInt32(0),
												rdr.GetString(1),
												rdr.GetBoolean(2),
												(DbStatus)rdr.GetInt32(3)
												));
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					if (!rdr.IsClosed) rdr.Close();
				}
			}
			// The return code decides the result even when rows were read. A non-zero code returns
			// ListFailed together with a populated list.
			int nErrval = (int)sqlErrvalParam.Value;

			if (nErrval == 0)
			{
				nRetVal = Convert.ToInt32(Errors.Success);
			}
			else
			{
				nRetVal = Convert.ToInt32(Errors.ListFailed);
			}
			
			return nRetVal;
		}
	}
}
