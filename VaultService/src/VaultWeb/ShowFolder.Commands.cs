/*
 * Carries out the folder page's commands. On the first load, a query-string flag (paste, Delete or
 * Zip) selects an operation on the selected repository path. Copy, Move, Delete and Session_Zip
 * perform it through VaultServerUtils and report each result as a feedback or error message.
 * Page_Load must run first: it resolves the path, stores it in ViewState["CurrentPath"] for
 * Session_Zip, and sets RepID, which PreRender later hands to the up-one-folder button. A paste
 * reads the selection cookie to learn the source path and whether it was cut or copied.
 */
namespace VaultService.VaultWeb {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Xml.Xsl;

	using VaultLib;
	using VaultServiceBase;
	using VaultServiceAPILib;
	using VaultWebLib;

	public partial class ShowFolder : VaultWebLib.VaultPage {
		protected UserControls.RepExplorer RepExplorer2;
		protected UserControls.UpGoButton UpGoButton1;
		protected System.Web.UI.WebControls.Label LabelError;

		protected WebMenu WebMenu1;
		protected System.Web.UI.WebControls.Button ButtonDo;
		/// <summary>
		/// Set from the master page on every load; ShowFolder_PreRender passes it on to
		/// UpGoButton1.
		/// </summary>
		protected int RepID;
		protected int ParentID;


		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the menu, button, Load and PreRender
		/// handlers are attached before the Init event is raised.
		/// </summary>
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.WebMenu1.NotifyRefreshCache += new System.EventHandler(this.WebMenu1_NotifyRefreshCache);
            this.ButtonDo.Click += new System.EventHandler(this.ButtonDo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Load += new System.EventHandler(this.ShowGrid_Load);
			this.PreRender += new System.EventHandler(this.ShowFolder_PreRender);
		}
		#endregion


		/// <summary>
		/// Determines the path of the selected node in the parent XML tree view.
		/// </summary>
		/// <returns></returns>
		public string GetSelectedPath() {
			return RepExplorer2.SelectedPath;
		}

		/// <summary>
		/// Determines the parent ID of the currently viewed folder.
		/// </summary>
		/// <returns></returns>
		public string GetParent() {
			return ParentID.ToString();
		}
		/// <summary>
		/// Copies the specified item.
		/// </summary>

