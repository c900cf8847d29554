using System;

using MantisLib;
using MantisSQLService;
using MSS = MantisSQLService.MantisSQLService;

namespace MantisServiceAPI
{
	/// <summary>
	/// Calls of the work-item web service (DragnetWebService) that the web pages make no use of:
	/// checking an auth ticket handed in by another session, and the custom field labels.
	/// </summary>
	public sealed partial class MantisServiceAPI
	{
		#region Auth tickets and custom labels

		/// <summary>
		/// Checks an auth ticket (the session ID a login opened its session under) and gives the
		/// user it belongs to. EnumFuncRetVal.AUTHTICKETINVALID when the ticket is empty, unknown
		/// or its login names no user; nUID is -1 and strLogin null then.
		/// </summary>
		public static int CheckAuth(string strAuthTicket, out int nUID, out string strLogin)
		{
			int nUser = -1;
			string strUser = null;
			int nRet = EnumFuncRetVal.AUTHTICKETINVALID;
			if (!string.IsNullOrEmpty(strAuthTicket))
			{
				nRet = Run("CheckAuth", delegate(MantisSqlConn conn)
				{
					string strTicketLogin;
					int n = MSS.CheckAuth(conn, strAuthTicket, out strTicketLogin);
					if (n != EnumFuncRetVal.SUCCESS || string.IsNullOrEmpty(strTicketLogin))
					{
						return EnumFuncRetVal.AUTHTICKETINVALID;
					}
					MantisUserColl users = new MantisUserColl();
					n = MSS.ListUsers(conn, -1, users);
					if (n != EnumFuncRetVal.SUCCESS)
					{
						return n;
					}
					MantisUser mu = users.Find(delegate(MantisUser u) { return string.Compare(u.Login, strTicketLogin, true) == 0; });
					if (mu == null)
					{
						return EnumFuncRetVal.AUTHTICKETINVALID;
					}
					nUser = mu.ID;
					strUser = mu.Login;
					return EnumFuncRetVal.SUCCESS;
				});
			}
			nUID = (nRet == EnumFuncRetVal.SUCCESS) ? nUser : -1;
			strLogin = (nRet == EnumFuncRetVal.SUCCESS) ? strUser : null;
			return nRet;
		}

		/// <summary>
		/// The labels of the custom item fields, read from the database on first use and kept in
		/// the cache (ModifyCustomLabel reloads it). A copy is handed out.
		/// </summary>
		public static int ListCustomLabels(out MantisCustomLabelColl mclColl)
		{
			MantisCustomLabelColl mclCache = Cache.CustomLabels;
			MantisCustomLabelColl coll = new MantisCustomLabelColl();
			int nRet = EnumFuncRetVal.SUCCESS;
			lock (mclCache)
			{
				if (mclCache.Count == 0)
				{
					nRet = Run("ListCustomLabels", delegate(MantisSqlConn conn) { MSS.ListCustomLabels(conn, mclCache); return EnumFuncRetVal.SUCCESS; });
					if (nRet != EnumFuncRetVal.SUCCESS)
					{
						mclCache.Clear();
					}
				}
				coll.AddRange(mclCache);
			}
			mclColl = coll;
			return nRet;
		}

		#endregion
	}
}
