/*
 * User control that lists the files of one repository folder that the current user may read, plus
 * helpers the grid templates call for size, download path and history link. DisplayGrid is the
 * entry point. It settles the repository ID (the session value wins), checks access and loads
 * permissions over a SQL connection that is closed on every exit path, and resolves the path,
 * falling back to the parent folder when the path names a file. It then keeps only the readable
 * files, sorts them with FSObjectEntriesSort, and binds them. FolderPath lives in ViewState, so
 * the helpers see the same folder during binding and on later postbacks.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using VaultLib;
using VaultWebLib;

using VaultServiceBase;
using VaultServiceSQL;
using VaultServiceAPILib;

namespace VaultService.VaultWeb
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	public class ShowFolderGrid : System.Web.UI.UserControl
    {
        protected Label LabelError;
        protected DataGrid DataGridFolders;
        protected Panel PanelHistory;
        protected HistoryGrid HistoryGrid1;
        protected CustomCaption cc1;

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Localizable(true)]
        public string FolderPath
        {
            // Returns an empty string, never null, when no path has been stored yet.
            get
            {
                string folderPath = (string)ViewState["FolderPath"];
                if (folderPath != null)
                    return folderPath;
                else
                    return String.Empty;
            }

            set
            {
                ViewState["FolderPath"] = value;
            }
        }

        /// <summary>
        /// Set only by DisplayGrid and read by GetURL; it is not kept in ViewState, so it holds a
        /// value only after DisplayGrid has run in the same request.
        /// </summary>
        protected int _repID;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        public void DisplayGrid(int repID, string strFolder, VaultRepository rep)
        {
     
            LabelError.Text = "";

            _repID = repID;
            if (Page.Session["RepID"] != null)
            {
                // The session's RepID, when present, overrides the repID passed in.
                _repID = (int)Page.Session["RepID"];
            }

            // The normalized path is shown HTML-encoded in the caption and stored for the helpers.
            strFolder = RepositoryPath.NormalizeFolder(strFolder);
            cc1.Text = HttpUtility.HtmlEncode(strFolder);
            FolderPath = strFolder;

            VaultSqlConn theConn = null;

            // The connection is needed only for the access check and the permission load. It is
            // closed on each early return and right after the load.
            int rc = VaultServiceAPISystem.GetOpenSqlConn(out theConn);
            if (rc != 0)
            {
                LabelError.Text = "Could not open database connection.";
                return;
            }

            VaultLoginInfo loginInfo;

            try {
                loginInfo = VaultLoginInfo.Current;
            } catch (NoLoginInfoException) {
                LabelError.Text = "Error loading session information.";
                theConn.CloseConn();
                return;
            }

            // Any nonzero result is treated as no access to the repository.
            rc = VaultServiceAPI.CheckUserRepositoryAccess(theConn, _repID, loginInfo.LoginVaultUser.UserID, false); // get current user rights
            if (rc != 0)
            {
                LabelError.Text = "You do not have access to this repository.";
                theConn.CloseConn();
                return;
            }

            // These rights are checked per file further down.
            VaultUserSecurityRights rights = new VaultUserSecurityRights(loginInfo.LoginVaultUser.UserID, true);
            rc = rights.LoadPermissions(theConn, rep);
            if (rc != 0)
            {
                LabelError.Text = "Error loading user permissions.";
                theConn.CloseConn();
                return;
            }

            theConn.CloseConn();
            theConn = null;

            VaultFSObjects objs = null;
            int theResultCode = 0;
            // objs holds the entries along the path, and the last one is the target.
            VaultFolder.GetObjectsByPath(strFolder, rep.Root, out objs, out theResultCode);
            // Count > 1 makes sure there is a parent to fall back to. For a path naming a file,
            // the file entry is dropped and FolderPath becomes its folder.
            if (objs != null && objs.Count > 1 && objs[objs.Count-1].IsFile())
            {
                // a file chosen in the grid: its folder is shown
                objs.RemoveAt(objs.Count-1);
                strFolder = FolderPath = RepositoryPath.GetFolder(strFolder);
                cc1.Text = HttpUtility.HtmlEncode(strFolder);
            }

			// When the path resolves to nothing, the grid is not rebound and keeps whatever it
			// showed before.
			if (objs != null && objs.Count > 0)
			{
				// The last entry is cast to VaultFolder, so a non-folder target throws here.
				VaultFolder folder = (VaultFolder)objs[objs.Count-1];

				if (folder != null)
				{
					VaultFSObjects objects = folder.GetFolderEntryArray(true);

					// Get only the files
					VaultFSObjects files = new VaultFSObjects();
					foreach (VaultFSObject obj in objects)
					{
						if (obj.IsFile())
						{
							string sSubFolder = RepositoryPath.Combine(strFolder, obj.Name);
							// Each file is checked against the rights loaded above, using its full
							// path; files that fail the check are left out of the grid.
							if (VaultServiceAPI.CheckPermissions(rep, sSubFolder, 1u, rights))
							{
                                files.Add(obj);
							}
						}
					}
					// Sort the files.
					files.Sort(new FSObjectEntriesSort());
					// Bind the grid
					DataGridFolders.DataSource = files;
					// Every bound item is a file, so only the name comparison in
					// FSObjectEntriesSort decides the order.
					DataGridFolders.DataBind();
				}
			}
		}

        /// <summary>
		/// Returns the readable file size for the grid column
		/// </summary>
		public string GetFileSize(object o)
		{
			// Null and non-file items give an empty string; files give their length formatted by
			// GetPrettyFileSize.
			if (o != null)
			{
				VaultFSObject vfso = (VaultFSObject)o;
				if (vfso.IsFile())
				{
					VaultFile vf = (VaultFile)vfso;
					return VaultLib.Misc.GetPrettyFileSize(vf.FileLength);
				}
				else
				{
					return String.Empty;
				}
				
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Adds the passed string to GetCurrentFolder for the download file link
		/// </summary>
		public string GetFile(object s)
		{
			// The bound value must be a string; it is joined to the current FolderPath.
			string strFile = (string)s;
			return VaultLib.RepositoryPath.Combine(FolderPath, strFile);
		}


        /// <summary>
        /// Returns the url for the file history aspx page. The url contains the repID and the folder path.
        /// </summary>
        public string GetURL(object o)
        {
            // Files only; folders get an empty link. The repository ID is put directly in front of
            // the URL-encoded path with no separator, so repID 5 and "$/a/b.txt" give
            // VaultHistory.aspx?File=5%24%2fa%2fb.txt.
            VaultFSObject fsObject = (VaultFSObject)o;
            string link = String.Empty;
            string folder = VaultLib.RepositoryPath.Combine(FolderPath, fsObject.Name);

            if (fsObject.IsFile())
            {
                link = String.Format("VaultHistory.aspx?File={0}{1}", _repID.ToString(), HttpUtility.UrlEncode(folder));
            }

                  return link;
        }

        protected void LinkButtonFile_Click(object sender, System.EventArgs e)
        {
            // CommandArgument carries the file's repository path. The page's master must be a
            // VaultWebMaster, or the cast throws.
            string file = ((LinkButton)sender).CommandArgument;
            ((VaultWebMaster)Page.Master).SelectedRepPath = file; // the menu's actions work on it
        }
    }

    #region FS Object Sort
    /// <summary>
    /// Puts folders before files. Two folders or two files are ordered by name, using the
    /// invariant-culture comparer.
    /// </summary>
    public class FSObjectEntriesSort : System.Collections.IComparer
	{
		#region IComparer Members

		int System.Collections.IComparer.Compare(object x, object y)
		{
			VaultFSObject fsx = (VaultFSObject)x;
			VaultFSObject fsy = (VaultFSObject)y;

			// comparing a file to a folder;
			if (fsx.IsFolder() && fsy.IsFile())
			{
				return -1;
			}	
			else if (fsx.IsFile() && fsy.IsFolder())
			{
				return 1;
			}
			else
			{
				// comparing a file to file or a folder to a folder;
				return System.Collections.Comparer.DefaultInvariant.Compare( ((VaultFSObject)x).Name, ((VaultFSObject)y).Name );
			}
		}

		#endregion
	}
    #endregion
}
