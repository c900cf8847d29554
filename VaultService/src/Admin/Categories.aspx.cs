/*
 * Lists a project's categories and lets a project administrator delete them. Page_Load calls
 * Helpers.RequireProjectAdmin and points the add link at Category.aspx with the current PID. On
 * the first request only, it enables that link and shows the grid's last column for project
 * admins. The delete button carries the category ID in CommandArgument; its handler deletes the
 * category through RemoteDragnetService, then re-selects the data source and rebinds the grid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using System.Threading;

using Vault = VaultLib;
using VaultServiceAPILib;
using VaultServiceSQL;
using VaultWebLib;
using MantisLib;

namespace VaultService.Admin
{
    public partial class Categories : VaultWebLib.VaultPage
    {
        #region Properties
        protected int ProjectID
        {
            // The stored object is cast straight to int with no default, so the key must be set
            // before this is read.
            get { return (int)PageState["ProjectID"]; }
            set { PageState["ProjectID"] = value; }
        }

        protected int DeletionID
        {
            get { return (int)PageState["DeletionID"]; }
            set { PageState["DeletionID"] = value; }
        }

        protected string DeletionName
        {
            get { return (string)PageState["DeletionName"]; }
            set { PageState["DeletionName"] = value; }
        }
        #endregion //Properties

        #region Callbacks
        protected void Page_Load( object sender, EventArgs e )
        {
            Helpers.RequireProjectAdmin();
            this.HyperLinkAdd.NavigateUrl = "Category.aspx?pid=" + this.PID;

            // Runs only on the first request; postbacks keep the link and column state set here.
            if (Page.IsPostBack == false)
            {
                if ( VaultAdminServiceAPI.IsUserProjectAdmin() )
                {
                    this.HyperLinkAdd.Enabled = true;
                    this.GridViewCategories.Columns[this.GridViewCategories.Columns.Count - 1].Visible = true;
                }
            }
        }

        public override void WriteHTMLHeaderTags()
        {
        }

        protected void ButtonDelete_OK_Click( object sender, EventArgs e )
        {
            // The category ID comes from the button's CommandArgument; int.Parse throws if it is
            // not a whole number.
            Button button = (Button)sender;

            int categoryId = int.Parse( button.CommandArgument );

            button.Visible = false;

            RemoteDragnetService sDragnet = new RemoteDragnetService();
            sDragnet.DeleteCategory( PID, categoryId );

            // Re-selecting and then rebinding makes the grid reload its rows, so the deleted
            // category drops out of the list.
            this.ObjectDataSourceCategories.Select();

            this.GridViewCategories.DataBind();
        }
        #endregion //Callbacks

        #region Helper functions
        public string GetCategoryName( int pid, int cid )
        {
            RemoteDragnetService sDragnet = new RemoteDragnetService();

            MantisCategory[] categories = null;
            // A nonzero return code means the fetch failed. Example: pid 4, cid 9 and a list
            // holding IDs 3 and 9 return the label of 9; an empty list, or one without 9, ends at
            // the final throw.
            int rc = sDragnet.ListCategories( pid, out categories );
            if ( rc != 0 )
            {
                throw new Exception( string.Format( @"Could not fetch categories for project ID='{0}'.", pid ) );
            }
            else
            {
                foreach ( MantisCategory category in categories )
                {
                    if ( category.ID == cid )
                    {
                        return category.Label;
                    }
                }
            }
            throw new Exception( string.Format( @"Category ID='{1}' in Project ID='{0}' not found.", pid, cid ) );
        }
        #endregion // Helper functions

        #region Thread Handlers
        private static object DeleteCategory( object param )
        {
            RemoteDragnetService_DeleteCategoryViaWorker p =
                (RemoteDragnetService_DeleteCategoryViaWorker)param;

            return p.DeleteCategory();
        }
        #endregion

        /// <summary>
        /// Gives each row's delete confirmation popup a unique behavior ID.
        /// </summary>
        protected void GridViewCategories_RowCreated( object sender, GridViewRowEventArgs e )
    {
        // DataItem is only set while rows are being data-bound, so rows rebuilt on postback are
        // skipped here.
        if ( e.Row.RowType == DataControlRowType.DataRow &&
             e.Row.DataItem != null )
        {
            Panel confirmDeletePanel = ( Panel )e.Row.FindControl( "PanelConfirmDelete" );
            AjaxControlToolkit.ModalPopupExtender popupExtender = 
                e.Row.FindControl( "LinkButtonDelete_ModalPopupExtender" ) as AjaxControlToolkit.ModalPopupExtender;
            // ClientID and the category ID are joined as text, so ClientID "Cat" and ID 12 give
            // "pceCat12" and each row gets a different ID.
            string behaviorId = "pce" + ( this.ClientID + ( ( CategoryData )e.Row.DataItem ).ID );
            popupExtender.BehaviorID = behaviorId;
        }
    }
    }
}
