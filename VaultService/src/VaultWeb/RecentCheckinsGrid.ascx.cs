/*
 * Renders a repository's recent check-ins into a DataList and supplies the operation name, path
 * and link that each bound row asks for. Display reads repid and days from the query string,
 * stores the repository tree in rep, and binds. GetHistoryURL reuses that stored tree while the
 * rows bind, so Display must run first.
 */
namespace VaultService.VaultWeb {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using VaultLib;
	using VaultServiceBase;
	using VaultServiceAPILib;


	/// <summary>
	///		Summary description for RecentCheckinsGrid.
	/// </summary>
	public class RecentCheckinsGrid : UserControl {

		/// <summary>
		/// Numeric codes compared with the item's Type, its RequestType and the GetObjectsByPath
		/// status.
		/// </summary>
		private const int FileItemType = 2;
		private const int RenameRequestType = 12;
		private const int SuccessResult = 0;

		protected System.Web.UI.WebControls.Label LabelError;
		protected DataList DataList1;
		
		protected int _repid;

		private VaultRepository rep;

		private void Page_Load(object sender, System.EventArgs e) {
			Display();
		}

		public string GetOperation(object o) {
			return VaultRequestType.GetRequestTypeName((int)o);
		}
		public string GetPath(object o) {
			return WebCommon.GetPathFromDetails((VaultTxDetailHistoryItem)o);
		}
		
		public string GetHistoryURL(object o) {
			/* We don't know if its a file or a folder, so we have to look it up.
			 * It has already been looked up, so we cache a pointer to the 
			 * repository.
			 */
			string path = GetPath(o);
			VaultTxDetailHistoryItem item = (VaultTxDetailHistoryItem)o;

			bool isFile = (item.Type == FileItemType);
			// For a rename, the item's file-or-folder type is re-read from the current tree at its
			// path. The last object GetObjectsByPath returns is taken as the item itself.
			if((item.RequestType == RenameRequestType) && rep != null) {
				VaultFSObjects folders;
				int foundDepth;
                int	status;
				
                status = rep.GetObjectsByPath(path, out folders, out foundDepth);
                if(status == SuccessResult &&
					(folders != null) && 
					folders.Count > 0) {
					isFile = folders[folders.Count - 1].IsFile();
				}
			}
			// an item deleted since is at no path, so neither its history nor its folder can be shown: no link
			VaultFSObjects found;
			int depth;
			if(rep != null && rep.GetObjectsByPath(path, out found, out depth) != SuccessResult) {
				return string.Empty;
			}
			
			if(isFile) {
				// The repository id is written directly before the path, with no separator. For
				// example, repid 3 and path "$/a.txt" give File=3 followed by the encoded path.
				// After query-string decoding, the master page splits "3$/a.txt" at the first "$".
				return String.Format("VaultHistory.aspx?File={0}{1}", _repid, HttpUtility.UrlEncode(path));
			}
			return String.Format("ShowFolder.aspx?repid={0}&path={1}", _repid, HttpUtility.UrlEncode(path));
		}


		protected void Display() {
			string sRepID;

			sRepID = Request.QueryString["repid"];
			_repid = Int32.Parse(sRepID);


			int days = 1;
			try {
				// A missing or non-numeric days value makes Parse throw, which is swallowed so the
				// default of 1 stays. Values below 1, such as 0 or -5, are raised to 1.
				days = Int32.Parse(Request.QueryString["days"]);
			}
			catch {}
			if(days < 1) {
				days = 1;
			}

			VaultTreeManager mngr = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
            rep = null;
			mngr.GetCurrentTree(_repid, out rep);
			RecentCheckinItem[] items = null;
			
			WebCommon.GetTxHistory(rep.RepID, rep.Root.ID, days, ref items);

			DataList1.DataSource = items;
			
			
			DataList1.DataBind();
		}

		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
