using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VaultWebLib;
using VaultLib;

namespace VaultService.VaultWeb
{
    public partial class VaultDiff : VaultPage
    {
        /// <summary>
        /// Page_Load is wired by hand in InitializeComponent, not by AutoEventWireup.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            this.Title = "Show Differences";
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so the Load handler is attached before the
        /// page lifecycle starts.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
