/*
 * Runs VaultSqlSCC's history query and transaction-detail reads against a live sgvault database
 * reached through ConnString. Each test builds its own repository, so tests do not see each
 * other's rows. RepWithFile creates a uniquely named repository and commits one file in its own
 * transaction. It hands back the object, object-version and transaction ids that later steps feed
 * into branch, label, move and notify calls. History wraps QueryHistory and reduces each row to
 * its item type byte, so the tests compare plain lists. Every test opens its own VaultSqlConn and
 * closes it in finally, even when an assertion fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Resources;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using Xunit;

namespace VaultServiceSQL.Tests
{
	/// <summary>
	/// VaultServiceSQL's history query (spqueryhistory) and the transaction items the notify service (VaultNotifyService) reads, against the
	/// SQL Server stand-in as DatabaseTests runs it.
	/// </summary>
	public class HistoryTests
	{
		/// <summary>
		/// The port comes from SQLSERVER_PORT when it is set and is 1433 otherwise. The notify test
		/// builds its other database strings from this one by replacing the sgvault name.
		/// </summary>
		private static readonly string ConnString = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=sgvault;User ID=sa;Password=x";
		private const int AdminID = 1;

		static HistoryTests()
		{
			// Registers a LogManager in ApplicationState only when none is there yet, so one set
			// up earlier in the process is kept. The Guid-named temp folder keeps each run's log
			// file apart.
			if (ApplicationState.Instance["LogManager"] == null)
				ApplicationState.Instance["LogManager"] = VaultLogManager.CreateVaultLogManager(Path.Combine(Path.GetTempPath(), "vsql-histtests-" + Guid.NewGuid().ToString("N"), "server.log"), 0, 0, true, false, null);
		}

		private static VaultSqlConn Open()
		{
			// The connection takes the VaultServiceDB strings of the VaultServiceSQL assembly and
			// a timeout of 30, which SqlHelperTests shows becoming each command's CommandTimeout.
			ResourceManager rm = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.Load("VaultServiceSQL"));
			VaultSqlConn conn = VaultSqlBase.CreateSqlConnection(ConnString, 30, rm);
			conn.OpenConn();
			return conn;
		}

		/// <summary>A new repository holding file strName (added in its own transaction); returns the repository id.</summary>
		private static int RepWithFile(VaultSqlConn conn, string strName, out long nObjID, out long nObjVerID, out long nTxID)
		{
			// An "h" plus eight hex digits of a Guid gives a name that will not clash with
			// repositories left by earlier runs. The id is then found by matching that name in the
			// repository list.
			string strRep = "h" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Assert.Equal(0, VaultSqlSCC.AddRepository(conn, strRep, AdminID, false));
			VaultRepositoryInfoColl reps = null;
			Assert.Equal(0, VaultSqlSCC.GetRepositories(conn, AdminID, 0, true, ref reps));
			// Stays -1 if the name is not in the list, and every later call in the helper then
			// gets -1 as the repository id.
			int nRepID = -1;
			foreach (VaultRepositoryInfo ri in reps)
				if (ri.RepName == strRep)
					nRepID = ri.RepID;
			// The add runs inside an SQL transaction that wraps an SCC transaction.
			// OpenSCCTransaction fills nTxID and dtBegin, AddFileInfo records the file under
			// nTxID, and the SCC transaction is closed before the SQL commit.
			Assert.True(conn.BeginTransaction());
			nTxID = 0;
			VaultDateTime dtBegin = VaultDateTime.Now;
			Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
			nObjID = 0; nObjVerID = 0;
			long nVersion = 0;
			int nMergeable = 0, nEOL = 0;
			byte[] fileptr = null;
			// AddFileInfo fills nObjID and nObjVerID. The tests use them as the file's object id
			// and as the version that a branch, label or history query points at.
			Assert.Equal(0, VaultSqlSCC.AddFileInfo(conn, nRepID, strName, 0, 0, 0u, VaultDateTime.Now,
				nTxID, 1, "$/" + strName, null, ref nObjID, ref nObjVerID, ref nVersion, ref nMergeable, ref nEOL, ref fileptr));
			Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
			Assert.True(conn.CommitTransaction());
			return nRepID;
		}

		/// <summary>The history item types (column 10) of object nObjID's history as 008 queries it.</summary>
		private static List<int> History(VaultSqlConn conn, int nRepID, long nObjID, string strPath, long[] actions, long[] sorts)
		{
			// TopID and TopName name the object whose history is queried. Actions and Sorts are
			// passed through as given, so a null from a test sends no filter or no sort list.
			VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
			hqr.RepID = nRepID;
			hqr.TopID = nObjID;
			hqr.TopName = strPath;
			hqr.Type = 2;
			hqr.Actions = actions;
			hqr.Sorts = sorts;
			SqlDataReader dr = null;
			List<int> types = new List<int>();
			// The reader is drained and closed before returning, so the connection is free for the
			// test's next command. Column 10 is read with GetByte.
			Assert.Equal(0, VaultSqlSCC.QueryHistory(conn, AdminID, 0, 0, hqr, ref dr));
			while (dr.Read())
				types.Add(dr.GetByte(10));
			dr.Close();
			return types;
		}

		[Fact]
		public void BranchOfAFile_IsFoundByTheBranchActionFilter()
		{
			VaultSqlConn conn = Open();
			try
			{
				long nObjID, nObjVerID, nTxID;
				int nRepID = RepWithFile(conn, "s.txt", out nObjID, out nObjVerID, out nTxID);
				// nTxID is passed by ref again, so after this block it holds the branch
				// transaction's id rather than the add's.
				Assert.True(conn.BeginTransaction());
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				// vfOut receives the branched file. Its ID, not the original nObjID, is the object
				// whose history the filter is run on.
				VaultFile vfOut;
				// as 023 branches a shared file: the request's type (Branch) goes to the procedure
				Assert.Equal(0, VaultSqlSCC.BranchFile(conn, "histsess", nRepID, new Hashtable(), new HybridDictionary(), nTxID, 1,
					(byte)VaultRequestType.Branch, dtBegin, "$/s.txt", "s.txt", string.Format("<root><i ov=\"{0}\"/></root>", nObjVerID),
					BranchingModTime.Same, null, "branched", out vfOut));
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());

				// The action filter holds only BRANCH and no sort list is sent, so the single
				// branch row is all that should come back.
				List<int> types = History(conn, nRepID, vfOut.ID, "$/s.txt", new long[] { (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.BRANCH }, null);
				Assert.Equal(new List<int> { 50 }, types);	// branched from a share
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void LabelRowsAndSortOrder_FollowShowLabelsAndSortList()
		{
			VaultSqlConn conn = Open();
			try
			{
				long nObjID, nObjVerID, nTxID;
				int nRepID = RepWithFile(conn, "l.txt", out nObjID, out nObjVerID, out nTxID);
				// The label is attached to the version that RepWithFile committed, through
				// nObjVerID. This gives the file's history a label row beside its add row.
				VaultLabelItem vli = new VaultLabelItem();
				vli.Label = "Release";
				vli.ItemPath = "$/l.txt";
				vli.ObjVerID = nObjVerID;
				long nLabelID, nLabelObjID;
				string strRoot;
				Assert.Equal(0, VaultSqlSCC.AddLabel(conn, nRepID, AdminID, vli, out nLabelID, out nLabelObjID, out strRoot));

				// sorted by action (the column in bits 16-30), ascending and then descending (bit 31): created 70, labeled 90
				Assert.Equal(new List<int> { 70, 90 }, History(conn, nRepID, nObjID, "$/l.txt", null, new long[] { 0x00050000L }));
				// 0x80050000 keeps the same sort column, 0x0005 in bits 16-30, and also sets bit
				// 31. The same two rows therefore come back in reverse order.
				Assert.Equal(new List<int> { 90, 70 }, History(conn, nRepID, nObjID, "$/l.txt", null, new long[] { 0x80050000L }));
				// an action filter turns label rows off (008 sends ShowLabels false)
				Assert.Equal(new List<int> { 70 }, History(conn, nRepID, nObjID, "$/l.txt",
					new long[] { (long)VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.ADD }, null));
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void NotifyService_ReadsAnAddedFileAsItsFileAddedCode()
		{
			VaultSqlConn conn = Open();
			try
			{
				long nObjID, nObjVerID, nTxID;
				RepWithFile(conn, "n.txt", out nObjID, out nObjVerID, out nTxID);
				// The notify store gets four connection strings made from ConnString by swapping
				// the database name, with the vault string passed unchanged in second place. It
				// reads the transaction that RepWithFile committed.
				VaultNotifyService.VaultNotifyServiceSQL store = VaultNotifyService.VaultNotifyServiceSQL.CreateVaultNotifyServiceSQL(
					ConnString.Replace("sgvault", "sgnotify"), ConnString, ConnString.Replace("sgvault", "sgdragnet"), ConnString.Replace("sgvault", "sgmaster"), 30);
				int nUserID;
				string strLogin, strComment, strRepName;
				List<VaultTxDetailHistoryItem> items;
				Assert.Equal(0, store.GetTxItemDetail(nTxID, out nUserID, out strLogin, out strComment, out strRepName, out items));
				// VaultNotifyService's BuildTxChangeDescriptions reads 3 and 5 as "Added" (1 is its "Checked in")
				Assert.Equal(3, Assert.Single(items).RequestType);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void AMoveAs023CommitsIt_ReadsAsAMoveFromItsOldFolderToTheNewOne()
		{
			VaultSqlConn conn = Open();
			try
			{
				long nObjID, nObjVerID, nTxID;
				int nRepID = RepWithFile(conn, "m.txt", out nObjID, out nObjVerID, out nTxID);
				// ids and verids hold folders f0 and f1, which become the move's source and
				// destination below.
				long[] ids = new long[2], verids = new long[2];
				Assert.True(conn.BeginTransaction());
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				for (int i = 0; i < 2; i++)
				{
					long nVersion = 0;
					// ids[i] and verids[i] are filled by ref, and i + 1 gives the two folders the
					// values 1 and 2 in the same transaction.
					Assert.Equal(0, VaultSqlSCC.AddFolder(conn, nRepID, "f" + i, dtBegin, nTxID, i + 1, "$/f" + i, null, ref ids[i], ref verids[i], ref nVersion));
				}
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());

				// VaultServiceAPILib's move: the item (old folder, destination folder), then SaveRepository's new folder versions and history items
				Assert.True(conn.BeginTransaction());
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				// Only the rows of a move commit are written here: a detail row for m.txt under
				// its old path with TX_ACTIONS.MOVE, from f0's version to f1's.
				Assert.Equal(0, VaultSqlSCC.CreateTransactionDetail(conn, nTxID, 1, "$/f0/m.txt", (byte)TX_ACTIONS.MOVE, verids[0], verids[1], null));
				HybridDictionary htBubbles;
				// CreateBubbleFolders gets both folders' ids and current versions. The history
				// items then record version 2 of each folder: t 130 on f0 and t 120 on f1, each
				// with the file name and the other folder's path.
				Assert.Equal(0, VaultSqlSCC.CreateBubbleFolders(conn, nRepID, nTxID, string.Format("<root><f id=\"{0}\" ov=\"{1}\"/><f id=\"{2}\" ov=\"{3}\"/></root>",
					ids[0], verids[0], ids[1], verids[1]), out htBubbles));
				Assert.Equal(0, VaultSqlSCC.CreateHistoryItems(conn, nTxID, string.Format("<root><h id=\"{0}\" v=\"2\" t=\"130\" i=\"1\" m1=\"m.txt\" m2=\"$/f1/m.txt\"/>" +
					"<h id=\"{1}\" v=\"2\" t=\"120\" i=\"1\" m1=\"m.txt\" m2=\"$/f0/m.txt\"/></root>", ids[0], ids[1])));
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());

				int nUserID;
				string strLogin, strComment;
				VaultDateTime dtTxBegin, dtTxEnd;
				VaultTxDetailHistoryItemColl items;
				Assert.Equal(0, VaultSqlSCC.GetTxItemDetail(conn, nRepID, nTxID, out nUserID, out strLogin, out dtTxBegin, out dtTxEnd, out strComment, out items));
				VaultTxDetailHistoryItem item = (VaultTxDetailHistoryItem)Assert.Single(items);
				// what VaultFolderExportImport's export (case 12) and 020 read: the old folder at its new version, the destination, the new path
				Assert.Equal(12, item.RequestType);
				Assert.Equal(ids[0], item.ID);
				Assert.Equal(2, item.Version);
				Assert.Equal(ids[1], item.OtherID);
				Assert.Equal("$/f1/m.txt", item.ItemPath2);
				// Both history items written above stay attached to the single detail item that
				// the move folds into.
				Assert.Equal(2, item.HistoryItems.Length);
			}
			finally
			{
				conn.CloseConn();
			}
		}
	}
}
