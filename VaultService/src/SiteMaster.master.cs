/*
 * Master page for the site: on each load it hides the sidebar on the login page, swaps in the
 * standard-edition stylesheet, derives a form CSS class, and builds the help link and browser
 * title from the site map. It shows the logged-in user only on VaultPage pages. OnInit attaches
 * Page_Load and resets NavigationEnabled to true, and a failure to read the current login turns it
 * off for the rest of the request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using VaultWebLib;
using VaultServiceBase;

using System.Text.RegularExpressions;
using VaultLib;

namespace VaultService
{
    public partial class VaultSite : System.Web.UI.MasterPage
    {
        protected bool _navigationEnabled = true;
        public bool NavigationEnabled
        {
            get { return _navigationEnabled; }
            set { _navigationEnabled = value; }
        }

        public string SelectedLink
        {
            set { FortressMainTabs1.SelectedLink = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {  
			
            if(this.Page is global::VaultService.VaultWeb.Login)
            {   
                sidebarpanel.Visible = false;
            }
			
			if (Brander.IsVaultStd())
			{
				brandingSytle.Attributes["href"] = "Style/vaultstdbranding.css";
			}
			
            // Uses the page's own title, read before GetHelpLinkAndTitle replaces it: "Admin Home"
            // becomes "adminhome".
            this.Page.Form.Attributes["class"] = Regex.Replace(this.Page.Title, "[^a-zA-Z0-9]", "").ToLower();

            HyperLinkHelp.NavigateUrl = GetHelpLinkAndTitle();

            if (!(this.Page is VaultWebLib.VaultPage))
            {
                listItemLogout.Visible = false;
                LabelUsername.Visible = false;
                listItemServerHome.Visible = false;
            }
            else
            {
                try
                {
                    LabelUsername.Text = "You are logged in as: " + VaultLoginInfo.Current.LoginVaultUser.Login;
                    LabelUsername.Visible = true;
                }
                catch
                {
                    // Any exception while reading the current login disables navigation instead of
                    // failing the page.
                    _navigationEnabled = false;
                }
            }
            LinkShortcutIcon.Attributes["href"] = Brander.FavIconName;

        }
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
            _navigationEnabled = true;
            LinkShortcutIcon.Attributes["href"] = Brander.FavIconName;
        }

        protected VaultWebLib.VaultPage _VaultPage { get { return this.Page as VaultWebLib.VaultPage; } }

        /// <summary>
        /// Links to customized help page.
        /// And, secondly, sets the HTML title of the page to the menu path to that page (for bookmarking)
        /// </summary>
        public string GetHelpLinkAndTitle()
        {
            string pageTitle = string.Empty;
            string helpKey = string.Empty;
            //Walk the tree up to the root, and put the titles
            //into the page title for bookmarkability.
            if (System.Web.SiteMap.CurrentNode != null)
            {
                SiteMapNode currentNode = System.Web.SiteMap.CurrentNode;
                // The help ID comes from the node's "helphtml" attribute, or from its Description
                // when that attribute is empty.
                string sHelpID = string.IsNullOrEmpty(currentNode["helphtml"]) ? currentNode.Description : currentNode["helphtml"];

                while (currentNode != null)
                {
                    // Titles are appended from the current node up to the root. Handoff under
                    // Admin under Home gives " - Handoff - Admin - Home", trimmed to "Handoff -
                    // Admin - Home".
                    pageTitle = pageTitle + " - " + currentNode.Title;
                    currentNode = currentNode.ParentNode;
                }
                helpKey = "Admin/Help.aspx?hid=" + sHelpID;
                this.Page.Title = Brander.ProductName + " - " + pageTitle.TrimStart(new char[] { ' ', '-' });
            }
            else
            {
                //Not a sitemap page, so just redirect to the very top of the help.
				helpKey = String.Format("Admin/Help.aspx?hid={0}.html", Brander.ShortProductName);
            }
            return helpKey;
        }

        protected void ButtonLogout_Click(object sender, EventArgs e)
        {
            // The login cookie is expired with a past date before logging out.
            if (Response.Cookies["login_cookie"] != null)
                Response.Cookies["login_cookie"].Expires = DateTime.Now.AddDays(-1);

            Helpers.LogOut();
        }

        protected void WriteHTMLHeaderTags()
        {
            // Header tags are written only for VaultPage pages; other pages get nothing.
            if (this.Page is VaultPage)
            {
                ((VaultPage)this.Page).WriteHTMLHeaderTags();
            }
        }

    }
}
