/*
 * Lets a repository administrator pick checked-out files in a grid and undo their checkouts in one
 * request. Page_Load locates the grid columns by their bound data field, and the select-all and
 * select-none links set every row's checkbox. Pressing the undo button disables the row
 * checkboxes. If any selected file is checked out by more than one user, it shows a confirmation
 * panel whose OK and Cancel buttons either proceed or restore the page; otherwise the undo runs at
 * once. PerformUndoCheckout collects the selected rows into request objects, sends them to
 * VaultAdminServiceAPI.UndoCheckOut, reports the outcome and rebinds the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VaultWebLib;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using System.Text;

public class UndoCheckOut : VaultPage
{
    protected CustomCaption cc1;
    protected LinkButton LinkButtonSelectAll;
    protected LinkButton LinkButtonSelectNone;
    protected GridViewToujours GridViewCheckedOutFiles;
    protected Button ButtonUndoCheckOut;
    protected HtmlGenericControl divConfirm;
    protected Button ButtonOK;
    protected Button ButtonCancel;
    protected ObjectDataSource ObjectDataSourceCheckedOutFiles;

    /// <summary>
    /// Cell indexes of the grid's bound columns, found by data field on each load. A column that is
    /// not found keeps -1.
    /// </summary>
    protected int FOLDERPATH_COL = -1;
    protected int FILENAME_COL = -1;
    protected int USER_COL = -1;
    protected int WHEN_COL = -1;

    protected void Page_Load ( object sender, EventArgs e )
    {
        // Only columns whose exact type is BoundField are matched, so a subclass of BoundField is
        // passed over.
        for ( int i = 0;i < GridViewCheckedOutFiles.Columns.Count;i++ )
        {
            if (GridViewCheckedOutFiles.Columns[i].GetType() == typeof(BoundField))
            {
                BoundField bf = (BoundField)GridViewCheckedOutFiles.Columns[i];
                if (bf.DataField == "FolderPath")
                    FOLDERPATH_COL = i;
                else if (bf.DataField == "FileName")
                    FILENAME_COL = i;
                else if (bf.DataField == "User")
                    USER_COL = i;
                else if (bf.DataField == "When")
                    WHEN_COL = i;
            }
        }

        Helpers.RequireRepositoryAdmin();
        Title = string.Format ( "Undo Check Out - {0}", Helpers.RepName ( RepID ) );

        if ( !IsPostBack )
        {
            // The first request sorts by folder path ascending, and later requests keep the sort
            // the grid already holds.
            GridViewCheckedOutFiles.Sort ( "FolderPath", SortDirection.Ascending );
        }
    }

    protected void LinkButtonSelectAll_Click ( object sender, EventArgs e )
    {
        foreach ( GridViewRow row in GridViewCheckedOutFiles.Rows )
        {
            if ( row.RowType == DataControlRowType.DataRow )
            {
                CheckBox cbRow = ( CheckBox ) row.FindControl ( "CheckBoxRowSelected" );
                cbRow.Checked = true;
            }
        }
    }

    protected void LinkButtonSelectNone_Click ( object sender, EventArgs e )
    {
        foreach ( GridViewRow row in GridViewCheckedOutFiles.Rows )
        {
            if ( row.RowType == DataControlRowType.DataRow )
            {
                CheckBox cbRow = ( CheckBox ) row.FindControl ( "CheckBoxRowSelected" );
                cbRow.Checked = false;
            }
        }
    }

    /// <summary>
    /// One pass over the rows both tests the selection and disables every data row's checkbox,
    /// selected or not. This keeps the selection from changing while the confirmation panel is
    /// shown.
    /// </summary>
    protected void ButtonUndoCheckOut_Click ( object sender, EventArgs e )
    {
        bool bShowConfirmation = false;

        // Are any of the items selected actually checked out by multiple people??
        // We will get the undo checkout result when we check it in, but we want to confirm this action before carriying it out
        foreach ( GridViewRow dgr in GridViewCheckedOutFiles.Rows )
        {
            if ( dgr.RowType == DataControlRowType.DataRow )
            {
                CheckBox cbRow = ( CheckBox ) dgr.FindControl ( "CheckBoxRowSelected" );
                if ( cbRow.Checked == true )
                {
                    HiddenField _hfMult = ( HiddenField)dgr.FindControl ( "HiddenFieldMultipleCheckouts" ) ;
                    // Boolean.Parse accepts only "True" or "False" in any case and throws on
                    // anything else, including an empty value. One true flag among the selected
                    // rows is enough to ask for confirmation.
                    bShowConfirmation |= Boolean.Parse ( _hfMult.Value );
                }
                // disable the UI
                cbRow.Enabled = false;
            }
        }

        if ( bShowConfirmation == true )
        {
            LinkButtonSelectAll.Enabled = false;
            LinkButtonSelectNone.Enabled = false;
            ButtonUndoCheckOut.Visible = false;
            divConfirm.Visible = true;
        }
        else // don't show the alert
        {
            // No confirmation is needed, so the undo runs in this same postback. The rebind at the
            // end of PerformUndoCheckout rebuilds the rows from the data source.
            PerformUndoCheckout();
        }
    }

    /// <summary>
    /// Turns every selected data row into a request holding the combined repository path and the
    /// object ID from the row's hidden field, then makes one call for all of them. Rows with an
    /// empty folder path or file name are skipped and not counted as errors. A row whose reading
    /// throws is logged and counted in Errors.
    /// </summary>
    void PerformUndoCheckout ()
    {
        int theStatus = 0;
        int Errors = 0;
        List < VaultRequestUndoCheckOut > reqFiles = new List<VaultRequestUndoCheckOut>();

        foreach ( GridViewRow dgr in GridViewCheckedOutFiles.Rows )
        {
            if ( dgr.RowType == DataControlRowType.DataRow )
            {
                CheckBox cbRow = ( CheckBox ) dgr.FindControl ( "CheckBoxRowSelected" );
                if ( cbRow.Checked == true )
                {
                   try
                    {
                        string thePath = dgr.Cells [ FOLDERPATH_COL ].Text;
                        string theName = dgr.Cells [ FILENAME_COL ].Text;

                        if ( String.IsNullOrEmpty(thePath)==false && String.IsNullOrEmpty(theName)==false )
                        {
                            VaultRequestUndoCheckOut item = new VaultRequestUndoCheckOut ();
                            item.ItemPath = RepositoryPath.Combine(thePath, theName);
                            HiddenField _hfObjID = ( HiddenField)dgr.FindControl ( "HiddenFieldObjID" ) ;
                            item.ID = Convert.ToInt64 (_hfObjID.Value);
                            reqFiles.Add ( item );
                        }
                    }
                    catch(Exception ex)
                    {
                        VaultLogManager.Instance.LogException(ex);
                        Errors++;
                    }
                }
            }
        }
        VaultRequestUndoCheckOut [] arReqFiles = reqFiles.ToArray ();
        int sessUserId = VaultServiceAPISystem.GetSessionUserID ();
        // The array is passed by ref, so the counts in the messages below use its length after the
        // call. If nothing was selected, an empty array is still sent.
        theStatus = VaultAdminServiceAPI.UndoCheckOut ( sessUserId, RepID, "Admin Web Client", ref arReqFiles );

        if ( theStatus == VaultErrorCodes.ERROR_SUCCESS )
        {
            // Example: five rows are selected and one throws while being read, so four are sent,
            // giving "successful for 4 of 5 file(s)".
            if ( Errors > 0 )
            {
                StringBuilder sbMsg = new StringBuilder ();
                sbMsg.Append ( "Undo Check Out successful for " );
                sbMsg.Append ( arReqFiles.Length );
                sbMsg.Append ( " of " );
                sbMsg.Append ( arReqFiles.Length + Errors );
                sbMsg.Append ( " file(s). See server log for more details" );
                ShowFeedbackMessage ( FeedbackMessageType.Information, sbMsg.ToString () );
            }
            else
            {
                // With no errors, a single file gets the short message. Any other count, zero
                // included, gets "n of n files."
                if ( arReqFiles.Length == 1 )
                {
                    ShowFeedbackMessage ( FeedbackMessageType.Success, "Undo Check Out successful." );
                }
                else
                {
                    StringBuilder sbMsg = new StringBuilder ();
                    sbMsg.Append ( "Undo Check Out successful for " );
                    sbMsg.Append ( arReqFiles.Length );
                    sbMsg.Append ( " of " );
                    sbMsg.Append ( arReqFiles.Length );
                    sbMsg.Append ( " files." );
                    ShowFeedbackMessage ( FeedbackMessageType.Success, sbMsg.ToString () );
                }
            }
        }
        else
        {
            ShowErrorMessage ( "An error occurred: " + Helpers.ErrorMessage ( theStatus ) );
        }

        // Runs on success and failure alike, so the confirmation panel is hidden and the links and
        // undo button return before the grid is rebound.
        ResetPageButtons ();

        // refresh the page
        GridViewCheckedOutFiles.DataBind();
    }

    /// <summary>
    /// Reverses the changes ButtonUndoCheckOut_Click makes when it shows the confirmation panel.
    /// Row checkboxes are handled by the callers.
    /// </summary>
    void ResetPageButtons ()
    {
        LinkButtonSelectAll.Enabled = true;
        LinkButtonSelectNone.Enabled = true;
        ButtonUndoCheckOut.Visible = true;
        divConfirm.Visible = false;
    }

    /// <summary>
    /// OK on the confirmation panel proceeds with the selection made before the panel appeared.
    /// </summary>
    protected void ButtonOK_Click ( object sender, EventArgs e )
    {
        PerformUndoCheckout ();
    }

    /// <summary>
    /// Cancel makes no service call and leaves each row's check state as it was, undoing only the
    /// disabling and the panel.
    /// </summary>
    protected void ButtonCancel_Click ( object sender, EventArgs e )
    {
        // reenable the UI
        foreach ( GridViewRow dgr in GridViewCheckedOutFiles.Rows )
        {
            if ( dgr.RowType == DataControlRowType.DataRow )
            {
                CheckBox cbRow = ( CheckBox ) dgr.FindControl ( "CheckBoxRowSelected" );
                cbRow.Enabled = true;
            }
        }
        ResetPageButtons ();
    }
}
