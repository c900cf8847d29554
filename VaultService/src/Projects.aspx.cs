/*
 * Shows the project list in a grid and handles project deletion. On the first request OnInit shows
 * administrators the add link and the last grid column. For other users it loads their projects
 * and redirects straight to the project when there is exactly one. A row's delete link records the
 * project's ID and name in page state, each row's modal popup gets its own behavior ID, and the OK
 * button deletes the project named in its CommandArgument and then rebinds the grid. Page_Load
 * also registers script that shows and hides the element with ID updateProgressDiv.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VaultLib;
using MantisLib;
using VaultServiceAPILib;
using VaultWebLib;
using AjaxControlToolkit;

namespace VaultService
{
    public partial class Projects : VaultPage
    {
        /// <summary>
        /// Reading this before anything has set it fails, because unboxing a null object to int
        /// throws.
        /// </summary>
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

        protected void Page_Load(object sender, EventArgs e)
        {
            // $get is the ASP.NET AJAX lookup by element ID, so these functions expect an element
            // named updateProgressDiv to exist on the page.
            string strVars =
                       @"
<script type='text/javascript' language='javascript'>
    function hideBox(comp1)
     {
        
        var p = $get(comp1);
      
        p.style.display = 'none';

     }
    function onUpdating(){
        // get the update progress div
        var updateProgressDiv = $get('updateProgressDiv'); 

        
        // make it visible        
        updateProgressDiv.style.display = '';	    
        
           
    }

    function onUpdated() {
        // get the update progress div
        var updateProgressDiv = $get('updateProgressDiv'); 
        // make it invisible
        updateProgressDiv.style.display = 'none';
    }
</script>";

            // Registering the same type and key twice adds the script only once, so this call on
            // every postback does not duplicate it.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "GridViewLoading", strVars);

            if (IsPostBack)
            {
                ArrayList a = (ArrayList)ViewState["projectcoll"];
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            MantisProjectColl nPDList = null;
            // Runs only on the first request; on postbacks the column, link and redirect settings
            // are left unchanged.
            if (!IsPostBack)
            {
                if (Helpers.IsGlobalAdmin(Session))
                {
                    // admins can see all the projects
                    HyperLinkAdd.Enabled = true;
                    // The last column is made visible for administrators, and the return that
                    // follows skips storing any project list in ViewState.
                    GridViewProjects.Columns[GridViewProjects.Columns.Count-1].Visible = true;
                    return;
                }
                else
                {
                    // if they only have one project, redirect them to it
                    int rv = VaultAdminServiceAPI.GetUserProjects(LoggedInUserID, true, out nPDList);
                    // Redirects only when the call succeeded and returned exactly one project.
                    // With zero or several projects, or a failed call, the list (which may be
                    // null) is saved to ViewState.
                    if (rv == 0 && nPDList != null && nPDList.Count == 1)
                    {
                        // With a project ID of 7 this goes to Project.aspx?pid=7; passing true
                        // ends the current response.
                        Response.Redirect("Project.aspx?pid=" + ((ItemFieldBase)nPDList[0]).ID, true);
                    }
                }

                ViewState["projectcoll"] = nPDList;
            }
        }

        /// <summary>
        /// Overrides the base method so that no header tags are written for this page.
        /// </summary>
        public override void WriteHTMLHeaderTags()
        {
            return;
        }


        protected void GridViewProjects_RowCreated(object sender, GridViewRowEventArgs e)
        {

            // DataItem is set only while rows are being data-bound, so rows recreated from view
            // state on a postback skip this setup.
            if (e.Row.RowType == DataControlRowType.DataRow && e.Row.DataItem != null)
            {
                e.Row.FindControl("PanelConfirmDelete");
                ModalPopupExtender mpe = e.Row.FindControl("ModalPopupExtenderDelete") as ModalPopupExtender;

                // unique behavior ID
                mpe.BehaviorID = "pce" + this.ClientID + ((ProjectData)(e.Row.DataItem)).ID;
                Label LabelAppName = (Label)e.Row.FindControl("LabelAppName");
                LabelAppName.Text = VaultLib.Brander.ProductName;
            }
        }

        protected void ButtonOK_Click(object sender, EventArgs e)
        {
            Button cmd = (Button)sender;
            // The button's CommandArgument holds the project ID; a non-numeric value makes
            // Int32.Parse throw.
            int nProject = Int32.Parse(cmd.CommandArgument);
            cmd.Visible = false;

            RemoteDragnetService_DeleteProjectViaWorker task = new RemoteDragnetService_DeleteProjectViaWorker(nProject);
            task.DeleteProject(nProject);
            // Selects the data again and rebinds so that the grid no longer shows the deleted
            // project.
            ObjectDataSourceProjects.Select();
            GridViewProjects.DataBind();
        }

        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            ((AdminMaster)Master).NavigationEnabled = true;
            // Cancelling restores the navigation and resets the page title.
            Title = "Projects";
        }

        protected void ButtonReturn_Click(object sender, EventArgs e)
        {
            // Clears the message and re-enables navigation, undoing what FinishWithMessage set.
            PageState["FinishedMessage"] = null;
            GridViewProjects.DataBind();
            ((AdminMaster)Master).NavigationEnabled = true;
        }

        private void FinishWithMessage(string s)
        {
            // Keeps the message in page state and disables navigation until ButtonReturn_Click
            // re-enables it.
            PageState["FinishedMessage"] = s;
            ((AdminMaster)Master).NavigationEnabled = false;
        }

        public string GetProjectName(int nPID)
        {
            string sProject = Helpers.ProjectName(nPID);
            // An empty name is treated as a missing project and raises an exception naming the ID.
            if (sProject.Length == 0)
                throw new Exception(string.Format("Project ID='{0}' does not have a name; does it exist?", nPID));
            return sProject;
        }

        private static object DeleteProject(object param)
        {
            // Takes an object parameter so it fits a delegate of that shape; any argument of
            // another type throws InvalidCastException.
            RemoteDragnetService_DeleteProjectViaWorker crp = (RemoteDragnetService_DeleteProjectViaWorker)param;
            return crp.DeleteProject();
        }


        protected void LinkButtonDelete_Command(object sender, CommandEventArgs e)
        {
            // The link's CommandArgument carries the project ID as text and its CommandName
            // carries the project name. A null argument makes Int32.Parse throw.
            DeletionID = Int32.Parse(e.CommandArgument as string);
            DeletionName = e.CommandName;
        }
    }
}
