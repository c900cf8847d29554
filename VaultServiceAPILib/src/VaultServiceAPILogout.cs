using System;
using System.Collections.Specialized;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Ends a session in the database on a pool thread, so a logout or session timeout does not
	/// wait for it.
	/// </summary>
	public class VaultServiceAPILogout
	{
		/// <summary>
		/// Thread entry: state is { VaultSqlConn conn, string strSessionID, HybridDictionary
		/// htEndingSessionMgr }. The session is listed in the ending-session table while its rows
		/// and its branch sandbox are deleted, then removed from it; the connection is closed.
		/// </summary>
		public static void LogoutThread(object state)
		{
			object[] objStates = (object[])state;
			VaultSqlConn conn = (VaultSqlConn)objStates[0];
			string strSessionID = (string)objStates[1];
			HybridDictionary htEndingSessionMgr = (HybridDictionary)objStates[2];

			if (htEndingSessionMgr != null)
			{
				lock (htEndingSessionMgr.SyncRoot)
				{
					htEndingSessionMgr[strSessionID] = DateTime.Now;
				}
			}
			try
			{
				VaultSqlSCC.DeleteSessionBranchSandbox(conn, strSessionID);
				int nRet = VaultSqlSystem.DeleteSession(conn, strSessionID);
				if (nRet != VaultError.Success)
				{
					conn.LogMessage(VaultLogEntryType.ERROR, "Logout: deleting session " + strSessionID + " failed: " + VaultServiceAPISystem.GetErrorString(nRet));
				}
			}
			catch (Exception ex)
			{
				conn.LogException(ex);
			}
			finally
			{
				conn.CloseConn();
				if (htEndingSessionMgr != null)
				{
					lock (htEndingSessionMgr.SyncRoot)
					{
						htEndingSessionMgr.Remove(strSessionID);
					}
				}
			}
		}
	}
}
