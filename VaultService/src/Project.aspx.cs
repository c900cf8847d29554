/*
 * Serves the page for creating a new project or editing an existing one, and only project
 * administrators may use it. Page_Load fills the form either with blank defaults or with the
 * project fetched from RemoteDragnetService. It also records each existing public group in a
 * Hashtable kept in ViewState under "htGroups", keyed by group ID and holding a dropdown index.
 * GridViewPublicGroups_RowDataBound reads that table to preselect each row's access dropdown, and
 * the dropdown's change handler writes the chosen index back. ButtonSubmit_Click turns every entry
 * holding 1 into the project's public group list before adding or modifying the project.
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
using MantisLib;
using VaultWebLib;

public class Project : VaultPage
{
    protected Panel Panel1;
    protected CustomCaption cc1;
    protected HtmlTableRow trProjectName;
    protected TextBox TextBoxProjectName;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected TextBox TextBoxDescription;
    protected HtmlTableRow trCheckBoxActive;
    protected CheckBox CheckBoxActive;
    protected CheckBox CheckBoxExternal;
    protected CheckBox CheckBoxPublic;
    protected HtmlGenericControl divPublicPrivateItems;
    protected GridView GridViewPublicGroups;
    protected Button ButtonSubmit;
    protected RegularExpressionValidator RegularExpressionValidatorName;
    protected RegularExpressionValidator RegularExpressionValidatorDescription;
    protected HtmlGenericControl error;
    protected Label LabelError;
    protected ObjectDataSource ObjectDataSourcePublicGroups;

    protected void Page_Load ( object sender, EventArgs e )
    {
        // A PID of -1 sends the browser to the new-project URL. Response.Redirect with only a URL
        // ends the response, so nothing below runs.
        if ( PID == -1 )
            Response.Redirect ( "Project.aspx?pid=new" );

        // Checked on every request, postbacks included, before any project is read or written.
        VaultWebLib.Helpers.RequireProjectAdmin();

        // This is here because the 'selected' tab gets 'un-selected' if we refresh the status on the same page for some reason
        if ( this.ViewState [ "Title" ] != null )
            this.Title = (string) this.ViewState [ "Title" ];

        if ( !IsPostBack )
        {
            // -2 selects create mode. The form is empty and the Active row is hidden with Active
            // forced on. No group table is stored, so every group row starts at index 0.
            if ( PID == -2 )
            {
                SetTitle ( "New Project" );
                ButtonSubmit.Text = "Create";
                TextBoxProjectName.Text = "";
                TextBoxDescription.Text = "";
                CheckBoxActive.Checked = true;
                trCheckBoxActive.Visible = false;
                CheckBoxExternal.Checked = false;
                CheckBoxPublic.Checked = false;
                this.ViewState [ "htGroups" ] = null;
            }
            else
            {
                RemoteDragnetService svc = new RemoteDragnetService();
                MantisProject proj = null;
                int theStatus = svc.GetProject(PID, out proj);
                // On any non-success status the form is left unfilled and no group table is
                // stored; only the error is shown.
                if ( theStatus != DragnetErrorCodes.DRAGNET_SUCCESS )
                {
                    show_error ( "Error: Invalid or Unknown Project" );
                }
                else
                {
                    SetTitle ( proj.Name );
                    ButtonSubmit.Text = "Save";
                    TextBoxProjectName.Text = proj.Name;
                    TextBoxDescription.Text = proj.Description;
                    CheckBoxActive.Checked = proj.Active;
                    CheckBoxExternal.Checked = proj.AllowExternalSubmission;
                    CheckBoxPublic.Checked = proj.AllowPublicItems;

                    // Each public group is stored with value 1, the dropdown index that
                    // ButtonSubmit_Click treats as public. Hashtable.Add throws if the same group
                    // ID appears twice.
                    Hashtable htGroups = new Hashtable ();
                    foreach ( MantisGroup pubGroup in proj.PublicGroups )
                    {
                        htGroups.Add ( pubGroup.ID, 1 );
                    }

                    this.ViewState [ "htGroups" ] = htGroups;
                }
            }
        }
        // Runs on every request, so the grid's enabled state always follows the checkbox,
        // including its posted-back value.
        GridViewPublicGroups.Enabled = CheckBoxPublic.Checked;
    }

    /// <summary>
    /// Picks the starting index of each data row's access dropdown. It uses the index stored for
    /// that row's group ID, or 0 when the group has no entry or no table exists. Example: a project
    /// whose public groups are 4 and 9 gets index 1 on those two rows and 0 on all others.
    /// </summary>
    protected void GridViewPublicGroups_RowDataBound (object sender, GridViewRowEventArgs e )
    {
        if ( e.Row.RowType != DataControlRowType.DataRow )
            return;

        DropDownList ddl = ( DropDownList ) e.Row.FindControl ( "DropDownListGroupAccess" );

        int selectedIndex = 0;
        
        if ( this.ViewState [ "htGroups" ] != null )
        {
            Hashtable htGroups = (Hashtable)this.ViewState [ "htGroups" ];

            ProjectPublicGroupData pubGroup = (ProjectPublicGroupData) e.Row.DataItem;
            if ( htGroups [ pubGroup.ID ] != null )
                selectedIndex = (int) htGroups [ pubGroup.ID ];
        }

        ddl.SelectedIndex = selectedIndex;
    }

    protected void CheckBoxPublic_OnCheckedChanged ( object sender, EventArgs e )
    {
        GridViewPublicGroups.Enabled = CheckBoxPublic.Checked;
    }

    /// <summary>
    /// Finds the grid row that owns the sending dropdown by comparing each row's dropdown to the
    /// sender. It reads that row's group ID from its hidden field and records the new index against
    /// it. Int32.Parse throws if the hidden value is not a whole number.
    /// </summary>
    protected void GridViewDropDownListGroupAccess_OnSelectedIndexChanged ( object sender, EventArgs e )
    {
        DropDownList ddl = (DropDownList)sender;
        int iAccessLevel = ddl.SelectedIndex;

        foreach ( GridViewRow gvr in GridViewPublicGroups.Rows )
        {
            if ( gvr.RowType == DataControlRowType.DataRow )
            {
                DropDownList thisDDL = ( DropDownList ) gvr.FindControl ( "DropDownListGroupAccess" );
                if ( thisDDL.Equals ( ddl ) == true )
                {
                    HiddenField hfID = ( HiddenField ) gvr.FindControl ( "HiddenFieldID" );
                    int iID = Int32.Parse ( hfID.Value );
                    Hashtable htGroups = (Hashtable)this.ViewState [ "htGroups" ];

                    // In create mode no table exists yet, so the first change creates one.
                    if ( htGroups == null )
                    {
                        htGroups = new Hashtable ();
                    }

                    if ( htGroups [ iID ] != null )
                    {
                        htGroups [ iID ] = iAccessLevel;
                    }
                    else
                    {
                        htGroups.Add ( iID, iAccessLevel );
                    }
                    // Writing the table back is what stores a newly created one. The loop stops at
                    // the first matching row.
                    this.ViewState [ "htGroups" ] = htGroups;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the title in ViewState so Page_Load can restore it on later postbacks, and mirrors it
    /// into the caption control.
    /// </summary>
    void SetTitle ( string s )
    {
        this.ViewState["Title"] = s;
        this.Title = s;
        cc1.Text = s;
    }

    protected void show_error ( string msg )
    {
        ShowErrorMessage ( msg );
    }

    protected void ButtonReturn_Click ( object sender, EventArgs e )
    {
        Response.Redirect ( "Projects.aspx" , true );
    }

    /// <summary>
    /// Builds a MantisProject from the form fields and the group table. It adds the project when
    /// the requested PID is -2 and otherwise modifies the project with that ID.
    /// </summary>
    protected void ButtonSubmit_Click ( object sender, EventArgs e )
    {
        MantisProject proj = new MantisProject ();
        proj.Name = TextBoxProjectName.Text;
        proj.Description = TextBoxDescription.Text;
        proj.Active = CheckBoxActive.Checked;
        proj.AllowExternalSubmission = CheckBoxExternal.Checked;
        proj.AllowPublicItems = CheckBoxPublic.Checked;
        MantisGroupColl pubGroups = new MantisGroupColl ();

        Hashtable htGroups = ( Hashtable ) this.ViewState [ "htGroups" ];
        if ( htGroups != null )
        {
            foreach ( DictionaryEntry de in htGroups )
            {
                // Only index 1 counts as public, so a group set back to 0 stays in the table but
                // is left out. Example: {4:1, 9:0, 12:1} yields groups 4 and 12.
                if ( (int)de.Value == 1 )
                {
                    MantisGroup mg = new MantisGroup ();
                    mg.ID = (int)de.Key;
                    mg.ProjectID = Helpers.RequestedPID ();
                    pubGroups.Add ( mg );
                }
            }
        }

        // With no public groups selected, PublicGroups keeps whatever a new MantisProject holds
        // rather than an empty collection.
        if ( pubGroups.Count > 0 )
            proj.PublicGroups = pubGroups;

        RemoteDragnetService svc = new RemoteDragnetService();
        int pid = Helpers.RequestedPID ();
        if (pid == -2)
        {
            int theStatus = svc.AddProject(proj);
            if ( theStatus != DragnetErrorCodes.DRAGNET_SUCCESS )
            {
                show_error ( "Error: Could not add project." );
                return;
            }

            // after adding, go back to projects page
            Response.Redirect ( "Projects.aspx" ,true);
        }
        else
        {
            proj.ID = pid;
            int theStatus = svc.ModifyProject(proj);
            if ( theStatus != DragnetErrorCodes.DRAGNET_SUCCESS )
            {
                show_error ( "Error: Could not modify project." );
                return;
            }
            // Edit mode stays on the page and reports success. On failure the controls keep the
            // values the user posted.
            ShowFeedbackMessage ( FeedbackMessageType.Success, "The settings have been saved." );
        }
    }
}
