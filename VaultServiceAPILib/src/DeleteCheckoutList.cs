using System;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Deletes a repository's expired check-out list entries on a pool thread.
	/// </summary>
	public class DeleteCheckoutList
	{
		/// <summary>
		/// Thread entry: state is { VaultSqlConn conn, int nRepID, int nDaysToExpire }. The
		/// connection is closed when done.
		/// </summary>
		public static void DeleteCheckoutListThread(object state)
		{
			object[] objStates = (object[])state;
			VaultSqlConn conn = (VaultSqlConn)objStates[0];
			int nRepID = (int)objStates[1];
			int nDaysToExpire = (int)objStates[2];
			try
			{
				int nRet = VaultSqlSCC.DeleteCheckoutLists(conn, nRepID, nDaysToExpire);
				if (nRet != VaultError.Success)
				{
					conn.LogMessage(VaultLogEntryType.ERROR, "Deleting expired check-out lists of repository " + nRepID + " failed: " + VaultServiceAPISystem.GetErrorString(nRet));
				}
			}
			catch (Exception ex)
			{
				conn.LogException(ex);
			}
			finally
			{
				conn.CloseConn();
			}
		}
	}
}
