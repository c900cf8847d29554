/*
 * Lets a repository administrator permanently remove deleted items through a confirm-first flow.
 * Ticking rows in the deleted-items grid builds an ObliterateOperationState of obliterate
 * requests, kept in session under "oblitlist" plus the repository id. The static page methods get
 * the repository id as their context key and read that same entry. GetItemsToObliterate begins the
 * transaction and lists every path it would remove; then ObliterateItems ends it with flag 1, or
 * CancelObliterate ends it with flag 0. The session entry is cleared on first load, after ending
 * and when OK is clicked.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultWebLib;
using System.Web.Services;
using AjaxControlToolkit;

namespace VaultService
{
    /// <summary>
    /// The static page methods share state with postbacks only through the session entry, never
    /// through page fields.
    /// </summary>
    public class Obliterate : VaultPage
    {
        protected ScriptManagerProxy ScriptManagerProxy1;
        protected WebRepository WebRepository1;
        /// <summary>
        /// Each data row holds CheckBoxRowSelected plus the hidden fields HiddenFieldObjID,
        /// HiddenFieldPath and HiddenFieldDeletionID, which are read when requests are built.
        /// </summary>
        protected GridViewToujours GridViewDeletedItems;
        protected Button ButtonObliterate;
        protected ModalPopupExtender ButtonObliterate_ModalPopupExtender;
        protected DynamicPopulateExtender DynamicPopulateExtender1;
        protected DynamicPopulateExtender DynamicPopulateExtenderObliterate;
        protected DynamicPopulateExtender DynamicPopulateExtenderCacnel;
        protected Panel PanelConfirmDelete;
        protected Panel Panel1;
        protected Button ButtonOK;
        protected Button ButtonCancel;
        protected ObjectDataSource ObjectDataSourceDeletedFiles;
        protected ObjectDataSource ObjectDataSourceItemsBeingObliterated;

        /// <summary>
        /// Stays -1 until Page_Load parses the repid parameter.
        /// </summary>
        private int _repid = -1;
        /// <summary>
        /// Marked serializable because instances are kept in session state between requests.
        /// </summary>
        [Serializable]
        private class ObliterateOperationState
        {
            public int RepID;
            /// <summary>
            /// Passed to BeginTx by ref. Afterwards each item carries the response that
            /// GetItemsToObliterate lists.
            /// </summary>
            public VaultLib.VaultRequestItem[] vRequests;
            /// <summary>
            /// TxtID and IntTx are set by BeginTx and must be kept for the EndTx call that follows.
            /// </summary>
            public string TxtID;
            public VaultServiceAPILib.VaultIntTx IntTx;
            /// <summary>
            /// Both return codes start at 1, so a state that never reached its call reads as
            /// failed.
            /// </summary>
            public int BeginTxReturnCode = 1;
            public string BeginTxFailureMessage;
            public bool CancellingTx = false;
            public int EndTxReturnCode = 1;
            public string EndTxFailureMessage;

            public ObliterateOperationState(int repid)
            {
                this.RepID = repid;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The title carries the repository name and is copied to the admin master page.
            Page.Title = "Obliterate - " + Helpers.RepName(RepID);
            AdminMaster ams = Page.Master as AdminMaster;
            ams.InnerPageTitle = Page.Title;
        }

     
        protected void Page_Load(object sender, EventArgs e)
        {
            // Client functions that show or hide the element 'updateProgressDiv' and hide any
            // element by id.
            string stringStuffLoading =
    "\r\n"
    + "<script type='text/javascript' language='javascript'>\r\n"
    + "    function hideBox(comp1)\r\n"
    + "     {\r\n"
    + "        \r\n"
    + "        var p = $get(comp1);\r\n"
    + "      \r\n"
    + "        p.style.display = 'none';\r\n"
    + "\r\n"
    + "     }\r\n"
    + "    function onUpdating(){\r\n"
    + "        // get the update progress div\r\n"
    + "        var updateProgressDiv = $get('updateProgressDiv'); \r\n"
    + "\r\n"
    + "        \r\n"
    + "        // make it visible        \r\n"
    + "        updateProgressDiv.style.display = '';\t    \r\n"
    + "        \r\n"
    + "           \r\n"
    + "    }\r\n"
    + "\r\n"
    + "    function onUpdated() {\r\n"
    + "        // get the update progress div\r\n"
    + "        var updateProgressDiv = $get('updateProgressDiv'); \r\n"
    + "        // make it invisible\r\n"
    + "        updateProgressDiv.style.display = 'none';\r\n"
    + "\r\n"
    + "\r\n"
    + "    }\r\n"
    + "</script>";
            // Registered under type and key "StuffLoading", so a repeat registration in the same
            // response is ignored.
            Page.ClientScript.RegisterStartupScript(this.GetType(),
"StuffLoading",
stringStuffLoading);


           
            
            // The admin check runs before any request parameter is read.
            Helpers.RequireRepositoryAdmin();

                     // Int32.Parse throws when repid is missing or not a number, so the page
                     // cannot run without it.
                     _repid = Int32.Parse(Request.Params["repid"]);

            if (!Page.IsPostBack)
            {
                // A fresh visit, as opposed to a postback, drops any earlier selection for this
                // repository.
                Session["oblitlist" + _repid] = null;
            }

            
            

             if (Request.Params["path"] != null)
            {
                try
                {
                    // The decoded path is tried first. If setting it throws, the raw text is
                    // tried, and if that fails too the default selection stays.
                    WebRepository1.SelectedPath = HttpUtility.UrlDecode(Request.Params["path"]);
                }
                catch
                {
                    try
                    {
                        WebRepository1.SelectedPath = Request.Params["path"];
                    }
                    catch { }
                }
            }

            // Popup and trigger ids are wired on every load, using UniqueID.
            ButtonObliterate_ModalPopupExtender.TargetControlID = this.ButtonObliterate.UniqueID;
            ButtonObliterate_ModalPopupExtender.PopupControlID = this.PanelConfirmDelete.UniqueID;
            this.DynamicPopulateExtenderCacnel.PopulateTriggerControlID = this.ButtonCancel.UniqueID;
            this.DynamicPopulateExtenderObliterate.PopulateTriggerControlID=this.ButtonOK.UniqueID;
            // Clicking either button hides both, so only one of the two choices can be sent.
            ButtonOK.OnClientClick = "$get('" + ButtonCancel.ClientID + "').style.display='none'; this.style.display = 'none';";
            ButtonCancel.OnClientClick = "$get('" + ButtonOK.ClientID + "').style.display='none'; this.style.display = 'none';";
            // All three extenders fill Panel1.
            DynamicPopulateExtender1.TargetControlID = DynamicPopulateExtenderCacnel.TargetControlID = DynamicPopulateExtenderObliterate.TargetControlID = Panel1.UniqueID;
            // The context key is the raw repid text, and the page methods append it to
            // "oblitlist". It matches Page_Load's key when that text is the plain integer form,
            // e.g. "12" gives "oblitlist12".
            DynamicPopulateExtender1.ContextKey = DynamicPopulateExtenderCacnel.ContextKey = DynamicPopulateExtenderObliterate.ContextKey = Request.Params["repid"];
       }

        /// <summary>
        /// Overridden to write no header tags.
        /// </summary>
        public override void WriteHTMLHeaderTags()
        {
            return;
        }

        protected override string DifferentPageKey
        {
            get { return "repid"; }
        }

        /// <summary>
        /// Ticks every data row, skipping header and footer rows, and enables the obliterate button
        /// only when at least one row is ticked.
        /// </summary>
        protected void ButtonSelectAll_Click(object sender, EventArgs e)
        {
            foreach (GridViewRow row in GridViewDeletedItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    ((CheckBox)row.FindControl("CheckBoxRowSelected")).Checked = true;
                }
            }

            this.ButtonObliterate.Enabled = NumSelectedItems() > 0;
        }

     


        protected void ButtonSelectNone_Click(object sender, EventArgs e)
        {
            foreach (GridViewRow row in GridViewDeletedItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    ((CheckBox)row.FindControl("CheckBoxRowSelected")).Checked = false;
                }
            }

            // With nothing ticked there is nothing to count, so the button is simply disabled.
            this.ButtonObliterate.Enabled = false;
        }

        /// <summary>
        /// Static, so no page instance exists here. EnableSession is what lets it read the
        /// selection through HttpContext.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static string GetItemsToObliterate(string contextKey)
        {
            string output = String.Empty;
            ObliterateOperationState opState = (ObliterateOperationState)HttpContext.Current.Session["oblitlist" + contextKey];
            // An absent or empty selection returns a message without starting a transaction.
            if ((opState == null) || (opState.vRequests == null) || (opState.vRequests.Length < 1))
                return "You have not selected anything to obliterate";
            // Starts the transaction. The per-item responses it writes into vRequests are what is
            // listed below.
            BeginObliterate(opState);
            if (opState.BeginTxReturnCode != 0)
                return "An error occurred processing the request:<br /><div class=\"errormessage_bodytext\"><p>" + opState.BeginTxFailureMessage + "</p></div>";
            // A cap on the characters of HTML built, not on the number of items.
            const int OBLITERATE_LIMIT = 80000;
            int numObliterates = 0, totalObliterates = 0;
            bool overflow = false;

            output += "This action will permanently delete the following items from the repository:<br/><br/>";
            foreach (VaultRequestItem reqItem in opState.vRequests)
            {
                VaultRequestObliterate Oblitem = ((VaultRequestObliterate)reqItem);
                    VaultResponseObliterate oblresp = (VaultResponseObliterate)Oblitem.Response;
                    if (oblresp != null && oblresp.ObliteratedObjects != null)
                    {
                        foreach (string oblpath in oblresp.ObliteratedObjects)
                        {
                            // Length is checked before each append, so once the cap is reached
                            // later paths are only counted. E.g. 1000 paths with 900 shown makes
                            // the note say 100 additional items.
                            if (output.Length < OBLITERATE_LIMIT)
                            {
                                // Paths are HTML-encoded because the text is inserted into the
                                // page as markup.
                                output += HttpContext.Current.Server.HtmlEncode(oblpath) + "<br/>";
                                numObliterates++;
                            }
                            else
                                overflow = true;
                            totalObliterates++;
                        }
                    }

            }
            if (overflow)
                output += String.Format("<b>Number of items is too large to display. {0} additional items will be obliterated.</b><br/><br/>", totalObliterates - numObliterates);
            output += "<br/><b>This operation cannot be undone. Continue?</b><br/><br/>";
            return output;
        }

        [WebMethod(EnableSession = true)]
        public static string ObliterateItems(string contextKey)
        {
            ObliterateOperationState opState = (ObliterateOperationState)HttpContext.Current.Session["oblitlist" + contextKey];
            if (opState == null)
                return "You have not selected anything to obliterate";
            // Ends the transaction with flag 1. The session entry is cleared whatever the result,
            // so a retry needs a new selection.
            opState = (ObliterateOperationState)EndObliterate(opState);
            HttpContext.Current.Session["oblitlist" + contextKey] = null;
            if (opState.EndTxReturnCode != 0)
                return "<div>An error occurred performing the obliteration:<br /><div class=\"errormessage_bodytext\">" + opState.EndTxFailureMessage + "</div>";
            // An empty string means success.
            return String.Empty;
        }

        [WebMethod(EnableSession = true)]

        public static string CancelObliterate(string contextKey)
        {
            ObliterateOperationState opState = (ObliterateOperationState)HttpContext.Current.Session["oblitlist" + contextKey];
            if (opState!=null)
            {
                // The cast to object selects the private overload, which ends the transaction with
                // flag 0.
                opState.CancellingTx = true;
                CancelObliterate((object)opState);
            }
            return String.Empty;
        }

        /// <summary>
        /// After confirmation, the data is reselected, the grid rebound, the selection dropped and
        /// the popup hidden.
        /// </summary>
        protected void ButtonOK_Click(object sender, EventArgs e)
        {
            ObjectDataSourceDeletedFiles.Select();
            GridViewDeletedItems.DataBind();
            Session["oblitlist" + _repid] = null;
            ButtonObliterate_ModalPopupExtender.Hide();
        }

        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            ButtonObliterate_ModalPopupExtender.Hide();
        }

        /// <summary>
        /// Counts ticked data rows, and returns 0 when the grid or its rows are absent.
        /// </summary>
        private int NumSelectedItems()
        {
            int numSelectedItems = 0;
            if (GridViewDeletedItems != null && GridViewDeletedItems.Rows != null)
                foreach (GridViewRow row in GridViewDeletedItems.Rows)
                {
                    if (row.RowType == DataControlRowType.DataRow && ((CheckBox)row.FindControl("CheckBoxRowSelected")).Checked)
                        numSelectedItems++;
                }
            return numSelectedItems;
        }
   
        private static HiddenField GetHiddenField(GridViewRowEventArgs e, string name)
        {
            return (HiddenField)e.Row.FindControl(name);
        }
        /// <summary>
        /// Begins a transaction with an empty date and an empty string. Results come back through
        /// the ref and out fields of opState, and the same object is returned.
        /// </summary>
        private static object BeginObliterate(object param)
        {
            ObliterateOperationState opState = (ObliterateOperationState)param;
            try
            {
                opState.BeginTxReturnCode = VaultServiceAPILib.VaultServiceAPI.BeginTx(opState.RepID, VaultDate.EmptyDate(), "", ref opState.vRequests,
                    out opState.TxtID, out opState.IntTx);
                    
                // The request-array overload is chosen here, so per-item statuses can shape the
                // message.
                if (opState.BeginTxReturnCode != 0)
                    opState.BeginTxFailureMessage = GetErrorMessage(opState.BeginTxReturnCode, opState.vRequests);
            }
            catch (Exception ex)
            {
                VaultServiceBase.VaultLogManager.Instance.LogMessage(VaultServiceBase.VaultLogEntryType.ErrorSystem, "Exception caught in obliterate worker thread, BeginObliterate(): " + ex.Message);
                opState.BeginTxReturnCode = 1;
                opState.BeginTxFailureMessage = ex.Message;
            }
            return param;
        }
       
        /// <summary>
        /// Calls EndTx with flag 0 and discards the out values except the responses used for the
        /// message.
        /// </summary>
        private static object CancelObliterate(object param)
        {
            ObliterateOperationState opState = (ObliterateOperationState)param;
            VaultDateTime modDate;
            long newVersion;
            VaultResponseItem[] responses;
            VaultRepository repRequest;
            
        
            try
            {
                opState.EndTxReturnCode = VaultServiceAPILib.VaultServiceAPI.EndTx(opState.TxtID, 0,opState.IntTx, out modDate, out newVersion,
                        out responses, out repRequest);
                if (opState.EndTxReturnCode != 0)
                {
                    opState.BeginTxFailureMessage = GetErrorMessage(opState.EndTxReturnCode, responses);
                    
                }
            }
            catch (Exception ex)
            {
                VaultServiceBase.VaultLogManager.Instance.LogMessage(VaultServiceBase.VaultLogEntryType.ErrorSystem, "Exception caught in obliterate worker thread, CancelObliterate(): " + ex.Message);
                opState.EndTxReturnCode = 1;
                opState.EndTxFailureMessage = ex.Message;
          
            }
            return param;
        }

        /// <summary>
        /// Calls EndTx with flag 1. On an exception, code 1 and the exception text are recorded
        /// instead.
        /// </summary>
        private static object EndObliterate(object param)
        {
            ObliterateOperationState opState = (ObliterateOperationState)param;
            VaultDateTime modDate;
            long newVersion;
            VaultResponseItem[] responses;
            VaultRepository repRequest;
            try
            {
                opState.EndTxReturnCode = VaultServiceAPILib.VaultServiceAPI.EndTx(opState.TxtID, 1,opState.IntTx, out modDate, out newVersion,
                        out responses, out repRequest);

                // The response-array overload is chosen, which maps only the overall status code.
                if (opState.EndTxReturnCode != 0)
                    opState.EndTxFailureMessage = GetErrorMessage(opState.EndTxReturnCode, responses);
            }
            catch (Exception ex)
            {
                VaultServiceBase.VaultLogManager.Instance.LogMessage(VaultServiceBase.VaultLogEntryType.ErrorSystem, "Exception caught in obliterate worker thread, EndObliterate(): " + ex.Message);
                opState.EndTxReturnCode = 1;
                opState.EndTxFailureMessage = ex.Message;

            }
            return param;
        }

        /// <summary>
        /// The first request whose response has status 2400 or 2401 decides the message, and status
        /// 2400 also lists each encoded path in BranchedConflicts. With no match, or on any
        /// exception while scanning, the generic text for statusCode is used.
        /// </summary>
        private static string GetErrorMessage(int statusCode, VaultRequestItem[] requests)
        {
            try
            {
                foreach (VaultRequestItem req in requests)
                {
                    if (req.Response.Status == 2400)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("Unable to Obliterate item: ");
                        sb.Append(HttpUtility.HtmlEncode(req.ItemPath));
                        sb.Append("<br /><br />" +
                            "All branches of an item must be obliterated before the item itself can be obliterated. " +
                            "It is possible that some of the branched items have been deleted, but not obliterated. " +
                            "You must obliterate all branches before you can obliterate this item. This item has branches at: <br /><br />");
                        foreach (string itempath in ((VaultResponseObliterate)req.Response).BranchedConflicts)
                        {
                            sb.Append(HttpUtility.HtmlEncode(itempath));
                            sb.Append("<br />");
                        }
                        return sb.ToString();
                    }
                    else if (req.Response.Status == 2401)
                    {
                        return "Unable to Obliterate the following item because it is not deleted: " + HttpUtility.HtmlEncode(req.ItemPath);
                    }
                }

                // if it has not returned, show the normal error message
                return Helpers.ErrorMessage(statusCode);
            }
            catch 
            {
                return Helpers.ErrorMessage(statusCode);
            }
        }

        /// <summary>
        /// Only statusCode is consulted: 2400 and 2401 get fixed texts, and any other code goes to
        /// Helpers.ErrorMessage.
        /// </summary>
        private static string GetErrorMessage(int statusCode, VaultResponseItem[] responses)
        {
            if (statusCode == 2400)
            {
                return "Unable to Obliterate items due to a Branch dependency.";
            }
            else if (statusCode == 2401)
            {
                return "Unable to Obliterate items because an item was not deleted.";
            }

            // if it has not returned, show the normal error message
            return Helpers.ErrorMessage(statusCode);
        }


        /// <summary>
        /// Rebuilds the whole selection from every ticked row on each change, rather than adding or
        /// removing one item.
        /// </summary>
        protected void CheckBoxRowSelected_CheckedChanged1(object sender, EventArgs e)
        {
            ObliterateOperationState opState = new ObliterateOperationState(RepID);
            // The array is sized to the number of ticked rows counted beforehand.
            opState.vRequests = new VaultRequestItem[NumSelectedItems()];
            int i = 0;
            foreach (GridViewRow row in GridViewDeletedItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow && ((CheckBox)row.FindControl("CheckBoxRowSelected")).Checked)
                {
                    try {
                        VaultRequestObliterate oReq = new VaultRequestObliterate();
                        // If any hidden field fails to parse, that slot is left null but i still
                        // advances. E.g. three ticked rows with the second unparsable give
                        // [request, null, request].
                        oReq.ObjID = Int64.Parse(((HiddenField)row.FindControl("HiddenFieldObjID")).Value);
                        oReq.ItemPath = ((HiddenField)row.FindControl("HiddenFieldPath")).Value;
                        oReq.DeletionID = Int64.Parse(((HiddenField)row.FindControl("HiddenFieldDeletionID")).Value);
                        opState.vRequests[i] = oReq;
                    }
                    catch
                    {
                        opState.vRequests[i] = null;
                    }
                    finally
                    {
                        i++;
                    }
                }
            }

            // Replaces any earlier state for this repository, and drops its transaction fields
            // with it.
            Session["oblitlist" + RepID] = opState;
        }




    }
}
