namespace VaultService.UserControls {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The "up one folder" link of VaultWeb's folder page: it shows folder PathToView of repository
	/// RepositoryID.
	/// </summary>
	public partial class UpGoButton : UserControl {
		protected HyperLink HyperLinkUp;

		/// <summary>The folder the link shows.</summary>
		public string PathToView {
			get { return (string)ViewState["PathToView"]; }
			set { ViewState["PathToView"] = value; }
		}

		/// <summary>The repository of that folder.</summary>
		public int RepositoryID {
			get { object o = ViewState["RepositoryID"]; return (o == null) ? 0 : (int)o; }
			set { ViewState["RepositoryID"] = value; }
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			HyperLinkUp.NavigateUrl = String.Format("~/VaultWeb/ShowFolder.aspx?repid={0}&path={1}", RepositoryID, HttpUtility.UrlEncode(PathToView ?? "$"));
		}
	}
}
