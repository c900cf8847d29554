/*
 * Static administration entry points of MantisServiceAPI. Each is a thin wrapper that hands one
 * MantisSQLService call to Run, as a delegate receiving the open MantisSqlConn, with the
 * operation's name as the first argument. Results come back through locals captured by the
 * delegate and are copied to the out parameters after Run returns, because C# does not let an
 * anonymous method capture an out parameter. The returned int is the call's status, 0 meaning
 * success. A few calls pass false, true to the four-argument Run, the form the existing comments
 * tie to one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using MantisLib;
using MantisSQLService;
using MSS = MantisSQLService.MantisSQLService;

namespace MantisServiceAPI
{
	/// <summary>
	/// Projects, list values, groups, users, preferences, sessions and permissions.
	/// </summary>
	public sealed partial class MantisServiceAPI
	{
		#region Projects

		public static int ListProjects(int nAuthUID, out MantisProjectColl mProjects)
		{
			// The collection is created before Run, so the caller always gets a non-null
			// collection, empty or partly filled when the call fails.
			MantisProjectColl coll = new MantisProjectColl();
			// The delegate uses the connection Run supplies; nothing in this method opens or
			// closes it.
			int nRet = Run("ListProjects", delegate(MantisSqlConn conn) { return MSS.ListProjects(conn, nAuthUID, coll); });
			mProjects = coll;
			return nRet;
		}

		public static int ListProject(int nAuthUID, int nProjectID, out MantisProject mProject)
		{
			MantisProject mp = null;
			// Unlike ListGroup, the object is passed out whatever nRet is, so callers must check
			// the status before using it.
			int nRet = Run("ListProject", delegate(MantisSqlConn conn) { return MSS.ListProject(conn, nAuthUID, nProjectID, out mp); });
			mProject = mp;
			return nRet;
		}

		/// <summary>
		/// Adds a project (with its public groups) in one transaction.
		/// </summary>
		public static int AddProject(int nAuthUID, MantisProject mProject)
		{
			// The two nulls go to MSS.AddProject as they stand. The same false, true Run form is
			// used by ModifyProject, ModifyCustomLabel, AddGroup and ModifyGroup.
			return Run("AddProject", false, true, delegate(MantisSqlConn conn) { return MSS.AddProject(conn, nAuthUID, mProject, null, null); });
		}

		public static int ModifyProject(int nAuthUID, MantisProject mProject)
		{
			return Run("ModifyProject", false, true, delegate(MantisSqlConn conn) { return MSS.ModifyProject(conn, nAuthUID, mProject); });
		}

		public static int DeleteProject(int nAuthUID, int nProjectID)
		{
			// Deletes take only IDs and use the two-argument Run, like the list and single-item
			// calls.
			return Run("DeleteProject", delegate(MantisSqlConn conn) { return MSS.DeleteProject(conn, nAuthUID, nProjectID); });
		}

		#endregion

		#region Categories and milestones

		public static int ListCategories(int nAuthUID, int nProjectID, out MantisCategoryColl mCats)
		{
			MantisCategoryColl coll = new MantisCategoryColl();
			int nRet = Run("ListCategories", delegate(MantisSqlConn conn) { return MSS.ListCategories(conn, nAuthUID, nProjectID, coll); });
			mCats = coll;
			return nRet;
		}

		public static int ListCategory(int nAuthUID, int nProjectID, int nCategoryID, out MantisCategory mCat)
		{
			MantisCategory mc = null;
			// Category and milestone lookups take the project ID as well as the item's own ID.
			int nRet = Run("ListCategory", delegate(MantisSqlConn conn) { return MSS.ListCategory(conn, nAuthUID, nProjectID, nCategoryID, out mc); });
			mCat = mc;
			return nRet;
		}

		public static int AddCategory(int nAuthUID, MantisCategory mCat)
		{
			// Adds and modifies of categories and milestones use the two-argument Run, unlike
			// AddProject.
			return Run("AddCategory", delegate(MantisSqlConn conn) { return MSS.AddCategory(conn, nAuthUID, mCat); });
		}

		public static int ModifyCategory(int nAuthUID, MantisCategory mCat)
		{
			return Run("ModifyCategory", delegate(MantisSqlConn conn) { return MSS.ModifyCategory(conn, nAuthUID, mCat); });
		}

		public static int DeleteCategory(int nAuthUID, int nProjectID, int nCategoryID)
		{
			return Run("DeleteCategory", delegate(MantisSqlConn conn) { return MSS.DeleteCategory(conn, nAuthUID, nProjectID, nCategoryID); });
		}

		public static int ListMilestones(int nAuthUID, int nProjectID, out MantisMilestoneColl mMiles)
		{
			MantisMilestoneColl coll = new MantisMilestoneColl();
			int nRet = Run("ListMilestones", delegate(MantisSqlConn conn) { return MSS.ListMilestones(conn, nAuthUID, nProjectID, coll); });
			mMiles = coll;
			return nRet;
		}

		public static int ListMilestone(int nAuthUID, int nProjectID, int nMilestoneID, out MantisMilestone mMile)
		{
			MantisMilestone mm = null;
			int nRet = Run("ListMilestone", delegate(MantisSqlConn conn) { return MSS.ListMilestone(conn, nAuthUID, nProjectID, nMilestoneID, out mm); });
			mMile = mm;
			return nRet;
		}

		public static int AddMilestone(int nAuthUID, MantisMilestone mMile)
		{
			return Run("AddMilestone", delegate(MantisSqlConn conn) { return MSS.AddMilestone(conn, nAuthUID, mMile); });
		}

		public static int ModifyMilestone(int nAuthUID, MantisMilestone mMile)
		{
			return Run("ModifyMilestone", delegate(MantisSqlConn conn) { return MSS.ModifyMilestone(conn, nAuthUID, mMile); });
		}

		public static int DeleteMilestone(int nAuthUID, int nProjectID, int nMilestoneID)
		{
			return Run("DeleteMilestone", delegate(MantisSqlConn conn) { return MSS.DeleteMilestone(conn, nAuthUID, nProjectID, nMilestoneID); });
		}

		#endregion

		#region Global list values (statuses, priorities, types, platforms, time units, custom labels)

		public static int ListItemStatuses(bool bGetAll, out MantisStatusColl mStats)
		{
			MantisStatusColl coll = new MantisStatusColl();
			// bGetAll is passed unchanged to MSS.ListItemStatuses. These global lists take no
			// nAuthUID, while their add, modify and delete calls do.
			int nRet = Run("ListItemStatuses", delegate(MantisSqlConn conn) { return MSS.ListItemStatuses(conn, coll, bGetAll); });
			mStats = coll;
			return nRet;
		}

		public static int AddItemStatus(int nAuthUID, MantisStatus mStat)
		{
			return Run("AddItemStatus", delegate(MantisSqlConn conn) { return MSS.AddItemStatus(conn, nAuthUID, mStat); });
		}

		public static int ModifyItemStatus(int nAuthUID, MantisStatus mStat)
		{
			return Run("ModifyItemStatus", delegate(MantisSqlConn conn) { return MSS.ModifyItemStatus(conn, nAuthUID, mStat); });
		}

		public static int DeleteItemStatus(int nAuthUID, int nStatusID)
		{
			return Run("DeleteItemStatus", delegate(MantisSqlConn conn) { return MSS.DeleteItemStatus(conn, nAuthUID, nStatusID); });
		}

		public static int ListItemPriorities(bool bGetAll, out MantisPriorityColl mPriorities)
		{
			MantisPriorityColl coll = new MantisPriorityColl();
			int nRet = Run("ListItemPriorities", delegate(MantisSqlConn conn) { return MSS.ListItemPriorities(conn, coll, bGetAll); });
			mPriorities = coll;
			return nRet;
		}

		public static int AddItemPriority(int nAuthUID, MantisPriority mPriority)
		{
			return Run("AddItemPriority", delegate(MantisSqlConn conn) { return MSS.AddItemPriority(conn, nAuthUID, mPriority); });
		}

		public static int ModifyItemPriority(int nAuthUID, MantisPriority mPriority)
		{
			return Run("ModifyItemPriority", delegate(MantisSqlConn conn) { return MSS.ModifyItemPriority(conn, nAuthUID, mPriority); });
		}

		public static int DeleteItemPriority(int nAuthUID, int nPriorityID)
		{
			return Run("DeleteItemPriority", delegate(MantisSqlConn conn) { return MSS.DeleteItemPriority(conn, nAuthUID, nPriorityID); });
		}

		public static int ListItemTypes(bool bGetAll, out MantisItemTypeColl mTypes)
		{
			MantisItemTypeColl coll = new MantisItemTypeColl();
			int nRet = Run("ListItemTypes", delegate(MantisSqlConn conn) { return MSS.ListItemTypes(conn, coll, bGetAll); });
			mTypes = coll;
			return nRet;
		}

		public static int AddItemType(int nAuthUID, MantisItemType mType)
		{
			return Run("AddItemType", delegate(MantisSqlConn conn) { return MSS.AddItemType(conn, nAuthUID, mType); });
		}

		public static int ModifyItemType(int nAuthUID, MantisItemType mType)
		{
			return Run("ModifyItemType", delegate(MantisSqlConn conn) { return MSS.ModifyItemType(conn, nAuthUID, mType); });
		}

		public static int DeleteItemType(int nAuthUID, int nTypeID)
		{
			return Run("DeleteItemType", delegate(MantisSqlConn conn) { return MSS.DeleteItemType(conn, nAuthUID, nTypeID); });
		}

		public static int ListPlatforms(bool bGetAll, out MantisPlatformColl mPlatforms)
		{
			MantisPlatformColl coll = new MantisPlatformColl();
			int nRet = Run("ListPlatforms", delegate(MantisSqlConn conn) { return MSS.ListPlatforms(conn, coll, bGetAll); });
			mPlatforms = coll;
			return nRet;
		}

		public static int AddPlatform(int nAuthUID, MantisPlatform mPlatform)
		{
			return Run("AddPlatform", delegate(MantisSqlConn conn) { return MSS.AddPlatform(conn, nAuthUID, mPlatform); });
		}

		public static int ModifyPlatform(int nAuthUID, MantisPlatform mPlatform)
		{
			return Run("ModifyPlatform", delegate(MantisSqlConn conn) { return MSS.ModifyPlatform(conn, nAuthUID, mPlatform); });
		}

		public static int DeletePlatform(int nAuthUID, int nPlatformID)
		{
			return Run("DeletePlatform", delegate(MantisSqlConn conn) { return MSS.DeletePlatform(conn, nAuthUID, nPlatformID); });
		}

		public static int ListTimeUnits(bool bShowAll, out List<MantisTimeUnit> listUnits)
		{
			List<MantisTimeUnit> list = null;
			int nRet = Run("ListTimeUnits", delegate(MantisSqlConn conn) { return MSS.ListTimeUnits(conn, bShowAll, out list); });
			// A null list from MSS.ListTimeUnits becomes an empty list, so callers can enumerate
			// listUnits without a null check; ListTimeLogTypes does the same.
			listUnits = list ?? new List<MantisTimeUnit>();
			return nRet;
		}

		public static int ListTimeLogTypes(bool bShowAll, out List<MantisTimeLogType> listTypes)
		{
			List<MantisTimeLogType> list = null;
			int nRet = Run("ListTimeLogTypes", delegate(MantisSqlConn conn) { return MSS.ListTimeLogTypes(conn, bShowAll, out list); });
			listTypes = list ?? new List<MantisTimeLogType>();
			return nRet;
		}

		/// <summary>
		/// Saves every custom label of mclColl in one transaction, then reloads the cached labels.
		/// </summary>
		public static int ModifyCustomLabel(int nAuthUID, MantisCustomLabelColl mclColl)
		{
			// The cache reference is taken before Run, and that same object is cleared and
			// refilled in place, so anything holding Cache.CustomLabels sees the new labels.
			MantisCustomLabelColl mclCache = Cache.CustomLabels;
			return Run("ModifyCustomLabel", false, true, delegate(MantisSqlConn conn)
			{
				foreach (MantisCustomLabel mcl in mclColl)
				{
					// The first label whose save returns a nonzero code stops the loop, and that
					// code is returned. Later labels are not tried, and the cache is left as it
					// was.
					int n = MSS.ModifyCustomLabels(conn, nAuthUID, mcl);
					if (n != 0)
					{
						return n;
					}
				}
				// Clear and reload happen under one lock on the cache, so other code that locks
				// the same collection never sees it half loaded. The reload uses the same
				// connection as the saves.
				lock (mclCache)
				{
					mclCache.Clear();
					MSS.ListCustomLabels(conn, mclCache);
				}
				return 0;
			});
		}

		#endregion

		#region Groups and users

		public static int ListGroups(int nAuthUID, int nProjectID, out MantisGroupColl mGroups)
		{
			MantisGroupColl coll = new MantisGroupColl();
			int nRet = Run("ListGroups", delegate(MantisSqlConn conn) { return MSS.ListGroups(conn, nAuthUID, nProjectID, coll); });
			mGroups = coll;
			return nRet;
		}

		public static int ListGroup(int nAuthUID, int nGID, out MantisGroup mGroup)
		{
			MantisGroup mg = new MantisGroup();
			int nRet = Run("ListGroup", delegate(MantisSqlConn conn) { return MSS.ListGroup(conn, nAuthUID, nGID, mg); });
			// mg is passed out only when nRet is 0; any other status yields null, so a filled-in
			// but failed object never reaches the caller.
			mGroup = (nRet == 0) ? mg : null;
			return nRet;
		}

		/// <summary>
		/// Adds a group and its members in one transaction.
		/// </summary>
		public static int AddGroup(int nAuthUID, MantisGroup mGroup)
		{
			return Run("AddGroup", false, true, delegate(MantisSqlConn conn) { return MSS.AddGroup(conn, nAuthUID, mGroup); });
		}

		public static int ModifyGroup(int nAuthUID, MantisGroup mGroup)
		{
			return Run("ModifyGroup", false, true, delegate(MantisSqlConn conn) { return MSS.ModifyGroup(conn, nAuthUID, mGroup); });
		}

		public static int DeleteGroup(int nAuthUID, int nGID)
		{
			return Run("DeleteGroup", delegate(MantisSqlConn conn) { return MSS.DeleteGroup(conn, nAuthUID, nGID); });
		}

		/// <summary>
		/// Users of a project (all users for 0).
		/// </summary>
		public static int ListUsers(int nProjectID, out MantisUserColl mUsers)
		{
			MantisUserColl coll = new MantisUserColl();
			int nRet = Run("ListUsers", delegate(MantisSqlConn conn) { return MSS.ListUsers(conn, nProjectID, coll); });
			mUsers = coll;
			return nRet;
		}

		/// <summary>
		/// A user with his group memberships, as seen by nAuthUID; null on failure.
		/// </summary>
		public static int GetUserInfo(int nAuthUID, int nUserID, out MantisUser mUser)
		{
			MantisUser mu = new MantisUser();
			int nRet = Run("GetUserInfo", delegate(MantisSqlConn conn) { return MSS.GetUserInfo(conn, nAuthUID, nUserID, mu); });
			mUser = (nRet == 0) ? mu : null;
			return nRet;
		}

		public static int GetBasicUserInfo(int nUserID, out MantisUser mUser)
		{
			// This overload takes the non-throwing path, so an error shows up only as the status
			// and a null user.
			return GetBasicUserInfo(nUserID, false, out mUser);
		}

		/// <summary>
		/// Login, name and e-mail of a user; null on failure. With bThrowOnError an exception
		/// reaches the caller instead of being logged.
		/// </summary>
		public static int GetBasicUserInfo(int nUserID, bool bThrowOnError, out MantisUser mUser)
		{
			MantisUser mu = new MantisUser();
			int nRet;
			if (bThrowOnError)
			{
				// This branch bypasses Run, so an exception reaches the caller. finally still
				// closes the connection, and mUser is never assigned because the method exits
				// first.
				MantisSqlConn conn = OpenConnection(false);
				try
				{
					nRet = MSS.GetBasicUserInfo(conn, nUserID, mu);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				nRet = Run("GetBasicUserInfo", delegate(MantisSqlConn conn) { return MSS.GetBasicUserInfo(conn, nUserID, mu); });
			}
			mUser = (nRet == 0) ? mu : null;
			return nRet;
		}

		/// <summary>
		/// The ID of the user that external submissions are filed under (0 when unknown).
		/// </summary>
		public static int GetExternalUserID()
		{
			int nUID = 0;
			// The delegate always reports 0, so Run's status is ignored here. nUID keeps 0 unless
			// MSS.GetExternalUserID returns.
			Run("GetExternalUserID", delegate(MantisSqlConn conn) { nUID = MSS.GetExternalUserID(conn); return 0; });
			return nUID;
		}

		public static int ModifyPassword(int nUID, string strLogin, string strOldHashedPwd, string strNewHashedPwd)
		{
			// The passwords arrive already hashed; this wrapper hashes nothing.
			return Run("ModifyPassword", delegate(MantisSqlConn conn) { return MSS.ModifyPassword(conn, nUID, strLogin, strOldHashedPwd, strNewHashedPwd); });
		}

		#endregion

		#region Login, sessions and permissions

		/// <summary>
		/// Checks the credentials (or the encrypted ltToken handed over by another service) and
		/// opens a session under strSessionID, which becomes the auth ticket.
		/// </summary>
		public static int Login(string strLogin, string strPassword, string strSessionID, LoginToken ltToken, out string strAuthTicket, out int nUID)
		{
			int nUser = -1;
			DNLogManager_File lm = Cache.LogManager;
			// The log file path comes from the cached log manager and is null when there is none;
			// it is passed on to CheckLogin.
			string strLogFile = (lm != null) ? lm.LogFile : null;
			int nRet = Run("Login", delegate(MantisSqlConn conn)
			{
				int n = MSS.CheckLogin(conn, strLogin, strPassword, ltToken, strLogFile, out nUser);
				// A session is created only after the credentials or token pass, and its status
				// then becomes the overall result.
				if (n == EnumFuncRetVal.SUCCESS)
				{
					n = MSS.CreateSession(conn, nUser, strSessionID);
				}
				return n;
			});
			// Example: CheckLogin succeeds with user 12 and CreateSession returns 0, giving
			// strAuthTicket = strSessionID and nUID = 12. If CreateSession fails instead, the
			// result is a null ticket and nUID -1, even though nUser was already 12.
			strAuthTicket = (nRet == 0) ? strSessionID : null;
			nUID = (nRet == 0) ? nUser : -1;
			return nRet;
		}

		public static int DeleteSession(string strSessionID)
		{
			// The session is found by the same ID that Login returned as the auth ticket;
			// UpdateSessionActivity uses it too.
			return Run("DeleteSession", delegate(MantisSqlConn conn) { return MSS.DeleteSession(conn, strSessionID); });
		}

		public static int UpdateSessionActivity(string strSessionID, int nUID)
		{
			return Run("UpdateSessionActivity", delegate(MantisSqlConn conn) { return MSS.UpdateSessionActivity(conn, strSessionID, nUID); });
		}

		public static bool IsUserGlobalAdmin(int nUID)
		{
			bool b = false;
			// Run's status is ignored. b stays false unless MSS.IsUserGlobalAdmin returns, so any
			// failure reads as not an admin. The repository and project admin checks work the same
			// way.
			Run("IsUserGlobalAdmin", delegate(MantisSqlConn conn) { b = MSS.IsUserGlobalAdmin(conn, nUID); return 0; });
			return b;
		}

		public static bool IsUserRepositoryAdmin(int nUID)
		{
			bool b = false;
			Run("IsUserRepositoryAdmin", delegate(MantisSqlConn conn) { b = MSS.IsUserRepositoryAdmin(conn, nUID); return 0; });
			return b;
		}

		/// <summary>
		/// True when the user administers any project (-1: no particular project).
		/// </summary>
		public static bool IsUserProjectAdmin(int nUID)
		{
			bool b = false;
			Run("IsUserProjectAdmin", delegate(MantisSqlConn conn) { b = MSS.IsUserProjectAdmin(conn, nUID, -1); return 0; });
			return b;
		}

		public static int ListUserPermissions(int nUID, out UserPermissions up)
		{
			// The UserPermissions object is passed out whatever the status, holding whatever
			// MSS.ListUserPermissions left in it.
			UserPermissions upNew = new UserPermissions();
			int nRet = Run("ListUserPermissions", delegate(MantisSqlConn conn) { return MSS.ListUserPermissions(conn, nUID, upNew); });
			up = upNew;
			return nRet;
		}

		#endregion

		#region Preferences and e-mail notifications

		public static int AddUserPreference(int nUID, string strName, string strValue)
		{
			// Add, modify and delete identify a preference by user ID and name; the value is
			// passed as a string.
			return Run("AddUserPreference", delegate(MantisSqlConn conn) { return MSS.AddUserPreference(conn, nUID, strName, strValue); });
		}

		public static int ModifyUserPreference(int nUID, string strName, string strValue)
		{
			return Run("ModifyUserPreference", delegate(MantisSqlConn conn) { return MSS.ModifyUserPreference(conn, nUID, strName, strValue); });
		}

		public static int DeleteUserPreference(int nUID, string strName)
		{
			return Run("DeleteUserPreference", delegate(MantisSqlConn conn) { return MSS.DeleteUserPreference(conn, nUID, strName); });
		}

		public static int ListUserPreference(int nUID, string strName, out string strValue)
		{
			string str = null;
			// str is passed by ref starting at null, so strValue stays null when the call does not
			// set it.
			int nRet = Run("ListUserPreference", delegate(MantisSqlConn conn) { return MSS.ListUserPreference(conn, nUID, strName, ref str); });
			strValue = str;
			return nRet;
		}

		public static int ListUserPreferences(int nUID, out NameValueCollection nvc)
		{
			NameValueCollection nvcPrefs = new NameValueCollection();
			// nvcPrefs is passed by ref, so the call may fill it or replace it; whichever object
			// it holds afterwards is passed out.
			int nRet = Run("ListUserPreferences", delegate(MantisSqlConn conn) { return MSS.ListUserPreferences(conn, nUID, ref nvcPrefs); });
			nvc = nvcPrefs;
			return nRet;
		}

		public static int AddModifyUserPreferences(int nUID, NameValueCollection nvc)
		{
			return Run("AddModifyUserPreferences", delegate(MantisSqlConn conn) { return MSS.AddModifyUserPreferences(conn, nUID, nvc); });
		}

		public static int ListUserEmailNotifications(int nUID, int nProjectID, out bool bHtmlEmail, out EmailNotificationColl enProjColl, out EmailNotificationColl enGlobalColl)
		{
			bool bHtml = false;
			EmailNotificationColl enProj = new EmailNotificationColl();
			EmailNotificationColl enGlobal = new EmailNotificationColl();
			// Both collections are created up front and filled by the call, project entries in
			// enProj and global ones in enGlobal. bHtml takes the call's out value.
			int nRet = Run("ListUserEmailNotifications", delegate(MantisSqlConn conn) { return MSS.ListUserEmailNotifications(conn, nUID, nProjectID, out bHtml, enProj, enGlobal); });
			bHtmlEmail = bHtml;
			enProjColl = enProj;
			enGlobalColl = enGlobal;
			return nRet;
		}

		public static int UpdateUserEmailNotification(int nUID, bool bHtmlEmail, int nProjectID, EmailNotificationColl enProjColl, EmailNotificationColl enGlobalColl)
		{
			// The argument order differs from this method's signature: the MSS call takes
			// nProjectID before bHtmlEmail.
			return Run("UpdateUserEmailNotification", delegate(MantisSqlConn conn) { return MSS.UpdateEmailNotification(conn, nUID, nProjectID, bHtmlEmail, enProjColl, enGlobalColl); });
		}

		#endregion
	}
}
