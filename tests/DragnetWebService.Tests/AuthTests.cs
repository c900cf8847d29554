using System.IO;
using System.Web;
using System.Web.SessionState;
using MantisLib;
using VaultLib;
using Xunit;
using Service = DragnetWebService.DragnetWebService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Who a call is made for: the session's user, or the user of the auth ticket in the VaultAuth
/// header. There is no database here, so a ticket that has to be checked cannot be confirmed.
/// </summary>
public class AuthTests
{
	private static HttpSessionState NewRequest()
	{
		HttpContext ctx = new HttpContext(new HttpRequest("DragnetWebService.asmx", "http://localhost/VaultPro/DragnetWebService.asmx", string.Empty), new HttpResponse(TextWriter.Null));
		SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("session1", new SessionStateItemCollection(),
			new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
		HttpContext.Current = ctx;
		return ctx.Session;
	}

	private static HttpSessionState LoggedInRequest(int nUID, string strTicket)
	{
		HttpSessionState hss = NewRequest();
		hss["Login"] = "bob";
		hss["curr_uid"] = nUID;
		hss["SGM_AUTHTICKET"] = strTicket;
		return hss;
	}

	private static Service WithTicket(string strTicket)
	{
		Service svc = new Service();
		svc.VaultAuthValue = new VaultAuth();
		svc.VaultAuthValue.VaultSessionID = strTicket;
		return svc;
	}

	[Fact]
	public void CallWithoutLogin_IsRefused()
	{
		NewRequest();
		Service svc = new Service();

		MantisProject[] projects;
		Assert.Equal(Service.NotLoggedIn, svc.ListProjects(out projects));
		Assert.Null(projects);
		Assert.False(svc.CheckLoggedIn());
	}

	[Fact]
	public void SessionUserCounts_OnlyForItsOwnTicket()
	{
		HttpSessionState hss = LoggedInRequest(7, "ticket-1");

		Assert.Equal(7, WithTicket("ticket-1").GetLoggedInUserID());
		// another ticket is checked against the database; unconfirmed, it is refused and the
		// session keeps its user
		Assert.Equal(-1, WithTicket("ticket-2").GetLoggedInUserID());
		Assert.Equal(7, (int)hss["curr_uid"]);
	}

	[Fact]
	public void ItemWithoutID_IsRejectedBeforeTheDatabase()
	{
		LoggedInRequest(7, "ticket-1");
		Service svc = WithTicket("ticket-1");

		Assert.Equal(EnumFuncRetVal.INVALIDPARAM, svc.ModifyItem(new MantisItem()));
		Assert.Null(svc.AddCheckinComments(new MantisItem[] { new MantisItem() }, null));
	}
}
