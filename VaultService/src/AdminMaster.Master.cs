/*
 * Admin master page that sits inside the VaultSite master: it puts feedback messages raised by a
 * VaultPage into a styled panel, shows the page title in a heading, and shows or hides the admin
 * tree column. OnInit subscribes to the page's feedback event and fills the heading from
 * Page.Title. Page_Load marks the outer master's selected link and hides the tree on the Error
 * page. OnPreRender reads the outer master's NavigationEnabled flag last, so a change made in any
 * event handler still decides the tree column and the content column's CSS class.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultWebLib;
using VaultLib;
using VaultServiceSQL;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultService
{
    public class AdminMaster : System.Web.UI.MasterPage
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdminTree;

        protected VaultWebLib.AdminTree AdminTree0;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdminContent;

        protected System.Web.UI.WebControls.Label LabelPageTitle;

        protected System.Web.UI.UpdatePanel UpdatePanel1;

        protected System.Web.UI.WebControls.Panel PanelFeedback;

        protected System.Web.UI.WebControls.Label feedbackmessage;

        protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolderOnAdminMaster;

        protected System.Web.UI.HtmlControls.HtmlGenericControl h1Title;

        /// <summary>
        /// Write-only: it replaces whatever OnInit copied from Page.Title and forces the heading
        /// visible even when OnInit hid it.
        /// </summary>
        public string InnerPageTitle { set { LabelPageTitle.Text = value; h1Title.Visible = true; } }

        /// <summary>
        /// The navigation tree, built before the page's events: a page changing what it shows sets its node too.
        /// </summary>
        public VaultWebLib.AdminTree Tree { get { return AdminTree0; } }

        /// <summary>
        /// Casting Master to VaultSite throws an InvalidCastException unless this master is nested
        /// in a VaultSite master; NavigationEnabled and OnPreRender make the same cast.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
             ((VaultSite)Master).SelectedLink = "admin";

            // If we're on the error page (which uses the same master page in a clever fashion), make
            // absolutely sure the admin tree is disabled.
            if (this.Page is global::VaultService.Error)
            {
                this.AdminTree0.Visible = false;
            }

         }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Only VaultPage pages raise feedback. Subscribing during OnInit means messages raised
            // at any later stage of the page lifecycle reach the panel.
            if (Page is VaultWebLib.VaultPage)
                ((VaultWebLib.VaultPage)Page).NotifyShowFeedbackMessage += new VaultWebLib.VaultPage.OnShowFeedbackMessage(
                    AdminMaster_NotifyShowFeedbackMessage);

            // The heading is shown when the page has a title and hidden when it has none;
            // InnerPageTitle can show it again later.
            if (string.IsNullOrEmpty(Page.Title))
            {
                h1Title.Visible = false;
            }
            else
            {
                LabelPageTitle.Text = Page.Title;
                h1Title.Visible = true;
            }
        }

        void AdminMaster_NotifyShowFeedbackMessage(string message, VaultWebLib.FeedbackMessageType type)
        {
            WriteFeedbackMessage(message, type);
        }
        /// <summary>
        /// Write-only pass-through to the outer master; it takes effect when OnPreRender reads the
        /// flag back, so it can be set in Load or in an event handler.
        /// </summary>
        public bool NavigationEnabled
        {
            set
            {
                ((VaultSite)Master).NavigationEnabled = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // With navigation off, the tree div is hidden and the content div gets class
            // "content". With it on, the tree is shown and the content div gets "admincontent".
            if (!((VaultSite)Master).NavigationEnabled)
            {
                this.divAdminTree.Visible = false;
                divAdminContent.Attributes["class"] = "content";
            }
            else
            {
                this.divAdminTree.Visible = true;
                divAdminContent.Attributes["class"] = "admincontent";
            }
        }
        /// <summary>
        /// ERROR and SUCCESS get their own CSS classes; WARNING and any other value fall through to
        /// "warningmessage".
        /// </summary>
        public string GetFeedBackClass(VaultWebLib.FeedbackMessageType type)
        {
            switch (type)
            {
                case VaultWebLib.FeedbackMessageType.ERROR:
                    return "errormessage";

                case VaultWebLib.FeedbackMessageType.SUCCESS:
                    return "successmessage";

                default:
                    return "warningmessage";
            }
        }
        protected void WriteFeedbackMessage(string message, VaultWebLib.FeedbackMessageType type)
        {
            if (Page is VaultWebLib.VaultPage)
            {
                // An empty message hides the panel instead of showing an empty box. A null message
                // is not equal to string.Empty, so it takes the else branch.
                if (message == string.Empty)
                {
                    this.PanelFeedback.Visible = false;
                }
                else
                {
                    PanelFeedback.CssClass = GetFeedBackClass(type);
                    this.feedbackmessage.Text = message;
                    this.PanelFeedback.Visible = true;
                }
            }
        }
    }
}
