/*
 * Lets a global administrator copy one user's rights assignments onto another user, using two
 * views: a selection view with two user lists and a confirmation view. OnInit fills both lists on
 * the first request. ButtonOK_Click checks the choices and switches to the confirmation view.
 * ButtonOK2_Click makes the copy and returns to the users page, or goes back to the selection view
 * and shows the error.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultWebLib;

namespace VaultService.Admin
{
	public class CopyRights: VaultPage
	{
		protected MultiView MultiViewCopyRights;
		protected View ViewCopyRights;
		protected HtmlGenericControl liItemTrackingProjectAccess;
		protected DropDownList DropDownListFrom;
		protected DropDownList DropDownListTo;
		protected Button ButtonOK;
		protected Button ButtonCancel;
		protected View ViewConfirmCopyRights;
		protected Label LabelTo;
		protected Label LabelFrom;
		protected Button ButtonOK2;
		protected Button ButtonCancel2;

		//////////////////////////////////////////////////////////////////////
        protected void Page_Load(Object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any handler on the page acts.
            Helpers.RequireGlobalAdmin();

            liItemTrackingProjectAccess.Visible = Brander.IsVaultPro();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            AdminMaster admin = Page.Master as AdminMaster;
            admin.InnerPageTitle = "Copy Rights";
            Page.Title = "Copy Rights";

            // The lists are filled only once; on postbacks their items come back from view state,
            // so the chosen values are still there for ButtonOK2_Click.
            if (! Page.IsPostBack)
            {
                VaultUserColl arr = new VaultUserColl();
                int error = VaultAdminServiceAPI.GetUserList(ref arr);
                if (error != 0)
                    throw new Exception(Helpers.ErrorMessage(error));

                foreach (VaultUser u in arr)
                {
                    // The user whose ID is 1 is left out of both lists, so it can be neither the
                    // source nor the target.
                    if (u.UserID != 1)
                   {
                      DropDownListFrom.Items.Add(new ListItem(u.Login, u.UserID.ToString()));
                       DropDownListTo.Items.Add(new ListItem(u.Login, u.UserID.ToString()));
                   }
               }
            }
        }

        //////////////////////////////////////////////////////////////////////
        protected void ButtonOK_Click(Object sender, EventArgs e)
        {
            // An index of 0 counts as no choice, so the first item of either list is rejected.
            if (DropDownListFrom.SelectedIndex == 0)
            {
                ShowErrorMessage("Please select a user for copying from.");
                return;
            }

            if (DropDownListTo.SelectedIndex == 0)
            {
                ShowErrorMessage("Please select a user for copying to.");
                return;
            }

            // Index 1 is ViewConfirmCopyRights; ButtonCancel2_Click and a failed copy set it back
            // to 0.
            MultiViewCopyRights.ActiveViewIndex = 1;
            Title = "Overwrite " + DropDownListTo.SelectedItem.Text + "'s Rights Assignments?";
            LabelFrom.Text = DropDownListFrom.SelectedItem.Text;
            LabelTo.Text = DropDownListTo.SelectedItem.Text;
        }

        protected void ButtonCancel_Click(Object sender, EventArgs e)
        {
            Response.Redirect("../Users.aspx", true);
        }

        protected void ButtonOK2_Click(Object sender, EventArgs e)
        {
            // The values are the user IDs, stored as strings when OnInit filled the lists.
            int fromID = Int32.Parse(DropDownListFrom.SelectedValue);
            int toID = Int32.Parse(DropDownListTo.SelectedValue);

            int error = VaultAdminServiceAPI.CopyRights(fromID, toID);
            if (error != 0)
            {
                MultiViewCopyRights.ActiveViewIndex = 0;
                ShowErrorMessage("An error occurred copying rights: " + Helpers.ErrorMessage(error));
                return;
            }

            Response.Redirect("../Users.aspx", true);
        }

        protected void ButtonCancel2_Click(Object sender, EventArgs e)
        {
            MultiViewCopyRights.ActiveViewIndex = 0;
        }
	}

}
