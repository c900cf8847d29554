/*
 * Manages which groups can reach one project. Page_Load sends requests without a project id to the
 * default project, requires project admin rights, restores the page title from view state, and
 * hides the groups and users section for project 0. On the first load only, it sets the title and
 * sorts the users grid. Each time the groups grid binds, its footer dropdown is filled with the
 * groups not yet assigned. The insert button reads that dropdown, adds the assignment with the
 * chosen rights and rebinds the grid.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultLib;
using MantisLib;

namespace VaultService.Admin 
{
	public partial class ProjectAccess : VaultWebLib.VaultPage 
	{
		/// <summary>
		/// The title goes into view state because Page_Load reads it back from there on postbacks,
		/// when SetTitle is not called again. It is also copied to the master page's inner title.
		/// </summary>
		private void SetTitle(string s)
		{
			ViewState["Title"] = s;
			Title = s;
			AdminMaster master = Page.Master as AdminMaster;
			master.InnerPageTitle = Title;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
            // A result of -1 leads to a redirect with PID=default. Passing true ends the current
            // response, so nothing below runs for that request.
            if( VaultWebLib.Helpers.RequestedPID(Request) == -1 )
            {
                Response.Redirect("ProjectAccess.aspx?PID=default", true);
            }

			VaultWebLib.Helpers.RequireProjectAdmin();

			if ( ViewState["Title"] != null )
			{
				Title = (string)ViewState["Title"];
			}

			// Project 0 holds the default project settings, as the title below shows. The section
			// is hidden on every request, postbacks included.
			if ( PID == 0 )
			{
				divGroupsAndUsers.Visible = false;
			}

			if ( IsPostBack == false )
			{
				if ( PID == 0 )
				{
					SetTitle("Project Access - Default Project Settings");
				}
				else
				{
					SetTitle("Project Access - " + VaultWebLib.Helpers.ProjectName(PID));
				}
					
				// This runs only on the first load. Postbacks keep whatever sort the grid already
				// holds.
				GridViewUsers.Sort("Name", SortDirection.Ascending);
			}
		}

		protected void GridViewGroups_DataBound(object sender, EventArgs e)
		{
			DropDownList ddl = null;
			if ( GridViewGroups.FooterRow != null )
			{
				ddl = (DropDownList)GridViewGroups.FooterRow.FindControl("DropDownListGroups");
			}
			// The GridView still has a FooterRow even when there is no data.
			// No data = nothing in the DropDownList, so there's nothing to do here.
			if ( null == ddl )
				return;

			VaultGroupSummary[] allGroups;
			// Both lists are read for the same PID. If either code is nonzero the footer is left
			// untouched, and the first failing call's message is shown.
			int err1 = VaultServiceAPILib.VaultAdminServiceAPI.GetGroupsForProj(PID, out allGroups);
			VaultGroupSummary[] assignedGroups;
			int err2 = VaultServiceAPILib.VaultAdminServiceAPI.GetGroupsWithAssignmentsForProject(PID, out assignedGroups);
			if ( err1 != 0 || err2 != 0 )
			{
				string s;
				if ( err1 != 0 )
					s = "An error occurred getting Groups for this Project: " + VaultWebLib.Helpers.ErrorMessage(err1);
				else
					s = "An erro occurred getting Groups' Assignments: " + VaultWebLib.Helpers.ErrorMessage(err2);
				ShowErrorMessage(s);
				return;
			}
			
			// A group counts as unassigned when no assigned group has its GroupID. For example,
			// all groups {1,5,7} with assigned {7} adds only 5, because 1 is skipped above.
			ArrayList unassignedGroups = new ArrayList();
			foreach ( VaultGroupSummary group in allGroups )
			{
				if ( group.GroupID == 1 )
				{
					// Skip the admin group.  It shouldn't be here, but just in case.
					continue;
				}

				bool found = false;
				foreach ( VaultGroupSummary assignedGroup in assignedGroups )
				{
					if ( assignedGroup.GroupID == group.GroupID )
					{
						found = true;
						break;
					}
				}
				if ( !found )
				{
					unassignedGroups.Add(new ListItem(group.FullName, group.GroupID.ToString()));
				}
			}
			// Sorting by display text before adding the items makes the dropdown alphabetical.
			unassignedGroups.Sort(new VaultWebLib.Helpers.ListItemTextComparer());
			foreach ( ListItem item in unassignedGroups )
			{
				ddl.Items.Add(item);
			}

			// The footer insert row is shown only while at least one group is left to add.
			GridViewGroups.ShowFooter = ( ddl.Items != null && ddl.Items.Count > 0 );
		}

		protected void GridViewGroups_RowDeleted(object sender, EventArgs e)
		{
			Response.Redirect("ProjectAccess.aspx?pid=" + Request.Params["pid"], true);
		}

		/// <summary>
		/// After the insert, rebinding runs GridViewGroups_DataBound again, so the new group drops
		/// out of the dropdown.
		/// </summary>
		protected void ButtonInsert_Click(object sender, EventArgs e)
		{
			DropDownList ddl = (DropDownList)GridViewGroups.FooterRow.FindControl("DropDownListGroups");
			int gid = int.Parse(ddl.SelectedValue);
			DropDownList ddlNewRights = (DropDownList)GridViewGroups.FooterRow.FindControl("DropDownListNewGroupAssignmentRights");
			PermissionVal defRights = ToProjectAccess(ddlNewRights.SelectedIndex);
			VaultWebLib.ProjectAccessForGroupData.Insert(gid, defRights);
			((GridView)GridViewGroups).DataBind();
		}

		/// <summary>
		/// Maps the position in the rights dropdown to a permission: 3 gives Access, 2 gives Deny
		/// and 1 gives ReadOnly. Any other index, 0 included, gives Inherit. The dropdown's item
		/// order must match this mapping.
		/// </summary>
		private static PermissionVal ToProjectAccess(int index)
		{
			switch (index)
			{
				case 3:
				{
					return PermissionVal.PermissionAccess;
				}

				case 2:
				{
					return PermissionVal.PermissionDeny;
				}

				case 1:
				{
					return PermissionVal.PermissionReadOnly;
				}
			}
			return PermissionVal.PermissionInherit;
		}
	}
}