		private void Copy(VaultRepository repository, string path, string target) {
			// An empty target skips the character check and is treated below as the repository
			// root.
			if(target.Length > 0 && !VaultUI.PathFormValidator.CheckPathForValidCharacters(target)) {
				ShowFeedbackMessage(Resources.Errors.Invalid_character_in_path, FeedbackMessageType.Error);
				return;
			}
			
			string user, email;
			WebCommon.GetUserAndEmail(out user, out email);
			VaultServerUtils util = new VaultServerUtils();

			int result = util.CopyItem(repository, path, target, user, email, WebCommon.GetClientIP());

			ShowErrorIfNotSuccess(result);
			if (result == VaultServerResult.Success) {
				// Builds the path the copy now has, for the message and the selection: target
				// "$/dst" gives "$/dst/" followed by the source's name, while an empty target
				// gives "$/" followed by that name.
				if (target.Length > 0) {
					target = target + "/";
				} else {
					target = target + "$/";
				}
				target = target + RepositoryPath.GetName(path);

				ShowFeedbackMessage(GetCopiedString(path, target, repository), FeedbackMessageType.Success);

				/*
				 * Select the target folder
				 */
				RepExplorer2.SelectedPath = target;

			}
		}
		/// <summary>
		/// Chooses the object word for the message: folder by default and for the root path, and
		/// file only when the whole path resolved and its last node is a file.
		/// </summary>
		private string GetCopiedString(string path, string target, VaultRepository rep) {
			VaultFSObjects node;
			int foundDepth;
			string type = Global.VaultObjectFolder;

			if(!RepositoryPath.IsRootPath(path)) {
				int? id;
				string cachedpath;

				/*
                 * Find what type it is. We use this only for a
				 * user message
				 */
				rep.FindClosestMatchingPath(path, out node, out foundDepth, out id, out cachedpath);
				// A found depth equal to the number of path parts means every part matched, so the
				// last node is the item itself; a partial match keeps the folder word.
				if(foundDepth == RepositoryPath.GetParts(path).Length) {
					VaultFSObject obj = (VaultFSObject)node[node.Count-1];
					if(obj.IsFile()) {
                        type = Global.VaultObjectFile;
					}
				}
			}
			// Resources.Strings.None receives the type word, source path and new path as format
			// arguments 0, 1 and 2.
			return String.Format(Resources.Strings.None, type, path, target);

		}
		private void Delete(VaultRepository repository, string path) {

			string user, email;
			WebCommon.GetUserAndEmail(out user, out email);

			VaultServerUtils util = new VaultServerUtils();

			TransactionInfoLight txInfo;
			int result = util.MoveToTrash(repository, path, user, email, WebCommon.GetClientIP(), out  txInfo);
			ShowErrorIfNotSuccess(result);
			if (result == VaultServerResult.Success) {
				ShowFeedbackMessage(String.Format(Resources.Strings.Deleted_item_to_trash, path), FeedbackMessageType.Success);
				// On success, both the repository control and the master page move to the folder
				// that held the deleted item.
				WebRepository1.SelectedPath = ((VaultWebMaster)Master).SelectedRepPath = RepositoryPath.GetFolder( path );
			} else {
				// Lock and conflict failures also fall back to the containing folder in the
				// explorer; any other failure leaves the selection as it was.
				if(result == VaultServerResult.HasLocks ||
					result == VaultServerResult.Conflict) {
					/*
					 * Select the parent folder
					 */                
					RepExplorer2.SelectedPath = RepositoryPath.GetFolder( path );
				}
			}
		}
		private void Move(VaultRepository repository, string frompath, string topath) {
			// An empty destination bypasses the character check and goes to MoveItem unchanged.
			// Only failures are reported; a successful move shows no message and changes no
			// selection.
			if(topath.Length > 0 && !VaultUI.PathFormValidator.CheckPathForValidCharacters(topath)) {
				ShowFeedbackMessage(Resources.Errors.Invalid_character_in_path, FeedbackMessageType.Error);
				return;
			}

			string user, email;
			WebCommon.GetUserAndEmail(out user, out email);

			VaultServerUtils util = new VaultServerUtils();
			int result = util.MoveItem(repository, frompath, topath, user, email, WebCommon.GetClientIP());
            ShowErrorIfNotSuccess(result);
		}

