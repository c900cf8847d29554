/*
 * A drop-down of the repositories the session user can see. It keeps the chosen repository ID in
 * the session under RepID and posts back on change. A "(None)" item with value -1 is shown
 * whenever the wanted ID is not in the list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using VaultServiceAPILib;
using VaultServiceBase;
using System.ComponentModel;

namespace VaultWebLib {
	[DefaultProperty("Text"), ToolboxData("<{0}:RepositoryDropdown runat=server></{0}:RepositoryDropdown>")]
	public class RepositoryDropdown : DropDownList {
		[Bindable(true), Localizable(true), Category("Appearance"), DefaultValue("")]
		public VaultRepositoryInfoColl Repositories {
			get {
				return (VaultRepositoryInfoColl)ViewState["Repositories"];
			}
			set {
				ViewState["Repositories"] = value;
			}
		}

		public override string SelectedValue {
			get {
				return base.SelectedValue;
			}
			set {
				// Selecting a listed ID drops the -1 placeholder. An unlisted ID, such as a
				// session RepID the user can no longer see, adds the placeholder if it is missing
				// and selects it.
				if (Items.FindByValue(value) != null) {
					base.SelectedValue = value;
					if(base.SelectedValue != "-1") {
						ListItem none = Items.FindByValue("-1");
						if (none != null) {
							Items.Remove(none);
						}
					}
				} else {
					ListItem none = Items.FindByValue("-1");
					if(none == null) {
						none = new ListItem("(None)", "-1");
						Items.Add(none);
					}
					none.Selected = true;
				}
			}
		}

		#region Control Overrides
		protected override void OnInit(EventArgs e) {
			base.OnInit(e); 
			DataTextField = "RepName";
			DataValueField = "RepID";
			AutoPostBack = true;

			if(this.Page.User.Identity.IsAuthenticated && HttpContext.Current.Session != null) {

				int uid = VaultServiceAPISystem.GetSessionUserID();

				VaultRepositoryInfoColl repColl = null;
				int result = VaultServiceAPI.GetRepositories(uid, ref repColl);
				if (result == 0 && repColl != null) {
					Repositories = repColl;

					DataSource = Repositories;
					DataBind();
				}

				// Adding the placeholder first makes the -1 lookup in SelectedValue succeed, and
				// the placeholder stays because its own value is -1.
				if(Page.Session["RepID"] == null) {
					Items.Add(new ListItem("(None)", "-1"));
					SelectedValue = "-1";
				} else {
					SelectedValue = Page.Session["RepID"].ToString();
				}
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e) {
			base.OnSelectedIndexChanged(e);
			// The session is updated before listeners run, so handlers already see the new RepID;
			// choosing (None) stores -1.
			Page.Session["RepID"] = int.Parse(this.SelectedValue);
			if (NotifySelectedRepositoryChanged != null) {
				this.NotifySelectedRepositoryChanged(this, e);
			}
		}

		public event EventHandler NotifySelectedRepositoryChanged;
		#endregion
	}
}
