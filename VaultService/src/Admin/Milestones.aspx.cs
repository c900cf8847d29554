/*
 * Lists the milestones of one project and lets project admins delete them through a confirmation
 * popup on each row. Page_Load checks access, points the add link at the current project, and
 * turns on the add link and the last grid column for project admins. RowCreated gives each row's
 * popup its own client behavior ID, and the confirm button's click deletes the milestone through
 * the remote service, then reselects and rebinds the grid. GetMilestoneName looks up one name by
 * fetching the project's full milestone list.
 */
using System;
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
using MantisLib;

namespace VaultService.Admin
{
    public class Milestones : VaultPage
    {
        protected CustomCaption cc1;
        protected HyperLink HyperLinkAdd;
        protected GridViewToujours GridViewMilestones;
        protected ObjectDataSource ObjectDataSourceMilestones;

        /// <summary>
        /// Kept in PageState under its own key; the getter unboxes the stored object as an int.
        /// </summary>
        protected int ProjectID
        {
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

        /// <summary>
        /// The admin check runs before anything else on every request, including postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Helpers.RequireProjectAdmin();

            HyperLinkAdd.NavigateUrl = "Milestone.aspx?pid=" + PID;

            // Only on the first request: a non-admin leaves the add link and the last column as
            // the markup set them.
            if (!IsPostBack)
            {
                if (VaultAdminServiceAPI.IsUserProjectAdmin())
                {
                    HyperLinkAdd.Enabled = true;
                   GridViewMilestones.Columns[GridViewMilestones.Columns.Count - 1].Visible = true;
                }
            }

        }

        /// <summary>
        /// The milestone to delete comes from the button's CommandArgument, so int.Parse throws if
        /// the markup binds a non-numeric value. The project is PID, not the argument.
        /// </summary>
        protected void ButtonDelete_OK_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            int delID = int.Parse(b.CommandArgument);
            b.Visible = false;

            RemoteDragnetService service = new RemoteDragnetService();

            service.DeleteMilestone(PID, delID);

            // Reselecting and rebinding makes the deleted row drop out of the grid in this same
            // response.
            ObjectDataSourceMilestones.Select();
            GridViewMilestones.DataBind();
        }

        /// <summary>
        /// Fetches every milestone of project pid and returns the Name of the first one whose ID
        /// equals mid. For example, with IDs 3 and 7 and mid 7, it returns the second name. A
        /// nonzero service result throws, and so does a list with no match.
        /// </summary>
        public string GetMilestoneName(int pid, int mid)
        {
            RemoteDragnetService service = new RemoteDragnetService();
            MantisMilestone[] milestones = null;
            int rc = service.ListMilestones(pid, out milestones);

            if (rc != 0) throw new Exception(String.Format("Could not fetch milestones for project ID='{0}'.", pid));

            foreach (MantisMilestone ms in milestones)
            {
                if (ms.ID == mid)
                    return ms.Name;
            }

            throw new Exception(String.Format("Milestone ID='{0}' in Project ID='{1}' not found.", mid, pid));
        }

        /// <summary>
        /// Takes a boxed worker object, so any other argument type throws InvalidCastException; it
        /// returns whatever the worker's DeleteMilestone returns.
        /// </summary>
        static object DeleteMilestone(object param)
        {
            RemoteDragnetService_DeleteMilestoneViaWorker rd = (RemoteDragnetService_DeleteMilestoneViaWorker)param;
            return rd.DeleteMilestone();
        }

        protected void GridViewMilestones_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Rows that have no bound data item are skipped, because the milestone ID is read from
            // DataItem.
            if (e.Row.RowType == DataControlRowType.DataRow && e.Row.DataItem != null)
            {
                AjaxControlToolkit.ModalPopupExtender popupDeleteMessage = e.Row.FindControl("LinkButtonDelete_ModalPopupExtender") as AjaxControlToolkit.ModalPopupExtender;

                // Page ClientID plus milestone ID makes the ID unique per row. For example,
                // ClientID "ctl" and milestone 12 give "pcectl12".
                string behaviorID = "pce" + this.ClientID + ((MilestoneData)e.Row.DataItem).ID;

                popupDeleteMessage.BehaviorID = behaviorID;
            }
        }
    }
}
