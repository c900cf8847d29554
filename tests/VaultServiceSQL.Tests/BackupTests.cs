using System;
using System.IO;
using System.Reflection;
using System.Resources;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using Xunit;

// A restore replaces the databases the other database tests use, so no two tests of this assembly run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VaultServiceSQL.Tests
{
	/// <summary>
	/// Backup and restore through 008 against the SQL Server stand-in (see DatabaseTests).
	/// </summary>
	public class BackupTests
	{
		private static readonly string Server = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433");

		static BackupTests()
		{
			// the server's log manager, as 012 registers it at start (errors only)
			ApplicationState.Instance["LogManager"] = VaultLogManager.CreateVaultLogManager(
				Path.Combine(Path.GetTempPath(), "vsql-backuptests-" + Guid.NewGuid().ToString("N"), "server.log"), 0, 0, true, false, null);
		}

		private static VaultSqlConn Open(string strConnString)
		{
			ResourceManager rm = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.Load("VaultServiceSQL"));
			VaultSqlConn conn = VaultSqlBase.CreateSqlConnection(strConnString, 60, rm);
			conn.OpenConn();
			return conn;
		}

		private static int FindGroup(VaultSqlConn conn, string strName)
		{
			VaultGroupColl groups = new VaultGroupColl();
			Assert.Equal(0, VaultAdminSQL.GetGroupList(conn, 1, ref groups));
			foreach (VaultGroup g in groups)
				if (g.Name == strName)
					return g.GroupID;
			return 0;
		}

		[Fact]
		public void BackupThenRestore_BringsBackDeletedGroup()
		{
			string strName = "bk" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string strFile = strName + ".sgvbak";
			VaultSqlConn conn = Open(Server + ";Database=sgvault;User ID=sa;Password=x");
			try
			{
				Assert.Equal(0, VaultAdminSQL.AddGroup(conn, 0, true, strName, "backup test", new VaultUser[0], null));
				Assert.Equal(0, VaultAdminSQL.CreateBackup(conn, strFile, "before delete"));
				Assert.Equal(0, VaultAdminSQL.DeleteGroup(conn, 1, FindGroup(conn, strName)));
				Assert.Equal(0, FindGroup(conn, strName));
				// ListBackups closes its reader, so the connection takes further commands
				VaultBackupColl backups;
				Assert.Equal(0, VaultAdminSQL.ListBackups(conn, out backups));
				Assert.Contains(backups.ToArray(), b => ((VaultBackup)b).FileName == strFile && ((VaultBackup)b).Description == "before delete");
				Assert.Equal(0, FindGroup(conn, strName));
			}
			finally
			{
				conn.CloseConn();
			}

			// the restore runs on the master connection, as 023 rebuilds it
			VaultSqlConn master = Open(Server + ";Database=master;User ID=SA;Password=x");
			try
			{
				VaultRestore restore = new VaultRestore();
				restore.FileName = strFile;
				Assert.Equal(0, VaultAdminSQL.Restore(master, restore));
			}
			finally
			{
				master.ClearAllPools();
				master.CloseConn();
			}

			conn = Open(Server + ";Database=sgvault;User ID=sa;Password=x");
			try
			{
				Assert.NotEqual(0, FindGroup(conn, strName));
				Assert.Equal(0, VaultAdminSQL.DeleteBackup(conn, strFile));
				VaultBackupColl backups;
				Assert.Equal(0, VaultAdminSQL.ListBackups(conn, out backups));
				Assert.DoesNotContain(backups.ToArray(), b => ((VaultBackup)b).FileName == strFile);
			}
			finally
			{
				conn.CloseConn();
			}
		}
	}
}
