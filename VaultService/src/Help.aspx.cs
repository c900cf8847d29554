using System;
using VaultLib;

namespace VaultService {
	public partial class Help : System.Web.UI.Page {
		private void Page_Load(object sender, EventArgs e) {
			string hid = Request.QueryString["hid"];
			// An empty or missing "hid" keeps the empty default, so the help file opens with an
			// empty turl.
			if(null != hid && hid != String.Empty) {
				_strHelpPage = hid;
			}
			string turl = String.Format("help/{0}?turl={1}", Brander.HtmlHelpFilename, _strHelpPage);
			Response.Redirect(turl);
		}

		protected override void OnInit(EventArgs e) {
			// Handlers are attached here by hand before base.OnInit, so Page_Load runs through
			// this wiring.
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {
			this.Load += new EventHandler(this.Page_Load);
			this.PreRender += new System.EventHandler(this.Help_PreRender);
		}

		private void Help_PreRender(object sender, System.EventArgs e) {
		}

		private string _strHelpPage = String.Empty;
	}
}
