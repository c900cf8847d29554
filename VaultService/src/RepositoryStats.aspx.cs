/*
 * Runs a repository admin page that shows a repository's revision, folder and file counts and its
 * tree, disk and database sizes. A request without a repository ID is redirected to itself with
 * RepID=default. The title is set from the repository name on the first load and kept in
 * ViewState, so postbacks restore it without fetching again.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VaultWebLib;
using VaultServiceAPILib;
using VaultLib;
using VaultService;
using VaultServiceSQL;
using VaultServiceBase;

namespace VaultService {
	public class RepositoryStats : VaultPage {
		protected MultiView MultiViewRepository;
		protected View ViewRepository;
		protected CustomCaption cc1;
		protected Label LabelRevisions;
		protected Label LabelFolders;
		protected Label LabelFiles;
		protected Label LabelTreeSize;
		protected Label LabelDiskSpaceNeeded;
		protected Label LabelDatabaseSize;

		void SetTitle(string s) {
			// The stats are loaded only on the first request, so ViewState is what carries the
			// title through postbacks.
			ViewState["Title"] = s;
			Title = s;
			cc1.Text = s + " Statistics";
		}
		protected void Page_Load(object sender, EventArgs e) {
			// The redirect for an ID of -1 comes before the admin check.
			if(Helpers.RequestedRepID(Request) == -1) {
				Response.Redirect("RepositoryStats.aspx?RepID=default");
			}
			Helpers.RequireRepositoryAdmin();

			if(ViewState["Title"] != null) {
				Title = (string)ViewState["Title"];
			}

			if(!IsPostBack) {
				VaultRepositoryInfo repInfo = new VaultRepositoryInfo();
				repInfo.RepID = RepID;
				int result = VaultAdminServiceAPI.GetRepositoryInfoAll(RepID, ref repInfo);
				if(result != 0) {
					this.ShowErrorMessage("An error occurred loading Repository Info: " + Helpers.ErrorMessage(result));
				} else {
					SetTitle(repInfo.RepName);
					LabelRevisions.Text = repInfo.RootVersion.ToString();
					LabelFolders.Text = repInfo.FolderCount.ToString();
					// Deleted counts are added only when positive, e.g. 12 folders and 3 deleted
					// show "12 (+3 deleted)".
					if(repInfo.DeletedFolderCount > 0) {
						LabelFolders.Text += " (+" + repInfo.DeletedFolderCount.ToString() + " deleted)";
					}
					LabelFiles.Text = repInfo.FileCount.ToString();
					if(repInfo.DeletedFileCount > 0) {
						LabelFiles.Text += " (+" + repInfo.DeletedFileCount.ToString() + " deleted)";
					}
					LabelTreeSize.Text = Misc.GetPrettyFileSize(repInfo.TreeSize);
					// The disk space needed is shown as twice the tree size, e.g. a 1 GB tree
					// shows 2 GB.
					LabelDiskSpaceNeeded.Text = Misc.GetPrettyFileSize(repInfo.TreeSize * 2);
					LabelDatabaseSize.Text = Misc.GetPrettyFileSize(repInfo.DbSize);
				}
			}
		}

		/// <summary>
		/// True only when RepID is 0.
		/// </summary>
		bool IsDefaultRepository {
			get {
				return RepID == 0;
			}
		}

		/// <summary>
		/// True only when RepID is -2.
		/// </summary>
		bool IsNewRepository {
			get {
				return RepID == -2;
			}
		}
}
}
