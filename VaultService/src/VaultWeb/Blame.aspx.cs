/*
 * Handles a blame request. It reads the repository ID, path, version and included-versions count
 * from the query string, and gets the session's user ID. It then resets the response to unbuffered
 * HTML and sets the page title. Page_Load is wired to the Load event in InitializeComponent, which
 * runs during OnInit.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VaultLib;
using VaultServiceAPILib;

namespace VaultService.VaultWeb
{
    public class Blame : VaultWebLib.VaultPage
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            Response.Clear();
            // With buffering off, anything written later goes to the client as it is written
            // rather than being held until the page ends.
            Response.BufferOutput = false;

            // Int32.Parse throws when a parameter is missing or not numeric, so a malformed URL
            // fails here, before the content type is set.
            int RepositoryID = Int32.Parse(Request.QueryString["repid"]);
            string FilePath = Request.QueryString["path"];
            int version = Int32.Parse(Request.QueryString["version"]);
            int includedVersions = Int32.Parse(Request.QueryString["includedversions"]);

            int UserID = VaultServiceAPISystem.GetSessionUserID();

            Response.Clear();
            Response.ContentType = "text/html";

            string caption = "Blame";
            Page.Title = caption;
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so Page_Load is attached before the page
        /// moves on to its Load stage.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
