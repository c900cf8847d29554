/*
 * Switches Find in Files indexing on or off for a batch of repositories. The host calls
 * SetEnableFindInFiles to choose the target state. That state is kept in ViewState and decides
 * which repositories the data source lists and whether the purge column shows. OK collects the
 * checked rows; when indexing is being turned off and any purge box is checked, the purge warning
 * view is shown first, and its OK button collects the rows again.
 * UpdateRepositoriesFindInFilesStatus sends one state change per row to the index web service, and
 * ProcessCompleted reports the result through FindInFilesButton_Click and returns to the main
 * view.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;
using VaultServiceBase;

namespace VaultService.UserControls
{
    public partial class BatchApplyFindInFiles : System.Web.UI.UserControl
    {
        #region Constructor(s)
        #endregion

        #region Define(s)
        /// <summary>
        /// Indexes into _mvBatchApply's views, following the order in which the views are declared:
        /// repositories, purge warning, no repositories, error.
        /// </summary>
        private const int MULTIVIEW_MAIN = 0;
        private const int MULTIVIEW_PURGE_WARNING = 1;
        private const int MULTIVIEW_NO_REPOSITORIES = 2;
        private const int MULTIVIEW_ERROR = 3;

        /// <summary>
        /// Grid column that holds the per-row purge checkbox; it is shown only when indexing is
        /// being turned off.
        /// </summary>
        private const int COLUMN_PURGE_INDEX_DATA = 3;
        private const string CONTROLID_SELECTED = "CheckBoxSelected";
        private const string CONTROLID_PURGE_INDEX_DATA = "CheckBoxPurgeIndexData";
        #endregion

        #region ViewState Constants
        private const string VIEWSTATE_ENABLE_FIND_IN_FILES = "VIEWSTATE_GLOBAL_ENABLE_FIND_IN_FILES";
        #endregion 

        #region Event / Delegate Implementations
        /// <summary>
        /// Raised by ProcessCompleted with the button result; every call in this control passes a
        /// null message.
        /// </summary>
        public delegate void OnFindInFilesButtonDelegate(Defines.FormButtonResult br, string strMessage);
        public event OnFindInFilesButtonDelegate FindInFilesButton_Click;
        #endregion 

        #region Public Helper Functions
        public void SetEnableFindInFiles(bool bNewEnabledIndexValue)
        {
            // Purging existing index data only applies when disabling, so the purge column is
            // hidden when the new value is true. Grid view state is turned on here and off again
            // in ProcessCompleted, and ButtonPurgeOK_Click reads the row checkboxes on a later
            // postback.
            LabelNewValue.Text = bNewEnabledIndexValue ? "On" : "Off";
            ViewState[VIEWSTATE_ENABLE_FIND_IN_FILES] = bNewEnabledIndexValue;

            // make sure that the grid is displaying the correct columns
            _grdViewRepositories.Columns[COLUMN_PURGE_INDEX_DATA].Visible = !bNewEnabledIndexValue;
            _grdViewRepositories.EnableViewState = true;
        }
        /// <summary>
        /// Returns false until a value has been stored.
        /// </summary>
        public bool GetEnableFindInFiles()
        {
            bool bEnabled = false;
            object oTemp = ViewState[VIEWSTATE_ENABLE_FIND_IN_FILES];
            if (oTemp != null)
            {
                bEnabled = (bool) oTemp;
            }
            return bEnabled;
        }
        #endregion

        #region Private / Protected Helper Function(s)
        /// <summary>
        /// Only the message is HTML-encoded. Example: a status message "a&lt;b" yields "[status
        /// text] - a&amp;lt;b", and an empty message yields just the bracketed status.
        /// </summary>
        protected string CalcFindInFilesStatusToDisplay(int nStatus, string strLastStatusMsg)
        {
            string strStatusMsg = string.Empty;
            if (!string.IsNullOrEmpty(strLastStatusMsg))
            {
                strStatusMsg = string.Format(" - {0}", HttpUtility.HtmlEncode(strLastStatusMsg));
            }
            return string.Format("[{0}]{1}",
                 RepositoryIndexInfo.ConvertIntToRepositoryIndexStatus(nStatus), strStatusMsg);
        }
        /// <summary>
        /// Only data rows have the selection checkbox, so other row types are skipped.
        /// </summary>
        protected void SetAllSelectedCheckBoxValues(bool bNewValue)
        {
            foreach (GridViewRow row in _grdViewRepositories.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    CheckBox cb = (CheckBox)row.FindControl(CONTROLID_SELECTED);
                    cb.Checked = bNewValue;
                }
            }
        }
        /// <summary>
        /// Returns every row whose selection box is checked. When the target state is off, the
        /// repository ID of each checked row whose purge box is also checked is added as a key. A
        /// null dictionary skips that step, and a key lookup that fails records -1. The dictionary
        /// is filled in place.
        /// </summary>
        protected List<GridViewRow> GetCheckedItems(ref Dictionary<int, bool> hashSelectedAndPurgedItems)
        {
            List<GridViewRow> listItems = new List<GridViewRow>();
            bool bEnabled = GetEnableFindInFiles(); 

            foreach (GridViewRow row in _grdViewRepositories.Rows)
            {
                CheckBox cb = (CheckBox)row.FindControl(CONTROLID_SELECTED);
                if (cb.Checked)
                {
                    // add to our selected list
                    listItems.Add(row);

                    // only add to the purged list
                    if (!bEnabled)
                    {
                        CheckBox cbPurge = (CheckBox)row.FindControl(CONTROLID_PURGE_INDEX_DATA);
                        if (cbPurge.Checked && hashSelectedAndPurgedItems != null)
                        {
                            int nRepID = -1;
                            try
                            {
                                nRepID = (int)_grdViewRepositories.DataKeys[row.DataItemIndex].Value;
                            }
                            catch { }; // ignore error
                            hashSelectedAndPurgedItems[nRepID] = true;
                        }
                    }
                }
            }
            return listItems;
        }
        /// <summary>
        /// Returns 1 when the list is null or empty or when the service call throws; otherwise it
        /// returns the service's own code, which callers treat as success only when it is 0. Every
        /// row gets the same new status, Re_Enabling or Disabling according to the stored target
        /// state. PurgeExistingData is true exactly when the row's repository ID is a key in
        /// hashRepositoriesToPurge.
        /// </summary>
        protected int UpdateRepositoriesFindInFilesStatus(List<GridViewRow> listItems, Dictionary<int, bool> hashRepositoriesToPurge)
        {
            int nError = 1;

            if (listItems != null && listItems.Count > 0)
            {
                RepositoryIndexInfo.RepositoryIndexStatus nNewStatus = GetEnableFindInFiles() 
                    ? RepositoryIndexInfo.RepositoryIndexStatus.RepositoryIndexStatus_Re_Enabling 
                    : RepositoryIndexInfo.RepositoryIndexStatus.RepositoryIndexStatus_Disabling;

                VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange[] arrayRepositoryIndexState =
                    new VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange[listItems.Count];
                int nIndex = 0;
                foreach (GridViewRow row in listItems)
                {
                    arrayRepositoryIndexState[nIndex] = new VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange();
                    arrayRepositoryIndexState[nIndex].RepID = (int) _grdViewRepositories.DataKeys[row.DataItemIndex].Value;
                    arrayRepositoryIndexState[nIndex].IndexStatus = nNewStatus;
                    arrayRepositoryIndexState[nIndex].PurgeExistingData = hashRepositoriesToPurge != null
                                                                          && hashRepositoriesToPurge.ContainsKey(
                                                                              arrayRepositoryIndexState[nIndex].RepID);
                    nIndex++;
                }

                // The call is authenticated with the security token from Helpers, and the service
                // URL is derived from the current request.
                Guid g = Helpers.GetSecurityToken("SecurityToken");
                VaultPluginClientLib.VaultIndexService.VaultIndexService svcIndex = new VaultPluginClientLib.VaultIndexService.VaultIndexService();
                svcIndex.Url = Helpers.GetVaultIndexServiceURL(Request);
                try
                {
                    nError = svcIndex.ChangeRepositoryIndexState(g, arrayRepositoryIndexState);
                }
                catch (Exception exc)
                {
                    string strErrMsg = string.Empty;
                    // A SOAP fault's own message is preferred; otherwise the label falls back to
                    // the exception's message, while the log line gets an empty suffix.
                    if (exc is System.Web.Services.Protocols.SoapException)
                    {
                        strErrMsg = SoapExceptions.GetSoapExceptionErrorMessage(exc);
                    }
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.VAULTLOGENTRYTYPE_FATAL, exc, "An error occurred updating the Find in Files for some of the repositories.{0}", strErrMsg);
                    if (strErrMsg.Length == 0)
                    {
                        strErrMsg = exc.Message;
                    }
                    _lblError.Text = string.Format("An error occurred updating the Find in Files for some of the repositories. {0}", strErrMsg);
                }
            }

            return nError;
        }
        /// <summary>
        /// Subscribers, if any, are told the result before the grid's view state is turned off and
        /// the main view is restored.
        /// </summary>
        protected void ProcessCompleted(Defines.FormButtonResult br, string str)
        {
            if (FindInFilesButton_Click != null)
            {
                FindInFilesButton_Click(br, str);
            }
            _grdViewRepositories.EnableViewState = false;
            _mvBatchApply.ActiveViewIndex = MULTIVIEW_MAIN;
        }
        #endregion

        #region Protected Event Handler(s)
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(this.BatchApplyFindInFiles_Load);
            base.OnInit(e);
        }
        #endregion
        #region Page Event(s)
        protected void BatchApplyFindInFiles_Load(object sender, EventArgs e)
        {
            // Only the first request sets the warning text and the default target state of off;
            // later postbacks keep both through view state.
            if (!IsPostBack)
            {
                _lblPurgeWarning.Text = @"<p>You have checked the option to purge indexing data for Find In Files. If you choose to re-enable Find In Files later, re-indexing the repository may take longer to complete.</p><br/><br/>Do you wish to continue?";
                ViewState[VIEWSTATE_ENABLE_FIND_IN_FILES] = false;
            }
        }
        protected void _dsFindInFilesRepositories_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            // The repository cache comes from application state, and bGetEnabledIndexReps is
            // passed as true when the target state is off.
            e.InputParameters["objRepCache"] = ApplicationState.Instance["RepositoryInfoCache"];
            e.InputParameters["bGetEnabledIndexReps"] = !GetEnableFindInFiles();
        }
        protected void _dsFindInFilesRepositories_Selected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            // When rows are returned, the main view is shown; when none are returned, the
            // no-repositories view is shown. On error the exception is logged, its inner message
            // (or its own message) is shown, and it is marked handled so the data source does not
            // rethrow it.
            if (e.Exception == null)
            {
                System.Collections.ICollection c = (System.Collections.ICollection)e.ReturnValue;
                if (c.Count > 0)
                {
                    _mvBatchApply.ActiveViewIndex = MULTIVIEW_MAIN;
                }
                else
                {
                    _mvBatchApply.ActiveViewIndex = MULTIVIEW_NO_REPOSITORIES;
                }
            }
            else
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.VAULTLOGENTRYTYPE_FATAL, e.Exception, 
                    "An error occurred retrieving Repository Find in Files information.");
                _lblError.Text = e.Exception.InnerException != null ? e.Exception.InnerException.Message : e.Exception.Message;
                e.ExceptionHandled = true;
                _mvBatchApply.ActiveViewIndex = MULTIVIEW_ERROR;
            }
        }
        #endregion
        #region Control Event(s)
        protected void LinkButtonAll_Click(object sender, EventArgs e)
        {
            SetAllSelectedCheckBoxValues(true);
        }
        protected void LinkButtonNone_Click(object sender, EventArgs e)
        {
            SetAllSelectedCheckBoxValues(false);
        }
        /// <summary>
        /// No checked rows ends as a cancel. Checked rows with no purge requests are updated at
        /// once, while any purge request only switches to the warning view, with no update yet.
        /// Example: three rows checked, one with its purge box ticked, give a dictionary with one
        /// key and the warning view.
        /// </summary>
        protected void ButtonOK_Click(object sender, EventArgs e)
        {
            // retrieve any checked item(s)
            Dictionary<int, bool> hashTemp = new Dictionary<int, bool>();
            List<GridViewRow> listItems = GetCheckedItems(ref hashTemp);
            if (listItems.Count > 0)
            {
                if (hashTemp.Count == 0)
                {
                    if (UpdateRepositoriesFindInFilesStatus(listItems, hashTemp) == 0)
                    {
                        ProcessCompleted(Defines.FormButtonResult.BUTTON_OK, null);
                    }
                    else
                    {
                        _mvBatchApply.ActiveViewIndex = MULTIVIEW_ERROR;
                    }
                }
                else
                {
                    _mvBatchApply.ActiveViewIndex = MULTIVIEW_PURGE_WARNING;
                }
            }
            else
            {
                ProcessCompleted(Defines.FormButtonResult.BUTTON_CANCEL, null);
            }
        }
        /// <summary>
        /// Rows and purge choices are read again from the grid on this postback; if none are
        /// checked, the update returns 1 and the error view is shown.
        /// </summary>
        protected void ButtonPurgeOK_Click(object sender, EventArgs e)
        {
            // retrieve any checked item(s)
            Dictionary<int, bool> hashTemp = new Dictionary<int, bool>();
            List<GridViewRow> listItems = GetCheckedItems(ref hashTemp);

            if (UpdateRepositoriesFindInFilesStatus(listItems, hashTemp) == 0)
            {
                ProcessCompleted(Defines.FormButtonResult.BUTTON_OK, null);
            }
            else
            {
                _mvBatchApply.ActiveViewIndex = MULTIVIEW_ERROR;
            }
        }
        /// <summary>
        /// Cancel from either view and the error view's button each end through ProcessCompleted
        /// with the matching result.
        /// </summary>
        protected void ButtonPurgeCancel_Click(object sender, EventArgs e)
        {
            ProcessCompleted(Defines.FormButtonResult.BUTTON_CANCEL, null);
        }
        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            ProcessCompleted(Defines.FormButtonResult.BUTTON_CANCEL, null);
        }
        protected void ButtonError_Click(object sender, EventArgs e)
        {
            ProcessCompleted(Defines.FormButtonResult.BUTTON_ERROR, null);
        }
        #endregion
    }
}
