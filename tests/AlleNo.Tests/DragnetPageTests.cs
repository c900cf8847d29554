using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using AlleNo;
using Xunit;

namespace AlleNo.Tests
{
	/// <summary>
	/// DragnetPage: the work-item user that a signed-in request is mapped to.
	/// </summary>
	public class DragnetPageTests
	{
		[Fact]
		public void ASignedInUserWhomTheUserListDoesNotGiveStillGetsThePage()
		{
			DragnetPage page = new DragnetPage();
			HttpContext ctx = new HttpContext(new HttpRequest("", "http://h/VaultPro/Default.aspx", ""), new HttpResponse(new StringWriter()));
			ctx.User = new GenericPrincipal(new GenericIdentity("ann"), new string[0]);
			SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			HttpContext.Current = ctx;
			try
			{
				// no work-item database is configured here, so the user list can't be read
				typeof(DragnetPage).GetMethod("OnPreInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { EventArgs.Empty });

				Assert.Null(ctx.Session["curr_uid"]);
				Assert.Null(ctx.Session["EnableAdminTab"]);
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}
}
