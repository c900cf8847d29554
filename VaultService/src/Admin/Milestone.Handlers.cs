/*
 * Handles the page for creating or editing a milestone of a project. The "mid" request parameter
 * picks the mode: a missing or unparsable value means a new milestone, and any other value loads
 * that milestone through RemoteDragnetService into the form. On submit, the date text is parsed
 * again and a MantisMilestone is built from the form. It is then added or modified, and the user
 * is redirected to the milestone list. The original name and the page title are kept in page state
 * and view state so that they survive postbacks. Failures replace the form with an error view.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MantisLib;

using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

using VaultWebLib;

namespace VaultService.Admin
{
	/// <summary>
	/// Milestone Class
	/// </summary>
    public partial class Milestone : VaultWebLib.VaultPage
	{
		#region Object Members
        
        /// <summary>
        /// ModifyMilestoneOriginalName property.
        /// </summary>
        protected string ModifyMilestoneOriginalName
        {
            get
            {
                // Holds the milestone's name as first loaded, or an empty string for a new one.
                // The modify error message uses it to name the milestone and to detect a rename.
                return (string)this.PageState["ModifyMilestoneOriginalName"];
            }
            set
            {
                this.PageState["ModifyMilestoneOriginalName"] = value;
            }
        }
		
		#endregion

		/// <summary>
		/// Page_Load method.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <remarks>
		/// Provide initial management of the controls at page load.
		/// </remarks>
        protected void Page_Load(object sender, System.EventArgs e)
		{
            // PID values of -1 and -2 are rejected with the error view before the project admin
            // check runs.
            if ((this.PID == -1) ||
                (this.PID == -2))
            {
                this.show_error("Error: Invalid Project ID");
                return;
            }

            Helpers.RequireProjectAdmin();

			// SetTitle stores the title in ViewState; on each postback it is applied to the page
			// again here.
			if (this.ViewState["Title"] != null)
				this.Title = (string)this.ViewState["Title"];

			if (this.IsPostBack == false)
			{
                this.Calendar1.Visible = false;
                this.LabelGoalDateError.Visible = false;
                string pName = Helpers.ProjectName(this.PID);
                // _getMilestoneId returns -1 when "mid" is missing or not an integer, which
                // selects the create path.
                int mID = this._getMilestoneId();
                if (mID == -1) //new milestone
                {
                    this.ModifyMilestoneOriginalName = "";
                    this.SetTitle("New Milestone - " + pName);
                    this.ButtonSubmit.Text = "Create";
                    this.TextBoxMilestoneName.Text = "";
                    this.TextBoxMilestoneDate.Text = "";
                    this.TextBoxMilestoneDescription.Text = "";
                    this.CheckBoxActive.Checked = true;
                    // A new milestone always starts active, because the checkbox was set to
                    // checked above and its row is hidden.
                    trCheckBoxActive.Visible = false; // only show this checkbox on modify 
                }
                else //modify milestone
                {
					RemoteDragnetService ws = new RemoteDragnetService();
					MantisLib.MantisMilestone theMilestone = null;
					// A nonzero result, for example for an ID not in this project, shows the error
					// view and stops before any field is filled.
					int retVal = ws.GetMilestone(this.PID, mID, out theMilestone);
					if (retVal != 0)
					{
                        this.show_error("Error: Invalid or Unknown Milestone ID for Project \'" + HttpUtility.HtmlEncode(pName) + "\'");
						return;
					}

                    this.ModifyMilestoneOriginalName = theMilestone.Name;
                    this.SetTitle(theMilestone.Name + " - " + pName);
                    this.ButtonSubmit.Text = "Save";
                    this.TextBoxMilestoneName.Text = theMilestone.Name;
                    // The goal date is shown as day, abbreviated month name and four-digit year.
                    // This is the same text format that the calendar handler writes into this box.
                    this.TextBoxMilestoneDate.Text = theMilestone.GoalDate.ToString("dd-MMM-yyyy");
                    this.TextBoxMilestoneDescription.Text = theMilestone.Description;
                    this.CheckBoxActive.Checked = theMilestone.Active;
                    this.CheckBoxActive.Visible = true;
                    this.trCheckBoxActive.Visible = true;
                }            
			}
		}

		#region Page Events

		/// <summary>
		/// Calendar1_SelectionChanged method.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Calendar1_SelectionChanged(object sender, System.EventArgs e) {
            string strDateSelected = Calendar1.SelectedDate.GetDateTimeFormats('d')[0];
            // Rebuilding the date from year, month and day drops any time of day before
            // formatting.
            DateTime dt = new DateTime(Calendar1.SelectedDate.Year, Calendar1.SelectedDate.Month, Calendar1.SelectedDate.Day);
            string s = dt.ToString("dd-MMM-yyyy");
            this.TextBoxMilestoneDate.Text = s;
            this.LabelGoalDateError.Visible = false;
        }        
        protected void ImageButtonCalendar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            this.trCalendarRow.Visible = true;
            Calendar1.Visible = true;
            // The calendar is positioned only when the box has text. If that text does not parse,
            // the selection falls back to the current time and the visible month is left
            // unchanged.
            if (this.TextBoxMilestoneDate.Text != String.Empty)
            {
                DateTime df;
                bool bSelectedDateIsValid = MantisLibUtils.ParseDate(this.TextBoxMilestoneDate.Text, out df);
                if (bSelectedDateIsValid)
                {
                    Calendar1.VisibleDate = df;
                    Calendar1.SelectedDate = df;
                }
                else
                {
                    Calendar1.SelectedDate = DateTime.Now;
                }
            }
        }
		/// <summary>
		/// ButtonSubmit_Click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <remarks>
		/// Collect user entries, perform actions.
		/// </remarks>
		protected void ButtonSubmit_Click(object sender, System.EventArgs e)
		{
			// If there are validation errors, abort.
			if (this.Page.IsValid == false)
				return;

            // Validate user input dates with Date Time picker.
            DateTime d;
            // The date is parsed again here, so text typed by hand that the parser rejects stops
            // the submit and shows the date error label.
            bool isValidDate = MantisLibUtils.ParseDate(this.TextBoxMilestoneDate.Text, out d);
            if (isValidDate == false)
            {
                this.LabelGoalDateError.Visible = true;
                return;
            }            
			MantisLib.MantisMilestone m = new MantisLib.MantisMilestone();
			m.Name = this.TextBoxMilestoneName.Text;
            m.GoalDate = d;
			m.Description = this.TextBoxMilestoneDescription.Text;
			m.Active = this.CheckBoxActive.Checked;
			// The project ID comes from Helpers.RequestedPID, while the modify path below
			// redirects using this.PID.
			m.ProjectID = Helpers.RequestedPID();

			RemoteDragnetService ws = new RemoteDragnetService();
            int mID = this._getMilestoneId();

            if (mID == -1) //new milestone
            {
                int retVal = ws.AddMilestone(m.ProjectID, m);
                if (retVal != 0)
                {
                    this.show_error("An error occurred trying to create the milestone \'" + HttpUtility.HtmlEncode(m.Name) + "\'.<br /><br />Please verify that you have admin access to this project and that there are no existing milestones with the same name.");
                    return;
                }
                // Redirect with endResponse true ends the request, so no code after it in this
                // branch runs.
                Response.Redirect(String.Format("Milestones.aspx?pid={0}", m.ProjectID), true);
            }
            else //modifying an existing milestone
            {
                m.ID = mID;
                int retVal = ws.ModifyMilestone(m.ProjectID, m);
				if (retVal != 0)
				{
                    string warning = "An error occurred trying to modify the milestone \'" + HttpUtility.HtmlEncode(this.ModifyMilestoneOriginalName) + "\'.<br /><br />Please verify that you have admin access to this project.";
					// Extra hints are added only for the changes that apply: a rename adds a
					// name-clash hint, and a deactivation adds an open-items hint.
					if (m.Name != this.ModifyMilestoneOriginalName)
                        warning += "  If you are renaming this milestone, verify that there are no existing milestones with the new name.";
                    if (m.Active == false)
                        warning += "  If you are de-activating it, verify that there are no active items (with status \'open\' or \'completed\') associated with this milestone.";
                    this.show_error(warning);
					return;
				}
                Response.Redirect(String.Format("Milestones.aspx?pid={0}", this.PID), true);

            }
		}

		/// <summary>
		/// ButtonReturn_Click method.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        protected void ButtonReturn_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(String.Format("Milestones.aspx?pid={0}", Helpers.RequestedPID()), true);
        }

		#endregion
		#region Methods

		/// <summary>
		/// SetTitle method.
		/// </summary>
		/// <param name="s"></param>
		/// <remarks>
		/// Sets the page title in a manner that works for MS-IE and NS-Nav.
		/// </remarks>
		private void SetTitle(string s)
		{
			// The title is written to ViewState for later postbacks, to the page title, and to the
			// caption control, so all three stay in step.
			this.ViewState["Title"] = s;
			this.Title = s;
			this.cc1.Text = s;
		}

		/// <summary>
		/// show_error method.
		/// </summary>
		/// <param name="msg"></param>
		/// <remarks>
		/// Display the error view with a message.
		/// </remarks>
		protected void show_error(string msg) {
			this.LabelError.Text = msg;
            // Switches the MultiView to index 1, which replaces the form with the view that holds
            // LabelError.
            this.MultiViewMilestone.ActiveViewIndex = 1;
		}

		/// <summary>
		/// Find and return the MilestoneId, if any.
		/// Used to switch between 'add' and 'modify' states.
		/// </summary>
		/// <returns></returns>
		/// <remarks>
		/// Get the controller from the query string of the calling
		/// form.
		/// </remarks>
		private int _getMilestoneId()
		{
				try
				{
					// int.Parse throws on a null or non-numeric value, and the catch turns both
					// cases into -1. For example, "mid=7" gives 7 and "mid=abc" gives -1.
					return (int.Parse(Request.Params["mid"]));
				}
				catch
				{
					return -1;
				}
			}

		#endregion

	}
}
