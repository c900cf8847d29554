using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultWebLib;
using Xunit;

/// <summary>
/// Rules the admin pages rest on: the project named in the query string, the grid whose
/// header and footer (the "add" row) show while it has no rows, and the folder tree's rights check.
/// </summary>
public class AdminPageTests
{
	[Fact]
	public void RequestedPID_DefaultNamesTheDefaultProjectSettings()
	{
		// ProjectAccess.aspx redirects a request without a project to ?PID=default
		Assert.Equal(0, Helpers.RequestedPID(new HttpRequest("", "http://h/ProjectAccess.aspx", "PID=default")));
		Assert.Equal(-2, Helpers.RequestedPID(new HttpRequest("", "http://h/Project.aspx", "pid=new")));
	}

	[Fact]
	public void GridViewToujours_RendersHeaderAndFooterWithoutRows()
	{
		GridViewToujours g = new GridViewToujours();
		g.AutoGenerateColumns = false;
		g.ShowFooter = true;
		BoundField f = new BoundField();
		f.HeaderText = "Group";
		f.FooterText = "add row";
		g.Columns.Add(f);
		g.DataSource = new ArrayList();
		g.DataBind();
		StringWriter sw = new StringWriter();
		g.RenderControl(new HtmlTextWriter(sw));
		Assert.Contains("Group", sw.ToString());
		Assert.Contains("add row", sw.ToString());
	}

	[Fact]
	public void RepositoryTree_RightsCheckWithNoLoginFreesItsConnection()
	{
		// a pool of one connection: the check's connection must be back in it for the next open
		string strConn = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=sgvault;User ID=sa;Max Pool Size=1;Connect Timeout=2";
		ApplicationState.Instance["ServiceResManagerRes"] = new ServiceStrings();
		HybridDictionary settings = new HybridDictionary();
		settings["SqlCommandTimeout"] = 30;
		settings["ConnectString"] = new VaultServiceConnectString(strConn);
		ApplicationState.Instance["AppServerSettings"] = settings;
		Assert.False(new RepositoryTree().HasPermission("$"));
		using (SqlConnection conn = new SqlConnection(strConn))
			conn.Open();
	}

	sealed class ServiceStrings : ResourceManager
	{
		public override string GetString(string name) { return name == "ConnectPwd" ? "password" : null; }
	}
}
