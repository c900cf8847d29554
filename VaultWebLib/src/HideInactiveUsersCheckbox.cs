/*
 * A checkbox whose checked state follows the user across pages through the session and starts out
 * checked. The first load copies the session value in, postbacks keep the posted value, and unload
 * writes Checked back, so the latest state is saved on each request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VaultWebLib {
	[ToolboxData("<{0}:HideInactiveUsersCheckbox runat=\"server\" />")]
	public class HideInactiveUsersCheckbox : CheckBox {
		public override string Text {
			get {
				return "Hide inactive users";
			}
		}

		public override bool AutoPostBack {
			get {
				return true;
			}
		}

		public override bool EnableViewState {
			get {
				return true;
			}
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			CssClass = "checkbox";
			if(!Page.IsPostBack) {
				Checked = _Checked;
			}
		}

		protected override void OnUnload(EventArgs e) {
			_Checked = Checked;
		}

		private bool _Checked {
			get {
				if(Page.Session["HideInactiveUsersCheckbox"] == null) {
					return true;
				}
				return (bool)Page.Session["HideInactiveUsersCheckbox"];
			}
			set {
				Page.Session["HideInactiveUsersCheckbox"] = value;
			}
		}
	}
}