		private void Session_Zip(VaultRepository rep, string strItemName, int itemID, 
			                     bool isFile, bool isCached) {
			// Starts as Error, so a failure in either fetch branch is reported through
			// ShowErrorIfNotSuccess and no zip is written.
			int result = VaultServerResult.Error;

			string user, email;
			WebCommon.GetUserAndEmail(out user, out email);

			VaultServerUtils util = new VaultServerUtils();

			if (isFile) {
				result = util.GetItemByID(rep, itemID, false);
			} else {
				result = util.GetFolderByID(rep, itemID, false, null);
			}
			ShowErrorIfNotSuccess(result, true);
			if (result == VaultServerResult.Success) {
				string parentPath = ZipUtils.GetFilepartOfPath((string)ViewState["CurrentPath"]);
				string strZipName;
				// Name choice: when GetFilepartOfPath gives an empty string, the last name of the
				// current path is used, or DefaultZipFilename when that is empty too; ".zip" is
				// appended in every case.
				if(parentPath == String.Empty) {
					strZipName = RepositoryPath.GetName( (string)ViewState["CurrentPath"] );
					if(strZipName == String.Empty) {
						strZipName = ZipUtils.DefaultZipFilename;
					}
				}
				else {
					strZipName = parentPath;
				}
				strZipName = strZipName + ".zip";

				/*
				 * Zip everything before we send the zip file since we
				 * cannot change content length after sending anything
				 * back
				 */
				ApplicationState.LockWrite();
				// The write lock is released in finally, so an exception while zipping or writing
				// doesn't leave it held for later requests.
				try {
					if (isFile) {
						NetUtils.ZipAndWriteItemToClient(rep, (string)ViewState["CurrentPath"], user, email, WebCommon.GetClientIP(), isCached, strZipName);
					} else {
						NetUtils.ZipAndWriteFolderToClient(rep, itemID, strItemName, user, email, WebCommon.GetClientIP(), isCached, strZipName);
					}
				} finally {
					ApplicationState.UnlockWrite();
				}
			}
		}
		protected void Page_Load(object sender, System.EventArgs e) {
			// A path kept in ViewState wins over the master page's selection, and the chosen path
			// is saved as CurrentPath for Session_Zip to read.
			string strPath = (string)ViewState["SelectedPath"] ?? ((VaultWebMaster)Master).SelectedRepPath;
			ViewState["CurrentPath"] = strPath;
			RepID = ((VaultWebMaster)Master).RepID;
			
			LabelError.Enabled = false;
			LabelError.Visible = false;
			ButtonDo.Enabled = false;
			ButtonDo.Visible = false;
			
			VaultRepository rep = WebRepository1.CurrentRepository;
			
			// Without a repository, the menu and up button are hidden and no command runs.
			if(rep == null) {
				WebMenu1.Visible = false;
				UpGoButton1.Visible = false;
				ShowErrorMessage(Resources.Errors.Error_ReposUnavailable);
				return;
			}
			
			WebMenu1.Visible = true;
			// Redirect with true ends the response, so nothing below runs for an empty path.
			if ((strPath == null) || (strPath.Length == 0)) {
				Response.Redirect("Default.aspx", true);
			}


			// Commands act only on the first request, so a postback of the same URL doesn't repeat
			// a paste, delete or zip.
			if(!IsPostBack) {
				string target, us;
				string tgt;

				if(Request["paste"] != null) {
					/*
						* Determine the target path and put it in the edit box
						*/
					int currentrepid;

					VaultUI.SelectionCookie cookie = VaultUI.SelectionCookie.GetSelectionCookie();
					us = cookie.User;
					target = cookie.SelectedPath;
					WebCommon.GetUserAndEmail(out tgt);
					currentrepid = RepID;

					// The paste proceeds only when the cookie belongs to the same user and the
					// same repository; otherwise the cookie is discarded.
					if(tgt.Equals(us) &&
						currentrepid == cookie.RepositoryID) {
						// A cut is moved and its cookie deleted so it can't be pasted twice, while
						// a copy keeps its cookie and can be pasted again.
						if(cookie.Selection == VaultUI.SelectionState.Cut) {
							Move(rep, target, strPath);
							cookie.Delete();
						}
						else if(cookie.Selection == VaultUI.SelectionState.Copied) {
							Copy(rep, target, strPath);
						}
					}
					else {
						/* Muddled up or expired -
						 * hide the cookie
						 */
						cookie.Delete();
					}
				}
				else if(Request["Delete"] != null) {
					Delete(rep, strPath);
				}
				else if(Request["UnZip"] != null) {
				}
				else if (Request["Zip"] != null) {
					if(strPath.Equals(Global.RepositoryPathRoot)) {
						ShowErrorMessage(Resources.Errors.ZipNotAllowedInRoot);
					} else {
						string strItemName = RepositoryPath.GetName(strPath);
						VaultFSObjects fsos;
						int nPinCount;
						rep.GetObjectsByPath(strPath, out fsos, out nPinCount);
						// The last object on the path is the item, and its ID and file flag are
						// passed on; when the path didn't resolve, ID 0 and the folder branch are
						// used.
						Session_Zip(rep, strItemName, (fsos == null) ? 0 : (int)fsos[fsos.Count - 1].ID, fsos != null && fsos[fsos.Count - 1].IsFile(), false);
					}
				}
			}
		}

		/// <summary>
		/// Points "up one folder" at the parent of the folder the grid shows, once the tree's postback
		/// events have chosen it.
		/// </summary>
		private void ShowFolder_PreRender(object sender, System.EventArgs e) {
			string strPath = ShowFolderGrid1.FolderPath;
			// The root has no parent, so the button stays on the root.
			if(strPath.Equals(Global.RepositoryPathRoot)) {
				UpGoButton1.PathToView = Global.RepositoryPathRoot;
			}
			else {
				UpGoButton1.PathToView = RepositoryPath.GetFolder(strPath);
			}
			UpGoButton1.RepositoryID = RepID;
		}


		private void WebMenu1_NotifyRefreshCache(object sender, EventArgs e) {
			WebRepository1.RefreshCache();
		}

		private void ButtonDo_Click(object sender, EventArgs e) {
			VaultRepository rep = WebRepository1.CurrentRepository;
			
			if(rep == null) {
				ShowErrorMessage(Resources.Errors.Error_ReposUnavailable);
				return;
			}

		}
		
	
	}


}
