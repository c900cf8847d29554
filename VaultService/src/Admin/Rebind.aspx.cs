/*
 * Runs a four-step admin wizard that picks a repository folder, shows a server URL, lists solution
 * and project files found under that folder, and commits rebinding changes for the rows the user
 * ticks. Each step is a panel that is hidden through its CSS display style when its button is
 * clicked. No step advances until the repository control reports a selected path. The chosen
 * folder is kept in session state so it survives postbacks. The third step formats the explanation
 * and binds the grid, and the last step reads each checked row's hidden fields to build and commit
 * check-in requests.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using VaultServiceAPILib;
using VaultServiceSQL;
using VaultServiceBase;
using VaultWebLib;
using VaultLib;

namespace VaultService.Admin
{
    public partial class Rebind : VaultPage
    {
        /// <summary>
        /// Format template filled by ReloadSolutions: {0} takes the selected folder, {1} the
        /// file-type label text and {2} an HTML line break, so each "{2}{2}" ends a paragraph with
        /// a blank line.
        /// </summary>
        private static string explanation =
            "Below is a list of the files under {0} with file extensions {1}." +
            "{2}{2}Please review the list of solutions and projects. " +
            "You will see \"Failed to Bind\" errors when a solution contains " +
            "unsupported project types. Those solutions and projects should not be " +
            "re-bound with this tool." +
            "{2}{2}Instead, manually unbind and rebind those items from within Visual Studio." +
            " Otherwise, only the supported " +
            "projects in your solution will be re-bound, the solution will have mixed bindings, and fail to open " +
            "from within Visual Studio.";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Client helpers that show or hide an element by its id through $get; they are
            // registered on every request, not only the first, so the functions still exist after
            // each postback.
            string c = @"
<script type='text/javascript' language='javascript'>
    function hideBox(comp1)
     {
        
        var p = $get(comp1);
      
        p.style.display = 'none';

     }
    function onUpdating(nameofprogdiv){
        // get the update progress div
        var updateProgressDiv = $get(nameofprogdiv); 

        
        // make it visible        
        updateProgressDiv.style.display = '';	    
        
           
    }

    function onUpdated(nameofprogdiv) {
        // get the update progress div
        var updateProgressDiv = $get(nameofprogdiv); 
        // make it invisible
        updateProgressDiv.style.display = 'none';


    }
</script>";
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Updating", c);
            
            // Title and server URL are filled only on the first request; on postbacks the text box
            // keeps its posted value.
            if (!this.IsPostBack)
            {
                this.Page.Title = "Rebind Projects and Solution";
                AdminMaster admin = this.Page.Master as AdminMaster;
                admin.InnerPageTitle = Title;
                {
                    VaultServerEmailOptions options = null;
                    int status = VaultAdminServiceAPI.GetServerEmailOptions(out options);

                    // The email options' server URL is used only when the call returns status 0
                    // and gives a non-empty URL; any failure or empty value falls back to the
                    // helper's URL, and either way "VaultService" is appended.
                    if( status == 0 && options != null && options.ServerURL != string.Empty)
                    {
                        this.TextBoxServerURL.Text = Emailer.CleanURL(options.ServerURL) + "VaultService";
                    }
                    else
                    {
                        this.TextBoxServerURL.Text = Helpers.ServerUrl() + "VaultService";
                    }
                }
            }

            // An empty repository control leaves the session value alone, so the previously chosen
            // folder stays in use.
            if (this.WebRepository1.SelectedPath != null && this.WebRepository1.SelectedPath != String.Empty)
            {
                //Only change it if we typed something. We may have a directory on the server without a repo mapping.
                this.Selection = WebRepository1.SelectedPath;
            }
        }

        public string GetRepID()
        {
            return base.RepID.ToString();
        }
        protected void GridViewSolutions_Sorted(object sender, EventArgs e)
        {
            // Saves the grid's current sort expression and direction into page state after each
            // sort.
            this.PageState["SortExpression"] = this.GridViewSolutions.SortExpression;
            this.PageState["SortDirection"] = this.GridViewSolutions.SortDirection;
        }
        protected void Button3_Click(object sender, EventArgs e)
        {
            
        }
        protected void Panel1NextButton_Clicked(object sender, EventArgs e)
        {
            // Without a selected path the click does nothing and the wizard stays on step one; the
            // same check guards the next two steps.
            if (this.WebRepository1.SelectedPath != null && this.WebRepository1.SelectedPath != String.Empty)
            {
                //Disable the first, enable the second
                this.Panel1.Style["display"] = "none";
                this.PanelStep2.Style["display"] = "normal";

               
            }
            
        }

        protected void ButtonPanel2_Clicked(object sender, EventArgs e)
        {
            if (this.WebRepository1.SelectedPath != null && this.WebRepository1.SelectedPath != String.Empty)
            {
                //Disable the first, enable the second
                this.PanelStep2.Style["display"] = "none";
                this.PanelStep3.Style["display"] = "normal";

                // The grid is bound here rather than on load, so the list reflects the folder
                // chosen in the earlier steps.
                ReloadSolutions(sender, e);
            }

        }

        protected void ButtonRebind_Clicked(object sender, EventArgs e)
        {
            if (this.WebRepository1.SelectedPath != null && this.WebRepository1.SelectedPath != String.Empty)
            {
                this.PanelStep3.Style["display"] = "none";
                this.FinishedPanel.Style["display"] = "normal";

                BindSolutions(sender, e);
            }
        }

        /// <summary>
        /// Fills the explanation text and binds the solutions grid; any failure is shown as one
        /// message built from the exception and each inner exception in turn, joined by CRLF, e.g.
        /// "Bind failed\r\nFile not found".
        /// </summary>
        protected void ReloadSolutions(object sender, EventArgs e)
        {
            try
            {
                LabelExplanation.Text = string.Format(explanation, SelectedPath(), Extensions(), @"<br />");
                GridViewSolutions.DataBind();
            }
            catch (Exception ex)
            {
                string summaryMessage = ex.Message;
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    summaryMessage += "\r\n" + ex.Message;
                }

                this.ShowErrorMessage(summaryMessage);
            }
        }


        /// <summary>
        /// Builds one check-in request per checked row and commits them all in a single call, with
        /// the summary shown in LabelCommitResults.
        /// </summary>
        protected void BindSolutions(object sender, EventArgs e)
        {
            ArrayList requests = new ArrayList();
          
            foreach (GridViewRow r in this.GridViewSolutions.Rows)
            {
                //Detect checkbox
                CheckBox b = (CheckBox)r.Cells[0].FindControl("CheckBoxSelectItem");

                // Rows whose checkbox control can't be found are treated as unchecked.
                if (b != null && b.Checked)
                {
                    string filePath = ((HiddenField)r.Cells[1].FindControl("HiddenFieldFilePath")).Value;
                    string repPath = ((HiddenField)r.Cells[1].FindControl("HiddenRepositoryPath")).Value;
                    string solLoadPath = ((HiddenField)r.Cells[1].FindControl("HiddenPathOnDisk")).Value;
                    // A row is queued only when a file at the row's disk path plus ".test" exists
                    // on the server; that file is checked in as the content for the row's
                    // repository path. Checked rows without it are skipped silently and are not
                    // counted in the success message.
                    if (File.Exists(solLoadPath + ".test"))
                    {
                        VaultRequestCheckIn reqID = VaultServiceAPI.CreateRequestCheckIn(this.WebRepository1.GetRepID(),
                                                                         repPath, solLoadPath, solLoadPath + ".test");
                        requests.Add(reqID);
                    }
                }
            }

            //Commit:
            try
            {
                // If no row was checked, or every checked row was skipped, nothing is sent to the
                // server.
                if (requests.Count == 0)
                {
                    base.ShowErrorMessage("There were no bindable projects or solutions selected.");
                    return;
                }
                int status = VaultServiceAPI.CommitRequests(Helpers.LoggedInUserID(),
                    this.WebRepository1.GetRepID(),
                    requests, null, string.Format("Rebinding projects and solutions to {0} Visual Studio Enhanced Client.", Brander.ShortProductName));
                if (status != 0)
                {
                    string error = "Error while committing changes: " +
                        Helpers.ErrorMessage(status);
                    base.ShowErrorMessage(error);
                    LabelCommitResults.Text = @"Encountered an error";
                }
                else
                {
                    //Success

                    LabelCommitResults.Text = "Committed changes to " + requests.Count + " solutions and projects." +
                        @"<br /><br />If users have these files on disk, please ask them to update " +
                        @"their bindings by using a GET LATEST from the GUI client." +
						@"<br /><br />For information on opening your solution in Visual Studio, <a href=""http://support.example/viewtopic.php?f=13&t=11590"" target=""_blank"">" +
						@"click here</a>" + " ";
                }
            }
            catch (Exception ex)
            {
                // SOAP failures carry a numeric status that is mapped to the same error text as a
                // non-zero status return; other exceptions are flattened with their inner messages
                // as in ReloadSolutions.
                if (ex is VaultServiceAPILib.VaultSoapException)
                {
                    string error = "Error while committing changes: " +
                        Helpers.ErrorMessage(VaultLib.SoapExceptions.GetSoapExceptionStatusCodeInt(ex));
                    base.ShowErrorMessage(error);
                    LabelCommitResults.Text = @"Encountered an error";
                }
                else
                {
                    string summaryMessage = ex.Message;
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                        summaryMessage += "\r\n" + ex.Message;
                    }

                    this.ShowErrorMessage(summaryMessage);
                }
            }
        }

        /// <summary>
        /// Folder chosen in the wizard, kept in session under "RebindSelection"; reads return ""
        /// when nothing has been stored yet.
        /// </summary>
        public string Selection
        {
            set
            {
                Session["RebindSelection"] = value;
            }

            get
            {
                object o = Session["RebindSelection"];
                if (o == null)
                    return "";
                return (string)o;
            }
        }

        public string SelectedPath()
        {
            // A non-empty path from the repository control replaces the stored one; otherwise the
            // stored selection is returned unchanged.
            Selection= WebRepository1.SelectedPath != "" ? WebRepository1.SelectedPath : Selection;
            return Selection;
        }

        public string Extensions()
        {
            // Returns the file-type label text as-is; it only feeds the explanation text.
            return this.LabelFileTypes.Text;
        }

        /// <summary>
        /// Only data rows are touched, so header and footer rows are skipped; rows without the
        /// checkbox are left alone.
        /// </summary>
        protected void LinkButtonSelectAll_Click(object sender, EventArgs e)
        {
            foreach (GridViewRow r in this.GridViewSolutions.Rows)
            {
                if (r.RowType == DataControlRowType.DataRow)
                {
                    Control c = r.Cells[0].FindControl("CheckBoxSelectItem");
                    if (c != null)
                        ((CheckBox)c).Checked = true;
                }
            }
        }

        /// <summary>
        /// Same walk as select-all, clearing every checkbox instead.
        /// </summary>
        protected void LinkButtonSelectNone_Click(object sender, EventArgs e)
        {
            foreach (GridViewRow r in this.GridViewSolutions.Rows)
            {
                if (r.RowType == DataControlRowType.DataRow)
                {
                    Control c = r.Cells[0].FindControl("CheckBoxSelectItem");
                    if (c != null)
                        ((CheckBox)c).Checked = false;
                }
            }
        }
    }
}
