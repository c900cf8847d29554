/*
 * Integration tests that open real SQL Server connections to the sgvault database and drive
 * VaultSqlSCC, VaultSqlSystem and VaultAdminSQL, asserting each call's return code (0 for success)
 * and what reads back afterwards. The static constructor registers a log manager in
 * ApplicationState before the first test runs. Open gives each test its own opened connection, and
 * NewName and AddRepository give it freshly named repositories, groups and users, so tests share
 * one database without reading one another's rows. Tests that need a committed file follow one
 * order: BeginTransaction, OpenSCCTransaction, AddFileInfo, CloseSCCTransaction,
 * CommitTransaction. Each test closes its connection in a finally block.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using Xunit;

namespace VaultServiceSQL.Tests
{
	/// <summary>
	/// Runs 008's data access against the SQL Server stand-in (stubs/SqlServer) holding the product's databases, which
	/// tests/run.sh starts as root (start.sh, create-databases.sh). Without it these tests fail.
	/// </summary>
	public class DatabaseTests
	{
		// the stand-in's port as start.sh takes it (SQLSERVER_PORT, default 1433)
		private static readonly string ConnString = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=sgvault;User ID=sa;Password=x";
		/// <summary>
		/// User 1 is the caller throughout. UserNameAndCommentOfAVersion expects its login to read
		/// back as "admin". The check-out tests use user 2 as the other user.
		/// </summary>
		private const int AdminID = 1;
		/// <summary>
		/// The folder name carries a new GUID each time the class is loaded, so separate runs write
		/// separate log files.
		/// </summary>
		private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "vsql-dbtests-" + Guid.NewGuid().ToString("N"), "server.log");

		/// <summary>
		/// Runs once, before the first test of this class. It uses the same "LogManager" key as
		/// TestLog and BackupTests, so whichever class loads last leaves its manager registered.
		/// </summary>
		static DatabaseTests()
		{
			// the server's log manager, as 012 registers it at start (errors only)
			ApplicationState.Instance["LogManager"] = VaultLogManager.CreateVaultLogManager(LogFile, 0, 0, true, false, null);
		}

		/// <summary>
		/// Each call makes a new connection and opens it before returning, so the caller can issue
		/// commands at once; the caller owns it and must call CloseConn. Assembly.Load throws if
		/// the VaultServiceSQL assembly cannot be found.
		/// </summary>
		private static VaultSqlConn Open()
		{
			// the resource manager as 012's Global.asax builds it (DBResManagerRes)
			ResourceManager rm = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.Load("VaultServiceSQL"));
			VaultSqlConn conn = VaultSqlBase.CreateSqlConnection(ConnString, 30, rm);
			conn.OpenConn();
			return conn;
		}

		/// <summary>
		/// VaultSqlSCC.AddRepository returns only a status code, so the new ID is found by listing
		/// the repositories and matching the name exactly (case-sensitive ==). If no listed
		/// repository has that name, -1 comes back, which the callers' "&gt; 0" assertions reject.
		/// </summary>
		private static int AddRepository(VaultSqlConn conn, string strName)
		{
			Assert.Equal(0, VaultSqlSCC.AddRepository(conn, strName, AdminID, false));
			VaultRepositoryInfoColl reps = null;
			// reps starts null and is filled through the ref parameter; a success code with reps
			// still null would make the foreach throw.
			Assert.Equal(0, VaultSqlSCC.GetRepositories(conn, AdminID, 0, true, ref reps));
			foreach (VaultRepositoryInfo ri in reps)
				if (ri.RepName == strName)
					return ri.RepID;
			return -1;
		}

		/// <summary>
		/// GUID format "N" is 32 hex digits with no hyphens. Taking the first 8, "rep" gives
		/// something like "rep3f2a9c1b". Most tests never delete what they add, so unique names
		/// keep reruns against the same database from colliding with rows left by earlier runs.
		/// </summary>
		private static string NewName(string strPrefix)
		{
			return strPrefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>
		/// SqlClient refuses a new command while a data reader is still open on the connection,
		/// unless multiple active result sets are enabled, and ConnString does not enable them.
		/// AddRepository, run straight after ListExternalSources on the same connection, therefore
		/// succeeds only if that reader was closed.
		/// </summary>
		[Fact]
		public void ListExternalSources_LeavesTheConnectionFreeForTheNextCommand()
		{
			VaultSqlConn conn = Open();
			try
			{
				VaultExternalSource[] sources;
				Assert.Equal(0, VaultSqlSystem.ListExternalSources(conn, out sources));
				Assert.True(AddRepository(conn, NewName("xs")) > 0);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void AddRepository_IsListed()
		{
			VaultSqlConn conn = Open();
			try
			{
				string strName = NewName("rep");
				int nRepID = AddRepository(conn, strName);
				Assert.True(nRepID > 0);

				VaultRepositoryInfo info = new VaultRepositoryInfo();
				Assert.Equal(0, VaultSqlSCC.GetLatestRepositoryInfo(conn, nRepID, ref info));
				Assert.Equal(nRepID, info.RepID);
				Assert.Equal(strName, info.RepName);
				// int.MaxValue is used as an ID that no repository is expected to have. The same
				// info object is passed again, and it is not checked afterwards.
				Assert.Equal(1110, VaultSqlSCC.GetLatestRepositoryInfo(conn, int.MaxValue, ref info));
				// an unknown login is a wrong login (1852), not 1110's missing repository
				string strHash;
				int nAttempts;
				// The login and the session string are fresh random names. strHash and nAttempts
				// are outputs the test does not check.
				Assert.Equal(VaultServiceCodes.ERROR_LOGINFAILED, VaultSqlSystem.GetLoginInfo(conn, NewName("nouser"), "host", NewName("s"), new VaultUser(), out strHash, out nAttempts));
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void Transaction_AddsFolderAndFile_WhoseContentsAndHistoryReadBack()
		{
			VaultSqlConn conn = Open();
			string strTemp = Path.GetTempFileName();
			try
			{
				int nRepID = AddRepository(conn, NewName("tx"));
				// Byte i holds i*7 truncated to a byte; for example i=37 gives 259, stored as 3.
				// The varying pattern means a misplaced or dropped chunk shows up in the final
				// comparison.
				byte[] content = new byte[10000];
				for (int i = 0; i < content.Length; i++)
					content[i] = (byte)(i * 7);
				File.WriteAllBytes(strTemp, content);

				VaultRepositoryInfo info = new VaultRepositoryInfo();
				Assert.Equal(0, VaultSqlSCC.GetLatestRepositoryInfo(conn, nRepID, ref info));
				// The revision before any change. GetRepositoryTreeDelta later compares this
				// revision with the new transaction.
				long nBaseRevID = info.RevID;
				VaultRepository rep = null;
				// The return code is not checked. If rep stays null, the later rep.Root reads
				// throw a NullReferenceException.
				VaultSqlSCC.GetRepositoryTree(conn, nRepID, nBaseRevID, false, ref rep);

				// Every call up to CommitTransaction runs inside this one database transaction on
				// conn.
				Assert.True(conn.BeginTransaction());
				long nTxID = 0;
				VaultDateTime dtBegin = VaultDateTime.Now;
				// nTxID and dtBegin are filled through ref. The later item calls and
				// CloseSCCTransaction all name this nTxID.
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, "first", false, ref nTxID, ref dtBegin));

				long nFolderID = 0, nFolderVerID = 0, nFolderVersion = 0;
				// The integer after the transaction ID is 1 for the folder and 2 for the file,
				// counting the items of this transaction in order. ReleasingSeveralCheckOuts
				// numbers its files 1 and 2 the same way. nFolderVerID feeds the delta XML below.
				Assert.Equal(0, VaultSqlSCC.AddFolder(conn, nRepID, "src", VaultDateTime.Now, nTxID, 1, "$/src", null,
					ref nFolderID, ref nFolderVerID, ref nFolderVersion));
				long nObjID = 0, nObjVerID = 0, nVersion = 0;
				int nMergeable = 0, nEOL = 0;
				byte[] fileptr = null;
				Assert.Equal(0, VaultSqlSCC.AddFileInfo(conn, nRepID, "a.bin", content.Length, content.Length, 1234u, VaultDateTime.Now,
					nTxID, 2, "$/src/a.bin", null, ref nObjID, ref nObjVerID, ref nVersion, ref nMergeable, ref nEOL, ref fileptr));
				// fileptr comes back as a 16-byte key. StoreFileContentsInDB then uses that key to
				// write the temp file's bytes for this file version.
				Assert.Equal(16, fileptr.Length);
				Assert.Equal(0, VaultSqlSCC.StoreFileContentsInDB(conn, strTemp, content.Length, fileptr, 4096, false));
				// the tree change, as the commit saves it: a new root version holding the folder, which holds the file
				HybridDictionary hdBubbles;
				// The XML names the root by its ID and current object version. The returned
				// dictionary is keyed by object ID, and each value is a long[] whose element [1]
				// is read as the root's new version ID.
				Assert.Equal(0, VaultSqlSCC.CreateBubbleFolders(conn, nRepID, nTxID,
					string.Format("<root><f id=\"{0}\" ov=\"{1}\"/></root>", rep.Root.ID, rep.Root.ObjVerID), out hdBubbles));
				long nNewRootVerID = ((long[])hdBubbles[rep.Root.ID])[1];
				// The first i element pairs the root's old version (bf) and new version (tf) with
				// the folder version as te. The second has the folder version as tf and the file
				// version as te, so the file sits under the folder in the new tree.
				Assert.Equal(0, VaultSqlSCC.SaveFoldersEntryDeltas(conn, string.Format(
					"<root><i bf=\"{0}\" tf=\"{1}\" te=\"{2}\"/><i tf=\"{2}\" te=\"{3}\"/></root>", rep.Root.ObjVerID, nNewRootVerID, nFolderVerID, nObjVerID)));
				// The SCC transaction is closed before the database transaction commits, the same
				// order every test here keeps.
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());

				// the delta's change codes are the client's: 1 added, 5 changed under the same name
				VaultRepositoryDelta delta;
				// The delta spans nBaseRevID to nTxID. The folder and file are each the first
				// entry of their lists, because each list holds only this test's one added item.
				Assert.Equal(0, VaultSqlSCC.GetRepositoryTreeDelta(conn, nRepID, null, nBaseRevID, nTxID, out delta));
				Assert.Equal(5, delta.Root.Change);
				VaultFolderDelta vfdSrc = delta.Root.Folders[0];
				Assert.Equal("src", vfdSrc.Name);
				Assert.Equal(1, vfdSrc.Change);
				Assert.Equal(1, vfdSrc.Files[0].Change);

				// the items read back (GetTxDetail) as the request types 017's export switches on: 5 add folder, 3 add file
				int nUserID; string strLogin, strComment; VaultDateTime dtTxBegin, dtTxEnd; VaultTxDetailHistoryItemColl items;
				Assert.Equal(0, VaultSqlSCC.GetTxItemDetail(conn, nRepID, nTxID, out nUserID, out strLogin, out dtTxBegin, out dtTxEnd, out strComment, out items));
				// and VaultWeb names them (VaultRequestType.GetRequestTypeName)
				int[] types = { ((VaultTxDetailHistoryItem)items[0]).RequestType, ((VaultTxDetailHistoryItem)items[1]).RequestType };
				Assert.Equal(new[] { 5, 3 }, types);
				Assert.Equal("Add File", VaultRequestType.GetRequestTypeName(types[1]));

				MemoryStream ms = new MemoryStream();
				uint nCRC = 0;
				// The full file is rebuilt into ms from the file's object version. An exact match
				// with content proves the 10000 bytes written through the file key read back
				// unchanged. nCRC is passed by ref and not checked.
				Assert.Equal(0, VaultSqlSCC.GetDeltaChainForFullFile(conn, nObjVerID, 3000, null, ms, null, null, ref nCRC));
				Assert.Equal(content, ms.ToArray());

				VaultObjectVersionInfoColl versions = null;
				// One version, numbered 1, that came from this transaction: the add made exactly
				// one version.
				Assert.Equal(0, VaultSqlSCC.GetObjectVersionList(conn, AdminID, nObjID, 0, 0, ref versions));
				Assert.Single(versions);
				VaultObjectVersionInfo v = (VaultObjectVersionInfo)versions[0];
				Assert.Equal(1, v.Version);
				Assert.Equal(nTxID, v.OriginTxID);
			}
			finally
			{
				// strTemp is created after Open succeeds and before the try, so whenever this
				// finally runs the temp file exists to delete.
				File.Delete(strTemp);
				conn.CloseConn();
			}
		}

		[Fact]
		public void CheckOut_BlocksOtherUsersUntilReleased()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("co"));
				Assert.True(conn.BeginTransaction());
				long nTxID = 0;
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				long nObjID = 0, nObjVerID = 0, nVersion = 0;
				int nMergeable = 0, nEOL = 0;
				byte[] fileptr = null;
				Assert.Equal(0, VaultSqlSCC.AddFileInfo(conn, nRepID, "b.txt", 0, 0, 0u, VaultDateTime.Now,
					nTxID, 1, "$/b.txt", null, ref nObjID, ref nObjVerID, ref nVersion, ref nMergeable, ref nEOL, ref fileptr));
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());

				// The single item has i="1". hd is keyed by that same number, so hd[1] reads this
				// item's status. If hd has no entry for 1, the unboxing cast throws and the test
				// fails.
				string strXml = string.Format("<ROOT><i i=\"1\" o=\"{0}\" ov=\"1\" ct=\"2\" p=\"$/b.txt\"/></ROOT>", nObjID);
				int nCOListID;
				HybridDictionary hd;
				Assert.Equal(0, VaultSqlSCC.CheckOutItems(conn, AdminID, nRepID, "hostA", strXml, "mine", null, out nCOListID, out hd));
				Assert.Equal(0, (int)hd[1]);

				// another user: refused while the exclusive checkout stands (status 8 -> 1592)
				VaultSqlSCC.CheckOutItems(conn, 2, nRepID, "hostB", strXml, null, null, out nCOListID, out hd);
				Assert.Equal(1592, (int)hd[1]);

				int nReleasedListID;
				Assert.Equal(0, VaultAdminSQL.ReleaseLocks(conn, nRepID, "hostA", AdminID, new List<long> { nObjID }, out nReleasedListID));
				// List IDs increase, so the release's list comes after the check-out's list.
				Assert.True(nReleasedListID > nCOListID);
				// releasing what is no longer checked out changes no list (no check-out change event)
				Assert.Equal(0, VaultSqlSCC.ReleaseLocks(conn, AdminID, "hostA", nRepID, string.Format("<ROOT><i i=\"0\" o=\"{0}\"/></ROOT>", nObjID), true, out nReleasedListID));
				Assert.Equal(-1, nReleasedListID);

				// The same check-out that failed with 1592 now succeeds for user 2, proving the
				// lock is gone.
				VaultSqlSCC.CheckOutItems(conn, 2, nRepID, "hostB", strXml, null, null, out nCOListID, out hd);
				Assert.Equal(0, (int)hd[1]);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void AdminReleaseLocks_UndoesAnotherUsersCheckOut()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("uco"));
				Assert.True(conn.BeginTransaction());
				long nTxID = 0;
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				long nObjID = 0, nObjVerID = 0, nVersion = 0;
				int nMergeable = 0, nEOL = 0;
				byte[] fileptr = null;
				Assert.Equal(0, VaultSqlSCC.AddFileInfo(conn, nRepID, "b.txt", 0, 0, 0u, VaultDateTime.Now,
					nTxID, 1, "$/b.txt", null, ref nObjID, ref nObjVerID, ref nVersion, ref nMergeable, ref nEOL, ref fileptr));
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());

				// user 2 checks the file out exclusively; the admin (Undo Check Out page, from its own host) releases it
				string strXml = string.Format("<ROOT><i i=\"1\" o=\"{0}\" ov=\"1\" ct=\"2\" p=\"$/b.txt\"/></ROOT>", nObjID);
				int nCOListID;
				HybridDictionary hd;
				// User 2 holds the lock from hostB, while the admin releases it from a different
				// host string. The admin's own check-out succeeding afterwards shows the release
				// did not depend on the holder's host.
				VaultSqlSCC.CheckOutItems(conn, 2, nRepID, "hostB", strXml, null, null, out nCOListID, out hd);
				Assert.Equal(0, (int)hd[1]);
				int nReleasedListID;
				Assert.Equal(0, VaultAdminSQL.ReleaseLocks(conn, nRepID, "Admin Web Client", AdminID, new List<long> { nObjID }, out nReleasedListID));

				VaultSqlSCC.CheckOutItems(conn, AdminID, nRepID, "hostA", strXml, null, null, out nCOListID, out hd);
				Assert.Equal(0, (int)hd[1]);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void ReleasingSeveralCheckOuts_IsOneCheckOutListChangeNamingThemAll()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("rco"));
				Assert.True(conn.BeginTransaction());
				long nTxID = 0;
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				// AddFileInfo fills each element directly through ref arObjIDs[i].
				long[] arObjIDs = new long[2];
				for (int i = 0; i < 2; i++)
				{
					long nObjVerID = 0, nVersion = 0;
					int nMergeable = 0, nEOL = 0;
					byte[] fileptr = null;
					Assert.Equal(0, VaultSqlSCC.AddFileInfo(conn, nRepID, "f" + i + ".txt", 0, 0, 0u, VaultDateTime.Now,
						nTxID, i + 1, "$/f" + i + ".txt", null, ref arObjIDs[i], ref nObjVerID, ref nVersion, ref nMergeable, ref nEOL, ref fileptr));
				}
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());
				string strXml = string.Format("<ROOT><i i=\"1\" o=\"{0}\" ov=\"1\" ct=\"1\" p=\"$/f0.txt\"/><i i=\"2\" o=\"{1}\" ov=\"1\" ct=\"1\" p=\"$/f1.txt\"/></ROOT>", arObjIDs[0], arObjIDs[1]);
				// One store built from four connection strings that differ from ConnString only in
				// database name. Replace changes every "sgvault" in the string, and only the
				// database name holds it.
				VaultNotifyService.VaultNotifyServiceSQL store = VaultNotifyService.VaultNotifyServiceSQL.CreateVaultNotifyServiceSQL(
					ConnString.Replace("sgvault", "sgnotify"), ConnString, ConnString.Replace("sgvault", "sgdragnet"), ConnString.Replace("sgvault", "sgmaster"), 30);
				// a commit or Undo Check Out of both, then the admin's Undo Check Out of both: the check-out change event names the list returned, which the notify service reads
				for (int nRelease = 0; nRelease < 2; nRelease++)
				{
					int nCOListID;
					HybridDictionary hd;
					// Each round's check-out of both files succeeds only if the previous round's
					// release freed them.
					Assert.Equal(0, VaultSqlSCC.CheckOutItems(conn, AdminID, nRepID, "hostA", strXml, null, null, out nCOListID, out hd));
					Assert.Equal(0, nRelease == 0 ? VaultSqlSCC.ReleaseLocks(conn, AdminID, "hostA", nRepID, strXml, true, out nCOListID)
						: VaultAdminSQL.ReleaseLocks(conn, nRepID, "Admin Web Client", AdminID, new List<long>(arObjIDs), out nCOListID));
					// lc is filled through ref by GetNotificationItemDetails, which looks up the
					// list ID the release just returned.
					VaultNotifyService.NotifySCCLockChange lc = new VaultNotifyService.NotifySCCLockChange(new VaultDateTime());
					Assert.Equal(0, store.GetNotificationItemDetails((long)nCOListID, 0, false, int.MaxValue, ref lc));
					// Assert.Equal on two arrays compares them element by element in order. The
					// details must therefore name both files, in the order they were added.
					Assert.Equal(arObjIDs, Array.ConvertAll(lc.SCCLockDetails, d => d.FileID));
				}
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void RepositoryAccess_GivenOrTaken_MovesTheUsersLastChange()
		{
			VaultSqlConn conn = Open();
			try
			{
				// the server's access check (VaultServiceAPI.CheckUserRepositoryAccess) reads a repository's users again only when this date moves
				int nRepID = AddRepository(conn, NewName("acc"));
				VaultDateTime dtBefore, dtGiven, dtTaken;
				Assert.Equal(0, VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtBefore));
				System.Threading.Thread.Sleep(10); // datetime moves in ticks of 1/300 s: let the clock move between the changes, as between a person's clicks
				Assert.Equal(0, VaultAdminSQL.AddRepositoryAccess(conn, nRepID, 2, false, VaultRepositoryAccess.NoAccess));
				Assert.Equal(0, VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtGiven));
				// The comparison is strict, so a date that did not move fails even if the change
				// was saved.
				Assert.True(dtGiven > dtBefore);
				System.Threading.Thread.Sleep(10);
				Assert.Equal(0, VaultAdminSQL.RemoveRepositoryAccess(conn, nRepID, 2, false));
				Assert.Equal(0, VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtTaken));
				Assert.True(dtTaken > dtGiven);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void GroupMembership_Changed_MovesTheUsersLastChange()
		{
			VaultSqlConn conn = Open();
			try
			{
				// a user given access through a group (the Group page's members) must reach the server's access check as well
				int nRepID = AddRepository(conn, NewName("acc"));
				string strName = NewName("acc");
				VaultGroupShare share = new VaultGroupShare();
				share.ShareID = nRepID;
				share.ShareType = 'R';
				share.SharePermission = VaultGroupSharePermission.User;
				// A repository group with a User-permission share on this repository and no
				// members yet.
				Assert.Equal(0, VaultAdminSQL.AddGroup(conn, nRepID, true, strName, "", new VaultUser[0], new VaultGroupShare[] { share }));
				VaultGroupSummary[] groups;
				Assert.Equal(0, VaultAdminSQL.GetGroupsWithAssignmentsForRep(conn, nRepID, out groups));
				VaultGroupDetails g;
				// Array.Find returns null when no summary has the name, and reading GroupID from
				// null then throws.
				Assert.Equal(0, VaultAdminSQL.GetGroupDetails(conn, AdminID, Array.Find(groups, gs => gs.Name == strName).GroupID, out g));
				VaultDateTime dtBefore, dtAdded;
				Assert.Equal(0, VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtBefore));
				// Shares is set to null before the edit. The edit then sets the group's members to
				// user 1 alone.
				g.Shares = null;
				System.Threading.Thread.Sleep(10);
				g.GroupMembers = new VaultUser[] { new VaultUser(AdminID, "", 0, 0) };
				Assert.Equal(0, VaultAdminSQL.EditGroup(conn, AdminID, g));
				Assert.Equal(0, VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtAdded));
				Assert.True(dtAdded > dtBefore);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void LabelQuery_PagedFromZeroAsTheCallersPage_ReturnsEveryLabel()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("lq"));
				Assert.True(conn.BeginTransaction());
				long nTxID = 0;
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, nRepID, null, false, ref nTxID, ref dtBegin));
				long nObjID = 0, nObjVerID = 0, nVersion = 0;
				int nMergeable = 0, nEOL = 0;
				byte[] fileptr = null;
				Assert.Equal(0, VaultSqlSCC.AddFileInfo(conn, nRepID, "l.txt", 0, 0, 0u, VaultDateTime.Now,
					nTxID, 1, "$/l.txt", null, ref nObjID, ref nObjVerID, ref nVersion, ref nMergeable, ref nEOL, ref fileptr));
				Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, AdminID, nRepID, nTxID));
				Assert.True(conn.CommitTransaction());
				// Three labels, L0 to L2, all on the same file version, so the query over that
				// file should count 3.
				for (int i = 0; i < 3; i++)
				{
					VaultLabelItem vli = new VaultLabelItem();
					vli.Label = "L" + i;
					vli.ItemPath = "$/l.txt";
					vli.ObjVerID = nObjVerID;
					long nLabelID, nLabelObjID;
					string strRoot;
					Assert.Equal(0, VaultSqlSCC.AddLabel(conn, nRepID, AdminID, vli, out nLabelID, out nLabelObjID, out strRoot));
				}

				// rows are numbered from 0 (017's export and the service page them 0 .. count - 1)
				long nRows, nRowsRecursive;
				string strToken;
				Assert.Equal(0, VaultSqlSCC.BeginLabelQuery(conn, "lqsession", nRepID, AdminID, 0, "$/l.txt", nObjID, 2, false, false, 2, 0, 0,
					out nRows, out nRowsRecursive, out strToken));
				Assert.Equal(3, nRows);
				VaultLabelItemCollX items;
				// The row range runs from the first number to the last number inclusive: 0 to
				// nRows - 1, that is 0 to 2, returns all three labels, and 0 to 0 returns one.
				Assert.Equal(0, VaultSqlSCC.GetLabelQueryResults(conn, "lqsession", strToken, 1, 0, nRows - 1, out items));
				Assert.Equal(3, items.Count);
				Assert.Equal(0, VaultSqlSCC.GetLabelQueryResults(conn, "lqsession", strToken, 1, 0, 0, out items));
				Assert.Single(items);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void AddGroup_IsListedWithItsShare_AndItsNameOnceOnly()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("rep"));
				string strName = NewName("grp");
				VaultGroupShare share = new VaultGroupShare();
				share.ShareID = nRepID;
				share.ShareType = 'R';
				share.SharePermission = VaultGroupSharePermission.User;
				Assert.Equal(0, VaultAdminSQL.AddGroup(conn, nRepID, true, strName, "", new VaultUser[0], new VaultGroupShare[] { share }));
				VaultGroupSummary[] groups;
				Assert.Equal(0, VaultAdminSQL.GetGroupsWithAssignmentsForRep(conn, nRepID, out groups));
				// Exactly one group may carry the new name.
				Assert.Single(groups, g => g.Name == strName);
				// a taken name is the procedure's trigger error
				Assert.Equal(2200, VaultAdminSQL.AddGroup(conn, nRepID, true, strName.ToUpper(), "", new VaultUser[0], null));
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void EditGroup_KeepsTheAccessAGlobalGroupWasGivenToARepository()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("adm"));
				string strName = NewName("adm");
				// A repository ID of 0 makes this a global group.
				Assert.Equal(0, VaultAdminSQL.AddGroup(conn, 0, true, strName, "", new VaultUser[0], null));
				VaultGroupColl groups = new VaultGroupColl();
				Assert.Equal(0, VaultAdminSQL.GetGroupList(conn, AdminID, ref groups));
				int nGroupID = 0;
				foreach (VaultGroup vg in groups)
					if (vg.Name == strName)
						nGroupID = vg.GroupID;
				// nGroupID stays 0 if the list did not contain the group, and the access call
				// would then name no real group.
				Assert.Equal(0, VaultAdminSQL.AddRepositoryAccess(conn, nRepID, nGroupID, true, VaultRepositoryAccess.FullAdmin));
				// the Group page saves a global group with no shares of its own
				VaultGroupDetails g;
				Assert.Equal(0, VaultAdminSQL.GetGroupDetails(conn, AdminID, nGroupID, out g));
				g.Description = "edited";
				g.Shares = new VaultGroupShare[0];
				Assert.Equal(0, VaultAdminSQL.EditGroup(conn, AdminID, g));
				Assert.Equal(0, VaultAdminSQL.GetGroupDetails(conn, AdminID, nGroupID, out g));
				// Repository access granted as FullAdmin reads back as a Manager share. The share
				// given to a global group outside the group's own saved shares survives an edit
				// with an empty share list. Array.Find returns null if the share is gone, and the
				// property read then throws.
				Assert.Equal(VaultGroupSharePermission.Manager, Array.Find(g.Shares, gs => gs.ShareID == nRepID).SharePermission);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void DeleteRepository_DeletesTheGroupsItOwns()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("del"));
				string strName = NewName("del");
				Assert.Equal(0, VaultAdminSQL.AddGroup(conn, nRepID, true, strName, "", new VaultUser[0], null));
				// A group added with this repository's ID goes when the repository is deleted. The
				// loop checks that no remaining group has its name.
				Assert.Equal(0, VaultSqlSCC.DeleteRepository(conn, nRepID, AdminID));
				VaultGroupColl groups = new VaultGroupColl();
				Assert.Equal(0, VaultAdminSQL.GetGroupList(conn, AdminID, ref groups));
				foreach (VaultGroup vg in groups)
					Assert.NotEqual(strName, vg.Name);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void AddUser_AndEditUser_RefuseATakenLogin()
		{
			VaultSqlConn conn = Open();
			try
			{
				// An empty serial collection, set before AddUser runs.
				ApplicationState.Instance["SimpleSerials"] = new VaultStringColl();	// no serials, as the server starts (Global.asax)
				string strLogin = NewName("usr");
				VaultUser user = new VaultUser(-1, strLogin, "", "pw", null, null, false, 0, 0, null, new VaultGroup[0], UserAuthType.AuthVault, "", VaultUserType.FullClientUser);
				// Only the duplicate-login code is ruled out here, so any other failure of the
				// first add still lets the test go on.
				Assert.NotEqual(2201, VaultAdminSQL.AddUser(conn, user));
				// a taken login is the procedures' trigger error, for a new user and for an edited one
				VaultUser other = new VaultUser(-1, strLogin.ToUpper(), "", "pw", null, null, false, 0, 0, null, new VaultGroup[0], UserAuthType.AuthVault, "", VaultUserType.FullClientUser);
				// The same login in upper case collides, so the login comparison ignores case.
				Assert.Equal(2201, VaultAdminSQL.AddUser(conn, other));
				other.Login = NewName("usr");
				Assert.NotEqual(2201, VaultAdminSQL.AddUser(conn, other));
				// other has been added by now under a second fresh login; switching it back to the
				// first login collides when the user is edited.
				other.Login = strLogin;
				Assert.Equal(2201, VaultAdminSQL.EditUser(conn, other));
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void UserList_ShowsAUserLoggedInOnlyWhileItHasASession()
		{
			VaultSqlConn conn = Open();
			try
			{
				ApplicationState.Instance["SimpleSerials"] = new VaultStringColl();	// no serials, as the server starts (Global.asax)
				VaultUser user = new VaultUser(-1, NewName("adm"), "", "pw", null, null, true, 0, 0, null, new VaultGroup[0], UserAuthType.AuthVault, "", VaultUserType.ExternalUser);	// not counted against the licences
				Assert.NotEqual(2201, VaultAdminSQL.AddUser(conn, user));	// saved also past the licence count (2207)
				// Returns -2 when the user is missing from the list, a value no assertion expects,
				// so a missing user fails the test. user.UserID is the ID filled in by AddUser.
				Func<int> status = () => {
					VaultUserColl users = new VaultUserColl();
					Assert.Equal(0, VaultAdminSQL.GetUserList(conn, AdminID, ref users));
					foreach (VaultUser u in users)
						if (u.UserID == user.UserID)
							return u.Status;
					return -2;
				};
				// the Users page shows "Logged in" for a status above 0
				Assert.Equal(0, status());
				string strSession = NewName("adm");
				Assert.Equal(0, VaultSqlSystem.AddSession(conn, user.UserID, strSession));
				Assert.Equal(1, status());
				// The return is not checked, and the call runs only if the assertions above pass,
				// because it sits outside the finally.
				VaultSqlSystem.DeleteSession(conn, strSession);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void RepositoryOptions_AnEmptyExclusionListClearsTheStoredOne()
		{
			VaultSqlConn conn = Open();
			try
			{
				VaultRepositoryOptions vro = new VaultRepositoryOptions();
				vro.RepID = AddRepository(conn, NewName("opt"));
				// Loads the repository's current options into vro, so the Set calls below write
				// back the other options unchanged.
				Assert.Equal(0, VaultAdminSQL.ListRepositoryOptions(conn, vro));
				vro.FileExclusionList = new string[] { "*.tmp", "*.bak" };
				Assert.Equal(0, VaultAdminSQL.SetRepositoryOptions(conn, vro));
				vro.FileExclusionList = new string[0];
				Assert.Equal(0, VaultAdminSQL.SetRepositoryOptions(conn, vro));
				Assert.Equal(0, VaultAdminSQL.ListRepositoryOptions(conn, vro));
				Assert.Empty(vro.FileExclusionList);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void CopyRights_OverwritesTheTargetsRepositoryAccess()
		{
			VaultSqlConn conn = Open();
			try
			{
				ApplicationState.Instance["SimpleSerials"] = new VaultStringColl();	// no serials, as the server starts (Global.asax)
				int nRepID = AddRepository(conn, NewName("cr"));
				VaultUser from = new VaultUser(-1, NewName("usr"), "", "pw", null, null, false, 0, 0, null, new VaultGroup[0], UserAuthType.AuthVault, "", VaultUserType.FullClientUser);
				VaultUser to = new VaultUser(-1, NewName("usr"), "", "pw", null, null, false, 0, 0, null, new VaultGroup[0], UserAuthType.AuthVault, "", VaultUserType.FullClientUser);
				Assert.Equal(0, VaultAdminSQL.AddUser(conn, from));
				Assert.Equal(0, VaultAdminSQL.AddUser(conn, to));
				Assert.Equal(0, VaultAdminSQL.AddRepositoryAccess(conn, nRepID, from.UserID, false, VaultRepositoryAccess.FullAdmin));
				Assert.Equal(0, VaultAdminSQL.AddRepositoryAccess(conn, nRepID, to.UserID, false, VaultRepositoryAccess.NoAccess));

				// The target starts with NoAccess and the source with FullAdmin; after the copy,
				// the target's access on the repository must read FullAdmin.
				Assert.Equal(0, VaultAdminSQL.CopyRights(conn, from.UserID, to.UserID));
				VaultUserColl users;
				Assert.Equal(0, VaultAdminSQL.GetRepositoryUsers(conn, nRepID, false, false, out users));
				VaultUser target = null;
				foreach (VaultUser u in users)
					if (u.UserID == to.UserID)
						target = u;
				// target stays null if the target user is not listed, and AccessInfo then throws.
				Assert.Equal(VaultRepositoryAccess.FullAdmin, target.AccessInfo.AccessLevel);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void UserNameAndCommentOfAVersion_ReadIsReportedAsFound()
		{
			VaultSqlConn conn = Open();
			try
			{
				int nRepID = AddRepository(conn, NewName("uc"));
				VaultRepositoryInfo info = new VaultRepositoryInfo();
				Assert.Equal(0, VaultSqlSCC.GetLatestRepositoryInfo(conn, nRepID, ref info));
				VaultRepository rep = null;
				VaultSqlSCC.GetRepositoryTree(conn, nRepID, info.RevID, false, ref rep);
				long nObjVerID = 0;
				string strUserName = null, strComment = null;
				VaultDateTime txDate = VaultDateTime.Now;
				// the root's first version, made by the admin who added the repository
				Assert.True(VaultSqlSCC.GetUserNameAndCommentForObjVersion(conn, nRepID, 0, rep.Root.ID, 1, ref nObjVerID, ref strUserName, ref strComment, ref txDate));
				Assert.Equal("admin", strUserName);
				Assert.Equal(rep.Root.ObjVerID, nObjVerID);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void ProcedureErrorReturn_ReachesTheCaller()
		{
			VaultSqlConn conn = Open();
			try
			{
				// spopentransaction returns 1 for a repository that does not exist; the C# reports its database error 1302
				long nTxID = -5;
				VaultDateTime dtBegin = VaultDateTime.Now;
				Assert.Equal(1302, VaultSqlSCC.OpenSCCTransaction(conn, AdminID, int.MaxValue, null, false, ref nTxID, ref dtBegin));
				Assert.Equal(-5, nTxID);
			}
			finally
			{
				conn.CloseConn();
			}
		}
	}
}
