/*
 * Signs users in to the web client, from typed credentials, from a saved login_cookie, or from the
 * Windows identity of the request. On first load it shows the product name and any message or
 * error passed in, HTML-encoded. It then tries the cookie, and shows the AD button only when
 * AutomaticallyTrustADAuth is set and the request is already authenticated. DoLoginStuff and
 * ButtonLoginUsingAD_Click call DoLogin the same way. On success with CheckBox1 ticked they write
 * encrypted credentials to login_cookie. On success they cache the admin flags in Session and
 * issue the forms-authentication ticket. Otherwise they show a licence message or the SOAP error
 * text.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultServiceAPILib; 
using VaultLib; 
using System.Configuration; 
using MantisLib; 
using VaultWebLib; 

namespace VaultService.VaultWeb
{
	public class Login : System.Web.UI.Page
	{ 
		protected System.Web.UI.WebControls.HyperLink HyperLink1;
		protected System.Web.UI.WebControls.Label LabelServer;
		protected System.Web.UI.WebControls.Label LabelMessage;
		protected VaultWebLib.CustomCaption cc1;
		protected System.Web.UI.WebControls.TextBox TextBoxLogin;
		protected System.Web.UI.WebControls.TextBox TextBoxPassword;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.WebControls.Button ButtonLogin;
		protected System.Web.UI.WebControls.Button ButtonLoginUsingAD;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				Title = Brander.ProductName + " Login";
				LabelServer.Text = Brander.ProductName;
				TextBoxLogin.Focus();
				if (Request.Params["message"] != null)
				{
					// Label renders its text as HTML, so the query value is encoded before it is
					// shown.
					LabelMessage.Text = HttpUtility.HtmlEncode(Request.Params["message"]);
				}
				else
				{
					if (Request.Params["error"] != null)
					{
						LabelMessage.Text = HttpUtility.HtmlEncode(Request.Params["error"]);
					}
				}

				// The cookie holds the login and password in encrypted form under "l" and "dp".
				// Any exception while reading or using it expires the cookie by sending it back
				// with a past date, so the browser drops it.
				HttpCookie cookie = Request.Cookies["login_cookie"];
				if (cookie != null)
				{

					string username;
					string passworddigest;
					LoginToken lt;
					try
					{
						username = cookie.Values["l"];
						passworddigest = cookie.Values["dp"];
						lt = new LoginToken(username, passworddigest);
						DoLoginStuff(username, null, lt); 
					}
					catch (Exception)
					{
						cookie.Expires = System.DateTime.Now.AddDays(-1);
						Response.Cookies.Add(cookie);
					}

				}

				NameValueCollection appSettings = ConfigurationManager.AppSettings;
				// The AD button is hidden when the setting is missing or empty. Any other value
				// allows it, but it still needs an authenticated request identity.
				if (appSettings["AutomaticallyTrustADAuth"] == null || appSettings["AutomaticallyTrustADAuth"] == "")
				{
					ButtonLoginUsingAD.Visible = false;
				}

				if (Context.User.Identity.IsAuthenticated)
				{
					// Appends the request's identity name to the button's existing text.
					ButtonLoginUsingAD.Text += Context.User.Identity.Name;
				}
				else
				{
					ButtonLoginUsingAD.Visible = false;
				}


			}

		}

		/// <summary>
		/// When lt is given, the login and password are decrypted from the token and the two string
		/// arguments are replaced.
		/// </summary>
		private void DoLoginStuff(string strLogin, string strPassword, LoginToken lt)
		{

			string MantisPassword = null;
            if (lt != null)
            {
                VaultServiceCrypt c = new VaultServiceCrypt();
                strLogin = c.Decrypt(lt.Login); 
                strPassword = c.Decrypt(lt.Password);  
            }

			// MantisPassword is passed by reference but is not read afterwards.
			int res = VaultServiceAPISystem.DoLogin(true, false, Session, Request.Url.Host, strLogin, strPassword, null, ref MantisPassword);

			// Writes the cookie only on a successful login with CheckBox1 ticked. It never
			// expires, is HttpOnly, and is marked Secure only when the request came over HTTPS.
			if (res == SoapExceptions.SOAP_error_ok && CheckBox1.Checked == true)
			{
				VaultServiceCrypt c = new VaultServiceCrypt();

				HttpCookie cookie = new HttpCookie("login_cookie");
				cookie.Expires = System.DateTime.MaxValue; 
				cookie.Values.Add("l", c.Encrypt(strLogin));
				cookie.Values.Add("dp", c.Encrypt(strPassword));
				cookie.HttpOnly = true;
				cookie.Secure = Request.IsSecureConnection;
				Response.AppendCookie(cookie);


			}



			// Both SOAP_error_ok and SOAP_error_password_no_match lead to the signed-in path.
			if (res == SoapExceptions.SOAP_error_ok || res == SoapExceptions.SOAP_error_password_no_match)
			{
				Session["globaladmin"] = VaultAdminServiceAPI.IsUserGlobalAdmin();
				Session["repadmin"] = VaultAdminServiceAPI.IsUserRepositoryAdmin();
				Session["projectadmin"] = VaultAdminServiceAPI.IsUserProjectAdmin();
				// Each IsUser* call is made again here rather than reusing the three session
				// values above.
				Session["EnableAdminTab"] = (VaultAdminServiceAPI.IsUserGlobalAdmin() || VaultAdminServiceAPI.IsUserRepositoryAdmin() || VaultAdminServiceAPI.IsUserProjectAdmin());
				// Issues a forms ticket for strLogin that does not persist (false) and redirects
				// to the return URL.
				System.Web.Security.FormsAuthentication.RedirectFromLoginPage(strLogin, false);
			}
			else
			{
				// Licence errors get their own messages and return before the generic text.
				if (res == SoapExceptions.SOAP_error_users_exceed_flex)
				{
					LabelMessage.Text = "This server has more active full user accounts than licenses. The administrator must either add more serial numbers, or make some user accounts inactive.";
					return;
				}

				if (res == SoapExceptions.SOAP_error_webusers_exceed_flex)
				{
					LabelMessage.Text = "This server has more active web-only user accounts than licenses. The administrator must either add more serial numbers, or make some user accounts inactive.";
					return;
				}

				if (res == SoapExceptions.SOAP_error_bad_license)
				{
					LabelMessage.Text = "Your license has expired. The \"admin\" user must enter a new serial number before other users can log in.";
					return;
				}

				// If the message lookup throws, the label still reads "Login Failed: " with no
				// detail.
				string loginfailedmessage = string.Empty;
				try
				{
					loginfailedmessage = SoapExceptions.GetSoapExceptionMessage(res);
				}
				catch (Exception) { }

				LabelMessage.Text = "Login Failed: " + loginfailedmessage;
			}
		}

		protected void ButtonLogin_Click(object sender, EventArgs e)
		{
			DoLoginStuff(TextBoxLogin.Text, TextBoxPassword.Text, null);

		}

		protected void ButtonLoginUsingAD_Click(object sender, EventArgs e)
		{
			string MantisPassword = null;


			string[] names = Context.User.Identity.Name.Split('\\');
			string domain = names[0];
			string username = names[1];
			string password = "";


			// Logs in with an empty password and the domain passed separately, so the same empty
			// password is what a remembered cookie stores.
			int res = VaultServiceAPISystem.DoLogin(true, false, Session, Request.Url.Host, username, password, null, ref MantisPassword, domain);

			if (res == SoapExceptions.SOAP_error_ok && CheckBox1.Checked == true)
			{
				VaultServiceCrypt c = new VaultServiceCrypt();

				HttpCookie cookie = new HttpCookie("login_cookie");
				cookie.Expires = System.DateTime.MaxValue;
				cookie.Values.Add("l", c.Encrypt(username));
				cookie.Values.Add("dp", c.Encrypt(password));
				cookie.HttpOnly = true;
				cookie.Secure = Request.IsSecureConnection;
				Response.AppendCookie(cookie);


			}



			if (res == SoapExceptions.SOAP_error_ok || res == SoapExceptions.SOAP_error_password_no_match)
			{
				Session["globaladmin"] = VaultAdminServiceAPI.IsUserGlobalAdmin();
				Session["repadmin"] = VaultAdminServiceAPI.IsUserRepositoryAdmin();
				Session["projectadmin"] = VaultAdminServiceAPI.IsUserProjectAdmin();
				Session["EnableAdminTab"] = (VaultAdminServiceAPI.IsUserGlobalAdmin() || VaultAdminServiceAPI.IsUserRepositoryAdmin() || VaultAdminServiceAPI.IsUserProjectAdmin());
				System.Web.Security.FormsAuthentication.RedirectFromLoginPage(username, false);
			}
			else
			{
				if (res == SoapExceptions.SOAP_error_users_exceed_flex)
				{
					LabelMessage.Text = "This server has more active full user accounts than licenses. The administrator must either add more serial numbers, or make some user accounts inactive.";
					return;
				}

				if (res == SoapExceptions.SOAP_error_webusers_exceed_flex)
				{
					LabelMessage.Text = "This server has more active web-only user accounts than licenses. The administrator must either add more serial numbers, or make some user accounts inactive.";
					return;
				}

				if (res == SoapExceptions.SOAP_error_bad_license)
				{
					LabelMessage.Text = "Your license has expired. The \"admin\" user must enter a new serial number before other users can log in.";
					return;
				}

				string loginfailedmessage = string.Empty;
				try
				{
					loginfailedmessage = SoapExceptions.GetSoapExceptionMessage(res);
				}
				catch (Exception) { }

				LabelMessage.Text = "Login Failed: " + loginfailedmessage;
			}
		}

	}
}
