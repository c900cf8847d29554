/*
 * Fetches the database upgrade history through the system API on the first request only and binds
 * it to the grid. Postbacks rely on the grid's view state instead of fetching again.
 */
namespace VaultService.Admin {
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Collections;

	using VaultServiceAPILib;
	using VaultServiceBase;

	public class UpgradeHistory : VaultWebLib.VaultPage {
        private ArrayList _upgradeEntries = new ArrayList();
		protected VaultWebLib.CustomCaption cc1;
		
		protected GridView GridViewUpgradeHistory;

		protected void Page_Load(object sender, EventArgs e) {
			if(!Page.IsPostBack) {
				
				VaultServiceAPISystem.GetDatabaseUpgradeHistory(ref _upgradeEntries);
				
				// A null or empty result leaves the grid unbound, so it shows no rows.
				if(_upgradeEntries != null && _upgradeEntries.Count > 0) {
					GridViewUpgradeHistory.DataSource = _upgradeEntries;
					GridViewUpgradeHistory.DataBind();
				}
			}
		}
	}
}
