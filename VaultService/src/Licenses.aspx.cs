/*
 * Runs a global-admin page that shows license totals and active user counts and adds or deletes
 * serial numbers. A "delete" request parameter switches the page to a confirmation view, and the
 * delete button removes that same serial number. Adding a serial compares the license total before
 * and after; going from zero to some licenses redirects with prompt=yes, which opens a modal popup
 * on the next first load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService {
	public class Licenses : VaultPage {
		protected LinkButton LinkButtonHidden;
		protected LinkButton LinkButtonHidden2;
		protected Panel Panel1;
		protected Button Button3;
		protected Button Button4;
		protected AjaxControlToolkit.ModalPopupExtender ModalPopupExtender2;
		protected MultiView MultiViewLicenses;
		protected View ViewLicenses;
		protected Label LabelTotalLicenses;
		protected HtmlGenericControl spanTotalWebLicenses;
		protected Label LabelTotalWebLicenses;
		protected Label LabelNumActiveUsers;
		protected HtmlGenericControl spanNumWebUsers;
		protected Label LabelNumWebUsers;
		protected HyperLink faqLink;
		protected CustomCaption cc1;
		protected TextBox TextBoxSerialNumber;
		protected Button ButtonAdd;
		protected CustomCaption cc2;
		protected GridView GridViewLicenses;
		protected View ViewConfirmDelete;
		protected Button ButtonDelete;
		protected Button ButtonCancel;
		protected ObjectDataSource ObjectDataSourceLicenses;

		protected void Page_Load(object sender, EventArgs e) {
			Helpers.RequireGlobalAdmin();

            faqLink.NavigateUrl = GetLicensingURL();

			// Request.Params covers the query string and form fields; ButtonDelete_Click reads
			// this same "delete" value again.
			if(Request.Params["delete"] != null) {
				Title = "Delete Serial Number?";
				MultiViewLicenses.ActiveViewIndex = 1;
			}
			// It opens only on a non-postback load, so later postbacks on the page do not reopen
			// it.
			if(!Page.IsPostBack && Request.QueryString["prompt"] != null) {
				ModalPopupExtender2.Show();
			}

			// Outside the Pro brand, the web license and web user counts are hidden, along with
			// the grid column at index 2.
			if(!VaultLib.Brander.IsVaultPro()) {
				spanTotalWebLicenses.Visible = false;
				spanNumWebUsers.Visible = false;

				GridViewLicenses.Columns[2].Visible = false;
			}

			// Each count has its own try, so a failure shows "???" on that label alone while the
			// other counts still display.
			try {
				LabelTotalLicenses.Text = Helpers.TotalLicenses(false).ToString();
			} catch {
				LabelTotalLicenses.Text = "???"; 
			}
			try {
				LabelTotalWebLicenses.Text = Helpers.TotalLicenses(true).ToString();
			} catch {
				LabelTotalWebLicenses.Text = "???"; 
			}
			try {
				LabelNumActiveUsers.Text = Helpers.NumActiveUsers(false).ToString();
			} catch {
				LabelNumActiveUsers.Text = "???"; 
			}
			try {
				LabelNumWebUsers.Text = Helpers.NumActiveUsers(true).ToString();
			} catch {
				LabelNumWebUsers.Text = "???"; 
			}
		}

		protected void ButtonAdd_Click(object sender, EventArgs e) {
			// Totals are summed over both license kinds before and after the add. Example: 0
			// before and 5 after redirects with "?prompt=yes", while 5 before and 10 after
			// redirects plainly.
			int num = Helpers.TotalLicenses(false) + Helpers.TotalLicenses(true);
			int result = VaultAdminServiceAPI.AddSerialNum(TextBoxSerialNumber.Text);
			int num2 = Helpers.TotalLicenses(false) + Helpers.TotalLicenses(true);
			if(result == 0) {
				Response.Redirect("Licenses.aspx" + ((num == 0 && num2 > 0) ? "?prompt=yes" : ""));
			} else {
				this.ShowErrorMessage("An error occured adding the serial number: " + Helpers.ErrorMessage(result));
			}
		}

		protected void Button3_Click(object sender, EventArgs e) {
			Response.Redirect("Admin/HandoffSources.aspx");
		}

		public string GetLicensingURL() {
            // The FAQ link is the brand's product URL with "/licensingfaq.html" appended.
            return String.Format("{0}/licensingfaq.html", VaultLib.Brander.ProductURL);
        }

		protected void ButtonDelete_Click(object sender, EventArgs e) {
			int result = VaultAdminServiceAPI.DeleteSerialNum(Request.Params["delete"]);
			if(result == 0) {
				Response.Redirect("Licenses.aspx");
			} else {
				// On failure the list view comes back so the error is shown with the licenses
				// instead of the confirmation view.
				MultiViewLicenses.ActiveViewIndex = 0;
				this.ShowErrorMessage("An error occured deleting the serial number: " + Helpers.ErrorMessage(result));
			}
		}

		protected void ButtonCancel_Click(object sender, EventArgs e) {
			Response.Redirect("Licenses.aspx");
		}
	}
}
