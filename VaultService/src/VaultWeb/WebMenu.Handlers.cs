namespace VaultService.VaultWeb {
	using System;
	using System.Web;

	using VaultWebLib;

	public partial class WebMenu {
		/// <summary>
		/// Raised when the user asks for the repository's tree to be read again.
		/// </summary>
		public event EventHandler NotifyRefreshCache;

		/// <summary>The item the folder page shows, the one its own actions (paste, delete, zip) work on.</summary>
		private string SelectedPath {
			get {
				VaultWebMaster master = Page.Master as VaultWebMaster;
				return (master == null) ? String.Empty : (master.SelectedRepPath ?? String.Empty);
			}
		}

		/// <summary>The repository the web client shows.</summary>
		private int RepID {
			get {
				VaultWebMaster master = Page.Master as VaultWebMaster;
				return (master == null) ? -1 : master.RepID;
			}
		}

		/// <summary>
		/// Goes to a page of the web client about the selected item: strFormat gets the repository ID
		/// ({0}) and the URL-encoded path ({1}).
		/// </summary>
		private void GoToItemPage(string strFormat) {
			string strPath = SelectedPath;
			if (strPath.Length == 0) {
				ShowMessage(Resources.Errors.NoSelection);
				return;
			}
			Response.Redirect(String.Format(strFormat, RepID, HttpUtility.UrlEncode(strPath)), true);
		}

		private void ShowMessage(string strMessage) {
			VaultPage page = Page as VaultPage;
			if (page != null) {
				page.ShowErrorMessage(strMessage);
			}
		}

		/// <summary>The entry names an action of the Vault client that the web client does not offer.</summary>
		private void NotInWebClient(object sender) {
			ShowMessage(String.Format(Resources.Strings.NotInWebClient, ((WebMenuEntry)sender).Text));
		}

		/// <summary>
		/// Remembers the selected item as copied or cut, for a later paste.
		/// </summary>
		private void Select(VaultUI.SelectionState state) {
			string strPath = SelectedPath;
			if (strPath.Length == 0) {
				ShowMessage(Resources.Errors.NoSelection);
				return;
			}
			string strUser;
			WebCommon.GetUserAndEmail(out strUser);
			VaultUI.SelectionCookie cookie = new VaultUI.SelectionCookie();
			cookie.User = strUser;
			cookie.SelectedPath = strPath;
			cookie.RepositoryID = RepID;
			cookie.Selection = state;
			cookie.Save();
		}

		/// <summary>
		/// The entries that share one handler: root, upload, download, copy, cut and zip.
		/// </summary>
		private void WebMenuEntry_NewItemClick(object sender, EventArgs e) {
			if (sender == WebMenuEntryRoot) {
				Response.Redirect("ShowFolder.aspx?repid=" + RepID + "&path=" + HttpUtility.UrlEncode(Global.RepositoryPathRoot), true);
			} else if (sender == WebMenuEntryDownload) {
				GoToItemPage("GetFile.aspx?repid={0}&path={1}&version=-1");
			} else if (sender == WebMenuEntryCopy) {
				Select(VaultUI.SelectionState.Copied);
			} else if (sender == WebMenuEntryCut) {
				Select(VaultUI.SelectionState.Cut);
			} else if (sender == WebMenuEntryZip) {
				GoToItemPage("ShowFolder.aspx?Zip=1&repid={0}&path={1}");
			} else {
				NotInWebClient(sender);
			}
		}

		private void WebMenuEntryViewFile_Click(object sender, EventArgs e) {
			GoToItemPage("GetFile.aspx?repid={0}&path={1}&version=-1");
		}

		private void WebMenuEntryHistory_Click(object sender, EventArgs e) {
			GoToItemPage("VaultHistory.aspx?File={0}{1}");
		}

		private void WebMenuEntryGetFile_Click(object sender, EventArgs e) {
			GoToItemPage("GetFile.aspx?repid={0}&path={1}&version=-1");
		}

		private void WebMenuEntryAnnotations_Click(object sender, EventArgs e) {
			GoToItemPage("Blame.aspx?repid={0}&path={1}&version=-1&includedversions=0");
		}

		private void WebMenuEntryPaste_Click(object sender, EventArgs e) {
			GoToItemPage("ShowFolder.aspx?paste=1&repid={0}&path={1}");
		}

		private void WebMenuEntryDelete_Click(object sender, EventArgs e) {
			GoToItemPage("ShowFolder.aspx?Delete=1&repid={0}&path={1}");
		}

		private void WebMenuEntryRefreshCache_Click(object sender, EventArgs e) {
			if (NotifyRefreshCache != null) {
				NotifyRefreshCache(this, e);
			}
		}

		private void WebMenuEntryEdit_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryAnalyzeEdits_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryLock_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryLocks_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryWorkingCopy_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryDeleteAnnotation_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryShares_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}

		private void WebMenuEntryResolveConflict_Click(object sender, EventArgs e) {
			NotInWebClient(sender);
		}
	}
}
