/*
 * Prepares the page showing recent check-ins for one repository. It clears and unbuffers the
 * response, reads the repository ID and a day count from the query string, and sets the title from
 * the repository name kept by the shared tree manager.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using VaultServiceBase;

namespace VaultService.VaultWeb
{
	/// <summary>
	/// Recent Checkins Class
	/// </summary>
	public class RecentCheckins : VaultWebLib.VaultPage
	{
        private void Page_Load(object sender, System.EventArgs e)
		{
			this.Response.Clear();
			this.Response.BufferOutput = false;

			int repID = int.Parse(this.Request.QueryString["repid"]);

			// How many days?
			int days = 1;
			// A missing or non-numeric "days" value keeps the default of 1, and values below 1 are
			// raised to 1. For example, "days=0" gives 1 and "days=7" gives 7.
			try { days = int.Parse(this.Request.QueryString["days"]); } catch { }
			if (days < 1)
				days = 1;

			//Get repository name.
			VaultServiceAPILib.VaultTreeManager _vaultTreeManager = (VaultServiceAPILib.VaultTreeManager)ApplicationState.Instance["TreeManager"];
			
            VaultRepository rep = null;
            _vaultTreeManager.GetCurrentTree(repID, out rep);

            Page.Title = string.Format("{0}: checkins in the last {1} days", rep.RepName, days);
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			// The Load handler is wired before base.OnInit, so Page_Load runs during this request.
			InitializeComponent();
            base.OnInit(e);
		}
		
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
    }
}
