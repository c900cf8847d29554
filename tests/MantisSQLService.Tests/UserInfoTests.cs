using System;
using System.Resources;
using MantisLib;
using MantisSQLService;
using Xunit;

namespace MantisSQLService.Tests
{
	/// <summary>
	/// A user's details with the groups the user belongs to, on the work-item database of the SQL Server stand-in
	/// (stubs/SqlServer), which tests/run.sh starts as root.
	/// </summary>
	public class UserInfoTests
	{
		[Fact]
		public void EachOfTheUsersGroupsHasItsOwnName()
		{
			MantisSqlConn conn = null;
			MantisSqlBase.OpenSqlConnection("Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=sgdragnet;User ID=sa;Password=x",
				30, new ResourceManager("MantisSQLService.StringResources.MantisServiceDB", typeof(MantisSqlConn).Assembly) { IgnoreCase = true }, ref conn);
			try
			{
				string strName = "grp" + Guid.NewGuid().ToString("N").Substring(0, 8);
				MantisGroup group = new MantisGroup(0, strName, "", 1, "", DbStatus.Enabled);
				group.Members.Add(new MantisUser(1, "admin"));
				Assert.Equal(0, MantisSQLService.AddGroup(conn, 1, group));

				MantisUser user = new MantisUser();
				Assert.Equal(0, MantisSQLService.GetUserInfo(conn, 1, 1, user));
				Assert.Contains(user.Groups, g => g.ID == group.ID && g.Name == strName);
			}
			finally
			{
				conn.CloseConn();
			}
		}
	}
}
