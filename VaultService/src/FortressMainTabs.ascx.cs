/*
 * Draws the top navigation tabs for bug tracking, source control and admin, and controls which of
 * them can be seen. The SelectedLink setter resets the admin and source-control links, marks the
 * chosen tab "menu_on" and the others "menu_off", and points the links at paths suited to that
 * tab. Page_Load hides the whole control on pages that are not VaultPages, and hides tabs based on
 * session and product flags.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using VaultLib;

using VaultServiceBase;

namespace VaultService
{
	public partial class FortressMainTabs : System.Web.UI.UserControl
	{
        public string SelectedLink
        {
            get
            {
                // Write-only in practice: reading always returns an empty string, whatever value
                // was set.
                return "";
            }
            set
            {
                HyperLinkAdmin.NavigateUrl = "../Default.aspx";
                HyperLinkSCC.NavigateUrl = "../VaultWeb/Default.aspx";
                AppSettingsReader settings = new AppSettingsReader();
                // Any value other than the three tab names leaves all tabs marked "menu_off" and
                // the links at their relative defaults.
                if (value == "itemtracking")
                {
                    bugtracking.Attributes.Add("class", "menu_on");
                    HyperLinkAdmin.NavigateUrl = "/VaultService/Default.aspx";
                    HyperLinkSCC.NavigateUrl = "/VaultService/VaultWeb/Default.aspx";
                }
                else
                {
                    bugtracking.Attributes.Add("class", "menu_off");
                }

                if (value == "scc")
                {
                    scc.Attributes.Add("class", "menu_on");

                    // Only the scc and admin selections set the bug-tracking link, using the
                    // branded work-item directory name.
                    HyperLinkBugTracking.NavigateUrl = string.Format("/{0}/Default.aspx", Brander.VirtualWorkItemDirName);
                }
                else
                {
                    scc.Attributes.Add("class", "menu_off");

                }

                if (value == "admin")
                {
                    admin.Attributes.Add("class", "menu_on");

                    HyperLinkBugTracking.NavigateUrl = string.Format("/{0}/Default.aspx", Brander.VirtualWorkItemDirName);
                }
                else
                {
                    admin.Attributes.Add("class", "menu_off");

                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // this control should only be visible on VaultPages
            if ( (Page is VaultWebLib.VaultPage) == false)
            {
                this.Visible = false;
            }
            try
            {
                // The admin tab stays visible only when the session flag exists and is true. A
                // missing flag, a false flag, or a value that fails the Boolean cast (caught
                // below) hides it.
                if ((Session["EnableAdminTab"] == null) || (Boolean)Session["EnableAdminTab"] == false)
                {
                    admin.Visible = false;
                }
            }
            catch
            {
                admin.Visible = false;

            }

            if(Brander.IsVaultStd())
            {
                bugtracking.Visible = false;
            }


        }
	}
}
