/*
 * Runs a repository admin page for folder security: it lists group rights on a selected folder and
 * lets the admin assign a right to a group that has none there yet. On the first load it fetches
 * the repository info, then shows either the security table or the notice that folder security is
 * off. Each time the groups grid binds, the users grid rebinds too, and the group dropdown is
 * rebuilt from the repository's groups minus those already assigned on the selected path. An
 * insert writes through FolderRightsAssignmentData and rebinds the groups grid, which refills the
 * dropdown through that same handler. The hide-users checkbox value is kept in PageState and
 * restored on the next first load.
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
using VaultServiceAPILib;
using VaultWebLib;
using VaultServiceBase;

namespace VaultService {
	public class FolderSecurity : VaultPage {
		protected HtmlTable tableSecurity;
		protected WebRepository WebRepository1;
		protected GridViewToujours GridViewGroups;
		protected HtmlTable tablefooter;
		protected DropDownList DropDownListGroups;
		protected DropDownList DropDownListRights;
		protected Button ButtonInsert;
		protected HideInactiveUsersCheckbox HideInactiveUsersCheckbox0;
		protected CheckBox CheckBoxHideUsersWithoutRepAccess;
		protected GridView GridViewUsers;
		protected ObjectDataSource ObjectDataSourceUsers3;
		protected HtmlGenericControl nosecurity;
		protected Button ButtonGoToRepositoryPage;
		protected ObjectDataSource ObjectDataSourceGroups;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			AdminMaster inMaster = this.Page.Master as AdminMaster;
			inMaster.InnerPageTitle = "Folder Security - " + Helpers.RepName(RepID);
			Page.Title = "Folder Security - " + Helpers.RepName(RepID);
		}

		/// <summary>
		/// The admin check runs on every request, postbacks included, before any repository data is
		/// read.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			Helpers.RequireRepositoryAdmin();

			if(!IsPostBack) {
				// The checkbox is restored only on the first load; on postbacks the control keeps
				// its own posted state.
				if(PageState["HideUsersWithoutAccess"] != null) {
					CheckBoxHideUsersWithoutRepAccess.Checked = (bool)PageState["HideUsersWithoutAccess"];
				}
			}

			if(!IsPostBack) {
				VaultRepositoryInfo repInfo = new VaultRepositoryInfo();
				repInfo.RepID = RepID;
				int result = VaultAdminServiceAPI.GetLatestRepositoryInfo(RepID, ref repInfo);
				if(result != 0) {
					this.ShowErrorMessage("An error occurred loading Repository Info: " + Helpers.ErrorMessage(result));
					return;
				}
				if(!repInfo.FolderSecurityEnabled) {
					this.tableSecurity.Visible = false;
					this.nosecurity.Visible = true;
				} else {
					this.tableSecurity.Visible = true;
					this.nosecurity.Visible = false;
					// The tree starts with the path "$" selected, and the rights listing in
					// GridViewGroups_DataBound is taken for that path.
					WebRepository1.SelectedPath = "$";
				}
			}
		}

		protected void GridViewGroups_DataBound(object sender, EventArgs e) {
			// the users' rights inherited from a group change with the groups' rows
			GridViewUsers.DataBind();
			DropDownListGroups.Items.Clear();
			VaultGroupSummary[] groups = null;
			VaultFolderRightsItemColl succeededRep = new VaultFolderRightsItemColl();
			VaultFolderRightsItemColl failedRep = new VaultFolderRightsItemColl();

			// Both calls always run; if both fail, only the groups error is shown, and the
			// dropdown stays empty either way, so the footer is hidden.
			int result = VaultAdminServiceAPI.GetGroupsForRep(RepID, out groups);
			int failedresult = VaultAdminServiceAPI.ListRightsByFolder(RepID, WebRepository1.SelectedPath, ref succeededRep, ref failedRep);
			if(result != 0 || failedresult != 0) {
				if(result != 0) {
					this.ShowErrorMessage("An error occurred getting Groups for this Repository: " + Helpers.ErrorMessage(result));
				} else {
					this.ShowErrorMessage("An error occurred getting Groups' Assignments: " + Helpers.ErrorMessage(failedresult));
				}
			} else {
				ArrayList items = new ArrayList();
				foreach(VaultGroupSummary group in groups) {
					// The group with ID 1 is never offered.
					if(group.GroupID != 1) {
						bool bIsInList = false;
						// A group is offered only if no succeeded rights item for the path carries
						// its ID; failed items are ignored. Example: groups 2, 3 and 4, with a
						// rights item for 3, leave 2 and 4 in the dropdown.
						foreach(VaultFolderRightsItem folderitem in succeededRep) {
							if(folderitem.GroupID == group.GroupID) {
								bIsInList = true;
								break;
							}
						}
						if(!bIsInList) {
							items.Add(new ListItem(group.FullName, group.GroupID.ToString()));
						}
					}
				}

				// Items are sorted by display text before they are added, so the dropdown order
				// does not depend on the order the service returns them in.
				items.Sort(new Helpers.ListItemTextComparer());
				foreach(ListItem item in items) {
					DropDownListGroups.Items.Add(item);
				}
			}

			tablefooter.Visible = DropDownListGroups.Items != null && DropDownListGroups.Items.Count > 0;
		}
		protected void ButtonInsert_Click(object sender, EventArgs e) {
			string folderpath = WebRepository1.SelectedPath;
			// The value parsed here is the group ID stored as each item's value when the dropdown
			// was filled.
			int groupid = int.Parse(DropDownListGroups.SelectedValue);
			string rights = DropDownListRights.SelectedValue;
			FolderRightsAssignmentData.Insert_Groups(folderpath, rights, groupid);
			// Rebinding fires GridViewGroups_DataBound, which drops the newly assigned group from
			// the dropdown.
			GridViewGroups.DataBind();
		}

		protected void CheckBoxHideUsersWithoutRepAccess_CheckedChanged(object sender, EventArgs e) {
			// Saved so that Page_Load can restore it on the next non-postback visit.
			PageState["HideUsersWithoutAccess"] = CheckBoxHideUsersWithoutRepAccess.Checked;
		}
		protected void ButtonGoToRepositoryPage_Click(object sender, EventArgs e) {
			Response.Redirect("Repository.aspx?repid=" + RepID);
		}
	}
}
