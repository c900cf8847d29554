using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VaultWebLib;
using Xunit;

/// <summary>
/// Rules the admin pages rest on: the project named in the query string, and the grid whose
/// header and footer (the "add" row) show while it has no rows.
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
}
