using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultService.VaultWeb
{
    public partial class ShowFolder : VaultWebLib.VaultPage
    {
        protected ShowFolderGrid ShowFolderGrid1;

        private StringBuilder sb = new StringBuilder();

        private VaultRepository currentRep = null;

        private void ShowGrid_Load(object sender, System.EventArgs e) // joined into the Load event by ShowFolder.Commands.cs
        {
            Page.Title = "Browse Repository Folder";
            int repid = ((VaultWebMaster)Page.Master).RepID;
            currentRep = ((VaultWebMaster)Page.Master).CurrentRepository;
            if (repid > 0)
            {
                if (((VaultWebMaster)Page.Master).SelectedRepPath != null &&
                    ((VaultWebMaster)Page.Master).SelectedRepPath.Length > 0)
                {
                    ShowFolderGrid1.DisplayGrid(repid, ((VaultWebMaster)Page.Master).SelectedRepPath, currentRep);
                }
                else
                {
                    ShowFolderGrid1.DisplayGrid(repid, "$", currentRep);  // "$" is the root of a repository
                }


                ((VaultWebMaster)Page.Master).WebRepository1.NotifySelectionChanged += new EventHandler(WebRepository1_NotifySelectionChanged);
            }
        }

        private void WebRepository1_NotifySelectionChanged(object sender, System.EventArgs e)
        {
            string path = ((VaultWebLib.RepositoryTree)sender).SelectedPath;
            ShowFolderGrid1.DisplayGrid(((VaultWebMaster)Page.Master).RepID, path, currentRep);
        }

#if SHOWFOLDER_DESIGNER_REPEAT // OnInit and InitializeComponent are built from ShowFolder.Commands.cs
        #region Web Form Designer generated code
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
#endif
    }
}
