using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using VaultLib;
using VaultPluginLib;
using VaultServiceBase;
using VaultServiceSQL;
using Xunit;

namespace VaultServiceSQL.Tests
{
	/// <summary>
	/// What the plugin services read through 008 and 020 against the SQL Server stand-in (as DatabaseTests): the plugin
	/// list the event dispatcher loads, one repository's info, and the e-mail recipients.
	/// </summary>
	public class PluginJoinTests
	{
		private static readonly string ConnString = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=sgvault;User ID=sa;Password=x";
		private const int AdminID = 1;

		static PluginJoinTests()
		{
			// the server's log manager, as 012 registers it at start (errors only); the data methods read its level
			ApplicationState.Instance["LogManager"] = VaultLogManager.CreateVaultLogManager(Path.Combine(Path.GetTempPath(), "vsql-plugintests-" + Guid.NewGuid().ToString("N"), "server.log"), 0, 0, true, false, null);
		}

		private static VaultSqlConn Open()
		{
			ResourceManager rm = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.Load("VaultServiceSQL"));
			VaultSqlConn conn = VaultSqlBase.CreateSqlConnection(ConnString, 30, rm);
			conn.OpenConn();
			return conn;
		}

		[Fact]
		public void NoPluginName_ListsTheRegisteredPlugins_AsTheEventDispatcherLoadsThem()
		{
			VaultSqlConn conn = Open();
			try
			{
				string strURL = "http://127.0.0.1/p" + Guid.NewGuid().ToString("N") + "/VaultIndexService.asmx";
				Assert.Equal(0, VaultAdminSQL.RegisterPluginNotification(conn, strURL, "VaultIndexService.VaultIndexService", new ulong[] { 8 }));
				List<VaultPluginInfo> list;
				// SCCEventController.LoadActivePlugins passes no name
				Assert.Equal(0, VaultSqlSCC.GetPluginsByName(conn, null, true, out list));
				VaultPluginInfo vpi = list.Find(p => p.URL == strURL);
				Assert.NotNull(vpi);
				Assert.Equal(8UL, vpi.Events);
				// the plugins of an event as the Shadow Folders page reads them to find its stale registrations: one entry each, named
				Assert.Equal(0, VaultSqlSCC.GetPluginInfo(conn, 8, out list));
				Assert.Equal("VaultIndexService.VaultIndexService", Assert.Single(list, p => p.URL == strURL).Type);
				// a name picks that plugin's URL, not the first registered one
				string strName = "Acme.Url" + Guid.NewGuid().ToString("N"), strURLNamed = strURL.Replace("/p", "/z"), strURLFound;
				Assert.Equal(0, VaultAdminSQL.RegisterPluginNotification(conn, strURLNamed, strName, new ulong[] { 8 }));
				Assert.Equal(0, VaultAdminSQL.GetPluginURLByName(conn, strName, out strURLFound));
				Assert.Equal(strURLNamed, strURLFound);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void ListSystemPlugins_GivesEachPluginOnceWithItsOwnUrlHashAndDatabase()
		{
			VaultSqlConn conn = Open();
			try
			{
				string strURL1 = "http://127.0.0.1/p" + Guid.NewGuid().ToString("N") + "/One.asmx", strURL2 = strURL1.Replace("One", "Two");
				Assert.Equal(0, VaultAdminSQL.AddSystemPlugin(conn, VaultPluginDatabaseInfo.DatabaseOrigins.Vault, strURL1, "Acme.One", 8, true));
				Assert.Equal(0, VaultAdminSQL.AddSystemPlugin(conn, VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet, strURL2, "Acme.Two", 16355, true));
				List<VaultPluginDatabaseInfo> list;
				Assert.Equal(0, VaultAdminSQL.ListSystemPlugins(conn, out list));
				VaultPluginDatabaseInfo vpdi1 = Assert.Single(list, p => p.URL == strURL1), vpdi2 = Assert.Single(list, p => p.URL == strURL2);
				Assert.Equal(VaultPluginDatabaseInfo.DatabaseOrigins.Vault, vpdi1.DatabaseOrigin);
				Assert.Equal(VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet, vpdi2.DatabaseOrigin);
				Assert.NotEqual(vpdi1.URLHashBase64, vpdi2.URLHashBase64);
				// as the plugin page looks one up to edit it: marked with the database it was read from
				Assert.Equal(0, VaultAdminSQL.GetPluginInfoByNameAndHash(conn, VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet, "Acme.Two", vpdi2.URLHash, out vpdi2));
				Assert.Equal(VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet, vpdi2.DatabaseOrigin);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void ARepID_ListsOnlyThatRepository()
		{
			VaultSqlConn conn = Open();
			try
			{
				string strName = "pj" + Guid.NewGuid().ToString("N").Substring(0, 8);
				Assert.Equal(0, VaultSqlSCC.AddRepository(conn, strName, AdminID, false));
				Assert.Equal(0, VaultSqlSCC.AddRepository(conn, strName + "b", AdminID, false));
				VaultRepositoryInfoColl reps = null;
				Assert.Equal(0, VaultSqlSCC.GetRepositories(conn, AdminID, 0, true, ref reps));
				int nRepID = -1;
				foreach (VaultRepositoryInfo ri in reps)
					if (ri.RepName == strName)
						nRepID = ri.RepID;
				VaultRepositoryInfoColl one = null;
				// as GetRepositoryInfo asks for it (the index service's login)
				Assert.Equal(0, VaultSqlSCC.GetRepositories(conn, AdminID, nRepID, false, ref one));
				Assert.Equal(nRepID, ((VaultRepositoryInfo)Assert.Single(one)).RepID);
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void AnAddressSetInTheClientsEmailView_MakesTheUserAnImmediateEmailRecipient()
		{
			VaultSqlConn conn = Open();
			try
			{
				// a user with no notification criteria (criteria, where a client stored them, win)
				using (System.Data.SqlClient.SqlConnection notify = new System.Data.SqlClient.SqlConnection(ConnString.Replace("sgvault", "sgnotify")))
				{
					notify.Open();
					System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("DELETE FROM notificationcriteria WHERE userid = @userid", notify);
					cmd.Parameters.AddWithValue("@userid", AdminID);
					cmd.ExecuteNonQuery();
				}
				Assert.Equal(0, VaultSqlSystem.SetUserEmailOptions(conn, AdminID, "admin@example.test", false));
				VaultNotifyService.VaultNotifyServiceSQL store = VaultNotifyService.VaultNotifyServiceSQL.CreateVaultNotifyServiceSQL(
					ConnString.Replace("sgvault", "sgnotify"), ConnString, ConnString.Replace("sgvault", "sgdragnet"), ConnString.Replace("sgvault", "sgmaster"), 30);
				Dictionary<int, VaultNotifyService.EmailSettings> settings = new Dictionary<int, VaultNotifyService.EmailSettings>();
				Assert.Equal(0, store.GetUserEmailSettings(ref settings));
				Assert.Equal("admin@example.test", settings[AdminID].EmailAddress);
				Assert.False(settings[AdminID].Digest);
				Assert.Null(settings[AdminID].SCCEndTxRequestTypes); // no criteria: every kind of commit is mailed
			}
			finally
			{
				conn.CloseConn();
			}
		}

		[Fact]
		public void ClearingASentDigest_KeepsAnEmailKeptWhileItWasBeingSent()
		{
			VaultNotifyService.VaultNotifyServiceSQL store = VaultNotifyService.VaultNotifyServiceSQL.CreateVaultNotifyServiceSQL(
				ConnString.Replace("sgvault", "sgnotify"), ConnString, ConnString.Replace("sgvault", "sgdragnet"), ConnString.Replace("sgvault", "sgmaster"), 30);
			int nUserID = new Random().Next(1000000, 2000000); // no user: no digest thread sends it
			Assert.Equal(0, store.SaveEmailForDigest(nUserID, "first", "1", "<p>1</p>"));
			List<VaultNotifyService.DigestItem> listSent = new List<VaultNotifyService.DigestItem>();
			Assert.Equal(0, store.GetDigestDetails(nUserID, ref listSent));
			// a commit's e-mail kept after the digest was read, before it is cleared (SendEmailDigests)
			Assert.Equal(0, store.SaveEmailForDigest(nUserID, "second", "2", "<p>2</p>"));
			Assert.Equal(0, store.ClearDigest(nUserID, listSent.Count));
			List<VaultNotifyService.DigestItem> listLeft = new List<VaultNotifyService.DigestItem>();
			Assert.Equal(0, store.GetDigestDetails(nUserID, ref listLeft));
			Assert.Equal("second", Assert.Single(listLeft).Subject);
			store.ClearDigest(nUserID, 1);
		}
	}
}
