/*
 * Lists repositories in a grid bound through an ObjectDataSource and lets global admins delete
 * them. Page_Load registers client helpers and shows the add link and the last grid column only to
 * global admins. A non-admin who can reach exactly one repository is sent straight to that
 * repository's page. While each data row is created it gets its own behavior ID for its delete
 * dialog and the product name in its label. The dialog's OK button carries the repository ID as
 * its command argument, which ButtonOK_Click deletes before reloading the page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultWebLib;

namespace VaultService
{
    public class Repositories : VaultPage
    {
        protected HyperLink HyperLinkAdd;
        protected GridView GridViewRepositories;
        protected ObjectDataSource ObjectDataSourceRepositories;

        /// <summary>
        /// Held in PageState across postbacks. The getter unboxes to int, so a value must be set
        /// before it is read.
        /// </summary>
        protected int DeletionID
        {
            get { return (int) PageState["DeletionID"]; }
            set { PageState["DeletionID"] = value; }
        }

        protected string DeletionName
        {
            get { return (string) PageState["DeletionName"]; }
            set { PageState["DeletionName"] = value; }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            var sb = new System.Text.StringBuilder();
            // Client helpers: hideBox hides every div with the given ID, onUpdating hides the divs
            // with one ID and shows those with another, and onUpdated hides the progress div found
            // by ID. Scanning all divs reaches every element that shares an ID, such as copies in
            // several grid rows.
            sb.Append("\r\n<script type='text/javascript' language='javascript'>\r\n    function hideBox(comp1)\r\n     {\r\n         var x=document.getElementsByTagName('div');\r\n        for (var i = 0; i < x.length; i++)\r\n        {\r\n            if (x[i].id == comp1)\r\n                x[i].style.display = 'none';\r\n        }\r\n     }\r\n    function onUpdating(nameofprogdiv, nameofdivtohide){\r\n\r\n\r\n        //Hide all the divtohide divs\r\n        var x=document.getElementsByTagName('div');\r\n        for (var i = 0; i < x.length; i++)\r\n        {\r\n            if (x[i].id == nameofdivtohide)\r\n                x[i].style.display = 'none';\r\n        }\r\n\r\n        x=document.getElementsByTagName('div');\r\n        for (var i = 0; i < x.length; i++)\r\n        {\r\n            if (x[i].id == nameofprogdiv)\r\n                x[i].style.display = '';\r\n        }\r\n        // get the update progress div\r\n        //var updateProgressDiv = $get(nameofprogdiv); \r\n        \r\n        // make it visible        \r\n        //updateProgressDiv.style.display = '';\r\n    }\r\n\r\n    function onUpdated(nameofprogdiv) {\r\n        // get the update progress div\r\n        var updateProgressDiv = $get(nameofprogdiv) ;\r\n        // make it invisible\r\n        updateProgressDiv.style.display = 'none';\r\n\r\n\r\n    }\r\n</script>");
            Page.ClientScript.RegisterStartupScript(GetType(), "Updating", sb.ToString());

            // A request with a delete parameter is only checked for global admin rights and then
            // redirected to the plain page, which ends the response.
            if (Request.Params["delete"] != null)
            {
                // make sure requesting user is a WV global admin
                Helpers.RequireGlobalAdmin();
                Response.Redirect("Repositories.aspx", true);
            }

            Page.Title = string.Empty;

            VaultRepositoryInfoColl reps;

            if (!IsPostBack)
            {
                // The last grid column is made visible only for global admins.
                if (Helpers.IsGlobalAdmin(Session))
                {
                    HyperLinkAdd.Enabled = true;

                    GridViewRepositories.Columns[GridViewRepositories.Columns.Count - 1].Visible = true;
                }
                else
                {
                    int result = VaultAdminServiceAPI.GetUserRepositories(LoggedInUserID, true, out reps);
                    // Exactly one repository causes a redirect. Zero, several, or a failed call
                    // leave the user on the list.
                    if (result == 0 && reps != null && reps.Count == 1)
                    {
                        Response.Redirect("Repository.aspx?repid=" + reps[0].RepID, true);
                    }
                }
            }
        }


        /// <summary>
        /// Overridden empty, so this page writes no extra header tags.
        /// </summary>
        public override void WriteHTMLHeaderTags()
        {
        }

        protected void ButtonOK_Click(object sender, System.EventArgs e)
        {
            var option = (Button)sender;

            // The command argument must be the repository ID as an integer; int.Parse throws
            // otherwise, and this happens outside the try.
            var repid = int.Parse(option.CommandArgument);

            option.Visible = false;

            try
            {
                VaultAdminServiceAPI.DeleteRepository(repid);
                // the page comes back afresh, so the admin tree (built before this event) drops the repository too
                Response.Redirect("Repositories.aspx", false);
            }

            catch (Exception ex)
            {
                
                // An exception from the delete or the redirect shows its message on the page.
                ShowErrorMessage("Error deleting repository: " + ex.Message);

            }

            // Rebinds the grid from the data source after the delete attempt.
            ObjectDataSourceRepositories.Select();
            GridViewRepositories.DataBind();
        }


        protected void ButtonCancel_Click(object sender, System.EventArgs e)
        {
        }

        protected void ButtonReturn_Click(object sender, EventArgs e)
        {
            return;
        }

        private void FinishWithMessage(string s)
        {
        }

        private static object DeleteRepository(object param)
        {
            return VaultAdminServiceAPI.DeleteRepository((int) param);
        }

        protected void GridViewRepositories_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // DataItem is set only while rows are bound from data. Rows recreated from view state
            // on a postback have it null and are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if(e.Row.DataItem!=null)
                {
                    RepositoryData data = (RepositoryData)e.Row.DataItem;

                    e.Row.FindControl("PanelConfirmDelete");

                    var map = e.Row.FindControl("ModalPopupExtenderDelete") as ModalPopupExtender;
                    // Gives each row's dialog its own behavior ID for client script. For example,
                    // page client ID 'ctl00' and repository 7 give 'pcectl007'.
                    string behaviorId = "pce" + this.ClientID + data.ID;
                    map.BehaviorID = behaviorId;

                    Label lb = (Label) e.Row.FindControl("LabelAppName");

                    lb.Text = Brander.ProductName;

                }
               
            }
        }
    }
}
